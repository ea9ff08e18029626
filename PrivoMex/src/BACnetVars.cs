using System;
using System.IO;
using System.Linq;

namespace PrivoMex
{
    /// <summary>
    /// Converts the XML variable configuration into one binary table: a 16-bit count, then one
    /// 16-bit pointer per variable, then the variable records in ascending address order. All
    /// multi-byte values are little-endian.
    /// </summary>
    class BACnetVars
    {
        // Generates binary file with BACnet variable data described
        // in XML file
        public static void WriteVariables(string in_filename, string out_filename)
        {
            XML.BACnetConf conf = new XML.BACnetConf();
            FileStream outfile;

            // Create output file
            try
            {
                // Any failure to create the output file or to read the XML is passed on to the
                // caller, leaving an empty output file when only the XML read failed.
                outfile = new FileStream(out_filename, FileMode.Create);
            }
            catch (System.Exception)
            {
                throw;
            }

            try
            {
                conf.ReadXml(in_filename);

            }
            catch (System.Exception)
            {
                outfile.Close();
                throw;
            }


            // Pointers and records are built in two separate files and joined at the end, because
            // the pointer table must precede records whose sizes are known only after writing
            // them.
            FileStream temp0 = new FileStream(out_filename + "_tmp0", FileMode.Create);
            FileStream temp1 = new FileStream(out_filename + "_tmp1", FileMode.Create);

            int i = 0, lastaddr = -1, tmp = 0;
            int count = conf.Variable.Rows.Cast<XML.BACnetConf.VariableRow>().Where(r => r.Address >= 0 && r.Address < 0xFFFF).Select(r => r.Address).Distinct().Count();

            // write variables to temporary files
            temp0.WriteByte((byte)count);
            // The count is stored in 16 bits, so more than 65535 rows would wrap.
            temp0.WriteByte((byte)(count >> 8));
            
            for (i = 0; i < conf.Variable.Rows.Count; i++)
            {
                XML.BACnetConf.VariableRow item = null;
                // Rows with an address of 0xFFFF or more are never selected, and rows sharing an
                // address are emitted only once, so such rows are dropped and the header count
                // covers only the rows emitted.
                int minaddr = 0xFFFF;

                // Find next variable with smallest adress in XML-table
                foreach (XML.BACnetConf.VariableRow _item in conf.Variable.Rows)
                {
                    if (_item.Address > lastaddr && _item.Address < minaddr )
                    {
                        item = _item;
                        minaddr = item.Address;
                    }
                }

                if (item != null)
                {
                    lastaddr = item.Address;

                    // Each pointer is relative to its own position: the remaining pointer bytes
                    // after this one plus the record bytes already written. For example, with 3
                    // variables the first pointer is 3*2-0-2+0 = 4, which skips the two following
                    // pointers.
                    int ptr = (count * 2) - (i*2) - 2 + tmp;
                    // Write pointer to variable defination in file tmp1
                    temp0.WriteByte((byte)ptr);
                    temp0.WriteByte((byte)(ptr >> 8));
                    // tmp counts record bytes written so far and feeds the next pointer; every
                    // byte written to temp1 must be added here or later pointers shift.
                    tmp += 2;

                    // Type
                    temp1.WriteByte((byte)item.Type);
                    temp1.WriteByte((byte)(item.Type >> 8));

                    // Address
                    temp1.WriteByte((byte)item.Address);
                    temp1.WriteByte((byte)(item.Address >> 8));
                    // The two Type bytes are counted together with the address, since tmp already
                    // received 2 after the pointer.
                    tmp += 2;

                    // Flags (Editable yes/no)
                    int flags = 0;
                    if (item.Editable != 0)
                    {
                        flags |= 1 << 0;
                    }
                    temp1.WriteByte((byte)flags);
                    tmp += 1;

                    // Name
                    temp1.WriteByte((byte)item.Name.Length);
                    for (int j = 0; j < item.Name.Length; j++)
                    {
                        temp1.WriteByte(UTFcode.UTF2LCD(item.Name[j]));
                    }
                    tmp += item.Name.Length + 1;

                    // Description
                    temp1.WriteByte((byte)item.Description.Length);
                    for (int j = 0; j < item.Description.Length; j++)
                    {
                        temp1.WriteByte(UTFcode.UTF2LCD(item.Description[j]));
                    }
                    tmp += item.Description.Length + 1;

                    // Only the types below carry extra fields; records of any other type end after
                    // the description.
                    switch (item.Type)
                    {
                        // Analog value and integer value
                        case 45:
                        case 2:
                            temp1.WriteByte((byte)item.SIunit);
                            temp1.WriteByte((byte)(item.SIunit >> 8));
                            tmp += 2;
                            break;

                        // Binary value
                        case 5:
                            temp1.WriteByte((byte)item.BitNo);
                            tmp += 1;
                            break;

                        // Bitstring value
                        case 39:
                            temp1.WriteByte((byte)item.Bits);
                            tmp += 1;
                            break;

                        // Multistate value
                        case 19:
                            XML.BACnetConf.MultistateRow[] multistaterows = item.GetMultistateRows();

                            temp1.WriteByte((byte)multistaterows.Length);
                            tmp += 1;
                            foreach (XML.BACnetConf.MultistateRow stateitem in multistaterows)
                            {
                                // Each state value is written as four bytes, followed by a
                                // length-prefixed name.
                                temp1.WriteByte((byte)stateitem.Value);
                                temp1.WriteByte((byte)(stateitem.Value >> 8));
                                temp1.WriteByte((byte)(stateitem.Value >> 16));
                                temp1.WriteByte((byte)(stateitem.Value >> 24));
                                tmp += 4;
                                temp1.WriteByte((byte)stateitem.Name.Length);
                                for (int j = 0; j < stateitem.Name.Length; j++)
                                {
                                    temp1.WriteByte(UTFcode.UTF2LCD(stateitem.Name[j]));
                                }
                                tmp += stateitem.Name.Length + 1;
                            }
  
                            break;
                    }

                }
                
            }

            // Write variable meta data from tmp0 and variable definations from tmp1
            // to output file
            temp0.Close();
            temp1.Close();

            // The temporary files are copied byte by byte in order, pointers first, so the pointer
            // offsets stay valid.
            int c;
            temp0 = new FileStream(out_filename + "_tmp0", FileMode.Open);
            while ((c = temp0.ReadByte()) > -1)
            {
                outfile.WriteByte((byte)c);
            }
            temp0.Close();

            temp1 = new FileStream(out_filename + "_tmp1", FileMode.Open);
            while ((c = temp1.ReadByte()) > -1)
            {
                outfile.WriteByte((byte)c);
            }
            temp1.Close();
            outfile.Close();

            // Delete temporary files
            File.Delete(out_filename + "_tmp0");
            File.Delete(out_filename + "_tmp1");

        }
    }
}
