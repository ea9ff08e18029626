using System;
using System.Windows.Forms;

namespace FirmwareUpdate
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
            // Must run before any window is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            // Command-line arguments are handed to the form.
            Application.Run(new MainForm(args));
        }
    }
}
