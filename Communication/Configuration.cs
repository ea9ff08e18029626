using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Communication
{
    /// <summary>
    /// Kind of link to the controller. Direct is the older name of RegularCom and ETHERNET the
    /// older spelling of Ethernet; both stand for the same values.
    /// </summary>
    public enum ComModeType
    {
        RegularCom,
        Direct = RegularCom,
        Ethernet,
        ETHERNET = Ethernet,
        BACnet
    }

    /// <summary>
    /// Modbus function codes of the register requests.
    /// </summary>
    public enum ModbusFunct : byte
    {
        READ_REG = 3,
        PRESET_MREG = 16
    }

    /// <summary>
    /// One BACnet device that the tools can send to; Marked devices are the ones a job works on.
    /// </summary>
    [Serializable]
    public class DeviceCom
    {
        public bool Marked;
        public uint Instance;
        public string IP;
        public byte[] MAC;
        public ushort Net;

        public BACnet.BACNET_ADDRESS Address
        {
            get { return new BACnet.BACNET_ADDRESS(MAC, Net); }
        }
    }

    public class Configuration
    {
        public static CurrentConfiguration Current = new CurrentConfiguration();

        public static void readConfiguration(string filename)
        {
            Stream stream = null;
            try
            {
                stream = File.OpenRead(filename);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new ConfigurationBinder();
                Current = (CurrentConfiguration)formatter.Deserialize(stream);
                stream.Close();
            }
            catch (Exception ex)
            {
                if (stream != null)
                    stream.Close();
                // Defaults are set before rethrowing, so callers that catch the error still have a
                // usable configuration.
                Current = new CurrentConfiguration();
                throw ex;
            }
        }

        public static void writeConfiguration(string filename)
        {
            Stream stream = null;
            try
            {
                stream = File.Open(filename, FileMode.Create);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, Current);
                stream.Close();
            }
            catch (Exception ex)
            {
                if (stream != null)
                    stream.Close();
                throw ex;
            }
        }

        private sealed class ConfigurationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Unexpected type in configuration file: " + typeName);
                return type;
            }

            // The configuration's own types, the list of devices, and plain values.
            private static bool IsAllowed(Type type)
            {
                while (type.IsArray)
                    type = type.GetElementType();
                if (type.Assembly == typeof(Configuration).Assembly)
                    return true;
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    return IsAllowed(type.GetGenericArguments()[0]);
                return type.IsPrimitive || type.IsEnum || type == typeof(string);
            }
        }
    }

    /// <summary>
    /// The contents of Communication.cnf. Field names and types form the stored file layout.
    /// </summary>
    [Serializable]
    public class CurrentConfiguration
    {
        public ComModeType ComMode;
        public byte DeviceAddr;
        /// <summary>Serial port name, or "USB" for the FTDI driver.</summary>
        public string ComPort;
        public uint Boudrate;
        /// <summary>Ethernet over TCP; UDP otherwise.</summary>
        public bool TCP;
        /// <summary>TCP: wait for the device to connect instead of connecting to it.</summary>
        public bool Server;
        public string localAddr;
        public string remoteAddr;
        /// <summary>IP port of the Ethernet link.</summary>
        public int Port;
        /// <summary>Reply wait in milliseconds.</summary>
        public int ComTimeout;
        public int BACnetPort;
        /// <summary>BACnet reply wait in milliseconds.</summary>
        public int BACnetTimeout;
        public string[] BroadcastIPs;
        public List<DeviceCom> Devices;
        /// <summary>Who-Is device instance range; -1 means no limit.</summary>
        public int LowLimit;
        public int HighLimit;
        public bool SoftPassProt;
        public string SoftPassword;

        public CurrentConfiguration()
        {
            ComMode = ComModeType.RegularCom;
            DeviceAddr = 1;
            ComPort = "COM1";
            Boudrate = 9600;
            TCP = false;
            Server = false;
            localAddr = "0.0.0.0";
            remoteAddr = "";
            Port = 502;
            ComTimeout = 1000;
            BACnetPort = 47808;
            BACnetTimeout = 2000;
            BroadcastIPs = new string[0];
            Devices = new List<DeviceCom>();
            LowLimit = -1;
            HighLimit = -1;
            SoftPassProt = false;
            SoftPassword = "";
        }
    }
}
