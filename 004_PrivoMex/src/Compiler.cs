using System;
using System.Collections;
using System.Text;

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
        /// </summary>
        public static string ParseProject(string name, ArrayList vars, Macro m)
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
                            pars.Add(cType(o.IOType) + " *" + n);
                            post.Append("\t*" + n + " = " + val + ";\r\n");
                        }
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
                body.Append("\t" + o.Name.Replace(' ', '_') + "(" + String.Join(", ", (string[])args.ToArray(typeof(string))) + ");\r\n");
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
    }
}
