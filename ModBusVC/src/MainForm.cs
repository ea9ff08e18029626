/*
 * Loads the saved Modbus settings into the text boxes, and on Start parses them, saves them back
 * to the settings file and hands them to an FTDICom object run on a background thread. After each
 * cycle that object calls UpdateValues, which captures its log and values and queues the list
 * refresh onto the UI thread with BeginInvoke. The same Start button stops polling by setting
 * Abort, and closing the form sets Abort too. Writing a register needs a poller made by an earlier
 * Start. In 32-bit mode every address is halved before it reaches FTDICom and doubled again for
 * display.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using ModbusCom;

namespace ModBusVC
{
    /// <summary>
    /// The Modbus communication tool: polls registers of the device on the FTDI link with
    /// FTDICom, using and keeping the settings of ModbusCom.Configuration, and writes one register.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// The settings path, read at construction and rewritten on every Start whose fields all
        /// parse.
        /// </summary>
        readonly string file;
        TextBox textBoxInterval, textBoxBeginAddr, textBoxRegistersNo, textBoxSetAddr, textBoxSetValue;
        CheckBox checkBox32bit;
        Button buttonStart, buttonSet;
        ListView listViewValues;
        Label labelStatus;
        /// <summary>
        /// Null until the first Start; each Start replaces it, and a stopped poller stays here with
        /// Abort set.
        /// </summary>
        FTDICom com;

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
                // No settings saved yet: readConfiguration has set the defaults.
            }
            // The boxes show Configuration.Current whether or not the read succeeded.
            textBoxInterval.Text = Configuration.Current.ComInterval.ToString();
            checkBox32bit.Checked = Configuration.Current._32bitRegs;
            textBoxBeginAddr.Text = Configuration.Current.BeginAddr.ToString();
            textBoxRegistersNo.Text = Configuration.Current.RegistersNo.ToString();
        }

        private static TextBox Number()
        {
            return new TextBox { Width = 60 };
        }

        private void InitializeComponent()
        {
            this.Text = "Modbus Communication Tool";
            this.ShowIcon = false;
            this.ClientSize = new System.Drawing.Size(640, 480);
            FlowLayoutPanel settings = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            textBoxInterval = Number();
            textBoxBeginAddr = Number();
            textBoxRegistersNo = Number();
            checkBox32bit = new CheckBox { Text = "32-bit", Width = 65 };
            buttonStart = new Button { Text = "Start" };
            buttonStart.Click += new EventHandler(buttonStart_Click);
            settings.Controls.AddRange(new Control[] {
                new Label { Text = "Interval [s]", AutoSize = true }, textBoxInterval,
                new Label { Text = "From", AutoSize = true }, textBoxBeginAddr,
                new Label { Text = "Registers", AutoSize = true }, textBoxRegistersNo,
                checkBox32bit, buttonStart });

            FlowLayoutPanel write = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            textBoxSetAddr = Number();
            textBoxSetValue = new TextBox { Width = 90 };
            buttonSet = new Button { Text = "Write" };
            buttonSet.Click += new EventHandler(buttonSet_Click);
            labelStatus = new Label { Text = "Stop", AutoSize = true };
            write.Controls.AddRange(new Control[] {
                new Label { Text = "Register", AutoSize = true }, textBoxSetAddr,
                new Label { Text = "Value", AutoSize = true }, textBoxSetValue, buttonSet, labelStatus });

            listViewValues = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            listViewValues.Columns.Add("Register", 100);
            listViewValues.Columns.Add("Value", 150);
            this.Controls.Add(listViewValues);
            this.Controls.Add(settings);
            this.Controls.Add(write);
            this.FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            // A poller that exists and is not aborted means polling is running, so this click only
            // sets Abort and relabels the button.
            if (com != null && !com.Abort)
            {
                com.Abort = true;
                buttonStart.Text = "Start";
                return;
            }
            try
            {
                // A parse or write failure shows its message and leaves polling off, but fields
                // stored before the failure stay in Configuration.Current unsaved.
                Configuration.Current.ComInterval = float.Parse(textBoxInterval.Text);
                Configuration.Current._32bitRegs = checkBox32bit.Checked;
                Configuration.Current.BeginAddr = uint.Parse(textBoxBeginAddr.Text);
                Configuration.Current.RegistersNo = uint.Parse(textBoxRegistersNo.Text);
                Configuration.writeConfiguration(file);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // In 32-bit mode FTDICom counts values of two registers each.
            com = new FTDICom(new FTDICom.Update(UpdateValues));
            // The cast drops the fraction, so an interval of 2.7 becomes 2.
            com.ComPeriod = (byte)Configuration.Current.ComInterval;
            com._32bit = Configuration.Current._32bitRegs;
            // Example in 32-bit mode: begin 10 and count 8 give Addr 5 and No 4; an odd begin such
            // as 11 also gives 5.
            com.Addr = (ushort)(com._32bit ? Configuration.Current.BeginAddr / 2 : Configuration.Current.BeginAddr);
            com.No = (byte)(com._32bit ? Configuration.Current.RegistersNo / 2 : Configuration.Current.RegistersNo);
            // A background thread does not keep the process alive once the form has closed.
            Thread thread = new Thread(new ThreadStart(com.Run));
            thread.IsBackground = true;
            thread.Start();
            buttonStart.Text = "Stop";
        }

        private void buttonSet_Click(object sender, EventArgs e)
        {
            if (com == null)
                return;
            try
            {
                ushort address = ushort.Parse(textBoxSetAddr.Text);
                // The same halving as in Start: register 20 is sent as 10 in 32-bit mode; an
                // address above 65535 fails to parse and is reported.
                com.SetRegister(com._32bit ? (ushort)(address / 2) : address, uint.Parse(textBoxSetValue.Text));
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>FTDICom's callback, on its own thread, after every cycle.</summary>
        private void UpdateValues()
        {
            // A local copy, because a Start click on the UI thread can replace com while this
            // runs; the IsDisposed check skips BeginInvoke on a closed form.
            FTDICom c = com;
            if (c == null || IsDisposed)
                return;
            // Captures this cycle's log and value references before queuing the UI work.
            string log = c.Log;
            uint[] values = c.Values;
            BeginInvoke(new MethodInvoker(() =>
            {
                labelStatus.Text = log;
                // The poller may have stopped itself, so the button label follows its Abort flag.
                if (c.Abort)
                    buttonStart.Text = "Start";
                if (values == null)
                    return;
                listViewValues.BeginUpdate();
                listViewValues.Items.Clear();
                // Labels use register numbers: Addr 5 in 32-bit mode gives 10, 12, 14, one label
                // per two-register value.
                int step = c._32bit ? 2 : 1;
                for (int i = 0; i < values.Length; i++)
                    listViewValues.Items.Add(new ListViewItem(new string[] { (c.Addr * step + i * step).ToString(), values[i].ToString() }));
                listViewValues.EndUpdate();
            }));
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only signals the poller; closing does not wait for its thread.
            if (com != null)
                com.Abort = true;
        }
    }
}
