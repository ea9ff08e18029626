using System;
using System.Collections;
using System.Windows.Forms;

using Communication;

namespace PrivoMex
{
	// An older, 3-value copy of MainPageItemType; the one in MainPageItemType.cs is built.
#if OLD_MAINPAGEITEMTYPE
	public enum MainPageItemType
	{
		IOListItem = 0,
		RegisterListItem,
		AlarmListItem
	}
#endif

	/// <summary>
	/// Item for Main Tree Node 
	/// </summary>
	public class MainPageItem : Item
	{
		/* ---- DATA ---- */
		// main item table
		public static XML.CtrlMain.MainItemDataTable MainItemTable = new PrivoMex.XML.CtrlMain.MainItemDataTable();
		protected XML.CtrlMain.MainItemRow mpi_data;
		// main item list
		public static ArrayList MainItemList = new ArrayList();
		// registers list
		protected ArrayList registersList;
		/* -------------- */

		// clean all data
		public static void Clear()
		{
			// clea main item table
			MainItemTable.Clear();
			// control tables
			VariableG.VariableTable.Clear();
			Binary.BinaryTable.Clear();
			DateTimeItem.DateTimeTable.Clear();
			StaticGroup.StaticGroupTable.Clear();
			Enumerated.EnumeratedTable.Clear();
			Enumerated.EnumValuesTable.Clear();
			StaticItem.Clear();
		}
		#region Generic Methods
		// create
		public MainPageItem(MainPage p,string n, MainPageItemType t, ArrayList regList) : base(p,n, TreeNodeItemType.MainPageItem)
		{
			// get instance
			mpi_data = MainItemTable.NewMainItemRow();

			// set values
			mpi_data.Name = n;
			// New entries start fully visible; -1 means no hide variable is chosen.
			mpi_data.HideInSimpleHMI = false;
			mpi_data.HideFromVariable = false;
			mpi_data.HideVarUID = -1;
			mpi_data.HideVarBit = 0;
			mpi_data.Type = (byte)t;

			// add this main item in table
			MainItemTable.AddMainItemRow(mpi_data);
			// add this main item in list
			MainItemList.Add(this);

			// store reference
			registersList = regList;
		}
		// remove main item
		public override void Remove()
		{
			// remove main item from table
			MainItemTable.RemoveMainItemRow(mpi_data);

			// remove item
			base.Remove ();
		}

		// index property
		public override int Index
		{
			get
			{
				return this.mpi_data.Index;
			}
			set
			{
				this.mpi_data.Index = value;
			}
		}

		// add control
		public virtual void AddOrReorderControl(StaticItem mi, int old_index, int new_index)
		{
		}
		// remove control
		public virtual void RemoveControl(StaticItem mi)
		{
		}
		// update nodes pointers
		public virtual void UpdateNodesPointers(TreeNodeCollection nodes)
		{
		}

		// get sub-node selected
		public virtual StaticItem GetSubSelected(int x, int y)
		{
			return null;
		}
		#endregion

		#region Main item properties

		// parent ID property
		public override int Parent_ID 
		{
			get
			{
				return mpi_data.Parent_ID;
			}
			set
			{
				mpi_data.Parent_ID = value;
			}
		}

		// name property
		public override string Name 
		{
			get
			{
				return mpi_data.Name;
			}
			set
			{
				mpi_data.Name = value;
			}
		}

		// type property
		public MainPageItemType Type 
		{
			get
			{
				return (MainPageItemType)mpi_data.Type;
			}
		}
		#endregion
		
		#region Data Properties - Dataset

