/*
 * Collects a new project's name, description, parent folder and device in a modal dialog, and
 * exposes them as properties after OK passes validation. The constructor loads the device table
 * from XML under Configuration.Path and adds each device name to the combo box in table order, so
 * a combo index is also a row index into devices.device. Folder joins the chosen parent folder to
 * the trimmed name. buttonOK_Click sets DialogResult to OK only when the name can serve as a
 * folder name and a device is selected.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PrivoMex.XML;

namespace PrivoMex
{
    /// <summary>
    /// Asks for a new project's name, description, folder and device; the devices are those of
    /// devices/Devices.xml.
    /// </summary>
    public class NewProjectForm : Form
    {
        private TextBox textBoxName;
        private TextBox textBoxDescription;
        private TextBox textBoxFolder;
        private ComboBox comboBoxDevice;
        /// <summary>
        /// Kept after loading so that Device can map the combo box's selected index back to the
        /// matching row.
        /// </summary>
        private Devices devices;

        public NewProjectForm()
        {
            InitializeComponent();
            devices = new Devices();
            devices.ReadXml(Configuration.Path + "devices\\Devices.xml");
            foreach (Devices.deviceRow dr in devices.device)
                comboBoxDevice.Items.Add(dr.name);
            // With an empty device list nothing is selected, so Device returns null and OK refuses
            // to close the dialog.
            if (comboBoxDevice.Items.Count > 0)
                comboBoxDevice.SelectedIndex = 0;
            textBoxFolder.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        public string ProjectName
        {
            // Trimmed, so a name of only spaces counts as empty in buttonOK_Click, and Folder
            // never gets stray spaces.
            get { return textBoxName.Text.Trim(); }
        }

        public string Description
        {
            get { return textBoxDescription.Text; }
        }

        /// <summary>
        /// The project's own folder, named after the project, ending with a separator.
        /// </summary>
        public string Folder
        {
            // Example: folder C:\Docs and name Pump give C:\Docs\Pump\.
            get { return Path.Combine(textBoxFolder.Text, ProjectName) + "\\"; }
        }

        public Devices.deviceRow Device
        {
            get { return comboBoxDevice.SelectedIndex < 0 ? null : devices.device[comboBoxDevice.SelectedIndex]; }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The name becomes the last folder of Folder, so an empty name or one with
            // file-name-invalid characters is refused before the dialog can close.
            if (ProjectName == "" || ProjectName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || ProjectName.IndexOf('\\') >= 0)
            {
                MessageBox.Show(this, "The project needs a name that can be a folder name.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (Device == null)
            {
                MessageBox.Show(this, "Choose the device the project is for.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.SelectedPath = textBoxFolder.Text;
            if (fbd.ShowDialog(this) == DialogResult.OK)
                textBoxFolder.Text = fbd.SelectedPath;
            fbd.Dispose();
        }

        private void InitializeComponent()
        {
            DialogLayout.Label(this, "Name:", 10, 10);
            textBoxName = new TextBox();
            textBoxName.Location = new Point(90, 10);
            textBoxName.Width = 280;
            DialogLayout.Label(this, "Description:", 10, 38);
            textBoxDescription = new TextBox();
            textBoxDescription.Location = new Point(90, 38);
            textBoxDescription.Width = 280;
            DialogLayout.Label(this, "Folder:", 10, 66);
            textBoxFolder = new TextBox();
            textBoxFolder.Location = new Point(90, 66);
            textBoxFolder.Width = 250;
            Button browse = new Button();
            browse.Text = "...";
            browse.Location = new Point(344, 65);
            browse.Width = 26;
            browse.Click += buttonBrowse_Click;
            DialogLayout.Label(this, "Device:", 10, 94);
            comboBoxDevice = new ComboBox();
            comboBoxDevice.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxDevice.Location = new Point(90, 94);
            comboBoxDevice.Width = 280;
            AcceptButton = DialogLayout.Finish(this, "New Project", new Size(382, 165), new Point(214, 130), buttonOK_Click,
                textBoxName, textBoxDescription, textBoxFolder, browse, comboBoxDevice);
        }
    }
}
