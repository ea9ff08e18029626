using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Communication;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// Connection over UDP on loopback, with the test playing the device on 127.0.0.2.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class CommunicationTests
    {
        /// <summary>
        /// Port the device socket binds in Ethernet mode; the connection's Port setting is given
        /// the same value so Send reaches that socket.
        /// </summary>
        const int EthernetPort = 47701;
        const int BACnetPort = 47702;
        /// <summary>
        /// Created only by the tests that need a device and left null otherwise, which is why
        /// TearDown checks it.
        /// </summary>
        UdpClient device;

        [SetUp]
        public void SetUp()
        {
            // A fresh configuration per test keeps ComMode, Devices and the like from carrying
            // over; the 300 ms timeouts bound how long a silent Receive blocks.
            Configuration.Current = new CurrentConfiguration();
            Configuration.Current.localAddr = "127.0.0.1";
            Configuration.Current.remoteAddr = "127.0.0.2";
            Configuration.Current.Port = EthernetPort;
            Configuration.Current.BACnetPort = BACnetPort;
            Configuration.Current.ComTimeout = 300;
            Configuration.Current.BACnetTimeout = 300;
        }

        [TearDown]
        public void TearDown()
        {
            // Called even when the test never opened a connection, as the configuration test does
            // not.
            Connection.Close();
            if (device != null)
                device.Close();
        }

        void OpenEthernet()
        {
            device = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), EthernetPort));
            Configuration.Current.ComMode = ComModeType.Ethernet;
            Assert.IsTrue(Connection.ComOpen(false));
        }

        [Test]
        public void FrameGoesOutWithCrcAndReplyComesBack()
        {
            OpenEthernet();
            byte[] buf = new byte[300];
            buf[0] = 5;
            buf[1] = 0x11;
            // The last argument is the invoke ID in BACnet mode (the BACnet test passes 42); here
            // the 2 frame bytes go out as 4, with the CRC added.
            Connection.Send(buf, 2, 0);

            IPEndPoint from = null;
            byte[] got = device.Receive(ref from);
            // CRC-16/MODBUS of 05 11, low byte first.
            CollectionAssert.AreEqual(new byte[] { 5, 0x11, 0xC2, 0xEC }, got);

            // Five frame bytes followed by the simulator's CRC over those five, stored low byte
            // first as in the sent frame.
            byte[] reply = { 5, 0x11, 1, 2, 3, 0, 0 };
            ushort crc = DeviceSimulator.Links.Crc(reply, 5);
            reply[5] = (byte)crc;
            reply[6] = (byte)(crc >> 8);
            device.Send(reply, reply.Length, from);

            // pkt starts at 9, so seeing 0 afterwards proves Receive wrote it; the return of 5 is
            // the frame length without the CRC, and buf[4] == 3 shows the frame landed at the
            // start of buf.
            byte pkt = 9;
            Assert.AreEqual(5, Connection.Receive(ref buf, ref pkt));
            Assert.AreEqual(0, pkt);
            Assert.AreEqual(3, buf[4]);
        }

        [Test]
        public void BadCrcAndSilenceGiveZero()
        {
            OpenEthernet();
            byte[] buf = new byte[300];
            // With nothing sent, Receive returns 0 only after waiting out the timeout; 250 rather
            // than 300 leaves slack for TickCount's coarse resolution.
            int start = Environment.TickCount;
            Assert.AreEqual(0, Connection.Receive(ref buf, (byte)0));
            Assert.GreaterOrEqual(Environment.TickCount - start, 250);

            // 0x12 0x34 is not the CRC of the first five bytes, so the datagram is dropped and
            // Receive again returns 0.
            byte[] reply = { 5, 0x11, 1, 2, 3, 0x12, 0x34 };
            device.Send(reply, reply.Length, new IPEndPoint(IPAddress.Parse("127.0.0.1"), EthernetPort));
            Assert.AreEqual(0, Connection.Receive(ref buf, (byte)0));
        }

        [Test]
        public void BACnetModeTunnelsFramesAndMatchesTheInvokeID()
        {
            device = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), BACnetPort));
            Configuration.Current.ComMode = ComModeType.BACnet;
            Assert.IsTrue(Connection.ComOpen(false));
            // The datagram checked below is built from this routed address and IP.
            Connection.SetBACnetAddress(new BACnet.BACNET_ADDRESS(new byte[] { 7 }, 5), "127.0.0.2");

            byte[] buf = new byte[300];
            buf[0] = 0;
            buf[1] = 0x4B;
            buf[2] = 3;
            // 42 is the invoke ID the request carries, and Receive must later match it.
            Connection.Send(buf, 3, 42);

            IPEndPoint from = null;
            byte[] got = device.Receive(ref from);
            // BVLC unicast, NPDU routed to network 5 MAC 07, ConfirmedPrivateTransfer invoke 42
            // with the 3 frame bytes in an octet string.
            CollectionAssert.AreEqual(new byte[] { 0x81, 0x0A, 0, 25, 1, 0x24, 0, 5, 1, 7, 0xFF,
                0, 5, 42, 18, 0x09, 0, 0x19, 0, 0x2E, 0x63, 0, 0x4B, 3, 0x2F }, got);

            // An answer to another invoke ID is dropped, the matching one is taken.
            foreach (byte invoke in new byte[] { 41, 42 })
            {
                // Byte 3 is overwritten with the array's length (19) to keep the length field
                // right; invoke also ends the tunnelled frame, so buf[2] tells which of the two
                // acks was taken.
                byte[] ack = { 0x81, 0x0A, 0, 18, 1, 0, 0x30, invoke, 18, 0x09, 0, 0x19, 0, 0x2E, 0x63, 0, 0x4B, invoke, 0x2F };
                ack[3] = (byte)ack.Length;
                device.Send(ack, ack.Length, from);
            }
            // The ack for invoke 41 arrives first and is skipped; the result is the 3 tunnelled
            // bytes of the invoke-42 ack.
            Assert.AreEqual(3, Connection.Receive(ref buf, (byte)42));
            Assert.AreEqual(42, buf[2]);
        }

        [Test]
        public void ConfigurationRoundTripAndBadFile()
        {
            string file = Path.GetTempFileName();
            try
            {
                Configuration.Current.ComMode = ComModeType.BACnet;
                Configuration.Current.BroadcastIPs = new[] { "127.0.0.2" };
                Configuration.Current.Devices.Add(new DeviceCom { Marked = true, Instance = 9, IP = "127.0.0.2", MAC = new byte[] { 1 }, Net = 3 });
                Configuration.writeConfiguration(file);
                // Nulled so the asserts can only pass on what readConfiguration rebuilt from the
                // file.
                Configuration.Current = null;
                Configuration.readConfiguration(file);
                Assert.AreEqual(ComModeType.BACnet, Configuration.Current.ComMode);
                Assert.AreEqual("127.0.0.2", Configuration.Current.BroadcastIPs[0]);
                Assert.AreEqual(3, Configuration.Current.Devices[0].Address.Net);

                File.WriteAllText(file, "not a configuration");
                // On a foreign file readConfiguration throws, yet Current is left as a fresh
                // default (RegularCom, no devices), as the next asserts require.
                Assert.Throws<System.Runtime.Serialization.SerializationException>(() => Configuration.readConfiguration(file));
                Assert.AreEqual(ComModeType.RegularCom, Configuration.Current.ComMode);
                Assert.AreEqual(0, Configuration.Current.Devices.Count);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
