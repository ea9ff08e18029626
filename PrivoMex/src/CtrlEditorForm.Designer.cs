using System.Drawing;
using System.Windows.Forms;

namespace PrivoMex
{
    public partial class CtrlEditorForm
    {
        private T place<T>(T c, Control parent, int x, int y, int w) where T : Control
        {
            c.Location = new Point(x, y);
            c.Width = w;
            parent.Controls.Add(c);
            return c;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();

            // menu
            this.menuMain = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem("File");
            this.generateMenuPNGToolStripMenuItem = new ToolStripMenuItem("Generate Menu PNG", null, generateMenuPNGToolStripMenuItem_Click);
            this.exportToTxtToolStripMenuItem = new ToolStripMenuItem("Export to txt", null, exportToTxtToolStripMenuItem_Click);
            this.exportVariablesToCSVToolStripMenuItem = new ToolStripMenuItem("Export variables to CSV", null, exportVariablesToCSVToolStripMenuItem_Click);
            this.mainPagesEditorToolStripMenuItem = new ToolStripMenuItem("Main Pages Editor", null, mainPagesEditorToolStripMenuItem_Click);
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.generateMenuPNGToolStripMenuItem, this.exportToTxtToolStripMenuItem,
                this.exportVariablesToCSVToolStripMenuItem, this.mainPagesEditorToolStripMenuItem });
            this.menuMain.Items.Add(this.fileToolStripMenuItem);

            // menu tree with its context menu
            this.contextMenu = new ContextMenu();
            this.menuItemAdd = new MenuItem("Add", menuItemAdd_Click);
            this.menuItemRemove = new MenuItem("Remove", menuItemRemove_Click);
            this.menuItemCut = new MenuItem("Cut", menuItemCut_Click);
            this.menuItemCopy = new MenuItem("Copy", menuItemCopy_Click);
            this.menuItemPaste = new MenuItem("Paste", menuItemPaste_Click);
            this.contextMenu.MenuItems.AddRange(new MenuItem[] { menuItemAdd, menuItemRemove, menuItemCut, menuItemCopy, menuItemPaste });
            this.imageList = new ImageList(this.components);
            for (int i = 0; i < 3; i++)
                this.imageList.Images.Add(new Bitmap(16, 16));
            this.treeViewMenu = new TreeView();
            this.treeViewMenu.Dock = DockStyle.Left;
            this.treeViewMenu.Width = 260;
            this.treeViewMenu.HideSelection = false;
            this.treeViewMenu.ImageList = this.imageList;
            this.treeViewMenu.ContextMenu = this.contextMenu;
            this.treeViewMenu.AfterSelect += treeViewMenu_AfterSelect;
            this.treeViewMenu.MouseDown += treeViewMenu_MouseDown;
            this.splitter1 = new Splitter();
            this.splitter1.Dock = DockStyle.Left;

