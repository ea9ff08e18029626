#region Using directives

using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PrivoMex.XML;

#endregion

namespace PrivoMex
{
    /// <summary>
    /// Class that describes a static polygon item.
    /// </summary>
    public class Polygon : StaticItem
    {
        #region Variables

        /// <summary>
        /// Holds all polygons.
        /// </summary>
        public static CtrlMain.StaticPolygonDataTable StaticPolygonTable;

        /// <summary>
        /// The database record for this polygon.
        /// </summary>
        protected CtrlMain.StaticPolygonRow data;

        // For selecting foreground color.
        private Panel fcp;
        private Label fcl;

        // For setting up ordinates.
        private Button lp; /* lp - location and polygon points button */

        // For copied StaticItems.
        private ArrayList points_Copy;

        #endregion

        #region Methods

        /// <summary>
        /// Clear all polygons.
        /// </summary>
        public static void Clear()
        {
            StaticPolygonTable = new CtrlMain.StaticPolygonDataTable();
        }

        /// <summary>
        /// Creates a polygon item from database.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="sir"></param>
        /// <param name="spr"></param>
        public Polygon(MainPage p, CtrlMain.StaticItemRow sir, CtrlMain.StaticPolygonRow spr)
            : base(p, sir)
        {
            data = spr;
        }

        /// <summary>
        /// Creates a polygon item.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="fc"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="ind"></param>
        public Polygon(MainPage p, Color fc, short x, short y, byte ind)
            : base(p, "Polygon", StaticItemType.Polygon, x, y, ind)
        {
            // The default triangle hangs below its first vertex. The left vertex sits 100 units
            // left of x, so the reported X becomes x-100, not x.
            GPoints.CreatePoint(x, y, si_data.ID);
			GPoints.CreatePoint((short)(x + 100), (short)(y + 100), si_data.ID);
			GPoints.CreatePoint((short)(x - 100), (short)(y + 100), si_data.ID);

            // The base constructor has already set si_data, so si_data.ID is valid here for the
            // points and for Parent_ID.
            data = StaticPolygonTable.NewStaticPolygonRow();

            ForeColor = fc;
            data.Thickness = 2;

            data.Parent_ID = si_data.ID;
            StaticPolygonTable.AddStaticPolygonRow(data);
        }

        /// <summary>
        /// Remove this polygon.
        /// </summary>
        public override void Remove()
        {
            // Points and the polygon record are removed before the base item row, whose ID both of
            // them refer to. The points are snapshotted first so that Insert can restore them.
            ArrayList removed_points = GPoints.Copy(si_data.ID);
            if (removed_points.Count > 0)
            {
                points_Copy = removed_points;
            }
            GPoints.RemovePoints(si_data.ID);
            StaticPolygonTable.RemoveStaticPolygonRow(data);
            base.Remove();
        }

        public override StaticItem Copy(int parent_id)
        {
            // Copy static item data.
            CtrlMain.StaticItemRow si_data2 = si_data.Table.NewRow() as CtrlMain.StaticItemRow;
            // NewRow already assigned this row a fresh ID; save it so the ItemArray clone below
            // does not leave the copy sharing the source's ID.
            int old_ID = si_data2.ID;
            si_data2.ItemArray = si_data.ItemArray.Clone() as object[];
            // Put the fresh ID back after the clone, so the copy and the source stay separate
            // records.
            si_data2.ID = old_ID;
            si_data2.Parent_ID = parent_id;

            // Copy the data record.
            CtrlMain.StaticPolygonRow data2 = data.Table.NewRow() as CtrlMain.StaticPolygonRow;
            // The same ID-preserving step as for the item row, applied to the polygon record.
            old_ID = data2.ID;
            data2.ItemArray = data.ItemArray.Clone() as object[];
            data2.ID = old_ID;
            // Link the copied polygon record to the copied item row, not to the source item.
            data2.Parent_ID = si_data2.ID;

            Polygon item2 = new Polygon(Parent, si_data2, data2);

            // The points are snapshotted now and only written to the point table when the copy is
            // inserted.
            ArrayList points_Copy_temp = GPoints.Copy(si_data.ID);
            // When the source has no live points, for example a copy made from a removed item, the
            // copy reuses the point snapshot this item carried, so that copies of copies keep
            // their shape.
            if (points_Copy_temp.Count == 0)
            {
                item2.points_Copy = this.points_Copy;
            }
            else
            {
                item2.points_Copy = points_Copy_temp;
            }
            return item2;
        }

