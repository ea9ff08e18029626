using System;
using System.Windows.Forms;

namespace BACnetIntegrator
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainForm form = new MainForm();
            // The form disposes itself when Communication.cnf can't be read.
            if (!form.IsDisposed)
                Application.Run(form);
        }
    }
}
