/*
 * Moves device settings between a .set file and the device through the Communication library, in
 * either direction. The button handlers, and the Shown event in command-line mode, load
 * Communication.cnf into Configuration and start one worker thread. That thread opens the port,
 * runs downloadSettings or uploadSettings, and closes the connection. In BACnet mode download uses
 * the first marked device and upload uses every marked device. The worker reaches controls only
 * through the Invoke delegates built in the constructor. The shared thread field lets the click
 * handlers refuse a second transfer and lets the closing code abort a running one.
 */
namespace SettingsTool
{
    using System;
    using System.Windows.Forms;
    using Communication;
    using System.IO;
    using System.Threading;

    public partial class MainForm : Form
    {
        #region Construct
        /// <summary>
        /// Only args[0] is used, as the settings file path; an empty path leaves the form in manual
        /// mode.
        /// </summary>
        public MainForm(string[] args)
        {
            InitializeComponent();

            //Create delegates
            updateLogBeltInvoke = new UpdateLogBelt(printLogBelt);
            // The delegates must exist before any worker thread starts, because every Invoke call
            // in download, upload and the two settings methods passes one of these fields.
            setTotalLabelInvoke = new SetTotalLabel(setTotalLabel);
            showTotalProgressInvoke = new ShowTotalProgress(showTotalProgress);
            showMessageInvoke = new ShowMessage(showMessage);

            if (args != null && args.Length > 0)
                textBoxPath.Text = args[0];

            // Removes at most one leading and one trailing double quote, so an argument that
            // arrives as "my file.set" with its quotes kept becomes my file.set.
            if (textBoxPath.Text.Length > 0)
            {
                if (textBoxPath.Text[0] == '"')
                    textBoxPath.Text = textBoxPath.Text.Substring(1);
                if (textBoxPath.Text[textBoxPath.Text.Length - 1] == '"')
                    textBoxPath.Text = textBoxPath.Text.Substring(0, textBoxPath.Text.Length - 1);
            }

            // With no path both panels are shown and the buttons start each transfer.
            if (textBoxPath.Text == "")
                Height = (panelManual.Height + panelUpdate.Height) + 40; //40 for window header
            else
            {
                // A path switches to automatic mode, where only the progress panel shows.
                // showMessage checks panelManual.Visible being false and then disposes the form
                // once its message box is dismissed.
                panelManual.Visible = false;
                Height = panelUpdate.Height + 40; //40 for window header
                // The upload starts as soon as the form is shown.
                Shown += buttonUpload_Click;
            }
        }
        #endregion Construct

        #region On Form Close
        /// <summary>
        /// Also called directly with null arguments from showMessage and buttonCancel_Click, so it
        /// must not use sender or e. It aborts a worker that is still running, then closes the
        /// connection.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (thread != null)
                if (thread.IsAlive)
                    thread.Abort();

            // Runs even when no transfer was started.
            Connection.Close();
        }
        #endregion

        #region Browse for settings file
        /// <summary>
        /// The chosen path only fills textBoxPath; nothing is read until Upload is pressed.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Filter = "bin files (*.set)|*.set";
            openFileDialog.InitialDirectory = Environment.CurrentDirectory;

            // Cancelling the dialog keeps the previous path.
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                textBoxPath.Text = openFileDialog.FileName;

