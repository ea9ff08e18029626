using System;
using System.Windows.Forms;

namespace SettingsTool
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Command-line arguments go to the form, where a file path starts an unattended
            // upload.
            Application.Run((new MainForm(args)));
        }
    }
}
