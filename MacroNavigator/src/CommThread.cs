using System;
using System.Threading;
using System.Collections;
using System.IO;


using System.Windows.Forms;
using BACnet;
using Communication;

namespace MacroNavigator
{
	// This is thread to ensure communication between PC 
	// and all devices in network, proceed all automatic communication 
	// with devices (scan network, read device properties, read objects lists ...), 
	// initiated by user events (write program, write properties, read value refresh ...)
	// This thread runs constantly after program start, and runs actual jobs in a cycle.
	public class CommThread
		{
		/// <summary>
		/// Stage number from 0 to 8 inside run(). It is written only by the worker thread.
		/// </summary>
		public static int sequence=0;	// actual running job - ID
		///////////////////////////////////////////////////////////////////////////
		// TREAD 

		private static ArrayList windowObjectList = new ArrayList();			// property windows list (device/object + instance to be refreshed) 
		private static ArrayList windowObject2RemoveList = new ArrayList();		// property windows list to remove 
		/// <summary>
		/// Objects listed here are left out of the table refresh, so each one is read only once per
		/// cycle.
		/// </summary>
		private static ArrayList focusedObjectList = new ArrayList();			// CVs, which are open and should not be refreshed by this threat
		private static ArrayList setPropertiesList = ArrayList.Synchronized(new ArrayList());			// set property job list (PC -> Device )
		private static ArrayList deviceServiceCallList = ArrayList.Synchronized(new ArrayList());		// special operation job list (PC -> Device )
		/// <summary>
		/// Only one worker thread exists at a time. Kill must be called before a new one is
		/// started.
		/// </summary>
		private static Thread thread;											// this thread
		private static bool scanRequest=false;									// request to scan network flag 
		private static ushort selectedNet=0;									// network, which is being watched (monitored) - checked for new discovered devices
		private static BACnetDevice selectedDevice=null;						// device, which is being watched (monitored) - checked for new discovered objects
		private static BACnetProgram program2write=null;						// program to write job
		

		private static MainForm mainForm=null;									// pointer to main form 
		private static Delegate addDeviceDelegate=null;							// delegate fce in Main Form to add device to the tree in GUI
		private static Delegate addObjectDelegate=null;							// delegate fce in Main Form to add object to the datagrid in GUI
		private static Delegate removeObjectDelegate=null;						// delegate fce in Main Form to remove object from the datagrid in GUI
		private static Delegate showMessageBox=null;							// delegate fce in Main Form to should message box 
		private static Delegate updateStatus=null;								// delegate fce in Main Form to update status progress bar in GUI
		private static Delegate removeFromTasksList=null;							// delegate fce in Main Form to remove task from status tasks list in GUI
		private static Delegate addToTasksList=null;							// delegate fce in Main Form to add task to status tasks list in GUI

		// start communication trhead
		public static bool StartCommThread(MainForm mf, Delegate addDev, Delegate addObj, Delegate removeObj, Delegate showMesBox, Delegate upStatus, Delegate addTask, Delegate remTask)
			{
			// GUI pointers & fce
			mainForm=mf;
			addDeviceDelegate=addDev;
			addObjectDelegate=addObj;
			removeObjectDelegate=removeObj;
			showMessageBox=showMesBox;
			updateStatus=upStatus;
			removeFromTasksList=remTask;
			addToTasksList=addTask;

			// open communication (BACnet port)
			bool done=false;
			// Any exception from opening the port is treated the same as a failed open.
			try
				{
				done=Connection.ComOpen(false);
				}
			catch (Exception e)
				{}

			// when not done, return with error
			if (!done)
				return false;

			// initial request
			scanRequest=true;
			// On every start, a scan is queued and the device focus is cleared.
			selectedDevice=null;

			// create and start communication trhead itself
			ThreadStart job=new ThreadStart(run);
			thread=new Thread(job);
			thread.Start();

			return true;	// done :-)
			} // StartCommThread

		/// <summary>
		/// Write-only; the next run of scan() picks it up and clears it again.
		/// </summary>
		public static bool ScanRequest
			{
			set{scanRequest=value;}
			
			} // ScanRequest

			// resstart thread to try again and recover it after problems 
		public static bool RestartThread()
			{
			// kill previous thread
			Kill();
			// start new thread
			return StartCommThread(mainForm,addDeviceDelegate,addObjectDelegate,removeObjectDelegate,showMessageBox,updateStatus,addToTasksList,removeFromTasksList);
			} // RestartThread

			// kill thread
		public static void Kill()
			{
			// Abort raises ThreadAbortException inside run. The loop spins until the thread has
			// ended, and only then is the port closed.
			if (thread!=null)
				{
				// abort task
				thread.Abort();
				// wait for thread is really dead
				do
					{
					}while (thread.IsAlive);
				// close communication
				Connection.Close();
				} // if

			} // Kill

			// focus refresh on selected device - only objects in this device will be refreshed
		public static void FocusOnDevice(BACnetDevice dev)
			{
			// Passing null returns the table refresh to device mode for the selected net.
			selectedDevice=dev;
			} // FocusOnDevice

			// focus refresh on device net - only devices with this net will be refreshed (net=0 - all devices will be refreshed)
		public static void FocusOnNet(ushort net)
			{
			selectedNet=net;
			// Changing the net clears the device selection, so the table refresh goes back to
			// listing devices.
			selectedDevice=null;
			} // FocusOnNet

		// GUI refresh on monitored devices / objects 
		public static void RegisterObject(bool device_obj, object obj, Form form, Delegate refreshObj)
			{
			// The window lists are locked against the worker, which removes closed windows.
			lock (windowObjectList)
				{
				// Add monitored item - for refresh GUI function
				windowObjectList.Add(new object[] {device_obj,obj,form,refreshObj});
				// The object is also marked as focused, so the table refresh leaves it to the window
				// refresh.
				focusedObjectList.Add(obj);
				} // lock
			} // RegisterObject

			// stop GUI refresh on device / objects - when window has been dissposed
		public static void UnregisterObject(Form f)
			{
			// Removal is deferred to the worker thread through windowObject2RemoveList. Only the
			// first record for the form is queued.
			lock (windowObjectList)
				{
				for (int i=0;i<windowObjectList.Count;i++)
					{
					object[] rec=(object[])windowObjectList[i];
					Form ff=(Form)rec[2];
					if (ff==f)
						{
						windowObject2RemoveList.Add(rec);
						return;
						} // if ff==f
					} // for
				} // lock
			} // UnregisterObject

		public static bool IsRegisteredObject(object obj)
			{
			lock (windowObjectList)
				{
				foreach (object[] rec in windowObjectList)
					{
					if (rec[1]==obj)
						return true;
					} // foreach
				} // lock
			return false;
			} // IsRegisteredObject

			// write device / object properties           val[0]=value - refresh property value in priority array (checked after writing)
		public static void SetProperties(bool device_obj, object obj, BACNET_PROPERTY_ID prop_id, params object[] val)
			{
			// A job row holds the device/object flag, the target, the property ID, the values and
			// a retry counter as a byte that starts at 0. setProperies relies on this order of
			// fields.
			object[] row=new object[] {device_obj, obj, prop_id, val, (byte)0};
			setPropertiesList.Add(row);

			string txt="";
			if (device_obj)
				txt=((BACnetDevice)obj).Name;
			else
				txt=((BACnetObject)obj).Name;
			txt+=": "+Name.BACNET_PROPERTY_ID[(int)prop_id];
			// The row object itself is passed as the task key, so the same reference must be used
			// when the task is taken off the list later.
			mainForm.Invoke(addToTasksList,new object[] {txt,row});

			} // SetProperties

