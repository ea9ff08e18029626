/*
 * Records edits to a diagram of objects, connections and IO pins as Operation entries in one list,
 * and replays them backward or forward. Recording methods such as Insert, Delete and Rename build
 * an Operation and pass it to addOperation, which drops any redo tail and caps the list length.
 * undoId marks the last applied entry. UndoLastOperation applies the inverse of that entry and
 * steps back; RedoLastOperation steps forward and reapplies. While either one runs, inProgress is
 * set, so recording calls made in the meantime are ignored.
 */
using System;
using System.Collections;
using System.Text;

namespace PrivoMex
{
    public class Undo
    {
        /// <summary>
        /// Kind of recorded action. Convert/Unconvert and ExpandMacro/ColapseMacro are replayed as
        /// mirror pairs, each undoing what the other redoes.
        /// </summary>
        enum OpType
        {
            Insert,
            Delete,
            Convert,
            Unconvert,
            ExpandMacro,
            ColapseMacro,
            Rename
        }

        /// <summary>
        /// Says what Obj holds, which chooses the cast and container call on replay. MacroIOPin is
        /// a pin on a Macro; ObjectIOPin is a pin on a Sizable, whose ParentMacro handles selection
        /// and deletion.
        /// </summary>
        enum ObjType
        {
            Object,
            Connection,
            MacroIOPin,
            ObjectIOPin,
            Variable
        }

        /// <summary>
        /// One recorded action. Parent is the project's own Object type and holds the container; it
        /// is null for Object and Variable renames. Obj is a System.object holding the affected
        /// item, and it can be repointed after a device is rebuilt. Text is used only by renames.
        /// </summary>
        private class Operation
        {
            public OpType OpType;
            public ObjType ObjType;
            public Object Parent;
            public object Obj;
            public String Text;

            public Operation(OpType ot, ObjType objt, Object parent, object o)
            {
                OpType = ot;
                ObjType = objt;
                Parent = parent;
                Obj = o;
            }

            /// <summary>
            /// Used by renames. Text starts as the name before the rename and is swapped with the
            /// current name on every undo or redo.
            /// </summary>
            public Operation(OpType ot, ObjType objt, Macro parent, object o, string text)
            {
                OpType = ot;
                ObjType = objt;
                Parent = parent;
                Obj = o;
                Text = text;
            }

        }

        /// <summary>
        /// History in order, oldest first. Entries after undoId are the ones that can be redone.
        /// </summary>
        ArrayList operationList;
        /// <summary>
        /// Index of the last applied entry: -1 when nothing is left to undo, and Count-1 when
        /// nothing is left to redo.
        /// </summary>
        int undoId;
        int MaxOpCount = 1024;
        /// <summary>
        /// True while an undo or redo is being replayed; while it is set, addOperation does
        /// nothing.
        /// </summary>
        bool inProgress;

        public Undo()
        {
            operationList = new ArrayList();            
            undoId = -1;
            inProgress = false;
        }

        /// <summary>
        /// Empties the history and resets undoId; inProgress is left unchanged.
        /// </summary>
        public void Clear()
        {
            operationList.Clear();
            undoId = -1;
        }

        /// <summary>
        /// Recording after some undos first discards the redo tail. For example, with 5 entries and
        /// undoId 2, RemoveRange(3, 2) drops entries 3 and 4, and the new entry becomes entry 3.
        /// Past MaxOpCount the oldest entry is removed, so undoId ends at Count-1 (1023 with a full
        /// history).
        /// </summary>
        private void addOperation(Operation op)
        {
            // Any recording call made during a replay is dropped here, so a replay can neither add
            // entries nor cut off the redo tail.
            if (!inProgress)
            {
                if (undoId < operationList.Count - 1)
                    operationList.RemoveRange(undoId + 1, operationList.Count - undoId - 1);
                operationList.Add(op);
                if (operationList.Count > MaxOpCount)
                    operationList.RemoveAt(0);
                undoId = operationList.Count - 1;
            }
        }
        
        /// <summary>
        /// These two tests match the guards in UndoLastOperation and RedoLastOperation, so they
        /// tell a caller whether those calls will act.
        /// </summary>
        public bool IsUndo()
        { return operationList.Count > 0 && undoId > -1; }

