/*
 * Draws a filled rectangle item with an optional frame on a MainPage and lets it be edited through
 * a property grid. A base StaticItemRow is paired with a StaticRectangleRow in a static table that
 * every rectangle shares, linked by Parent_ID. Clear must set up that table before a new rectangle
 * is built. Width, height, frame thickness and the frame and fill colours are kept in the row.
 * Grid edits, colour dialogs and overlay controls change the row, and the owning page is repainted
 * after dialog changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrivoMex.XML;

namespace PrivoMex {
	public class RectangleG : StaticItem {
		/// <summary>
		/// Shared by every rectangle; null until Clear runs.
		/// </summary>
		public static CtrlMain.StaticRectangleDataTable StaticRectangleTable;
		protected CtrlMain.StaticRectangleRow data;

		public static void Clear () {
			RectangleG.StaticRectangleTable = new CtrlMain.StaticRectangleDataTable ();
		}

		/// <summary>
		/// Used to wrap rows that already exist; the rectangle row is not added to the table.
		/// </summary>
		public RectangleG (MainPage p, CtrlMain.StaticItemRow sir, CtrlMain.StaticRectangleRow srr) : 
			base (p, sir) {
			data = srr;
		}

		public RectangleG (MainPage p, Color fc, Color bc, short x, short y, byte ind) :
			base (p, "Rectangle", StaticItemType.Rectangle, x, y, ind) {

			// New rectangles start at 100×100 with a 2 px frame.
			data = RectangleG.StaticRectangleTable.NewStaticRectangleRow ();
			data.Thickness = 2;
			this.ForeColor = fc;
			this.BackColor = bc;
			data.Width = 100;
			data.Height = 100;
			data.Parent_ID = si_data.ID;
			RectangleG.StaticRectangleTable.AddStaticRectangleRow (this.data);
		}

		public override void Remove() {
			RectangleG.StaticRectangleTable.RemoveStaticRectangleRow (data);
			base.Remove();
		}

		/// <summary>
		/// Both rows are cloned column by column, keeping the ID each got from NewRow. The new
		/// rectangle row's Parent_ID points at the new item row. Neither row is added to its table
		/// here; Insert adds the rectangle row.
		/// </summary>
		public override StaticItem Copy (int parent_id) {
			CtrlMain.StaticItemRow sir = this.si_data.Table.NewRow () as CtrlMain.StaticItemRow;
			int id = sir.ID;
			sir.ItemArray = (object[]) this.si_data.ItemArray.Clone ();
			sir.ID = id;
			sir.Parent_ID = parent_id;

			CtrlMain.StaticRectangleRow srr = this.data.Table.NewRow () as CtrlMain.StaticRectangleRow;
			id = srr.ID;
			srr.ItemArray = (object[]) this.data.ItemArray.Clone ();
			srr.ID = id;
			srr.Parent_ID = sir.ID;

			return new RectangleG (this.Parent, sir, srr);
		}

		public override void Insert (MainPage parent) {
			RectangleG.StaticRectangleTable.AddStaticRectangleRow (this.data);
			base.Insert (parent);
		}

		public override Rectangle Bound {
			// Grows the box by the frame, which is centred on the edge: thickness 2 and width 100
			// give X-1 and width 101.
			get { return new Rectangle (X - data.Thickness / 2, Y - data.Thickness / 2, data.Width + data.Thickness - 1, data.Height + data.Thickness - 1); }
		}

		public override Color ForeColor {
			get { return Color.FromArgb (data.ForeColor); }
			set { data.ForeColor = value.ToArgb (); }
		}
		public override Color BackColor {
			get { return Color.FromArgb (data.BackgroundColor); }
			set { data.BackgroundColor = value.ToArgb (); }
		}
		
		public override void Paint(Graphics g) {
			base.Paint (g);
			// The fill is drawn first so the frame is painted over its edge; a thickness of 0
			// draws only the fill.
			g.FillRectangle(new SolidBrush(BackColor), X, Y, data.Width, data.Height);
			if (data.Thickness > 0)
				g.DrawRectangle(new Pen(ForeColor, data.Thickness), X, Y, data.Width, data.Height);
		}

		private Panel fcp=null;
		private Label fcl=null;
		private Panel bcp=null;
		private Label bcl=null;
		
		/// <summary>
		/// Rows 3 to 7 must stay Width, Height, Frame Thickness, Frame Color and Background Color.
		/// The switch in DataGridView_CellValueChanged and the overlay placement use those indices.
		/// </summary>
		public override void AddProperties(DataGridView dg) {
			base.AddProperties (dg);

			dataGridView.Rows.Add(new object[] { "Width", data.Width });
			dataGridView.Rows.Add(new object[] { "Height", data.Height });
			dataGridView.Rows.Add(new object[] { "Frame Thickness", data.Thickness });
			// Alpha is masked off for display, so opaque white shows as "FFFFFF".
			dataGridView.Rows.Add (new object[] { "Frame Color", (data.ForeColor & 0xffffff).ToString("X6")});
			
			// A swatch panel and a "V" label are laid over the Frame Color cell; the panel opens a
			// colour dialog and the label starts text editing.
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



			dataGridView.Rows.Add (new object[] { "Background Color", (data.BackgroundColor & 0xffffff).ToString("X6")});
			
			// Same overlay pair for the Background Color cell at row 7.
			bcp=new Panel();
			bcp.BackColor=this.BackColor;
			dataGridView.Controls.Add(bcp);
			bcp.Click+=new EventHandler(backColorPanel_Click);
			
			bcl=new Label();
			bcl.AutoSize=true;
			bcl.TextAlign=ContentAlignment.MiddleCenter;
			bcl.Text="V";
			dataGridView.Controls.Add(bcl);
			bcl.Click+=new EventHandler(backColorLabel_Click);

			init = false;
			// Places all four overlays now; the arguments are unused.
			DataGridView_ColumnWidthChanged(null, null);
		}
		private void foreColorLabel_Click(object sender, EventArgs e) {
			// Hides the frame overlays so the cell's text editor underneath is reachable.
			fcp.Visible=fcl.Visible=false;
			dataGridView.CurrentCell=dataGridView[1,6];
			dataGridView.BeginEdit(true);
		}
		private void foreColorPanel_Click(object sender, EventArgs e) {
			ColorDialog dlg=new ColorDialog();
			dlg.SolidColorOnly=true;
			dlg.Color=ForeColor;
			dlg.CustomColors=Configuration.CustomColors;
			if (dlg.ShowDialog(dataGridView)==DialogResult.OK) {
				fcp.BackColor=ForeColor=dlg.Color;
			}
			// The dialog's custom colours are written to the configuration whether or not OK was
			// pressed.
			Configuration.CustomColors=dlg.CustomColors;
			Configuration.WriteConfiguration();
			
			dlg.Dispose();

			Parent.Invalidate();
		}

		private void backColorLabel_Click(object sender, EventArgs e) {
			// Hides the background overlays and edits row 7 as hex text.
			bcp.Visible=bcl.Visible=false;
			dataGridView.CurrentCell=dataGridView[1,7];
			dataGridView.BeginEdit(true);
		}
		/// <summary>
		/// Same flow as foreColorPanel_Click but for the fill colour.
		/// </summary>
		private void backColorPanel_Click(object sender, EventArgs e) {
			ColorDialog dlg=new ColorDialog();
			dlg.SolidColorOnly=true;
			dlg.Color=BackColor;
			dlg.CustomColors=Configuration.CustomColors;
			if (dlg.ShowDialog(dataGridView)==DialogResult.OK) {
				bcp.BackColor=BackColor=dlg.Color;
			}
			Configuration.CustomColors=dlg.CustomColors;
			Configuration.WriteConfiguration();
			dlg.Dispose();

			Parent.Invalidate();
		}

		/// <summary>
		/// Parse failures are swallowed, leaving the old value. The base handler always runs
		/// afterwards.
		/// </summary>
		public override void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
			switch (e.RowIndex) {
				case 3:
					try {
						this.data.Width=ushort.Parse((string)this.dataGridView[e.ColumnIndex, e.RowIndex].Value);
					} catch (Exception) { }
					break;
				case 4:
					try {
						this.data.Height=ushort.Parse((string)this.dataGridView[e.ColumnIndex, e.RowIndex].Value);
					} catch (Exception) { }
					break;
				case 5:
					try {
						this.data.Thickness=byte.Parse((string)this.dataGridView[e.ColumnIndex, e.RowIndex].Value);
					} catch (Exception) { }
					break;
				case 6:
					try {
						// OR with 0xff000000 makes the typed colour opaque: "00FF00" becomes
						// 0xFF00FF00.
						int color = Int32.Parse((string)this.dataGridView[e.ColumnIndex, e.RowIndex].Value,System.Globalization.NumberStyles.HexNumber) | unchecked((int)0xff000000);
						fcp.BackColor=ForeColor=Color.FromArgb(color);
					} catch (Exception) { }
					break;
				case 7:
					try {
						int color = Int32.Parse((string)this.dataGridView[e.ColumnIndex, e.RowIndex].Value,System.Globalization.NumberStyles.HexNumber) | unchecked((int)0xff000000);
						bcp.BackColor=BackColor=Color.FromArgb(color);
					} catch (Exception) { }
					break;
			}
			base.DataGridView_CellValueChanged (sender, e);
		}

		public override void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e) {
			if(init==false) {
				// Each label goes at the left of its colour cell, and its panel covers the rest of
				// the cell's width and height.
				fcl.Location=dataGridView.GetCellDisplayRectangle(1, 6, false).Location;
				
				fcp.Location=new Point(dataGridView.GetCellDisplayRectangle(1, 6, false).X + fcl.Width,
					dataGridView.GetCellDisplayRectangle(1, 6, false).Y);
				fcp.Size=new Size(dataGridView.GetCellDisplayRectangle(1, 6, false).Width - fcl.Width,
					dataGridView.GetCellDisplayRectangle(1, 6, false).Height);

				bcl.Location=dataGridView.GetCellDisplayRectangle(1, 7, false).Location;
				
				bcp.Location=new Point(dataGridView.GetCellDisplayRectangle(1, 7, false).X + bcl.Width,
					dataGridView.GetCellDisplayRectangle(1, 7, false).Y);
				bcp.Size=new Size(dataGridView.GetCellDisplayRectangle(1, 7, false).Width - bcl.Width,
					dataGridView.GetCellDisplayRectangle(1, 7, false).Height);
			}
		}
	}
}
