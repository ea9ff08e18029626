/*
 * Copies a selection of diagram objects and their links to the system clipboard and pastes them
 * back into a project or macro. Copy clones each object, gathers the links touching the selection,
 * rebuilds those links between the clones (recursing into macros), and stores the result as a
 * serializable CopyElements under a custom clipboard format. Paste deserializes that data, gives
 * the copies fresh names and ids from Common's pools, drops variables that cannot be placed,
 * centres the group on the parent's last move position, and adds objects and links to the parent
 * with undo entries. The two name lists are reset on each paste and shared by the recursive
 * renaming, so pins that carried the same old name all get the same new name.
 */
using System;

using System.Collections.Generic;

using System.Collections;


using System.Windows.Forms;

using System.Drawing;

using System.Runtime.Serialization.Formatters.Binary;





namespace PrivoMex

{
    public class MCclipboard

    {
        /// <summary>
        /// Supplies the form handed to new macros, and the CtrlUpdate, BACnetUpdate, undo and
        /// panelMain members used after a paste.
        /// </summary>
        MainForm mainForm;

        /// <summary>
        /// These are parallel lists: the pin name found in the pasted data at index k maps to the
        /// new name at index k of ioNewNamesList.
        /// </summary>
        ArrayList ioOldNamesList;
        ArrayList ioNewNamesList;

        public MCclipboard(MainForm mf)
        {
            mainForm = mf;
        }

        /// <summary>
        /// Builds detached clones first, so the stored data refers only to copied objects and
        /// copied links. Clipboard.SetData then stores them under a custom format name.
        /// </summary>
        public void Copy(ArrayList objList)
        {
            ArrayList newObjList = new ArrayList();
            ArrayList newConList = new ArrayList();
            
            copy(objList, ref newObjList, ref newConList);

            CopyElements ce = new CopyElements(newObjList, newConList);
            Clipboard.SetData("Privomex", ce);
        }

