/*
 * Simulates the device's HMI. A two-line display walks the menu tree of a CtrlConf, four buttons
 * stand in for the device keys, and a combo box picks the display language. Optional pre-rendered
 * bitmaps are paged with arrow buttons. current is the only navigation state: up and down cycle
 * through the siblings under current's parent, OK descends to the first child, and Esc climbs to
 * the parent but never to ROOT. Each move and each language change calls show, which rebuilds both
 * lines through Lines and valueText, so values reflect the variables at that moment.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PrivoMex.XML;

namespace PrivoMex
{
    /// <summary>
    /// The project's HMI as the device shows it: the menu on the two-line display, walked with
    /// the device's keys, and the main pages as the device draws them.
    /// </summary>
    public class VirtualHMIForm : Form
    {
        private CtrlConf conf;
        private ArrayList registers;
        /// <summary>
        /// Null only when the configuration has no ROOT item; then every key and show return
        /// without doing anything.
        /// </summary>
        private CtrlConf.MenuItemRow current;
        private LCD2x16 lcd;
        private ComboBox comboBoxLang;
        private Bitmap[] pages;
        private int page;
        private PictureBox pictureBoxPage;

        public VirtualHMIForm(CtrlConf cc, ArrayList regs, int lineWidth, Bitmap[] mainPages)
        {
            conf = cc;
            registers = regs;
            pages = mainPages;
            Text = "Virtual HMI";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            lcd = new LCD2x16();
            lcd.Location = new Point(10, 10);
            Controls.Add(lcd);
            lcd.LineWidth = lineWidth;
            int y = lcd.Bottom + 8;
            string[] keys = { "^", "v", "Esc", "OK" };
            EventHandler[] actions = { up_Click, down_Click, esc_Click, ok_Click };
            for (int i = 0; i < keys.Length; i++)
            {
                Button b = new Button();
                b.Text = keys[i];
                b.Size = new Size(60, 26);
                b.Location = new Point(10 + i * 66, y);
                b.Click += actions[i];
                Controls.Add(b);
            }
            comboBoxLang = new ComboBox();
            comboBoxLang.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxLang.Location = new Point(280, y + 2);
            comboBoxLang.Width = 100;
            // Language count comes from LangNo of the first Languages row, clamped to 1..9, and is
            // 1 with no row or a null LangNo. Example: LangNo 12 gives 9 entries and 0 gives 1; an
            // empty NameN cell shows as Language N.
            int n = conf.Languages.Count == 0 || conf.Languages[0].IsLangNoNull() ? 1 : Math.Max(1, Math.Min(9, conf.Languages[0].LangNo));
            for (int i = 1; i <= n; i++)
            {
                object name = conf.Languages.Count == 0 ? DBNull.Value : conf.Languages[0]["Name" + i];
                comboBoxLang.Items.Add(Convert.IsDBNull(name) || (string)name == "" ? "Language " + i : (string)name);
            }
            comboBoxLang.SelectedIndex = 0;
            comboBoxLang.SelectedIndexChanged += delegate { show(); };
            Controls.Add(comboBoxLang);
            y += 36;
            if (pages != null && pages.Length > 0)
            {
                pictureBoxPage = new PictureBox();
                pictureBoxPage.Location = new Point(10, y);
                pictureBoxPage.Size = pages[0].Size;
                Controls.Add(pictureBoxPage);
                y = pictureBoxPage.Bottom + 6;
                Button prev = new Button(), next = new Button();
                prev.Text = "<";
                next.Text = ">";
                prev.Location = new Point(10, y);
                next.Location = new Point(prev.Right + 6, y);
                // Adding pages.Length before subtracting keeps the index non-negative: from page 0
                // of 3, this wraps to page 2.
                prev.Click += delegate { page = (page + pages.Length - 1) % pages.Length; pictureBoxPage.Image = pages[page]; };
                next.Click += delegate { page = (page + 1) % pages.Length; pictureBoxPage.Image = pages[page]; };
                Controls.Add(prev);
                Controls.Add(next);
                pictureBoxPage.Image = pages[0];
                y = next.Bottom + 6;
            }
            Button close = new Button();
            close.Text = "Close";
            close.DialogResult = DialogResult.Cancel;
            close.Location = new Point(10, y);
            Controls.Add(close);
            CancelButton = close;
            // Width takes the wider of the display and the page picture plus a 10-pixel margin;
            // height ends 10 pixels below Close.
            ClientSize = new Size(Math.Max(lcd.Right, pictureBoxPage == null ? 0 : pictureBoxPage.Right) + 10, close.Bottom + 10);

            // Starts on the first top-level item rather than on ROOT; ROOT itself is shown only
            // when it has no children.
            CtrlConf.MenuItemRow[] top = children(root());
            current = top.Length > 0 ? top[0] : root();
            show();
        }

        private CtrlConf.MenuItemRow root()
        {
            foreach (CtrlConf.MenuItemRow r in conf.MenuItem)
                if (r.Type == "ROOT")
                    return r;
            return null;
        }

        private static CtrlConf.MenuItemRow[] children(CtrlConf.MenuItemRow r)
        {
            // Returns an empty array instead of null, so callers can test Length without a null
            // check.
            return r == null ? new CtrlConf.MenuItemRow[0] : r.GetMenuItemRows();
        }

        /// <summary>
        /// Linear scan for the row whose ID equals r's Parent_ID; null when r has no parent ID or
        /// no row matches.
        /// </summary>
        private CtrlConf.MenuItemRow parent(CtrlConf.MenuItemRow r)
        {
            foreach (CtrlConf.MenuItemRow p in conf.MenuItem)
                if (!r.IsParent_IDNull() && p.ID == r.Parent_ID)
                    return p;
            return null;
        }

        /// <summary>
        /// The item shown on the display.
        /// </summary>
        public CtrlConf.MenuItemRow Current
        {
            get { return current; }
        }

        private void show()
        {
            if (current == null)
                return;
            Show(lcd, conf, current, comboBoxLang.SelectedIndex, registers);
        }

        /// <summary>Shows the lines of menu item r in language lang on lcd.</summary>
        public static void Show(LCD2x16 lcd, CtrlConf conf, CtrlConf.MenuItemRow r, int lang, ArrayList registers)
        {
            string[] l = Lines(conf, r, lang, registers);
            lcd.Line1 = l[0];
            // A null second line marks an item that shows no value; it becomes an empty line and
            // switches the display to one-line mode.
            lcd.Line2 = l[1] == null ? "" : l[1];
            // the lines are set first: OneLine shows them again
            lcd.OneLine = l[1] == null;
        }

        // the next or previous item of the same menu, round the end
        private void step(int d)
        {
            // Top-level items share ROOT as their parent, so they cycle too; an item without a
            // parent does not move.
            CtrlConf.MenuItemRow p = current == null ? null : parent(current);
            if (p == null)
                return;
            CtrlConf.MenuItemRow[] c = children(p);
            // Adding c.Length keeps the sum non-negative for d = -1. Example with 4 siblings: up
            // from index 0 gives (0 - 1 + 4) % 4 = 3.
            current = c[(Array.IndexOf(c, current) + d + c.Length) % c.Length];
            show();
        }

        private void up_Click(object sender, EventArgs e)
        {
            step(-1);
        }

        private void down_Click(object sender, EventArgs e)
        {
            step(1);
        }

        private void ok_Click(object sender, EventArgs e)
        {
            CtrlConf.MenuItemRow[] c = children(current);
            if (c.Length == 0)
                return;
            current = c[0];
            show();
        }

        private void esc_Click(object sender, EventArgs e)
        {
            CtrlConf.MenuItemRow p = current == null ? null : parent(current);
            // Stopping below ROOT keeps the top-level menu as the highest level the display
            // reaches, as at start.
            if (p == null || p.Type == "ROOT")
                return;
            current = p;
            show();
        }

        /// <summary>
        /// What the display shows for a menu item in language lang (from 0): its name, and
        /// for an item that shows a value, the value in its variable's HMI format; null when
        /// it shows none.
        /// </summary>
        static string[] Lines(CtrlConf conf, CtrlConf.MenuItemRow r, int lang, ArrayList registers)
        {
            // lang is 0-based while the columns run Name1 up; a negative index, such as
            // SelectedIndex -1, falls back to Name1.
            object o = r["Name" + (Math.Max(0, lang) + 1)];
            string name = Convert.IsDBNull(o) ? "" : (string)o;
            DateTime now = DateTime.Now;
            // The RTC and unformatted date and time types show the PC clock; the formatted types
            // read the linked variable through valueText.
            switch (r.Type)
            {
                case "Variable":
                case "Date (DD-MM-YY)":
                case "Date (DD-MM)":
                case "Time (hh:mm.ss)":
                    return new string[] { name, valueText(conf, r, lang, registers) };
                case "Date (RTC)":
                case "Date":
                    return new string[] { name, now.ToString("dd-MM-yy") };
                case "Date (DD)":
                    return new string[] { name, now.ToString("dd") };
                case "Date (DoW)":
                    return new string[] { name, now.DayOfWeek.ToString() };
                case "Time (RTC)":
                case "Time":
                    return new string[] { name, now.ToString("HH:mm") };
                case "SoftInfo":
                    // With no project open, the second line is blank.
                    return new string[] { name, MainForm.project == null ? "" : MainForm.project.Name };
            }
            return new string[] { name, null };
        }

        private static string valueText(CtrlConf conf, CtrlConf.MenuItemRow r, int lang, ArrayList registers)
        {
            Variable v = null;
            // The loop doesn't stop at a match, so with duplicate UIDs the last matching variable
            // wins.
            foreach (Variable x in registers)
                if (!r.IsRegUIDNull() && x.UID == r.RegUID)
                    v = x;
            if (v == null)
                return "";
            int val = v.GetValue();
            switch (r.Type)
            {
                case "Date (DD-MM-YY)":
                    return Common.FormatValue(val, ValFormat.Date);
                case "Date (DD-MM)":
                    // Keeps the first five characters of the Date text, which assumes that text
                    // begins with the day and month.
                    return Common.FormatValue(val, ValFormat.Date).Substring(0, 5);
                case "Time (hh:mm.ss)":
                    return Common.FormatValue(val, ValFormat.Time);
            }
            CtrlConf.RegisterRow reg = CtrlEditorForm.FindRegisterByUID(conf, v.UID);
            if (reg == null || reg.IsVisualNull())
                return val.ToString();
            string unit = reg.IsSIunitNull() ? "" : reg.SIunit;
            switch (reg.Visual)
            {
                case "Fixed":
                    int digits = reg.IsDigitsAfterDotNull() ? 0 : reg.DigitsAfterDot;
                    // Fixed values carry 8 fractional bits: 384 / 256 = 1.5, so with one digit and
                    // unit V it shows 1.5V. Invariant culture keeps the dot as the separator.
                    return (val / 256f).ToString("F" + digits, CultureInfo.InvariantCulture) + unit;
                case "Decimal":
                    return val + unit;
                case "Hex":
                    // Example: 255 shows 0xFF, and -1 shows 0xFFFFFFFF, the 32-bit two's
                    // complement.
                    return "0x" + val.ToString("X") + unit;
                case "Enum":
                    foreach (CtrlConf.EnumRow e in reg.GetEnumRows())
                        if (e.Value == val)
                        {
                            // The enum name is taken in the display language; a missing name shows
                            // blank, while an unmatched value falls through to the number.
                            object n = e["Name" + (Math.Max(0, lang) + 1)];
                            return Convert.IsDBNull(n) ? "" : (string)n;
                        }
                    return val.ToString();
            }
            // check and radio boxes: one mark per bit, the lowest first
            string bits = "";
            // Bit count is clamped to 1..16, and is 1 when unset. Example: value 5 with 4 bits
            // gives X_X_.
            int count = reg.IsBitsNull() ? 1 : Math.Max(1, Math.Min(16, reg.Bits));
            for (int i = 0; i < count; i++)
                bits += ((val >> i) & 1) != 0 ? "X" : "_";
            return bits;
        }
    }
}
