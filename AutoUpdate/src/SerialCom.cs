/*
 * Carries frames over one of four transports chosen by the port string: "USB" calls the FTD2XX
 * native library on device 0, "TCP" uses a listener or client socket, "UDP" uses a bound datagram
 * socket, and any other name opens a SerialPort. All state lives in static fields, so the process
 * has one connection at a time and Open must run before Send or Recive. Send appends a 16-bit CRC
 * to each outgoing frame. Recive waits up to Delay for data, collects bytes until the count stops
 * growing, and checks the trailing CRC to report the payload length or a negative value. Close
 * dispatches on the same Port string.
 */
using System;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;

namespace AutoUpdate
{
    class SerialCom
    {
        private const byte FT_BITS_8 = 8;
        private const byte FT_BITS_7 = 7;
        private const byte FT_BITS_6 = 6;
        private const byte FT_BITS_5 = 5;

        private const byte FT_STOP_BITS_1 = 0;
        private const byte FT_STOP_BITS_1_5 = 1;
        private const byte FT_STOP_BITS_2 = 2;

        private const byte FT_PARITY_NONE = 0;
        private const byte FT_PARITY_ODD = 1;
        private const byte FT_PARITY_EVEN = 2;
        private const byte FT_PARITY_MARK = 3;
        private const byte FT_PARITY_SPACE = 4;

        /// <summary>
        /// Largest frame Recive will read, CRC included; callers size their buffers with it.
        /// </summary>
        public const int MAX_BUFF_LEN = 288;

        /// <summary>
        /// Members take implicit values from 0 upward by position, so FT_OK is 0, and native
        /// results are compared against it.
        /// </summary>
        enum FT_STATUS
        {
            FT_OK,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,

            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            FT_OTHER_ERROR
        };

        /// <summary>
        /// Handle filled in by FT_Open and passed to every other FTD2XX call.
        /// </summary>
        static uint ftdidevice;

        static SerialPort IOPort;
        /// <summary>
        /// Port selects the branch in Open, Close, Send and Recive; it is compared with == to
        /// "USB", "TCP" and "UDP", so the match is case-sensitive.
        /// </summary>
        static string Port;
        /// <summary>
        /// Delay is the wait in milliseconds for the first bytes of a reply. ReciveCheckInterval is
        /// the pause between byte-count checks that decide a frame has ended, and it is also the
        /// SerialPort read/write timeout.
        /// </summary>
        static int Delay;
        static int ReciveCheckInterval = 100;

        static bool IsServer;
        static Socket socket;
        static TcpListener myList;
        static TcpClient tcpClient;

        /// <summary>
        /// Target for UDP sends; ReceiveFrom overwrites it with the sender of the last datagram, so
        /// later sends go to whoever spoke last.
        /// </summary>
        static EndPoint endPointRemote;

