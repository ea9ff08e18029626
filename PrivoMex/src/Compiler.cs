using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using PrivoMex.XML;

namespace PrivoMex
{
    /// <summary>
    /// Turns a diagram into the C source of one function, in the form the library blocks use:
    /// inputs are passed by value, outputs as pointers (API_Digital, API_Analog).
    /// </summary>
    public class Compiler
    {
        static string cType(IOType t)
        {
            return (t == IOType.DI || t == IOType.DO) ? "API_Digital" : "API_Analog";
        }

        /// <summary>
        /// The function name, made of the macro's variables when vars is given (each pin of a
        /// variable register with no wire becomes a parameter, named as in the macro's pins:
        /// variable name, plus the register number for digital variables), else of the macro's
        /// own pins. The body declares one variable per wire and calls the blocks in order.
        /// With outputs (the device's names of the project's output pins), each wired output
        /// is set at the end from the wire that drives it.
        /// </summary>
        public static string ParseProject(string name, ArrayList vars, Macro m, ArrayList outputs = null)
        {
            ArrayList pars = new ArrayList();
            Hashtable names = new Hashtable();
            StringBuilder pre = new StringBuilder();
            StringBuilder post = new StringBuilder();
            if (vars != null)
            {
                foreach (Variable v in vars)
                    foreach (VarValue vv in v.Regs)
                    {
                        string n = v.SType == SubType.Digital ? v.Name + v.Regs.IndexOf(vv).ToString() : v.Name;
                        IOPin i = (IOPin)vv.I_list[0], o = (IOPin)vv.O_list[0];
                        string val = i.Name;
                        if (i.ConnectionList.Count == 0)
                        {
                            pars.Add(cType(i.IOType) + " " + n);
                            val = n;
                        }
                        else if (val == "")
                            val = vv.DefVal.ToString();
                        if (o.Name != "")
                            pre.Append("\t" + o.Name + " = " + val + ";\r\n");
                        if (o.ConnectionList.Count == 0)
                        {
                            // named apart from the input parameter of the same register
                            string on = val == n ? n + "_out" : n;
                            pars.Add(cType(o.IOType) + " *" + on);
                            post.Append("\t*" + on + " = " + val + ";\r\n");
                        }
                    }
                if (outputs != null)
                    for (int k = 0; k < m.O_list.Count; k++)
                    {
                        IOPin o = (IOPin)m.O_list[k];
                        if (o.ConnectionList.Count > 0)
                            post.Append("\t" + outputs[k] + " = " + o.Name + ";\r\n");
                    }
            }
            else
            {
                for (int k = 0; k < m.I_list.Count; k++)
                {
                    IOPin p = (IOPin)m.I_list[k];
                    pars.Add(cType(p.IOType) + " in" + k);
                    if (p.Name != "")
                        names[p.Name] = "in" + k;
                }
                for (int k = 0; k < m.O_list.Count; k++)
                {
                    IOPin p = (IOPin)m.O_list[k];
                    pars.Add(cType(p.IOType) + " *out" + k);
                    if (p.Name != "")
                        post.Append("\t*out" + k + " = " + p.Name + ";\r\n");
                }
            }

            StringBuilder decl = new StringBuilder();
            StringBuilder body = new StringBuilder();
            Hashtable declared = new Hashtable();
            foreach (Object o in m.Objects)
            {
                if (o.ObjType == ObjectType.Variable)
                {
                    foreach (VarValue vv in ((Variable)o).Regs)
                        declare((IOPin)vv.O_list[0], declared, decl);
                    continue;
                }
                if (o.ObjType == ObjectType.Description)
                    continue;
                ArrayList args = new ArrayList();
                foreach (IOPin p in o.I_list)
                {
                    if (p.Name == "")
                        args.Add(p.GetValue().ToString());
                    else
                        args.Add(names.ContainsKey(p.Name) ? (string)names[p.Name] : p.Name);
                }
                foreach (IOPin p in o.O_list)
                    declare(p, declared, decl);
                if (o.ObjType == ObjectType.And || o.ObjType == ObjectType.Or)
                {
                    string op = o.ObjType == ObjectType.And ? " && " : " || ";
                    body.Append("\t" + ((IOPin)o.O_list[0]).Name + " = " + String.Join(op, (string[])args.ToArray(typeof(string))) + ";\r\n");
                    continue;
                }
                foreach (IOPin p in o.O_list)
                    args.Add("&" + p.Name);
                // An alarm block calls the device's ALARM function with its number in alarms.bin.
                string fn = o.Name.Replace(' ', '_');
                if (o.ObjType == ObjectType.Alarm)
                {
                    fn = "ALARM";
                    args.Add(Common.AlarmsNames.IndexOf(o.Name).ToString());
                }
                body.Append("\t" + fn + "(" + String.Join(", ", (string[])args.ToArray(typeof(string))) + ");\r\n");
            }

            return "void " + name + "(" + String.Join(", ", (string[])pars.ToArray(typeof(string))) + ")\r\n{\r\n"
                + decl.ToString() + pre.ToString() + body.ToString() + post.ToString() + "}\r\n";
        }

