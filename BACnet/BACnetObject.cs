using System;
using System.Data;

namespace BACnet
{
    /// <summary>
    /// One object of a device, with its row in ObjectTable; the subclasses of the object types
    /// the tools show keep their properties in a row of their own table.
    /// </summary>
    public class BACnetObject
    {
        public static BACnetDataSet.ObjectDataTable ObjectTable = new BACnetDataSet.ObjectDataTable();

        public ushort Type;
        /// <summary>uint.MaxValue once the object has left the device's object list.</summary>
        public uint Instance;
        public BACnetDevice ParentDevice;
        /// <summary>True while the object answers reads; an error reply stops its refresh.</summary>
        public bool UpdateAllNeeded = true;
        internal BACnetDataSet.ObjectRow objectRow;

        public string Name
        {
            get { return objectRow.Name; }
        }

        public string Description
        {
            get { return objectRow.Description; }
        }

        /// <summary>The row of the object type's own table, null for types without one.</summary>
        public virtual DataRow Row
        {
            get { return null; }
            internal set { }
        }

        internal virtual DataTable Table
        {
            get { return null; }
        }

        /// <summary>An object of the class for its type.</summary>
        static BACnetObject New(ushort type)
        {
            switch ((BACNET_OBJECT_TYPE)type)
            {
                case BACNET_OBJECT_TYPE.OBJECT_ANALOG_INPUT: return new BACnetAI();
                case BACNET_OBJECT_TYPE.OBJECT_ANALOG_OUTPUT: return new BACnetAO();
                case BACNET_OBJECT_TYPE.OBJECT_BINARY_INPUT: return new BACnetBI();
                case BACNET_OBJECT_TYPE.OBJECT_BINARY_OUTPUT: return new BACnetBO();
                case BACNET_OBJECT_TYPE.OBJECT_BITSTRING_VALUE: return new BACnetBSV();
                case BACNET_OBJECT_TYPE.OBJECT_BINARY_VALUE: return new BACnetBV();
                case BACNET_OBJECT_TYPE.OBJECT_DATE_VALUE: return new BACnetDV();
                case BACNET_OBJECT_TYPE.OBJECT_INTEGER_VALUE: return new BACnetIV();
                case BACNET_OBJECT_TYPE.OBJECT_MULTI_STATE_VALUE: return new BACnetMSV();
                case BACNET_OBJECT_TYPE.OBJECT_TIME_VALUE: return new BACnetTV();
                case BACNET_OBJECT_TYPE.OBJECT_PROGRAM: return new BACnetProgram();
            }
            return new BACnetObject();
        }

        /// <summary>A new object of device with rows of its own.</summary>
        internal static BACnetObject Create(BACnetDevice device, ushort type, uint instance)
        {
            BACnetObject obj = New(type);
            obj.ParentDevice = device;
            obj.Type = type;
            obj.Instance = instance;
            obj.objectRow = ObjectTable.AddObjectRow(device.ID, type, instance, "", "");
            if (obj.Table != null)
                obj.AddRow(device.ID);
            return obj;
        }

        /// <summary>The object of a saved row, with its type's row when the table holds one.</summary>
        internal static BACnetObject Load(BACnetDevice device, BACnetDataSet.ObjectRow objectRow)
        {
            BACnetObject obj = New(objectRow.Type);
            obj.ParentDevice = device;
            obj.Type = objectRow.Type;
            obj.Instance = objectRow.Instance;
            obj.objectRow = objectRow;
            if (obj.Table != null)
                foreach (DataRow row in obj.Table.Rows)
                    if ((uint)row["Device_ID"] == device.ID && (uint)row["Instance"] == obj.Instance)
                        obj.Row = row;
            if (obj.Table != null && obj.Row == null)
                obj.AddRow(device.ID);
            return obj;
        }

        /// <summary>A new row of the type's own table for the object.</summary>
        void AddRow(uint deviceId)
        {
            Row = Table.NewRow();
            Row["Device_ID"] = deviceId;
            Row["Instance"] = Instance;
            Table.Rows.Add(Row);
        }

        /// <summary>Moves the object's rows to the device's new instance.</summary>
        internal void SetDeviceID(uint id)
        {
            objectRow.Device_ID = id;
            if (Row != null)
                Row["Device_ID"] = id;
        }

        /// <summary>Takes the object out of the tables once the device no longer lists it.</summary>
        internal void Remove()
        {
            objectRow.Delete();
            if (Row != null)
                Row.Delete();
            Instance = uint.MaxValue;
        }

        /// <summary>
        /// Keeps a read property value: the name and description, else the column of the type's
        /// row named as the property (BACNET_PROP_ID_OUT_OF_SERVICE into Out_Of_Service).
        /// </summary>
        internal void SetProperty(uint id, object value)
        {
            if (value == null)
                return;
            if (id == (uint)BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_NAME)
                objectRow.Name = value.ToString();
            else if (id == (uint)BACNET_PROPERTY_ID.BACNET_PROP_ID_DESCRIPTION)
                objectRow.Description = value.ToString();
            else if (Row != null)
                BACnetDevice.SetColumn(Row, id, value);
        }
    }