        [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Open(uint uiPort, ref uint ftHandle);
        [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Close(uint ftHandle);
        [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Read(uint ftHandle, byte[] lpBuffer, uint dwBytesToRead, ref uint lpdwBytesReturned);
        [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Write(uint ftHandle, byte[] lpBuffer, uint dwBytesToRead, ref uint lpdwBytesWritten);
        [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetBaudRate(uint ftHandle, uint dwBaudRate);
        [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetDataCharacteristics(uint ftHandle, byte uWordLength, byte uStopBits, byte uParity);
        [System.Runtime.InteropServices.DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_GetStatus(uint ftHandle, ref uint lpdwAmountInRxQueue, ref uint lpdwAmountInTxQueue, ref uint lpdwEventStatus);

        /// <summary>
        /// Lists OS serial port names only; the "USB", "TCP" and "UDP" choices never appear in it.
        /// </summary>
        public static string[] GetAvailablePorts()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// Changes the first-byte wait used by later Recive calls, and the TCP client stream
        /// timeouts set in Recive and Send.
        /// </summary>
        public static void SetDelay(int d)
        {
            Delay = d;
            // UDP waits on the socket's own timeout, so it follows the new delay too.
            if (Port == "UDP" && socket != null)
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, Delay);
        }

        /// <summary>
        /// Reflected CRC-16: starts at 0xFFFF, XORs each byte into the low end and shifts right
        /// eight times, XORing in 0xA001 whenever a 1 bit drops out.
        /// </summary>
        private static ushort calcCRC(byte[] buff, uint l)
        {
            ushort wCRC = 0xFFFF, i = 0;

            // Lengths over 284 (0x11E - 2) are treated as 284, so bytes past that never affect the
            // result.
            if (l > 0x11E - 2)
            {
                l = 0x11E - 2;
            }

            for (int j = 0; j < l; j++)
            {
                wCRC ^= buff[j];

                for (i = 0; i < 8; i++)
                {
                    if ((wCRC & 0x0001) == 1)
                    {
                        wCRC = (ushort)((wCRC >> 1) ^ 0xA001);
                    }
                    else
                    {
                        wCRC = (ushort)(wCRC >> 1);
                    }
                }
            }

            return wCRC;
        }

        /// <summary>
        /// Returns false when the FTDI device won't open or no TCP server connection arrives within
        /// 5000 ms; other failures throw. Only the arguments for the chosen transport are used,
        /// e.g. boudrate for USB and serial, and the addresses and IPport for TCP and UDP.
        /// </summary>
        public static bool Open(string port, string localAddr, string remoteAddr, int IPport, bool isServer, uint boudrate, int delay)
        {
            Port = port;
            IsServer = isServer;
            Delay = delay;

            // Close runs after Port has been replaced, so it releases the handles belonging to the
            // newly chosen transport kind.
            Close();

            System.IAsyncResult result;

            if (Port == "USB")
            {
                try
                {
                    FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;

                    // Opens FTDI device index 0, the first one the driver enumerates.
                    ftStatus = FT_Open(0, ref ftdidevice);

                    if (ftStatus != FT_STATUS.FT_OK)
                    {
                        return false;
                    }

                    ftStatus = FT_SetBaudRate(ftdidevice, boudrate);
                    // Frame format is 8 data bits, 2 stop bits and no parity, the same as in the
                    // SerialPort branch.
                    ftStatus = FT_SetDataCharacteristics(ftdidevice, FT_BITS_8, FT_STOP_BITS_2, FT_PARITY_NONE);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else if (Port == "TCP")
            {
                if (IsServer == true)
                {
                    try
                    {
                        myList = new TcpListener(Dns.GetHostAddresses(localAddr)[0], IPport);
                        myList.Start();

                        // Spins without sleeping for up to 5000 ms waiting for a connection; int
                        // subtraction of TickCount stays correct across its wraparound.
                        int dT = Environment.TickCount;

                        while (myList.Pending() == false && (Environment.TickCount - dT) < 5000) ;
                        dT = Environment.TickCount - dT;

                        if (myList.Pending() == true)
                        {
                            // Only one peer is accepted; its socket serves Send and Recive in
                            // server mode.
                            socket = myList.AcceptSocket();
                        }
                        else
                        {
                            myList.Stop();
                            return false;
                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }
                else
                {
                    tcpClient = new TcpClient();
                    tcpClient.ReceiveTimeout = Delay;
                    tcpClient.SendTimeout = Delay;
                    // Connects asynchronously so the wait can be capped at 5000 ms; on timeout the
                    // client is closed and TimeoutException is thrown.
                    result = tcpClient.BeginConnect(Dns.GetHostAddresses(remoteAddr)[0], IPport, null, null);

                    try
                    {
                        if (!result.AsyncWaitHandle.WaitOne(5000, false))
                        {
                            tcpClient.Close();
                            throw new TimeoutException();
                        }
                        tcpClient.EndConnect(result);
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }
            }
            else if (Port == "UDP")
            {
                try
                {
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    socket.Bind(new IPEndPoint(Dns.GetHostAddresses(localAddr)[0], IPport));
                    // The same IPport is used for both the local bind and the remote target.
                    endPointRemote = new IPEndPoint(Dns.GetHostEntry(remoteAddr).AddressList[0], IPport);
                    // ReceiveFrom in Recive blocks at most Delay ms and then throws
                    // SocketException.
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, Delay);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            else
            {
                try
                {
                    // 8 data bits, two stop bits, no parity; read and write timeouts use the 100
                    // ms check interval.
                    IOPort = new SerialPort(port, (int)boudrate, Parity.None, 8, StopBits.Two);
                    if (IOPort == null)
                    {
                        return false;
                    }

                    IOPort.ReadTimeout = ReciveCheckInterval;
                    IOPort.WriteTimeout = ReciveCheckInterval;
                    IOPort.Open();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            return true;
        }

        /// <summary>
        /// Closes only the handles of the transport named by Port, leaving handles of other kinds
        /// as they are. The null checks let it run before anything was opened.
        /// </summary>
        public static void Close()
        {
            try
            {
                if (Port == "USB")
                {
                    FT_Close(ftdidevice);
                }
                else if (Port == "TCP")
                {
                    if (socket != null)
                    {
                        socket.Close();
                    }

                    if (myList != null)
                    {
                        myList.Stop();
                    }

                    if (tcpClient != null)
                    {
                        tcpClient.Close();
                    }
                }
                else if (Port == "UDP")
                {
                    if (socket != null)
                    {
                        socket.Close();
                    }
                }
                else
                {
                    if (IOPort != null)
                    {
                        IOPort.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Fills buff and returns the payload length (bytes received minus the two CRC bytes) when
        /// the CRC matches, 0 when nothing arrived, and the negated byte count otherwise. Example:
        /// a 5-byte reply with a good CRC returns 3, and a 2-byte reply returns -2.
        /// </summary>
        public static int Recive(ref byte[] buff)
        {
            uint dwRxB = 0, dwOldRxB, dwTemp;
            int t;
            if (Port == "USB")
            {
                dwTemp = 0;
                t = Environment.TickCount;

                do
                {
                    // Polls the driver's receive queue without sleeping until 3 bytes are waiting
                    // or Delay runs out.
                    FT_GetStatus(ftdidevice, ref dwRxB, ref dwTemp, ref dwTemp);
                }
                while (dwRxB < 3 && (Environment.TickCount - t) < Delay);

                // One or two bytes still go on to the settle loop below, which may gather the
                // rest.
                if (dwRxB == 0)
                {
                    return 0;
                }

                // A frame counts as complete once the queue length stays the same over one 100 ms
                // check, e.g. readings of 10, then 25, then 25 bytes end after the third reading.
                do
                {
                    dwOldRxB = dwRxB;
                    System.Threading.Thread.Sleep(ReciveCheckInterval);

                    FT_GetStatus(ftdidevice, ref dwRxB, ref dwTemp, ref dwTemp);
                }
                while (dwRxB != dwOldRxB);

                // Bytes beyond MAX_BUFF_LEN stay queued for a later read.
                if (dwRxB > SerialCom.MAX_BUFF_LEN)
                {
                    dwRxB = SerialCom.MAX_BUFF_LEN;
                }

                FT_Read(ftdidevice, buff, dwRxB, ref dwOldRxB);
            }
            else if (Port == "TCP")
            {
                try
                {
                    if (IsServer)
                    {
                        if (socket != null)
                        {
                            t = Environment.TickCount;

                            do
                            {
                                dwRxB = (uint)socket.Available;
                            }
                            while (dwRxB == 0 && (Environment.TickCount - t) < Delay);

                            if (dwRxB == 0)
                            {
                                return 0;
                            }

                            do
                            {
                                dwOldRxB = dwRxB;
                                System.Threading.Thread.Sleep(ReciveCheckInterval);
                                dwRxB = (uint)socket.Available;
                            }
                            while (dwRxB != dwOldRxB);

                            if (dwRxB > SerialCom.MAX_BUFF_LEN)
                            {
                                dwRxB = SerialCom.MAX_BUFF_LEN;
                            }

                            socket.Receive(buff, (int)dwRxB, SocketFlags.None);
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        if (tcpClient != null)
                        {
                            // The client branch has no settle loop: one Read returns whatever has
                            // arrived, up to MAX_BUFF_LEN bytes.
                            NetworkStream theStream = tcpClient.GetStream();
                            t = Environment.TickCount;

                            do
                            {
                            }
                            while (theStream.DataAvailable == false && (Environment.TickCount - t) < Delay);

                            if (theStream.DataAvailable == false)
                            {
                                return 0;
                            }

                            theStream.ReadTimeout = Delay;
                            dwRxB = (uint)theStream.Read(buff, 0, MAX_BUFF_LEN);
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else if (Port == "UDP")
            {
                if (socket != null)
                {
                    t = Environment.TickCount;

                    try
                    {
                        // Blocks until one datagram arrives or the Delay-based socket timeout
                        // expires, which throws out of Recive.
                        dwRxB = (uint)socket.ReceiveFrom(buff, ref endPointRemote);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                try
                {
                    int X;
                    t = Environment.TickCount;

                    do
                    {
                        X = IOPort.BytesToRead;
                        dwRxB = (uint)X;
                    }
                    while (X == 0 && (Environment.TickCount - t) < Delay);

                    if (dwRxB == 0)
                    {
                        return 0;
                    }

                    do
                    {
                        dwOldRxB = dwRxB;
                        // Serial settling uses a fixed 100 ms pause rather than
                        // ReciveCheckInterval.
                        System.Threading.Thread.Sleep(100);
                        dwRxB = (uint)IOPort.BytesToRead;
                    }
                    while (dwRxB != dwOldRxB);

                    if (dwRxB > SerialCom.MAX_BUFF_LEN)
                    {
                        dwRxB = SerialCom.MAX_BUFF_LEN;
                    }

                    IOPort.Read(buff, 0, (int)dwRxB);
                }
                catch (Exception)
                {
                    // On the serial path errors are swallowed and reported as 0, unlike TCP and
                    // UDP, which rethrow.
                    return 0;
                }
            }

            ////////// Massage found
            if (dwRxB > 2 && dwRxB <= SerialCom.MAX_BUFF_LEN)
            {
                // The CRC covers everything except the last two bytes.
                ushort wCRC = calcCRC(buff, dwRxB - 2);

                // The low CRC byte must equal the second-to-last byte and the high byte the last,
                // the order in which Send writes them.
                byte HiCRC = (byte)wCRC;
                byte LoCRC = (byte)((int)wCRC >> 8);

                ////////// Massage Error
                if ((HiCRC != buff[dwRxB - 2]) || (LoCRC != buff[dwRxB - 1]))
                {
                    return -(int)dwRxB;
                }

                ////////// Massage correct
                return (int)dwRxB - 2;
            }

            ////////// Massage too long or not found
            return -(int)dwRxB;
        }

        /// <summary>
        /// Appends the CRC to buff at positions l and l+1, so buff needs l+2 bytes, then sends l+2
        /// bytes. Example: l = 3 computes over bytes 0..2 and sends 5 bytes.
        /// </summary>
        public static void Send(byte[] buff, uint l)
        {
            ushort wCRC = calcCRC(buff, l);
            buff[l++] = (byte)wCRC;
            buff[l++] = (byte)((int)wCRC >> 8);

            if (Port == "USB")
            {
                uint dwTemp = 0;
                FT_Write(ftdidevice, buff, l, ref dwTemp);
            }
            else if (Port == "TCP")
            {
                try
                {
                    if (IsServer)
                    {
                        if (socket != null)
                        {
                            socket.Send(buff, (int)l, SocketFlags.None);
                        }
                    }
                    else
                    {
                        if (tcpClient != null)
                        {
                            NetworkStream theStream = tcpClient.GetStream();
                            theStream.WriteTimeout = Delay;
                            theStream.Write(buff, 0, (int)l);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else if (Port == "UDP")
            {
                // UDP and serial send errors are swallowed, while TCP ones propagate to the
                // caller.
                try
                {
                    if (socket != null)
                    {
                        socket.SendTo(buff, (int)l, SocketFlags.None, endPointRemote);
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    IOPort.Write(buff, 0, (int)l);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
