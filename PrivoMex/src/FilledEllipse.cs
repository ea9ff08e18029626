/*
 * Keeps a filled ellipse's data in a row of a shared static table, which Clear replaces, Insert
 * adds the row to and Remove takes it out of, each before the base class's own step, and paints
 * the ellipse in its colour.
 */
using System;
using System.Drawing;
using static PrivoMex.XML.CtrlMain;

namespace PrivoMex
{
	/// <summary>
	/// An ellipse filled with its colour; X and Y are the centre, Width and Height the radii.
	/// </summary>
	public class FilledEllipse : StaticItem
	{
		/// <summary>
		/// Null until Clear first runs, so Insert and Remove need Clear called before them.
		/// </summary>
		public static StaticFilledEllipseDataTable StaticFilledEllipseTable;

		protected StaticFilledEllipseRow data;

		public static void Clear()
		{
			StaticFilledEllipseTable = new StaticFilledEllipseDataTable();
		}

		public FilledEllipse(MainPage p, StaticItemRow sir, StaticFilledEllipseRow sfer) : base(p, sir)
		{
			data = sfer;
		}

		public override void Remove()
		{
			StaticFilledEllipseTable.RemoveStaticFilledEllipseRow(data);
			base.Remove();
		}

		public override void Insert(MainPage parent)
		{
			StaticFilledEllipseTable.AddStaticFilledEllipseRow(data);
			base.Insert(parent);
		}

		public override Rectangle Bound
		{
			// With centre X 50 and radius Width 10, the box spans 40 to 60 (left 40, width 20).
			get { return new Rectangle(X - data.Width, Y - data.Height, data.Width * 2, data.Height * 2); }
		}

		public override Color ForeColor
		{
			get { return Color.FromArgb(data.ForeColor); }
			set { data.ForeColor = value.ToArgb(); }
		}

		public override void Paint(Graphics g)
		{
			base.Paint(g);
			g.FillEllipse(new SolidBrush(ForeColor), Bound);
		}
	}
}