        /// <summary>
        /// Returns a static polygon to the parent.
        /// </summary>
        /// <param name="parent"></param>
        public override void Insert(MainPage parent)
        {
            // The row goes back into the table before the points and the base insert, which
            // reverses the order used in Remove.
            StaticPolygonTable.AddStaticPolygonRow(data);

            // Only items that came from Copy or were removed carry a point snapshot. Other items
            // built from the database or the shape constructor keep the points already stored.
            if (points_Copy != null)
            {
                GPoints.SetPoints(points_Copy, si_data.ID);
            }

            base.Insert(parent);
        }

        #endregion

        #region Properties...

        /// <summary>
        /// Item's X coordinate.
        /// </summary>
        public override short X
        {
            get
            {
                ArrayList points = GPoints.GetPoints(si_data.ID);
                // With no points this getter returns 10000. Any coordinate at or above 10000 is
                // never picked as the minimum.
                short minEdge = 10000;
                foreach (CtrlMain.PointRow p in points)
                {
                    if (p.X < minEdge)
                    {
                        minEdge = p.X;
                    }
                }
                return minEdge;
            }
            set
            {
                ArrayList points = GPoints.GetPoints(si_data.ID);
                // The move is applied as a delta from the current left edge, so the shape stays
                // the same. Example: with points at X 50 and 150, setting X to 80 gives a delta of
                // 30, and the points move to 80 and 180.
                short dif = (short)(value - X);
                for (int i = 0; i < points.Count; i++)
                {
                    (points[i] as CtrlMain.PointRow).X += dif;
                }
            }
        }
        /// <summary>
        /// Item's Y coordinate.
        /// </summary>
        public override short Y
        {
            get
            {
                ArrayList points = GPoints.GetPoints(si_data.ID);
                short minEdge = 10000;
                foreach (CtrlMain.PointRow p in points)
                {
                    if (p.Y < minEdge)
                    {
                        minEdge = p.Y;
                    }
                }
                return minEdge;
            }
            set
            {
                ArrayList points = GPoints.GetPoints(si_data.ID);
                // The same delta move as for X, worked out from the current top edge.
                short dif = (short)(value - Y);
                for (int i = 0; i < points.Count; i++)
                {
                    (points[i] as CtrlMain.PointRow).Y += dif;
                }
            }
        }

        /// <summary>
        /// Gets the bounding box of the polygon.
        /// </summary>
        public override Rectangle Bound
        {
            get
            {
                ArrayList points = GPoints.GetPoints(si_data.ID);
                // The start uses the 10000 sentinel, so a polygon with no points reports the
                // rectangle (10000,10000,0,0).
                Rectangle bound = new Rectangle(10000, 10000, 0, 0);
                foreach (CtrlMain.PointRow p in points)
                {
                    if (p.X < bound.X)
                    {
                        bound.X = p.X;
                    }
                    if (p.Y < bound.Y)
                    {
                        bound.Y = p.Y;
                    }
                }

                // The second pass needs the minimum from the first pass, because width and height
                // are measured from the final X and Y. Example: points (0,0), (100,100),
                // (-100,100) give the rectangle (-100,0,200,100).
                foreach (CtrlMain.PointRow p in points)
                {
                    if (p.X > bound.X + bound.Width)
                    {
                        bound.Width = p.X - bound.X;
                    }
                    if (p.Y > bound.Y + bound.Height)
                    {
                        bound.Height = p.Y - bound.Y;
                    }
                }
                return bound;
            }
        }

        /// <summary>
        /// Foreground color.
        /// </summary>
        public override Color ForeColor
        {
            get
            {
                return Color.FromArgb(data.ForeColor);
            }
            set
            {
                data.ForeColor = value.ToArgb();
            }
        }

        #endregion Properties

        #region My Properties Window Updates

        /// <summary>
        /// Add the user editable properties to the properties window.
        /// </summary>
        /// <param name="dg"></param>
        public override void AddProperties(DataGridView dg)
        {
            // Display common properties.
            base.AddProperties(dg);

            dataGridView.Rows.Add("Points", 0);
            lp = new Button();
            lp.Text = "Setup";
            dataGridView.Controls.Add(lp);
            lp.Click += new EventHandler(pointsButton_Click);

            dataGridView.Rows.Add("Thickness", data.Thickness);
            // Only the RGB part is shown, as six hex digits. The alpha is dropped here and set
            // back to opaque when the text is parsed.
            dataGridView.Rows.Add("Color", (data.ForeColor & 0xFFFFFF).ToString("X6"));
            fcp = new Panel();
            fcp.BackColor = ForeColor;
            dataGridView.Controls.Add(fcp);
            fcp.Click += new EventHandler(foreColorPanel_Click);
            fcl = new Label();
            fcl.AutoSize = true;
            fcl.TextAlign = ContentAlignment.MiddleCenter;
            fcl.Text = "V";
            dataGridView.Controls.Add(fcl);
            fcl.Click += new EventHandler(foreColorLabel_Click);

            // The overlay controls are positioned only after init is cleared here, because the
            // layout handler checks that flag and the controls must already exist.
            init = false;
            DataGridView_ColumnWidthChanged(null, null);
        }

