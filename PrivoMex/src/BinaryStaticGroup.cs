/*
 * Edits a group's X and Y as two rows of a property grid: AddProperties fills the rows, and each
 * cell edit is parsed back into the matching coordinate before the parent refreshes its selection
 * area.
 */
using System;
using System.Windows.Forms;

namespace PrivoMex
{
    public class BinaryStaticGroup : StaticGroup
    {
        public BinaryStaticGroup(MainPage p, string n) : base(p, n)
        {
        }
        public override void AddProperties(DataGridView dg)
        {
            // init stays true only while the rows are rebuilt.
            init = true;
            dataGridView = dg;
            dataGridView.Controls.Clear();
            dataGridView.Controls.Clear();
            dataGridView.Rows.Clear();
            dataGridView.Rows.Add("X", X);
            dataGridView.Rows.Add("Y", Y);
            init = false;
            DataGridView_ColumnWidthChanged(null, null);
        }
        public override void DataGridView_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // Row indexes follow the order of the Rows.Add calls in AddProperties: row 0 is X, row
            // 1 is Y.
            switch (e.RowIndex)
            {
                case 0:
                    try
                    {
                        // Int16.Parse throws on text such as "abc" or "40000" (above 32767), and
                        // the empty catch then keeps the old X.
                        X = Int16.Parse((string)dataGridView[e.ColumnIndex, e.RowIndex].Value);
                    }
                    catch (Exception)
                    {
                    }
                    break;
                case 1:
                    try
                    {
                        Y = Int16.Parse((string)dataGridView[e.ColumnIndex, e.RowIndex].Value);
                    }
                    catch (Exception)
                    {
                    }
                    break;
            }
            // Runs even when parsing failed or another row changed.
            Parent.UpdateSelectionArea();
        }
    }
}