        /// <summary>
        /// Fills newObjList with clones and newConList with links rebuilt between those clones.
        /// Object here is the program's diagram type, not System.Object.
        /// </summary>
        void copy(ArrayList objList, ref ArrayList newObjList, ref ArrayList newConList)
        {
            ArrayList tempObjList = new ArrayList();
            ArrayList regList = new ArrayList();

            /// sort objList
            foreach (Object obj in objList)
                if (obj.ObjType != ObjectType.Variable)
                    tempObjList.Add(obj);
                else
                    regList.Add(obj);

            // Appends the variables after the other objects, ordered by ascending Index through
            // repeated minimum selection: each pass picks the smallest Index above the last one
            // taken, so indexes 7, 2, 5 are appended as 2, 5, 7. The selection stops early when no
            // larger Index is found.
            int regCnt = regList.Count;
            int last = -1;
            while (regCnt > 0)
            {
                int min = 10000;
                Variable minreg = null;
                foreach (Variable minreg_iter in regList)
                    if (minreg_iter.Index > last && minreg_iter.Index < min)
                    {
                        minreg = minreg_iter;
                        min = minreg_iter.Index;
                    }
                if (minreg != null)
                {
                    tempObjList.Add(minreg);
                    last = min;
                    regCnt--;
                }
                else
                    regCnt = 0;
            }

            // From here objList is the sorted list, so each clone in newObjList sits at the same
            // position as its original; copyConRec depends on that positional match.
            objList = tempObjList;

            foreach (Object obj in objList)
            {
                Object ins = null;
                // Picks an empty instance of the matching class for CopyInstance to fill: Macro
                // and Device share Macro, and And and Or share Sizable. Types with no case get no
                // clone and are skipped.
                switch (obj.ObjType)
                {
                    case ObjectType.Basic:
                        ins = new Basic();
                        break;
                    case ObjectType.And:
                    case ObjectType.Or:
                        ins = new Sizable();
                        break;
                    case ObjectType.Macro:
                    case ObjectType.Device:
                        ins = new Macro(mainForm);
                        break;
                    case ObjectType.Variable:
                        ins = new Variable();
                        break;
                    case ObjectType.Alarm:
                        ins = new Alarm();
                        break;
                }

                if (ins != null)
                {
                    obj.CopyInstance(ref ins);

                    // Clones start detached from any macro; Paste assigns the parent later.
                    ins.ParentMacro = null;
                    if (ins.ObjType == ObjectType.Variable)
                        foreach (VarValue val in ((Variable)ins).Regs)
                            val.ParentMacro = null;

                    newObjList.Add(ins);
                }
            }

            // Collects each link touching a selected object's pins once. For a variable, the pins
            // belong to each VarValue in Regs rather than to the variable itself.
            foreach (Object obj in objList)
            {
                if (obj.ObjType == ObjectType.Variable)
                {
                    foreach (VarValue val in ((Variable)obj).Regs)
                    {
                        foreach (IOPin from in val.I_list)
                            foreach (Link link in from.ConnectionList)
                                if (!newConList.Contains(link))
                                    newConList.Add(link);
                        foreach (IOPin from in val.O_list)
                            foreach (Link link in from.ConnectionList)
                                if (!newConList.Contains(link))
                                    newConList.Add(link);
                    }
                }
                else
                {
                    // For a macro or device, links in its own ConnectionsList are internal wiring,
                    // rebuilt by the recursion in copyConRec, so only its outer links are
                    // collected here.
                    foreach (IOPin from in obj.I_list)
                        foreach (Link link in from.ConnectionList)
                            if ((obj.ObjType != ObjectType.Macro && obj.ObjType != ObjectType.Device)
                                || !((Macro)obj).ConnectionsList.Contains(link))
                            {
                                if (!newConList.Contains(link))
                                    newConList.Add(link);
                            }
                    foreach (IOPin from in obj.O_list)
                        foreach (Link link in from.ConnectionList)
                            if ((obj.ObjType != ObjectType.Macro && obj.ObjType != ObjectType.Device)
                                || !((Macro)obj).ConnectionsList.Contains(link))
                            {
                                if (!newConList.Contains(link))
                                    newConList.Add(link);
                            }
                }
            }


            // Replaces the collected original links with links rebuilt between the clones.
            newConList = copyConRec(null, objList, null, newObjList, newConList);

        }

