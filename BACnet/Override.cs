namespace BACnet
{
    /// <summary>
    /// One override slot of a device: a local object of the device takes its value from an
    /// object of another (remote) device, at a priority, refreshed every Refresh_Time.
    /// </summary>
    public class Override
    {
        public static BACnetDataSet.OverrideDataTable OverrideTable = new BACnetDataSet.OverrideDataTable();

        public BACnetDataSet.OverrideRow data;

        /// <summary>
        /// Parses the 14-byte slot record at offset in buf, as the device's ReadOverride reply
        /// holds it: [0] priority, [1..4] local object id, [5..8] remote device instance,
        /// [9..12] remote object id, [13] refresh time; little-endian, object ids packed
        /// type &lt;&lt; 22 | instance. The row is not in OverrideTable until Add2Table.
        /// </summary>
        public Override(BACnetDevice device, byte index, byte[] buf, int offset)
        {
            data = OverrideTable.NewOverrideRow();
            data.Device_ID = device.ID;
            data.Index = index;
            data.Priority = buf[offset];
            uint local = LittleEndian(buf, offset + 1);
            data.Local_Object_Type = (ushort)(local >> 22);
            data.Local_Object_Instance = local & 0x3FFFFF;
            data.Remote_Device_Instance = LittleEndian(buf, offset + 5);
            uint remote = LittleEndian(buf, offset + 9);
            data.Remote_Object_Type = (ushort)(remote >> 22);
            data.Remote_Object_Instance = remote & 0x3FFFFF;
            data.Refresh_Time = buf[offset + 13];
        }

        internal Override(BACnetDataSet.OverrideRow row)
        {
            data = row;
        }

        static uint LittleEndian(byte[] buf, int offset)
        {
            return (uint)(buf[offset] | (buf[offset + 1] << 8) | (buf[offset + 2] << 16) | (buf[offset + 3] << 24));
        }

        public static void Clear()
        {
            OverrideTable.Clear();
        }

        public void Add2Table()
        {
            OverrideTable.AddOverrideRow(data);
        }

        /// <summary>
        /// Sets the slot anew from the fields of the edit form, which keeps them in the places of
        /// the slot record: value [5..8] is the remote device instance, refresh | period &lt;&lt; 22
        /// [9..12] the remote object id, generalPriority [0] the priority (a disabled slot stays
        /// disabled) and priority [13] the refresh time.
        /// </summary>
        public void ReplaceOverride(uint value, ushort period, uint refresh, byte generalPriority, byte priority)
        {
            data.Remote_Device_Instance = value;
            data.Remote_Object_Type = (ushort)(period & 0x3FF);
            data.Remote_Object_Instance = refresh & 0x3FFFFF;
            data.Priority = (byte)(generalPriority | (data.Priority & 0x80));
            data.Refresh_Time = priority;
        }

        /// <summary>1..16 active, 0 or 255 an empty slot, bit 0x80 set while disabled.</summary>
        public byte Priority
        {
            get { return data.Priority; }
            set { data.Priority = value; }
        }

        public byte Index
        {
            get { return data.Index; }
        }

        public byte Refresh_Time
        {
            get { return data.Refresh_Time; }
        }

        public uint Remote_Device_Instance
        {
            get { return data.Remote_Device_Instance; }
        }

        public ushort Remote_Object_Type
        {
            get { return data.Remote_Object_Type; }
        }

        public uint Remote_Object_Instance
        {
            get { return data.Remote_Object_Instance; }
        }

        public ushort Local_Object_Type
        {
            get { return data.Local_Object_Type; }
        }

        public uint Local_Object_Instance
        {
            get { return data.Local_Object_Instance; }
        }
    }
}