            // properties of the selected menu item
            this.panel1 = new Panel();
            this.panel1.Dock = DockStyle.Fill;
            this.groupBoxProperties = new GroupBox();
            this.groupBoxProperties.Text = "Menu item";
            this.groupBoxProperties.Location = new Point(6, 4);
            this.groupBoxProperties.Size = new Size(330, 390);
            this.panelMenuItem = new Panel();
            this.panelMenuItem.Location = new Point(4, 16);
            this.panelMenuItem.Size = new Size(322, 370);
            this.groupBoxProperties.Controls.Add(this.panelMenuItem);
            this.label12 = DialogLayout.Label(panelMenuItem, "Type:", 4, 4);
            this.comboBoxType = place(new ComboBox(), panelMenuItem, 90, 4, 220);
            this.comboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxType.Items.AddRange(Compiler.menuTypes);
            this.comboBoxType.SelectedIndexChanged += comboBoxType_SelectedIndexChanged;
            this.labelRegister = DialogLayout.Label(panelMenuItem, "Variable:", 4, 30);
            this.comboBoxRegister = place(new ComboBox(), panelMenuItem, 90, 30, 220);
            this.comboBoxRegister.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxRegister.SelectedIndexChanged += comboBoxRegister_SelectedIndexChanged;
            this.textBoxName1 = new TextBox(); this.textBoxName2 = new TextBox(); this.textBoxName3 = new TextBox();
            this.textBoxName4 = new TextBox(); this.textBoxName5 = new TextBox(); this.textBoxName6 = new TextBox();
            this.textBoxName7 = new TextBox(); this.textBoxName8 = new TextBox(); this.textBoxName9 = new TextBox();
            TextBox[] names = NameBoxes;
            Label[] nameLabels = new Label[9];
            for (int i = 0; i < 9; i++)
            {
                nameLabels[i] = DialogLayout.Label(panelMenuItem, "Name " + (i + 1) + ":", 4, 56 + i * 24);
                place(names[i], panelMenuItem, 90, 56 + i * 24, 220);
                names[i].Tag = i + 1;
                names[i].TextChanged += textBoxName_TextChanged;
            }
            this.labelName1 = nameLabels[0]; this.labelName2 = nameLabels[1]; this.labelName3 = nameLabels[2];
            this.labelName4 = nameLabels[3]; this.labelName5 = nameLabels[4]; this.labelName6 = nameLabels[5];
            this.labelName7 = nameLabels[6]; this.labelName8 = nameLabels[7]; this.labelName9 = nameLabels[8];
            this.checkBoxDisableInBasic = place(new CheckBox(), panelMenuItem, 4, 276, 150);
            this.checkBoxDisableInBasic.Text = "Hide in simple HMI";
            this.checkBoxDisableInBasic.CheckedChanged += checkBoxItem_CheckedChanged;
            this.checkBoxPassProt = place(new CheckBox(), panelMenuItem, 160, 276, 150);
            this.checkBoxPassProt.Text = "Password protected";
            this.checkBoxPassProt.CheckedChanged += checkBoxItem_CheckedChanged;
            this.checkBoxShowFromVar = place(new CheckBox(), panelMenuItem, 4, 302, 150);
            this.checkBoxShowFromVar.Text = "Show from variable";
            this.checkBoxShowFromVar.CheckedChanged += checkBoxItem_CheckedChanged;
            this.comboBoxShowVars = place(new ComboBox(), panelMenuItem, 160, 302, 150);
            this.comboBoxShowVars.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxShowVars.SelectedIndexChanged += checkBoxItem_CheckedChanged;
            this.label4 = DialogLayout.Label(panelMenuItem, "Bit:", 160, 330);
            this.numericUpDownShowBit = place(new NumericUpDown(), panelMenuItem, 200, 330, 60);
            this.numericUpDownShowBit.Maximum = 31;
            this.numericUpDownShowBit.ValueChanged += checkBoxItem_CheckedChanged;

            this.groupBox5 = new GroupBox();
            this.groupBox5.Text = "Display";
            this.groupBox5.Location = new Point(6, 400);
            this.groupBox5.Size = new Size(330, 80);
            this.lcd2x16 = new LCD2x16();
            this.lcd2x16.Location = new Point(8, 16);
            this.groupBox5.Controls.Add(this.lcd2x16);

