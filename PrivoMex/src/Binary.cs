/*
 * Models a page item that shows one or both of two static groups depending on a chosen test value,
 * and binds the item to one bit of a variable. Each instance keeps its settings in a row of a
 * table shared by all instances; the row is added in the constructor and removed in Remove.
 * Position and bounds are derived from the two groups, and moving the item shifts both groups
 * together. AddProperties fills grid rows 7 to 10, and DataGridView_CellValueChanged writes edits
 * from those same rows back to the row or to the test value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

namespace PrivoMex
{
    public class Binary : MainPageItem
    {        
        /// <summary>
        /// Labels for the test value. Its index 0, 1 or 2 is what value holds, and Paint uses that
        /// index to choose which groups to draw.
        /// </summary>
        private static string[] testValue = { "False", "True", "Both" };
        /// <summary>
        /// Shared by every Binary instance. Each instance owns one row, which it adds on
        /// construction and removes in Remove.
        /// </summary>
        public static PrivoMex.XML.CtrlMain.BinaryDataTable BinaryTable = new PrivoMex.XML.CtrlMain.BinaryDataTable();

        private PrivoMex.XML.CtrlMain.BinaryRow data;
        /// <summary>
        /// Index into testValue chosen in the grid: 0 paints only the first group, 1 paints only
        /// the second, and 2 paints both.
        /// </summary>
        private Byte value;

        private BinaryStaticGroup[] staticGroups;


        public Binary(MainPage p, ArrayList regList)
            : base(p, "Binary", MainPageItemType.Binary, regList)
        {
            // VarUID -1 means no variable is selected. It is the same value the grid handler falls
            // back to when no variable name matches.
            data = Binary.BinaryTable.NewBinaryRow();
            data.VarUID = -1;
            data.VarBit = 0;
            data.Editable = false;
            // Links this row to the item's base row so the two can be matched by ID.
            data.Parent_ID = mpi_data.ID;

            Binary.BinaryTable.AddBinaryRow(data);
        }

        public override void Remove()
        {
            Binary.BinaryTable.RemoveBinaryRow(data);
            base.Remove();
        }

        public override StaticItem GetSubSelected(int x, int y)
        {
            // The first group that reports a hit wins, so group 0 takes precedence where the two
            // groups overlap.
            foreach (BinaryStaticGroup sgs in staticGroups)
            {
                StaticItem si = sgs.GetSubSelected(x, y);
                if (si != null)
                    return si;
            }
            return base.GetSubSelected(x, y); 
        }

        public override short X
        {
            get
            {
                // 10000 serves as a sentinel for no position. Groups whose X is 10000 or more are
                // ignored, and if none remain the getter returns 0.
                short tmpX = 10000;
                for (int i = 0; i < this.staticGroups.Length; i++)
                {
                    Rectangle element = staticGroups[i].Bound;
                    if (element.X < 10000 && element.X < tmpX)
                    {
                        tmpX = (short)element.X;
                    }
                }
                return (tmpX == 10000) ? (short)0 : tmpX;
            }
            set
            {
                // Moves every group by the same offset so their relative layout is kept. For
                // example, groups at 30 and 50 set to X 10 get diff -20 and end at 10 and 30.
                short diff = (short)(value - this.X);
                for (int i = 0; i < this.staticGroups.Length; i++)
                {                    
                    staticGroups[i].X += diff;
                }
            }
        }

        public override short Y
        {
            get
            {
                short tmpY = 10000;
                for (int i = 0; i < this.staticGroups.Length; i++)
                {
                    Rectangle element = staticGroups[i].Bound;
                    if (element.Y < 10000 && element.Y < tmpY)
                    {
                        tmpY = (short)element.Y;
                    }
                }
                return (tmpY == 10000) ? (short)0 : tmpY;
            }
            set
            {
                short diff = (short)(value - this.Y);
                for (int i = 0; i < this.staticGroups.Length; i++)
                {
                    staticGroups[i].Y += diff;
                }
            }
        }

        public override Rectangle Bound
        {
            get
            {
                // Starts at the sentinel with zero size. The first loop finds the smallest X and
                // Y, and the second grows width and height to reach the farthest right and bottom
                // edges; groups with X of 10000 or more are skipped. For bounds (10,20,30,5) and
                // (25,10,10,40) the result is (10,10,30,40).
                Rectangle rec = new Rectangle(10000, 10000, 0, 0);
                for (int i = 0; i < this.staticGroups.Length; i++)
                {
                    Rectangle element = staticGroups[i].Bound;
                    if (element.X < 10000)
                    {
                        if (element.X < rec.X)
                            rec.X = element.X;
                        if (element.Y < rec.Y)
                            rec.Y = element.Y;
                    }
                }

                for (int i = 0; i < this.staticGroups.Length; i++)
                {
                    Rectangle element = this.staticGroups[i].Bound;
                    if (element.X < 10000)
                    {
                        if (element.X + element.Width > rec.X + rec.Width)
                            rec.Width = element.X + element.Width - rec.X;
                        if (element.Y + element.Height > rec.Y + rec.Height)
                            rec.Height = element.Y + element.Height - rec.Y;
                    }
                }
                return (rec.X == 10000) ? new Rectangle(0, 0, 0, 0) : rec;
            }
        }

        public override void Paint(Graphics g)
        {
            base.Paint(g);
            // value 0 or 2 paints group 0, and value 1 or 2 paints group 1.
            if (this.value != 1)
                staticGroups[0].Paint(g);
            if (this.value != 0)
                staticGroups[1].Paint(g);
        }

        public override void AddProperties(DataGridView dg)
        {
            base.AddProperties(dg);

            // Rows are addressed by fixed index. The base must add exactly seven rows so that
            // Variable lands at row 7, Var.bit at 8, Editable at 9 and Test Value at 10; the
            // change handler below relies on the same numbers.
            this.dataGridView.Rows.Add(new object[] { "Variable", data.VarUID });
            // Lists every variable name. The one whose UID equals VarUID becomes the selection, so
            // VarUID -1 leaves the cell empty.
            DataGridViewComboBoxCell regGHVarCell = new DataGridViewComboBoxCell();
            foreach (Variable r in registersList)
            {
                regGHVarCell.Items.Add(r.Name);
                if (data.VarUID == r.UID)
                    regGHVarCell.Value = r.Name;
            }
            this.dataGridView[1, 7] = regGHVarCell;

            this.dataGridView.Rows.Add(new object[] { "Var.bit", data.VarBit });
            this.dataGridView.Rows.Add(new object[] { "Editable", data.Editable });
            this.dataGridView[1, 9] = new DataGridViewCheckBoxCell();
            this.dataGridView[1, 9].Value = data.Editable;

            this.dataGridView.Rows.Add(new object[] { "Test Value", value });
            DataGridViewComboBoxCell TestCell = new DataGridViewComboBoxCell();
            foreach (string s in testValue)
                TestCell.Items.Add(s);
            TestCell.Value = testValue[value];
            this.dataGridView[1, 10] = TestCell;
            init = false;
        }

        public override void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            switch (e.RowIndex)
            {
                case 7: // Variable
                    // Reset first so that a name with no matching variable leaves VarUID at -1.
                    data.VarUID = -1;
                    foreach (Variable r in registersList)
                        if ((string)this.dataGridView[e.ColumnIndex, e.RowIndex].Value == r.Name)
                        {
                            data.VarUID = r.UID;
                            break;
                        }

                    break;
                case 8: // Var.Bit
                    try
                    {
                        // Text that does not parse as a byte (0 to 255) is dropped, and the
                        // previous bit is kept.
                        data.VarBit = Byte.Parse((string)this.dataGridView[e.ColumnIndex, e.RowIndex].Value);
                    }
                    catch (Exception)
                    {
                    }
                    break;
                case 9: // Editable
                    data.Editable = (bool)this.dataGridView[e.ColumnIndex, e.RowIndex].Value;
                    break;
                case 10: // Test Value
                    string val = (string)this.dataGridView[e.ColumnIndex, e.RowIndex].Value;
                    // Counts the entries before the match, so True gives 1. A name with no match
                    // leaves value at 3.
                    this.value = 0;
                    foreach (string s in testValue)
                    {
                        if (s == val)
                            break;
                        this.value++;
                    }
                    break;
            }

            base.DataGridView_CellValueChanged(sender, e);
        }
    }
}
