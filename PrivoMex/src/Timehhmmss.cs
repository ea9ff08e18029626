/*
 * Shows a time of day decoded from the stored test value as HH:mm:ss, and lets the property grid
 * edit it or bind it to a register variable. Common.ConvFromTime splits the value for display, and
 * Common.Conv2Time rebuilds it from typed text. In the grid, the Variable row sits at index 12 and
 * Test Value at index 13.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using static PrivoMex.XML.CtrlMain;
using PrivoMex.XML;

namespace PrivoMex
{
	/// <summary>
	/// Summary description for Timehhmmss.
	/// </summary>
	public class Timehhmmss : DateTimeItem
	{
		public Timehhmmss(MainPage p, MainItemRow mr, DateTimeRow dtr, ArrayList regList) :
			base(p, mr, dtr, regList)
		{
		}

		public Timehhmmss(MainPage p, Color fc, Color bc, ArrayList regList, short x, short y) :
			base(p, "Time hh:mm:ss", MainItemType.Timehhmmss, fc, bc, regList, x, y)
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

			// Points the copied detail row at the copied main row.
			dtr.Parent_ID = mir.ID;

			return new Timehhmmss(Parent, mir, dtr, registersList);
		}

		protected override string CurrentText
		{
			get
			{
				int h = 0, m = 0, s = 0;

				Common.ConvFromTime(data.TestValue, ref h, ref m, ref s);

				// Only the time part is formatted; year, month and day of 1 are placeholders. An
				// hour above 23, or a minute or second above 59, makes the constructor throw.
				DateTime dt = new DateTime(1,1,1, h, m, s);
				return dt.ToString("HH:mm:ss");
			}
		}

		private string format(int val)
		{
			int h = 0, m = 0, s = 0;

			Common.ConvFromTime(val, ref h, ref m, ref s);

			DateTime dt = new DateTime(1,1,1, h, m, s);
			return dt.ToString("HH:mm:ss");
		}

		private int deformat(string text)
		{
			// Needs hours, minutes and seconds, so "12:05:30" gives Conv2Time(12, 5, 30). Fewer
			// parts or a non-number throws, and the caller keeps the old value.
			string[] sa = text.Split(new char[]{':'});
			if (sa.Length < 3)
			{
				throw new Exception();
			}

			return Common.Conv2Time(int.Parse(sa[0]), int.Parse(sa[1]), int.Parse(sa[2]));
		}   
   
		public override void AddProperties(DataGridView dg)
		{
			base.AddProperties(dg);

			dataGridView.Rows.Add(new object[] { "Variable", data.VarUID });
			DataGridViewComboBoxCell dgvcb = new DataGridViewComboBoxCell();
			foreach (Variable v in registersList)
			{
				dgvcb.Items.Add(v.Name);
				if (data.VarUID == v.UID)
				{
					dgvcb.Value = v.Name;
				}
			}
			// Replaces the Variable text cell with a combo box of register names, preselecting the
			// match for VarUID.
			dataGridView[1,12] = dgvcb;
			dataGridView.Rows.Add(new object[] { "Test Value", format(data.TestValue) });

			init = false;
			DataGridView_ColumnWidthChanged(null,null);
		}
   
		public override void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			switch(e.RowIndex)
			{
				case 12: // Variable
					// A name with no match leaves VarUID at -1 and TestValue unchanged. The grid
					// is then rebuilt so Test Value shows any copied value.
					data.VarUID = -1;
					foreach (Variable v in registersList)
					{
						if (((string)dataGridView[e.ColumnIndex,e.RowIndex].Value) == v.Name)
						{
							data.VarUID = v.UID;
							data.TestValue = v.GetValue();
							break;
						}
					}
					AddProperties(dataGridView);
					break;
				case 13: // Test Value
					try
					{
						data.TestValue = deformat((string)dataGridView[e.ColumnIndex,e.RowIndex].Value);
					}
					catch (Exception)
					{
					}
					break;
			}
			base.DataGridView_CellValueChanged(sender, e);
		}
	}
}