        static void declare(IOPin p, Hashtable declared, StringBuilder decl)
        {
            if (p.Name == "" || declared.ContainsKey(p.Name))
                return;
            declared[p.Name] = true;
            decl.Append("\t" + cType(p.IOType) + " " + p.Name + ";\r\n");
        }

        /// <summary>
        /// Gathers the names of the alarm blocks, those inside devices and macros too, in the
        /// order alarms.bin lists them.
        /// </summary>
        public static void CollectAlarms(Macro m)
        {
            foreach (Object o in m.Objects)
                if (o.ObjType == ObjectType.Alarm)
                    Common.AlarmsNames.Add(o.Name);
                else if (o is Macro)
                    CollectAlarms((Macro)o);
        }

        /// <summary>
        /// The program of the project: the source of each library block and macro it uses, once
        /// each, the declaration of the device's alarm function, a function for each device or
        /// macro built in the project (inner ones first), and last the project's own function.
        /// </summary>
        public static string ProjectSource(Project p)
        {
            StringBuilder sb = new StringBuilder();
            addSources(p, p, sb, new Hashtable());
            sb.Append(ParseProject(p.Name.Replace(' ', '_'), p.GetRegisters(), p, outputNames(p)));
            return sb.ToString();
        }

        // The names Devices.xml gives the project device's outputs, in the order of the
        // project's output pins; the program knows the device's pins by these names, as it
        // knows the inputs (a wired output pin takes its wire's name).
        static ArrayList outputNames(Project p)
        {
            ArrayList names = new ArrayList();
            Devices dv = new Devices();
            dv.ReadXml(Configuration.Path + "devices\\Devices.xml");
            foreach (Devices.deviceRow dr in dv.device)
                if (dr.name == p.DeviceName)
                    foreach (Devices.IORow io in dr.GetIORows())
                        if (Array.IndexOf(IOConst.IOTypes, io.type) > (int)IOType.AI)
                            names.Add(io.name);
            return names;
        }

        static void addSources(Project p, Macro m, StringBuilder sb, Hashtable done)
        {
            foreach (Object o in m.Objects)
            {
                string key, src;
                if (o.ObjType == ObjectType.Alarm)
                {
                    key = "ALARM";
                    src = Alarm.GetSourceCode() + ";\r\n";
                }
                else if ((o.ObjType == ObjectType.Macro || o.ObjType == ObjectType.Device) && ((Macro)o).Objects.Count > 0)
                {
                    addSources(p, (Macro)o, sb, done);
                    key = o.Name;
                    src = ParseProject(o.Name.Replace(' ', '_'), null, (Macro)o);
                }
                else if (o.ObjType == ObjectType.Basic || o.ObjType == ObjectType.Macro)
                {
                    key = "#" + ((Basic)o).Id;
                    src = p.GetSourceCode(((Basic)o).Id);
                }
                else
                    continue;
                if (src != null && !done.ContainsKey(key))
                {
                    done[key] = true;
                    sb.Append(src + "\r\n");
                }
            }
        }

