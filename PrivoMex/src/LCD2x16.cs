/*
 * Simulates a two-row, sixteen-column character display as a grid of 32 single-character labels
 * built in InitializeComponent. Setting Line1, Line2 or OneLine centers the text into showLine1 or
 * showLine2 and writes it cell by cell through printLine. In one-line mode the first text wraps
 * onto the second row and the second text is not shown. Otherwise each text gets its own row, and
 * row 0 scrolls when its text is too long. Scrolling is driven by a timer whose ticks are passed
 * to the UI thread before setScroll moves scrollPos and redraws row 0.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Timers;
using System.ComponentModel;

namespace PrivoMex
{
    /// <summary>
    /// 16x2 LCD Control component.
    /// </summary>
    public class LCD2x16 : UserControl
    {
        /// <summary>
        /// Parameterless delegate so setScroll can be passed to Control.Invoke.
        /// </summary>
        private delegate void delegateType();
        /// <summary>
        /// Raw texts as callers set them, and the centered forms that printLine actually draws.
        /// </summary>
        string line1, line2,
            showLine1, showLine2;
        bool oneLine;
        /// <summary>
        /// Offset into showLine1 of the first character shown on row 0 while scrolling.
        /// </summary>
        int scrollPos;
        /// <summary>
        /// Number of columns written per row; printLine indexes the 16-label rows with it, so it
        /// must stay between 0 and 16.
        /// </summary>
        public int lineWidth = 16;
        System.Timers.Timer scrollTimer;
        LCD2x16.delegateType delegateSetScroll;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Indexed as labels[row][column], with 2 rows of 16.
        /// </summary>
        private System.Windows.Forms.Label[][] labels;
        /// <summary>
        /// Constructor
        /// </summary>
        public LCD2x16()
        {
            // Creates the label grid, which has to exist before any property writes to labels.
            InitializeComponent();
            oneLine = true;
            line1 = line2 = "";
            scrollPos = 0;
            delegateSetScroll = new delegateType(this.setScroll);
            scrollTimer = new System.Timers.Timer();
            scrollTimer.AutoReset = true;
            scrollTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.DisplayTimeEvent);
            // The timer is configured here but not started; setScrolling starts it only when the
            // row 0 text is longer than lineWidth.
            scrollTimer.Interval = 1200;
        }
        /// <summary>
        /// Timer handler used to scroll text
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        public void DisplayTimeEvent(object source, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread because no SynchronizingObject is set, so the
            // label update is marshalled to the control's thread with Invoke.
            if (!this.IsDisposed)
                this.Invoke(this.delegateSetScroll);
        }
        /// <summary>
        /// Text for first line
        /// </summary>
        public string Line1
        {
            get { return line1; }
            set {
                line1 = value;
                updateLine1();
            }
        }
        /// <summary>
        /// Text for second line
        /// </summary>
        public string Line2
        {
            get { return line2; }
            set 
            {
                line2 = value;
                updateLine2();
            }
        }
        /// <summary>
        /// True =
        /// First line of the LCD is used to
        /// show both strings passed (Line1 and Line2)
        /// </summary>
        public bool OneLine
        {
            get { return oneLine; }
            // Refreshes both lines.
            set 
            { 
                oneLine = value;
                updateLine1();
                updateLine2();
            }
        }
        /// <summary>
        /// How many columns are displayued
        /// </summary>
        public int LineWidth
        {
            get { return lineWidth; }
            set
            {
                lineWidth = value;
                // Hides the columns beyond the new width in both rows.
                for (int i = lineWidth; i < 16; i++)
                {
                    labels[0][i].Visible = false;
                    labels[1][i].Visible = false;
                }
            }
        }
        private void updateLine1()
        {
            showLine1 = "";
            if (line1.Length < lineWidth)
            {
                // Pads the left side with half the free space, rounded up: with width 16 and
                // "Hello" (5 characters), (16-5+1)/2 = 6 spaces, so the text fills columns 6 to
                // 10.
                int l = (lineWidth - line1.Length + 1) / 2;
                for (int i = 0; i < l; i++)
                    showLine1 += " ";
                showLine1 += line1;
            }
            else showLine1 = line1;
            if (oneLine)
            {
                // One-line mode never scrolls; row 1 continues showLine1 from index lineWidth, so
                // 16 columns show its first 32 characters.
                scrollTimer.Stop();
                printLine(0, showLine1, 0);
                printLine(1, showLine1, lineWidth);
            }
            else
            {
                printLine(0, showLine1, 0);
                setScrolling();
            }
        }
        private void updateLine2()
        {
            showLine2 = "";
            if (line2.Length < lineWidth)
            {
                int l = (lineWidth - line2.Length + 1) / 2;
                for (int i = 0; i < l; i++)
                    showLine2 += " ";
                showLine2 += line2;
            }
            else showLine2 = line2;
            // In one-line mode line2 is only stored and centered, because row 1 belongs to line1.
            if (!oneLine)
            {
                printLine(1, showLine2, 0);
            }
        }
        private void printLine(int ly, string line, int index)
        {
            for (int i = 0; i < lineWidth; i++)
            {
                // Cells past the end of the string are blanked so earlier text does not stay
                // visible.
                if (i + index < line.Length)
                    labels[ly][i].Text = line[index + i].ToString();
                else
                    labels[ly][i].Text = " ";
            }
        }

        private void setScrolling()
        {
            // Restarts from the beginning, with the long 1200 ms pause before the first step.
            scrollTimer.Stop();
            scrollTimer.Interval = 1200;
            scrollPos = 0;
            printLine(0, showLine1, scrollPos);
            if (showLine1.Length > lineWidth)
                scrollTimer.Start();
        }
        private void setScroll()
        {
            scrollPos++;
            // Pauses 1200 ms on the last window and steps every 150 ms otherwise, then wraps to 0
            // once past the end. Example with length 20 and width 16: positions 1 to 3 step at 150
            // ms; position 4 shows the final 16 characters for 1200 ms; position 5 exceeds 20 and
            // resets to 0, which also waits 1200 ms.
            if (scrollPos + lineWidth >= showLine1.Length)
                scrollTimer.Interval = 1200;
            else scrollTimer.Interval = 150;
            if (scrollPos + lineWidth > showLine1.Length)
                scrollPos = 0;
            printLine(0, showLine1, scrollPos);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            labels = new System.Windows.Forms.Label[2][];
            for (int i = 0; i < 2; i++)
            {
                labels[i] = new System.Windows.Forms.Label[16];
                for (int j = 0; j < 16; j++)
                    labels[i][j] = new System.Windows.Forms.Label();
            }
            this.SuspendLayout();
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    labels[i][j].BackColor = System.Drawing.Color.Green;
                    labels[i][j].Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
                    labels[i][j].Location = new System.Drawing.Point(j * 19, i * 24);
                    labels[i][j].Name = "label" + i * 16 + j.ToString();
                    labels[i][j].Size = new System.Drawing.Size(18, 20);
                    labels[i][j].TabIndex = i * 16 + j;
                    labels[i][j].Text = " ";
                    labels[i][j].TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                }
            }
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 16; j++)
                    this.Controls.Add(labels[i][j]);
            }
            this.Name = "LCD2x16";
            this.Size = new System.Drawing.Size(306, 47);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
