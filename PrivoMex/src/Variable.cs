/*
 * Models a register variable placed on a macro's diagram. An analog variable holds one VarValue; a
 * digital one holds a list of VarValues, one bit each, that the + button grows to at most 32. Regs
 * is kept so that each VarValue's Index matches its list position, and UpdateConnections is called
 * on values whose drawn slot may have moved. Mouse input goes through SelectedValue,
 * ButtonSelected and ButtonClick, which test the same rectangles that Paint draws. SetValue and
 * GetValue use CurVal in test mode and DefVal otherwise, and Serialize and Deserialize move state
 * through a SerializedRegisters record, packing Store into bit 7 of Rank.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;



namespace PrivoMex
{
    public class Variable: Object
    {
        public SubType SType;
        /// <summary>
        /// VarValue list in which position i holds the value whose Index is i; for digital
        /// variables Index 0 is the lowest bit and is drawn rightmost.
        /// </summary>
        public ArrayList Regs;
        /// <summary>
        /// When set, only Regs[0] is drawn and hit-tested, in a single column.
        /// </summary>
        public bool isMinimalized;
        public bool Restore;
        public bool Store;
        /// <summary>
        /// Register id taken from Common.NextRegisterId; in test mode it is also the address passed
        /// to Test.SetValue.
        /// </summary>
        public int Index;
        public int UID;
        public bool isCalendarReg;
        public bool isTrendLog;
        /// <summary>
        /// -1 means no rank; Serialize and Deserialize map it to 0 with Store carried in bit 7.
        /// </summary>
        public int Rank;
        public Int32 CurVal;
        public SerializedRegisters sregs;
        /// <summary>
        /// Shared by both constructors. The parameterless one runs only this, leaving Index, UID,
        /// Name and SType for Deserialize or CopyInstance to set.
        /// </summary>
        private void Init()
        {
            sregs = new SerializedRegisters();
            Regs = new ArrayList();
            Restore = false;
            Store = false;
            isCalendarReg = false;
            isTrendLog = false;
            Rank = -1;
        }
        public Variable()
        {
            Init();
        }

        public Variable(SubType st, Macro pm)
            : base(ObjectType.Variable, pm)
        {
            // On -1 the constructor returns at once, before Init, so Regs and sregs stay null and
            // no name is assigned.
            Index = Common.NextRegisterId();
            if (Index == -1) return;
            SType = st;
            Init();
            if (SType == SubType.Analog)
            {
                this.Name = Common.NextName("AR");
                this.Description = "Analog variable";
            }
            else
            {
                this.Name = Common.NextName("DR");
                this.Description = "Digital variable";
            }
            this.Mem = 32;
            // A new variable starts with exactly one value, at Index 0.
            AddRegister();
            
                UID = Common.NextRegisterUId();
            
           
        }

        public override void CopyInstance(ref Object obj)
        {
            Object no;
            VarValue r;
            VarValue vr;
            // Base fields are copied first, and obj must be a Variable whose Regs list already
            // exists. The copy keeps the same Index and UID, gets a fresh sregs, and receives a
            // deep copy of each VarValue re-parented to c.
            base.CopyInstance(ref obj);
            Variable c = (Variable)obj;
            c.sregs = new SerializedRegisters();
            c.SType = SType;
            c.isMinimalized = isMinimalized;
            c.Restore = Restore;
            c.Store = Store;
            c.isCalendarReg = isCalendarReg;
            c.isTrendLog = isTrendLog;
            c.Rank = Rank;
            c.Mem = Mem;
            c.UID = UID;
            c.Index = Index;
            for (int i = 0; i < Regs.Count; i++)
            {
                r = (VarValue)Regs[i];
                no = new VarValue();
                r.CopyInstance(ref no);
                vr = (VarValue)no;
                vr.ParentReg = c;
                c.Regs.Add(vr);
            }
        }
        public override void Remove()
        {
            base.Remove();
            // Unregisters Name from Common, the counterpart of AddName in Deserialize.
            Common.RemoveName(Name);
        }
        
        private void AddRegister()
        {
            // The new value gets Index equal to the old count. Digital slots are placed at
            // Count-Index-1 from the left, so a higher count moves every existing value, and all
            // of them update their connections.
            VarValue vv = new VarValue(SType, Regs.Count, this, ParentMacro);
            Regs.Add(vv);
            foreach (VarValue v in Regs)
                v.UpdateConnections();
        }
        /// <summary>
        /// Inserts r at its own Index, which must lie between 0 and Regs.Count. Values before it
        /// move one slot right and need new connections; values after it get Index+1, which keeps
        /// Count-Index-1 and so their slot. Example: with 3 values and an insert at 1, old 0 moves
        /// from slot 2 to 3, while old 1 and 2 become 2 and 3 in unchanged slots.
        /// </summary>
        public void AddRegister(VarValue r)
        {
            Regs.Insert(r.Index, r);
            int i = 0;
            for (; i < r.Index; i++)
                ((VarValue)Regs[i]).UpdateConnections();
            for (; i < Regs.Count; i++)
                ((VarValue)Regs[i]).Index = i;
            ParentMacro.mainForm.panelMain.Invalidate();
        }
        public void RemoveRegister(VarValue r)
        {
            // A variable keeps at least one value, so the call does nothing when only one remains.
            // Otherwise it mirrors the insert: lower-index values move one slot left and are
            // updated, and higher ones are renumbered in place.
            if (Regs.Count > 1)
            {
                int id = Regs.IndexOf(r);
                Regs.Remove(r);
                int i = 0;
                for (; i < id; i++)
                    ((VarValue)Regs[i]).UpdateConnections();
                for (; i < Regs.Count; i++)
                    ((VarValue)Regs[i]).Index = i;
            }
        }
        
        public override void SelectOn()
        {
            foreach (VarValue va in Regs)
                va.isSelected = true;
            base.SelectOn();
        }

        public override void SelectOff()
        {
            foreach (VarValue va in Regs)
                va.isSelected = false;
            base.SelectOff();
        }
        public override int Width
        {
            get
            {
                // 23 pixels of frame plus one RegisterWidth column for each shown value; if
                // RegisterWidth were 20, four expanded values would give 103.
                if (isMinimalized)
                    return 23 + Configuration.RegisterWidth;
                return 23 + Configuration.RegisterWidth * Regs.Count;
            }
        }
        public override int Height
        {
            get
            {
                return 48 + Configuration.SizeOfRegPin.Y;
            }
        }
        public VarValue SelectedValue(int x, int y)
        {
            // The top 15 pixels are the title strip and never match. Minimized checks only
            // Regs[0]'s column at offset 19. Analog returns its value from a full-width box.
            // Digital maps Index i to column Count-i-1 after the 19-pixel button margin. Returns
            // null on no hit.
            if (isMinimalized)
            {
                Rectangle r = new Rectangle(RealLocation.X + 19, RealLocation.Y + 15, Configuration.RegisterWidth, 33 + Configuration.SizeOfRegPin.Y);
                if (r.Contains(x, y))
                    return (VarValue)Regs[0];
            }
            else 
            foreach (VarValue va in Regs)
            {
                Rectangle r;
                if (SType == SubType.Analog)
                    r = new Rectangle(RealLocation.X, RealLocation.Y + 15, Width, 33 + Configuration.SizeOfRegPin.Y);
                else
                    r = new Rectangle(RealLocation.X + 19 + Configuration.RegisterWidth *
                        (Regs.Count - va.Index - 1), RealLocation.Y + 15,
                        Configuration.RegisterWidth, 33 + Configuration.SizeOfRegPin.Y);
                if (r.Contains(x, y))
                    return va;
            }
            return null;
        }
        public Point ValueRealLocation(VarValue vv)
        {
            if (SType == SubType.Analog)
                return new Point(RealLocation.X, RealLocation.Y);
            if (isMinimalized)
                    return new Point(RealLocation.X + 19, RealLocation.Y);
            // With 4 values, Index 0 lands at X+19+3*RegisterWidth and Index 3 at X+19, matching
            // the hit test and Paint.
            return new Point(RealLocation.X + 19 + Configuration.RegisterWidth *
                    (Regs.Count - vv.Index - 1), RealLocation.Y);
        }
        public bool ButtonSelected(int x, int y)
        {
            // The three rectangles are the +, - and collapse buttons drawn by Paint; analog
            // variables have none.
            if (SType == SubType.Digital)
            {
                Rectangle r = new Rectangle(RealLocation.X + 2, RealLocation.Y + 15, 15, 15);
                if (r.Contains(x, y)) 
                    return true;
                r = new Rectangle(RealLocation.X + 2, RealLocation.Y + 32, 15, 15);
                if (r.Contains(x, y))
                    return true;
                r = new Rectangle(RealLocation.X + 2, RealLocation.Y + 50, 18, 15);
                if (r.Contains(x, y))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true whenever a button area is hit, even if the limit or test mode blocked any
        /// change.
        /// </summary>
        public bool ButtonClick(int x, int y)
        {
            if (SType == SubType.Digital)
            {
                Rectangle r = new Rectangle(RealLocation.X + 2, RealLocation.Y + 15, 15, 15);
                if (r.Contains(x, y))
                {
                    // 32 matches the bits of the Int32 that GetValue and SetValue pack the values
                    // into.
                    if (Regs.Count < 32 && !Configuration.InTest)
                    {
                        AddRegister();
                        // The undo entry is recorded after the value exists, pointing at the newly
                        // appended last element.
                        ParentMacro.mainForm.undo.Insert(ParentMacro, (Object)Regs[Regs.Count - 1]);
                    }
                    return true;
                }
                r = new Rectangle(RealLocation.X + 2, RealLocation.Y + 32, 15, 15);
                if (r.Contains(x, y))
                {
                    // Removes the highest-index value: its links are deleted first, each recorded
                    // in undo, and then the value's own deletion is recorded.
                    if (Regs.Count > 1 && !Configuration.InTest)
                    {
                        VarValue vv = (VarValue)Regs[Regs.Count - 1];
                        // Only the first link of the input pin is deleted before its list is
                        // cleared.
                        IOPin p = (IOPin)vv.I_list[0];
                        if (p.ConnectionList.Count > 0)
                        {
                            Link l = (Link)p.ConnectionList[0];
                            l.ParentMacro.mainForm.undo.Delete(l.ParentMacro, l);
                            l.Delete();
                            l.ParentMacro.ConnectionsList.Remove(l);
                            p.ConnectionList.Clear();
                        }
                        p = (IOPin)vv.O_list[0];
                        // The output links are copied first, because the loop below clears
                        // p.ConnectionList and would otherwise break the enumeration.
                        ArrayList la = new ArrayList();
                        foreach (Link l in p.ConnectionList)
                            la.Add(l);
                        foreach (Link l in la)
                        {
                            l.ParentMacro.mainForm.undo.Delete(l.ParentMacro, l);
                            l.Delete();
                            l.ParentMacro.ConnectionsList.Remove(l);
                            p.ConnectionList.Clear();
                        }
                        ParentMacro.mainForm.undo.Delete(ParentMacro, vv);
                        vv.Remove();
                    }
                    return true;
                }
                r = new Rectangle(RealLocation.X + 2, RealLocation.Y + 50, 18, 15);
                if (r.Contains(x, y))
                { 
                    Roll();
                    return true;
                }
            }
            return false;
        }
        public void Swap(VarValue v1, VarValue v2)
        {
            // Relies on both Index fields still holding the old positions while the list is
            // rearranged, so the Index exchange has to come after. Example: for [a,b,c] with v1=a
            // and v2=c, the steps give [b,c], [b,c,a], [b,a] and finally [c,b,a].
            Regs.Remove(v1);
            Regs.Insert(v2.Index, v1);
            Regs.Remove(v2);
            Regs.Insert(v1.Index, v2);
            int t = v1.Index;
            v1.Index = v2.Index;
            v2.Index = t;
            v1.UpdateConnections();
            v2.UpdateConnections();
        }
        public void Roll()
        {
            // Collapsing or expanding moves every value's drawn slot, so all connections are
            // refreshed.
            isMinimalized = !isMinimalized;
            foreach (VarValue reg in Regs)
                reg.UpdateConnections();
        }
        public void SetValue(VarValue r, Int32 val)
        {
            // In test mode the value goes to the simulated register; otherwise only the default
            // value changes.
            if (Configuration.InTest)
            {
                r.CurVal = val;
                if (r.SType == SubType.Analog)
                    Test.SetValue(r.ParentReg.Index, val);
                else
                {
                    // Rebuilds the whole word, with list position id giving bit id and the new val
                    // used for r. Example: values [1,0,1] with r at position 1 set to 1 give 1|2|4
                    // = 7. Values other than 0 or 1 would overlap neighbouring bits.
                    Variable v = r.ParentReg;
                    int temp = 0;
                    int id = 0;
                    foreach (VarValue vv in v.Regs)
                    {
                        if (vv == r)
                            temp |= val << id++;
                        else temp |= vv.CurVal << id++;
                    }
                    Test.SetValue(v.Index, temp);
                }
            }
            else
               r.DefVal = val;
        }
        public Int32 GetValue(VarValue r)
        {

            if (Configuration.InTest)
                return r.CurVal;
            return r.DefVal;
        }
        public Int32 GetValue()
        {
            // Packs DefVal only, whatever the test mode, with Regs[i] as bit i; analog returns its
            // single value's DefVal.
            if (SType == SubType.Digital)
            {
                int val = 0;
                int id = 0;
                foreach (VarValue vv in Regs)
                {
                    val |= vv.DefVal << id;
                    id++;
                }
                return val;
            }
            return ((VarValue)Regs[0]).DefVal;
        }
        public override void UnmarkAll()
        {
            foreach (VarValue v in Regs)
                v.UnmarkAll();
        }
        /// <summary>
        /// sregs is refilled on each call, and its Regs list is rebuilt from every value's freshly
        /// serialized sreg.
        /// </summary>
        public override void Serialize()
        {
            base.Serialize();
            // base.Serialize has to run first because it produces the sobj copied here.
            sregs.sobj = sobj;
            sregs.ObjType = sobj.ObjType;
            sregs.Restore = Restore;
            sregs.SType = this.SType;
            sregs.isMinimalized = this.isMinimalized;
            sregs.Index = Index;
            sregs.UID = UID;
            sregs.isCalendarReg = isCalendarReg;
            sregs.isTrendLog = isTrendLog;
            sregs.Rank = Rank;
            if (Store)
                sregs.Rank = (Rank == -1 ? 0 : Rank) | 0x80;
            sregs.Regs = new ArrayList();
            foreach (VarValue vv in Regs)
            {
                vv.Serialize();
                sregs.Regs.Add(vv.sreg);
            }
        }
        public void Deserialize(SerializedRegisters sr, Macro pm, bool create)
        { 
            base.Deserialize(sr.sobj, pm, create);
            // With create set, Name, Index, UID and, for calendar variables, Rank are also
            // recorded with Common.
            if (create) Common.AddName(Name);
            this.SType = sr.SType;
            this.Restore = sr.Restore;
            this.isMinimalized = sr.isMinimalized;
            this.Index = sr.Index;
            this.UID = sr.UID;
            if (create)
            {
                Common.AddRegisterId(Index);
                Common.AddRegisterUId(UID);
            }
            isCalendarReg = sr.isCalendarReg;
            try
            {
                isTrendLog = sr.isTrendLog;
            }
            catch (Exception)
            {
                isTrendLog = false;
            }
            Store = false;
            
            // Unpacks what Serialize packed: 0x85 gives Store true and Rank 5. A stored -1 comes
            // back as Rank 0, and sr.Rank itself is changed to 0.
            if (sr.Rank == -1) sr.Rank = 0;
            if ((sr.Rank & 0x80) != 0)
                Store = true;
            Rank = sr.Rank & 0x7F;
            if (isCalendarReg & create) Common.AddRegisterRank(Rank);
            // Values are appended in stored order to whatever Regs already holds.
            foreach (SerializedRegister v in sr.Regs)
            {
                VarValue vv = new VarValue();
                vv.Deserialize(v, this, pm, create);
                this.Regs.Add(vv);
            }
        }

        public override void Paint(Graphics g)
        {
            // Draws the title strip with Name, then for digital variables the +, - and >>/<<
            // buttons at the rectangles the hit tests use. Button color shows selection first,
            // then calendar, then the default. Each value draws itself from the variable's origin
            // and the count it is given, which is 1 for the minimized Regs[0].
            Pen p = new Pen(Color.Black, 1);
            Font f = new Font("Microsoft Sans Serif", 8, FontStyle.Bold);
            Font f1 = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            SolidBrush bk = new SolidBrush(Color.Black);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
           
            Rectangle rt = new Rectangle(RealLocation.X, RealLocation.Y, Width, 15);
            RectangleF rtf = new RectangleF(RealLocation.X, RealLocation.Y+1, Width, 14);
            if (SType == SubType.Digital)
            {
                g.FillRectangle(new SolidBrush(Configuration.DigitalTitleBeldColor), rt);
                if (isTrendLog)
                    g.DrawString(Name, f, new SolidBrush(Configuration.TrendLogFontColor), rtf, format);
                else
                    g.DrawString(Name, f, new SolidBrush(Configuration.DigitalTitleFontColor), rtf, format);

                SolidBrush x = new SolidBrush(Configuration.DigitalColor);
                if (isSelected) x = new SolidBrush(Configuration.ObjSelColor);
                else if (isCalendarReg) x = new SolidBrush(Configuration.CalendarColor);
                rt = new Rectangle(RealLocation.X + 2, RealLocation.Y + 15, 15, 15);
                g.FillRectangle(x, rt);
                g.DrawRectangle(p, rt);
                g.DrawString("+", f, bk, rt.X + 2, rt.Y);
                rt = new Rectangle(RealLocation.X + 2, RealLocation.Y + 32, 15, 15);
                g.FillRectangle(x, rt);
                g.DrawRectangle(p, rt);
                g.DrawString("-", f, bk, rt.X + 2, rt.Y);

                rt = new Rectangle(RealLocation.X + 2, RealLocation.Y + 50, 18, 15);
                g.FillRectangle(x, rt);
                if (this.isMinimalized)
                    g.DrawString(">>", f, bk, rt.X, rt.Y);
                else
                    g.DrawString("<<", f, bk, rt.X, rt.Y);
            }
            else
            {
                g.FillRectangle(new SolidBrush(Configuration.AnalogTitleBeldColor), rt);
                if (isTrendLog)
                    g.DrawString(Name, f, new SolidBrush(Configuration.TrendLogFontColor), rtf, format);
                else
                    g.DrawString(Name, f, new SolidBrush(Configuration.AnalogTitleFontColor), rtf, format);
            }
            if (isMinimalized)
                ((VarValue)Regs[0]).Paint(g, RealLocation.X, RealLocation.Y, 1);
            else
                foreach (VarValue va in Regs)
                    va.Paint(g, RealLocation.X, RealLocation.Y, Regs.Count);
            // The selection outline is drawn last so it stays on top of the values.
            if (isSelected)
                g.DrawRectangle(p, RealLocation.X, RealLocation.Y, Width, Height);
        }        
    }
}
