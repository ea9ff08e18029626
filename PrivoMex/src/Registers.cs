/*
 * Draws a block of register cells: an analog block, or a digital block that can grow, shrink and
 * collapse. Each Register cell lives both in Regs and in the block's Controls, except that a
 * collapsed digital block keeps only cell 0 on screen. Every change to the cells follows the same
 * order: edit Regs, call SetScale to lay out all cells and renumber their address labels, update
 * the connections of the cells that moved, then invalidate the macro panel. In test mode a value
 * goes to Test, and a digital block packs its cells into one integer. Serialize and Deserialize
 * carry the Store flag in bit 0x80 of Rank.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;

using System.Xml.Serialization;

namespace PrivoMex
{
public class Registers : Object {

    public delegate void TestUpdate();
    /// <summary>
    /// Init binds this to Colorize, so invoking it recolours the block and all its cells.
    /// </summary>
    public TestUpdate testUpdate;

    // u button kartice registara expand/collapse
    private Button buttonPlus;
    private Button buttonMinus;
    private Label rolledLabel;

    public SubType SType;       // Analog or Digital Registers

    public ArrayList Regs;      // Registers collection

    public bool isMinimalized;

    /// <summary>
    /// Serialize writes this flag into bit 0x80 of the stored Rank, and Deserialize reads it back
    /// from there.
    /// </summary>
    public bool Restore;       // Digital registers only. In Restore mode store default value into EEPROM
    public bool Store;         // iz COM-a na viewerici, da se snimi

    /// <summary>
    /// SetValue passes this as the target index to Test while testing; Deserialize registers it
    /// again with Common.AddRegisterId.
    /// </summary>
    public int Index;           // Digital register index in receiver memory
    public int UID;             // Unique Id

    public bool isCalendarReg;
    /// <summary>
    /// Starts at -1. After Deserialize it holds only the low 7 bits of the stored value, so it is
    /// in 0..127.
    /// </summary>
    public int Rank;

    public SerializedRegisters sregs;

    /// <summary>
    /// Shared by both constructors. It subscribes to label events, so label and panel must already
    /// exist from the base class.
    /// </summary>
    private void Init() {
        sregs = new SerializedRegisters();
        Regs = new ArrayList();
        Restore = false;
        Store = false;

        isCalendarReg = false;
        Rank = -1;

        // Handle the DoubleClick on register panel and register name label
        this.DoubleClick += new EventHandler(Dreg_DoubleClick);
        label.DoubleClick += new EventHandler(Dreg_DoubleClick);

        // In the parameterized constructor Name is set only after Init, so the text is assigned
        // again there.
        label.Text = this.Name;

        panel.BorderStyle = BorderStyle.None;

        rolledLabel = new Label();
        rolledLabel.Text = "<<";
        rolledLabel.AutoSize = true;
        rolledLabel.Cursor = Cursors.Arrow;
        // A single click on the arrow label toggles collapse the same way a double click on the
        // block does.
        rolledLabel.Click += new EventHandler(Dreg_DoubleClick);
        this.Controls.Add(rolledLabel);

        buttonPlus = new Button();
        buttonPlus.Text = "+";
        buttonPlus.Cursor = Cursors.Arrow;
        buttonPlus.Click += new EventHandler(buttonPlus_Click);
        this.Controls.Add(buttonPlus);

        buttonMinus = new Button();
        buttonMinus.Text = "-";
        buttonMinus.Cursor = Cursors.Arrow;
        buttonMinus.Click += new EventHandler(buttonMinus_Click);
        this.Controls.Add(buttonMinus);

        testUpdate = new TestUpdate(Colorize);
    }

    /// <summary>
    /// Sets no SType, Index or UID and creates no cells; Deserialize fills these in.
    /// </summary>
    public Registers() {
        Init();
    }

    public Registers(SubType st, Macro pm, float s): base(ObjectType.Registers, pm, s) {
        SType = st;

        Init();

        // Only digital blocks can grow or collapse, so an analog block hides the plus, minus and
        // arrow controls.
        if (SType == SubType.Analog) {
            this.Name = Common.NextName("AR");
            this.Description = "Analog variable";
            buttonPlus.Visible = false;
            buttonMinus.Visible = false;
            rolledLabel.Visible = false;
        }
        else {
            this.Name = Common.NextName("DR");
            this.Description = "Digital variable";
        }

        label.Text = this.Name;

        Mem = 32;

        // Every new block starts with exactly one cell. Index and UID are assigned only after this
        // call.
        AddRegister();

        Index = Common.NextRegisterId();
        UID = Common.NextRegisterUId();

        SetScale(scale);
        Colorize();
    }

    public override void CopyInstance(ref Object obj) {
        base.CopyInstance(ref obj);

        Registers r = (Registers) obj;
        // A fresh SerializedRegisters, so the copy never writes into the source's serialization
        // buffer.
        r.sregs = new SerializedRegisters();
        r.SType = SType;
        r.isMinimalized = isMinimalized;
        r.Restore = Restore;
        r.Store = Store;
        r.isCalendarReg = isCalendarReg;
        r.Rank = Rank;
        r.Mem = Mem;
        r.UID = UID;

        if (r.SType == SubType.Analog) {
            r.buttonPlus.Visible = false;
            r.buttonMinus.Visible = false;
            r.rolledLabel.Visible = false;
        }

        // Each cell is cloned through Register.CopyInstance into a new Register, which is attached
        // to the copy as ParentReg, list entry and child control.
        for (int i = 0; i < Regs.Count; i++) {
            Register r1 = (Register) Regs[i];
            Object o = new Register();
            r1.CopyInstance(ref o);
            Register r2 = (Register) o;
            r2.ParentReg = r;
            r.Regs.Add(r2);
            r.Controls.Add(r2);
        }

        r.SetScale(scale);
    }

    /// <summary>
    /// Returns the name to Common after the base removal; this is the counterpart of Common.AddName
    /// in Deserialize.
    /// </summary>
    public override void Remove() {
        base.Remove();
        Common.RemoveName(this.Name);
    }

    // Add new Register in Registers array
    private void AddRegister() {
        // The new cell goes to the end of Regs. In the digital layout that is the leftmost slot,
        // so every existing cell shifts one width right, and so all cells update their
        // connections.
        Register r = new Register(SType, this, ParentMacro, scale);
        Regs.Add(r);
        this.Controls.Add(r);
        r.Colorize();

        SetScale(scale);

        foreach (Register r1 in Regs)
            r1.UpdateConnections();

        ParentMacro.panel.Invalidate();
    }

    public void AddRegister(Register r) {
        Regs.Add(r);
        this.Controls.Add(r);

        // labelAddr still holds the index that SetScale gave the cell earlier. Each MoveRight
        // lowers its index by one until it is back there. Example: three cells, r had address 1
        // and is appended at index 3, so two moves bring it to 1. Parse throws if the label text
        // is not an integer.
        int p = Int32.Parse(r.labelAddr.Text);
        while (p < Regs.IndexOf(r))
            MoveRight(r);

        SetScale(scale);
        r.Colorize();

        // update connections
        foreach (Register r1 in Regs)
            r1.UpdateConnections();

        ParentMacro.panel.Invalidate();
    }

    /// <summary>
    /// The block always keeps at least one cell. If r is not in Regs, IndexOf gives -1, nothing is
    /// removed and no connection is updated.
    /// </summary>
    public void RemoveRegister(Register r) {
        // never delete the last register
        if (Regs.Count > 1) {
            int i = Regs.IndexOf(r);

            Regs.Remove(r);
            this.Controls.Remove(r);

            SetScale(scale);
            // In the digital layout only the cells before i move, each shifting one width toward
            // the buttons. The cells after i keep their x, because Count and their index both drop
            // by one.
            for (int j = 0; j < i; j++)
                ((Register) Regs[j]).UpdateConnections();

            ParentMacro.panel.Invalidate();
        }
    }

    public override void SetScale(float s) {
        // Set the width first ... it depends on number of registers in array
        if (isMinimalized) {
            // A collapsed block is one cell wide. The extra 24 units leave room for the plus and
            // minus buttons.
            this.Width = (int) ((24 + Configuration.RegisterWidth) * s);
        }
        else {
            this.Width = (int) ((24 + Math.Max(GetRealWidth(), Configuration.RegisterWidth)) * s);
        }
        this.Height = (int) (GetRealHeight() * s);

        panel.Width = label.Width = this.Width;
        panel.Height = label.Height = (int) (15 * s + 0.5);

        // Rounded to the nearest point and kept at 1 or more. Example: s = 0.5 gives (int)(4.5 +
        // 0.5) = 5, and s = 0.05 gives 0, which is clamped to 1.
        int fs = (int) (9 * s + 0.5);
        if (fs < 1) fs = 1;

        label.Font = new Font("Microsoft Sans Serif", fs, FontStyle.Bold);

        if (SType == SubType.Digital) {
            buttonPlus.Location = new Point((int) (3 * s), (int) (17 * s));
            buttonMinus.Location = new Point((int) (3 * s), (int) (32 * s));

            buttonPlus.Width = buttonPlus.Height = buttonMinus.Width = buttonMinus.Height = (int) (15 * s);
        }

        if (SType == SubType.Digital) {
            // ScaledBoldFont is indexed by the point size, so it must have an entry for fs.
            rolledLabel.Font = Common.ScaledBoldFont[fs];
            rolledLabel.Location = new Point((int) (1 * s), (int) (48 * s));
        }

        // When collapsed, every cell gets the same position. Only cell 0 is actually shown,
        // because Dreg_DoubleClick took the other cells out of Controls.
        if (isMinimalized) {
            foreach (Register r in Regs) {
                r.SetScale(s);
                if (SType == SubType.Digital) {
                    r.RePosition(buttonPlus.Width + (int) (5 * s), label.Height);
                }
                else {
                    r.RePosition((int) (3 * s), label.Height);
                }

                // Address labels always follow the list order. AddRegister(Register) later relies
                // on this text.
                r.labelAddr.Text = Regs.IndexOf(r).ToString();
            }
        }
        else {
            foreach (Register r in Regs) {
                r.SetScale(s);
                int i = Regs.IndexOf(r);

                // desno kolko je preostali broj registara * sirina, pa dodati plus
                if (SType == SubType.Digital) {
                    // Digital cells are placed in reverse: index 0 is rightmost and the last index
                    // sits next to the buttons. Example: with 3 cells, cell 0 is at
                    // buttonPlus.Width + (5 + 2 * RegisterWidth) * s.
                    r.RePosition(buttonPlus.Width + (int) ((5 + (Regs.Count - i - 1) * Configuration.RegisterWidth) * s), label.Height);
                }
                else {
                    // Analog cells run left to right in list order, one cell width apart.
                    r.RePosition((int) (3 * s) + i * r.Width, label.Height);
                }

                r.labelAddr.Text = i.ToString();
            }
        }

        base.SetScale(s);
    }

    public override void Colorize() {
        if (SType == SubType.Analog) {
            label.BackColor = Configuration.AnalogTitleBeldColor;
            label.ForeColor = Configuration.AnalogTitleFontColor;
            panel.BackColor = Configuration.AnalogColor;
        }
        else {
            label.BackColor = Configuration.DigitalTitleBeldColor;
            label.ForeColor = Configuration.DigitalTitleFontColor;
            panel.BackColor = Configuration.DigitalColor;
        }

        // Selection colour takes priority over calendar colour.
        if (isSelected) {
            this.BackColor = Configuration.ObjSelColor;
        }
        else {
            if (isCalendarReg)
                this.BackColor = Configuration.CalendarColor;
            else
                this.BackColor = Configuration.PanelColor;
        }

        // Covers calls made before Init has created the list.
        if (Regs != null)
        foreach (Register r in Regs) {
            r.Colorize();
        }

        base.Colorize();
    }

    /// <summary>
    /// One RegisterWidth per cell. Example: 3 cells give 3 * RegisterWidth, before the 24-unit
    /// margin and the scale are applied in SetScale.
    /// </summary>
    public override int GetRealWidth() {
        return Configuration.RegisterWidth * Regs.Count;
    }

    public override int GetRealHeight() {
        return 48 + Configuration.SizeOfRegPin.Y;
    }

    private void buttonPlus_Click(object sender, EventArgs e) {
        // Cells cannot be added during a test, and this button stops at 32, which keeps the bit
        // shifts in SetValue within 0..31. The undo entry is taken after the cell has been added,
        // so it refers to the new last cell.
        if (Regs.Count < 32 && !Configuration.InTest) {
            AddRegister();
            ParentMacro.mainForm.undo.Insert(ParentMacro, (Register) Regs[Regs.Count - 1]);
        }
    }

    /// <summary>
    /// Removes the last cell, which is the leftmost in the digital layout. Each of its connections
    /// is recorded for undo and deleted before the cell itself.
    /// </summary>
    private void buttonMinus_Click(object sender, EventArgs e) {
        if (Regs.Count > 0 && !Configuration.InTest) {
            Register r = (Register) Regs[Regs.Count - 1];

            // find all the connections to this register
            IOPin I = (IOPin) r.I_list[0];
            // Only the first connection on the input pin is handled, and then the pin's list is
            // cleared.
            if (I.ConnectionList.Count > 0) {
                Connection c = (Connection) I.ConnectionList[0];
                c.ParentMacro.mainForm.undo.Delete(c.ParentMacro, c);
                c.Delete();
                c.ParentMacro.ConnectionsList.Remove(c);
                I.ConnectionList.Clear();
            }

            // The output connections are copied first, because the loop clears I.ConnectionList;
            // enumerating that list directly while clearing it would throw.
            ArrayList RegConn = new ArrayList();

            I = (IOPin) r.O_list[0];
            foreach (Connection c in I.ConnectionList)
                RegConn.Add(c);

            foreach (Connection c in RegConn) {
                c.ParentMacro.mainForm.undo.Delete(c.ParentMacro, c);
                c.Delete();
                c.ParentMacro.ConnectionsList.Remove(c);
                I.ConnectionList.Clear();
            }

            ParentMacro.mainForm.undo.Delete(ParentMacro, r);
            r.Remove();
        }
    }

    /// <summary>
    /// Lowers the cell's index by one, which moves it one slot right in the digital layout. Returns
    /// false at index 0. Only the two swapped cells change place. Example: i = 2 updates the cells
    /// now at 1 and 2.
    /// </summary>
    public bool MoveRight(Register r) {
        int i = Regs.IndexOf(r);

        if (i > 0) {
            Regs.Remove(r);
            Regs.Insert(i - 1, r);

            SetScale(scale);
            for (int j = i - 1; j < i + 1; j++)
                ((Register) Regs[j]).UpdateConnections();

            ParentMacro.panel.Invalidate();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Raises the cell's index by one, which moves it one slot left in the digital layout. Returns
    /// false at the last index and updates the two swapped cells.
    /// </summary>
    public bool MoveLeft(Register r) {
        int i = Regs.IndexOf(r);

        if (i < Regs.Count - 1) {
            Regs.Remove(r);
            Regs.Insert(i + 1, r);

            SetScale(scale);
            for (int j = i; j < i + 2; j++)
                ((Register) Regs[j]).UpdateConnections();

            ParentMacro.panel.Invalidate();
            return true;
        }
        return false;
    }

    // Handle double click on the register panel or on the register name label
    protected void Dreg_DoubleClick(object sender, EventArgs e) {
        // Cells after index 0 stay in Regs while collapsed; only their controls are removed and
        // later added back. Every cell then moves, so all connections are refreshed.
        if (SType == SubType.Digital) {
            if (Regs.Count > 0)
                ((Register) Regs[0]).BringToFront();

            isMinimalized = !isMinimalized;

            if (isMinimalized) {
                rolledLabel.Text = ">>";

                foreach (Register r in Regs) {
                    if (Regs.IndexOf(r) > 0) {
                        this.Controls.Remove(r);
                    }
                }
            }
            else {
                rolledLabel.Text = "<<";

                foreach (Register r in Regs) {
                    if (Regs.IndexOf(r) > 0) {
                        this.Controls.Add(r);
                    }
                }
            }

            SetScale(scale);
            foreach (Register r in Regs) {
                r.UpdateConnections();
            }

            ParentMacro.panel.Invalidate();
            this.BringToFront();
        }
    }

    /// <summary>
    /// While testing, the value goes to CurVal and then to Test under the parent block's Index. A
    /// digital block sends one integer in which bit i is cell i. Example: cells 1, 0, 1 with cell 1
    /// set to 1 give 1 | 2 | 4 = 7. Outside a test, the value becomes the default and the block is
    /// recoloured.
    /// </summary>
    public void SetValue(Register r, int val) {
        if (Configuration.InTest) {
            r.CurVal = val;

            if (r.SType == SubType.Analog)
                Test.SetValue(r.ParentReg.Index, val);
            else {
                Registers pr = r.ParentReg;
                int d = 0;
                int i = 0;
                foreach (Register reg in pr.Regs) {
                    if (reg == r) {
                        d |= (val << i++);
                    }
                    else {
                        d |= (reg.CurVal  << i++);
                    }
                }
                Test.SetValue(pr.Index, d);
            }
        }
        else {
            r.DefVal = val;
            Colorize();
        }
    }

    /// <summary>
    /// Reads the same field that SetValue writes in the current mode.
    /// </summary>
    public int GetValue(Register r) {
        if (Configuration.InTest)
            return r.CurVal;
        else
            return r.DefVal;
    }

    public override void UnmarkAll() {
        foreach (Register r in Regs)
            r.UnmarkAll();
    }

    public override void Serialize() {
        // The base call runs first, so sobj is current before it is copied into sregs.
        base.Serialize();

        sregs.sobj = sobj;
        sregs.ObjType = sobj.ObjType;
        sregs.Restore = Restore;
        sregs.SType = SType;
        sregs.isMinimalized = isMinimalized;
        sregs.Index = Index;
        sregs.UID = UID;
        sregs.isCalendarReg = isCalendarReg;
        sregs.Rank = Rank;

        // store there and pin rank into highest bit (0x80) of Rank value
        if (Store) sregs.Rank = (Rank == -1 ? 0 : Rank) | 0x80;

        sregs.Regs = new ArrayList();
        foreach (Register r in Regs) {
            // Each cell fills its own sreg, which is then collected in list order.
            r.Serialize();
            sregs.Regs.Add(r.sreg);
        }
    }

    /// <summary>
    /// Name, Index and UID are registered again with Common, so allocations made later do not reuse
    /// them.
    /// </summary>
    public void Deserialize(SerializedRegisters sr, Macro pm) {
        base.Deserialize(sr.sobj, pm);

        Common.AddName(this.Name);

        SType = sr.SType;
        Restore = sr.Restore;
        isMinimalized = sr.isMinimalized;
        if (isMinimalized) rolledLabel.Text = ">>";
        Index = sr.Index;
        UID = sr.UID;
        Common.AddRegisterId(Index);
        Common.AddRegisterUId(UID);
        isCalendarReg = sr.isCalendarReg;

        // get store and pin rank out of highest bit (0x80) of Rank value
        Store = false;

        // accept older macro versions
        if (sr.Rank == -1) sr.Rank = 0;

        // Example: a stored 0x85 gives Store = true and Rank = 5.
        if ((sr.Rank & 0x80) != 0) Store = true;
        Rank = sr.Rank & 0x7f;

        if (isCalendarReg) {
            Common.AddRegisterRank(Rank);
        }

        if (SType == SubType.Analog) {
            buttonPlus.Visible = false;
            buttonMinus.Visible = false;
            rolledLabel.Visible = false;
        }

        foreach (SerializedRegister sreg in sr.Regs) {
            Register r = new Register();
            r.Deserialize(sreg, this, pm);
            Regs.Add(r);

            // In a collapsed block only cell 0 becomes a child control, the same state
            // Dreg_DoubleClick leaves. This method does not call SetScale.
            if (Regs.IndexOf(r) == 0 || !isMinimalized)
                this.Controls.Add(r);
        }
    }
}

}
