/*
 * Plots the logged values of several variables on one shared time-and-value chart inside a
 * WinForms control. The right panel holds one VariableLog child per plotted variable plus an add
 * button. The graph panel draws background bands, a grid, each log's curve and axis labels.
 * UpdateGraph widens the shared min/max range from new samples, ReloadGraph rebuilds it from every
 * stored sample, and both then invalidate the graph panel so its Paint handler redraws from these
 * fields. Adding, deleting and splitter resizing save the configuration through the parent
 * VariableLogGraphForm.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace PrivoMex
{
    public class VariableLogGraph : UserControl
    {
        /// <summary>
        /// Variables offered by the chooser and searched by UID when adding; only the list
        /// constructor sets it.
        /// </summary>
        ArrayList vars;
        /// <summary>
        /// Palette cycled by VariableAdd(Variable) in the order logs are added.
        /// </summary>
        public Color[] LogColor = new Color[] { Color.Blue, Color.Green, Color.Red, Color.Black, Color.Orange, Color.Magenta, Color.Lime, Color.Khaki, Color.HotPink, Color.DarkViolet };
        /// <summary>
        /// Value range shared by all logs: ReloadGraph resets it to the int extremes, UpdateGraph
        /// only widens it.
        /// </summary>
        int thickness, min, max;
        bool splitterMouseDown;
        /// <summary>
        /// Mouse Y on the splitter and control height captured at MouseDown, used to resize on
        /// MouseUp.
        /// </summary>
        int splitterMouseY, splitterLastHeight;
        /// <summary>
        /// Taken from the last non-empty log that has a Variable; it sets how the axis range is
        /// rounded and labels are formatted.
        /// </summary>
        ValFormat format;

        public VariableLogGraph()
        {
            InitializeComponent();
            splitterMouseDown = false;
            thickness = 2;
        }

        public VariableLogGraph(ArrayList v)
        {
            InitializeComponent();
            splitterMouseDown = false;
            vars = v;
            thickness = 2;
        }

        public void VariableAdd(Variable v)
        {
            // panelVars already holds buttonAdd, so Count - 1 is the number of existing logs: the
            // first log gets Blue, and the eleventh wraps back to Blue.
            VariableLog vl = new VariableLog(LogColor[(panelVars.Controls.Count - 1) % LogColor.Length], v);
            panelVars.Controls.Add(vl);
            vl.Dock = DockStyle.Top;
            // Reordering the z-order makes the add button dock after every log control.
            vl.BringToFront();
            buttonAdd.BringToFront();
        }

        /// <summary>
        /// Unlike VariableAdd(Variable), this overload does not reorder the z-order.
        /// </summary>
        public void VariableAdd(Color c, Variable v)
        {
            VariableLog vl = new VariableLog(c, v);
            panelVars.Controls.Add(vl);
            vl.Dock = DockStyle.Top;
        }

        public void VariableAdd(Color c)
        {
            VariableLog vl = new VariableLog(c);
            panelVars.Controls.Add(vl);
            vl.Dock = DockStyle.Top;
        }

        /// <summary>
        /// Passes the sample for each log, found by its UID, to that log and widens min/max with
        /// non-empty values. A null sample skips the scan but still fixes a flat range and
        /// repaints.
        /// </summary>
        public void UpdateGraph(LogValues.LogAll la, int thickness)
        {
            if (la != null)
            {
                foreach (Control c in panelVars.Controls)
                {
                    // Every child except the add button, matched by name, is assumed to be a
                    // VariableLog.
                    if (c.Name != "buttonAdd")
                    {
                        VariableLog vl = (VariableLog)c;
                        LogValues.Log l = LogValues.GetLogValue(vl.UID, la);
                        vl.UpdateGraph(l);

                        if (!l.Empty)
                        {
                            if (vl.Variable != null)
                            {
                                // The format comes from the variable's first register; a Digital
                                // subtype overrides it.
                                format = ((VarValue)vl.Variable.Regs[0]).Format;
                                if (vl.Variable.SType == SubType.Digital)
                                    format = ValFormat.Digital;
                            }

                            if (l.Value > max)
                                max = l.Value;

                            if (l.Value < min)
                                min = l.Value;
                        }
                    }
                }
            }

            // A flat range is stretched to include zero: 7..7 becomes 0..7, -3..-3 becomes -3..0,
            // and 0..0 becomes 0..1.
            if (min == max)
            {
                if (min < 0)
                    max = 0;
                else if (min > 0)
                    min = 0;
                else
                    max = 1;
            }

            this.thickness = thickness;
            panelGraph.Invalidate();          
        }

        /// <summary>
        /// Recomputes min, max and format from scratch over each log's full stored history.
        /// </summary>
        public void ReloadGraph(int thickness)
        {
            min = int.MaxValue;
            max = int.MinValue;
            format = ValFormat.Fixed;

            foreach (Control c in panelVars.Controls)
            {
                if (c.Name != "buttonAdd")
                {
                    VariableLog vl = (VariableLog)c;
                    ArrayList al = LogValues.GetLogValues(vl.UID);
                    // Only histories with more than one entry affect the range, but every log
                    // still gets its list, even a null one.
                    if (al != null && al.Count > 1)
                    {
                        foreach (LogValues.Log l in al)
                        {
                            if (!l.Empty)
                            {
                                if (vl.Variable != null)
                                {
                                    format = ((VarValue)vl.Variable.Regs[0]).Format;
                                    if (vl.Variable.SType == SubType.Digital)
                                        format = ValFormat.Digital;
                                }

                                if (l.Value > max)
                                    max = l.Value;

                                if (l.Value < min)
                                    min = l.Value;
                            }
                        }
                    }
                    vl.ReloadGraph(al);
                }
            }

            if (min == max)
            {
                if (min < 0)
                    max = 0;
                else if (min > 0)
                    min = 0;
                else
                    max = 1;
            }

            this.thickness = thickness;
            panelGraph.Invalidate();
        }

        private void panelGraph_Paint(object sender, PaintEventArgs e)
        {
            // Ticks in the visible window. X is (t - From) * Width / length, so with Width 600 a
            // sample halfway through lands at x = 300.
            long length = LogValues.To.Ticks - LogValues.From.Ticks;
            LogValues.LogAll last = null;
            int lastx = 0;
            HatchBrush hb1 = new HatchBrush(HatchStyle.Percent80, Color.WhiteSmoke, Color.LightGray);

            //alternating background
            foreach (LogValues.LogAll la in LogValues.Logs)
            {
                // A NewTest marker clears last, so the next sample closes a hatched band starting
                // at the previous sample's x.
                if (la.NewTest)
                {
                    last = null;
                    continue;
                }

                if (last != null)
                    lastx = (int)((la.Timestamp.Ticks - LogValues.From.Ticks) * panelGraph.Width / length);
                else
                {
                    last = la;
                    // The band runs from lastx (0 at first, later the last sample before a NewTest
                    // marker) to this sample.
                    e.Graphics.FillRectangle(hb1, lastx, 0, (int)((last.Timestamp.Ticks - LogValues.From.Ticks) * panelGraph.Width / length) - lastx, panelGraph.Height);
                }
            }

            int vmax = max;
            int vmin = min;
            switch (format)
            {
                // The range is rounded outward to the format's step. For Fixed, max 3000 becomes
                // 3840 and min -100 becomes -1280. Digital always spans 0 to max + 1.
                case ValFormat.Fixed: vmax = (max + 1279) / 1280 * 1280; vmin = (int)Math.Floor(min / 1280.0) * 1280; break;
                case ValFormat.Decimal: vmax = (max + 4) / 5 * 5; vmin = (int)Math.Floor(min / 5.0) * 5; break;
                case ValFormat.Hex: vmax = (max + 15) / 16 * 16; vmin = (int)Math.Floor(min / 16.0) * 16; break;
                case ValFormat.Digital: vmax = vmax + 1; vmin = 0; break;
            }
            // A zero span stops painting after the background, before any grid or curve.
            int hmax = vmax - vmin;

            if (hmax == 0)
                return;

            //draw horizontals
            int hpx = panelGraph.Height - 15;
            // Value units between horizontal gridlines; hpx is the plot height minus a 15 px strip
            // for time labels.
            int hpxstep = 1;
            // Fixed aims at about 50 px per gridline, rounded up to a multiple of 256. For
            // example, hmax 3840 and hpx 222 give 864, then 1119, then 1024, so gridstepy becomes
            // 59.
            if (format == ValFormat.Fixed)
            {
                hpxstep = (int)(50f * hmax / hpx);
                hpxstep += 255;
                hpxstep = (hpxstep / 256) * 256;
            }

            int gridstepy = hpxstep * hpx / hmax;
            // Below one pixel per step, the step becomes the whole height, so only the bottom line
            // and one label are drawn.
            if (gridstepy == 0)
                gridstepy = panelGraph.Height;
            int pos = hpx;
            Pen pen1 = new Pen(Color.LightGray);
            while (pos > 0)
            {
                e.Graphics.DrawLine(pen1, 0, pos, panelGraph.Width - 1, pos);
                pos -= gridstepy;
            }

            //draw vertical
            int gridstepx = 150;
            // sl is the number of ticks covered by 150 px. Verticals start half a step in from the
            // right, so Width 600 gives lines at 525, 375, 225 and 75.
            long sl = 150 * length / panelGraph.Width;
            int spos = panelGraph.Width - gridstepx / 2;
            while (spos > 0)
            {
                e.Graphics.DrawLine(pen1, spos, 0, spos, panelGraph.Height - 1);
                spos -= gridstepx;
            }


            //draw values
            foreach (Control c in panelVars.Controls)
            {
                if (c.Name != "buttonAdd")
                {
                    VariableLog vl = (VariableLog)c;
                    // Each log draws its own curve on the shared scale and thickness.
                    vl.RepaintGraph(thickness, vmin, vmax, length, panelGraph.Width, hpx, e.Graphics);
                }
            }

            //write numbers on sides
            pos = hpx;
            // Labels sit on each horizontal gridline, starting at vmin and rising by hpxstep. They
            // are drawn at both edges and stop within 12 px of the top.
            int pvmin = vmin;
            Font font = new Font("Arial", 8);
            SolidBrush sb = new SolidBrush(Color.Gray);
            while (pos > 12)
            {
                string s = Common.FormatValue(pvmin, format);

                SizeF sf = e.Graphics.MeasureString(s, font);
                e.Graphics.DrawString(s, font, sb, 0, pos - sf.Height);
                e.Graphics.DrawString(s, font, sb, panelGraph.Width - sf.Width, pos - sf.Height);

                pos -= gridstepy;
                pvmin += hpxstep;
            }

            //time on bottom
            spos = panelGraph.Width - gridstepx / 2;
            // The first label's time lies half a step before To, matching spos; each step left
            // subtracts sl.
            long time = LogValues.To.Ticks - sl / 2;

            while (spos > 0)
            {
                string s = new DateTime(time).ToString("yyyy-MM-dd HH:mm:ss");
                SizeF sf = e.Graphics.MeasureString(s, font);
                e.Graphics.DrawString(s, font, sb, spos - sf.Width / 2, panelGraph.Height - sf.Height - 1);

                spos -= gridstepx;
                time -= sl;
            }
        }

        private void VariableLogGraph_Paint(object sender, PaintEventArgs e)
        {
            // Repainting the control forces the graph panel to repaint too.
            panelGraph.Invalidate();
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // The chooser returns a UID. A match already plotted is dropped; otherwise the log is
            // added, the configuration saved and the range rebuilt.
            ChooseVariable cv = new ChooseVariable(vars);
            if (cv.ShowDialog(this) == DialogResult.OK)
            {
                int uid = cv.GetSelectedUID();
                Variable v = null;
                foreach (Variable lv in vars)
                    if (lv.UID == uid)
                    {
                        v = lv;
                        break;
                    }
                if (v != null)
                {
                    foreach (Control c in panelVars.Controls)
                        if (c.Name != "buttonAdd")
                            if (((VariableLog)c).UID == v.UID)
                            {
                                v = null;
                                break;
                            }
                    if (v != null)
                    {
                        VariableAdd(v);
                        ((VariableLogGraphForm)this.ParentForm).WriteConfiguration();
                        ReloadGraph(thickness);
                    }
                }
            }
            cv.Dispose();
        }

        public ArrayList GetVariableLogs()
        {
            // Returns the log controls, skipping the add button.
            ArrayList al = new ArrayList();
            foreach (Control c in panelVars.Controls)
            {
                if (c.Name != "buttonAdd")
                    al.Add(c);
            }
            return al;
        }

        public void UnselectLog()
        {
            foreach (Control c in panelVars.Controls)
            {
                if (c.Name != "buttonAdd")
                    ((VariableLog)c).Unselect();
            }
        }

        /// <summary>
        /// FixedSingle marks this graph as unselected; panelVars_Click sets Fixed3D to select it.
        /// </summary>
        public void UnselectGraph()
        {
            BorderStyle = BorderStyle.FixedSingle;
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A selected graph is deleted as a whole by the form. Otherwise the first log with a
            // ControlDark back color is removed, disposed and saved, and the range is rebuilt; if
            // no log matches, nothing happens.
            if (BorderStyle == BorderStyle.Fixed3D)
                ((VariableLogGraphForm)this.ParentForm).Delete(this);
            else
            {
                Control rem = null;
                foreach (Control c in panelVars.Controls)
                {
                    if (c.Name != "buttonAdd")
                        if (c.BackColor == Color.FromKnownColor(KnownColor.ControlDark))
                        {
                            rem = c;
                            break;
                        }
                }
                if (rem != null)
                {
                    panelVars.Controls.Remove(rem);
                    rem.Dispose();
                    ((VariableLogGraphForm)this.ParentForm).WriteConfiguration();
                    ReloadGraph(thickness);
                }
            }
        }

        public void Delete(VariableLog vl)
        {
            // The argument is ignored: what gets deleted depends only on border and back-color
            // state.
            deleteToolStripMenuItem_Click(null, null);
        }

        private void panelVars_Click(object sender, EventArgs e)
        {
            ((VariableLogGraphForm)this.ParentForm).UnselectGraph();
            BorderStyle = BorderStyle.Fixed3D;
        }

        private void splitter_MouseDown(object sender, MouseEventArgs e)
        {
            splitterMouseDown = true;
            splitterMouseY = e.Y;
            splitterLastHeight = Height;
        }

        private void splitter_MouseUp(object sender, MouseEventArgs e)
        {
            if (splitterMouseDown)
            {
                // New height is the start height plus the mouse movement, so 241 with a press at y
                // 2 and a release at y -40 gives 199.
                Height = splitterLastHeight + e.Y - splitterMouseY;
                ((VariableLogGraphForm)this.ParentForm).WriteConfiguration();
            }
            splitterMouseDown = false;
        }

        #region Components
        private IContainer components;
        private PanelEx panelGraph;
        private Panel panelVars;
        private Button buttonAdd;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private Splitter splitter;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// buttonAdd is the only child panelVars starts with, and its "buttonAdd" name is what
        /// other methods use to skip it. Both panels share the Delete context menu and the click
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelVars = new System.Windows.Forms.Panel();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.splitter = new System.Windows.Forms.Splitter();
            this.panelGraph = new PanelEx();
            this.panelVars.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelVars
            // 
            this.panelVars.AutoScroll = true;
            this.panelVars.ContextMenuStrip = this.contextMenuStrip;
            this.panelVars.Controls.Add(this.buttonAdd);
            this.panelVars.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelVars.Location = new System.Drawing.Point(679, 0);
            this.panelVars.Name = "panelVars";
            this.panelVars.Size = new System.Drawing.Size(214, 237);
            this.panelVars.TabIndex = 1;
            this.panelVars.Click += new System.EventHandler(this.panelVars_Click);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(106, 26);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(105, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.BackColor = System.Drawing.SystemColors.Control;
            this.buttonAdd.Dock = System.Windows.Forms.DockStyle.Top;
            this.buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonAdd.Location = new System.Drawing.Point(0, 0);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(214, 23);
            this.buttonAdd.TabIndex = 0;
            this.buttonAdd.Text = "+";
            this.buttonAdd.UseVisualStyleBackColor = false;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // splitter
            // 
            this.splitter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter.Location = new System.Drawing.Point(0, 237);
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(893, 4);
            this.splitter.TabIndex = 2;
            this.splitter.TabStop = false;
            this.splitter.MouseDown += new System.Windows.Forms.MouseEventHandler(this.splitter_MouseDown);
            this.splitter.MouseUp += new System.Windows.Forms.MouseEventHandler(this.splitter_MouseUp);
            // 
            // panelGraph
            // 
            this.panelGraph.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelGraph.ContextMenuStrip = this.contextMenuStrip;
            this.panelGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelGraph.Location = new System.Drawing.Point(0, 0);
            this.panelGraph.Name = "panelGraph";
            this.panelGraph.Size = new System.Drawing.Size(679, 237);
            this.panelGraph.TabIndex = 0;
            this.panelGraph.Click += new System.EventHandler(this.panelVars_Click);
            this.panelGraph.Paint += new System.Windows.Forms.PaintEventHandler(this.panelGraph_Paint);
            // 
            // VariableLogGraph
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.panelGraph);
            this.Controls.Add(this.panelVars);
            this.Controls.Add(this.splitter);
            this.Name = "VariableLogGraph";
            this.Size = new System.Drawing.Size(893, 241);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.VariableLogGraph_Paint);
            this.panelVars.ResumeLayout(false);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
