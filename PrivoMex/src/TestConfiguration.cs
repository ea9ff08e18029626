/*
 * Stores test log window placement, time range options, line thickness and graph variable
 * settings, all saved and loaded as one BinaryFormatter object. ReadConfiguration limits
 * deserialization to the binder's listed types. WriteConfiguration serializes this whole object.
 * Both close their stream on success and on failure, then pass any exception on to the caller.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;


namespace PrivoMex{
	[Serializable]
	public class TestConfiguration
	{	

		static public TestConfiguration ReadConfiguration(string filename)
		{
			Stream stream=null;
			try 
            { 
                
				stream=File.OpenRead(filename);

				// Desirialize object  
				BinaryFormatter bf=new BinaryFormatter();
				// Without this binder, the stream could name any serializable type, and the
				// formatter would create it.
				bf.Binder=new TestConfigurationBinder();
				TestConfiguration bs=(TestConfiguration)bf.Deserialize(stream);

				stream.Close(); 
				return bs;
			}
			catch(Exception ex) 
            {
				if(stream!=null)
					stream.Close(); 

				throw ex; 
            }		
		}

		
		public TestConfiguration() 
        {
			TestLogPosition=new Point(0,0);
			TestLogSize=new Size(1000,600);

			TestLogState=FormWindowState.Normal;

			Last=true;
			LastTime=4;
			Begin=true;
			From=new DateTime(2016, 1, 1); 
			End=true;
			To=new DateTime(2016, 1, 2);
			Thickness=3;

			VarLogGraphConfig = new ArrayList();

        }
		public void WriteConfiguration(string filename)
		{
			Stream stream=null;
			try 
            { 

				stream=File.Open(filename, FileMode.OpenOrCreate);

				// Serialize object                      
				BinaryFormatter bf=new BinaryFormatter();
				bf.Serialize(stream, this);

				stream.Close(); 
			}
			catch(Exception ex) 
            {
				if(stream!=null)
					stream.Close(); 

				throw ex; 
            }		
		}
		public Point TestLogPosition;
		public Size TestLogSize;
		public FormWindowState TestLogState;

		public bool Last;
		public int LastTime;

		public bool Begin;
		public DateTime From;

		public bool End;
		public DateTime To;

		public byte Thickness;

		[System.Serializable]
		public class VarLogGraphConf
		{
			/// <summary>
			/// Pairs a drawing color with a variable UID for one plotted variable.
			/// </summary>
			[System.Serializable]
			public class VarLog
			{
				public VarLog(Color c, int uid)
				{
					VarColor = c;
					VarUID = uid;

				}

				public Color VarColor;
				public int VarUID;

			}


			public VarLogGraphConf()
			{
				VarLogs = new ArrayList();
				// New graphs start 240 high with no variables.
				Height = 240;

			}

			public ArrayList VarLogs;
			public int Height;
			

		}

		/// <summary>
		/// Each graph's settings are held here. ArrayList and object[] are in the binder's list
		/// because these lists are serialized through them.
		/// </summary>
		public ArrayList VarLogGraphConfig = new ArrayList();


	}

	// Restricts deserialization to the types a configuration file may hold
	internal sealed class TestConfigurationBinder : SerializationBinder
	{
		static readonly Type[] allowedTypes = new Type[]
		{
			typeof(TestConfiguration),
			typeof(TestConfiguration.VarLogGraphConf),
			typeof(TestConfiguration.VarLogGraphConf.VarLog),
			typeof(Point),
			typeof(Size),
			typeof(Color),
			typeof(FormWindowState),
			typeof(DateTime),
			typeof(ArrayList),
			typeof(object[])
		};

		/// <summary>
		/// Types are matched by full name only, and the assembly name is ignored. Any type not in
		/// the list throws, which aborts the whole read.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			foreach(Type t in allowedTypes)
				if(t.FullName==typeName)
					return t;

			throw new SerializationException("Unexpected type in configuration: " + typeName);
		}
	}

}