            // languages
            this.groupBox1 = new GroupBox();
            this.groupBox1.Text = "Languages";
            this.groupBox1.Location = new Point(342, 4);
            this.groupBox1.Size = new Size(200, 300);
            this.label7 = DialogLayout.Label(groupBox1, "Count:", 6, 18);
            this.numericUpDownLang = place(new NumericUpDown(), groupBox1, 90, 18, 50);
            this.numericUpDownLang.Minimum = 1;
            this.numericUpDownLang.Maximum = 9;
            this.numericUpDownLang.ValueChanged += numericUpDownLang_ValueChanged;
            this.textBoxLang1 = new TextBox(); this.textBoxLang2 = new TextBox(); this.textBoxLang3 = new TextBox();
            this.textBoxLang4 = new TextBox(); this.textBoxLang5 = new TextBox(); this.textBoxLang6 = new TextBox();
            this.textBoxLang7 = new TextBox(); this.textBoxLang8 = new TextBox(); this.textBoxLang9 = new TextBox();
            TextBox[] langs = LangBoxes;
            for (int i = 0; i < 9; i++)
            {
                DialogLayout.Label(groupBox1, (i + 1) + ":", 6, 44 + i * 24);
                place(langs[i], groupBox1, 30, 44 + i * 24, 160);
                langs[i].Tag = i + 1;
                langs[i].TextChanged += textBoxLang_TextChanged;
            }
            this.label8 = DialogLayout.Label(groupBox1, "Shown:", 6, 270);
            this.comboBoxCurrentLang = place(new ComboBox(), groupBox1, 60, 270, 130);
            this.comboBoxCurrentLang.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxCurrentLang.SelectedIndexChanged += comboBoxCurrentLang_SelectedIndexChanged;

            this.groupBox4 = new GroupBox();
            this.groupBox4.Text = "Menu";
            this.groupBox4.Location = new Point(342, 310);
            this.groupBox4.Size = new Size(200, 80);
            this.buttonPassAsk = place(new Button(), groupBox4, 8, 18, 180);
            this.buttonPassAsk.Text = "Password for the whole branch";
            this.buttonPassAsk.Click += buttonPassAsk_Click;
            this.buttonDoW = place(new Button(), groupBox4, 8, 46, 180);
            this.buttonDoW.Text = "Add days of week";
            this.buttonDoW.Click += buttonDoW_Click;

