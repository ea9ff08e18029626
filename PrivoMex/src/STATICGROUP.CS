using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using PrivoMex.XML;

namespace PrivoMex
{
    public class StaticGroup : MainItem
    {
        public static XML.CtrlMain.StaticGroupDataTable StaticGroupTable;
        private XML.CtrlMain.StaticGroupRow data;
        protected ArrayList staticElements;

        /// <summary>
        /// static link types W/R
        /// </summary>
        public static string[] Link_Types = { "None", "Change value", "MainPage link", "Menu link", "Alarms menu", "Alarms history" 
			,"HMI settings" , "Charts"
        };
        public static void Clear()
        {
            StaticGroupTable = new XML.CtrlMain.StaticGroupDataTable();
        }

        public StaticGroup(MainPage p, XML.CtrlMain.MainItemRow mr, XML.CtrlMain.StaticGroupRow sgr,
            ArrayList regList, XML.CtrlConf.LanguagesDataTable ln):
            base(p, mr, regList)
        {
            data = sgr;
            staticElements = new ArrayList();
            XML.CtrlMain.StaticItemRow[] data2 = data.GetStaticItemRows();
            for (int i = 0; i < data2.Length; i++)
            {
                foreach (XML.CtrlMain.StaticItemRow si in data2)
                {
                    if (si.Index == i)
                    {
                        StaticItem item = StaticItem.CreateStaticItem(p, si , ln);
                        if (item != null)
                            Node.Nodes.Add(item.Node);
                        staticElements.Add(item);
                    }
                }
            }
        }

        public StaticGroup(MainPage p, TreeNode pn, string n, XML.CtrlMain.StaticGroupRow sgr,
            ArrayList regList, XML.CtrlConf.LanguagesDataTable ln): base(p, n)
        {
            data = sgr;
            staticElements = new ArrayList();
            XML.CtrlMain.StaticItemRow[] data2 = data.GetStaticItemRows();
            for (int i = 0; i < data2.Length; i++)
            {
                foreach (XML.CtrlMain.StaticItemRow si in data2)
                {
                    if (si.Index == i)
                    {
                        StaticItem item = StaticItem.CreateStaticItem(p, si , ln);
                        if (item != null)
                            pn.Nodes.Add(item.Node);
                        staticElements.Add(item);
                    }
                }
            }
        }
        
        public StaticGroup(MainPage p, StaticItem si, ArrayList regList)
          : base(p, "Static Group", MainItemType.StaticGroup, regList)
        {
            data = StaticGroupTable.NewStaticGroupRow();
            data.Parent_ID = mi_data.ID;
            StaticGroupTable.AddStaticGroupRow(data);
            
            si.Parent_ID = data.ID;
            si.Index = 0;
            Node.Nodes.Add(si.Node);

            staticElements = new ArrayList();
            staticElements.Add(si);
        }

		public StaticGroup(MainPage p, string n, int parent_id , int ind) : base(p, n)
		{
			data = StaticGroupTable.NewStaticGroupRow();
			data.Parent_ID = parent_id;
			data.Index = ind;
			StaticGroupTable.AddStaticGroupRow(data);
			
			staticElements = new ArrayList();
		}


        public StaticGroup(MainPage p, XML.CtrlMain.MainItemRow mr, ArrayList regList)
            : base(p, mr, regList)
        {
            staticElements = new ArrayList();
        }

        public StaticGroup(MainPage p, string n) : base(p, n)
        {
            staticElements = new ArrayList();
        }

        public override void Remove()
        {
            StaticGroupTable.RemoveStaticGroupRow(data);
            foreach (object o in staticElements)
                ((StaticItem)o).Remove();
            base.Remove();
        }

