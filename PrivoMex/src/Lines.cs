/*
 * Defines two page-editor items: a text item that shows a register value as fixed-point, hex or
 * decimal text, and a polyline item whose vertices live in the shared GPoints store. Each class
 * keeps its settings in a typed data row held in a static table shared by every instance; Clear
 * creates that table, and the constructors depend on it. Remove takes the row out of the table and
 * Insert adds the same row back. AddProperties appends rows to a DataGridView, and
 * DataGridView_CellValueChanged reads edits back by fixed row index, so the order in which rows
 * are added is what ties each cell to a field. Colour cells carry an overlaid panel and label that
 * ColumnWidthChanged keeps aligned once init is cleared.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using static PrivoMex.XML.CtrlMain;

namespace PrivoMex
{
	public class VariableG : MainItem
	{
		
		/// <summary>
		/// Shared by every VariableG. Each row is linked to its main item through Parent_ID, and
		/// Clear replaces the table with an empty one.
		/// </summary>
		public static VariableDataTable VariableTable;
		// Variable data record
		private VariableRow data;
		
		/// <summary>
		/// Text as drawn, including any SI unit. Assign it through CurrentText so that width stays
		/// in step.
		/// </summary>
		private string currentText;
		/// <summary>
		/// Pixel size of the drawn text, used by Bound and Paint. Width is set by the CurrentText
		/// and FontSize setters; height is set only by the FontSize setter.
		/// </summary>
		private int width = 0;
		private int height = 0;
		
		/// <summary>
		/// Register definitions. When a variable is chosen, its visual type, unit, limits and
		/// editability are copied from here. RegsUpdate refreshes this reference.
		/// </summary>
		private XML.CtrlConf.RegisterDataTable registersTable;
		
		public static void Clear()
		{
			VariableTable = new VariableDataTable();	
		}
		
		// from file
		public VariableG( MainPage p, MainItemRow mr, VariableRow vr, XML.CtrlConf.RegisterDataTable regTab, ArrayList regList ) : base( p, mr, regList )
		{
			data = vr;
			registersTable = regTab;
			
			// Assigning through the property rather than only the row is what computes height and
			// width; the row already holds this value.
			this.FontSize = data.FontSize;
			
			// Builds the display text from the stored test value, which also sets width.
			variableFormat();
		}
		
		// new Variable
		public VariableG( MainPage p, 
		                 Color fc, Color bc, 
		                 XML.CtrlConf.RegisterDataTable regTab, ArrayList regList,
		                 short x, short y ) : base( p, "Variable", MainItemType.Variable, regList )
		{
			// The row is added to the shared table at the end of this constructor, after its
			// fields and Parent_ID are filled.
			data = VariableTable.NewVariableRow();
			// defaults
			data.FontSize = 4;
			// Repeats the value through the setter so that height and width get computed; the row
			// assignment alone would not do that.
			this.FontSize = 4;
			
			data.Align = 0; // Left
			data.ForeColor = fc.ToArgb();
			data.BackgroundColor = bc.ToArgb();
			
			// -1 means no register is bound, so format yields "NULL" and updateVariableProperties
			// hides the variable rows of the grid.
			data.VarUID = -1;
			data.VisualType = 0;
			data.DigitsAfterDot = 0;
			data.SIunit = "";
			data.Unstable = "";
			data.Editable = false;
			data.Min = 0;
			data.Max = 0;
			data.Inc = 0;
			
			
			data.TestValue = 0;
			
			data.X = x;
			data.Y = y;
			
			// Links this row to the main item row that the base constructor created.
			data.Parent_ID = this.mi_data.ID;
			VariableTable.AddVariableRow( data );
			registersTable = regTab;
			
			// "NULL" matches what format returns for an unbound item, and the setter measures the
			// text's width.
			this.CurrentText = "NULL";
		}

		public override void RegsUpdate( XML.CtrlConf.RegisterDataTable regTab, ArrayList regList )
		{					
			// Keeps the local table reference in step with the list that the base class receives.
			base.RegsUpdate(regTab, regList);	
			this.registersTable = regTab;
		}
		
		// remove item
		public override void Remove()
		{
			// Takes the row out of the shared table while this object keeps it, so a later Insert
			// can add the same row back.
			VariableTable.RemoveVariableRow( data );
			base.Remove();
		}
		
		// copy this item
		public override Item Copy()
		{			
			// NewRow gives the new row its own ID. Cloning ItemArray would overwrite it with the
			// source's ID, so the ID is saved first and written back afterwards.
			MainItemRow new_mi = mi_data.Table.NewRow() as MainItemRow;
			
			int id = new_mi.ID;
			new_mi.ItemArray = mi_data.ItemArray.Clone() as object[];
			new_mi.ID = id;
			
			// Same ID handling for the variable row, whose Parent_ID is then pointed at the new
			// main row rather than at the source's.
			VariableRow new_v = data.Table.NewRow() as VariableRow;
			
			id = new_v.ID;
			new_v.ItemArray = data.ItemArray.Clone() as object[];
			new_v.ID = id;
			
			new_v.Parent_ID = new_mi.ID;
			
			// The copy's variable row is not added to VariableTable here; Insert does that.
			return new VariableG( this.Parent, new_mi, new_v, registersTable, registersList );
		}
		
		public override void Insert( MainPage parent )
		{
			// Re-adds the row before the base class places the item on the page.
			VariableTable.AddVariableRow( data );
			
			base.Insert( parent );	
		}
		
		
		// Width of Text
		private string CurrentText 
		{
			get
			{
				return this.currentText;
			}
			set
			{
				this.currentText = value;
				// Width is remeasured on every text change, so Bound and the background fill match
				// the new text.
				this.width = MainPagesEditorForm.FontG.GetWidth( this.currentText, this.FontSize );
			}
		}
		
		public override short X
		{
			get
			{
				return data.X;
			}
			set
			{
				data.X = value;
			}
		}
		public override short Y
		{
			get
			{
				return data.Y;
			}
			set
			{
				data.Y = value;
			}
		}
		
		private void variableFormat()
		{		
			// Int32.MinValue marks an unstable reading. The Unstable text is shown instead of a
			// number, and deformat returns this value when the entered text equals the Unstable
			// text.
			if( data.TestValue == Int32.MinValue )
			{
				currentText = data.Unstable;
			}
			else
			{
				currentText = format( data.TestValue );
				
				// The unit is appended only to a real number, so an unbound item still reads
				// "NULL".
				if( currentText != "NULL" && data.SIunit != null && data.SIunit.Length > 0 )
					currentText += " " + data.SIunit;
			}
			
			// The field was built in steps without remeasuring. This self-assignment runs the
			// setter once, computing width for the final text.
			this.CurrentText = this.currentText;
		}
		
		/// <summary>
		/// Returns "NULL" when no register is bound, whatever val is.
		/// </summary>
		private string format( int val )
		{		
			string text = "NULL";
			
			if( data.VarUID >= 0 )
			{
				text = val.ToString();
				
				switch( data.VisualType )
				{
					case 0: // Fixed
						// Fixed values hold 256 steps per unit. With DigitsAfterDot 2 the pattern
						// is "0.00", so 384 becomes 1.5 and is shown as "1.50".
						string formatString = "0.";
						
						for( int i=0;i<data.DigitsAfterDot;i++ )
						{
							formatString += "0";
						}
					
						float fval = val / 256.0f;
						text = fval.ToString( formatString );
						break;
					case 1: // Hex
						// Padded to an even digit count: 10 gives "A", then "0A", then "0x0A". A
						// negative value shows its 32-bit two's complement, so -1 appears as
						// "0xFFFFFFFF".
						text = val.ToString("X");
						if( (text.Length % 2) != 0 )
							text = "0" + text;
						
						text = "0x" + text;
						break;
					case 2: // Decimal
						text = val.ToString();
						break;
				}
			}
			
			return text;		
		}
		
		/// <summary>
		/// Reverses format for text typed in the grid. Parse errors propagate to the caller, and
		/// each caller here swallows them, leaving the stored value unchanged.
		/// </summary>
		private int deformat( string text )
		{
			int val = 0;
			
			if( text == data.Unstable )
			{
				return Int32.MinValue;
			}
			else
			{
				switch( data.VisualType )
				{
					case 0: // Fixed
						float fval = 0f;
						try
						{
							// A comma is accepted as the decimal separator. The en-US culture
							// makes a dot work whatever the machine's locale is.
							fval = float.Parse( text.Replace( ',', '.' ), new System.Globalization.CultureInfo("en-US") );
						}
						catch( Exception err )
						{
							throw err;
						}
						
						// The integer and fraction parts are scaled separately. "1.5" gives 1*256
						// + round(0.5*256) = 384. For "-1.5" both parts are negative, giving -256
						// - 128 = -384.
						val = ((int)fval * 256) + (int)(Math.Round(((fval - (int)fval) * 256)));
						break;
					case 1: // Hex
						try
						{
							// HexNumber does not accept a "0x" prefix, so the prefix that format()
							// adds, as in "0x0A", is removed before parsing.
							if( text.StartsWith( "0x" ) || text.StartsWith( "0X" ) )
								text = text.Substring( 2 );
							// Up to eight hex digits fit an int here, so "FFFFFFFF" comes back as
							// -1, matching how format shows negative values.
							val = int.Parse( text, System.Globalization.NumberStyles.HexNumber );
						}
						catch( Exception err )
						{
							throw err;
						}
						break;
					case 2: // Decimal
						try
						{
						val = int.Parse( text );
						}
						catch( Exception err )
						{
							throw err;
						}
						break;
				}
			}
			
			return val;
		}
		
		/// <summary>
		/// 0 is left, 1 is right and 2 is center, which is how Bound and the align combo box
		/// interpret it.
		/// </summary>
		public byte TextAlign
		{
			get 
			{
				return data.Align; 
			}
			set 
			{
				data.Align = value;	
			}
		}
		
		
		public override Rectangle Bound
		{
			get
			{
				// X is the anchor point for the chosen alignment. With X at 100 and width 40,
				// right alignment starts the box at 60 and center at 80; any other value keeps
				// left alignment.
				int x = data.X;
				switch( data.Align )
				{
					case 1: // right
						x = data.X - width;
						break;
					case 2: // center
						x = data.X - (width/2);
						break;
				}
				
				return new Rectangle( x, data.Y, width-1, height-1 );	
			}
		}
		
		public byte FontSize
		{
			get
			{
				return data.FontSize;
			}
			set
			{
				// Accepted scale factors are 1 to 6 with AdvancedGDI and 1 to 5 otherwise. Any
				// other value is ignored, and size, height and width stay as they were.
				if( value > 0 )
				{
					if( ( Parent.AdvancedGDI() && value < 7 ) || ( !Parent.AdvancedGDI() && value < 6 ) )
					{
						data.FontSize = value;
						this.height = PrivoMex.MainPagesEditorForm.FontG.GetHeight( this.FontSize );
						this.width = PrivoMex.MainPagesEditorForm.FontG.GetWidth( this.CurrentText, this.FontSize );
					}
				}
			}
		}

		public override void UpdateBackColor( Color old_color, Color new_color )
		{
			// Replaces the background only when it matches the old colour exactly, alpha included,
			// so items with other backgrounds keep theirs.
			if( data.BackgroundColor == old_color.ToArgb() )
				data.BackgroundColor = new_color.ToArgb();
		}
		
		/// <summary>
		/// Row indices follow the order in which AddProperties adds rows: 12 Visual, 13 Digits
		/// After Dot, 14 SI Unit, 15 Unstable, 16 Editable, 17 to 19 Min/Max/Inc, 20 Blinking, 21
		/// Test Value.
		/// </summary>
		private void updateVariableProperties()
		{
			// Variable
			if( data.VarUID >= 0 )
			{
				dataGridView.Rows[12].Visible = true;
				
				// Digits After Dot only affects Fixed formatting.
				if( data.VisualType != 0 ) // not Fixed
					dataGridView.Rows[13].Visible = false;
				else
					dataGridView.Rows[13].Visible = true;

				dataGridView.Rows[14].Visible = true;
				dataGridView.Rows[15].Visible = true;
				
				dataGridView.Rows[16].Visible = true;
				
				// The Min, Max, Inc and Blinking rows are shown only for editable variables.
				if( data.Editable )
				{
					dataGridView.Rows[17].Visible = true;
					dataGridView.Rows[18].Visible = true;
					dataGridView.Rows[19].Visible = true;				
					
					dataGridView.Rows[20].Visible = true;
				}				
				else
				{
					dataGridView.Rows[17].Visible = false;
					dataGridView.Rows[18].Visible = false;
					dataGridView.Rows[19].Visible = false;	
					
					dataGridView.Rows[20].Visible = false;
				}
				
				
				
				
				dataGridView.Rows[21].Visible = true;
			}
			else
			{
				// With no register bound, every variable-specific row is hidden, and the Variable
				// row remains for choosing one.
				dataGridView.Rows[12].Visible = false;
				
				dataGridView.Rows[13].Visible = false;
				dataGridView.Rows[14].Visible = false;
				dataGridView.Rows[15].Visible = false;
				
				dataGridView.Rows[16].Visible = false;
				
				dataGridView.Rows[17].Visible = false;
				dataGridView.Rows[18].Visible = false;
				dataGridView.Rows[19].Visible = false;
				
				dataGridView.Rows[20].Visible = false;
				
				dataGridView.Rows[21].Visible = false;
			}
			// Visibility changes move cells, so the colour overlays are repositioned.
			DataGridView_ColumnWidthChanged( null, null );
		}
		
		/// <summary>
		/// Indexed by BlinkingMode: 0 shows "Yes" and 1 shows "None".
		/// </summary>
		static string[] blinkValue = new string[]{"Yes", "None"};
		public override void AddProperties( DataGridView dg )
		{
			// Main Item Properties
			base.AddProperties( dg );
						
			// Align
			dataGridView.Rows.Add( new object[]{ "TextAlign", this.TextAlign } );
			// Index 7 is the TextAlign row just added after the base rows.
			// DataGridView_CellValueChanged reads it back at the same index.
			DataGridViewComboBoxCell cb = new DataGridViewComboBoxCell();
			cb.Items.AddRange( new object[]{ "Left", "Right", "Center" } );
			switch( this.TextAlign ) // init
			{
				case 0:
					cb.Value = "Left";
					break;
				case 1:
					cb.Value = "Right";
					break;
				case 2:
					cb.Value = "Center";
					break;
			}
			dataGridView[1,7] = cb;
			
			
			// Font
			dataGridView.Rows.Add( new object[]{ "Font Scale Factor", this.FontSize } );
			
			// Only the RGB part is shown, as six hex digits; DataGridView_CellValueChanged adds
			// full alpha back when parsing.
			dataGridView.Rows.Add( new object[]{ "Font Color", (data.ForeColor & 0xFFFFFF).ToString("X6") } );
			// A panel showing the colour and a "V" label are laid over the cell.
			// ColumnWidthChanged places them once init is false.
			fcp = new Panel();
			fcp.BackColor = Color.FromArgb( data.ForeColor );
			dataGridView.Controls.Add(fcp);		
			fcp.Click += new EventHandler(this.foreColorPanel_Click);
			fcl = new Label();
			fcl.AutoSize = true;
			fcl.TextAlign = ContentAlignment.MiddleCenter;
			fcl.Text = "V";
			dataGridView.Controls.Add(fcl);		
			fcl.Click += new EventHandler(this.foreColorLabel_Click);
			
			dataGridView.Rows.Add( new object[]{ "Background Color", (data.BackgroundColor & 0xFFFFFF).ToString("X6") } );
			bcp = new Panel();
			bcp.BackColor = Color.FromArgb( data.BackgroundColor );
			dataGridView.Controls.Add(bcp);		
			bcp.Click += new EventHandler(this.backColorPanel_Click);
			bcl = new Label();
			bcl.AutoSize = true;
			bcl.TextAlign = ContentAlignment.MiddleCenter;
			bcl.Text = "V";
			dataGridView.Controls.Add(bcl);		
			bcl.Click += new EventHandler(this.backColorLabel_Click);
			
			// Variable properties
			dataGridView.Rows.Add( new object[]{ "Variable", data.VarUID } );
			DataGridViewComboBoxCell cb2 = new DataGridViewComboBoxCell();
			// Lists every register by name and preselects the one whose UID is bound. With none
			// bound, the cell stays empty.
			foreach( Variable v in registersList )
			{
				cb2.Items.Add( v.Name );
				if( data.VarUID == v.UID )
					cb2.Value = v.Name;
			}
			dataGridView[1,11] = cb2;
			dataGridView.Rows.Add( new object[]{ "Visual", data.VisualType } );
			DataGridViewComboBoxCell cb3 = new DataGridViewComboBoxCell();
			cb3.Items.Add( "Fixed" );
			cb3.Items.Add( "Hex" );
			cb3.Items.Add( "Decimal" );
			// VisualType indexes the Fixed, Hex and Decimal items, matching the numbers that
			// format uses.
			cb3.Value = cb3.Items[data.VisualType];
			dataGridView[1,12] = cb3;
			dataGridView.Rows.Add( new object[]{ "Digits After Dot", data.DigitsAfterDot } );
			dataGridView.Rows.Add( new object[]{ "SI Unit", data.SIunit } );
			dataGridView.Rows.Add( new object[]{ "Unstable", data.Unstable } );
			
			dataGridView.Rows.Add( new object[]{ "Editable", data.Editable } );
			DataGridViewCheckBoxCell cb4 = new DataGridViewCheckBoxCell();
			cb4.Value = data.Editable;
			dataGridView[1,16] = cb4;
			// Limits are shown in the current visual format, and edits to rows 17 to 19 are read
			// back through deformat.
			dataGridView.Rows.Add( new object[]{ "Min.Value", format(data.Min) } );
			dataGridView.Rows.Add( new object[]{ "Max.Value", format(data.Max) } );
			dataGridView.Rows.Add( new object[]{ "Inc.Value", format(data.Inc) } );	
			
			// A row with no blinking value gets 0 before that value is used to index blinkValue.
			if( data["BlinkingMode"] == DBNull.Value )
				data.BlinkingMode = 0;
				
			dataGridView.Rows.Add( new object[]{ "Blinking", data.BlinkingMode } );
			DataGridViewComboBoxCell cb5 = new DataGridViewComboBoxCell();
			foreach( string s in blinkValue )
				cb5.Items.Add( s );
			cb5.Value = blinkValue[data.BlinkingMode];
			dataGridView[1,20] = cb5;
			
			dataGridView.Rows.Add( new object[]{ "Test Value", format( data.TestValue ) } );
						
			// Recomputes the display text after whichever settings change led here.
			variableFormat();
			
			updateVariableProperties();
			
			// Cleared only after all rows and overlays exist, because ColumnWidthChanged positions
			// the overlays.
			init = false;
			
			DataGridView_ColumnWidthChanged( null, null );
		}
		
		/// <summary>
		/// Hides the overlay so that the hex text of row 9 can be typed directly.
		/// </summary>
		void foreColorLabel_Click(object sender, EventArgs e)
		{
			fcp.Visible = false;
			fcl.Visible = false;
			
			dataGridView.CurrentCell = dataGridView[1,9];
			
			dataGridView.BeginEdit(true);
		}

		void foreColorPanel_Click(object sender, EventArgs e)
		{
			ColorDialog cDialog = new ColorDialog();
			cDialog.SolidColorOnly = true;
			cDialog.Color = Color.FromArgb( data.ForeColor );
			cDialog.CustomColors = PrivoMex.Configuration.CustomColors;
			if( cDialog.ShowDialog(dataGridView) == DialogResult.OK )
			{
				fcp.BackColor = cDialog.Color;
				data.ForeColor = cDialog.Color.ToArgb();
			}
			// Custom colours are stored and written out even when the dialog is cancelled, so
			// colours defined in it are kept.
			PrivoMex.Configuration.CustomColors = cDialog.CustomColors;
			PrivoMex.Configuration.WriteConfiguration();
			cDialog.Dispose();
			// Repaints the page so the new colour shows.
			Parent.Invalidate();
		}
		
		/// <summary>
		/// Same flow as the font colour pair, but for row 10 and BackgroundColor.
		/// </summary>
		void backColorLabel_Click(object sender, EventArgs e)
		{
			bcp.Visible = false;
			bcl.Visible = false;
			
			dataGridView.CurrentCell = dataGridView[1,10];
			
			dataGridView.BeginEdit(true);
		}
		
		void backColorPanel_Click(object sender, EventArgs e)
		{
			ColorDialog cDialog = new ColorDialog();
			cDialog.SolidColorOnly = true;
			cDialog.Color = Color.FromArgb( data.BackgroundColor );
			cDialog.CustomColors = PrivoMex.Configuration.CustomColors;
			if( cDialog.ShowDialog(dataGridView) == DialogResult.OK )
			{
				bcp.BackColor = cDialog.Color;
				data.BackgroundColor = cDialog.Color.ToArgb();
			}
			PrivoMex.Configuration.CustomColors = cDialog.CustomColors;
			PrivoMex.Configuration.WriteConfiguration();
			cDialog.Dispose();
			Parent.Invalidate();
		}
		
		// properties update
		public override void DataGridView_CellValueChanged( object sender, DataGridViewCellEventArgs e )
		{	
			// Row numbers here must match the order in which AddProperties adds rows. An edit that
			// fails to parse is dropped, and the field keeps its old value.
			switch( e.RowIndex )
			{
				case 7: // Align
					string align = (string)dataGridView[e.ColumnIndex, e.RowIndex].Value;
					switch( align )
					{
						case "Left":
							this.TextAlign = 0;
							break;
						case "Right":
							this.TextAlign = 1;
							break;
						case "Center":
							this.TextAlign = 2;
							break;
					}
					break;
				
				case 8: // Font_Scale_Factor
					try
					{
						this.FontSize = Byte.Parse( (string)dataGridView[e.ColumnIndex, e.RowIndex].Value );
					}
					catch( Exception )
					{
					}
					break; 
				
				case 9: // Font Color
					try
					{
						// The hex text carries no alpha, so 0xFF000000 is ORed in to make the
						// colour opaque: "FF0000" becomes 0xFFFF0000.
						int color = Int32.Parse( (string)dataGridView[e.ColumnIndex, e.RowIndex].Value, System.Globalization.NumberStyles.HexNumber) | unchecked ((int)0xFF000000);
						fcp.BackColor = Color.FromArgb( color );
						data.ForeColor = color;
					}
					catch( Exception )
					{
					}
					break;
				case 10: // Background Color
					try
					{
						int color = Int32.Parse( (string)dataGridView[e.ColumnIndex, e.RowIndex].Value, System.Globalization.NumberStyles.HexNumber) | unchecked ((int)0xFF000000);
						bcp.BackColor = Color.FromArgb( color );
						data.BackgroundColor = color;
					}
					catch( Exception )
					{
					}
					
					break;
				
				
				case 11: // Variable
					
					// Resetting first means that a name not found in registersList leaves the item
					// unbound.
					data.VarUID = -1; // constant
					
					foreach( Variable void_v in registersList )
					{
						if( (string)dataGridView[e.ColumnIndex, e.RowIndex].Value == void_v.Name ) 
						{
							data.VarUID = void_v.UID;
							// The register's current value becomes the preview value.
							data.TestValue = void_v.GetValue();
							break;
						}
					}
		
					if( data.VarUID >= 0 )
					{

						// Formatting settings are copied from the register definition with the
						// same UID. A Visual text other than Hex or Decimal gives Fixed.
						foreach( XML.CtrlConf.RegisterRow row in registersTable )
						{
							if( row.UID == data.VarUID )
							{
								
								data.VisualType = 0; // fixed
								switch( row.Visual )
								{
									case "Hex":
										data.VisualType = 1;
										break;
									case "Decimal":
										data.VisualType = 2;
										break;
								}
								
								data.DigitsAfterDot = (byte)row.DigitsAfterDot;
								data.SIunit = row.SIunit;
								data.Unstable = row.Unstable;
								
								data.Editable = row.Editable != 0;
								
								data.Min = row.MinVal;
								data.Max = row.MaxVal;
								data.Inc = row.IncVal;
								
								break;
							}
						}
					}
								
					// AddProperties runs again, so the rows show values formatted with the new
					// settings and row visibility follows the new binding.
					AddProperties(dataGridView);
					break;
				
				case 12: // Visual modifier
					
					switch( (string)dataGridView[e.ColumnIndex, e.RowIndex].Value  )
					{
						case "Fixed":
							data.VisualType = 0;
							break;
						case "Hex":
							data.VisualType = 1;
							break;
						case "Decimal":
							data.VisualType = 2;
							break;
					}
					
					// Reruns AddProperties so the limits and test value are shown again in the new
					// format.
					AddProperties(dataGridView);
					break;
					
				case 13: // digits after dot
					
					try
					{
						data.DigitsAfterDot = Byte.Parse( (string)dataGridView[e.ColumnIndex, e.RowIndex].Value );
					}
					catch( Exception)
					{
					}
					variableFormat();
					break;
					
				case 14: // SI unit
					// An emptied cell gives null, which is stored as an empty string so that
					// variableFormat adds no unit.
					if( (string)dataGridView[e.ColumnIndex, e.RowIndex].Value == null )
						data.SIunit = "";
					else
						data.SIunit = (string)dataGridView[e.ColumnIndex, e.RowIndex].Value;
					variableFormat();
					break;
					
				case 15: // Unstable text
					if( (string)dataGridView[e.ColumnIndex, e.RowIndex].Value == null )
						data.Unstable = "";
					else
						data.Unstable = (string)dataGridView[e.ColumnIndex, e.RowIndex].Value;
					variableFormat();
					break;
				
				
				case 16: // Editable?
					data.Editable = (bool)dataGridView[e.ColumnIndex, e.RowIndex].Value;
					// Reruns AddProperties so the Min, Max, Inc and Blinking rows show or hide.
					AddProperties( dataGridView );
					break;
					
					
				case 17: // Editable: Min Value
					try
					{
						// Parsed in the current visual format: for Fixed, "2.5" is stored as 640.
						data.Min = deformat((string)dataGridView[e.ColumnIndex, e.RowIndex].Value);
					}
					catch( Exception )
					{
					}
					break;
					
				case 18: // Editable: Max Value
					try
					{
						data.Max = deformat((string)dataGridView[e.ColumnIndex, e.RowIndex].Value);
					}
					catch( Exception )
					{
					}
					break;
					
				case 19: // Editable: Inc Value
					try
					{
						data.Inc = deformat((string)dataGridView[e.ColumnIndex, e.RowIndex].Value);
					}
					catch( Exception )
					{
					}
					break;
					
					
				case 20: // Blinking
					switch( (string)dataGridView[e.ColumnIndex, e.RowIndex].Value  )
					{
						case "None": // NONE
							// The mapping is the reverse of blinkValue's order, so the stored
							// number indexes the same text back.
							data.BlinkingMode = 1;
							break;
						case "Yes": // YES
							data.BlinkingMode = 0;
							break;
					}
					break;
					
				case 21: // Test Value
					try
					{
						// Typing the Unstable text stores Int32.MinValue, which variableFormat
						// then shows as that text.
						data.TestValue = deformat((string)dataGridView[e.ColumnIndex, e.RowIndex].Value);
					}
					catch( Exception)
					{
					}
					variableFormat();
					break;
			}
			
			// The base class handles the rows it added itself.
			base.DataGridView_CellValueChanged( sender, e );
		}
		
		public override void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			// The overlay controls are created in AddProperties, and init stays set until they
			// exist.
			if( !init )
			{
				// The label sits at the left edge of the colour cell, and the panel fills the rest
				// of its width and height.
				fcl.Location = dataGridView.GetCellDisplayRectangle( 1, 9, false).Location;
				fcp.Location = new Point( dataGridView.GetCellDisplayRectangle( 1, 9, false).X+fcl.Width, dataGridView.GetCellDisplayRectangle( 1, 9, false).Y );
				fcp.Size = new Size( dataGridView.GetCellDisplayRectangle( 1, 9, false).Width-fcl.Width, dataGridView.GetCellDisplayRectangle( 1, 9, false).Height );
				
				bcl.Location = dataGridView.GetCellDisplayRectangle( 1, 10, false).Location;
				bcp.Location = new Point( dataGridView.GetCellDisplayRectangle( 1, 10, false).X+bcl.Width, dataGridView.GetCellDisplayRectangle( 1, 10, false).Y );
				bcp.Size = new Size( dataGridView.GetCellDisplayRectangle( 1, 10, false).Width-bcl.Width, dataGridView.GetCellDisplayRectangle( 1, 10, false).Height );
			}
		}

		
		System.Windows.Forms.Panel fcp;
		System.Windows.Forms.Label fcl;
		
		System.Windows.Forms.Panel bcp;
		System.Windows.Forms.Label bcl;
		
		public override void Paint( Graphics g )
		{			
			base.Paint(g);
			
			Rectangle bound = Bound;
			
			if( this.Parent.AdvancedGDI() )
			{
				// With AdvancedGDI only the text is drawn. Otherwise the background box is filled
				// first, and the text is drawn with both colours.
				PrivoMex.MainPagesEditorForm.FontG.DrawString( this.CurrentText, bound.X, data.Y, this.FontSize, Color.FromArgb( data.ForeColor ), g );
			}
			else
			{			
				// The fill uses the full measured width and height at the aligned X.
				g.FillRectangle( new SolidBrush( Color.FromArgb( data.BackgroundColor ) ), bound.X, data.Y, width, height );
				
				PrivoMex.MainPagesEditorForm.FontG.DrawString( this.CurrentText, bound.X, data.Y, this.FontSize, Color.FromArgb( data.ForeColor ), Color.FromArgb( data.BackgroundColor ) , g  );
			}
		}
	}
	
	
	// Static Item Type: Lines
	public class Lines : StaticItem
	{						
		/// <summary>
		/// Shared by every Lines item. Each row holds colour and thickness and is linked to its
		/// static item through Parent_ID.
		/// </summary>
		public static StaticLinesDataTable StaticLinesTable;
		protected StaticLinesRow data;
		
		public static void Clear()
		{
			StaticLinesTable = new StaticLinesDataTable();	
		}
		
		public Lines( MainPage p, StaticItemRow sir, StaticLinesRow slr ) : base( p, sir )
		{
			data = slr;
		}
		
		/// <summary>
		/// A new line starts as one segment from (x, y) to (x+100, y+100) with thickness 2. Its
		/// points are stored in GPoints under this item's ID.
		/// </summary>
		public Lines( MainPage p, Color c, short x, short y, byte ind ) : base( p, "Lines", StaticItemType.Lines, x, y, ind )
		{
			GPoints.CreatePoint( x,y, si_data.ID );
			GPoints.CreatePoint( (short)(x+100), (short)(y+100), si_data.ID );
			data = StaticLinesTable.NewStaticLinesRow();
			data.ForeColor = c.ToArgb();
			data.Thickness = 2;
			data.Parent_ID = si_data.ID;
			StaticLinesTable.AddStaticLinesRow( data );
		}
		
		public override void Remove()
		{
			// The points are snapshotted first so that Insert can restore them.
			ArrayList al = GPoints.Copy( si_data.ID );
			// An empty snapshot does not replace an earlier one, so a second Remove keeps the
			// points saved by the first.
			if( al.Count > 0 )
				points_Copy = al;
			GPoints.RemovePoints( si_data.ID );
			StaticLinesTable.RemoveStaticLinesRow( data );
			base.Remove();
		}
		
		/// <summary>
		/// Same ID handling as VariableG.Copy, with the new static row attached to parent_id.
		/// </summary>
		public override StaticItem Copy( int parent_id )
		{
			StaticItemRow new_si = si_data.Table.NewRow() as StaticItemRow;
			
			int id = new_si.ID;
			new_si.ItemArray = si_data.ItemArray.Clone() as object[];
			new_si.ID = id;
			
			new_si.Parent_ID = parent_id;
			
			StaticLinesRow new_v = data.Table.NewRow() as StaticLinesRow;
			
			id = new_v.ID;
			new_v.ItemArray = data.ItemArray.Clone() as object[];
			new_v.ID = id;
			
			new_v.Parent_ID = new_si.ID;
			
			Lines l = new Lines( this.Parent, new_si, new_v );
			
			// Points are read from GPoints while the source is placed. A removed source has none
			// there, so its saved snapshot is used instead.
			ArrayList al = GPoints.Copy( si_data.ID );
			if( al.Count == 0 )
				l.points_Copy = points_Copy;
			else
				l.points_Copy = al;
			
			return l;
		}
		
		public override void Insert( MainPage parent )
		{
			StaticLinesTable.AddStaticLinesRow( data );
			
			// Points are restored only when a copy list exists, as for a copy or a removed item;
			// other items keep the points already stored.
			if( points_Copy != null )
				GPoints.SetPoints( points_Copy, si_data.ID );
			
			base.Insert( parent );	
		}
		
		public override short X
		{
			get
			{
				ArrayList al = GPoints.GetPoints( si_data.ID );
				
				// Returns the leftmost point; with no points stored, the result is 10000.
				short min_x = 10000;
				
				foreach( PointRow p in al )
				{
					if( p.X < min_x )
						min_x = p.X;
				}
				
				return min_x;
			}
			set
			{
				ArrayList al = GPoints.GetPoints( si_data.ID );
				
				// Moves every point by the same amount so the shape keeps its form: points at x 20
				// and 50 set to X 30 shift by 10, to 30 and 60.
				short delta_x = (short)(value-X);
				
				for( int i=0;i<al.Count;i++ )
				{
					((PointRow)al[i]).X += delta_x;
				}
			}
		}
		public override short Y
		{
			get
			{
				ArrayList al = GPoints.GetPoints( si_data.ID );
				
				short min_y = 10000;
				
				foreach( PointRow p in al )
				{
					if( p.Y < min_y )
						min_y = p.Y;
				}
				
				return min_y;
				
			}
			set
			{
				ArrayList al = GPoints.GetPoints( si_data.ID );
				
				short delta_y = (short)(value-Y);
				
				for( int i=0;i<al.Count;i++ )
				{
					((PointRow)al[i]).Y += delta_y;
				}
			}
		}
		
		public override Rectangle Bound
		{
			get
			{
				// The first pass finds the top-left corner; the second extends width and height to
				// the farthest point. Points (10,20) and (50,5) give (10,5) with width 40 and
				// height 15. With no points the result is (10000,10000,0,0).
				ArrayList al = GPoints.GetPoints( si_data.ID );
				
				Rectangle bound = new Rectangle( 10000, 10000, 0, 0 );
				foreach( PointRow p in al )
				{
					if( p.X < bound.X )
						bound.X = p.X;
					if( p.Y < bound.Y )
						bound.Y = p.Y;
				}
				foreach( PointRow p in al )
				{
					if( p.X > bound.X+bound.Width )
						bound.Width = p.X-bound.X;
					if( p.Y > bound.Y+bound.Height )
						bound.Height = p.Y-bound.Y;
				}
				
				return bound;
			}
		}
		
		public override Color ForeColor
		{
			get 
			{
				return Color.FromArgb( data.ForeColor );
			}
			set 
			{
				data.ForeColor = value.ToArgb();
			}
		}
		
		
		public override void AddProperties( DataGridView dg )
		{
			// Static Item Properties
			base.AddProperties( dg );
					
			// Points
			dataGridView.Rows.Add( new object[]{ "Points", 0 } );
			
			// Row 3 hosts this Setup button over its value cell. Rows 3, 4 and 5 are the indices
			// that the handlers below use.
			lp = new Button();
			lp.Text = "Setup";
			dataGridView.Controls.Add(lp);		
			lp.Click += new EventHandler(this.pointsButton_Click);
			
			dataGridView.Rows.Add( new object[]{ "Thickness", data.Thickness } );
			
			dataGridView.Rows.Add( new object[]{ "Color", (data.ForeColor & 0xFFFFFF).ToString("X6") } );
			fcp = new Panel();
			fcp.BackColor = Color.FromArgb( data.ForeColor );
			dataGridView.Controls.Add(fcp);		
			fcp.Click += new EventHandler(this.foreColorPanel_Click);
			fcl = new Label();
			fcl.AutoSize = true;
			fcl.TextAlign = ContentAlignment.MiddleCenter;
			fcl.Text = "V";
			dataGridView.Controls.Add(fcl);		
			fcl.Click += new EventHandler(this.foreColorLabel_Click);
			
			init = false;
			
			DataGridView_ColumnWidthChanged( null, null );
		}

		/// <summary>
		/// Row 5 is the Color row, whose hex text becomes editable once the overlay is hidden.
		/// </summary>
		void foreColorLabel_Click(object sender, EventArgs e)
		{
			fcp.Visible = false;
			fcl.Visible = false;
			
			dataGridView.CurrentCell = dataGridView[1,5];
			
			dataGridView.BeginEdit(true);
		}

		void foreColorPanel_Click(object sender, EventArgs e)
		{
			ColorDialog cDialog = new ColorDialog();
			cDialog.SolidColorOnly = true;
			cDialog.Color = Color.FromArgb( data.ForeColor );
			cDialog.CustomColors = PrivoMex.Configuration.CustomColors;
			if( cDialog.ShowDialog(dataGridView) == DialogResult.OK )
			{
				fcp.BackColor = cDialog.Color;
				data.ForeColor = cDialog.Color.ToArgb();
			}
			PrivoMex.Configuration.CustomColors = cDialog.CustomColors;
			PrivoMex.Configuration.WriteConfiguration();
			cDialog.Dispose();
			Parent.Invalidate();
		}
		
		System.Windows.Forms.Button lp;
		System.Windows.Forms.Panel fcp;
		System.Windows.Forms.Label fcl;
		
		private void pointsButton_Click(object sender, EventArgs e)
		{
			// The dialog edits this item's points. On OK they replace the ones in GPoints, and the
			// selection area is recomputed for the new extent.
			PointsForm pf = new PointsForm( GPoints.GetPoints(this.si_data.ID), 2 );
			if( pf.ShowDialog(dataGridView) == DialogResult.OK )
			{
				GPoints.SetPoints( pf.PointsList, this.si_data.ID );
				Parent.UpdateSelectionArea();
			}
			pf.Dispose();
		}
		
		
		/// <summary>
		/// Point snapshot kept across Remove and Copy; when it is set, Insert writes it back to
		/// GPoints.
		/// </summary>
		private ArrayList points_Copy;
		
		// properties update
		public override void DataGridView_CellValueChanged( object sender, DataGridViewCellEventArgs e )
		{	
			// Only Thickness (row 4) and Color (row 5) are handled here; text that fails to parse
			// is ignored.
			switch( e.RowIndex )
			{			
				case 4: // Thick Factor
					try
					{
						data.Thickness = Byte.Parse( (string)dataGridView[e.ColumnIndex, e.RowIndex].Value );
					}
					catch( Exception )
					{
					}
					break; 
				
				case 5: // Color
					try
					{
						int color = Int32.Parse( (string)dataGridView[e.ColumnIndex, e.RowIndex].Value, System.Globalization.NumberStyles.HexNumber) | unchecked ((int)0xFF000000);
						fcp.BackColor = Color.FromArgb( color );
						data.ForeColor = color;
					}
					catch( Exception )
					{
					}
					break;
			}
			
			base.DataGridView_CellValueChanged( sender, e );
		}
		
		public override void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			if( !init )
			{
				// The Setup button covers the whole value cell of row 3.
				lp.Location = dataGridView.GetCellDisplayRectangle( 1, 3, false).Location;
				lp.Size = dataGridView.GetCellDisplayRectangle( 1, 3, false).Size;	
				
				fcl.Location = dataGridView.GetCellDisplayRectangle( 1, 5, false).Location;
				fcp.Location = new Point( dataGridView.GetCellDisplayRectangle( 1, 5, false).X+fcl.Width, dataGridView.GetCellDisplayRectangle( 1, 5, false).Y );
				fcp.Size = new Size( dataGridView.GetCellDisplayRectangle( 1, 5, false).Width-fcl.Width, dataGridView.GetCellDisplayRectangle( 1, 5, false).Height );
			}
			
		}

		public override void Paint( Graphics g )
		{
			base.Paint( g );
			
			ArrayList al = GPoints.GetPoints( si_data.ID );
			// Points are drawn in stored order as one connected polyline in the item's colour and
			// thickness.
			Point[] p = new Point[al.Count];
			int i=0;
			foreach( PointRow pr in al )
			{
				p[i++] = new Point( pr.X, pr.Y );	
			}
			
			g.DrawLines( new Pen( Color.FromArgb( data.ForeColor ), data.Thickness ), p );
		}
	}
}