            // variables with their HMI settings
            this.panel2 = new Panel();
            this.panel2.Dock = DockStyle.Right;
            this.panel2.Width = 430;
            this.listViewRegs = new ListView();
            this.columnHeaderAddress = new ColumnHeader();
            this.columnHeaderAddress.Text = "Address";
            this.columnHeaderName = new ColumnHeader();
            this.columnHeaderName.Text = "Name";
            this.columnHeaderName.Width = 110;
            this.columnHeaderType = new ColumnHeader();
            this.columnHeaderType.Text = "Type";
            this.columnHeaderDescr = new ColumnHeader();
            this.columnHeaderDescr.Text = "Description";
            this.columnHeaderDescr.Width = 180;
            this.listViewRegs.Columns.AddRange(new ColumnHeader[] { columnHeaderAddress, columnHeaderName, columnHeaderType, columnHeaderDescr });
            this.listViewRegs.View = View.Details;
            this.listViewRegs.FullRowSelect = true;
            this.listViewRegs.MultiSelect = false;
            this.listViewRegs.HideSelection = false;
            this.listViewRegs.Dock = DockStyle.Fill;
            this.listViewRegs.ColumnClick += listViewRegs_ColumnClick;
            this.listViewRegs.SelectedIndexChanged += listViewRegs_SelectedIndexChanged;
            this.groupBoxRegister = new GroupBox();
            this.groupBoxRegister.Text = "Variable on the HMI";
            this.groupBoxRegister.Dock = DockStyle.Bottom;
            this.groupBoxRegister.Height = 230;
            this.groupBoxRegister.Enabled = false;
            this.label9 = DialogLayout.Label(groupBoxRegister, "Visual:", 6, 18);
            this.comboBoxVisual = place(new ComboBox(), groupBoxRegister, 90, 18, 120);
            this.comboBoxVisual.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxVisual.Items.AddRange(Compiler.visuals);
            this.comboBoxVisual.SelectedIndexChanged += registerProperty_Changed;
            this.label10 = DialogLayout.Label(groupBoxRegister, "Digits after dot:", 220, 18);
            this.numericUpDownDigitsAfterDot = place(new NumericUpDown(), groupBoxRegister, 330, 18, 50);
            this.numericUpDownDigitsAfterDot.Maximum = 3;
            this.numericUpDownDigitsAfterDot.ValueChanged += registerProperty_Changed;
            this.checkBoxEditable = place(new CheckBox(), groupBoxRegister, 8, 46, 100);
            this.checkBoxEditable.Text = "Editable";
            this.checkBoxEditable.CheckedChanged += registerProperty_Changed;
            this.label11 = DialogLayout.Label(groupBoxRegister, "Min / max / inc:", 6, 74);
            this.numericUpDownMinVal = place(new NumericUpDown(), groupBoxRegister, 110, 74, 90);
            this.numericUpDownMaxVal = place(new NumericUpDown(), groupBoxRegister, 205, 74, 90);
            this.numericUpDownIncVal = place(new NumericUpDown(), groupBoxRegister, 300, 74, 90);
            this.numericUpDownMinVal.ValueChanged += registerProperty_Changed;
            this.numericUpDownMaxVal.ValueChanged += registerProperty_Changed;
            this.numericUpDownIncVal.ValueChanged += registerProperty_Changed;
            this.label1 = DialogLayout.Label(groupBoxRegister, "SI unit:", 6, 102);
            this.textBoxSIunit = place(new TextBox(), groupBoxRegister, 110, 102, 90);
            this.textBoxSIunit.TextChanged += registerProperty_Changed;
            this.label3 = DialogLayout.Label(groupBoxRegister, "Unstable:", 205, 102);
            this.textBoxUnstable = place(new TextBox(), groupBoxRegister, 270, 102, 120);
            this.textBoxUnstable.TextChanged += registerProperty_Changed;
            this.labelBits = DialogLayout.Label(groupBoxRegister, "Bits:", 6, 130);
            this.numericUpDownbitNo = place(new NumericUpDown(), groupBoxRegister, 110, 130, 60);
            this.numericUpDownbitNo.Maximum = 32;
            this.numericUpDownbitNo.ValueChanged += registerProperty_Changed;
            this.buttonEditEnum = place(new Button(), groupBoxRegister, 205, 128, 120);
            this.buttonEditEnum.Text = "Edit enum...";
            this.buttonEditEnum.Click += buttonEditEnum_Click;
            this.panelVarAddr = new Panel();
            this.panelVarAddr.Location = new Point(4, 160);
            this.panelVarAddr.Size = new Size(300, 30);
            this.panelVarAddr.Visible = false;
            this.label6 = DialogLayout.Label(panelVarAddr, "Address:", 2, 4);
            this.numericUpDownVarAddr = place(new NumericUpDown(), panelVarAddr, 106, 4, 70);
            this.numericUpDownVarAddr.Maximum = 10000;
            this.numericUpDownVarAddr.ValueChanged += numericUpDownVarAddr_ValueChanged;
            this.groupBoxRegister.Controls.Add(this.panelVarAddr);
            this.panel2.Controls.Add(this.listViewRegs);
            this.panel2.Controls.Add(this.groupBoxRegister);

            this.panel1.Controls.AddRange(new Control[] { groupBoxProperties, groupBox5, groupBox1, groupBox4 });

            // buttons
            this.panel6 = new Panel();
            this.panel6.Dock = DockStyle.Bottom;
            this.panel6.Height = 36;
            this.buttonOK = place(new Button(), panel6, 8, 6, 80);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += buttonOK_Click;
            this.buttonCancel = place(new Button(), panel6, 94, 6, 80);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += buttonCancel_Click;
            Button buttonSave = place(new Button(), panel6, 180, 6, 80);
            buttonSave.Text = "Save";
            buttonSave.Click += delegate { SaveAll(); };

            this.Controls.Add(this.panel1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.treeViewMenu);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel6);
            this.Controls.Add(this.menuMain);
            this.MainMenuStrip = this.menuMain;
            this.ClientSize = new Size(1250, 560);
            this.Text = "HMI Editor";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