        public bool IsRedo()
        { return operationList.Count > 0 && undoId < operationList.Count - 1; }

        public void UndoLastOperation()
        {
            if (operationList.Count > 0 && undoId > -1)
            {
                inProgress = true;
                // The post-decrement reads the entry at undoId and then moves back one. A later
                // redo uses a pre-increment and so reads this same entry again.
                Operation op = (Operation)operationList[undoId--];
                switch (op.OpType)
                {
                    // An insert is undone by selecting only the inserted item in its container and
                    // calling that container's Delete. Device, Macro and Project parents are
                    // containers themselves; any other parent, such as a Sizable owning a pin,
                    // defers to its ParentMacro.
                    case OpType.Insert:
                        if (op.Parent.ObjType == ObjectType.Device || op.Parent.ObjType == ObjectType.Macro || op.Parent.ObjType == ObjectType.Project)
                            ((Macro)op.Parent).UnselectAll();
                        else
                            op.Parent.ParentMacro.UnselectAll();                                  

                        switch (op.ObjType)
                        {
                            case ObjType.Connection:
                                ((Macro)op.Parent).SelectedConnection.Add((Link)op.Obj);
                                ((Macro)op.Parent).Delete();                                
                                break;
                            case ObjType.Object:                                
                                ((Macro)op.Parent).SelectedList.Add((Object)op.Obj);
                                ((Macro)op.Parent).Delete(); 
                                break;
                            case ObjType.MacroIOPin:
                                ((Macro)op.Parent).SelectedIOPin = (IOPin)op.Obj;
                                ((Macro)op.Parent).Delete();
                                break;
                            // For a pin on a Sizable, selection and deletion go through the macro
                            // that holds the Sizable.
                            case ObjType.ObjectIOPin:
                                op.Parent.ParentMacro.SelectedIOPin = (IOPin)op.Obj;
                                op.Parent.ParentMacro.Delete();
                                break;
                        }
                        break;
                    // A delete is undone by adding the stored item back to the container recorded
                    // as Parent.
                    case OpType.Delete:
                        switch (op.ObjType)
                        {
                            case ObjType.Connection:
                                Link con = (Link)op.Obj;
                                ((Macro)op.Parent).AddConnection(con);
                                // If any other connection already has this Priority, a new one is
                                // taken from GetPriority. The loop stops at the first clash, so at
                                // most one reassignment happens.
                                foreach (Link c in ((Macro)op.Parent).ConnectionsList)
                                {
                                    if (c != con && c.Priority == con.Priority)
                                    {
                                        con.Priority = ((Macro)op.Parent).GetPriority(con.from, con.to);
                                        break;
                                    }
                                }
                                break;
                            case ObjType.Object:
                                Object o = (Object)op.Obj;
                                // A VarValue goes back into its ParentReg rather than into the
                                // macro's object list.
                                if (o.ObjType == ObjectType.VarValue)
                                {
                                    VarValue vv = (VarValue)o;
                                    vv.ParentReg.AddRegister(vv);
                                }
                                else
                                    ((Macro)op.Parent).AddObject(o, true);

                                // Restored Devices and Variables register their names with Common
                                // again.
                                if (o.ObjType == ObjectType.Device)
                                    Common.AddName(o.Name);
                                else if(o.ObjType == ObjectType.Variable)
                                {
                                    Common.AddName(o.Name);
                                    Variable v = (Variable)o;
                                    // rid keeps the index held before the delete, so that
                                    // MoveRegistersId receives the fresh index first and the old
                                    // one second.
                                    int rid = v.Index;
                                    v.Index = Common.NextRegisterId();
                                    v.UID = Common.NextRegisterUId();
                                    ((Macro)op.Parent).MoveRegistersId(v.Index, rid);

                                    // Calendar registers also get a fresh Rank, and the old rank
                                    // is passed to MoveRegistersRanks in the same order.
                                    if (v.isCalendarReg)
                                    {
                                        rid = v.Rank;
                                        v.Rank = Common.NextRegisterRank();
                                        ((Macro)op.Parent).MoveRegistersRanks(v.Rank, rid);
                                    }

                                    // For trend-log variables the parent is cast to Project, so
                                    // this branch expects the recorded parent to be a Project; any
                                    // other Macro would raise InvalidCastException.
                                    if (v.isTrendLog)
                                        ((Project)op.Parent).IncTrendLogs();
                                }

                                // Registers the names of the item's pins and, for macros and
                                // devices, of everything nested inside them.
                                AddNames(o);
                                break;
                            case ObjType.MacroIOPin:
                                ((Macro)op.Parent).AddIO((IOPin)op.Obj);
                                break;
                            case ObjType.ObjectIOPin:
                                ((Sizable)op.Parent).AddIO((IOPin)op.Obj);
                                break;
                        }
                        break;
                    // Undoing a conversion breaks the device apart again.
                    case OpType.Convert:
                        ((Macro)op.Obj).BreakDevice();                        
                        break;
                    // Undoing a break rebuilds the device. The former device's objects are
                    // selected in the parent, and a new Macro is built with the old name,
                    // description, parent, RealWidth and ObjType.
                    case OpType.Unconvert:
                        Macro dev = (Macro)op.Obj;
                        ((Macro)op.Parent).UnselectAll();
                        foreach (Object o in dev.Objects)
                        {
                            o.SelectOn();
                            ((Macro)op.Parent).SelectedList.Add(o);
                        }
                        Macro newdev = new Macro(dev.Name, dev.Description, (Macro)op.Parent, ((Macro)op.Parent).mainForm);                        
                        newdev.RealWidth = dev.RealWidth;
                        newdev.ObjType = dev.ObjType;
                        op.Obj = newdev;
                        // The rebuilt Macro is a different instance, so every history entry that
                        // pointed at the old one is repointed to it, in both directions. Without
                        // this, later undo or redo steps would act on the old instance. op was
                        // updated on the line above, so the loop no longer matches it.
                        foreach (Operation o10 in operationList)
                        {
                            if (o10.Obj == (object)dev)
                                o10.Obj = newdev;
                        }
                        break;
                    // CollapseMacro is called with true both here and in redo.
                    case OpType.ExpandMacro:
                        ((Macro)op.Obj).CollapseMacro(true);
                        break;
                    case OpType.ColapseMacro:
                        ((Macro)op.Obj).ExpandMacro();
                        break;
                    // Renames swap: the name in Text is applied, and the name it replaced is
                    // stored back into Text. Example: current name B, Text A; undo renames to A
                    // and sets Text to B, and a redo then renames back to B and sets Text to A.
                    case OpType.Rename:
                        switch (op.ObjType)
                        {
                            case ObjType.Object:
                                string oldtext;
                                oldtext = ((Object)op.Obj).Name;
                                ((Object)op.Obj).Rename(op.Text);
                                // The && short-circuit stops the Macro cast from running unless
                                // the object is a Device. An expanded Device also has its tab
                                // caption changed on mainForm.
                                if (((Object)op.Obj).ObjType == ObjectType.Device && ((Macro)op.Obj).isExpanded)
                                    ((Macro)op.Obj).mainForm.tabPage.Text = op.Text;
                                op.Text = oldtext;
                                break;
                            case ObjType.Variable:
                                oldtext = ((Variable)op.Obj).Name;
                                ((Variable)op.Obj).Rename(op.Text);
                                op.Text = oldtext;

                                ((Variable)op.Obj).ParentMacro.mainForm.CtrlUpdate(((Variable)op.Obj).isCalendarReg);
                                ((Variable)op.Obj).ParentMacro.mainForm.BACnetUpdate();
                                break;
                            // For a pin rename, Parent is cast to Project. ChangeIOPinName
                            // receives the pin, its current name and the target name before
                            // SetName renames the pin itself, so the recorded parent must be a
                            // Project.
                            case ObjType.ObjectIOPin:
                                string oldName = ((IOPin)op.Obj).Name;
                                ((Project)op.Parent).ChangeIOPinName((IOPin)op.Obj, ((IOPin)op.Obj).Name, op.Text);
                                ((IOPin)op.Obj).SetName(op.Text);
                                op.Text = oldName;
                                break;
                        }
                        break;
                }
                inProgress = false;
            }
        }

