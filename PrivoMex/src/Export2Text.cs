/*
 * Builds plain-text reports from configuration data sets, with each section headed by a title and
 * every line ended by CRLF. ExportHMI writes the menu tree by recursing through exportMenuRec from
 * the children of the ROOT menu row, then adds a tab-separated table of the given variables with
 * their register formatting. ExportBACnet writes a tab-separated table of BACnet objects in
 * address order. lang, 0 to 2, picks which of the three name columns is printed, and any other
 * value leaves names empty.
 */
using System;
using System.Collections;
using PrivoMex.XML;
using System.Windows.Forms;


namespace PrivoMex
{
    class Export2Text
    {
        public static String ExportHMI(CtrlConf data, int lang, ArrayList regList)
        {
            CtrlConf.MenuItemRow dr = null;
            // A ROOT row must exist; if none is found, dr stays null and the next line fails. Only
            // the root's children are printed, not the root itself.
            foreach (CtrlConf.MenuItemRow cMItr in data.MenuItem.Rows)
                if (cMItr.Type == "ROOT")
                {
                    dr = cMItr;
                    break;
                }
            
            CtrlConf.MenuItemRow[] rows = dr.GetMenuItemRows();

            String s = "MENU:\r\n";

            for (int i =0; i<rows.Length;i++)
            {
                CtrlConf.MenuItemRow mi = rows[i];
                s += exportMenuRec(0, mi, data, lang);
            }

            // Column headings for the table below. Each variable line writes the same fields in
            // this order, separated by tabs.
            s += "\r\nVARIABLES:\r\n";
            s += "Address\tName\tFormat\tDescription\tInfo\r\n";

            // Writes one line per entry of regList, in list order. The register row with the same
            // UID supplies the Format and Info columns; when no such row exists, both columns are
            // left empty.
            foreach (Variable reg in regList)
            {
                int i = reg.Index;
                s += i.ToString() + "\t";
                s += reg.Name + "\t";

                PrivoMex.XML.CtrlConf.RegisterRow Rdr = null;

                foreach (CtrlConf.RegisterRow cRr in data.Register.Rows)
                    if (cRr.UID == reg.UID)
                    {
                        Rdr = cRr;
                        break;
                    }                

                if (Rdr != null)
                    s += Rdr.Visual + "\t";
                else
                    s += "\t";

                s += reg.Description + "\t";

                if (Rdr != null)
                {
                    switch (Rdr.Visual)
                    {
                        // Fixed values are stored scaled by 256, so they are divided by 256 and
                        // shown with DigitsAfterDot decimals. For example, MaxVal 640 with 2
                        // digits gives format 0.00 and prints max:2.50. Read-only registers show
                        // only the unit.
                        case "Fixed":
                            if (Rdr.Editable != 0)
                            {
                                string f = "0.";
                                for (int index = 0; index < Rdr.DigitsAfterDot; index++)
                                    f += "0";
                                
                                float val = (float)Rdr.MaxVal / (float)256.0;
                                s += "max:" + val.ToString(f) + Rdr.SIunit;
                                val = (float)Rdr.MinVal / (float)256.0;
                                s += " min:" + val.ToString(f) + Rdr.SIunit;
                                val = (float)Rdr.IncVal / (float)256.0;
                                s += " inc:" + val.ToString(f) + Rdr.SIunit;
                            }
                            else
                                s += Rdr.SIunit;
                            break;
                        case "Decimal":
                            if (Rdr.Editable != 0)
                            {
                                s += "max:" + Rdr.MaxVal + Rdr.SIunit;
                                s += " min:" + Rdr.MinVal + Rdr.SIunit;
                                s += " inc:" + Rdr.IncVal + Rdr.SIunit;
                            }
                            else
                                s += Rdr.SIunit;
                            break;
                        case "Hex":
                            if (Rdr.Editable != 0)
                            {
                                // Hex digits are padded with a leading zero to an even count
                                // before 0x is prepended, so 255 prints 0xFF and 256 prints
                                // 0x0100.
                                string ss = Rdr.MaxVal.ToString("X");
                                if (ss.Length % 2 != 0)
                                    ss = "0" + ss;
                                ss = "0x" + ss;
                                s += "max:" + ss + Rdr.SIunit;
                                ss = Rdr.MinVal.ToString("X");
                                if (ss.Length % 2 != 0)
                                    ss = "0" + ss;
                                ss = "0x" + ss;
                                s += " min:" + ss + Rdr.SIunit;
                                ss = Rdr.IncVal.ToString("X");
                                if (ss.Length % 2 != 0)
                                    ss = "0" + ss;
                                ss = "0x" + ss;
                                s += " inc:" + ss + Rdr.SIunit;
                            }
                            else
                                s += Rdr.SIunit;
                            break;
                        case "CheckBoxes":
                            s += "bits:" + Rdr.Bits;
                            break;
                        case "RadioBoxes":
                            s += "bits:" + Rdr.Bits;
                            break;
                        case "Enum":
                            CtrlConf.EnumRow[] erows = Rdr.GetEnumRows();
                            foreach (CtrlConf.EnumRow er in erows)
                            {
                                string sss = "";
                                // Any exception while reading a name leaves that entry empty, and
                                // so does a lang outside 0 to 2.
                                try
                                {
                                    switch (lang)
                                    {
                                        case 0:
                                            sss = er.Name1;
                                            break;
                                        case 1:
                                            sss = er.Name2;
                                            break;
                                        case 2:
                                            sss = er.Name3;
                                            break;
                                    }
                                }
                                catch (Exception)
                                {
                                }

                                s += sss + ",";
                            }
                            // Drops the comma left after the last enum name.
                            s = s.Substring(0, s.Length - 1);
                            break;
                    }
                }

                s += "\r\n";
            }

            return s;
        }

