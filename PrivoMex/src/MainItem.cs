using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using PrivoMex.XML;

namespace PrivoMex
{
    /// <summary>
    /// An item of a main page (static group, variable, date or time field, icon menu item),
    /// kept in a MainItem row linked to its page by Parent_ID. Items built inside another item
    /// have no row of their own (mi_data is null).
    /// </summary>
    public class MainItem : Item
    {
        /// <summary>
        /// The table shared by all items; the main pages editor points it at the file it edits.
        /// </summary>
        public static CtrlMain.MainItemDataTable MainItemTable = new CtrlMain.MainItemDataTable();

        protected CtrlMain.MainItemRow mi_data;
        protected ArrayList registersList;

        public static void Clear()
        {
            MainItemTable = new CtrlMain.MainItemDataTable();
        }

        // an item read from the file
        public MainItem(MainPage p, CtrlMain.MainItemRow mr, ArrayList regList)
            : base(p, mr.Name, TreeNodeItemType.MainPageItem)
        {
            mi_data = mr;
            registersList = regList;
        }

        // an item inside another item
        public MainItem(MainPage p, string n)
            : base(p, n, TreeNodeItemType.MainPageItem)
        {
        }

        // a new item
        public MainItem(MainPage p, string n, MainItemType t, ArrayList regList)
            : base(p, n, TreeNodeItemType.MainPageItem)
        {
            mi_data = MainItemTable.NewMainItemRow();
            mi_data.Name = n;
            // New items are always shown; -1 means no hide variable is chosen.
            mi_data.HideInSimpleHMI = false;
            mi_data.HideFromVariable = false;
            mi_data.HideVarUID = -1;
            mi_data.HideVarBit = 0;
            mi_data.Type = (byte)t;
            mi_data.Index = 0;
            MainItemTable.AddMainItemRow(mi_data);
            registersList = regList;
        }

        public override void Remove()
        {
            if (mi_data != null)
                MainItemTable.RemoveMainItemRow(mi_data);
            base.Remove();
        }

        public override void Insert(MainPage parent)
        {
            if (mi_data != null)
                MainItemTable.AddMainItemRow(mi_data);
            base.Insert(parent);
        }

        /// <summary>
        /// A copy with new rows, added to the tables by Insert; items that cannot be copied
        /// return null.
        /// </summary>
        public virtual Item Copy()
        {
            return null;
        }

        /// <summary>
        /// The element of this item under the point, for items made of static elements.
        /// </summary>
        public virtual StaticItem GetSubSelected(int x, int y)
        {
            return null;
        }

        /// <summary>
        /// Moves a static element into this item (from old_parent) or to another place in it.
        /// Only items made of static elements hold any.
        /// </summary>
        public virtual void AddOrReorderControl(MainItem old_parent, StaticItem item, int old_index, int new_index)
        {
            throw new InvalidOperationException(Name + " holds no static elements.");
        }

        public virtual void RemoveControl(StaticItem si)
        {
            si.Remove();
        }

        public virtual void RemoveFromList(StaticItem si)
        {
            throw new InvalidOperationException(Name + " holds no static elements.");
        }

        /// <summary>
        /// Points the static elements at their tree nodes after the nodes were rebuilt.
        /// </summary>
        public virtual void UpdateNodesPointers(TreeNodeCollection nodes)
        {
            throw new InvalidOperationException(Name + " holds no static elements.");
        }

        /// <summary>
        /// Gives parts drawn in the page's old background colour the new one.
        /// </summary>
        public virtual void UpdateBackColor(Color old_color, Color new_color)
        {
            Parent.Invalidate();
        }

        public virtual MainItemType Type
        {
            get { return mi_data == null ? MainItemType.DummyType : (MainItemType)mi_data.Type; }
        }

        public virtual void RegsUpdate(CtrlConf.RegisterDataTable regTab, ArrayList regList)
        {
            registersList = regList;
        }