            openFileDialog.Dispose();
        }
        #endregion

        #region Update log belt
        /// <summary>
        /// These delegate and field pairs let the worker thread change controls: it passes them to
        /// Invoke, which runs the method on the UI thread and waits until it returns.
        /// </summary>
        private delegate void UpdateLogBelt(string text);
        private UpdateLogBelt updateLogBeltInvoke;
        void printLogBelt(string text)
        {
            labelLog.Text = text;
        }

        private delegate void ShowTotalProgress(int p);
        private ShowTotalProgress showTotalProgressInvoke;
        /// <summary>
        /// ProgressBar rejects a Value outside Minimum..Maximum (0..100 by default); upload passes
        /// 0 and whole percentages up to 100.
        /// </summary>
        void showTotalProgress(int p)
        {
            progressBarTotal.Value = p;
        }

        private delegate void SetTotalLabel(string text);
        private SetTotalLabel setTotalLabelInvoke;
        void setTotalLabel(string text)
        {
            labelTotal.Text = text;
        }
        #endregion

        #region Show never informations
        /// <summary>
        /// The button set and icon are passed through unchanged to MessageBox.Show; the user's
        /// answer is kept in dialogResult.
        /// </summary>
        private delegate void ShowMessage(string text, string name, MessageBoxButtons mbb, MessageBoxIcon mbi);
        private ShowMessage showMessageInvoke;
        private DialogResult dialogResult;
        /// <summary>
        /// Runs on the UI thread through showMessageInvoke, so the modal box blocks the worker that
        /// invoked it until it is dismissed.
        /// </summary>
        void showMessage(string text, string name, MessageBoxButtons mbb, MessageBoxIcon mbi)
        {
            labelLog.Text = "";
            dialogResult = MessageBox.Show(this, text, name, mbb, mbi);
            // In automatic mode any OK-style box, and a Yes/No box answered with anything but Yes,
            // stops the worker, closes the connection and disposes the form. In manual mode the
            // form stays open.
            if ((mbb == MessageBoxButtons.YesNo && dialogResult != DialogResult.Yes && panelManual.Visible == false) || (mbb != MessageBoxButtons.YesNo && panelManual.Visible == false))
            {
                MainForm_FormClosing(null, null);
                Dispose(true);
            }
        }
        #endregion

        #region Upload
        private Thread thread;
        /// <summary>
        /// Also attached to Shown in automatic mode, where the form itself is the sender.
        /// </summary>
        private void buttonUpload_Click(object sender, EventArgs e)
        {
            // Only one transfer runs at a time; a click while the worker is alive is ignored.
            if (thread != null && thread.IsAlive)
                return;
            //Read configuration
            try
            {
                // Configuration is reloaded on every start, so changes saved by
                // CommunicationSettings.exe take effect without restarting; later code reads
                // Configuration.Current.
                Configuration.readConfiguration(Application.StartupPath + "\\Communication.cnf");
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A missing or unreadable configuration ends the program, since no transfer can
                // run without it.
                Dispose(true);
                return;
            }

            //Run thread
            ThreadStart ts = upload;
            // The transfer runs off the UI thread so the window keeps repainting while it waits on
            // device replies.
            thread = new Thread(ts);
            thread.Start();
        }
        #endregion Upload

        #region Download
        /// <summary>
        /// Same guard and configuration load as buttonUpload_Click, followed by a choice of target
        /// file.
        /// </summary>
        private void buttonDownload_Click(object sender, EventArgs e)
        {
            if (thread != null && thread.IsAlive)
                return;
            //Read configuration
            try
            {
                Configuration.readConfiguration(Application.StartupPath + "\\Communication.cnf");
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Dispose(true);
                return;
            }

            //Browse
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.Title = "Setup settings file";
            saveFileDialog.InitialDirectory = Environment.CurrentDirectory;
            saveFileDialog.Filter = "Settings Files (*.set)|*.set";

            // Cancelling the save dialog returns before any port is opened.
            if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                saveFileDialog.Dispose();
                return;
            }
            // downloadSettings takes its output path from textBoxPath, so the chosen name must be
            // stored there before the thread starts.
            textBoxPath.Text = saveFileDialog.FileName;

            saveFileDialog.Dispose();

            ThreadStart ts = download;
            thread = new Thread(ts);
            thread.Start();
        }
        #endregion Download

        #region Download Settings
        /// <summary>
        /// Returns true only when both identity replies arrive and every register block is read and
        /// written to the file. It writes the device name, CR LF, the application name, CR LF, and
        /// then the raw register bytes, which is the layout uploadSettings checks.
        /// </summary>
        private bool downloadSettings() //For BACnet only
        {
            byte[] buffer = new byte[2048];
            int retryErr = 0;
            // counter is passed to every Send and Receive in this method and grows by one per
            // attempt, wrapping from 255 to 0.
            byte counter = 0;
            int rec;
            buffer[0] = Configuration.Current.DeviceAddr;

            //Check if can connect
            buffer[1] = 17;

            // Up to three tries. A reply counts only if it is 18 bytes long, echoes the device
            // address and has byte 1 no greater than 128; one good reply sets retryErr to 0 and
            // ends the loop.
            do
            {
                try
                {
                    Connection.Send(buffer, 2, counter);
                    rec = Connection.Receive(ref buffer, counter);
                }
                catch
                {
                    rec = 0;
                }
                counter++;

                //IOLT
                if (rec != 18 || buffer[0] != Configuration.Current.DeviceAddr || buffer[1] > 128)
                    retryErr++;
                else
                    retryErr = 0;
            } while (retryErr > 0 && retryErr < 3);

            //IOLT
            if (retryErr > 0)
            {
                Connection.Close();
                this.Invoke(showMessageInvoke, new object[]{"Can't connect to device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                return false;
            }

            //======

            //Read device name
            string name = "";
            // The name is taken from reply bytes 7 to 17: at most 11 characters, stopping early at
            // a 0 or 0xff byte.
            for (int i = 0; i < 11; i++)
            {
                if (buffer[7 + i] == 0 || buffer[7 + i] == 0xff)
                    break;

                name += Convert.ToChar(buffer[7 + i]);
            }

            //Falidate name
            if (name.Length == 0)
            {
                this.Invoke(showMessageInvoke, new object[]{"Device name is empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                return false;
            }

            //Write name to request
            buffer[0] = Configuration.Current.DeviceAddr;
            // Same request and retry rule as above, but with 124 in byte 1; the reply carries the
            // application name at the same offsets.
            buffer[1] = 124;

            //Send query
            do
            {
                try
                {
                    Connection.Send(buffer, 2, counter);
                    rec = Connection.Receive(ref buffer, counter);
                }
                catch
                {
                    rec = 0;
                }
                counter++;

                //IOLT
                if (rec != 18 || buffer[0] != Configuration.Current.DeviceAddr || buffer[1] > 128)
                    retryErr++;
                else
                    retryErr = 0;
            } while (retryErr > 0 && retryErr < 3);

            //IOLT
            if (retryErr > 0)
            {
                Connection.Close();
                this.Invoke(showMessageInvoke, new object[]{"Can't get application info!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                return false;
            }

            //======

            //Read application name
            string appName = "";
            for (int i = 0; i < 11; i++)
            {
                if (buffer[7 + i] == 0 || buffer[7 + i] == 0xff)
                    break;

                appName += Convert.ToChar(buffer[7 + i]);
            }

            //Falidate name
            if (appName.Length == 0)
            {
                this.Invoke(showMessageInvoke, new object[]{"Application info is empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                return false;
            }

            //Create file...
            FileStream s;
            try
            {
                // FileMode.Create replaces an existing file of that name.
                s = new FileStream(textBoxPath.Text, FileMode.Create);
            }
            catch (Exception)
            {
                this.Invoke(showMessageInvoke, new object[]{"Can't write settings to file", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                return false;
            }

            //Write to file
            try
            {
                // h counts registers and data holds bytes, so block h starts at data[h * 2]. The
                // loop repeats a failed block until the third failure, and moves on only while a
                // reply's byte 2 is 252, i.e. a full 126-register block.
                int h = 0; //Address
                byte[] data = new byte[4096]; //Data to write
                int pos = 0; //Data size

                //Read input registers
                do
                {
                    //Build query
                    buffer[0] = Configuration.Current.DeviceAddr;
                    // Each request asks for 126 registers (bytes 4 and 5) starting at register h
                    // (bytes 2 and 3).
                    buffer[1] = (byte)ModbusFunct.READ_REG;
                    buffer[2] = (byte)(h >> 8); //Start address Hi
                    buffer[3] = (byte)h; //Start address Lo

                    buffer[4] = 0;
                    buffer[5] = 126;

                    //Get settings of device
                    try
                    {
                        Connection.Send(buffer, 6, counter);
                        rec = Connection.Receive(ref buffer, counter);
                    }
                    catch
                    {
                        rec = 0;
                    }
                    counter++;

                    //IOLT
                    if (rec < 4 || buffer[1] >= 128)
                    {
                        retryErr++;

                        if (retryErr >= 3)
                        {
                            s.Close();
                            this.Invoke(showMessageInvoke, new object[]{"Can't read settings from device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                            return false;
                        }
                    }
                    else
                    {
                        retryErr = 0;

                        //Parse data
                        for (int i = 0; i < (rec - 3); i++)
                        {
                            // data holds 4096 bytes, which is 2048 registers; a block that would
                            // write past that ends the download as a failure.
                            if ((h * 2 + i) < 4096)
                                data[h * 2 + i] = buffer[i + 3];
                            else
                            {
                                s.Close();
                                this.Invoke(showMessageInvoke, new object[]{"Can't read settings from device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                                return false;
                            }
                        }

                        pos += (rec - 3);
                        h += 126;
                    }
                } while (retryErr > 0 || ((int)buffer[2] / 2) == 126);

                //Write...
                foreach (char i in name)
                    s.WriteByte((byte)i);
                // CR LF closes each header line; uploadSettings reads up to the 0x0d and then
                // skips one byte.
                s.WriteByte(0x0d);
                s.WriteByte(0x0a);
                foreach (char i in appName)
                    s.WriteByte((byte)i);
                s.WriteByte(0x0d);
                s.WriteByte(0x0a);
                // Only pos bytes are written, the total actually received, not the whole 4096-byte
                // buffer.
                for (int i = 0; i < pos; i++)
                    s.WriteByte(data[i]);

                s.Close();
            }
            catch (Exception)
            {
                // A write error closes the file and returns false without a message, so download
                // shows nothing in that case.
                s.Close();
                return false;
            }

            return true;
        }
        #endregion

        #region Upload
        /// <summary>
        /// Confirms the connected device's name and application match the two header lines of the
        /// file, then writes the rest of the file to the device in blocks of up to 124 registers.
        /// Returns true only if every block is acknowledged.
        /// </summary>
        private bool uploadSettings() //For BACnet only
        {
            byte[] buffer = new byte[2048];
            int retryErr = 0;
            byte counter = 0;
            int rec;
            buffer[0] = Configuration.Current.DeviceAddr;

            //Check if can connect
            buffer[1] = 17;

            do
            {
                try
                {
                    Connection.Send(buffer, 2, counter);
                    rec = Connection.Receive(ref buffer, counter);
                }
                catch
                {
                    rec = 0;
                }
                counter++;

                //IOLT
                if (rec != 18 || buffer[0] != Configuration.Current.DeviceAddr || buffer[1] > 128)
                    retryErr++;
                else
                    retryErr = 0;
            } while (retryErr > 0 && retryErr < 3);

            //IOLT
            if (retryErr > 0)
            {
                // In BACnet mode the connection stays open, so upload can go on to the next marked
                // device.
                if (Configuration.Current.ComMode != ComModeType.BACnet)
                    Connection.Close();
                this.Invoke(showMessageInvoke, new object[]{"Can't connect to device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                return false;
            }

            //======

            //Read device name
            string name = "";
            for (int i = 0; i < 11; i++)
            {
                if (buffer[7 + i] == 0 || buffer[7 + i] == 0xff)
                    break;

                name += Convert.ToChar(buffer[7 + i]);
            }

            //Falidate name
            if (name.Length == 0)
            {
                this.Invoke(showMessageInvoke, new object[]{"Device name is empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                return false;
            }

            //Write name to request
            buffer[0] = Configuration.Current.DeviceAddr;
            buffer[1] = 124;

            //Send query
            do
            {
                try
                {
                    Connection.Send(buffer, 2, counter);
                    rec = Connection.Receive(ref buffer, counter);
                }
                catch
                {
                    rec = 0;
                }
                counter++;

                //IOLT
                if (rec != 18 || buffer[0] != Configuration.Current.DeviceAddr || buffer[1] > 128)
                    retryErr++;
                else
                    retryErr = 0;
            } while (retryErr > 0 && retryErr < 3);

            //IOLT
            if (retryErr > 0)
            {
                if (Configuration.Current.ComMode != ComModeType.BACnet)
                    Connection.Close();
                this.Invoke(showMessageInvoke, new object[]{"Can't get application info!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                return false;
            }

            //======

            //Read application name
            string appName = "";
            for (int i = 0; i < 11; i++)
            {
                if (buffer[7 + i] == 0 || buffer[7 + i] == 0xff)
                    break;

                appName += Convert.ToChar(buffer[7 + i]);
            }

            //Falidate name
            if (appName.Length == 0)
            {
                this.Invoke(showMessageInvoke, new object[]{"Application info is empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                return false;
            }

            //Open file...
            FileStream s = null;
            try
            {
                // FileMode.Open fails on a missing file, which is reported here before anything is
                // sent to the device.
                s = new FileStream(textBoxPath.Text, FileMode.Open);
            }
            catch (Exception)
            {
                this.Invoke(showMessageInvoke, new object[]{"Can't open settings file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                return false;
            }

            //Write to device
            try
            {
                // Resets the bar for this device; in BACnet mode upload then sets it to the share
                // of devices done.
                this.Invoke(showTotalProgressInvoke, new object[]{0});

                //Read headers
                string headerName = "";
                string headerAppName = "";
                // At end of file ReadByte returns -1, which Convert.ToChar rejects with an
                // exception. The empty catch stops reading, and the partial header then fails the
                // comparisons below.
                try
                {
                    int c;
                    while ((c = s.ReadByte()) != 0x0d) headerName += Convert.ToChar(c);
                    s.ReadByte();
                    while ((c = s.ReadByte()) != 0x0d) headerAppName += Convert.ToChar(c);
                    s.ReadByte();
                }
                catch (Exception) { }
                // A file saved from another device or application is refused before any register
                // is written.
                if (name != headerName)
                {
                    s.Close();
                    this.Invoke(showMessageInvoke, new object[] { "Connected device is different then settings file!\n\rConnected device name: " + name + ".", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error });
                    return false;
                }
                if (appName != headerAppName)
                {
                    s.Close();
                    this.Invoke(showMessageInvoke, new object[] { "Connected device have different application then settings file!\n\rConnected device application name: " + appName + ".", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error });
                    return false;
                }

                //Update log
                this.Invoke(updateLogBeltInvoke, new object[]{"Connected to " + name});

                //Read main settings
                byte[] val = new byte[4096];
                // Everything after the two header lines is read into val as register data, at most
                // 4096 bytes.
                int valSize = s.Read(val, 0, 4096); //n - size of data to write
                // Connection.SetInterval(5) is applied unless the name starts with ELP07, ELP09 or
                // ELP10 or the mode is RegularCom.
                if (name.Substring(0, 5) != "ELP07" &&
                    name.Substring(0, 5) != "ELP09" &&
                    name.Substring(0, 5) != "ELP10" &&
                    Configuration.Current.ComMode != ComModeType.RegularCom)
                {
                    Connection.SetInterval(5);
                }

                //Restore everything...
                int p = 0, size = 0;
                retryErr = 0;
                // p is the start register and size the bytes done. Example with 600 bytes: blocks
                // of 248 at p = 0 and p = 124, then the remaining 104 bytes at p = 248 as 52
                // registers; size reaches 744 and the loop ends.
                while (size < valSize)
                {
                    //Build query
                    int bufSize = (valSize - size) >= 248 ? 248 : (valSize - size);
                    buffer[0] = Configuration.Current.DeviceAddr;
                    buffer[1] = (byte)ModbusFunct.PRESET_MREG;
                    buffer[2] = (byte)(p >> 8); //Start address Hi
                    buffer[3] = (byte)p; //Start address Lo
                    buffer[4] = 0; //Num of reg Hi
                    // The register count is the byte count halved and byte 6 repeats the byte
                    // count. The register data follows from buffer[7], which is why bufSize + 7
                    // bytes are sent.
                    buffer[5] = (byte)(bufSize / 2); //Num of reg Lo
                    buffer[6] = (byte)bufSize;

                    // Register p starts at byte p * 2 in val, matching the layout downloadSettings
                    // wrote.
                    for (int i = 0; i < bufSize; i++)
                        buffer[i + 7] = val[p * 2 + i];

                    //Send data
                    try
                    {
                        Connection.Send(buffer, bufSize + 7, counter);
                        rec = Connection.Receive(ref buffer, counter);
                    }
                    catch
                    {
                        rec = 0;
                    }
                    counter++;

                    //IOLT
                    if (rec < 6 || buffer[1] >= 128)
                    {
                        retryErr++;

                        // The third failed try of one block ends the upload; earlier failures wait
                        // 200 ms and resend the same block.
                        if (retryErr >= 3)
                        {
                            this.Invoke(showMessageInvoke, new object[]{"Can't restore variables values to device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                            s.Close();
                            return false;
                        }
                        else
                            Thread.Sleep(200);
                    }
                    else
                    {
                        retryErr = 0;

                        // Moves by a full block even after a shorter final one; size then passes
                        // valSize and the loop ends.
                        size += 248;
                        p += 124;
                    }
                }

                s.Close();
            }
            catch (Exception)
            {
                if (s != null)
                    s.Close();
                return false;
            }

            return true;
        }
        #endregion

        #region Download thread
        /// <summary>
        /// Runs on the worker thread. It first spins until the form's handle exists, because Invoke
        /// needs one.
        /// </summary>
        private void download()
        {
            while (!this.Created) ;

            /* Initialize */
            try
            {
                this.Invoke(updateLogBeltInvoke, new object[]{"Try to open communication port..."});
                // ComOpen returning false is turned into an exception so both failure kinds share
                // one message and Connection.Close.
                if (!Connection.ComOpen(false))
                    throw new Exception("Can't open communication port");
            }
            catch (Exception ex)
            {
                Connection.Close();
                this.Invoke(showMessageInvoke, new object[]{ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                return;
            }

            bool ok = true;
            // In BACnet mode only the first marked device is downloaded; its address and IP are
            // set on the connection before the transfer.
            if (Configuration.Current.ComMode == ComModeType.BACnet)
            {
                foreach (DeviceCom i in Configuration.Current.Devices)
                    if (i.Marked)
                    {
                        Connection.SetBACnetAddress(i.Address, i.IP);
                        this.Invoke(setTotalLabelInvoke, new object[]{"Total progress for device instance " + i.Instance.ToString() + ":"});
                        ok = downloadSettings();
                        break;
                    }
            }
            else
            {
                ok = downloadSettings();
            }

            // Closes the connection for both results; errors have already been shown inside
            // downloadSettings except when writing the file failed.
            Connection.Close();
            //Finish
            if (ok)
            {
                this.Invoke(setTotalLabelInvoke, new object[]{""});
                // In automatic mode this message also disposes the form through showMessage.
                this.Invoke(showMessageInvoke, new object[]{"Settings downloading finished.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information});
            }
        }
        #endregion

        #region Upload thread
        /// <summary>
        /// Like download, but in BACnet mode it uploads to every marked device in the order
        /// Configuration.Current.Devices lists them.
        /// </summary>
        private void upload()
        {
            while (!this.Created) ;

            /* Initialize */
            try
            {
                this.Invoke(updateLogBeltInvoke, new object[]{"Try to open communication port..."});
                if (!Connection.ComOpen(false))
                    throw new Exception("Can't open communication port");
            }
            catch (Exception ex)
            {
                Connection.Close();
                this.Invoke(showMessageInvoke, new object[]{ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error});
                return;
            }

            bool ok = true;
            if (Configuration.Current.ComMode == ComModeType.BACnet)
            {
                // Marked devices are counted first so the bar can show the share done: with 4
                // marked devices it reads 25, 50, 75 and 100.
                int num = 0;
                foreach (DeviceCom i in Configuration.Current.Devices)
                    if (i.Marked)
                        num++;

                int j = 0;
                foreach (DeviceCom i in Configuration.Current.Devices)
                    if (i.Marked)
                    {
                        Connection.SetBACnetAddress(i.Address, i.IP);
                        this.Invoke(setTotalLabelInvoke, new object[]{"Total progress for device instance " + i.Instance.ToString() + ":"});
                        // ok keeps only the last device's result, so the final message depends on
                        // that device alone.
                        ok = uploadSettings();
                        j++;
                        this.Invoke(showTotalProgressInvoke, new object[]{j * 100 / num});
                    }
            }
            else
            {
                ok = uploadSettings();
            }

            Connection.Close();
            //Finish
            if (ok)
            {
                this.Invoke(showMessageInvoke, new object[]{"Settings upload finished.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information});
            }
        }
        #endregion

        #region Start communication setting
        /// <summary>
        /// Starts CommunicationSettings.exe from the program's own folder and does not wait for it;
        /// a failure to start is only shown.
        /// </summary>
        private void buttonComSet_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(Application.StartupPath + "\\CommunicationSettings.exe");
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Cancel uploading/downloading
        /// <summary>
        /// Stops the worker and closes the connection through MainForm_FormClosing, reports the
        /// cancel, then disposes the form in both modes.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            MainForm_FormClosing(null, null);
            MessageBox.Show(this, "Settings uploading/downloading canceled", "Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Dispose(true);
        }
        #endregion
    }
}
