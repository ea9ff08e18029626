using System;
using System.Collections;
using System.Drawing;
using PrivoMex.XML;

namespace PrivoMex
{
    /// <summary>
    /// A block that holds other blocks: a device or macro on the diagram, and the project itself.
    /// Collapsed, it is drawn as one block with its pins on the parent's diagram; expanded, its
    /// own objects and connections are shown in a tab, with its pins as expanded pins at the
    /// left and right edges of that view.
    /// </summary>
    public class Macro : Basic
    {
        public MainForm mainForm;
        public ArrayList Objects;
        public ArrayList ConnectionsList;
        public ArrayList SelectedList;
        public ArrayList SelectedConnection;
        public IOPin SelectedIOPin;
        public SerializedMacro smac;
        public int ExpandedRealWidth;
        public int ExpandedRealHeight;
        public int RealWidth;
        public bool isExpanded;
        public Point lastMovePosition;

        private void init(MainForm f)
        {
            mainForm = f;
            Objects = new ArrayList();
            ConnectionsList = new ArrayList();
            SelectedList = new ArrayList();
            SelectedConnection = new ArrayList();
            SelectedIOPin = null;
            smac = new SerializedMacro();
            sobj = smac;
            RealWidth = Configuration.ObjectWidth;
            ExpandedRealWidth = 800 + Configuration.SizeOfExpandedPin.X * 2;
            ExpandedRealHeight = 600;
            lastMovePosition = new Point(100, 100);
        }

        public Macro(MainForm f)
        {
            init(f);
        }

        /// <summary>
        /// With no parent this is an empty, expanded macro (the project). With a parent, the
        /// objects selected in the parent move into a new device, and the connections that cross
        /// the selection's border are routed through new pins of the device.
        /// </summary>
        public Macro(string name, string descr, Macro parent, MainForm f)
            : base(ObjectType.Device, name, descr, parent)
        {
            init(f);
            if (parent == null)
            {
                isExpanded = true;
                return;
            }
            Common.AddName(name);

            ArrayList sel = new ArrayList();
            foreach (Object o in parent.SelectedList)
                if (o.ObjType != ObjectType.Variable && o.ObjType != ObjectType.VarValue)
                    sel.Add(o);
            parent.UnselectAll();
            if (sel.Count == 0)
            {
                RealLocation = parent.lastMovePosition;
                parent.Objects.Add(this);
                mainForm.undo.Insert(parent, this);
                return;
            }

            Rectangle bound = ((Object)sel[0]).ClientRectangle;
            foreach (Object o in sel)
                bound = Rectangle.Union(bound, o.ClientRectangle);
            RealLocation = bound.Location;
            // Inside, the objects keep their layout, moved to a 20 pixel margin below the
            // 60 pixel header of the expanded view.
            Point off = new Point(20 - bound.X, 60 - bound.Y);
            foreach (Object o in sel)
            {
                parent.Objects.Remove(o);
                o.ParentMacro = this;
                o.RealLocation = new Point(o.RealLocation.X + off.X, o.RealLocation.Y + off.Y);
                if (o.ObjType == ObjectType.Macro || o.ObjType == ObjectType.Device)
                    foreach (Link l in ((Macro)o).ConnectionsList)
                        l.ParentMacro = (Macro)o;
                Objects.Add(o);
            }
            ExpandedRealWidth = bound.Width + 40 + Configuration.SizeOfExpandedPin.X * 2;

            Hashtable inputs = new Hashtable();
            Hashtable outputs = new Hashtable();
            ArrayList outerLinks = new ArrayList();
            // The links inside the selection move first, so that the new links to the device's
            // pins take priorities above theirs.
            foreach (Link l in new ArrayList(parent.ConnectionsList))
                if (sel.Contains(l.from.ParentObject) && sel.Contains(l.to.ParentObject))
                {
                    parent.ConnectionsList.Remove(l);
                    l.ParentMacro = this;
                    l.Translate(off.X, off.Y);
                    ConnectionsList.Add(l);
                }
            foreach (Link l in new ArrayList(parent.ConnectionsList))
            {
                bool fromIn = sel.Contains(l.from.ParentObject);
                bool toIn = sel.Contains(l.to.ParentObject);
                if (fromIn || toIn)
                {
                    IOPin outer = fromIn ? l.to : l.from;
                    IOPin inner = fromIn ? l.from : l.to;
                    int prior = l.Priority;
                    l.Delete();
                    parent.ConnectionsList.Remove(l);
                    Hashtable pins = fromIn ? outputs : inputs;
                    IOPin p = (IOPin)pins[fromIn ? inner : outer];
                    bool newPin = p == null;
                    if (newPin)
                    {
                        p = AddIO(inner.IOType, inner.ShortDescr, inner.Description, false);
                        pins[fromIn ? inner : outer] = p;
                    }
                    if (fromIn)
                    {
                        if (newPin)
                            addLink(inner, p, true, GetPriority(inner, p));
                        outerLinks.Add(new Link(p, outer, parent, prior));
                    }
                    else
                    {
                        if (newPin)
                            outerLinks.Add(new Link(outer, p, parent, prior));
                        addLink(p, inner, true, GetPriority(p, inner));
                    }
                }
            }
            ExpandedRealHeight = Math.Max(bound.Height + 120,
                (Configuration.SizeOfExpandedPin.Y + 20) * Math.Max(I_list.Count, O_list.Count) + 60);
            parent.Objects.Add(this);
            UpdateConnections();
            foreach (Link l in outerLinks)
            {
                l.Update();
                parent.ConnectionsList.Add(l);
            }
            mainForm.undo.Convert2Device(parent, this);
        }

