using System;
using System.Collections;
using System.Data;
using System.Text;

namespace BACnet
{
    /// <summary>
    /// A BACnet device found on the network, with its objects and overrides. Its Encode methods
    /// write a whole NPDU and APDU into the caller's buffer and return its length; each confirmed
    /// request is recorded in BACnetInvoke, and its reply is read back by the Decode method of the
    /// same name.
    /// </summary>
    public class BACnetDevice
    {
        public static ArrayList DevicesList = new ArrayList();
        public static BACnetDataSet.DeviceDataTable DeviceTable = new BACnetDataSet.DeviceDataTable();

        public BACnetDataSet.DeviceRow data;
        public ArrayList ObjectsList = new ArrayList();
        public ArrayList OverrideList = new ArrayList();
        /// <summary>Length of the object list, and how much of it has been asked for.</summary>
        public uint Objects_Count = 0;
        public uint Objects_Processed = 0;
        /// <summary>Set for a new device and after an object is created or deleted; cleared once the object list is read.</summary>
        public bool UpdateObjectsListNeeded = false;
        /// <summary>True while the device answers reads; an error reply stops its refresh.</summary>
        public bool UpdateAllNeeded = true;
        /// <summary>Object list slices read so far, in array order.</summary>
        ArrayList listSlices = new ArrayList();

        const ushort OBJECT_DEVICE = (ushort)BACNET_OBJECT_TYPE.OBJECT_DEVICE;

        BACnetDevice(BACnetDataSet.DeviceRow row)
        {
            data = row;
        }

        public string IP
        {
            get { return data.IP; }
        }

        public ushort Net
        {
            get { return data.Net; }
        }

        public byte[] MAC
        {
            get { return data.MAC; }
        }

        /// <summary>The device instance; a new one moves the device's objects and overrides with it.</summary>
        public uint ID
        {
            get { return data.ID; }
            set
            {
                data.ID = value;
                foreach (BACnetObject obj in ObjectsList)
                    if (obj.Instance != uint.MaxValue)
                        obj.SetDeviceID(value);
                foreach (Override o in OverrideList)
                    o.data.Device_ID = value;
            }
        }

        public string Name
        {
            get { return data.Name; }
        }

        public string Software
        {
            get { return data.Software; }
        }

        public string Description
        {
            get { return data.Description; }
        }

        public string Model
        {
            get { return data.Model; }
        }

        /// <summary>Forgets every device and object.</summary>
        public static void Clear()
        {
            DevicesList.Clear();
            DeviceTable.Clear();
            BACnetObject.ObjectTable.Clear();
            BACnetAI.AITable.Clear();
            BACnetAO.AOTable.Clear();
            BACnetBI.BITable.Clear();
            BACnetBO.BOTable.Clear();
            BACnetBSV.BSVTable.Clear();
            BACnetBV.BVTable.Clear();
            BACnetDV.DVTable.Clear();
            BACnetIV.IVTable.Clear();
            BACnetMSV.MSVTable.Clear();
            BACnetProgram.PROGTable.Clear();
            BACnetTV.TVTable.Clear();
        }

