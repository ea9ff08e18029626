/*
 * Uploads a web page bundle to a device over the Communication connection, driven by a small
 * WinForms window. A click on UPLOAD, or the Shown event when a folder path is passed on the
 * command line, reads Communication.cnf and starts a worker thread running download. That thread
 * packs the files listed in webpage.inf into webpage.mcw, opens the port, and calls downloadDevice
 * for the single device or for each marked BACnet device; downloadDevice checks the device name
 * and then sends the bundle in packets through downloadFile. The worker touches controls only
 * through Invoke with the delegate fields built in the constructor, and showMessage may close the
 * form once a run ends.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;

namespace WebpageUploader
{
    public partial class MainForm : Form
    {
		/// <summary>
		/// Filled by downloadDevice from the device's INFORMATION reply and compared against the
		/// first line of webpage.inf.
		/// </summary>
		private String deviceName;

		/// <summary>
		/// These delegate instances are passed to Invoke by the worker thread so that every control
		/// update runs on the UI thread.
		/// </summary>
		private UpdateLog updateLogInvoke;
		private UpdateLogBelt updateLogBeltInvoke;
		private SetLabel setLabelInvoke;
		private ShowProgress showProgressInvoke;
		private ShowMessage showMessageInvoke;		

		/// <summary>
		/// Worker thread running download; buttonUpdate_Click refuses to start a second one while
		/// it is alive.
		/// </summary>
		private Thread thread;		

		private delegate void UpdateLog(String text);
		private delegate void UpdateLogBelt(String text);
		
		private delegate void SetLabel(String text);
		
		private delegate void ShowProgress(int p);
		private delegate void ShowMessage(String text, String name, MessageBoxButtons mbb, MessageBoxIcon mbi);

		/// <summary>
		/// Holds the button pressed in the last showMessage box, so showMessage can decide whether
		/// to close the form.
		/// </summary>
		private DialogResult dialogResult;
		public MainForm(string[] args)
		{
			InitializeComponent();				
			
			updateLogInvoke = new UpdateLog(printLog);
			updateLogBeltInvoke = new UpdateLogBelt(printLogBelt);
			setLabelInvoke = new SetLabel(setLabel);
			showProgressInvoke = new ShowProgress(showProgress);
			showMessageInvoke = new ShowMessage(showMessage);
			
			if (args != null && args.Length > 0)
			{
				textBoxPath.Text = args[0];
				
				// Strips a leading and a trailing quote, then ensures a trailing backslash, so
				// file names can be appended directly, e.g. "C:\web" becomes C:\web\.
				if (textBoxPath.Text[0] == '"') textBoxPath.Text = textBoxPath.Text.Substring(1);
				if (textBoxPath.Text[textBoxPath.Text.Length - 1] == '"') textBoxPath.Text = textBoxPath.Text.Substring(0, textBoxPath.Text.Length - 1);				
				if (textBoxPath.Text[textBoxPath.Text.Length - 1] != '\\') textBoxPath.Text += "\\";				
			}
			if (textBoxPath.Text == "")
			{
				// Both panels are shown, and 40 pixels are added on top of their heights.
				this.Height = panelManual.Height + panelUpdate.Height + 40;
			}
			else
			{				
				// Automatic mode: a hidden manual panel is also what showMessage later uses to
				// close the form after any message.
				panelManual.Visible = false;
				this.Height = panelUpdate.Height + 40;
				// With a path given, the manual panel is hidden and the upload starts as soon as the form is shown.
				this.Shown += buttonUpdate_Click;
			}
		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{						
			// Also called directly with null arguments by buttonCancel_Click and showMessage, so
			// it must not use sender or e.
			if (thread != null && thread.IsAlive) thread.Abort();
			Communication.Connection.Close();
		}		

		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog fbd = new FolderBrowserDialog();
			fbd.Description = "Please choose application files directory";
			fbd.SelectedPath = Environment.CurrentDirectory;
			if (fbd.ShowDialog(this) == DialogResult.OK)
			{
				// The trailing backslash matches the form the constructor produces for a
				// command-line path.
				textBoxPath.Text = fbd.SelectedPath + "\\";
			}
			fbd.Dispose();			
		}
		
		private void printLog(String text)
		{
			textBoxLog.Text += text;
			// Selecting the last character and scrolling to the caret keeps the newest log text in
			// view.
			textBoxLog.Select(textBoxLog.Text.Length - 1, 1);
			textBoxLog.ScrollToCaret();
		}
		private void printLogBelt(String text)
		{
			labelLog.Text = text;
		}

		private void setLabel(String text)
		{
			label.Text = text;
		}
		
		private void showProgress(int p)
		{
			progressBar.Value = p;
		}
		
		private void showMessage(String text, String name, MessageBoxButtons mbb, MessageBoxIcon mbi)
		{
			labelLog.Text = "";
			dialogResult = MessageBox.Show(this, text, name, mbb, mbi);
			// The form is closed when a YesNo box is not answered Yes in automatic mode, after any
			// Asterisk (Information) box such as the success message, or after any non-YesNo box
			// in automatic mode; manual-mode error boxes leave it open for another try.
			if ((mbb == MessageBoxButtons.YesNo && dialogResult != DialogResult.Yes && !panelManual.Visible) ||
				(mbi == MessageBoxIcon.Asterisk || (mbb != MessageBoxButtons.YesNo && !panelManual.Visible)))
			{
				MainForm_FormClosing(null, null);
				this.Dispose(true);
			}
		}		

		private void buttonUpdate_Click(object sender, EventArgs e)
		{
			// A second click, or Enter through AcceptButton, is ignored while an upload is still
			// running.
			if (thread != null && thread.IsAlive) return;
			textBoxLog.Text = "";
			
			try
			{        		
				// A configuration error disposes the whole form, so no thread is ever started
				// without a configuration.
				Communication.Configuration.readConfiguration(Application.StartupPath + @"\Communication.cnf");				
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.Dispose(true);
				return;
			}

			ThreadStart ts = new ThreadStart(download);
			thread = new Thread(ts);
			thread.Start();
		}		

		/// <summary>
		/// Returns 0 on success, 1 for an empty file, 2 when the file cannot be opened, and 5 after
		/// three whole-file attempts have failed. Each attempt reopens the file and restarts from
		/// address 0; the attempt ends early when a single packet fails three times in a row.
		/// </summary>
		private byte downloadFile(String file)
		{
			int cnt = 0;
			byte time = 0;
			do
			{
				FileStream fs = null;
				FileInfo fi;
				try
				{
					fs = new FileStream(file, FileMode.Open);
					fi = new FileInfo(file);
				}
				catch (Exception)
				{
					if (fs != null) fs.Close();
					return 2;
				}
				if (fi.Length == 0)
				{
					fs.Close();
					return 1;
				}
				
				int cnt2;
				
				byte[] data = new byte[2048];
				byte[] buffer = new byte[2048];
				
				cnt2 = 0;
				
				int readed, rcvd;
				uint addr = 0;
				while (cnt2 < fi.Length)
				{
					// Packet header: device address, command 74, then the 32-bit target address in
					// little-endian order, followed by up to 256 data bytes at offset 6.
					buffer[0] = Communication.Configuration.Current.DeviceAddr;
					buffer[1] = 74;//COM_MODE
					buffer[2] = (byte)addr;
					buffer[3] = (byte)(addr >> 8);
					buffer[4] = (byte)(addr >> 16);
					buffer[5] = (byte)(addr >> 24);
					
					readed = fs.Read(buffer, 6, 256);
					
					int len = 6 + readed;

					int cnt3 = 0;
					// A packet is accepted only on a 6-byte reply echoing command 74; a failed
					// send or receive counts as a miss, and three misses in a row abort this
					// attempt.
					do
					{
						try
						{
							Communication.Connection.Send(buffer, len, time);							
							rcvd = Communication.Connection.Receive(ref data, time);
						}                        
                        catch (Exception)
                        {
							rcvd = 0;
                        }
                        time++;
						
                        if (rcvd == 6 && data[1] == 74)//COM_MODE
						{
							cnt3 = 0;
						}
						else
						{
							cnt3++;
						}
					} while (cnt3 > 0 && cnt3 < 3);
										
					if (cnt3 >= 3) { cnt++; break; }
					
					// The address advances by a full 256 even for a short final read, which is
					// harmless because that is the last packet.
					addr += 256;
					cnt2 += readed;
				
					// Percentage of bytes sent, e.g. 600 of 1000 bytes gives 60.
					Invoke(showProgressInvoke, (int)(cnt2 * 100 / fi.Length));
				}
				
				fs.Close();
				
				if (cnt2 >= fi.Length) cnt = 0;
			} while (cnt > 0 && cnt < 3);
						
			if (cnt >= 3) return 5;
			return 0;
		}
		
		private byte toBCD(byte val)
		{		
			// Packs two decimal digits into one byte, e.g. 42 gives (4 << 4) | 2 = 0x42;
			// meaningful for 0 to 99.
			return (byte)((byte)(val / 10 << 4) | (byte)(val % 10));
		}

		private bool downloadDevice()
		{
			byte[] data = new byte[2048];
			int cnt = 0;
			int rcvd;
			byte time = 0;
			
			// INFORMATION request: only the two header bytes are sent, and up to three attempts
			// are made.
			data[0] = Communication.Configuration.Current.DeviceAddr;
			data[1] = 17;//INFORMATION			
			do
			{
				try
				{
					Communication.Connection.Send(data, 2, time);
					rcvd = Communication.Connection.Receive(ref data, time);
				}
				catch (Exception)
				{
					rcvd = 0;
				}
				time++;
                
				// A valid reply is 18 bytes long, echoes the device address and has a second byte
				// no higher than 0x80.
				if (rcvd != 18 || data[0] != Communication.Configuration.Current.DeviceAddr || data[1] > 0x80)
				{
					cnt++;
				}
				else
				{
					cnt = 0;
				}
			} while (cnt > 0 && cnt < 3);
			
			if (cnt > 0)
			{
				// In BACnet mode the port stays open because download goes on with the next marked
				// device and closes it at the end.
				if (Communication.Configuration.Current.ComMode != Communication.ComModeType.BACnet) Communication.Connection.Close();
				Invoke(showMessageInvoke, "Can't connect to device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			deviceName = "";
            int i;
            // The name is read from reply bytes 7 to 17 and ends early at a 0 or 0xFF byte.
            for (i = 0; i < 11; i++)
            {
                if (data[7 + i] == 0 || data[7 + i] == 0xff)
                    break;
                deviceName += ((Char)data[7 + i]).ToString();
            }

			if (deviceName.Length == 0)
			{
				Invoke(showMessageInvoke, "Device name is empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			
			FileStream fs = null;
			
			try
			{
				String deviceName2 = "";
				
				try
				{
					StreamReader sr = new StreamReader(textBoxPath.Text + "webpage.inf");
					String line = sr.ReadLine();
					sr.Close();
					for (i = 0; i < line.Length; i++ )
					{
						deviceName2 += line[i].ToString();
					}
				}
				catch (Exception)
				{
					Invoke(showMessageInvoke, "Can't find webpage.inf file", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				// Both names must be at least five characters and equal, so a bundle cannot be
				// sent to a device of another name.
				if (deviceName.Length < 5 || deviceName2.Length < 5 || deviceName != deviceName2)
				{
					Invoke(showMessageInvoke, "Connected device is different then webpage files!\n\rConnected device name: " + deviceName + "\n\r\n\ror \"webpage.inf\" file is missing.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				
				Invoke(updateLogBeltInvoke, "Connected to " + deviceName);
				Invoke(updateLogInvoke, "Connected to " + deviceName + "\r\n");
				
				if (deviceName.Substring(0, 5) != "NORROTIA07" && deviceName.Substring(0, 5) != "NORROTIA09" && deviceName.Substring(0, 5) != "NORROTIA10" && Communication.Configuration.Current.ComMode != Communication.ComModeType.ETHERNET)
				{
					Communication.Connection.SetInterval(5);
				}
				
				Invoke(showProgressInvoke, 0);
				
				Invoke(setLabelInvoke, "Webpage uploading...");
				Invoke(updateLogInvoke, "Webpage uploading...\r\n");
				cnt = downloadFile(textBoxPath.Text + "webpage.mcw");
				
				switch (cnt)
				{
					case 2: Invoke(showMessageInvoke, "Can't find webpage.mcw file!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); break;
					case 3:
					case 4: Invoke(showMessageInvoke, "Can't set webpage upload mode on device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); break;
					case 5: Invoke(showMessageInvoke, "Webpage upload error!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); break;
				}
				
				// An empty webpage.mcw (code 1) still counts as success; codes 2 to 5 fail this
				// device.
				if (cnt > 1) return false;
			}
			catch (Exception)
			{
				if (fs != null) fs.Close();
				return false;
			}

			return true;
		}
		
		private void prepareFile()
		{
			ArrayList files = new ArrayList();
			FileStream fs;
			
			//webpage.inf
			try
			{
				// The first line of webpage.inf is the device name and is skipped here; after it
				// come pairs of lines, a file name followed by its MD5 hash as 32 hex characters.
				StreamReader sr = new StreamReader(this.textBoxPath.Text + "webpage.inf");
				sr.ReadLine();
				while (!sr.EndOfStream)
				{
					String file = sr.ReadLine();					
                    FileStream fstream;
                    Byte[] fileCRC = new Byte[16];
                    try
                    {
                        fstream = File.OpenRead(textBoxPath.Text + file);
                        fileCRC = MD5.Create().ComputeHash(fstream);
                        fstream.Close();
                    }
                    catch (Exception) { }
					String fline = sr.ReadLine();
					Byte[] wpfileCRC = new Byte[16];
					
					for (int i = 0; i < 16; i++)
					{
						wpfileCRC[i] = Byte.Parse(fline.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
					}
					
					bool calculatedCRC = true;
					for (int i = 0; i < 16; i++)
					{
						if (fileCRC[i] != wpfileCRC[i])
						{
							calculatedCRC = false;
							break;
						}
					}
					// Only files whose current MD5 equals the hash listed in webpage.inf go into
					// the bundle.
					if (calculatedCRC)
						files.Add(file);
				}
				
				sr.Close();
			}
			catch (Exception)
			{
				throw new Exception("Can't find inf file");
			}
			
			try
			{
				fs = new FileStream(this.textBoxPath.Text + "webpage.mcw", FileMode.Create);
			}
			catch (Exception ex)
			{ 
				throw ex;
			}
			// Bundle layout: one byte holding the file count, a 40-byte entry per file (32-byte
			// name, zero-padded or truncated, then a 4-byte offset and a 4-byte length, both
			// little-endian), then the file contents in the same order.
			fs.WriteByte((byte)files.Count);
			
			uint offset = (uint)(files.Count * 40);
			foreach (String file2 in files)
			{
				FileInfo fi = null;
				try
				{
					fi = new FileInfo(this.textBoxPath.Text + file2);
				}
				catch (Exception ex)
				{					
					if (fs != null) fs.Close();					
					throw ex;
				}
				int len = file2.Length;
				
				if (len > 32) len = 32;
				
				int i;
				for (i = 0; i < len; i++)
				{
					fs.WriteByte((byte)file2[i]);
				}				
				for (; i < 32;i++ )
					fs.WriteByte((byte)0);

				fs.WriteByte((byte)offset);
				fs.WriteByte((byte)(offset >> 8));
				fs.WriteByte((byte)(offset >> 16));
				fs.WriteByte((byte)(offset >> 24));
				fs.WriteByte((byte)fi.Length);
				fs.WriteByte((byte)(fi.Length >> 8));
				fs.WriteByte((byte)(fi.Length >> 16));
				fs.WriteByte((byte)(fi.Length >> 24));
				offset += (uint)fi.Length;
				// Each offset counts from the start of its own entry. For lengths 100 and 50:
				// entry 0 sits at byte 1 with offset 80, giving data at 81; entry 1 sits at byte
				// 41 with offset 80+100-40 = 140, giving data at 181.
				offset -= 40;
			}
			
			foreach (String file in files)
			{
				FileStream fs2 = null;
				try
				{
					fs2 = new FileStream(this.textBoxPath.Text + file, FileMode.Open);
					FileInfo fi = new FileInfo(this.textBoxPath.Text + file);
				}
				catch (Exception ex)
				{					
					if (fs2 != null) fs2.Close();
					fs.Close();
					throw ex;
				}
				int val;
				while ((val = fs2.ReadByte()) > -1)
				{
					fs.WriteByte((byte)val);
				}
				fs2.Close();				
			}
			fs.Close();
		}

		private void download()
		{
			while (!this.Created);

			try
			{
				Invoke(updateLogBeltInvoke, "Prepare downloading file...");
				Invoke(updateLogInvoke, "Prepare downloading file...\r\n");
				prepareFile();
			}
			catch (Exception ex)
			{ 
				Communication.Connection.Close();
				Invoke(showMessageInvoke, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			
			try
			{
				Invoke(updateLogBeltInvoke, "Try to open communication port...");
				Invoke(updateLogInvoke, "Try to open communication port...\r\n");
				if (!Communication.Connection.ComOpen(false))
					throw new Exception("Can't open communication port");
			}
			
			catch (Exception ex)
			{
				Communication.Connection.Close();
				Invoke(showMessageInvoke, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			Invoke(updateLogInvoke, "Communication port opened\r\n");
			
			bool ret = true;
			if (Communication.Configuration.Current.ComMode == Communication.ComModeType.BACnet)
			{
				foreach (Communication.DeviceCom dc in Communication.Configuration.Current.Devices)
				{
					if (dc.Marked)
					{
						// Each marked device gets its own address set and its own downloadDevice
						// call; one failure does not stop the rest but makes the final message an
						// error.
						Communication.Connection.SetBACnetAddress(dc.Address, dc.IP);
						if (!downloadDevice()) ret = false;
					}
				}
			}
			else
			{
				ret = downloadDevice();
			}
			
			Communication.Connection.Close();

            if (ret)
                Invoke(showMessageInvoke, "Webpage upload finished", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                Invoke(showMessageInvoke, "Webpage upload finished with some errors.\r\nPlease check logs", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void checkBoxShowLogs_CheckedChanged(object sender, EventArgs e)
		{
			textBoxLog.Visible = checkBoxShowLogs.Checked;

			int h1 = 0;
			if (panelManual.Visible) h1 = panelManual.Height;
			int h3 = 0;
			if (textBoxLog.Visible) h3 = textBoxLog.Height;

			// Height is the sum of the visible parts plus 40, e.g. 142 + 126 + 260 + 40 = 568 with
			// everything shown.
			this.Height = h1 + panelUpdate.Height + h3 + 40;
		}

		private void buttonComSet_Click(object sender, EventArgs e)
		{
			try
			{
				Process.Start(Application.StartupPath + @"\CommunicationSettings.exe");
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// Also reached through Esc, since the designer sets this button as the form's
			// CancelButton.
			MainForm_FormClosing(null, null);
			MessageBox.Show(this, "Webpage uploading canceled", "Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
			this.Dispose(true);
		}
    }
}
