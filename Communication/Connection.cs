using System;
using System.Net;
using System.Net.Sockets;
using AutoUpdate;
using BACnet;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RS485set")]

namespace Communication
{
    /// <summary>
    /// The link to the controller, as Configuration.Current describes it. Serial (COM port or FTDI
    /// "USB") and Ethernet (UDP or TCP) go through SerialCom, which frames with a CRC. In BACnet
    /// mode the same request frames travel as ConfirmedPrivateTransfer requests over BACnet/IP to
    /// the device set by SetBACnetAddress, with the packet number as the invoke ID.
    /// </summary>
    public class Connection
    {
        /// <summary>Vendor and service number of the ConfirmedPrivateTransfer that carries a frame.</summary>
        const byte TunnelVendorID = 0;
        const byte TunnelService = 0;
        const byte ServiceConfirmedPrivateTransfer = 18;

        static ComModeType comMode;
        static int timeout = 1000;
        static Socket bacnetSocket;
        static BACNET_ADDRESS bacnetAddress;
        static string bacnetIP;

        /// <summary>The mode the link was opened in.</summary>
        public static ComModeType ComMode
        {
            get { return comMode; }
        }

        /// <summary>
        /// Opens the link that Configuration.Current describes, closing any link already open.
        /// Returns false when the device or a TCP peer is not found; other failures throw. Every
        /// caller passes false for the flag.
        /// </summary>
        public static bool ComOpen(bool reopen)
        {
            Close();
            CurrentConfiguration c = Configuration.Current;
            comMode = c.ComMode;
            timeout = c.ComTimeout;
            if (comMode == ComModeType.BACnet)
            {
                OpenBACnet();
                return true;
            }
            string port = c.ComPort;
            if (comMode == ComModeType.Ethernet)
                port = c.TCP ? "TCP" : "UDP";
            return SerialCom.Open(port, c.localAddr, c.remoteAddr, c.Port, c.Server, c.Boudrate, timeout);
        }

        /// <summary>Closes whatever is open; safe when nothing is, and never throws.</summary>
        public static void Close()
        {
            try
            {
                SerialCom.Close();
            }
            catch (Exception)
            {
            }
            if (bacnetSocket != null)
            {
                bacnetSocket.Close();
                bacnetSocket = null;
            }
        }

        /// <summary>Increases the reply wait to the given number of seconds, until the next ComOpen.</summary>
        public static void SetInterval(int seconds)
        {
            timeout = seconds * 1000;
            // SerialCom keeps the socket of an earlier, closed Ethernet link; BACnet mode does not use it.
            if (comMode != ComModeType.BACnet)
                SerialCom.SetDelay(timeout);
        }

        /// <summary>Points the BACnet-mode Send and Receive at one device (network and MAC) through its IP or router IP.</summary>
        public static void SetBACnetAddress(BACNET_ADDRESS address, string ip)
        {
            bacnetAddress = address;
            bacnetIP = ip;
        }

