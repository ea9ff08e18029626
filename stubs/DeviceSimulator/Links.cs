// STAND-IN: the links of the controller stand-in (stubs/DeviceSimulator): UDP, TCP, a serial
// pseudo-terminal, and BACnet/IP.
using System;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DeviceSimulator
{
    /// <summary>
    /// Carries the device's frames: over UDP, TCP and serial each frame ends with its CRC-16
    /// (Modbus, low byte first), and a frame with a bad CRC gets no answer, as on the device.
    /// </summary>
    public class Links
    {
        readonly Device device;
        readonly Socket udp;
        readonly TcpListener tcp;
        readonly SerialPort serial;

        public Links(Device device, string ip, int port, string serialPath)
        {
            this.device = device;
            IPAddress address = IPAddress.Parse(ip);
            udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            udp.Bind(new IPEndPoint(address, port));
            tcp = new TcpListener(address, port);
            tcp.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            tcp.Start();
            Start(RunUdp);
            Start(RunTcp);
            if (serialPath != null)
            {
                serial = new SerialPort(serialPath, 9600, Parity.None, 8, StopBits.Two);
                serial.Open();
                Start(RunSerial);
            }
        }

        public void Close()
        {
            udp.Close();
            tcp.Stop();
            if (serial != null)
                serial.Close();
        }

        internal static void Start(ThreadStart run)
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    run();
                }
                catch (Exception)
                {
                    // The link was closed.
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public static ushort Crc(byte[] b, int n)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < n; i++)
            {
                crc ^= b[i];
                for (int j = 0; j < 8; j++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }

        /// <summary>The framed reply to a framed request, or null when there is none.</summary>
        byte[] Answer(byte[] frame, int n)
        {
            if (n < 4 || Crc(frame, n - 2) != (frame[n - 2] | frame[n - 1] << 8))
                return null;
            byte[] reply = device.Handle(frame, n - 2, false);
            if (reply == null)
                return null;
            byte[] framed = new byte[reply.Length + 2];
            Array.Copy(reply, framed, reply.Length);
            ushort crc = Crc(reply, reply.Length);
            framed[reply.Length] = (byte)crc;
            framed[reply.Length + 1] = (byte)(crc >> 8);
            return framed;
        }

        void RunUdp()
        {
            byte[] buf = new byte[2048];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n = udp.ReceiveFrom(buf, ref from);
                byte[] reply = Answer(buf, n);
                if (reply != null)
                    udp.SendTo(reply, from);
            }
        }

        void RunTcp()
        {
            while (true)
            {
                TcpClient client = tcp.AcceptTcpClient();
                Start(() =>
                {
                    using (client)
                    {
                        NetworkStream stream = client.GetStream();
                        byte[] buf = new byte[2048];
                        while (true)
                        {
                            int n = stream.Read(buf, 0, buf.Length);
                            if (n == 0)
                                return;
                            // A frame ends when no byte follows for 50 ms.
                            while (n < buf.Length && WaitForData(() => stream.DataAvailable))
                                n += stream.Read(buf, n, buf.Length - n);
                            byte[] reply = Answer(buf, n);
                            if (reply != null)
                                stream.Write(reply, 0, reply.Length);
                        }
                    }
                });
            }
        }

        void RunSerial()
        {
            byte[] buf = new byte[2048];
            while (true)
            {
                if (serial.BytesToRead == 0)
                {
                    Thread.Sleep(5);
                    continue;
                }
                int n = 0;
                do
                    n += serial.Read(buf, n, Math.Min(serial.BytesToRead, buf.Length - n));
                while (n < buf.Length && WaitForData(() => serial.BytesToRead > 0));
                byte[] reply = Answer(buf, n);
                if (reply != null)
                    serial.Write(reply, 0, reply.Length);
            }
        }

        static bool WaitForData(Func<bool> available)
        {
            for (int i = 0; i < 10; i++)
            {
                if (available())
                    return true;
                Thread.Sleep(5);
            }
            return false;
        }
    }
}