        private void foreColorLabel_Click(object sender, EventArgs e)
        {
            fcp.Visible = false;
            fcl.Visible = false;

            // Row 5 is the Color row. The panel and label are hidden so the user can type into the
            // cell under them.
            dataGridView.CurrentCell = dataGridView[1, 5];
            dataGridView.BeginEdit(true);
        }

        private void foreColorPanel_Click(object sender, EventArgs e)
        {
            ColorDialog dialog = new ColorDialog();
            dialog.SolidColorOnly = true;
            dialog.Color = ForeColor;
            dialog.CustomColors = Configuration.CustomColors;
            if (dialog.ShowDialog(dataGridView) == DialogResult.OK)
            {
                fcp.BackColor = ForeColor = dialog.Color;
            }
            // The custom colour palette is saved even when the dialog is cancelled.
            Configuration.CustomColors = dialog.CustomColors;
            Configuration.WriteConfiguration();
            dialog.Dispose();

            Parent.Invalidate();
        }

        private void pointsButton_Click(object sender, EventArgs e)
        {
            // The whole point list is replaced only when the dialog returns OK. After that the
            // selection area is redrawn to match the new bounds.
            PointsForm ptf = new PointsForm(GPoints.GetPoints(si_data.ID), 2);

            if (ptf.ShowDialog(dataGridView) == DialogResult.OK)
            {
                GPoints.SetPoints(ptf.PointsList, si_data.ID);
                Parent.UpdateSelectionArea();
            }

            ptf.Dispose();
        }

        /// <summary>
        /// Allow user to change appropriate properties.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            switch (e.RowIndex)
            {
                // Row 4 is the Thickness row, assuming the base class adds the rows before it.
                // Text that does not parse as a byte (0 to 255) is ignored, and the old value
                // stays.
                case 4:
                    try
                    {
                        data.Thickness = byte.Parse(dataGridView[e.ColumnIndex, e.RowIndex].Value as string);
                    }
                    catch (Exception) { }
                    break;
                case 5:
                    // Parsing may cause exceptions.
                    try
                    {
                        // Set the foreground color.
                        int myRGB = int.Parse(dataGridView[e.ColumnIndex, e.RowIndex].Value as string, System.Globalization.NumberStyles.HexNumber) | unchecked((int)0xFF000000);
                        fcp.BackColor = ForeColor = Color.FromArgb(myRGB);
                    }
                    catch (Exception) { }
                    break;
                default: break;
            }

            // Pass this on to base to handle common properties.
            base.DataGridView_CellValueChanged(sender, e);
        }

        public override void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (!init)
            {
                // Row 3 is the Points row, which the Setup button covers.
                lp.Location = dataGridView.GetCellDisplayRectangle(1, 3, false).Location;
                lp.Size = dataGridView.GetCellDisplayRectangle(1, 3, false).Size;

                fcl.Location = dataGridView.GetCellDisplayRectangle(1, 5, false).Location;
                // The label takes the left part of the Color cell and the panel fills the rest of
                // it.
                fcp.Location = new Point(dataGridView.GetCellDisplayRectangle(1, 5, false).X + fcl.Width, dataGridView.GetCellDisplayRectangle(1, 5, false).Y);
                fcp.Size = new Size(dataGridView.GetCellDisplayRectangle(1, 5, false).Width - fcl.Width, dataGridView.GetCellDisplayRectangle(1, 5, false).Height);
            }
        }
        #endregion My Properties Window Updates

        #region Paint

        /// <summary>
        /// Paints a polygon.
        /// </summary>
        /// <param name="g">the Graphics to paint on</param>
        public override void Paint(Graphics g)
        {
            // Call base for common static item paints.
            base.Paint(g);

            ArrayList temp_points = GPoints.GetPoints(si_data.ID);
            Point[] points = new Point[temp_points.Count];
            int i = 0;
            foreach (CtrlMain.PointRow point in temp_points)
            {
                points[i++] = new Point((int)point.X, (int)point.Y);
            }
            g.DrawPolygon(new Pen(ForeColor, (float)data.Thickness), points);
        }

        #endregion Paint
    }
}
