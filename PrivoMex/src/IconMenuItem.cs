/*
 * Edits and previews one icon entry of an icon menu in an HMI page editor, keeping every property
 * in a row of a static data table shared by all such items. An item is built either from an
 * existing row (when loading or copying) or as a new row with defaults that is added to the table
 * at once; Remove and Insert take the row out of the table and put it back. AddProperties fills a
 * property grid whose rows sit at fixed indices, and DataGridView_CellValueChanged writes edits
 * back by those same indices, rebuilding the grid when the link type or number format changes.
 * Link settings are packed into a 32-byte LinkData array, and PaintRing draws the icon in one of
 * five slots for two screen sizes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using System.Windows.Forms;
using System.IO;
using PrivoMex.XML;

namespace PrivoMex
{
    public class IconMenuItem : MainItem
    {
        /// <summary>
        /// The position of each name is the value stored in data.Link, so AddProperties uses
        /// data.Link directly as an index into this array and the grid handler maps the chosen name
        /// back to its position.
        /// </summary>
        public static String[] Link_Types = { 
            "None", 
            "Change value", 
            "MainPage link", 
            "Menu link", 
            "Alarms menu", 
            "Alarms history",
            "HMI settings",
            "Charts",
            "Choose Device",
            "Calendar",
        };


        /// <summary>
        /// One table holds the rows of all icon items; the constructor that creates a new row
        /// assumes Clear has already created it.
        /// </summary>
        public static CtrlMain.IconMenuItemDataTable IconMenuItemTable;

        #region values

        /// <summary>
        /// The backing row for every persisted property of this item; the properties below read and
        /// write it directly.
        /// </summary>
        protected CtrlMain.IconMenuItemRow data;

        /// <summary>
        /// Text in the language currently shown, taken from Text1 or TextN; its setter also
        /// refreshes the cached pixel width.
        /// </summary>
        string currentText;
        /// <summary>
        /// Only the first row is read: LangNo gives the number of text rows and NameN gives the
        /// label of each one.
        /// </summary>
        CtrlConf.LanguagesDataTable langData;

        ushort width;
        ushort height;
        /// <summary>
        /// Icon shown by PaintRing, or null when no image could be loaded, in which case only the
        /// caption is drawn.
        /// </summary>
        Bitmap image;

        #endregion values

        #region controltypes

        /// <summary>
        /// Panel and label pairs laid over the colour cells: clicking the panel opens a colour
        /// dialog, and clicking the "V" label hides both so the hex text in the cell can be edited.
        /// </summary>
        Panel fcp;
        Label fcl; // foreColor
        Panel bcp;
        Label bcl; // backColor

        Button lp; // Points button 

        #endregion controltypes

        /// <summary>
        /// Replaces the shared table with an empty one, dropping the rows of all existing items.
        /// </summary>
        public static void Clear()
        {
            IconMenuItemTable = new CtrlMain.IconMenuItemDataTable();
        }

        /// <summary>
        /// Wraps an existing row and does not add it to IconMenuItemTable; Insert does that, which
        /// is how Copy gets its row into the table.
        /// </summary>
        public IconMenuItem(MainPage p, CtrlMain.IconMenuItemRow mir, ArrayList regList, CtrlConf.LanguagesDataTable ln)
            : base(p, mir.Name)
        {
            data = mir;

            // Rows without an OffsetY get the same default of 30 that a new item uses.
            if (Convert.IsDBNull(data["OffsetY"]))
            { data.OffsetY = 30; }

            // Assigning through the properties rather than the row makes the setters run, so the
            // font height, the width and CurrentText are all computed; FontSize goes first because
            // the Language setter measures the text with it.
            FontSize = data.FontSize;
            Language = data.Language;

            registersList = regList;
            langData = ln;

            // The bitmap is copied and the one read from the file is disposed, so the image file
            // is not held open. Any failure, such as a missing file, leaves image null.
            try
            {
                Bitmap tmp = new Bitmap(Project.ProjectFolder + data.IconImage);
                image = new Bitmap(tmp);
                tmp.Dispose();
            }
            catch (Exception)
            {
                image = null;
            }
        }

        /// <summary>
        /// Creates a fresh row with default values and adds it to the shared table right away, so
        /// Clear must have been called before.
        /// </summary>
        public IconMenuItem(IconMenu p, Color fc, Color bc, ArrayList regList, CtrlConf.LanguagesDataTable ln)
            : base(p, "Icon Item", MainItemType.IconItem, regList)
        {
            data = IconMenuItemTable.NewIconMenuItemRow();

            data.Name = "Icon Item";

            data.HideInSimpleHMI = false;
            data.ShowFromVariable = false;
            data.ShowVarUID = -1;
            data.ShowVarBit = 0;
            data.Index = 0;

            FontSize = 0x3;
            data.Language = false;

            data.Text1 = "Icon Item";
            // Text2 to Text9 are set to empty strings so that reading any language column never
            // finds a null.
            for (int i = 2; i < 10; i++) { data["Text" + i] = ""; }
            data.Align = 0x2;
            data.OffsetY = 30;

            data.IconImage = "";
            image = null;

            data.ForeColor = fc.ToArgb();
            data.BackgroundColor = bc.ToArgb();

            // Subtracts one from the alpha byte; for example an opaque white bc (0xFFFFFFFF)
            // becomes 0xFEFFFFFF. Because UpdateBackColor compares the full ARGB value, this
            // background then does not equal bc.
            data.BackgroundColor -= (int)0x1000000;

            // Links the row to the parent record held in mi_data through its ID.
            data.Parent_ID = mi_data.ID;

            IconMenuItemTable.AddIconMenuItemRow(data);

            CurrentText = "Icon Item";

            langData = ln;
        }

        /// <summary>
        /// The row leaves the shared table but stays in data, so a later Insert can add the same
        /// row back.
        /// </summary>
        public override void Remove()
        {
            if (data != null)
            { IconMenuItemTable.RemoveIconMenuItemRow(data); }
            base.Remove();
        }

        public override Item Copy()
        {
            // NewRow only creates a detached row that has its own ID; the row reaches the table
            // when the copy is inserted.
            CtrlMain.IconMenuItemRow ndata = data.Table.NewRow() as CtrlMain.IconMenuItemRow;
            int _ID = ndata.ID;
            // This copies the whole row and then restores the new row's own ID, so the copy does
            // not take the source's key.
            ndata.ItemArray = data.ItemArray.Clone() as object[];
            ndata.ID = _ID;

            // The copy goes through the loading constructor, so its icon is read again from the
            // file named in IconImage.
            return new IconMenuItem(Parent, ndata, registersList, langData);
        }

        public override MainItemType Type
        {
            get { return MainItemType.IconItem; }
        }

        public override void Insert(MainPage parent)
        {
            if (data != null)
            { IconMenuItemTable.AddIconMenuItemRow(data); }
            base.Insert(parent);
        }

        public byte TextAlign
        {
            get { return data.Align; }
            set
            {
                data.Align = value;
            }
        }

        public override int Index
        {
            get
            {
                return data.Index;
            }
            set
            {
                data.Index = value;
                // The tree node shows the index in brackets before the name, e.g. "[2] Icon Item".
                Node.Text = "[" + data.Index.ToString() + "] " + Name;
            }
        }

        #region format

        /// <summary>
        /// Turns a stored 32-bit value into text according to LinkData[4]. Fixed treats the value
        /// as 8.8 fixed point with three decimals, so 384 gives "1.500". Hex pads to an even number
        /// of digits and adds 0x, so 10 gives "0x0A". Any other format byte gives plain decimal.
        /// </summary>
        private String format(int val)
        {
            String fstr = "NULL";

            fstr = val.ToString(); // default in decimal

            switch (data.LinkData[4])
            {
                case 0:     // Fixed
                    String format_str = "0.";
                    for (int i = 0; i < 3; i++)
                    { format_str += "0"; }

                    float data_f = ((float)val) / 256;
                    fstr = data_f.ToString(format_str);
                    break;

                case 1:     // Hex
                    fstr = val.ToString("X");
                    if (fstr.Length % 2 != 0)
                    { fstr = "0" + fstr; }
                    fstr = "0x" + fstr;
                    break;

                case 2:     // Decimal
                    fstr = val.ToString();
                    break;
            }
            return fstr;
        }

        /// <summary>
        /// Inverse of format for text typed in the grid. Fixed accepts a comma or a point as the
        /// decimal mark and rounds the fraction to 1/256, so "1,5" gives 256 + 128 = 384. Parse
        /// errors reach the caller, which leaves the stored bytes unchanged.
        /// </summary>
        private int deformat(String text)
        {
            int val = 0;

            switch (data.LinkData[4])
            {
                case 0:     // Fixed
                    float data_f = (float)0.0;
                    try { data_f = float.Parse(text.Replace(',', '.'), new System.Globalization.CultureInfo("en-US")); }
                    catch (Exception ex) { throw ex; }

                    // The whole part and the fraction are scaled separately; "-1.5" gives -256 +
                    // Math.Round(-128.0), that is -384.
                    val = ((int)data_f) * 256 + (int)Math.Round((data_f - (int)data_f) * 256);
                    break;

                case 1:     // Hex
                    // HexNumber style does not accept a "0x" prefix, so the prefix that format
                    // adds is removed first.
                    if (text.StartsWith("0x") || text.StartsWith("0X")) text = text.Substring(2);
                    try { val = int.Parse(text, System.Globalization.NumberStyles.HexNumber); }
                    catch (Exception ex) { throw ex; }
                    break;

                case 2:     // Decimal
                    try { val = int.Parse(text); }
                    catch (Exception ex) { throw ex; }
                    break;
            }
            return val;
        }

        #endregion format

        public override void UpdateBackColor(Color old_color, Color new_color)
        {
            // Only a background that exactly matches old_color, alpha included, is replaced.
            if (data.BackgroundColor == old_color.ToArgb())
            { data.BackgroundColor = new_color.ToArgb(); }
        }

        public override Int32 Parent_ID
        {
            get { return data.Parent_ID; }
            set { data.Parent_ID = value; }
        }

        public override string Name
        {
            get
            {
                return data.Name;
            }
            set
            {
                data.Name = value;
            }
        }

        /// <summary>
        /// Setting the text also measures it with the current FontSize.
        /// </summary>
        string CurrentText
        {
            get { return currentText; }
            set
            {
                currentText = value;
                width = MainPagesEditorForm.FontG.GetWidth(currentText, FontSize);
            }
        }

        #region font

        public byte FontSize
        {
            get { return data.FontSize; }
            set
            {
                // Only scale factors 1 to 6 are accepted; any other value is silently ignored, so
                // the row, the height and the width keep their previous values.
                if (value > 0 && value < 7)
                {
                    data.FontSize = (byte)value;
                    height = MainPagesEditorForm.FontG.GetHeight(FontSize);
                    width = MainPagesEditorForm.FontG.GetWidth(CurrentText, FontSize);
                }
            }
        }

        public Color ForeColor
        {
            get { return Color.FromArgb(data.ForeColor); }
            set { data.ForeColor = value.ToArgb(); }
        }

        public Color BackColor
        {
            get { return Color.FromArgb(data.BackgroundColor); }
            set { data.BackgroundColor = value.ToArgb(); }
        }

        #endregion font

        /// <summary>
        /// When multi-language is on, the language index from Parent selects the column: index 0
        /// reads Text1, index 1 reads Text2, and so on.
        /// </summary>
        public bool Language
        {
            get { return data.Language; }
            set
            {
                data.Language = value;

                if (data.Language)
                { CurrentText = (String)data["Text" + (Parent.GetCurrentLang() + 1)]; }
                else
                { CurrentText = data.Text1; }
            }
        }

        /// <summary>
        /// ln is the column number counted from 1, so ln 1 writes Text1. A null from the grid is
        /// stored as an empty string.
        /// </summary>
        void setText(String text, int ln)
        {
            if (text == null)
            { data["Text" + ln] = ""; }
            else
            { data["Text" + ln] = text; }

            // The displayed text is refreshed after every edit, but it changes only when the
            // edited column is the one currently shown.
            if (!data.Language || Parent.GetCurrentLang() == 0) //default (1) language - Text1
            { CurrentText = data.Text1; }
            else
            { CurrentText = (String)data["Text" + (Parent.GetCurrentLang() + 1)]; }
        }

        #region PropertiesEvents

        /// <summary>
        /// Loads an image the user picks, scales it to 200 x 200 if needed and saves it as a PNG in
        /// the project folder under the source file's base name, replacing any file of that name.
        /// Only that file name is stored in the row.
        /// </summary>
        void pointsButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Image Files(*.jpg;*.bmp;*.gif;*.png)|*.jpg;*.bmp;*.gif;*.png";
            dialog.InitialDirectory = Environment.CurrentDirectory;

            if (dialog.ShowDialog(dataGridView) == DialogResult.OK)
            {
                Bitmap tmp = new Bitmap(dialog.FileName);
                image = new Bitmap(tmp);
                tmp.Dispose();

                if (image.Width != 200 || image.Height != 200)
                {
                    MessageBox.Show("Recommended resolution is 200 x 200 pixels.", "Note", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    image = Common.ResizeImage(image, 200, 200);
                }

                String fileName = Path.GetFileName(dialog.FileName);
                fileName = fileName.Substring(0, fileName.LastIndexOf('.'));
                fileName += ".png";

                if (File.Exists(Project.ProjectFolder + fileName))
                    File.Delete(Project.ProjectFolder + fileName);

                image.Save(Project.ProjectFolder + fileName);
                data.IconImage = fileName;
                Parent.UpdateSelectionArea();

                // Remembering the folder makes the next dialog open there, because
                // InitialDirectory is read from the current directory.
                Environment.CurrentDirectory = Path.GetDirectoryName(dialog.FileName);
            }
            dialog.Dispose();
        }

        void foreColorLabel_Click(object sender, EventArgs e)
        {
            // With the overlay hidden, the hex text of cell (1, 9) shows and goes straight into
            // edit mode.
            fcp.Visible = false;
            fcl.Visible = false;
            dataGridView.CurrentCell = dataGridView[1, 9];
            dataGridView.BeginEdit(true);
        }

        /// <summary>
        /// The chained assignment stores the ARGB value in the row and shows it on the panel. The
        /// custom colours are written to the configuration even when the dialog is cancelled.
        /// </summary>
        void foreColorPanel_Click(object sender, EventArgs e)
        {
            ColorDialog tmpDialog = new ColorDialog();
            tmpDialog.SolidColorOnly = true;
            tmpDialog.Color = ForeColor;
            tmpDialog.CustomColors = Configuration.CustomColors;

            if (tmpDialog.ShowDialog(dataGridView) == DialogResult.OK)
            { fcp.BackColor = ForeColor = tmpDialog.Color; }

            Configuration.CustomColors = tmpDialog.CustomColors;
            Configuration.WriteConfiguration();
            tmpDialog.Dispose();
            Parent.Invalidate();
        }

        /// <summary>
        /// Same as the font colour label, for the background cell (1, 10).
        /// </summary>
        void backColorLabel_Click(object sender, EventArgs e)
        {
            bcp.Visible = false;
            bcl.Visible = false;
            dataGridView.CurrentCell = dataGridView[1, 10];
            dataGridView.BeginEdit(true);
        }

        /// <summary>
        /// Same as the font colour panel, for the background colour.
        /// </summary>
        void backColorPanel_Click(object sender, EventArgs e)
        {
            ColorDialog tmpDialog = new ColorDialog();
            tmpDialog.SolidColorOnly = true;
            tmpDialog.Color = BackColor;
            tmpDialog.CustomColors = Configuration.CustomColors;

            if (tmpDialog.ShowDialog(dataGridView) == DialogResult.OK)
                bcp.BackColor = BackColor = tmpDialog.Color;

            Configuration.CustomColors = tmpDialog.CustomColors;
            Configuration.WriteConfiguration();
            tmpDialog.Dispose();
            Parent.Invalidate();
        }

        #endregion PropertiesEvents

        /// <summary>
        /// Rebuilds the whole grid for this item. The fixed rows are 0 Name, 1 Hide, 2 Show From
        /// Variable, 3 Show Variable, 4 Bit, 5 Image, 6 TextAlign, 7 Y Offset, 8 Font Scale, 9 Font
        /// Color, 10 Background Color and 11 Language. Then come one text row per language, the
        /// Link row at 12 + LangNo and the rows that depend on the link.
        /// DataGridView_CellValueChanged relies on this same order.
        /// </summary>
        public override void AddProperties(DataGridView dg)
        {
            // While init is set, DataGridView_ColumnWidthChanged does not move the overlay
            // controls; they are placed once at the end.
            init = true;

            dataGridView = dg;
            dataGridView.Rows.Clear();

            // Removes the button, panels and labels added by an earlier call before new ones are
            // created.
            while (dataGridView.Controls.Count > 2)
            { dataGridView.Controls.Clear(); }

            dataGridView.Rows.Add("Name", Name);

            // hideInSimpleHMI
            dataGridView.Rows.Add("Hide In Simple HMI", data.HideInSimpleHMI);
            // The default text cells are replaced by check box cells so the flags show as ticks.
            dataGridView[1, 1] = new DataGridViewCheckBoxCell();
            dataGridView[1, 1].Value = data.HideInSimpleHMI;

            // showFromVariable
            dataGridView.Rows.Add("Show From Variable", data.ShowFromVariable);
            dataGridView[1, 2] = new DataGridViewCheckBoxCell();
            dataGridView[1, 2].Value = data.ShowFromVariable;

            // showVarUIDIndex
            dataGridView.Rows.Add("Show Variable", data.ShowVarUID);
            DataGridViewComboBoxCell tb0 = new DataGridViewComboBoxCell();
            // An empty value stays when no variable's UID matches ShowVarUID, for example the -1
            // of a new item.
            tb0.Value = "";
            foreach (Variable regData in registersList)
            {
                tb0.Items.Add(regData.Name);

                if (data.ShowVarUID == regData.UID)
                { tb0.Value = regData.Name; }
            }
            dataGridView[1, 3] = tb0;

            // showVarBit
            dataGridView.Rows.Add("Show Variable Bit", data.ShowVarBit);

            dataGridView.Rows.Add("Image", 0);

            // The button only lies over the Image cell (row 5); the cell's own value is unused.
            lp = new Button();
            lp.Text = "Set Image";
            dataGridView.Controls.Add(lp);
            lp.Click += new EventHandler(pointsButton_Click);

            dataGridView.Rows.Add("TextAlign", TextAlign);
            DataGridViewComboBoxCell tb = new DataGridViewComboBoxCell();
            tb.Items.AddRange(new String[] { "Left", "Right", "Center" });
            // The stored codes map as 0 Left, 1 Right and 2 Center; any other code leaves the
            // combo box empty.
            switch (TextAlign)
            {
                case 0x0: tb.Value = "Left"; break;
                case 0x1: tb.Value = "Right"; break;
                case 0x2: tb.Value = "Center"; break;
            }
            dataGridView[1, 6] = tb;

            dataGridView.Rows.Add("Text Y Offset", data.OffsetY);

            dataGridView.Rows.Add("Font Scale Factor", FontSize);

            // The colour is shown as eight hex digits in ARGB order, e.g. FF0000FF for opaque
            // blue.
            dataGridView.Rows.Add("Font Color", "" + data.ForeColor.ToString("X8"));
            DataGridViewCellStyle dgcs = new DataGridViewCellStyle();
            dgcs.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView[1, 9].Style = new DataGridViewCellStyle(dgcs);

            fcp = new Panel();
            fcp.BackColor = ForeColor;
            dataGridView.Controls.Add(fcp);
            fcp.Click += new EventHandler(foreColorPanel_Click);

            fcl = new Label();
            fcl.AutoSize = true;
            fcl.TextAlign = ContentAlignment.MiddleCenter;
            fcl.Text = "V";
            dataGridView.Controls.Add(fcl);
            fcl.Click += new EventHandler(foreColorLabel_Click);

            dataGridView.Rows.Add("Background Color", "" + data.BackgroundColor.ToString("X8"));
            dataGridView[1, 10].Style = new DataGridViewCellStyle(dgcs);

            bcp = new Panel();
            bcp.BackColor = BackColor;
            dataGridView.Controls.Add(bcp);
            bcp.Click += new EventHandler(backColorPanel_Click);

            bcl = new Label();
            bcl.AutoSize = true;
            bcl.TextAlign = ContentAlignment.MiddleCenter;
            bcl.Text = "V";
            dataGridView.Controls.Add(bcl);
            bcl.Click += new EventHandler(backColorLabel_Click);

            dataGridView.Rows.Add("Language", Language);
            dataGridView[1, 11] = new DataGridViewCheckBoxCell();
            dataGridView[1, 11].Value = Language;
            // One text row per configured language, labelled with the language name and showing
            // the Text1, Text2, ... column in the same order.
            for (int i = 1; i <= ((CtrlConf.LanguagesRow)langData.Rows[0]).LangNo; i++)
            { dataGridView.Rows.Add("Text " + ((CtrlConf.LanguagesRow)langData.Rows[0])["Name" + i], data["Text" + i]); }

            // Older rows may lack link fields; Link defaults to none, and LinkData is created or
            // padded to 32 bytes while keeping the existing bytes, so the fixed offsets read below
            // are always in range.
            if (Convert.IsDBNull(data["Link"]))
            { data.Link = 0; }

            if (Convert.IsDBNull(data["LinkData"]))
            { data.LinkData = new Byte[32]; }

            if (data.LinkData.Length < 32)
            {
                Byte[] linkData = new Byte[32];
                for (int i = 0; i < data.LinkData.Length; i++)
                { linkData[i] = data.LinkData[i]; }
                data.LinkData = linkData;
            }

            dataGridView.Rows.Add("Link", data.Link);
            tb = new DataGridViewComboBoxCell();
            tb.Items.AddRange(Link_Types);
            // data.Link must be a valid index into Link_Types (0 to 9).
            tb.Value = tb.Items[data.Link];
            dataGridView[1, 12 + ((CtrlConf.LanguagesRow)langData.Rows[0]).LangNo] = tb;

            // How LinkData is laid out depends on the link type. For Change value, bytes 0-3 hold
            // the variable UID, byte 4 the format, 5-8 Inc and 9-12 Limit, all little-endian. For
            // a MainPage link, byte 0 is the page index. For a Menu link, byte 0 is the count and
            // bytes 1..count the path. Other types add no rows.
            switch (data.Link)
            {
                case 1:     // Device variable
                    int uid = 0;
                    // Little-endian decode: bytes 34 12 00 00 (hex) give 0x1234 = 4660.
                    for (int i = 0; i < 4; i++)
                    { uid += data.LinkData[i] << (i * 8); }
                    dataGridView.Rows.Add("Variable", uid);
                    tb0 = new DataGridViewComboBoxCell();
                    foreach (Variable regData in registersList)
                    {
                        tb0.Items.Add(regData.Name);

                        if (uid == regData.UID)
                        { tb0.Value = regData.Name; }
                    }
                    dataGridView[1, 13 + ((CtrlConf.LanguagesRow)langData.Rows[0]).LangNo] = tb0;

                    dataGridView.Rows.Add("Visual", data.LinkData[4]);
                    DataGridViewComboBoxCell tb1 = new DataGridViewComboBoxCell();
                    tb1.Items.Add("Fixed");
                    tb1.Items.Add("Hex");
                    tb1.Items.Add("Decimal");
                    // LinkData[4] must be 0, 1 or 2 to index the three format names.
                    tb1.Value = tb1.Items[data.LinkData[4]];
                    dataGridView[1, 14 + ((CtrlConf.LanguagesRow)langData.Rows[0]).LangNo] = tb1;

                    int inc = 0;
                    for (int i = 0; i < 4; i++)
                    { inc += data.LinkData[5 + i] << (i * 8); }
                    dataGridView.Rows.Add("Inc", format(inc));

                    int limit = 0;
                    for (int i = 0; i < 4; i++)
                    { limit += data.LinkData[9 + i] << (i * 8); }
                    dataGridView.Rows.Add("Limit", format(limit));
                    break;

                case 2:     // MainPage link
                    dataGridView.Rows.Add("MainPage Index", data.LinkData[0].ToString());
                    break;

                case 3:     // Menu link
                    String indices = "";
                    try
                    {
                        // A count above 15 is read as no path; count 3 with bytes 7, 1, 4 displays
                        // "7,1,4".
                        int n = data.LinkData[0];
                        if (n > 15) n = 0;

                        for (int i = 0; i < n; i++)
                        {
                            int c = data.LinkData[i + 1];
                            indices += c.ToString() + ",";
                        }

                        if (indices.Length > 0) indices = indices.Substring(0, indices.Length - 1);
                    }
                    catch (Exception) { }
                    dataGridView.Rows.Add("Menu Path", indices);
                    break;
            }

            // Clearing init before the call lets the overlay controls be placed over their cells
            // now that all rows exist.
            init = false;
            DataGridView_ColumnWidthChanged(null, null);
        }

        /// <summary>
        /// Writes one edited cell back to the row, choosing the field by row index in the layout
        /// that AddProperties builds. Rows whose index depends on the language count are handled
        /// under default, and every edit ends by asking the parent to refresh the selection.
        /// </summary>
        public override void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            Color color;
            switch (e.RowIndex)
            {
                case 0:     // Name
                    try
                    {
                        if ((String)dataGridView[e.ColumnIndex, e.RowIndex].Value == null) { Name = ""; }
                        else { Name = (String)dataGridView[e.ColumnIndex, e.RowIndex].Value; }
                        // The node gets the bare name here, without the bracketed index that the
                        // Index setter adds.
                        Node.Text = Name;
                    }
                    catch (Exception) { }
                    break;
                case 1:     // HideInSimpleHMI
                    data.HideInSimpleHMI = (bool)dataGridView[e.ColumnIndex, e.RowIndex].Value;
                    break;
                case 2:     // ShowFromVariable
                    data.ShowFromVariable = (bool)dataGridView[e.ColumnIndex, e.RowIndex].Value;
                    break;
                case 3:     // Show Variable
                    // A name that matches no variable leaves -1, meaning no variable.
                    data.ShowVarUID = -1;
                    foreach (Variable regData in registersList)
                    {
                        if ((String)dataGridView[e.ColumnIndex, e.RowIndex].Value == regData.Name)
                        {
                            data.ShowVarUID = regData.UID;
                            break;
                        }
                    }
                    break;
                case 4:     // Show Variable Bit
                    try
                    {
                        data.ShowVarBit = byte.Parse((String)dataGridView[e.ColumnIndex, e.RowIndex].Value);
                        // Bits above 31 are clamped to 31 and written back to the cell; text that
                        // does not parse leaves the old bit.
                        if (data.ShowVarBit > 31)
                        {
                            data.ShowVarBit = 31;
                            dataGridView[e.ColumnIndex, e.RowIndex].Value = data.ShowVarBit;
                        }
                    }
                    catch (Exception) { }
                    break;

                case 6:     // TextAlign
                    switch ((String)dataGridView[e.ColumnIndex, e.RowIndex].Value)
                    {
                        case "Left":    TextAlign = 0x0; break;
                        case "Right":   TextAlign = 0x1; break;
                        case "Center":  TextAlign = 0x2; break;
                    }
                    break;
                case 7:     // TextOffsetY
                    try
                    { data.OffsetY = byte.Parse((String)dataGridView[e.ColumnIndex, e.RowIndex].Value); }
                    catch (Exception) { }
                    break;

                case 8:     // FontSizeFactor
                    // The FontSize setter ignores values outside 1 to 6; text that does not parse
                    // is also ignored.
                    try { FontSize = byte.Parse((String)dataGridView[e.ColumnIndex, e.RowIndex].Value); }
                    catch (Exception) { }
                    break;

                case 9:     // ForeColor
                    try
                    {
                        // Eight hex digits are read as ARGB; values with a high alpha wrap to
                        // negative ints, so "FFFFFFFF" gives -1, which is opaque white.
                        int rgba = int.Parse((String)dataGridView[e.ColumnIndex, e.RowIndex].Value, System.Globalization.NumberStyles.HexNumber);
                        fcp.BackColor = ForeColor = color = Color.FromArgb(rgba);
                    }
                    catch (Exception) { }
                    break;

                case 10:    // BackColor
                    try
                    {
                        int rgba = int.Parse((String)dataGridView[e.ColumnIndex, e.RowIndex].Value, System.Globalization.NumberStyles.HexNumber);
                        bcp.BackColor = BackColor = color = Color.FromArgb(rgba);
                    }
                    catch (Exception) { }
                    break;

                case 11:    // Language
                    Language = (bool)dataGridView[e.ColumnIndex, e.RowIndex].Value;
                    break;

                default:
                    // Text rows start at 12, so row 12 edits Text1 and row 11 + LangNo edits the
                    // last language.
                    if (e.RowIndex > 11 && e.RowIndex < (12 + ((CtrlConf.LanguagesRow)langData.Rows[0]).LangNo))
                    { setText((String)dataGridView[e.ColumnIndex, e.RowIndex].Value, e.RowIndex - 11); }
                    else if (e.RowIndex == (12 + ((CtrlConf.LanguagesRow)langData.Rows[0]).LangNo))
                    { //action type
                        // A name not found in Link_Types leaves Link unchanged; the grid is then
                        // rebuilt so that the rows for the new link type appear.
                        for (byte i = 0; i < Link_Types.Length; i++)
                        {
                            if ((String)dataGridView[e.ColumnIndex, e.RowIndex].Value == Link_Types[i])
                            { data.Link = i; }
                        }
                        AddProperties(dataGridView);
                    }
                    else if (e.RowIndex == (13 + ((CtrlConf.LanguagesRow)langData.Rows[0]).LangNo))
                    { // action 
                        switch (data.Link)
                        {
                            case 1:// Device variable
                                int uid = -1;
                                foreach (Variable regData in registersList)
                                {
                                    if ((String)dataGridView[e.ColumnIndex, e.RowIndex].Value == regData.Name)
                                    {
                                        uid = regData.UID;

                                        // Stores the UID little-endian in bytes 0-3. Without a
                                        // matching name, the old bytes stay.
                                        for (int i = 0; i < 4; i++)
                                        {
                                            data.LinkData[i] = (byte)(uid);
                                            uid >>= 8;
                                        }
                                        break;
                                    }
                                }
                                break;

                            case 2:     // MainPage link
                                try
                                {
                                    data.LinkData[0] = byte.Parse((String)dataGridView[e.ColumnIndex, e.RowIndex].Value);
                                }
                                catch (Exception) { }
                                break;

                            case 3:     // Menu link
                                // Parses a comma list such as "2, 5,9" into bytes 1..n with at
                                // most 15 entries. Parsing stops at the first entry that fails,
                                // and the count keeps only the entries stored before it. Each
                                // value is cut to its low byte, so 300 becomes 44.
                                String indices = (String)dataGridView[e.ColumnIndex, e.RowIndex].Value;

                                byte n = 0;
                                try
                                {
                                    indices = indices.Trim();
                                    string[] col = indices.Split(',');
                                    for (int i = 0; i < col.Length && i < 15; i++)
                                    {
                                        int c = int.Parse(col[i]);
                                        data.LinkData[i + 1] = (byte)c;
                                        n++;
                                    }
                                }
                                catch (Exception) { }
                                data.LinkData[0] = n;
                                break;
                        }
                    }
                    else if (e.RowIndex == (14 + ((CtrlConf.LanguagesRow)langData.Rows[0]).LangNo))
                    { // format
                        // The grid is rebuilt after a format change so that Inc and Limit are
                        // shown again in the new format.
                        switch ((String)dataGridView[e.ColumnIndex, e.RowIndex].Value)
                        {
                            case "Fixed":
                                data.LinkData[4] = 0x0;
                                break;
                            case "Hex":
                                data.LinkData[4] = 0x1;
                                break;
                            case "Decimal":
                                data.LinkData[4] = 0x2;
                                break;
                        }
                        AddProperties(dataGridView);
                    }
                    else if (e.RowIndex == (15 + ((CtrlConf.LanguagesRow)langData.Rows[0]).LangNo))
                    {
                        try
                        {
                            // Text that deformat cannot parse leaves bytes 5-8 unchanged;
                            // otherwise the value is stored little-endian.
                            int inc = deformat((String)dataGridView[e.ColumnIndex, e.RowIndex].Value);
                            for (int i = 0; i < 4; i++)
                            {
                                data.LinkData[5 + i] = (byte)inc;
                                inc >>= 8;
                            }
                        }
                        catch (Exception) { }
                    }
                    else if (e.RowIndex == (16 + ((CtrlConf.LanguagesRow)langData.Rows[0]).LangNo))
                    {
                        try
                        {
                            // Same as Inc, for bytes 9-12.
                            int limit = deformat((String)dataGridView[e.ColumnIndex, e.RowIndex].Value);
                            for (int i = 0; i < 4; i++)
                            {
                                data.LinkData[9 + i] = (byte)limit;
                                limit >>= 8;
                            }
                        }
                        catch (Exception) { }
                    }
                    break;
            }
            Parent.UpdateSelectionArea();
        }

        /// <summary>
        /// Keeps the overlay controls over their cells: the button fills the Image cell, and each
        /// colour cell holds its "V" label at the left with the panel filling the rest of the
        /// width.
        /// </summary>
        public override void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (!init)
            {
                lp.Location = dataGridView.GetCellDisplayRectangle(1, 5, false).Location;
                lp.Size = dataGridView.GetCellDisplayRectangle(1, 5, false).Size;

                fcl.Location = dataGridView.GetCellDisplayRectangle(1, 9, false).Location;
                fcp.Location = new Point(dataGridView.GetCellDisplayRectangle(1, 9, false).X + fcl.Width,
                        dataGridView.GetCellDisplayRectangle(1, 9, false).Y);
                fcp.Size = new Size(dataGridView.GetCellDisplayRectangle(1, 9, false).Width - fcl.Width,
                        dataGridView.GetCellDisplayRectangle(1, 9, false).Height);

                bcl.Location = dataGridView.GetCellDisplayRectangle(1, 10, false).Location;
                bcp.Location = new Point(dataGridView.GetCellDisplayRectangle(1, 10, false).X + bcl.Width,
                        dataGridView.GetCellDisplayRectangle(1, 10, false).Y);
                bcp.Size = new Size(dataGridView.GetCellDisplayRectangle(1, 10, false).Width - bcl.Width,
                        dataGridView.GetCellDisplayRectangle(1, 10, false).Height);
            }
        }

        /// <summary>
        /// Draws this item in one of five slots (p from -2 to 2) across the preview of a screen.
        /// Only the centre slot 0 draws the caption, under a full-size icon. The side slots draw
        /// smaller icons only, and other screen sizes or slot numbers draw just the base item.
        /// </summary>
        public void PaintRing(Graphics g, int p, int w, int h)
        {
            base.Paint(g);

            Rectangle bRec = Bound;

            // main Device screen is 800x480, p {-2,-1,0,1,2}
            if (w == 800 && h == 480)
                switch (p)
                {
                    default:
                        return;

                    case -2:
                        if (image != null)
                            g.DrawImage(image, 26, 115, 59, 59);
                        break;
                    case -1:
                        if (image != null)
                            g.DrawImage(image, 95, 115, 160, 160);
                        break;
                    case 0:
                        if (image != null)
                        {
                            g.DrawImage(image, 300, 115, 200, 200);
                        }
                        // The caption sits 315 + OffsetY from the top, below the 200-pixel icon;
                        // with the default offset of 30 that is y 345.
                        ushort rw = MainPagesEditorForm.FontG.GetWidth(CurrentText, FontSize);
                        ushort rh = MainPagesEditorForm.FontG.GetHeight(FontSize);
                        switch (TextAlign)
                        {
                            // An unknown alignment code returns without drawing the caption.
                            default:
                                return;

                            case 0x0:
                                g.FillRectangle(new SolidBrush(BackColor), 300, 315 + data.OffsetY, rw, rh);
                                MainPagesEditorForm.FontG.DrawString(CurrentText, 300, 315 + data.OffsetY, FontSize, ForeColor, g);
                                break;
                            case 0x1:
                                g.FillRectangle(new SolidBrush(BackColor), 500 - rw, 315 + data.OffsetY, rw, rh);
                                MainPagesEditorForm.FontG.DrawString(CurrentText, 500 - rw, 315 + data.OffsetY, FontSize, ForeColor, g);
                                break;
                            case 0x2:
                                // Centred on x 400, the middle of the icon at 300..500; a
                                // 100-pixel wide text starts at x 350. Left and right alignment
                                // line up with the icon's edges.
                                g.FillRectangle(new SolidBrush(BackColor), 400 - rw / 2, 315 + data.OffsetY, rw, rh);
                                MainPagesEditorForm.FontG.DrawString(CurrentText, 400 - rw / 2, 315 + data.OffsetY, FontSize, ForeColor, g);
                                break;
                        }
                        break;
                    case 1:
                        if (image != null)
                            g.DrawImage(image, 544, 115, 160, 160);
                        break;
                    case 2:
                        if (image != null)
                            g.DrawImage(image, 715, 115, 59, 59);
                        break;
                }

            // HMI screen is 480x272, p {-2, -1,0,1,2}
            else if (w == 480 && h == 272)
                switch (p)
                {
                    default:
                        return;

                    case -2:
                        if (image != null)
                            g.DrawImage(image, 7, 51, 43, 43);
                        break;
                    case -1:
                        if (image != null)
                            g.DrawImage(image, 49, 51, 105, 105);
                        break;
                    case 0:
                        if (image != null)
                        {
                            g.DrawImage(image, 175, 51, 130, 130);
                        }
                        ushort rw = MainPagesEditorForm.FontG.GetWidth(CurrentText, FontSize);
                        ushort rh = MainPagesEditorForm.FontG.GetHeight(FontSize);
                        switch (TextAlign)
                        {
                            default:
                                return;

                            case 0x0:
                                // On the small screen the background rectangle reaches 3 pixels
                                // further up and to the left than the text and is 3 pixels larger
                                // in both directions.
                                g.FillRectangle(new SolidBrush(BackColor), 172, (181 + data.OffsetY - 3), rw + 3, rh + 3);
                                MainPagesEditorForm.FontG.DrawString(CurrentText, 175, (181 + data.OffsetY), FontSize, ForeColor, g);
                                break;
                            case 0x1:
                                g.FillRectangle(new SolidBrush(BackColor), 305 - rw - 3, (181 + data.OffsetY - 3), rw + 3, rh + 3);
                                MainPagesEditorForm.FontG.DrawString(CurrentText, 305 - rw, (181 + data.OffsetY), FontSize, ForeColor, g);
                                break;
                            case 0x2:
                                // Centred on x 240, the middle of the 130-pixel icon at 175..305.
                                g.FillRectangle(new SolidBrush(BackColor), 240 - rw / 2 - 3, (181 + data.OffsetY - 3), rw + 3, rh + 3);
                                MainPagesEditorForm.FontG.DrawString(CurrentText, 240 - rw / 2, (181 + data.OffsetY), FontSize, ForeColor, g);
                                break;
                        }
                        break;
                    case 1:
                        if (image != null)
                            g.DrawImage(image, 326, 51, 105, 105);
                        break;
                    case 2:
                        if (image != null)
                            g.DrawImage(image, 430, 51, 43, 43);
                        break;
                }
        }
    }
}
