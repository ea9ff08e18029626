/*
 * Loads and saves the application settings as a binary-serialized CurrentConfiguration held in a
 * shared static field. Reading goes through a binder that accepts only that one type, and a failed
 * read leaves defaults in Current before the exception is passed on.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BACnetIntegrator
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
                BinaryFormatter bf = new BinaryFormatter();
                // Without this binder the file could name any serializable type; here every other
                // type name fails deserialization.
                bf.Binder = new ConfigurationBinder();
                Current = (CurrentConfiguration)bf.Deserialize(stream);      
                stream.Close();
            }
            catch (Exception te)
            {
                if (stream!=null)
                    stream.Close();
                // Callers that catch the rethrown exception still find a usable default
                // configuration.
                Current = new CurrentConfiguration();
                throw te;
            }
        }

        public static void writeConfiguration(string filename)
        {
            Stream stream = null;
            try
            {
                stream = File.Open(filename, FileMode.OpenOrCreate);
                BinaryFormatter bf = new BinaryFormatter();
                // If Current is null the serializer throws, and the exception propagates to the
                // caller.
                bf.Serialize(stream, Current);
                stream.Close();
            }
            catch (Exception te)
            {
                if (stream != null)
                    stream.Close();
                throw te;
            }
        }
    }

    sealed class ConfigurationBinder : SerializationBinder
    {
        /// <summary>
        /// Matches on the full type name only; the assembly name is ignored.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(CurrentConfiguration).FullName)
                return typeof(CurrentConfiguration);
            throw new SerializationException("Unexpected type in configuration file: " + typeName);
        }
    }

    [Serializable()]
    public class CurrentConfiguration
    {
        public int LowLimit;
        public int HighLimit;        

        public CurrentConfiguration()
        {
            // Both bounds default to -1, and the scanner passes this range unchanged into the
            // Who-Is request.
            LowLimit = -1;
            HighLimit = -1;           
        }
  
    }
}
