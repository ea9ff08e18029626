/*
 * Loads BACnetConf.xml, when present, into a grid with one row per object, each tied to a project
 * variable by UID, and lets the user add, remove and edit rows. The grid matches variables by
 * name, while the file keeps UID and address; object types and units are stored as numbers and
 * shown as names through the BACnet.Name tables. WriteFiles rebuilds the dataset from the grid and
 * writes both files. OK runs it through DialogLayout.Accept, and both exports call it before
 * asking for a file, so an export also saves the grid. The exports also read the HMI menu from
 * CtrlConf.xml.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PrivoMex.XML;

namespace PrivoMex
{
    /// <summary>
    /// The BACnet objects of the project's variables, kept in BACnetConf.xml in the project
    /// folder: each object shows one variable, and its instance number is the variable's
    /// address. OK writes the file and the binary form the device is sent (bacnetconf.bin).
    /// </summary>
    public class BACnetObjectsForm : Form
    {
        // the object types whose records the binary form holds (BACnetVars.WriteVariables)
        private static int[] objectTypes = { 2, 5, 19, 39, 45 };
        /// <summary>
        /// The unit id used for rows read without a unit and for unit names not found in the table.
        /// </summary>
        private const int NoUnits = 95;

        /// <summary>
        /// Joined to file names by plain concatenation, so it must end in a path separator.
        /// </summary>
        private string folder;
        private ArrayList registers;
        private BACnetConf conf;
        private DataGridView grid;

        public BACnetObjectsForm(string projectFolder, ArrayList regs)
        {
            folder = projectFolder;
            registers = regs;
            conf = new BACnetConf();
            // Without the file the dataset stays empty, and so does the grid.
            if (File.Exists(folder + "BACnetConf.xml"))
                conf.ReadXml(folder + "BACnetConf.xml");
            InitializeComponent();
            foreach (BACnetConf.VariableRow r in conf.Variable)
            {
                string states = "";
                foreach (BACnetConf.MultistateRow m in r.GetMultistateRows())
                    states += (states == "" ? "" : ", ") + m.Value + "=" + m.Name;
                // A UID that matches no variable gives null: blank Variable and Instance cells,
                // and WriteFiles drops that row unless a variable has an empty name.
                Variable v = variable(r.IsUIDNull() ? -1 : r.UID);
                // Null columns fall back to the first listed type, not editable, NoUnits and 0
                // bits; states rows 1/Off and 2/On become "1=Off, 2=On".
                addRow(v, r.IsTypeNull() ? objectTypes[0] : r.Type, r.IsNameNull() ? "" : r.Name, r.IsDescriptionNull() ? "" : r.Description,
                    !r.IsEditableNull() && r.Editable != 0, r.IsSIunitNull() ? NoUnits : r.SIunit, r.IsBitNoNull() ? 0 : r.BitNo,
                    r.IsBitsNull() ? 0 : r.Bits, states);
            }
        }

        private Variable variable(int uid)
        {
            foreach (Variable v in registers)
                if (v.UID == uid)
                    return v;
            return null;
        }

        private static string unitName(int id)
        {
            // Reverse lookup: the position of the id in BACnetUnitId indexes the name table; an
            // unknown id gives the blank choice.
            int i = Array.IndexOf(BACnet.Name.BACnetUnitId, (ushort)id);
            return i < 0 ? "" : BACnet.Name.BACNET_ENGINEERING_UNITS[i];
        }

        private void addRow(Variable v, int type, string name, string descr, bool editable, int unit, int bitNo, int bits, string states)
        {
            int n = grid.Rows.Add(v == null ? "" : v.Name, BACnet.Name.BACNET_OBJECT_TYPE[type], v == null ? "" : v.Index.ToString(),
                name, descr, editable, unitName(unit), bitNo.ToString(), bits.ToString(), states);
            // Under Mono a row's list cells come without the column's choices.
            foreach (DataGridViewCell c in grid.Rows[n].Cells)
                if (c is DataGridViewComboBoxCell && ((DataGridViewComboBoxCell)c).Items.Count == 0)
                    foreach (object o in ((DataGridViewComboBoxColumn)grid.Columns[c.ColumnIndex]).Items)
                        ((DataGridViewComboBoxCell)c).Items.Add(o);
        }

        /// <summary>
        /// Adds an object showing the variable: a binary value for a digital variable, else an
        /// analog value, named after it.
        /// </summary>
        public void AddObject(Variable v)
        {
            // Type 5 for digital variables, otherwise 2; both appear in objectTypes, so the cell
            // holds one of the column's choices.
            addRow(v, v.SType == SubType.Digital ? 5 : 2, v.Name, v.Description, false, NoUnits, 0, 0, "");
        }

        private void InitializeComponent()
        {
            grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            DataGridViewComboBoxColumn vars = new DataGridViewComboBoxColumn();
            foreach (Variable v in registers)
                vars.Items.Add(v.Name);
            vars.Items.Add("");
            DataGridViewComboBoxColumn types = new DataGridViewComboBoxColumn();
            foreach (int t in objectTypes)
                types.Items.Add(BACnet.Name.BACNET_OBJECT_TYPE[t]);
            DataGridViewComboBoxColumn units = new DataGridViewComboBoxColumn();
            units.Items.AddRange(BACnet.Name.BACNET_ENGINEERING_UNITS);
            units.Items.Add("");
            DataGridViewColumn[] cols = { vars, types, new DataGridViewTextBoxColumn(), new DataGridViewTextBoxColumn(),
                new DataGridViewTextBoxColumn(), new DataGridViewCheckBoxColumn(), units, new DataGridViewTextBoxColumn(),
                new DataGridViewTextBoxColumn(), new DataGridViewTextBoxColumn() };
            string[] headers = { "Variable", "Object type", "Instance", "Name", "Description", "Editable", "SI unit",
                "Bit (binary)", "Bits (bitstring)", "States (multi-state), e.g. 1=Off, 2=On" };
            for (int i = 0; i < cols.Length; i++)
            {
                cols[i].HeaderText = headers[i];
                grid.Columns.Add(cols[i]);
            }
            grid.Columns[0].Width = grid.Columns[1].Width = grid.Columns[6].Width = 130;
            grid.Columns[2].ReadOnly = true;
            grid.Columns[9].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            grid.CellValueChanged += grid_CellValueChanged;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 34;
            string[] texts = { "OK", "Cancel", "Add", "Remove", "Export to txt", "Export to XML" };
            EventHandler[] actions = { delegate { DialogLayout.Accept(this, WriteFiles); }, delegate { Close(); }, add_Click, remove_Click, exportTxt_Click, exportXml_Click };
            for (int i = 0; i < texts.Length; i++)
            {
                Button b = new Button();
                b.Text = texts[i];
                b.Width = 100;
                b.Click += actions[i];
                buttons.Controls.Add(b);
            }
            Controls.Add(grid);
            Controls.Add(buttons);
            Text = "BACnet Objects Editor";
            ClientSize = new Size(1100, 420);
            StartPosition = FormStartPosition.CenterParent;
        }

        // A chosen variable gives the object its instance and, while it has none, its name.
        private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Only edits to the Variable column matter; the header row has index -1.
            if (e.RowIndex < 0 || e.ColumnIndex != 0)
                return;
            DataGridViewRow row = grid.Rows[e.RowIndex];
            // Checks every variable, so if two share the chosen name the later one sets the
            // instance.
            foreach (Variable v in registers)
                if (v.Name == (string)row.Cells[0].Value)
                {
                    row.Cells[2].Value = v.Index.ToString();
                    if (Convert.ToString(row.Cells[3].Value) == "")
                        row.Cells[3].Value = v.Name;
                    if (Convert.ToString(row.Cells[4].Value) == "")
                        row.Cells[4].Value = v.Description;
                }
        }

        // the first variable that has no object yet
        private void add_Click(object sender, EventArgs e)
        {
            foreach (Variable v in registers)
            {
                bool used = false;
                // An object counts as used only by variable name.
                foreach (DataGridViewRow r in grid.Rows)
                    used |= v.Name == (string)r.Cells[0].Value;
                if (!used)
                {
                    AddObject(v);
                    return;
                }
            }
            MessageBox.Show(this, "Every variable has its object.", "BACnet Objects Editor", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void remove_Click(object sender, EventArgs e)
        {
            if (grid.CurrentRow != null)
                grid.Rows.Remove(grid.CurrentRow);
        }

        private static int number(object o)
        {
            int n;
            // Blank or non-numeric cells become 0.
            return int.TryParse(Convert.ToString(o), out n) ? n : 0;
        }

        /// <summary>
        /// Writes the objects into BACnetConf.xml and bacnetconf.bin. Objects without a
        /// variable are left out: the device can only show a variable.
        /// </summary>
        public void WriteFiles()
        {
            // Commits a cell still being edited so its value is read below.
            grid.EndEdit();
            // The set is rebuilt from scratch, so rows removed from the grid disappear from the
            // file.
            conf.Clear();
            foreach (DataGridViewRow gr in grid.Rows)
            {
                Variable v = null;
                // The last variable with the row's name wins.
                foreach (Variable x in registers)
                    if (x.Name == (string)gr.Cells[0].Value)
                        v = x;
                if (v == null)
                    continue;
                BACnetConf.VariableRow r = conf.Variable.NewVariableRow();
                r.UID = v.UID;
                r.Address = v.Index;
                int type = Array.IndexOf(BACnet.Name.BACNET_OBJECT_TYPE, Convert.ToString(gr.Cells[1].Value));
                // A type name not in the table falls back to the first listed type.
                r.Type = type < 0 ? objectTypes[0] : type;
                r.Name = Convert.ToString(gr.Cells[3].Value);
                r.Description = Convert.ToString(gr.Cells[4].Value);
                // An untouched check box cell holds no bool and counts as not editable.
                r.Editable = gr.Cells[5].Value is bool && (bool)gr.Cells[5].Value ? 1 : 0;
                int unit = Array.IndexOf(BACnet.Name.BACNET_ENGINEERING_UNITS, Convert.ToString(gr.Cells[6].Value));
                // The name at position i of the unit names table maps to BACnetUnitId[i].
                r.SIunit = unit < 0 ? NoUnits : BACnet.Name.BACnetUnitId[unit];
                r.BitNo = number(gr.Cells[7].Value);
                r.Bits = number(gr.Cells[8].Value);
                conf.Variable.AddVariableRow(r);
                // "1=Off, 2=On" gives states (1, Off) and (2, On); pieces without exactly one '='
                // or with a non-integer value, such as "x=On", are skipped.
                foreach (string st in Convert.ToString(gr.Cells[9].Value).Split(','))
                {
                    string[] vn = st.Split('=');
                    int value;
                    if (vn.Length != 2 || !int.TryParse(vn[0].Trim(), out value))
                        continue;
                    BACnetConf.MultistateRow m = conf.Multistate.NewMultistateRow();
                    m.Value = value;
                    m.Name = vn[1].Trim();
                    // Links the state to its object, so GetMultistateRows returns it on the next
                    // load.
                    m.SetParentRow(r);
                    conf.Multistate.AddMultistateRow(m);
                }
            }
            conf.WriteXml(folder + "BACnetConf.xml");
            // The binary file is built from the XML just written, so the order matters.
            BACnetVars.WriteVariables(folder + "BACnetConf.xml", folder + "bacnetconf.bin");
        }

        // the HMI menu gives the objects their names on the display
        private CtrlConf hmi()
        {
            // Without CtrlConf.xml the HMI set stays empty.
            CtrlConf c = new CtrlConf();
            if (File.Exists(folder + "CtrlConf.xml"))
                c.ReadXml(folder + "CtrlConf.xml");
            return c;
        }

        private string askFile(string filter, string name)
        {
            SaveFileDialog d = new SaveFileDialog();
            d.Filter = filter;
            d.InitialDirectory = folder;
            d.FileName = name;
            // Cancel gives null, and export then writes nothing.
            string fn = d.ShowDialog(this) == DialogResult.OK ? d.FileName : null;
            d.Dispose();
            return fn;
        }

        private void exportTxt_Click(object sender, EventArgs e)
        {
            export("Text Files(*.txt)|*.txt", "BACnetObjects.txt", fn => File.WriteAllText(fn, Export2.ExportBACnet(conf, hmi(), 0)));
        }

        private void exportXml_Click(object sender, EventArgs e)
        {
            export("XML Files(*.xml)|*.xml", "BACnetObjects.xml", fn => Export2.ExportBACnet2XML(conf, hmi(), 0).WriteXml(fn));
        }

        // writes the objects' files, then the export into a file the user names
        private void export(string filter, string name, Action<string> write)
        {
            try
            {
                // The files are saved before the question, so cancelling still saves them; the
                // exports read conf, which WriteFiles has just refilled.
                WriteFiles();
                string fn = askFile(filter, name);
                if (fn != null)
                    write(fn);
            }
            catch (Exception ex)
            {
                // Errors from saving, choosing or exporting all end here.
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