        // A 32-bit value as the registers hold it: two words, low word first, each word high
        // byte first (the layout the in-target test reads).
        static void putReg(Stream s, int v)
        {
            s.WriteByte((byte)(v >> 8));
            s.WriteByte((byte)v);
            s.WriteByte((byte)(v >> 24));
            s.WriteByte((byte)(v >> 16));
        }

        static void put16(Stream s, int v)
        {
            s.WriteByte((byte)v);
            s.WriteByte((byte)(v >> 8));
        }

        static void put32(Stream s, int v)
        {
            put16(s, v);
            put16(s, v >> 16);
        }

        // A text as the device shows it: its length, then one display code per character.
        static void putText(Stream s, string t)
        {
            s.WriteByte((byte)t.Length);
            foreach (char c in t)
                s.WriteByte(UTFcode.UTF2LCD(c));
        }

        static int num(DataRow r, string column)
        {
            return Convert.IsDBNull(r[column]) ? 0 : Convert.ToInt32(r[column]);
        }

        static string text(DataRow r, string column)
        {
            return Convert.IsDBNull(r[column]) ? "" : (string)r[column];
        }

        /// <summary>
        /// Writes head, a 16-bit count, one 16-bit pointer per record and the records. As in
        /// alarms.bin and bacnetconf.bin, each pointer counts the bytes from its own end to its
        /// record. All numbers are little-endian.
        /// </summary>
        static void writeTable(string filename, byte[] head, ArrayList records)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Create))
            {
                fs.Write(head, 0, head.Length);
                put16(fs, records.Count);
                int ptr = records.Count * 2 - 2;
                foreach (byte[] r in records)
                {
                    put16(fs, ptr);
                    ptr += r.Length - 2;
                }
                foreach (byte[] r in records)
                    fs.Write(r, 0, r.Length);
            }
        }

        /// <summary>
        /// regsdefvals: one record per variable, in the order of their addresses: its default
        /// value and its autoreset bits (bit n for register n), each as the registers hold it,
        /// one byte of flags (1 restore, 2 store, 4 calendar, 8 trend log) and its calendar rank.
        /// </summary>
        public static void WriteDefaultValues(ArrayList vars, string filename)
        {
            ArrayList records = new ArrayList();
            foreach (Variable v in vars)
            {
                MemoryStream r = new MemoryStream();
                putReg(r, v.GetValue());
                int autoreset = 0;
                for (int i = 0; i < v.Regs.Count; i++)
                    if (((VarValue)v.Regs[i]).Autoreset)
                        autoreset |= 1 << i;
                putReg(r, autoreset);
                r.WriteByte((byte)((v.Restore ? 1 : 0) | (v.Store ? 2 : 0) | (v.isCalendarReg ? 4 : 0) | (v.isTrendLog ? 8 : 0)));
                r.WriteByte((byte)v.Rank);
                records.Add(r.ToArray());
            }
            writeTable(filename, new byte[0], records);
        }

        // the HMI editor's lists, whose positions the files hold
        internal static readonly string[] visuals = { "Fixed", "Decimal", "Hex", "CheckBoxes", "RadioBoxes", "Enum" };
        internal static readonly string[] menuTypes = { "Menu", "Variable", "SoftInfo", "Date (RTC)", "Date", "Date (DD)", "Date (DoW)",
            "Time (RTC)", "Time", "Date (DD-MM-YY)", "Date (DD-MM)", "Time (hh:mm.ss)" };

        /// <summary>
        /// The HMI files from the HMI editor's CtrlConf.xml. regsdescr: one record per variable,
        /// in the order of their addresses: address, display kind (Fixed, Decimal, Hex,
        /// CheckBoxes, RadioBoxes, Enum as 0-5), editable, digits after the dot, minimum, maximum
        /// and increment, bits, name, unit, then the count of enumerated values and each one's
        /// value and names. menuctrl: the number of languages, then one record per menu item
        /// below the root, each followed by its sub-items: the count of its sub-items, its type
        /// (the HMI editor's list, from 0), its variable's address, flags (1 hidden in basic
        /// mode, 2 password protected, 4 shown by a variable's bit), that variable's address and
        /// bit, and its names. An address of 0xFFFF means none.
        /// </summary>
        public static void WriteHMI(string ctrlConf, string regsdescr, string menuctrl)
        {
            CtrlConf data = new CtrlConf();
            data.ReadXml(ctrlConf);
            int langs = data.Languages.Count == 0 ? 1 : Math.Max(1, Math.Min(9, num(data.Languages[0], "LangNo")));
            Hashtable address = new Hashtable();
            SortedList regs = new SortedList();
            foreach (CtrlConf.RegisterRow reg in data.Register)
            {
                address[num(reg, "UID")] = num(reg, "No");
                regs[num(reg, "No")] = reg;
            }

            ArrayList records = new ArrayList();
            foreach (CtrlConf.RegisterRow reg in regs.Values)
            {
                MemoryStream r = new MemoryStream();
                put16(r, num(reg, "No"));
                r.WriteByte((byte)Array.IndexOf(visuals, text(reg, "Visual")));
                r.WriteByte((byte)num(reg, "Editable"));
                r.WriteByte((byte)num(reg, "DigitsAfterDot"));
                put32(r, num(reg, "MinVal"));
                put32(r, num(reg, "MaxVal"));
                put32(r, num(reg, "IncVal"));
                r.WriteByte((byte)num(reg, "Bits"));
                putText(r, text(reg, "Name"));
                putText(r, text(reg, "SIunit"));
                CtrlConf.EnumRow[] enums = reg.GetEnumRows();
                r.WriteByte((byte)enums.Length);
                foreach (CtrlConf.EnumRow e in enums)
                {
                    put32(r, num(e, "Value"));
                    for (int l = 1; l <= langs; l++)
                        putText(r, text(e, "Name" + l));
                }
                records.Add(r.ToArray());
            }
            writeTable(regsdescr, new byte[0], records);

            records = new ArrayList();
            foreach (CtrlConf.MenuItemRow m in data.MenuItem)
                if (text(m, "Type") == "ROOT")
                {
                    foreach (CtrlConf.MenuItemRow c in m.GetMenuItemRows())
                        addMenu(c, address, langs, records);
                    break;
                }
            writeTable(menuctrl, new byte[] { (byte)langs }, records);
        }

        static void addMenu(CtrlConf.MenuItemRow m, Hashtable address, int langs, ArrayList records)
        {
            CtrlConf.MenuItemRow[] items = m.GetMenuItemRows();
            MemoryStream r = new MemoryStream();
            r.WriteByte((byte)items.Length);
            r.WriteByte((byte)Array.IndexOf(menuTypes, text(m, "Type")));
            object a = address[num(m, "RegUID")];
            put16(r, a == null ? 0xFFFF : (int)a);
            bool showFromVar = !Convert.IsDBNull(m["ShowFromVar"]) && m.ShowFromVar;
            r.WriteByte((byte)((!Convert.IsDBNull(m["DisableInBasic"]) && m.DisableInBasic ? 1 : 0)
                | (!Convert.IsDBNull(m["PassProt"]) && m.PassProt ? 2 : 0) | (showFromVar ? 4 : 0)));
            a = showFromVar ? address[num(m, "ShowVarUID")] : null;
            put16(r, a == null ? 0xFFFF : (int)a);
            r.WriteByte((byte)num(m, "ShowBit"));
            for (int l = 1; l <= langs; l++)
                putText(r, text(m, "Name" + l));
            records.Add(r.ToArray());
            foreach (CtrlConf.MenuItemRow c in items)
                addMenu(c, address, langs, records);
        }
    }
}
