/*
 * Loads Communication.cnf into Configuration.Current when built, copies each field into a control,
 * and on Save builds a fresh CurrentConfiguration from the controls, makes it Current and writes
 * it to the same file. ShowConfiguration and ReadConfiguration convert the same fields in opposite
 * directions, the mode and speed combos through list indices. A parse failure aborts the save and
 * is shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Communication;

namespace CommunicationSettings
{
    /// <summary>
    /// Edits every field of Communication.Configuration.Current and saves it to Communication.cnf,
    /// the file the other programs read before each transfer.
    /// </summary>
    public class MainForm : Form
    {
        readonly string file;
        readonly TableLayoutPanel table = new TableLayoutPanel();
        ComboBox comboBoxMode, comboBoxBoudrate;
        TextBox textBoxDeviceAddr, textBoxComPort, textBoxLocalAddr, textBoxRemoteAddr, textBoxPort,
            textBoxComTimeout, textBoxBACnetPort, textBoxBACnetTimeout, textBoxBroadcastIPs,
            textBoxLowLimit, textBoxHighLimit, textBoxSoftPassword;
        CheckBox checkBoxTCP, checkBoxServer, checkBoxSoftPassProt;
        DataGridView gridDevices;
        Button buttonSave, buttonCancel;

        /// <summary>
        /// Speeds offered in the Speed combo; the combo's item index is the index into this array,
        /// e.g. index 2 is 9600.
        /// </summary>
        static readonly uint[] Boudrate = { 2400, 4800, 9600, 14400, 19200, 28800, 38400, 57600, 76800, 115200, 230400, 250000, 500000 };

        public MainForm(string file)
        {
            this.file = file;
            InitializeComponent();
            try
            {
                Configuration.readConfiguration(file);
            }
            catch (Exception)
            {
                // No file yet, or an unreadable one: the defaults are shown.
            }
            ShowConfiguration(Configuration.Current);
        }

        /// <summary>
        /// Appends a label and the control as one table row, label in the fixed 170-pixel column;
        /// rows appear in call order.
        /// </summary>
        private T Add<T>(string label, T control) where T : Control
        {
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            control.Dock = DockStyle.Fill;
            table.Controls.Add(control);
            return control;
        }

        private void InitializeComponent()
        {
            this.Text = "Communication settings";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.ShowIcon = false;
            this.ClientSize = new System.Drawing.Size(460, 680);
            table.ColumnCount = 2;
            table.Dock = DockStyle.Fill;
            table.Padding = new Padding(8);
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            comboBoxMode = Add("Communication mode", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            comboBoxMode.Items.AddRange(new object[] { "Serial (COM port / USB)", "Ethernet", "BACnet" });
            textBoxDeviceAddr = Add("Device address", new TextBox());
            textBoxComPort = Add("COM port (or USB)", new TextBox());
            comboBoxBoudrate = Add("Speed", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            foreach (uint b in Boudrate)
                comboBoxBoudrate.Items.Add(b.ToString());
            checkBoxTCP = Add("Ethernet over TCP", new CheckBox { Text = "TCP (else UDP)" });
            checkBoxServer = Add("TCP server", new CheckBox { Text = "wait for the device to connect" });
            textBoxLocalAddr = Add("Local IP address", new TextBox());
            textBoxRemoteAddr = Add("Remote IP address", new TextBox());
            textBoxPort = Add("IP port", new TextBox());
            textBoxComTimeout = Add("Timeout [ms]", new TextBox());
            textBoxBACnetPort = Add("BACnet/IP port", new TextBox());
            textBoxBACnetTimeout = Add("BACnet timeout [ms]", new TextBox());
            textBoxBroadcastIPs = Add("BACnet broadcast IPs", new TextBox { Multiline = true, Height = 44, ScrollBars = ScrollBars.Vertical });
            textBoxLowLimit = Add("Who-Is low limit (-1 none)", new TextBox());
            textBoxHighLimit = Add("Who-Is high limit (-1 none)", new TextBox());
            gridDevices = Add("BACnet devices", new DataGridView { Height = 120, AllowUserToAddRows = true, RowHeadersVisible = false });
            gridDevices.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Marked", HeaderText = "Marked", Width = 55 });
            gridDevices.Columns.Add("Instance", "Instance");
            gridDevices.Columns.Add("IP", "IP");
            gridDevices.Columns.Add("MAC", "MAC (hex)");
            gridDevices.Columns.Add("Net", "Net");
            checkBoxSoftPassProt = Add("Password protection", new CheckBox { Text = "set this password on upload" });
            textBoxSoftPassword = Add("Password (8 characters)", new TextBox { MaxLength = 8 });

            FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, Height = 36 };
            buttonCancel = new Button { Text = "Cancel" };
            buttonCancel.Click += new EventHandler(buttonCancel_Click);
            buttonSave = new Button { Text = "Save" };
            buttonSave.Click += new EventHandler(buttonSave_Click);
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonSave);
            this.Controls.Add(table);
            this.Controls.Add(buttons);
            this.AcceptButton = buttonSave;
            this.CancelButton = buttonCancel;
        }

        private void ShowConfiguration(CurrentConfiguration c)
        {
            // The mode items are listed in enum order, so RegularCom 0, Ethernet 1 and BACnet 2
            // map straight to item indices.
            comboBoxMode.SelectedIndex = (int)c.ComMode;
            textBoxDeviceAddr.Text = c.DeviceAddr.ToString();
            textBoxComPort.Text = c.ComPort;
            // A stored speed missing from Boudrate gives IndexOf -1, shown as the first entry,
            // 2400, which is what a later save would store.
            comboBoxBoudrate.SelectedIndex = Math.Max(0, Array.IndexOf(Boudrate, c.Boudrate));
            checkBoxTCP.Checked = c.TCP;
            checkBoxServer.Checked = c.Server;
            textBoxLocalAddr.Text = c.localAddr;
            textBoxRemoteAddr.Text = c.remoteAddr;
            textBoxPort.Text = c.Port.ToString();
            textBoxComTimeout.Text = c.ComTimeout.ToString();
            textBoxBACnetPort.Text = c.BACnetPort.ToString();
            textBoxBACnetTimeout.Text = c.BACnetTimeout.ToString();
            textBoxBroadcastIPs.Text = string.Join("\r\n", c.BroadcastIPs);
            textBoxLowLimit.Text = c.LowLimit.ToString();
            textBoxHighLimit.Text = c.HighLimit.ToString();
            foreach (DeviceCom d in c.Devices)
                gridDevices.Rows.Add(d.Marked, d.Instance, d.IP, BitConverter.ToString(d.MAC ?? new byte[0]), d.Net);
            checkBoxSoftPassProt.Checked = c.SoftPassProt;
            textBoxSoftPassword.Text = c.SoftPassword;
        }

        private static string Cell(DataGridViewRow row, string column)
        {
            // An empty cell gives an empty string rather than null, so blank and missing cells
            // parse alike.
            object value = row.Cells[column].Value;
            return value == null ? "" : value.ToString().Trim();
        }

        /// <summary>Reads the controls back; a value that does not parse throws.</summary>
        private CurrentConfiguration ReadConfiguration()
        {
            // Starts from defaults with an empty Devices list, which the grid loop below fills.
            CurrentConfiguration c = new CurrentConfiguration();
            c.ComMode = (ComModeType)comboBoxMode.SelectedIndex;
            c.DeviceAddr = byte.Parse(textBoxDeviceAddr.Text);
            c.ComPort = textBoxComPort.Text.Trim();
            c.Boudrate = Boudrate[comboBoxBoudrate.SelectedIndex];
            c.TCP = checkBoxTCP.Checked;
            c.Server = checkBoxServer.Checked;
            c.localAddr = textBoxLocalAddr.Text.Trim();
            c.remoteAddr = textBoxRemoteAddr.Text.Trim();
            c.Port = int.Parse(textBoxPort.Text);
            c.ComTimeout = int.Parse(textBoxComTimeout.Text);
            c.BACnetPort = int.Parse(textBoxBACnetPort.Text);
            c.BACnetTimeout = int.Parse(textBoxBACnetTimeout.Text);
            c.BroadcastIPs = textBoxBroadcastIPs.Text.Split(new char[] { '\r', '\n', ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            c.LowLimit = int.Parse(textBoxLowLimit.Text);
            c.HighLimit = int.Parse(textBoxHighLimit.Text);
            foreach (DataGridViewRow row in gridDevices.Rows)
            {
                if (row.IsNewRow)
                    continue;
                DeviceCom d = new DeviceCom();
                // A checkbox never touched holds null rather than false, hence the type test.
                d.Marked = row.Cells["Marked"].Value is bool && (bool)row.Cells["Marked"].Value;
                d.Instance = uint.Parse(Cell(row, "Instance"));
                d.IP = Cell(row, "IP");
                string mac = Cell(row, "MAC").Replace(":", "-");
                // Colons are accepted as separators too: "0a:1b" becomes "0a-1b" and then {0x0A,
                // 0x1B}; an empty cell gives an empty MAC.
                d.MAC = mac == "" ? new byte[0] : Array.ConvertAll(mac.Split('-'), s => byte.Parse(s, NumberStyles.HexNumber));
                // A blank Net is taken as 0, the local network.
                d.Net = Cell(row, "Net") == "" ? (ushort)0 : ushort.Parse(Cell(row, "Net"));
                c.Devices.Add(d);
            }
            c.SoftPassProt = checkBoxSoftPassProt.Checked;
            c.SoftPassword = textBoxSoftPassword.Text;
            return c;
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            try
            {
                // ReadConfiguration throws before Current is assigned, so a bad field leaves
                // Current as it was.
                Configuration.Current = ReadConfiguration();
                Configuration.writeConfiguration(file);
                // Only closes after both steps succeed; any exception keeps the form open with the
                // message shown.
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
