/*
 * Represents a filled polygon static item whose vertices live in GPoints under the item's ID. Its
 * contour thickness and its contour and fill colors sit in a row of the shared static
 * StaticFilledPolygonTable. X, Y and Bound are derived from the vertex list, and setting X or Y
 * moves every vertex. Copy and Remove both leave a vertex list in points_Copy, which Insert writes
 * back to GPoints. AddProperties appends grid rows 3 to 6 with a points button and color overlays,
 * and DataGridView_CellValueChanged writes edits of rows 4 to 6 back.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using PrivoMex.XML;

namespace PrivoMex
{
    public class FilledPolygon : StaticItem
    {
        /// <summary>
        /// Shared by all instances. Clear swaps in a new empty table, and the creating constructor,
        /// Remove and Insert all expect it to exist.
        /// </summary>
        public static CtrlMain.StaticFilledPolygonDataTable StaticFilledPolygonTable = null;
        protected CtrlMain.StaticFilledPolygonRow data;
        private Panel fcp;
        private Label fcl;
        private Panel bcp;
        private Label bcl;
        private Button lp;
        /// <summary>
        /// Vertex list saved by Remove or handed over by Copy; Insert writes it to GPoints when it
        /// is set.
        /// </summary>
        ArrayList points_Copy;

        public static void Clear()
        {
            StaticFilledPolygonTable = new CtrlMain.StaticFilledPolygonDataTable();
        }

        public FilledPolygon(MainPage p, CtrlMain.StaticItemRow sir, CtrlMain.StaticFilledPolygonRow spr)
            : base(p, sir)
        {
            data = spr;
        }

        /// <summary>
        /// Starts as a triangle with its apex at (x, y) and two corners 100 pixels down and 100 to
        /// either side: x 200, y 50 gives (200, 50), (300, 150) and (100, 150). The contour starts
        /// 2 pixels thick.
        /// </summary>
        public FilledPolygon(MainPage p, Color fc, Color bc, short x, short y, byte ind)
            : base(p, "Filled Polygon", StaticItemType.FilledPolygon, x, y, ind)
        {
            GPoints.CreatePoint(x, y, si_data.ID);
            GPoints.CreatePoint((short)(x + 100), (short)(y + 100), si_data.ID);
            GPoints.CreatePoint((short)(x - 100), (short)(y + 100), si_data.ID);
            data = StaticFilledPolygonTable.NewStaticFilledPolygonRow();
            ForeColor = fc;
            BackColor = bc;
            data.Thickness = 2;
            data.Parent_ID = si_data.ID;
            StaticFilledPolygonTable.AddStaticFilledPolygonRow(data);
        }

        public override void Remove()
        {
            // The points are snapshotted first so that Insert can restore them.
            ArrayList points = GPoints.Copy(si_data.ID);
            // An empty result means the points were already removed, so an earlier saved list is
            // kept rather than replaced by nothing.
            if (points.Count > 0) points_Copy = points;
            GPoints.RemovePoints(si_data.ID);
            StaticFilledPolygonTable.RemoveStaticFilledPolygonRow(data);
            base.Remove();
        }

        /// <summary>
        /// NewRow assigns a fresh ID, which the cloned ItemArray would overwrite, so each ID is
        /// held in tmp and put back before the parent links are set. The polygon row joins its
        /// table only when Insert runs on the copy.
        /// </summary>
        public override StaticItem Copy(int parent_id)
        {
            CtrlMain.StaticItemRow sir = si_data.Table.NewRow() as CtrlMain.StaticItemRow;
            int tmp = sir.ID;
            sir.ItemArray = si_data.ItemArray.Clone() as object[];
            sir.ID = tmp;
            sir.Parent_ID = parent_id;
            CtrlMain.StaticFilledPolygonRow spr = data.Table.NewRow() as CtrlMain.StaticFilledPolygonRow;
            tmp = spr.ID;
            spr.ItemArray = data.ItemArray.Clone() as object[];
            spr.ID = tmp;
            spr.Parent_ID = sir.ID;
            FilledPolygon c = new FilledPolygon(Parent, sir, spr);
            ArrayList points = GPoints.Copy(si_data.ID);
            // Once this item has been removed its points are gone from GPoints, so the copy takes
            // the saved list instead.
            if (points.Count == 0) c.points_Copy = points_Copy;
            else c.points_Copy = points;
            return c;
        }

        public override void Insert(MainPage parent)
        {
            StaticFilledPolygonTable.AddStaticFilledPolygonRow(data);
            // A pasted copy or a removed item takes its points from the snapshot. Other items keep
            // whatever GPoints still holds.
            if (points_Copy != null) GPoints.SetPoints(points_Copy, si_data.ID);
            base.Insert(parent);
        }

        /// <summary>
        /// Returns the leftmost vertex X, or 10000 when there are no points. Setting it shifts
        /// every vertex by the same amount: with leftmost X 50, setting 80 adds 30 to each.
        /// </summary>
        public override short X
        {
            get
            {
                ArrayList points = GPoints.GetPoints(si_data.ID);
                short r = 10000;
                foreach (CtrlMain.PointRow p in points)
                    if (p.X < r) r = p.X;
                return r;
            }
            set
            {
                ArrayList points = GPoints.GetPoints(si_data.ID);
                short t = (short)(value - X);
                for (int i = 0; i < points.Count; i++)
                    ((CtrlMain.PointRow)points[i]).X += t;
            }
        }

        /// <summary>
        /// Works like X, using the topmost vertex.
        /// </summary>
        public override short Y
        {
            get
            {
                ArrayList points = GPoints.GetPoints(si_data.ID);
                short r = 10000;
                foreach (CtrlMain.PointRow p in points)
                    if (p.Y < r) r = p.Y;
                return r;
            }
            set
            {
                ArrayList points = GPoints.GetPoints(si_data.ID);
                short t = (short)(value - Y);
                for (int i = 0; i < points.Count; i++)
                    ((CtrlMain.PointRow)points[i]).Y += t;
            }
        }

        /// <summary>
        /// The first pass finds the top-left corner and the second the extent. Points (50, 20),
        /// (150, 120) and (-50, 120) give X -50, Y 20, width 200 and height 100. With no points the
        /// result is 10000, 10000, 0, 0.
        /// </summary>
        public override Rectangle Bound
        {
            get
            {
                ArrayList points = GPoints.GetPoints(si_data.ID);
                Rectangle r = new Rectangle(10000, 10000, 0, 0);
                foreach (CtrlMain.PointRow p in points)
                {
                    if (p.X < r.X) r.X = p.X;
                    if (p.Y < r.Y) r.Y = p.Y;
                }
                foreach (CtrlMain.PointRow p in points)
                {
                    if (p.X > r.X + r.Width) r.Width = p.X - r.X;
                    if (p.Y > r.Y + r.Height) r.Height = p.Y - r.Y;
                }             
                return r;
            }
        }

        /// <summary>
        /// Used as the contour color, while BackColor is the fill color.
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

        public override Color BackColor
        {
            get
            {
                return Color.FromArgb(data.BackgroundColor);
            }
            set
            {
                data.BackgroundColor = value.ToArgb();
            }
        }

        /// <summary>
        /// The base rows come first, so these land at indices 3 to 6 (points, thickness, contour
        /// color, fill color); the click handlers, the layout code and
        /// DataGridView_CellValueChanged use the same indices.
        /// </summary>
        public override void AddProperties(DataGridView dg)
        {
            base.AddProperties(dg);
            // Points
            dataGridView.Rows.Add(new object[] { "Points", 0});
            // The Points row carries a Setup button laid over its cell, which opens the points
            // editor.
            lp = new Button();
            lp.Text = "Setup";
            dataGridView.Controls.Add(lp);
            lp.Click += new EventHandler(pointsButton_Click);
            // Contour thickness
            dataGridView.Rows.Add(new object[] { "Contour Thickness", data.Thickness });
            // Contour color
            dataGridView.Rows.Add(new object[] { "Contour Color", (data.ForeColor & 0xFFFFFF).ToString("X6") });
            // The contour color cell shows six hex digits of RGB with the alpha masked off, with a
            // swatch panel and a "V" label laid over it, as in the fill color row.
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
             // Fill color
            dataGridView.Rows.Add(new object[] { "Fill Color", (data.BackgroundColor & 0xFFFFFF).ToString("X6") });
            bcp = new Panel();
            bcp.BackColor = BackColor;
            dataGridView.Controls.Add(bcp);
            bcp.Click += new EventHandler(backColorPanel_Click);
            bcl = new Label();
            bcl.AutoSize = true;
            bcl.TextAlign = ContentAlignment.MiddleCenter;
            bcl.Text = "V";
            dataGridView.Controls.Add(bcl);
            bcl.Click += new EventHandler(backColorLabel_Click);
            init = false;
            DataGridView_ColumnWidthChanged(null, null);
        }

        /// <summary>
        /// Hides the row 5 overlay so the hex text can be typed.
        /// </summary>
        void foreColorLabel_Click(object sender, EventArgs e)
        {
            fcp.Visible = false;
            fcl.Visible = false;
            dataGridView.CurrentCell = dataGridView[1,5];
            dataGridView.BeginEdit(true);
        }

        /// <summary>
        /// On OK the chained assignment updates both the row and the swatch. Custom colors are
        /// saved to Configuration even after Cancel.
        /// </summary>
        void foreColorPanel_Click(object sender, EventArgs e)
        {
            ColorDialog colorDlg = new ColorDialog();
            colorDlg.SolidColorOnly = true;
            colorDlg.Color = ForeColor;
            colorDlg.CustomColors = Configuration.CustomColors;
            if (colorDlg.ShowDialog(dataGridView) == DialogResult.OK)
                fcp.BackColor = ForeColor = colorDlg.Color;
            Configuration.CustomColors = colorDlg.CustomColors;
            Configuration.WriteConfiguration();
            colorDlg.Dispose();
            Parent.Invalidate();
        }

        void backColorLabel_Click(object sender, EventArgs e)
        {
            bcp.Visible = false;
            bcl.Visible = false;
            dataGridView.CurrentCell = dataGridView[1, 6];
            dataGridView.BeginEdit(true);
        }

        void backColorPanel_Click(object sender, EventArgs e)
        {
            ColorDialog colorDlg = new ColorDialog();
            colorDlg.SolidColorOnly = true;
            colorDlg.Color = BackColor;
            colorDlg.CustomColors = Configuration.CustomColors;
            if (colorDlg.ShowDialog(dataGridView) == DialogResult.OK)
                bcp.BackColor = BackColor = colorDlg.Color;
            Configuration.CustomColors = colorDlg.CustomColors;
            Configuration.WriteConfiguration();
            colorDlg.Dispose();
            Parent.Invalidate();
        }

        /// <summary>
        /// The vertex list changes only on OK, after which the page updates its selection area.
        /// </summary>
        void pointsButton_Click(object sender, EventArgs e)
        {
            PointsForm p_form = new PointsForm(GPoints.GetPoints(si_data.ID), 2);
            if (p_form.ShowDialog(dataGridView) == DialogResult.OK)
            {
                GPoints.SetPoints(p_form.PointsList, si_data.ID);
                Parent.UpdateSelectionArea();
            }
            p_form.Dispose();
        }

        /// <summary>
        /// Rows 4 to 6 parse typed text. Anything that fails to parse, including a thickness above
        /// 255, is dropped by the catch. Hex colors are made opaque, so "00FF00" becomes
        /// 0xFF00FF00. The base handler then runs for every row.
        /// </summary>
        public override void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            switch (e.RowIndex)
            {
                case 4:
                    try
                    {
                        data.Thickness = byte.Parse((string)dataGridView[e.ColumnIndex, e.RowIndex].Value);
                    }
                    catch (Exception) { }
                    break;
                case 5:
                    try
                    {
                        int c = int.Parse((string)dataGridView[e.ColumnIndex, e.RowIndex].Value, System.Globalization.NumberStyles.HexNumber);
                        c |= unchecked((int)0xFF000000);
                        fcp.BackColor = ForeColor = Color.FromArgb(c);
                    }
                    catch (Exception) { }
                    break;
                case 6:
                    try
                    {
                        int c = int.Parse((string)dataGridView[e.ColumnIndex, e.RowIndex].Value, System.Globalization.NumberStyles.HexNumber);
                        c |= unchecked((int)0xFF000000);
                        bcp.BackColor = BackColor = Color.FromArgb(c);
                    }
                    catch (Exception) { }
                    break;
            }
            base.DataGridView_CellValueChanged(sender, e);
        }

        /// <summary>
        /// The Setup button fills the row 3 cell, and each color cell gets its label on the left
        /// and its panel over the remaining width.
        /// </summary>
        public override void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (!init)
            {
                lp.Location = dataGridView.GetCellDisplayRectangle(1, 3, false).Location;
                lp.Size = dataGridView.GetCellDisplayRectangle(1, 3, false).Size;
                fcl.Location = dataGridView.GetCellDisplayRectangle(1, 5, false).Location;
                fcp.Location = new Point(dataGridView.GetCellDisplayRectangle(1, 5, false).X + fcl.Width, dataGridView.GetCellDisplayRectangle(1, 5, false).Y);
                fcp.Size = new Size(dataGridView.GetCellDisplayRectangle(1, 5, false).Width - fcl.Width, dataGridView.GetCellDisplayRectangle(1, 5, false).Height);
                bcl.Location = dataGridView.GetCellDisplayRectangle(1, 6, false).Location;
                bcp.Location = new Point(dataGridView.GetCellDisplayRectangle(1, 6, false).X + fcl.Width, dataGridView.GetCellDisplayRectangle(1, 6, false).Y);
                bcp.Size = new Size(dataGridView.GetCellDisplayRectangle(1, 6, false).Width - fcl.Width, dataGridView.GetCellDisplayRectangle(1, 6, false).Height);
            }
        }

        /// <summary>
        /// Builds the point array in GPoints order and fills it with the fill color. It then
        /// outlines it with the contour color, so the outline stays on top; a thickness of 0 skips
        /// the outline.
        /// </summary>
        public override void Paint(Graphics g)
        {
            base.Paint(g);
            ArrayList points = GPoints.GetPoints(si_data.ID);
            Point[] p = new Point[points.Count];
            int j = 0;
            foreach (CtrlMain.PointRow t in points)
                p[j++] = new Point(t.X, t.Y);
             g.FillPolygon(new SolidBrush(BackColor), p);       
             if (data.Thickness > 0)
                g.DrawPolygon(new Pen(ForeColor, data.Thickness), p);    
        }
    }
}