        /// <summary>
        /// Rebuilds links between cloned objects. orgObjList and objList match by position, and
        /// each clone pin is found at the same index in the cloned owner's I_list or O_list. Links
        /// whose ends fall outside the copied set are dropped. At top level orgMacro and macro are
        /// null; when recursing they are the original macro and its clone, and link ends on the
        /// macro's own pins map to the clone's pins.
        /// </summary>
        ArrayList copyConRec(Macro orgMacro, ArrayList orgObjList, Macro macro, ArrayList objList, ArrayList conList)
        {
            ArrayList newConList = new ArrayList();

            foreach (Link link in conList)
            {
                Object orgFromParent = link.from.ParentObject;
                Object orgToParent = link.to.ParentObject;
                int fromPos = orgObjList.IndexOf(orgFromParent);
                int toPos = orgObjList.IndexOf(orgToParent);

                IOPin from, to;
                // The source owner is not in the copied list. It may be a VarValue of a copied
                // variable, whose clone is reached through the same Regs index, with its output at
                // pin 0. Otherwise it is accepted only inside a macro, where the source must be
                // one of the macro's input pins.
                if (fromPos < 0)
                {
                    if (orgFromParent.ObjType == ObjectType.VarValue)
                    {
                        Variable orgReg = ((VarValue)orgFromParent).ParentReg;
                        if (!orgObjList.Contains(orgReg))
                            continue;
                        fromPos = orgObjList.IndexOf(orgReg);
                        from = (IOPin)((VarValue)((Variable)objList[fromPos]).Regs[orgReg.Regs.IndexOf(orgFromParent)]).O_list[0];
                    }
                    else
                    {
                        if (orgMacro == null)
                            continue;
                        from = (IOPin)macro.I_list[orgMacro.I_list.IndexOf(link.from)];
                    }
                }
                else
                    from = (IOPin)((Object)objList[fromPos]).O_list[orgFromParent.O_list.IndexOf(link.from)];
                    
                // Maps the target end in the same way: a VarValue target uses I_list[0], and
                // inside a macro one of the macro's output pins can be the target. The null check
                // comes before reading ObjType.
                if (toPos < 0)
                {
                    if (orgToParent != null && orgToParent.ObjType == ObjectType.VarValue)
                    {
                        Variable orgReg = ((VarValue)orgToParent).ParentReg;
                        if (!orgObjList.Contains(orgReg))
                            continue;
                        toPos = orgObjList.IndexOf(orgReg);
                        to = (IOPin)((VarValue)((Variable)objList[toPos]).Regs[orgReg.Regs.IndexOf(orgToParent)]).I_list[0];
                    }
                    else
                    {
                        if (orgMacro == null)
                            continue;
                        to = (IOPin)macro.O_list[orgMacro.O_list.IndexOf(link.to)];
                    }
                }
                else
                    to = (IOPin)((Object)objList[toPos]).I_list[orgToParent.I_list.IndexOf(link.to)];

                // Top-level links get priority -1 here, and Paste later asks the parent for the
                // real value; links inside a macro keep their original priority.
                int newPriority = -1;
                if (orgMacro != null)
                    newPriority = link.Priority;

                Link newLink = link.CopyInstance(from, to, newPriority);
                newConList.Add(newLink);
                if (macro != null)
                    newLink.ParentMacro = macro;
            }

            // Recurses into each copied macro or device so its internal links are rebuilt between
            // its cloned children. The links passed in are looked up against orgMac.Objects, so
            // they must still point at the original pins.
            foreach (Object obj in objList)
            {
                if (obj.ObjType == ObjectType.Device || obj.ObjType == ObjectType.Macro)
                {
                    Macro newMac = (Macro)obj;
                    Macro orgMac = (Macro)orgObjList[objList.IndexOf(obj)];
                    newMac.ConnectionsList = copyConRec(orgMac, orgMac.Objects, newMac, newMac.Objects, newMac.ConnectionsList);
                }
                // During recursion, every cloned child is attached to its cloned macro.
                if (macro != null)
                    obj.ParentMacro = macro;
            }

            return newConList;
        }

