/*
 * Runs the editor window for the HMI's main pages, and also renders those pages off screen for
 * other callers. The constructor reads the file into a CtrlMain DataSet, points every item class's
 * static table at that DataSet's tables through useTables, and builds the display control, which
 * loads its pages and items from those rows. Edits made through the items therefore change the
 * DataSet, and Save writes it to the file and marks it unchanged. Items are added by dragging a
 * kind name from the list onto a page. They are selected and moved with the mouse, the arrow keys
 * or the tree, and edited in the property grid, which hands each value change to the shown item
 * once the edit is finished.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PrivoMex.XML;

namespace PrivoMex
{
    /// <summary>
    /// Editor of the HMI's main pages, kept in the main pages file (a CtrlMain DataSet). The
    /// item classes keep their rows in static tables; while the editor is open these are the
    /// tables of the file's DataSet, so saving writes the DataSet.
    /// </summary>
    public class MainPagesEditorForm : Form
    {
        /// <summary>
        /// The HMI's bitmap font, used by the items to measure and draw text.
        /// </summary>
        public static FontB FontG;

        /// <summary>
        /// The position of each name is its case number in MainPage_DragDrop, which looks the
        /// dropped text up in this array. Inserting a name anywhere but the end shifts every later
        /// case.
        /// </summary>
        private static string[] itemKinds = { "Text", "Horizontal Line", "Vertical Line", "Rectangle", "Ellipse",
            "Polygon", "Filled Polygon", "Lines", "Image", "Animation", "Variable", "Time RTC", "Date RTC",
            "Time hh:mm:ss", "Date DD-MM", "Icon Item" };

        private string filename;
        private CtrlMain mainData;
        private CtrlConf.MenuItemDataTable menuTable;
        private CtrlConf.RegisterDataTable registersTable;
        private ArrayList registersList;
        private CtrlConf.LanguagesDataTable langData;
        private int currentLang;
        private HMI_MainPages hmi;
        private TreeView treeViewElements;
        private ListView listViewItems;
        private DataGridView dataGridViewProperties;
        private ComboBox comboBoxSize;
        private Panel panelHMI;
        /// <summary>
        /// The last mouse point and the item being dragged; each mouse move shifts the item by the
        /// distance from that point.
        /// </summary>
        private Point dragStart;
        private Item dragItem;
        /// <summary>
        /// True while showProperties fills the grid or an edit is being handed to an item, so the
        /// grid's change events caused by that are not passed on as edits.
        /// </summary>
        private bool filling;
        private System.ComponentModel.IContainer components;

        public MainPagesEditorForm(string fn, CtrlConf.MenuItemDataTable menuTab, CtrlConf.RegisterDataTable regTab,
            ArrayList regList, CtrlConf.LanguagesDataTable ln, int lang)
        {
            filename = fn;
            menuTable = menuTab;
            registersTable = regTab;
            registersList = regList;
            langData = ln;
            // A negative language number becomes 0, the first language.
            currentLang = lang < 0 ? 0 : lang;
            InitializeComponent();
            try
            {
                // The bitmap font is read once and kept for every later form. Without it no item
                // can be measured or drawn, so the form disposes itself and the constructor stops;
                // DrawPages checks IsDisposed for this case.
                if (FontG == null)
                    FontG = new FontB();
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message + "\r\nThe HMI font (fontB.bin) can't be read.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Dispose();
                return;
            }

            HMI_MainPages.Clear();
            mainData = new CtrlMain();
            // A missing file leaves the DataSet empty. With no HMI row, no display is shown and
            // the size list stays enabled, so a new display can be made from it.
            if (File.Exists(filename))
                mainData.ReadXml(filename);
            useTables(mainData);
            if (mainData.HMI.Count > 0)
                showHMI(mainData.HMI[0]);
            // Changes left by reading the file and building the display are accepted, so Modified
            // starts false.
            mainData.AcceptChanges();
        }

        /// <summary>
        /// Each main page of the file as the display shows it. The item tables of a main pages
        /// editor that is open meanwhile are given back to it.
        /// </summary>
        public static Bitmap[] DrawPages(string fn, CtrlConf.MenuItemDataTable menuTab, CtrlConf.RegisterDataTable regTab,
            ArrayList regList, CtrlConf.LanguagesDataTable ln)
        {
            // The DataSet used by an editor that is already open is found through the MainItem
            // table. Building a second form repoints every static table at the file it reads, so
            // this DataSet is needed to hand them back.
            CtrlMain open = MainItem.MainItemTable.DataSet as CtrlMain;
            MainPagesEditorForm f = new MainPagesEditorForm(fn, menuTab, regTab, regList, ln, 0);
            ArrayList pages = new ArrayList();
            // Nothing is drawn when the font could not be read or the file has no HMI row.
            if (!f.IsDisposed && f.hmi != null)
            {
                CtrlMain.HMIRow hr = f.mainData.HMI[0];
                for (int i = 0; i < f.hmi.PagesCount; i++)
                {
                    // Each page is made current through the display, then painted onto a bitmap of
                    // the display's width and height that is filled first with the page's back
                    // colour.
                    f.hmi.CurrentPageIndex = (byte)i;
                    MainPage page = f.hmi.CurrentPage;
                    Bitmap b = new Bitmap(hr.Width, hr.Height);
                    Graphics g = Graphics.FromImage(b);
                    g.Clear(page.BackColor);
                    foreach (Item item in page.Items)
                        item.Paint(g);
                    g.Dispose();
                    pages.Add(b);
                }
            }
            f.Dispose();
            // Disposing the form does not restore the tables, so an open editor's DataSet is
            // handed back here. With no editor open, the tables stay on the DataSet of the file
            // just read.
            if (open != null)
                useTables(open);
            return (Bitmap[])pages.ToArray(typeof(Bitmap));
        }

        /// <summary>
        /// True when the main pages hold changes not yet written to the file.
        /// </summary>
        public bool Modified
        {
            // HasChanges covers every row added, changed or removed through the item classes since
            // the last AcceptChanges.
            get { return mainData != null && mainData.HasChanges(); }
        }

        public void Save()
        {
            // EndEdit comes first so that a value still being typed in the grid reaches its item
            // before the DataSet is written.
            dataGridViewProperties.EndEdit();
            mainData.WriteXml(filename);
            // Accepting after writing makes Modified false until the next change.
            mainData.AcceptChanges();
        }

        // The item classes work on the tables of the DataSet being edited.
        private static void useTables(CtrlMain d)
        {
            // Every class that keeps rows has its static table set here; MainItem and MainPageItem
            // both get the MainItem table, as in MainPage.Clear.
            HMI_MainPages.HMITable = d.HMI;
            MainPage.MainPageTable = d.MainPage;
            IconMenu.IconMenuTable = d.IconMenu;
            MainItem.MainItemTable = d.MainItem;
            MainPageItem.MainItemTable = d.MainItem;
            StaticGroup.StaticGroupTable = d.StaticGroup;
            VariableG.VariableTable = d.Variable;
            DateTimeItem.DateTimeTable = d.DateTime;
            IconMenuItem.IconMenuItemTable = d.IconMenuItem;
            Binary.BinaryTable = d.Binary;
            Enumerated.EnumeratedTable = d.Enumerated;
            Enumerated.EnumValuesTable = d.EnumValues;
            StaticItem.StaticItemTable = d.StaticItem;
            StaticText.StaticTextTable = d.StaticText;
            HorizontalLine.StaticHLineTable = d.StaticHLine;
            VerticalLine.StaticVLineTable = d.StaticVLine;
            Frame.StaticFrameTable = d.StaticFrame;
            RectangleG.StaticRectangleTable = d.StaticRectangle;
            Ellipse.StaticEllipseTable = d.StaticEllipse;
            FilledEllipse.StaticFilledEllipseTable = d.StaticFilledEllipse;
            Polygon.StaticPolygonTable = d.StaticPolygon;
            FilledPolygon.StaticFilledPolygonTable = d.StaticFilledPolygon;
            Lines.StaticLinesTable = d.StaticLines;
            ImagePNG.StaticImageTable = d.StaticImage;
            AnimationPNG.StaticAnimationTable = d.StaticAnimation;
            AnimationFrame.AnimationFrameTable = d.AnimationFrame;
            GPoints.PointTable = d.Point;
        }

        private void showHMI(CtrlMain.HMIRow hr)
        {
            // The display is placed in the panel before its main pages are set up. The size list
            // then shows only the file's size and is locked.
            hmi = new HMI_MainPages(hr, menuTable, registersTable, registersList, treeViewElements.Nodes, this, treeViewElements);
            placeHMI();
            hmi.SetupMainPages();
            comboBoxSize.Items.Clear();
            comboBoxSize.Items.Add(hr.Width + "x" + hr.Height);
            comboBoxSize.SelectedIndex = 0;
            comboBoxSize.Enabled = false;
            treeViewElements.ExpandAll();
            // Selecting the page's node runs treeViewElements_AfterSelect, which makes that page
            // current and empties the grid.
            if (hmi.CurrentPage != null)
                treeViewElements.SelectedNode = hmi.CurrentPage.Node;
        }

        private void placeHMI()
        {
            panelHMI.Controls.Clear();
            panelHMI.Controls.Add(hmi);
            hmi.Location = new Point(4, 4);
        }

        public CtrlConf.LanguagesDataTable LangData
        {
            get { return langData; }
        }

        public int GetCurrentLang()
        {
            return currentLang;
        }

        /// <summary>
        /// Takes in changed variables and their HMI settings from the HMI editor.
        /// </summary>
        public void MainUpdate(CtrlConf.RegisterDataTable regTab, ArrayList regList)
        {
            registersTable = regTab;
            registersList = regList;
            // The display passes the update on to its pages, and the pages pass it to their items.
            if (hmi != null)
                hmi.RegsUpdate(regTab, regList);
        }

        /// <summary>
        /// Lets the page take items dropped on it and select and move them with the mouse.
        /// </summary>
        public void AddMainPageEvents(MainPage page)
        {
            // The same handlers serve every page; each finds its page through sender or through
            // the display's current page.
            page.AllowDrop = true;
            page.DragDrop += MainPage_DragDrop;
            page.DragEnter += MainPage_DragEnter;
            page.PreviewKeyDown += hmi_MainPages_PreviewKeyDown;
            page.MouseDown += page_MouseDown;
            page.MouseMove += page_MouseMove;
            page.MouseUp += page_MouseUp;
        }

        public void MainPage_DragEnter(object sender, DragEventArgs e)
        {
            // Only string data, a kind name from the list, is accepted, and only when there is a
            // current page to put it on.
            e.Effect = (e.Data.GetDataPresent(typeof(string)) && hmi != null && hmi.CurrentPage != null) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Makes the dropped kind of item at the drop point of the current page. Static
        /// elements go into a static group of their own.
        /// </summary>
        public void MainPage_DragDrop(object sender, DragEventArgs e)
        {
            MainPage page = hmi.CurrentPage;
            if (page == null)
                return;
            // The drop's screen point is turned into page coordinates and cut to short for the
            // items. A drop 40 pixels right of and 25 below the page's corner gives x 40, y 25.
            Point p = page.PointToClient(new Point(e.X, e.Y));
            short x = (short)p.X, y = (short)p.Y;
            Color fc = page.ForeColor, bc = page.BackColor;
            Item item = null;
            StaticItem si = null;
            // Text that is not in itemKinds gives -1, no case matches, and nothing is added.
            switch (Array.IndexOf(itemKinds, (string)e.Data.GetData(typeof(string))))
            {
                case 0: si = new StaticText(page, fc, bc, x, y, 0, langData); break;
                case 1: si = new HorizontalLine(page, fc, x, y, 0); break;
                case 2: si = new VerticalLine(page, fc, x, y, 0); break;
                case 3: si = new RectangleG(page, fc, bc, x, y, 0); break;
                case 4: si = new Ellipse(page, fc, x, y, 0); break;
                case 5: si = new Polygon(page, fc, x, y, 0); break;
                case 6: si = new FilledPolygon(page, fc, bc, x, y, 0); break;
                case 7: si = new Lines(page, fc, x, y, 0); break;
                case 8: si = new ImagePNG(page, x, y, 0); break;
                case 9: si = new AnimationPNG(page, x, y, 0); break;
                case 10: item = new VariableG(page, fc, bc, registersTable, registersList, x, y); break;
                case 11: item = new TimeRTC(page, fc, bc, registersList, x, y); break;
                case 12: item = new DateRTC(page, fc, bc, registersList, x, y); break;
                case 13: item = new Timehhmmss(page, fc, bc, registersList, x, y); break;
                case 14: item = new DateDDMM(page, fc, bc, registersList, x, y); break;
                case 15:
                    if (!(page is IconMenu))
                    {
                        MessageBox.Show(this, "Icon items can be placed on the icon menu only.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    // An icon item gets the page's colours but not the drop point.
                    item = new IconMenuItem((IconMenu)page, fc, bc, registersList, langData);
                    break;
            }
            // A static element is never put on the page alone: it is wrapped in a new StaticGroup
            // built around it.
            if (si != null)
                item = new StaticGroup(page, si, registersList);
            if (item == null)
                return;
            // AddItem gives the item the page's ID and the next Index and selects it; the grid
            // then shows its properties.
            page.AddItem(item);
            showProperties(item);
        }

        public void hmi_MainPages_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            MainPage page = hmi == null ? null : hmi.CurrentPage;
            if (page == null || page.SelectedItem == null)
                return;
            Item item = page.SelectedItem;
            // Delete removes the item and its rows and empties the grid; each arrow key moves the
            // item one pixel; any other key changes nothing.
            switch (e.KeyCode)
            {
                case Keys.Delete:
                    page.RemoveItem(item);
                    showProperties(null);
                    return;
                case Keys.Left: item.X--; break;
                case Keys.Right: item.X++; break;
                case Keys.Up: item.Y--; break;
                case Keys.Down: item.Y++; break;
                default: return;
            }
            // Redraws the frame at the item's new place.
            page.UpdateSelectionArea();
        }

        private void page_MouseDown(object sender, MouseEventArgs e)
        {
            MainPage page = (MainPage)sender;
            page.Focus();
            Item hit = page.ItemAt(e.X, e.Y);
            // A second click on a selected item picks the element of it under the mouse.
            StaticItem sub = hit is MainItem && hit == page.SelectedItem ? ((MainItem)hit).GetSubSelected(e.X, e.Y) : null;
            // The item under the mouse becomes both the drag item and the selection, even when it
            // is null, so a click on an empty spot clears both.
            dragItem = hit;
            dragStart = e.Location;
            page.SelectedItem = hit;
            if (hit != null)
                treeViewElements.SelectedNode = sub != null ? sub.Node : hit.Node;
            showProperties(sub != null ? sub : hit);
        }

        private void page_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragItem == null || e.Button != MouseButtons.Left)
                return;
            // Moves the item by the distance since the last event, then takes the current point as
            // the new start. Going from (10,10) to (13,8) moves the item 3 right and 2 up.
            dragItem.X += (short)(e.X - dragStart.X);
            dragItem.Y += (short)(e.Y - dragStart.Y);
            dragStart = e.Location;
            ((MainPage)sender).UpdateSelectionArea();
        }

        private void page_MouseUp(object sender, MouseEventArgs e)
        {
            // After a drag the grid is filled again so that X and Y show the new place. Tag holds
            // whatever the grid shows, which may be an element rather than the dragged item.
            if (dragItem != null)
                showProperties(dataGridViewProperties.Tag as Item);
            dragItem = null;
        }

        private void showProperties(Item item)
        {
            // filling stays true while rows are cleared and added, so the CellValueChanged events
            // this causes are ignored.
            filling = true;
            dataGridViewProperties.Rows.Clear();
            MainItem.RemoveOverlays(dataGridViewProperties);
            dataGridViewProperties.Tag = item;
            if (item != null)
                item.AddProperties(dataGridViewProperties);
            filling = false;
        }

        // Only the user's edits of a value reach the item: the grid also reports the cells that
        // the item itself fills in, and an item may refill its rows while handling an edit, so
        // it is handed the edit once the grid has finished it.
        private void dataGridViewProperties_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            Item item = dataGridViewProperties.Tag as Item;
            if (filling || item == null || e.RowIndex < 0 || e.ColumnIndex != 1)
                return;
            // BeginInvoke runs the hand-over after the grid has finished the current event. The
            // check inside drops it if another item has been shown in the meantime.
            BeginInvoke(new MethodInvoker(delegate
            {
                if (dataGridViewProperties.Tag != item)
                    return;
                filling = true;
                try
                {
                    // Both calls run with filling set, so rows the item writes back do not return
                    // as new edits.
                    dataGridViewProperties.EndEdit();
                    item.DataGridView_CellValueChanged(sender, e);
                }
                finally
                {
                    filling = false;
                }
            }));
        }

        private void dataGridViewProperties_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            Item item = dataGridViewProperties.Tag as Item;
            if (item != null)
                item.DataGridView_ColumnWidthChanged(sender, e);
        }

        private void treeViewElements_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Node tags are a pair: the page, item or element, then its TreeNodeItemType. Nodes
            // without such a tag are ignored.
            object[] tag = e.Node.Tag as object[];
            if (tag == null || hmi == null)
                return;
            // A page node makes that page current and empties the grid. An item of the current
            // page is selected and shown. An element is shown in the grid while its group stays
            // selected.
            if ((TreeNodeItemType)tag[1] == TreeNodeItemType.MainPage)
            {
                hmi.SetCurrentPage((MainPage)tag[0]);
                showProperties(null);
            }
            else if (hmi.CurrentPage != null && hmi.CurrentPage.Items.Contains(tag[0]))
            {
                hmi.CurrentPage.SelectedItem = (Item)tag[0];
                showProperties((Item)tag[0]);
            }
            else if (hmi.CurrentPage != null && tag[0] is StaticItem)
            {
                // an element of a static group: the group stays selected on the page
                foreach (Item i in hmi.CurrentPage.Items)
                    if (i is StaticGroup && ((StaticGroup)i).StaticElements.Contains(tag[0]))
                        hmi.CurrentPage.SelectedItem = i;
                showProperties((Item)tag[0]);
            }
        }

        // A choice from a list takes effect at once, not when the cell is left.
        private void dataGridViewProperties_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            ComboBox cb = e.Control as ComboBox;
            if (cb == null)
                return;
            // The handler is removed before it is added, so an editing control the grid reuses
            // never gets it twice.
            cb.SelectionChangeCommitted -= comboBox_SelectionChangeCommitted;
            cb.SelectionChangeCommitted += comboBox_SelectionChangeCommitted;
        }

        private void comboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Committing turns the choice into the cell's value at once, so CellValueChanged fires
            // without the cell being left.
            dataGridViewProperties.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void listViewItems_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The kind's name is the dragged data, and MainPage_DragDrop looks it up in itemKinds.
            listViewItems.DoDragDrop(((ListViewItem)e.Item).Text, DragDropEffects.Copy);
        }

        private void comboBoxSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This only makes a display when the file had none; once hmi exists, choices are
            // ignored, including the one showHMI sets. The text is split at the x, so 480x272
            // gives width 480 and height 272.
            if (hmi != null || comboBoxSize.SelectedIndex < 0)
                return;
            string[] wh = ((string)comboBoxSize.SelectedItem).Split('x');
            hmi = new HMI_MainPages(int.Parse(wh[0]), int.Parse(wh[1]), menuTable, registersTable, registersList,
                treeViewElements.Nodes, this, treeViewElements);
            placeHMI();
            comboBoxSize.Enabled = false;
        }

        private void save_Click(object sender, EventArgs e)
        {
            Save();
        }

        private void close_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Yes saves and closes, No closes without saving, and Cancel keeps the form open.
            if (Modified)
            {
                DialogResult r = MessageBox.Show(this, "Save changes of the main pages?", "Main Pages Editor",
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (r == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                if (r == DialogResult.Yes)
                    Save();
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Builds the tree on the left; the size list, kind list and property grid on the right;
        /// and the page panel in the rest. It also starts a 100 ms timer that repaints the current
        /// page.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("Save", null, save_Click);
            file.DropDownItems.Add("Close", null, close_Click);
            menu.Items.Add(file);
            treeViewElements = new TreeView();
            treeViewElements.Dock = DockStyle.Left;
            treeViewElements.Width = 180;
            treeViewElements.HideSelection = false;
            treeViewElements.AfterSelect += treeViewElements_AfterSelect;
            Panel right = new Panel();
            right.Dock = DockStyle.Right;
            right.Width = 260;
            comboBoxSize = new ComboBox();
            comboBoxSize.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxSize.Items.AddRange(new object[] { "320x240", "480x272", "800x480" });
            comboBoxSize.Dock = DockStyle.Top;
            comboBoxSize.SelectedIndexChanged += comboBoxSize_SelectedIndexChanged;
            listViewItems = new ListView();
            listViewItems.View = View.List;
            foreach (string k in itemKinds)
                listViewItems.Items.Add(k);
            listViewItems.Dock = DockStyle.Top;
            listViewItems.Height = 220;
            listViewItems.ItemDrag += listViewItems_ItemDrag;
            dataGridViewProperties = new DataGridView();
            dataGridViewProperties.Dock = DockStyle.Fill;
            dataGridViewProperties.AllowUserToAddRows = false;
            dataGridViewProperties.RowHeadersVisible = false;
            dataGridViewProperties.ColumnCount = 2;
            dataGridViewProperties.Columns[0].HeaderText = "Property";
            dataGridViewProperties.Columns[0].ReadOnly = true;
            dataGridViewProperties.Columns[1].HeaderText = "Value";
            dataGridViewProperties.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewProperties.CellValueChanged += dataGridViewProperties_CellValueChanged;
            dataGridViewProperties.EditingControlShowing += dataGridViewProperties_EditingControlShowing;
            dataGridViewProperties.ColumnWidthChanged += dataGridViewProperties_ColumnWidthChanged;
            right.Controls.Add(dataGridViewProperties);
            right.Controls.Add(listViewItems);
            right.Controls.Add(comboBoxSize);
            panelHMI = new Panel();
            panelHMI.Dock = DockStyle.Fill;
            panelHMI.AutoScroll = true;
            Controls.Add(panelHMI);
            Controls.Add(right);
            Controls.Add(treeViewElements);
            Controls.Add(menu);
            MainMenuStrip = menu;
            // animations move on when the page is drawn again
            Timer timer = new Timer(components);
            timer.Interval = 100;
            timer.Tick += delegate { if (hmi != null && hmi.CurrentPage != null) hmi.CurrentPage.Invalidate(); };
            timer.Start();
            ClientSize = new Size(1100, 620);
            Text = "Main Pages Editor";
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