        /// <summary>
        /// A macro from a library: its pins come from the row, its body is the row's source.
        /// </summary>
        public Macro(ObjectsLibrary.MacroRow mr, Macro pm)
            : base(mr, ObjectType.Macro, pm)
        {
            init(pm.mainForm);
            foreach (IOPin p in I_list)
                p.isMacroPin = true;
            foreach (IOPin p in O_list)
                p.isMacroPin = true;
            try
            {
                ExpandedRealWidth = mr.width + Configuration.SizeOfExpandedPin.X * 2;
                ExpandedRealHeight = mr.height;
            }
            catch (Exception)
            {
                ExpandedRealWidth = -1;
            }
        }

        // a link made inside this macro, with its border pin seen from the inside
        private Link addLink(IOPin f, IOPin t, bool borderExpanded, int prior)
        {
            IOPin border = I_list.Contains(f) || O_list.Contains(f) ? f : t;
            bool e = border.isExpanded;
            border.isExpanded = borderExpanded;
            Link l = new Link(f, t, this, prior);
            border.isExpanded = e;
            ConnectionsList.Add(l);
            return l;
        }

        public override int Width
        {
            get { return Configuration.SizeOfPin.X * 2 + RealWidth; }
        }

        /// <summary>An empty object of the class for an inner object of type t, a variable apart.</summary>
        private Object newChild(ObjectType t)
        {
            switch (t)
            {
                case ObjectType.And:
                case ObjectType.Or:
                    return new Sizable();
                case ObjectType.Alarm:
                    return new Alarm();
                case ObjectType.Macro:
                case ObjectType.Device:
                    return new Macro(mainForm);
            }
            return new Basic();
        }

        public override void CopyInstance(ref Object obj)
        {
            base.CopyInstance(ref obj);
            Macro m = (Macro)obj;
            m.ExpandedRealWidth = ExpandedRealWidth;
            m.ExpandedRealHeight = ExpandedRealHeight;
            m.RealWidth = RealWidth;
            foreach (Object o in Objects)
            {
                Object ins = newChild(o.ObjType);
                o.CopyInstance(ref ins);
                ins.ParentMacro = m;
                m.Objects.Add(ins);
            }
            // Inner connections are rebuilt by the clipboard, which maps their pins.
            foreach (Link l in ConnectionsList)
                m.ConnectionsList.Add(l);
        }

        protected override int BodyWidth
        {
            get { return RealWidth; }
        }

        protected override Color BodyColor
        {
            get { return ObjType == ObjectType.Device ? Configuration.DeviceColor : Configuration.MacroColor; }
        }

