using System;
using System.Drawing;
using static PrivoMex.XML.CtrlMain;

namespace PrivoMex
{
	/// <summary>
	/// A rectangular outline; X and Y are its top left corner.
	/// </summary>
	public class Frame : StaticItem
	{
		public static StaticFrameDataTable StaticFrameTable;

		protected StaticFrameRow data;

		public static void Clear()
		{
			StaticFrameTable = new StaticFrameDataTable();
		}

		public Frame(MainPage p, StaticItemRow sir, StaticFrameRow sfr) : base(p, sir)
		{
			data = sfr;
		}

		public override void Remove()
		{
			StaticFrameTable.RemoveStaticFrameRow(data);
			base.Remove();
		}

		public override void Insert(MainPage parent)
		{
			StaticFrameTable.AddStaticFrameRow(data);
			base.Insert(parent);
		}

		public override Rectangle Bound
		{
			// The outline straddles the edge, so the bound grows by half the thickness.
			get { return new Rectangle(X - data.Thickness / 2, Y - data.Thickness / 2, data.Width + data.Thickness - 1, data.Height + data.Thickness - 1); }
		}

		public override Color ForeColor
		{
			get { return Color.FromArgb(data.ForeColor); }
			set { data.ForeColor = value.ToArgb(); }
		}

		public override void Paint(Graphics g)
		{
			base.Paint(g);
			g.DrawRectangle(new Pen(ForeColor, data.Thickness), X, Y, data.Width, data.Height);
		}
	}
}
