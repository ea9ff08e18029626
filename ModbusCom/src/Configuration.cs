/*
 * Saves and loads one shared, static CurrentConfiguration object as a BinaryFormatter file.
 * readConfiguration replaces Current with the object read from the file. If reading fails, it
 * first sets Current to defaults and then rethrows, so a caller that catches the error still has a
 * usable Current. writeConfiguration writes whatever Current holds at the time.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
  
namespace ModbusCom
{
    public class Configuration
    {
        public static CurrentConfiguration Current;
        public static void readConfiguration(string filename)
        {
            Stream stream = null;
            try
            {
                stream = File.OpenRead(filename);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new ConfigurationBinder();
                // Because of the binder, any type in the stream other than CurrentConfiguration
                // throws SerializationException and goes to the catch block.
                Current = (CurrentConfiguration)formatter.Deserialize(stream);
                stream.Close();
            }
            catch (Exception ex)
            {
                if(stream!=null)
                    stream.Close();
                Current = new CurrentConfiguration();
                throw ex;
            }
        }
        public static void writeConfiguration(string filename)
        {
            Stream stream = null;
            try
            {
                // OpenOrCreate does not truncate the file, so bytes past the end of the new data
                // stay in the file.
                stream = File.Open(filename, FileMode.OpenOrCreate);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, Current);
                stream.Close();
            }
            catch (Exception ex)
            {
                if(stream!= null)
                    stream.Close();
                throw ex;
            }
        }

        private sealed class ConfigurationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Only the full type name is compared; assemblyName is ignored.
                if (typeName == typeof(CurrentConfiguration).FullName)
                    return typeof(CurrentConfiguration);
                throw new SerializationException("Unexpected type in configuration file: " + typeName);
            }
        }
    }
    [Serializable]
    public class CurrentConfiguration
    {
        public float ComInterval;
        public bool _32bitRegs;
        public uint BeginAddr;
        public uint RegistersNo;
        /// <summary>
        /// Defaults: one-unit interval, 16-bit registers, start address 0, 126 registers.
        /// </summary>
        public CurrentConfiguration()
        {
            ComInterval = 1;
            _32bitRegs = false;
            BeginAddr = 0;
            RegistersNo = 126;
        }
    }
}