        /// <summary>
        /// Draws the expanded view: the objects, the connections and this macro's pins at the
        /// edges, in coordinates where the inner area starts at 0.
        /// </summary>
        public void PaintContent(Graphics g)
        {
            Pen border = new Pen(Color.DarkGray, 1);
            g.DrawRectangle(border, 0, 0, ExpandedRealWidth - Configuration.SizeOfExpandedPin.X * 2, ExpandedRealHeight);
            foreach (Object o in Objects)
                o.Paint(g);
            foreach (Link l in ConnectionsList)
                l.Paint(g);
            int w = ExpandedRealWidth - Configuration.SizeOfExpandedPin.X * 2 - 1;
            foreach (IOPin p in I_list)
                p.Paint(g, -Configuration.SizeOfExpandedPin.X, 0, w);
            foreach (IOPin p in O_list)
                p.Paint(g, -Configuration.SizeOfExpandedPin.X, 0, w);
        }

        public void UpdateConnections()
        {
            foreach (Link l in ConnectionsList)
                l.Update();
        }

        public void UnselectAll()
        {
            foreach (Object o in SelectedList)
                o.SelectOff();
            foreach (Link l in SelectedConnection)
                l.SelectOff();
            if (SelectedIOPin != null)
                SelectedIOPin.isSelected = false;
            SelectedList.Clear();
            SelectedConnection.Clear();
            SelectedIOPin = null;
        }

        /// <summary>
        /// Shows the properties of what is selected: a pin, one connection, one object or none.
        /// </summary>
        public void SetProperties()
        {
            if (SelectedIOPin != null)
                mainForm.SetProperties(SelectedIOPin, false);
            else if (SelectedList.Count == 1)
                mainForm.SetProperties(SelectedList[0], false);
            else if (SelectedConnection.Count == 1 && SelectedList.Count == 0)
                mainForm.SetProperties(SelectedConnection[0], false);
            else
                mainForm.SetProperties(null, false);
        }

        /// <summary>
        /// Adds an object to this macro. A new object is recorded for undo; one restored by undo
        /// or paste is not.
        /// </summary>
        public void AddObject(Object o, bool restore)
        {
            o.ParentMacro = this;
            Objects.Add(o);
            if (!restore)
                mainForm.undo.Insert(this, o);
            mainForm.ProjectModify();
            mainForm.panelMain.Invalidate();
        }

        /// <summary>
        /// Puts back a connection taken out by Delete, with its pins' names passed on again.
        /// </summary>
        public void AddConnection(Link l)
        {
            l.ParentMacro = this;
            l.GiveNames();
            ConnectionsList.Add(l);
            mainForm.ProjectModify();
            mainForm.panelMain.Invalidate();
        }

        /// <summary>
        /// The next free priority: one above the highest in this macro.
        /// </summary>
        public int GetPriority(IOPin from, IOPin to)
        {
            int max = 0;
            foreach (Link l in ConnectionsList)
                if ((l.from != from || l.to != to) && l.Priority > max)
                    max = l.Priority;
            return max + 1;
        }

        private void deleteLink(Link l)
        {
            mainForm.undo.Delete(l.ParentMacro, l);
            l.Delete();
            l.ParentMacro.ConnectionsList.Remove(l);
        }

        private void deletePinLinks(IOPin p)
        {
            foreach (Link l in new ArrayList(p.ConnectionList))
                deleteLink(l);
        }

