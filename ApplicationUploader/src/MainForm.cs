/*
 * Uploads a compiled project from a directory to a device through the Communication library's
 * Connection, showing progress in a form. The constructor takes the directory and two flags from
 * the command line; when a path is given it hides the manual panel and starts the upload once the
 * form is shown. buttonUpdate_Click reads the communication settings and starts a worker thread
 * running download, which opens the port and runs downloadDevice once, or once per marked device
 * in BACnet mode. downloadDevice checks the device name against project.inf, sends each project
 * file through downloadFile, then sets password, version and clock and can restore saved
 * registers. The worker touches controls only through the delegate fields passed to Invoke, and
 * showMessage can close and dispose the form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Diagnostics;
using Communication;

namespace ApplicationUploader
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Filled by downloadDevice from the device-info reply. downloadFile reads its first five
        /// characters to choose the frame layout, so it must be set before any file is sent.
        /// downloadDevice returns early when the name is shorter than five characters, so
        /// Substring(0, 5) in downloadFile always has enough characters.
        /// </summary>
        private string deviceName;

        //Invokes declaration
        private delegate void UpdateLog(string text);
        /// <summary>
        /// Each of these delegate fields wraps one UI update method. The worker thread passes them
        /// to Control.Invoke, so the update runs on the UI thread and the worker waits until it has
        /// finished.
        /// </summary>
        private UpdateLog updateLogInvoke;

        private delegate void UpdateLogBelt(string text);
        private UpdateLogBelt updateLogBeltInvoke;

        private delegate void SetTotalLabel(string text);
        private SetTotalLabel setTotalLabelInvoke;

        private delegate void ShowTotalProgress(int p);
        private ShowTotalProgress showTotalProgressInvoke;

        private delegate void SetLabel(string text);
        private SetLabel setLabelInvoke;

        private delegate void ShowProgress(int p);
        private ShowProgress showProgressInvoke;

        /// <summary>
        /// Because Invoke blocks, the worker thread stays paused while this message box is open,
        /// until the user closes it.
        /// </summary>
        private delegate void ShowMessage(string text, string name, MessageBoxButtons mbb, MessageBoxIcon mbi);
        private ShowMessage showMessageInvoke;

        /// <summary>
        ///  Variables to store thread and button result
        /// </summary>
        private Thread thread;
        /// <summary>
        /// Holds the button the user pressed in the last box shown by showMessage. It is written on
        /// the UI thread.
        /// </summary>
        private DialogResult dialogResult;

        /// <summary>
        /// Command-line form: args[0] is the project directory, args[1] equal to "1" ticks
        /// HMI-only, and args[2] equal to "1" ticks restore-settings. Any other value leaves the
        /// check box as designed.
        /// </summary>
        public MainForm(string[] args)
        {
            InitializeComponent();

            //Initialize invokes
            updateLogInvoke = new UpdateLog(printLog);
            updateLogBeltInvoke = new UpdateLogBelt(printLogBelt);
            setTotalLabelInvoke = new SetTotalLabel(setTotalLabel);
            showTotalProgressInvoke = new ShowTotalProgress(showTotalProgress);
            setLabelInvoke = new SetLabel(setLabel);
            showProgressInvoke = new ShowProgress(showProgress);
            showMessageInvoke = new ShowMessage(showMessage);

            //Check command-line arguments
            if (args != null && args.Length > 0)
            {
                textBoxPath.Text = args[0];
                // Strips one leading and one trailing quote. For example, an argument of "C:\proj"
                // with its quotes becomes C:\proj and then C:\proj\ below.
                if (textBoxPath.Text[0] == '\"')
                    textBoxPath.Text = textBoxPath.Text.Substring(1);
                if (textBoxPath.Text[textBoxPath.Text.Length - 1] == '\"')
                    textBoxPath.Text = textBoxPath.Text.Substring(0, textBoxPath.Text.Length - 1);
                // A trailing backslash is required because later code appends file names such as
                // project.inf and version.bin straight onto this text.
                if (textBoxPath.Text[textBoxPath.Text.Length - 1] != '\\')
                    textBoxPath.Text += '\\';
                if (args.Length > 1)
                {
                    if (args[1] == "1")
                        checkBoxHMIOnly.Checked = true;
                    if ((args.Length > 2) && (args[2] == "1"))
                        checkBoxRestore.Checked = true;
                }
            }

            //Check if application is run manually or from command-line
            if (textBoxPath.Text == "")
            {
                //Show panel with manual path select control
                this.Height = panelManual.Height + panelUpdate.Height + 30;
            }
            else
            {
                // With a path given, only the progress panel is shown and the upload starts as
                // soon as the form is shown.
                panelManual.Visible = false;
                // The form height is the sum of the visible panels plus 30.
                // checkBoxShowLogs_CheckedChanged uses the same formula.
                this.Height = panelUpdate.Height + 30;

                //Automatically run application uploading from command-line
                this.Shown += buttonUpdate_Click;
            }
        }

        /// <summary>
        /// Also called directly, with null arguments, by showMessage and buttonCancel_Click. It
        /// aborts a running upload thread and closes the connection, so the device port is released
        /// on every path that ends the form.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            //Kill working thread if it is running
            if (thread != null && thread.IsAlive)
                thread.Abort();

            Connection.Close();
        }

        //-----------Interface event handlers------------
        #region /// Form Event Handlers ///

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            // Starts in the current working directory. The chosen path gets a trailing backslash
            // so it matches the form the constructor produces from the command line.
            FolderBrowserDialog folder = new FolderBrowserDialog();
            folder.Description = "Please choose application files directory";
            folder.SelectedPath = Environment.CurrentDirectory;
            if (folder.ShowDialog(this) == DialogResult.OK)
            {
                // FolderBrowserDialog returns the path without a trailing separator, so one is
                // appended here.
                textBoxPath.Text = folder.SelectedPath + "\\";
            }
            folder.Dispose();
        }

        /// <summary>
        /// Appends the text, then selects the last character and scrolls to it, so the newest log
        /// line stays in view.
        /// </summary>
        private void printLog(string text)
        {
            textBoxLog.Text += text;
            textBoxLog.Select(textBoxLog.Text.Length - 1, 1);
            textBoxLog.ScrollToCaret();
        }

        /// <summary>
        /// Unlike printLog, this replaces the one-line status label rather than appending to it.
        /// </summary>
        private void printLogBelt(string text)
        {
            labelLog.Text = text;
        }

        private void setLabel(string text)
        {
            label.Text = text;
        }

        /// <summary>
        /// The overall bar's Maximum is 6, and downloadDevice reports the steps 0 through 6. A
        /// value outside the bar's range makes ProgressBar throw.
        /// </summary>
        private void showTotalProgress(int p)
        {
            progressBarTotal.Value = p;
        }

        private void setTotalLabel(string text)
        {
            labelTotal.Text = text;
        }

        /// <summary>
        /// Receives a percentage from downloadFile. The bar keeps its default range of 0 to 100.
        /// </summary>
        private void showProgress(int p)
        {
            progressBar.Value = p;
        }

        /// <summary>
        /// Runs on the UI thread through Invoke. After the box closes, the form shuts down when it
        /// was started from the command line (panelManual hidden) and the box was not YesNo or was
        /// not answered Yes. It also shuts down for an Asterisk icon in either mode.
        /// MessageBoxIcon.Information has the same value as Asterisk, so the final "finished" box
        /// closes the form even after a manual upload. Error boxes in manual mode leave the form
        /// open so the user can try again.
        /// </summary>
        private void showMessage(string text, string name, MessageBoxButtons mbb, MessageBoxIcon mbi)
        {
            labelLog.Text = "";
            dialogResult = MessageBox.Show(this, text, name, mbb, mbi);
            if ((mbb == MessageBoxButtons.YesNo && dialogResult != DialogResult.Yes && panelManual.Visible == false) || mbi == MessageBoxIcon.Asterisk || (mbb != MessageBoxButtons.YesNo && panelManual.Visible == false))
            {
                this.MainForm_FormClosing(null, null);
                Dispose(true);
            }
        }

        /// <summary>
        /// Also attached to the Shown event for command-line runs. Clicks are ignored while an
        /// upload thread is still alive, so only one worker talks to the port at a time.
        /// </summary>
        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            if (thread != null && thread.IsAlive)
                return;
            textBoxLog.Text = "";

            // The settings file is read on every upload. Changes saved by the communication
            // settings tool therefore take effect on the next click without restarting the form.
            try
            {
                //Read communication settings file
                Configuration.readConfiguration(Application.StartupPath + "\\Communication.cnf");
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A settings error ends the form in both manual and command-line mode.
                Dispose(true);
                return;
            }

            // All device traffic and waiting happen on this thread, so the UI stays responsive.
            // The thread reaches the controls only through the Invoke delegates.
            ThreadStart ts = new ThreadStart(download);
            thread = new Thread(ts);
            thread.Start();
        }

        //Download single compiled file to PLC
        private byte downloadFile(string file, byte command)
        {
            // Sends one file, found as file.bin or else file.hex, after switching the device into
            // the mode given by command. Return codes: 0 sent, 1 empty file, 2 no file, 3 mode not
            // entered or configured password rejected, 4 typed password rejected, 5 transfer
            // failed on three whole attempts. time counts failed whole-file attempts: the outer
            // loop reopens the file and repeats the handshake from the start.
            int time = 0;
            byte error = 0;
            string password = "";
            do
            {
                FileStream fs = null; FileInfo fi;
                try
                {
                    // The .bin file takes priority. fi always describes whichever file was
                    // actually opened, because it is created right after that stream.
                    fs = new FileStream(file + ".bin", FileMode.Open);
                    fi = new FileInfo(file + ".bin");
                }
                catch (Exception) 
                {
                    try
                    {
                        fs = new FileStream(file + ".hex", FileMode.Open);
                        fi = new FileInfo(file + ".hex");
                    }
                    catch (Exception) 
                    {
                        if (fs != null) fs.Close();
                        return 2; 
                    }
                }
                // An empty file returns 1. For most steps downloadDevice treats 1 as "nothing to
                // send" and skips that step's finish command.
                if (fi.Length == 0)
                {
                    fs.Close();
                    return 1;
                }

                int position;
                // SRxBuffer carries the outgoing frames and STxBuffer receives the replies. 2048
                // bytes is far above the largest frame, which is 4 header bytes plus 256 data
                // bytes.
                byte[] STxBuffer = new byte[2048];
                byte[] SRxBuffer = new byte[2048];
                int length, recv_length, i;
                int errors = 0;
                // Handshake loop: send address, 0x7F and the mode command, then expect a 3-byte
                // reply. A reply of the wrong length, or a status byte of 0x80 or more without a
                // third byte of 4, counts as an error. After three errors the method returns 3. A
                // status above 0x80 with third byte 4 goes to the password branch. Note that a
                // status of exactly 0x80 with third byte 4 falls to the final else and counts as
                // success.
                do
                {
                    //Send escape sequence for entering programming mode
                    SRxBuffer[0] = Configuration.Current.DeviceAddr;
                    SRxBuffer[1] = 0x7F;
                    SRxBuffer[2] = command;
                    Connection.Send(SRxBuffer, 3, 0);

                    recv_length = Connection.Receive(ref STxBuffer, ref error);
                    if ((recv_length != 3) || (STxBuffer[1] >= 0x80 && STxBuffer[2] != 4))
                    {
                        errors++;
                    }
                    else if (STxBuffer[1] > 0x80 && STxBuffer[2] == 4)
                    {
                        ///Set password

                        errors++;
                        //If software password protection is on
                        if (Configuration.Current.SoftPassProt)
                        {
                            // Sends the configured password in an 11-byte frame: address, 0x7F,
                            // 15, then the first 8 characters padded with zeros. For example,
                            // "abc" becomes a b c 0 0 0 0 0. Each character is cast to byte, which
                            // keeps only its low 8 bits. Up to three tries; a 3-byte reply with a
                            // status below 0x80 ends the loop.
                            int rxPassTime = 0;
                            do
                            {
                                //Encode escape sequence for sending of password
                                SRxBuffer[0] = Configuration.Current.DeviceAddr;
                                SRxBuffer[1] = 0x7F;
                                SRxBuffer[2] = 15;
                                for (i = 0; i < Configuration.Current.SoftPassword.Length && i < 8; i++)
                                    SRxBuffer[i + 3] = (byte)Configuration.Current.SoftPassword[i];
                                // Keeping the configured password here means a later attempt with
                                // time > 0, which skips the dialog, sends it again.
                                password = Configuration.Current.SoftPassword;
                                for (; i < 8; i++)
                                    SRxBuffer[i + 3] = 0;

                                //Send password
                                Connection.Send(SRxBuffer, (byte)11, 0);

                                //Receive
                                recv_length = Connection.Receive(ref STxBuffer, ref error);
                                if ((recv_length != 3) || (STxBuffer[1] >= 0x80))
                                {
                                    rxPassTime++;
                                }
                                else
                                    rxPassTime = 0;
                            } while (rxPassTime > 0 && rxPassTime < 3);

                            if (rxPassTime >= 3)
                            {
                                fs.Close();
                                return 3;
                            }
                        }

                        // Runs when the last reply still asks for a password (status above 0x80,
                        // third byte 4 or 3). This happens either after the configured password
                        // failed to satisfy the device or when software protection is off. The
                        // user is prompted only on the first whole-file attempt (time == 0); later
                        // attempts reuse the stored password.
                        if (recv_length == 3 && STxBuffer[1] > 0x80 && (STxBuffer[2] == 4 || STxBuffer[2] == 3))
                        {
                            // Ask for software password
                            if (time == 0)
                            {
                                SoftPass dialog = new SoftPass();
                                dialog.ShowDialog();
                                password = dialog.GetPassword();
                                dialog.Dispose();
                            }
                            int rxPassTime = 0;
                            do
                            {
                                // Send password
                                //Encode escape sequence for sending of password
                                SRxBuffer[0] = Configuration.Current.DeviceAddr;
                                SRxBuffer[1] = 0x7F;
                                SRxBuffer[2] = 15;
                                for (i = 0; i < password.Length && i < 8; i++)
                                    SRxBuffer[i + 3] = (byte)password[i];
                                for (; i < 8; i++)
                                    SRxBuffer[i + 3] = 0;

                                //Send password
                                Connection.Send(SRxBuffer, (byte)11, 0);

                                //Receive
                                recv_length = Connection.Receive(ref STxBuffer, ref error);
                                if ((recv_length != 3) || (STxBuffer[1] >= 0x80))
                                {
                                    rxPassTime++;
                                }
                                else
                                    rxPassTime = 0;
                            } while (rxPassTime > 0 && rxPassTime < 3);

                            // A rejected typed password returns 4, which downloadDevice reports as
                            // a probably incorrect password for some steps.
                            if (rxPassTime >= 3)
                            {
                                fs.Close();
                                return 4;
                            }
                        }
                    }
                    else
                        errors = 0;
                } while (errors > 0 && errors < 3);
                if (errors >= 3)
                {
                    fs.Close();                    
                    return 3;
                }

                // Transfer loop: each packet carries at most 256 bytes of the file. position
                // counts the bytes read so far and drives both loop exit and progress.
                position = 0;
                /// Targets other than ELP07, ELP09 and ELP10 get a packet number
                byte paketNo = 0;
                while (position < fi.Length)
                {
                    SRxBuffer[0] = Configuration.Current.DeviceAddr;
                    SRxBuffer[1] = 0x7F;
                    SRxBuffer[2] = 0x01;
                    int real_length; 
                    // Frame layout: address, 0x7F, 0x01, then a packet number byte for targets
                    // whose names do not start with ELP07, ELP09 or ELP10, then the data. A full
                    // 256-byte read therefore gives a frame of 260 bytes, or 259 for those three
                    // targets.
                    if (deviceName.Substring(0, 5) != "ELP09" && deviceName.Substring(0, 5) != "ELP07" && deviceName.Substring(0,5) != "ELP10")
                    {
                        SRxBuffer[3] = paketNo++;
                        real_length = fs.Read(SRxBuffer, 4, 256);
                        length = real_length + 4;
                    }
                    else
                    {
                        real_length = fs.Read(SRxBuffer, 3, 256);
                        length = real_length + 3;
                    }
                    // position advances before the send succeeds. A packet that is then abandoned
                    // leaves position below fi.Length, which keeps time from being reset below.
                    position += real_length;

                    // Resends the same frame up to three times. A good reply has a matching or
                    // zero error value, 3 bytes, and 0x7F as its second byte. The continue then
                    // jumps to the loop condition with sendErrors at 0, which ends the loop. A
                    // reply of FF FF counts as one failure. Any other bad reply counts as one
                    // failure for packet-numbered targets, but immediately ends the packet for
                    // ELP07, ELP09 and ELP10.
                    int sendErrors = 0;
                    do
                    {
                        Connection.Send(SRxBuffer, length, paketNo);
                        error = 0;
                        recv_length = Connection.Receive(ref STxBuffer, ref error);
                        if (error == 0 || error == paketNo)
                        {
                            if (recv_length == 3 && STxBuffer[1] == 0x7F)
                            {
                                sendErrors = 0;
                                continue;
                            }
                        }
                        if (recv_length == 3 && STxBuffer[1] == 0xFF && STxBuffer[2] == 0xFF)
                            sendErrors++;
                        else if (deviceName.Substring(0, 5) != "ELP09" && deviceName.Substring(0, 5) != "ELP07" && deviceName.Substring(0,5) != "ELP10")
                            sendErrors++;
                        else
                            sendErrors = 3;

                    } while (sendErrors > 0 && sendErrors < 3);
                    // Gives up on this pass. The outer loop restarts the whole file, including the
                    // handshake, and a third failed pass returns 5.
                    if (sendErrors >= 3)
                    {
                        time++;
                        break;
                    }

                    // The percentage uses long arithmetic because fi.Length is long. For example,
                    // 512 of 1024 bytes gives 50.
                    this.Invoke(this.showProgressInvoke, (int)((position * 100) / fi.Length));
                }
                fs.Close();
                // Only a fully sent file resets the attempt counter, which lets the outer loop
                // exit with 0.
                if (position == fi.Length)
                    time = 0;
            } while (time > 0 && time < 3);
            if (time >= 3)
                return 5;
            return 0;
        }

        /// <summary>
        /// Packs a value from 0 to 99 into two decimal nibbles. For example, 45 gives (4 &lt;&lt;
        /// 4) | 5 = 0x45. Values of 100 or more do not fit; 100 gives 0xA0.
        /// </summary>
        private byte toBCD(byte val)
        {
            byte bcd;
            bcd = (byte)((val / 10) << 4);
            bcd |= (byte)(val % 10);
            return bcd;
        }

        //Subroutine for uploading data to one device
        private bool downloadDevice()
        {
            // Runs the whole upload for the currently addressed device and returns true when the
            // sequence reaches its end. buf is reused for every request and reply. The total bar
            // advances through the steps: program 1, alarms 2, variable descriptions 3, menu 4,
            // BACnet 5, done 6.
            byte[] buf = new byte[2048];

            //Get Device Info from PLC
            int time = 0;
            // Device-info request: address and command 17. The reply must be 18 bytes, start with
            // this device's address, and have a second byte no higher than 0x80. Up to three
            // tries.
            buf[0] = Configuration.Current.DeviceAddr;
            buf[1] = 17;
            int length;
            byte DIDno;
            byte error;
            do
            {
                Connection.Send(buf, 2, 0);
                DIDno = 0;
                length = Connection.Receive(ref buf, ref DIDno);
                if (length != 18 || buf[0] != Configuration.Current.DeviceAddr || buf[1] > 0x80)
                {
                    time++;
                }
                else
                    time = 0;
            } while (time > 0 && time < 3);
            if (time > 0)
            {
                Connection.Close();
                this.Invoke(this.showMessageInvoke, "Can't connect to device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
   
            // The name is read from reply bytes 7 to 17 and stops at the first 0 or 255, so it
            // holds at most 11 characters.
            deviceName = "";
            for (int i = 0; i < 11; i++)
            {
                if (buf[7 + i] == 0 || buf[7 + i] == 255)
                    break;
                deviceName += (char)(buf[7 + i]);
            }
            if (deviceName.Length == 0)
            {
                this.Invoke(this.showMessageInvoke, "Device name is empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            FileStream fs = null;
            try
            {
                this.Invoke(this.showTotalProgressInvoke, 0);

                //Get project name from project.inf file
                string projectname = "";
                try
                {
                    // Only the first line of project.inf is used. A missing or empty file throws,
                    // for example when ReadLine returns null on an empty file. The empty catch
                    // then leaves projectname as "", which the length check below rejects.
                    StreamReader sr = new StreamReader(textBoxPath.Text + "project.inf");
                    string line = sr.ReadLine();
                    sr.Close();
                    for (int i = 0; i < line.Length; i++)
                        projectname += line[i];
                }
                catch (Exception) { }

                //Compair device and project names
                if (deviceName.Length < 5 || projectname.Length < 5 || deviceName.Substring(0, 5) != projectname.Substring(0, 5))
                {
                    this.Invoke(this.showMessageInvoke, "Connected device is different then project!\n\rConnected device name: " + deviceName + "\n\r\n\ror \"project.inf\" file is missing.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                //Show device information
                this.Invoke(this.updateLogBeltInvoke, "Connected to " + deviceName);
                this.Invoke(this.updateLogInvoke, "Connected to " + deviceName + "\r\n");

                // buffer holds the register bytes read back before the upload, stored at offset
                // register × 2. length_b counts those bytes, and the restore step writes back
                // exactly that many.
                byte[] buffer = new byte[4096]; int length_b = 0;
                //Get current variable values from PLC
                if (checkBoxRestore.Checked)
                {
                    this.Invoke(this.setLabelInvoke, "Reading current settings");
                    this.Invoke(this.updateLogInvoke, "Reading current settings\r\n");
                    // Read loop: each request asks for 126 registers, with the start address sent
                    // high byte first, and copies the reply data (from byte 3) to offset address ×
                    // 2. A full reply of 252 bytes moves on to the next block at address 126,
                    // offset 252. A shorter reply ends the loop. On a failed reply, continue jumps
                    // to the condition, which is still true because time > 0, so the same address
                    // is asked again, up to three times.
                    int address = 0;
                    time = 0;
                    do
                    {
                        buf[0] = Configuration.Current.DeviceAddr;
                        buf[1] = 0x03;
                        buf[2] = (byte)(address >> 8);
                        buf[3] = (byte)address;
                        buf[4] = 0;
                        buf[5] = 126;
                        Connection.Send(buf, 6, 0);
                        DIDno = 0;

                        length = Connection.Receive(ref buf, ref DIDno);
                        if (length < 4 || buf[1] >= 0x80)
                        {
                            time++;
                            if (time < 3)
                                continue; // Repeat cycle
                            this.Invoke(this.showMessageInvoke, "Can't read variables values from device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                        time = 0;

                        for (int i = 0; i < (length - 3); i++)
                        {
                            // The 4096-byte buffer fits 16 full blocks, 4032 bytes. A 17th block
                            // with more than 64 bytes hits this check and aborts the upload.
                            if ((address*2 + i) < 4096)
                                buffer[address*2 + i] = buf[i + 3];
                            else
                            {
                                this.Invoke(this.showMessageInvoke, "Can't read variables values from device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                        }
                        length_b += (length - 3);

                        address += 126;
                    } while (time > 0 || buf[2] / 2 == 126);
                }


                //Special settings for other targets
                if (deviceName.Substring(0, 5) != "ELP07" && deviceName.Substring(0, 5) != "ELP09" && deviceName.Substring(0, 5) != "ELP10")
                {
                    // These targets send packet numbers in downloadFile. Over non-Ethernet links
                    // they also get the longer timeout before any file is sent.
                    if (Configuration.Current.ComMode != ComModeType.Ethernet)
                        Connection.SetInterval(5); //Increase all timeouts up to 5 seconds
                }

                // HMI-only skips the program, default values and alarms, and their finish command
                // 4. It goes straight to the description, menu and BACnet steps.
                if (!checkBoxHMIOnly.Checked)
                {
                    //Upload program
                    this.Invoke(this.setLabelInvoke, "Program uploading...");
                    this.Invoke(this.updateLogInvoke, "Program uploading...\r\n");
                    // Mode command 0 sends the program file. Unlike the later steps, any nonzero
                    // result stops the upload here.
                    time = downloadFile(textBoxPath.Text + "project", 0);
                    switch (time)
                    {
                        case 2:
                            this.Invoke(this.showMessageInvoke, "Can't find compiled program!\nPlease compile project first.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        case 3:
                            this.Invoke(this.showMessageInvoke, "Can't set software upload mode on device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        case 4:
                            this.Invoke(this.showMessageInvoke, "Can't set software upload mode on device!\nProbably password is incorrect.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        case 5:
                            this.Invoke(this.showMessageInvoke, "Program upload error!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                    }
                    if (time > 0)
                        return false;

                    //Upload default values
                    this.Invoke(this.showTotalProgressInvoke, 1);
                    this.Invoke(this.showProgressInvoke, 0);
                    this.Invoke(this.setLabelInvoke, "Default values uploading...");
                    this.Invoke(this.updateLogInvoke, "Default values uploading...\r\n");
                    // Mode command 2. The test time > 1 lets an empty file (result 1) through, so
                    // the upload goes on.
                    time = downloadFile(textBoxPath.Text + "regsdefvals", 2);
                    switch (time)
                    {
                        case 2:
                            this.Invoke(this.showMessageInvoke, "Can't find default values file!\nPlease compile project first.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        case 3:
                        case 4:
                            this.Invoke(this.showMessageInvoke, "Can't set default values upload mode on device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        case 5:
                            this.Invoke(this.showMessageInvoke, "Default values upload error!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                    }
                    if (time > 1)
                        return false;

                    //Upload alarms
                    this.Invoke(this.showTotalProgressInvoke, 2);
                    this.Invoke(this.showProgressInvoke, 0);
                    this.Invoke(this.setLabelInvoke, "Alarms uploading...");
                    this.Invoke(this.updateLogInvoke, "Alarms uploading...\r\n");
                    // Mode command 3 sends the alarm file. As with default values, an empty file
                    // does not stop the upload.
                    time = downloadFile(textBoxPath.Text + "alarms", 3);
                    switch (time)
                    {
                        case 2:
                            this.Invoke(this.showMessageInvoke, "Can't find alarm file!\nPlease compile project first.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        case 3:
                        case 4:
                            this.Invoke(this.showMessageInvoke, "Can't set alarms upload mode on device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        case 5:
                            this.Invoke(this.showMessageInvoke, "Alarms upload error!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                    }
                    if (time > 1)
                        return false;

                    // Sends command 4 to end the program part. time carries over from the alarms
                    // step, so it starts at 0 or 1. The loop ends on the first 3-byte non-error
                    // reply or when time reaches 3.
                    do
                    {
                        buf[0] = Configuration.Current.DeviceAddr;
                        buf[1] = 0x7F;
                        buf[2] = 4;
                        Connection.Send(buf, 3, 0); //Finish program upload
                        error = 0;
                        length = Connection.Receive(ref buf, ref error);
                        if (length != 3 || buf[1] >= 0x80)
                        {
                            time++;
                        }
                        else
                            time = 0;
                    } while (time > 0 && time < 3);
                    if (time >= 3)
                    {
                        this.Invoke(this.showMessageInvoke, "Can't finish program uploading!\nPlease try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }

                //Upload variables description file
                this.Invoke(this.showTotalProgressInvoke, 3);
                this.Invoke(this.showProgressInvoke, 0);
                this.Invoke(this.setLabelInvoke, "Variables description uploading...");
                this.Invoke(this.updateLogInvoke, "Variables description uploading...\r\n");
                // Mode command 5. Its finish command 6 below is sent only when the file was
                // non-empty (result 0).
                time = downloadFile(textBoxPath.Text + "regsdescr", 5);
                switch (time)
                {
                    case 2:
                        this.Invoke(this.showMessageInvoke, "Can't find variables desription file!\nPlease compile project first.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    case 3:
                        this.Invoke(this.showMessageInvoke, "Can't set variables descriptions upload mode on device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    case 4:
                        this.Invoke(this.showMessageInvoke, "Can't set variables descriptions upload mode on device!\nProbably password is incorrect.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    case 5:
                        this.Invoke(this.showMessageInvoke, "Variables descriptions upload error!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }
                if (time > 1)
                    return false;

                if (time == 0)
                {
                    do
                    {
                        buf[0] = Configuration.Current.DeviceAddr;
                        buf[1] = 0x7F;
                        buf[2] = 6;
                        Connection.Send(buf, 3, 0); //Finish variables description upload
                        error = 0;
                        length = Connection.Receive(ref buf, ref error);
                        if (length != 3 || buf[1] >= 0x80)
                        {
                            time++;
                        }
                        else
                            time = 0;
                    } while (time > 0 && time < 3);
                    if (time >= 3)
                    {
                        this.Invoke(this.showMessageInvoke, "Can't finish variables descriptions uploading!\nPlease try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }

                //Upload menu control description
                this.Invoke(this.showTotalProgressInvoke, 4);
                this.Invoke(this.showProgressInvoke, 0);
                this.Invoke(this.setLabelInvoke, "HMI menu uploading");
                this.Invoke(this.updateLogInvoke, "HMI menu uploading...\r\n");
                // Mode command 7 sends the menu file. Its finish command 8 is likewise sent only
                // for a non-empty file.
                time = downloadFile(textBoxPath.Text + "menuctrl", 7);
                switch (time)
                {
                    case 2:
                        this.Invoke(this.showMessageInvoke, "Can't find menu file!\nPlease compile project first.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    case 3:
                    case 4:
                        this.Invoke(this.showMessageInvoke, "Can't set menu upload mode on device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    case 5:
                        this.Invoke(this.showMessageInvoke, "Menu upload error!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }
                if (time > 1)
                    return false;

                if (time == 0)
                {
                    do
                    {
                        buf[0] = Configuration.Current.DeviceAddr;
                        buf[1] = 0x7F;
                        buf[2] = 8;
                        Connection.Send(buf, 3, 0); //Finish HMI menu upload
                        error = 0;
                        length = Connection.Receive(ref buf, ref error);
                        if (length != 3 || buf[1] >= 0x80)
                        {
                            time++;
                        }
                        else
                            time = 0;
                    } while (time > 0 && time < 3);
                    if (time >= 3)
                    {
                        this.Invoke(this.showMessageInvoke, "Can't finish HMI menu uploading!\nPlease try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }

                //Upload BACnet configuration object 
                this.Invoke(this.showTotalProgressInvoke, 5);
                // The BACnet file is optional. It is opened only to learn whether it exists and
                // its length, then closed at once. A missing or empty file skips commands 9 and 10
                // entirely.
                FileInfo fib = null;
                try
                {
                    fs = new FileStream(textBoxPath.Text + "bacnetconf.bin", FileMode.Open);
                    fib = new FileInfo(textBoxPath.Text + "bacnetconf.bin");
                }
                catch (Exception)
                {
                    try
                    {
                        fs = new FileStream(textBoxPath.Text + "bacnetconf.hex", FileMode.Open);
                        fib = new FileInfo(textBoxPath.Text + "bacnetconf.hex");
                    }
                    catch (Exception) { }
                }
                if (fs != null)
                    fs.Close();
                if (fib != null && fib.Length > 0)
                {
                    this.Invoke(this.showProgressInvoke, 0);
                    this.Invoke(this.setLabelInvoke, "BACnet objects uploading...");
                    this.Invoke(this.updateLogInvoke, "BACnet objects uploading...\r\n");
                    time = downloadFile(textBoxPath.Text + "bacnetconf", 9);
                    switch (time)
                    {
                        //A missing file is not reported
                        case 3:
                        case 4:
                            this.Invoke(this.showMessageInvoke, "Can't set BACnet objects upload mode on device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        case 5:
                            this.Invoke(this.showMessageInvoke, "BACnet objects upload error!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                    }
                    if (time > 1)
                        return false;

                    do
                    {
                        buf[0] = Configuration.Current.DeviceAddr;
                        buf[1] = 0x7F;
                        buf[2] = 10;
                        Connection.Send(buf, 3, 0); //Finish BACnet objects upload
                        error = 0;
                        length = Connection.Receive(ref buf, ref error);
                        if (length != 3 || buf[1] >= 0x80)
                        {
                            time++;
                        }
                        else
                            time = 0;
                    } while (time > 0 && time < 3);
                    if (time >= 3)
                    {
                        this.Invoke(this.showMessageInvoke, "Can't finish uploading!\nPlease try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
             
                this.Invoke(this.showTotalProgressInvoke, 6);

                //If password is required
                if (Configuration.Current.SoftPassProt)
                {
                    //Set new password
                    do
                    {
                        buf[0] = Configuration.Current.DeviceAddr;
                        buf[1] = 0x7F;
                        buf[2] = 14;
                        for (int i = 0; i < Configuration.Current.SoftPassword.Length && i < 8; i++)
                            buf[i + 3] = (byte)Configuration.Current.SoftPassword[i];
                        for (int i = Configuration.Current.SoftPassword.Length; i < 8; i++)
                            buf[i + 3] = 0;
                        Connection.Send(buf, 11, 0); //Send command for setting new password
                        error = 0;
                        length = Connection.Receive(ref buf, ref error);
                        if (length != 3 || buf[1] >= 0x80)
                        {
                            time++;
                        }
                        else
                            time = 0;
                    } while (time > 0 && time < 3);
                    if (time >= 3)
                    {
                        if (fs != null)
                            fs.Close();
                        this.Invoke(this.showMessageInvoke, "Password set error!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }

                //Set version name
                this.Invoke(this.setLabelInvoke, "Set PLC application version...");
                this.Invoke(this.updateLogInvoke, "Set PLC application version...\r\n");
                // Version data comes from version.bin, or else version.hex. Up to 16 bytes are
                // read. Without either file, 16 zero bytes are sent.
                try
                {
                    fs = new FileStream(textBoxPath.Text + "version.bin", FileMode.Open);
                }
                catch (Exception) 
                {
                    try
                    {
                        fs = new FileStream(textBoxPath.Text + "version.hex", FileMode.Open);
                    }
                    catch (Exception) 
                    {
                        if (fs != null)
                            fs.Close();
                        fs = null; 
                    }
                }

                byte[] sw_version = new byte[16];
                if (fs != null)
                {
                    fs.Read(sw_version, 0, 16);
                    fs.Close();
                }
                else
                {
                    for (int i = 0; i < 16; i++)
                        sw_version[i] = 0;
                }

                // The 18-byte frame is address, 125 and the 16 version bytes. The device must
                // answer with a 2-byte reply whose second byte echoes 125. Up to three tries.
                do
                {
                    buf[0] = Configuration.Current.DeviceAddr;
                    buf[1] = 125;
                    for (int i = 0; i < 16; i++)
                        buf[2 + i] = sw_version[i];
                    Connection.Send(buf, 18, 0);
                    error = 0;
                    length = Connection.Receive(ref buf, ref error);
                    if (length != 2 || buf[1] != 125)
                    {
                        time++;
                    }
                    else
                        time = 0;
                } while (time > 0 && time < 3);
                if (time >= 3)
                {
                    this.Invoke(this.showMessageInvoke, "Can't set software version info!\nPlease try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

               
                //Set device time
                this.Invoke(this.setLabelInvoke, "Synchronize PLC clock...");
                this.Invoke(this.updateLogInvoke, "Synchronize PLC clock...\r\n");
                // Clock frame: address, 78, then hour, minute, second, day of week, day, month and
                // two-digit year. All fields except the day of week are BCD through toBCD; for
                // example, hour 9 becomes 0x09. The day of week is the raw DayOfWeek value, 0 for
                // Sunday through 6 for Saturday. A good reply is 2 bytes echoing 78.
                do
                {
                    buf[0] = Configuration.Current.DeviceAddr;
                    buf[1] = 78;
                    DateTime dt = DateTime.Now;
                    buf[2] = toBCD((byte)dt.Hour);
                    buf[3] = toBCD((byte)dt.Minute);
                    buf[4] = toBCD((byte)dt.Second);
                    buf[5] = (byte)dt.DayOfWeek;
                    buf[6] = toBCD((byte)dt.Day);
                    buf[7] = toBCD((byte)dt.Month);
                    buf[8] = toBCD((byte)(dt.Year % 100));
                    Connection.Send(buf, 9, 0);
                    error = 0;
                    length = Connection.Receive(ref buf, ref error);
                    if (length != 2 || buf[1] != 78)
                        time++;
                    else
                        time = 0;
                } while (time > 0 && time < 3);
               

                // Restore: waits 10 seconds with a countdown, then writes the saved bytes back
                // with command 0x10. Each frame holds the start register (high byte first), the
                // register count and the byte count, and carries at most 248 bytes (124
                // registers). For example, 300 saved bytes go as 248 bytes at register 0 and then
                // 52 bytes at register 124.
                if (checkBoxRestore.Checked)
                {
                    int i;
                    for (i = 10; i > 0; i--)
                    {
                        this.Invoke(this.setLabelInvoke, "Wait for device restart... " + i + "s");
                        Thread.Sleep(1000); // Wait for 10 seconds for restart
                    }
                    this.Invoke(this.setLabelInvoke, "Restore variables to device");

                    int reg = 0, pos = 0, block_cnt;
                    time = 0;
                    while (pos < length_b)
                    {
                        block_cnt = 248;
                        if (length_b - pos < 248) {
                            block_cnt = length_b - pos;
                        }

                        buf[0] = Configuration.Current.DeviceAddr;
                        buf[1] = 0x10;
                        buf[2] = (byte)(reg >> 8);
                        buf[3] = (byte)reg;
                        buf[4] = 0;
                        buf[5] = (byte)(block_cnt / 2);
                        buf[6] = (byte)(block_cnt);

                        for (i = 0; i < block_cnt; i++) {
                            buf[i + 7] = buffer[(reg * 2 + i)];
                        }
                        Connection.Send(buf, block_cnt + 7, 0);
                        DIDno = 0;

                        length = Connection.Receive(ref buf, ref DIDno);
                        // A failed write waits 200 ms and sends the same block again. After three
                        // failures the message is shown and the loop ends, and the method still
                        // goes on to return true.
                        if (length < 6 || buf[1] >= 0x80)
                        {
                            time++;
                            if (time < 3)
                            {
                                Thread.Sleep(200);
                                continue; // Repeat cycle
                            }
                            this.Invoke(this.showMessageInvoke, "Can't restore variables values to device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                        time = 0;

                        // pos grows by a full 248 even after a shorter last block, which pushes it
                        // past length_b and ends the loop.
                        pos += 248;
                        reg += 124;
                    }
                }

                //Clear string
                this.Invoke(this.setLabelInvoke, "");
            }
            catch
            {
                // Any exception thrown during the steps ends up here. The open stream, if any, is
                // closed and the upload reports failure without a message.
                if (fs != null)
                    fs.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Worker-thread entry point. The wait matters because Invoke needs the form's window
        /// handle to exist.
        /// </summary>
        private void download()
        {
            // Don't do anything until the form has been completely loaded
            while (!Created);

            try
            {
                //Open communication port
                this.Invoke(this.updateLogBeltInvoke, "Try to open communication port...");
                this.Invoke(this.updateLogInvoke, "Try to open communication port...\r\n");
                // Opening the port is the only error reported here. In command-line mode, that
                // error box also closes the form through showMessage.
                if (!Connection.ComOpen(false))
                    throw new Exception("Can't open communication port");
            }
            catch (Exception ex)
            {
                Connection.Close();
                this.Invoke(this.showMessageInvoke, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            this.Invoke(this.updateLogInvoke, "Communication port opened\r\n");

            bool res = true;
            // In BACnet mode every marked device is addressed in turn and receives the full
            // sequence. res keeps only the last marked device's result, and stays true when no
            // device is marked.
            if (Configuration.Current.ComMode == ComModeType.BACnet)
            {
                //Send to all marked devices
                foreach (DeviceCom dev in Configuration.Current.Devices)
                {
                    if (dev.Marked)
                    {
                        Connection.SetBACnetAddress(dev.Address, dev.IP);
                        this.Invoke(this.setTotalLabelInvoke, "Total progress for device instance " + dev.Instance + ":");
                        res = downloadDevice();
                    }
                }
            }
            else
                res = downloadDevice();

            //Close communication port
            Connection.Close();

            // The Information icon equals Asterisk, so showMessage closes the form after this box
            // in both manual and command-line mode.
            if(res)
                this.Invoke(this.showMessageInvoke, "Software upload finished.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void checkBoxShowLogs_CheckedChanged(object sender, EventArgs e)
        {
            // The log box is docked below the two panels, so the form height is rebuilt from
            // whichever parts are visible. For example, in manual mode with logs shown it is 161 +
            // 177 + 260 + 30 = 628.
            textBoxLog.Visible = checkBoxShowLogs.Checked;

            int formHeight1 = 0;
            if(panelManual.Visible)
                formHeight1 = panelManual.Height;
            int formHeight2 = 0;
            if (textBoxLog.Visible)
                formHeight2 = textBoxLog.Height;
            this.Height = formHeight1 + panelUpdate.Height + formHeight2 + 30;
        }

        private void buttonComSet_Click(object sender, EventArgs e)
        {
            try
            {
                // Starts the settings tool from the application folder and does not wait for it.
                // Saved settings are picked up on the next upload, because buttonUpdate_Click
                // reads Communication.cnf on every click.
                Process p = Process.Start(Application.StartupPath + "\\CommunicationSettings.exe");
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }
        #endregion

        //On cancel button click
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The form's CancelButton is this button, so Escape also lands here. The worker is
            // aborted and the port closed before the message, then the form is disposed in both
            // modes.
            this.MainForm_FormClosing(null, null);
            MessageBox.Show(this, "Application uploading canceled", "Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
            
            Dispose(true);
        }
    }
}
