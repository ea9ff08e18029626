/*
 * Checks the BACnet library's encoders and decoders against fixed octet strings, its reassembly of
 * segments over a real UDP socket, the Override record parser, a round trip of a saved net through
 * XML, and a scan of a DeviceSimulator BACnetLink on 127.0.0.2. Devices and overrides live in
 * static lists and tables of the library, so SetUp clears them and builds a new configuration
 * before every test, and the fixture does not run in parallel. Each encoder writes into buf and
 * returns the length used; Head and Tail cut the part compared. TearDown closes the static
 * Connection that some tests open.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BACnet;
using Communication;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// The BACnet library: encodings checked against octets worked out from ANSI/ASHRAE 135,
    /// segmentation, overrides, saved nets, and a scan of the device stand-in on loopback.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class BACnetTests
    {
        const int BACnetPort = 47792;
        byte[] buf;

        [SetUp]
        public void SetUp()
        {
            BACnetDevice.Clear();
            Override.Clear();
            // A fresh buffer per test, large enough for every frame built here; encoders and
            // receivers take it by ref.
            buf = new byte[1500];
            Configuration.Current = new CurrentConfiguration();
            Configuration.Current.localAddr = "127.0.0.1";
            Configuration.Current.BACnetPort = BACnetPort;
            Configuration.Current.BACnetTimeout = 500;
        }

        [TearDown]
        public void TearDown()
        {
            Connection.Close();
        }

        /// <summary>
        /// Copies the first n octets, the part an encoder filled; n larger than the array throws.
        /// </summary>
        static byte[] Head(byte[] b, int n)
        {
            byte[] r = new byte[n];
            Array.Copy(b, r, n);
            return r;
        }

        /// <summary>A device met through an I-Am: instance 1235 behind a router, network 2, MAC 5.</summary>
        static BACnetDevice RoutedDevice()
        {
            // DecodeIAm sets this flag through ref; this helper ignores it.
            bool need = false;
            return BACnetDevice.DecodeIAm(new byte[] { 0x01, 0x08, 0x00, 0x02, 0x01, 0x05,
                0x10, 0x00, 0xC4, 0x02, 0x00, 0x04, 0xD3, 0x21, 0xCE, 0x91, 0x00, 0x22, 0x03, 0xE7 }, "10.0.0.9", ref need);
        }

        /// <summary>Object_List of device 1235 read as binary input 1 and program 1.</summary>
        static void ListObjects(BACnetDevice device)
        {
            Assert.IsTrue(device.DecodeReadObjectsList(new byte[] { 0x01, 0x00, 0x30, 0x01, 0x0C,
                0x0C, 0x02, 0x00, 0x04, 0xD3, 0x19, 0x4C, 0x3E,
                0xC4, 0x02, 0x00, 0x04, 0xD3, 0xC4, 0x00, 0xC0, 0x00, 0x01, 0xC4, 0x04, 0x00, 0x00, 0x01, 0x3F }));
        }

        [Test]
        public void WhoIsIsAGlobalBroadcastWithOptionalLimits()
        {
            // Limits of -1 leave the range out. Given limits are encoded in the fewest octets: 5
            // takes one, 300 = 0x012C takes two, and 4194303 = 0x3FFFFF takes three.
            int n = BACnetDevice.EncodeWhoIs(ref buf, -1, -1);
            CollectionAssert.AreEqual(new byte[] { 0x01, 0x20, 0xFF, 0xFF, 0x00, 0xFF, 0x10, 0x08 }, Head(buf, n));
            n = BACnetDevice.EncodeWhoIs(ref buf, 5, 300);
            CollectionAssert.AreEqual(new byte[] { 0x01, 0x20, 0xFF, 0xFF, 0x00, 0xFF, 0x10, 0x08, 0x09, 0x05, 0x1A, 0x01, 0x2C }, Head(buf, n));
            n = BACnetDevice.EncodeWhoIs(ref buf, 0, 4194303);
            CollectionAssert.AreEqual(new byte[] { 0x01, 0x20, 0xFF, 0xFF, 0x00, 0xFF, 0x10, 0x08, 0x09, 0x00, 0x1B, 0x3F, 0xFF, 0xFF }, Head(buf, n));
        }

        [Test]
        public void IAmGivesOneDevicePerInstanceWithItsAddress()
        {
            bool need = false;
            byte[] local = { 0x01, 0x00, 0x10, 0x00, 0xC4, 0x02, 0x00, 0x04, 0xD2, 0x22, 0x05, 0xC4, 0x91, 0x03, 0x21, 0x63 };
            BACnetDevice device = BACnetDevice.DecodeIAm(local, "10.0.0.5", ref need);
            // need comes back true because the decode met a device it did not know yet.
            Assert.IsTrue(need);
            Assert.AreEqual(1234u, device.ID);
            Assert.AreEqual(0, device.Net);
            // A device on the local network has its IP's four octets as MAC. The routed device
            // below keeps the one-octet MAC from the network header and the sender's IP.
            CollectionAssert.AreEqual(new byte[] { 10, 0, 0, 5 }, device.MAC);
            Assert.AreEqual(1476u, device.data.Max_APDU_Length_Accepted);
            Assert.AreEqual(3, device.data.Segmentation_Supported);
            Assert.IsTrue(device.UpdateObjectsListNeeded);

            // A second I-Am from the same instance returns the same object and adds no entry, so
            // the counts below are two: this device and the routed one.
            Assert.AreSame(device, BACnetDevice.DecodeIAm(local, "10.0.0.5", ref need));
            BACnetDevice routed = RoutedDevice();
            Assert.AreEqual(2, routed.Net);
            CollectionAssert.AreEqual(new byte[] { 5 }, routed.MAC);
            Assert.AreEqual("10.0.0.9", routed.IP);
            Assert.AreEqual(2, BACnetDevice.DevicesList.Count);
            Assert.AreEqual(2, BACnetDevice.DeviceTable.Rows.Count);

            // A Who-Is is no I-Am.
            Assert.IsNull(BACnetDevice.DecodeIAm(new byte[] { 0x01, 0x00, 0x10, 0x08 }, "10.0.0.5", ref need));
        }

        [Test]
        public void ReadPropertyGoesThroughTheRouterAndItsReplyFindsTheRequest()
        {
            BACnetDevice device = RoutedDevice();
            int n = device.EncodeReadObjectsList(ref buf);
            // The library picks the invoke ID. It is read from the request and put into the ack
            // below so GetObjectByInvoke can find the request.
            byte invoke = buf[9];
            CollectionAssert.AreEqual(new byte[] { 0x01, 0x24, 0x00, 0x02, 0x01, 0x05, 0xFF, 0x02, 0x75, invoke, 0x0C,
                0x0C, 0x02, 0x00, 0x04, 0xD3, 0x19, 0x4C }, Head(buf, n));

            // The list in slices: ReadPropertyMultiple of Object_List[1] and [2].
            n = device.EncodeReadObjectsList(ref buf, 1, 2);
            CollectionAssert.AreEqual(new byte[] { 0x01, 0x24, 0x00, 0x02, 0x01, 0x05, 0xFF, 0x02, 0x75, buf[9], 0x0E,
                0x0C, 0x02, 0x00, 0x04, 0xD3, 0x1E, 0x09, 0x4C, 0x19, 0x01, 0x09, 0x4C, 0x19, 0x02, 0x1F }, Head(buf, n));

            BACnetDevice replied;
            BACnetObject obj;
            byte[] ack = { 0x01, 0x08, 0x00, 0x02, 0x01, 0x05, 0x30, invoke, 0x0C, 0x0C, 0x02, 0x00, 0x04, 0xD3, 0x19, 0x4C, 0x3E, 0xC4, 0x00, 0xC0, 0x00, 0x01, 0x3F };
            // The ack's invoke ID leads back to the device; obj is null because the request read
            // the device's own list and not one of its objects.
            Assert.AreEqual(BACNET_COMMUNICATE.READ_OBJECT_LIST_ACK, BACnetInvoke.GetObjectByInvoke(ack, out replied, out obj));
            Assert.AreSame(device, replied);
            Assert.IsNull(obj);
            Assert.IsTrue(device.DecodeReadObjectsList(ack));
            Assert.AreEqual(1, device.ObjectsList.Count);
            Assert.IsInstanceOf<BACnetBI>(device.ObjectsList[0]);

            // A reply of another service under the same invoke ID (a tunnelled frame) is no answer.
            Assert.AreEqual(BACNET_COMMUNICATE.NONE, BACnetInvoke.GetObjectByInvoke(new byte[] { 0x01, 0x00, 0x30, invoke, 18 }, out replied, out obj));
        }

        [Test]
        public void WritePropertyTakesTheDatatypeOfThePropertyAndThePriority()
        {
            BACnetDevice device = RoutedDevice();
            ListObjects(device);
            BACnetObject bi = (BACnetObject)device.ObjectsList[0];

            // Present_Value of a binary input is ENUMERATED, written at priority 1.
            int n = device.EncodeWriteObjectProperty(ref buf, bi, BACNET_PROPERTY_ID.BACNET_PROP_ID_PRESENT_VALUE, true, 1);
            // Kept for the SimpleACK below, which must carry the same invoke ID to be matched to
            // this write.
            byte invoke = buf[9];
            CollectionAssert.AreEqual(new byte[] { 0x01, 0x24, 0x00, 0x02, 0x01, 0x05, 0xFF, 0x02, 0x75, invoke, 0x0F,
                0x0C, 0x00, 0xC0, 0x00, 0x01, 0x19, 0x55, 0x3E, 0x91, 0x01, 0x3F, 0x49, 0x01 }, Head(buf, n));
            // Out_Of_Service is BOOLEAN, Object_Name a CharacterString; no priority is sent for 0.
            n = device.EncodeWriteObjectProperty(ref buf, bi, BACNET_PROPERTY_ID.BACNET_PROP_ID_OUT_OF_SERVICE, true, 0);
            // Only the end of each frame is compared, where the property and value lie; the start
            // matches the frame above apart from a new invoke ID.
            CollectionAssert.AreEqual(new byte[] { 0x19, 0x51, 0x3E, 0x11, 0x3F }, Head(buf, n).Tail(5));
            n = device.EncodeWriteObjectProperty(ref buf, bi, BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_NAME, "Door", 0);
            CollectionAssert.AreEqual(new byte[] { 0x19, 0x4D, 0x3E, 0x75, 0x05, 0x00, (byte)'D', (byte)'o', (byte)'o', (byte)'r', 0x3F }, Head(buf, n).Tail(11));
            // A new device instance is an Object_Identifier of the device object.
            n = device.EncodeWriteDeviceProperties(ref buf, BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_IDENTIFIER, 77u, 0);
            CollectionAssert.AreEqual(new byte[] { 0x19, 0x4B, 0x3E, 0xC4, 0x02, 0x00, 0x00, 0x4D, 0x3F }, Head(buf, n).Tail(9));

            BACnetDevice replied;
            BACnetObject obj;
            byte[] simpleAck = { 0x01, 0x00, 0x20, invoke, 0x0F };
            // Matched through the invoke ID, the ack returns the object whose property was
            // written.
            Assert.AreEqual(BACNET_COMMUNICATE.WRITE_OBJECT_ACK, BACnetInvoke.GetObjectByInvoke(simpleAck, out replied, out obj));
            Assert.AreSame(bi, obj);
        }

        [Test]
        public void RepliesDecodeToTheirKindAndReason()
        {
            BACnetDevice device = RoutedDevice();
            BACNET_PDU_TYPE type;
            ushort a, b;
            // DecodeSimpleACK returns false for each of the four reply kinds here and reports the
            // kind and reasons through out parameters: a and b hold error class and code, while
            // reject and abort fill only a. These index the name tables in BACnet.Name.
            Assert.IsFalse(device.DecodeSimpleACK(new byte[] { 0x01, 0x00, 0x20, 0x07, 0x0F }, out type, out a, out b));
            Assert.AreEqual(BACNET_PDU_TYPE.SIMPLE_ACK, type);
            // Error: class property (2), code write-access-denied (40).
            Assert.IsFalse(device.DecodeSimpleACK(new byte[] { 0x01, 0x00, 0x50, 0x07, 0x0F, 0x91, 0x02, 0x91, 0x28 }, out type, out a, out b));
            Assert.AreEqual(BACNET_PDU_TYPE.ERROR, type);
            Assert.AreEqual("property", BACnet.Name.BACNET_ERROR_CLASS[a]);
            Assert.AreEqual("write-access-denied", BACnet.Name.BACNET_ERROR_CODE[b]);
            // Reject: unrecognized-service (9); Abort from the server: segmentation-not-supported (4).
            Assert.IsFalse(device.DecodeSimpleACK(new byte[] { 0x01, 0x00, 0x60, 0x07, 0x09 }, out type, out a, out b));
            Assert.AreEqual(BACNET_PDU_TYPE.REJECT, type);
            Assert.AreEqual("unrecognized-service", BACnet.Name.BACNET_REJECT_REASON[a]);
            Assert.IsFalse(device.DecodeSimpleACK(new byte[] { 0x01, 0x00, 0x71, 0x07, 0x04 }, out type, out a, out b));
            Assert.AreEqual(BACNET_PDU_TYPE.ABORT, type);
            Assert.AreEqual("segmentation-not-supported", BACnet.Name.BACNET_ABORT_REASON[a]);
            // A network-layer message is no reply.
            Assert.IsTrue(device.DecodeSimpleACK(new byte[] { 0x01, 0x80, 0x01, 0x00, 0x02 }, out type, out a, out b));
            Assert.AreEqual((BACNET_PDU_TYPE)0, type);
        }

        [Test]
        public void SegmentsAreAcknowledgedAndJoinedIntoOneAcknowledgement()
        {
            using (UdpClient device = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), BACnetPort)))
            {
                IPEndPoint client = new IPEndPoint(IPAddress.Parse("127.0.0.1"), BACnetPort);
                Configuration.Current.ComMode = ComModeType.BACnet;
                Assert.IsTrue(Connection.ComOpen(false));
                // Object_List of device 1235 in two segments of invoke 9 (window 1), from network 2 MAC 5.
                byte[] first = { 0x81, 0x0A, 0, 0, 0x01, 0x08, 0x00, 0x02, 0x01, 0x05, 0x3C, 0x09, 0x00, 0x01, 0x0C,
                    0x0C, 0x02, 0x00, 0x04, 0xD3, 0x19, 0x4C, 0x3E, 0xC4, 0x00, 0xC0 };
                byte[] second = { 0x81, 0x0A, 0, 0, 0x01, 0x08, 0x00, 0x02, 0x01, 0x05, 0x38, 0x09, 0x01, 0x01, 0x0C,
                    0x00, 0x01, 0x3F };
                // Sets the BACnet/IP length field to the frame's length; both frames are shorter
                // than 256, so octet 2 stays 0.
                first[3] = (byte)first.Length;
                second[3] = (byte)second.Length;
                string from = null;
                // Only 8 octets, yet the joined reply of 23 octets is read from pdu below, so the
                // receiver hands back a larger array through ref.
                byte[] pdu = new byte[8];

                device.Send(first, first.Length, client);
                // -1 means a segment was taken and acknowledged but the message is not yet whole;
                // the SegmentACK is read from the device socket.
                Assert.AreEqual(-1, BACnetTSM.BACnetReceiveSegmentedPDU(ref pdu, ref from));
                IPEndPoint sender = null;
                CollectionAssert.AreEqual(new byte[] { 0x81, 0x0A, 0, 15, 0x01, 0x20, 0x00, 0x02, 0x01, 0x05, 0xFF, 0x40, 0x09, 0x00, 0x01 }, device.Receive(ref sender));

                device.Send(second, second.Length, client);
                // The last segment yields the joined message's length. The message comes back as
                // one unsegmented acknowledgement carrying the same invoke ID, and from holds the
                // sender's IP.
                int n = BACnetTSM.BACnetReceiveSegmentedPDU(ref pdu, ref from);
                CollectionAssert.AreEqual(new byte[] { 0x81, 0x0A, 0, 15, 0x01, 0x20, 0x00, 0x02, 0x01, 0x05, 0xFF, 0x40, 0x09, 0x01, 0x01 }, device.Receive(ref sender));
                CollectionAssert.AreEqual(new byte[] { 0x01, 0x08, 0x00, 0x02, 0x01, 0x05, 0x30, 0x09, 0x0C,
                    0x0C, 0x02, 0x00, 0x04, 0xD3, 0x19, 0x4C, 0x3E, 0xC4, 0x00, 0xC0, 0x00, 0x01, 0x3F }, Head(pdu, n));
                Assert.AreEqual("127.0.0.2", from);

                // A segment out of order is refused with a negative SegmentACK naming the last one taken.
                second[12] = 0x02;
                // The first segment is sent again to start a new message, and its SegmentACK is
                // read off so the next Receive gets the refusal.
                device.Send(first, first.Length, client);
                BACnetTSM.BACnetReceiveSegmentedPDU(ref pdu, ref from);
                device.Receive(ref sender);
                device.Send(second, second.Length, client);
                Assert.AreEqual(-1, BACnetTSM.BACnetReceiveSegmentedPDU(ref pdu, ref from));
                CollectionAssert.AreEqual(new byte[] { 0x42, 0x09, 0x00, 0x01 }, device.Receive(ref sender).Tail(4));
                // Nothing arriving is 0, not a taken segment.
                Assert.AreEqual(0, BACnetTSM.BACnetReceiveSegmentedPDU(ref pdu, ref from));
            }
        }

        [Test]
        public void OverrideRecordParsesLittleEndianWithPackedObjectIds()
        {
            BACnetDevice device = RoutedDevice();
            // Priority 3, local binary input 7 (0x00C00007), remote device 1001, remote analog
            // value 2 (0x00800002), refresh 10, after one byte of something else.
            byte[] reply = { 0xAA, 0x03, 0x07, 0x00, 0xC0, 0x00, 0xE9, 0x03, 0x00, 0x00, 0x02, 0x00, 0x80, 0x00, 0x0A };
            // Offset 1 skips the leading 0xAA, and index 4 is kept as the override's Index.
            Override o = new Override(device, 4, reply, 1);
            Assert.AreEqual(3, o.Priority);
            Assert.AreEqual(4, o.Index);
            Assert.AreEqual(3, o.Local_Object_Type);
            Assert.AreEqual(7u, o.Local_Object_Instance);
            Assert.AreEqual(1001u, o.Remote_Device_Instance);
            Assert.AreEqual(2, o.Remote_Object_Type);
            Assert.AreEqual(2u, o.Remote_Object_Instance);
            Assert.AreEqual(10, o.Refresh_Time);
            // Building the Override adds no row; Add2Table does, taking Device_ID from the device,
            // 1235.
            Assert.AreEqual(0, Override.OverrideTable.Rows.Count);
            o.Add2Table();
            Assert.AreEqual(1235u, Override.OverrideTable[0].Device_ID);
        }

        [Test]
        public void SavedNetLoadsBackWithDevicesObjectsAndOverrides()
        {
            // The library's static tables are gathered in one data set so WriteXml saves them in a
            // single file. After loading, the tables read back are put into the statics and
            // NetCreate rebuilds the devices, objects and overrides from them.
            BACnetDataSet bds = new BACnetDataSet();
            bds.Tables.Add(BACnetDevice.DeviceTable);
            bds.Tables.Add(BACnetObject.ObjectTable);
            bds.Tables.Add(BACnetBI.BITable);
            bds.Tables.Add(BACnetProgram.PROGTable);
            bds.Tables.Add(Override.OverrideTable);
            BACnetDevice device = RoutedDevice();
            ListObjects(device);
            BACnetBI bi = (BACnetBI)device.ObjectsList[0];
            bi.data.Active_Text = "OPEN";
            Override o = new Override(device, 0, new byte[] { 5, 7, 0, 0xC0, 0, 1, 0, 0, 0, 1, 0, 0xC0, 0, 9 }, 0);
            device.OverrideList.Add(o);
            o.Add2Table();
            // Changed after the override's row was added; 1300 read back after loading shows the
            // saved device row has the new ID.
            device.ID = 1300;
            string file = Path.GetTempFileName();
            try
            {
                bds.WriteXml(file);
                // Emptied so that everything asserted below comes only from the file.
                BACnetDevice.Clear();
                Override.Clear();

                bds = new BACnetDataSet();
                bds.ReadXml(file);
                BACnetDevice.DeviceTable = bds.Device;
                BACnetObject.ObjectTable = bds.Object;
                BACnetBI.BITable = bds.BI;
                BACnetProgram.PROGTable = bds.Program;
                Override.OverrideTable = bds.Override;
                BACnetDevice.NetCreate();
            }
            finally
            {
                File.Delete(file);
            }
            device = (BACnetDevice)BACnetDevice.DevicesList[0];
            Assert.AreEqual(1300u, device.ID);
            Assert.AreEqual(2, device.Net);
            CollectionAssert.AreEqual(new byte[] { 5 }, device.MAC);
            Assert.AreEqual(2, device.ObjectsList.Count);
            Assert.AreEqual("OPEN", ((BACnetBI)device.ObjectsList[0]).data.Active_Text);
            Assert.IsInstanceOf<BACnetProgram>(device.ObjectsList[1]);
            Assert.AreEqual(5, ((Override)device.OverrideList[0]).Priority);
            Assert.AreEqual(9, ((Override)device.OverrideList[0]).Refresh_Time);
        }

        [Test]
        public void ScanOfTheStandInFindsItsDevicesObjectsAndKeepsAWrite()
        {
            DeviceSimulator.BACnetLink link = new DeviceSimulator.BACnetLink(new DeviceSimulator.Device("ELP11-SIM", "APP", 1, ""), "127.0.0.2", BACnetPort);
            try
            {
                string ip = null;
                bool need = false;
                // Only instances 1001 to 2001 are asked for; I-Ams are read and decoded until
                // BACnetReceivePDU returns no frame.
                int n = BACnetDevice.EncodeWhoIs(ref buf, 1001, 2001);
                Connection.BACnetSendPDU("127.0.0.2", buf, n);
                while ((n = Connection.BACnetReceivePDU(ref buf, ref ip)) > 0)
                    BACnetDevice.DecodeIAm(buf, ip, ref need);
                Assert.AreEqual(2, BACnetDevice.DevicesList.Count);
                // DevicesList keeps the order in which the I-Ams were decoded.
                BACnetDevice controller = (BACnetDevice)BACnetDevice.DevicesList[0];
                BACnetDevice io = (BACnetDevice)BACnetDevice.DevicesList[1];
                Assert.AreEqual(1001u, controller.ID);
                Assert.AreEqual(2001u, io.ID);
                Assert.AreEqual(2, io.Net);

                foreach (BACnetDevice device in BACnetDevice.DevicesList)
                {
                    // buf serves as request and then as reply for each exchange, one device after
                    // the other.
                    Connection.BACnetSendPDU(device.IP, buf, device.EncodeReadDeviceAllProperties(ref buf));
                    Connection.BACnetReceivePDU(ref buf, ref ip);
                    Assert.IsTrue(device.DecodeReadDeviceAllProperties(buf));
                    Connection.BACnetSendPDU(device.IP, buf, device.EncodeReadObjectsList(ref buf));
                    // The object list may arrive in segments; -1 means a segment was taken, so the
                    // loop reads until it gets something other than -1.
                    while ((n = BACnetTSM.BACnetReceiveSegmentedPDU(ref buf, ref ip)) < 0)
                    {
                    }
                    Assert.IsTrue(device.DecodeReadObjectsList(buf));
                }
                Assert.AreEqual("ELP11-SIM", controller.Name);
                Assert.AreEqual(8u, controller.Objects_Count);
                Assert.AreEqual(7, controller.ObjectsList.Count);
                // The I/O module's list of 41 identifiers is longer than its 206-octet APDU.
                Assert.AreEqual(40, io.ObjectsList.Count);

                BACnetBI bi = (BACnetBI)controller.ObjectsList[0];
                // Present_Value true at priority 1. The SimpleACK below confirms it, and the read
                // of all properties afterwards shows Present_Value true.
                Connection.BACnetSendPDU(controller.IP, buf, controller.EncodeWriteObjectProperty(ref buf, bi, BACNET_PROPERTY_ID.BACNET_PROP_ID_PRESENT_VALUE, true, 1));
                Connection.BACnetReceivePDU(ref buf, ref ip);
                BACNET_PDU_TYPE type;
                ushort a, b;
                Assert.IsFalse(controller.DecodeObjectSimpleACK(buf, out type, out a, out b));
                Assert.AreEqual(BACNET_PDU_TYPE.SIMPLE_ACK, type);

                Connection.BACnetSendPDU(controller.IP, buf, controller.EncodeReadObjectAllProperties(ref buf, bi));
                Connection.BACnetReceivePDU(ref buf, ref ip);
                Assert.IsTrue(controller.DecodeReadObjectAllProperties(buf, bi));
                Assert.AreEqual("Input 1", bi.Name);
                Assert.IsTrue(bi.data.Present_Value);
                Assert.AreEqual("ON", bi.data.Active_Text);
                Assert.AreEqual(1, bi.data.Extended_Type);
                Assert.AreEqual(1200u, bi.data.Present_Resistance);
            }
            finally
            {
                link.Close();
            }
        }
    }

    /// <summary>
    /// Tail takes the last count octets; a count larger than the array throws.
    /// </summary>
    static class ByteTail
    {
        /// <summary>The last count bytes.</summary>
        public static byte[] Tail(this byte[] b, int count)
        {
            byte[] r = new byte[count];
            Array.Copy(b, b.Length - count, r, 0, count);
            return r;
        }
    }
}
