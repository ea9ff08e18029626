/*
 * Flashes a .bin firmware image to one or more devices through the static Connection and
 * Configuration classes. The constructor may take the file path from the command line; in that
 * case it hides the manual panel and starts the update as soon as the form is shown.
 * buttonUpdate_Click reloads the configuration and runs download on a worker thread. download
 * opens the port and calls downloadDevice once, or once per marked BACnet device. downloadDevice
 * checks the file's MD5, reads the device info, compares versions, negotiates, sends the packet
 * count and then streams the 256-byte packets. The worker touches controls only through Invoke
 * with the stored delegates, and reads the Yes/No answer back through the shared dialogResult
 * field.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Cryptography;
using Communication;
using Communication.FileAccess;
using System.Globalization;
using System.Threading;

namespace FirmwareUpdate
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Each delegate type has one instance, bound in the constructor to a private UI method.
        /// The worker thread passes these to Invoke so that every control change runs on the UI
        /// thread.
        /// </summary>
        delegate void CloseForm();
        CloseForm closeFormInvoke;
        delegate void UpdateLog(string text);
        UpdateLog updateLogInvoke;
        delegate void UpdateLogBelt(string text);
        UpdateLogBelt updateLogBeltInvoke;
        delegate void SetTotalLabel(string text);
        SetTotalLabel setTotalLabelInvoke;
        delegate void ShowProgress(Int32 p);
        ShowProgress showProgressInvoke;
        delegate void ShowMessage(string text, string name, MessageBoxButtons mbb, MessageBoxIcon mbi);
        ShowMessage showMessageInvoke;
        /// <summary>
        /// Holds the worker that runs download. It is checked so a second Update click cannot start
        /// a parallel run, and it is aborted when the form closes.
        /// </summary>
        Thread thread = null;
        /// <summary>
        /// showMessage writes the message box answer here on the UI thread. downloadDevice resets
        /// it to None before asking a Yes/No question and reads it afterwards.
        /// </summary>
        DialogResult dialogResult;

        public MainForm(string[] args)
        {
            InitializeComponent();
            closeFormInvoke = new CloseForm(closeForm);
            updateLogInvoke = new UpdateLog(printLog);
            updateLogBeltInvoke = new UpdateLogBelt(printLogBelt);
            setTotalLabelInvoke = new SetTotalLabel(setTotalLabel);
            showProgressInvoke = new ShowProgress(showProgress);
            showMessageInvoke = new ShowMessage(showMessage);
            // Only the first argument is used, as the firmware path.
            if (args != null && args.Length > 0)
                textBoxPath.Text = args[0];
            // Strips at most one leading and one trailing double quote. For example, a quoted
            // "fw.bin" becomes fw.bin. The length check keeps an empty text from being indexed.
            if (textBoxPath.Text.Length > 0)
            {
                if (textBoxPath.Text[0] == '\"')
                    textBoxPath.Text = textBoxPath.Text.Substring(1);
                if (textBoxPath.Text[textBoxPath.Text.Length - 1] == '\"')
                    textBoxPath.Text = textBoxPath.Text.Substring(0, textBoxPath.Text.Length - 1);
            }
            // With no path, both panels are shown. The extra 30 pixels leave room for the window
            // frame.
            if (textBoxPath.Text == "")
            {
                this.Height = panelManual.Height + panelUpdate.Height + 30;
            }
            else
            {
                // Automatic mode shows only the progress panel. It starts the update from the
                // Shown event, so the worker begins only after the window exists.
                panelManual.Visible = false;
                this.Height = panelUpdate.Height + 30;
                this.Shown += buttonUpdate_Click;
            }
        }

        /// <summary>
        /// Also called directly with null arguments by closeForm and showMessage, so it must not
        /// use sender or e. It stops a running worker and closes the connection.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (thread != null && thread.IsAlive)
                thread.Abort();
            Connection.Close();
        }

        /// <summary>
        /// Runs the same cleanup as a normal close, then disposes the form.
        /// </summary>
        private void closeForm()
        {
            MainForm_FormClosing(null, null);
            this.Dispose(true);
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            // Limits the choice to .bin files, starting from the current directory. The chosen
            // path only fills the text box; nothing is validated until the update runs.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "bin files (*.bin)|*.bin";
            dialog.InitialDirectory = System.Environment.CurrentDirectory;
            if (dialog.ShowDialog(this) == DialogResult.OK)
                this.textBoxPath.Text = dialog.FileName;
            dialog.Dispose();
        }

        /// <summary>
        /// Appends the text, then selects the last character and scrolls to the caret, so the
        /// newest log line stays visible.
        /// </summary>
        private void printLog(string text)
        {
            textBoxLog.Text += text;
            textBoxLog.Select(textBoxLog.Text.Length - 1, 1);
            textBoxLog.ScrollToCaret();
        }

        private void printLogBelt(string text)
        {
            labelLog.Text = text;
        }

        private void setTotalLabel(string text)
        {
            labelTotal.Text = text;
        }

        private void showProgress(Int32 p)
        {
            progressBar.Value = p;
        }

        /// <summary>
        /// Runs on the UI thread through Invoke and stores the answer in dialogResult for the
        /// worker. It clears the status label first so the box is not shown beside stale text.
        /// </summary>
        private void showMessage(string text, string name, MessageBoxButtons mbb, MessageBoxIcon mbi)
        {
            labelLog.Text = "";
            dialogResult = MessageBox.Show(this, text, name, mbb, mbi);
            // In automatic mode, with the manual panel hidden, this closes the application after
            // any OK-style box, such as an error or the Information "finished" box (Information
            // shares its value with Asterisk). It also closes after a Yes/No box answered with
            // anything but Yes. Only a Yes answer keeps the form open. In manual mode the form
            // always stays open.
            if (panelManual.Visible == false && ((mbi == MessageBoxIcon.Asterisk || mbb != MessageBoxButtons.YesNo) || (mbb == MessageBoxButtons.YesNo && dialogResult != DialogResult.Yes)))
            {
                MainForm_FormClosing(null, null);
                this.Dispose(true);
            }
        }

        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            // Ignores clicks while a worker is still running.
            if (thread != null && thread.IsAlive)
                return;
            textBoxLog.Text = "";
            try
            {
                // The configuration is reread on every click, so changes made through the settings
                // program take effect on the next update. A read failure disposes the form, so it
                // ends the program even in manual mode.
                Configuration.readConfiguration(Application.StartupPath + "\\Communication.cnf");
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Dispose(true);
                return;
            }
            // The whole transfer runs off the UI thread; the worker blocks on serial I/O and
            // sleeps for several seconds.
            ThreadStart start = new ThreadStart(download);
            thread = new Thread(start);
            thread.Start();
        }

        void download()
        {
            // Spins until the window handle exists, because Invoke needs a created control.
            while (!this.Created) { }
            this.Invoke(showProgressInvoke, 0);
            try
            {
                this.Invoke(updateLogBeltInvoke, "Try to open communication port...");
                this.Invoke(updateLogInvoke, "Try to open communication port...\r\n");
                // A false return and an exception from opening the port both end up here. The
                // connection is closed and an error box is shown, which also closes the form in
                // automatic mode.
                if (!Connection.ComOpen(false))
                {
                    throw new Exception("Can't open communication port");
                }
            }
            catch (Exception ex)
            {
                Connection.Close();
                this.Invoke(showMessageInvoke, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            this.Invoke(updateLogInvoke, "Communication port opened\r\n");
            // In BACnet mode, each marked device is addressed in turn before its own
            // downloadDevice call. The loop stops only when downloadDevice returns false, which
            // happens just for firmware file errors. Device errors return true, so the next device
            // is still tried.
            if (Configuration.Current.ComMode == ComModeType.BACnet)
            {
                foreach (DeviceCom dev in Configuration.Current.Devices)
                {
                    if (dev.Marked)
                    {
                        Connection.SetBACnetAddress(dev.Address, dev.IP);
                        this.Invoke(setTotalLabelInvoke, "Total progress for device instance " + dev.Instance.ToString() + ":");
                        this.Invoke(updateLogInvoke, "Firmware update for device instance " + dev.Instance.ToString() + "\r\n");
                        if (!downloadDevice(dev))
                            break;
                    }
                }
            }
            else
            {
                // Other modes have one target, and it is addressed through the configured
                // DeviceAddr, so no device object is passed.
                this.Invoke(setTotalLabelInvoke, "Total progress:");
                downloadDevice(null);
            }
            // The "finished" box appears even when a device reported an error, and in automatic
            // mode it closes the form.
            Connection.Close();
            this.Invoke(showMessageInvoke, "Firmware update procedure finished", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Returns false only when the firmware file or its .inf companion cannot be read or fails
        /// the MD5 check. Every device-side failure logs "UPDATE ERROR!" and still returns true.
        /// The stream opened here must be closed on every exit path, which is why each return
        /// closes it first.
        /// </summary>
        bool downloadDevice(DeviceCom dev)
        {
            this.Invoke(showProgressInvoke, 0);
            FileStream stream = null;
            byte[] ver = new byte[16];
            byte dev_status = 0;
            try
            {
                // The hash is taken over the whole file. The stream is then reopened so that later
                // packet reads start at offset 0.
                stream = File.OpenRead(textBoxPath.Text);
                MD5 md5 = MD5.Create();
                byte[] hash = md5.ComputeHash(stream);
                stream.Close();

                stream = File.OpenRead(textBoxPath.Text);
                // The .inf path is the firmware path with its last three characters replaced, so
                // fw.bin becomes fw.inf.
                StreamReader fileMD5 = new StreamReader(textBoxPath.Text.Substring(0, textBoxPath.Text.Length - 3) + "inf");
                string txt = fileMD5.ReadLine();
                // For example, a first line of "2.5" gives ver[0]=2 and ver[1]=5. byte.Parse
                // throws for values above 255, and a missing part throws an index error; both are
                // reported by the catch below.
                string[] ss = txt.Split('.');
                ver[0] = byte.Parse(ss[0]);
                ver[1] = byte.Parse(ss[1]);
                txt = fileMD5.ReadLine();
                ss = txt.Split('-');
                ver[2] = byte.Parse(ss[0]);
                ver[3] = byte.Parse(ss[1]);
                ver[4] = byte.Parse(ss[2]);
                txt = fileMD5.ReadLine();
                // A third line longer than 11 characters runs past ver[15] and throws. That error
                // is reported through the catch like any other format error.
                for (int i = 0; i < txt.Length; i++)
                    ver[5 + i] = (byte)txt[i];
                if (txt.Length < 11)
                    ver[5 + txt.Length] = 0;
                txt = fileMD5.ReadLine();
                fileMD5.Close();
                byte[] b = new byte[16];
                // The fourth line must start with 32 hex digits, read in pairs. For example,
                // "0A1B..." gives 0x0A and 0x1B. These 16 bytes are compared with the computed
                // MD5.
                for (int i = 0; i < 16; i++)
                    b[i] = byte.Parse(txt.Substring(i * 2, 2), NumberStyles.HexNumber);
                for (int i = 0; i < 16; i++)
                {
                    if (hash[i] != b[i])
                    {
                        if (stream != null) stream.Close();
                        this.Invoke(showMessageInvoke, "Firmware file are corrupted.\r\nMD5 hash doesn't match", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                if (stream != null) stream.Close();
                this.Invoke(showMessageInvoke, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Outgoing frames put the device address in byte 0 and the function code in byte 1,
            // with the payload after that.
            byte[] buff = new byte[2056];
            byte[] buffResp = new byte[2056];
            int resp = 0;
            int n = 0;
            buff[0] = Configuration.Current.DeviceAddr;
            buff[1] = (byte)FileTransferFunction.READ_DEVICE_INFO;
            // Sends up to five READ_DEVICE_INFO requests. A reply counts only if it is 18 bytes
            // long, has status 0 and has byte 1 at or below 0x80. resp counts consecutive failures
            // and is reset to 0 on the first good reply.
            do
            {
                Connection.Send(buff, 2, 0);
                Int32 size = Connection.Receive(ref buffResp, ref dev_status);
                if (dev_status != 0 || size != 18 || buffResp[1] > 0x80)
                    resp++;
                else
                    resp = 0;
            }
            while (resp > 0 && resp < 5);
            // An unreachable device is logged, and true is returned so the BACnet loop moves on.
            if (resp > 0)
            {
                if (stream != null) stream.Close();
                this.Invoke(updateLogBeltInvoke, "Can't connect to device!");
                this.Invoke(updateLogInvoke, "Can't connect to device!\r\nUPDATE ERROR!\r\n");
                return true;
            }
            // A major version of 0 in the reply skips every compatibility check. Otherwise reply
            // bytes 7-17 are matched against ver[5..15], stopping at the first 0 or 0xFF in the
            // reply.
            if (buffResp[2] > 0)
            {
                for (int i = 5; i < 16; i++)
                {
                    if (buffResp[i + 2] == 0 || buffResp[i + 2] == 0xFF)
                        break;
                    if (buffResp[i + 2] != ver[i])
                    {
                        if (stream != null) stream.Close();
                        this.Invoke(updateLogBeltInvoke, "Device is different then firmware update file");
                        this.Invoke(updateLogInvoke, "Device is different then firmware update file\r\nUPDATE ERROR!\r\n");
                        return true;
                    }
                }
                if (buffResp[2] != ver[0])
                {
                    // Reset before asking. Invoke waits for showMessage to return, and showMessage
                    // fills in the answer.
                    dialogResult = DialogResult.None;
                    this.Invoke(showMessageInvoke, "Incompatibility device version!\r\nCurrent version: " + buffResp[2].ToString() + "." + buffResp[3].ToString() + "\r\nFirmware update version: " + ver[0].ToString() + "." + ver[1].ToString() + "\r\nDo you want to continue?"
                        , "Message", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    while (dialogResult == DialogResult.None)
                        Thread.Sleep(100);
                    if (dialogResult != DialogResult.Yes)
                    {
                        if (stream != null) stream.Close();
                        return true;
                    }
                }
                else
                {
                    // Within the same major version, the minor number becomes the top byte,
                    // followed by the three build numbers with the last one highest. For example,
                    // a device at minor 5 with build 1-2-3 gives 0x05030201. A file with 5 and
                    // 1-2-4 gives 0x05040201. No prompt appears then, because only a strictly
                    // newer device asks about a downgrade.
                    UInt32 ver1 = (uint)buffResp[4] + ((uint)buffResp[5] << 8) + ((uint)buffResp[6] << 16) + ((uint)buffResp[3] << 24);
                    UInt32 ver2 = (uint)ver[2] + ((uint)ver[3] << 8) + ((uint)ver[4] << 16) + ((uint)ver[1] << 24);
                    if (ver1 > ver2)
                    {
                        dialogResult = DialogResult.None;
                        this.Invoke(showMessageInvoke, "Device firmware version is newer then update!\r\nCurrent version: " + buffResp[2].ToString() + "." + buffResp[3].ToString() + "\r\nFirmware update version: " + ver[0].ToString() + "." + ver[1].ToString() + "\r\nDo you want to downgrade?"
                            , "Message", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        while (dialogResult == DialogResult.None)
                            Thread.Sleep(100);
                        if (dialogResult != DialogResult.Yes)
                        {
                            if (stream != null) stream.Close();
                            return true;
                        }
                    }
                }
            }
            // The outer loop repeats the whole handshake up to five times. The inner loop repeats
            // the first request up to five times. buff[1..3] are not rewritten after this point,
            // so the later 0x92 and 0x93 frames carry the same function code and bytes 2-3.
            int tries = 0;
            do
            {
                buff[1] = (byte)FileTransferFunction.NEGOTIATION;
                buff[2] = 0x1F;
                buff[3] = 0xBA;
                buff[4] = 0x90;

                UInt32 pseudoRand;
                n = 0;
                do
                {
                    Connection.Send(buff, 5, 0);
                    this.Invoke(updateLogBeltInvoke, "Negotiation...");
                    this.Invoke(updateLogInvoke, "Send: negotiation request\r\n");
                    resp = Connection.Receive(ref buffResp, ref dev_status);
                    // A valid challenge is 9 bytes from the configured device address, echoing
                    // 0x90 in byte 4. Bytes 5-8 hold a little-endian 32-bit value.
                    if (dev_status != 0 || resp != 9 || buffResp[0] != Configuration.Current.DeviceAddr || buffResp[4] != 0x90)
                    {
                        string ret = "";
                        for (int i = 0; i < resp; i++)
                            ret = ret + "0x" + buffResp[i].ToString("X2") + ", ";
                        this.Invoke(updateLogInvoke, "Error! Recived " + resp.ToString() + " bytes buff: " + ret + "\r\n");
                        n++;
                    }
                    else
                        n = 0;
                }
                while (n > 0 && n < 5);
                if (n > 0)
                {
                    if (stream != null) stream.Close();
                    this.Invoke(updateLogBeltInvoke, "Update error!");
                    this.Invoke(updateLogInvoke, "UPDATE ERROR!\r\n");
                    return true;
                }
                pseudoRand = (uint)buffResp[5] + ((uint)buffResp[6] << 8) + ((uint)buffResp[7] << 16) + ((uint)buffResp[8] << 24);
                this.Invoke(updateLogInvoke, "Recived: rand value " + pseudoRand.ToString() + "\r\n");
                // The reply is the bitwise complement of the challenge. For example, 0x12345678
                // becomes 0xEDCBA987, which is sent little-endian after subcommand 0x91. The
                // device must answer with a 5-byte ACK echoing 0x91.
                pseudoRand ^= 0xFFFFFFFF;
                buff[4] = 0x91;
                buff[5] = (byte)pseudoRand;
                buff[6] = (byte)(pseudoRand >> 8);
                buff[7] = (byte)(pseudoRand >> 16);
                buff[8] = (byte)(pseudoRand >> 24);
                Connection.Send(buff, 9, 0);
                this.Invoke(updateLogInvoke, "Send: xor of rand value " + pseudoRand.ToString() + "\r\n");
                resp = Connection.Receive(ref buffResp, ref dev_status);
                if (dev_status != 0 || resp != 5 || buffResp[1] != (byte)FileTransferFunction.ACK || buffResp[4] != 0x91)
                {
                    string ret = "";
                    for (int i = 0; i < resp; i++)
                        ret = ret + "0x" + buffResp[i].ToString("X2") + ", ";
                    this.Invoke(updateLogInvoke, "Error! Recived " + resp.ToString() + " bytes buff: " + ret + "\r\n");
                    tries++;
                }
                else
                    tries = 0;
            }
            while (tries > 0 && tries < 5);
            if (tries > 0)
            {
                if (stream != null) stream.Close();
                this.Invoke(updateLogBeltInvoke, "Update error!");
                this.Invoke(updateLogInvoke, "UPDATE ERROR!\r\n");
                return true;
            }
            this.Invoke(updateLogInvoke, "Negotiation completed\r\n");
            Thread.Sleep(1000);
            // The packet count rounds up to whole 256-byte packets, so a 1000-byte file needs 4.
            // Only the low 16 bits are sent, in bytes 5-6.
            UInt32 intLength = (UInt32)((stream.Length + 255) / 256);
            buff[4] = 0x92;
            buff[5] = (byte)intLength;
            buff[6] = (byte)(intLength >> 8);
            tries = 0;
            do
            {
                Connection.Send(buff, 7, 0);
                this.Invoke(updateLogInvoke, "Send: " + intLength.ToString() + " packets count information\r\n");
                resp = Connection.Receive(ref buffResp, ref dev_status);
                if (dev_status != 0 || resp != 5 || buffResp[1] != (byte)FileTransferFunction.ACK || buffResp[4] != 0x92)
                {
                    string ret = "";
                    for (int i = 0; i < resp; i++)
                        ret = ret + "0x" + buffResp[i].ToString("X2") + ", ";
                    this.Invoke(updateLogInvoke, "Error! Recived " + resp.ToString() + " bytes buff: " + ret + "\r\n");
                    tries++;
                    // After a failed count frame, the port is reopened, with up to five attempts 5
                    // seconds apart. The BACnet address is reapplied because the reopened
                    // connection is fresh. If every reopen fails, tries is forced to 5, which ends
                    // the outer loop with an error.
                    if (tries < 5)
                    {
                        byte dd = 0;
                        do
                        {
                            try
                            {
                                this.Invoke(updateLogInvoke, "Wait 5 second for next attemption...\r\n");
                                Thread.Sleep(5000);
                                this.Invoke(updateLogInvoke, "Try to re-open communication port...\r\n");
                                if (!Connection.ComOpen(false))
                                {
                                    this.Invoke(updateLogInvoke, "Can't open communication port\r\n");
                                    dd++;
                                }
                                else
                                {
                                    if (dev != null)
                                        Connection.SetBACnetAddress(dev.Address, dev.IP);
                                    dd = 0;
                                }
                            }
                            catch (Exception ex)
                            {
                                this.Invoke(updateLogInvoke, ex.Message + "\r\n");
                                dd++;
                            }
                        }
                        while (dd > 0 && dd < 5);
                        if (dd > 0)
                            tries = 5;
                    }
                }
                else
                    tries = 0;
            }
            while (tries > 0 && tries < 5);
            if (tries > 0)
            {
                if (stream != null) stream.Close();
                this.Invoke(updateLogBeltInvoke, "Update error!");
                this.Invoke(updateLogInvoke, "UPDATE ERROR!\r\n");
                return true;
            }
            // Applies only when the mode is not Direct.
            if (Configuration.Current.ComMode != ComModeType.Direct)
                Connection.SetInterval(5);
            this.Invoke(updateLogBeltInvoke, "Sending packets...");
            this.Invoke(updateLogInvoke, "Start sending packets...\r\n");
            if (Connection.ComMode != ComModeType.BACnet)
            {
                // Each packet carries subcommand 0x93 in byte 4, its index little-endian in bytes
                // 5-6, and up to 256 data bytes from byte 7. The last Send argument is the index
                // modulo 256. The stream is read once before the retry loop, so each resend
                // repeats the same bytes.
                for (UInt32 i = 0; i < intLength; i++)
                {
                    buff[4] = 0x93;
                    buff[5] = (byte)i;
                    buff[6] = (byte)(i >> 8);
                    int length = stream.Read(buff, 7, 256);
                    n = 0;
                    do
                    {
                        Connection.Send(buff, length + 7, (byte)(i % 256));

                        resp = Connection.Receive(ref buffResp, ref dev_status);
                        // This path does not check dev_status; it needs only a 5-byte ACK echoing
                        // 0x93, with up to five sends per packet.
                        if (resp != 5 || buffResp[1] != (byte)FileTransferFunction.ACK || buffResp[4] != 0x93)
                        {
                            string ret = "";
                            for (int j = 0; j < resp; j++)
                                ret = ret + "0x" + buffResp[j].ToString("X2") + ", ";
                            this.Invoke(updateLogInvoke, "Error! Recived " + resp.ToString() + " bytes buff: " + ret + "\r\n");
                            n++;
                        }
                        else
                        {
                            // Progress is shown before the packet counts as done, so 4 packets
                            // show 0, 25, 50 and 75. This loop never reaches 100.
                            this.Invoke(showProgressInvoke, (int)i * 100 / (int)intLength);
                            n = 0;
                        }
                    }

                    while (n > 0 && n < 5);
                    if (n > 0)
                    {
                        if (stream != null) stream.Close();
                        this.Invoke(updateLogBeltInvoke, "Update error!");
                        this.Invoke(updateLogInvoke, "UPDATE ERROR!\r\n");
                        return true;
                    }
                }
            }
            else
            {
                // BACnet sends a window of step packets, starting at 8, without waiting. It then
                // collects one ACK per packet, and a failed window is resent whole. maxstep is the
                // index of the first packet in the current window.
                uint step = 8;
                uint maxstep = 0;
                while (maxstep < intLength)
                {
                    n = 0;
                    byte[] bf = new byte[step * 256];
                    int rd = 0;
                    uint j = 0;
                    do
                    {
                        // The file is read only on the first attempt of a window. Retries reuse
                        // bf, so they resend identical data.
                        if (n == 0)
                            rd = stream.Read(bf, 0, (int)step * 256);
                        int len = 0;
                        for (j = 0; j < step && j + maxstep < intLength; j++)
                        {
                            buff[4] = 0x93;
                            buff[5] = (byte)(maxstep + j);
                            buff[6] = (byte)((maxstep + j) >> 8);
                            Array.Copy(bf, len, buff, 7, 256);
                            int lll = 256;
                            // Only the file's last packet is shortened to the bytes actually read.
                            // For a 1000-byte file in one window, rd is 1000 and packet 3 carries
                            // 1000-768=232 bytes.
                            if (maxstep + j == intLength - 1)
                                lll = rd - (int)j * 256;
                            Connection.Send(buff, lll + 7, (byte)((maxstep + j) % 256));
                            len += 256;
                        }
                        for (j = 0; j < step && j + maxstep < intLength; j++)
                        {
                            bool failed = false;
                            do
                            {
                                resp = Connection.Receive(ref buffResp, ref dev_status);
                                // dev_status is compared with the window start in byte arithmetic,
                                // and replies tagged outside the current window are dropped before
                                // the next Receive. With maxstep 250 and step 8, a tag of 1 gives
                                // 7 and is accepted, while a tag of 2 gives 8 and is skipped.
                                if (resp != 0 && (byte)(dev_status - (byte)(maxstep % 256)) >= step)
                                {
                                    continue;
                                }
                                if (resp != 5 || buffResp[1] != (byte)FileTransferFunction.ACK || buffResp[4] != 0x93)
                                {
                                    string ret = "";
                                    for (int k = 0; k < resp; k++)
                                        ret = ret + "0x" + buffResp[k].ToString("X2") + ", ";
                                    this.Invoke(updateLogInvoke, "Error! Recived " + resp.ToString() + " bytes buff: " + ret + "\r\n");
                                    n++;
                                    failed = true;
                                    break;
                                }
                                break;
                            }
                            while (true);
                            if (failed)
                                break;
                        }
                        // j reaches step, or the end of the file, only when every ACK in the
                        // window arrived.
                        if (j == step || j + maxstep == intLength)
                        {
                            this.Invoke(showProgressInvoke, ((int)(maxstep + j) * 100 / (int)intLength));
                            n = 0;
                        }
                        else
                        {
                            // From the third failed attempt on, the window shrinks to the number
                            // of ACKs that did arrive, for example from 8 to 5. step never goes
                            // below 1.
                            if (step > 1)
                                if (n > 2)
                                    step = j;
                                if (step == 0)
                                    step = 1;
                        }
                    }

                    while (n > 0 && n < 5);
                    if (n > 0)
                    {
                        if (stream != null) stream.Close();
                        this.Invoke(updateLogBeltInvoke, "Update error!");
                        this.Invoke(updateLogInvoke, "UPDATE ERROR!\r\n");
                        return true;
                    }
                    // The position is set explicitly because bf may hold more packets than were
                    // sent after step shrank. Rewinding to the end of the acknowledged packets
                    // makes the next window read from the right place.
                    stream.Position = (long)(maxstep + step) * 256;
                    maxstep += step;
                }
            }
            // Reaching here means every packet was acknowledged.
            if (stream != null) stream.Close();
            this.Invoke(updateLogInvoke, "Firmware update succesful\r\n");
            return true;
        }

        private void checkBoxShowLogs_CheckedChanged(object sender, EventArgs e)
        {
            // The height is rebuilt from the visible parts plus 30 for the frame. In manual mode
            // with logs shown, that is 149+114+260+30=553.
            this.textBoxLog.Visible = this.checkBoxShowLogs.Checked;
            Int32 h = 0;
            if (panelManual.Visible)
                h = panelManual.Height;
            Int32 l = 0;
            if (textBoxLog.Visible)
                l = textBoxLog.Height;
            this.Height = h + panelUpdate.Height + l + 30;
        }

        private void buttonComSet_Click(object sender, EventArgs e)
        {
            try
            {
                // Launches the separate settings program from the application folder. Any start
                // error is shown in a message box.
                System.Diagnostics.Process.Start(Application.StartupPath + "\\CommunicationSettings.exe");
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