        public static String ExportBACnet(BACnetConf data)
        {
            String s = "BACNET OBJECTS:\r\n";
            s += "Type\tInstance\tName\tDescription\tEditable\tInfo\r\n";
            // Selection in address order: each pass picks the row with the smallest Address above
            // the last one printed, so addresses 5, 2 and 9 come out as 2, 5, 9. Only addresses
            // below 100000 can be chosen.
            int lastAdr = -1;
            // Runs one pass per row. A pass that finds no row with a higher address still writes
            // an empty line, as when two rows share an address and the second is passed over.
            for (int i = 0; i < data.Variable.Count; i++)
            {
                int adr = 100000;
                BACnetConf.VariableRow dr = null;
                foreach (BACnetConf.VariableRow cVr in data.Variable.Rows)
                    if ((cVr.Address > lastAdr) && (cVr.Address < adr))
                    {
                        adr = cVr.Address;
                        dr = cVr;
                    }
                
                if (dr != null)
                {
                    lastAdr = dr.Address;
                    // The object type number indexes the name table directly.
                    s += BACnet.Name.BACNET_OBJECT_TYPE[dr.Type] + '\t';
                    s += dr.Address.ToString() + '\t';
                    s += dr.Name + '\t';
                    s += dr.Description + '\t';
                    if (dr.Editable != 0)
                        s += "YES\t";
                    else
                        s += "NO\t";

                    // Type 19 lists its state names. Types 2 and 45 look up the unit code in
                    // BACnetUnitId and print the name at the same index of
                    // BACNET_ENGINEERING_UNITS, printing nothing when no code matches.
                    switch (dr.Type)
                    {
                        case 19:
                            BACnetConf.MultistateRow[] mrows = dr.GetMultistateRows();
                            s += "States: ";
                            foreach (BACnetConf.MultistateRow mr in mrows)
                                s += mr.Name + ",";
                            s = s.Substring(0, s.Length - 1);
                            break;
                        case 2:
                        case 45:
                            for (int m = 0; m < BACnet.Name.BACnetUnitId.Length; m++)
                                if (BACnet.Name.BACnetUnitId[m] == dr.SIunit)
                                {
                                    s += "SI unit: " + BACnet.Name.BACNET_ENGINEERING_UNITS[m];
                                    break;
                                }
                            break;
                        default:
                            break;
                    }
                }
                s += "\r\n";
            }

            return s;
        }


