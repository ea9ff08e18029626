/*
 * Turns a controller configuration (CtrlConf), its BACnet configuration (BACnetConf) and a list of
 * Variable objects into tab-separated report text, or into a BACnetObjectsExport dataset for XML.
 * ExportHMI finds the menu item of type "ROOT" and prints its subtree through the recursive
 * exportMenuRec. It then prints one line per Variable, with format details from the matching
 * register row. ExportBACnet and ExportBACnet2XML emit BACnet variables in ascending address
 * order, adding the name of the linked HMI menu item and unit or state info. ExportVariables joins
 * each Variable with its register, its menu item found by findMenuRec and its BACnet row; the
 * static methods share no state, and lang picks which numbered Name column is printed.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using PrivoMex.XML;

using Communication;
using BACnet;

namespace PrivoMex
{
    /// <summary>
    /// Every member is static and no field is kept, so the exports can be called in any order and
    /// each builds its result from scratch.
    /// </summary>
    class Export2
    {
        /// <summary>
        /// Returns two blocks: a "MENU:" block with one indented line per menu item below the ROOT
        /// item, then a "VARIABLES:" table with one row per entry of regList, in list order. lang
        /// 0, 1 and 2 choose Name1, Name2 or Name3; any other value leaves those names empty.
        /// </summary>
        public static string ExportHMI(CtrlConf data, int lang, ArrayList regList)
        {
            // The first row of type "ROOT" found in MenuItem is the start of the tree; later ROOT
            // rows are ignored.
            CtrlConf.MenuItemRow mQuery = null;
            foreach (CtrlConf.MenuItemRow query in data.MenuItem.Rows)
                if (query.Type == "ROOT")
                {
                    mQuery = query;
                    break;
                }

            // Only the children of ROOT are printed, each at depth 0, so the ROOT item itself gets
            // no line.
            CtrlConf.MenuItemRow[] ccDR = mQuery.GetMenuItemRows();

            string result = "MENU:\r\n";
            for (int i = 0; i < ccDR.Length; i++)
            {
                CtrlConf.MenuItemRow dr = ccDR[i];

                // Each call returns the child's own line plus the lines of all its descendants,
                // indented one tab more per level.
                result += exportMenuRec(0, dr, data, lang);
            }
            result += "\r\nVARIABLES:\r\n";
            result += "Address\tName\tFormat\tDescription\tInfo\r\n";
            // The foreach casts each element of regList to Variable, so an element of another type
            // throws InvalidCastException.
            foreach (Variable var in regList)
            {
                // The Address column is the Variable's Index, not a value taken from the register
                // row.
                int i = var.Index;
                result += i.ToString() + "\t";
                result += var.Name + "\t";

                // Here the register is matched by UID, while ExportVariables matches by the
                // register number No; the first matching row wins.
                CtrlConf.RegisterRow regRow = null;
                foreach(CtrlConf.RegisterRow query in data.Register.Rows)
                {
                    if(query.UID == var.UID)
                    {
                        regRow = query;
                        break;
                    }
                }
                // Without a matching register the Format column is left empty but its tab is still
                // written, so the columns stay aligned and Info ends up empty.
                if (regRow != null)
                {
                    result += regRow.Visual + "\t";
                }
                else
                {
                    result += "\t";
                }
                result += var.Description + "\t";

                if (regRow != null)
                {
                    // The Info column depends on the register's Visual format; a format not listed
                    // here adds nothing.
                    switch (regRow.Visual)
                    {
                        case "Fixed":
                           
                            // Read-only registers show only the unit; editable ones show max, min
                            // and increment.
                            if (regRow.Editable == 0)
                                result += regRow.SIunit;
                            else
                            {

                                // The format string gets one "0" per digit after the dot, e.g.
                                // DigitsAfterDot 2 gives "0.00"; with 0 it stays "0." and prints
                                // no decimals.
                                String fomStr = "0.";
                                for (int j = 0; j < regRow.DigitsAfterDot; j++)
                                    fomStr += "0";

                                // Fixed values are stored scaled by 256, so MaxVal 5760 prints as
                                // 5760 / 256 = 22.5, formatted "22.50" with two digits; ToString
                                // uses the current culture, so the separator can be a comma.
                                float val = regRow.MaxVal / 256F;
                                result += "max:" + val.ToString(fomStr) + regRow.SIunit;
                                val = regRow.MinVal / 256F;
                                result += " min:" + val.ToString(fomStr) + regRow.SIunit;
                                val = regRow.IncVal / 256F;
                                result += " inc:" + val.ToString(fomStr) + regRow.SIunit;

                            }
                            break;
                        case "Decimal":
                            if (regRow.Editable == 0)
                                result += regRow.SIunit;
                            else
                            {
                                // Decimal limits are printed as stored, without scaling.
                                result += "max:" + regRow.MaxVal + regRow.SIunit;
                                result += " min:" + regRow.MinVal + regRow.SIunit;
                                result += " inc:" + regRow.IncVal + regRow.SIunit;
                            }
                            break;
                        case "Hex":
                            if (regRow.Editable == 0)
                                result += regRow.SIunit;
                            else
                            {
                                // The hex text is padded to an even number of digits before "0x"
                                // is added: 255 gives "FF" and then "0xFF", while 4095 gives
                                // "FFF", then "0FFF" and "0x0FFF".
                                string str = regRow.MaxVal.ToString("X");
                                if (str.Length % 2 != 0)
                                    str = "0" + str;
                                str = "0x" + str;
                                result += "max:" + str + regRow.SIunit;
                                str = regRow.MinVal.ToString("X");
                                if (str.Length % 2 != 0)
                                    str = "0" + str;
                                str = "0x" + str;
                                result += " min:" + str + regRow.SIunit;
                                str = regRow.IncVal.ToString("X");
                                if (str.Length % 2 != 0)
                                    str = "0" + str;
                                str = "0x" + str;
                                result += " inc:" + str + regRow.SIunit;
                            }
                            break;
                        // CheckBoxes and RadioBoxes print the same bit count and do not look at
                        // Editable.
                        case "CheckBoxes":
                            result += "bits:" + regRow.Bits;
                            break;
                        case "RadioBoxes":
                            result += "bits:" + regRow.Bits;
                            break;
                        case "Enum":
                            // Each enum entry becomes "value: name, " and the trailing ", " is cut
                            // after the loop, e.g. entries 0 Off and 1 On give "0: Off, 1: On".
                            CtrlConf.EnumRow[] eles = regRow.GetEnumRows();

                            for (int j = 0; j < eles.Length; j++)
                            {
                                CtrlConf.EnumRow ele = eles[j];
                                String tmpStr = "";
                                // If reading the value or the name throws, the exception is
                                // swallowed and tmpStr keeps what was built so far (empty if the
                                // value read failed), so the entry is still written.
                                try
                                {
                                    tmpStr = ele.Value + ": ";
                                    switch (lang)
                                    {
                                        case 0:
                                            tmpStr += ele.Name1;
                                            break;
                                        case 1:
                                            tmpStr += ele.Name2;
                                            break;
                                        case 2:
                                            tmpStr += ele.Name3;
                                            break;
                                    }
                                }
                                catch (Exception ex)
                                {

                                }
                                result += tmpStr + ", ";
                            }
                            result = result.Substring(0, result.Length - 2);

                            break;
                    }
                }

                // Each variable row ends with CRLF, also when no register was found.
                result += "\r\n";
            }

            return result;
        }

        /// <summary>
        /// Returns a tab-separated table of the BACnet variables sorted by Address. Its columns are
        /// Type, Instance, Name, the Description in quotes, the HMI menu name, YES or NO for
        /// Editable, and unit or state info. lang 0 to 2 picks the menu name column.
        /// </summary>
        public static string ExportBACnet(BACnetConf data, CtrlConf hmi_data, byte lang)
        {
            string result = "BACNET OBJECTS:\r\n";
            result += "Type\tInstance\tName\tDescription\tHMI Name\tEditable\tInfo\r\n";

            // Each pass of the outer loop picks the row with the smallest Address above
            // last_address, a selection sort that needs no sorted copy of the table. Example:
            // addresses 7, 3, 12 are emitted as 3, 7, 12 over three passes.
            int last_address = -1;
            for (int j = 0; j < data.Variable.Count; j++)
            {
                // Start value of the search, so a row with Address 100000 or more is never picked.
                int min_address = 100000;
                BACnetConf.VariableRow varRow = null;
                foreach (BACnetConf.VariableRow query in data.Variable.Rows)
                {
                    // The test is strictly greater than last_address, so two rows with the same
                    // Address produce one line. The first of them in table order is taken, and the
                    // other is passed over on the next pass.
                    if (query.Address > last_address && query.Address < min_address)
                    {
                        min_address = query.Address;
                        varRow = query;
                    }
                }

                // When no row is left above last_address, varRow stays null and the remaining
                // passes write nothing.
                if(varRow != null)
                {
                    last_address = varRow.Address;

                    // varRow.Type is used directly as an index into the BACNET_OBJECT_TYPE name
                    // table.
                    result += BACnet.Name.BACNET_OBJECT_TYPE[varRow.Type] + "\t";
                    result += varRow.Address.ToString() + "\t";
                    result += varRow.Name + "\t";
                    result += "\"" + varRow.Description  + "\"\t";
                    // The HMI name comes from the first menu item whose RegUID equals this BACnet
                    // variable's UID; if none matches, the column stays empty.
                    foreach (CtrlConf.MenuItemRow menu_Row in hmi_data.MenuItem)
                    {
                        if (menu_Row.RegUID == varRow.UID)
                        {
                            switch (lang)
                            {
                                case 0:
                                    result += menu_Row.Name1;
                                    break;
                                case 1:
                                    result += menu_Row.Name2;
                                    break;
                                case 2:
                                    result += menu_Row.Name3;
                                    break;
                            }
                            // Leaves the menu loop after the first match; the breaks inside the
                            // switch only leave the switch.
                            break;
                        }
                    }
                    result += "\t";
                    if (varRow.Editable != 0)
                        result += "YES\t";
                    else
                        result += "NO\t";

                    // Only analog, integer and multi-state value objects get an Info text; other
                    // types leave the column empty.
                    switch (varRow.Type)
                    {
                        case (int)BACNET_OBJECT_TYPE.OBJECT_ANALOG_VALUE:
                        case (int)BACNET_OBJECT_TYPE.OBJECT_INTEGER_VALUE:
                            // BACnetUnitId and BACNET_ENGINEERING_UNITS are read as parallel
                            // arrays: the index of the unit id equal to SIunit selects the unit
                            // name. If nothing matches, no text is added.
                            for (int i = 0; i < BACnet.Name.BACnetUnitId.Length; i++)
                            {
                                if (BACnet.Name.BACnetUnitId[i] == varRow.SIunit)
                                {
                                    result += "SI unit: " + BACnet.Name.BACNET_ENGINEERING_UNITS[i];
                                    break;
                                }
                            }
                            break;
                        case (int)BACNET_OBJECT_TYPE.OBJECT_MULTI_STATE_VALUE:
                            // The state names are joined with commas and the last comma is cut;
                            // with no state rows the cut removes the space instead, leaving
                            // "States:".
                            BACnetConf.MultistateRow[] state_rows = varRow.GetMultistateRows();

                            result += "States: ";
                            foreach (BACnetConf.MultistateRow state_row in state_rows)
                            {
                                result += state_row.Name + ",";
                            }
                            result = result.Substring(0, result.Length - 1);
                          
                            break;
                    }

                    result += "\r\n";
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the same rows as ExportBACnet, in the same ascending Address order and with the
        /// same lookups. Each field goes into a new row of a BACnetObjectsExport dataset instead of
        /// into text, and the Description is stored without quotes.
        /// </summary>
        public static BACnetObjectsExport ExportBACnet2XML(BACnetConf data, CtrlConf hmi_data, byte lang)
        {
            BACnetObjectsExport export = new BACnetObjectsExport();

            // Same selection of the smallest Address above last_address as in ExportBACnet, with
            // the same 100000 limit and the same handling of equal addresses.
            int last_address = -1;
            for (int j = 0; j < data.Variable.Count; j++)
            {
                int min_address = 100000;
                BACnetConf.VariableRow varRow = null;
                foreach (BACnetConf.VariableRow query in data.Variable.Rows)
                {
                    if (query.Address > last_address && query.Address < min_address)
                    {
                        min_address = query.Address;
                        varRow = query;
                    }
                }

                if (varRow != null)
                {
                    last_address = varRow.Address;

                    // The row is created from the table but only becomes part of it at
                    // AddBACnetObjectRow below.
                    BACnetObjectsExport.BACnetObjectRow objectRow = export.BACnetObject.NewBACnetObjectRow();

                    objectRow.Type = BACnet.Name.BACNET_OBJECT_TYPE[varRow.Type];
                    objectRow.Instance= varRow.Address.ToString();
                    objectRow.Name = varRow.Name;
                    objectRow.Description = varRow.Description;

                    // Set first so the field holds an empty string when no menu item matches or
                    // lang is not 0 to 2.
                    objectRow.HMI_Name = "";
                    foreach (CtrlConf.MenuItemRow menu_Row in hmi_data.MenuItem)
                    {
                        if (menu_Row.RegUID == varRow.UID)
                        {
                            switch (lang)
                            {
                                case 0:
                                    objectRow.HMI_Name = menu_Row.Name1;
                                    break;
                                case 1:
                                    objectRow.HMI_Name = menu_Row.Name2;
                                    break;
                                case 2:
                                    objectRow.HMI_Name = menu_Row.Name3;
                                    break;
                            }
                            break;
                        }
                    }
                    if (varRow.Editable != 0)
                        objectRow.Editable = "YES\t";
                    else
                        objectRow.Editable = "NO\t";

                    // Info is assigned only for analog, integer and multi-state value objects; for
                    // other types it is not set here.
                    switch (varRow.Type)
                    {
                        case (int)BACNET_OBJECT_TYPE.OBJECT_ANALOG_VALUE:
                        case (int)BACNET_OBJECT_TYPE.OBJECT_INTEGER_VALUE:
                            for (int i = 0; i < BACnet.Name.BACnetUnitId.Length; i++)
                            {
                                if (BACnet.Name.BACnetUnitId[i] == varRow.SIunit)
                                {
                                    objectRow.Info = "SI unit: " + BACnet.Name.BACNET_ENGINEERING_UNITS[i];
                                    break;
                                }
                            }
                            break;
                        case (int)BACNET_OBJECT_TYPE.OBJECT_MULTI_STATE_VALUE:
                            BACnetConf.MultistateRow[] state_rows = varRow.GetMultistateRows();

                            // The state list is built in a local string and stored once; with no
                            // states the trim leaves "States:".
                            string tmp = "States: ";
                            foreach (BACnetConf.MultistateRow state_row in state_rows)
                            {
                                tmp+= state_row.Name + ",";
                            }
                            tmp = tmp.Substring(0, tmp.Length - 1);

                            objectRow.Info = tmp;
                            break;
                    }

                    // A row is added only when a variable was found, so the table gets at most one
                    // row per distinct Address.
                    export.BACnetObject.AddBACnetObjectRow(objectRow);
                }
            }

            return export;
        }

        /// <summary>
        /// Writes one line for a menu item, indented with deep_level tabs, then recurses into its
        /// children with deep_level + 1, giving a depth-first pre-order listing. Example: a
        /// grandchild of ROOT is called with deep_level 1, so its line starts with one tab.
        /// </summary>
        static string exportMenuRec(int deep_level, CtrlConf.MenuItemRow dr, CtrlConf data, int lang)
        {
            String result = "";
            for (int i = 0; i < deep_level; i++)
                result += "\t";

            // Only lang 0 to 2 are handled; another value writes the indentation with no name.
            switch (lang)
            {
                case 0:
                    result += dr.Name1;
                    break;
                case 1:
                    result += dr.Name2;
                    break;
                case 2:
                    result += dr.Name3;
                    break;
            }
            // Types not listed here get only their name on the line.
            switch (dr.Type)
            {
                case "Variable":
                    // The register is found by the item's RegUID; if none matches, the line holds
                    // only the name.
                    CtrlConf.RegisterRow regDataRow = null;
                    foreach (CtrlConf.RegisterRow _query in data.Register.Rows)
                        if (_query.UID == dr.RegUID)
                        {
                            regDataRow = _query;
                            break;
                        }
                    if (regDataRow != null)
                    {
                        // Example: register "T1" with Visual "Fixed" gives " (T1)  (Fixed " and
                        // the details follow, closed by ")" after the switch.
                        result += " (" + regDataRow.Name + ")  (" + regDataRow.Visual + " ";
                        switch (regDataRow.Visual)
                        {
                            case "Fixed":
                                if (regDataRow.Editable == 0)
                                    result += regDataRow.SIunit;
                                else
                                {
                                    String fomStr = "0.";
                                    for (int i = 0; i < regDataRow.DigitsAfterDot; i++)
                                        fomStr += "0";

                                    // Same scaling by 256 as in ExportHMI, e.g. IncVal 128 prints
                                    // as 0.5.
                                    float val = regDataRow.MaxVal / 256F;
                                    result += "max:" + val.ToString(fomStr) + regDataRow.SIunit;
                                    val = regDataRow.MinVal / 256F;
                                    result += " min:" + val.ToString(fomStr) + regDataRow.SIunit;
                                    val = regDataRow.IncVal / 256F;
                                    result += " inc:" + val.ToString(fomStr) + regDataRow.SIunit;

                                }
                                break;
                            case "Decimal":
                                if (regDataRow.Editable == 0)
                                    result += regDataRow.SIunit;
                                else
                                {
                                    result += "max:" + regDataRow.MaxVal + regDataRow.SIunit;
                                    result += " min:" + regDataRow.MinVal + regDataRow.SIunit;
                                    result += " inc:" + regDataRow.IncVal + regDataRow.SIunit;
                                }
                                break;
                            case "Hex":
                                if (regDataRow.Editable == 0)
                                    result += regDataRow.SIunit;
                                else
                                {
                                    string str = regDataRow.MaxVal.ToString("X");
                                    if (str.Length % 2 != 0)
                                        str = "0" + str;
                                    str = "0x" + str;
                                    result += "max:" + str + regDataRow.SIunit;
                                    str = regDataRow.MinVal.ToString("X");
                                    if (str.Length % 2 != 0)
                                        str = "0" + str;
                                    str = "0x" + str;
                                    result += " min:" + str + regDataRow.SIunit;
                                    str = regDataRow.IncVal.ToString("X");
                                    if (str.Length % 2 != 0)
                                        str = "0" + str;
                                    str = "0x" + str;
                                    result += " inc:" + str + regDataRow.SIunit;
                                }
                                break;
                            case "CheckBoxes":
                                result += "bits:" + regDataRow.Bits;
                                break;
                            case "RadioBoxes":
                                result += "bits:" + regDataRow.Bits;
                                break;
                            case "Enum":
                                // Unlike ExportHMI, only the names are listed, separated by
                                // commas, and the last comma is cut.
                                CtrlConf.EnumRow[] eles = regDataRow.GetEnumRows();

                                foreach (CtrlConf.EnumRow ele in eles)
                                {
                                    String tmpStr = "";
                                    // A failing name read is swallowed, so the entry is written
                                    // with an empty name.
                                    try
                                    {
                                        switch (lang)
                                        {
                                            case 0:
                                                tmpStr = ele.Name1;
                                                break;
                                            case 1:
                                                tmpStr = ele.Name2;
                                                break;
                                            case 2:
                                                tmpStr = ele.Name3;
                                                break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                    result += tmpStr + ",";
                                }
                                result = result.Substring(0, result.Length - 1);

                                break;
                        }

                        result += ")";
                    }
                    break;
                case "SoftInfo":
                    result += " (Application Software Information)";
                    break;
                // These date and time types print only their type name in brackets and use no
                // register.
                case "Date (RTC)":
                case "Date":
                case "Date (DD)":
                case "Date (DoW)":
                case "Time (RTC)":
                case "Time":
                    result += " (" + dr.Type + ")";
                    break;
                // These types also print the name of their linked register, looked up by RegUID as
                // for a "Variable" item.
                case "Date (DD-MM-YY)":
                case "Date (DD-MM)":
                case "Time (hh:mm.ss)":
                    result += " (" + dr.Type + " ";
                    // The variable declared in the "Variable" case is in scope here but not
                    // assigned, so it must be set before the search.
                    regDataRow = null;
                    foreach (CtrlConf.RegisterRow _query in data.Register.Rows)
                        if (_query.UID == dr.RegUID)
                        {
                            regDataRow = _query;
                            break;
                        }
                    if (regDataRow != null)
                    {
                        result += regDataRow.Name + ")";
                    }
                    break;
            }
            // The line break is written before the children so each child starts on its own line.
            result += "\r\n";
            // Children come from GetMenuItemRows; an item with none ends the recursion.
            CtrlConf.MenuItemRow[] ccDR = dr.GetMenuItemRows();
            for (int i = 0; i < ccDR.Length; i++)
            {
                CtrlConf.MenuItemRow _dr = ccDR[i];
                result += exportMenuRec(deep_level + 1, _dr, data, lang);
            }

            return result;
        }

        /// <summary>
        /// Returns a tab-separated table with one row per entry of regList: BACnet address, Modbus
        /// address, name, menu name, value details, BACnet type, Modbus type and access. lang 0 to
        /// 8 choose Name1 to Name9 for menu and enum names. At the end every comma in the text is
        /// turned into a dot.
        /// </summary>
        public static string ExportVariables(CtrlConf data, BACnetConf bac_data, int lang, ArrayList regList)
        {
            String result = "";

            // The ROOT item is where findMenuRec starts its search for each variable.
            CtrlConf.MenuItemRow mQuery = null;
            foreach (CtrlConf.MenuItemRow query in data.MenuItem.Rows)
                if (query.Type == "ROOT")
                {
                    mQuery = query;
                    break;
                }

            

            // In the rows below, the Description column holds the menu item name and the State
            // column holds the format details of the register.
            result += "BACnet addr\tModbus addr\tName\tDescription\tState\t"
                + "BACnet type\tModbus type\t"
                + "Accessibility\r\n";

            foreach (Variable var in regList)
            {
                result += var.Index + "\t";
                // Example: Index 5 gives Modbus address 10.
                result += (var.Index * 2) + "\t";    // index1 = value2
                result += var.Name + "\t";

                // Depth-first search from ROOT for the first "Variable" item whose register number
                // No equals var.Index; a null result leaves the column empty.
                CtrlConf.MenuItemRow query_row = findMenuRec(var.Index, mQuery, data, lang);
                if (query_row != null)
                {
                    switch (lang)
                    {
                        case 0:
                            result += query_row.Name1;
                            break;
                        case 1:
                            result += query_row.Name2;
                            break;
                        case 2:
                            result += query_row.Name3;
                            break;
                        case 3:
                            result += query_row.Name4;
                            break;
                        case 4:
                            result += query_row.Name5;
                            break;
                        case 5:
                            result += query_row.Name6;
                            break;
                        case 6:
                            result += query_row.Name7;
                            break;
                        case 7:
                            result += query_row.Name8;
                            break;
                        case 8:
                            result += query_row.Name9;
                            break;
                    }
                }
                result += "\t";

                // Here the register is matched by its number No against var.Index, not by UID as
                // in ExportHMI.
                CtrlConf.RegisterRow regRow = null;
                foreach(CtrlConf.RegisterRow query in data.Register.Rows)
                {
                    if(query.No == var.Index)
                    {
                        regRow = query;
                        break;
                    }
                }
                
                // Set only for an Enum register with exactly two entries, and then adds a coil
                // address to the Modbus type column.
                bool enumCoil = false;
                if (regRow != null)
                {
                    switch (regRow.Visual)
                    {
                        case "Fixed":
                            // The Fixed text always starts with a fixed note on the 256 scaling,
                            // followed by the limits when the register is editable.
                            result +="1"+regRow.SIunit+" = 256 (22.5"+regRow.SIunit+" = 22.5*256 = 5760 = 0x1680) ";
                            if (regRow.Editable != 0)
                            {
                                String fomStr = "0.";
                                for (int i = 0; i < regRow.DigitsAfterDot; i++)
                                    fomStr += "0";

                                // Example: MinVal -2560 with DigitsAfterDot 1 prints "-10.0".
                                float val = regRow.MaxVal / 256F;
                                result += "max:" + val.ToString(fomStr) + regRow.SIunit + " / ";
                                val = regRow.MinVal / 256F;
                                result += "min:" + val.ToString(fomStr) + regRow.SIunit + " / ";
                                val = regRow.IncVal / 256F;
                                result += "inc:" + val.ToString(fomStr) + regRow.SIunit;
                            }
                            break;
                        case "Decimal":
                            result+="Integer / Decimal";
                            // The unit is shown in brackets only when it is non-null and
                            // non-empty, while the limits still append SIunit right after each
                            // number.
                            if (regRow.SIunit!=null && regRow.SIunit.Length > 0)
                                result += " ["+regRow.SIunit+"]";
                            
                            result += " ";
                            if (regRow.Editable != 0)
                            {
                                result += "max:" + regRow.MaxVal + regRow.SIunit + " / ";
                                result += "min:" + regRow.MinVal + regRow.SIunit + " / ";
                                result += "inc:" + regRow.IncVal + regRow.SIunit;
                            }
                            break;
                        case "Hex":
                            result += "Hexadecimal";
                            if (regRow.SIunit!=null && regRow.SIunit.Length > 0)
                                result += " ["+regRow.SIunit+"]";

                            result+=" ";
                            if (regRow.Editable != 0)
                            {
                                string str = regRow.MaxVal.ToString("X");
                                if (str.Length % 2 != 0)
                                    str = "0" + str;
                                str = "0x" + str;
                                result += "max:" + str + regRow.SIunit + " / ";
                                str = regRow.MinVal.ToString("X");
                                if (str.Length % 2 != 0)
                                    str = "0" + str;
                                str = "0x" + str;
                                result += "min:" + str + regRow.SIunit + " / ";
                                str = regRow.IncVal.ToString("X");
                                if (str.Length % 2 != 0)
                                    str = "0" + str;
                                str = "0x" + str;
                                result += "inc:" + str + regRow.SIunit;
                            }
                            break;
                        case "CheckBoxes":
                            result += "bits:" + regRow.Bits;
                            break;
                        case "RadioBoxes":
                            result += "bits:" + regRow.Bits;
                            break;
                        case "Enum":
                            // Each entry becomes "value - name", joined with " / ", e.g. 0 Off and
                            // 1 On give "0 - Off / 1 - On".
                            CtrlConf.EnumRow[] eles = regRow.GetEnumRows();

                            foreach (CtrlConf.EnumRow ele in eles)
                            {
                                String tmpStr = ele.Value + " - ";
                                try
                                {
                                    switch (lang)
                                    {
                                        case 0:
                                            tmpStr += ele.Name1;
                                            break;
                                        case 1:
                                            tmpStr += ele.Name2;
                                            break;
                                        case 2:
                                            tmpStr += ele.Name3;
                                            break;
                                        case 3:
                                            tmpStr += ele.Name4;
                                            break;
                                        case 4:
                                            tmpStr += ele.Name5;
                                            break;
                                        case 5:
                                            tmpStr += ele.Name6;
                                            break;
                                        case 6:
                                            tmpStr += ele.Name7;
                                            break;
                                        case 7:
                                            tmpStr += ele.Name8;
                                            break;
                                        case 8:
                                            tmpStr += ele.Name9;
                                            break;
                                    }
                                }
                                catch (Exception ex)
                                {

                                }
                                result += tmpStr + " / ";
                            }
                            
                            // The trailing " / " is cut only when at least one entry was written.
                            if (eles.Length > 0)
                                result = result.Substring(0, result.Length - 3);

                            if (eles.Length == 2)
                                enumCoil = true;
                            
                            break;
                    }
                }

                result += "\t";

                // The BACnet row is found by the register's UID, so a variable without a register
                // gets no BACnet type.
                BACnetConf.VariableRow bac_var_row = null;
                if (regRow != null)
                {
                    foreach (BACnetConf.VariableRow query in bac_data.Variable.Rows)
                    {
                        if (query.UID== regRow.UID)
                        {
                            bac_var_row = query;
                            break;
                        }
                    }
                }

                if (bac_var_row != null)
                {
                    result += BACnet.Name.BACNET_OBJECT_TYPE[bac_var_row.Type];
                }
                result += "\t";

                result += "Register";
                // Example: Index 5 with a two-entry enum gives "Register / Coil:160".
                if (enumCoil)
                    result += " / Coil:"+(var.Index*32);

                result += "\t";
                result += "R";
                // Write access is listed only for a found register with non-zero Editable;
                // otherwise the column is just "R".
                if (regRow!=null && regRow.Editable != 0)
                    result += " / W";
                
                result += "\r\n";
            }

            // Replaces every comma in the whole table, including decimal separators printed by the
            // current culture and any commas in names or descriptions.
            result = result.Replace(',', '.');

            return result;
        }
        /// <summary>
        /// Depth-first search of the menu tree under dr for a "Variable" item whose register, found
        /// by RegUID, has No equal to var_addr. Returns the first match in child order, or null.
        /// </summary>
        static CtrlConf.MenuItemRow findMenuRec(int var_addr, CtrlConf.MenuItemRow dr,CtrlConf data, int lang)
        {
            CtrlConf.MenuItemRow result = null;

            // A "Variable" item is a leaf for this search, so its children, if any, are not
            // visited.
            if (dr.Type == "Variable")
            {
                CtrlConf.RegisterRow regDataRow = null;
                foreach (CtrlConf.RegisterRow query in data.Register.Rows)
                    if (query.UID == dr.RegUID)
                    {
                        regDataRow = query;
                        break;
                    }
                if (regDataRow != null)
                {
                    if (regDataRow.No == var_addr)
                    {
                        result = dr;
                        // Returning here ends this call at once, and the caller's loop then stops
                        // scanning the remaining siblings.
                        return result;
                    }
                }
            }
            else
            {
                CtrlConf.MenuItemRow[] ccDR = dr.GetMenuItemRows();
                for (int i = 0; i < ccDR.Length; i++)
                {
                    CtrlConf.MenuItemRow _dr = ccDR[i];
                    result = findMenuRec(var_addr,_dr, data,lang);

                    // Stops at the first child subtree with a match, so earlier children win over
                    // later ones.
                    if (result != null)
                        break;
                }
            }

            return result;
        }
    }
}