        /// <summary>
        /// Deletes what is selected: connections, objects with their connections, register cells,
        /// or a pin of this macro or of a block with a variable number of inputs.
        /// </summary>
        public void Delete()
        {
            foreach (Link l in new ArrayList(SelectedConnection))
                if (ConnectionsList.Contains(l))
                    deleteLink(l);
            SelectedConnection.Clear();

            bool variables = false, calendar = false;
            foreach (Object o in new ArrayList(SelectedList))
            {
                if (o.ObjType == ObjectType.VarValue)
                {
                    VarValue vv = (VarValue)o;
                    if (vv.ParentReg.Regs.Count < 2)
                        continue;
                    deletePinLinks((IOPin)vv.I_list[0]);
                    deletePinLinks((IOPin)vv.O_list[0]);
                    mainForm.undo.Delete(this, vv);
                    vv.Remove();
                    continue;
                }
                if (o.ObjType == ObjectType.Variable)
                {
                    foreach (VarValue vv in ((Variable)o).Regs)
                    {
                        deletePinLinks((IOPin)vv.I_list[0]);
                        deletePinLinks((IOPin)vv.O_list[0]);
                    }
                }
                else
                {
                    foreach (IOPin p in o.I_list)
                        foreach (Link l in new ArrayList(p.ConnectionList))
                            if (ConnectionsList.Contains(l))
                                deleteLink(l);
                    foreach (IOPin p in o.O_list)
                        foreach (Link l in new ArrayList(p.ConnectionList))
                            if (ConnectionsList.Contains(l))
                                deleteLink(l);
                }
                mainForm.undo.Delete(this, o);
                Objects.Remove(o);
                o.Remove();
                if (o.ObjType == ObjectType.Variable)
                {
                    removeVariable((Variable)o);
                    variables = true;
                    calendar |= ((Variable)o).isCalendarReg;
                }
                else if (o.ObjType == ObjectType.Device)
                    Common.RemoveName(o.Name);
            }
            // the HMI menu and the BACnet objects follow the variables left, once
            if (variables)
            {
                mainForm.CtrlUpdate(calendar);
                mainForm.BACnetUpdate();
            }
            SelectedList.Clear();

            if (SelectedIOPin != null)
            {
                IOPin p = SelectedIOPin;
                SelectedIOPin = null;
                p.isSelected = false;
                if (p.ParentObject == this)
                    DeletePin(p);
                else if ((p.ParentObject.ObjType == ObjectType.And || p.ParentObject.ObjType == ObjectType.Or)
                    && p.IOType == IOType.DI && p.ParentObject.I_list.Count > 1)
                {
                    deletePinLinks(p);
                    mainForm.undo.Delete((Sizable)p.ParentObject, p);
                    p.Remove();
                    p.ParentObject.noIO[0]--;
                }
            }
            mainForm.ProjectModify();
            SetProperties();
            mainForm.panelMain.Invalidate();
        }

        /// <summary>Deletes a pin of this macro with its connections.</summary>
        public void DeletePin(IOPin p)
        {
            deletePinLinks(p);
            mainForm.undo.Delete(this, p);
            p.Remove();
            noIO[(int)p.IOType]--;
        }

        /// <summary>Gives back the calendar rank of v; the ranks after it move down by one.</summary>
        public void ReleaseRank(Variable v)
        {
            int last = Common.CountRegisterRank() - 1;
            MoveRegistersRanks(v.Rank, last);
            Common.RemoveRegisterRank(last);
        }

        // A deleted variable gives back its index, keeping the indexes of the others without
        // gaps, and its UID, calendar rank and trend log.
        private void removeVariable(Variable v)
        {
            int last = Common.CountRegisterIds() - 1;
            MoveRegistersId(v.Index, last);
            Common.RemoveRegisterId(last);
            Common.RemoveRegisterUId(v.UID);
            if (v.isCalendarReg)
                ReleaseRank(v);
            if (v.isTrendLog && this is Project)
                ((Project)this).DecTrendLogs();
        }

        /// <summary>
        /// Moves the variable with index from to index to; those in between shift by one.
        /// </summary>
        public void MoveRegistersId(int from, int to)
        {
            if (from == to)
                return;
            Variable moved = null;
            foreach (Object o in Objects)
            {
                if (o.ObjType != ObjectType.Variable)
                    continue;
                Variable v = (Variable)o;
                if (v.Index == from && moved == null)
                    moved = v;
                else if (from < to && v.Index > from && v.Index <= to)
                    v.Index--;
                else if (from > to && v.Index >= to && v.Index < from)
                    v.Index++;
            }
            if (moved != null)
                moved.Index = to;
        }

        /// <summary>
        /// The same as MoveRegistersId for the ranks of calendar variables.
        /// </summary>
        public void MoveRegistersRanks(int from, int to)
        {
            if (from == to)
                return;
            Variable moved = null;
            foreach (Object o in Objects)
            {
                if (o.ObjType != ObjectType.Variable || !((Variable)o).isCalendarReg)
                    continue;
                Variable v = (Variable)o;
                if (v.Rank == from && moved == null)
                    moved = v;
                else if (from < to && v.Rank > from && v.Rank <= to)
                    v.Rank--;
                else if (from > to && v.Rank >= to && v.Rank < from)
                    v.Rank++;
            }
            if (moved != null)
                moved.Rank = to;
        }

