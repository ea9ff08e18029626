/*
 * Shows logged values of a project's variables as a vertical stack of graph controls, under a
 * toolbar that sets the time range and line thickness. The constructor collects the variables,
 * reads Test.cnf from the project folder (or uses defaults if reading throws) and builds one graph
 * per saved entry. Load clamps the saved window bounds to the virtual screen, applies the saved
 * settings, loads logs and only then clears init. After that, toolbar, move and resize events
 * rewrite the configuration and reload the logs, while Update adds single log lines to the graphs.
 */
namespace PrivoMex
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	public class VariableLogGraphForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Spans in DateTime ticks of 100 ns, indexed like comboBoxLastTime's items: 100000000
		/// ticks is 10 s, and index 4 is 3000000000 ticks, or 5 min.
		/// </summary>
		private readonly static long[] LastTimes =
		new long[] {
			100000000,
			300000000,
			600000000,
			1200000000,
			3000000000,
			6000000000,
			18000000000,
			36000000000,
			72000000000,
			180000000000,
			360000000000,
			864000000000,
			1728000000000,
			6048000000000
		};

		/// <summary>
		/// While true, DateTimeChanged, AppearChanged and Update return at once, so values the form
		/// sets itself do not trigger saving or reloading.
		/// </summary>
		bool init;
		TestConfiguration configuration;
		/// <summary>
		/// Holds only project objects whose ObjType is Variable, and is handed to every graph for
		/// its variable choices.
		/// </summary>
		ArrayList vars;

		public VariableLogGraphForm(Project p)
		{
			InitializeComponent();

			vars = new ArrayList();
			foreach (Object o in p.Objects)
				if (o.ObjType == ObjectType.Variable)
					vars.Add(o);

			// Read Configuration 

			try { configuration = TestConfiguration.ReadConfiguration(Project.ProjectFolder + "Test.cnf"); }
			catch (Exception) { configuration = new TestConfiguration(); }

			// Set before Load assigns the saved values, so the change events that those
			// assignments raise are ignored until Load ends.
			init = true;

			foreach (TestConfiguration.VarLogGraphConf vlgc in configuration.VarLogGraphConfig)
			{
				VariableLogGraph vlg = new VariableLogGraph(vars);
				// A stored height of 0 counts as unset and becomes 240, written back into the
				// entry.
				if (vlgc.Height == 0)
					vlgc.Height = 240;
				vlg.Height = vlgc.Height;
				foreach (TestConfiguration.VarLogGraphConf.VarLog vlc in vlgc.VarLogs)
				{
					Variable v = null;
					// Linear search by UID. If no variable matches, the color is still added
					// without a variable, so the graph keeps that slot.
					foreach (Variable v0 in vars)
					{
						if (v0.UID == vlc.VarUID)
						{
							v = v0;
							break;
						}
					}
					if (v != null)
						vlg.VariableAdd(vlc.VarColor, v);
					else
						vlg.VariableAdd(vlc.VarColor);
				}
				panel.Controls.Add(vlg);
				vlg.Dock = DockStyle.Top;
			}
		}

		private void LoadLogs(bool firstLoad)
		{
			DateTime from;
			DateTime to;

			if (checkBoxLast.Checked)
			{
				to = DateTime.MaxValue;

				// SelectedIndex is -1 when nothing is selected, which falls back to the first span
				// (10 s).
				long lt = LastTimes[0];
				if (comboBoxLastTime.SelectedIndex >= 0)
					lt = LastTimes[comboBoxLastTime.SelectedIndex];

				// Range runs from now minus the span to an open end. Index 4, for example, starts
				// 5 minutes before now.
				from = new DateTime(DateTime.Now.Ticks - lt);
			
			}
			else 
			{
				if (checkBoxBegin.Checked)
					from = DateTime.MinValue;
				else
					from = dateTimePickerFrom.Value;
			
				if (checkBoxEnd.Checked)
					to = DateTime.MaxValue;
				else
					to = dateTimePickerTo.Value;
			}

			// The returned text is shown only on the first load, so reloads caused by toolbar
			// changes raise no message box.
			String s = LogValues.LoadLogs(from, to);
			if (s.Length > 0 && firstLoad)
				MessageBox.Show(s);

			ReloadGraphs();
		}

		private void VariableLogGraphForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			UpdateGraphs(null);
		}

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			VariableLogGraph vlg = new VariableLogGraph(vars);
			panel.Controls.Add(vlg);
			vlg.Dock = DockStyle.Top;
			vlg.BringToFront();
			// Bringing the button to front after the new graph fixes their z-order, and docking to
			// Top lays out by that order.
			buttonAdd.BringToFront();

			WriteConfiguration();
		}

		/// <summary>
		/// Copies window geometry, toolbar state and every graph's height and variables into
		/// configuration, then saves it. It runs after each change.
		/// </summary>
		public void WriteConfiguration()
		{
			configuration.TestLogPosition = Location;
			configuration.TestLogSize = Size;
			configuration.TestLogState = WindowState;
			configuration.Last = checkBoxLast.Checked;
			configuration.LastTime = comboBoxLastTime.SelectedIndex;
			// Stores -1 as 0, the same span LoadLogs falls back to.
			if (configuration.LastTime < 0)
				configuration.LastTime = 0;
			configuration.Begin = checkBoxBegin.Checked;
			configuration.End = checkBoxEnd.Checked;
			configuration.From = dateTimePickerFrom.Value;
			configuration.To = dateTimePickerTo.Value;
			// numericUpDownSize is limited to 1..9, so the cast to byte cannot overflow.
			configuration.Thickness = (byte)numericUpDownSize.Value;

			configuration.VarLogGraphConfig = new ArrayList();
			foreach (Control crl in panel.Controls)
			{
				// Every panel control other than buttonAdd is cast to VariableLogGraph, so the
				// panel must hold only graphs and that button.
				if (crl.Name != "buttonAdd")
				{
					VariableLogGraph vlg = (VariableLogGraph)crl;
					TestConfiguration.VarLogGraphConf vlgc = new TestConfiguration.VarLogGraphConf();
					vlgc.Height = vlg.Height;
					vlgc.VarLogs = new ArrayList();
					foreach (VariableLog vl in vlg.GetVariableLogs())
					{
						vlgc.VarLogs.Add(new TestConfiguration.VarLogGraphConf.VarLog(vl.Color, vl.UID));
					}
					configuration.VarLogGraphConfig.Add(vlgc);
				}
			}

			configuration.WriteConfiguration(Project.ProjectFolder + "Test.cnf");
		}

		/// <summary>
		/// In Last mode only the span combo is enabled. Otherwise each date picker is enabled only
		/// while its begin or end box is unchecked.
		/// </summary>
		private void activateControls()
		{
			if (checkBoxLast.Checked)
			{
				comboBoxLastTime.Enabled = true;
				checkBoxBegin.Enabled = false;
				dateTimePickerFrom.Enabled = false;
				checkBoxEnd.Enabled = false;
				dateTimePickerTo.Enabled = false;
			}
			else 
			{
				comboBoxLastTime.Enabled = false;
				checkBoxBegin.Enabled = true;
				dateTimePickerFrom.Enabled = !checkBoxBegin.Checked;
				checkBoxEnd.Enabled = true;
				dateTimePickerTo.Enabled = !checkBoxEnd.Checked;
			}
		}

		/// <summary>
		/// Besides the toolbar, this is also wired to form Resize and LocationChanged, so the
		/// window geometry is saved too.
		/// </summary>
		private void DateTimeChanged(object sender, System.EventArgs e)
		{
			if (!init)
			{
				activateControls();
				WriteConfiguration();
				LoadLogs(false);
				init = true;
				// When the start is open (begin checked, or disabled in Last mode), the picker
				// shows the earliest loaded time, if one exists. init is true here, so these
				// assignments do not re-enter.
				if (checkBoxBegin.Checked || !checkBoxBegin.Enabled)
					if (LogValues.From > DateTime.MinValue)
						dateTimePickerFrom.Value = LogValues.From;
				if (checkBoxEnd.Checked || !checkBoxEnd.Enabled)
					if (LogValues.To < DateTime.MaxValue)
						dateTimePickerTo.Value = LogValues.To;
				init = false;
			}
		}

		private void AppearChanged(object sender, System.EventArgs e)
		{
			if (!init)
			{
				activateControls();
				WriteConfiguration();
			}
		}

		/// <summary>
		/// Example: a saved X of -500 on a virtual screen starting at 0 moves to 0. The width is
		/// then cut so the right edge fits.
		/// </summary>
		private void VariableLogGraphForm_Load(object sender, System.EventArgs e)
		{
			// Check that window is in the screen
			if (configuration.TestLogPosition.X < SystemInformation.VirtualScreen.X)
				configuration.TestLogPosition.X = SystemInformation.VirtualScreen.X;
			if (configuration.TestLogPosition.Y < SystemInformation.VirtualScreen.Y)
				configuration.TestLogPosition.Y = SystemInformation.VirtualScreen.Y;
			if (configuration.TestLogPosition.X + configuration.TestLogSize.Width > SystemInformation.VirtualScreen.X + SystemInformation.VirtualScreen.Width)
				configuration.TestLogSize.Width = SystemInformation.VirtualScreen.X + SystemInformation.VirtualScreen.Width - configuration.TestLogPosition.X;
			if (configuration.TestLogPosition.Y + configuration.TestLogSize.Height > SystemInformation.VirtualScreen.Y + SystemInformation.VirtualScreen.Height)
				configuration.TestLogSize.Height = SystemInformation.VirtualScreen.Y + SystemInformation.VirtualScreen.Height - configuration.TestLogPosition.Y;

			// Adjust window from configuration
			Location = configuration.TestLogPosition;
			Size = configuration.TestLogSize;
			WindowState = configuration.TestLogState;
			checkBoxLast.Checked = configuration.Last;
			comboBoxLastTime.SelectedIndex = configuration.LastTime;
			checkBoxBegin.Checked = configuration.Begin;
			checkBoxEnd.Checked = configuration.End;
			dateTimePickerFrom.Value = configuration.From;
			dateTimePickerTo.Value = configuration.To;
			numericUpDownSize.Value = configuration.Thickness;
			activateControls();

			// Load Logs
			LoadLogs(true);
			if (checkBoxBegin.Checked || !checkBoxBegin.Enabled)
				if (LogValues.From > DateTime.MinValue)
					dateTimePickerFrom.Value = LogValues.From;
			if (checkBoxEnd.Checked || !checkBoxEnd.Enabled)
				if (LogValues.To < DateTime.MaxValue)
					dateTimePickerTo.Value = LogValues.To;
			// Only from here on do the change handlers act.
			init = false;
		}

		public void Update(String log)
		{
			if (!init)
			{
				// A new line is taken only if now lies inside the shown range: Last mode, or an
				// open or already-passed start together with an open or still-future end.
				if (checkBoxLast.Checked ||
						(
							checkBoxBegin.Checked && (checkBoxEnd.Checked || DateTime.Now <= dateTimePickerTo.Value) ||
							!checkBoxBegin.Checked && dateTimePickerFrom.Value <= DateTime.Now && (checkBoxEnd.Checked || DateTime.Now <= dateTimePickerTo.Value)
						)
					)
				{
					// The lower cutoff passed to AddLog is the window start in Last mode, the From
					// picker for a fixed start, and MinValue when begin is checked.
					DateTime min = DateTime.MinValue;
					if (checkBoxLast.Checked)
					{
						long lt = LastTimes[0];
						if (comboBoxLastTime.SelectedIndex >= 0)
							lt = LastTimes[comboBoxLastTime.SelectedIndex];

						min = new DateTime(DateTime.Now.Ticks - lt);
					} 
					else if (!checkBoxBegin.Checked)
						min = dateTimePickerFrom.Value;
					LogValues.LogAll la = LogValues.AddLog(log, min);
					// A null result means nothing to draw.
					if (la != null)
						UpdateGraphs(la);
				}
			}
		}

		/// <summary>
		/// Passes la on to every graph with the saved thickness. The Paint handler passes null.
		/// </summary>
		public void UpdateGraphs(LogValues.LogAll la)
		{
			foreach (Control ctr in panel.Controls)
			{
				if (ctr.Name != "buttonAdd")
				{
					VariableLogGraph vlg = (VariableLogGraph)ctr;
					vlg.UpdateGraph(la, configuration.Thickness);
				}
			}
		}

		/// <summary>
		/// Makes every graph rebuild fully from the loaded logs, unlike the per-entry UpdateGraphs.
		/// </summary>
		public void ReloadGraphs()
		{
			foreach (Control ctr in panel.Controls)
			{
				if (ctr.Name != "buttonAdd")
				{
					VariableLogGraph vlg = (VariableLogGraph)ctr;
					vlg.ReloadGraph(configuration.Thickness);
				}
			}
		}

		/// <summary>
		/// Clears both log and graph selection in every graph. UnselectGraph does the same in the
		/// opposite order.
		/// </summary>
		public void UnselectLog()
		{
			foreach (Control ctr in panel.Controls)
			{
				if (ctr.Name != "buttonAdd")
				{
					VariableLogGraph vlg = (VariableLogGraph)ctr;
					vlg.UnselectLog();
					vlg.UnselectGraph();
				}
			}
		}

		public void SelectLog(VariableLog vl)
		{
			// Clears the selection in every graph before selecting vl.
			UnselectLog();
			vl.Select();
		}

		public void UnselectGraph()
		{
			foreach (Control ctr in panel.Controls)
			{
				if (ctr.Name != "buttonAdd")
				{
					VariableLogGraph vlg = (VariableLogGraph)ctr;
					vlg.UnselectGraph();
					vlg.UnselectLog();
				}
			}
		}

		public void Delete(VariableLogGraph vlg)
		{
			// Saved at once, so the removed graph is gone from Test.cnf.
			panel.Controls.Remove(vlg);
			WriteConfiguration();
		}

				/// <summary>
		/// Cleanup any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelSettings = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.dateTimePickerTo = new System.Windows.Forms.DateTimePicker();
			this.checkBoxEnd = new System.Windows.Forms.CheckBox();
			this.dateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
			this.checkBoxBegin = new System.Windows.Forms.CheckBox();
			this.checkBoxLast = new System.Windows.Forms.CheckBox();
			this.numericUpDownSize = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBoxLastTime = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel = new System.Windows.Forms.Panel();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.panelSettings.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSize)).BeginInit();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelSettings
			// 
			this.panelSettings.Controls.Add(this.label2);
			this.panelSettings.Controls.Add(this.dateTimePickerTo);
			this.panelSettings.Controls.Add(this.checkBoxEnd);
			this.panelSettings.Controls.Add(this.dateTimePickerFrom);
			this.panelSettings.Controls.Add(this.checkBoxBegin);
			this.panelSettings.Controls.Add(this.checkBoxLast);
			this.panelSettings.Controls.Add(this.numericUpDownSize);
			this.panelSettings.Controls.Add(this.label3);
			this.panelSettings.Controls.Add(this.comboBoxLastTime);
			this.panelSettings.Controls.Add(this.label1);
			this.panelSettings.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelSettings.Location = new System.Drawing.Point(0, 0);
			this.panelSettings.Name = "panelSettings";
			this.panelSettings.Size = new System.Drawing.Size(828, 34);
			this.panelSettings.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(387, 10);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(23, 13);
			this.label2.TabIndex = 11;
			this.label2.Text = "To:";
			// 
			// dateTimePickerTo
			// 
			this.dateTimePickerTo.CustomFormat = "yyyy-MM-dd    HH:mm:ss";
			this.dateTimePickerTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePickerTo.Location = new System.Drawing.Point(459, 7);
			this.dateTimePickerTo.Name = "dateTimePickerTo";
			this.dateTimePickerTo.Size = new System.Drawing.Size(143, 20);
			this.dateTimePickerTo.TabIndex = 10;
			this.dateTimePickerTo.ValueChanged += new System.EventHandler(this.DateTimeChanged);
			// 
			// checkBoxEnd
			// 
			this.checkBoxEnd.AutoSize = true;
			this.checkBoxEnd.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.checkBoxEnd.Location = new System.Drawing.Point(408, 8);
			this.checkBoxEnd.Name = "checkBoxEnd";
			this.checkBoxEnd.Size = new System.Drawing.Size(44, 17);
			this.checkBoxEnd.TabIndex = 9;
			this.checkBoxEnd.Text = "end";
			this.checkBoxEnd.UseVisualStyleBackColor = true;
			this.checkBoxEnd.CheckedChanged += new System.EventHandler(this.DateTimeChanged);
			// 
			// dateTimePickerFrom
			// 
			this.dateTimePickerFrom.CustomFormat = "yyyy-MM-dd    HH:mm:ss";
			this.dateTimePickerFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePickerFrom.Location = new System.Drawing.Point(234, 7);
			this.dateTimePickerFrom.Name = "dateTimePickerFrom";
			this.dateTimePickerFrom.Size = new System.Drawing.Size(143, 20);
			this.dateTimePickerFrom.TabIndex = 8;
			this.dateTimePickerFrom.ValueChanged += new System.EventHandler(this.DateTimeChanged);
			// 
			// checkBoxBegin
			// 
			this.checkBoxBegin.AutoSize = true;
			this.checkBoxBegin.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.checkBoxBegin.Location = new System.Drawing.Point(175, 8);
			this.checkBoxBegin.Name = "checkBoxBegin";
			this.checkBoxBegin.Size = new System.Drawing.Size(52, 17);
			this.checkBoxBegin.TabIndex = 7;
			this.checkBoxBegin.Text = "begin";
			this.checkBoxBegin.UseVisualStyleBackColor = true;
			this.checkBoxBegin.CheckedChanged += new System.EventHandler(this.DateTimeChanged);
			// 
			// checkBoxLast
			// 
			this.checkBoxLast.AutoSize = true;
			this.checkBoxLast.Location = new System.Drawing.Point(7, 8);
			this.checkBoxLast.Name = "checkBoxLast";
			this.checkBoxLast.Size = new System.Drawing.Size(46, 17);
			this.checkBoxLast.TabIndex = 6;
			this.checkBoxLast.Text = "Last";
			this.checkBoxLast.UseVisualStyleBackColor = true;
			this.checkBoxLast.CheckedChanged += new System.EventHandler(this.DateTimeChanged);
			// 
			// numericUpDownSize
			// 
			this.numericUpDownSize.Location = new System.Drawing.Point(734, 6);
			this.numericUpDownSize.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
			this.numericUpDownSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownSize.Name = "numericUpDownSize";
			this.numericUpDownSize.Size = new System.Drawing.Size(36, 20);
			this.numericUpDownSize.TabIndex = 5;
			this.numericUpDownSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownSize.ValueChanged += new System.EventHandler(this.AppearChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(652, 10);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(78, 13);
			this.label3.TabIndex = 4;
			this.label3.Text = "Line thickness:";
			// 
			// comboBoxLastTime
			// 
			this.comboBoxLastTime.FormattingEnabled = true;
			this.comboBoxLastTime.Items.AddRange(new object[] {
            "10 sec",
            "30 sec",
            "1 min",
            "2 min",
            "5 min",
            "10 min",
            "30 min",
            "1 h",
            "2 h",
            "5 h",
            "10 h",
            "1 day",
            "2 days",
            "7 days"});
			this.comboBoxLastTime.Location = new System.Drawing.Point(56, 7);
			this.comboBoxLastTime.Name = "comboBoxLastTime";
			this.comboBoxLastTime.Size = new System.Drawing.Size(66, 21);
			this.comboBoxLastTime.TabIndex = 3;
			this.comboBoxLastTime.Text = "5 min";
			this.comboBoxLastTime.SelectedIndexChanged += new System.EventHandler(this.DateTimeChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(144, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(33, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "From:";
			// 
			// panel
			// 
			this.panel.AutoScroll = true;
			this.panel.Controls.Add(this.buttonAdd);
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel.Location = new System.Drawing.Point(0, 34);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(828, 480);
			this.panel.TabIndex = 1;
			// 
			// buttonAdd
			// 
			this.buttonAdd.Dock = System.Windows.Forms.DockStyle.Top;
			this.buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonAdd.Location = new System.Drawing.Point(0, 0);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(828, 25);
			this.buttonAdd.TabIndex = 0;
			this.buttonAdd.Text = "+";
			this.buttonAdd.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// VariableLogGraphForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(828, 514);
			this.Controls.Add(this.panel);
			this.Controls.Add(this.panelSettings);
			this.Name = "VariableLogGraphForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Test Log";
			this.Load += new System.EventHandler(this.VariableLogGraphForm_Load);
			this.LocationChanged += new System.EventHandler(this.DateTimeChanged);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.VariableLogGraphForm_Paint);
			this.Resize += new System.EventHandler(this.DateTimeChanged);
			this.panelSettings.ResumeLayout(false);
			this.panelSettings.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSize)).EndInit();
			this.panel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel panelSettings;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboBoxLastTime;
		private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.NumericUpDown numericUpDownSize;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.DateTimePicker dateTimePickerTo;
		private System.Windows.Forms.CheckBox checkBoxEnd;
		private System.Windows.Forms.DateTimePicker dateTimePickerFrom;
		private System.Windows.Forms.CheckBox checkBoxBegin;
		private System.Windows.Forms.CheckBox checkBoxLast;
	}
}