			// write program 
		public static void WriteProgram(BACnetProgram program)
			{
			program2write=program;
			// add to status
			mainForm.Invoke(addToTasksList,new object[] {program.ParentDevice.Name+": program",null});
			} // WriteProgram


		public static void DeviceServiceCall(BACnetDevice dev, BACNET_SERVICES_SUPPORTED service, object[] val)
			{
			// A service row holds the device, the service, the arguments and a retry counter in
			// rec[3], starting at 0.
			object[] row=new object[] {dev, service, val, (byte)0};
			deviceServiceCallList.Add(row);

			// add to status
			string txt=dev.Name;
			txt+=": "+Name.BACNET_SERVICES_SUPPORTED[(int)service];
			mainForm.Invoke(addToTasksList,new object[] {txt,row});
			} // DeviceServiceCall


		///////////////////////////////////////////////////////////////////////////
		// JOB tasks 
		private static void scan()
			{
			// SCANN NETWORK TASK 

			// scann request?
			if (scanRequest)
				{
				byte[] PDU=new byte[1500];              // bacnet message space
				int len=0;

				// progress
				mainForm.Invoke(updateStatus,new object[] {"Scann network",30});

				// prepare BACnet broadcast : WHO IS
                len = BACnetDevice.EncodeWhoIs(ref PDU, Configuration.Current.LowLimit, Configuration.Current.HighLimit);
                // When no broadcast addresses are configured, the global broadcast address is
                // stored back into the configuration and used from then on.
                if (Communication.Configuration.Current.BroadcastIPs == null || Communication.Configuration.Current.BroadcastIPs.Length == 0)
                    Communication.Configuration.Current.BroadcastIPs = new string[] { "255.255.255.255" };
                foreach (string broadcast in Communication.Configuration.Current.BroadcastIPs)
                    Connection.BACnetSendPDU(broadcast, PDU, len);

				// receive I-AM messages (descovered devices)
				int start=Environment.TickCount;							// polling start time 
				Timer timer=new Timer(Communication.Configuration.Current.BACnetTimeout);	// polling interval
				string remote=null;
				// The scan waits as long as replies keep arriving. Each new device restarts the
				// timeout, so it ends only after one quiet BACnetTimeout or when a receive returns
				// nothing.
				while ((len=Connection.BACnetReceivePDU(ref PDU, ref remote))>0)
					{
					// BACnet device  descovered by I-AM ?
					bool blocked=false;
					// blocked is filled in by DecodeIAm, but this loop does not use it.
					BACnetDevice dev=BACnetDevice.DecodeIAm(PDU, remote, ref blocked);
					if (dev!=null)
						{
						mainForm.Invoke(addDeviceDelegate, new object[] {dev});	// add device
						timer.Reset();											// next response wait from now
						} // if device
					// polling done ?
					if (timer.IsElapsed)
						break;

					// add partial progress
					mainForm.Invoke(updateStatus,new object[] {"Scann network",30+(Environment.TickCount-start)*70/Communication.Configuration.Current.BACnetTimeout});
					} // while

				// done 
				mainForm.Invoke(updateStatus,new object[] {"",0});
				// The flag is cleared only after the scan completes, so setting ScanRequest during
				// a scan does not start a second one.
				scanRequest=false;
				} // if scanRequest

			} // scan


		private static void getDeviceInfo()
			{
			// READ ALL DEVICE PROPERTIES TASK

			int loop=0;
			byte[] PDU=new byte[1500];              // bacnet message space
			int len=0;

			// count of devices - prepare progress
			int count=0;
			foreach (BACnetDevice dev in BACnetDevice.DevicesList)
				{
				if (dev.UpdateObjectsListNeeded)
					count++;
				} // foreach

			// send requests to all devices
			if (count>0)
				mainForm.Invoke(updateStatus,new object[] {"Read Devices Properties",0});

			foreach (BACnetDevice dev in BACnetDevice.DevicesList)
				{
				if (dev.UpdateObjectsListNeeded)
					{
					// send read device all properties request to device
					len=dev.EncodeReadDeviceAllProperties(ref PDU);
					Connection.BACnetSendPDU(dev.IP, PDU, len);

					loop++;
					} // if

				// receive partial responses
				if (loop>0)
					{
					// add progress
					mainForm.Invoke(updateStatus,new object[] {"Read Devices Properties",((count-loop)*100)/count});

					string remote=null;
					// One receive is attempted after each send, so the replies are drained while
					// requests are still going out.
					len=Connection.BACnetReceivePDU(ref PDU, ref remote);
					if (len>0)
						{
						BACnetDevice p_dev=null;
						BACnetObject p_obj=null;
						BACNET_COMMUNICATE cmd=BACnetInvoke.GetObjectByInvoke(PDU, out p_dev, out p_obj);
						// Only device-level acknowledgements count here. Object replies, or
						// replies that cannot be matched, leave loop unchanged.
						if (cmd==BACNET_COMMUNICATE.READ_DEVICE_ACK && p_dev!=null && p_obj==null)
							{
							// read all device properties response received
                            p_dev.DecodeReadDeviceAllProperties(PDU);
							mainForm.Invoke(addDeviceDelegate, new object[] {p_dev});
							loop--;
							} // if device
						} // if resp
					} // if loop
				} // foreach


			// read partial response - finish the task
			if (loop>0)
				{
				// The remaining replies get a single shared timeout. Devices that have not
				// answered by then are left for a later cycle.
				Timer tim=new Timer(Communication.Configuration.Current.BACnetTimeout);
				do
					{
					// add progress
					mainForm.Invoke(updateStatus,new object[] {"Read Devices Properties",((count-loop)*100)/count});

					string remote=null;
					len=Connection.BACnetReceivePDU(ref PDU, ref remote);
					if (len>0)
						{
						BACnetDevice p_dev=null;
						BACnetObject p_obj=null;
						BACNET_COMMUNICATE cmd=BACnetInvoke.GetObjectByInvoke(PDU, out p_dev, out p_obj);
						if (cmd==BACNET_COMMUNICATE.READ_DEVICE_ACK && p_dev!=null && p_obj==null)
							{
							// read all device properties response received
                            p_dev.DecodeReadDeviceAllProperties(PDU);
							mainForm.Invoke(addDeviceDelegate, new object[] {p_dev});
							loop--;
							} // if device
						} // if resp


					// done		
					if (loop<=0)
						break;	// finish
					} // do
				while (!tim.IsElapsed);
				} // if loop

			// done 
			mainForm.Invoke(updateStatus,new object[] {"",0});

			} // getDeviceInfo




