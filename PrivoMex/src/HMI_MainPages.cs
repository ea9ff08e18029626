/*
 * A Windows Forms control that edits a set of HMI screen pages for one display size and shows one
 * page at a time inside a central panel. Its page list, the tree nodes it fills, and one row in a
 * static shared table all describe the same pages. Constructing from a row and then calling
 * SetupMainPages builds pages from stored data. The add, remove, navigate and icon menu buttons
 * change the list and then go through the CurrentPageIndex setter, which swaps the visible page
 * and updates the page counter label.
 */
namespace PrivoMex
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    using static PrivoMex.XML.CtrlConf;
    using static PrivoMex.XML.CtrlMain;

    public class HMI_MainPages : UserControl
    {
        private Button buttonRemovePage;
        private Button buttonAddPage;
        private Button buttonNextPage;
        private Button buttonPrevPage;
        private Panel panelButton;
        private Button buttonBackground;
        private IContainer components;
        public Panel panel;
        /// <summary>
        /// Shared by every instance. The second constructor appends a new row to this table, and
        /// Clear replaces the table with an empty one.
        /// </summary>
        public static HMIDataTable HMITable;
        private HMIRow data;
        /// <summary>
        /// Holds 0xff (or any out-of-range value) as a "no page shown" marker. Setting the field to
        /// 0xff before assigning CurrentPageIndex forces the setter to reload the panel even when
        /// the target index is unchanged.
        /// </summary>
        private byte currentPageIndex;
        /// <summary>
        /// Holds the icon menu, when there is one, at position 0, followed by the main pages. It
        /// must stay in the same order as treeNodes, because ReorderPages rebuilds it from the node
        /// order.
        /// </summary>
        private ArrayList mainPage;
        private IconMenu iconMenu;
        private ArrayList registersList;
        private RegisterDataTable registersTable;
        private TreeNodeCollection treeNodes;
        private MainPagesEditorForm parentForm;
        private TreeView treeViewElements;
        private Button buttonIconMenu;
        private PageLabel pageLabel;

        static HMI_MainPages()
        {
            HMITable = new HMIDataTable();
        }

        public static void Clear()
        {
            // The old table is replaced, not emptied, so instances built earlier keep rows that
            // belong to the discarded table.
            HMITable = new HMIDataTable();
            MainPage.Clear();
        }

        public HMI_MainPages()
        {
            this.InitializeComponent();
        }

        public HMI_MainPages(HMIRow hr,
            MenuItemDataTable menuTab,
            RegisterDataTable regTab,
            ArrayList regList,
            TreeNodeCollection tnc,
            MainPagesEditorForm mpef,
            TreeView tve)
        {
            this.RegistersList = regList;
            this.RegistersTable = regTab;
            this.TreeNodes = tnc;
            this.parentForm = mpef;
            this.treeViewElements = tve;
            this.mainPage = new ArrayList();
            this.iconMenu = null;
            this.InitializeComponent();
            // The extra 50 pixels cover the two 25-pixel side navigation buttons, and the extra 45
            // cover the bottom button strip. A 320x240 row therefore gives a 370x285 control named
            // "320x240".
            base.Width = hr.Width + 50;
            base.Height = hr.Height + 45;
            base.Name = hr.Width.ToString() + "x" + hr.Height.ToString();
            this.panel.DragDrop += mpef.MainPage_DragDrop;
            this.panel.DragEnter += mpef.MainPage_DragEnter;
            this.panel.PreviewKeyDown += mpef.hmi_MainPages_PreviewKeyDown;
            this.pageLabel = new PageLabel();
            this.pageLabel.TabStop = false;
            this.panel.Controls.Add(this.pageLabel);
            this.data = hr;
            if (Convert.IsDBNull(this.data["Background"]))
            {
                this.panel.BackgroundImage = null;
            }
            else
            {
                // The loaded bitmap is copied and the original disposed, so GDI+ does not keep the
                // image file locked.
                Bitmap bitmap = new Bitmap(Project.ProjectFolder + this.data.Background);
                this.panel.BackgroundImage = new Bitmap(bitmap);
                bitmap.Dispose();
            }
            // Unlike the other constructor, this one sets the button states right away. The other
            // leaves the designer defaults, which have remove, background, next and previous
            // disabled.
            this.buttonUpdateEnabled();
        }

        public HMI_MainPages(int width,
            int height,
            MenuItemDataTable menuTab,
            RegisterDataTable regTab,
            ArrayList regList,
            TreeNodeCollection tnc,
            MainPagesEditorForm mpef,
            TreeView tve)
        {
            this.RegistersList = regList;
            this.RegistersTable = regTab;
            this.TreeNodes = tnc;
            this.parentForm = mpef;
            this.treeViewElements = tve;
            this.mainPage = new ArrayList();
            this.iconMenu = null;
            this.InitializeComponent();
            base.Width = width + 50;
            base.Height = height + 45;
            base.Name = width.ToString() + "x" + height.ToString();
            this.panel.DragDrop += mpef.MainPage_DragDrop;
            this.panel.DragEnter += mpef.MainPage_DragEnter;
            this.panel.PreviewKeyDown += mpef.hmi_MainPages_PreviewKeyDown;
            // The new row is added to the shared table immediately, so pages created later can
            // take this row's ID as their Parent_ID.
            this.data = HMITable.NewHMIRow();
            this.data.Width = (ushort)width;
            this.data.Height = (ushort)height;
            HMITable.AddHMIRow(this.data);
            this.pageLabel = new PageLabel();
            this.pageLabel.TabStop = false;
            this.pageLabel.Visible = false;
            this.panel.Controls.Add(this.pageLabel);
        }

        /// <summary>
        /// Rebuilds the page list and tree from the data row: an icon menu first, if one exists,
        /// then main pages in order of their stored Index. Only the first icon menu row is used.
        /// </summary>
        public void SetupMainPages()
        {
            this.treeNodes.Clear();
            this.mainPage.Clear();
            this.iconMenu = null;
            IconMenuRow[] iconMenuRows = this.data.GetIconMenuRows();
            if (iconMenuRows.Length != 0)
            {
                TreeNode node = new TreeNode("Icon Menu");
                IconMenu page = new IconMenu(
                    node,
                    this,
                    iconMenuRows[0],
                    this.registersList,
                    this.parentForm.LangData);

                node.Tag = new object[] { page, TreeNodeItemType.MainPage };
                this.iconMenu = page;
                this.mainPage.Add(page);
                this.parentForm.AddMainPageEvents(page);
                this.treeNodes.Add(node);
            }
            MainPageRow[] mainPageRows = this.data.GetMainPageRows();
            // For each position i, the inner loop finds the row whose Index equals i. A row with
            // no stored Index is given i on the spot and taken for that slot. If nothing matches
            // i, the slot is skipped, so node labels use the running page count rather than i.
            for (int i = 0; i < mainPageRows.Length; i++)
            {
                MainPageRow mpr = null;
                foreach (MainPageRow row2 in mainPageRows)
                {
                    if (row2["Index"] == DBNull.Value)
                    {
                        row2.Index = i;
                    }
                    if (row2.Index == i)
                    {
                        mpr = row2;
                        break;
                    }
                }
                if (mpr != null)
                {
                    TreeNode node2 = new TreeNode("Main Page " + (this.mainPage.Count + 1).ToString());
                    MainPage page2 = new MainPage(
                        node2,
                        this,
                        mpr,
                        this.registersTable,
                        this.registersList,
                        this.parentForm.LangData);

                    node2.Tag = new object[] { page2, TreeNodeItemType.MainPage };
                    this.mainPage.Add(page2);
                    this.parentForm.AddMainPageEvents(page2);
                    this.treeNodes.Add(node2);
                }
            }
            // The previous index is restored through the setter after forcing the field to 0xff,
            // so the page object at that position is placed into the emptied panel. An index past
            // the end is clamped to the last page.
            byte currentPageIndex = this.currentPageIndex;
            this.currentPageIndex = 0xff;
            this.CurrentPageIndex = currentPageIndex;
        }

        public bool AdvancedGDI()
        {
            // True for every size except the 370x285 control made from a 320x240 page. For that
            // size, buttonUpdateEnabled disables the background and icon menu buttons.
            return ((base.Width != 370) || (base.Height != 285));
        }

        public void RegsUpdate(RegisterDataTable regTab, ArrayList regList)
        {
            this.registersList = regList;
            this.registersTable = regTab;
            // The icon menu sits in the same list and is cast to MainPage here, so it also
            // receives the new register data.
            foreach (MainPage page in this.mainPage)
            {
                page.RegsUpdate(regTab, regList);
            }
        }

        public ArrayList RegistersList
        {
            get
            {
                return this.registersList;
            }
            set
            {
                this.registersList = value;
            }
        }

        public Color InvisibleColor
        {
            set
            {
                foreach (MainPage page in this.mainPage)
                {
                    page.InvisibleColor = value;
                }
            }
        }

        public RegisterDataTable RegistersTable
        {
            get
            {
                return this.registersTable;
            }
            set
            {
                this.registersTable = value;
            }
        }

        public TreeNodeCollection TreeNodes
        {
            get
            {
                return this.treeNodes;
            }
            set
            {
                this.treeNodes = value;
            }
        }

        /// <summary>
        /// Appends a page after any existing ones and links it to this HMI through Parent_ID. It
        /// does not attach the editor's page events; buttonAddPage_Click does that afterwards.
        /// </summary>
        public MainPage AddPage()
        {
            byte count = (byte) this.mainPage.Count;
            TreeNode node = new TreeNode("Main Page " + (this.mainPage.Count + 1).ToString());
            MainPage page = new MainPage(node, this, this.registersTable, this.registersList);
            node.Tag = new object[] { page, TreeNodeItemType.MainPage };
            this.mainPage.Add(page);
            page.Parent_ID = this.data.ID;
            this.treeNodes.Add(node);
            // For the first page nothing is in the panel yet, so the 0xff reset forces the setter
            // to show page 0.
            if (count == 0)
            {
                this.currentPageIndex = 0xff;
                CurrentPageIndex = 0;
            }
            return page;
        }

        /// <summary>
        /// Removes the page at the given position. An out-of-range index only refreshes the tree
        /// selection and the buttons.
        /// </summary>
        public void RemovePage(byte index)
        {
            if (index < this.mainPage.Count)
            {
                // Before removal, the view moves off the doomed page to the next page, or to the
                // previous one when it is the last. Example with 3 pages, current 1, removing 1:
                // the view moves to 2, the list shrinks, 1 < 2 lowers current to 1, and the page
                // formerly at 2 is shown.
                if (index == this.CurrentPageIndex)
                {
                    if (this.CurrentPageIndex < (this.mainPage.Count - 1))
                    {
                        this.CurrentPageIndex = (byte)(this.CurrentPageIndex + 1);
                    }
                    else
                    {
                        this.CurrentPageIndex = (byte)(this.CurrentPageIndex - 1);
                    }
                }
                MainPage mainPage = (MainPage)this.mainPage[index];
                mainPage.Node.Remove();
                this.mainPage.RemoveAt(index);
                // Removing a page before the current one shifts the list, so the index is lowered
                // to keep the same page visible. In the other cases the removed page is taken out
                // of the panel directly. With a single page, current becomes (byte)(0-1)=255, is
                // clamped back to 0, and the page is detached here.
                if (index < this.CurrentPageIndex)
                {
                    this.CurrentPageIndex = (byte)(this.CurrentPageIndex - 1);
                }
                else
                {
                    this.panel.Controls.Remove(mainPage);
                }
                mainPage.Remove();
                if (mainPage == this.iconMenu)
                {
                    this.iconMenu = null;
                }
                // Renumbering runs after every removal, so labels and stored Index values stay
                // contiguous.
                this.ReorderPages();
            }
            if (this.CurrentPage != null)
            {
                this.treeViewElements.SelectedNode = this.CurrentPage.Node;
            }
            else
            {
                this.treeViewElements.SelectedNode = null;
            }
            this.buttonUpdateEnabled();
        }

        /// <summary>
        /// Rebuilds the page list from the current tree node order. Nodes are relabelled and
        /// non-icon pages get Index values 0, 1, 2, skipping the icon menu. The page that was
        /// current is found again at its new position; if there was none, index 0 is used.
        /// </summary>
        public void ReorderPages()
        {
            MainPage currentPage = this.CurrentPage;
            byte newPageIndex = 0;

            this.mainPage.Clear();
            byte emptyTabID = 0x00;

            foreach (TreeNode node in this.treeNodes)
            {
                MainPage item = (MainPage)((object[])node.Tag)[0];
                if (this.iconMenu == item)
                {
                    node.Text = "Icon Menu";
                }
                else
                {
                    node.Text = "Main Page " + (emptyTabID + 1).ToString();
                }
                if (currentPage == item)
                {
                    newPageIndex = (byte)this.mainPage.Count;
                }
                this.mainPage.Add(item);
                if (this.iconMenu != item)
                {
                    item.Index = emptyTabID;
                    emptyTabID = (byte)(emptyTabID + 1);
                }
            }
            this.CurrentPageIndex = newPageIndex;
        }

        private void buttonUpdateEnabled()
        {
            if (this.PagesCount == 0)
            {
                this.buttonRemovePage.Enabled = false;
                this.buttonBackground.Enabled = false;
            }
            else
            {
                this.buttonRemovePage.Enabled = true;
                this.buttonBackground.Enabled = true;
            }
            // The icon menu button is only switched on here, and only when no icon menu exists and
            // the size is not 320x240.
            if (!this.AdvancedGDI())
            {
                this.buttonBackground.Enabled = false;
                this.buttonIconMenu.Enabled = false;
            }
            else if (this.iconMenu == null)
            {
                this.buttonIconMenu.Enabled = true;
            }
            if (this.CurrentPageIndex == 0)
            {
                this.buttonPrevPage.Enabled = false;
            }
            else
            {
                this.buttonPrevPage.Enabled = true;
            }
            // PagesCount - 1 is computed as an int, so with zero pages it is -1 and never equals
            // the index.
            if (this.CurrentPageIndex == (this.PagesCount - 1))
            {
                this.buttonNextPage.Enabled = false;
            }
            else
            {
                this.buttonNextPage.Enabled = true;
            }
        }

        public byte PagesCount
        {
            get
            {
                return (byte) this.mainPage.Count;
            }
            set
            {
            }
        }

        public byte CurrentPageIndex
        {
            get
            {
                return this.currentPageIndex;
            }
            // When the list is empty, the value is stored without clamping and the panel is left
            // unchanged.
            set
            {
                if (this.mainPage.Count > 0)
                {
                    // A value equal to or greater than the page count is clamped to the last page;
                    // for example 0xff with 3 pages becomes 2.
                    if (value >= this.mainPage.Count)
                    {
                        value = (byte)(this.mainPage.Count - 1);
                    }
                    if (this.currentPageIndex != value)
                    {
                        // The panel holds only the visible page and the page label. Both are
                        // re-added after clearing so the label is not lost along with the old
                        // page.
                        if (this.panel.Controls.Count > 0)
                        {
                            this.panel.Controls.Clear();
                        }
                        this.panel.Controls.Add((UserControl)this.mainPage[value]);
                        this.panel.Controls.Add(this.pageLabel);
                        ((UserControl) this.mainPage[value]).Dock = DockStyle.Fill;
                    }
                }
                this.currentPageIndex = value;
                // The "n/total" counter appears only with two or more pages on a page at most 320
                // pixels wide. It sits in the panel's top-right corner and takes the page's
                // colours. Example: the second of three pages shows "2/3".
                if ((this.mainPage.Count > 1) && (((MainPage)this.mainPage[this.currentPageIndex]).Width <= 320))
                {
                    this.pageLabel.Visible = true;
                    this.pageLabel.Text = (this.CurrentPageIndex + 1).ToString() + "/" + this.mainPage.Count.ToString();
                    this.pageLabel.Location = new Point(this.panel.Width - this.pageLabel.Width, 0);
                    this.pageLabel.ForeColor = this.CurrentPage.ForeColor;
                    this.pageLabel.BackColor = this.CurrentPage.BackColor;
                    this.pageLabel.Invalidate();
                }
                else
                {
                    this.pageLabel.Visible = false;
                }
            }
        }

        public MainPage CurrentPage
        {
            get
            {
                // Null whenever the index is out of range, including the 0xff marker and an empty
                // list. Callers that read .Node on it assume at least one page.
                if (this.mainPage.Count <= this.currentPageIndex)
                {
                    return null;
                }
                return (MainPage)this.mainPage[this.currentPageIndex];
            }
        }

        public bool IsCurrentIconMenu
        {
            get
            {
                // A plain reference comparison, so it is also true when there are no pages and no
                // icon menu.
                return (this.CurrentPage == this.iconMenu);
            }
        }

        public void SetCurrentPage(MainPage mi)
        {
            // IndexOf returns -1 for a page not in the list. Cast to byte this becomes 255, which
            // the setter clamps to the last page.
            this.CurrentPageIndex = (byte)this.mainPage.IndexOf(mi);
            this.buttonUpdateEnabled();
        }

        /// <summary>
        /// Assumes a current page exists.
        /// </summary>
        public void MainPageColor()
        {
            this.pageLabel.ForeColor = this.CurrentPage.ForeColor;
            this.pageLabel.BackColor = this.CurrentPage.BackColor;
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Arrow keys are reported as not handled, so they are not used to move focus between
            // controls and reach the control's key handling instead.
            if (((keyData != Keys.Down) && (keyData != Keys.Up)) && ((keyData != Keys.Left) && (keyData != Keys.Right)))
            {
                return base.ProcessDialogKey(keyData);
            }
            return false;
        }

        public void SetFocus()
        {
            this.panel.Focus();
        }

        public int GetCurrentLang()
        {
            return this.parentForm.GetCurrentLang();
        }

        private void buttonAddPage_Click(object sender, EventArgs e)
        {
            MainPage page = this.AddPage();
            this.parentForm.AddMainPageEvents(page);
            // Shows the page just appended and selects its tree node so the tree follows the
            // panel.
            this.CurrentPageIndex = (byte) (this.PagesCount - 1);
            this.treeViewElements.SelectedNode = this.CurrentPage.Node;
        }

        private void buttonNextPage_Click(object sender, EventArgs e)
        {
            this.CurrentPageIndex = (byte)(this.CurrentPageIndex + 1);
            this.treeViewElements.SelectedNode = this.CurrentPage.Node;
        }

        private void buttonPrevPage_Click(object sender, EventArgs e)
        {
            // From index 0 the byte wraps to 255, and the setter clamps that to the last page.
            this.CurrentPageIndex = (byte)(this.CurrentPageIndex - 1);
            this.treeViewElements.SelectedNode = this.CurrentPage.Node;
        }

        private void buttonRemovePage_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this,
                "Are you sure you want to delete this page",
                "Confirmation",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                this.RemovePage(this.CurrentPageIndex);
            }
        }

        private void buttonBackground_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "Image Files(*.jpg;*.bmp;*.gif;*.png)|*.jpg;*.bmp;*.gif;*.png",
                InitialDirectory = Environment.CurrentDirectory,
                CheckFileExists = false,
                CheckPathExists = false
            };
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                Bitmap bitmap = null;
                try
                {
                    bitmap = new Bitmap(dialog.FileName);
                }
                catch (Exception)
                {
                }
                // A file that cannot be loaded as a bitmap removes the background and stores an
                // empty name.
                if (bitmap == null)
                {
                    this.panel.BackgroundImage = null;
                    this.data.Background = "";
                }
                else if ((bitmap.Height != this.data.Height) || (((float) bitmap.Width) > (((float) this.data.Width) * 1.5f)))
                {
                    MessageBox.Show(this, 
                        "Height of image should be the same as HMI height.\r\nWidth of image could be the same or maximum 150% of HMI width",
                        "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                }
                else
                {
                    this.panel.BackgroundImage = new Bitmap(bitmap);
                    bitmap.Dispose();
                    // The image is stored in the project folder under its base name with a .png
                    // extension. If a file with that name already exists, it is kept and simply
                    // referenced.
                    string fileName = Path.GetFileName(dialog.FileName);
                    fileName = fileName.Substring(0, fileName.LastIndexOf('.'));
                    fileName = fileName + ".png";
                    if (!File.Exists(Project.ProjectFolder + fileName))
                    {
                        this.panel.BackgroundImage.Save(Project.ProjectFolder + fileName);
                    }
                    this.data.Background = fileName;
                }
                Environment.CurrentDirectory = Path.GetDirectoryName(dialog.FileName);
            }
            dialog.Dispose();
        }

        private void buttonIconMenu_Click(object sender, EventArgs e)
        {
            if (this.iconMenu == null)
            {
                TreeNode node = new TreeNode("Icon Menu");
                IconMenu page = new IconMenu(node, this, this.registersList);
                node.Tag = new object[] { page, TreeNodeItemType.MainPage };
                // The icon menu always takes position 0 in both the list and the tree, shifting
                // every main page up by one.
                this.mainPage.Insert(0, page);
                this.iconMenu = page;
                page.Parent_ID = this.data.ID;
                this.treeNodes.Insert(0, node);
                this.parentForm.AddMainPageEvents(page);
                // In both branches the 0xff marker forces the panel to reload and show the icon
                // menu at index 0.
                this.currentPageIndex = 0xff;
                this.CurrentPageIndex = 0;
                this.treeViewElements.SelectedNode = this.CurrentPage.Node;
            }
            else
            {
                this.currentPageIndex = 0xff;
                this.CurrentPageIndex = 0;
                this.treeViewElements.SelectedNode = this.CurrentPage.Node;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Fixed layout: each side button is 25 pixels wide, the bottom strip is 45 high, and the
        /// whole control starts at 370x285 around a 320x240 page panel. These numbers match the
        /// margins added in the constructors and the size test in AdvancedGDI.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonRemovePage = new Button();
            this.buttonAddPage = new Button();
            this.buttonNextPage = new Button();
            this.buttonPrevPage = new Button();
            this.panelButton = new Panel();
            this.buttonBackground = new Button();
            this.panel = new Panel();
            this.buttonIconMenu = new Button();
            this.panelButton.SuspendLayout();
            base.SuspendLayout();
            this.buttonRemovePage.Enabled = false;
            this.buttonRemovePage.Font = new Font("Microsoft Sans Serif", 15.75f, FontStyle.Bold, GraphicsUnit.Point, 238);
            this.buttonRemovePage.ForeColor = Color.Black;
            this.buttonRemovePage.Location = new Point(0x42, 4);
            this.buttonRemovePage.Name = "buttonRemovePage";
            this.buttonRemovePage.Size = new Size(0x35, 0x26);
            this.buttonRemovePage.TabIndex = 4;
            this.buttonRemovePage.Text = "x";
            this.buttonRemovePage.UseVisualStyleBackColor = true;
            this.buttonRemovePage.Click += new EventHandler(this.buttonRemovePage_Click);
            this.buttonAddPage.Font = new Font("Microsoft Sans Serif", 15.75f, FontStyle.Bold, GraphicsUnit.Point, 238);
            this.buttonAddPage.ForeColor = Color.Black;
            this.buttonAddPage.Location = new Point(5, 4);
            this.buttonAddPage.Name = "buttonAddPage";
            this.buttonAddPage.Size = new Size(0x35, 0x26);
            this.buttonAddPage.TabIndex = 3;
            this.buttonAddPage.Text = "+";
            this.buttonAddPage.UseVisualStyleBackColor = true;
            this.buttonAddPage.Click += new EventHandler(this.buttonAddPage_Click);
            this.buttonNextPage.Dock = DockStyle.Right;
            this.buttonNextPage.Enabled = false;
            this.buttonNextPage.Font = new Font("Microsoft Sans Serif", 15.75f, FontStyle.Bold, GraphicsUnit.Point, 238);
            this.buttonNextPage.ForeColor = Color.Black;
            this.buttonNextPage.Location = new Point(0x159, 0);
            this.buttonNextPage.Name = "buttonNextPage";
            this.buttonNextPage.Size = new Size(0x19, 240);
            this.buttonNextPage.TabIndex = 2;
            this.buttonNextPage.Text = ">";
            this.buttonNextPage.UseVisualStyleBackColor = true;
            this.buttonNextPage.Click += new EventHandler(this.buttonNextPage_Click);
            this.buttonPrevPage.Dock = DockStyle.Left;
            this.buttonPrevPage.Enabled = false;
            this.buttonPrevPage.Font = new Font("Microsoft Sans Serif", 15.75f, FontStyle.Bold, GraphicsUnit.Point, 238);
            this.buttonPrevPage.ForeColor = Color.Black;
            this.buttonPrevPage.Location = new Point(0, 0);
            this.buttonPrevPage.Name = "buttonPrevPage";
            this.buttonPrevPage.Size = new Size(0x19, 240);
            this.buttonPrevPage.TabIndex = 1;
            this.buttonPrevPage.Text = "<";
            this.buttonPrevPage.UseVisualStyleBackColor = true;
            this.buttonPrevPage.Click += new EventHandler(this.buttonPrevPage_Click);
            this.panelButton.Controls.Add(this.buttonIconMenu);
            this.panelButton.Controls.Add(this.buttonBackground);
            this.panelButton.Controls.Add(this.buttonRemovePage);
            this.panelButton.Controls.Add(this.buttonAddPage);
            this.panelButton.Dock = DockStyle.Bottom;
            this.panelButton.Location = new Point(0, 240);
            this.panelButton.Name = "panelButton";
            this.panelButton.Size = new Size(370, 0x2d);
            this.panelButton.TabIndex = 5;
            this.buttonBackground.Enabled = false;
            this.buttonBackground.Font = new Font("Microsoft Sans Serif", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 238);
            this.buttonBackground.ForeColor = Color.Black;
            this.buttonBackground.Location = new Point(0x9d, 4);
            this.buttonBackground.Name = "buttonBackground";
            this.buttonBackground.Size = new Size(0x62, 0x26);
            this.buttonBackground.TabIndex = 5;
            this.buttonBackground.Text = "Background";
            this.buttonBackground.UseVisualStyleBackColor = true;
            this.buttonBackground.Click += new EventHandler(this.buttonBackground_Click);
            this.panel.AllowDrop = true;
            this.panel.BackColor = Color.FromArgb(0x40, 0x40, 0x40);
            this.panel.Dock = DockStyle.Fill;
            this.panel.Location = new Point(0x19, 0);
            this.panel.Name = "panel";
            this.panel.Size = new Size(320, 240);
            this.panel.TabIndex = 6;
            this.buttonIconMenu.Enabled = false;
            this.buttonIconMenu.Font = new Font("Microsoft Sans Serif", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 238);
            this.buttonIconMenu.ForeColor = Color.Black;
            this.buttonIconMenu.Location = new Point(0x108, 4);
            this.buttonIconMenu.Name = "buttonIconMenu";
            this.buttonIconMenu.Size = new Size(0x62, 0x26);
            this.buttonIconMenu.TabIndex = 6;
            this.buttonIconMenu.Text = "Icon Menu";
            this.buttonIconMenu.UseVisualStyleBackColor = true;
            this.buttonIconMenu.Click += new EventHandler(this.buttonIconMenu_Click);
            base.AllowDrop = true;
            this.BackColor = SystemColors.Control;
            base.Controls.Add(this.panel);
            base.Controls.Add(this.buttonNextPage);
            base.Controls.Add(this.buttonPrevPage);
            base.Controls.Add(this.panelButton);
            this.Font = new Font("Arial", 20.25f, FontStyle.Regular, GraphicsUnit.Point, 238);
            this.ForeColor = Color.White;
            base.Location = new Point(4, 0x16);
            this.Margin = new Padding(8, 7, 8, 7);
            base.Name = "HMI_MainPages";
            base.Size = new Size(370, 0x11d);
            this.panelButton.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
