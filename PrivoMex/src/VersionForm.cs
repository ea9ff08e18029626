using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace PrivoMex
{
    /// <summary>
    /// The application's version name, which the uploader sends to the controller: up to 11
    /// characters of ASCII in the 16 bytes of version.hex, padded with zeros. A project without
    /// the file is named after the project.
    /// </summary>
    public class VersionForm : Form
    {
        private string filename;
        private TextBox textBoxName;

        public VersionForm(string fn, string projectName)
        {
            filename = fn;
            InitializeComponent();
            VersionName = projectName;
            try
            {
                byte[] b = File.ReadAllBytes(filename);
                int n = 0;
                while (n < b.Length && n < 16 && b[n] != 0 && b[n] != 0xFF)
                    n++;
                VersionName = Encoding.ASCII.GetString(b, 0, n);
            }
            catch (IOException)
            {
            }
            textBoxName.Text = VersionName;
        }

        public string VersionName { get; private set; }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            VersionName = textBoxName.Text;
            Write(filename, VersionName);
            DialogResult = DialogResult.OK;
        }

        public static void Write(string filename, string name)
        {
            byte[] b = new byte[16];
            // no more than the device keeps and reports, as Set Application Info allows
            Encoding.ASCII.GetBytes(name, 0, Math.Min(11, name.Length), b, 0);
            File.WriteAllBytes(filename, b);
        }

        private void InitializeComponent()
        {
            DialogLayout.Label(this, "Application name:", 12, 12);
            textBoxName = new TextBox();
            // The device reports the name in 11 bytes.
            textBoxName.MaxLength = 11;
            textBoxName.Location = new Point(120, 12);
            textBoxName.Width = 150;
            AcceptButton = DialogLayout.Finish(this, "Application Info", new Size(285, 80), new Point(114, 45), buttonOK_Click, textBoxName);
        }
    }
}
