/*
 * Date item whose text is the current local date, written as abbreviated day name plus dd-MM-yy,
 * rather than anything from its stored data. Copy duplicates its main and detail rows, keeping the
 * fresh IDs, and links the new detail row to the new main row.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using static PrivoMex.XML.CtrlMain;

namespace PrivoMex
{
	/// <summary>
	/// Summary description for DateRTC.
	/// </summary>
	public class DateRTC : DateTimeItem
	{
		public DateRTC(MainPage p, MainItemRow mr, DateTimeRow dtr, ArrayList regList) :
			base(p, mr, dtr, regList)
		{
		}

		public DateRTC(MainPage p, Color fc, Color bc, ArrayList regList, short x, short y) :
			base(p, "Date RTC", MainItemType.DateRTC, fc, bc, regList, x, y)
		{
		}

		public override Item Copy()
		{
			MainItemRow mir = mi_data.Table.NewRow() as MainItemRow;
			int id = mir.ID;
			mir.ItemArray = mi_data.ItemArray.Clone() as object[];
			mir.ID = id;

			DateTimeRow dtr = data.Table.NewRow() as DateTimeRow;
			id = dtr.ID;
			dtr.ItemArray = data.ItemArray.Clone() as object[];
			dtr.ID = id;

			dtr.Parent_ID = mir.ID;

			return new DateRTC(Parent, mir, dtr, registersList);
		}

		protected override string CurrentText
		{
			get
			{
				// ddd gives the day name abbreviated in the current culture.
				return DateTime.Now.ToString("ddd dd-MM-yy");
			}
		}
	}
}