		private static void getObjectsList()
			{
			// READ OBJECTS LIST TASK

			int loop=0;
			byte[] PDU=new byte[1500];              // bacnet message space
			int len=0;

			// count of devices - prepare progress
			int count=0;
			foreach (BACnetDevice dev in BACnetDevice.DevicesList)
				{
				if (dev.UpdateObjectsListNeeded)
					count++;
				} // foreach

			// send requests to all devices
			if (count>0)
				mainForm.Invoke(updateStatus,new object[] {"Read Devices Properties",0});

			foreach (BACnetDevice dev in BACnetDevice.DevicesList)
				{
				if (dev.UpdateObjectsListNeeded)
					{
					// send read object list request to device (device object instance)
					len=dev.EncodeReadObjectsList(ref PDU);
					Connection.BACnetSendPDU(dev.IP, PDU, len);
					
					loop++;

					// receive partial responses
					if (loop>0)
						{
						// add progress
						mainForm.Invoke(updateStatus,new object[] {"Read Devices Properties",((count-loop)*100)/count});

						string remote=null;
						// Object lists can be long, so the segmented receive is used to put
						// replies back together.
						len=BACnetTSM.BACnetReceiveSegmentedPDU(ref PDU, ref remote);
						if (len>0)
							{
							BACnetDevice p_dev=null;
							BACnetObject p_obj=null;
							BACNET_COMMUNICATE cmd=BACnetInvoke.GetObjectByInvoke(PDU, out p_dev, out p_obj);
							if (cmd==BACNET_COMMUNICATE.READ_OBJECT_LIST_ACK && p_dev!=null && p_obj==null)
								{
								// device object list response received
								p_dev.DecodeReadObjectsList(PDU);
								loop--;
								} // if device
							} // if resp
						} // if loop
					} // if
				} // foreach

			// read partial response - finish the task
			if (loop>0)
				{
				Timer tim=new Timer(Communication.Configuration.Current.BACnetTimeout);
				do
					{
					// add progress
					mainForm.Invoke(updateStatus,new object[] {"Read Devices Properties",((count-loop)*100)/count});

					string remote=null;
					len=BACnetTSM.BACnetReceiveSegmentedPDU(ref PDU, ref remote);
					if (len>0)
						{
						BACnetDevice p_dev=null;
						BACnetObject p_obj=null;
						BACNET_COMMUNICATE cmd=BACnetInvoke.GetObjectByInvoke(PDU, out p_dev, out p_obj);
						if (cmd==BACNET_COMMUNICATE.READ_OBJECT_LIST_ACK && p_dev!=null && p_obj==null)
							{
							// device object list response received
							p_dev.DecodeReadObjectsList(PDU);
							loop--;
							} // if device
						} // if resp

					// done		
					if (loop<=0)
						break;	// finish
					} // do
				while (!tim.IsElapsed);
				} // if loop

			// done 
			mainForm.Invoke(updateStatus,new object[] {"",0});

			} // getObjectsList







		private static void propertyWindowsRefresh()
			{
			// REFRESH CV WINDOWS TASKS

			byte[] PDU=new byte[1500];              // bacnet message space
			int len=0;
			string remote=null;
			int loop=0;			// windows refreshed
			int loop2=0;		// objects refreshed
			ArrayList list2remove=new ArrayList(); // alive windows with unregistered object 

            // refresh jobs for windows and objects
            for (int i = 0; i < windowObjectList.Count; i++)
            {
                // get item
                object[] rec = (object[])windowObjectList[i];
                bool dev_obj = (bool)rec[0];

                // refresh all device properties 
                if (dev_obj)
                {
                    BACnetDevice d = (BACnetDevice)rec[1];
                    if (d.UpdateAllNeeded)
                    {
                        len = d.EncodeReadDeviceAllProperties(ref PDU);
                        Connection.BACnetSendPDU(d.IP, PDU, len);

                        loop++;
                    } // if
				} // if
				else
				{
					// refresh all object properties
					BACnetObject o=(BACnetObject)rec[1];
                    // Program objects, type 16, whose source is known to be non-empty but has not
                    // been read yet, get their source read line by line, starting at 1. Each line
                    // waits up to one timeout for its own reply.
                    if (o.Type == 16)
                    {
                        BACnetProgram p = (BACnetProgram)o;
                        if (p.data.Source_Len > 0 && p.data.Source.Length == 0)
                        {

                            // add special task to read program source
                            for (ushort j = 1; j <= p.data.Source_Len; j++) // optionaly- refresh all data - either not read
                            {
                                len = o.ParentDevice.EncodeReadProgramSource(ref PDU, p, j);
                                Connection.BACnetSendPDU(o.ParentDevice.IP, PDU, len);

                                Timer tim = new Timer(Communication.Configuration.Current.BACnetTimeout);
                                do
                                {
                                    len = Connection.BACnetReceivePDU(ref PDU, ref remote);
                                    if (len > 0)
                                    {
                                        BACnetDevice p_dev = null;
                                        BACnetObject p_obj = null;
                                        BACNET_COMMUNICATE cmd = BACnetInvoke.GetObjectByInvoke(PDU, out p_dev, out p_obj);
                                        // Only the parent device of this program is checked, so a
                                        // source reply from the same device for another program
                                        // would also be decoded into p.
                                        if (cmd == BACNET_COMMUNICATE.READ_PROGRAM_SOURCE_ACK && o.ParentDevice == p_dev)
                                        {
                                            o.ParentDevice.DecodeReadProgramSource(PDU, p);
                                            break;
                                        } // if prg source
                                    } // if len

                                } while (!tim.IsElapsed);
                            } // for j

                            if (selectedDevice == ((BACnetObject)p).ParentDevice)
                                mainForm.Invoke(addObjectDelegate, new object[] { p });
                            // A window whose form has been disposed throws on Invoke. It is then
                            // marked and removed after the loop rather than at once, so the list
                            // is not changed while it is being walked.
                            try
                            {
                                ((Form)rec[2]).Invoke((Delegate)rec[3]);
                            }
                            catch
                            {
                                // when object has been destoyed - mark to remove
                                list2remove.Add(rec);
                            }
                        } // data
                    }//if Program
					// Program objects also go through the normal all-properties refresh after the
					// source read.
					if (o.UpdateAllNeeded)
						{
						len=o.ParentDevice.EncodeReadObjectAllProperties(ref PDU,o);
						Connection.BACnetSendPDU(o.ParentDevice.IP, PDU, len);

						loop2++;
						} // if 
					} // if

				// receive partial responses
				if (loop>0 || loop2>0)
					{
					len=Connection.BACnetReceivePDU(ref PDU, ref remote);
					if (len>0)
						{
						BACnetDevice p_dev=null;
						BACnetObject p_obj=null;
						BACNET_COMMUNICATE cmd=BACnetInvoke.GetObjectByInvoke(PDU, out p_dev, out p_obj);
						switch (cmd)
							{
							// Replies are matched through their invoke entry, not by order, so a
							// reply may belong to any window sent earlier in this pass.
							case BACNET_COMMUNICATE.READ_DEVICE_ACK :
								if (p_dev!=null && p_obj==null)
									{
									// read all device properties response received
                                    p_dev.DecodeReadDeviceAllProperties(PDU);
				
									// refresh only device under monitoring
									if (selectedDevice==null && p_dev.Net==selectedNet)
										mainForm.Invoke(addDeviceDelegate, new object[] {p_dev});

									// refresh monitored 
									for (int j=0;j<windowObjectList.Count;j++)
										{
										object[] rec2=(object[])windowObjectList[j];
										bool dev_obj2=(bool)rec2[0];
										if (dev_obj2 && (BACnetDevice)rec2[1]==p_dev)
											{
											try
												{
												((Form)rec2[2]).Invoke((Delegate)rec2[3]);
												}
											catch
												{
												// when object has been destoyed - mark to remove
												list2remove.Add(rec2);
												}
											// Each device or object is assumed to have at most one
											// registered window. Only the first match is
											// refreshed.
											break;
											} // if dev_obj2
										} // for


									loop--;
									} // if device
								break;
							case BACNET_COMMUNICATE.READ_OBJECT_ACK :
								// Decoding runs inside the condition, so a reply that cannot be
								// decoded neither counts down loop2 nor refreshes the GUI.
								if (p_dev!=null && p_obj!=null && p_obj.ParentDevice.DecodeReadObjectAllProperties(PDU, p_obj))
									{
									// refresh only focused objects 
									if (selectedDevice==p_obj.ParentDevice)
										mainForm.Invoke(addObjectDelegate, new object[] {p_obj});

									// refresh monitored
									for (int j=0;j<windowObjectList.Count;j++)
										{
										object[] rec2=(object[])windowObjectList[j];
										bool dev_obj2=(bool)rec2[0];
										if (!dev_obj2 && (BACnetObject)rec2[1]==p_obj)
											{
											try
												{
												((Form)rec2[2]).Invoke((Delegate)rec2[3]);
												}
											catch
												{
												// when object has been destoyed - mark to remove
												list2remove.Add(rec2);
												}
											break;
											} // if dev_obj2
										} // for

									loop2--;
									} // if object
								break;
							} // switch
						} // if resp
					} // if loop
				} // for

			// read partial response - finish the task
			if (loop>0 || loop2>0)
				{
                Timer tim = new Timer(Communication.Configuration.Current.BACnetTimeout);
				do
					{
					// The final wait uses the segmented receive because all-properties replies may
					// arrive in several segments.
					len=BACnetTSM.BACnetReceiveSegmentedPDU(ref PDU, ref remote);
					if (len>0)
						{
						BACnetDevice p_dev=null;
						BACnetObject p_obj=null;
						BACNET_COMMUNICATE cmd=BACnetInvoke.GetObjectByInvoke(PDU, out p_dev, out p_obj);
						switch (cmd)
							{
							case BACNET_COMMUNICATE.READ_DEVICE_ACK :
								if (p_dev!=null && p_obj==null)
									{
									// read all device properties response received
									p_dev.DecodeReadDeviceAllProperties(PDU);

									// refresh only device under monitoring
                                    if (selectedDevice == null && p_dev.Net == selectedNet)
										mainForm.Invoke(addDeviceDelegate, new object[] {p_dev});

									// refresh monitored 
									for (int j=0;j<windowObjectList.Count;j++)
										{
										object[] rec2=(object[])windowObjectList[j];
										bool dev_obj2=(bool)rec2[0];
										if (dev_obj2 && (BACnetDevice)rec2[1]==p_dev)
											{
											try
												{
												((Form)rec2[2]).Invoke((Delegate)rec2[3]);
												}
											catch
												{
												// when object has been destoyed - mark to remove
												list2remove.Add(rec2);
												}
											break;
											} // if dev_obj2
										} // for


									loop--;
									} // if device
								break;
							case BACNET_COMMUNICATE.READ_OBJECT_ACK :
								if (p_dev!=null && p_obj!=null && p_obj.ParentDevice.DecodeReadObjectAllProperties(PDU, p_obj))
									{
									// refresh only focused objects 
									if (selectedDevice==p_obj.ParentDevice)
										mainForm.Invoke(addObjectDelegate, new object[] {p_obj});
												
									// refresh monitored
									for (int j=0;j<windowObjectList.Count;j++)
										{
										object[] rec2=(object[])windowObjectList[j];
										bool dev_obj2=(bool)rec2[0];
										if (!dev_obj2 && (BACnetObject)rec2[1]==p_obj)
											{
											try
												{
												((Form)rec2[2]).Invoke((Delegate)rec2[3]);
												}
											catch
												{
												// when object has been destoyed - mark to remove
												list2remove.Add(rec2);
												}
											break;
											} // if dev_obj2
										} // for
									loop2--;
									} // if object
								break;
							} // switch
						} // if resp

					// done		
					if (loop<=0 && loop2<=0)
						break;	// finish
					} // do
				while (!tim.IsElapsed);
				} // if loop

			// the GUI thread registers and unregisters windows meanwhile
			lock (windowObjectList)
				{
				// remove dead windows from the list
				foreach (object[] rec in list2remove)
					{
					focusedObjectList.Remove(rec[1]);
					windowObjectList.Remove(rec);
					} // foreach

				// remove deleted windows from the list
				foreach (object[] rec in windowObject2RemoveList)
					{
					focusedObjectList.Remove(rec[1]);
					windowObjectList.Remove(rec);
					} // foreach
				windowObject2RemoveList.Clear();
				} // lock

			} // propertyWindowsRefresh


