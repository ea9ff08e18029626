/*
 * Represents a static text item on a MainPage. Its data lives in a StaticTextRow in the shared
 * static StaticTextTable, linked to the item's StaticItemRow through Parent_ID. Items either wrap
 * existing rows or add a fresh default row. Copy clones both rows under new IDs, and Remove and
 * Insert take the text row out of the table or put it back before calling the base. Pixel width
 * and height come from MainPagesEditorForm.FontG and are recomputed when the shown text or font
 * size changes; Bound and Paint use them. AddProperties builds property-grid rows at fixed
 * indices, which CellValueChanged and ColumnWidthChanged depend on, and overlays color panels on
 * the two color rows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using static PrivoMex.XML.CtrlMain;

namespace PrivoMex
{
    public class StaticText : StaticItem
    {
        /// <summary>
        /// Shared by every static text item; the new-item constructor adds to it, so Clear or an
        /// earlier assignment must have created it first.
        /// </summary>
        public static StaticTextDataTable StaticTextTable;
        protected StaticTextRow data;

        /// <summary>
        /// Text currently drawn: Text1, or the current language's column when Language is on.
        /// </summary>
        String currentText;
        PrivoMex.XML.CtrlConf.LanguagesDataTable langData;
        /// <summary>
        /// Pixel size of the shown text at FontSize as measured by FontG; Bound derives the item
        /// rectangle from these.
        /// </summary>
        ushort width, height;
        /// <summary>
        /// Overlay controls for the color rows: a swatch panel and a "V" label for each of
        /// foreground and background.
        /// </summary>
        Panel fcp;
        Label fcl;
        Panel bcp;
        Label bcl;

        public static void Clear()
        {
            StaticTextTable = new StaticTextDataTable();
        }
        /// <summary>
        /// Wraps existing rows. FontSize goes through its setter so height is measured. Language is
        /// set afterwards so that width is re-measured for the chosen text at that size.
        /// </summary>
        public StaticText(MainPage p, StaticItemRow sir, 
            StaticTextRow str, PrivoMex.XML.CtrlConf.LanguagesDataTable ln)
            : base(p, sir)
        {
            data = str;
            FontSize = data.FontSize;
            Language = data.Language;
            langData = ln;
        }
        /// <summary>
        /// Creates a new row with defaults: font size 4, left alignment, language off, and Text1
        /// "Static Text". Parent_ID comes from the base row, so the base constructor must already
        /// have created si_data.
        /// </summary>
        public StaticText(MainPage p, Color fc, Color bc, short x, short y, byte ind, PrivoMex.XML.CtrlConf.LanguagesDataTable ln)
            : base(p, "Static Text", StaticItemType.Text, x, y, ind)
        {
            data = StaticTextTable.NewStaticTextRow();
            FontSize = 4;

            data.Language = false;
            data.Text1 = "Static Text";

            // Fills Text2 through Text9 with empty strings, so no text column is left null.
            for(int i = 2; i < 10; i++)
                data["Text" + i.ToString()] = "";

            data.Align = 0;
            ForeColor = fc;
            BackColor = bc;
            data.Parent_ID = si_data.ID;
            StaticTextTable.AddStaticTextRow(data);

            // Sets the shown text and measures its width at the font size set above.
            CurrentText = "Static Text";
            langData = ln;
        }

        public override void Remove()
        {
            StaticTextTable.RemoveStaticTextRow(data);
            base.Remove();
        }
        /// <summary>
        /// Each NewRow comes with its own ID, which the ItemArray copy would overwrite with the
        /// source's ID, so it is saved and restored. The new text row is linked to the new item
        /// row. Neither row is added to a table here; Insert adds the text row.
        /// </summary>
        public override StaticItem Copy(int parent_id)
        {
            StaticItemRow n_si = (si_data.Table.NewRow() as StaticItemRow);
            int save_id = n_si.ID;
            n_si.ItemArray = (si_data.ItemArray.Clone() as object[]);
            n_si.ID = save_id;
            n_si.Parent_ID = parent_id;

            StaticTextRow n_data = (data.Table.NewRow() as StaticTextRow);
            save_id = n_data.ID;
            n_data.ItemArray = (data.ItemArray.Clone() as object[]);
            n_data.ID = save_id;
            n_data.Parent_ID = n_si.ID;

            return new StaticText(Parent, n_si, n_data, langData);
        }

        public override void Insert(MainPage parent)
        {
            StaticTextTable.AddStaticTextRow(data);
            base.Insert(parent);
        }

        /// <summary>
        /// 0 is Left, 1 is Right and 2 is Center, matching the property-grid combo box.
        /// </summary>
        public byte TextAlign
        {
            set { data.Align = value; }
            get { return data.Align; }
        }
        /// <summary>
        /// X is the anchor point. With align 1 the text ends at X; with align 2 it is centred on X;
        /// any other value starts it at X. Example: X=100 and width=40 give left 100, right 60 and
        /// centre 80, each with rectangle width 39.
        /// </summary>
        public override Rectangle Bound
        {
            get
            {
                int tx = X;
                switch(data.Align)
                {
                    case 1:
                        tx = X - width;
                        break;
                    case 2:
                        tx = X - width / 2;
                        break;
                }

                return new Rectangle(tx, Y, width - 1, height - 1);
            }
        }
        /// <summary>
        /// Both colors are stored in the row as ARGB integers.
        /// </summary>
        public override Color ForeColor
        {
            set { data.ForeColor = value.ToArgb(); }
            get { return Color.FromArgb(data.ForeColor); }
        } 
        public override Color BackColor
        {
            set { data.BackgroundColor = value.ToArgb(); }
            get { return Color.FromArgb(data.BackgroundColor); }
        }
        /// <summary>
        /// Only width is re-measured here; height depends on font size alone.
        /// </summary>
        private String CurrentText
        { 
            set
            {
                currentText = value;
                width = MainPagesEditorForm.FontG.GetWidth(currentText, FontSize);
            }
            get { return currentText; } 
        }
        /// <summary>
        /// Accepts 1 to 6 with advanced GDI and 1 to 5 otherwise. Any other value is ignored
        /// silently and the old size kept, so typing 6 under normal GDI changes nothing.
        /// </summary>
        public byte FontSize
        {
            set
            {
                if (value > 0)
                {
                    //Advanced GDI = Font size below 7, Normal GDI = below 6
                    if (( (Parent.AdvancedGDI()) && (value < 7) ) ||
                        ((!(Parent.AdvancedGDI())) && (value < 6) ) )
                    {
                        data.FontSize = value;
                        height = MainPagesEditorForm.FontG.GetHeight(FontSize);
                        width = MainPagesEditorForm.FontG.GetWidth(CurrentText, FontSize);
                    }
                }
            }
            get { return data.FontSize; }
        }

        /// <summary>
        /// When on, the shown text is column Text(n+1) for current language index n, so language 2
        /// reads Text3; when off, Text1 is shown.
        /// </summary>
        public bool Language
        {
            set { 
                data.Language = value;
                if (data.Language)
                    CurrentText = (String)data["Text" + (Parent.GetCurrentLang() + 1)];
                else
                    CurrentText = (String)data.Text1;
            }
            get { return data.Language; }
        }

        /// <summary>
        /// ln is the 1-based text column. After storing the text, the shown text is refreshed, and
        /// Text1 is used both when language is off and when the current language is 0.
        /// </summary>
        private void setText(String text, int ln)
        {
            if (text == null)
                data["Text" + ln] = ""; //Not null case
            else
                data["Text" + ln] = text;

            if ((!data.Language) || (Parent.GetCurrentLang() == 0))
                CurrentText = data.Text1;
            else
                CurrentText = (String)data["Text" + (Parent.GetCurrentLang() + 1)];
        }

        /// <summary>
        /// Draws from the aligned X taken from Bound. Only the normal GDI path passes BackColor to
        /// FontG.
        /// </summary>
        public override void Paint(Graphics g)
        {
            base.Paint(g);
            Rectangle r = Bound;

            //Draw the label
            if (!Parent.AdvancedGDI())
                MainPagesEditorForm.FontG.DrawString(CurrentText, r.X, Y, FontSize, ForeColor, BackColor, g);
            else
                MainPagesEditorForm.FontG.DrawString(CurrentText, r.X, Y, FontSize, ForeColor, g);
        }
        /// <summary>
        /// The base fills rows 0 to 2. This adds row 3 for alignment, 4 for font size, 5 and 6 for
        /// the colors, 7 for language and 8 onward for texts. The fixed indices used by the
        /// handlers below must stay in step with this order.
        /// </summary>
        public override void AddProperties(DataGridView dg)
        {
            base.AddProperties(dg);

            // The combo box replaces the value cell of row 3; an Align outside 0 to 2 leaves the
            // combo without a value.
            dataGridView.Rows.Add("TextAlign", TextAlign);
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
            dataGridView[1, 3] = c;

            dataGridView.Rows.Add("Font Scale Factor", FontSize);

            // Masking drops alpha and X6 pads to six hex digits, so 0xFF00FF80 shows as "00FF80".
            dataGridView.Rows.Add("Font Color", (data.ForeColor & 0x00FFFFFF).ToString("X6"));
            // The swatch covers the value cell; clicking it opens a color dialog, while the "V"
            // label beside it exposes the hex text for editing.
            fcp = new Panel();
            fcp.BackColor = ForeColor;
            dataGridView.Controls.Add(fcp);
            fcp.Click += new EventHandler(foreColorPanel_Click);

            fcl = new Label();
            fcl.AutoSize = true;
            fcl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            fcl.Text = "V";
            dataGridView.Controls.Add(fcl);
            fcl.Click += new EventHandler(foreColorLabel_Click);

            dataGridView.Rows.Add("Background Color", (data.BackgroundColor & 0x00FFFFFF).ToString("X6"));
            bcp = new Panel();
            bcp.BackColor = BackColor;
            dataGridView.Controls.Add(bcp);
            bcp.Click += new EventHandler(backColorPanel_Click);

            bcl = new Label();
            bcl.AutoSize = true;
            bcl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            bcl.Text = "V";
            dataGridView.Controls.Add(bcl);
            bcl.Click += new EventHandler(backColorLabel_Click);

            dataGridView.Rows.Add("Language", Language);
            dataGridView[1, 7] = new DataGridViewCheckBoxCell();
            dataGridView[1, 7].Value = (Language);

            // One row per language, with the count taken from LangNo in the first Languages row;
            // language i gets row 7+i and shows column Texti.
            for (int i = 1; i <= ((PrivoMex.XML.CtrlConf.LanguagesRow)langData.Rows[0]).LangNo; i++)
            {
                dataGridView.Rows.Add("Text " + ((PrivoMex.XML.CtrlConf.LanguagesRow)langData.Rows[0])["Name" + i], data["Text" + i]);
            }

            // Layout waits until init is false, then is run once by hand so the overlays are
            // placed immediately.
            init = false;
            DataGridView_ColumnWidthChanged(null, null);
        }

        /// <summary>
        /// Hides both foreground overlays so the hex cell in row 5 is visible, then starts editing
        /// it.
        /// </summary>
        void foreColorLabel_Click(object sender, EventArgs e)
        {
            fcp.Visible = false;
            fcl.Visible = false;
            dataGridView.CurrentCell = dataGridView[1, 5];
            dataGridView.BeginEdit(true);
        }
        /// <summary>
        /// Custom colors are saved to the configuration even when the dialog is cancelled; the item
        /// color and swatch change only on OK.
        /// </summary>
        void foreColorPanel_Click(object sender, EventArgs e)
        {
            ColorDialog colordialog = new ColorDialog();
            colordialog.SolidColorOnly = true;
            colordialog.Color = ForeColor;
            colordialog.CustomColors = Configuration.CustomColors;

            if (colordialog.ShowDialog(dataGridView) == DialogResult.OK)
                fcp.BackColor = ForeColor = colordialog.Color;

            Configuration.CustomColors = colordialog.CustomColors;
            Configuration.WriteConfiguration();
            colordialog.Dispose();

            // Repaints the page with the new color.
            Parent.Invalidate();
        }
        void backColorLabel_Click(object sender, EventArgs e)
        {
            bcp.Visible = false;
            bcl.Visible = false;
            dataGridView.CurrentCell = dataGridView[1, 6];
            dataGridView.BeginEdit(true);
        }
        void backColorPanel_Click(object sender, EventArgs e)
        {
            ColorDialog colordialog = new ColorDialog();
            colordialog.SolidColorOnly = true;
            colordialog.Color = BackColor;
            colordialog.CustomColors = Configuration.CustomColors;

            if (colordialog.ShowDialog(dataGridView) == DialogResult.OK)
                bcp.BackColor = BackColor = colordialog.Color;

            Configuration.CustomColors = colordialog.CustomColors;
            Configuration.WriteConfiguration();
            colordialog.Dispose();

            Parent.Invalidate();
        }

        /// <summary>
        /// Rows 0 to 2 belong to the base, which is called after the row-specific update.
        /// </summary>
        public override void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            switch(e.RowIndex)
            {
                case 0:
                case 1:
                case 2:
                    break;
                case 3: //Text Align
                    String t = (String)dataGridView[e.ColumnIndex, e.RowIndex].Value;
                    switch (t)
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
                case 4://Font Size
                    try
                    {
                        // Parse failures, such as non-numbers or values above 255, are swallowed;
                        // sizes out of range are dropped by the FontSize setter.
                        FontSize = Byte.Parse((String)dataGridView[e.ColumnIndex, e.RowIndex].Value);
                    }
                    catch (Exception) { }
                    break;
                case 5://Font Color
                    try
                    {
                        // The hex text is parsed and alpha is forced opaque: "00FF80" becomes
                        // 0xFF00FF80. Invalid text is ignored and the old color kept.
                        int color = Int32.Parse((String)dataGridView[e.ColumnIndex, e.RowIndex].Value, System.Globalization.NumberStyles.HexNumber) | (unchecked((int)0xFF000000));
                        fcp.BackColor = ForeColor = Color.FromArgb(color);
                    }
                    catch (Exception) { }
                    break;
                case 6: //Back Color
                    try
                    {
                        int color = Int32.Parse((String)dataGridView[e.ColumnIndex, e.RowIndex].Value, System.Globalization.NumberStyles.HexNumber) | (unchecked((int)0xFF000000));
                        bcp.BackColor = BackColor = Color.FromArgb(color);
                    }
                    catch (Exception) { }
                    break;
              case 7: //Language
                    Language = (bool)dataGridView[e.ColumnIndex, e.RowIndex].Value;
                    break;
                default://Text
                    // Row 8 maps to Text1, so ln is row minus 7.
                    setText((String)dataGridView[e.ColumnIndex, e.RowIndex].Value, e.RowIndex - 7/*language text rows start at row 8*/);
                    break;
            }
            base.DataGridView_CellValueChanged(sender, e);
        }
        /// <summary>
        /// Puts each "V" label at the left of its color cell and stretches the swatch over the
        /// rest, using the grid's current cell rectangles for rows 5 and 6.
        /// </summary>
        public override void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (!init)
            {
                fcl.Location = dataGridView.GetCellDisplayRectangle(1, 5, false).Location;
                fcp.Location = new System.Drawing.Point(dataGridView.GetCellDisplayRectangle(1, 5, false).X + fcl.Width, dataGridView.GetCellDisplayRectangle(1, 5, false).Y);
                fcp.Size = new System.Drawing.Size(dataGridView.GetCellDisplayRectangle(1, 5, false).Width - fcl.Width, dataGridView.GetCellDisplayRectangle(1, 5, false).Height);

                bcl.Location = dataGridView.GetCellDisplayRectangle(1, 6, false).Location;
                bcp.Location = new System.Drawing.Point(dataGridView.GetCellDisplayRectangle(1, 6, false).X + bcl.Width, dataGridView.GetCellDisplayRectangle(1, 6, false).Y);
                bcp.Size = new System.Drawing.Size(dataGridView.GetCellDisplayRectangle(1, 6, false).Width - bcl.Width, dataGridView.GetCellDisplayRectangle(1, 6, false).Height);
            }
        }

    }

}
