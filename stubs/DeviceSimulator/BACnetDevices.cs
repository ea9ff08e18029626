// STAND-IN: the standard BACnet side of the controller stand-in (stubs/DeviceSimulator). It
// answers as two BACnet devices: the controller itself on the local network (instance 1000 +
// its address) and, behind it as a router, an I/O module on network 2, MAC 5 (instance 2000 +
// the address, 40 binary inputs, APDUs of 206 octets, so that its object list comes segmented).
// Services: Who-Is, ReadProperty, ReadPropertyMultiple, WriteProperty, DeviceCommunicationControl,
// ReinitializeDevice, TimeSynchronization, CreateObject and DeleteObject; writes are kept in memory.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace DeviceSimulator
{
    /// <summary>An object: its properties as encoded application values, and the program's chunk arrays.</summary>
    class SimObject
    {
        public ushort Type;
        public uint Instance;
        public SortedDictionary<uint, byte[]> Props = new SortedDictionary<uint, byte[]>();
        public Dictionary<uint, List<byte[]>> Arrays = new Dictionary<uint, List<byte[]>>();
    }

    class SimDevice
    {
        public ushort Net;
        public byte Mac;
        public int MaxApdu;
        public bool Disabled;
        /// <summary>Objects[0] is the device object.</summary>
        public List<SimObject> Objects = new List<SimObject>();
    }

    public partial class BACnetLink
    {
        const uint PropAll = 8, PropObjectId = 75, PropObjectList = 76, PropObjectName = 77, PropProgramChange = 90, PropProgramState = 92;
        List<SimDevice> devices;
        // The segmented acknowledgement being sent, one segment per SegmentACK.
        byte[] segData, segHeader;
        /// <summary>
        /// These fields hold only one segmented reply for the whole link, so a second segmented
        /// reply replaces one still pending. BACnet keeps one transaction per invoke ID and resends
        /// a segment when its SegmentACK times out, but nothing here times out or resends.
        /// </summary>
        int segCount, segSize, segHeaderLength;
        byte segInvoke, segService;
        IPEndPoint segTo;

        partial void Service(byte[] npdu, int apdu, int length, IPEndPoint from, ref bool handled)
        {
            lock (device)
            {
                if (devices == null)
                    devices = CreateDevices();
                ushort dnet = 0;
                byte dadr = 0;
                if ((npdu[1] & 0x20) != 0)
                {
                    dnet = (ushort)((npdu[2] << 8) | npdu[3]);
                    dadr = npdu[4] > 0 ? npdu[5] : (byte)0;
                }
                int type = npdu[apdu] >> 4;
                if (type == 1 && npdu[apdu + 1] == 8)
                {
                    WhoIs(npdu, apdu + 2, length, dnet, from);
                    handled = true;
                    return;
                }
                if (type == 4)
                {
                    SegmentAck(npdu, apdu);
                    handled = true;
                    return;
                }
                SimDevice d = devices.Find(x => dnet == 0 ? x.Net == 0 : x.Net == dnet && x.Mac == dadr);
                if (d == null)
                    return;
                // Local_Date and Local_Time keep the synchronized value and never advance
                // afterwards, unlike the clock of a BACnet device.
                if (type == 1 && npdu[apdu + 1] == 6)
                {
                    // TimeSynchronization: the date and time become Local_Date and Local_Time.
                    d.Objects[0].Props[56] = Sub(npdu, apdu + 2, 5);
                    d.Objects[0].Props[57] = Sub(npdu, apdu + 7, 5);
                    device.Log("BACnet device " + d.Objects[0].Instance + ": time synchronized");
                    handled = true;
                    return;
                }
                if (type != 0 || apdu + 4 > length || npdu[apdu + 3] == ServiceConfirmedPrivateTransfer)
                    return;
                handled = true;
                byte service = npdu[apdu + 3];
                if (d.Disabled && service != 17 && service != 20)
                    return;
                Confirmed(d, npdu, apdu, length, service, from);
            }
        }

        void Confirmed(SimDevice d, byte[] q, int apdu, int length, byte service, IPEndPoint from)
        {
            int i = apdu + 4;
            List<byte> ack = new List<byte>();
            uint errClass = 0, errCode = 0;
            uint tag, len;
            bool ctx;
            string log = "BACnet device " + d.Objects[0].Instance + ": ";
            switch (service)
            {
                case 12: // ReadProperty
                    {
                        uint id = ReadContext(q, ref i);
                        uint prop = ReadContext(q, ref i);
                        int index = i < length && q[i] >> 4 == 2 ? (int)ReadContext(q, ref i) : -1;
                        device.Log(log + "read object " + (id >> 22) + ":" + (id & 0x3FFFFF) + " property " + prop + (index >= 0 ? "[" + index + "]" : ""));
                        SimObject o = Find(d, id);
                        if (o == null)
                        {
                            errClass = 1;
                            errCode = 31;
                            break;
                        }
                        byte[] value = Read(d, o, prop, index, out errClass, out errCode);
                        if (value == null)
                            break;
                        Context(ack, 0, id, 4);
                        Context(ack, 1, prop, 0);
                        if (index >= 0)
                            Context(ack, 2, (uint)index, 0);
                        ack.Add(0x3E);
                        ack.AddRange(value);
                        ack.Add(0x3F);
                        SendAck(d, q, apdu, service, ack, from);
                        return;
                    }
                case 14: // ReadPropertyMultiple
                    device.Log(log + "read property multiple");
                    while (i < length)
                    {
                        uint id = ReadContext(q, ref i);
                        SimObject o = Find(d, id);
                        if (o == null)
                        {
                            errClass = 1;
                            errCode = 31;
                            goto error;
                        }
                        Context(ack, 0, id, 4);
                        ack.Add(0x1E);
                        i++;
                        while (q[i] != 0x1F)
                        {
                            uint prop = ReadContext(q, ref i);
                            int index = q[i] >> 4 == 1 && (q[i] & 0x0F) != 0x0F ? (int)ReadContext(q, ref i) : -1;
                            foreach (uint p in prop == PropAll ? new List<uint>(o.Props.Keys) : new List<uint> { prop })
                            {
                                Context(ack, 2, p, 0);
                                if (index >= 0)
                                    Context(ack, 3, (uint)index, 0);
                                byte[] value = Read(d, o, p, index, out errClass, out errCode);
                                if (value != null)
                                {
                                    ack.Add(0x4E);
                                    ack.AddRange(value);
                                    ack.Add(0x4F);
                                }
                                else
                                {
                                    ack.Add(0x5E);
                                    ack.AddRange(Unsigned(9, errClass));
                                    ack.AddRange(Unsigned(9, errCode));
                                    ack.Add(0x5F);
                                }
                            }
                        }
                        i++;
                        ack.Add(0x1F);
                    }
                    SendAck(d, q, apdu, service, ack, from);
                    return;
                case 15: // WriteProperty
                    {
                        uint id = ReadContext(q, ref i);
                        uint prop = ReadContext(q, ref i);
                        int index = q[i] >> 4 == 2 && (q[i] & 0x0F) != 0x0E ? (int)ReadContext(q, ref i) : -1;
                        device.Log(log + "write object " + (id >> 22) + ":" + (id & 0x3FFFFF) + " property " + prop + (index >= 0 ? "[" + index + "]" : ""));
                        // Only the value between the opening and closing tags is kept. The write
                        // priority that may follow it is never read.
                        int start = ++i, depth = 0;
                        while (depth > 0 || q[i] != 0x3F)
                        {
                            byte first = q[i];
                            ReadTag(q, ref i, out tag, out ctx, out len);
                            if (ctx && (first & 0x07) == 6)
                                depth++;
                            else if (ctx && (first & 0x07) == 7)
                                depth--;
                            else if (ctx || tag != 1)
                                i += (int)len;
                        }
                        SimObject o = Find(d, id);
                        if (o == null)
                        {
                            errClass = 1;
                            errCode = 31;
                        }
                        else if (Write(d, o, prop, index, Sub(q, start, i - start), out errClass, out errCode))
                        {
                            SendSimple(q, apdu, service, from);
                            return;
                        }
                        break;
                    }
                case 17: // DeviceCommunicationControl
                case 20: // ReinitializeDevice
                    {
                        uint state = 0;
                        string password = "";
                        while (i < length)
                        {
                            ReadTag(q, ref i, out tag, out ctx, out len);
                            if (tag == (service == 17 ? 1u : 0u))
                                state = ReadUnsigned(q, i, len);
                            else if (tag == (service == 17 ? 2u : 1u))
                                password = Encoding.UTF8.GetString(q, i + 1, (int)len - 1);
                            i += (int)len;
                        }
                        device.Log(log + (service == 17 ? "communication control " : "reinitialize ") + state);
                        if (device.Password != "" && password != device.Password)
                        {
                            errClass = 4;
                            errCode = 26;
                            break;
                        }
                        // Any state other than enable disables the device. That includes
                        // disable-initiation, which in BACnet still lets the device answer. The
                        // time duration is ignored, so the device stays disabled until it gets
                        // another DeviceCommunicationControl or a ReinitializeDevice.
                        // ReinitializeDevice only clears this flag and acknowledges, whatever its
                        // state: nothing restarts and written values stay.
                        d.Disabled = service == 17 && state != 0;
                        SendSimple(q, apdu, service, from);
                        return;
                    }
                case 10: // CreateObject of a type, the instance after the highest of that type
                    {
                        i++;
                        ReadTag(q, ref i, out tag, out ctx, out len);
                        // An explicit object identifier supplies only its type, and the instance
                        // is still chosen as the next free one, unlike BACnet, which creates the
                        // object with the identifier given. Any initial values in the request are
                        // ignored, and every object type is accepted.
                        ushort type = (ushort)(tag == 0 ? ReadUnsigned(q, i, len) : ReadUnsigned(q, i, len) >> 22);
                        uint instance = 1;
                        foreach (SimObject x in d.Objects)
                            if (x.Type == type && x.Instance >= instance)
                                instance = x.Instance + 1;
                        device.Log(log + "create object " + type + ":" + instance);
                        SimObject o = NewObject(d, type, instance, "Object " + type + "-" + instance);
                        ack.AddRange(ObjectId(o.Type, o.Instance));
                        SendAck(d, q, apdu, service, ack, from);
                        return;
                    }
                case 11: // DeleteObject
                    {
                        ReadTag(q, ref i, out tag, out ctx, out len);
                        uint id = ReadUnsigned(q, i, len);
                        device.Log(log + "delete object " + (id >> 22) + ":" + (id & 0x3FFFFF));
                        SimObject o = Find(d, id);
                        if (o != null && o != d.Objects[0])
                        {
                            d.Objects.Remove(o);
                            SendSimple(q, apdu, service, from);
                            return;
                        }
                        errClass = 1;
                        errCode = o == null ? 31u : 23u;
                        break;
                    }
                default:
                    {
                        // Reject: unrecognized service.
                        device.Log(log + "service " + service + " rejected");
                        SendApdu(q, new List<byte> { 0x60, q[apdu + 2], 9 }, from);
                        return;
                    }
            }
        error:
            List<byte> e = new List<byte> { 0x50, q[apdu + 2], service };
            e.AddRange(Unsigned(9, errClass));
            e.AddRange(Unsigned(9, errCode));
            SendApdu(q, e, from);
        }

        /// <summary>The encoded value(s) of a property, or null with the error class and code.</summary>
        byte[] Read(SimDevice d, SimObject o, uint prop, int index, out uint errClass, out uint errCode)
        {
            errClass = 2;
            errCode = 0;
            List<byte[]> items = null;
            if (prop == PropObjectList && o == d.Objects[0])
                items = d.Objects.ConvertAll(x => ObjectId(x.Type, x.Instance));
            else if (o.Arrays.ContainsKey(prop))
                items = o.Arrays[prop];
            if (items != null)
            {
                if (index == 0)
                    return Unsigned(2, (uint)items.Count);
                if (index > items.Count)
                {
                    errCode = 42;
                    return null;
                }
                if (index > 0)
                    return items[index - 1];
                List<byte> all = new List<byte>();
                items.ForEach(all.AddRange);
                return all.ToArray();
            }
            if (!o.Props.ContainsKey(prop))
            {
                errCode = 32;
                return null;
            }
            if (index >= 0)
            {
                errCode = 50;
                return null;
            }
            return o.Props[prop];
        }

        bool Write(SimDevice d, SimObject o, uint prop, int index, byte[] value, out uint errClass, out uint errCode)
        {
            errClass = 2;
            errCode = 0;
            if (o.Arrays.ContainsKey(prop))
            {
                // A chunk of program code, net objects or source, by index from 1; chunk 1 starts anew.
                List<byte[]> items = o.Arrays[prop];
                if (index == 1)
                    items.Clear();
                if (index < 1 || index > items.Count + 1)
                {
                    errCode = 42;
                    return false;
                }
                if (index == items.Count + 1)
                    items.Add(value);
                else
                    items[index - 1] = value;
                return true;
            }
            if (!o.Props.ContainsKey(prop))
            {
                errCode = 32;
                return false;
            }
            if (index >= 0 || (value[0] >> 4) != (o.Props[prop][0] >> 4) || prop == 79 || prop == PropObjectId && o != d.Objects[0])
            {
                errCode = index >= 0 ? 50u : prop == 79 || prop == PropObjectId ? 40u : 9u;
                return false;
            }
            if (prop == PropObjectId)
                o.Instance = ReadUnsigned(value, 1, 4) & 0x3FFFFF;
            // The value replaces the property directly. There is no Priority_Array or
            // Relinquish_Default, unlike a commandable BACnet property. Program_Change keeps the
            // written value, whereas BACnet resets it to READY once the change is made. LOAD and
            // UNLOAD leave Program_State as it is.
            o.Props[prop] = value;
            // Program_Change RUN or RESTART starts the program, HALT stops it.
            if (prop == PropProgramChange && (value[1] == 2 || value[1] == 4))
                o.Props[PropProgramState] = Unsigned(9, 2);
            else if (prop == PropProgramChange && value[1] == 3)
                o.Props[PropProgramState] = Unsigned(9, 3);
            return true;
        }

        void WhoIs(byte[] q, int i, int length, ushort dnet, IPEndPoint from)
        {
            uint low = 0, high = 0x3FFFFF;
            if (i < length)
            {
                low = ReadContext(q, ref i);
                high = ReadContext(q, ref i);
            }
            device.Log("BACnet Who-Is " + low + ".." + high);
            foreach (SimDevice d in devices)
            {
                uint instance = d.Objects[0].Instance;
                if (d.Disabled || instance < low || instance > high || dnet == 0 && d.Net != 0 || dnet != 0 && dnet != 0xFFFF && dnet != d.Net)
                    continue;
                List<byte> iam = new List<byte> { 0x01, 0x00 };
                if (d.Net != 0)
                    iam = new List<byte> { 0x01, 0x08, (byte)(d.Net >> 8), (byte)d.Net, 1, d.Mac };
                iam.AddRange(new byte[] { 0x10, 0x00 });
                iam.AddRange(ObjectId(8, instance));
                iam.AddRange(Unsigned(2, (uint)d.MaxApdu));
                iam.AddRange(Unsigned(9, 0));
                iam.AddRange(Unsigned(2, 999));
                Send(iam.ToArray(), iam.Count, from);
            }
        }

        /// <summary>Sends a ComplexACK, in segments of the smaller APDU of both ends when it does not fit one.</summary>
        void SendAck(SimDevice d, byte[] q, int apdu, byte service, List<byte> data, IPEndPoint to)
        {
            // Only the client's maximum APDU size is used. Its limit on the number of segments it
            // accepts is not checked.
            int max = Math.Min(d.MaxApdu, new[] { 50, 128, 206, 480, 1024, 1476 }[Math.Min(q[apdu + 1] & 0x0F, 5)]);
            if (data.Count + 3 <= max)
            {
                data.InsertRange(0, new byte[] { 0x30, q[apdu + 2], service });
                SendApdu(q, data, to);
                return;
            }
            if ((q[apdu] & 0x02) == 0)
            {
                SendApdu(q, new List<byte> { 0x71, q[apdu + 2], 4 }, to);
                return;
            }
            segHeader = new byte[32];
            segHeaderLength = ReplyHeader(q, segHeader);
            segData = data.ToArray();
            segSize = max - 5;
            segCount = (segData.Length + segSize - 1) / segSize;
            segInvoke = q[apdu + 2];
            segService = service;
            segTo = to;
            SendSegment(0);
        }

        void SendSegment(int k)
        {
            int size = Math.Min(segSize, segData.Length - k * segSize);
            byte[] r = new byte[segHeaderLength + 5 + size];
            Array.Copy(segHeader, r, segHeaderLength);
            int n = segHeaderLength;
            r[n++] = (byte)(k + 1 < segCount ? 0x3C : 0x38);
            r[n++] = segInvoke;
            r[n++] = (byte)k;
            r[n++] = 1; // proposed window size
            r[n++] = segService;
            Array.Copy(segData, k * segSize, r, n, size);
            Send(r, r.Length, segTo);
        }

        /// <summary>A SegmentACK for the reply being sent asks for the segment after the one it acknowledges.</summary>
        void SegmentAck(byte[] q, int apdu)
        {
            if (segData == null || q[apdu + 1] != segInvoke)
                return;
            if (q[apdu + 2] + 1 < segCount)
                SendSegment(q[apdu + 2] + 1);
            else
                segData = null;
        }

        void SendSimple(byte[] q, int apdu, byte service, IPEndPoint to)
        {
            SendApdu(q, new List<byte> { 0x20, q[apdu + 2], service }, to);
        }

        void SendApdu(byte[] q, List<byte> apdu, IPEndPoint to)
        {
            byte[] r = new byte[apdu.Count + 32];
            int n = ReplyHeader(q, r);
            apdu.CopyTo(r, n);
            Send(r, n + apdu.Count, to);
        }

        static SimObject Find(SimDevice d, uint id)
        {
            return d.Objects.Find(o => o.Type == id >> 22 && o.Instance == (id & 0x3FFFFF));
        }

        ///////////////////////////////////////////////////////////////////////////
        // The devices and their objects

        List<SimDevice> CreateDevices()
        {
            SimDevice controller = new SimDevice { MaxApdu = 1476 };
            AddDeviceObject(controller, 1000u + device.Address, device.Name, device.AppName);
            SimObject bi = NewObject(controller, 3, 1, "Input 1");
            bi.Props[515] = Unsigned(2, 1); // Extended_Type: parametric input
            bi.Props[516] = Unsigned(2, 1200); // Present_Resistance
            for (uint p = 517; p <= 521; p++) // Value_4_Range_Below_500 .. Above_3500
                bi.Props[p] = Unsigned(9, p - 517);
            NewObject(controller, 3, 2, "Input 2");
            NewObject(controller, 4, 1, "Output 1");
            NewObject(controller, 0, 1, "Temperature").Props[117] = Unsigned(9, 62);
            NewObject(controller, 19, 1, "Mode");
            NewObject(controller, 45, 1, "Counter");
            NewObject(controller, 16, 1, "Application");

            SimDevice io = new SimDevice { Net = 2, Mac = 5, MaxApdu = 206 };
            AddDeviceObject(io, 2000u + device.Address, device.Name + "-IO", device.AppName);
            for (uint k = 1; k <= 40; k++)
                NewObject(io, 3, k, "IO input " + k);
            return new List<SimDevice> { controller, io };
        }

        void AddDeviceObject(SimDevice d, uint instance, string name, string app)
        {
            SimObject o = NewObject(d, 8, instance, name);
            o.Props[121] = CharacterString("Stand-in");
            o.Props[120] = Unsigned(2, 999);
            o.Props[70] = CharacterString("DeviceSimulator");
            o.Props[44] = CharacterString(string.Join(".", device.FirmwareVersion));
            o.Props[12] = CharacterString(app);
            o.Props[28] = CharacterString("Controller stand-in");
            o.Props[62] = Unsigned(2, (uint)d.MaxApdu);
            o.Props[107] = Unsigned(9, 0);
            o.Props[167] = Unsigned(2, 16);
        }

        static SimObject NewObject(SimDevice d, ushort type, uint instance, string name)
        {
            SimObject o = new SimObject { Type = type, Instance = instance };
            o.Props[PropObjectId] = ObjectId(type, instance);
            o.Props[PropObjectName] = CharacterString(name);
            o.Props[79] = Unsigned(9, type);
            if (type != 8)
            {
                o.Props[28] = CharacterString("");
                o.Props[111] = new byte[] { 0x82, 0x04, 0x00 }; // Status_Flags: none
                o.Props[36] = Unsigned(9, 0); // Event_State normal
                o.Props[103] = Unsigned(9, 0); // Reliability no-fault-detected
                o.Props[81] = new byte[] { 0x10 }; // Out_Of_Service false
            }
            switch (type)
            {
                case 0:
                    o.Props[85] = new byte[] { 0x44, 0x41, 0xAC, 0x00, 0x00 }; // 21.5
                    break;
                case 3:
                case 4:
                    o.Props[85] = Unsigned(9, 0);
                    o.Props[84] = Unsigned(9, 0);
                    o.Props[46] = CharacterString("OFF");
                    o.Props[4] = CharacterString("ON");
                    o.Props[31] = CharacterString("contact");
                    break;
                case 19:
                    o.Props[85] = Unsigned(2, 1);
                    o.Props[74] = Unsigned(2, 3);
                    break;
                case 45:
                    o.Props[85] = new byte[] { 0x31, 0x00 };
                    break;
                case 16:
                    o.Props[PropProgramState] = Unsigned(9, 0);
                    o.Props[PropProgramChange] = Unsigned(9, 0);
                    o.Arrays[512] = new List<byte[]>();
                    o.Arrays[513] = new List<byte[]>();
                    o.Arrays[514] = new List<byte[]>();
                    break;
            }
            d.Objects.Add(o);
            return o;
        }

        ///////////////////////////////////////////////////////////////////////////
        // Tags

        static byte[] Unsigned(byte tag, uint value)
        {
            List<byte> b = new List<byte>();
            Tag(b, tag << 4, value, 0);
            return b.ToArray();
        }

        static byte[] ObjectId(ushort type, uint instance)
        {
            uint id = ((uint)type << 22) | instance;
            return new byte[] { 0xC4, (byte)(id >> 24), (byte)(id >> 16), (byte)(id >> 8), (byte)id };
        }

        static byte[] CharacterString(string text)
        {
            byte[] t = Encoding.UTF8.GetBytes(text);
            List<byte> b = new List<byte>();
            if (t.Length + 1 < 5)
                b.Add((byte)(0x70 | (t.Length + 1)));
            else
                b.AddRange(new byte[] { 0x75, (byte)(t.Length + 1) });
            b.Add(0);
            b.AddRange(t);
            return b.ToArray();
        }

        /// <summary>A context tag with an unsigned value (or an object id, when len is 4).</summary>
        static void Context(List<byte> b, int tag, uint value, int len)
        {
            Tag(b, (tag << 4) | 0x08, value, len);
        }

        /// <summary>A tag (its first byte but the length) with value in len bytes, or the fewest when len is 0.</summary>
        static void Tag(List<byte> b, int first, uint value, int len)
        {
            if (len == 0)
                len = value < 0x100 ? 1 : value < 0x10000 ? 2 : value < 0x1000000 ? 3 : 4;
            b.Add((byte)(first | len));
            for (int k = len - 1; k >= 0; k--)
                b.Add((byte)(value >> (8 * k)));
        }

        static void ReadTag(byte[] q, ref int i, out uint tag, out bool ctx, out uint len)
        {
            byte first = q[i++];
            tag = (uint)(first >> 4);
            ctx = (first & 0x08) != 0;
            len = (uint)(first & 0x07);
            if (len == 5)
            {
                len = q[i++];
                if (len == 254)
                {
                    len = (uint)((q[i] << 8) | q[i + 1]);
                    i += 2;
                }
            }
        }

        static uint ReadUnsigned(byte[] q, int i, uint len)
        {
            uint value = 0;
            for (int k = 0; k < len; k++)
                value = (value << 8) | q[i + k];
            return value;
        }

        static uint ReadContext(byte[] q, ref int i)
        {
            uint tag, len;
            bool ctx;
            ReadTag(q, ref i, out tag, out ctx, out len);
            uint value = ReadUnsigned(q, i, len);
            i += (int)len;
            return value;
        }

        static byte[] Sub(byte[] q, int start, int count)
        {
            byte[] b = new byte[count];
            Array.Copy(q, start, b, 0, count);
            return b;
        }
    }
}