        /// <summary>
        /// Reapplies the entry after undoId; the pre-increment moves undoId onto it first. It does
        /// nothing when no entry lies beyond undoId. Insert and Delete swap roles compared with
        /// UndoLastOperation: redoing an insert adds the item back, and redoing a delete selects it
        /// and deletes it again.
        /// </summary>
        public void RedoLastOperation()
        {
            if (operationList.Count > 0 && undoId < operationList.Count - 1)
            {
                inProgress = true;
                Operation op = (Operation)operationList[++undoId];
                switch (op.OpType)
                {
                    case OpType.Insert:
                        switch (op.ObjType)
                        {
                            case ObjType.Connection:
                                Link con = (Link)op.Obj;
                                ((Macro)op.Parent).AddConnection(con);
                                // This is the same priority-clash check used when undoing a
                                // connection delete.
                                foreach (Link c in ((Macro)op.Parent).ConnectionsList)
                                {
                                    if (c != con && c.Priority == con.Priority)
                                    {                                        
                                        con.Priority = ((Macro)op.Parent).GetPriority(con.from, con.to);
                                        break;
                                    }
                                }
                                break;
                            // This follows the same restore path as undoing a delete, including
                            // fresh register ids, ranks and name registration.
                            case ObjType.Object:
                                Object o = (Object)op.Obj;
                                if (o.ObjType == ObjectType.VarValue)
                                {
                                    VarValue vv = (VarValue)o;
                                    vv.ParentReg.AddRegister(vv);
                                }
                                else
                                    ((Macro)op.Parent).AddObject(o, true);

                                if (o.ObjType == ObjectType.Device)
                                    Common.AddName(o.Name);
                                else if (o.ObjType == ObjectType.Variable)
                                {
                                    Common.AddName(o.Name);
                                    Variable v = (Variable)o;
                                    int rid = v.Index;
                                    v.Index = Common.NextRegisterId();
                                    v.UID = Common.NextRegisterUId();
                                    ((Macro)op.Parent).MoveRegistersId(v.Index, rid);
                                    if (v.isCalendarReg)
                                    {
                                        rid = v.Rank;
                                        v.Rank = Common.NextRegisterRank();
                                        ((Macro)op.Parent).MoveRegistersRanks(v.Rank, rid);
                                    }

                                    if (v.isTrendLog)
                                        ((Project)op.Parent).IncTrendLogs();
                                }
                                AddNames(o);                                
                                break;
                            case ObjType.MacroIOPin:
                                ((Macro)op.Parent).AddIO((IOPin)op.Obj);
                                break;
                            case ObjType.ObjectIOPin:
                                ((Sizable)op.Parent).AddIO((IOPin)op.Obj);
                                break;
                        }
                        break;
                    case OpType.Delete:
                        // The container is chosen the same way as when undoing an insert.
                        if (op.Parent.ObjType == ObjectType.Device || op.Parent.ObjType == ObjectType.Macro || op.Parent.ObjType == ObjectType.Project)
                            ((Macro)op.Parent).UnselectAll();
                        else
                            op.Parent.ParentMacro.UnselectAll();
                        switch (op.ObjType)
                        {
                            case ObjType.Connection:
                                ((Macro)op.Parent).SelectedConnection.Add((Link)op.Obj);
                                ((Macro)op.Parent).Delete();
                                break;
                            case ObjType.Object:
                                ((Macro)op.Parent).SelectedList.Add((Object)op.Obj);
                                ((Macro)op.Parent).Delete();
                                break;
                            case ObjType.MacroIOPin:
                                ((Macro)op.Parent).SelectedIOPin = (IOPin)op.Obj;
                                ((Macro)op.Parent).Delete();
                                break;
                            case ObjType.ObjectIOPin:
                                op.Parent.ParentMacro.SelectedIOPin = (IOPin)op.Obj;
                                op.Parent.ParentMacro.Delete();
                                break;
                        }
                        break;
                    // Redoing a break breaks the device again, and redoing a conversion rebuilds
                    // it.
                    case OpType.Unconvert:
                        ((Macro)op.Obj).BreakDevice();
                        break;
                    case OpType.Convert:                        
                        Macro dev = (Macro)op.Obj;
                        ((Macro)op.Parent).UnselectAll();
                        foreach (Object o in dev.Objects)
                        {
                            o.SelectOn();
                            ((Macro)op.Parent).SelectedList.Add(o);
                        }
                        Macro newdev = new Macro(dev.Name, dev.Description, (Macro)op.Parent, ((Macro)op.Parent).mainForm);                        
                        newdev.RealWidth = dev.RealWidth;
                        newdev.ObjType = dev.ObjType;
                        // Unlike the undo path, op.Obj is not assigned directly. op is itself in
                        // operationList with Obj still equal to dev, so this loop repoints it
                        // along with every other entry.
                        foreach (Operation o10 in operationList)
                        {
                            if (o10.Obj == (object)dev)
                                o10.Obj = newdev;
                        }
                        break;                    
                    // Redo makes the same two calls as undo, with the roles of the two kinds
                    // exchanged.
                    case OpType.ColapseMacro:
                        ((Macro)op.Obj).CollapseMacro(true);
                        break;
                    case OpType.ExpandMacro:
                        ((Macro)op.Obj).ExpandMacro();
                        break;
                    // Rename entries swap the same way as in UndoLastOperation, so after a redo
                    // Text again holds the name that an undo will restore.
                    case OpType.Rename:
                        switch (op.ObjType)
                        {
                            case ObjType.Object:
                                string oldtext;
                                oldtext = ((Object)op.Obj).Name;
                                ((Object)op.Obj).Rename(op.Text);
                                if (((Object)op.Obj).ObjType == ObjectType.Device && ((Macro)op.Obj).isExpanded)
                                    ((Macro)op.Obj).mainForm.tabPage.Text = op.Text;
                                op.Text = oldtext;
                                break;
                            case ObjType.Variable:
                                oldtext = ((Variable)op.Obj).Name;
                                ((Variable)op.Obj).Rename(op.Text);
                                op.Text = oldtext;

                                ((Variable)op.Obj).ParentMacro.mainForm.CtrlUpdate(((Variable)op.Obj).isCalendarReg);
                                ((Variable)op.Obj).ParentMacro.mainForm.BACnetUpdate();
                                break;
                            case ObjType.ObjectIOPin:
                                string oldName = ((IOPin)op.Obj).Name;
                                ((Project)op.Parent).ChangeIOPinName((IOPin)op.Obj, ((IOPin)op.Obj).Name, op.Text);
                                ((IOPin)op.Obj).SetName(op.Text);
                                op.Text = oldName;
                                break;
                        }
                        break;
                }
                inProgress = false;
            }
        }

