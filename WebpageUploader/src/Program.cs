using System;
using System.Windows.Forms;

namespace WebpageUploader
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
            // The arguments are passed on so a directory given on the command line uploads without
            // input.
            Application.Run(new MainForm(args));
        }
    }
}
