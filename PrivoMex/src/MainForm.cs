/*
 * The main window of a block-diagram editor for controllers. It keeps the open project in a static
 * field that other classes read. It draws the macro of the selected tab on one panel, which moves
 * from tab to tab, and turns presses, drags and releases on that panel into new connections, moved
 * objects, moved link segments and area selections. SetProperties refills the right-hand
 * properties panel for whatever is picked; while it does, the flag filling stops the panel's
 * change handlers from writing back. Menu Popup handlers enable items from the current state, and
 * ProcessCmdKey runs them before a shortcut is handled. The Project menu writes the controller's
 * files into the project folder, runs an external compiler and passes the folder to external
 * uploader tools.
 */
namespace PrivoMex {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Net;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Windows.Forms;
    using PrivoMex.XML;

    /// <summary>
    /// The editor's main window: the diagram of the project (or of an expanded device or macro,
    /// one tab each), the block libraries and the properties of what is selected.
    /// </summary>
    public partial class MainForm : Form {
        /// <summary>
        /// Container that the designer fills with components; Dispose releases it together with the
        /// form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ContextMenu panelContextMenu;
        private MenuItem cmenuItemCut;
        private MenuItem cmenuItemCopy;
        private MenuItem cmenuItemPaste;
        private MenuItem cmenuItemDelete;
        private MenuItem menuItem5;
        private MenuItem cmenuItemCreate;
        private MenuItem cmenuItemConvert;
        private MenuItem cmenuItemUnconvert;
        private MenuItem cmenuItemConvertToMacro;
        private MenuItem cmenuItemBreakMacro;
        private MenuItem menuItem4;
        private MenuItem cmenuItemSource;
        private StatusBar statusBar;
        private StatusBarPanel statusBarPanel0;
        private StatusBarPanel statusBarPanelPos;
        private StatusBarPanel statusBarPanel4;
        private StatusBarPanel statusBarPanelDevice;
        private StatusBarPanel statusBarPanel3;
        private StatusBarPanel statusBarPanel6;
        private StatusBarPanel statusBarPanelIcon;
        private StatusBarPanel statusBarPanelMem;
        private StatusBarPanel statusBarPanel9;
        private StatusBarPanel statusBarPanel2;
        private StatusBarPanel statusBarPanelVars;
        private StatusBarPanel statusBarPanel5;
        private StatusBarPanel statusBarPanelCal;
        private StatusBarPanel statusBarPanel7;
        private StatusBarPanel statusBarPanelTrendLog;
        private StatusBarPanel statusBarPanel1;
        private StatusBarPanel statusBarPanelMode;
        private StatusBarPanel statusBarPanelComIcon;
        private Label label1;
        private MainMenu mainMenu;
        private MenuItem menuItemFile;
        private MenuItem menuItemNew;
        private MenuItem menuItemOpen;
        private MenuItem menuItemSave;
        private MenuItem menuItemSaveAs;
        private MenuItem menuItemExit;
        private MenuItem menuItemEdit;
        private MenuItem menuItemUndo;
        private MenuItem menuItemRedo;
        private MenuItem menuItem23;
        private MenuItem menuItemCut;
        private MenuItem menuItemCopy;
        private MenuItem menuItemPaste;
        private MenuItem menuItemDelete;
        private MenuItem menuItem28;
        private MenuItem menuItemSelectAll;
        private MenuItem menuItem31;
        private MenuItem menuItemFind;
        private MenuItem menuItem1;
        private MenuItem menuItemColDetect;
        private MenuItem menuItem2;
        private MenuItem menuItemZoomOnScroll;
        private MenuItem menuItemZoomOnCtrlScroll;
        private MenuItem menuItem3;
        private MenuItem menuItemSource;
        private MenuItem menuItemUnlockFBDedit;
        private MenuItem menuItemView;
        private MenuItem menuItemConPrior;
        private MenuItem menuItemSettings;
        private MenuItem menuItemCommands;
        private MenuItem menuItemCreate;
        private MenuItem menuItemConvert;
        private MenuItem menuItemUnconvert;
        private MenuItem menuItemConvertToMacro;
        private MenuItem menuItemBreakMacro;
        private MenuItem menuItemCopyDescr;
        private MenuItem menuItemOptimalizeConnPrior;
        private MenuItem menuItemProject;
        private MenuItem menuItemDoItAll;
        private MenuItem menuItemCompile;
        private MenuItem menuItemCMDCompilation;
        private MenuItem menuItemCodeOpt;
        private MenuItem menuItemDeploy;
        private MenuItem menuItemDeploySettings;
        private MenuItem menuItemRestore;
        private MenuItem menuItemSoftInfo;
        private MenuItem menuItemComSet;
        private MenuItem menuItemTools;
        private MenuItem menuItemCtrlEditor;
        private MenuItem menuItemVarsEditor;
        private MenuItem menuItemBACnetInt;
        private MenuItem menuItemVirtualCtrl;
        private MenuItem menuItemModbus;
        private MenuItem menuItemMacronavigator;
        private MenuItem menuItemStartInTargetTest;
        private MenuItem menuItemStopInTargetTest;
        private MenuItem menuItemEmulateIO;
        private MenuItem menuItemOpenTestLog;
        private MenuItem menuItemHelp;
        private MenuItem menuItemMCDTR;
        private MenuItem menuItemFuncDTR;
        private MenuItem menuItemVentFuncDTR;
        private MenuItem menuItemEthernet;
        private MenuItem menuItemCheckNewVersion;
        private MenuItem menuItemAbout;
        private MenuItem menuItemLang;
        private MenuItem menuItemEN;
        private MenuItem menuItemPL;
        internal TreeView blocks_tree;
        private ContextMenu LibrariesContextMenu;
        private MenuItem menuItemNewLib;
        private MenuItem menuItemImportLib;
        private MenuItem menuItemDeleteLib;
        private ImageList imageList;
        private Panel panel1;
        private GroupBox groupBoxRegVal;
        private ComboBox comboBoxRegFormat;
        private CheckBox checkBoxAutoreset;
        private Label labelRegFormat;
        private Button buttonSetRegVal;
        private Label labelDevVal;
        private TextBox textBoxRegVal;
        private GroupBox groupBoxLibPath;
        private Label labelLibPath;
        private GroupBox groupBoxObjects;
        private GroupBox groupBoxProperties;
        private MouseNumericUpDown numericUpDownAQ;
        private MouseNumericUpDown numericUpDownAI;
        private MouseNumericUpDown numericUpDownDQ;
        private MouseNumericUpDown numericUpDownDI;
        private NumericUpDown numericUpDownWidth;
        private Label label20;
        private TextBox textBoxName;
        private Button buttonSet;
        private Label label8;
        private Label label7;
        private Label label6;
        private Label label5;
        private Label label4;
        private TextBox textBoxDescription;
        private Label label3;
        private Label label2;
        private CheckBox checkBoxMirrored;
        private GroupBox groupBoxIOProp;
        private ComboBox comboBoxIOFormat;
        private Label labelIOFormat;
        private Button buttonSetIO;
        private TextBox textBoxIODescription;
        private Label label14;
        private Label label9;
        private TextBox textBoxIOShortDescription;
        private Label label15;
        private TextBox textBoxIOName;
        private GroupBox groupBoxConProp;
        private MouseNumericUpDown numericUpDownPrior;
        private Label label17;
        private GroupBox groupBoxReg;
        private CheckBox checkBoxTrendLog;
        private CheckBox checkBoxStore;
        private NumericUpDown numericUpDownRegAddr;
        private NumericUpDown numericUpDownRank;
        private Label labelVarIndex;
        private CheckBox checkBoxCalendarReg;
        private Label labelVarAddr;
        private Button buttonSetReg;
        private TextBox textBoxNameReg;
        private TextBox textBoxDescriptionReg;
        private Label labelVarDescription;
        private Label labelVarName;
        private CheckBox checkBoxRestore;
        private GroupBox groupBoxDescription;
        private Button buttonDescr;
        private TextBox textBoxDescr;
        private Splitter splitter1;
        private ImageList imageListTab;
        private TabControl tabControl;
        internal MouseTabPage tabPage;
        internal PanelEx panelMain;
        private MouseNumericUpDown zoomSet;
        /// <summary>
        /// Static, so other classes reach the open project as MainForm.project; it is null while no
        /// project is open, and most handlers below return early in that case.
        /// </summary>
        public static Project project;
        /// <summary>
        /// The shared undo history. closeProject and showProject clear it, so an undo never reaches
        /// back into another project.
        /// </summary>
        public Undo undo;
        /// <summary>
        /// What the properties panel shows now: an IOPin, Link, Variable, VarValue or block, or
        /// null. Each change handler reads it back with an 'as' cast, so a handler for another kind
        /// of object finds null and does nothing.
        /// </summary>
        public object PropertiesObject;
        /// <summary>
        /// Bound in the constructor to showMessageBox and updateTestLog. They are public fields, so
        /// other classes can call the form through them.
        /// </summary>
        public ShowMessageBoxHandler DShowMessageBox;
        public UpdateTestLogHandler DUpdateTestLogGraphForm;

        public delegate void ShowMessageBoxHandler(string text);
        public delegate void UpdateTestLogHandler(string log);

        /// <summary>
        /// What a press on the panel started. Objects moves the selection, Pin draws a new
        /// connection from dragPin, Segment moves a segment of dragLink, and Area draws a selecting
        /// frame. MouseUp always sets it back to None.
        /// </summary>
        private enum DragMode { None, Objects, Pin, Segment, Area }

        /// <summary>
        /// Holds what Cut and Copy took; Paste inserts it into currentMacro.
        /// </summary>
        private MCclipboard clipboard;
        /// <summary>
        /// The macro of the tab shown; on the first tab it is the project itself. Every diagram and
        /// Edit-menu operation works on it, and null means no project is open.
        /// </summary>
        private Macro currentMacro;
        /// <summary>
        /// Path of the .pmx file. When it is null, saveProject asks for a file name even for a
        /// plain Save.
        /// </summary>
        private string projectFile;
        /// <summary>
        /// Set by ProjectModify and cleared by SaveProject and showProject. It adds the " *" to the
        /// title and decides whether closing or opening asks to save.
        /// </summary>
        private bool modified;
        /// <summary>
        /// Factor from model units to panel pixels, set to zoomSet.Value / 100; for example, 150
        /// gives 1.5.
        /// </summary>
        private float zoom = 1.0f;
        /// <summary>
        /// True while code writes values into the property controls. The TextChanged, ValueChanged
        /// and CheckedChanged handlers return early while it is set, so showing a value is not
        /// taken as an edit and the Set buttons stay disabled.
        /// </summary>
        private bool filling;
        private DragMode drag;
        /// <summary>
        /// Model point where an Objects or Area drag started. During an Objects drag each move
        /// resets it, so every step is measured from the previous event.
        /// </summary>
        private Point dragStart;
        /// <summary>
        /// The pointer's current model point during Pin and Area drags. The rubber-band line ends
        /// there, and the selecting frame spans from dragStart to it.
        /// </summary>
        private Point pinEnd;
        private IOPin dragPin;
        private Link dragLink;
        /// <summary>
        /// Whether an Objects or Segment drag changed anything; MouseUp marks the project modified
        /// only when it did.
        /// </summary>
        private bool moved;
        /// <summary>
        /// The HMI editor window, reused while it stays open. Every use checks IsDisposed as well
        /// as null, because the user may close that window at any time.
        /// </summary>
        private CtrlEditorForm ctrlEditor;
        /// <summary>
        /// The test log window, created on demand and reused while it is not disposed.
        /// </summary>
        private VariableLogGraphForm testLog;
        /// <summary>
        /// Built in the constructor, not in the designer code. The context-menu copy below shares
        /// its handler and its text.
        /// </summary>
        private MenuItem menuItemAddToLib;
        private MenuItem cmenuItemAddToLib;

        public MainForm() {
            InitializeComponent();
            // Configuration.Path ends in a backslash, so other code appends bare file names to it,
            // as compile does with the CtrlConf.xml template.
            Configuration.Path = programFolder + "\\";
            try {
                Configuration.readConfiguration("Privomex.cnf");
            } catch (Exception) {
                // No settings yet (or unreadable ones): the defaults are kept and saved.
                saveSettings();
            }
            // Fonts and the undo history are made before anything can paint or be edited.
            Common.CreateFonts();
            undo = new Undo();
            clipboard = new MCclipboard(this);
            // These delegates are the only way the public fields above get their targets.
            DShowMessageBox = new ShowMessageBoxHandler(showMessageBox);
            DUpdateTestLogGraphForm = new UpdateTestLogHandler(updateTestLog);
            // Shows the stored language in the language menu's caption and check marks.
            showLanguage();
            panelMain.BackColor = Configuration.PanelColor;
            // Project.AddToLibrary has no item in the designer's menus: it joins the device
            // commands in both.
            menuItemAddToLib = new MenuItem("Add device to library", new EventHandler(menuItemAddToLib_Click));
            // Index 5 puts it sixth among the Commands items; index 10 below places it in the
            // panel's context menu.
            menuItemCommands.MenuItems.Add(5, menuItemAddToLib);
            cmenuItemAddToLib = new MenuItem(menuItemAddToLib.Text, new EventHandler(menuItemAddToLib_Click));
            panelContextMenu.MenuItems.Add(10, cmenuItemAddToLib);
            // Puts "Edit" in the mode panel and enables the File, Edit and Commands menus. Its
            // SetProperties(null) call hides every property group, because PropertiesObject is
            // still null.
            SetMode(Mode.Edit);
        }