        /// <summary>
        /// Reads the clipboard data; any failure while reading it just yields an empty result.
        /// </summary>
        public ArrayList Paste(Macro parent)
        {
            ArrayList objList = new ArrayList();
            ArrayList conList = new ArrayList();
            if (Clipboard.ContainsData("Privomex"))
                try
                {
                    ((CopyElements)Clipboard.GetData("Privomex")).PasteElements(ref objList, ref conList, mainForm);
                }
                catch (System.Exception) { }

            // With nothing to paste, the empty list is returned and no pool is touched.
            if (objList.Count <= 0)
                return objList;

            ioOldNamesList = new ArrayList();
            ioNewNamesList = new ArrayList();

            // Gives names before ids, across the whole pasted tree including the contents of
            // macros.
            giveNamesRec(objList, conList);

            ArrayList delRegs = new ArrayList();
            foreach (Object obj in objList)
                if (obj.ObjType == ObjectType.Variable)
                {
                    Variable reg = (Variable)obj;
                    // Every pasted variable gets a new Index. Variables belong to the project only,
                    // so when parent is a macro or the pool is exhausted (-1), the variable and
                    // all its links are removed below.
                    reg.Index = parent is Project ? Common.NextRegisterId() : -1;
                    if (reg.Index == -1)
                        delRegs.Add(reg);
                    else
                    {
                        // Keeps the copied UID when it is free; otherwise takes the lowest free
                        // UID.
                        if (Common.ContainRegisterUId(reg.UID))
                            reg.UID = Common.NextRegisterUId();
                        else
                            Common.AddRegisterUId(reg.UID);
                        if (reg.isCalendarReg)
                        {
                            // Calendar variables also need a rank; if none is left, the flag is
                            // cleared instead of failing the paste.
                            reg.Rank = Common.NextRegisterRank();
                            if (reg.Rank == -1)
                                reg.isCalendarReg = false;
                        }
                        // Trend logging is kept only when the project has a free trend log;
                        // otherwise it is turned off for the pasted variable.
                        if (reg.isTrendLog)
                            if (!((Project)parent).IncTrendLogs())
                                reg.isTrendLog = false;
                    }
                }

            // Deletes the links of dropped variables and removes them from the paste set, so no
            // added link points at an object that is not added.
            ArrayList delCons = new ArrayList();
            foreach (Variable obj in delRegs)
            {
                foreach (VarValue val in obj.Regs)
                {
                    foreach (IOPin pin in val.I_list)
                        foreach (Link link in pin.ConnectionList)
                            delCons.Add(link);
                    foreach (IOPin pin in val.O_list)
                        foreach (Link link in pin.ConnectionList)
                            delCons.Add(link);
                }
                objList.Remove(obj);
            }

            foreach (Link link in delCons)
            {
                link.Delete();
                conList.Remove(link);
            }
 

            // Takes a copy of the parent's last move position, which becomes the centre of the
            // pasted group.
            Point pos = parent.lastMovePosition;
            pos = new Point(pos.X, pos.Y);
            translate(pos, objList, conList);


            bool hasReg = false;
            bool hasCalReg = false;

            foreach (object obj in conList)
                ((Link)obj).ParentMacro = parent;

            // Attaches each object, and each VarValue of a variable, to the parent before adding
            // it.
            foreach (Object obj in objList)
            {
                if (obj.ObjType == ObjectType.Variable)
                {
                    Variable var = (Variable)obj;
                    foreach (VarValue val in var.Regs)
                        val.ParentMacro = parent;
                    hasReg = true;
                    if (var.isCalendarReg)
                        hasCalReg = true;
                }
                obj.ParentMacro = parent;
                parent.AddObject(obj, false);
            }
            // A pasted variable changes the register set, so the form refreshes its controls,
            // passing whether a calendar variable came in, and then its BACnet data.
            if (hasReg)
            {
                mainForm.CtrlUpdate(hasCalReg);
                mainForm.BACnetUpdate();
            }

            // Each link joins the parent's list, takes its priority from the parent for its pin
            // pair, has its cursors set, and is recorded for undo.
            foreach (Link link in conList)
            {
                link.ParentMacro = parent;
                parent.ConnectionsList.Add(link);
                link.Priority = parent.GetPriority(link.from, link.to);
                link.SetCursors();
                mainForm.undo.Insert(parent, link);
            }
  
            mainForm.panelMain.Invalidate();

            return objList;
        }