		private static void propertyTableRefresh()
			{
			// REFRESH DEVICES LIST / OBJECTS TABLE TASK

			byte[] PDU=new byte[1500];              // bacnet message space
			int len=0;
			string remote=null;

			// The selection is copied once so the whole pass works on one device even if
			// FocusOnDevice changes it meanwhile.
			BACnetDevice dev=selectedDevice;
			int count;
			int loop;

			// refresh objects under selected device
			if (dev!=null)
				{
				count=0;
				loop=0;

                ArrayList objectsToRemove = new ArrayList();

                // refresh Objects
                foreach (BACnetObject obj in dev.ObjectsList)
                {
                    // An instance of uint.MaxValue marks an object that has been removed. It is
                    // taken off the table now and out of the device's list after the loop, because
                    // the list cannot change while foreach walks it.
                    if (obj.Instance == uint.MaxValue)  // dummy
                    {
                        // NOT USED - REMOVED OBJECT
                        // remove it
                        mainForm.Invoke(removeObjectDelegate, new object[] { obj });
                        // from list
                        objectsToRemove.Add(obj);
                    }
                    else
                    {
                        // Objects open in a property window are skipped here, because
                        // propertyWindowsRefresh already reads them.
                        if (obj.UpdateAllNeeded && !focusedObjectList.Contains(obj))
                        {
                            // read object required properties
                            len = dev.EncodeReadObjectRefreshProperties(ref PDU, obj);
                            Connection.BACnetSendPDU(dev.IP, PDU, len);
                            loop++;
                            count++;
                        } // if		
                    }
					// count and loop grow together as requests are sent, so the percentage shows
					// the share that has already been answered.
					if (count>0)
						{
						// add progress
						mainForm.Invoke(updateStatus,new object[] {"Update Objects Table",((count-loop)*100)/count});
						} // if
					// receive partial responses
					if (loop>0)
						{
						len=Connection.BACnetReceivePDU(ref PDU, ref remote);
						if (len>0)
							{
							BACnetDevice p_dev=null;
							BACnetObject p_obj=null;
							if (BACnetInvoke.GetObjectByInvoke(PDU, out p_dev, out p_obj)==BACNET_COMMUNICATE.READ_OBJECT_REQUEST && p_dev!=null && p_obj!=null && dev.DecodeReadObjectAllProperties(PDU, p_obj))
								{
								// read object properties response
								mainForm.Invoke(addObjectDelegate, new object[] {p_obj});
								loop--;
								} // if object
							} // if resp
						} // if
					} // foreach

				// read partial response - finish the task
				if (loop>0)
					{
				    Timer tim = new Timer(Communication.Configuration.Current.BACnetTimeout);
					do
						{
						// add progress
						if (count>0)
							{
							mainForm.Invoke(updateStatus,new object[] {"Update Objects Table",((count-loop)*100)/count});
							} // if
						len=Connection.BACnetReceivePDU(ref PDU, ref remote);
						if (len>0)
							{
							BACnetDevice p_dev=null;
							BACnetObject p_obj=null;
							if (BACnetInvoke.GetObjectByInvoke(PDU, out p_dev, out p_obj)==BACNET_COMMUNICATE.READ_OBJECT_REQUEST && p_dev!=null && p_obj!=null && dev.DecodeReadObjectAllProperties(PDU, p_obj))
								{
								// read object properties response received
								mainForm.Invoke(addObjectDelegate, new object[] {p_obj});
								loop--;
								} // if obj

							} // if resp

						// done		
						if (loop<=0)
							break;	// finish
						} // do
					while (!tim.IsElapsed);
					} // if loop

                //remove Objects
                foreach (object obj in objectsToRemove)
                    dev.ObjectsList.Remove((BACnetObject)obj);

				} // if dev
			else
				// refresh devices under selected net
				{
				count=0;
				loop=0;

				// With no device selected, only devices on the watched net are refreshed. Net 0
				// selects the devices whose Net is 0.
				foreach (BACnetDevice d in BACnetDevice.DevicesList)
					{
					if (d.Net==selectedNet)
						{
						if (d.UpdateAllNeeded)
							{
							// read device required properties
							len=d.EncodeReadDeviceRefreshProperties(ref PDU);
							Connection.BACnetSendPDU(d.IP, PDU, len);
							loop++;
							count++;
							} // if		

						// add progress
						if (count>0)
							{
							mainForm.Invoke(updateStatus,new object[] {"Update Objects Table",((count-loop)*100)/count});
							} // if

						// receive partial responses
						if (loop>0)
							{
							len=Connection.BACnetReceivePDU(ref PDU, ref remote);
							if (len>0)
								{
								BACnetDevice p_dev=null;
								BACnetObject p_obj=null;
								BACNET_COMMUNICATE cmd=BACnetInvoke.GetObjectByInvoke(PDU, out p_dev, out p_obj);
								if (cmd==BACNET_COMMUNICATE.READ_DEVICE_REQUEST && p_dev!=null && p_obj==null)
									{
									// read all device properties response received
									p_dev.DecodeReadDeviceAllProperties(PDU);
									mainForm.Invoke(addDeviceDelegate, new object[] {p_dev});
									loop--;
									} // if device
								} // if resp
							} // if
						} // if net
					} // foreach

				// read partial response - finish the task
				if (loop>0)
					{
					Timer tim=new Timer(Communication.Configuration.Current.BACnetTimeout);
					do
						{
						// add progress
						if (count>0)
							{
							mainForm.Invoke(updateStatus,new object[] {"Update Objects Table",((count-loop)*100)/count});
							} // if

						len=Connection.BACnetReceivePDU(ref PDU, ref remote);
						if (len>0)
							{
							BACnetDevice p_dev=null;
							BACnetObject p_obj=null;
							BACNET_COMMUNICATE cmd=BACnetInvoke.GetObjectByInvoke(PDU, out p_dev, out p_obj);
							if (cmd==BACNET_COMMUNICATE.READ_DEVICE_REQUEST && p_dev!=null && p_obj==null)
								{
								// read all device properties response received
								p_dev.DecodeReadDeviceAllProperties(PDU);
								mainForm.Invoke(addDeviceDelegate, new object[] {p_dev});
								loop--;
								} // if device
							} // if resp

						// done		
						if (loop<=0)
							break;	// finish
						} // do
					while (!tim.IsElapsed);
					} // if loop

				} // if dev==null


			// done 
			mainForm.Invoke(updateStatus,new object[] {"",0});

			} // propertyTableRefresh


