/*
 * Shows a borderless modal box while a background thread tries each baud rate in turn to find one
 * at which the device at a given address answers. The constructor starts the worker thread and
 * then blocks in ShowDialog. The thread marshals status text and message boxes onto the UI thread
 * through Invoke, and it closes the dialog by setting DialogResult.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PrivoMex
{
	public class InfoForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		string port;
		byte devAddr;
		/// <summary>
		/// Index into GlobalConst.Boudrate of the rate that got a reply, or -1 if none did.
		/// </summary>
		public int DetectedBoudrateIndex = -1;

		public InfoForm(string p, byte addr, Form parent)
		{
			InitializeComponent();

			port = p;
			devAddr = addr;

			updateInfo = new UpdateInfo(UpdateInfoFunc);
		
			System.Threading.ThreadStart ts = 
				new System.Threading.ThreadStart( Run );
			workerThread = new System.Threading.Thread( ts );
			workerThread.Start();

			this.ShowDialog(parent);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label
			// 
			this.label.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label.Location = new System.Drawing.Point(0, 0);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(254, 120);
			this.label.TabIndex = 0;
			this.label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// InfoForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(254, 120);
			this.Controls.Add(this.label);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "InfoForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "InfoForm";
			this.ResumeLayout(false);

		}
		#endregion

		private delegate void UpdateInfo(string info);

		private void UpdateInfoFunc(string info)
		{
			label.Text = info;
		}

		private delegate void ShowResult(string text);

		private void ShowResultFunc(string text)
		{
			MessageBox.Show(this, text, "Result", MessageBoxButtons.OK,  MessageBoxIcon.Information);
		}

		System.Threading.Thread workerThread = null;
		UpdateInfo updateInfo;
		private void Run()
		{
			try
			{
				// Invoke needs the window handle, so the thread spins until ShowDialog has made
				// the form visible.
				while( !this.Visible ) {}

				this.Invoke(updateInfo, new string[]{"Detecting..."});

				SerialCom.SetDelay(Configuration.ComTimeout);

				for( int i=0; i<GlobalConst.Boudrate.Length; i++ )
				{

					if( !SerialCom.Open(port, Configuration.localAddr, Configuration.remoteAddr, Configuration.Port, Configuration.Server, GlobalConst.Boudrate[i]) )
					{
						// The port is reopened for every rate, so a failed open stops the whole
						// scan instead of skipping that rate.
						SerialCom.Close();
						throw new Exception("Can't open "+port+" port!\nPlease check connection.");
					}

					this.Invoke(
						updateInfo,
						new string[]{"Detecting...\n\nChecking "+GlobalConst.BoudrateName[i]+" boudrate..."}
						);

					// The request is only two bytes, the device address then 0x11, and Recive
					// writes the reply into the same buffer.
					byte[] pdu = new byte[ 265 ];
					pdu[0] = devAddr;
					pdu[1] = 0x11;
					SerialCom.Send(pdu, 2);

					uint result = SerialCom.Recive(ref pdu);
					SerialCom.Close();

					// A result of 0x12 counts as an answer, and the scan stops at the first match,
					// so earlier entries in Boudrate win.
					if(result == 0x12)
					{
						DetectedBoudrateIndex = i;
						this.Invoke(new ShowResult(ShowResultFunc), new object[]{"Boudrate detected as "+GlobalConst.BoudrateName[i]});
						this.DialogResult = System.Windows.Forms.DialogResult.OK;
						return;
					}
				}

				this.Invoke(new ShowResult(ShowResultFunc), new object[]{"Can't detect boudrate"});
				this.Invoke(updateInfo, new string[]{""});
				this.DialogResult = System.Windows.Forms.DialogResult.OK;

			}
			catch(Exception ee)
			{
				MessageBox.Show(this, ee.Message, "Error", MessageBoxButtons.OK,  MessageBoxIcon.Error);
				// Every path closes with OK, so callers must check DetectedBoudrateIndex rather
				// than DialogResult.
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
			}
		}
	}
}
