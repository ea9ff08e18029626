/*
 * Shows the HMI's main pages and its icon menu as controls that draw their items, with each page's
 * settings held in a row of a static DataSet table. A page read from the file builds its items
 * from the MainItem rows under it, sorted by Index, and adds each one both to its item list and to
 * its tree node. AddItem and RemoveItem keep each item's Parent_ID and Index matching that list,
 * whose order is also the painting order, with later items on top. Colour changes are written
 * straight into the page's row by storeColors, and a new background colour is passed on to the
 * items. IconMenu reuses the drawing and item handling but keeps its own row in the IconMenu
 * table.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PrivoMex.XML;

namespace PrivoMex
{
    /// <summary>
    /// One page of the HMI's main pages: a control drawing its items, kept in a MainPage row
    /// linked by Parent_ID to the display (HMI row) it belongs to. Its items' rows point at the
    /// page's ID.
    /// </summary>
    public class MainPage : UserControl
    {
        /// <summary>
        /// Shared by all pages, like the item tables. Clear replaces it with an empty table, and
        /// the editor's useTables points it at the table of the file being edited.
        /// </summary>
        public static CtrlMain.MainPageDataTable MainPageTable = new CtrlMain.MainPageDataTable();

        /// <summary>
        /// Stays null in an IconMenu, which keeps its row in a field of its own. storeColors and
        /// Remove check for null here, and IconMenu overrides ID, Parent_ID and Index.
        /// </summary>
        private CtrlMain.MainPageRow data;
        private TreeNode node;
        protected HMI_MainPages hmi;
        protected ArrayList items;
        protected ArrayList registersList;
        protected CtrlConf.RegisterDataTable registersTable;
        protected CtrlConf.LanguagesDataTable langData;
        /// <summary>
        /// Used only when the back colour is not fully opaque: the page is filled with it before
        /// the items are drawn.
        /// </summary>
        private Color invisibleColor = Color.Magenta;
        private Item selectedItem;
        private Rectangle selectionArea;

        /// <summary>
        /// Gives the pages and every kind of item new, empty tables.
        /// </summary>
        public static void Clear()
        {
            // Each table is replaced rather than emptied, so rows still held by older items stay
            // in the old tables, not in the ones new items use.
            MainPageTable = new CtrlMain.MainPageDataTable();
            IconMenu.IconMenuTable = new CtrlMain.IconMenuDataTable();
            MainItem.Clear();
            // MainPageItem shares the MainItem table, so it must be handed the table that
            // MainItem.Clear has just made; this line has to follow that call.
            MainPageItem.MainItemTable = MainItem.MainItemTable;
            StaticGroup.Clear();
            VariableG.Clear();
            DateTimeItem.Clear();
            IconMenuItem.Clear();
            Binary.BinaryTable = new CtrlMain.BinaryDataTable();
            Enumerated.EnumeratedTable = new CtrlMain.EnumeratedDataTable();
            Enumerated.EnumValuesTable = new CtrlMain.EnumValuesDataTable();
            StaticItem.Clear();
        }

        /// <summary>
        /// The shared start of both public constructors and of IconMenu's. It leaves the row unset,
        /// so every caller sets its row before any ID is read.
        /// </summary>
        protected MainPage(TreeNode n, HMI_MainPages h, ArrayList regList, CtrlConf.LanguagesDataTable ln)
        {
            node = n;
            hmi = h;
            registersList = regList;
            langData = ln;
            items = new ArrayList();
            DoubleBuffered = true;
            // These assignments go through the overridden setters. With no row yet, storeColors
            // returns at once, which is why the new-page constructors call it again once their row
            // exists. items is created above so the BackColor loop has a list to walk.
            BackColor = Color.Black;
            ForeColor = Color.White;
        }

        // a page read from the file, with its items in the order of their Index
        public MainPage(TreeNode n, HMI_MainPages h, CtrlMain.MainPageRow mpr,
            CtrlConf.RegisterDataTable regTab, ArrayList regList, CtrlConf.LanguagesDataTable ln)
            : this(n, h, regList, ln)
        {
            data = mpr;
            registersTable = regTab;
            // A colour missing from the file is DBNull and keeps the black or white default.
            // base.BackColor skips the override, so loading neither writes the colour back into
            // the row nor calls the items.
            if (!Convert.IsDBNull(data["BackgroundColor"]))
                base.BackColor = Color.FromArgb(data.BackgroundColor);
            if (!Convert.IsDBNull(data["ForeColor"]))
                base.ForeColor = Color.FromArgb(data.ForeColor);
            CtrlMain.MainItemRow[] rows = data.GetMainItemRows();
            // Sorting by Index gives the painting and tree order. For example, rows with Index 2,
            // 0, 1 are loaded as 0, 1, 2, and the item with Index 2 is painted over the other two.
            Array.Sort(rows, delegate (CtrlMain.MainItemRow a, CtrlMain.MainItemRow b) { return a.Index.CompareTo(b.Index); });
            foreach (CtrlMain.MainItemRow mir in rows)
            {
                MainItem item = loadItem(mir);
                // A row of a kind loadItem does not handle, or one with no detail row, gives null
                // and is left off the page; its row stays in the table.
                if (item != null)
                    addToList(item);
            }
        }

        // a new page
        public MainPage(TreeNode n, HMI_MainPages h, CtrlConf.RegisterDataTable regTab, ArrayList regList)
            : this(n, h, regList, null)
        {
            registersTable = regTab;
            // The row comes from the table but only joins it at AddMainPageRow, so Count does not
            // include it yet. With three pages already in the table, the new page gets Index 3.
            data = MainPageTable.NewMainPageRow();
            // after the display's main pages, which the table holds (the icon menu apart)
            data.Index = MainPageTable.Count;
            // Writes the black and white defaults set by the shared constructor, which had no row
            // to write them to.
            storeColors();
            MainPageTable.AddMainPageRow(data);
        }

        /// <summary>
        /// Builds the item class for the row's Type from the first detail row of the matching kind.
        /// Each foreach returns on its first pass, so a missing detail row falls through to break
        /// and gives null, as does any other Type. In the inner switch, DateDDMM is the default and
        /// is reached only for that type.
        /// </summary>
        private MainItem loadItem(CtrlMain.MainItemRow mir)
        {
            switch ((MainItemType)mir.Type)
            {
                case MainItemType.StaticGroup:
                    foreach (CtrlMain.StaticGroupRow sgr in mir.GetStaticGroupRows())
                        return new StaticGroup(this, mir, sgr, registersList, langData);
                    break;
                case MainItemType.Variable:
                    foreach (CtrlMain.VariableRow vr in mir.GetVariableRows())
                        return new VariableG(this, mir, vr, registersTable, registersList);
                    break;
                case MainItemType.TimeRTC:
                case MainItemType.DateRTC:
                case MainItemType.Timehhmmss:
                case MainItemType.DateDDMM:
                    foreach (CtrlMain.DateTimeRow dtr in mir.GetDateTimeRows())
                    {
                        switch ((MainItemType)mir.Type)
                        {
                            case MainItemType.TimeRTC:
                                return new TimeRTC(this, mir, dtr, registersList);
                            case MainItemType.DateRTC:
                                return new DateRTC(this, mir, dtr, registersList);
                            case MainItemType.Timehhmmss:
                                return new Timehhmmss(this, mir, dtr, registersList);
                            default:
                                return new DateDDMM(this, mir, dtr, registersList);
                        }
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Leaves Parent_ID and Index as they are, which is what loading needs; AddItem sets both
        /// before calling this.
        /// </summary>
        protected void addToList(Item item)
        {
            items.Add(item);
            node.Nodes.Add(item.Node);
        }

        /// <summary>
        /// Puts a new or pasted item on this page, on top of the others.
        /// </summary>
        public void AddItem(Item item)
        {
            item.Parent_ID = ID;
            // Index is taken before the item is added, so it goes last and is drawn on top. On a
            // page with 4 items, the new one gets Index 4.
            item.Index = items.Count;
            addToList(item);
            SelectedItem = item;
        }

        /// <summary>
        /// Takes an item off this page and out of the tables.
        /// </summary>
        public void RemoveItem(Item item)
        {
            // The selection is cleared first, so the frame is never drawn for an item that is no
            // longer on the page.
            if (SelectedItem == item)
                SelectedItem = null;
            items.Remove(item);
            item.Node.Remove();
            // For a MainItem this takes its MainItem row out of the table, then runs the base
            // removal.
            item.Remove();
            // Renumbers the remaining items so Index runs from 0 to Count-1 with no gap. For
            // example, removing Index 1 from items 0, 1, 2 gives the last item Index 1.
            foreach (Item i in items)
                i.Index = items.IndexOf(i);
            Invalidate();
        }

        /// <summary>
        /// The topmost item under the point, or null.
        /// </summary>
        public Item ItemAt(int x, int y)
        {
            // Walks from the end because later items are painted on top, so where items overlap
            // the one that is visible wins.
            for (int i = items.Count - 1; i >= 0; i--)
                if (((Item)items[i]).IsSelected(x, y))
                    return (Item)items[i];
            return null;
        }

        public ArrayList Items
        {
            get { return items; }
        }

        public Item SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                UpdateSelectionArea();
            }
        }

        public TreeNode Node
        {
            get { return node; }
        }

        public virtual int ID
        {
            get { return data.ID; }
        }

        public virtual int Parent_ID
        {
            get { return data.Parent_ID; }
            set { data.Parent_ID = value; }
        }

        public virtual int Index
        {
            get { return data.Index; }
            set { data.Index = value; }
        }

        /// <summary>
        /// Each MainItem gets both the old and the new colour so that parts painted in the old
        /// background can follow the change. The null check covers any call made before the
        /// constructor has created the list.
        /// </summary>
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                Color old = base.BackColor;
                base.BackColor = value;
                storeColors();
                if (items != null)
                    foreach (Item i in items)
                        if (i is MainItem)
                            ((MainItem)i).UpdateBackColor(old, value);
            }
        }

        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
                storeColors();
            }
        }

        /// <summary>
        /// Colours are stored as ARGB ints, the same form Color.FromArgb reads back when a page is
        /// loaded. The method is virtual so that an IconMenu writes to its own row.
        /// </summary>
        protected virtual void storeColors()
        {
            if (data == null)
                return;
            data.ForeColor = ForeColor.ToArgb();
            data.BackgroundColor = BackColor.ToArgb();
        }

        /// <summary>
        /// The colour that stands for a transparent background on this page.
        /// </summary>
        public Color InvisibleColor
        {
            get { return invisibleColor; }
            set
            {
                invisibleColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The new table and list are kept for items created later, and each MainItem is given the
        /// list it offers as hide variable choices.
        /// </summary>
        public void RegsUpdate(CtrlConf.RegisterDataTable regTab, ArrayList regList)
        {
            registersTable = regTab;
            registersList = regList;
            foreach (Item i in items)
                if (i is MainItem)
                    ((MainItem)i).RegsUpdate(regTab, regList);
            Invalidate();
        }

        /// <summary>
        /// Removes the page's items and its own row.
        /// </summary>
        public virtual void Remove()
        {
            // Walks a copy of the list, so the loop does not depend on whether an item's Remove
            // touches this list. Tree nodes are not removed here.
            foreach (Item i in new ArrayList(items))
                i.Remove();
            items.Clear();
            // The row is null for an IconMenu; its override removes its IconMenu row after this
            // method returns.
            if (data != null)
                MainPageTable.RemoveMainPageRow(data);
        }

        /// <summary>
        /// Moves the selection frame to where the selected item now is.
        /// </summary>
        public void UpdateSelectionArea()
        {
            selectionArea = selectedItem == null ? Rectangle.Empty : selectedItem.Bound;
            Invalidate();
        }

        /// <summary>
        /// This and GetCurrentLang ask the display the page belongs to, so items reach the
        /// display's settings through their page.
        /// </summary>
        public bool AdvancedGDI()
        {
            return hmi.AdvancedGDI();
        }

        public int GetCurrentLang()
        {
            return hmi.GetCurrentLang();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // For a back colour with alpha below 255, the page is filled with the invisible colour
            // first, so transparent parts show in that colour.
            if (BackColor.A < 255)
                g.Clear(invisibleColor);
            // Items are painted in list order, so a later item covers an earlier one, and the
            // selection frame is drawn over all of them.
            foreach (Item i in items)
                i.Paint(g);
            if (selectedItem != null)
            {
                Pen p = new Pen(Color.Yellow, 1);
                p.DashStyle = DashStyle.Dash;
                selectedItem.DrawSelectionFrame(g, p);
            }
            base.OnPaint(e);
        }
    }

    /// <summary>
    /// The icon menu page: icon items in an IconMenu row of the display.
    /// </summary>
    public class IconMenu : MainPage
    {
        public static CtrlMain.IconMenuDataTable IconMenuTable = new CtrlMain.IconMenuDataTable();

        /// <summary>
        /// Hides the base class's row field, which stays null for an icon menu.
        /// </summary>
        private CtrlMain.IconMenuRow data;

        public IconMenu(TreeNode n, HMI_MainPages h, CtrlMain.IconMenuRow imr, ArrayList regList, CtrlConf.LanguagesDataTable ln)
            : base(n, h, regList, ln)
        {
            data = imr;
            if (!Convert.IsDBNull(data["BackgroundColor"]))
                base.BackColor = Color.FromArgb(data.BackgroundColor);
            if (!Convert.IsDBNull(data["ForeColor"]))
                base.ForeColor = Color.FromArgb(data.ForeColor);
            // Icon items are ordered by Index like page items and are always built as
            // IconMenuItem. addToList keeps the Parent_ID and Index read from the file.
            CtrlMain.IconMenuItemRow[] rows = data.GetIconMenuItemRows();
            Array.Sort(rows, delegate (CtrlMain.IconMenuItemRow a, CtrlMain.IconMenuItemRow b) { return a.Index.CompareTo(b.Index); });
            foreach (CtrlMain.IconMenuItemRow r in rows)
            {
                addToList(new IconMenuItem(this, r, regList, ln));
            }
        }

        /// <summary>
        /// A new icon menu's row is given the default colours and then added to the table; unlike a
        /// new page, it gets no Index.
        /// </summary>
        public IconMenu(TreeNode n, HMI_MainPages h, ArrayList regList)
            : base(n, h, regList, null)
        {
            data = IconMenuTable.NewIconMenuRow();
            storeColors();
            IconMenuTable.AddIconMenuRow(data);
        }

        public override int ID
        {
            get { return data.ID; }
        }

        public override int Parent_ID
        {
            get { return data.Parent_ID; }
            set { data.Parent_ID = value; }
        }

        // The icon menu is not numbered among the main pages.
        public override int Index
        {
            get { return 0; }
        }

        protected override void storeColors()
        {
            if (data == null)
                return;
            data.ForeColor = ForeColor.ToArgb();
            data.BackgroundColor = BackColor.ToArgb();
        }

        /// <summary>
        /// base.Remove first takes out the rows of the menu's items, then the menu's own row is
        /// removed.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            IconMenuTable.RemoveIconMenuRow(data);
        }
    }

    /// <summary>
    /// The "page/pages" label in the corner of a display with several main pages.
    /// </summary>
    public class PageLabel : Label
    {
        public PageLabel()
        {
            // AutoSize makes the label as wide as its text.
            AutoSize = true;
            Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold);
        }
    }
}
