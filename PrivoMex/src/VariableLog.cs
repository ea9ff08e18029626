/*
 * A WinForms row control shows one variable's colour swatch, name and current value, and keeps a
 * list of log samples that it draws as a polyline on a shared graph. UpdateGraph appends samples
 * and refreshes the value box unless the row is selected. RepaintGraph scales each sample into the
 * graph area. Clicking the row selects it through the parent form and freezes the displayed value
 * until Unselect. A second click on the swatch opens a colour dialog, and keys in the value box
 * can delete the row or, in test mode, write a new value.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

namespace PrivoMex
{
    public class VariableLog : UserControl
    {
        public Variable Variable = null;
        ArrayList logs = null;
        /// <summary>
        /// edit turns true once any key other than an acted-on Delete or Return is pressed after
        /// selection; updateBlock keeps incoming samples from overwriting text the user may be
        /// typing.
        /// </summary>
        bool edit, updateBlock;

        private System.ComponentModel.IContainer components = null;
        private Panel panelColor;
        private Label labelName;
        private TextBox textBoxVal;

        public VariableLog()
        {
            InitializeComponent();
            edit = false;
            updateBlock = false;
        }
        public VariableLog(Color c)
        {
            InitializeComponent();
            panelColor.BackColor = c;
            Variable = null;
            edit = false;
            updateBlock = false;
        }
        public VariableLog(Color c, Variable v)
        {
            InitializeComponent();
            panelColor.BackColor = c;
            Variable = v;
            labelName.Text = v.Name;
            int i = v.CurVal;
            textBoxVal.Text = i.ToString();
            edit = false;
            updateBlock = false;
        }
        public Color Color
        {
            get
            {
                return panelColor.BackColor;
            }
        }

        public int UID
        {
            get
            {
                if (Variable != null)
                    return Variable.UID;
                else
                    return -1;
            }
        }
        /// <summary>
        /// Only the reference is kept, so later UpdateGraph calls also add to the caller's list.
        /// </summary>
        public void ReloadGraph(ArrayList l)
        {
            logs = l;
        }
        public void UpdateGraph(LogValues.Log l)
        {
            if (logs != null)
                logs.Add(l);
            // Empty samples are still stored so RepaintGraph can break the line there, but they
            // never change the shown value.
            if (!l.Empty && !updateBlock)
            {
                // The display format comes from the first register; digital subtypes always show
                // decimal.
                ValFormat f = ((VarValue)(Variable.Regs[0])).Format;
                if (Variable.SType == SubType.Digital)
                    f = ValFormat.Decimal;
                textBoxVal.Text = Common.FormatValue(l.Value, f);
            }
        }
        public void RepaintGraph(int thickness, int min, int max, long timespan, int graph_width, int graph_height, Graphics g)
        {
            if ((logs != null) && (logs.Count > 0))
            {
                LogValues.Log last = null;
                Pen p = new Pen(Color, thickness);
                foreach (LogValues.Log l in logs)
                {
                    // Resetting last means no segment bridges a gap marked by an empty sample.
                    if (l.Empty)
                        last = null;
                    else
                    {
                        // x is time since LogValues.From scaled to graph_width, in long
                        // arithmetic, so it truncates to whole pixels; y is inverted so min sits
                        // at the bottom: with min 0, max 100, height 200, a value of 25 gives 200
                        // - 25*200/100 = 150.
                        if (last != null)
                            g.DrawLine(p, (float)((last.Timestamp.Ticks - LogValues.From.Ticks) * graph_width / timespan), (float)(graph_height - (last.Value - min) * graph_height / (max - min)), (float)((l.Timestamp.Ticks - LogValues.From.Ticks) * graph_width / timespan), (float)(graph_height - (l.Value - min) * graph_height / (max - min)));
                        last = l;
                    }
                }
            }
        }
        /// <summary>
        /// Also called with a null e from panelColor_Click, which is harmless because e is unused;
        /// the dark background is what panelColor_Click tests to detect selection.
        /// </summary>
        private void VariableLog_MouseDown(object sender, MouseEventArgs e)
        {
            ((VariableLogGraphForm)ParentForm).SelectLog(this);
            BackColor = Color.FromKnownColor(KnownColor.ControlDark);
            textBoxVal.SelectAll();
            textBoxVal.Focus();
            updateBlock = true;
            edit = false;
        }
        public void Unselect()
        {
            BackColor = Color.FromKnownColor(KnownColor.Control);
            updateBlock = false;
            edit = false;
        }
        private void panelColor_Click(object sender, EventArgs e)
        {
            // The first click on an unselected row's swatch only selects it; the colour dialog
            // needs a second click.
            if (BackColor != Color.FromKnownColor(KnownColor.ControlDark))
                VariableLog_MouseDown(sender, null);
            else
            {
                ColorDialog cd = new ColorDialog();
                cd.SolidColorOnly = true;
                cd.Color = Color;
                cd.CustomColors = Configuration.CustomColors;
                if (cd.ShowDialog(this) == DialogResult.OK)
                {
                    panelColor.BackColor = cd.Color;
                    ((VariableLogGraphForm)ParentForm).UpdateGraphs(null);
                    ((VariableLogGraphForm)ParentForm).WriteConfiguration();
                }
                // Custom colours are saved even when the dialog is cancelled.
                Configuration.CustomColors = cd.CustomColors;
                Configuration.WriteConfiguration();
                cd.Dispose();
            }
            textBoxVal.Focus();
        }
        private void textBoxVal_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete removes the row only while the whole value is selected and nothing has been
            // typed since selection.
            if ((e.KeyCode == Keys.Delete) && (textBoxVal.SelectedText == textBoxVal.Text) && !edit)
            {
                ((VariableLogGraph)Parent.Parent).Delete(this);
                return;
            }
            // Outside test mode Return does nothing; on a parse error the warning appears and the
            // typed text stays for correction.
            if (edit && (e.KeyCode == Keys.Return))
            {
                if (Configuration.InTest)
                {
                    int i = 0;
                    try
                    {
                        ValFormat f = ((VarValue)Variable.Regs[0]).Format;
                        if (Variable.SType == SubType.Digital)
                            f = ValFormat.Decimal;
                        i = Common.DeformatValue(textBoxVal.Text, f);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, ex.Message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    Test.SetValue(Variable.Index, i);
                }
                return;
            }
            edit = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The label, value box and control itself all route MouseDown to the selection handler,
        /// while the swatch uses Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelColor = new Panel();
            this.labelName = new Label();
            this.textBoxVal = new TextBox();
            this.SuspendLayout();
            // 
            // panelColor
            // 
            this.panelColor.BackColor = Color.Red;
            this.panelColor.Location = new Point(3, 3);
            this.panelColor.Name = "panelColor";
            this.panelColor.Size = new Size(29, 22);
            this.panelColor.TabIndex = 8;
            this.panelColor.Click += new EventHandler(this.panelColor_Click);
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.labelName.Location = new Point(35, 7);
            this.labelName.Name = "labelName";
            this.labelName.Size = new Size(30, 13);
            this.labelName.TabIndex = 6;
            this.labelName.Text = "N/A";
            this.labelName.MouseDown += new MouseEventHandler(this.VariableLog_MouseDown);
            // 
            // textBoxVal
            // 
            this.textBoxVal.Location = new Point(112, 4);
            this.textBoxVal.Name = "textBoxVal";
            this.textBoxVal.Size = new Size(83, 20);
            this.textBoxVal.TabIndex = 9;
            this.textBoxVal.TextAlign = HorizontalAlignment.Center;
            this.textBoxVal.KeyDown += new KeyEventHandler(this.textBoxVal_KeyDown);
            this.textBoxVal.MouseDown += new MouseEventHandler(this.VariableLog_MouseDown);
            // 
            // VariableLog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.textBoxVal);
            this.Controls.Add(this.panelColor);
            this.Controls.Add(this.labelName);
            this.Name = "VariableLog";
            this.Size = new Size(198, 30);
            this.MouseDown += new MouseEventHandler(this.VariableLog_MouseDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