        /// <summary>
        /// Recursively registers names under obj with Common, skipping empty names and any name for
        /// which Common.CheckName returns true. At the top level only obj's O_list pins are
        /// visited. For each child of a Macro or Device, its I_list and O_list pins are visited,
        /// plus its own name if it is a Device.
        /// </summary>
        private void AddNames(Object obj)
        {
            foreach (IOPin o in obj.O_list)
            {
                if (o.Name != "" && !Common.CheckName(o.Name))
                    Common.AddName(o.Name);
            }

            if (obj.ObjType == ObjectType.Macro || obj.ObjType == ObjectType.Device)
            {
                foreach (Object o in ((Macro)obj).Objects)
                {
                    if (o.ObjType == ObjectType.Device)
                    {
                        if (o.Name != "" && !Common.CheckName(o.Name))
                            Common.AddName(o.Name);
                    }

                    // Both pin lists are walked by one loop through this two-element array.
                    ArrayList[] a = { o.I_list, o.O_list };

                    for (int i = 0; i < 2; i++)
                    {
                        foreach (IOPin p in a[i])
                        {
                            if (p.Name != "" && !Common.CheckName(p.Name))
                                Common.AddName(p.Name);
                        }
                    }

                    // Descends into nested macros and devices; the recursion stops at children of
                    // any other type.
                    if (o.ObjType == ObjectType.Device || o.ObjType == ObjectType.Macro)
                        AddNames((Macro)o);
                }
            }
        }