		public override void AddProperties(DataGridView dg)
		{
			// Marks the grid as being filled, before the rows are added.
			init = true;

			dataGridView = dg;

			/* controls */
			dataGridView.Controls.Clear();

			/* columns container */
			dataGridView.Controls.Clear();
			dataGridView.Rows.Clear();


			/* init rows */

			// Name
			dataGridView.Rows.Add(new object[]{"Name", Name});
			// X
			dataGridView.Rows.Add(new object[]{"X", X});
			// Y
			dataGridView.Rows.Add(new object[]{"Y", Y});
			// Hide in simple HMI
			dataGridView.Rows.Add(new object[]{"Hide In Simple HMI", mpi_data.HideInSimpleHMI});
			((DataGridViewCheckBoxCell)(this.dataGridView[1, 3] = new DataGridViewCheckBoxCell())).Value = mpi_data.HideInSimpleHMI;
			// Hide view variable
			dataGridView.Rows.Add(new object[]{"Hide From Variable", mpi_data.HideFromVariable});
			((DataGridViewCheckBoxCell)(this.dataGridView[1, 4] = new DataGridViewCheckBoxCell())).Value = mpi_data.HideFromVariable;
			// hide if
			dataGridView.Rows.Add(new object[]{"Hide Variable", mpi_data.HideVarUID});
			DataGridViewComboBoxCell cbc = new DataGridViewComboBoxCell();
			cbc.Value = "";
			// A register whose UID matches HideVarUID becomes the shown choice; with no match the
			// cell stays empty, so -1 shows nothing.
			foreach (Variable r in this.registersList)
			{
				cbc.Items.Add(r.Name);
				if(mpi_data.HideVarUID == r.UID)
				{
					cbc.Value = r.Name;
				}
			}
			// Rows are added in a fixed order; DataGridView_CellValueChanged switches on these row
			// numbers (0 Name through 6 bit), so any row added or moved must be matched there.
			this.dataGridView[1, 5] = cbc;

			// hide bit
			dataGridView.Rows.Add(new object[]{"Hide Variable Bit", mpi_data.HideVarBit});
		}

		// cell valu changed
		public override void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// switch row
			switch(e.RowIndex)
			{
					// Name
				case 0:
					// Parse or cast failures are swallowed, so an invalid entry leaves the stored
					// value unchanged.
					try
					{
						Name = (string)dataGridView[e.ColumnIndex, e.RowIndex].Value;
						Node.Text = Name;
					}
					catch(Exception)
					{
					}
					break;

					// X
				case 1:
					try
					{
						// Int16.Parse throws on text outside -32768..32767, which the catch
						// ignores.
						X = Int16.Parse((string)dataGridView[e.ColumnIndex, e.RowIndex].Value);
					}
					catch(Exception)
					{
					}
					break;

					// Y
				case 2:
					try
					{
						Y = Int16.Parse((string)dataGridView[e.ColumnIndex, e.RowIndex].Value);
					}
					catch(Exception)
					{
					}
					break;

					// hide in simple HMI
				case 3:
					mpi_data.HideInSimpleHMI = (bool)dataGridView[e.ColumnIndex, e.RowIndex].Value;
					break;

					// hide from variable
				case 4:
					mpi_data.HideFromVariable = (bool)dataGridView[e.ColumnIndex, e.RowIndex].Value;
					break;

					// hide variable
				case 5:
					// Starts from -1 so that a name matching no register, including the empty
					// choice, clears the hide variable.
					mpi_data.HideVarUID = -1;
					foreach(Variable r in this.registersList)
					{
						if((string)dataGridView[e.ColumnIndex, e.RowIndex].Value == r.Name)
						{
							mpi_data.HideVarUID = r.UID;
							break;
						}
					}
					break;

				// hide bit
				case 6:
					try
					{
						mpi_data.HideVarBit = Byte.Parse((string)dataGridView[e.ColumnIndex, e.RowIndex].Value);
						// Byte.Parse already rejects values above 255 or below 0; the bit index is
						// further capped at 31, for example 40 is stored and shown as 31.
						if(mpi_data.HideVarBit > 31)
						{
							mpi_data.HideVarBit = 31;
							// Writing the clamped value back raises this handler again for row 6,
							// which then parses 31 and leaves it unchanged.
							dataGridView[e.ColumnIndex, e.RowIndex].Value = mpi_data.HideVarBit;
						}
					}
					catch(Exception)
					{
					}
					break;
			}
		}
		#endregion
	}
}
