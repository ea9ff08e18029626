/*
 * Draws an ellipse outline centred on the item's X and Y. Its radii, line thickness and ARGB
 * colour live in a StaticEllipseRow that points to the item's StaticItemRow. A newly created
 * ellipse adds its row to the shared StaticEllipseTable at once, while rows built by Copy are
 * added later by Insert. The property grid adds radii, thickness and a hex colour (row 6) after
 * the base Name, X and Y rows. The colour cell is overlaid by a swatch panel that opens a colour
 * dialog and a label that switches the cell to text editing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using static PrivoMex.XML.CtrlMain;

namespace PrivoMex
{
	/// <summary>
	/// Summary description for Ellipse.
	/// </summary>
	public class Ellipse : StaticItem
	{
		/// <summary>
		/// Shared by all ellipses and replaced by Clear.
		/// </summary>
		public static StaticEllipseDataTable StaticEllipseTable;

		protected StaticEllipseRow data;

		private Panel fcp;
		private Label fcl;

		public static void Clear()
		{
			StaticEllipseTable = new StaticEllipseDataTable();
		}

		public Ellipse(MainPage p, StaticItemRow sir, StaticEllipseRow ser) : base(p, sir)
		{
			data = ser;
		}

		public Ellipse(MainPage p, Color fc, short x, short y, byte ind) : base(p, "Ellipse", StaticItemType.Ellipse, x, y, ind)
		{
			// A new ellipse is a circle with radius 50 on both axes and thickness 2.
			data = StaticEllipseTable.NewStaticEllipseRow();
			data.Thickness = 2;
			ForeColor = fc;
			data.Width = 50;
			data.Height= 50;

			data.Parent_ID = si_data.ID;

			StaticEllipseTable.AddStaticEllipseRow(data);
		}

		public override void Remove()
		{
			StaticEllipseTable.RemoveStaticEllipseRow(data);
			base.Remove();
		}
		
		public override StaticItem Copy(int parent_id)
		{
			StaticItemRow sir = si_data.Table.NewRow() as StaticItemRow;
			int id = sir.ID;
			sir.ItemArray = si_data.ItemArray.Clone() as object[];
			sir.ID = id;
			// The copy is attached to the given owner instead of to the original's owner.
			sir.Parent_ID = parent_id;

			StaticEllipseRow ser = data.Table.NewRow() as StaticEllipseRow;
			id = ser.ID;
			ser.ItemArray = data.ItemArray.Clone() as object[];
			ser.ID = id;

			ser.Parent_ID = sir.ID;

			return new Ellipse(Parent, sir, ser);
		}

		public override void Insert(MainPage parent)
		{
			StaticEllipseTable.AddStaticEllipseRow(data);
			base.Insert(parent);
		}

		public override Rectangle Bound
		{
			get
			{
				// Width and Height are radii, so X=100 with Width=50 gives a left edge of 50 and a
				// width of 100.
				return new Rectangle(X - data.Width, Y - data.Height, data.Width * 2, data.Height * 2);
			}
		}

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

		public override void AddProperties(DataGridView dg)
		{
			base.AddProperties(dg);
			dataGridView.Rows.Add(new object[] { "Horizontal Radius", data.Width });
			dataGridView.Rows.Add(new object[] { "Vertical Radius", data.Height });
			dataGridView.Rows.Add(new object[] { "Thickness", data.Thickness });
			// Only the RGB part is shown, as six hex digits; alpha is dropped.
			dataGridView.Rows.Add(new object[] { "Color", (data.ForeColor & 0x00FFFFFF).ToString("X6") });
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
			init = false;
			DataGridView_ColumnWidthChanged(null, null);
		}

		/// <summary>
		/// Hiding the overlays exposes the text cell under them so a hex value can be typed.
		/// </summary>
		private void foreColorLabel_Click(object sender, EventArgs e)
		{
			fcp.Visible = false;
			fcl.Visible = false;
			dataGridView.CurrentCell = dataGridView[1,6];
			dataGridView.BeginEdit(true);
		}

		private void foreColorPanel_Click(object sender, EventArgs e)
		{
			ColorDialog cd = new ColorDialog();
			cd.SolidColorOnly = true;
			cd.Color = ForeColor;
			cd.CustomColors = Configuration.CustomColors;

			if (cd.ShowDialog(dataGridView) == DialogResult.OK)
			{
				fcp.BackColor = ForeColor = cd.Color;
			}
			// Custom colours are saved even when the dialog is cancelled.
			Configuration.CustomColors = cd.CustomColors;
			Configuration.WriteConfiguration();

			cd.Dispose();
			Parent.Invalidate();
		}
   
		public override void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			switch(e.RowIndex)
			{
				case 3: // Horizontal Radius
					try
					{
						// Text that is not a number, is negative or is above 65535 throws, and the
						// old radius stays.
						data.Width = ushort.Parse((string)dataGridView[e.ColumnIndex,e.RowIndex].Value);
					}
					catch (Exception)
					{
					}
					break;
				case 4: // Vertical Radius
					try
					{
						data.Height = ushort.Parse((string)dataGridView[e.ColumnIndex,e.RowIndex].Value);
					}
					catch (Exception)
					{
					}
					break;
				case 5: // Thickness
					try
					{
						data.Thickness = byte.Parse((string)dataGridView[e.ColumnIndex,e.RowIndex].Value);
					}
					catch (Exception)
					{
					}
					break;
				case 6: // Color
					try
					{
						// Alpha is forced to 255, so "FF0000" becomes opaque red.
						int c = int.Parse((string)dataGridView[e.ColumnIndex,e.RowIndex].Value, System.Globalization.NumberStyles.HexNumber) | -16777216; /*0xff000000*/
						fcp.BackColor = ForeColor = Color.FromArgb(c);
					}
					catch (Exception)
					{
					}
					break;
			}
			base.DataGridView_CellValueChanged(sender, e);
		}

		public override void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			// init stays true while the base rebuilds the rows, so positioning waits until this
			// item's label and panel exist. The label then sits at the cell's left and the panel
			// fills the rest of the cell.
			if (!init)
			{
				fcl.Location = dataGridView.GetCellDisplayRectangle(1,6,false).Location;
				fcp.Location = new Point(dataGridView.GetCellDisplayRectangle(1,6,false).X + fcl.Width ,dataGridView.GetCellDisplayRectangle(1,6,false).Y);
				fcp.Size = new Size(dataGridView.GetCellDisplayRectangle(1,6,false).Width - fcl.Width ,dataGridView.GetCellDisplayRectangle(1,6,false).Height);
			}
		}

		public override void Paint(Graphics g)
		{
			base.Paint(g);
			g.DrawEllipse(new Pen (ForeColor, data.Thickness), X - data.Width, Y - data.Height, data.Width * 2, data.Height * 2);
		}
	}
}