		private static void setProperies()
			{
			// SET PROPERIES TASK

			if (setPropertiesList.Count>0)
				// add progress
				mainForm.Invoke(updateStatus,new object[] {"Set properties",0});
	
			// list of rows to remove from jobs list 
			ArrayList list2remove=new ArrayList();

			// add all "unhandled" properties to jobs list (got from another threads)
			for (int i=0;i<setPropertiesList.Count;i++)
				{
				byte[] PDU=new byte[1500];              // bacnet message space
				int len=0;
				object[] rec=(object[])setPropertiesList[i];
				bool dev_obj=(bool)rec[0];

				// prepare required property
				BACnetObject obj=null;
				BACnetDevice dev=null;
				BACNET_PROPERTY_ID prop_id=(BACNET_PROPERTY_ID)rec[2];
				object[] val=(object[])rec[3];
				byte prior=0;
				if (val.Length>1)
					prior=(byte)val[1];

				// get object
				if (dev_obj)
					{
					// devices object
					dev=(BACnetDevice)rec[1];

					// add task
					len=dev.EncodeWriteDeviceProperties(ref PDU, prop_id, val[0], prior);
					} // if
				else
					{
					// object
					obj=(BACnetObject)rec[1];

					// device of this object
					dev=obj.ParentDevice;
					// add task
					len=obj.ParentDevice.EncodeWriteObjectProperty(ref PDU, obj, prop_id, val[0], prior);
					} // else

				Connection.BACnetSendPDU(dev.IP, PDU, len);


				// receive responses
				Timer tim=new Timer(Communication.Configuration.Current.BACnetTimeout);
				bool done=false;
				do
					{
					// dummy variable initializer
					string remote2=null;

					// receive response
					len=Connection.BACnetReceivePDU(ref PDU, ref remote2);
					if (len>0)
						{
						BACnetDevice rem_dev=null;
						BACnetObject rem_obj=null;
						BACNET_COMMUNICATE cmd=BACnetInvoke.GetObjectByInvoke(PDU, out rem_dev, out rem_obj);
						// A reply counts only if its invoke entry maps back to the same device,
						// and for object writes also the same object. Replies meant for other jobs
						// are passed over while waiting.
						if (dev_obj && cmd==BACNET_COMMUNICATE.WRITE_DEVICE_ACK && dev==rem_dev ||
							!dev_obj && cmd==BACNET_COMMUNICATE.WRITE_OBJECT_ACK && dev==rem_dev && obj==rem_obj)
							{
							// ER_ACK / ACK received - finish this job
							BACNET_PDU_TYPE apdutype=0;
							ushort band1=0;
							ushort band2=0;
							bool er=false;
							if (dev_obj)
								er=dev.DecodeSimpleACK(PDU, out apdutype, out band1, out band2);
							else
								{
								if (obj!=null)
									er=obj.ParentDevice.DecodeObjectSimpleACK(PDU, out apdutype, out band1, out band2);
								}
							// er is true when the reply could not be decoded. In that case the job
							// is still pending and waits for another reply or the timeout.
							if (!er)
								{
								switch(apdutype)
									{
									case BACNET_PDU_TYPE.ERROR : 
										mainForm.Invoke(showMessageBox,new object[] {"ERROR","Error class: "+Name.BACNET_ERROR_CLASS[band1]+ "\r\nError code: "+Name.BACNET_ERROR_CODE[band2], MessageBoxButtons.OK,MessageBoxIcon.Error});
										break;
									case BACNET_PDU_TYPE.ABORT : 
										mainForm.Invoke(showMessageBox,new object[] {"ABORT","Abort reason: "+Name.BACNET_ABORT_REASON[band1], MessageBoxButtons.OK,MessageBoxIcon.Error});
										break;
									case BACNET_PDU_TYPE.REJECT : 
										mainForm.Invoke(showMessageBox,new object[] {"REJECT","Reject reason: "+Name.BACNET_REJECT_REASON[band1], MessageBoxButtons.OK,MessageBoxIcon.Error});
										break;
									} // switch
								done=true;
								} // if R,E,A

							// Any decoded reply, including an ERROR, ABORT or REJECT already shown
							// to the user, finishes the job. Only SIMPLE_ACK counts as success
							// when no decoded result is flagged.
							if (done || apdutype==BACNET_PDU_TYPE.SIMPLE_ACK)
								{
								// add progress
								mainForm.Invoke(updateStatus,new object[] {"Set properties",((setPropertiesList.Count-i)*100)/setPropertiesList.Count});
												
								// done
								list2remove.Add(rec);

								// when write device identifier - also update new ID in device list
								if (dev_obj && prop_id==BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_IDENTIFIER)
									dev.ID=(uint)val[0];

								done=true;
								break;
								} // if ACK

							} // if cmd
						} // if resp

					} while (!tim.IsElapsed);

				// Each write is tried once per cycle of the main loop. rec[4] counts the failed
				// tries, and after the third one the job is dropped with a "No response" message.
				if (!done)
					{
					// retry - 3 times
					rec[4]=(byte)((byte)rec[4]+1);
					if ((byte)rec[4]>=3)
						{
						mainForm.Invoke(showMessageBox,new object[] {"No response","No response from device "+dev.Name, MessageBoxButtons.OK,MessageBoxIcon.Error});
						list2remove.Add(rec);
						} // if
					} // if
				} // for

			// remove all tasks which are done  from the job list 
			foreach (object[] rec in list2remove)
				{
				// from the jobs list 
				setPropertiesList.Remove(rec);

				// from status progress status
				mainForm.Invoke(removeFromTasksList,new object[] {rec});
				} // foreach

			// done 
			mainForm.Invoke(updateStatus,new object[] {"",0});

			} // setProperies