        /// <summary>
        /// Adds a pin to this macro: inputs on the left, outputs on the right, numbered after
        /// the others on that side.
        /// </summary>
        public IOPin AddIO(IOType t, string sd, string d, bool undo)
        {
            bool input = t <= IOType.AI;
            ArrayList list = input ? I_list : O_list;
            IOPin p = new IOPin(t, list.Count, input ? PinOrient.Left : PinOrient.Right, sd, d, "", this);
            p.isMacroPin = true;
            p.isExpanded = isExpanded;
            list.Add(p);
            noIO[(int)t]++;
            if (undo)
            {
                mainForm.undo.Insert(this, p);
                mainForm.panelMain.Invalidate();
            }
            return p;
        }

        /// <summary>
        /// Puts back a pin taken out by Delete.
        /// </summary>
        public void AddIO(IOPin iopin)
        {
            iopin.Add();
            noIO[(int)iopin.IOType]++;
            mainForm.ProjectModify();
            mainForm.panelMain.Invalidate();
        }

        /// <summary>
        /// Moves the objects of this device back into its parent and joins each connection
        /// that ran through one of its pins into one connection.
        /// </summary>
        public void BreakDevice()
        {
            Macro parent = ParentMacro;
            if (isExpanded)
                CollapseMacro(true);
            parent.UnselectAll();
            Point off = new Point(RealLocation.X - 20, RealLocation.Y - 60);
            foreach (Object o in Objects)
            {
                o.ParentMacro = parent;
                o.RealLocation = new Point(o.RealLocation.X + off.X, o.RealLocation.Y + off.Y);
                parent.Objects.Add(o);
            }
            foreach (Link l in new ArrayList(ConnectionsList))
            {
                if (l.from.ParentObject == this || l.to.ParentObject == this)
                    continue;
                ConnectionsList.Remove(l);
                l.ParentMacro = parent;
                l.Translate(off.X, off.Y);
                parent.ConnectionsList.Add(l);
            }
            foreach (ArrayList side in new ArrayList[] { I_list, O_list })
                foreach (IOPin p in side)
                {
                    ArrayList inner = new ArrayList();
                    ArrayList outer = new ArrayList();
                    foreach (Link l in p.ConnectionList)
                        (ConnectionsList.Contains(l) ? inner : outer).Add(l);
                    ArrayList sources = side == I_list ? outer : inner;
                    ArrayList targets = side == I_list ? inner : outer;
                    // The old links go first: deleting a link clears its target's name, which
                    // the joined link has to pass on again.
                    foreach (Link l in inner)
                    {
                        l.Delete();
                        ConnectionsList.Remove(l);
                    }
                    foreach (Link l in outer)
                    {
                        l.Delete();
                        parent.ConnectionsList.Remove(l);
                    }
                    foreach (Link t in targets)
                        foreach (Link s in sources)
                            parent.ConnectionsList.Add(new Link(s.from, t.to, parent, t.Priority));
                }
            parent.Objects.Remove(this);
            Common.RemoveName(Name);
            parent.UpdateConnections();
            mainForm.undo.BreakDevice(parent, this);
            mainForm.ProjectModify();
            mainForm.panelMain.Invalidate();
        }

        /// <summary>
        /// Shows this macro's own diagram in a tab of its own.
        /// </summary>
        public void ExpandMacro()
        {
            if (isExpanded)
                return;
            isExpanded = true;
            foreach (IOPin p in I_list)
                p.isExpanded = true;
            foreach (IOPin p in O_list)
                p.isExpanded = true;
            UpdateConnections();
            mainForm.undo.ExpandMacro(ParentMacro, this);
            mainForm.ShowMacro(this);
        }