        /// <summary>
        /// Gives pasted objects unique names and renames their pins, recursing into each macro or
        /// device with its own object and link lists. Only Device and Variable objects have their
        /// object names checked against the pool.
        /// </summary>
        void giveNamesRec(ArrayList objList, ArrayList conList)
        {
            foreach (Object obj in objList)
            {
                if (obj.ObjType == ObjectType.Device || obj.ObjType == ObjectType.Variable)
                {
                    if (Common.CheckName(obj.Name))
                        obj.Name = Common.NextName(obj.Name);
                    else
                        Common.AddName(obj.Name);
                }
                if (obj.ObjType == ObjectType.Variable)
                {
                    foreach (VarValue val in ((Variable)obj).Regs)
                    {
                        foreach (ArrayList lists in new ArrayList[] { val.I_list, val.O_list })
                            foreach (IOPin from in lists)
                            {
                                // An input pin with no link inside this paste set is cleared, and
                                // the empty name is pushed on through giveNameIORec. Named pins
                                // then map their old name to a new one through the shared lists:
                                // if the first pin named X gets NextName's result Y, every later
                                // pin named X also gets Y, so both ends of a copied link stay
                                // equal.
                                if (from.IOType == IOType.DI || from.IOType == IOType.AI)
                                {
                                    bool doit = true;
                                    foreach (Link link in from.ConnectionList)
                                        if (conList.Contains(link))
                                        {
                                            doit = false;
                                            break;
                                        }
                                    if (doit)
                                    {
                                        from.SetName("");
                                        giveNameIORec(from);
                                    }
                                }
                                if (from.Name != "")
                                {
                                    if (ioOldNamesList.Contains(from.Name))
                                        from.SetName((string)ioNewNamesList[ioOldNamesList.IndexOf(from.Name)]);
                                    else
                                    {
                                        ioOldNamesList.Add(from.Name);
                                        from.SetName(Common.NextName(IOConst.IONames[(int)from.IOType]));
                                        ioNewNamesList.Add(from.Name);
                                    }
                                }
                            }
                    }
                }
                else
                {

                    // Applies the same pin renaming to ordinary objects and macros, using their
                    // own I_list and O_list.
                    foreach (ArrayList lists in new ArrayList[] {obj.I_list, obj.O_list})
                        foreach (IOPin from in lists)
                        {
                            if (from.IOType == IOType.DI || from.IOType == IOType.AI)
                            {
                                bool doit = true;
                                foreach (Link link in from.ConnectionList)
                                    if (conList.Contains(link))
                                    {
                                        doit = false;
                                        break;
                                    }
                                if (doit)
                                {
                                    from.SetName("");
                                    giveNameIORec(from);
                                }
                            }
                            if (from.Name != "")
                            {
                                if (ioOldNamesList.Contains(from.Name))
                                    from.SetName((string)ioNewNamesList[ioOldNamesList.IndexOf(from.Name)]);
                                else
                                {
                                    ioOldNamesList.Add(from.Name);
                                    from.SetName(Common.NextName(IOConst.IONames[(int)from.IOType]));
                                    ioNewNamesList.Add(from.Name);
                                }
                            }
                        }
                }
                // Renames the macro's inner objects and pins against its own ConnectionsList.
                if (obj.ObjType == ObjectType.Device || obj.ObjType == ObjectType.Macro)
                {
                    Macro mac = (Macro)obj;
                    giveNamesRec(mac.Objects, mac.ConnectionsList);
                }
            }
        }