		private static void writeProgram()
			{
			// WRITE PROGRAM
			// send 3 files (project.bin, net.bin, source.txt)

			if (program2write!=null && setPropertiesList.Count==0)
				{
				// read progam binary file
				byte[] PDU=new byte[1500];              
				byte[] data=new byte[256];              
				int count=0;
				int len=0;
				FileStream fsPrg=null;
				FileInfo infoPrg=null;
				FileStream fsNet=null;
				FileInfo infoNet=null;
				FileStream fsSrc=null;
				FileInfo infoSrc=null;
				bool failed=false;
				try
					{
					// All three files must exist in the devices\FSG folder under the application's
					// start folder. If any of them fails to open, the whole upload is abandoned
					// after an error box.
					fsPrg=new FileStream(Application.StartupPath+@"\devices\FSG\project.bin",FileMode.Open);
					infoPrg=new FileInfo(Application.StartupPath+@"\devices\FSG\project.bin");

					fsNet=new FileStream(Application.StartupPath+@"\devices\FSG\net.bin",FileMode.Open);
					infoNet=new FileInfo(Application.StartupPath+@"\devices\FSG\net.bin");

					fsSrc=new FileStream(Application.StartupPath+@"\devices\FSG\source.txt",FileMode.Open);
					infoSrc=new FileInfo(Application.StartupPath+@"\devices\FSG\source.txt");
                    }
				catch (Exception e)
					{
					mainForm.Invoke(showMessageBox,new object[] {"Error while reading program files",e.Message, MessageBoxButtons.OK,MessageBoxIcon.Error});
					failed=true;
					} // catch

				// add progress
				mainForm.Invoke(updateStatus,new object[] {"Write program",0});

				// Progress is counted in 256-byte chunks over all three files. For example, 600 +
				// 100 + 300 bytes gives 1000 / 256 = 3. Math.Max keeps the divisor at least 1 so
				// the percentage never divides by zero. When the files could not be opened, the
				// FileInfo values may be null, so the constant 1 is used instead.
				int count_all=failed ? 1 : Math.Max(1,(int)((infoPrg.Length+infoNet.Length+infoSrc.Length)/256));	
				int count_done=0;

				if (!failed)
					{
					// send project.bin
					count=0;
					// The chunk count rounds up, so 600 bytes gives (600 + 255) / 256 = 3 chunks.
					// The chunk index i starts at 1 and is sent with every chunk. It is a ushort,
					// so a file needs more than 65535 chunks before the index wraps.
					for (ushort i=1;i<=(infoPrg.Length+255)/256;i++)
						{
						// A fresh zeroed buffer is made for every chunk, so the last, shorter
						// chunk carries no bytes left over from the previous one.
						data=new byte[256];
						count=fsPrg.Read(data,0,256);
						
						// write and wait for done
						int resp=0;
						// Retry loop for one chunk. resp counts timeouts. An ERROR, ABORT or
						// REJECT reply sets resp to 3, which ends the loop at once and fails the
						// upload. A plain acknowledgement sets resp to 0 and moves on to the next
						// chunk.
						do
							{
							len=program2write.ParentDevice.EncodeWriteObjectProgram(ref PDU,program2write,BACNET_PROPERTY_ID.BACNET_PROP_ID_PROGRAM_CODE,data,count,i);
							Connection.BACnetSendPDU(program2write.ParentDevice.IP,PDU,len);
							Timer tim=new Timer(Communication.Configuration.Current.BACnetTimeout);
							bool done=false;
							do
								{
								// dummy variable initializer
								string remote=null;

								// receive response
								len=Connection.BACnetReceivePDU(ref PDU, ref remote);
								if (len>0)
									{
									BACnetDevice rem_dev=null;
									BACnetObject rem_obj=null;
									BACNET_COMMUNICATE cmd=BACnetInvoke.GetObjectByInvoke(PDU, out rem_dev, out rem_obj);
									if (cmd==BACNET_COMMUNICATE.WRITE_PROGRAM_ACK && program2write.ParentDevice==rem_dev)
										{
										// ER_ACK / ACK received - finish this job
										BACNET_PDU_TYPE apdutype=0;
										ushort band1=0;
										ushort band2=0;
										bool er=false;
										er=program2write.ParentDevice.DecodeObjectSimpleACK(PDU, out apdutype, out band1, out band2);
										if (!er)
											{
											switch(apdutype)
												{
												case BACNET_PDU_TYPE.ERROR : 
													mainForm.Invoke(showMessageBox,new object[] {"ERROR","Error class: "+Name.BACNET_ERROR_CLASS[band1]+ "\r\nError code: "+Name.BACNET_ERROR_CODE[band2], MessageBoxButtons.OK,MessageBoxIcon.Error});
													resp=3; // retry
													break;
												case BACNET_PDU_TYPE.ABORT : 
													mainForm.Invoke(showMessageBox,new object[] {"ABORT","Abort reason: "+Name.BACNET_ABORT_REASON[band1], MessageBoxButtons.OK,MessageBoxIcon.Error});
													resp=3; // retry
													break;
												case BACNET_PDU_TYPE.REJECT : 
													mainForm.Invoke(showMessageBox,new object[] {"REJECT","Reject reason: "+Name.BACNET_REJECT_REASON[band1], MessageBoxButtons.OK,MessageBoxIcon.Error});
													resp=3; // retry
													break;
												default :
													resp=0;
													break;
												} // switch
											done=true;
											} // if R,E,A

										if (done || apdutype==BACNET_PDU_TYPE.SIMPLE_ACK)
											{
											count_done++;
											// add progress
											mainForm.Invoke(updateStatus,new object[] {"Write program",(count_done*100)/count_all});
											
											// done
											done=true;

											// next chunk
											break;
											} // if ACK
										} // if cmd
									} // if resp
								} while (!tim.IsElapsed);
							// A chunk that got no matching reply before the timeout is sent again,
							// up to 3 times in all.
							if (!done)
								resp++;
							} // do
						while (resp>0 && resp<3);

						// Once a chunk has failed, the remaining chunks and the later files are
						// skipped, because every later stage checks failed.
						if (resp>=3)
							{
							failed=true;
							mainForm.Invoke(showMessageBox,new object[] {"Program Code Upload Error","Communication problem", MessageBoxButtons.OK,MessageBoxIcon.Error});
							break;
							} // if resp
						} // for i
					} // if !failed

				if (fsPrg!=null)
					fsPrg.Close();


				// net.bin is optional. When it is empty, nothing is sent and the source upload
				// still goes ahead.
				if (!failed && infoNet.Length>0)
					{
					// send net.bin
					count=0;
					for (ushort i=1;i<=(infoNet.Length+255)/256;i++)
						{
						// Reading continues from the current fill level: count bytes are already
						// in the buffer and only 256 - count more are read. count is set back to 0
						// after each chunk has been sent.
						count=fsNet.Read(data,count,256-count)+count;

						// write and wait for done
						int resp=0;
						do
							{
							len=program2write.ParentDevice.EncodeWriteObjectProgram(ref PDU,program2write,BACNET_PROPERTY_ID.BACNET_PROP_ID_PROGRAM_NET_OBJECTS,data,count,i);
							Connection.BACnetSendPDU(program2write.ParentDevice.IP,PDU,len);
							Timer tim=new Timer(Communication.Configuration.Current.BACnetTimeout);
							bool done=false;
							do
								{
								// dummy variable initializer
								string remote=null;

								// receive response
								len=Connection.BACnetReceivePDU(ref PDU, ref remote);
								if (len>0)
									{
									BACnetDevice rem_dev=null;
									BACnetObject rem_obj=null;
									BACNET_COMMUNICATE cmd=BACnetInvoke.GetObjectByInvoke(PDU, out rem_dev, out rem_obj);
									if (cmd==BACNET_COMMUNICATE.WRITE_PROGRAM_ACK && program2write.ParentDevice==rem_dev)
										{
										// ER_ACK / ACK received - finish this job
										BACNET_PDU_TYPE apdutype=0;
										ushort band1=0;
										ushort band2=0;
										bool er=false;
										er=program2write.ParentDevice.DecodeObjectSimpleACK(PDU, out apdutype, out band1, out band2);
										if (!er)
											{
											switch(apdutype)
												{
												case BACNET_PDU_TYPE.ERROR : 
													mainForm.Invoke(showMessageBox,new object[] {"ERROR","Error class: "+Name.BACNET_ERROR_CLASS[band1]+ "\r\nError code: "+Name.BACNET_ERROR_CODE[band2], MessageBoxButtons.OK,MessageBoxIcon.Error});
													resp=3;
													break;
												case BACNET_PDU_TYPE.ABORT : 
													mainForm.Invoke(showMessageBox,new object[] {"ABORT","Abort reason: "+Name.BACNET_ABORT_REASON[band1], MessageBoxButtons.OK,MessageBoxIcon.Error});
													resp=3;
													break;
												case BACNET_PDU_TYPE.REJECT : 
													mainForm.Invoke(showMessageBox,new object[] {"REJECT","Reject reason: "+Name.BACNET_REJECT_REASON[band1], MessageBoxButtons.OK,MessageBoxIcon.Error});
													resp=3;
													break;
												default :
													resp=0;
													break;
												} // switch
											done=true;
											} // if R,E,A

										if (done || apdutype==BACNET_PDU_TYPE.SIMPLE_ACK)
											{
											count_done++;
											// add progress
											mainForm.Invoke(updateStatus,new object[] {"Write program",(count_done*100)/count_all});
											
											done=true;
											
											// next chunk
											break;
											} // if ACK
										} // if cmd
									} // if resp
								} while (!tim.IsElapsed);
							if (!done)
								resp++;
							} // do
						while (resp>0 && resp<3);

						if (resp>=3)
							{
							failed=true;
							mainForm.Invoke(showMessageBox,new object[] {"Program Net Objects Upload Error","Communication problem", MessageBoxButtons.OK,MessageBoxIcon.Error});
							break;
							} // if resp

						// clear
						count=0;
						} // for i
					} // if !failed
				if (fsNet!=null)
					fsNet.Close();

				if (!failed)
					{
					// send source.txt
					count=0;                                    
					for (ushort i=1;i<=(infoSrc.Length+255)/256;i++)  
						{                                           
						count=fsSrc.Read(data,count,256-count)+count;

						// write and wait for done
						int resp=0;
						do
							{
							len=program2write.ParentDevice.EncodeWriteObjectProgram(ref PDU,program2write,BACNET_PROPERTY_ID.BACNET_PROP_ID_PROGRAM_SOURCE,data,count,i);
							Connection.BACnetSendPDU(program2write.ParentDevice.IP,PDU,len);
							Timer tim=new Timer(Communication.Configuration.Current.BACnetTimeout);
							bool done=false;
							do
								{
								// dummy variable initializer
								string remote=null;

								// receive response
								len=Connection.BACnetReceivePDU(ref PDU, ref remote);
								if (len>0)
									{
									BACnetDevice rem_dev=null;
									BACnetObject rem_obj=null;
									BACNET_COMMUNICATE cmd=BACnetInvoke.GetObjectByInvoke(PDU, out rem_dev, out rem_obj);
									if (cmd==BACNET_COMMUNICATE.WRITE_PROGRAM_ACK && program2write.ParentDevice==rem_dev)
										{
										// ER_ACK / ACK received - finish this job
										BACNET_PDU_TYPE apdutype=0;
										ushort band1=0;
										ushort band2=0;
										bool er=false;
										er=program2write.ParentDevice.DecodeObjectSimpleACK(PDU, out apdutype, out band1, out band2);
										if (!er)
											{
											switch(apdutype)
												{
												case BACNET_PDU_TYPE.ERROR : 
													mainForm.Invoke(showMessageBox,new object[] {"ERROR","Error class: "+Name.BACNET_ERROR_CLASS[band1]+ "\r\nError code: "+Name.BACNET_ERROR_CODE[band2], MessageBoxButtons.OK,MessageBoxIcon.Error});
													resp=3;
													break;
												case BACNET_PDU_TYPE.ABORT : 
													mainForm.Invoke(showMessageBox,new object[] {"ABORT","Abort reason: "+Name.BACNET_ABORT_REASON[band1], MessageBoxButtons.OK,MessageBoxIcon.Error});
													resp=3;
													break;
												case BACNET_PDU_TYPE.REJECT : 
													mainForm.Invoke(showMessageBox,new object[] {"REJECT","Reject reason: "+Name.BACNET_REJECT_REASON[band1], MessageBoxButtons.OK,MessageBoxIcon.Error});
													resp=3;
													break;
												default :
													resp=0;
													break;
												} // switch
											done=true;
											} // if R,E,A

										if (done || apdutype==BACNET_PDU_TYPE.SIMPLE_ACK)
											{
											count_done++;
											// add progress
											mainForm.Invoke(updateStatus,new object[] {"Write program",(count_done*100)/count_all});
											
											// done
											done=true;
											// next chunk
											break;
											} // if ACK
										} // if cmd
									} // if resp
								} while (!tim.IsElapsed);
							if (!done)
								resp++;
							} // do
						while (resp>0 && resp<3);

						if (resp>=3)
							{
							failed=true;
							mainForm.Invoke(showMessageBox,new object[] {"Program Source Code Upload Error","Communication problem", MessageBoxButtons.OK,MessageBoxIcon.Error});
							break;
							} // if resp

						// clear
						count=0;
						} // for i
					} // if !failed
				if (fsSrc!=null)
					fsSrc.Close();

				// download if noting wrong
				if (!failed)
					// start download and running project
					SetProperties(false, program2write, BACNET_PROPERTY_ID.BACNET_PROP_ID_PROGRAM_CHANGE, new object[] {(byte)PROGRAM_REQUEST.RUN});

				} // if program

			// done - remove from status task list
			if (program2write!=null)
			mainForm.Invoke(removeFromTasksList,new object[] {null});
			// The request is cleared whether the upload worked or not, so a failed upload is not
			// retried on its own; it must be requested again.
			program2write=null;

			} // writeProgram