        /// <summary>
        /// Each recording method builds one Operation with the container as Parent and passes it to
        /// addOperation. The Insert, Delete, Convert2Device and BreakDevice recorders also call
        /// ProjectModify on mainForm; the ExpandMacro, ColapseMacro and Rename recorders do not.
        /// </summary>
        public void Insert(Macro pm, Object obj)
        {
            pm.mainForm.ProjectModify();
            Operation op = new Operation(OpType.Insert, ObjType.Object, (Object)pm, obj);
            addOperation(op);            
        }

        public void Insert(Macro pm, Link con)
        {
            pm.mainForm.ProjectModify();
            Operation op = new Operation(OpType.Insert, ObjType.Connection, (Object)pm, con);
            addOperation(op);
        }

        public void Insert(Macro pm, IOPin iopin)
        {
            pm.mainForm.ProjectModify();
            Operation op = new Operation(OpType.Insert, ObjType.MacroIOPin, (Object)pm, iopin);
            addOperation(op);
        }

        /// <summary>
        /// For a pin added to a Sizable, mainForm is reached through its ParentMacro. The Sizable
        /// itself becomes Parent, which replay either casts back to Sizable or uses for its
        /// ParentMacro.
        /// </summary>
        public void Insert(Sizable o, IOPin iopin)
        {
            o.ParentMacro.mainForm.ProjectModify();
            Operation op = new Operation(OpType.Insert, ObjType.ObjectIOPin, (Object)o, iopin);
            addOperation(op);
        }

