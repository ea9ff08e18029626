/*
 * Reads a port name, current speed, new speed and device address from the command line. Opens the
 * port at the current speed through SerialCom and sends one request holding the address, the
 * constant 0x7E and the new speed's table index. It then waits briefly for a reply and closes the
 * port; bad or missing arguments print usage text instead.
 */
using System;

namespace AutoUpdate
{
    class MainClass
    {
        /// <summary>
        /// Parallel to Boudrate: the name at position i selects the rate at position i, and i
        /// itself is the value the device is sent.
        /// </summary>
        public static string[] BoudrateName = 
        {
            "2k4",
            "4k8",
            "9k6",
            "14k4",
            "19k2",
            "28k8",
            "38k4",
            "57k6",
            "76k8",
            "115k2"
        };

        public static uint[] Boudrate =
        {
            2400,
            4800,
            9600,
            14400,
            19200,
            28800,
            38400,
            57600,
            76800,
            115200
        };

        [STAThread]
        static void Main(string[] args)
        {
            string port;
            int curbaud = 0;
            int newbaud = 0;
            byte addr;
            int idx = 0;

            try
            {

                // A missing argument throws IndexOutOfRangeException, which the catch turns into
                // the usage text.
                port = args[idx++];

                int i = 0;
                for (i = 0; i < BoudrateName.Length; i++)
                {
                    if (args[idx] == BoudrateName[i])
                    {
                        idx++;
                        curbaud = i;
                        break;
                    }
                }
                // An unknown name still consumes its argument and falls back to index 2, so "abc"
                // means 9600; the new speed below is handled the same way.
                if (i == BoudrateName.Length)
                {
                    idx++;
                    curbaud = 2;
                }

                for (i = 0; i < BoudrateName.Length; i++)
                {
                    if (args[idx] == BoudrateName[i])
                    {
                        idx++;
                        newbaud = i;
                        break;
                    }
                }
                if (i == BoudrateName.Length)
                {
                    idx++;
                    newbaud = 2;
                }

                // Byte.Parse rejects anything outside 0..255, e.g. "300", which ends in the usage
                // text.
                addr = Byte.Parse(args[idx++]);
            }
            catch (Exception)
            {
                System.Console.WriteLine("use: RS485set.exe com_port cur_speed speed_to_set dev_addr");
                System.Console.WriteLine();
                System.Console.WriteLine("com_port      communication port (eg. USB/COMx)");
                System.Console.WriteLine("cur_speed     current communication speed of serial connection (choose: 9k6 / 14k4 / 19k2 / 28k8 / 38k4 / 57k6 / 76k8 / 115k2)");
                System.Console.WriteLine("speed_to_set  communication speed to set (choose: 9k6 / 14k4 / 19k2 / 28k8 / 38k4 / 57k6 / 76k8 / 115k2)");
                System.Console.WriteLine("dev_addr      device address");
                System.Console.WriteLine();
                System.Console.WriteLine("Press enter key");
                System.Console.Read();
                return;
            }

            try
            {
                bool isOpen = SerialCom.Open(port, "", "", 0, false, Boudrate[curbaud], 200);
                if (isOpen == false)
                {
                    System.Console.WriteLine("Can't open communication port!\nPlease check connection.");
                    System.Console.WriteLine("Press enter key");
                    System.Console.Read();
                    return;
                }

                byte[] buff;
                buff = new byte[SerialCom.MAX_BUFF_LEN];

                buff[0] = addr;
                buff[1] = 0x7E;
                // The index, not the rate, is sent: 115k2 goes out as 9. Send then appends two CRC
                // bytes, so five bytes go on the wire.
                buff[2] = (byte)newbaud;

                SerialCom.Send(buff, 3);
                // The reply, if any, is read with the 200 ms wait given to Open.
                SerialCom.Recive(ref buff);
                SerialCom.Close();
            }
            catch (Exception ex)
            {
                SerialCom.Close();
                System.Console.WriteLine(ex.Message);
                System.Console.WriteLine("Press enter key");
                System.Console.Read();
            }
        }
    }
}
