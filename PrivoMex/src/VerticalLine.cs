/*
 * Draws a movable vertical line item on a MainPage and edits it through a property grid. Its
 * StaticVLineRow lives in a static table that all vertical lines share and points to the base
 * StaticItemRow through Parent_ID. Clear must create that table before the new-line constructor
 * adds to it. Grid cells and a colour dialog write length, thickness and colour straight into the
 * row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrivoMex.XML;

namespace PrivoMex {
	public class VerticalLine : StaticItem {
		/// <summary>
		/// Shared across all vertical lines; null until Clear runs.
		/// </summary>
		public static CtrlMain.StaticVLineDataTable StaticVLineTable;
		protected CtrlMain.StaticVLineRow data;

		public static void Clear () {
			VerticalLine.StaticVLineTable = new CtrlMain.StaticVLineDataTable ();
		}

		/// <summary>
		/// Wraps rows that already exist and does not add the line row to the table.
		/// </summary>
		public VerticalLine (MainPage p, CtrlMain.StaticItemRow sir, CtrlMain.StaticVLineRow svlr) : 
			base (p, sir) {
			data = svlr;
		}

		public VerticalLine (MainPage p, Color c, short x, short y, byte ind) :
			base (p, "Vertical Line", StaticItemType.VLine, x, y, ind) {

			// New lines default to 100 px long and 2 px thick.
			data = VerticalLine.StaticVLineTable.NewStaticVLineRow ();
			this.ForeColor = c;
			data.Thickness = 2;
			data.Length = 100;
			data.Parent_ID = si_data.ID;
			VerticalLine.StaticVLineTable.AddStaticVLineRow (this.data);
		}

		public override void Remove() {
			VerticalLine.StaticVLineTable.RemoveStaticVLineRow (data);
			base.Remove();
		}

		/// <summary>
		/// Clones both rows but restores the ID each got from NewRow, and links the new line row to
		/// the new item row. The rows are not added to tables here; Insert adds the line row.
		/// </summary>
		public override StaticItem Copy (int parent_id) {
			CtrlMain.StaticItemRow sir = this.si_data.Table.NewRow () as CtrlMain.StaticItemRow;
			int id = sir.ID;
			sir.ItemArray = (object[]) this.si_data.ItemArray.Clone ();
			sir.ID = id;
			sir.Parent_ID = parent_id;

			CtrlMain.StaticVLineRow srr = this.data.Table.NewRow () as CtrlMain.StaticVLineRow;
			id = srr.ID;
			srr.ItemArray = (object[]) this.data.ItemArray.Clone ();
			srr.ID = id;
			srr.Parent_ID = sir.ID;

			return new VerticalLine (this.Parent, sir, srr);
		}

		public override void Insert (MainPage parent) {
			VerticalLine.StaticVLineTable.AddStaticVLineRow (this.data);
			base.Insert (parent);
		}

		public override Rectangle Bound {
			// Centred horizontally on X by integer division: thickness 5 gives a box starting at
			// X-2, 5 wide.
			get { return new Rectangle (X - data.Thickness / 2, Y, data.Thickness, data.Length); }
		}

		public override Color ForeColor {
			get { return Color.FromArgb (data.ForeColor); }
			set { data.ForeColor = value.ToArgb (); }
		}
		
		public override void Paint(Graphics g) {
			base.Paint (g);
			// Runs downward from (X,Y) to (X, Y+Length).
			g.DrawLine(new Pen(ForeColor, data.Thickness), X, Y, X, Y + data.Length);
		}

		private Panel fcp=null;
		private Label fcl=null;
		
		/// <summary>
		/// Rows 3, 4 and 5 are Length, Thickness and Color, matching the indices used in
		/// DataGridView_CellValueChanged and for overlay placement.
		/// </summary>
		public override void AddProperties(DataGridView dg) {
			base.AddProperties (dg);

			dataGridView.Rows.Add(new object[] { "Length", data.Length });
			dataGridView.Rows.Add(new object[] { "Thickness", data.Thickness });
			// Alpha is masked off, so opaque blue shows as "0000FF".
			dataGridView.Rows.Add (new object[] { "Color", (data.ForeColor & 0xffffff).ToString("X6")});
			
			// The swatch panel opens a colour dialog, and the "V" label lets the hex text be typed
			// instead.
			fcp=new Panel();
			fcp.BackColor=this.ForeColor;
			dataGridView.Controls.Add(fcp);
			fcp.Click+=new EventHandler(foreColorPanel_Click);

			fcl=new Label();
			fcl.AutoSize=true;
			fcl.TextAlign=ContentAlignment.MiddleCenter;
			fcl.Text="V";
			dataGridView.Controls.Add(fcl);
			fcl.Click+=new EventHandler(foreColorLabel_Click);

			init = false;
			// Lays out the overlays right away; the null arguments are not read.
			DataGridView_ColumnWidthChanged(null, null);
		}

		private void foreColorLabel_Click(object sender, EventArgs e) {
			// Hides the overlays so the hex text in row 5 can be edited.
			fcp.Visible=fcl.Visible=false;
			dataGridView.CurrentCell=dataGridView[1,5];
			dataGridView.BeginEdit(true);
		}
		private void foreColorPanel_Click(object sender, EventArgs e) {
			ColorDialog dlg=new ColorDialog();
			dlg.SolidColorOnly=true;
			dlg.Color=Color.FromArgb(data.ForeColor);
			dlg.CustomColors=Configuration.CustomColors;
			if (dlg.ShowDialog(dataGridView)==DialogResult.OK) {
				fcp.BackColor=ForeColor=dlg.Color;
			}
			// Custom colours are persisted even on Cancel.
			Configuration.CustomColors=dlg.CustomColors;
			Configuration.WriteConfiguration();
			
			dlg.Dispose();

			Parent.Invalidate();
		}
		
		/// <summary>
		/// Bad input is ignored and the old value stays; the base handler runs for every row.
		/// </summary>
		public override void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
			switch (e.RowIndex) {
				case 3:
					try {
						this.data.Length=ushort.Parse((string)this.dataGridView[e.ColumnIndex, e.RowIndex].Value);
					} catch (Exception) { }
					break;
				case 4:
					try {
						this.data.Thickness=byte.Parse((string)this.dataGridView[e.ColumnIndex, e.RowIndex].Value);
					} catch (Exception) { }
					break;
				case 5:
					try {
						// Typed hex is made opaque: "0000FF" becomes 0xFF0000FF.
						int color = Int32.Parse((string)this.dataGridView[e.ColumnIndex, e.RowIndex].Value,System.Globalization.NumberStyles.HexNumber) | unchecked((int)0xff000000);
						fcp.BackColor=ForeColor=Color.FromArgb(color);
					} catch (Exception) { }
					break;
			}
			base.DataGridView_CellValueChanged (sender, e);
		}

		public override void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e) {
			if(init==false) {
				// The label sits at the left edge of the Color value cell, and the panel fills the
				// remaining width.
				fcl.Location=dataGridView.GetCellDisplayRectangle(1, 5, false).Location;
				
				fcp.Location=new Point(dataGridView.GetCellDisplayRectangle(1, 5, false).X + fcl.Width,
					dataGridView.GetCellDisplayRectangle(1, 5, false).Y);
				fcp.Size=new Size(dataGridView.GetCellDisplayRectangle(1, 5, false).Width - fcl.Width,
					dataGridView.GetCellDisplayRectangle(1, 5, false).Height);
			}
		}
	}
}
