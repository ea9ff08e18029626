using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace CommunicationSettings
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The tools start this program as StartupPath + "\CommunicationSettings.exe"; from such a
            // path Mono takes the folder above for the application base, so the Communication
            // library is looked for beside this program.
            AppDomain.CurrentDomain.AssemblyResolve += delegate(object sender, ResolveEventArgs e)
            {
                string file = Path.Combine(Application.StartupPath, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(Application.StartupPath + "\\Communication.cnf"));
        }
    }
}