        /// <summary>
        /// Sends the len bytes of buf, buf[0] being the device address and buf[1] the function.
        /// On serial and Ethernet links the CRC is appended in buf itself, so buf needs 2 spare
        /// bytes. An exception means the link is lost.
        /// </summary>
        public static void Send(byte[] buf, int len, byte packetNo)
        {
            if (comMode != ComModeType.BACnet)
            {
                SerialCom.Send(buf, (uint)len);
                return;
            }
            byte[] pdu = new byte[len + 32];
            int i = 0;
            pdu[i++] = 0x01;
            bool routed = bacnetAddress != null && bacnetAddress.Net != 0;
            pdu[i++] = (byte)(routed ? 0x24 : 0x04);
            if (routed)
            {
                pdu[i++] = (byte)(bacnetAddress.Net >> 8);
                pdu[i++] = (byte)bacnetAddress.Net;
                pdu[i++] = (byte)bacnetAddress.MAC.Length;
                Array.Copy(bacnetAddress.MAC, 0, pdu, i, bacnetAddress.MAC.Length);
                i += bacnetAddress.MAC.Length;
                pdu[i++] = 0xFF;
            }
            pdu[i++] = 0x00;
            pdu[i++] = 0x05;
            pdu[i++] = packetNo;
            pdu[i++] = ServiceConfirmedPrivateTransfer;
            pdu[i++] = 0x09;
            pdu[i++] = TunnelVendorID;
            pdu[i++] = 0x19;
            pdu[i++] = TunnelService;
            pdu[i++] = 0x2E;
            if (len < 5)
                pdu[i++] = (byte)(0x60 | len);
            else if (len < 254)
            {
                pdu[i++] = 0x65;
                pdu[i++] = (byte)len;
            }
            else
            {
                pdu[i++] = 0x65;
                pdu[i++] = 254;
                pdu[i++] = (byte)(len >> 8);
                pdu[i++] = (byte)len;
            }
            Array.Copy(buf, 0, pdu, i, len);
            i += len;
            pdu[i++] = 0x2F;
            BACnetSendPDU(bacnetIP, pdu, i);
        }

        /// <summary>
        /// Receives a reply into buf and returns its length without the CRC, or 0 on a timeout or
        /// a bad frame. packetNo gets the reply's packet number: its invoke ID in BACnet mode, 0
        /// on other links, which carry none.
        /// </summary>
        public static int Receive(ref byte[] buf, ref byte packetNo)
        {
            if (comMode == ComModeType.BACnet)
                return ReceiveTunnel(ref buf, -1, ref packetNo);
            packetNo = 0;
            return ReceiveFrame(ref buf);
        }

        /// <summary>
        /// Receives the reply to packet packetNo: in BACnet mode other replies are dropped.
        /// Returns its length, or 0 on a timeout or a bad frame.
        /// </summary>
        public static int Receive(ref byte[] buf, byte packetNo)
        {
            if (comMode == ComModeType.BACnet)
            {
                byte got = 0;
                return ReceiveTunnel(ref buf, packetNo, ref got);
            }
            return ReceiveFrame(ref buf);
        }

        static int ReceiveFrame(ref byte[] buf)
        {
            int length;
            try
            {
                length = SerialCom.Recive(ref buf);
            }
            catch (Exception)
            {
                return 0;
            }
            return length > 0 ? length : 0;
        }

        /// <summary>
        /// Waits for the ComplexACK of a tunnelled frame (with invoke ID wanted, or any when wanted
        /// is -1) and copies the frame it carries into buf. An Error, Reject or Abort answer gives 0.
        /// </summary>
        static int ReceiveTunnel(ref byte[] buf, int wanted, ref byte packetNo)
        {
            byte[] pdu = new byte[1500];
            int deadline = Environment.TickCount + timeout;
            int left;
            while ((left = deadline - Environment.TickCount) > 0)
            {
                string from = null;
                int length = ReceiveBVLC(ref pdu, ref from, left);
                if (length <= 0)
                    return 0;
                int i = SkipNPDU(pdu, length);
                if (i < 0 || i + 3 > length)
                    continue;
                int type = pdu[i] >> 4;
                if (type < 3 || type > 7 || type == 4 || (wanted >= 0 && pdu[i + 1] != wanted))
                    continue;
                packetNo = pdu[i + 1];
                if (type != 3 || pdu[i + 2] != ServiceConfirmedPrivateTransfer)
                    return 0;
                i += 3;
                // Vendor ID [0] and service number [1], then the result block [2].
                i = SkipTag(pdu, i);
                i = SkipTag(pdu, i);
                if (i < 0 || i >= length || pdu[i] != 0x2E)
                    return 0;
                i++;
                int dataLength = pdu[i++] & 0x07;
                if (dataLength == 5)
                {
                    dataLength = pdu[i++];
                    if (dataLength == 254)
                    {
                        dataLength = (pdu[i] << 8) | pdu[i + 1];
                        i += 2;
                    }
                }
                if (i + dataLength > length)
                    return 0;
                if (buf.Length < dataLength)
                    Array.Resize(ref buf, dataLength);
                Array.Copy(pdu, i, buf, 0, dataLength);
                return dataLength;
            }
            return 0;
        }