		private static void deviceServicesCall()
			{
			// COMMUNICATION CONTROL / DEVICE REINITIALIZE TASK

			// list of rows to remove from jobs list 
			ArrayList list2remove=new ArrayList();

			// prepare all service invokes to jobs list (got from another threads)
			for (int i=0;i<deviceServiceCallList.Count;i++)
				{
				// prepare data to send
				byte[] PDU=new byte[1500];              // bacnet message space
				int len=0;
				object[] rec=(object[])deviceServiceCallList[i];

				// get object
				BACnetDevice dev=(BACnetDevice)rec[0];
				BACNET_SERVICES_SUPPORTED service=(BACNET_SERVICES_SUPPORTED)rec[1];
				object[] val=(object[])rec[2];

				// val must hold the argument types each encoder casts to. For example,
				// communication control expects (bool, uint, string), and a mismatch throws
				// InvalidCastException inside the thread. An unknown service sends a zero-length
				// message.
				switch (service)
					{
					case BACNET_SERVICES_SUPPORTED.DEVICE_COMMUNICATION_CONTROL :
						len=dev.EncodeCommunicationControl(ref PDU, (bool)val[0], (uint)val[1], (string)val[2]);
						break;
					case BACNET_SERVICES_SUPPORTED.DEVICE_REINITIALIZE :
						len=dev.EncodeReinitializeDevice(ref PDU, (uint)val[0], (string)val[1]);
						break;
					case BACNET_SERVICES_SUPPORTED.TIME_SYNCHRONIZATION :
						len=dev.EncodeTimeSynchronization(ref PDU, (DateTime)val[0]);
						break;
					case BACNET_SERVICES_SUPPORTED.CREATE_OBJECT :
						len=dev.EncodeCreateObject(ref PDU, (ushort)val[0]);
						break;
					case BACNET_SERVICES_SUPPORTED.DELETE_OBJECT :
						len=dev.EncodeDeleteObject(ref PDU, (ushort)val[0], (uint)val[1]);
						break;
					default :
						len=0;
						break;
					} // switch

				Connection.BACnetSendPDU(dev.IP, PDU, len);

				// receive response for all but TIME_SYNCHRONIZATION 
				if (service!=BACNET_SERVICES_SUPPORTED.TIME_SYNCHRONIZATION)
					{
					Timer tim=new Timer(Communication.Configuration.Current.BACnetTimeout);
					bool done=false;
					do
						{
						// dummy variable initializer
						string remote=null;

						// receive response
						len=Connection.BACnetReceivePDU(ref PDU, ref remote);
						if (len>0)
							{
							BACnetDevice rem_dev=null;
							BACnetObject rem_obj=null;
							BACNET_COMMUNICATE cmd=BACnetInvoke.GetObjectByInvoke(PDU, out rem_dev, out rem_obj);
							// Each service accepts only its own acknowledgement kind. Setting
							// rem_dev to null makes any other reply fail the device match below.
							switch (service)
								{
								case BACNET_SERVICES_SUPPORTED.DEVICE_COMMUNICATION_CONTROL :
									if (cmd!=BACNET_COMMUNICATE.COMMUNICATION_CONTROL_ACK)
										rem_dev=null;
									break;
								case BACNET_SERVICES_SUPPORTED.DEVICE_REINITIALIZE :
									if (cmd!=BACNET_COMMUNICATE.DEVICE_REINITIALIZE_ACK)
										rem_dev=null;
									break;
								case BACNET_SERVICES_SUPPORTED.CREATE_OBJECT :
									if (cmd!=BACNET_COMMUNICATE.CREATE_OBJECT_ACK)
										rem_dev=null;
									break;
								case BACNET_SERVICES_SUPPORTED.DELETE_OBJECT :
									if (cmd!=BACNET_COMMUNICATE.DELETE_OBJECT_ACK)
										rem_dev=null;
									break;
								} // switch
							if (dev==rem_dev)
								{
								// ER_ACK / ACK received - finish this job
								BACNET_PDU_TYPE apdutype=0;
								ushort band1=0;
								ushort band2=0;
								if (!dev.DecodeSimpleACK(PDU, out apdutype, out band1, out band2))
									{
									switch(apdutype)
										{
										case BACNET_PDU_TYPE.ERROR : 
											mainForm.Invoke(showMessageBox,new object[] {"ERROR","Error class: "+Name.BACNET_ERROR_CLASS[band1]+ "\r\nError code: "+Name.BACNET_ERROR_CODE[band2], MessageBoxButtons.OK,MessageBoxIcon.Error});
											break;
										case BACNET_PDU_TYPE.ABORT : 
											mainForm.Invoke(showMessageBox,new object[] {"ABORT","Abort reason: "+Name.BACNET_ABORT_REASON[band1], MessageBoxButtons.OK,MessageBoxIcon.Error});
											break;
										case BACNET_PDU_TYPE.REJECT : 
											mainForm.Invoke(showMessageBox,new object[] {"REJECT","Reject reason: "+Name.BACNET_REJECT_REASON[band1], MessageBoxButtons.OK,MessageBoxIcon.Error});
											break;
										} // switch
									done=true;
									} // if R,E,A

								// A COMPLEX_ACK also completes a service call, unlike property
								// writes.
								if (done || apdutype==BACNET_PDU_TYPE.SIMPLE_ACK  || apdutype==BACNET_PDU_TYPE.COMPLEX_ACK )
									{
									// done
									list2remove.Add(rec);
									done=true;
									break;
									} // if ACK
								} // if rem_dev
							} // if resp
						} while (!tim.IsElapsed);

					// The retry rule matches the property writes: three cycles without a reply,
					// and then the job is dropped.
					if (!done)
						{
						// retry - 3 times
						rec[3]=(byte)((byte)rec[3]+1);
						if ((byte)rec[3]>=3)
							{
							mainForm.Invoke(showMessageBox,new object[] {"No response","No response from device "+dev.Name, MessageBoxButtons.OK,MessageBoxIcon.Error});
							list2remove.Add(rec);
							} // if
						} // if
					} // if !TIME_SYNCHRONIZATION
				else
					{
					// no response - done
					list2remove.Add(rec);
					} // else TIME_SYNCHRONIZATION
				} // for
		
			// remove all tasks which are done  from the job list 
			foreach (object[] rec in list2remove)
				{
				// from the jobs list 
				deviceServiceCallList.Remove(rec);

				// from status progress status
				mainForm.Invoke(removeFromTasksList,new object[] {rec});
				} // foreach

			} // deviceServicesCall