        public override Item Copy()
        {
			int org_id;
            XML.CtrlMain.MainItemRow mir = null;
            if (mi_data != null)
            {
                mir = (mi_data.Table.NewRow() as XML.CtrlMain.MainItemRow);
				org_id = mir.ID;
                mir.ItemArray = (object[])mi_data.ItemArray.Clone();
				mir.ID = org_id;
            }
            XML.CtrlMain.StaticGroupRow sgr = (data.Table.NewRow() as XML.CtrlMain.StaticGroupRow);
			org_id = sgr.ID;
            sgr.ItemArray = (object[])data.ItemArray.Clone();
			sgr.ID = org_id;

            StaticGroup sg;
            if (mir != null)
            {
                sgr.Parent_ID = mir.ID;
                sg = new StaticGroup(Parent, mir, registersList);
            }
            else
            {
                sg = new StaticGroup(Parent, "Enum");
            }

            sg.data = sgr;
            foreach (object o in staticElements)
            {
                Item i = ((StaticItem)o).Copy(sgr.ID);
                sg.staticElements.Add(i);
                sg.Node.Nodes.Add(i.Node);
            }

            return sg;
        }

        public void SetStaticGroupParentID(int parent_id)
        {
            data.Parent_ID = parent_id;
        }

        public override void Insert(MainPage parent)
        {
            foreach (object o in staticElements)
            ((StaticItem)o).Insert(parent);
            StaticGroupTable.AddStaticGroupRow(data);
            base.Insert(parent);
        }

        public override bool IsSelected(int x, int y)
        {
            foreach (object o in staticElements)
                if (((StaticItem)o).IsSelected(x, y)) return true;
            return false;
        }

        public override StaticItem GetSubSelected(int x, int y)
        {
            for (int i = staticElements.Count - 1; i >= 0; i--)
            {
                if (((StaticItem)staticElements[i]).IsSelected(x, y))
                    return (StaticItem)staticElements[i];
            }
            return base.GetSubSelected(x, y);
        }

        public override void AddOrReorderControl(MainItem old_parent, StaticItem item, int old_index, int new_index)
        {
            if (old_parent != this)
                old_parent.RemoveFromList(item);
            if (!staticElements.Contains(item))
            {
                staticElements.Add(item);
                item.Parent_ID = data.ID;
                old_index = staticElements.IndexOf(item);
            }
            if (new_index < 0) 
                new_index = old_index;
            object o = staticElements[old_index];
            staticElements.RemoveAt(old_index);
            staticElements.Insert(new_index, o);

            foreach (StaticItem it in staticElements)
            {
                it.Index = staticElements.IndexOf(it);
            }

        }

        public override void RemoveControl(StaticItem si)
        {
            si.Remove();
            staticElements.Remove(si);
            foreach (StaticItem it in staticElements)
            {
                it.Index = staticElements.IndexOf(it);
            }

        }

        public override void RemoveFromList(StaticItem si)
        {
            staticElements.Remove(si);
            foreach (StaticItem it in staticElements)
            {
                it.Index = staticElements.IndexOf(it);
            }

        }

        public override void UpdateNodesPointers(TreeNodeCollection nodes)
        {
            int index = 0;
            foreach (StaticItem si in staticElements)
            {
                if (index < nodes.Count)
                    si.Node = nodes[index];
                index++;
            }
        }

        public override short X
        {
            get
            {
                short x = 10000;
                foreach (object o in staticElements)
                {
                    Rectangle r = ((StaticItem)o).Bound;
                    if (r.X < x) x = (short)r.X;
                }
                return x;
            }
            set
            {
                short dx = (short)(value - X);
                foreach (object o in staticElements)
                {
                    ((StaticItem)o).X += dx;
                }
            }
        }

        public override short Y
        {
            get
            {
                short x = 10000;
                foreach (object o in staticElements)
                {
                    Rectangle r = ((StaticItem)o).Bound;
                    if (r.Y < x) x = (short)r.Y;
                }
                return x;
            }
            set
            {
                short dy = (short)(value - Y);
                foreach (object o in staticElements)
                {
                    ((StaticItem)o).Y += dy;
                }
            }
        }

        public override Rectangle Bound
        {
            get
            {
                Rectangle r = new Rectangle( 10000, 10000, 0, 0 );
                foreach (object o in staticElements)
                {
                    Rectangle ri = ((StaticItem)o).Bound;
                    if (ri.X < r.X) r.X = ri.X;
                    if (ri.Y < r.Y) r.Y = ri.Y;
                }
                foreach (object o in staticElements)
                {
                    Rectangle ri = ((StaticItem)o).Bound;
                    if ((ri.X + ri.Width) > (r.X + r.Width)) r.Width = ri.X + ri.Width - r.X;
                    if ((ri.Y + ri.Height) > (r.Y + r.Height)) r.Height = ri.Y + ri.Height - r.Y;
                }
                return r;
            }
        }

