/*
 * Edits a controller menu configuration held in an XML-backed CtrlConf dataset, showing the main
 * form's variables in a list view and the menu in a tree view. The constructor loads the dataset
 * from the given file, falling back to a default template, makes sure each menu item has a page
 * UID, then calls InitializeData. The instance CtrlUpdate re-syncs the dataset and list with the
 * main form's current variables, keeping scroll position and selection by register UID. The static
 * CtrlUpdate applies the same register and calendar sync straight to a file. OK and Save write the
 * dataset back to the file; Cancel closes without writing.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Timers;
using PrivoMex;
using PrivoMex.XML;
using BACnet;
using Communication;


namespace PrivoMex
{
    /// <summary>
    /// Summary description for CtrlEditorForm.
    /// </summary>
    public partial class CtrlEditorForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.TreeView treeViewMenu;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.NumericUpDown numericUpDownLang;
        private System.Windows.Forms.TextBox textBoxLang3;
        private System.Windows.Forms.TextBox textBoxLang2;
        private System.Windows.Forms.TextBox textBoxLang1;
        private System.Windows.Forms.ComboBox comboBoxCurrentLang;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Button buttonEditEnum;
        private System.Windows.Forms.TextBox textBoxSIunit;
        private System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.MenuItem menuItemAdd;
        private System.Windows.Forms.MenuItem menuItemRemove;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBoxProperties;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.ListView listViewRegs;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ComboBox comboBoxVisual;
        private System.Windows.Forms.NumericUpDown numericUpDownDigitsAfterDot;
        private System.Windows.Forms.GroupBox groupBoxRegister;
        private System.Windows.Forms.CheckBox checkBoxEditable;
        private System.Windows.Forms.ColumnHeader columnHeaderName;
        private System.Windows.Forms.ColumnHeader columnHeaderType;
        private System.Windows.Forms.ColumnHeader columnHeaderAddress;
        /// <summary>
        /// Variables fetched from the main form; it is re-fetched on every instance CtrlUpdate, so
        /// it reflects the main form only as of the last refresh.
        /// </summary>
        ArrayList registersList;
        ArrayList calRegs;
        /// <summary>
        /// In-memory configuration that all edits change; it only reaches disk through
        /// buttonOK_Click or buttonSave_Click.
        /// </summary>
        XML.CtrlConf data;
        String filename;
        String mpfilename;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Button buttonPassAsk;
        private System.Windows.Forms.NumericUpDown numericUpDownMinVal;
        private System.Windows.Forms.NumericUpDown numericUpDownMaxVal;
        private System.Windows.Forms.NumericUpDown numericUpDownIncVal;
        private GroupBox groupBox4;
        private Button buttonDoW;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxUnstable;
        CtrlConf.RegisterRow selectedReg;
        /// <summary>
        /// Raised while the selection and address box are changed by code inside CtrlUpdate, and
        /// lowered right after.
        /// </summary>
        bool setRegProp = false;
        string NodeMap;
        const int MAPSIZE = 128;
        /// <summary>
        /// Built with an initial capacity of MAPSIZE (128) characters.
        /// </summary>
        System.Text.StringBuilder NewNodeMap = new StringBuilder(MAPSIZE);
        private ColumnHeader columnHeaderDescr;
        private GroupBox groupBox5;
        private LCD2x16 lcd2x16;
        private NumericUpDown numericUpDownbitNo;
        private Label labelBits;
        MainForm mainForm;
        private Panel panelMenuItem;
        private ComboBox comboBoxRegister;
        private CheckBox checkBoxDisableInBasic;
        private Label labelRegister;
        private CheckBox checkBoxPassProt;
        private Label label12;
        private ComboBox comboBoxType;
        private Label labelName3;
        private TextBox textBoxName3;
        private Label labelName2;
        private TextBox textBoxName2;
        private Label labelName1;
        private TextBox textBoxName1;
        private Label label2;
        private Panel panelVarAddr;
        private Label label6;
        private NumericUpDown numericUpDownVarAddr;
        /// <summary>
        /// Starts true in the constructor and is cleared only for the device name prefixes checked
        /// there.
        /// </summary>
        private bool newCalendar;
        private MenuStrip menuMain;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem generateMenuPNGToolStripMenuItem;
        private ToolStripMenuItem exportToTxtToolStripMenuItem;
        private ToolStripMenuItem mainPagesEditorToolStripMenuItem;
        private System.Timers.Timer timerValAddr;
        private CheckBox checkBoxShowFromVar;
        private NumericUpDown numericUpDownShowBit;
        private Label label4;
        private ComboBox comboBoxShowVars;
        private MenuItem menuItemCut;
        private MenuItem menuItemCopy;
        private MenuItem menuItemPaste;
        /// <summary>
        /// Starts at -1, meaning no column has been sorted yet.
        /// </summary>
        private int sortColumn = -1;
        /// <summary>
        /// The copy and paste holders start empty and are reset to null again in the constructor.
        /// </summary>
        private TreeNode copedNode =null;
        private CtrlConf copedData =null;
        private Panel panel4;
        private Label labelName7;
        private TextBox textBoxName7;
        private TextBox textBoxName8;
        private Label labelName8;
        private TextBox textBoxName9;
        private Label labelName9;
        private Label labelName4;
        private TextBox textBoxName4;
        private TextBox textBoxName5;
        private Label labelName5;
        private TextBox textBoxName6;
        private Label labelName6;
        private Panel panel3;
        private TextBox textBoxLang9;
        private TextBox textBoxLang6;
        private TextBox textBoxLang7;
        private TextBox textBoxLang8;
        private TextBox textBoxLang5;
        private TextBox textBoxLang4;
        private Panel panel5;
        private ToolStripMenuItem exportVariablesToCSVToolStripMenuItem;
        private MainPagesEditorForm mpef;

        public CtrlEditorForm(String fn, String mpfn, MainForm mf)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // These bounds are the signed 24-bit range, -2^23 to 2^23-1; the increment may be zero
            // but never negative.
            numericUpDownMinVal.Minimum = -8388608;
            numericUpDownMaxVal.Maximum = 8388607;
            numericUpDownIncVal.Minimum = 0;
            numericUpDownIncVal.Maximum = 8388607;
            filename = fn;
            mpfilename = mpfn;
            mainForm = mf;
            this.registersList = mainForm.GetRegistersList();
            copedNode = null;
            copedData = null;
            if (MainForm.project.Hmi == 2) //LCD2x16
            {
                lcd2x16.LineWidth = 8;
            }

            newCalendar = true;
            // The length check stops Substring(0, 5) from throwing. For example, "ELP09A" gives
            // "ELP09" and clears newCalendar, while a four-character name such as "ELP1" is
            // skipped and leaves it true.
            if (mainForm.GetDeviceName().Length > 4)
            {
                string devname = mainForm.GetDeviceName().Substring(0, 5);
                if (devname == "ELP07" ||
                    devname == "ELP09" ||
                    devname == "ELP10")
                    newCalendar = false;
            }
            
            data = new XML.CtrlConf();
            try
            {
                // Any failure to read the given file, including a missing or malformed file, falls
                // back to the default template below. An exception from that template is not
                // caught.
                data.ReadXml(filename);
            }
            catch (Exception)
            {
                data.ReadXml(Configuration.Path + "CtrlConf.xml");
            }
            // A negative PageUID gets a fresh id from Common.NextPageUId. Any other id is passed
            // to Common.AddPageUId, so each item's id ends up known to Common.
            for (int i = 0; i < data.MenuItem.Count; i++)
                if (data.MenuItem[i].PageUID < 0)
                    data.MenuItem[i].PageUID = Common.NextPageUId();
                else
                    Common.AddPageUId(data.MenuItem[i].PageUID);
            InitializeData();
            comboBoxShowVars.Items.Clear();
            foreach (Variable registerRow in registersList)
            {
                comboBoxShowVars.Items.Add(registerRow.Name);
            }
            // Calls the column-click handler for column 0 as if the user had clicked it, so the
            // list gets its first ordering.
            listViewRegs_ColumnClick(this, new ColumnClickEventArgs(0));
            
            timerValAddr = new System.Timers.Timer();
            // With AutoReset off, the timer fires once per Start and then stops. Its Elapsed event
            // goes to the main form's handler and is raised on a thread-pool thread, because no
            // SynchronizingObject is set.
            timerValAddr.AutoReset = false;
            timerValAddr.Elapsed += new ElapsedEventHandler(mf.DisplayTimeEventValAddr);
            timerValAddr.Interval = 500; //500 ms
        }

        /// <summary>
        /// Reads the file, syncs its registers and calendar with the main form's variables, and
        /// writes it back in place. Any exception is swallowed, so if reading or updating fails,
        /// the file is not rewritten.
        /// </summary>
        public static void CtrlUpdate(String fn, MainForm mf)
        {
            ArrayList registers = mf.GetRegistersList();
            XML.CtrlConf controlConf = new XML.CtrlConf();
            try
            {
                controlConf.ReadXml(fn);
                UpdateRegisters(registers, controlConf);
                UpdateCalendar(registers, controlConf, mf);
                controlConf.WriteXml(fn);
            }
            catch (System.Exception)
            {
            }
        }

        public void CtrlUpdate(bool updateCalendar)
        {
            // The selection is remembered by register UID, not by row, because the list is rebuilt
            // from scratch below.
            int selUID = -1;
            if (listViewRegs.SelectedItems.Count > 0 && listViewRegs.SelectedItems[0].Tag != null)
                selUID = ((XML.CtrlConf.RegisterRow)listViewRegs.SelectedItems[0].Tag).UID;

            registersList = mainForm.GetRegistersList();
            UpdateRegisters(registersList, data);
            int index = 0;
            if (listViewRegs.TopItem != null)
                index = listViewRegs.TopItem.Index;
            ListViewItem selItem = null;
            listViewRegs.Items.Clear();
            listViewRegs.BeginUpdate();
            // Each row shows Index, Name, Digital or Analog, and Description. Its Tag holds the
            // matching RegisterRow, which can be null when no register has that UID. Editable
            // registers are shown in dark green, the others in dark blue.
            foreach (Variable registerRow in registersList)
            {
                String type;
                // An SType of 0 counts as Digital; every other value is shown as Analog.
                if ((int)registerRow.SType == 0) //Digital
                    type = "Digital";
                else 
                    type = "Analog";
                int index1 = registerRow.Index;
                ListViewItem item = new ListViewItem(new string[] { index1.ToString(), registerRow.Name, type, registerRow.Description });
                CtrlConf.RegisterRow reg = FindRegisterByUID(data, registerRow.UID);

                if (selUID == registerRow.UID)
                    selItem = item;
                item.Tag = reg;
                if (reg != null && reg.Editable != 0)
                    item.ForeColor = Color.DarkGreen;
                else
                    item.ForeColor = Color.DarkBlue;
                listViewRegs.Items.Add(item);
            }
            listViewRegs.EndUpdate();

            // With a calendar update, calRegs is rebuilt and the language handler is run with null
            // arguments to refresh what depends on it. Without one, only the register names in the
            // menu tree nodes are refreshed, walking the root's child nodes alongside its menu
            // rows with a counter that starts at 1.
            if (updateCalendar)
            {
                calRegs = UpdateCalendar(registersList, data, mainForm);
                numericUpDownLang_ValueChanged(null, null); //Uaktual
            }
            else
            {
                
                CtrlConf.MenuItemRow item = (CtrlConf.MenuItemRow)treeViewMenu.Nodes[0].Tag;
                if (item != null)
                {
                    CtrlConf.MenuItemRow[] menus = item.GetMenuItemRows();
                    int j = 1;
                    RecUpdateRegsNameInNodes(treeViewMenu.Nodes[0].Nodes, menus, ref j);
                }
            }
            // Clamps the saved top row to the new list. For example, a top index of 50 with 40
            // remaining items becomes 39; an empty list gives -1, and scrolling is skipped.
            if (index >= listViewRegs.Items.Count)
                index = listViewRegs.Items.Count - 1;
            if (index >= 0)
            {
                listViewRegs.TopItem = listViewRegs.Items[index];
                listViewRegs.TopItem = listViewRegs.Items[index];
            }

            // The first column holds the variable's Index, so it is parsed back into the address
            // box. This only happens when the earlier selection's UID still exists.
            if (selItem != null)
            {
                setRegProp = true;
                selItem.Selected = true;
                panelVarAddr.Visible = true;
                numericUpDownVarAddr.Value = int.Parse(selItem.Text);
                setRegProp = false;
            }
            //MainPagesEditorForm
            if (mpef != null)
                mpef.MainUpdate(data.Register, registersList);

            //Update combobox with Variables for "Config Item" content
            comboBoxShowVars.Items.Clear();
            foreach (Variable registerRow in registersList)
            {
                comboBoxShowVars.Items.Add(registerRow.Name);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Saves the dataset to the file the form was opened with, then disposes the form, closing
        /// it.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            data.WriteXml(filename);
            this.Dispose();
        }

        /// <summary>
        /// Writes the current dataset without closing, so editing can go on.
        /// </summary>
        private void buttonSave_Click(object sender, System.EventArgs e)
        {
            data.WriteXml(filename);
        }


        /// <summary>
        /// Closes without writing, so every change made to the in-memory dataset since the last
        /// save is lost.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            this.Dispose();
        }


        /// <summary>
        /// Linear search over all register rows that returns the first row with a matching UID, or
        /// null when none matches. Callers such as CtrlUpdate must handle the null.
        /// </summary>
        internal static CtrlConf.RegisterRow FindRegisterByUID(CtrlConf data, int UID)
        {
            CtrlConf.RegisterRow reg = null;
            foreach (CtrlConf.RegisterRow regRow in data.Register)
            {
                if (regRow.UID == UID)
                {
                    reg = regRow;
                    break;
                }
            }
            return reg;
        }

    }
}
