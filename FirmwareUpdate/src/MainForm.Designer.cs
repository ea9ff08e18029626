namespace FirmwareUpdate
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.textBoxLog = new System.Windows.Forms.TextBox();
            this.checkBoxShowLogs = new System.Windows.Forms.CheckBox();
            this.panelUpdate = new System.Windows.Forms.Panel();
            this.labelLog = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.panelManual = new System.Windows.Forms.Panel();
            this.buttonComSet = new System.Windows.Forms.Button();
            this.labelTotal = new System.Windows.Forms.Label();
            this.panelUpdate.SuspendLayout();
            this.panelManual.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(267, 38);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(75, 25);
            this.buttonBrowse.TabIndex = 1;
            this.buttonBrowse.Text = "Browse";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // textBoxPath
            // 
            this.textBoxPath.Location = new System.Drawing.Point(12, 12);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.Size = new System.Drawing.Size(330, 20);
            this.textBoxPath.TabIndex = 0;
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonUpdate.Location = new System.Drawing.Point(126, 107);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(103, 34);
            this.buttonUpdate.TabIndex = 3;
            this.buttonUpdate.Text = "UPDATE";
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // textBoxLog
            // 
            this.textBoxLog.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxLog.Location = new System.Drawing.Point(0, 263);
            this.textBoxLog.Multiline = true;
            this.textBoxLog.Name = "textBoxLog";
            this.textBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxLog.Size = new System.Drawing.Size(354, 260);
            this.textBoxLog.TabIndex = 7;
            this.textBoxLog.Visible = false;
            // 
            // checkBoxShowLogs
            // 
            this.checkBoxShowLogs.AutoSize = true;
            this.checkBoxShowLogs.Location = new System.Drawing.Point(9, 91);
            this.checkBoxShowLogs.Name = "checkBoxShowLogs";
            this.checkBoxShowLogs.Size = new System.Drawing.Size(79, 17);
            this.checkBoxShowLogs.TabIndex = 6;
            this.checkBoxShowLogs.Text = "Show Logs";
            this.checkBoxShowLogs.UseVisualStyleBackColor = true;
            this.checkBoxShowLogs.CheckedChanged += new System.EventHandler(this.checkBoxShowLogs_CheckedChanged);
            // 
            // panelUpdate
            // 
            this.panelUpdate.Controls.Add(this.labelTotal);
            this.panelUpdate.Controls.Add(this.labelLog);
            this.panelUpdate.Controls.Add(this.progressBar);
            this.panelUpdate.Controls.Add(this.checkBoxShowLogs);
            this.panelUpdate.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelUpdate.Location = new System.Drawing.Point(0, 149);
            this.panelUpdate.Name = "panelUpdate";
            this.panelUpdate.Size = new System.Drawing.Size(354, 114);
            this.panelUpdate.TabIndex = 5;
            // 
            // labelLog
            // 
            this.labelLog.Location = new System.Drawing.Point(9, 6);
            this.labelLog.Name = "labelLog";
            this.labelLog.Size = new System.Drawing.Size(330, 23);
            this.labelLog.TabIndex = 6;
            this.labelLog.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(9, 62);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(330, 23);
            this.progressBar.TabIndex = 5;
            // 
            // panelManual
            // 
            this.panelManual.Controls.Add(this.buttonComSet);
            this.panelManual.Controls.Add(this.buttonUpdate);
            this.panelManual.Controls.Add(this.textBoxPath);
            this.panelManual.Controls.Add(this.buttonBrowse);
            this.panelManual.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelManual.Location = new System.Drawing.Point(0, 0);
            this.panelManual.Name = "panelManual";
            this.panelManual.Size = new System.Drawing.Size(354, 149);
            this.panelManual.TabIndex = 6;
            // 
            // buttonComSet
            // 
            this.buttonComSet.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonComSet.Location = new System.Drawing.Point(12, 50);
            this.buttonComSet.Name = "buttonComSet";
            this.buttonComSet.Size = new System.Drawing.Size(144, 45);
            this.buttonComSet.TabIndex = 2;
            this.buttonComSet.Text = "Communication settings";
            this.buttonComSet.UseVisualStyleBackColor = true;
            this.buttonComSet.Click += new System.EventHandler(this.buttonComSet_Click);
            // 
            // labelTotal
            // 
            this.labelTotal.Location = new System.Drawing.Point(9, 36);
            this.labelTotal.Name = "labelTotal";
            this.labelTotal.Size = new System.Drawing.Size(330, 23);
            this.labelTotal.TabIndex = 9;
            this.labelTotal.Text = "Total progress:";
            this.labelTotal.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(354, 507);
            this.Controls.Add(this.textBoxLog);
            this.Controls.Add(this.panelUpdate);
            this.Controls.Add(this.panelManual);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Firmware Update";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.panelUpdate.ResumeLayout(false);
            this.panelUpdate.PerformLayout();
            this.panelManual.ResumeLayout(false);
            this.panelManual.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.TextBox textBoxPath;
        private System.Windows.Forms.Button buttonUpdate;
        private System.Windows.Forms.TextBox textBoxLog;
        private System.Windows.Forms.CheckBox checkBoxShowLogs;
        private System.Windows.Forms.Panel panelUpdate;
        private System.Windows.Forms.Panel panelManual;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label labelLog;
        private System.Windows.Forms.Button buttonComSet;
        private System.Windows.Forms.Label labelTotal;
    }
}