        /// <summary>
        /// Designer dispose pattern: the components container is released only when disposing is
        /// true.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        // Mono raises no Popup before a menu's shortcut: the items the Popups enable are
        // brought up to date first, so that a shortcut works without its menu opened.
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            // A key combination counts when it equals a Shortcut value, whose values are made from
            // Keys flags; for example, Control plus S gives Shortcut.CtrlS. The View menu's Popup
            // only sets a check mark and is not run here.
            if (Enum.IsDefined(typeof(Shortcut), (Shortcut)keyData)) {
                menuItemFile_Popup(this, EventArgs.Empty);
                menuItemEdit_Popup(this, EventArgs.Empty);
                menuItemCommands_Popup(this, EventArgs.Empty);
                menuItemProject_Popup(this, EventArgs.Empty);
                menuItemTools_Popup(this, EventArgs.Empty);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region Used by the other classes

        /// <summary>
        /// The project's variables, as BACnetUpdate and the Tools menu use them.
        /// </summary>
        public ArrayList GetRegistersList() {
            return project.GetRegisters();
        }

        public string GetDeviceName() {
            return project.DeviceName;
        }

        /// <summary>
        /// Called by the HMI editor's timer after a variable's address was changed there.
        /// </summary>
        public void DisplayTimeEventValAddr(object source, System.Timers.ElapsedEventArgs e) {
            // System.Timers events can arrive on another thread, so the refresh is handed to the
            // form's thread through BeginInvoke instead of touching controls here.
            BeginInvoke(new MethodInvoker(delegate {
                SetProperties(PropertiesObject, false);
                panelMain.Invalidate();
            }));
        }

        /// <summary>
        /// Brings the HMI menu's copy of the variables up to date.
        /// </summary>
        public void CtrlUpdate(bool updateCalendar) {
            // An open editor is updated in memory. Without one, the project's CtrlConf.xml is
            // updated on disk. When neither exists, nothing happens.
            if (ctrlEditor != null && !ctrlEditor.IsDisposed)
                ctrlEditor.CtrlUpdate(updateCalendar);
            else if (File.Exists(Project.ProjectFolder + "CtrlConf.xml"))
                CtrlEditorForm.CtrlUpdate(Project.ProjectFolder + "CtrlConf.xml", this);
        }

        /// <summary>
        /// Keeps the BACnet objects in step with the variables: an object follows its variable's
        /// address and is dropped with the variable.
        /// </summary>
        public void BACnetUpdate() {
            // Without BACnetConf.xml the project has no BACnet objects, and nothing is done.
            string fn = Project.ProjectFolder + "BACnetConf.xml";
            if (!File.Exists(fn))
                return;
            BACnetConf conf = new BACnetConf();
            conf.ReadXml(fn);
            ArrayList regs = GetRegistersList();
            // The loop runs over a copy of Rows because Delete can remove a row from the
            // collection while it is being walked. Rows are matched to variables by UID.
            foreach (BACnetConf.VariableRow row in new ArrayList(conf.Variable.Rows)) {
                Variable v = null;
                // The inner loop does not stop at a match, so if two variables shared a UID, the
                // last one would win.
                foreach (Variable r in regs)
                    if (r.UID == row.UID)
                        v = r;
                // For example, a row at address 5 whose variable has moved to index 12 is
                // rewritten to 12. A row whose UID no variable has is deleted.
                if (v == null)
                    row.Delete();
                else if (row.Address != v.Index)
                    row.Address = v.Index;
            }
            // The file is written back even when no row changed.
            conf.WriteXml(fn);
        }

        /// <summary>
        /// Every change to the project goes through here, so the title's " *" and the status bar
        /// counts stay current.
        /// </summary>
        public void ProjectModify() {
            modified = true;
            updateTitle();
            updateStatus();
        }

        /// <summary>
        /// Closing asks to save a changed project and stops a running test.
        /// </summary>
        public void MainForm_Closing(object sender, CancelEventArgs e) {
            // changesSettled also calls this handler with its own CancelEventArgs, so opening or
            // creating a project over a changed one also ends a running test and saves the
            // settings.
            if (Configuration.InTest)
                Test.Exit();
            // Asks when the diagram changed or an open HMI editor has unsaved changes; without a
            // project there is nothing to save.
            if ((modified || ctrlEditor != null && !ctrlEditor.IsDisposed && ctrlEditor.Modified) && project != null) {
                DialogResult r = MessageBox.Show(this, "Save changes to " + project.Name + "?", "Privomex",
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (r == DialogResult.Cancel) {
                    e.Cancel = true;
                    return;
                }
                // A Save dialog that is cancelled, or a save that fails, keeps the window open
                // just as Cancel does.
                if (r == DialogResult.Yes && !saveProject(false)) {
                    e.Cancel = true;
                    return;
                }
            }
            // Reached on No, on Yes after a successful save, or when nothing needed saving.
            saveSettings();
        }

        /// <summary>
        /// Adds a library file to the blocks tree: a default one from libs/ or one of the
        /// project's own.
        /// </summary>
        public void AddToBlocksTree(string path, bool isDefault) {
            // AddLibrary returning null adds nothing to the tree. Only a non-default library has
            // its path stored in the project.
            ObjectsLibrary lib = project.AddLibrary(path);
            if (lib == null)
                return;
            if (!isDefault)
                project.AddLibraryPath(path);
            // Image 1 is a closed default library and image 3 a closed project library; the expand
            // and collapse handlers switch these to 2 and 4.
            int img = isDefault ? 1 : 3;
            TreeNode ln = new TreeNode(fileTitle(path), img, img);
            // A string Tag marks a library node: isUserLibrary, AfterSelect and the image handlers
            // test for it.
            ln.Tag = path;
            // Each block and macro row of the library becomes a child node, and its id is
            // registered with Common.
            foreach (ObjectsLibrary.BasicRow r in lib.Basic) {
                ln.Nodes.Add(new TreeNodeCtrl(r, ObjectType.Basic));
                Common.AddObjectsId(r.id);
            }
            foreach (ObjectsLibrary.MacroRow r in lib.Macro) {
                ln.Nodes.Add(new TreeNodeCtrl(r, ObjectType.Macro));
                Common.AddObjectsId(r.id);
            }
            blocks_tree.Nodes.Add(ln);
        }

        /// <summary>
        /// Shows the properties of an object, pin, connection, variable or register cell in the
        /// panel on the right; focusName puts the cursor into its name.
        /// </summary>
        public void SetProperties(object o, bool focusName) {
            // The six groups are hidden first, so at most one shows afterwards; null, or an object
            // of another kind, leaves the panel empty. filling stays true until the end.
            PropertiesObject = o;
            filling = true;
            groupBoxProperties.Visible = groupBoxIOProp.Visible = groupBoxConProp.Visible = false;
            groupBoxReg.Visible = groupBoxRegVal.Visible = groupBoxDescription.Visible = false;
            // The order of tests matters: Variable and VarValue are also blocks of the Object
            // type, so they must be matched before the general Object branch.
            if (o is IOPin) {
                IOPin p = (IOPin)o;
                textBoxIOName.Text = pinText(p);
                textBoxIOShortDescription.Text = p.ShortDescr;
                textBoxIODescription.Text = p.Description;
                comboBoxIOFormat.SelectedIndex = (int)p.Format;
                buttonSetIO.Enabled = false;
                groupBoxIOProp.Visible = true;
                if (focusName)
                    textBoxIOName.Focus();
            } else if (o is Link) {
                // NumericUpDown.Value throws outside Minimum..Maximum, so the priority is clamped;
                // a priority above Maximum is shown as Maximum.
                numericUpDownPrior.Value = Math.Max(numericUpDownPrior.Minimum, Math.Min(numericUpDownPrior.Maximum, ((Link)o).Priority));
                groupBoxConProp.Visible = true;
            } else if (o is Variable) {
                Variable v = (Variable)o;
                textBoxNameReg.Text = v.Name;
                textBoxDescriptionReg.Text = v.Description;
                // The address range is 0 to the number of register ids minus one, and never below
                // 0; for example, 10 ids allow 0..9.
                numericUpDownRegAddr.Maximum = Math.Max(0, Common.CountRegisterIds() - 1);
                numericUpDownRegAddr.Value = Math.Min(numericUpDownRegAddr.Maximum, Math.Max(0, v.Index));
                checkBoxCalendarReg.Checked = v.isCalendarReg;
                // The rank box is active only for calendar variables, and its range is worked out
                // the same way from the rank count.
                numericUpDownRank.Enabled = v.isCalendarReg;
                numericUpDownRank.Maximum = Math.Max(0, Common.CountRegisterRank() - 1);
                numericUpDownRank.Value = Math.Min(numericUpDownRank.Maximum, Math.Max(0, v.Rank));
                checkBoxRestore.Checked = v.Restore;
                checkBoxStore.Checked = v.Store;
                checkBoxTrendLog.Checked = v.isTrendLog;
                buttonSetReg.Enabled = false;
                groupBoxReg.Visible = true;
                if (focusName)
                    textBoxNameReg.Focus();
            } else if (o is VarValue) {
                VarValue vv = (VarValue)o;
                textBoxRegVal.Text = Common.FormatValue(vv.ParentReg.GetValue(vv), vv.Format);
                // The format index is capped at the last entry of the combo box, and only analog
                // values may change their format.
                comboBoxRegFormat.SelectedIndex = Math.Min((int)vv.Format, comboBoxRegFormat.Items.Count - 1);
                comboBoxRegFormat.Enabled = vv.SType == SubType.Analog;
                checkBoxAutoreset.Checked = vv.Autoreset;
                buttonSetRegVal.Enabled = false;
                groupBoxRegVal.Visible = true;
            } else if (o is Object) {
                Object ob = (Object)o;
                textBoxName.Text = ob.Name;
                textBoxDescription.Text = ob.Description;
                // noIO holds the counts in the order DI, AI, DQ, AQ, which is the order of these
                // boxes.
                MouseNumericUpDown[] ios = { numericUpDownDI, numericUpDownAI, numericUpDownDQ, numericUpDownAQ };
                // An And or Or block may change only its input count (index 0); a device may
                // change all four; the counts of every other block are shown read-only.
                bool sizable = ob.ObjType == ObjectType.And || ob.ObjType == ObjectType.Or;
                bool device = ob.ObjType == ObjectType.Device;
                for (int i = 0; i < 4; i++) {
                    ios[i].Value = Math.Min(ios[i].Maximum, ob.noIO[i]);
                    ios[i].Enabled = device || (sizable && i == 0);
                }
                // Only a macro has a width that can be changed.
                numericUpDownWidth.Enabled = ob is Macro;
                if (ob is Macro)
                    numericUpDownWidth.Value = Math.Max(numericUpDownWidth.Minimum, Math.Min(numericUpDownWidth.Maximum, ((Macro)ob).RealWidth));
                checkBoxMirrored.Checked = ob.isMirrored;
                // Only Device and Alarm blocks can be renamed here.
                textBoxName.ReadOnly = ob.ObjType != ObjectType.Device && ob.ObjType != ObjectType.Alarm;
                buttonSet.Enabled = false;
                groupBoxProperties.Visible = true;
                if (focusName)
                    textBoxName.Focus();
            }
            filling = false;
        }

        /// <summary>
        /// Test code also calls this as a callback. compile sets Compile and then Edit again.
        /// </summary>
        public void SetMode(Mode mode) {
            // The mode panel is drawn by statusBar_DrawItem, so Invalidate is needed to repaint
            // its text and colour.
            statusBarPanelMode.Text = mode.ToString();
            statusBar.Invalidate();
            bool edit = mode == Mode.Edit;
            // The File, Edit and Commands menus are enabled only in Edit mode.
            menuItemEdit.Enabled = menuItemCommands.Enabled = menuItemFile.Enabled = edit;
            // the selection's values and emulated inputs follow the mode
            SetProperties(PropertiesObject, false);
            panelMain.Invalidate();
        }

        /// <summary>
        /// Opens a tab showing an expanded device or macro.
        /// </summary>
        public void ShowMacro(Macro m) {
            // The tab is tied to its macro through Tag. Selecting it runs
            // tabControl_SelectedIndexChanged, which moves panelMain onto the new page.
            MouseTabPage tp = new MouseTabPage(m.Name);
            tp.Tag = m;
            tp.AutoScroll = true;
            tp.ImageIndex = 1;
            tabControl.TabPages.Add(tp);
            tabControl.SelectedTab = tp;
        }

        /// <summary>
        /// Only the first tab tagged with m is removed, and the project tab never is.
        /// </summary>
        public void CloseMacro(Macro m) {
            foreach (TabPage tp in tabControl.TabPages)
                if (tp.Tag == m && tp != tabControl.TabPages[0]) {
                    // When the tab being removed is shown, the tab to its left is selected first,
                    // so the panel and currentMacro move there before the page goes away.
                    if (tabControl.SelectedTab == tp)
                        tabControl.SelectedIndex = tabControl.TabPages.IndexOf(tp) - 1;
                    tabControl.TabPages.Remove(tp);
                    break;
                }
        }

        #endregion

        #region Projects

        /// <summary>
        /// Makes a new project for a device and shows it.
        /// </summary>
        public void NewProject(string name, string descr, string folder, Devices.deviceRow dr) {
            // The current project is closed and Common's tables are cleared before the device's
            // variable and calendar limits are set for the new project.
            closeProject();
            Common.ClearAll();
            Common.SetupMax(dr.vars, dr.calendar);
            project = new Project(name, descr, folder, dr, this);
            // folder is expected to end with a separator, since the name is appended directly.
            projectFile = folder + name + ".pmx";
            project.AddAllObjectsNewProj();
            showProject();
            // projectFile is already set, so the new project is written at once without a dialog.
            saveProject(false);
        }

        /// <summary>
        /// Reads a project file (a serialized SerializedProject) and shows it.
        /// </summary>
        public void OpenProject(string fileName) {
            // The file is read before the open project is closed, so a file that cannot be read
            // leaves the current project untouched; the exception goes to the caller.
            SerializedProject sp;
            using (FileStream fs = File.OpenRead(fileName))
                sp = (SerializedProject)new BinaryFormatter().Deserialize(fs);
            closeProject();
            Common.ClearAll();
            projectFile = fileName;
            // ProjectFolder is set before the Project is built and filled. The limits come from
            // the project itself, so SetupMax follows Deserialize.
            Project.ProjectFolder = folderOf(fileName);
            project = new Project(this);
            project.Deserialize(sp, null);
            Common.SetupMax(project.Vars, project.Calendar);
            project.AddAllObjects();
            showProject();
        }

        /// <summary>
        /// Writes the project to its file, or to a file chosen now when saveAs or not saved yet.
        /// </summary>
        public bool SaveProject(string fileName) {
            // The old folder is taken before ProjectFolder changes. An open HMI editor saves
            // first, so its files are in that old folder when they are copied.
            string old = Project.ProjectFolder;
            if (ctrlEditor != null && !ctrlEditor.IsDisposed)
                ctrlEditor.SaveAll();
            projectFile = fileName;
            Project.ProjectFolder = folderOf(fileName);
            Directory.CreateDirectory(Project.ProjectFolder);
            // Folders are compared as full paths, so two spellings of one folder move nothing. The
            // very first save, with no old folder, copies nothing.
            if (!string.IsNullOrEmpty(old) && Path.GetFullPath(old) != Path.GetFullPath(Project.ProjectFolder))
                moveProjectFiles(old);
            project.Serialize();
            // FileMode.Create replaces an existing file. Failures are thrown to saveProject; the
            // method itself only returns true.
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
                new BinaryFormatter().Serialize(fs, project.sproj);
            modified = false;
            updateTitle();
            return true;
        }

        /// <summary>
        /// Returns false when the dialog is cancelled or the write fails; a failure is shown in a
        /// message first.
        /// </summary>
        private bool saveProject(bool saveAs) {
            string fn = projectFile;
            if (saveAs || fn == null) {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "Privomex project (*.pmx)|*.pmx";
                sfd.FileName = project.Name + ".pmx";
                if (sfd.ShowDialog(this) != DialogResult.OK)
                    return false;
                fn = sfd.FileName;
            }
            try {
                return SaveProject(fn);
            } catch (Exception e) {
                MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        // The files kept beside the project file (HMI, BACnet objects, images) go with it to a
        // new folder; an open HMI editor, which writes to the old one, is closed.
        private void moveProjectFiles(string oldFolder) {
            // Only the files directly inside the old folder are copied, overwriting any with the
            // same name; .pmx files in any letter case are left behind.
            if (ctrlEditor != null && !ctrlEditor.IsDisposed)
                ctrlEditor.CloseAll();
            foreach (string f in Directory.GetFiles(oldFolder))
                if (!f.EndsWith(".pmx", StringComparison.OrdinalIgnoreCase))
                    File.Copy(f, Path.Combine(Project.ProjectFolder, Path.GetFileName(f)), true);
        }

        /// <summary>
        /// Teardown order: stop a running test, close the HMI editor, drop every tab but the
        /// project tab, dispose the project, then clear the tree, the undo history and the
        /// properties panel.
        /// </summary>
        private void closeProject() {
            if (Configuration.InTest)
                Test.Stop();
            if (ctrlEditor != null && !ctrlEditor.IsDisposed)
                ctrlEditor.CloseAll();
            while (tabControl.TabPages.Count > 1)
                tabControl.TabPages.RemoveAt(1);
            if (project != null)
                project.Dispose();
            project = null;
            currentMacro = null;
            blocks_tree.Nodes.Clear();
            undo.Clear();
            SetProperties(null, false);
        }

        /// <summary>
        /// The first tab holds the project and the shared panel; SetMode(Mode.Edit) at the end
        /// enables the menus and empties the properties panel.
        /// </summary>
        private void showProject() {
            currentMacro = project;
            tabPage.Tag = project;
            tabPage.Text = "PROJECT";
            tabPage.Controls.Add(panelMain);
            tabControl.Visible = true;
            groupBoxObjects.Visible = true;
            undo.Clear();
            modified = false;
            updatePanelSize();
            updateTitle();
            updateStatus();
            SetMode(Mode.Edit);
        }

        /// <summary>
        /// Keeps the final separator, so file names can be appended. For example, "C:\p\x.pmx"
        /// gives "C:\p\". A name without any separator gives "", because LastIndexOf returns -1.
        /// </summary>
        private static string folderOf(string fileName) {
            int i = Math.Max(fileName.LastIndexOf('\\'), fileName.LastIndexOf('/'));
            return fileName.Substring(0, i + 1);
        }

        /// <summary>
        /// For example, "libs/heat.xml" gives "heat". A dot at position 0 is kept, so ".xml" stays
        /// ".xml".
        /// </summary>
        private static string fileTitle(string path) {
            string n = path.Substring(Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/')) + 1);
            int dot = n.LastIndexOf('.');
            return dot > 0 ? n.Substring(0, dot) : n;
        }

        private void updateTitle() {
            Text = project == null ? "Privomex" : "Privomex - " + project.Name + (modified ? " *" : "");
        }

        // the memory used by a macro's blocks, with those inside its devices and macros
        private static int usedMem(Macro m) {
            int mem = 0;
            foreach (Object o in m.Objects)
                mem += (o.ObjType == ObjectType.Device || o.ObjType == ObjectType.Macro) && ((Macro)o).Objects.Count > 0
                    ? usedMem((Macro)o) : o.Mem;
            return mem;
        }

        /// <summary>
        /// Free memory is the device's memory minus what the blocks use; the other panels show
        /// "used/limit" for variables, calendar variables and trend logs.
        /// </summary>
        private void updateStatus() {
            if (project == null)
                return;
            statusBarPanelDevice.Text = project.DeviceName;
            statusBarPanelMem.Text = (project.Mem - usedMem(project)).ToString();
            statusBarPanelVars.Text = Common.CountRegisterIds() + "/" + project.Vars;
            statusBarPanelCal.Text = Common.CountRegisterRank() + "/" + project.Calendar;
            statusBarPanelTrendLog.Text = project.trendLogCount + "/" + project.TrendLog;
        }

        #endregion

        #region The diagram

        /// <summary>
        /// The inverse of the transform in panelMain_Paint, which draws at (model + pin width) *
        /// zoom. For example, at zoom 2 with a pin width of 20, pixel x 100 gives 100 / 2 - 20 =
        /// 30.
        /// </summary>
        private Point toModel(Point p) {
            return new Point((int)(p.X / zoom) - Configuration.SizeOfExpandedPin.X, (int)(p.Y / zoom));
        }

        /// <summary>
        /// The panel is at least the macro's expanded size, stretched to 100 units beyond the
        /// furthest object (plus two pin widths across), then scaled by zoom with one extra pixel.
        /// </summary>
        private void updatePanelSize() {
            if (currentMacro == null)
                return;
            int w = currentMacro.ExpandedRealWidth, h = currentMacro.ExpandedRealHeight;
            foreach (Object o in currentMacro.Objects) {
                w = Math.Max(w, o.RealLocation.X + o.Width + Configuration.SizeOfExpandedPin.X * 2 + 100);
                h = Math.Max(h, o.RealLocation.Y + o.Height + 100);
            }
            panelMain.Size = new Size((int)(w * zoom) + 1, (int)(h * zoom) + 1);
            panelMain.Invalidate();
        }

        /// <summary>
        /// The macro's own inputs and outputs are tested first. Then blocks are tested from the end
        /// of the list backwards, the same order objectAt uses.
        /// </summary>
        private IOPin pinAt(Macro m, Point p) {
            foreach (ArrayList side in new ArrayList[] { m.I_list, m.O_list })
                foreach (IOPin pin in side)
                    if (pin.ClientRectangle.Contains(p))
                        return pin;
            for (int i = m.Objects.Count - 1; i >= 0; i--) {
                Object o = (Object)m.Objects[i];
                if (o.ObjType == ObjectType.Variable) {
                    Variable v = (Variable)o;
                    // A variable's pins belong to its value rows, one input and one output each;
                    // when it is minimised only its first row is tested. continue skips the block
                    // pin test below for variables.
                    for (int r = 0; r < (v.isMinimalized ? 1 : v.Regs.Count); r++) {
                        VarValue vv = (VarValue)v.Regs[r];
                        foreach (IOPin pin in new IOPin[] { (IOPin)vv.I_list[0], (IOPin)vv.O_list[0] })
                            if (pin.ClientRectangle.Contains(p))
                                return pin;
                    }
                    continue;
                }
                foreach (ArrayList side in new ArrayList[] { o.I_list, o.O_list })
                    foreach (IOPin pin in side)
                        if (pin.ClientRectangle.Contains(p))
                            return pin;
            }
            return null;
        }

        /// <summary>
        /// Tests from the end of the list, so where blocks overlap the later one is found.
        /// </summary>
        private Object objectAt(Macro m, Point p) {
            for (int i = m.Objects.Count - 1; i >= 0; i--)
                if (((Object)m.Objects[i]).ClientRectangle.Contains(p))
                    return (Object)m.Objects[i];
            return null;
        }

        /// <summary>
        /// The isSelected test keeps an object from being added to SelectedList twice.
        /// </summary>
        private void select(Object o) {
            if (!o.isSelected) {
                o.SelectOn();
                currentMacro.SelectedList.Add(o);
            }
        }

        /// <summary>
        /// Places a block of the blocks tree (a library block, And, Or, Alarm or a variable) at a
        /// point of the diagram shown; returns it, or null when it can't be placed.
        /// </summary>
        public Object PlaceBlock(TreeNode node, Point p) {
            // Root nodes with images 7 and 8 are variable nodes: 7 makes a digital variable and 8
            // an analog one. Every other block comes through a TreeNodeCtrl.
            Macro m = currentMacro;
            Object o = null;
            if (node is TreeNodeCtrl) {
                TreeNodeCtrl tn = (TreeNodeCtrl)node;
                if (tn.GetObjectType() == ObjectType.Alarm)
                    o = new Alarm(Common.NextName("ALARM"), "Alarm", m);
                else
                    o = tn.GetObject(2, m);
            } else if (node.Parent == null && (node.ImageIndex == 7 || node.ImageIndex == 8)) {
                if (m != project) {
                    MessageBox.Show(this, "Variables can be placed in the project only.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }
                Variable v = new Variable(node.ImageIndex == 7 ? SubType.Digital : SubType.Analog, m);
                // Index -1 means the device has no free variable address.
                if (v.Index == -1) {
                    MessageBox.Show(this, "The device " + project.DeviceName + " has no more variables (" + project.Vars + ").",
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }
                o = v;
            }
            if (o == null)
                return null;
            // The new block becomes the only selection. A new variable also updates the HMI menu
            // and the BACnet objects.
            o.RealLocation = p;
            m.UnselectAll();
            m.AddObject(o, false);
            select(o);
            m.SetProperties();
            if (o.ObjType == ObjectType.Variable) {
                CtrlUpdate(false);
                BACnetUpdate();
            }
            updatePanelSize();
            return o;
        }

        private void panelMain_Paint(object sender, PaintEventArgs e) {
            if (currentMacro == null)
                return;
            Graphics g = e.Graphics;
            // Scale and then translate, with the default prepend order, so a model point x is
            // drawn at (x + pin width) * zoom; toModel undoes this.
            g.ScaleTransform(zoom, zoom);
            g.TranslateTransform(Configuration.SizeOfExpandedPin.X, 0);
            currentMacro.PaintContent(g);
            // During a pin drag a straight line follows the pointer unless it is over a different
            // pin for which Link.PaintEdit draws the connection.
            if (drag == DragMode.Pin) {
                IOPin target = pinAt(currentMacro, pinEnd);
                if (target == null || target == dragPin || !Link.PaintEdit(g, dragPin, target))
                    g.DrawLine(new Pen(Configuration.CurrentConnectionLineColor), dragPin.GlobalPoint, pinEnd);
            } else if (drag == DragMode.Area) {
                Pen p = new Pen(Configuration.SelectingFrameColor);
                p.DashStyle = DashStyle.Dash;
                g.DrawRectangle(p, area());
            }
        }

        /// <summary>
        /// Normalises the frame whatever way it was dragged. For example, start (50,40) and end
        /// (10,90) give left 10, top 40, right 50, bottom 90.
        /// </summary>
        private Rectangle area() {
            return Rectangle.FromLTRB(Math.Min(dragStart.X, pinEnd.X), Math.Min(dragStart.Y, pinEnd.Y),
                Math.Max(dragStart.X, pinEnd.X), Math.Max(dragStart.Y, pinEnd.Y));
        }

        /// <summary>
        /// A press is resolved in a fixed order: pins, then blocks, then connections within 4
        /// units, then empty space. The first match returns, and each case repaints.
        /// </summary>
        private void panelMain_MouseDown(object sender, MouseEventArgs e) {
            if (currentMacro == null)
                return;
            Macro m = currentMacro;
            Point p = toModel(e.Location);
            m.lastMovePosition = p;
            panelMain.Focus();
            bool ctrl = (ModifierKeys & Keys.Control) != 0;
            IOPin pin = pinAt(m, p);
            if (pin != null) {
                m.UnselectAll();
                m.SelectedIOPin = pin;
                pin.isSelected = true;
                m.SetProperties();
                // Any button selects a pin, but only the left button outside the test starts a new
                // connection.
                if (e.Button == MouseButtons.Left && !Configuration.InTest) {
                    drag = DragMode.Pin;
                    dragPin = pin;
                    pinEnd = p;
                }
                panelMain.Invalidate();
                return;
            }
            Object o = objectAt(m, p);
            if (o != null) {
                // A left click on one of a variable's buttons is handled by the variable and
                // selects nothing.
                if (e.Button == MouseButtons.Left && o.ObjType == ObjectType.Variable && ((Variable)o).ButtonSelected(p.X, p.Y)) {
                    ((Variable)o).ButtonClick(p.X, p.Y);
                    updatePanelSize();
                    return;
                }
                // Ctrl-click on a selected block deselects it. A plain click on an unselected
                // block makes it the only selection; Ctrl adds it.
                if (ctrl && o.isSelected) {
                    o.SelectOff();
                    m.SelectedList.Remove(o);
                } else {
                    if (!ctrl && !o.isSelected)
                        m.UnselectAll();
                    select(o);
                }
                VarValue vv = o.ObjType == ObjectType.Variable ? ((Variable)o).SelectedValue(p.X, p.Y) : null;
                // A value row's properties are shown only for a single selection and for a click
                // more than 15 units below the block's top; otherwise the macro shows its own
                // selection. toModel leaves Y unshifted, so e.Y / zoom equals p.Y.
                if (vv != null && m.SelectedList.Count == 1 && e.Y / zoom > o.RealLocation.Y + 15)
                    SetProperties(vv, false);
                else
                    m.SetProperties();
                if (e.Button == MouseButtons.Left) {
                    drag = DragMode.Objects;
                    dragStart = p;
                    moved = false;
                }
                panelMain.Invalidate();
                return;
            }
            foreach (Link l in m.ConnectionsList)
                if (l.IsSelected(p.X, p.Y, 4)) {
                    if (e.Button == MouseButtons.Left) {
                        drag = DragMode.Segment;
                        dragLink = l;
                    }
                    panelMain.Invalidate();
                    return;
                }
            // A press on empty space without Ctrl clears the selection; with Ctrl the frame adds
            // to it.
            if (!ctrl)
                m.UnselectAll();
            m.SetProperties();
            if (e.Button == MouseButtons.Left) {
                drag = DragMode.Area;
                dragStart = pinEnd = p;
            }
            panelMain.Invalidate();
        }

        /// <summary>
        /// The position panel shows model coordinates on every move, even without a drag.
        /// </summary>
        private void panelMain_MouseMove(object sender, MouseEventArgs e) {
            if (currentMacro == null)
                return;
            Point p = toModel(e.Location);
            currentMacro.lastMovePosition = p;
            statusBarPanelPos.Text = p.X + "," + p.Y;
            switch (drag) {
                case DragMode.Objects:
                    // A zero step is ignored. With collision detection on, a step that would
                    // collide is refused whole and dragStart stays put, so the next event measures
                    // from the same point.
                    int dx = p.X - dragStart.X, dy = p.Y - dragStart.Y;
                    if (dx == 0 && dy == 0 || Configuration.CollisionDetection && collides(dx, dy))
                        return;
                    foreach (Object o in currentMacro.SelectedList)
                        o.RealLocation = new Point(o.RealLocation.X + dx, o.RealLocation.Y + dy);
                    // Only connections with an end on a moved block are recalculated.
                    foreach (Link l in currentMacro.ConnectionsList)
                        if (movedWith(l.from) || movedWith(l.to))
                            l.Update();
                    dragStart = p;
                    moved = true;
                    break;
                case DragMode.Pin:
                case DragMode.Area:
                    pinEnd = p;
                    break;
                case DragMode.Segment:
                    // Link.Move returns the cursor to show for the segment being dragged.
                    panelMain.Cursor = dragLink.Move(p.X, p.Y);
                    moved = true;
                    break;
                default:
                    return;
            }
            panelMain.Invalidate();
        }

        // whether moving the selection by dx, dy puts an object onto one it is not on already
        private bool collides(int dx, int dy) {
            foreach (Object o in currentMacro.SelectedList) {
                Rectangle r = o.ClientRectangle;
                r.Offset(dx, dy);
                foreach (Object q in currentMacro.Objects)
                    if (!q.isSelected && r.IntersectsWith(q.ClientRectangle) && !o.ClientRectangle.IntersectsWith(q.ClientRectangle))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// A value-row pin moves with its variable, so the variable's selection decides.
        /// </summary>
        private bool movedWith(IOPin pin) {
            Object o = pin.ParentObject;
            if (o.ObjType == ObjectType.VarValue)
                o = ((VarValue)o).ParentReg;
            return o.isSelected && currentMacro.SelectedList.Contains(o);
        }

        private void panelMain_MouseUp(object sender, MouseEventArgs e) {
            if (currentMacro == null)
                return;
            Macro m = currentMacro;
            Point p = toModel(e.Location);
            switch (drag) {
                // A connection is made only on a different pin that Common.CheckConnection
                // accepts; the macro gives its priority, undo records it and it becomes the only
                // selection.
                case DragMode.Pin:
                    IOPin target = pinAt(m, p);
                    if (target != null && target != dragPin && Common.CheckConnection(dragPin, target)) {
                        Link l = new Link(dragPin, target, m, m.GetPriority(dragPin, target));
                        l.Update();
                        m.ConnectionsList.Add(l);
                        undo.Insert(m, l);
                        m.UnselectAll();
                        m.SelectedConnection.Add(l);
                        l.SelectOn();
                        m.SetProperties();
                    }
                    break;
                case DragMode.Area:
                    // Area selection takes blocks that touch the frame, not only those inside it,
                    // and adds them to the blocks already selected.
                    Rectangle r = area();
                    foreach (Object o in m.Objects)
                        if (r.IntersectsWith(o.ClientRectangle))
                            select(o);
                    m.SetProperties();
                    break;
                case DragMode.Objects:
                case DragMode.Segment:
                    if (moved) {
                        ProjectModify();
                        updatePanelSize();
                    }
                    break;
            }
            drag = DragMode.None;
            panelMain.Cursor = Cursors.Default;
            panelMain.Invalidate();
        }

        private void panelMain_MouseDoubleClick(object sender, MouseEventArgs e) {
            if (currentMacro == null)
                return;
            Object o = objectAt(currentMacro, toModel(e.Location));
            // Only a device or macro with inner blocks opens; a double-click on a variable puts
            // the cursor into its name.
            if (o != null && (o.ObjType == ObjectType.Device || o.ObjType == ObjectType.Macro) && ((Macro)o).Objects.Count > 0)
                ((Macro)o).ExpandMacro();
            else if (o != null && o.ObjType == ObjectType.Variable)
                SetProperties(o, true);
        }

        private void panelMain_MouseWheel(object sender, MouseEventArgs e) {
            bool ctrl = (ModifierKeys & Keys.Control) != 0;
            // The wheel zooms through zoomSet when zoom-on-scroll is set or Ctrl is held;
            // zoomSet_ValueChanged then applies the new value.
            if (Configuration.ZoomOnScroll || ctrl)
                zoomSet.GenerateOnMouseWheel(e);
        }

        private void panelMain_DragEnter(object sender, DragEventArgs e) {
            // "PrivoMexBlock" is the format blocks_tree_ItemDrag puts on the data. No drop is
            // accepted during the test.
            e.Effect = e.Data.GetDataPresent("PrivoMexBlock") && !Configuration.InTest ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Drop coordinates are screen coordinates, so they are turned into panel coordinates and
        /// then into model coordinates.
        /// </summary>
        private void panelMain_DragDrop(object sender, DragEventArgs e) {
            TreeNode node = e.Data.GetData("PrivoMexBlock") as TreeNode;
            if (node != null)
                PlaceBlock(node, toModel(panelMain.PointToClient(new Point(e.X, e.Y))));
        }

        private void zoomSet_ValueChanged(object sender, EventArgs e) {
            // The box holds a percentage; for example, 50 gives 0.5.
            zoom = (float)zoomSet.Value / 100f;
            updatePanelSize();
        }

        /// <summary>
        /// A tab without a macro in its Tag is ignored.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e) {
            TabPage tp = tabControl.SelectedTab;
            if (tp == null || tp.Tag == null)
                return;
            // Only the chain of tabs up to the one shown stays expanded.
            for (int i = tabControl.TabPages.Count - 1; i > tabControl.SelectedIndex; i--)
                ((Macro)tabControl.TabPages[i].Tag).CollapseMacro(true);
            // The shared panel moves to the selected page, and the properties panel is cleared
            // because the old selection belongs to another macro.
            tabPage = (MouseTabPage)tp;
            tp.Controls.Add(panelMain);
            currentMacro = (Macro)tp.Tag;
            SetProperties(null, false);
            updatePanelSize();
        }

        /// <summary>
        /// The mode text is drawn in bold: green during the test and black otherwise, but red in
        /// Offline mode whatever the test state.
        /// </summary>
        private void statusBar_DrawItem(object sender, StatusBarDrawItemEventArgs sbdevent) {
            Color c = Configuration.InTest ? Color.Green : Color.Black;
            if (statusBarPanelMode.Text == Mode.Offline.ToString())
                c = Color.Red;
            sbdevent.Graphics.DrawString(statusBarPanelMode.Text, new Font(statusBar.Font, FontStyle.Bold), new SolidBrush(c), sbdevent.Bounds.X + 2, sbdevent.Bounds.Y + 2);
        }

        #endregion

        #region File menu

        /// <summary>
        /// Save and Save As need an open project.
        /// </summary>
        private void menuItemFile_Popup(object sender, EventArgs e) {
            menuItemSave.Enabled = menuItemSaveAs.Enabled = project != null;
        }

        // A changed project is offered for saving first, as on closing; false when that is cancelled.
        private bool changesSettled() {
            if (project == null || !modified)
                return true;
            CancelEventArgs c = new CancelEventArgs();
            MainForm_Closing(this, c);
            return !c.Cancel;
        }

        /// <summary>
        /// NewProjectForm reads the device list when it is built, which is why its exception is
        /// reported as that file.
        /// </summary>
        private void menuItemNew_Click(object sender, EventArgs e) {
            if (!changesSettled())
                return;
            NewProjectForm f;
            try {
                f = new NewProjectForm();
            } catch (Exception ex) {
                MessageBox.Show(this, ex.Message + "\r\nCan't read devices\\Devices.xml.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (f.ShowDialog(this) == DialogResult.OK) {
                try {
                    NewProject(f.ProjectName, f.Description, f.Folder, f.Device);
                } catch (Exception ex) {
                    MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            f.Dispose();
        }

        /// <summary>
        /// An open failure is shown with the file name; OpenProject has by then left the current
        /// project untouched.
        /// </summary>
        private void menuItemOpen_Click(object sender, EventArgs e) {
            if (!changesSettled())
                return;
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Privomex project (*.pmx)|*.pmx";
            if (ofd.ShowDialog(this) != DialogResult.OK)
                return;
            try {
                OpenProject(ofd.FileName);
            } catch (Exception ex) {
                MessageBox.Show(this, ex.Message + "\r\nCan't open " + ofd.FileName, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void menuItemSave_Click(object sender, EventArgs e) {
            if (project != null)
                saveProject(false);
        }

        private void menuItemSaveAs_Click(object sender, EventArgs e) {
            if (project != null)
                saveProject(true);
        }

        private void menuItemExit_Click(object sender, EventArgs e) {
            Close();
        }

        #endregion

        #region Edit menu

        /// <summary>
        /// A selected pin counts too, so Delete can remove a single pin.
        /// </summary>
        private bool hasSelection() {
            return currentMacro != null && (currentMacro.SelectedList.Count > 0 || currentMacro.SelectedConnection.Count > 0 || currentMacro.SelectedIOPin != null);
        }

        private void menuItemEdit_Popup(object sender, EventArgs e) {
            bool p = currentMacro != null;
            menuItemUndo.Enabled = p && undo.IsUndo();
            menuItemRedo.Enabled = p && undo.IsRedo();
            menuItemCut.Enabled = menuItemCopy.Enabled = p && currentMacro.SelectedList.Count > 0;
            menuItemDelete.Enabled = hasSelection();
            // Paste needs data of the "Privomex" format on the system clipboard.
            menuItemPaste.Enabled = p && Clipboard.ContainsData("Privomex");
            menuItemSelectAll.Enabled = menuItemFind.Enabled = menuItemSource.Enabled = p;
            menuItemColDetect.Checked = Configuration.CollisionDetection;
            menuItemZoomOnScroll.Checked = Configuration.ZoomOnScroll;
            menuItemZoomOnCtrlScroll.Checked = !Configuration.ZoomOnScroll;
            menuItemUnlockFBDedit.Checked = Configuration.CodeEditEnable;
        }

        /// <summary>
        /// Shared tail of the editing commands: refresh the properties, the panel size and the
        /// status counts.
        /// </summary>
        private void afterEdit() {
            currentMacro.SetProperties();
            updatePanelSize();
            updateStatus();
        }

        private void menuItemUndo_Click(object sender, EventArgs e) {
            if (currentMacro == null)
                return;
            undo.UndoLastOperation();
            afterEdit();
        }

        private void menuItemRedo_Click(object sender, EventArgs e) {
            if (currentMacro == null)
                return;
            undo.RedoLastOperation();
            afterEdit();
        }

        /// <summary>
        /// The selection is copied before Delete removes it.
        /// </summary>
        private void menuItemCut_Click(object sender, EventArgs e) {
            if (currentMacro == null || currentMacro.SelectedList.Count == 0)
                return;
            clipboard.Copy(currentMacro.SelectedList);
            currentMacro.Delete();
            afterEdit();
        }

        private void menuItemCopy_Click(object sender, EventArgs e) {
            if (currentMacro != null && currentMacro.SelectedList.Count > 0)
                clipboard.Copy(currentMacro.SelectedList);
        }

        private void menuItemPaste_Click(object sender, EventArgs e) {
            if (currentMacro == null)
                return;
            // The pasted blocks become the new selection.
            currentMacro.UnselectAll();
            // Paste records each object and connection for undo itself.
            foreach (Object o in clipboard.Paste(currentMacro))
                select(o);
            afterEdit();
        }

        private void menuItemDelete_Click(object sender, EventArgs e) {
            if (hasSelection()) {
                currentMacro.Delete();
                afterEdit();
            }
        }

        private void menuItemSelectAll_Click(object sender, EventArgs e) {
            if (currentMacro == null)
                return;
            currentMacro.UnselectAll();
            foreach (Object o in currentMacro.Objects)
                select(o);
            currentMacro.SetProperties();
            panelMain.Invalidate();
        }

        /// <summary>
        /// Selects the objects whose name or description holds the text asked for, as the
        /// search settings say.
        /// </summary>
        private void menuItemFind_Click(object sender, EventArgs e) {
            // Searches only the blocks directly in the macro shown, not those inside its devices
            // or macros.
            if (currentMacro == null)
                return;
            string s = InputBox(this, "Find", "Name or description:", Configuration.LastSearching);
            // Cancel returns null and an empty text is ignored; neither changes the remembered
            // search.
            if (s == null || s == "")
                return;
            Configuration.LastSearching = s;
            // Match case selects ordinal comparison; otherwise the search ignores case.
            StringComparison sc = Configuration.MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            currentMacro.UnselectAll();
            foreach (Object o in currentMacro.Objects)
                if ((Configuration.SearchNames && o.Name != null && o.Name.IndexOf(s, sc) >= 0)
                    || (Configuration.SearchDescriptions && o.Description != null && o.Description.IndexOf(s, sc) >= 0))
                    select(o);
            currentMacro.SetProperties();
            panelMain.Invalidate();
            if (currentMacro.SelectedList.Count == 0)
                MessageBox.Show(this, "\"" + s + "\" was not found.", "Find", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void menuItemColDetect_Click(object sender, EventArgs e) {
            Configuration.CollisionDetection = !Configuration.CollisionDetection;
        }

        private void menuItemZoomOnScroll_Click(object sender, EventArgs e) {
            Configuration.ZoomOnScroll = true;
        }

        private void menuItemZoomOnCtrlScroll_Click(object sender, EventArgs e) {
            Configuration.ZoomOnScroll = false;
        }

        /// <summary>
        /// Shows the C source of the selected library block or macro; it can be changed while
        /// code editing is unlocked.
        /// </summary>
        private void menuItemSource_Click(object sender, EventArgs e) {
            // Works only for a single selected block of the Basic type.
            if (currentMacro == null || currentMacro.SelectedList.Count != 1 || !(currentMacro.SelectedList[0] is Basic))
                return;
            Basic b = (Basic)currentMacro.SelectedList[0];
            string src;
            // the source made from a macro's own diagram can only be read
            bool made = (b.ObjType == ObjectType.Macro || b.ObjType == ObjectType.Device) && ((Macro)b).Objects.Count > 0;
            // An Alarm's code is Alarm's own. A non-empty device or macro has source generated
            // from its diagram, named after it with spaces turned into underscores. Anything else
            // has its stored library source, and null shows nothing.
            if (b.ObjType == ObjectType.Alarm)
                src = Alarm.GetSourceCode();
            else if (made)
                src = Compiler.ParseProject(b.Name.Replace(' ', '_'), null, (Macro)b);
            else
                src = project.GetSourceCode(b.Id);
            if (src == null)
                return;
            Form f = new Form();
            f.Text = "Source code - " + b.Name;
            f.ClientSize = new Size(640, 480);
            f.StartPosition = FormStartPosition.CenterParent;
            RichTextBox t = new RichTextBox();
            t.Dock = DockStyle.Fill;
            t.Font = new Font(FontFamily.GenericMonospace, 9);
            t.Text = src;
            // Editable only with code editing unlocked, for stored source, and for a block of type
            // Basic or Macro; an Alarm's or Device's code is always read-only.
            t.ReadOnly = !Configuration.CodeEditEnable || made || b.ObjType != ObjectType.Basic && b.ObjType != ObjectType.Macro;
            // colours set before the box has its window are lost under Mono
            f.Shown += delegate { new SyntaxHighlighter().highlight(ref t); };
            f.Controls.Add(t);
            f.ShowDialog(this);
            // Only edited text from an editable box is stored back.
            if (!t.ReadOnly && t.Text != src)
                project.SetSourceCode(b.Id, t.Text);
            f.Dispose();
        }

        private void menuItemUnlockFBDedit_Click(object sender, EventArgs e) {
            Configuration.CodeEditEnable = !Configuration.CodeEditEnable;
        }

        #endregion

        #region View menu

        private void menuItemView_Popup(object sender, EventArgs e) {
            menuItemConPrior.Checked = Configuration.ShowConnectionPriority;
        }

        private void menuItemConPrior_Click(object sender, EventArgs e) {
            Configuration.ShowConnectionPriority = !Configuration.ShowConnectionPriority;
            panelMain.Invalidate();
        }

        /// <summary>
        /// The editor's switches, saved in Privomex.cnf.
        /// </summary>
        private void menuItemSettings_Click(object sender, EventArgs e) {
            // The diagram is repainted after OK, so changed colours or switches take effect.
            SettingsForm f = new SettingsForm();
            if (f.ShowDialog(this) == DialogResult.OK)
                panelMain.Invalidate();
            f.Dispose();
        }

        #endregion

        #region Commands menu

        /// <summary>
        /// Returns the single selected block when its type is one of types, otherwise null; two or
        /// more selected blocks always give null.
        /// </summary>
        private Object selectedOne(params ObjectType[] types) {
            if (currentMacro == null || currentMacro.SelectedList.Count != 1)
                return null;
            Object o = (Object)currentMacro.SelectedList[0];
            return Array.IndexOf(types, o.ObjType) >= 0 ? o : null;
        }

        /// <summary>
        /// The main menu and the panel's context menu share these states, and both Popups call this
        /// method.
        /// </summary>
        private void menuItemCommands_Popup(object sender, EventArgs e) {
            bool p = currentMacro != null && !Configuration.InTest;
            menuItemCreate.Enabled = cmenuItemCreate.Enabled = p;
            menuItemConvert.Enabled = cmenuItemConvert.Enabled = menuItemConvertToMacro.Enabled = cmenuItemConvertToMacro.Enabled =
                p && currentMacro.SelectedList.Count > 0;
            // Unconvert and Add to library both need exactly one selected device.
            menuItemUnconvert.Enabled = cmenuItemUnconvert.Enabled = menuItemAddToLib.Enabled = cmenuItemAddToLib.Enabled =
                selectedOne(ObjectType.Device) != null;
            // Breaking a macro needs a single selected macro that has inner blocks.
            menuItemBreakMacro.Enabled = cmenuItemBreakMacro.Enabled = selectedOne(ObjectType.Macro) != null
                && ((Macro)selectedOne(ObjectType.Macro)).Objects.Count > 0;
            menuItemCopyDescr.Enabled = menuItemOptimalizeConnPrior.Enabled = p;
        }

        /// <summary>
        /// Create and Convert call the same constructor; Create clears the selection first, Convert
        /// requires a selection.
        /// </summary>
        private void menuItemCreate_Click(object sender, EventArgs e) {
            if (currentMacro == null)
                return;
            currentMacro.UnselectAll();
            new Macro(Common.NextName("Device"), "Device", currentMacro, this);
            afterEdit();
        }

        /// <summary>
        /// Returns the new device, or null when nothing is selected.
        /// </summary>
        private Macro convert() {
            if (currentMacro == null || currentMacro.SelectedList.Count == 0)
                return null;
            Macro d = new Macro(Common.NextName("Device"), "Device", currentMacro, this);
            afterEdit();
            return d;
        }

        private void menuItemConvert_Click(object sender, EventArgs e) {
            convert();
        }

        private void menuItemUnconvert_Click(object sender, EventArgs e) {
            Macro d = (Macro)selectedOne(ObjectType.Device);
            if (d != null) {
                d.BreakDevice();
                afterEdit();
            }
        }

        /// <summary>
        /// A converted selection becomes a macro by taking the next "Macro" name and the Macro
        /// type.
        /// </summary>
        private void menuItemConvertToMacro_Click(object sender, EventArgs e) {
            Macro d = convert();
            if (d == null)
                return;
            d.Rename(Common.NextName("Macro"));
            d.ObjType = ObjectType.Macro;
        }

        private void menuItemBreakMacro_Click(object sender, EventArgs e) {
            Macro d = (Macro)selectedOne(ObjectType.Macro);
            if (d != null && d.Objects.Count > 0) {
                d.BreakDevice();
                afterEdit();
            }
        }

        /// <summary>
        /// Writes the selected device as a macro into the project's library chosen in the blocks
        /// tree, or into a new one, and shows it there.
        /// </summary>
        private void menuItemAddToLib_Click(object sender, EventArgs e) {
            // The target library is the selected root node, or the library of a selected item.
            Macro d = (Macro)selectedOne(ObjectType.Device);
            if (d == null)
                return;
            TreeNode n = blocks_tree.SelectedNode;
            if (n != null && n.Parent != null)
                n = n.Parent;
            // When that is not a project library, a new one is made through the New library
            // dialog; an unchanged node count means the dialog was cancelled. The new node was
            // appended, so it is at index c.
            if (!isUserLibrary(n)) {
                int c = blocks_tree.Nodes.Count;
                menuItemNewLib_Click(sender, e);
                if (blocks_tree.Nodes.Count == c)
                    return;
                n = blocks_tree.Nodes[c];
            }
            ObjectsLibrary.MacroRow mr;
            try {
                // The number passed is the library's position among the project's own libraries.
                // For example, node 8 gives library index 3; with 4 libraries of which 1 is the
                // project's own, 3 - 4 + 1 = 0.
                mr = (ObjectsLibrary.MacroRow)project.AddToLibrary(d, libraryIndex(n) - project.Libraries.Count + project.LibrariesPaths.Count);
            } catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            n.Nodes.Add(new TreeNodeCtrl(mr, ObjectType.Macro));
            n.Expand();
            ProjectModify();
        }

        /// <summary>
        /// Gives each input or output of the project the description of the block pin it is
        /// wired to.
        /// </summary>
        private void menuItemCopyDescr_Click(object sender, EventArgs e) {
            // Only the project's own inputs and outputs are visited, not the pins inside devices.
            if (project == null)
                return;
            foreach (ArrayList side in new ArrayList[] { project.I_list, project.O_list })
                foreach (IOPin p in side)
                    foreach (Link l in p.ConnectionList) {
                        // The description is taken from the connection's other end. With several
                        // connections, the last one with a non-empty description wins.
                        IOPin other = l.from == p ? l.to : l.from;
                        if (other.Description != null && other.Description != "")
                            p.Description = other.Description;
                    }
            ProjectModify();
            panelMain.Invalidate();
        }

        /// <summary>
        /// Numbers the connections from 1 in the order their targets stand from left to right.
        /// </summary>
        private void menuItemOptimalizeConnPrior_Click(object sender, EventArgs e) {
            // For example, connections ending at (100,50), (40,80) and (40,20) get 3, 2 and 1.
            if (currentMacro == null)
                return;
            ArrayList links = new ArrayList(currentMacro.ConnectionsList);
            links.Sort(new LinkOrder());
            for (int i = 0; i < links.Count; i++)
                ((Link)links[i]).Priority = i + 1;
            ProjectModify();
            panelMain.Invalidate();
        }

        private class LinkOrder : IComparer {
            public int Compare(object x, object y) {
                // Order by the target pin's x, then its y.
                Point a = ((Link)x).to.GlobalPoint, b = ((Link)y).to.GlobalPoint;
                return a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y);
            }
        }

        /// <summary>
        /// The context menu enables Cut, Copy, Paste and Delete from the same state as the Edit
        /// menu; Source is offered for one selected block of a type it can show.
        /// </summary>
        private void panelContextMenu_Popup(object sender, EventArgs e) {
            menuItemCommands_Popup(sender, e);
            bool p = currentMacro != null;
            cmenuItemCut.Enabled = cmenuItemCopy.Enabled = p && currentMacro.SelectedList.Count > 0;
            cmenuItemPaste.Enabled = p && Clipboard.ContainsData("Privomex");
            cmenuItemDelete.Enabled = hasSelection();
            cmenuItemSource.Enabled = selectedOne(ObjectType.Basic, ObjectType.Macro, ObjectType.Device, ObjectType.Alarm) != null;
        }

        #endregion

        #region Project menu

        /// <summary>
        /// Communication settings and the three switches stay usable without a project or during
        /// the test; every other Project item needs a project and no running test.
        /// </summary>
        private void menuItemProject_Popup(object sender, EventArgs e) {
            bool p = project != null && !Configuration.InTest;
            foreach (MenuItem mi in menuItemProject.MenuItems)
                mi.Enabled = p || mi == menuItemComSet || mi == menuItemCMDCompilation || mi == menuItemCodeOpt || mi == menuItemRestore;
            menuItemCMDCompilation.Checked = Configuration.CMDcompilation;
            menuItemCodeOpt.Checked = Configuration.CodeOptimalization;
            menuItemRestore.Checked = Configuration.Restore;
        }

        /// <summary>
        /// Writes into the project folder the files the uploader sends: the program (its C
        /// source, project.c, made into project.bin by the controller's compiler), the variables'
        /// default values, the alarm names, the HMI's variable descriptions and menu, the BACnet
        /// objects, the project information and the application's version name.
        /// </summary>
        private bool compile() {
            // Compile mode is shown for the whole run, and the finally block returns to Edit even
            // when a step fails.
            if (project == null)
                return false;
            SetMode(Mode.Compile);
            try {
                string f = Project.ProjectFolder;
                // The alarm names are cleared before they are collected again, so names from an
                // earlier compile do not remain.
                Common.AlarmsNames.Clear();
                Compiler.CollectAlarms(project);
                File.WriteAllText(f + "project.c", Compiler.ProjectSource(project));
                Alarm.WriteAlarms(f + "alarms.bin");
                Compiler.WriteDefaultValues(project.GetRegisters(), f + "regsdefvals.bin");
                // A project without its own CtrlConf.xml gets a copy of the program's template.
                // The file is then updated from the variables before WriteHMI reads it.
                if (!File.Exists(f + "CtrlConf.xml"))
                    File.Copy(Configuration.Path + "CtrlConf.xml", f + "CtrlConf.xml");
                CtrlUpdate(true);
                Compiler.WriteHMI(f + "CtrlConf.xml", f + "regsdescr.bin", f + "menuctrl.bin");
                // BACnet data is written only when the project has BACnet objects.
                if (File.Exists(f + "BACnetConf.xml"))
                    BACnetVars.WriteVariables(f + "BACnetConf.xml", f + "bacnetconf.bin");
                project.WriteInfo(f + "project.inf");
                // Without Set Application Info the application is named after the project.
                if (!File.Exists(f + "version.hex"))
                    VersionForm.Write(f + "version.hex", project.Name);
                buildImage(f);
                return true;
            } catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "Compile", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            } finally {
                SetMode(Mode.Edit);
            }
        }

        // the program's folder (Configuration.Path without its closing backslash)
        private static string programFolder {
            // Path.GetDirectoryName gives the folder without a closing separator, so callers join
            // names with Path.Combine.
            get { return Path.GetDirectoryName(typeof(MainForm).Assembly.Location); }
        }

        /// <summary>
        /// Runs the controller's C compiler on project.c, giving project.bin, with optimization
        /// when Code optimalization is on; with CMD compilation it is run through the command
        /// interpreter. Its messages are shown when it fails.
        /// </summary>
        private void buildImage(string f) {
            // The old outputs are deleted first, so any project.bin found afterwards comes from
            // this run.
            File.Delete(f + "project.bin");
            File.Delete(f + "project.hex");
            string exe = Path.Combine(programFolder, "CtrlCompiler.exe");
            // For example: -O2 -o "C:\p\project.bin" "C:\p\project.c".
            string args = (Configuration.CodeOptimalization ? "-O2" : "-O0") + " -o \"" + f + "project.bin\" \"" + f + "project.c\"";
            ProcessStartInfo psi;
            // Without CMD compilation the compiler starts directly. With it, /bin/sh runs it
            // through mono on Unix, and cmd.exe /c runs it elsewhere, with the whole command line
            // in one more pair of quotes.
            if (!Configuration.CMDcompilation)
                psi = new ProcessStartInfo(exe, args);
            else if (Environment.OSVersion.Platform == PlatformID.Unix)
                psi = new ProcessStartInfo("/bin/sh", "-c 'mono \"" + exe + "\" " + args + "'");
            else
                psi = new ProcessStartInfo("cmd.exe", "/c \"\"" + exe + "\" " + args + "\"");
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            using (Process p = Process.Start(psi)) {
                // Error output comes before normal output in the message. A non-zero exit code or
                // a missing project.bin both count as failure.
                string output = p.StandardError.ReadToEnd() + p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0 || !File.Exists(f + "project.bin"))
                    throw new Exception("Compilation failed.\n" + output);
            }
        }

        /// <summary>
        /// wait keeps the editor blocked until the tool exits; only Communication settings uses it.
        /// </summary>
        private void startTool(string exe, string args, bool wait) {
            string path = Path.Combine(programFolder, exe);
            if (!File.Exists(path)) {
                MessageBox.Show(this, exe + " is not in " + programFolder, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            try {
                Process p = Process.Start(path, args);
                if (wait)
                    p.WaitForExit();
            } catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // ApplicationUploader takes the project folder, then "1" for variables and HMI only, then
        // "1" to restore the variables after the upload. The folder goes without its closing
        // backslash, which would escape the quote after it; ApplicationUploader adds it again.
        private void upload(bool hmiOnly) {
            if (project == null)
                return;
            // For example, the folder "C:\p\" with Restore on gives "C:\p" 0 1.
            startTool("ApplicationUploader.exe", "\"" + Project.ProjectFolder.TrimEnd('\\', '/') + "\" " + (hmiOnly ? "1" : "0") + " " + (Configuration.Restore ? "1" : "0"), false);
        }

        private void menuItemDoItAll_Click(object sender, EventArgs e) {
            // Uploads only after a successful compile.
            if (compile())
                upload(false);
        }

        private void menuItemCompile_Click(object sender, EventArgs e) {
            compile();
        }

        private void menuItemCMDCompilation_Click(object sender, EventArgs e) {
            Configuration.CMDcompilation = !Configuration.CMDcompilation;
        }

        private void menuItemCodeOpt_Click(object sender, EventArgs e) {
            Configuration.CodeOptimalization = !Configuration.CodeOptimalization;
        }

        private void menuItemDeploy_Click(object sender, EventArgs e) {
            upload(false);
        }

        private void menuItemDeploySettings_Click(object sender, EventArgs e) {
            upload(true);
        }

        // Whether the uploads keep the variables' values: ApplicationUploader reads them before and
        // writes them back after the upload.
        private void menuItemRestore_Click(object sender, EventArgs e) {
            Configuration.Restore = !Configuration.Restore;
        }

        private void menuItemSoftInfo_Click(object sender, EventArgs e) {
            if (project == null)
                return;
            // Edits the version file that compile would otherwise create with the project's name.
            VersionForm f = new VersionForm(Project.ProjectFolder + "version.hex", project.Name);
            f.ShowDialog(this);
            f.Dispose();
        }

        private void menuItemComSet_Click(object sender, EventArgs e) {
            startTool("CommunicationSettings.exe", "", true);
        }

        #endregion

        #region Tools menu

        private void menuItemTools_Popup(object sender, EventArgs e) {
            bool p = project != null;
            // The HMI editor, BACnet objects and virtual controller need a project and no running
            // test; the log only needs a project.
            menuItemCtrlEditor.Enabled = menuItemVarsEditor.Enabled = menuItemVirtualCtrl.Enabled = p && !Configuration.InTest;
            menuItemStartInTargetTest.Enabled = p && !Configuration.InTest;
            menuItemStopInTargetTest.Enabled = Configuration.InTest;
            menuItemOpenTestLog.Enabled = p;
            menuItemEmulateIO.Checked = Configuration.EmulateIO;
        }

        private void menuItemCtrlEditor_Click(object sender, EventArgs e) {
            if (project == null)
                return;
            // An open editor is reused and brought to the front instead of a second one being
            // made.
            if (ctrlEditor == null || ctrlEditor.IsDisposed)
                ctrlEditor = new CtrlEditorForm(Project.ProjectFolder + "CtrlConf.xml", Project.ProjectFolder + "MainPages.xml", this);
            ctrlEditor.Show();
            ctrlEditor.BringToFront();
        }

        /// <summary>
        /// The project's BACnet objects (BACnetConf.xml); OK writes them and their binary form.
        /// </summary>
        private void menuItemVarsEditor_Click(object sender, EventArgs e) {
            if (project == null)
                return;
            // The editor gets the folder and the current variables.
            BACnetObjectsForm f = new BACnetObjectsForm(Project.ProjectFolder, GetRegistersList());
            f.ShowDialog(this);
            f.Dispose();
        }

        private void menuItemBACnetInt_Click(object sender, EventArgs e) {
            startTool("BACnetIntegrator.exe", "", false);
        }

        /// <summary>
        /// The project's HMI as the device shows it: the menu on its two-line display and the
        /// main pages.
        /// </summary>
        private void menuItemVirtualCtrl_Click(object sender, EventArgs e) {
            if (project == null)
                return;
            // The project's HMI file is used when it exists, otherwise the program's template.
            // Main pages are drawn only when the project has MainPages.xml.
            string fn = Project.ProjectFolder + "CtrlConf.xml";
            CtrlConf conf = new CtrlConf();
            conf.ReadXml(File.Exists(fn) ? fn : Configuration.Path + "CtrlConf.xml");
            ArrayList regs = GetRegistersList();
            Bitmap[] pages = null;
            if (File.Exists(Project.ProjectFolder + "MainPages.xml"))
                pages = MainPagesEditorForm.DrawPages(Project.ProjectFolder + "MainPages.xml", conf.MenuItem, conf.Register, regs, conf.Languages);
            VirtualHMIForm f = new VirtualHMIForm(conf, regs, project.Hmi == 2 ? 8 : 16, pages);
            f.ShowDialog(this);
            f.Dispose();
        }

        private void menuItemModbus_Click(object sender, EventArgs e) {
            startTool("ModBusVC.exe", "", false);
        }

        private void menuItemMacronavigator_Click(object sender, EventArgs e) {
            startTool("MacroNavigator.exe", "", false);
        }

        private void menuItemStartInTargetTest_Click(object sender, EventArgs e) {
            if (project == null || Configuration.InTest)
                return;
            try {
                // The communication settings are read from the program folder before starting; a
                // failure stops here with a message.
                global::Communication.Configuration.readConfiguration(Path.Combine(programFolder, "Communication.cnf"));
            } catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The log is opened before Test.Start, so testLog is already set when it is passed.
            if (Configuration.OpenTestLog)
                menuItemOpenTestLog_Click(sender, e);
            Test.Start(project, new Test.UpdateMode(SetMode), testLog);
        }

        private void menuItemStopInTargetTest_Click(object sender, EventArgs e) {
            if (Configuration.InTest)
                Test.Stop();
        }

        private void menuItemEmulateIO_Click(object sender, EventArgs e) {
            Configuration.EmulateIO = !Configuration.EmulateIO;
            panelMain.Invalidate();
        }

        private void menuItemOpenTestLog_Click(object sender, EventArgs e) {
            if (project == null)
                return;
            if (testLog == null || testLog.IsDisposed)
                testLog = new VariableLogGraphForm(project);
            testLog.Show();
            testLog.BringToFront();
        }

        /// <summary>
        /// Target of DShowMessageBox.
        /// </summary>
        private void showMessageBox(string text) {
            MessageBox.Show(this, text, "In-Target Test", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Target of DUpdateTestLogGraphForm. The diagram is repainted so shown values follow the
        /// device, and an open log receives the text.
        /// </summary>
        private void updateTestLog(string log) {
            panelMain.Invalidate();
            if (testLog != null && !testLog.IsDisposed)
                testLog.Update(log);
        }

        #endregion

        #region Help and language menus

        /// <summary>
        /// Process.Start with a document path opens it in the application the system associates
        /// with its type.
        /// </summary>
        private void openDocument(string name) {
            string path = Path.Combine(programFolder, name);
            if (!File.Exists(path)) {
                MessageBox.Show(this, name + " is missing from " + programFolder, "Help", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            try {
                Process.Start(path);
            } catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "Help", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void menuItemInstruction_Click(object sender, EventArgs e) {
            openDocument("Privomex_DTR.pdf");
        }

        private void menuItemFuncDTR_Click(object sender, EventArgs e) {
            openDocument("Function_blocks_DTR.pdf");
        }

        private void menuItemVentFuncDTR_Click(object sender, EventArgs e) {
            openDocument("Ventilation_function_blocks_DTR.pdf");
        }

        private void menuItemEthernet_Click(object sender, EventArgs e) {
            openDocument("Ethernet_in_ELP_controllers.pdf");
        }

        /// <summary>
        /// Reads the newest version from the update address (UpdateUrl in PrivoMex.exe.config):
        /// its first line that is not a # comment, then a line telling where to get it. Null
        /// when it can't be read; error then says why.
        /// </summary>
        public static string[] ReadNewestVersion(out string error) {
            // The address comes from the UpdateUrl application setting, and the read gives up
            // after 5000 ms.
            error = null;
            string url = System.Configuration.ConfigurationManager.AppSettings["UpdateUrl"];
            try {
                WebRequest rq = WebRequest.Create(url);
                rq.Timeout = 5000;
                ArrayList lines = new ArrayList();
                using (WebResponse rs = rq.GetResponse())
                using (StreamReader sr = new StreamReader(rs.GetResponseStream())) {
                    string l;
                    // Lines are trimmed, and blank lines and lines starting with # are skipped.
                    while ((l = sr.ReadLine()) != null)
                        if (l.Trim() != "" && !l.StartsWith("#"))
                            lines.Add(l.Trim());
                }
                // Parsing the first line as a Version only validates it: a bad version, or a reply
                // with no lines at all, throws and ends in the catch. For example, "# note",
                // "2.4.1", "download page" gives { "2.4.1", "download page" }, while a reply of
                // "2.4.1" alone pairs it with the address.
                new Version((string)lines[0]);
                return new string[] { (string)lines[0], lines.Count > 1 ? (string)lines[1] : url };
            } catch (Exception ex) {
                error = "Can't read the newest version from " + url + ":\r\n" + ex.Message;
                return null;
            }
        }

        // Tells of a newer version; quiet leaves out the other answers. A check that got an
        // answer is the last version check.
        private void showNewestVersion(string[] newest, string error, bool quiet) {
            // Version compares numerically, part by part, so "2.10" is newer than "2.9".
            Version mine = typeof(MainForm).Assembly.GetName().Version;
            string text = error;
            if (newest != null) {
                // Only a check that read an answer records the time, so a failed check is tried
                // again on the next start.
                Configuration.lastVersionCheck = DateTime.Now;
                saveSettings();
                if (new Version(newest[0]) > mine)
                    text = "Privomex " + newest[0] + " is out (this is " + mine + ").\r\n" + newest[1];
                else if (!quiet)
                    text = "Privomex " + mine + " is the newest version.";
                else
                    return;
            } else if (quiet)
                return;
            MessageBox.Show(this, text, "Check for update", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void menuItemCheckNewVersion_Click(object sender, EventArgs e) {
            string error;
            Cursor = Cursors.WaitCursor;
            string[] newest = ReadNewestVersion(out error);
            Cursor = Cursors.Default;
            showNewestVersion(newest, error, false);
        }

        // Once a day the newest version is looked up on the way in.
        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            // Skipped when the last check was today or later.
            if (Configuration.lastVersionCheck.Date >= DateTime.Now.Date)
                return;
            // A background thread does the network read, so the window is not held up and the
            // thread does not keep the program alive on exit. The result goes back to the form's
            // thread through BeginInvoke.
            new System.Threading.Thread(delegate () {
                string error;
                string[] newest = ReadNewestVersion(out error);
                try {
                    BeginInvoke(new MethodInvoker(delegate { showNewestVersion(newest, error, true); }));
                } catch (InvalidOperationException) {
                    // closed meanwhile
                }
            }) { IsBackground = true }.Start();
        }

        private void menuItemAbout_Click(object sender, EventArgs e) {
            MessageBox.Show(this, "Privomex " + typeof(MainForm).Assembly.GetName().Version + "\r\nBlock diagram and HMI editor for programmable controllers.",
                "About Privomex", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        // Settings that cannot be written (a read-only program folder) hold for this session.
        private static void saveSettings() {
            // Every exception from writing is swallowed.
            try { Configuration.WriteConfiguration(); } catch (Exception) { }
        }

        /// <summary>
        /// 1 is Polish and 0 is English; the choice is saved at once.
        /// </summary>
        private void setLanguage(byte l) {
            Configuration.Language = l;
            showLanguage();
            saveSettings();
        }

        private void showLanguage() {
            menuItemLang.Text = Configuration.Language == 1 ? "PL" : "EN";
            menuItemEN.Checked = Configuration.Language != 1;
            menuItemPL.Checked = Configuration.Language == 1;
        }

        private void menuItemEN_Click(object sender, EventArgs e) {
            setLanguage(0);
        }

        private void menuItemPL_Click(object sender, EventArgs e) {
            setLanguage(1);
        }

        #endregion

        #region Libraries

        // the index in Project.Libraries of a library node: the tree starts with five block nodes
        private int libraryIndex(TreeNode n) {
            // For example, node index 7 gives library 2.
            return n.Index - 5;
        }

        /// <summary>
        /// The project's own libraries are the last LibrariesPaths.Count entries of Libraries. For
        /// example, with 6 libraries and 2 paths, libraries 4 and 5, at nodes 9 and 10, qualify.
        /// </summary>
        private bool isUserLibrary(TreeNode n) {
            return n != null && n.Parent == null && n.Tag is string && libraryIndex(n) >= project.Libraries.Count - project.LibrariesPaths.Count;
        }

        private void menuItemNewLib_Click(object sender, EventArgs e) {
            if (project == null)
                return;
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Library (*.xml)|*.xml";
            sfd.InitialDirectory = Project.ProjectFolder;
            if (sfd.ShowDialog(this) != DialogResult.OK)
                return;
            // The empty library is added to the project, and its node shows a project library's
            // closed image.
            project.AddEmptyLibrary(sfd.FileName);
            TreeNode ln = new TreeNode(fileTitle(sfd.FileName), 3, 3);
            ln.Tag = sfd.FileName;
            blocks_tree.Nodes.Add(ln);
            ProjectModify();
        }

        private void menuItemAddLib_Click(object sender, EventArgs e) {
            if (project == null)
                return;
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Library (*.xml)|*.xml";
            if (ofd.ShowDialog(this) != DialogResult.OK)
                return;
            // Same path as loading a project library: AddToBlocksTree also stores the path in the
            // project.
            AddToBlocksTree(ofd.FileName, false);
            ProjectModify();
        }

        private void menuItemRemoveLib_Click(object sender, EventArgs e) {
            TreeNode n = blocks_tree.SelectedNode;
            // A selected item of a project library removes just that item and returns; otherwise a
            // selected project library is removed whole.
            if (project != null && n is TreeNodeCtrl && isUserLibrary(n.Parent)) {
                // a block or macro of the project's own library
                project.DeleteLibraryItem(((TreeNodeCtrl)n).GetData(), libraryIndex(n.Parent), ((TreeNodeCtrl)n).GetObjectType());
                n.Remove();
                return;
            }
            if (project == null || !isUserLibrary(n))
                return;
            project.DeleteLibrary(libraryIndex(n));
            n.Remove();
            ProjectModify();
        }

        private void blocks_tree_ItemDrag(object sender, ItemDragEventArgs e) {
            TreeNode n = (TreeNode)e.Item;
            // Only blocks and the two variable nodes can be dragged.
            if (n is TreeNodeCtrl || (n.Parent == null && (n.ImageIndex == 7 || n.ImageIndex == 8)))
                blocks_tree.DoDragDrop(new DataObject("PrivoMexBlock", n), DragDropEffects.Copy);
        }

        private void blocks_tree_AfterSelect(object sender, TreeViewEventArgs e) {
            // An item shows the path of its library.
            TreeNode n = e.Node.Parent == null ? e.Node : e.Node.Parent;
            groupBoxLibPath.Visible = n.Tag is string;
            if (n.Tag is string)
                labelLibPath.Text = (string)n.Tag;
        }

        private void blocks_tree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e) {
            // An empty or cancelled label is refused.
            if (e.Label == null || e.Label.Trim() == "") {
                e.CancelEdit = true;
                return;
            }
            // An item of a project library is relabelled and its library saved. A project library
            // is renamed by file name, and its Tag takes the path the project now holds. Any other
            // node cannot be renamed.
            if (e.Node is TreeNodeCtrl && e.Node.Parent != null && isUserLibrary(e.Node.Parent)) {
                ((TreeNodeCtrl)e.Node).SetLabel(e.Label);
                project.SaveLibrary(libraryIndex(e.Node.Parent));
            } else if (isUserLibrary(e.Node)) {
                try {
                    project.SetLabel(libraryIndex(e.Node), e.Label + ".xml");
                    e.Node.Tag = project.LibrariesPaths[libraryIndex(e.Node) - project.Libraries.Count + project.LibrariesPaths.Count];
                    ProjectModify();
                } catch (Exception ex) {
                    e.CancelEdit = true;
                    MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            } else
                e.CancelEdit = true;
        }

        private void blocks_tree_AfterCollapse(object sender, TreeViewEventArgs e) {
            if (e.Node.Tag is string)
                e.Node.ImageIndex = e.Node.SelectedImageIndex = e.Node.ImageIndex < 3 ? 1 : 3;
        }

        private void blocks_tree_AfterExpand(object sender, TreeViewEventArgs e) {
            if (e.Node.Tag is string)
                e.Node.ImageIndex = e.Node.SelectedImageIndex = e.Node.ImageIndex < 3 ? 2 : 4;
        }

        private void blocks_tree_MouseDown(object sender, MouseEventArgs e) {
            // Any button selects the node under the pointer, so the context menu acts on that
            // node.
            TreeNode n = blocks_tree.GetNodeAt(e.X, e.Y);
            if (n != null)
                blocks_tree.SelectedNode = n;
            // Delete is offered for a project library or one of its items.
            menuItemDeleteLib.Enabled = isUserLibrary(n) || n is TreeNodeCtrl && isUserLibrary(n.Parent);
            menuItemNewLib.Enabled = menuItemImportLib.Enabled = project != null;
        }

        /// <summary>
        /// Entering the tree clears the diagram's selection and the properties panel.
        /// </summary>
        private void blocks_tree_Enter(object sender, EventArgs e) {
            if (currentMacro != null) {
                currentMacro.UnselectAll();
                SetProperties(null, false);
                panelMain.Invalidate();
            }
        }

        #endregion

        #region Properties panel

        // a project input whose value the in-target test sends to the device (Emulate IO)
        private bool emulated(IOPin p) {
            // True only during the test with Emulate IO on, and only for the project's own digital
            // or analog inputs.
            return Configuration.InTest && Configuration.EmulateIO && p.ParentObject == project && (p.IOType == IOType.DI || p.IOType == IOType.AI);
        }

        private string pinText(IOPin p) {
            // A named pin shows its name unless it is emulated. Otherwise it shows its value:
            // plainly for digital pins, through the pin's format for analog ones.
            if (p.Name != "" && !emulated(p))
                return p.Name;
            return p.IOType == IOType.DI || p.IOType == IOType.DO ? p.GetValue().ToString() : Common.FormatValue(p.GetValue(), p.Format);
        }

        private void textBoxName_Enter(object sender, EventArgs e) {
            ((TextBox)sender).SelectAll();
        }

        private void textBoxDescription_Enter(object sender, EventArgs e) {
            ((TextBox)sender).SelectAll();
        }

        private void textBoxName_TextChanged(object sender, EventArgs e) {
            if (!filling)
                buttonSet.Enabled = true;
        }

        private void textBoxName_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter)
                buttonSet_Click(sender, e);
        }

        /// <summary>
        /// The Enter case acts only when the key comes from the checkbox itself.
        /// </summary>
        private void checkBoxMirrored_KeyDown(object sender, KeyEventArgs e) {
            // Delete and the arrows belong to the field, not to the diagram.
            if (e.KeyCode == Keys.Delete)
                e.Handled = true;
            else if (e.KeyCode == Keys.Enter && sender == checkBoxMirrored)
                buttonSet_Click(sender, e);
        }

        // An empty name, or one used already, is refused with a message.
        private bool refusedName(string name) {
            // Returns false, meaning accepted, only for a non-empty name that Common.CheckName
            // allows.
            if (name != "" && !Common.CheckName(name))
                return false;
            MessageBox.Show(this, "The name \"" + name + "\" is empty or used already.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return true;
        }

        /// <summary>
        /// Renames the object and sets its description.
        /// </summary>
        private void buttonSet_Click(object sender, EventArgs e) {
            Object o = PropertiesObject as Object;
            if (o == null)
                return;
            string name = textBoxName.Text.Trim();
            // A read-only name, or an unchanged one, skips renaming but the description is still
            // set. The undo entry holds the old name and is recorded before the rename.
            if (!textBoxName.ReadOnly && name != o.Name) {
                if (refusedName(name))
                    return;
                undo.Rename(o, o.Name);
                o.Rename(name);
                // An expanded macro's tab caption follows the new name.
                if (o is Macro && ((Macro)o).isExpanded)
                    foreach (TabPage tp in tabControl.TabPages)
                        if (tp.Tag == o)
                            tp.Text = name;
            }
            o.Description = textBoxDescription.Text;
            buttonSet.Enabled = false;
            ProjectModify();
            panelMain.Invalidate();
        }

        private void checkBoxMirrored_CheckedChanged(object sender, EventArgs e) {
            Object o = PropertiesObject as Object;
            // Acts only when the box differs from the block, so refilling the box does not mirror
            // the block back.
            if (filling || o == null || o.isMirrored == checkBoxMirrored.Checked)
                return;
            o.Mirror();
            ProjectModify();
            panelMain.Invalidate();
        }

        private void numericUpDownWidth_ValueChanged(object sender, EventArgs e) {
            Macro m = PropertiesObject as Macro;
            if (filling || m == null)
                return;
            m.RealWidth = (int)numericUpDownWidth.Value;
            // Connections on the macro's pins that lie in the diagram shown are recalculated for
            // the new width.
            foreach (ArrayList side in new ArrayList[] { m.I_list, m.O_list })
                foreach (IOPin p in side)
                    foreach (Link l in p.ConnectionList)
                        if (currentMacro.ConnectionsList.Contains(l))
                            l.Update();
            ProjectModify();
            panelMain.Invalidate();
        }

        /// <summary>
        /// Adds or removes pins of one kind: inputs of And/Or blocks, any pins of a device.
        /// </summary>
        private void setPinCount(IOType t, MouseNumericUpDown n) {
            // A Sizable block only changes its DI count, never below 1. For example, asking for 0
            // inputs on a block with 3 leaves 1.
            Object o = PropertiesObject as Object;
            if (filling || o == null)
                return;
            int want = (int)n.Value;
            if (o is Sizable && t == IOType.DI) {
                Sizable s = (Sizable)o;
                while (s.noIO[0] < want)
                    s.AddDI();
                while (s.noIO[0] > Math.Max(want, 1))
                    s.RemoveDI();
            } else if (o.ObjType == ObjectType.Device) {
                Macro m = (Macro)o;
                // New device pins take the default name for their kind and an empty description.
                while (m.noIO[(int)t] < want)
                    m.AddIO(t, IOConst.IONames[(int)t], "", true);
                // Removal takes the last pin of the kind, from the inputs for DI and AI and from
                // the outputs otherwise. The pin is selected first, then removed through Delete
                // when the device is expanded and through DeletePin when it is not.
                while (m.noIO[(int)t] > want) {
                    IOPin last = null;
                    foreach (IOPin p in t <= IOType.AI ? m.I_list : m.O_list)
                        if (p.IOType == t)
                            last = p;
                    currentMacro.UnselectAll();
                    currentMacro.SelectedIOPin = last;
                    if (m.isExpanded)
                        m.Delete();
                    else
                        m.DeletePin(last);
                }
                m.UpdateConnections();
            }
            // The box is set to the real count. Setting a value the box already has raises no
            // ValueChanged, so this settles.
            n.Value = Math.Min(n.Maximum, o.noIO[(int)t]);
            ProjectModify();
            updatePanelSize();
        }

        private void numericUpDownDI_ValueChanged(object sender, EventArgs e) {
            setPinCount(IOType.DI, numericUpDownDI);
        }

        private void numericUpDownAI_ValueChanged(object sender, EventArgs e) {
            setPinCount(IOType.AI, numericUpDownAI);
        }

        private void numericUpDownDQ_ValueChanged(object sender, EventArgs e) {
            setPinCount(IOType.DO, numericUpDownDQ);
        }

        private void numericUpDownAQ_ValueChanged(object sender, EventArgs e) {
            setPinCount(IOType.AO, numericUpDownAQ);
        }

        private void textBoxIOName_TextChanged(object sender, EventArgs e) {
            if (!filling)
                buttonSetIO.Enabled = true;
        }

        private void textBoxIOName_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter)
                buttonSetIO_Click(sender, e);
        }

        private void textBoxIOShortDescription_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter)
                buttonSetIO_Click(sender, e);
        }

        /// <summary>
        /// Sets a pin's descriptions and, for a pin that shows its value, the value; a project
        /// pin can be renamed.
        /// </summary>
        private void buttonSetIO_Click(object sender, EventArgs e) {
            IOPin p = PropertiesObject as IOPin;
            if (p == null)
                return;
            string text = textBoxIOName.Text.Trim();
            // Only a pin of the project itself can be renamed here, and not while it is emulated.
            // The name is checked, and undo records the old name.
            if (p.ParentObject == project && text != p.Name && !emulated(p)) {
                if (refusedName(text))
                    return;
                undo.Rename(project, p, p.Name);
                project.ChangeIOPinName(p, p.Name, text);
            } else if (p.Name == "" || emulated(p)) {
                try {
                    p.SetValue(Common.DeformatValue(text, p.IOType == IOType.DI || p.IOType == IOType.DO ? ValFormat.Digital : p.Format));
                } catch (Exception ex) {
                    MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            p.ShortDescr = textBoxIOShortDescription.Text;
            p.Description = textBoxIODescription.Text;
            buttonSetIO.Enabled = false;
            ProjectModify();
            panelMain.Invalidate();
        }

        private void comboBoxIOFormat_SelectedIndexChanged(object sender, EventArgs e) {
            IOPin p = PropertiesObject as IOPin;
            if (filling || p == null || comboBoxIOFormat.SelectedIndex < 0)
                return;
            // The name box is refilled because an unnamed pin shows its value in the new format.
            p.Format = (ValFormat)comboBoxIOFormat.SelectedIndex;
            textBoxIOName.Text = pinText(p);
            ProjectModify();
            panelMain.Invalidate();
        }

        private void numericUpDownPrior_ValueChanged(object sender, EventArgs e) {
            Link l = PropertiesObject as Link;
            if (filling || l == null)
                return;
            l.Priority = (int)numericUpDownPrior.Value;
            ProjectModify();
            panelMain.Invalidate();
        }

        private void numericUpDownPrior_KeyDown(object sender, KeyEventArgs e) {
            // Enter applies the typed value.
            if (e.KeyCode == Keys.Enter)
                numericUpDownPrior_ValueChanged(sender, e);
        }

        private void textBoxNameReg_TextChanged(object sender, EventArgs e) {
            if (!filling)
                buttonSetReg.Enabled = true;
        }

        private void textBoxNameReg_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter)
                buttonSetRegs_Click(sender, e);
        }

        /// <summary>
        /// Renames a variable and sets its description; the HMI menu and the BACnet objects
        /// follow.
        /// </summary>
        private void buttonSetRegs_Click(object sender, EventArgs e) {
            Variable v = PropertiesObject as Variable;
            if (v == null)
                return;
            string name = textBoxNameReg.Text.Trim();
            // The name is checked and undo records the old name only when it changed.
            if (name != v.Name) {
                if (refusedName(name))
                    return;
                undo.Rename(v, v.Name);
                v.Rename(name);
            }
            v.Description = textBoxDescriptionReg.Text;
            buttonSetReg.Enabled = false;
            // The HMI menu is updated, with the calendar only for calendar variables, and the
            // BACnet objects follow.
            CtrlUpdate(v.isCalendarReg);
            BACnetUpdate();
            ProjectModify();
            panelMain.Invalidate();
        }

        private void numericUpDownRegAddr_ValueChanged(object sender, EventArgs e) {
            Variable v = PropertiesObject as Variable;
            if (filling || v == null || v.Index == (int)numericUpDownRegAddr.Value)
                return;
            // The variable moves from its old address to the new one. The HMI menu and BACnet
            // objects then follow the new address.
            project.MoveRegistersId(v.Index, (int)numericUpDownRegAddr.Value);
            CtrlUpdate(false);
            BACnetUpdate();
            ProjectModify();
            panelMain.Invalidate();
        }

        private void numericUpDownRank_ValueChanged(object sender, EventArgs e) {
            Variable v = PropertiesObject as Variable;
            // Acts only for a calendar variable whose rank really changed.
            if (filling || v == null || !v.isCalendarReg || v.Rank == (int)numericUpDownRank.Value)
                return;
            project.MoveRegistersRanks(v.Rank, (int)numericUpDownRank.Value);
            CtrlUpdate(true);
            ProjectModify();
        }

        private void checkBoxCalendarReg_CheckedChanged(object sender, EventArgs e) {
            Variable v = PropertiesObject as Variable;
            if (filling || v == null || v.isCalendarReg == checkBoxCalendarReg.Checked)
                return;
            if (checkBoxCalendarReg.Checked) {
                int rank = Common.NextRegisterRank();
                // -1 means the device has no free calendar rank. The box is unchecked again under
                // filling, so this handler does not run a second time.
                if (rank == -1) {
                    MessageBox.Show(this, "The device " + project.DeviceName + " has no more calendar variables (" + project.Calendar + ").",
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    filling = true;
                    checkBoxCalendarReg.Checked = false;
                    filling = false;
                    return;
                }
                v.Rank = rank;
                v.isCalendarReg = true;
            } else {
                // Turning it off releases the rank and sets it to -1.
                project.ReleaseRank(v);
                v.isCalendarReg = false;
                v.Rank = -1;
            }
            // The panel is refilled so the rank box's enabled state and range match the new state.
            SetProperties(v, false);
            CtrlUpdate(true);
            ProjectModify();
            panelMain.Invalidate();
        }

        private void checkBoxRestore_CheckedChanged(object sender, EventArgs e) {
            Variable v = PropertiesObject as Variable;
            if (filling || v == null)
                return;
            v.Restore = checkBoxRestore.Checked;
            ProjectModify();
        }

        private void checkBoxStore_CheckedChanged(object sender, EventArgs e) {
            Variable v = PropertiesObject as Variable;
            if (filling || v == null)
                return;
            v.Store = checkBoxStore.Checked;
            ProjectModify();
        }

        private void checkBoxTrendLog_CheckedChanged(object sender, EventArgs e) {
            Variable v = PropertiesObject as Variable;
            if (filling || v == null || v.isTrendLog == checkBoxTrendLog.Checked)
                return;
            // The project counts trend logs; when the device's limit is reached the box is
            // unchecked again under filling.
            if (checkBoxTrendLog.Checked && !project.IncTrendLogs()) {
                MessageBox.Show(this, "The device " + project.DeviceName + " has no more trend logs (" + project.TrendLog + ").",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                filling = true;
                checkBoxTrendLog.Checked = false;
                filling = false;
                return;
            }
            if (!checkBoxTrendLog.Checked)
                project.DecTrendLogs();
            v.isTrendLog = checkBoxTrendLog.Checked;
            ProjectModify();
            panelMain.Invalidate();
        }

        private void textBoxNameRegVal_TextChanged(object sender, EventArgs e) {
            if (!filling)
                buttonSetRegVal.Enabled = true;
        }

        private void textBoxRegVal_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter)
                buttonSetRegVal_Click(sender, e);
        }

        /// <summary>
        /// Sets a register's value: its default, or during the test the value in the device.
        /// </summary>
        private void buttonSetRegVal_Click(object sender, EventArgs e) {
            VarValue vv = PropertiesObject as VarValue;
            if (vv == null)
                return;
            try {
                vv.ParentReg.SetValue(vv, Common.DeformatValue(textBoxRegVal.Text, vv.SType == SubType.Digital ? ValFormat.Digital : vv.Format));
            } catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            buttonSetRegVal.Enabled = false;
            // During the test the value is not part of the project, so it is not marked modified.
            if (!Configuration.InTest)
                ProjectModify();
            panelMain.Invalidate();
        }

        private void comboBoxRegFormat_SelectedIndexChanged(object sender, EventArgs e) {
            VarValue vv = PropertiesObject as VarValue;
            if (filling || vv == null || comboBoxRegFormat.SelectedIndex < 0)
                return;
            vv.Format = (ValFormat)comboBoxRegFormat.SelectedIndex;
            // The text is refilled under filling, so the value's Set button stays disabled.
            filling = true;
            textBoxRegVal.Text = Common.FormatValue(vv.ParentReg.GetValue(vv), vv.Format);
            filling = false;
            ProjectModify();
            panelMain.Invalidate();
        }

        private void checkBoxAutoreset_CheckedChanged(object sender, EventArgs e) {
            VarValue vv = PropertiesObject as VarValue;
            if (filling || vv == null)
                return;
            vv.Autoreset = checkBoxAutoreset.Checked;
            ProjectModify();
        }

        #endregion

        /// <summary>
        /// Asks for one line of text; null when cancelled.
        /// </summary>
        public static string InputBox(IWin32Window owner, string title, string prompt, string value) {
            // A fixed dialog: Enter triggers OK through AcceptButton. There is no Cancel button,
            // so closing the window gives Cancel and the method returns null.
            Form f = new Form();
            f.Text = title;
            f.FormBorderStyle = FormBorderStyle.FixedDialog;
            f.StartPosition = FormStartPosition.CenterParent;
            f.ClientSize = new Size(300, 80);
            Label l = new Label();
            l.Text = prompt;
            l.Location = new Point(10, 10);
            l.AutoSize = true;
            TextBox t = new TextBox();
            t.Text = value;
            t.Location = new Point(10, 28);
            t.Width = 280;
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(215, 52);
            f.Controls.AddRange(new Control[] { l, t, ok });
            f.AcceptButton = ok;
            string r = f.ShowDialog(owner) == DialogResult.OK ? t.Text : null;
            f.Dispose();
            return r;
        }
    }
}