        /// <summary>
        /// Object and connection deletes deselect the item as they are recorded; the two pin
        /// overloads do not.
        /// </summary>
        public void Delete(Macro pm, Object obj)
        {
            obj.SelectOff();
            pm.mainForm.ProjectModify();
            Operation op = new Operation(OpType.Delete, ObjType.Object, (Object)pm, obj);
            addOperation(op);
        }

        public void Delete(Macro pm, Link con)
        {
            con.SelectOff();
            pm.mainForm.ProjectModify();
            Operation op = new Operation(OpType.Delete, ObjType.Connection, (Object)pm, con);
            addOperation(op);
        }

        public void Delete(Macro pm, IOPin iopin)
        {
            pm.mainForm.ProjectModify();
            Operation op = new Operation(OpType.Delete, ObjType.MacroIOPin, (Object)pm, iopin);
            addOperation(op);
        }

        public void Delete(Sizable o, IOPin iopin)
        {
            o.ParentMacro.mainForm.ProjectModify();
            Operation op = new Operation(OpType.Delete, ObjType.ObjectIOPin, (Object)o, iopin);
            addOperation(op);
        }

        /// <summary>
        /// Recorded as OpType.Convert: undo calls BreakDevice on dev, and redo rebuilds dev from
        /// its objects.
        /// </summary>
        public void Convert2Device(Macro pm, Macro dev)
        {
            pm.mainForm.ProjectModify();
            Operation op = new Operation(OpType.Convert, ObjType.Object, (Object)pm, dev);
            addOperation(op);        
        }

        public void BreakDevice(Macro pm, Macro dev)
        {
            pm.mainForm.ProjectModify();
            Operation op = new Operation(OpType.Unconvert, ObjType.Object, (Object)pm, dev);
            addOperation(op);
        }

        public void ExpandMacro(Macro pm, Macro dev)
        {
            Operation op = new Operation(OpType.ExpandMacro, ObjType.Object, (Object)pm, dev);
            addOperation(op);
        }

        public void ColapseMacro(Macro pm, Macro dev)
        {
            Operation op = new Operation(OpType.ColapseMacro, ObjType.Object, (Object)pm,dev);
            addOperation(op);
        }

        /// <summary>
        /// Rename recorders take the name held before the rename, not the new one. Parent is null
        /// for object and variable renames, because their replay reads only Obj.
        /// </summary>
        public void Rename(Object obj, string old_text)
        {
            Operation op = new Operation(OpType.Rename, ObjType.Object, null, obj, old_text);
            addOperation(op);
        }

        public void Rename(Variable var, string old_text)
        {
            Operation op = new Operation(OpType.Rename, ObjType.Variable, null, var, old_text);
            addOperation(op);
        }

        /// <summary>
        /// parent is stored as Parent, and replay casts it to Project before calling
        /// ChangeIOPinName.
        /// </summary>
        public void Rename(Macro parent, IOPin iopin, string old_text)
        {
            Operation op = new Operation(OpType.Rename, ObjType.ObjectIOPin, parent, iopin, old_text);
            addOperation(op);
        }
    }
}
