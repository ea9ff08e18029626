/*
 * Shows a day and month, decoded from the stored test value, as dd-MM text, and lets the property
 * grid edit it or bind it to a register variable. Values go through Common.ConvFromDate for
 * display and through Common.Conv2Date when typed text is parsed back. In the grid, the Variable
 * row is index 12 and the Test Value row is index 13.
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
	/// Summary description for DateDDMM.
	/// </summary>
	public class DateDDMM : DateTimeItem
	{
		public DateDDMM(MainPage p, MainItemRow mr, DateTimeRow dtr, ArrayList regList) :
			base(p, mr, dtr, regList)
		{
		}

		public DateDDMM(MainPage p, Color fc, Color bc, ArrayList regList, short x, short y) :
			base(p, "Date DD-MM", MainItemType.DateDDMM, fc, bc, regList, x, y)
		{
		}

		public override Item Copy()
		{
			MainItemRow mir = mi_data.Table.NewRow() as MainItemRow;
			int id = mir.ID;
			mir.ItemArray = mi_data.ItemArray.Clone() as object[];
			// The cloned ItemArray overwrites the fresh ID that NewRow assigned, so that ID is
			// saved first and restored here.
			mir.ID = id;

			DateTimeRow dtr = data.Table.NewRow() as DateTimeRow;
			id = dtr.ID;
			dtr.ItemArray = data.ItemArray.Clone() as object[];
			dtr.ID = id;

			dtr.Parent_ID = mir.ID;

			return new DateDDMM(Parent, mir, dtr, registersList);
		}

		protected override string CurrentText
		{
			get
			{
				int d = 0, m = 0, y = 0;

				Common.ConvFromDate(data.TestValue, ref d, ref m, ref y);
				y += 2000;

				DateTime dt;
				try
				{
					dt = new DateTime(y, m, d);
				}
				catch (Exception)
				{
					// An invalid day is pulled back by at most two days. For example, 31-04
					// becomes 30-04. For 31-02 the day is first set to 30, then stepped to 29,
					// ending at 28 in 2023 or 29 in 2024.
					if (m == 2 && d > 30)
					{
						d = 30;
					}
					d --;
					try
					{
						dt = new DateTime(y, m, d);
					}
					catch (Exception)
					{
						d --;
						dt = new DateTime(y, m, d);
					}
				}
				return dt.ToString("dd-MM");
			}
		}

		private string format(int val)
		{
			int d = 0, m = 0, y = 0;

			Common.ConvFromDate(val, ref d, ref m, ref y);
			y += 2000;

			DateTime dt;
			try
			{
				dt = new DateTime(y, m, d);
			}
			catch (Exception)
			{
				if (m == 2 && d > 30)
				{
					d = 30;
				}
				d --;
				try
				{
					dt = new DateTime(y, m, d);
				}
				catch (Exception)
				{
					d --;
					dt = new DateTime(y, m, d);
				}
			}
			return dt.ToString("dd-MM");
		}

		private int deformat(string text)
		{
			string[] sa = text.Split(new char[]{'-'});
			if (sa.Length < 2)
			{
				throw new Exception();
			}
			// The day comes first, so "15-03" gives Conv2Date(15, 3, 0). Too few parts or a
			// non-number throws, and the Test Value handler then keeps the old value.
			return Common.Conv2Date(int.Parse(sa[0]), int.Parse(sa[1]), 0);
		}
   
		public override void AddProperties(DataGridView dg)
		{
			base.AddProperties(dg);

			dataGridView.Rows.Add(new object[] { "Variable", data.VarUID });
			// The Variable cell becomes a combo box of register names, with the one whose UID
			// equals VarUID preselected.
			DataGridViewComboBoxCell dgvcb = new DataGridViewComboBoxCell();
			foreach (Variable v in registersList)
			{
				dgvcb.Items.Add(v.Name);
				if (data.VarUID == v.UID)
				{
					dgvcb.Value = v.Name;
				}
			}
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
					// VarUID stays -1 if no register name matches. A match also copies that
					// register's current value into TestValue, and the grid is rebuilt to show it.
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