        private string format(int val)
        {
            string text = "NULL";
            text = val.ToString();

            switch (data.LinkData[4])
            {
                case 0:     // Fixed float
                    string text_f = "0.";
                    for (int i = 0; i < 3; i++) text_f += "0";
                    float f = (float)val / (float)256;
                    text = f.ToString(text_f);
                    break;
                case 1:     // Hex
                    text = val.ToString("X");
                    if ((text.Length % 2) != 0) text = "0" + text;
                    text = "0x" + text;
                    break;
                case 2:     // Int
                    text = val.ToString();
                    break;
            }
            return text;
        }

        private int deformat(string text)
        {
            int ret = 0;
            switch (data.LinkData[4])
            {
                case 0: 
                    float f = 0;
                    try
                    {
                        f = float.Parse(text.Replace(',','.'), new System.Globalization.CultureInfo("en-US"));
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    ret = (int)f * 256 + (int)Math.Round((double)((f - (int)f) * (float)256));
                    break;
                case 1:     // Hex
                    try
                    {
                        ret = int.Parse(text, System.Globalization.NumberStyles.HexNumber);
                    }
                    catch(Exception e)
                    {
                        throw e;
                    }
                    break;
                case 2:     // Int
                    try
                    {
                        ret = int.Parse(text);
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    break;
            }
            return ret;
        }

        public ArrayList StaticElements
        {
            get { return staticElements; }
        }

        public override void UpdateBackColor(Color old_color, Color new_color)
        {
            foreach(object o in staticElements)
            {
                StaticItem si = (StaticItem)o;
                if (si.BackColor == old_color)
                    si.BackColor = new_color;
            }
        }

        public override void Paint(Graphics g)
        {
            base.Paint(g);
            foreach (object o in staticElements)
            {
                ((StaticItem)o).Paint(g);
            }
        }
        public override void DrawSelectionFrame(Graphics g, Pen p)
        {
            foreach (object o in staticElements)
            {
                ((StaticItem)o).DrawSelectionFrame(g, p);
            }
        }

        public override void AddProperties(DataGridView dg)
        {
            base.AddProperties(dg);
            if (Convert.IsDBNull(data["Link"]))
                data.Link = 0;
            if (Convert.IsDBNull(data["LinkData"]))
                data.LinkData = new byte[32];
            if (data.LinkData.Length < 32)
            {
                byte[] b = new byte[32];
                for (int i = 0; i < data.LinkData.Length; i++)
                {
                    b[i] = data.LinkData[i];
                }
                data.LinkData = b;
            }
            dataGridView.Rows.Add(new object[] { "Link", data.Link});
            DataGridViewComboBoxCell cb = new DataGridViewComboBoxCell();
            cb.Items.AddRange(Link_Types);
            cb.Value = cb.Items[data.Link];
            dataGridView[1,7] = cb;
            
            switch(data.Link)
            {
                case 1:    // Interface variable link W/R
                    int uid = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        uid += (int)data.LinkData[i] << (i * 8);
                    }
                    dataGridView.Rows.Add(new object[] { "Variable", uid });
                    DataGridViewComboBoxCell cb3 = new DataGridViewComboBoxCell();
                    foreach (Variable v in registersList)
                    {
                        cb3.Items.Add(v.Name);
                        if (uid == v.UID) cb3.Value = v.Name;
                    }
                    dataGridView[1, 8] = cb3;
                    dataGridView.Rows.Add(new object[] { "Visual", data.LinkData[4]});
                    cb = new DataGridViewComboBoxCell();
                    cb.Items.Add("Fixed");
                    cb.Items.Add("Hex");
                    cb.Items.Add("Decimal");
                    cb.Value = cb.Items[data.LinkData[4]];
                    dataGridView[1, 9] = cb;
                    int val = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        val += (int)data.LinkData[5+i] << (i * 8);
                    }
                    dataGridView.Rows.Add(new object[] { "Inc", format(val)});
                    val = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        val += (int)data.LinkData[9+i] << (i * 8);
                    }
                    dataGridView.Rows.Add(new object[] { "Limit", format(val)});
                    break;

                case 2:      // Link to MainPage 
                    dataGridView.Rows.Add(new object[] { "MainPage Index", data.LinkData[0].ToString() });
                    break;
                case 3:      // Link to menu
                    string path = "";
                    try
                    {
                        byte path_len = data.LinkData[0];
                        if (path_len > 15) path_len = 0;
                        for (int i = 0; i < path_len; i++)
                        {
                            int val2 = (int)data.LinkData[1 + i];
                            path += val2.ToString() + ",";
                        }
                        if (path.Length > 0)
                            path = path.Substring(0, path.Length - 1);
                    }
                    catch (Exception)
                    { }
                    dataGridView.Rows.Add(new object[] { "Menu Path", path });
                    break;
            }

