using System.Windows.Forms;
using System.Drawing;

namespace PrivoMex
{
    // this class is the common parent for the item classes that actually do anything.
    public class Item
    {
        // this node can be thought of as a representation of this item in the item list in
        // the tree view.
        private TreeNode node;
        // when this item is selected, this will get populated with the correct controls to allow you
        // to edit the parts of the item relevant to the control.
        protected DataGridView dataGridView;
        // this is a flag raised the first time the items get displayed.
        // it is used for things that only need to get done once.
        protected bool init;
        // the parent of this item is the mainpage.
        protected MainPage Parent;

        // this is the constructor for the Item.  It takes the mainpage for its parent, the string to display
        // in the tree control and the type of the tree node.
        public Item(MainPage p, string n, TreeNodeItemType t)
        {
            Parent = p;
            node = new TreeNode(n);
            // we save in the node a reference to this item, as well as the type of node.
            // this helps us more quickly identify near the start of the sequence dealing with
            // mouse up and mouse down events, without having to search an explicit list of nodes.
            node.Tag = new object[] { this, t };
        }

        // overridden to remove the item's data when it is deleted.
        public virtual void Remove()
        {
        }

        // when we insert an item into a previously deleted space, this method redefines the parent 
        // of the item.
        public virtual void Insert(MainPage parent)
        {
            // Only the parent reference is restored here; subclasses re-add their own table rows
            // before calling this.
            Parent = parent;
        }

        // attribute accessor methods.  they are nearly all self explanatory, so I haven't documented them.
        public TreeNode Node
        {
            get { return node; }
            set { node = value; }
        }

        public virtual string Name
        {
            // The base item has no backing data, so Name, X and Y read as empty or zero and ignore
            // writes until a subclass overrides them.
            get { return ""; }
            set
            {
            }
        }

        public virtual short X
        {
            get { return 0; }
            set
            {
            }
        }

        public virtual short Y
        {
            get { return 0; }
            set
            {
            }
        }

        // this tells whether the given point lies within the area of the item.
        public virtual bool IsSelected(int x, int y)
        {
            // With the base zero-sized Bound this never matches a point, so only items that
            // override Bound can be picked with the mouse.
            return Bound.Contains(x, y);
        }

        // this gives us the area of the control that the item occupies.
        public virtual Rectangle Bound
        {
            get { return new Rectangle(0, 0, 0, 0); }
        }

        // table of contents stuff.
        public virtual int Parent_ID
        {
            get { return 0; }
            set { }
        }

        // the index of the item.
        public virtual int Index
        {
            get { return 0; }
            set { }
        }

        // the location properties are a property that every item has, so the method for updating
        // them in the datagridview lives here rather than in the individual items.
        public void ChangeLocationProperties()
        {
            // Rows 1 and 2 of column 1 are assumed to hold X and Y; this must run only after
            // AddProperties has filled the grid, or dataGridView is null or the rows are missing.
            dataGridView[1, 1].Value = X;
            dataGridView[1, 2].Value = Y;
        }

        // this is our drawing method.  We use the Graphics g passed in to draw a basic representation
        // of the item.
        public virtual void Paint(Graphics g)
        {
        }

        // this draws a simple rectangle around the item when it is being "edited" by the user,
        // using the pen that is passed in.
        public virtual void DrawSelectionFrame(Graphics g, Pen p)
        {
            // A zero-sized Bound still draws a single-pixel rectangle at its location.
            g.DrawRectangle(p, Bound);
        }

        // this creates the visible items in the Properties datagridview.
        public virtual void AddProperties(DataGridView dg)
        {
        }

        // basic values-changed event handler for the datagridview in the Properties menu.
        public virtual void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
        }

        // basic column width changed event handler.
        public virtual void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
        }
    }
}