        /// <summary>Builds the devices, their objects and overrides again from the tables, e.g. after a net is loaded.</summary>
        public static void NetCreate()
        {
            DevicesList.Clear();
            foreach (BACnetDataSet.DeviceRow row in DeviceTable.Rows)
            {
                BACnetDevice device = new BACnetDevice(row);
                foreach (BACnetDataSet.ObjectRow objectRow in BACnetObject.ObjectTable.Rows)
                    if (objectRow.Device_ID == device.ID)
                        device.ObjectsList.Add(BACnetObject.Load(device, objectRow));
                foreach (BACnetDataSet.OverrideRow overrideRow in Override.OverrideTable.Rows)
                    if (overrideRow.Device_ID == device.ID)
                        device.OverrideList.Add(new Override(overrideRow));
                DevicesList.Add(device);
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        // Who-Is / I-Am

        /// <summary>
        /// A global-broadcast Who-Is, limited to the device instances low..high unless either is -1.
        /// </summary>
        public static int EncodeWhoIs(ref byte[] pdu, int low, int high)
        {
            int i = 0;
            BACnetCoder.EncodeNPDU(pdu, ref i, 0xFFFF, null, false);
            pdu[i++] = 0x10;
            pdu[i++] = 0x08;
            if (low >= 0 && high >= 0)
            {
                BACnetCoder.EncodeUnsigned(pdu, ref i, 0, true, (uint)low);
                BACnetCoder.EncodeUnsigned(pdu, ref i, 1, true, (uint)high);
            }
            return i;
        }

        /// <summary>
        /// The device of an I-Am from srcIP, or null for any other message. A device met before
        /// is the same instance, with its address brought up to date. needProperty is set when
        /// the device is new, has moved, or its properties have not been read yet.
        /// </summary>
        public static BACnetDevice DecodeIAm(byte[] pdu, string srcIP, ref bool needProperty)
        {
            ushort net;
            byte[] mac;
            uint id, maxAPDU, segmentation;
            try
            {
                int i = BACnetCoder.DecodeNPDU(pdu, out net, out mac);
                if (i < 0 || pdu[i] != 0x10 || pdu[i + 1] != 0x00)
                    return null;
                i += 2;
                id = (uint)BACnetCoder.DecodeApplicationValue(pdu, ref i);
                maxAPDU = (uint)BACnetCoder.DecodeApplicationValue(pdu, ref i);
                segmentation = (uint)BACnetCoder.DecodeApplicationValue(pdu, ref i);
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is InvalidCastException || e is NullReferenceException)
            {
                // not a whole I-Am
                return null;
            }
            if (id >> 22 != OBJECT_DEVICE)
                return null;
            if (mac == null)
                mac = srcIP == null ? new byte[0] : System.Net.IPAddress.Parse(srcIP).GetAddressBytes();

            BACnetDevice device = null;
            foreach (BACnetDevice d in DevicesList)
                if (d.ID == (id & 0x3FFFFF))
                    device = d;
            if (device == null)
            {
                device = new BACnetDevice(DeviceTable.AddDeviceRow(id & 0x3FFFFF, srcIP ?? "", net, mac, "", "", "", "", maxAPDU, (byte)segmentation, 0));
                device.UpdateObjectsListNeeded = true;
                DevicesList.Add(device);
                needProperty = true;
            }
            else if (device.IP != srcIP || device.Net != net || Convert.ToBase64String(device.MAC) != Convert.ToBase64String(mac))
            {
                device.data.IP = srcIP;
                device.data.Net = net;
                device.data.MAC = mac;
                needProperty = true;
            }
            else
                needProperty = device.Name.Length == 0;
            device.UpdateAllNeeded = true;
            device.data.Max_APDU_Length_Accepted = maxAPDU;
            device.data.Segmentation_Supported = (byte)segmentation;
            return device;
        }

        ///////////////////////////////////////////////////////////////////////////
        // Reads

        /// <summary>Writes the NPDU to this device and the header of a confirmed request recorded for obj and kind.</summary>
        int BeginRequest(byte[] pdu, BACnetObject obj, BACNET_COMMUNICATE kind, byte service)
        {
            int i = 0;
            BACnetCoder.EncodeNPDU(pdu, ref i, Net, MAC, true);
            BACnetCoder.EncodeConfirmedHeader(pdu, ref i, BACnetInvoke.Add(this, obj, kind, service), service);
            return i;
        }

        /// <summary>A request of service for property (array index unless -1) of obj, or of the device for null.</summary>
        int BeginPropertyRequest(byte[] pdu, BACnetObject obj, BACNET_COMMUNICATE kind, byte service, BACNET_PROPERTY_ID property, int index)
        {
            int i = BeginRequest(pdu, obj, kind, service);
            BACnetCoder.EncodeObjectId(pdu, ref i, 0, true, obj == null ? OBJECT_DEVICE : obj.Type, obj == null ? ID : obj.Instance);
            BACnetCoder.EncodeUnsigned(pdu, ref i, 1, true, (uint)property);
            if (index >= 0)
                BACnetCoder.EncodeUnsigned(pdu, ref i, 2, true, (uint)index);
            return i;
        }

        /// <summary>A ReadPropertyMultiple of the properties[k] (array index indexes[k] unless -1) of obj, or of the device for null.</summary>
        int EncodeReadProperties(byte[] pdu, BACnetObject obj, BACNET_COMMUNICATE kind, BACNET_PROPERTY_ID[] properties, int[] indexes)
        {
            int i = BeginRequest(pdu, obj, kind, BACnetCoder.SERVICE_READ_PROPERTY_MULTIPLE);
            BACnetCoder.EncodeObjectId(pdu, ref i, 0, true, obj == null ? OBJECT_DEVICE : obj.Type, obj == null ? ID : obj.Instance);
            BACnetCoder.EncodeOpening(pdu, ref i, 1);
            for (int k = 0; k < properties.Length; k++)
            {
                BACnetCoder.EncodeUnsigned(pdu, ref i, 0, true, (uint)properties[k]);
                if (indexes != null && indexes[k] >= 0)
                    BACnetCoder.EncodeUnsigned(pdu, ref i, 1, true, (uint)indexes[k]);
            }
            BACnetCoder.EncodeClosing(pdu, ref i, 1);
            return i;
        }

        static readonly BACNET_PROPERTY_ID[] deviceProperties = {
            BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_NAME, BACNET_PROPERTY_ID.BACNET_PROP_ID_MODEL_NAME,
            BACNET_PROPERTY_ID.BACNET_PROP_ID_APPLICATION_SOFTWARE_VERSION, BACNET_PROPERTY_ID.BACNET_PROP_ID_DESCRIPTION,
            BACNET_PROPERTY_ID.BACNET_PROP_ID_MAX_APDU_LENGTH_ACCEPTED, BACNET_PROPERTY_ID.BACNET_PROP_ID_SEGMENTATION_SUPPORTED,
            BACNET_PROPERTY_ID.BACNET_PROP_ID_MAX_SEGMENTS_ACCEPTED, BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_LIST };

        /// <summary>Reads the device's name, model, software, description, APDU and segmentation limits and the length of its object list.</summary>
        public int EncodeReadDeviceAllProperties(ref byte[] pdu)
        {
            return EncodeReadProperties(pdu, null, BACNET_COMMUNICATE.READ_DEVICE_ACK, deviceProperties, new int[] { -1, -1, -1, -1, -1, -1, -1, 0 });
        }

        /// <summary>Reads what a device list shows of the device: its name and description.</summary>
        public int EncodeReadDeviceRefreshProperties(ref byte[] pdu)
        {
            return EncodeReadProperties(pdu, null, BACNET_COMMUNICATE.READ_DEVICE_REQUEST, new BACNET_PROPERTY_ID[] {
                BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_NAME, BACNET_PROPERTY_ID.BACNET_PROP_ID_DESCRIPTION }, null);
        }

        /// <summary>Keeps the device properties of a reply to either device read; false when pdu holds none.</summary>
        public bool DecodeReadDeviceAllProperties(byte[] pdu)
        {
            ushort type;
            uint instance;
            ArrayList results = BACnetCoder.DecodeReadAck(pdu, out type, out instance);
            if (results == null || type != OBJECT_DEVICE)
            {
                UpdateAllNeeded = UpdateAllNeeded && !IsError(pdu);
                return false;
            }
            foreach (PropertyResult r in results)
            {
                if (r.Values == null || r.Values.Count == 0 || r.Values[0] == null)
                    continue;
                object value = r.Values[0];
                switch ((BACNET_PROPERTY_ID)r.Id)
                {
                    case BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_NAME: data.Name = value.ToString(); break;
                    case BACNET_PROPERTY_ID.BACNET_PROP_ID_MODEL_NAME: data.Model = value.ToString(); break;
                    case BACNET_PROPERTY_ID.BACNET_PROP_ID_APPLICATION_SOFTWARE_VERSION: data.Software = value.ToString(); break;
                    case BACNET_PROPERTY_ID.BACNET_PROP_ID_DESCRIPTION: data.Description = value.ToString(); break;
                    case BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_LIST: Objects_Count = (uint)value; break;
                    default: SetColumn(data, r.Id, value); break;
                }
            }
            return true;
        }

        /// <summary>Reads the whole Object_List.</summary>
        public int EncodeReadObjectsList(ref byte[] pdu)
        {
            return BeginPropertyRequest(pdu, null, BACNET_COMMUNICATE.READ_OBJECT_LIST_ACK, BACnetCoder.SERVICE_READ_PROPERTY, BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_LIST, -1);
        }

        /// <summary>Reads count entries of Object_List from array index first (1 = the first entry).</summary>
        public int EncodeReadObjectsList(ref byte[] pdu, uint first, uint count)
        {
            BACNET_PROPERTY_ID[] properties = new BACNET_PROPERTY_ID[count];
            int[] indexes = new int[count];
            for (int k = 0; k < count; k++)
            {
                properties[k] = BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_LIST;
                indexes[k] = (int)first + k;
            }
            return EncodeReadProperties(pdu, null, BACNET_COMMUNICATE.READ_OBJECT_LIST_ACK, properties, indexes);
        }

        /// <summary>
        /// Takes a reply with the whole object list or a slice of it. Once the list is complete,
        /// objects new to it are added to ObjectsList and objects gone from it are marked with
        /// Instance uint.MaxValue. False when pdu holds no object list of this device.
        /// </summary>
        public bool DecodeReadObjectsList(byte[] pdu)
        {
            ushort type;
            uint instance;
            ArrayList results = BACnetCoder.DecodeReadAck(pdu, out type, out instance);
            if (results == null || type != OBJECT_DEVICE || instance != ID)
                return false;
            bool last = false;
            foreach (PropertyResult r in results)
            {
                if (r.Id != (uint)BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_LIST || r.Values == null)
                    return false;
                if (r.Index < 0)
                {
                    listSlices = new ArrayList(r.Values);
                    Objects_Count = (uint)listSlices.Count;
                    last = true;
                }
                else if (r.Index > 0)
                {
                    if (r.Index == 1)
                        listSlices.Clear();
                    listSlices.Add(r.Values[0]);
                    last = r.Index >= Objects_Count;
                }
            }
            if (!last)
                return true;

            ArrayList listed = new ArrayList();
            foreach (uint id in listSlices)
            {
                ushort objType = (ushort)(id >> 22);
                uint objInstance = id & 0x3FFFFF;
                if (objType == OBJECT_DEVICE)
                    continue;
                BACnetObject found = null;
                foreach (BACnetObject obj in ObjectsList)
                    if (obj.Type == objType && obj.Instance == objInstance)
                        found = obj;
                if (found == null)
                {
                    found = BACnetObject.Create(this, objType, objInstance);
                    ObjectsList.Add(found);
                }
                found.UpdateAllNeeded = true;
                listed.Add(found);
            }
            foreach (BACnetObject obj in ObjectsList)
                if (!listed.Contains(obj) && obj.Instance != uint.MaxValue)
                    obj.Remove();
            UpdateObjectsListNeeded = false;
            return true;
        }

        /// <summary>Reads every property of obj; of a program also the length of its source.</summary>
        public int EncodeReadObjectAllProperties(ref byte[] pdu, BACnetObject obj)
        {
            if (obj is BACnetProgram)
                return EncodeReadProperties(pdu, obj, BACNET_COMMUNICATE.READ_OBJECT_ACK, new BACNET_PROPERTY_ID[] {
                    BACNET_PROPERTY_ID.BACNET_PROP_ID_ALL, BACNET_PROPERTY_ID.BACNET_PROP_ID_PROGRAM_SOURCE }, new int[] { -1, 0 });
            return EncodeReadProperties(pdu, obj, BACNET_COMMUNICATE.READ_OBJECT_ACK, new BACNET_PROPERTY_ID[] {
                BACNET_PROPERTY_ID.BACNET_PROP_ID_ALL }, null);
        }

        /// <summary>Reads what an objects table shows: name, description, present value and status.</summary>
        public int EncodeReadObjectRefreshProperties(ref byte[] pdu, BACnetObject obj)
        {
            return EncodeReadProperties(pdu, obj, BACNET_COMMUNICATE.READ_OBJECT_REQUEST, new BACNET_PROPERTY_ID[] {
                BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_NAME, BACNET_PROPERTY_ID.BACNET_PROP_ID_DESCRIPTION,
                BACNET_PROPERTY_ID.BACNET_PROP_ID_PRESENT_VALUE, BACNET_PROPERTY_ID.BACNET_PROP_ID_STATUS_FLAGS }, null);
        }

        /// <summary>Keeps the properties of a reply to either object read; false when pdu holds none for obj.</summary>
        public bool DecodeReadObjectAllProperties(byte[] pdu, BACnetObject obj)
        {
            ushort type;
            uint instance;
            ArrayList results = BACnetCoder.DecodeReadAck(pdu, out type, out instance);
            if (results == null || type != obj.Type || instance != obj.Instance)
            {
                obj.UpdateAllNeeded = obj.UpdateAllNeeded && !IsError(pdu);
                return false;
            }
            foreach (PropertyResult r in results)
            {
                if (r.Values == null || r.Values.Count == 0)
                    continue;
                if (r.Id == (uint)BACNET_PROPERTY_ID.BACNET_PROP_ID_PROGRAM_SOURCE && r.Index == 0 && obj is BACnetProgram)
                    ((BACnetProgram)obj).data.Source_Len = (ushort)(uint)r.Values[0];
                else if (r.Index < 0)
                    obj.SetProperty(r.Id, r.Values[0]);
            }
            return true;
        }

        /// <summary>Reads part line (from 1) of a program's source.</summary>
        public int EncodeReadProgramSource(ref byte[] pdu, BACnetProgram program, ushort line)
        {
            return BeginPropertyRequest(pdu, program, BACNET_COMMUNICATE.READ_PROGRAM_SOURCE_ACK, BACnetCoder.SERVICE_READ_PROPERTY, BACNET_PROPERTY_ID.BACNET_PROP_ID_PROGRAM_SOURCE, line);
        }

        /// <summary>Appends the source part of the reply to the program's Source.</summary>
        public bool DecodeReadProgramSource(byte[] pdu, BACnetProgram program)
        {
            ushort type;
            uint instance;
            ArrayList results = BACnetCoder.DecodeReadAck(pdu, out type, out instance);
            if (results == null || type != program.Type || instance != program.Instance || ((PropertyResult)results[0]).Values == null)
                return false;
            foreach (object part in ((PropertyResult)results[0]).Values)
                program.data.Source += part is byte[] ? Encoding.UTF8.GetString((byte[])part) : part.ToString();
            return true;
        }

        /// <summary>
        /// Sets the column of row named as the property (BACNET_PROP_ID_STATUS_FLAGS into
        /// Status_Flags; column names are matched without regard to case), when row has one.
        /// </summary>
        internal static void SetColumn(DataRow row, uint id, object value)
        {
            string name = Enum.GetName(typeof(BACNET_PROPERTY_ID), id);
            if (name == null || value == null)
                return;
            DataColumn column = row.Table.Columns[name.Substring(15)];
            try
            {
                if (column != null)
                    row[column] = Convert.ChangeType(value, column.DataType);
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                // another vendor's property of the same number, or a value out of the column's range
            }
        }

        static bool IsError(byte[] pdu)
        {
            int i = BACnetCoder.APDUStart(pdu);
            return i >= 0 && (pdu[i] & 0xF0) == 0x50;
        }

        ///////////////////////////////////////////////////////////////////////////
        // Writes

        int EncodeWriteProperty(byte[] pdu, BACnetObject obj, BACNET_COMMUNICATE kind, BACNET_PROPERTY_ID property, int index, object value, byte priority)
        {
            int i = BeginPropertyRequest(pdu, obj, kind, BACnetCoder.SERVICE_WRITE_PROPERTY, property, index);
            BACnetCoder.EncodeOpening(pdu, ref i, 3);
            EncodeValue(pdu, ref i, obj == null ? OBJECT_DEVICE : obj.Type, property, value);
            BACnetCoder.EncodeClosing(pdu, ref i, 3);
            if (priority >= 1 && priority <= 16)
                BACnetCoder.EncodeUnsigned(pdu, ref i, 4, true, priority);
            return i;
        }

        /// <summary>
        /// Encodes value with the datatype of the property (of an object of type), whatever its
        /// .NET type: e.g. a bool is ENUMERATED as the present value of a binary object, BOOLEAN as Out_Of_Service.
        /// </summary>
        static void EncodeValue(byte[] pdu, ref int i, ushort type, BACNET_PROPERTY_ID property, object value)
        {
            switch (property)
            {
                case BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_IDENTIFIER:
                    BACnetCoder.EncodeObjectId(pdu, ref i, BACnetCoder.TAG_OBJECT_ID, false, type, Convert.ToUInt32(value));
                    return;
                case BACNET_PROPERTY_ID.BACNET_PROP_ID_POLARITY:
                case BACNET_PROPERTY_ID.BACNET_PROP_ID_EVENT_STATE:
                case BACNET_PROPERTY_ID.BACNET_PROP_ID_RELIABILITY:
                case BACNET_PROPERTY_ID.BACNET_PROP_ID_PROGRAM_CHANGE:
                case BACNET_PROPERTY_ID.BACNET_PROP_ID_UNITS:
                case BACNET_PROPERTY_ID.BACNET_PROP_ID_VALUE_4_RANGE_BELOW_500:
                case BACNET_PROPERTY_ID.BACNET_PROP_ID_VALUE_4_RANGE_500_1500:
                case BACNET_PROPERTY_ID.BACNET_PROP_ID_VALUE_4_RANGE_1500_2500:
                case BACNET_PROPERTY_ID.BACNET_PROP_ID_VALUE_4_RANGE_2500_3500:
                case BACNET_PROPERTY_ID.BACNET_PROP_ID_VALUE_4_RANGE_ABOVE_3500:
                    BACnetCoder.EncodeUnsigned(pdu, ref i, BACnetCoder.TAG_ENUMERATED, false, Convert.ToUInt32(value));
                    return;
                case BACNET_PROPERTY_ID.BACNET_PROP_ID_PRESENT_VALUE:
                    switch ((BACNET_OBJECT_TYPE)type)
                    {
                        case BACNET_OBJECT_TYPE.OBJECT_ANALOG_INPUT:
                        case BACNET_OBJECT_TYPE.OBJECT_ANALOG_OUTPUT:
                        case BACNET_OBJECT_TYPE.OBJECT_ANALOG_VALUE:
                            BACnetCoder.EncodeReal(pdu, ref i, Convert.ToSingle(value));
                            return;
                        case BACNET_OBJECT_TYPE.OBJECT_BINARY_INPUT:
                        case BACNET_OBJECT_TYPE.OBJECT_BINARY_OUTPUT:
                        case BACNET_OBJECT_TYPE.OBJECT_BINARY_VALUE:
                            BACnetCoder.EncodeUnsigned(pdu, ref i, BACnetCoder.TAG_ENUMERATED, false, Convert.ToUInt32(value));
                            return;
                        case BACNET_OBJECT_TYPE.OBJECT_MULTI_STATE_VALUE:
                            BACnetCoder.EncodeUnsigned(pdu, ref i, BACnetCoder.TAG_UNSIGNED, false, Convert.ToUInt32(value));
                            return;
                        case BACNET_OBJECT_TYPE.OBJECT_INTEGER_VALUE:
                            BACnetCoder.EncodeSigned(pdu, ref i, Convert.ToInt32(value));
                            return;
                    }
                    break;
            }
            if (value is string)
                BACnetCoder.EncodeCharacterString(pdu, ref i, BACnetCoder.TAG_CHARACTER_STRING, false, (string)value);
            else if (value is bool)
                BACnetCoder.EncodeBoolean(pdu, ref i, (bool)value);
            else if (value is float || value is double)
                BACnetCoder.EncodeReal(pdu, ref i, Convert.ToSingle(value));
            else if (value is int)
                BACnetCoder.EncodeSigned(pdu, ref i, (int)value);
            else if (value is byte[])
                BACnetCoder.EncodeOctetString(pdu, ref i, (byte[])value);
            else
                BACnetCoder.EncodeUnsigned(pdu, ref i, BACnetCoder.TAG_UNSIGNED, false, Convert.ToUInt32(value));
        }

        /// <summary>WriteProperty of the device object, at priority 1..16 (0 for none).</summary>
        public int EncodeWriteDeviceProperties(ref byte[] pdu, BACNET_PROPERTY_ID property, object value, byte priority)
        {
            return EncodeWriteProperty(pdu, null, BACNET_COMMUNICATE.WRITE_DEVICE_ACK, property, -1, value, priority);
        }

        /// <summary>WriteProperty of obj, at priority 1..16 (0 for none).</summary>
        public int EncodeWriteObjectProperty(ref byte[] pdu, BACnetObject obj, BACNET_PROPERTY_ID property, object value, byte priority)
        {
            return EncodeWriteProperty(pdu, obj, BACNET_COMMUNICATE.WRITE_OBJECT_ACK, property, -1, value, priority);
        }

        /// <summary>Writes count bytes of chunk as element index (from 1) of the program's code, net objects or source.</summary>
        public int EncodeWriteObjectProgram(ref byte[] pdu, BACnetProgram program, BACNET_PROPERTY_ID property, byte[] chunk, int count, ushort index)
        {
            byte[] part = new byte[count];
            Array.Copy(chunk, part, count);
            return EncodeWriteProperty(pdu, program, BACNET_COMMUNICATE.WRITE_PROGRAM_ACK, property, index, part, 0);
        }

        /// <summary>
        /// Reads the kind of a reply: SIMPLE_ACK, COMPLEX_ACK, ERROR (error class and code in a
        /// and b), REJECT or ABORT (reason in a). Returns true when pdu holds no reply it can read.
        /// A device that acknowledges creating or deleting an object has its object list read again.
        /// </summary>
        public bool DecodeSimpleACK(byte[] pdu, out BACNET_PDU_TYPE type, out ushort a, out ushort b)
        {
            type = 0;
            a = 0;
            b = 0;
            int i = BACnetCoder.APDUStart(pdu);
            if (i < 0)
                return true;
            switch (pdu[i] & 0xF0)
            {
                case 0x20:
                case 0x30:
                    type = (BACNET_PDU_TYPE)(pdu[i] & 0xF0);
                    BACnetDevice device;
                    BACnetObject obj;
                    BACNET_COMMUNICATE kind = BACnetInvoke.GetObjectByInvoke(pdu, out device, out obj);
                    if (kind == BACNET_COMMUNICATE.CREATE_OBJECT_ACK || kind == BACNET_COMMUNICATE.DELETE_OBJECT_ACK)
                        UpdateObjectsListNeeded = true;
                    return false;
                case 0x50:
                    type = BACNET_PDU_TYPE.ERROR;
                    i += 3;
                    if (BACnetCoder.IsOpening(pdu, i, 0))
                        i++;
                    a = (ushort)(uint)BACnetCoder.DecodeApplicationValue(pdu, ref i);
                    b = (ushort)(uint)BACnetCoder.DecodeApplicationValue(pdu, ref i);
                    return false;
                case 0x60:
                case 0x70:
                    type = (BACNET_PDU_TYPE)(pdu[i] & 0xF0);
                    a = pdu[i + 2];
                    return false;
            }
            return true;
        }

        /// <summary>DecodeSimpleACK for a write to an object; an acknowledged write has the object read again.</summary>
        public bool DecodeObjectSimpleACK(byte[] pdu, out BACNET_PDU_TYPE type, out ushort a, out ushort b)
        {
            bool failed = DecodeSimpleACK(pdu, out type, out a, out b);
            BACnetDevice device;
            BACnetObject obj;
            BACnetInvoke.GetObjectByInvoke(pdu, out device, out obj);
            if (type == BACNET_PDU_TYPE.SIMPLE_ACK && obj != null)
                obj.UpdateAllNeeded = true;
            return failed;
        }

        ///////////////////////////////////////////////////////////////////////////
        // Device services

        /// <summary>DeviceCommunicationControl: enable, or disable for duration minutes (0 = until enabled).</summary>
        public int EncodeCommunicationControl(ref byte[] pdu, bool enable, uint duration, string password)
        {
            int i = BeginRequest(pdu, null, BACNET_COMMUNICATE.COMMUNICATION_CONTROL_ACK, BACnetCoder.SERVICE_DEVICE_COMMUNICATION_CONTROL);
            if (duration > 0)
                BACnetCoder.EncodeUnsigned(pdu, ref i, 0, true, duration);
            BACnetCoder.EncodeUnsigned(pdu, ref i, 1, true, enable ? 0u : 1u);
            if (!string.IsNullOrEmpty(password))
                BACnetCoder.EncodeCharacterString(pdu, ref i, 2, true, password);
            return i;
        }

        /// <summary>ReinitializeDevice to state (0 coldstart, 1 warmstart, ...).</summary>
        public int EncodeReinitializeDevice(ref byte[] pdu, uint state, string password)
        {
            int i = BeginRequest(pdu, null, BACNET_COMMUNICATE.DEVICE_REINITIALIZE_ACK, BACnetCoder.SERVICE_REINITIALIZE_DEVICE);
            BACnetCoder.EncodeUnsigned(pdu, ref i, 0, true, state);
            if (!string.IsNullOrEmpty(password))
                BACnetCoder.EncodeCharacterString(pdu, ref i, 1, true, password);
            return i;
        }

        /// <summary>TimeSynchronization, unconfirmed, to time.</summary>
        public int EncodeTimeSynchronization(ref byte[] pdu, DateTime time)
        {
            int i = 0;
            BACnetCoder.EncodeNPDU(pdu, ref i, Net, MAC, false);
            pdu[i++] = 0x10;
            pdu[i++] = 0x06;
            BACnetCoder.EncodeTag(pdu, ref i, BACnetCoder.TAG_DATE, false, 4);
            pdu[i++] = (byte)(time.Year - 1900);
            pdu[i++] = (byte)time.Month;
            pdu[i++] = (byte)time.Day;
            pdu[i++] = (byte)(time.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)time.DayOfWeek);
            BACnetCoder.EncodeTag(pdu, ref i, BACnetCoder.TAG_TIME, false, 4);
            pdu[i++] = (byte)time.Hour;
            pdu[i++] = (byte)time.Minute;
            pdu[i++] = (byte)time.Second;
            pdu[i++] = (byte)(time.Millisecond / 10);
            return i;
        }

        /// <summary>CreateObject of an object of type, its instance chosen by the device.</summary>
        public int EncodeCreateObject(ref byte[] pdu, ushort type)
        {
            int i = BeginRequest(pdu, null, BACNET_COMMUNICATE.CREATE_OBJECT_ACK, BACnetCoder.SERVICE_CREATE_OBJECT);
            BACnetCoder.EncodeOpening(pdu, ref i, 0);
            BACnetCoder.EncodeUnsigned(pdu, ref i, 0, true, type);
            BACnetCoder.EncodeClosing(pdu, ref i, 0);
            return i;
        }

        public int EncodeDeleteObject(ref byte[] pdu, ushort type, uint instance)
        {
            int i = BeginRequest(pdu, null, BACNET_COMMUNICATE.DELETE_OBJECT_ACK, BACnetCoder.SERVICE_DELETE_OBJECT);
            BACnetCoder.EncodeObjectId(pdu, ref i, BACnetCoder.TAG_OBJECT_ID, false, type, instance);
            return i;
        }
    }
}