        public override int Index
        {
            get { return mi_data == null ? 0 : mi_data.Index; }
            set
            {
                if (mi_data != null)
                    mi_data.Index = value;
            }
        }

        public override int Parent_ID
        {
            get { return mi_data == null ? 0 : mi_data.Parent_ID; }
            set
            {
                if (mi_data != null)
                    mi_data.Parent_ID = value;
            }
        }

        public override string Name
        {
            get { return mi_data == null ? Node.Text : mi_data.Name; }
            set
            {
                if (mi_data != null)
                    mi_data.Name = value;
            }
        }

        /// <summary>
        /// Takes off the grid the buttons, panels and labels an item placed over its cells; the
        /// grid's scroll bars and editing control stay.
        /// </summary>
        public static void RemoveOverlays(DataGridView dg)
        {
            foreach (Control c in new ArrayList(dg.Controls))
                if (!(c is ScrollBar) && !(c is IDataGridViewEditingControl))
                    dg.Controls.Remove(c);
        }

        public override void AddProperties(DataGridView dg)
        {
            init = true;
            dataGridView = dg;
            RemoveOverlays(dataGridView);
            dataGridView.Rows.Clear();
            // Rows 0 to 6 are fixed here; items add theirs from row 7.
            dataGridView.Rows.Add(new object[] { "Name", Name });
            dataGridView.Rows.Add(new object[] { "X", X });
            dataGridView.Rows.Add(new object[] { "Y", Y });
            bool hideSimple = mi_data != null && mi_data.HideInSimpleHMI;
            bool hideVar = mi_data != null && mi_data.HideFromVariable;
            dataGridView.Rows.Add(new object[] { "Hide In Simple HMI", hideSimple });
            dataGridView[1, 3] = new DataGridViewCheckBoxCell();
            dataGridView[1, 3].Value = hideSimple;
            dataGridView.Rows.Add(new object[] { "Hide From Variable", hideVar });
            dataGridView[1, 4] = new DataGridViewCheckBoxCell();
            dataGridView[1, 4].Value = hideVar;
            dataGridView.Rows.Add(new object[] { "Hide Variable", "" });
            DataGridViewComboBoxCell cbc = new DataGridViewComboBoxCell();
            cbc.Items.Add("");
            cbc.Value = "";
            foreach (Variable r in registersList)
            {
                cbc.Items.Add(r.Name);
                if (mi_data != null && mi_data.HideVarUID == r.UID)
                    cbc.Value = r.Name;
            }
            dataGridView[1, 5] = cbc;
            dataGridView.Rows.Add(new object[] { "Hide Variable Bit", mi_data == null ? 0 : mi_data.HideVarBit });
        }

        public override void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            object v = dataGridView[e.ColumnIndex, e.RowIndex].Value;
            try
            {
                switch (e.RowIndex)
                {
                    case 0:
                        Name = v == null ? "" : v.ToString();
                        Node.Text = Name;
                        break;
                    case 1:
                        X = short.Parse(v.ToString());
                        break;
                    case 2:
                        Y = short.Parse(v.ToString());
                        break;
                    case 3:
                        if (mi_data != null)
                            mi_data.HideInSimpleHMI = (bool)v;
                        break;
                    case 4:
                        if (mi_data != null)
                            mi_data.HideFromVariable = (bool)v;
                        break;
                    case 5:
                        if (mi_data == null)
                            break;
                        mi_data.HideVarUID = -1;
                        foreach (Variable r in registersList)
                            if ((string)v == r.Name)
                            {
                                mi_data.HideVarUID = r.UID;
                                break;
                            }
                        break;
                    case 6:
                        if (mi_data == null)
                            break;
                        // a bit of a 32-bit variable
                        mi_data.HideVarBit = Math.Min(byte.Parse(v.ToString()), (byte)31);
                        break;
                }
            }
            catch (Exception)
            {
            }
            Parent.UpdateSelectionArea();
        }
    }
}