    /// <summary>Analog input object.</summary>
    public class BACnetAI : BACnetObject
    {
        public static BACnetDataSet.AIDataTable AITable = new BACnetDataSet.AIDataTable();
        public BACnetDataSet.AIRow data;

        public override DataRow Row
        {
            get { return data; }
            internal set { data = (BACnetDataSet.AIRow)value; }
        }

        internal override DataTable Table
        {
            get { return AITable; }
        }
    }

    /// <summary>Analog output object.</summary>
    public class BACnetAO : BACnetObject
    {
        public static BACnetDataSet.AODataTable AOTable = new BACnetDataSet.AODataTable();
        public BACnetDataSet.AORow data;

        public override DataRow Row
        {
            get { return data; }
            internal set { data = (BACnetDataSet.AORow)value; }
        }

        internal override DataTable Table
        {
            get { return AOTable; }
        }
    }

    /// <summary>Binary input object.</summary>
    public class BACnetBI : BACnetObject
    {
        public static BACnetDataSet.BIDataTable BITable = new BACnetDataSet.BIDataTable();
        public BACnetDataSet.BIRow data;

        public override DataRow Row
        {
            get { return data; }
            internal set { data = (BACnetDataSet.BIRow)value; }
        }

        internal override DataTable Table
        {
            get { return BITable; }
        }
    }

    /// <summary>Binary output object.</summary>
    public class BACnetBO : BACnetObject
    {
        public static BACnetDataSet.BODataTable BOTable = new BACnetDataSet.BODataTable();
        public BACnetDataSet.BORow data;

        public override DataRow Row
        {
            get { return data; }
            internal set { data = (BACnetDataSet.BORow)value; }
        }

        internal override DataTable Table
        {
            get { return BOTable; }
        }
    }

    /// <summary>Bit string value object.</summary>
    public class BACnetBSV : BACnetObject
    {
        public static BACnetDataSet.BSVDataTable BSVTable = new BACnetDataSet.BSVDataTable();
        public BACnetDataSet.BSVRow data;

        public override DataRow Row
        {
            get { return data; }
            internal set { data = (BACnetDataSet.BSVRow)value; }
        }

        internal override DataTable Table
        {
            get { return BSVTable; }
        }
    }

    /// <summary>Binary value object.</summary>
    public class BACnetBV : BACnetObject
    {
        public static BACnetDataSet.BVDataTable BVTable = new BACnetDataSet.BVDataTable();
        public BACnetDataSet.BVRow data;

        public override DataRow Row
        {
            get { return data; }
            internal set { data = (BACnetDataSet.BVRow)value; }
        }

        internal override DataTable Table
        {
            get { return BVTable; }
        }
    }

    /// <summary>Date value object.</summary>
    public class BACnetDV : BACnetObject
    {
        public static BACnetDataSet.DVDataTable DVTable = new BACnetDataSet.DVDataTable();
        public BACnetDataSet.DVRow data;

        public override DataRow Row
        {
            get { return data; }
            internal set { data = (BACnetDataSet.DVRow)value; }
        }

        internal override DataTable Table
        {
            get { return DVTable; }
        }
    }

    /// <summary>Integer value object.</summary>
    public class BACnetIV : BACnetObject
    {
        public static BACnetDataSet.IVDataTable IVTable = new BACnetDataSet.IVDataTable();
        public BACnetDataSet.IVRow data;

        public override DataRow Row
        {
            get { return data; }
            internal set { data = (BACnetDataSet.IVRow)value; }
        }

        internal override DataTable Table
        {
            get { return IVTable; }
        }
    }

    /// <summary>Multi-state value object.</summary>
    public class BACnetMSV : BACnetObject
    {
        public static BACnetDataSet.MSVDataTable MSVTable = new BACnetDataSet.MSVDataTable();
        public BACnetDataSet.MSVRow data;

        public override DataRow Row
        {
            get { return data; }
            internal set { data = (BACnetDataSet.MSVRow)value; }
        }

        internal override DataTable Table
        {
            get { return MSVTable; }
        }
    }

    /// <summary>Time value object.</summary>
    public class BACnetTV : BACnetObject
    {
        public static BACnetDataSet.TVDataTable TVTable = new BACnetDataSet.TVDataTable();
        public BACnetDataSet.TVRow data;

        public override DataRow Row
        {
            get { return data; }
            internal set { data = (BACnetDataSet.TVRow)value; }
        }

        internal override DataTable Table
        {
            get { return TVTable; }
        }
    }

    /// <summary>Program object: the controller's application, its code, net objects and source.</summary>
    public class BACnetProgram : BACnetObject
    {
        public static BACnetDataSet.ProgramDataTable PROGTable = new BACnetDataSet.ProgramDataTable();
        public BACnetDataSet.ProgramRow data;

        public override DataRow Row
        {
            get { return data; }
            internal set { data = (BACnetDataSet.ProgramRow)value; }
        }

        internal override DataTable Table
        {
            get { return PROGTable; }
        }
    }
}
