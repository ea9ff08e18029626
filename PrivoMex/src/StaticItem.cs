/*
 * Base for non-interactive drawing elements. Each one is backed by a row in the shared
 * StaticItemTable (name, position, index, type and parent) plus a type-specific detail row kept by
 * its subclass. CreateStaticItem rebuilds the matching subclass from a stored row, while the
 * second constructor creates a new row and adds it. Name, X, Y, Index and Parent_ID read and write
 * that row directly, so edits reach the table at once. The property grid gets rows 0 to 2 here;
 * subclasses such as Ellipse append their own rows and pass cell changes back to
 * DataGridView_CellValueChanged, which ends by refreshing the page's selection area.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PrivoMex.XML;
using static PrivoMex.XML.CtrlMain;
using static PrivoMex.XML.CtrlConf;

namespace PrivoMex
{
	/// <summary>
	/// Summary description for StaticItem.
	/// </summary>
	public class StaticItem : Item
	{
		public static StaticItemDataTable StaticItemTable;

		protected StaticItemRow si_data;

		// Gives static items and every kind of static element new, empty tables.
		public static void Clear()
		{
			StaticItemTable = new StaticItemDataTable();
			StaticText.Clear();
			HorizontalLine.Clear();
			VerticalLine.Clear();
			Frame.Clear();
			RectangleG.Clear();
			Ellipse.Clear();
			FilledEllipse.Clear();
			Polygon.Clear();
			FilledPolygon.Clear();
			Lines.Clear();
			ImagePNG.Clear();
			AnimationPNG.Clear();
			AnimationFrame.Clear();
			GPoints.Clear();
		}

		// Create specified static item
		public static StaticItem CreateStaticItem(MainPage p, StaticItemRow sir, LanguagesDataTable ln)
		{
			// si stays null for a type not listed below or when no detail row exists. If several
			// detail rows exist, the last one wins.
			StaticItem si = null;
			switch ((StaticItemType)(sir.Type))
			{
				case StaticItemType.Text: // Text
					foreach (StaticTextRow str in sir.GetStaticTextRows())
					{
						// Only text items receive the languages table.
						si = new StaticText(p, sir, str, ln);
					}
					break;
				case StaticItemType.HLine: // Horizontal Line
					foreach (StaticHLineRow str in sir.GetStaticHLineRows())
					{
						si = new HorizontalLine(p, sir, str);
					}
					break;
				case StaticItemType.VLine: // Vertical Line
					foreach (StaticVLineRow str in sir.GetStaticVLineRows())
					{
						si = new VerticalLine(p, sir, str);
					}
					break;
				case StaticItemType.Frame: // Frame
					foreach (StaticFrameRow str in sir.GetStaticFrameRows())
					{
						si = new Frame(p, sir, str);
					}
					break;
				case StaticItemType.Rectangle: // Rectangle
					foreach (StaticRectangleRow str in sir.GetStaticRectangleRows())
					{
						si = new RectangleG(p, sir, str);
					}
					break;
				case StaticItemType.Ellipse: // Ellipse
					foreach (StaticEllipseRow str in sir.GetStaticEllipseRows())
					{
						si = new Ellipse(p, sir, str);
					}
					break;
				case StaticItemType.FilledEllipse: // Circle
					foreach (StaticFilledEllipseRow str in sir.GetStaticFilledEllipseRows())
					{
						si = new FilledEllipse(p, sir, str);
					}
					break;
				case StaticItemType.Polygon: // Polygon
					foreach (StaticPolygonRow str in sir.GetStaticPolygonRows())
					{
						si = new Polygon(p, sir, str);
					}
					break;
				case StaticItemType.FilledPolygon: // FilledPolygon
					foreach (StaticFilledPolygonRow str in sir.GetStaticFilledPolygonRows())
					{
						si = new FilledPolygon(p, sir, str);
					}
					break;
				case StaticItemType.Lines: // Lines
					foreach (StaticLinesRow str in sir.GetStaticLinesRows())
					{
						si = new Lines(p, sir, str);
					}
					break;
				case StaticItemType.Image: // Image
					foreach (StaticImageRow str in sir.GetStaticImageRows())
					{
						si = new ImagePNG(p, sir, str);
					}
					break;
				case StaticItemType.Animation: // Animation
					foreach (StaticAnimationRow str in sir.GetStaticAnimationRows())
					{
						si = new AnimationPNG(p, sir, str);
					}
					break;
			}
			return si;
		}

		public StaticItem(MainPage p, StaticItemRow sir) : base(p, sir.Name, TreeNodeItemType.StaticItem)
		{
			si_data = sir;
		}

		// Create item from scratch
		public StaticItem(MainPage p, string n, StaticItemType t, short x, short y, byte ind) : base(p, n, TreeNodeItemType.StaticItem)
		{
			// The new row is added to the table immediately, unlike the constructor above, which
			// wraps an existing row and adds nothing.
			si_data = StaticItemTable.NewStaticItemRow();

			si_data.Name = n;
			si_data.X = x;
			si_data.Y = y;
			si_data.Index = ind;
			si_data.Type = (byte)t;

			StaticItemTable.AddStaticItemRow(si_data);
		}

		public override void Remove()
		{
			StaticItemTable.RemoveStaticItemRow(si_data);
			base.Remove();
		}

		public virtual StaticItem Copy(int parent_id)
		{
			// Returns null unless a subclass overrides it, as Ellipse does.
			return null;
		}
		
		public override void Insert(MainPage parent)
		{
			StaticItemTable.AddStaticItemRow(si_data);
			base.Insert(parent);
		}

		public override int Index
		{
			get
			{
				return si_data.Index;
			}
			set
			{
				si_data.Index = value;
			}
		}

		public override string Name
		{
			get
			{
				return si_data.Name;
			}
			set
			{
				si_data.Name = value;
			}
		}

		public override short X 
		{
			get
			{
				return si_data.X;
			}
			set
			{
				si_data.X = value;
			}
		}

		public override short Y 
		{
			get
			{
				return si_data.Y;
			}
			set
			{
				si_data.Y = value;
			}
		}

		public override int Parent_ID
		{
			get
			{
				return si_data.Parent_ID;
			}
			set
			{
				si_data.Parent_ID = value;
			}
		}

		public StaticItemType Type
		{
			get
			{
				return (StaticItemType)si_data.Type;
			}
		}

		/// <summary>
		/// Items without a colour report black and ignore writes.
		/// </summary>
		public virtual Color ForeColor
		{
			get
			{
				return Color.Black;
			}
			set
			{
			}
		}

		public virtual Color BackColor
		{
			get
			{
				return Color.Black;
			}
			set
			{
			}
		}
   
		public override void AddProperties(DataGridView dg)
		{
			// init stays true until a subclass finishes adding its rows, which holds back overlay
			// layout in DataGridView_ColumnWidthChanged.
			init = true;
			dataGridView = dg;
			dataGridView.Rows.Clear();
			// Overlay controls left by a previous item's grid, such as Ellipse's swatch and label,
			// are removed whenever more than two controls are present.
			while (dataGridView.Controls.Count > 2)
			{
				dataGridView.Controls.Clear();
			}
			// Rows 0, 1 and 2 match the cases in DataGridView_CellValueChanged; subclass rows
			// start at 3.
			dataGridView.Rows.Add(new object[] { "Name", Name });
			dataGridView.Rows.Add(new object[] { "X", X });
			dataGridView.Rows.Add(new object[] { "Y", Y });
		}
   
		public override void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			switch(e.RowIndex)
			{
				case 0: // Name
					try
					{
						// An emptied cell gives null, which is stored as an empty name; the tree
						// node label then follows the name.
						if (((string)dataGridView[e.ColumnIndex,e.RowIndex].Value) == null)
						{
							Name = "";
						}
						else
						{
							Name = (string)dataGridView[e.ColumnIndex,e.RowIndex].Value;
						}
						Node.Text = Name;
					}
					catch (Exception)
					{
					}
					break;
				case 1: // X
					try
					{
						// Text that is not a number or lies outside -32768 to 32767 throws, and
						// the old position stays.
						X = short.Parse((string)dataGridView[e.ColumnIndex,e.RowIndex].Value);
					}
					catch (Exception)
					{
					}
					break;
				case 2: // Y
					try
					{
						Y = short.Parse((string)dataGridView[e.ColumnIndex,e.RowIndex].Value);
					}
					catch (Exception)
					{
					}
					break;
			}
			// Runs for every row, so any property edit, including subclass rows passed up here,
			// refreshes the selection box.
			Parent.UpdateSelectionArea();
		}
	}
}