		///////////////////////////////////////////////////////////////////////////
		// THREAD EXECUTION 


		private static void run()
			{
			// The thread runs until Abort is called or an exception occurs. After an unexpected
			// error, it shows the stage number and stops without restarting itself.
			try
				{
				// wait for inicialization - etc forms not created
				Thread.Sleep(1000);

				// execution loop
				while (true)
					{
					// sequence records the stage that is running, so an error message can name the
					// job that failed.
					sequence=0;
					scan();					// scan network

					sequence=1;
					getDeviceInfo();		// read device properties

					sequence=2;
					getObjectsList();		// read objects lists

					sequence=3;
					propertyWindowsRefresh();// refresh CV windows (reading properties)

					sequence=4;
					propertyTableRefresh();	// refresh device list / objects table (reading properties)

					sequence=5;
					setProperies();			// set all jobs added from Main Form (jobs list refuested by other threads)

					sequence=6;
					writeProgram();			// write development program (upload) 

					sequence=7;
					// A second pass sends the RUN command that writeProgram queues after a
					// successful upload, in the same cycle.
					setProperies();			// set all jobs added during write program - allow to refuest system firmware and network

					sequence=8;
					deviceServicesCall();	// : device communication control, device resinit ...
					
                                        
					} // while forever
				} // try
			catch (System.Threading.ThreadAbortException)
				{
				// just nothing, kill thread call
				} // catch
			catch (Exception e)
				{
				// try to refuest, but only if aplication has not been closed 					
				if (!mainForm.Disposing)
					mainForm.Invoke(showMessageBox,new object[] {"Exception seq:" +sequence.ToString(),e.Message, MessageBoxButtons.OK,MessageBoxIcon.Error});
				} // catch

			// close communication 
			Connection.Close();
			} // run


		} // class CommThread

	} //namesapce
