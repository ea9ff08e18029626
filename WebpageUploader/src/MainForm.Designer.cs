using System.Windows.Forms;

namespace WebpageUploader
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.labelLog = new System.Windows.Forms.Label();
            this.textBoxLog = new System.Windows.Forms.TextBox();
            this.checkBoxShowLogs = new System.Windows.Forms.CheckBox();
            this.panelUpdate = new System.Windows.Forms.Panel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.label = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonComSet = new System.Windows.Forms.Button();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.panelManual = new System.Windows.Forms.Panel();
            this.panelUpdate.SuspendLayout();
            this.panelManual.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelLog
            // 
            this.labelLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelLog.Location = new System.Drawing.Point(11, 6);
            this.labelLog.Name = "labelLog";
            this.labelLog.Size = new System.Drawing.Size(330, 23);
            this.labelLog.TabIndex = 6;
            this.labelLog.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // textBoxLog
            // 
            this.textBoxLog.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxLog.Location = new System.Drawing.Point(0, 268);
            this.textBoxLog.Multiline = true;
            this.textBoxLog.Name = "textBoxLog";
            this.textBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxLog.Size = new System.Drawing.Size(352, 260);
            this.textBoxLog.TabIndex = 13;
            this.textBoxLog.Visible = false;
            // 
            // checkBoxShowLogs
            // 
            this.checkBoxShowLogs.AutoSize = true;
            this.checkBoxShowLogs.Location = new System.Drawing.Point(12, 104);
            this.checkBoxShowLogs.Name = "checkBoxShowLogs";
            this.checkBoxShowLogs.Size = new System.Drawing.Size(79, 17);
            this.checkBoxShowLogs.TabIndex = 11;
            this.checkBoxShowLogs.Text = "Show Logs";
            this.checkBoxShowLogs.UseVisualStyleBackColor = true;
            this.checkBoxShowLogs.CheckedChanged += new System.EventHandler(this.checkBoxShowLogs_CheckedChanged);
            // 
            // panelUpdate
            // 
            this.panelUpdate.Controls.Add(this.progressBar);
            this.panelUpdate.Controls.Add(this.label);
            this.panelUpdate.Controls.Add(this.buttonCancel);
            this.panelUpdate.Controls.Add(this.labelLog);
            this.panelUpdate.Controls.Add(this.checkBoxShowLogs);
            this.panelUpdate.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelUpdate.Location = new System.Drawing.Point(0, 142);
            this.panelUpdate.Name = "panelUpdate";
            this.panelUpdate.Size = new System.Drawing.Size(352, 126);
            this.panelUpdate.TabIndex = 8;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(11, 67);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(330, 22);
            this.progressBar.Step = 1;
            this.progressBar.TabIndex = 10;
            // 
            // label
            // 
            this.label.Location = new System.Drawing.Point(11, 43);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(330, 23);
            this.label.TabIndex = 9;
            this.label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonCancel.Location = new System.Drawing.Point(246, 95);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(94, 25);
            this.buttonCancel.TabIndex = 12;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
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
            // buttonUpdate
            // 
            this.buttonUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonUpdate.Location = new System.Drawing.Point(117, 101);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(103, 34);
            this.buttonUpdate.TabIndex = 5;
            this.buttonUpdate.Text = "UPLOAD";
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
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
            // panelManual
            // 
            this.panelManual.Controls.Add(this.buttonComSet);
            this.panelManual.Controls.Add(this.buttonUpdate);
            this.panelManual.Controls.Add(this.textBoxPath);
            this.panelManual.Controls.Add(this.buttonBrowse);
            this.panelManual.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelManual.Location = new System.Drawing.Point(0, 0);
            this.panelManual.Name = "panelManual";
            this.panelManual.Size = new System.Drawing.Size(352, 142);
            this.panelManual.TabIndex = 9;
            // 
            // MainForm
            // 
            this.AcceptButton = this.buttonUpdate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(352, 550);
            this.Controls.Add(this.textBoxLog);
            this.Controls.Add(this.panelUpdate);
            this.Controls.Add(this.panelManual);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Webpage Uploader";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.panelUpdate.ResumeLayout(false);
            this.panelUpdate.PerformLayout();
            this.panelManual.ResumeLayout(false);
            this.panelManual.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelLog;
        private System.Windows.Forms.TextBox textBoxLog;
        private System.Windows.Forms.CheckBox checkBoxShowLogs;
        private Panel panelUpdate;
        private Button buttonComSet;
        private Button buttonUpdate;
        private Button buttonBrowse;
        private TextBox textBoxPath;
        private Panel panelManual;
        private ProgressBar progressBar;
        private Label label;
        private Button buttonCancel;
        
    }
}