        /// <summary>
        /// Writes one menu row as a line indented by one tab per level, then recurses into its
        /// children with level + 1. Output is depth first with each parent before its children: a
        /// root child A with child B gives a line A, then a line of one tab and B.
        /// </summary>
        private static String exportMenuRec(int deep_level, CtrlConf.MenuItemRow dr, CtrlConf data, int lang)
        {
            String s = "";

            for (int j = 0; j < deep_level; j++)
                s += '\t';

            switch (lang)
            {
                case 0:
                    s += dr.Name1;
                    break;
                case 1:
                    s += dr.Name2;
                    break;
                case 2:
                    s += dr.Name3;
                    break;
            }
            

            String type = dr.Type;
            CtrlConf.RegisterRow drReg = null;
            bool showVisual = false;
            switch (type)
            {
                // Only Variable rows get the register details below, and only when a register with
                // the row's RegUID exists.
                case "Variable":
                    drReg = null;
                    foreach (CtrlConf.RegisterRow cRr in data.Register.Rows)
                        if (cRr.UID == dr.RegUID)
                        {
                            drReg = cRr;
                            break;
                        }
                    showVisual = drReg != null;
                    break;
                case "SoftInfo":
                    s += " (Application Software Information)";
                    break;
                case "Date (RTC)":
                case "Date":
                case "Date (DD)":
                case "Date (DoW)":
                case "Time (RTC)":
                case "Time":
                    s += " (" + dr.Type + ")";
                    break;
                // These types print their register's name inside the parentheses after the type.
                case "Date (DD-MM-YY)":
                case "Date (DD-MM)":
                case "Time (hh:mm.ss)":
                    s += " (" + dr.Type + " ";
                    drReg = null;
                    foreach (CtrlConf.RegisterRow cRr in data.Register.Rows)
                        if (cRr.UID == dr.RegUID)
                        {
                            drReg = cRr;
                            break;
                        }
                    if (drReg != null)
                        s += drReg.Name+")";
                    break;
                default:
                    break;
            }

            if (showVisual)
            {
                // Uses the same formatting as the VARIABLES table in ExportHMI, wrapped as (name)
                // followed by (Visual and details).
                s += " (" + drReg.Name + ")  (" + drReg.Visual + " ";
                switch (drReg.Visual)
                {
                    case "Fixed":
                        if (drReg.Editable != 0)
                        {
                            string f = "0.";
                            for (int i = 0; i < drReg.DigitsAfterDot; i++)
                                f += "0";
                            
                            float val = (float)drReg.MaxVal / (float)256.0;
                            s += "max:" + val.ToString(f) + drReg.SIunit;                        
                            val = (float)drReg.MinVal / (float)256.0;
                            s += " min:" + val.ToString(f) + drReg.SIunit;
                            val = (float)drReg.IncVal / (float)256.0;
                            s += " inc:" + val.ToString(f) + drReg.SIunit;
                        }
                        else
                            s += drReg.SIunit;                    
                        break;
                    case "Decimal":
                        if (drReg.Editable != 0)
                        {
                            s += "max:" + drReg.MaxVal + drReg.SIunit;
                            s += " min:" + drReg.MinVal + drReg.SIunit;
                            s += " inc:" + drReg.IncVal + drReg.SIunit;                        
                        }
                        else
                            s += drReg.SIunit;                    
                        break;
                    case "Hex":
                        if (drReg.Editable != 0)
                        {
                            string ss = drReg.MaxVal.ToString("X");
                            if (ss.Length % 2 != 0)
                                ss = "0" + ss;
                            ss = "0x" + ss;
                            s += "max:" + ss + drReg.SIunit;
                            ss = drReg.MinVal.ToString("X");
                            if (ss.Length % 2 != 0)
                                ss = "0" + ss;
                            ss = "0x" + ss;
                            s += " min:" + ss + drReg.SIunit;
                            ss = drReg.IncVal.ToString("X");
                            if (ss.Length % 2 != 0)
                                ss = "0" + ss;
                            ss = "0x" + ss;
                            s += " inc:" + ss + drReg.SIunit;
                        }
                        else
                            s += drReg.SIunit;                    
                        break;
                    case "CheckBoxes":
                        s += "bits:" + drReg.Bits;
                        break;
                    case "RadioBoxes":
                        s += "bits:" + drReg.Bits;
                        break;
                    case "Enum":
                        CtrlConf.EnumRow[] enumrows = drReg.GetEnumRows();
                        foreach (CtrlConf.EnumRow er in enumrows )
                        {
                            string ss = "";
                            try
                            {
                                switch (lang)
                                {
                                    case 0:
                                        ss = er.Name1;
                                        break;
                                    case 1:
                                        ss = er.Name2;
                                        break;
                                    case 2:
                                        ss = er.Name3;
                                        break;
                                }
                            }
                            catch (Exception)
                            {
                            }

                            s += ss + ",";
                        }
                        s = s.Substring(0, s.Length - 1);
                        break;
                }
                s += ")";
            }

            s += "\r\n";


            CtrlConf.MenuItemRow[] rows = dr.GetMenuItemRows();

            for (int i = 0; i < rows.Length; i++)
            {
                CtrlConf.MenuItemRow mi = rows[i];
                s += exportMenuRec(deep_level + 1, mi, data, lang);
            }

            return s;
        }

    }
}
