/*
 * Lets the user edit a list of points in a two-column grid, and returns them as Point values in
 * PointsList. The constructor adds one row per PointRow in the given list. buttonOK_Click parses
 * every row except the empty new row. It replaces PointsList and closes only when every row parses
 * and there are at least minPoints of them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using static PrivoMex.XML.CtrlMain;

namespace PrivoMex
{
    /// <summary>
    /// Edits the vertices of a polygon or line chain, one X/Y row each; OK needs at least
    /// minPoints of them.
    /// </summary>
    public class PointsForm : Form
    {
        private DataGridView grid;
        private int minPoints;

        /// <summary>
        /// Stays the empty initial list unless OK succeeds, so read it only after DialogResult is
        /// OK.
        /// </summary>
        public ArrayList PointsList = new ArrayList();

        public PointsForm(ArrayList points, int min)
        {
            minPoints = min;
            InitializeComponent();
            foreach (PointRow r in points)
                grid.Rows.Add(r.X.ToString(), r.Y.ToString());
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ArrayList list = new ArrayList();
            foreach (DataGridViewRow r in grid.Rows)
            {
                if (r.IsNewRow)
                    continue;
                short x, y;
                // Both cells must parse as short, so a value such as 40000 or 1.5 stops the dialog
                // at that row; empty cells convert to "" and fail too.
                if (!short.TryParse(Convert.ToString(r.Cells[0].Value), out x) || !short.TryParse(Convert.ToString(r.Cells[1].Value), out y))
                {
                    MessageBox.Show(this, "Point " + (r.Index + 1) + " needs whole numbers for X and Y.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                list.Add(new Point(x, y));
            }
            // Example: with minPoints 3 and two valid rows, the message names 3 and the dialog
            // stays open.
            if (list.Count < minPoints)
            {
                MessageBox.Show(this, "At least " + minPoints + " points are needed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            PointsList = list;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            grid = new DataGridView();
            grid.ColumnCount = 2;
            grid.Columns[0].HeaderText = "X";
            grid.Columns[1].HeaderText = "Y";
            grid.Location = new Point(8, 8);
            grid.Size = new Size(250, 220);
            DialogLayout.Finish(this, "Points", new Size(266, 268), new Point(102, 236), buttonOK_Click, grid);
        }
    }
}