        /// <summary>
        /// Folds this macro (and any macro expanded inside it) back into one block; closeTab
        /// also removes the tab that showed it.
        /// </summary>
        public void CollapseMacro(bool closeTab)
        {
            if (!isExpanded || ObjType == ObjectType.Project)
                return;
            foreach (Object o in Objects)
                if ((o.ObjType == ObjectType.Macro || o.ObjType == ObjectType.Device) && ((Macro)o).isExpanded)
                    ((Macro)o).CollapseMacro(closeTab);
            UnselectAll();
            isExpanded = false;
            foreach (IOPin p in I_list)
                p.isExpanded = false;
            foreach (IOPin p in O_list)
                p.isExpanded = false;
            UpdateConnections();
            ParentMacro.UpdateConnections();
            mainForm.undo.ColapseMacro(ParentMacro, this);
            if (closeTab)
                mainForm.CloseMacro(this);
        }

        /// <summary>
        /// Writes this macro into a library: its pins become the macro's pins and its diagram
        /// the source of one C function.
        /// </summary>
        public ObjectsLibrary.MacroRow Convert2Macro(ObjectsLibrary lib, int id, Project p)
        {
            ObjectsLibrary.MacroRow mr = lib.Macro.NewMacroRow();
            Id = id;
            mr.id = id;
            mr.label = Name;
            mr.name = Name.Replace(' ', '_');
            mr.description = Description;
            mr.width = ExpandedRealWidth - Configuration.SizeOfExpandedPin.X * 2;
            mr.height = ExpandedRealHeight;
            mr.source = Compiler.ParseProject(mr.name, null, this);
            lib.Macro.AddMacroRow(mr);
            foreach (ArrayList side in new ArrayList[] { I_list, O_list })
                foreach (IOPin pin in side)
                {
                    ObjectsLibrary.MIORow mior = lib.MIO.NewMIORow();
                    mior.type = IOConst.IOTypes[(int)pin.IOType];
                    mior.shortDescription = pin.ShortDescr;
                    mior.description = pin.Description;
                    mior.format = pin.Format.ToString();
                    mior.SetParentRow(mr, lib.Macro.ChildRelations["Macro_MIO"]);
                    lib.MIO.AddMIORow(mior);
                }
            return mr;
        }

        public override void Serialize()
        {
            base.Serialize();
            smac.ExpandedRealWidth = ExpandedRealWidth;
            smac.ExpandedRealHeight = ExpandedRealHeight;
            smac.RealWidth = RealWidth;
            smac.Objects = new ArrayList();
            foreach (Object o in Objects)
            {
                o.Serialize();
                if (o.ObjType == ObjectType.Variable)
                    smac.Objects.Add(((Variable)o).sregs);
                else
                    smac.Objects.Add(o.sobj);
            }
            smac.ConnectionsList = new ArrayList();
            foreach (Link l in ConnectionsList)
                smac.ConnectionsList.Add(l.SerializeConnection());
        }

        /// <summary>
        /// Rebuilds the macro with its objects and then its connections, whose pins the objects
        /// have already made. Macros load collapsed; only the project is shown expanded.
        /// </summary>
        public override void Deserialize(SerializedObject so, Macro pm, bool create)
        {
            smac = (SerializedMacro)so;
            smac.Parent = this;
            base.Deserialize(so, pm, create);
            if (create && ObjType == ObjectType.Device)
                Common.AddName(Name);
            ExpandedRealWidth = smac.ExpandedRealWidth;
            ExpandedRealHeight = smac.ExpandedRealHeight;
            RealWidth = smac.RealWidth;
            isExpanded = ObjType == ObjectType.Project;
            foreach (IOPin p in I_list)
                p.isExpanded = isExpanded;
            foreach (IOPin p in O_list)
                p.isExpanded = isExpanded;
            Objects = new ArrayList();
            ConnectionsList = new ArrayList();
            if (smac.Objects != null)
                foreach (SerializedObject s in smac.Objects)
                {
                    if (s.ObjType == ObjectType.Variable)
                    {
                        Variable v = new Variable();
                        s.Parent = v;
                        v.Deserialize((SerializedRegisters)s, this, create);
                        Objects.Add(v);
                        continue;
                    }
                    Object o = newChild(s.ObjType);
                    s.Parent = o;
                    o.Deserialize(s, this, create);
                    Objects.Add(o);
                }
            if (smac.ConnectionsList != null)
                foreach (SerializedConnection sc in smac.ConnectionsList)
                {
                    Link l = new Link();
                    l.DeserializeConnection(sc, this, create);
                    ConnectionsList.Add(l);
                }
        }
    }
}
