/*
 * Shows a dialog listing variables so the user can pick one and returns the chosen variable's UID.
 * The constructor fills one row per variable and keeps its UID in the row's Tag, then applies an
 * initial sort on the Address column. A double-click accepts the dialog, after which the caller
 * reads the choice through GetSelectedUID.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrivoMex
{
    public class ChooseVariable : Form
    {
        private IContainer components;

        private ColumnHeader columnHeaderAddress;
        private ColumnHeader columnHeaderName;
        private ColumnHeader columnHeaderType;
        private ColumnHeader columnHeaderDescr;
        private ListView listViewRegs;

        /// <summary>
        /// Index of the column currently sorted on; -1 means no column yet, so the first click on
        /// any column sorts ascending.
        /// </summary>
        private int sortColumn = -1;

        public ChooseVariable()
        {
            InitializeComponent();
        }

        public ChooseVariable(ArrayList vars)
        {
            InitializeComponent();

            listViewRegs.BeginUpdate();
            foreach (Variable v in vars)
            {
                string stype;
                if (v.SType == SubType.Digital)
                    stype = "Digital";
                else
                    stype = "Analog";

                int loc = v.Index;
                ListViewItem lvi = new ListViewItem(new string[] { loc.ToString(), v.Name, stype, v.Description });
                // The UID lives only in the Tag, and GetSelectedUID casts it back to int.
                lvi.Tag = v.UID;
                listViewRegs.Items.Add(lvi);                
            }
            listViewRegs.EndUpdate();

            // Simulating a click on column 0 sorts the rows by Address before the dialog is shown.
            listViewRegs_ColumnClick(this, new ColumnClickEventArgs(0));
        }

        #region Private Methods

        private void listViewRegs_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Example: click Name (1) → ascending; click Name again → descending; then click
            // Address (0) → ascending again.
            if (e.Column != sortColumn)
            {
                sortColumn = e.Column;
                listViewRegs.Sorting = SortOrder.Ascending;
            }
            else
            {
                if (listViewRegs.Sorting == SortOrder.Ascending)
                    listViewRegs.Sorting = SortOrder.Descending;
                else
                    listViewRegs.Sorting = SortOrder.Ascending;
            }


            listViewRegs.Sort();
            listViewRegs.ListViewItemSorter = new ListViewItemComparer(e.Column, listViewRegs.Sorting);
        }

        private void listViewRegs_DoubleClick(object sender, EventArgs e)
        {
            // Setting DialogResult closes a modal dialog with OK.
            DialogResult = DialogResult.OK;
        }

        #endregion

        #region Public Methods

        public int GetSelectedUID()
        {
            // MultiSelect is off, so at most one row is selected; with no selection this returns
            // 0.
            if (listViewRegs.SelectedItems.Count > 0 && listViewRegs.SelectedItems[0] != null)
                return (int)listViewRegs.SelectedItems[0].Tag;
            else
                return 0;
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.listViewRegs = new System.Windows.Forms.ListView();
            this.columnHeaderAddress = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescr = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // listViewRegs
            // 

            this.listViewRegs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderAddress,
            this.columnHeaderName,
            this.columnHeaderType,
            this.columnHeaderDescr});
            this.listViewRegs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewRegs.FullRowSelect = true;
            this.listViewRegs.GridLines = true;
            this.listViewRegs.HideSelection = false;
            this.listViewRegs.Location = new System.Drawing.Point(0, 0);
            this.listViewRegs.MultiSelect = false;
            this.listViewRegs.Name = "listViewRegs";
            this.listViewRegs.Size = new System.Drawing.Size(349, 425);
            this.listViewRegs.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listViewRegs.TabIndex = 7;
            this.listViewRegs.UseCompatibleStateImageBehavior = false;
            this.listViewRegs.View = System.Windows.Forms.View.Details;
            this.listViewRegs.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewRegs_ColumnClick);
            this.listViewRegs.DoubleClick += new System.EventHandler(this.listViewRegs_DoubleClick);
            // 
            // columnHeaderAddress
            // 
            this.columnHeaderAddress.Text = "Address";

            // 
            // columnHeaderName
            // 
            this.columnHeaderName.Text = "Name";
            // 
            // columnHeaderType
            // 
            this.columnHeaderType.Text = "Type";
            // 
            // columnHeaderDescr
            // 
            this.columnHeaderDescr.Text = "Description";
            this.columnHeaderDescr.Width = 141;
            // 
            // ChooseVariable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(349, 425);
            this.Controls.Add(this.listViewRegs);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "ChooseVariable";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Choose Variable";
            this.ResumeLayout(false);

        }

        #endregion

    }
}
