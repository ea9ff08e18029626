// STAND-IN: the BACnet/IP side of the controller stand-in (stubs/DeviceSimulator).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace DeviceSimulator
{
    /// <summary>
    /// Receives BACnet/IP (BVLC) messages. A ConfirmedPrivateTransfer carries one of the
    /// product's request frames (no CRC) to the device, and its ComplexACK carries the reply
    /// back with the same invoke ID. Other services are answered by Service.
    /// </summary>
    public partial class BACnetLink
    {
        const byte ServiceConfirmedPrivateTransfer = 18;
        readonly Device device;
        readonly Socket socket;
        /// <summary>Holds the frames' state of the device behind the router (see BACnetDevices.cs).</summary>
        Device routedDevice;

        public BACnetLink(Device device, string ip, int port)
        {
            this.device = device;
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.EnableBroadcast = true;
            socket.Bind(new IPEndPoint(IPAddress.Parse(ip), port));
            Links.Start(Run);
        }

        public void Close()
        {
            socket.Close();
        }

        /// <summary>Answers standard BACnet services; handled tells that it took the message.</summary>
        partial void Service(byte[] npdu, int apdu, int length, IPEndPoint from, ref bool handled);

        /// <summary>Sends an NPDU (with its APDU) to a BACnet/IP peer as an Original-Unicast.</summary>
        public void Send(byte[] npdu, int length, IPEndPoint to)
        {
            byte[] frame = new byte[length + 4];
            frame[0] = 0x81;
            frame[1] = 0x0A;
            frame[2] = (byte)((length + 4) >> 8);
            frame[3] = (byte)(length + 4);
            Array.Copy(npdu, 0, frame, 4, length);
            socket.SendTo(frame, to);
        }

        void Run()
        {
            byte[] buf = new byte[1600];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n = socket.ReceiveFrom(buf, ref from);
                if (n < 6 || buf[0] != 0x81 || (buf[1] != 0x0A && buf[1] != 0x0B))
                    continue;
                byte[] npdu = new byte[n - 4];
                Array.Copy(buf, 4, npdu, 0, npdu.Length);
                int apdu = ApduStart(npdu);
                if (apdu < 0 || apdu + 2 > npdu.Length)
                    continue;
                bool handled = false;
                Service(npdu, apdu, npdu.Length, (IPEndPoint)from, ref handled);
                if (!handled && npdu[apdu] >> 4 == 0 && apdu + 4 <= npdu.Length && npdu[apdu + 3] == ServiceConfirmedPrivateTransfer)
                    Tunnel(npdu, apdu, (IPEndPoint)from);
            }
        }

        /// <summary>Index of the APDU after the NPDU header, or -1 for a network-layer message.</summary>
        public static int ApduStart(byte[] npdu)
        {
            if (npdu.Length < 2 || npdu[0] != 0x01 || (npdu[1] & 0x80) != 0)
                return -1;
            int i = 2;
            if ((npdu[1] & 0x20) != 0)
                i += 3 + npdu[i + 2];
            if ((npdu[1] & 0x08) != 0)
                i += 3 + npdu[i + 2];
            if ((npdu[1] & 0x20) != 0)
                i++;
            return i;
        }

        /// <summary>
        /// The NPDU header of an answer to request: a request routed to a network (DNET/DADR)
        /// is answered from that network (SNET/SADR).
        /// </summary>
        public static int ReplyHeader(byte[] request, byte[] reply)
        {
            reply[0] = 0x01;
            reply[1] = 0x00;
            if ((request[1] & 0x20) == 0)
                return 2;
            reply[1] = 0x08;
            int length = 3 + request[4];
            Array.Copy(request, 2, reply, 2, length);
            return 2 + length;
        }

        void Tunnel(byte[] npdu, int apdu, IPEndPoint from)
        {
            byte invoke = npdu[apdu + 2];
            int i = apdu + 4;
            // Vendor ID [0] and service number [1], then the parameters [2] holding an octet string.
            i += 1 + (npdu[i] & 0x07);
            i += 1 + (npdu[i] & 0x07);
            if (i + 2 > npdu.Length || npdu[i] != 0x2E)
                return;
            int tags = i - (apdu + 4);
            i++;
            uint tag, octets;
            bool ctx;
            ReadTag(npdu, ref i, out tag, out ctx, out octets);
            int length = (int)octets;
            byte[] frame = new byte[length];
            Array.Copy(npdu, i, frame, 0, length);
            Device target = device;
            if ((npdu[1] & 0x20) != 0)
            {
                if (routedDevice == null)
                    routedDevice = new Device(device.Name + "-IO", device.AppName, device.Address, device.Password);
                target = routedDevice;
            }
            byte[] answer = target.Handle(frame, length, true);
            if (answer == null)
                return;

            List<byte> reply = new List<byte> { 0x30, invoke, ServiceConfirmedPrivateTransfer };
            reply.AddRange(new ArraySegment<byte>(npdu, apdu + 4, tags));
            reply.Add(0x2E);
            if (answer.Length < 5)
                reply.Add((byte)(0x60 | answer.Length));
            else if (answer.Length < 254)
                reply.AddRange(new byte[] { 0x65, (byte)answer.Length });
            else
                reply.AddRange(new byte[] { 0x65, 254, (byte)(answer.Length >> 8), (byte)answer.Length });
            reply.AddRange(answer);
            reply.Add(0x2F);
            SendApdu(npdu, reply, from);
        }
    }
}
