/*
 * Represents a text item on a main page whose drawn string comes from CurrentText, with its
 * position, alignment, font scale, colors and editable flag kept in a row of the shared static
 * DateTimeTable. The constructors either wrap an existing row or create and register a new one.
 * Remove and Insert take the row out of that table and put it back, around the base-class
 * handling. AddProperties appends grid rows 7 to 11 and lays color panels over the color cells,
 * and DataGridView_CellValueChanged parses edits of those same row indices back into the row.
 * Paint draws the text through MainPagesEditorForm.FontG at the left edge that Bound computes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using PrivoMex.XML;
using System.Drawing;
using System.Windows.Forms;

namespace PrivoMex
{
    public class DateTimeItem : MainItem
    {
        /// <summary>
        /// Shared by every instance and holding all rows of this kind. Clear replaces it with a new
        /// empty table, and the creating constructor and Insert both expect it to exist.
        /// </summary>
        public static CtrlMain.DateTimeDataTable DateTimeTable;
        /// <summary>
        /// The row owned by this item; every property reads and writes it directly, so there is no
        /// separate copy of the settings to keep in step.
        /// </summary>
        protected CtrlMain.DateTimeRow data;

        /// <summary>
        /// Pixel size of the rendered text, measured only in the FontSize setter; changing
        /// CurrentText without setting FontSize again leaves them at the earlier measurement.
        /// </summary>
        int width;
        int height;

        /// <summary>
        /// Color swatch panels and their "V" labels laid over the color cells of the property grid;
        /// AddProperties creates them and DataGridView_ColumnWidthChanged positions them.
        /// </summary>
        Panel fcp;
        Panel bcp;
        Label fcl;
        Label bcl;

        public static void Clear()
        {
           DateTimeTable = new CtrlMain.DateTimeDataTable();
        }

        /// <summary>
        /// Wraps an existing row. Assigning FontSize runs the setter so width and height get
        /// measured; if the stored size is outside the range the setter accepts, they stay zero.
        /// </summary>
        public DateTimeItem(MainPage p, CtrlMain.MainItemRow mr, CtrlMain.DateTimeRow dtr, ArrayList regList)
            : base(p, mr, regList)
        {
            data = dtr;
            FontSize =  data.FontSize;
        }

        /// <summary>
        /// Creates a new row with defaults (scale 4, left aligned, not editable, VarUID -1,
        /// TestValue 0), links it to the base item row through Parent_ID and adds it to
        /// DateTimeTable at once.
        /// </summary>
        public DateTimeItem(MainPage p, string n, MainItemType t, Color fc, Color bc, ArrayList regList,short x, short y)
            : base(p, n, t, regList)
        {
            data = DateTimeTable.NewDateTimeRow();
            data.Parent_ID = mi_data.ID;
            data.FontSize = 4;
            data.Align = 0;
            data.ForeColor = fc.ToArgb();
            data.BackgroundColor = bc.ToArgb();
            data.Editable = false;
            data.X = x;
            data.Y = y;
            data.VarUID = -1;
            data.TestValue = 0;
            DateTimeTable.AddDateTimeRow(data);
            FontSize = data.FontSize;
        }
    
        /// <summary>
        /// Takes the row out of the table but keeps it in data, so Insert can add the same row back
        /// with all settings intact.
        /// </summary>
        public override void Remove()
        {
            DateTimeTable.RemoveDateTimeRow(data);
            base.Remove();
        } 

        public override void Insert(MainPage parent)
        {
            DateTimeTable.AddDateTimeRow(data);
            base.Insert(parent);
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

        /// <summary>
        /// 0 means X is the left edge, 1 the right edge and 2 the center; Bound and the combo box
        /// in AddProperties use this same numbering.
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

        /// <summary>
        /// Text to render and measure; it is empty here, which makes width zero, so a derived class
        /// supplies the real string.
        /// </summary>
        protected virtual string CurrentText 
        { 
            get 
            {
                return "";            
            } 
        }

        /// <summary>
        /// Moves the left edge according to the alignment: with X 100 and width 40, right alignment
        /// gives 60 and center gives 80. Any other TextAlign value leaves X as the left edge.
        /// </summary>
        public override Rectangle Bound
        {
            get
            {
                int x = X;
                switch(TextAlign)
                {
                    case 1:
                        x = X - width;
                        break;
                    case 2:
                        x = X - width/2;
                        break;
                }
                return new Rectangle(x, Y, width -1 , height - 1);
            }
        }

        /// <summary>
        /// Accepts 1 to 6 when the page uses advanced GDI and 1 to 5 otherwise; any other value is
        /// ignored without error. Each accepted value remeasures height and width at that scale.
        /// </summary>
        public byte FontSize
        {
            get
            {
                return data.FontSize;
            }
            set
            {
                if (value > 0)
                {
                    if (((Parent.AdvancedGDI() && value < 7) )
                        || (!(Parent.AdvancedGDI()) && value < 6))
                    {
                        data.FontSize = value;
                        height = MainPagesEditorForm.FontG.GetHeight(FontSize);
                        width = MainPagesEditorForm.FontG.GetWidth(CurrentText, FontSize);
                    }
                }
          }
        }

        public override void UpdateBackColor(Color old_color, Color new_color)
        {
            if (data.BackgroundColor == old_color.ToArgb())
                data.BackgroundColor = new_color.ToArgb();
        }

        /// <summary>
        /// The base rows come first, so the rows added here land at indices 7 to 11. The order of
        /// Rows.Add must stay in step with those indices, as used here, in the click handlers and
        /// in DataGridView_CellValueChanged.
        /// </summary>
        public override void AddProperties(DataGridView dg)
        {
            base.AddProperties(dg);
            dataGridView.Rows.Add(new object[] { "TextAlign", TextAlign });
            // Replaces the plain cell of row 7 with a combo box whose entries follow the TextAlign
            // numbering; a value outside 0 to 2 leaves it unselected.
            DataGridViewComboBoxCell c = new DataGridViewComboBoxCell();
            c.Items.AddRange(new object[] { "Left", "Right", "Center" });
            switch (TextAlign)
            {
                case 0:
                    c.Value = "Left";
                    break;
                case 1:
                    c.Value = "Right";
                    break;
                case 2:
                    c.Value = "Center";
                    break;
            }
            dataGridView[1, 7] = c;
            // Scale factor           
            dataGridView.Rows.Add(new object[] { "Font Scale Factor", FontSize });
            // Font color
            dataGridView.Rows.Add(new object[] { "Font Color" , (data.ForeColor & 0xFFFFFF).ToString("X6") });
            // The cell shows only the RGB part as six hex digits, so 0xFF336699 appears as
            // "336699". A panel in that color and a "V" label are laid over it, so a click either
            // opens a color dialog or switches to typing.
            fcp = new Panel();
            fcp.BackColor = Color.FromArgb(data.ForeColor);
            dataGridView.Controls.Add(fcp);
            fcp.Click += new EventHandler(foreColorPanel_Click);
            fcl = new Label();
            fcl.AutoSize = true;
            fcl.TextAlign = ContentAlignment.MiddleCenter;
            fcl.Text = "V";
            dataGridView.Controls.Add(fcl);
            fcl.Click += new EventHandler(foreColorLabel_Click);
            // Background color
            dataGridView.Rows.Add(new object[] { "Background Color" , (data.BackgroundColor & 0xFFFFFF).ToString("X6") });
            bcp = new Panel();
            bcp.BackColor = Color.FromArgb(data.BackgroundColor);
            dataGridView.Controls.Add(bcp);
            bcp.Click += new EventHandler(backColorPanel_Click);
            bcl = new Label();
            bcl.AutoSize = true;
            bcl.TextAlign = ContentAlignment.MiddleCenter;
            bcl.Text = "V";
            dataGridView.Controls.Add(bcl);
            bcl.Click += new EventHandler(backColorLabel_Click);
            // Editable
            dataGridView.Rows.Add(new object[] { "Editable", data.Editable });
            // Swaps in a check box cell so Editable is edited as a bool, which the row 11 case
            // casts directly.
            dataGridView[1,11] = new DataGridViewCheckBoxCell();
            dataGridView[1,11].Value = data.Editable;
            // Overlays are positioned only once init is cleared, because
            // DataGridView_ColumnWidthChanged does nothing while it is set; the direct call places
            // them now.
            init = false;
            DataGridView_ColumnWidthChanged(null, null);
        }

        /// <summary>
        /// Hides the row 9 overlay and starts editing the hex text beneath it.
        /// </summary>
        void foreColorLabel_Click(object sender, EventArgs e)
        {
            fcp.Visible = false;
            fcl.Visible = false;
            dataGridView.CurrentCell = dataGridView[1,9];
            dataGridView.BeginEdit(true);
        }

        /// <summary>
        /// The chosen color reaches the row only on OK. The dialog's custom colors are written back
        /// to Configuration even after Cancel, and the page is repainted in both cases.
        /// </summary>
        void foreColorPanel_Click(object sender, EventArgs e)
        {
            ColorDialog colorDlg = new ColorDialog();
            colorDlg.CustomColors = Configuration.CustomColors;
            colorDlg.SolidColorOnly = true;
            colorDlg.Color = Color.FromArgb(data.ForeColor);
            if (colorDlg.ShowDialog(dataGridView) == DialogResult.OK)
            {
                fcp.BackColor = colorDlg.Color;
                data.ForeColor = colorDlg.Color.ToArgb();
            }
            Configuration.CustomColors = colorDlg.CustomColors;
            Configuration.WriteConfiguration();
            colorDlg.Dispose();
            Parent.Invalidate();
        }

        void backColorLabel_Click(object sender, EventArgs e)
        {
            bcp.Visible = false;
            bcl.Visible = false;
            dataGridView.CurrentCell = dataGridView[1, 10];
            dataGridView.BeginEdit(true);
        }

        void backColorPanel_Click(object sender, EventArgs e)
        {
            ColorDialog colorDlg = new ColorDialog();
            colorDlg.SolidColorOnly = true;
            colorDlg.Color = Color.FromArgb(data.BackgroundColor);
            colorDlg.CustomColors = Configuration.CustomColors;
            if (colorDlg.ShowDialog(dataGridView) == DialogResult.OK)
            {
                bcp.BackColor = colorDlg.Color;
                data.BackgroundColor = colorDlg.Color.ToArgb();
            }
            Configuration.CustomColors = colorDlg.CustomColors;
            Configuration.WriteConfiguration();
            colorDlg.Dispose();
            Parent.Invalidate();
        }

        /// <summary>
        /// Rows 8 to 10 parse typed text. Input that does not parse, or a font scale above 255, is
        /// dropped by the catch, and the row keeps its old value. The base handler runs afterwards
        /// for every row.
        /// </summary>
        public override void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            int r = e.RowIndex;
            switch (r)
            {
                case 7:
                    string s;
                    switch (s = (string)dataGridView[e.ColumnIndex, e.RowIndex].Value)
                    {
                        case "Left":
                        TextAlign = 0;
                        break;
                        case "Right":
                        TextAlign = 1;
                        break;
                        case "Center":
                        TextAlign = 2;
                        break;
                    }
                    break;
                case 8:
                    try
                    {
                      FontSize = byte.Parse((string)dataGridView[e.ColumnIndex, e.RowIndex].Value);
                    }
                    catch (Exception) { }
                    break;
                case 9:
                    try
                    {
                        int c = int.Parse((string)dataGridView[e.ColumnIndex, e.RowIndex].Value, System.Globalization.NumberStyles.HexNumber);
                        // Typed hex carries no alpha, so it is forced opaque: "336699" becomes
                        // 0xFF336699, the same value the panel shows.
                        c |= unchecked((int)0xFF000000);
                        fcp.BackColor = Color.FromArgb(c);
                        data.ForeColor = c;
                    }
                    catch (Exception) { }
                    break;
                case 10:
                   try
                    {
                        int c = int.Parse((string)dataGridView[e.ColumnIndex, e.RowIndex].Value, System.Globalization.NumberStyles.HexNumber);
                        c |= unchecked((int)0xFF000000);
                        bcp.BackColor = Color.FromArgb(c);
                        data.BackgroundColor = c;
                    }
                    catch (Exception) { }
                    break;
                case 11:
                    // Row 11 holds a check box cell, so its value is a bool.
                    data.Editable = (bool)dataGridView[e.ColumnIndex, e.RowIndex].Value;
                    break;
            }
            base.DataGridView_CellValueChanged(sender, e);
        }

        /// <summary>
        /// Puts the label at the left of each color cell and the panel over the rest. For a cell at
        /// X 150 and 100 wide, with a 12-pixel label, the panel starts at 162 and is 88 wide.
        /// </summary>
        public override void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (!init)
            {
                fcl.Location = dataGridView.GetCellDisplayRectangle(1, 9, false).Location;
                fcp.Location = new Point(dataGridView.GetCellDisplayRectangle(1, 9, false).X + fcl.Width, dataGridView.GetCellDisplayRectangle(1, 9, false).Y);
                fcp.Size = new Size(dataGridView.GetCellDisplayRectangle(1, 9, false).Width - fcl.Width, dataGridView.GetCellDisplayRectangle(1, 9, false).Height);
                bcl.Location = dataGridView.GetCellDisplayRectangle(1, 10, false).Location;
                bcp.Location = new Point(dataGridView.GetCellDisplayRectangle(1, 10, false).X + bcl.Width, dataGridView.GetCellDisplayRectangle(1, 10, false).Y);
                bcp.Size = new Size(dataGridView.GetCellDisplayRectangle(1, 10, false).Width - bcl.Width, dataGridView.GetCellDisplayRectangle(1, 10, false).Height);
            }
        }

        public override void Paint(Graphics g)
        {
            base.Paint(g);
            Rectangle b = Bound;
            // Without advanced GDI the background rectangle is filled first and the text is drawn
            // against that background color. Otherwise only the text is drawn, through the
            // overload without a background color, so nothing is filled behind it.
            if (!Parent.AdvancedGDI())
            {
                g.FillRectangle(new SolidBrush(Color.FromArgb(data.BackgroundColor)), b.X, Y, width, height);
                MainPagesEditorForm.FontG.DrawString(CurrentText, b.X, Y, FontSize, Color.FromArgb(data.ForeColor), Color.FromArgb(data.BackgroundColor), g);
            }
            else
            {
              MainPagesEditorForm.FontG.DrawString(CurrentText, b.X, Y, FontSize, Color.FromArgb(data.ForeColor), g);
            }
        }
    }
}
