/*
 * Defines the alarm block, with four digital inputs (set, on/off, class, confirm), two digital
 * outputs (state, confirmation) and 32 units of memory. GetSourceCode gives the C signature of the
 * block, and WriteAlarms writes the shared list of alarm names to a binary file as an offset table
 * followed by the names.
 */
namespace PrivoMex
{
    public class Alarm : Basic
    {
        
        public Alarm()
        {
        }

        public Alarm(string n, string d, Macro pm) : base(ObjectType.Alarm, n, d, pm)
        {
            //inputs
            IOPin iop = new IOPin(IOType.DI, 0, PinOrient.Left, "set", "Set alarm.", "", this);
            I_list.Add(iop);
            iop = new IOPin(IOType.DI, 1, PinOrient.Left, "on/off", "Alarm turn on/off (set as active).", "", this);
            I_list.Add(iop);  
            iop = new IOPin(IOType.DI, 2, PinOrient.Left, "class", "Alarm class:\r\n0 - manual reset,\r\n1 - autoreset.","", this);
            I_list.Add(iop);
            iop = new IOPin(IOType.DI, 3, PinOrient.Left, "conf", "Confirm alarm.", "", this);
            I_list.Add(iop);
            // Stores the count of the four inputs in the first pin-count slot, and noIO[2] holds
            // the outputs. Basic numbers each new pin on a side from these counts.
            noIO[0] = 4;
            //outputs
            iop = new IOPin(IOType.DO, 0, PinOrient.Right, "state", "Current alarm state.", "", this);
            O_list.Add(iop);
            iop = new IOPin(IOType.DO, 1, PinOrient.Right, "conf", "Determine alarm confirmation.", "", this);
            O_list.Add(iop);              
            noIO[2] = 2;
            // Basic derives the same value from the signature: the single API_GlobalAlarm
            // parameter counts 32, and the plain API_Digital parameters count nothing.
            Mem = 32;
        }

        public static string GetSourceCode()
        {
            string ex = "void ALARM(API_Digital set, API_Digital onoff, API_Digital clas, API_Digital confirm, API_Digital *state, API_Digital *conf, API_GlobalAlarm ga)";
            return ex;
        }

        public static void WriteAlarms(string filename)
        {
            System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Create);
            // With no names, the file is just one zero byte.
            if (Common.AlarmsNames.Count == 0)
            {
                fs.WriteByte((byte)0); 
                fs.Close();
                return;
            }

            // The header has one two-byte offset per name, low byte first. The first value is
            // count*2-2, and each next value adds the previous name's length minus one.
            int offset = Common.AlarmsNames.Count * 2 - 2;
            foreach (string stname in Common.AlarmsNames)
            {
                fs.WriteByte((byte)offset);
                fs.WriteByte((byte)(offset >> 8));  
                offset += stname.Length - 1;
            }
            foreach (string stname in Common.AlarmsNames)
            {
                // Each name follows as a one-byte length, then one byte per character as converted
                // by UTFcode.UTF2LCD.
                fs.WriteByte((byte)stname.Length); 
                for (int j = 0; j < stname.Length; j++)
                {
                    fs.WriteByte(UTFcode.UTF2LCD(stname[j]));
                }
            }            
            fs.Close();
        }        
    }
}