        /// <summary>Index of the APDU after the NPDU header, or -1 for a network-layer message.</summary>
        static int SkipNPDU(byte[] pdu, int length)
        {
            if (length < 2 || pdu[0] != 0x01 || (pdu[1] & 0x80) != 0)
                return -1;
            int i = 2;
            if ((pdu[1] & 0x20) != 0)
                i += 3 + pdu[i + 2];
            if ((pdu[1] & 0x08) != 0)
                i += 3 + pdu[i + 2];
            if ((pdu[1] & 0x20) != 0)
                i++;
            return i;
        }

        /// <summary>Index after the context-tagged value that starts at i.</summary>
        static int SkipTag(byte[] pdu, int i)
        {
            if (i < 0)
                return -1;
            return i + 1 + (pdu[i] & 0x07);
        }

        static Socket OpenBACnet()
        {
            if (bacnetSocket == null)
            {
                CurrentConfiguration c = Configuration.Current;
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.EnableBroadcast = true;
                IPAddress local = IPAddress.Any;
                if (!string.IsNullOrEmpty(c.localAddr))
                    local = Dns.GetHostAddresses(c.localAddr)[0];
                socket.Bind(new IPEndPoint(local, c.BACnetPort));
                bacnetSocket = socket;
            }
            return bacnetSocket;
        }

        /// <summary>
        /// Sends an NPDU (with its APDU) to ip over BACnet/IP: as an Original-Broadcast to
        /// 255.255.255.255, else as an Original-Unicast.
        /// </summary>
        public static void BACnetSendPDU(string ip, byte[] pdu, int len)
        {
            Socket socket = OpenBACnet();
            byte[] frame = new byte[len + 4];
            frame[0] = 0x81;
            frame[1] = (byte)(ip == "255.255.255.255" ? 0x0B : 0x0A);
            frame[2] = (byte)((len + 4) >> 8);
            frame[3] = (byte)(len + 4);
            Array.Copy(pdu, 0, frame, 4, len);
            socket.SendTo(frame, new IPEndPoint(IPAddress.Parse(ip), Configuration.Current.BACnetPort));
        }

        /// <summary>
        /// Waits up to BACnetTimeout for a BACnet/IP message and returns its NPDU length, with the
        /// sender's IP in fromIp, or 0 when nothing arrives.
        /// </summary>
        public static int BACnetReceivePDU(ref byte[] pdu, ref string fromIp)
        {
            return ReceiveBVLC(ref pdu, ref fromIp, Configuration.Current.BACnetTimeout);
        }

        static int ReceiveBVLC(ref byte[] pdu, ref string fromIp, int wait)
        {
            Socket socket = OpenBACnet();
            byte[] frame = new byte[1600];
            int deadline = Environment.TickCount + wait;
            int left;
            while ((left = deadline - Environment.TickCount) > 0)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    socket.ReceiveTimeout = left;
                    length = socket.ReceiveFrom(frame, ref from);
                }
                catch (SocketException)
                {
                    return 0;
                }
                if (length < 4 || frame[0] != 0x81)
                    continue;
                int start;
                string source = ((IPEndPoint)from).Address.ToString();
                if (frame[1] == 0x0A || frame[1] == 0x0B)
                    start = 4;
                else if (frame[1] == 0x04 && length >= 10)
                {
                    start = 10;
                    source = frame[4] + "." + frame[5] + "." + frame[6] + "." + frame[7];
                }
                else
                    continue;
                length -= start;
                if (pdu.Length < length)
                    Array.Resize(ref pdu, length);
                Array.Copy(frame, start, pdu, 0, length);
                fromIp = source;
                return length;
            }
            return 0;
        }
    }
}