            init = false;
            DataGridView_ColumnWidthChanged(null, null);
        }

        public override void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            int ind = e.RowIndex;
            switch (ind)
            {
                case 7:     // Link
                    for (byte i = 0; i < Link_Types.Length; i++)
                    {
                        if ((string)dataGridView[e.ColumnIndex, e.RowIndex].Value == Link_Types[i])
                        {
                            data.Link = i;
                        }
                    }
                    AddProperties(dataGridView);
                    break;
                case 8:     // Link data
                    switch (data.Link)
                    {
                        case 1: // Interface variable W/R
                            int uid = -1;
                            foreach (Variable v in registersList)
                            {
                                if ((string)dataGridView[e.ColumnIndex, e.RowIndex].Value == v.Name)
                                {
                                    uid = v.UID;
                                    for (int i = 0; i < 4; i++)
                                    {
                                        data.LinkData[i] = (byte)uid;
                                        uid = uid >> 8;
                                    }
                                    break;
                                }
                            }
                            break;
                        case 2:     // Link to MainPage
                            try
                            {
                                data.LinkData[0] = byte.Parse((string)dataGridView[e.ColumnIndex, e.RowIndex].Value);
                            }
                            catch (Exception) { }
                            break;
                        case 3:
                            string path = (string)dataGridView[e.ColumnIndex, e.RowIndex].Value;
                            byte path_len = 0;
                            try
                            {
                                path = path.Trim();
                                string[] tab = path.Split(',');
                                for (int i = 0; i < tab.Length && i < 15; i++)
                                {
                                    int val = int.Parse(tab[i]);
                                    data.LinkData[1 + i] = (byte)val;
                                    path_len++;
                                }
                            }
                            catch (Exception) { }
                            data.LinkData[0] = path_len;
                            break;

                    }
                    break;
                case 9:     // Visual 
                    switch ((string)dataGridView[e.ColumnIndex, e.RowIndex].Value)
                    {
                        case "Fixed":
                            data.LinkData[4] = 0;
                            break;
                        case "Hex":
                            data.LinkData[4] = 1;
                            break;
                        case "Decimal":
                            data.LinkData[4] = 2;
                            break;
                    }
                    AddProperties(dataGridView);
                    break;
                case 10:    // Step
                    try
                    {
                        int val = deformat((string)dataGridView[e.ColumnIndex, e.RowIndex].Value);
                        for (int i = 0; i < 4; i++)
                        {
                            data.LinkData[5 + i] = (byte)val;
                            val = val >> 8;
                        }
                    }
                    catch (Exception) { }
                    break;
                case 11:    // Limits
                    try
                    {
                        int val = deformat((string)dataGridView[e.ColumnIndex, e.RowIndex].Value);
                        for (int i = 0; i < 4; i++)
                        {
                            data.LinkData[9 + i] = (byte)val;
                            val = val >> 8;
                        }
                    }
                    catch (Exception) { }
                    break;


            }
            base.DataGridView_CellValueChanged(sender, e);
        }

    }
}