        /// <summary>
        /// Pushes a macro pin's name and value along its links to the pins they reach, and on
        /// through any further macro pins. Links that end at this pin are skipped, so only outgoing
        /// links are followed; an ordinary pin ends the recursion.
        /// </summary>
        void giveNameIORec(IOPin to)
        {
            if (to.isMacroPin)
            {
                foreach (Link link in to.ConnectionList)
                {
                    if (link.to != to)
                    {
                        link.to.SetName(link.from.Name);
                        link.to.SetValue(link.from.GetValue());
                        giveNameIORec(link.to);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the group so the centre of its bounding box lands on pos: everything first shifts
        /// so the top-left corner is at the origin, then pos minus half the box size is added.
        /// Objects spanning (100,50)-(300,150) moved to pos (400,400) end up spanning
        /// (300,350)-(500,450), and links move by the same offsets.
        /// </summary>
        void translate(Point pos, ArrayList objList, ArrayList conList)
        {
            if (objList.Count == 0)
                return;

            Point min = ((Object)objList[0]).RealLocation;
            Point max = min;
            foreach (Object obj in objList)
            {
                Point objLoc = obj.RealLocation;
                if (objLoc.X < min.X)
                    min.X = objLoc.X;
                if (objLoc.Y < min.Y)
                    min.Y = objLoc.Y;
                if (objLoc.X + obj.Width > max.X)
                    max.X = objLoc.X + obj.Width;
                if (objLoc.Y + obj.Height > max.Y)
                    max.Y = objLoc.Y + obj.Height;
            }

            Point mid = new Point((max.X - min.X) / 2, (max.Y - min.Y) / 2);

            foreach (Object obj in objList)
            {
                Point objLoc = obj.RealLocation;
                obj.RealLocation = new Point(objLoc.X - min.X, objLoc.Y - min.Y);
            }

            foreach (object obj in conList)
                ((Link)obj).Translate(-min.X, -min.Y);

            foreach (Object obj in objList)
            {
                Point objLoc = obj.RealLocation;
                obj.RealLocation = new Point(objLoc.X + pos.X - mid.X, objLoc.Y + pos.Y - mid.Y);
            }

            foreach (object link in conList)
                ((Link)link).Translate(pos.X - mid.X, pos.Y - mid.Y);
        }

        /// <summary>
        /// Holds the clipboard data as the serialized forms of the objects and links, not the live
        /// objects.
        /// </summary>
        [Serializable()]
        public class CopyElements
        {
            public ArrayList ObjectsList;
            public ArrayList ConnectionsList;

            /// <summary>
            /// Each object serializes itself, and then its sobj, smac or sregs is stored according
            /// to its type; types with no case are not stored.
            /// </summary>
            public CopyElements(ArrayList ol, ArrayList cl)
            {
                ObjectsList = new ArrayList();
                foreach (Object obj in ol)
                {
                    obj.Serialize();
                    switch (obj.ObjType)
                    {
                        case ObjectType.And:
                        case ObjectType.Or:
                        case ObjectType.Basic:
                        case ObjectType.Alarm:
                            ObjectsList.Add(obj.sobj);
                            break;
                        case ObjectType.Macro:
                        case ObjectType.Device:
                            ObjectsList.Add(((Macro)obj).smac);
                            break;
                        case ObjectType.Variable:
                            ObjectsList.Add(((Variable)obj).sregs);
                            break;
                    }
                }

                ConnectionsList = new ArrayList();
                foreach (Link link in cl)
                    ConnectionsList.Add(link.SerializeConnection());
            }

            /// <summary>
            /// Rebuilds live objects: each entry gets a fresh instance, set as the serialized
            /// object's Parent and filled by Deserialize, and that Parent is what ol receives.
            /// </summary>
            public void PasteElements(ref ArrayList ol, ref ArrayList cl, MainForm mainForm)
            {
                foreach (SerializedObject sobj in ObjectsList)
                {
                    ObjectType ot = sobj.ObjType;
                    switch (ot)
                    {
                        case ObjectType.Macro:
                        case ObjectType.Device:
                            SerializedMacro smac = (SerializedMacro)sobj;
                            Macro mac = new Macro(mainForm);
                            smac.Parent = mac;
                            mac.Deserialize(smac, null, false);
                            break;
                        case ObjectType.Basic:
                            Basic bas = new Basic();
                            sobj.Parent = bas;
                            bas.Deserialize(sobj, null, false);
                            break;
                        case ObjectType.And:
                        case ObjectType.Or:
                            Sizable siz = new Sizable();
                            sobj.Parent = siz;
                            siz.Deserialize(sobj, null, false);
                            break;
                        case ObjectType.Alarm:
                            Alarm alr = new Alarm();
                            sobj.Parent = alr;
                            alr.Deserialize(sobj, null, false);
                            break;
                        case ObjectType.Variable:
                            SerializedRegisters sreg = (SerializedRegisters)sobj;
                            Variable reg = new Variable();                           
                            sreg.Parent = reg;
                            reg.Deserialize(sreg, null, false);
                            break;
                    }
                    ol.Add(sobj.Parent);
                }

                // Rebuilds links one at a time; a link that fails to deserialize is skipped
                // without stopping the paste.
                foreach (SerializedConnection scon in ConnectionsList)
                    try
                    {
                        Link link = new Link();
                        link.DeserializeConnection(scon, null, false);
                        cl.Add(link);
                    }
                    catch (System.Exception) { }
            }
        }
    }
}
