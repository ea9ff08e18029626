namespace PrivoMex {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Diagnostics.CodeAnalysis;
    using System.Timers;
    using System.Collections.Generic;
    using BACnet;

    public partial class MainForm : Form {
    	private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.panelContextMenu = new System.Windows.Forms.ContextMenu();
			this.cmenuItemCut = new System.Windows.Forms.MenuItem();
			this.cmenuItemCopy = new System.Windows.Forms.MenuItem();
			this.cmenuItemPaste = new System.Windows.Forms.MenuItem();
			this.cmenuItemDelete = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.cmenuItemCreate = new System.Windows.Forms.MenuItem();
			this.cmenuItemConvert = new System.Windows.Forms.MenuItem();
			this.cmenuItemUnconvert = new System.Windows.Forms.MenuItem();
			this.cmenuItemConvertToMacro = new System.Windows.Forms.MenuItem();
			this.cmenuItemBreakMacro = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.cmenuItemSource = new System.Windows.Forms.MenuItem();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.statusBarPanel0 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelPos = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel4 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelDevice = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel6 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelIcon = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelMem = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel9 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelVars = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel5 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelCal = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel7 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelTrendLog = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelMode = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelComIcon = new System.Windows.Forms.StatusBarPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemNew = new System.Windows.Forms.MenuItem();
			this.menuItemOpen = new System.Windows.Forms.MenuItem();
			this.menuItemSave = new System.Windows.Forms.MenuItem();
			this.menuItemSaveAs = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemEdit = new System.Windows.Forms.MenuItem();
			this.menuItemUndo = new System.Windows.Forms.MenuItem();
			this.menuItemRedo = new System.Windows.Forms.MenuItem();
			this.menuItem23 = new System.Windows.Forms.MenuItem();
			this.menuItemCut = new System.Windows.Forms.MenuItem();
			this.menuItemCopy = new System.Windows.Forms.MenuItem();
			this.menuItemPaste = new System.Windows.Forms.MenuItem();
			this.menuItemDelete = new System.Windows.Forms.MenuItem();
			this.menuItem28 = new System.Windows.Forms.MenuItem();
			this.menuItemSelectAll = new System.Windows.Forms.MenuItem();
			this.menuItem31 = new System.Windows.Forms.MenuItem();
			this.menuItemFind = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemColDetect = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemZoomOnScroll = new System.Windows.Forms.MenuItem();
			this.menuItemZoomOnCtrlScroll = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemSource = new System.Windows.Forms.MenuItem();
			this.menuItemUnlockFBDedit = new System.Windows.Forms.MenuItem();
			this.menuItemView = new System.Windows.Forms.MenuItem();
			this.menuItemConPrior = new System.Windows.Forms.MenuItem();
			this.menuItemSettings = new System.Windows.Forms.MenuItem();
			this.menuItemCommands = new System.Windows.Forms.MenuItem();
			this.menuItemCreate = new System.Windows.Forms.MenuItem();
			this.menuItemConvert = new System.Windows.Forms.MenuItem();
			this.menuItemUnconvert = new System.Windows.Forms.MenuItem();
			this.menuItemConvertToMacro = new System.Windows.Forms.MenuItem();
			this.menuItemBreakMacro = new System.Windows.Forms.MenuItem();
			this.menuItemCopyDescr = new System.Windows.Forms.MenuItem();
			this.menuItemOptimalizeConnPrior = new System.Windows.Forms.MenuItem();
			this.menuItemProject = new System.Windows.Forms.MenuItem();
			this.menuItemDoItAll = new System.Windows.Forms.MenuItem();
			this.menuItemCompile = new System.Windows.Forms.MenuItem();
			this.menuItemCMDCompilation = new System.Windows.Forms.MenuItem();
			this.menuItemCodeOpt = new System.Windows.Forms.MenuItem();
			this.menuItemDeploy = new System.Windows.Forms.MenuItem();
			this.menuItemDeploySettings = new System.Windows.Forms.MenuItem();
			this.menuItemRestore = new System.Windows.Forms.MenuItem();
			this.menuItemSoftInfo = new System.Windows.Forms.MenuItem();
			this.menuItemComSet = new System.Windows.Forms.MenuItem();
			this.menuItemTools = new System.Windows.Forms.MenuItem();
			this.menuItemCtrlEditor = new System.Windows.Forms.MenuItem();
			this.menuItemVarsEditor = new System.Windows.Forms.MenuItem();
			this.menuItemBACnetInt = new System.Windows.Forms.MenuItem();
			this.menuItemVirtualCtrl = new System.Windows.Forms.MenuItem();
			this.menuItemModbus = new System.Windows.Forms.MenuItem();
			this.menuItemMacronavigator = new System.Windows.Forms.MenuItem();
			this.menuItemStartInTargetTest = new System.Windows.Forms.MenuItem();
			this.menuItemStopInTargetTest = new System.Windows.Forms.MenuItem();
			this.menuItemEmulateIO = new System.Windows.Forms.MenuItem();
			this.menuItemOpenTestLog = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemMCDTR = new System.Windows.Forms.MenuItem();
			this.menuItemFuncDTR = new System.Windows.Forms.MenuItem();
			this.menuItemVentFuncDTR = new System.Windows.Forms.MenuItem();
			this.menuItemEthernet = new System.Windows.Forms.MenuItem();
			this.menuItemCheckNewVersion = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.menuItemLang = new System.Windows.Forms.MenuItem();
			this.menuItemEN = new System.Windows.Forms.MenuItem();
			this.menuItemPL = new System.Windows.Forms.MenuItem();
			this.blocks_tree = new System.Windows.Forms.TreeView();
			this.LibrariesContextMenu = new System.Windows.Forms.ContextMenu();
			this.menuItemNewLib = new System.Windows.Forms.MenuItem();
			this.menuItemImportLib = new System.Windows.Forms.MenuItem();
			this.menuItemDeleteLib = new System.Windows.Forms.MenuItem();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBoxRegVal = new System.Windows.Forms.GroupBox();
			this.comboBoxRegFormat = new System.Windows.Forms.ComboBox();
			this.checkBoxAutoreset = new System.Windows.Forms.CheckBox();
			this.labelRegFormat = new System.Windows.Forms.Label();
			this.buttonSetRegVal = new System.Windows.Forms.Button();
			this.labelDevVal = new System.Windows.Forms.Label();
			this.textBoxRegVal = new System.Windows.Forms.TextBox();
			this.groupBoxLibPath = new System.Windows.Forms.GroupBox();
			this.labelLibPath = new System.Windows.Forms.Label();
			this.groupBoxObjects = new System.Windows.Forms.GroupBox();
			this.groupBoxProperties = new System.Windows.Forms.GroupBox();
			this.numericUpDownAQ = new PrivoMex.MouseNumericUpDown();
			this.numericUpDownAI = new PrivoMex.MouseNumericUpDown();
			this.numericUpDownDQ = new PrivoMex.MouseNumericUpDown();
			this.numericUpDownDI = new PrivoMex.MouseNumericUpDown();
			this.numericUpDownWidth = new System.Windows.Forms.NumericUpDown();
			this.label20 = new System.Windows.Forms.Label();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.buttonSet = new System.Windows.Forms.Button();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxDescription = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.checkBoxMirrored = new System.Windows.Forms.CheckBox();
			this.groupBoxIOProp = new System.Windows.Forms.GroupBox();
			this.comboBoxIOFormat = new System.Windows.Forms.ComboBox();
			this.labelIOFormat = new System.Windows.Forms.Label();
			this.buttonSetIO = new System.Windows.Forms.Button();
			this.textBoxIODescription = new System.Windows.Forms.TextBox();
			this.label14 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.textBoxIOShortDescription = new System.Windows.Forms.TextBox();
			this.label15 = new System.Windows.Forms.Label();
			this.textBoxIOName = new System.Windows.Forms.TextBox();
			this.groupBoxConProp = new System.Windows.Forms.GroupBox();
			this.numericUpDownPrior = new PrivoMex.MouseNumericUpDown();
			this.label17 = new System.Windows.Forms.Label();
			this.groupBoxReg = new System.Windows.Forms.GroupBox();
			this.checkBoxTrendLog = new System.Windows.Forms.CheckBox();
			this.checkBoxStore = new System.Windows.Forms.CheckBox();
			this.numericUpDownRegAddr = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownRank = new System.Windows.Forms.NumericUpDown();
			this.labelVarIndex = new System.Windows.Forms.Label();
			this.checkBoxCalendarReg = new System.Windows.Forms.CheckBox();
			this.labelVarAddr = new System.Windows.Forms.Label();
			this.buttonSetReg = new System.Windows.Forms.Button();
			this.textBoxNameReg = new System.Windows.Forms.TextBox();
			this.textBoxDescriptionReg = new System.Windows.Forms.TextBox();
			this.labelVarDescription = new System.Windows.Forms.Label();
			this.labelVarName = new System.Windows.Forms.Label();
			this.checkBoxRestore = new System.Windows.Forms.CheckBox();
			this.groupBoxDescription = new System.Windows.Forms.GroupBox();
			this.buttonDescr = new System.Windows.Forms.Button();
			this.textBoxDescr = new System.Windows.Forms.TextBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.imageListTab = new System.Windows.Forms.ImageList(this.components);
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPage = new PrivoMex.MouseTabPage();
			this.panelMain = new PrivoMex.PanelEx();
			this.zoomSet = new PrivoMex.MouseNumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel0)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelPos)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelDevice)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelIcon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMem)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel9)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelVars)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelCal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelTrendLog)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMode)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelComIcon)).BeginInit();
			this.panel1.SuspendLayout();
			this.groupBoxRegVal.SuspendLayout();
			this.groupBoxLibPath.SuspendLayout();
			this.groupBoxObjects.SuspendLayout();
			this.groupBoxProperties.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownAQ)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownAI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDQ)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownWidth)).BeginInit();
			this.groupBoxIOProp.SuspendLayout();
			this.groupBoxConProp.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownPrior)).BeginInit();
			this.groupBoxReg.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownRegAddr)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownRank)).BeginInit();
			this.groupBoxDescription.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.zoomSet)).BeginInit();
			this.SuspendLayout();
			//
			// panelContextMenu
			//
			this.panelContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.cmenuItemCut,
			this.cmenuItemCopy,
			this.cmenuItemPaste,
			this.cmenuItemDelete,
			this.menuItem5,
			this.cmenuItemCreate,
			this.cmenuItemConvert,
			this.cmenuItemUnconvert,
			this.cmenuItemConvertToMacro,
			this.cmenuItemBreakMacro,
			this.menuItem4,
			this.cmenuItemSource});
			this.panelContextMenu.Popup += new System.EventHandler(this.panelContextMenu_Popup);
			//
			// cmenuItemCut
			//
			this.cmenuItemCut.Index = 0;
			this.cmenuItemCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.cmenuItemCut.Text = "Cut";
			this.cmenuItemCut.Click += new System.EventHandler(this.menuItemCut_Click);
			//
			// cmenuItemCopy
			//
			this.cmenuItemCopy.Index = 1;
			this.cmenuItemCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.cmenuItemCopy.Text = "Copy";
			this.cmenuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
			//
			// cmenuItemPaste
			//
			this.cmenuItemPaste.Index = 2;
			this.cmenuItemPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.cmenuItemPaste.Text = "Paste";
			this.cmenuItemPaste.Click += new System.EventHandler(this.menuItemPaste_Click);
			//
			// cmenuItemDelete
			//
			this.cmenuItemDelete.Index = 3;
			this.cmenuItemDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.cmenuItemDelete.Text = "Delete";
			this.cmenuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
			//
			// menuItem5
			//
			this.menuItem5.Index = 4;
			this.menuItem5.Text = "-";
			//
			// cmenuItemCreate
			//
			this.cmenuItemCreate.Index = 5;
			this.cmenuItemCreate.Text = "Create device";
			this.cmenuItemCreate.Click += new System.EventHandler(this.menuItemCreate_Click);
			//
			// cmenuItemConvert
			//
			this.cmenuItemConvert.Index = 6;
			this.cmenuItemConvert.Text = "Convert to device";
			this.cmenuItemConvert.Click += new System.EventHandler(this.menuItemConvert_Click);
			//
			// cmenuItemUnconvert
			//
			this.cmenuItemUnconvert.Index = 7;
			this.cmenuItemUnconvert.Text = "Breake device";
			this.cmenuItemUnconvert.Click += new System.EventHandler(this.menuItemUnconvert_Click);
			//
			// cmenuItemConvertToMacro
			//
			this.cmenuItemConvertToMacro.Index = 8;
			this.cmenuItemConvertToMacro.Text = "Convert to macro";
			this.cmenuItemConvertToMacro.Click += new System.EventHandler(this.menuItemConvertToMacro_Click);
			//
			// cmenuItemBreakMacro
			//
			this.cmenuItemBreakMacro.Index = 9;
			this.cmenuItemBreakMacro.Text = "Breake macro";
			this.cmenuItemBreakMacro.Click += new System.EventHandler(this.menuItemBreakMacro_Click);
			//
			// menuItem4
			//
			this.menuItem4.Index = 10;
			this.menuItem4.Text = "-";
			//
			// cmenuItemSource
			//
			this.cmenuItemSource.Index = 11;
			this.cmenuItemSource.Text = "Source code";
			this.cmenuItemSource.Click += new System.EventHandler(this.menuItemSource_Click);
			//
			// statusBar
			//
			this.statusBar.Location = new System.Drawing.Point(0, 706);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
			this.statusBarPanel0,
			this.statusBarPanelPos,
			this.statusBarPanel4,
			this.statusBarPanelDevice,
			this.statusBarPanel3,
			this.statusBarPanel6,
			this.statusBarPanelIcon,
			this.statusBarPanelMem,
			this.statusBarPanel9,
			this.statusBarPanel2,
			this.statusBarPanelVars,
			this.statusBarPanel5,
			this.statusBarPanelCal,
			this.statusBarPanel7,
			this.statusBarPanelTrendLog,
			this.statusBarPanel1,
			this.statusBarPanelMode,
			this.statusBarPanelComIcon});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(1089, 24);
			this.statusBar.TabIndex = 1;
			this.statusBar.DrawItem += new System.Windows.Forms.StatusBarDrawItemEventHandler(this.statusBar_DrawItem);
			//
			// statusBarPanel0
			//
			this.statusBarPanel0.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			this.statusBarPanel0.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanel0.Name = "statusBarPanel0";
			this.statusBarPanel0.Text = "Position:";
			this.statusBarPanel0.Width = 50;
			//
			// statusBarPanelPos
			//
			this.statusBarPanelPos.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statusBarPanelPos.Name = "statusBarPanelPos";
			this.statusBarPanelPos.Text = "0,0";
			this.statusBarPanelPos.ToolTipText = "Cursor position";
			this.statusBarPanelPos.Width = 60;
			//
			// statusBarPanel4
			//
			this.statusBarPanel4.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			this.statusBarPanel4.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanel4.Name = "statusBarPanel4";
			this.statusBarPanel4.Text = "Device:";
			this.statusBarPanel4.Width = 70;
			//
			// statusBarPanelDevice
			//
			this.statusBarPanelDevice.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statusBarPanelDevice.Name = "statusBarPanelDevice";
			this.statusBarPanelDevice.ToolTipText = "PLC device model used in project";
			//
			// statusBarPanel3
			//
			this.statusBarPanel3.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			this.statusBarPanel3.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanel3.Name = "statusBarPanel3";
			this.statusBarPanel3.Text = "FREE";
			this.statusBarPanel3.Width = 80;
			//
			// statusBarPanel6
			//
			this.statusBarPanel6.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			this.statusBarPanel6.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanel6.Name = "statusBarPanel6";
			this.statusBarPanel6.Text = "mem:";
			this.statusBarPanel6.Width = 30;
			//
			// statusBarPanelIcon
			//
			this.statusBarPanelIcon.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanelIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("statusBarPanelIcon.Icon")));
			this.statusBarPanelIcon.MinWidth = 0;
			this.statusBarPanelIcon.Name = "statusBarPanelIcon";
			this.statusBarPanelIcon.Width = 0;
			//
			// statusBarPanelMem
			//
			this.statusBarPanelMem.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statusBarPanelMem.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanelMem.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanelMem.Name = "statusBarPanelMem";
			this.statusBarPanelMem.Text = "0";
			this.statusBarPanelMem.ToolTipText = "Free space for FBD and variables";
			this.statusBarPanelMem.Width = 20;
			//
			// statusBarPanel9
			//
			this.statusBarPanel9.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanel9.Name = "statusBarPanel9";
			this.statusBarPanel9.Text = "bytes";
			this.statusBarPanel9.Width = 40;
			//
			// statusBarPanel2
			//
			this.statusBarPanel2.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			this.statusBarPanel2.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanel2.Name = "statusBarPanel2";
			this.statusBarPanel2.Text = "vars:";
			this.statusBarPanel2.Width = 30;
			//
			// statusBarPanelVars
			//
			this.statusBarPanelVars.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statusBarPanelVars.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanelVars.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanelVars.Name = "statusBarPanelVars";
			this.statusBarPanelVars.Text = "0";
			this.statusBarPanelVars.Width = 20;
			//
			// statusBarPanel5
			//
			this.statusBarPanel5.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			this.statusBarPanel5.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanel5.Name = "statusBarPanel5";
			this.statusBarPanel5.Text = "cal:";
			this.statusBarPanel5.Width = 30;
			//
			// statusBarPanelCal
			//
			this.statusBarPanelCal.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statusBarPanelCal.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanelCal.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanelCal.Name = "statusBarPanelCal";
			this.statusBarPanelCal.Text = "0";
			this.statusBarPanelCal.Width = 20;
			//
			// statusBarPanel7
			//
			this.statusBarPanel7.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			this.statusBarPanel7.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanel7.Name = "statusBarPanel7";
			this.statusBarPanel7.Text = "trendlog:";
			this.statusBarPanel7.Width = 50;
			//
			// statusBarPanelTrendLog
			//
			this.statusBarPanelTrendLog.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statusBarPanelTrendLog.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanelTrendLog.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanelTrendLog.Name = "statusBarPanelTrendLog";
			this.statusBarPanelTrendLog.Text = "0";
			this.statusBarPanelTrendLog.Width = 20;
			//
			// statusBarPanel1
			//
			this.statusBarPanel1.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			this.statusBarPanel1.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanel1.Name = "statusBarPanel1";
			this.statusBarPanel1.Text = "Mode:";
			//
			// statusBarPanelMode
			//
			this.statusBarPanelMode.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.statusBarPanelMode.Name = "statusBarPanelMode";
			this.statusBarPanelMode.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			this.statusBarPanelMode.Text = "Edit";
			this.statusBarPanelMode.Width = 80;
			//
			// statusBarPanelComIcon
			//
			this.statusBarPanelComIcon.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.statusBarPanelComIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("statusBarPanelComIcon.Icon")));
			this.statusBarPanelComIcon.MinWidth = 0;
			this.statusBarPanelComIcon.Name = "statusBarPanelComIcon";
			this.statusBarPanelComIcon.Width = 0;
			//
			// label1
			//
			this.label1.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.label1.Location = new System.Drawing.Point(1055, 890);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(16, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "%";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// mainMenu
			//
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItemFile,
			this.menuItemEdit,
			this.menuItemView,
			this.menuItemCommands,
			this.menuItemProject,
			this.menuItemTools,
			this.menuItemHelp,
			this.menuItemLang});
			//
			// menuItemFile
			//
			this.menuItemFile.Index = 0;
			this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItemNew,
			this.menuItemOpen,
			this.menuItemSave,
			this.menuItemSaveAs,
			this.menuItemExit});
			this.menuItemFile.Text = "File";
			this.menuItemFile.Popup += new System.EventHandler(this.menuItemFile_Popup);
			//
			// menuItemNew
			//
			this.menuItemNew.Index = 0;
			this.menuItemNew.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.menuItemNew.Text = "New";
			this.menuItemNew.Click += new System.EventHandler(this.menuItemNew_Click);
			//
			// menuItemOpen
			//
			this.menuItemOpen.Index = 1;
			this.menuItemOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuItemOpen.Text = "Open";
			this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
			//
			// menuItemSave
			//
			this.menuItemSave.Index = 2;
			this.menuItemSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuItemSave.Text = "Save";
			this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
			//
			// menuItemSaveAs
			//
			this.menuItemSaveAs.Index = 3;
			this.menuItemSaveAs.Text = "Save As";
			this.menuItemSaveAs.Click += new System.EventHandler(this.menuItemSaveAs_Click);
			//
			// menuItemExit
			//
			this.menuItemExit.Index = 4;
			this.menuItemExit.Text = "Exit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			//
			// menuItemEdit
			//
			this.menuItemEdit.Index = 1;
			this.menuItemEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItemUndo,
			this.menuItemRedo,
			this.menuItem23,
			this.menuItemCut,
			this.menuItemCopy,
			this.menuItemPaste,
			this.menuItemDelete,
			this.menuItem28,
			this.menuItemSelectAll,
			this.menuItem31,
			this.menuItemFind,
			this.menuItem1,
			this.menuItemColDetect,
			this.menuItem2,
			this.menuItemZoomOnScroll,
			this.menuItemZoomOnCtrlScroll,
			this.menuItem3,
			this.menuItemSource,
			this.menuItemUnlockFBDedit});
			this.menuItemEdit.Text = "Edit";
			this.menuItemEdit.Popup += new System.EventHandler(this.menuItemEdit_Popup);
			//
			// menuItemUndo
			//
			this.menuItemUndo.Index = 0;
			this.menuItemUndo.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
			this.menuItemUndo.Text = "Undo";
			this.menuItemUndo.Click += new System.EventHandler(this.menuItemUndo_Click);
			//
			// menuItemRedo
			//
			this.menuItemRedo.Index = 1;
			this.menuItemRedo.Shortcut = System.Windows.Forms.Shortcut.CtrlY;
			this.menuItemRedo.Text = "Redo";
			this.menuItemRedo.Click += new System.EventHandler(this.menuItemRedo_Click);
			//
			// menuItem23
			//
			this.menuItem23.Index = 2;
			this.menuItem23.Text = "-";
			//
			// menuItemCut
			//
			this.menuItemCut.Index = 3;
			this.menuItemCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.menuItemCut.Text = "Cut";
			this.menuItemCut.Click += new System.EventHandler(this.menuItemCut_Click);
			//
			// menuItemCopy
			//
			this.menuItemCopy.Index = 4;
			this.menuItemCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuItemCopy.Text = "Copy";
			this.menuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
			//
			// menuItemPaste
			//
			this.menuItemPaste.Index = 5;
			this.menuItemPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.menuItemPaste.Text = "Paste";
			this.menuItemPaste.Click += new System.EventHandler(this.menuItemPaste_Click);
			//
			// menuItemDelete
			//
			this.menuItemDelete.Index = 6;
			this.menuItemDelete.Text = "Delete";
			this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
			//
			// menuItem28
			//
			this.menuItem28.Index = 7;
			this.menuItem28.Text = "-";
			//
			// menuItemSelectAll
			//
			this.menuItemSelectAll.Index = 8;
			this.menuItemSelectAll.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.menuItemSelectAll.Text = "Select All";
			this.menuItemSelectAll.Click += new System.EventHandler(this.menuItemSelectAll_Click);
			//
			// menuItem31
			//
			this.menuItem31.Index = 9;
			this.menuItem31.Text = "-";
			//
			// menuItemFind
			//
			this.menuItemFind.Index = 10;
			this.menuItemFind.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
			this.menuItemFind.Text = "Find";
			this.menuItemFind.Click += new System.EventHandler(this.menuItemFind_Click);
			//
			// menuItem1
			//
			this.menuItem1.Index = 11;
			this.menuItem1.Text = "-";
			//
			// menuItemColDetect
			//
			this.menuItemColDetect.Checked = true;
			this.menuItemColDetect.Index = 12;
			this.menuItemColDetect.Text = "Collision detection";
			this.menuItemColDetect.Click += new System.EventHandler(this.menuItemColDetect_Click);
			//
			// menuItem2
			//
			this.menuItem2.Index = 13;
			this.menuItem2.Text = "-";
			//
			// menuItemZoomOnScroll
			//
			this.menuItemZoomOnScroll.Checked = true;
			this.menuItemZoomOnScroll.Index = 14;
			this.menuItemZoomOnScroll.RadioCheck = true;
			this.menuItemZoomOnScroll.Text = "Zoom on scroll";
			this.menuItemZoomOnScroll.Click += new System.EventHandler(this.menuItemZoomOnScroll_Click);
			//
			// menuItemZoomOnCtrlScroll
			//
			this.menuItemZoomOnCtrlScroll.Index = 15;
			this.menuItemZoomOnCtrlScroll.RadioCheck = true;
			this.menuItemZoomOnCtrlScroll.Text = "Zoom on Ctrl+scroll";
			this.menuItemZoomOnCtrlScroll.Click += new System.EventHandler(this.menuItemZoomOnCtrlScroll_Click);
			//
			// menuItem3
			//
			this.menuItem3.Index = 16;
			this.menuItem3.Text = "-";
			//
			// menuItemSource
			//
			this.menuItemSource.Index = 17;
			this.menuItemSource.Text = "Source code";
			this.menuItemSource.Click += new System.EventHandler(this.menuItemSource_Click);
			//
			// menuItemUnlockFBDedit
			//
			this.menuItemUnlockFBDedit.Index = 18;
			this.menuItemUnlockFBDedit.Text = "Unlock FBD edit";
			this.menuItemUnlockFBDedit.Click += new System.EventHandler(this.menuItemUnlockFBDedit_Click);
			//
			// menuItemView
			//
			this.menuItemView.Index = 2;
			this.menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItemConPrior,
			this.menuItemSettings});
			this.menuItemView.Text = "View";
			this.menuItemView.Popup += new System.EventHandler(this.menuItemView_Popup);
			//
			// menuItemConPrior
			//
			this.menuItemConPrior.Checked = true;
			this.menuItemConPrior.Index = 0;
			this.menuItemConPrior.Text = "Show connections priority";
			this.menuItemConPrior.Click += new System.EventHandler(this.menuItemConPrior_Click);
			//
			// menuItemSettings
			//
			this.menuItemSettings.Index = 1;
			this.menuItemSettings.Text = "Settings";
			this.menuItemSettings.Click += new System.EventHandler(this.menuItemSettings_Click);
			//
			// menuItemCommands
			//
			this.menuItemCommands.Index = 3;
			this.menuItemCommands.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItemCreate,
			this.menuItemConvert,
			this.menuItemUnconvert,
			this.menuItemConvertToMacro,
			this.menuItemBreakMacro,
			this.menuItemCopyDescr,
			this.menuItemOptimalizeConnPrior});
			this.menuItemCommands.Text = "Commands";
			this.menuItemCommands.Popup += new System.EventHandler(this.menuItemCommands_Popup);
			//
			// menuItemCreate
			//
			this.menuItemCreate.Index = 0;
			this.menuItemCreate.Text = "Create device";
			this.menuItemCreate.Click += new System.EventHandler(this.menuItemCreate_Click);
			//
			// menuItemConvert
			//
			this.menuItemConvert.Index = 1;
			this.menuItemConvert.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.menuItemConvert.Text = "Convert to device";
			this.menuItemConvert.Click += new System.EventHandler(this.menuItemConvert_Click);
			//
			// menuItemUnconvert
			//
			this.menuItemUnconvert.Index = 2;
			this.menuItemUnconvert.Shortcut = System.Windows.Forms.Shortcut.F2;
			this.menuItemUnconvert.Text = "Break device";
			this.menuItemUnconvert.Click += new System.EventHandler(this.menuItemUnconvert_Click);
			//
			// menuItemConvertToMacro
			//
			this.menuItemConvertToMacro.Index = 3;
			this.menuItemConvertToMacro.Shortcut = System.Windows.Forms.Shortcut.F3;
			this.menuItemConvertToMacro.Text = "Convert to macro";
			this.menuItemConvertToMacro.Click += new System.EventHandler(this.menuItemConvertToMacro_Click);
			//
			// menuItemBreakMacro
			//
			this.menuItemBreakMacro.Index = 4;
			this.menuItemBreakMacro.Shortcut = System.Windows.Forms.Shortcut.F4;
			this.menuItemBreakMacro.Text = "Break macro";
			this.menuItemBreakMacro.Click += new System.EventHandler(this.menuItemBreakMacro_Click);
			//
			// menuItemCopyDescr
			//
			this.menuItemCopyDescr.Index = 5;
			this.menuItemCopyDescr.Text = "Copy descriptions to IOs";
			this.menuItemCopyDescr.Click += new System.EventHandler(this.menuItemCopyDescr_Click);
			//
			// menuItemOptimalizeConnPrior
			//
			this.menuItemOptimalizeConnPrior.Index = 6;
			this.menuItemOptimalizeConnPrior.Text = "Optimize connections prior.";
			this.menuItemOptimalizeConnPrior.Click += new System.EventHandler(this.menuItemOptimalizeConnPrior_Click);
			//
			// menuItemProject
			//
			this.menuItemProject.Index = 4;
			this.menuItemProject.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItemDoItAll,
			this.menuItemCompile,
			this.menuItemCMDCompilation,
			this.menuItemCodeOpt,
			this.menuItemDeploy,
			this.menuItemDeploySettings,
			this.menuItemRestore,
			this.menuItemSoftInfo,
			this.menuItemComSet});
			this.menuItemProject.Text = "Project";
			this.menuItemProject.Popup += new System.EventHandler(this.menuItemProject_Popup);
			//
			// menuItemDoItAll
			//
			this.menuItemDoItAll.Index = 0;
			this.menuItemDoItAll.Shortcut = System.Windows.Forms.Shortcut.F5;
			this.menuItemDoItAll.Text = "Do It All";
			this.menuItemDoItAll.Click += new System.EventHandler(this.menuItemDoItAll_Click);
			//
			// menuItemCompile
			//
			this.menuItemCompile.Index = 1;
			this.menuItemCompile.Shortcut = System.Windows.Forms.Shortcut.F6;
			this.menuItemCompile.Text = "Compile";
			this.menuItemCompile.Click += new System.EventHandler(this.menuItemCompile_Click);
			//
			// menuItemCMDCompilation
			//
			this.menuItemCMDCompilation.Index = 2;
			this.menuItemCMDCompilation.Text = "CMD compilation (Win8 troubleshooting)";
			this.menuItemCMDCompilation.Click += new System.EventHandler(this.menuItemCMDCompilation_Click);
			//
			// menuItemCodeOpt
			//
			this.menuItemCodeOpt.Index = 3;
			this.menuItemCodeOpt.Text = "Code optimalization";
			this.menuItemCodeOpt.Click += new System.EventHandler(this.menuItemCodeOpt_Click);
			//
			// menuItemDeploy
			//
			this.menuItemDeploy.Index = 4;
			this.menuItemDeploy.Shortcut = System.Windows.Forms.Shortcut.F7;
			this.menuItemDeploy.Text = "Upload All";
			this.menuItemDeploy.Click += new System.EventHandler(this.menuItemDeploy_Click);
			//
			// menuItemDeploySettings
			//
			this.menuItemDeploySettings.Index = 5;
			this.menuItemDeploySettings.Shortcut = System.Windows.Forms.Shortcut.F8;
			this.menuItemDeploySettings.Text = "Upload Variables and HMI menu";
			this.menuItemDeploySettings.Click += new System.EventHandler(this.menuItemDeploySettings_Click);
			//
			// menuItemRestore
			//
			this.menuItemRestore.Index = 6;
			this.menuItemRestore.Text = "Restore Variables After Deploy";
			this.menuItemRestore.Click += new System.EventHandler(this.menuItemRestore_Click);
			//
			// menuItemSoftInfo
			//
			this.menuItemSoftInfo.Index = 7;
			this.menuItemSoftInfo.Text = "Set Application Info";
			this.menuItemSoftInfo.Click += new System.EventHandler(this.menuItemSoftInfo_Click);
			//
			// menuItemComSet
			//
			this.menuItemComSet.Index = 8;
			this.menuItemComSet.Text = "Communication Settings";
			this.menuItemComSet.Click += new System.EventHandler(this.menuItemComSet_Click);
			//
			// menuItemTools
			//
			this.menuItemTools.Index = 5;
			this.menuItemTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItemCtrlEditor,
			this.menuItemVarsEditor,
			this.menuItemBACnetInt,
			this.menuItemVirtualCtrl,
			this.menuItemModbus,
			this.menuItemMacronavigator,
			this.menuItemStartInTargetTest,
			this.menuItemStopInTargetTest,
			this.menuItemEmulateIO,
			this.menuItemOpenTestLog});
			this.menuItemTools.Text = "Tools";
			this.menuItemTools.Popup += new System.EventHandler(this.menuItemTools_Popup);
			//
			// menuItemCtrlEditor
			//
			this.menuItemCtrlEditor.Index = 0;
			this.menuItemCtrlEditor.Shortcut = System.Windows.Forms.Shortcut.F9;
			this.menuItemCtrlEditor.Text = "HMI Editor";
			this.menuItemCtrlEditor.Click += new System.EventHandler(this.menuItemCtrlEditor_Click);
			//
			// menuItemVarsEditor
			//
			this.menuItemVarsEditor.Index = 1;
			this.menuItemVarsEditor.Shortcut = System.Windows.Forms.Shortcut.F10;
			this.menuItemVarsEditor.Text = "BACnet Objects Editor";
			this.menuItemVarsEditor.Click += new System.EventHandler(this.menuItemVarsEditor_Click);
			//
			// menuItemBACnetInt
			//
			this.menuItemBACnetInt.Index = 2;
			this.menuItemBACnetInt.Text = "BACnet Integrator";
			this.menuItemBACnetInt.Click += new System.EventHandler(this.menuItemBACnetInt_Click);
			//
			// menuItemVirtualCtrl
			//
			this.menuItemVirtualCtrl.Index = 3;
			this.menuItemVirtualCtrl.Shortcut = System.Windows.Forms.Shortcut.F11;
			this.menuItemVirtualCtrl.Text = "Virtual HMI";
			this.menuItemVirtualCtrl.Click += new System.EventHandler(this.menuItemVirtualCtrl_Click);
			//
			// menuItemModbus
			//
			this.menuItemModbus.Index = 4;
			this.menuItemModbus.Text = "Modbus Communication Tool";
			this.menuItemModbus.Click += new System.EventHandler(this.menuItemModbus_Click);
			//
			// menuItemMacronavigator
			//
			this.menuItemMacronavigator.Index = 5;
			this.menuItemMacronavigator.Text = "Macronavigator (beta)";
			this.menuItemMacronavigator.Click += new System.EventHandler(this.menuItemMacronavigator_Click);
			//
			// menuItemStartInTargetTest
			//
			this.menuItemStartInTargetTest.Index = 6;
			this.menuItemStartInTargetTest.Shortcut = System.Windows.Forms.Shortcut.F12;
			this.menuItemStartInTargetTest.Text = "Start In-Target Test";
			this.menuItemStartInTargetTest.Click += new System.EventHandler(this.menuItemStartInTargetTest_Click);
			//
			// menuItemStopInTargetTest
			//
			this.menuItemStopInTargetTest.Index = 7;
			this.menuItemStopInTargetTest.Shortcut = System.Windows.Forms.Shortcut.ShiftF12;
			this.menuItemStopInTargetTest.Text = "Stop In-Target Test";
			this.menuItemStopInTargetTest.Click += new System.EventHandler(this.menuItemStopInTargetTest_Click);
			//
			// menuItemEmulateIO
			//
			this.menuItemEmulateIO.Index = 8;
			this.menuItemEmulateIO.Text = "Emulate IO in Test Mode";
			this.menuItemEmulateIO.Click += new System.EventHandler(this.menuItemEmulateIO_Click);
			//
			// menuItemOpenTestLog
			//
			this.menuItemOpenTestLog.Index = 9;
			this.menuItemOpenTestLog.Text = "Open Test Log Window";
			this.menuItemOpenTestLog.Click += new System.EventHandler(this.menuItemOpenTestLog_Click);
			//
			// menuItemHelp
			//
			this.menuItemHelp.Index = 6;
			this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItemMCDTR,
			this.menuItemFuncDTR,
			this.menuItemVentFuncDTR,
			this.menuItemEthernet,
			this.menuItemCheckNewVersion,
			this.menuItemAbout});
			this.menuItemHelp.Text = "Help";
			//
			// menuItemMCDTR
			//
			this.menuItemMCDTR.Index = 0;
			this.menuItemMCDTR.Text = "Privomex DTR";
			this.menuItemMCDTR.Click += new System.EventHandler(this.menuItemInstruction_Click);
			//
			// menuItemFuncDTR
			//
			this.menuItemFuncDTR.Index = 1;
			this.menuItemFuncDTR.Text = "Function blocks DTR";
			this.menuItemFuncDTR.Click += new System.EventHandler(this.menuItemFuncDTR_Click);
			//
			// menuItemVentFuncDTR
			//
			this.menuItemVentFuncDTR.Index = 2;
			this.menuItemVentFuncDTR.Text = "Ventilation function blocks DTR";
			this.menuItemVentFuncDTR.Click += new System.EventHandler(this.menuItemVentFuncDTR_Click);
			//
			// menuItemEthernet
			//
			this.menuItemEthernet.Index = 3;
			this.menuItemEthernet.Text = "Ethernet in ELP controllers";
			this.menuItemEthernet.Click += new System.EventHandler(this.menuItemEthernet_Click);
			//
			// menuItemCheckNewVersion
			//
			this.menuItemCheckNewVersion.Index = 4;
			this.menuItemCheckNewVersion.Text = "Check for update";
			this.menuItemCheckNewVersion.Click += new System.EventHandler(this.menuItemCheckNewVersion_Click);
			//
			// menuItemAbout
			//
			this.menuItemAbout.Index = 5;
			this.menuItemAbout.Text = "About Privomex";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			//
			// menuItemLang
			//
			this.menuItemLang.Index = 7;
			this.menuItemLang.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItemEN,
			this.menuItemPL});
			this.menuItemLang.RadioCheck = true;
			this.menuItemLang.Text = "EN";
			//
			// menuItemEN
			//
			this.menuItemEN.Index = 0;
			this.menuItemEN.Text = "EN";
			this.menuItemEN.Click += new System.EventHandler(this.menuItemEN_Click);
			//
			// menuItemPL
			//
			this.menuItemPL.Index = 1;
			this.menuItemPL.Text = "PL";
			this.menuItemPL.Click += new System.EventHandler(this.menuItemPL_Click);
			//
			// blocks_tree
			//
			this.blocks_tree.BackColor = System.Drawing.SystemColors.Window;
			this.blocks_tree.ContextMenu = this.LibrariesContextMenu;
			this.blocks_tree.Cursor = System.Windows.Forms.Cursors.Default;
			this.blocks_tree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.blocks_tree.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.blocks_tree.HideSelection = false;
			this.blocks_tree.ImageIndex = 0;
			this.blocks_tree.ImageList = this.imageList;
			this.blocks_tree.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.blocks_tree.LabelEdit = true;
			this.blocks_tree.Location = new System.Drawing.Point(3, 16);
			this.blocks_tree.Name = "blocks_tree";
			this.blocks_tree.SelectedImageIndex = 0;
			this.blocks_tree.Size = new System.Drawing.Size(162, 0);
			this.blocks_tree.TabIndex = 6;
			this.blocks_tree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.blocks_tree_AfterLabelEdit);
			this.blocks_tree.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.blocks_tree_AfterCollapse);
			this.blocks_tree.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.blocks_tree_AfterExpand);
			this.blocks_tree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.blocks_tree_ItemDrag);
			this.blocks_tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.blocks_tree_AfterSelect);
			this.blocks_tree.Enter += new System.EventHandler(this.blocks_tree_Enter);
			this.blocks_tree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.blocks_tree_MouseDown);
			//
			// LibrariesContextMenu
			//
			this.LibrariesContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItemNewLib,
			this.menuItemImportLib,
			this.menuItemDeleteLib});
			//
			// menuItemNewLib
			//
			this.menuItemNewLib.Index = 0;
			this.menuItemNewLib.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.menuItemNewLib.Text = "New";
			this.menuItemNewLib.Click += new System.EventHandler(this.menuItemNewLib_Click);
			//
			// menuItemImportLib
			//
			this.menuItemImportLib.Index = 1;
			this.menuItemImportLib.Shortcut = System.Windows.Forms.Shortcut.CtrlI;
			this.menuItemImportLib.Text = "Add";
			this.menuItemImportLib.Click += new System.EventHandler(this.menuItemAddLib_Click);
			//
			// menuItemDeleteLib
			//
			this.menuItemDeleteLib.Index = 2;
			this.menuItemDeleteLib.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.menuItemDeleteLib.Text = "Remove";
			this.menuItemDeleteLib.Click += new System.EventHandler(this.menuItemRemoveLib_Click);
			//
			// imageList
			//
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "");
			this.imageList.Images.SetKeyName(3, "");
			this.imageList.Images.SetKeyName(4, "");
			this.imageList.Images.SetKeyName(5, "");
			this.imageList.Images.SetKeyName(6, "");
			this.imageList.Images.SetKeyName(7, "");
			this.imageList.Images.SetKeyName(8, "");
			this.imageList.Images.SetKeyName(9, "");
			this.imageList.Images.SetKeyName(10, "");
			this.imageList.Images.SetKeyName(11, "");
			this.imageList.Images.SetKeyName(12, "Communicate.gif");
			//
			// panel1
			//
			this.panel1.Controls.Add(this.groupBoxRegVal);
			this.panel1.Controls.Add(this.groupBoxLibPath);
			this.panel1.Controls.Add(this.groupBoxObjects);
			this.panel1.Controls.Add(this.groupBoxProperties);
			this.panel1.Controls.Add(this.groupBoxIOProp);
			this.panel1.Controls.Add(this.groupBoxConProp);
			this.panel1.Controls.Add(this.groupBoxReg);
			this.panel1.Controls.Add(this.groupBoxDescription);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(921, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(168, 706);
			this.panel1.TabIndex = 7;
			//
			// groupBoxRegVal
			//
			this.groupBoxRegVal.Controls.Add(this.comboBoxRegFormat);
			this.groupBoxRegVal.Controls.Add(this.checkBoxAutoreset);
			this.groupBoxRegVal.Controls.Add(this.labelRegFormat);
			this.groupBoxRegVal.Controls.Add(this.buttonSetRegVal);
			this.groupBoxRegVal.Controls.Add(this.labelDevVal);
			this.groupBoxRegVal.Controls.Add(this.textBoxRegVal);
			this.groupBoxRegVal.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.groupBoxRegVal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.groupBoxRegVal.Location = new System.Drawing.Point(0, -391);
			this.groupBoxRegVal.Name = "groupBoxRegVal";
			this.groupBoxRegVal.Size = new System.Drawing.Size(168, 135);
			this.groupBoxRegVal.TabIndex = 8;
			this.groupBoxRegVal.TabStop = false;
			this.groupBoxRegVal.Text = "Value Properties:";
			this.groupBoxRegVal.Visible = false;
			//
			// comboBoxRegFormat
			//
			this.comboBoxRegFormat.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.comboBoxRegFormat.Items.AddRange(new object[] {
			"Fixed",
			"Decimal",
			"Hex",
			"Time (hh:mm.ss)",
			"Date (DD-MM-YY)"});
			this.comboBoxRegFormat.Location = new System.Drawing.Point(50, 107);
			this.comboBoxRegFormat.Name = "comboBoxRegFormat";
			this.comboBoxRegFormat.Size = new System.Drawing.Size(110, 21);
			this.comboBoxRegFormat.TabIndex = 23;
			this.comboBoxRegFormat.Text = "Fixed";
			this.comboBoxRegFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxRegFormat_SelectedIndexChanged);
			//
			// checkBoxAutoreset
			//
			this.checkBoxAutoreset.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.checkBoxAutoreset.Location = new System.Drawing.Point(8, 77);
			this.checkBoxAutoreset.Name = "checkBoxAutoreset";
			this.checkBoxAutoreset.Size = new System.Drawing.Size(128, 24);
			this.checkBoxAutoreset.TabIndex = 9;
			this.checkBoxAutoreset.Text = "Auto-reset value";
			this.checkBoxAutoreset.CheckedChanged += new System.EventHandler(this.checkBoxAutoreset_CheckedChanged);
			//
			// labelRegFormat
			//
			this.labelRegFormat.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.labelRegFormat.Location = new System.Drawing.Point(4, 110);
			this.labelRegFormat.Name = "labelRegFormat";
			this.labelRegFormat.Size = new System.Drawing.Size(47, 17);
			this.labelRegFormat.TabIndex = 22;
			this.labelRegFormat.Text = "Format:";
			this.labelRegFormat.TextAlign = System.Drawing.ContentAlignment.TopRight;
			//
			// buttonSetRegVal
			//
			this.buttonSetRegVal.Location = new System.Drawing.Point(96, 57);
			this.buttonSetRegVal.Name = "buttonSetRegVal";
			this.buttonSetRegVal.Size = new System.Drawing.Size(64, 20);
			this.buttonSetRegVal.TabIndex = 17;
			this.buttonSetRegVal.Text = "Set";
			this.buttonSetRegVal.Click += new System.EventHandler(this.buttonSetRegVal_Click);
			//
			// labelDevVal
			//
			this.labelDevVal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.labelDevVal.Location = new System.Drawing.Point(32, 16);
			this.labelDevVal.Name = "labelDevVal";
			this.labelDevVal.Size = new System.Drawing.Size(112, 16);
			this.labelDevVal.TabIndex = 15;
			this.labelDevVal.Tag = "";
			this.labelDevVal.Text = "Default Value:";
			this.labelDevVal.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// textBoxRegVal
			//
			this.textBoxRegVal.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxRegVal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.textBoxRegVal.Location = new System.Drawing.Point(8, 32);
			this.textBoxRegVal.Name = "textBoxRegVal";
			this.textBoxRegVal.Size = new System.Drawing.Size(152, 20);
			this.textBoxRegVal.TabIndex = 16;
			this.textBoxRegVal.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.textBoxRegVal.TextChanged += new System.EventHandler(this.textBoxNameRegVal_TextChanged);
			this.textBoxRegVal.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxRegVal_KeyDown);
			//
			// groupBoxLibPath
			//
			this.groupBoxLibPath.Controls.Add(this.labelLibPath);
			this.groupBoxLibPath.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.groupBoxLibPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.groupBoxLibPath.Location = new System.Drawing.Point(0, -256);
			this.groupBoxLibPath.Name = "groupBoxLibPath";
			this.groupBoxLibPath.Size = new System.Drawing.Size(168, 80);
			this.groupBoxLibPath.TabIndex = 15;
			this.groupBoxLibPath.TabStop = false;
			this.groupBoxLibPath.Text = "Library Path:";
			this.groupBoxLibPath.Visible = false;
			//
			// labelLibPath
			//
			this.labelLibPath.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelLibPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.labelLibPath.Location = new System.Drawing.Point(3, 16);
			this.labelLibPath.Name = "labelLibPath";
			this.labelLibPath.Size = new System.Drawing.Size(162, 61);
			this.labelLibPath.TabIndex = 0;
			//
			// groupBoxObjects
			//
			this.groupBoxObjects.Controls.Add(this.blocks_tree);
			this.groupBoxObjects.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBoxObjects.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.groupBoxObjects.Location = new System.Drawing.Point(0, 0);
			this.groupBoxObjects.Name = "groupBoxObjects";
			this.groupBoxObjects.Size = new System.Drawing.Size(168, 0);
			this.groupBoxObjects.TabIndex = 8;
			this.groupBoxObjects.TabStop = false;
			this.groupBoxObjects.Text = "Objects libraries:";
			this.groupBoxObjects.Visible = false;
			//
			// groupBoxProperties
			//
			this.groupBoxProperties.Controls.Add(this.numericUpDownAQ);
			this.groupBoxProperties.Controls.Add(this.numericUpDownAI);
			this.groupBoxProperties.Controls.Add(this.numericUpDownDQ);
			this.groupBoxProperties.Controls.Add(this.numericUpDownDI);
			this.groupBoxProperties.Controls.Add(this.numericUpDownWidth);
			this.groupBoxProperties.Controls.Add(this.label20);
			this.groupBoxProperties.Controls.Add(this.textBoxName);
			this.groupBoxProperties.Controls.Add(this.buttonSet);
			this.groupBoxProperties.Controls.Add(this.label8);
			this.groupBoxProperties.Controls.Add(this.label7);
			this.groupBoxProperties.Controls.Add(this.label6);
			this.groupBoxProperties.Controls.Add(this.label5);
			this.groupBoxProperties.Controls.Add(this.label4);
			this.groupBoxProperties.Controls.Add(this.textBoxDescription);
			this.groupBoxProperties.Controls.Add(this.label3);
			this.groupBoxProperties.Controls.Add(this.label2);
			this.groupBoxProperties.Controls.Add(this.checkBoxMirrored);
			this.groupBoxProperties.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.groupBoxProperties.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.groupBoxProperties.Location = new System.Drawing.Point(0, -176);
			this.groupBoxProperties.Name = "groupBoxProperties";
			this.groupBoxProperties.Size = new System.Drawing.Size(168, 270);
			this.groupBoxProperties.TabIndex = 7;
			this.groupBoxProperties.TabStop = false;
			this.groupBoxProperties.Text = "Object Properties:";
			this.groupBoxProperties.Visible = false;
			//
			// numericUpDownAQ
			//
			this.numericUpDownAQ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.numericUpDownAQ.Location = new System.Drawing.Point(110, 216);
			this.numericUpDownAQ.Name = "numericUpDownAQ";
			this.numericUpDownAQ.ReadOnly = true;
			this.numericUpDownAQ.Size = new System.Drawing.Size(39, 20);
			this.numericUpDownAQ.TabIndex = 19;
			this.numericUpDownAQ.ValueChanged += new System.EventHandler(this.numericUpDownAQ_ValueChanged);
			//
			// numericUpDownAI
			//
			this.numericUpDownAI.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.numericUpDownAI.Location = new System.Drawing.Point(29, 216);
			this.numericUpDownAI.Name = "numericUpDownAI";
			this.numericUpDownAI.ReadOnly = true;
			this.numericUpDownAI.Size = new System.Drawing.Size(39, 20);
			this.numericUpDownAI.TabIndex = 18;
			this.numericUpDownAI.ValueChanged += new System.EventHandler(this.numericUpDownAI_ValueChanged);
			//
			// numericUpDownDQ
			//
			this.numericUpDownDQ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.numericUpDownDQ.Location = new System.Drawing.Point(110, 192);
			this.numericUpDownDQ.Name = "numericUpDownDQ";
			this.numericUpDownDQ.ReadOnly = true;
			this.numericUpDownDQ.Size = new System.Drawing.Size(39, 20);
			this.numericUpDownDQ.TabIndex = 17;
			this.numericUpDownDQ.ValueChanged += new System.EventHandler(this.numericUpDownDQ_ValueChanged);
			//
			// numericUpDownDI
			//
			this.numericUpDownDI.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.numericUpDownDI.Location = new System.Drawing.Point(29, 192);
			this.numericUpDownDI.Name = "numericUpDownDI";
			this.numericUpDownDI.ReadOnly = true;
			this.numericUpDownDI.Size = new System.Drawing.Size(39, 20);
			this.numericUpDownDI.TabIndex = 16;
			this.numericUpDownDI.ValueChanged += new System.EventHandler(this.numericUpDownDI_ValueChanged);
			//
			// numericUpDownWidth
			//
			this.numericUpDownWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.numericUpDownWidth.Location = new System.Drawing.Point(61, 241);
			this.numericUpDownWidth.Maximum = new decimal(new int[] {
			512,
			0,
			0,
			0});
			this.numericUpDownWidth.Name = "numericUpDownWidth";
			this.numericUpDownWidth.Size = new System.Drawing.Size(64, 20);
			this.numericUpDownWidth.TabIndex = 15;
			this.numericUpDownWidth.ValueChanged += new System.EventHandler(this.numericUpDownWidth_ValueChanged);
			//
			// label20
			//
			this.label20.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label20.Location = new System.Drawing.Point(21, 239);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(45, 24);
			this.label20.TabIndex = 14;
			this.label20.Text = "Width:";
			this.label20.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// textBoxName
			//
			this.textBoxName.HideSelection = false;
			this.textBoxName.Location = new System.Drawing.Point(8, 32);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size(152, 20);
			this.textBoxName.TabIndex = 0;
			this.textBoxName.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
			this.textBoxName.Enter += new System.EventHandler(this.textBoxName_Enter);
			this.textBoxName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxName_KeyDown);
			//
			// buttonSet
			//
			this.buttonSet.Location = new System.Drawing.Point(96, 152);
			this.buttonSet.Name = "buttonSet";
			this.buttonSet.Size = new System.Drawing.Size(64, 20);
			this.buttonSet.TabIndex = 2;
			this.buttonSet.Text = "Set";
			this.buttonSet.Click += new System.EventHandler(this.buttonSet_Click);
			//
			// label8
			//
			this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label8.Location = new System.Drawing.Point(86, 216);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(26, 16);
			this.label8.TabIndex = 11;
			this.label8.Text = "AQ:";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// label7
			//
			this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label7.Location = new System.Drawing.Point(86, 192);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(26, 16);
			this.label7.TabIndex = 9;
			this.label7.Text = "DQ:";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// label6
			//
			this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label6.Location = new System.Drawing.Point(8, 216);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(26, 16);
			this.label6.TabIndex = 7;
			this.label6.Text = "AI:";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// label5
			//
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label5.Location = new System.Drawing.Point(8, 192);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(22, 16);
			this.label5.TabIndex = 5;
			this.label5.Text = "DI:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// label4
			//
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label4.Location = new System.Drawing.Point(33, 176);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(100, 16);
			this.label4.TabIndex = 4;
			this.label4.Text = "IO Pins:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// textBoxDescription
			//
			this.textBoxDescription.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.textBoxDescription.HideSelection = false;
			this.textBoxDescription.Location = new System.Drawing.Point(8, 72);
			this.textBoxDescription.Multiline = true;
			this.textBoxDescription.Name = "textBoxDescription";
			this.textBoxDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxDescription.Size = new System.Drawing.Size(152, 72);
			this.textBoxDescription.TabIndex = 1;
			this.textBoxDescription.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
			this.textBoxDescription.Enter += new System.EventHandler(this.textBoxDescription_Enter);
			//
			// label3
			//
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label3.Location = new System.Drawing.Point(34, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "Description:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// label2
			//
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label2.Location = new System.Drawing.Point(34, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 1;
			this.label2.Tag = "";
			this.label2.Text = "Name:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// checkBoxMirrored
			//
			this.checkBoxMirrored.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.checkBoxMirrored.Location = new System.Drawing.Point(16, 152);
			this.checkBoxMirrored.Name = "checkBoxMirrored";
			this.checkBoxMirrored.Size = new System.Drawing.Size(72, 24);
			this.checkBoxMirrored.TabIndex = 13;
			this.checkBoxMirrored.Text = "Mirrored";
			this.checkBoxMirrored.CheckStateChanged += new System.EventHandler(this.checkBoxMirrored_CheckedChanged);
			this.checkBoxMirrored.KeyDown += new System.Windows.Forms.KeyEventHandler(this.checkBoxMirrored_KeyDown);
			//
			// groupBoxIOProp
			//
			this.groupBoxIOProp.Controls.Add(this.comboBoxIOFormat);
			this.groupBoxIOProp.Controls.Add(this.labelIOFormat);
			this.groupBoxIOProp.Controls.Add(this.buttonSetIO);
			this.groupBoxIOProp.Controls.Add(this.textBoxIODescription);
			this.groupBoxIOProp.Controls.Add(this.label14);
			this.groupBoxIOProp.Controls.Add(this.label9);
			this.groupBoxIOProp.Controls.Add(this.textBoxIOShortDescription);
			this.groupBoxIOProp.Controls.Add(this.label15);
			this.groupBoxIOProp.Controls.Add(this.textBoxIOName);
			this.groupBoxIOProp.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.groupBoxIOProp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.groupBoxIOProp.Location = new System.Drawing.Point(0, 94);
			this.groupBoxIOProp.Name = "groupBoxIOProp";
			this.groupBoxIOProp.Size = new System.Drawing.Size(168, 245);
			this.groupBoxIOProp.TabIndex = 13;
			this.groupBoxIOProp.TabStop = false;
			this.groupBoxIOProp.Text = "IO Pin Properties:";
			this.groupBoxIOProp.Visible = false;
			//
			// comboBoxIOFormat
			//
			this.comboBoxIOFormat.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.comboBoxIOFormat.Items.AddRange(new object[] {
			"Fixed",
			"Decimal",
			"Hex",
			"Time (hh:mm.ss)",
			"Date (DD-MM-YY)",
			"Digital"});
			this.comboBoxIOFormat.Location = new System.Drawing.Point(50, 217);
			this.comboBoxIOFormat.Name = "comboBoxIOFormat";
			this.comboBoxIOFormat.Size = new System.Drawing.Size(110, 21);
			this.comboBoxIOFormat.TabIndex = 19;
			this.comboBoxIOFormat.Text = "Fixed";
			this.comboBoxIOFormat.SelectedIndexChanged += new System.EventHandler(this.comboBoxIOFormat_SelectedIndexChanged);
			//
			// labelIOFormat
			//
			this.labelIOFormat.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.labelIOFormat.Location = new System.Drawing.Point(4, 220);
			this.labelIOFormat.Name = "labelIOFormat";
			this.labelIOFormat.Size = new System.Drawing.Size(47, 17);
			this.labelIOFormat.TabIndex = 18;
			this.labelIOFormat.Text = "Format:";
			this.labelIOFormat.TextAlign = System.Drawing.ContentAlignment.TopRight;
			//
			// buttonSetIO
			//
			this.buttonSetIO.Location = new System.Drawing.Point(96, 190);
			this.buttonSetIO.Name = "buttonSetIO";
			this.buttonSetIO.Size = new System.Drawing.Size(64, 20);
			this.buttonSetIO.TabIndex = 17;
			this.buttonSetIO.Text = "Set";
			this.buttonSetIO.Click += new System.EventHandler(this.buttonSetIO_Click);
			//
			// textBoxIODescription
			//
			this.textBoxIODescription.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxIODescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.textBoxIODescription.HideSelection = false;
			this.textBoxIODescription.Location = new System.Drawing.Point(8, 112);
			this.textBoxIODescription.Multiline = true;
			this.textBoxIODescription.Name = "textBoxIODescription";
			this.textBoxIODescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxIODescription.Size = new System.Drawing.Size(152, 72);
			this.textBoxIODescription.TabIndex = 16;
			this.textBoxIODescription.TextChanged += new System.EventHandler(this.textBoxIOName_TextChanged);
			this.textBoxIODescription.Enter += new System.EventHandler(this.textBoxDescription_Enter);
			//
			// label14
			//
			this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label14.Location = new System.Drawing.Point(24, 96);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(120, 16);
			this.label14.TabIndex = 6;
			this.label14.Text = "Description:";
			this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// label9
			//
			this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label9.Location = new System.Drawing.Point(8, 56);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(152, 16);
			this.label9.TabIndex = 5;
			this.label9.Tag = "";
			this.label9.Text = "Short Desription:";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// textBoxIOShortDescription
			//
			this.textBoxIOShortDescription.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxIOShortDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.textBoxIOShortDescription.HideSelection = false;
			this.textBoxIOShortDescription.Location = new System.Drawing.Point(8, 72);
			this.textBoxIOShortDescription.Name = "textBoxIOShortDescription";
			this.textBoxIOShortDescription.Size = new System.Drawing.Size(152, 20);
			this.textBoxIOShortDescription.TabIndex = 15;
			this.textBoxIOShortDescription.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.textBoxIOShortDescription.TextChanged += new System.EventHandler(this.textBoxIOName_TextChanged);
			this.textBoxIOShortDescription.Enter += new System.EventHandler(this.textBoxName_Enter);
			this.textBoxIOShortDescription.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxIOShortDescription_KeyDown);
			//
			// label15
			//
			this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label15.Location = new System.Drawing.Point(8, 16);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(152, 16);
			this.label15.TabIndex = 1;
			this.label15.Tag = "";
			this.label15.Text = "Name / Value:";
			this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// textBoxIOName
			//
			this.textBoxIOName.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxIOName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.textBoxIOName.HideSelection = false;
			this.textBoxIOName.Location = new System.Drawing.Point(8, 32);
			this.textBoxIOName.Name = "textBoxIOName";
			this.textBoxIOName.Size = new System.Drawing.Size(152, 20);
			this.textBoxIOName.TabIndex = 14;
			this.textBoxIOName.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.textBoxIOName.TextChanged += new System.EventHandler(this.textBoxIOName_TextChanged);
			this.textBoxIOName.Enter += new System.EventHandler(this.textBoxName_Enter);
			this.textBoxIOName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxIOName_KeyDown);
			//
			// groupBoxConProp
			//
			this.groupBoxConProp.Controls.Add(this.numericUpDownPrior);
			this.groupBoxConProp.Controls.Add(this.label17);
			this.groupBoxConProp.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.groupBoxConProp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.groupBoxConProp.Location = new System.Drawing.Point(0, 339);
			this.groupBoxConProp.Name = "groupBoxConProp";
			this.groupBoxConProp.Size = new System.Drawing.Size(168, 45);
			this.groupBoxConProp.TabIndex = 11;
			this.groupBoxConProp.TabStop = false;
			this.groupBoxConProp.Text = "Connection Properties:";
			this.groupBoxConProp.Visible = false;
			//
			// numericUpDownPrior
			//
			this.numericUpDownPrior.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.numericUpDownPrior.Location = new System.Drawing.Point(61, 19);
			this.numericUpDownPrior.Maximum = new decimal(new int[] {
			1000000,
			0,
			0,
			0});
			this.numericUpDownPrior.Name = "numericUpDownPrior";
			this.numericUpDownPrior.Size = new System.Drawing.Size(75, 20);
			this.numericUpDownPrior.TabIndex = 20;
			this.numericUpDownPrior.ValueChanged += new System.EventHandler(this.numericUpDownPrior_ValueChanged);
			this.numericUpDownPrior.KeyDown += new System.Windows.Forms.KeyEventHandler(this.numericUpDownPrior_KeyDown);
			//
			// label17
			//
			this.label17.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label17.Location = new System.Drawing.Point(3, 17);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(56, 23);
			this.label17.TabIndex = 19;
			this.label17.Text = "Priority:";
			this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			// groupBoxReg
			//
			this.groupBoxReg.Controls.Add(this.checkBoxTrendLog);
			this.groupBoxReg.Controls.Add(this.checkBoxStore);
			this.groupBoxReg.Controls.Add(this.numericUpDownRegAddr);
			this.groupBoxReg.Controls.Add(this.numericUpDownRank);
			this.groupBoxReg.Controls.Add(this.labelVarIndex);
			this.groupBoxReg.Controls.Add(this.checkBoxCalendarReg);
			this.groupBoxReg.Controls.Add(this.labelVarAddr);
			this.groupBoxReg.Controls.Add(this.buttonSetReg);
			this.groupBoxReg.Controls.Add(this.textBoxNameReg);
			this.groupBoxReg.Controls.Add(this.textBoxDescriptionReg);
			this.groupBoxReg.Controls.Add(this.labelVarDescription);
			this.groupBoxReg.Controls.Add(this.labelVarName);
			this.groupBoxReg.Controls.Add(this.checkBoxRestore);
			this.groupBoxReg.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.groupBoxReg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.groupBoxReg.Location = new System.Drawing.Point(0, 384);
			this.groupBoxReg.Name = "groupBoxReg";
			this.groupBoxReg.Size = new System.Drawing.Size(168, 306);
			this.groupBoxReg.TabIndex = 14;
			this.groupBoxReg.TabStop = false;
			this.groupBoxReg.Text = "Variable Properties:";
			this.groupBoxReg.Visible = false;
			//
			// checkBoxTrendLog
			//
			this.checkBoxTrendLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.checkBoxTrendLog.Location = new System.Drawing.Point(8, 275);
			this.checkBoxTrendLog.Name = "checkBoxTrendLog";
			this.checkBoxTrendLog.Size = new System.Drawing.Size(80, 26);
			this.checkBoxTrendLog.TabIndex = 14;
			this.checkBoxTrendLog.Text = "Trend Log";
			this.checkBoxTrendLog.CheckedChanged += new System.EventHandler(this.checkBoxTrendLog_CheckedChanged);
			//
			// checkBoxStore
			//
			this.checkBoxStore.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.checkBoxStore.Location = new System.Drawing.Point(8, 209);
			this.checkBoxStore.Name = "checkBoxStore";
			this.checkBoxStore.Size = new System.Drawing.Size(160, 33);
			this.checkBoxStore.TabIndex = 10;
			this.checkBoxStore.Text = "Store var in eeprom for algorith write operations";
			this.checkBoxStore.CheckedChanged += new System.EventHandler(this.checkBoxStore_CheckedChanged);
			//
			// numericUpDownRegAddr
			//
			this.numericUpDownRegAddr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.numericUpDownRegAddr.Location = new System.Drawing.Point(40, 152);
			this.numericUpDownRegAddr.Maximum = new decimal(new int[] {
			511,
			0,
			0,
			0});
			this.numericUpDownRegAddr.Name = "numericUpDownRegAddr";
			this.numericUpDownRegAddr.Size = new System.Drawing.Size(48, 20);
			this.numericUpDownRegAddr.TabIndex = 7;
			this.numericUpDownRegAddr.ValueChanged += new System.EventHandler(this.numericUpDownRegAddr_ValueChanged);
			//
			// numericUpDownRank
			//
			this.numericUpDownRank.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.numericUpDownRank.Location = new System.Drawing.Point(122, 251);
			this.numericUpDownRank.Maximum = new decimal(new int[] {
			9,
			0,
			0,
			0});
			this.numericUpDownRank.Name = "numericUpDownRank";
			this.numericUpDownRank.Size = new System.Drawing.Size(40, 20);
			this.numericUpDownRank.TabIndex = 13;
			this.numericUpDownRank.ValueChanged += new System.EventHandler(this.numericUpDownRank_ValueChanged);
			//
			// labelVarIndex
			//
			this.labelVarIndex.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.labelVarIndex.Location = new System.Drawing.Point(74, 248);
			this.labelVarIndex.Name = "labelVarIndex";
			this.labelVarIndex.Size = new System.Drawing.Size(48, 23);
			this.labelVarIndex.TabIndex = 12;
			this.labelVarIndex.Text = "Index:";
			this.labelVarIndex.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			// checkBoxCalendarReg
			//
			this.checkBoxCalendarReg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.checkBoxCalendarReg.Location = new System.Drawing.Point(8, 243);
			this.checkBoxCalendarReg.Name = "checkBoxCalendarReg";
			this.checkBoxCalendarReg.Size = new System.Drawing.Size(80, 32);
			this.checkBoxCalendarReg.TabIndex = 11;
			this.checkBoxCalendarReg.Text = "Calendar variable";
			this.checkBoxCalendarReg.CheckedChanged += new System.EventHandler(this.checkBoxCalendarReg_CheckedChanged);
			//
			// labelVarAddr
			//
			this.labelVarAddr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.labelVarAddr.Location = new System.Drawing.Point(2, 152);
			this.labelVarAddr.Name = "labelVarAddr";
			this.labelVarAddr.Size = new System.Drawing.Size(38, 16);
			this.labelVarAddr.TabIndex = 10;
			this.labelVarAddr.Text = "Addr:";
			this.labelVarAddr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			// buttonSetReg
			//
			this.buttonSetReg.Location = new System.Drawing.Point(96, 147);
			this.buttonSetReg.Name = "buttonSetReg";
			this.buttonSetReg.Size = new System.Drawing.Size(64, 20);
			this.buttonSetReg.TabIndex = 6;
			this.buttonSetReg.Text = "Set";
			this.buttonSetReg.Click += new System.EventHandler(this.buttonSetRegs_Click);
			//
			// textBoxNameReg
			//
			this.textBoxNameReg.HideSelection = false;
			this.textBoxNameReg.Location = new System.Drawing.Point(8, 32);
			this.textBoxNameReg.Name = "textBoxNameReg";
			this.textBoxNameReg.Size = new System.Drawing.Size(152, 20);
			this.textBoxNameReg.TabIndex = 3;
			this.textBoxNameReg.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.textBoxNameReg.TextChanged += new System.EventHandler(this.textBoxNameReg_TextChanged);
			this.textBoxNameReg.Enter += new System.EventHandler(this.textBoxName_Enter);
			this.textBoxNameReg.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxNameReg_KeyDown);
			//
			// textBoxDescriptionReg
			//
			this.textBoxDescriptionReg.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxDescriptionReg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.textBoxDescriptionReg.HideSelection = false;
			this.textBoxDescriptionReg.Location = new System.Drawing.Point(8, 72);
			this.textBoxDescriptionReg.Multiline = true;
			this.textBoxDescriptionReg.Name = "textBoxDescriptionReg";
			this.textBoxDescriptionReg.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxDescriptionReg.Size = new System.Drawing.Size(152, 72);
			this.textBoxDescriptionReg.TabIndex = 5;
			this.textBoxDescriptionReg.TextChanged += new System.EventHandler(this.textBoxNameReg_TextChanged);
			this.textBoxDescriptionReg.Enter += new System.EventHandler(this.textBoxDescription_Enter);
			//
			// labelVarDescription
			//
			this.labelVarDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.labelVarDescription.Location = new System.Drawing.Point(7, 56);
			this.labelVarDescription.Name = "labelVarDescription";
			this.labelVarDescription.Size = new System.Drawing.Size(153, 16);
			this.labelVarDescription.TabIndex = 6;
			this.labelVarDescription.Text = "Description:";
			this.labelVarDescription.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// labelVarName
			//
			this.labelVarName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.labelVarName.Location = new System.Drawing.Point(8, 16);
			this.labelVarName.Name = "labelVarName";
			this.labelVarName.Size = new System.Drawing.Size(152, 16);
			this.labelVarName.TabIndex = 4;
			this.labelVarName.Tag = "";
			this.labelVarName.Text = "Name:";
			this.labelVarName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// checkBoxRestore
			//
			this.checkBoxRestore.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.checkBoxRestore.Location = new System.Drawing.Point(8, 175);
			this.checkBoxRestore.Name = "checkBoxRestore";
			this.checkBoxRestore.Size = new System.Drawing.Size(160, 37);
			this.checkBoxRestore.TabIndex = 8;
			this.checkBoxRestore.Text = "Do not store var in eeprom in case of outside write";
			this.checkBoxRestore.CheckedChanged += new System.EventHandler(this.checkBoxRestore_CheckedChanged);
			//
			// groupBoxDescription
			//
			this.groupBoxDescription.Controls.Add(this.buttonDescr);
			this.groupBoxDescription.Controls.Add(this.textBoxDescr);
			this.groupBoxDescription.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.groupBoxDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.groupBoxDescription.Location = new System.Drawing.Point(0, 690);
			this.groupBoxDescription.Name = "groupBoxDescription";
			this.groupBoxDescription.Size = new System.Drawing.Size(168, 16);
			this.groupBoxDescription.TabIndex = 16;
			this.groupBoxDescription.TabStop = false;
			this.groupBoxDescription.Text = "Description:";
			this.groupBoxDescription.Visible = false;
			//
			// buttonDescr
			//
			this.buttonDescr.Location = new System.Drawing.Point(96, 115);
			this.buttonDescr.Name = "buttonDescr";
			this.buttonDescr.Size = new System.Drawing.Size(64, 20);
			this.buttonDescr.TabIndex = 8;
			this.buttonDescr.Text = "Set";
			//
			// textBoxDescr
			//
			this.textBoxDescr.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxDescr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.textBoxDescr.Location = new System.Drawing.Point(8, 22);
			this.textBoxDescr.Multiline = true;
			this.textBoxDescr.Name = "textBoxDescr";
			this.textBoxDescr.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxDescr.Size = new System.Drawing.Size(152, 87);
			this.textBoxDescr.TabIndex = 7;
			//
			// splitter1
			//
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter1.Location = new System.Drawing.Point(917, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(4, 706);
			this.splitter1.TabIndex = 9;
			this.splitter1.TabStop = false;
			//
			// imageListTab
			//
			this.imageListTab.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTab.ImageStream")));
			this.imageListTab.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListTab.Images.SetKeyName(0, "");
			this.imageListTab.Images.SetKeyName(1, "");
			//
			// tabControl
			//
			this.tabControl.Controls.Add(this.tabPage);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.tabControl.ImageList = this.imageListTab;
			this.tabControl.ItemSize = new System.Drawing.Size(90, 22);
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.Padding = new System.Drawing.Point(6, 6);
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(917, 706);
			this.tabControl.TabIndex = 16;
			this.tabControl.Visible = false;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			//
			// tabPage
			//
			this.tabPage.AutoScroll = true;
			this.tabPage.Controls.Add(this.panelMain);
			this.tabPage.ImageIndex = 0;
			this.tabPage.Location = new System.Drawing.Point(4, 26);
			this.tabPage.Name = "tabPage";
			this.tabPage.Size = new System.Drawing.Size(909, 676);
			this.tabPage.TabIndex = 0;
			this.tabPage.Text = "PROJECT";
			//
			// panelMain
			//
			this.panelMain.AllowDrop = true;
			this.panelMain.ContextMenu = this.panelContextMenu;
			this.panelMain.Location = new System.Drawing.Point(0, 0);
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size(635, 342);
			this.panelMain.TabIndex = 0;
			this.panelMain.DragDrop += new System.Windows.Forms.DragEventHandler(this.panelMain_DragDrop);
			this.panelMain.DragEnter += new System.Windows.Forms.DragEventHandler(this.panelMain_DragEnter);
			this.panelMain.Paint += new System.Windows.Forms.PaintEventHandler(this.panelMain_Paint);
			this.panelMain.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.panelMain_MouseDoubleClick);
			this.panelMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelMain_MouseDown);
			this.panelMain.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelMain_MouseMove);
			this.panelMain.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelMain_MouseUp);
			this.panelMain.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.panelMain_MouseWheel);
			//
			// zoomSet
			//
			this.zoomSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.zoomSet.Increment = new decimal(new int[] {
			5,
			0,
			0,
			0});
			this.zoomSet.Location = new System.Drawing.Point(1021, 708);
			this.zoomSet.Minimum = new decimal(new int[] {
			10,
			0,
			0,
			0});
			this.zoomSet.Name = "zoomSet";
			this.zoomSet.ReadOnly = true;
			this.zoomSet.Size = new System.Drawing.Size(48, 20);
			this.zoomSet.TabIndex = 15;
			this.zoomSet.Value = new decimal(new int[] {
			100,
			0,
			0,
			0});
			this.zoomSet.ValueChanged += new System.EventHandler(this.zoomSet_ValueChanged);
			this.zoomSet.KeyDown += new System.Windows.Forms.KeyEventHandler(this.checkBoxMirrored_KeyDown);
			//
			// MainForm
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(1089, 730);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.zoomSet);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.statusBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.Name = "MainForm";
			this.Text = "Privomex";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel0)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelPos)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelDevice)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelIcon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMem)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel9)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelVars)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelCal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelTrendLog)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMode)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelComIcon)).EndInit();
			this.panel1.ResumeLayout(false);
			this.groupBoxRegVal.ResumeLayout(false);
			this.groupBoxRegVal.PerformLayout();
			this.groupBoxLibPath.ResumeLayout(false);
			this.groupBoxObjects.ResumeLayout(false);
			this.groupBoxProperties.ResumeLayout(false);
			this.groupBoxProperties.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownAQ)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownAI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDQ)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownWidth)).EndInit();
			this.groupBoxIOProp.ResumeLayout(false);
			this.groupBoxIOProp.PerformLayout();
			this.groupBoxConProp.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownPrior)).EndInit();
			this.groupBoxReg.ResumeLayout(false);
			this.groupBoxReg.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownRegAddr)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownRank)).EndInit();
			this.groupBoxDescription.ResumeLayout(false);
			this.groupBoxDescription.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.tabPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.zoomSet)).EndInit();
			this.ResumeLayout(false);

		}
    }
}
