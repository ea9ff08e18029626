/*
 * Runs a WinForms tool that shows BACnet networks, devices, their objects and per-object override
 * records as a four-level tree, and reads and writes those overrides on the devices. A scan starts
 * BACnetScanner with the form and two public delegates. Devices handed to AddBACnetDevice join the
 * tree and newFindedDevices, and FinishScan then starts a worker thread that reads each new
 * device's object list, its objects' properties and its override slots, passing results back
 * through Control.Invoke. Menu handlers pick their target by the selected node's depth and change
 * overrides only in memory and in the shared static tables, until SETUP NETWORK writes them to
 * every device with raw request/reply exchanges. All shared tables sit in one BACnetDataSet, which
 * Save writes as XML and Load reads back before rebuilding the tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using Timer = MacroNavigator.Timer;

using BACnet;
using Communication;

namespace BACnetIntegrator
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Given to BACnetScanner.BACnetScanDevices with the form; it points at AddBACnetDevice, so
        /// device nodes reach the tree through it.
        /// </summary>
        public TAddBACnetDevice    DAddBACnetDevice;
        /// <summary>
        /// Also given to the scanner; it points at FinishScan, which starts the worker that reads
        /// objects and overrides for the devices gathered in newFindedDevices.
        /// </summary>
        public TFinishScan         DFinishScan;

        /// <summary>
        /// These three wrap AddVar, AddObject and UpdateStatus so the worker thread can reach the
        /// tree and status strip through Invoke, which runs them on the UI thread.
        /// </summary>
        private TAddVar             DAddVar = null;
        private TAddObject          DAddObject = null;
        private TUpdateStatus       DUpdateStatus = null;

        /// <summary>
        /// Holds the latest background thread, first the one the scanner returns and then the one
        /// FinishScan starts; form closing aborts it if it is still alive.
        /// </summary>
        Thread                      workingThread = null;
        /// <summary>
        /// Dataset holding the shared static tables of the BACnet classes; Save writes it whole and
        /// Load replaces it.
        /// </summary>
        BACnetDataSet               bds = null;
        /// <summary>
        /// Path of the current XML project; while it is empty, Save asks for a file first.
        /// </summary>
        string                      netProject = "";
        /// <summary>
        /// Devices that got a new tree node since the last scan start or load; the worker reads
        /// objects and overrides only for these. AddBACnetDevice adds to it, so a scan start or
        /// load must have created it first.
        /// </summary>
        ArrayList                   newFindedDevices;

        public delegate void TAddBACnetDevice(BACnetDevice device);
        private delegate void TAddObject(BACnetObject obj, BACnetDevice dev);
        private delegate void TAddVar(Override iv, BACnetDevice dev);
        public delegate void TFinishScan();
        private delegate void TUpdateStatus(string text, bool scanEnable);

        public MainForm()
        {
            InitializeComponent();
            
            // Both configuration files sit next to the executable. A bad Macrointegrator.cnf only
            // shows a message; a bad Communication.cnf shows one and disposes the form.
            try
            {
                Configuration.readConfiguration(Application.StartupPath + "\\Macrointegrator.cnf");                
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error",MessageBoxButtons.OK,MessageBoxIcon.Error);                
            }

            try
            {
                Communication.Configuration.readConfiguration(Application.StartupPath + "\\Communication.cnf");
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);              
                // Returning here skips the rest of construction, so bds and the delegates stay
                // null.
                Dispose(true);
                return;
            }

            // Registering the static tables puts device, object, per-type and override rows into
            // one dataset, which Save then writes as a whole.
            bds = new BACnetDataSet();
            bds.Tables.Add(BACnetDevice.DeviceTable);
            bds.Tables.Add(BACnetObject.ObjectTable);
            bds.Tables.Add(BACnetAI.AITable);
            bds.Tables.Add(BACnetAO.AOTable);
            bds.Tables.Add(BACnetBI.BITable);
            bds.Tables.Add(BACnetBO.BOTable);
            bds.Tables.Add(BACnetBSV.BSVTable);
            bds.Tables.Add(BACnetBV.BVTable);
            bds.Tables.Add(BACnetDV.DVTable);
            bds.Tables.Add(BACnetIV.IVTable);
            bds.Tables.Add(BACnetMSV.MSVTable);
            bds.Tables.Add(BACnetProgram.PROGTable);
            bds.Tables.Add(BACnetTV.TVTable);
            bds.Tables.Add(Override.OverrideTable);
                            
            // The delegates must exist before a scan starts: the scan click passes the first two
            // to the scanner, and the worker uses the others.
            DFinishScan = new TFinishScan(FinishScan);
            DAddBACnetDevice = new TAddBACnetDevice(AddBACnetDevice);
            DAddVar = new TAddVar(AddVar);
            DAddObject = new TAddObject(AddObject);
            DUpdateStatus = new TUpdateStatus(UpdateStatus);

            // Starts from an empty tree and empty shared device and override lists.
            treeView.Nodes.Clear();
            BACnetDevice.Clear();
            Override.Clear();            
        }

        private void FinishScan()
        {
            // Replaces the scanner's thread in workingThread with this one, so closing the form
            // aborts the object and override reading.
            ThreadStart scanDelegate = new ThreadStart(getDevicesObjects);
            workingThread = new Thread(scanDelegate);
            workingThread.Start();
        }

        private void AddBACnetDevice(BACnetDevice device)
        {
            TreeNode tn = null;

            // Network roots carry their number in Tag as a boxed ushort; the unboxing cast throws
            // for any other Tag type, so every root must be tagged that way.
            foreach (TreeNode tnn in treeView.Nodes)
            {
                if ((ushort)tnn.Tag == device.Net)
                {
                    tn = tnn;
                    break;
                }
            }
            // A device on a network not yet shown gets a new root labelled with its number, in
            // italic bold.
            if (tn == null)
            {
                tn = new TreeNode("Net: " + device.Net);
                tn.NodeFont = new Font("Microsoft Sans Serif", 8, FontStyle.Italic | FontStyle.Bold);
                tn.Tag = device.Net;
                treeView.Nodes.Add(tn);
            }

            // MAC bytes are written in decimal and joined by colons, so bytes 10, 0, 0, 5 give
            // "10:0:0:5"; the trailing colon is cut, and an empty MAC stays empty.
            string MAC = "";
            for (int i = 0; i < device.MAC.Length; i++)
            {
                MAC += device.MAC[i].ToString() + ":";
            }
            if (MAC.Length > 0)
            {
                MAC = MAC.Substring(0, MAC.Length - 1);
            }
            string info = device.Name +
                                " INST:" + device.ID +
                                " MAC:" + MAC +
                                " SOFT:" + device.Software + 
                                " " + device.Description +
                                " (" + device.Model + ")";

            // A device already under this root, matched with ==, only gets its text refreshed, so
            // a device reported twice is neither shown twice nor queued twice for the worker.
            TreeNode deviceNode = null;
            foreach (TreeNode tnd in tn.Nodes)
            {
                if ((BACnetDevice)tnd.Tag == device)
                {
                    deviceNode = tnd;
                    break;
                }
            }
            if (deviceNode != null)
            {
                deviceNode.Text = info;
            }
            else
            {
                // Only new nodes join newFindedDevices, the list getDevicesObjects works through.
                newFindedDevices.Add(device);
                deviceNode = new TreeNode(info);
                deviceNode.Tag = device;
                tn.Nodes.Add(deviceNode);
                tn.Expand();
            }

        }
        private void AddObject(BACnetObject obj, BACnetDevice dev)
        {
            // The device node is found by walking from its network root; if either level is
            // missing the object is dropped without a message.
            TreeNode oldDNode = null;
            foreach (TreeNode tn in treeView.Nodes)
            {
                if ((ushort)tn.Tag == dev.Net)
                {
                    oldDNode = tn;
                    break;
                }
            }
            if (oldDNode == null)
            {
                return;
            }
            
            TreeNode oldTN = null;
            foreach (TreeNode tn in oldDNode.Nodes)
            {
                if ((BACnetDevice)tn.Tag == dev)
                {
                    oldTN = tn;
                    break;
                }
            }
            if (oldTN == null)
            {
                return;
            }
            
            // Shows name, the type name looked up by numeric type in
            // BACnet.Name.BACNET_OBJECT_TYPE, instance and description; the object goes in Tag,
            // where AddVar and the add handler read it.
            TreeNode objNode = new TreeNode(obj.Name + 
                " T:" + BACnet.Name.BACNET_OBJECT_TYPE[(int)obj.Type] +
                " I:" + obj.Instance + 
                " " + obj.Description);
            objNode.NodeFont = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            objNode.Tag = obj;
            oldTN.Nodes.Add(objNode);
        }
        private void AddVar(Override iv, BACnetDevice dev)
        {
            // Priority 0 and 255 are the first-byte values the read loops treat as an empty slot,
            // so such overrides get no node.
            if (iv.Priority == 0 || iv.Priority == 255)
            {
                return;
            }
            
            // The label names the remote source: the device found in DevicesList by instance, then
            // its object matched on type and instance. A missing object reads NOT EXIST and a
            // missing device UNKNOWN DEVICE, each with the raw numbers.
            string info = "Overriden from:\n\r";
            BACnetDevice rD = null;
            for (int i = 0; i < BACnetDevice.DevicesList.Count; i++)
            {
                if (((BACnetDevice)BACnetDevice.DevicesList[i]).ID == iv.Remote_Device_Instance)
                {
                    rD = (BACnetDevice)BACnetDevice.DevicesList[i];
                    break;
                }
            }
            if (rD != null)
            {
                info += rD.Name + " INST:" + rD.ID +
                        " SOFT:" + rD.Software +
                        " " + rD.Description + "\n\r  OBJ:";

                BACnetObject ro = null;
                for (int i = 0; i < rD.ObjectsList.Count; i++)
                {
                    if (((BACnetObject)rD.ObjectsList[i]).Type == iv.Remote_Object_Type &&
                        ((BACnetObject)rD.ObjectsList[i]).Instance == iv.Remote_Object_Instance)
                    {
                        ro = (BACnetObject)rD.ObjectsList[i];
                        break;
                    }
                }
                if (ro != null)
                {
                    info += ro.Name +
                        " T:" + BACnet.Name.BACNET_OBJECT_TYPE[(int)ro.Type] +
                        " I:" + ro.Instance +
                        " " + ro.Description;
                }
                else
                {
                    info += "NOT EXIST " + 
                        BACnet.Name.BACNET_OBJECT_TYPE[(int)iv.Remote_Object_Type] +
                        "-" + iv.Remote_Object_Instance.ToString();
                }
            }
            else
            {
                info += "UNKNOWN DEVICE I:" + iv.Remote_Device_Instance +
                            "." + BACnet.Name.BACNET_OBJECT_TYPE[(int)iv.Remote_Object_Type] +
                            "-" + iv.Remote_Object_Instance.ToString();
            }
            
            // Finds the target device under its network root; the outer break stops at the first
            // root with that number even when the device is not under it.
            TreeNode DNode = null;
            foreach (TreeNode tn in treeView.Nodes)
            {
                if ((ushort)tn.Tag == dev.Net)
                {
                    foreach (TreeNode tnd in tn.Nodes)
                    {
                        if ((BACnetDevice)tnd.Tag == dev)
                        {
                            DNode = tnd;
                            break;
                        }
                    }
                    break;
                }
            }

            // The override hangs under the local object node matched on Local_Object_Type and
            // Local_Object_Instance; without that device or object node it gets no node, though it
            // stays in the device's list.
            if (DNode != null)
            {
                TreeNode objNode = null;
                foreach (TreeNode tno in DNode.Nodes)
                {
                    BACnetObject bo = (BACnetObject)tno.Tag;
                    if (bo.Type == iv.Local_Object_Type && bo.Instance == iv.Local_Object_Instance)
                    {
                        objNode = tno;
                        break;
                    }
                }
                if (objNode != null)
                {
                    TreeNode ivNode = new TreeNode(info);
                    ivNode.NodeFont = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
                
                    // Bit 0x80 marks a disabled override: object black, override dark gray.
                    // Enabled levels 1 to 16 color both blue, so 0x88 is shown disabled and 0x08
                    // blue; levels 17 to 127 keep the default colors.
                    if ((iv.Priority & 0x80) == 0x80)
                    {
                        objNode.ForeColor = System.Drawing.Color.Black;
                        ivNode.ForeColor = System.Drawing.Color.DarkGray;
                    }
                    else if (iv.Priority >= 1 && iv.Priority <= 16)
                    {
                        objNode.ForeColor = System.Drawing.Color.Blue;
                        ivNode.ForeColor = System.Drawing.Color.Blue;
                    }

                    ivNode.Tag = iv;
                    objNode.Nodes.Add(ivNode);
                }
            }
        }
        private void ReplaceVar(TreeNode tn, Override iv)
        {
            // Rebuilds the same label as AddVar for an edited override and stores it in Tag again;
            // node colors are left as they were.
            string info = "Overriden from:\n\r";
            BACnetDevice rD = null;
            for (int i = 0; i < BACnetDevice.DevicesList.Count; i++)
            {
                if (((BACnetDevice)BACnetDevice.DevicesList[i]).ID == iv.Remote_Device_Instance)
                {
                    rD = (BACnetDevice)BACnetDevice.DevicesList[i];
                    break;
                }
            }
            if (rD != null)
            {
                info += rD.Name + " INST:" + rD.ID +
                        " SOFT:" + rD.Software +
                        " " + rD.Description + "\n\r  OBJ:";

                BACnetObject ro = null;
                for (int i = 0; i < rD.ObjectsList.Count; i++)
                {
                    if (((BACnetObject)rD.ObjectsList[i]).Type == iv.Remote_Object_Type &&
                        ((BACnetObject)rD.ObjectsList[i]).Instance == iv.Remote_Object_Instance)
                    {
                        ro = (BACnetObject)rD.ObjectsList[i];
                        break;
                    }
                }
                if (ro != null)
                {
                    info += ro.Name +
                        " T:" + BACnet.Name.BACNET_OBJECT_TYPE[(int)ro.Type] +
                        " I:" + ro.Instance +
                        " " + ro.Description;
                }
                else
                {
                    info += "NOT EXIST " + 
                        BACnet.Name.BACNET_OBJECT_TYPE[(int)iv.Remote_Object_Type] +
                        "-" + iv.Remote_Object_Instance.ToString(); ;
                }
            }
            else
            {
                info += "UNKNOWN DEVICE I:" + iv.Remote_Device_Instance +
                            "." + BACnet.Name.BACNET_OBJECT_TYPE[(int)iv.Remote_Object_Type] +
                            "-" + iv.Remote_Object_Instance.ToString();
            }
            
            tn.Text = info;
            tn.Tag = iv;            
        }
        private void UpdateStatus(string text, bool scanEnable)
        {
            // Reached through Invoke when the worker ends, clearing the status text and enabling
            // SCAN NETWORK again.
            toolStripStatusLabel.Text = text;
            toolStripDropDownButtonScan.Enabled = scanEnable;
        }

        private void getDeviceObjects(BACnetDevice dev)
        {
            // Sized for a segmented object-list reply; the same buffer carries every request and
            // reply in this method.
            byte[] buffer = new byte[131072];

            bool start = false;
            int tryes = 0;

            while (start == false && tryes < 3)
            {
                // When Segmentation_Supported is 0 or 1 the usable reply size is APDU length times
                // segment count. With 480 and 4: APDUSize 1920, maxLLArraySize 1908/5 = 381,
                // segSize 468/7 = 66, maxArraySize 1908/14 = 136, so maxSegSize 66. Other values
                // keep APDUSize 480, giving maxLLArraySize 93.
                uint APDUSize = dev.data.Max_APDU_Length_Accepted;

                if (dev.data.Segmentation_Supported == 0 || dev.data.Segmentation_Supported == 1)
                {
                    APDUSize = (uint)dev.data.Max_APDU_Length_Accepted * (uint)dev.data.Max_Segments_Accepted;
                }

                ushort maxLLArraySize = (ushort)((APDUSize - 12) / 5);
                ushort segSize = (ushort)((dev.data.Max_APDU_Length_Accepted - 12) / 7);
                ushort maxArraySize = (ushort)((APDUSize - 12) / 14);
                ushort maxSegSize = Math.Min(segSize, maxArraySize);

                dev.Objects_Processed = 0;

                // This keeps sending while slices remain or the last request has not decoded, as
                // long as attempts remain. Objects_Processed is reset on each
                // outer attempt, so a retry starts slicing from the first object again.
                while ((dev.Objects_Processed < dev.Objects_Count || start == false) && tryes < 3)
                {
                    uint sliceStart = dev.Objects_Processed;
                    int PDULength;
                    // A list no longer than maxLLArraySize is read in one request; a longer one in
                    // slices of maxSegSize entries with a one-based start. With 381, 66 and 500
                    // objects, slices start at 1, 67 and so on up to 463, the last holding 500 -
                    // 462 = 38.
                    if (maxLLArraySize < dev.Objects_Count)
                    {
                        uint _TMP = maxSegSize;

                        if (dev.Objects_Processed + maxSegSize >= dev.Objects_Count)
                        {
                            _TMP = dev.Objects_Count - dev.Objects_Processed;
                        }
                        PDULength = dev.EncodeReadObjectsList(ref buffer, dev.Objects_Processed + 1, _TMP);
                        dev.Objects_Processed += _TMP;
                    }
                    else
                    {
                        PDULength = dev.EncodeReadObjectsList(ref buffer);
                        dev.Objects_Processed = dev.Objects_Count;
                    }

                    start = false;
                    // Each slice gets BACnetTimeout milliseconds from its send to produce a
                    // decoded reply.
                    Connection.BACnetSendPDU(dev.IP, buffer, PDULength);
                    int startTime = Environment.TickCount + Communication.Configuration.Current.BACnetTimeout;
                    do
                    {
                        string IP = null;
                        do
                        {
                            // Negative lengths from the segmented receive are read again at once,
                            // without checking the deadline.
                            PDULength = BACnetTSM.BACnetReceiveSegmentedPDU(ref buffer, ref IP);
                        } while (PDULength < 0);
                        if (PDULength > 0)
                        {
                            BACnetDevice retDevice = null;
                            BACnetObject retObject = null;
                            // Replies are tied to this device by their invoke ID, so replies to
                            // other requests are read and dropped.
                            BACnetInvoke.GetObjectByInvoke(buffer, out retDevice, out retObject);
                            if (dev == retDevice)
                            {
                                // start is cleared before each slice and set by the decode, so
                                // each slice waits for its own reply or the timeout.
                                start = retDevice.DecodeReadObjectsList(buffer);
                            }
                        }
                    } while (start == false && startTime > Environment.TickCount);

                    // A failed slice rolls Objects_Processed back to its start so the same slice
                    // is sent again; a success resets tryes, so only three failures in a row end
                    // the read.
                    if (start == false)
                    {
                        tryes++;
                        dev.Objects_Processed = sliceStart;
                    }
                    else
                    {
                        tryes = 0;
                    }
                }
            }

            // Without a decoded object list no properties are read and no object nodes are added;
            // getDeviceIntegrations still runs for the device.
            if (start == false)
            {
                return;
            }            

            // Each listed object gets up to three read-all-properties requests. It is added to the
            // tree, through Invoke, only when a reply matches both device and object and decodes,
            // so an object failing three times gets no node.
            foreach (BACnetObject bobj in dev.ObjectsList)
            {
                start = false;
                tryes = 0;
                while (start == false && tryes < 3)
                {
                    int PDULength = dev.EncodeReadObjectAllProperties(ref buffer, bobj);
                    Connection.BACnetSendPDU(dev.IP, buffer, PDULength);
                    int startTime = Environment.TickCount + Communication.Configuration.Current.BACnetTimeout;
                    do
                    {
                        string IP = null;
                        PDULength = Connection.BACnetReceivePDU(ref buffer, ref IP);
                        if (PDULength > 0)
                        {
                            BACnetDevice retDevice = null;
                            BACnetObject retObject = null;
                            BACnetInvoke.GetObjectByInvoke(buffer, out retDevice, out retObject);
                            if (dev == retDevice && bobj == retObject && dev.DecodeReadObjectAllProperties(buffer, bobj))
                            {
                                Invoke(DAddObject, new object[] { bobj, dev });
                                start = true;
                            }
                        }
                    } while (start == false && startTime > Environment.TickCount);
                    if (start == false)
                    {
                        tryes++;
                    }
                }
            }
        }
        private void getDeviceIntegrations(BACnetDevice dev)
        {
            // Points the connection at the device's BACnet address before the raw exchanges below.
            Connection.SetBACnetAddress(new BACNET_ADDRESS(dev.MAC, dev.Net), dev.IP);
            
            byte[] rBuffer = new byte[2048];
            byte[] buffer = new byte[2048];
            int PDULength;
            int tries = 0;
            // index is the first slot asked for; iid is passed to both Send and Receive and
            // changes every exchange. Both are bytes and wrap after 255.
            byte index = 0;
            byte iid = 0;
            do
            {
                // The request is three bytes: 0x00, the read command and the starting slot.
                buffer[0] = 0x00;
                buffer[1] = 0x4B; //ReadOverride command
                buffer[2] = index;
                try
                {
                    // A thrown send or receive is counted like a reply shorter than three bytes,
                    // that is a failed try.
                    Connection.Send(buffer, 3, iid);
                    PDULength = Connection.Receive(ref rBuffer, iid);
                }
                catch (Exception)
                {
                    PDULength = 0;
                }
                iid++;
                if (PDULength < 3)
                {
                    tries++;
                }
                else
                {
                    tries = 0;
                }

                // After a failure with tries left, continue goes to while(true), so the same index
                // is asked again under a new iid.
                if (tries > 0 && tries < 3)
                {
                    continue;
                }

                if (rBuffer[1] > 128) //bad response
                {
                    break;
                }
                // Reply bytes: 1 status, 2 number of slots reported, entries from 3. A first byte
                // of 0 or 255 is an empty slot taking one byte; any other opens a 14-byte record.
                // Count 3 with 0, a record, 255 gives one override at slot index+1, offset ending
                // at 3+1+14+1 = 19.
                if (tries == 0 && rBuffer[2] > 0) //new overrides is obtained
                {
                    int offset = 0x03;
                    int received = Math.Min(PDULength, rBuffer.Length);

                    for (int i = 0; i < rBuffer[2] && offset < received; i++)
                    {
                        if (rBuffer[offset] != 0 && rBuffer[offset] != 255) //exist integration on remote obj
                        {
                            // A record cut off by the end of the reply stops parsing this reply.
                            if (offset + 14 > received)
                            {
                                break;
                            }
                            // The slot is index plus the entry's position; each record joins the
                            // device's list and the override table.
                            Override ni = new Override(dev, (byte)(index + i), rBuffer, offset);
                            offset += 14;
                            dev.OverrideList.Add(ni);
                            ni.Add2Table();
                        }
                        else
                        {
                            offset += 1;
                        }
                    }
                }

                // The next request starts after the reported slots; a count of 0 ends the read, as
                // do three failed tries in a row.
                index += rBuffer[2];

                if (tries >= 3 || rBuffer[2] == 0)
                {
                    break;
                }
            } while (true);

            // Every override in the device's list is then shown through Invoke on the UI thread.
            foreach (Override o in dev.OverrideList)
            {
                Invoke(DAddVar, new object[] { o, dev });
            }
        }

        private void getDevicesObjects()
        {
            try
            {
                // All object lists and properties are read before any override slots, because
                // AddVar needs the object nodes and the remote devices' object lists to place and
                // label overrides.
                foreach (BACnetDevice dev in newFindedDevices)
                {
                    getDeviceObjects(dev);
                }

                foreach (BACnetDevice dev in newFindedDevices)
                {
                    getDeviceIntegrations(dev);
                }
            }
            catch (Exception)
            {

            }
            // Any exception ends the pass for all remaining devices and is discarded. An abort
            // from form closing is caught too, but the runtime raises it again at the end of the
            // catch, so the status reset and close below do not run then.
            this.Invoke(DUpdateStatus, new object[] { "", true });
            // Closes the port the scan click opened.
            Connection.Close();
        }

        private void treeView_MouseDown(object sender, MouseEventArgs e)
        {
            // Right-click selects the node under the pointer, or clears the selection on empty
            // space, so the context menu and its handlers act on that node.
            if (e.Button == MouseButtons.Right)
            {
                treeView.SelectedNode = treeView.GetNodeAt(e.Location);
            }
        }
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            TreeNode currentNode = treeView.SelectedNode;
            // Depth is counted through Parent: none selected offers only Add Network, and a
            // network root offers only Add Device from MC project.
            if (currentNode == null || currentNode.Parent == null) //null or root
            {
                enableToolStripMenuItem.Visible = false;
                disableToolStripMenuItem.Visible = false;
                addToolStripMenuItem.Visible = false;
                modifyToolStripMenuItem.Visible = false;
                removeToolStripMenuItem.Visible = false;
                removeAllToolStripMenuItem.Visible = false;
                setDeviceInstanceToolStripMenuItem.Visible = false;
                removeDeviceToolStripMenuItem.Visible = false;

                if (currentNode == null)
                {
                    addNetworkToolStripMenuItem.Visible = true;
                    addDeviceFromMCProjectToolStripMenuItem.Visible = false;
                }
                else
                {
                    addNetworkToolStripMenuItem.Visible = false;
                    addDeviceFromMCProjectToolStripMenuItem.Visible = true;
                }                                
            }
            else
            {
                addNetworkToolStripMenuItem.Visible = false;
                addDeviceFromMCProjectToolStripMenuItem.Visible = false;

                // A node whose grandparent is missing is a device under a network root; it offers
                // Remove All Overrides, Set Device Instance and Remove Device.
                if (currentNode.Parent.Parent == null) //net node
                {
                    enableToolStripMenuItem.Visible = false;
                    disableToolStripMenuItem.Visible = false;
                    addToolStripMenuItem.Visible = false;
                    modifyToolStripMenuItem.Visible = false;
                    removeToolStripMenuItem.Visible = false;
                    removeAllToolStripMenuItem.Visible = true;
                    setDeviceInstanceToolStripMenuItem.Visible = true;
                    removeDeviceToolStripMenuItem.Visible = true;
                }
                else
                {
                    // Depth three is an object node; Add Override is offered only while it has no
                    // override child.
                    if (currentNode.Parent.Parent.Parent == null) //device node
                    {
                        enableToolStripMenuItem.Visible = false;
                        disableToolStripMenuItem.Visible = false;
                        modifyToolStripMenuItem.Visible = false;
                        removeToolStripMenuItem.Visible = false;
                        removeAllToolStripMenuItem.Visible = false;
                        setDeviceInstanceToolStripMenuItem.Visible = false;
                        removeDeviceToolStripMenuItem.Visible = false;

                        if (currentNode.Nodes.Count == 0)
                        {
                            addToolStripMenuItem.Visible = true;
                        }
                        else
                        {
                            addToolStripMenuItem.Visible = false;
                        }
                    }
                    else
                    {
                        // Anything deeper is an override node; bit 0x80 of its priority picks the
                        // item, so 0x88 offers Enable and 0x08 offers Disable.
                        Override ovr = (Override)currentNode.Tag;

                        enableToolStripMenuItem.Visible = (ovr.Priority & 0x80) == 0x80 ? true : false;
                        disableToolStripMenuItem.Visible = (ovr.Priority & 0x80) == 0x80 ? false : true;
                        addToolStripMenuItem.Visible = false;
                        modifyToolStripMenuItem.Visible = true;
                        removeToolStripMenuItem.Visible = true;
                        removeAllToolStripMenuItem.Visible = false;
                        setDeviceInstanceToolStripMenuItem.Visible = false;
                        removeDeviceToolStripMenuItem.Visible = false;
                    }
                }
            }

        }

        private void addToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode currentNode = treeView.SelectedNode;

            // Acts only on an object node at depth three; its parent's Tag is the device.
            if (currentNode == null || currentNode.Parent == null || currentNode.Parent.Parent == null || currentNode.Parent.Parent.Parent != null)
            {
                return;
            }
            BACnetDevice dev = (BACnetDevice)currentNode.Parent.Tag;

            IntVarEditForm ivForm = new IntVarEditForm(dev);
            if (ivForm.ShowDialog(this) == DialogResult.OK)
            {
                uint value = 0;
                uint refresh = 0;
                ushort period = 0;
                byte priority = 0, generalPriority = 0;

                // The dialog returns value, period, refresh and both priority bytes through the
                // ref parameters.
                ivForm.GetSelected(ref value, ref period, ref refresh, ref generalPriority, ref priority);

                byte index = 0;

                // Passes repeat until no override uses index, giving the lowest unused index.
                bool found = true;
                // With slots 0, 1 and 3 in use, the first pass steps index from 0 to 2 and the
                // second finds no match, so the new override takes slot 2.
                while (found)
                {
                    found = false;
                    foreach (Override io in dev.OverrideList)
                    {
                        if (io.Index == index)
                        {
                            index++;
                            found = true;
                        }
                    }
                }

                // Builds a 14-byte record for the same Override constructor the read loops use:
                // byte 0 general priority, 1-4 local object id, 5-8 value, 9-12 refresh and
                // period, 13 priority, each word low byte first.
                byte[] oBuffer = new byte[14];
                oBuffer[0] = (byte)generalPriority;

                BACnetObject bo = (BACnetObject)currentNode.Tag;
                // Type fills the top 10 bits above a 22-bit instance: type 2, instance 5 gives
                // 0x00800005, stored as 05 00 80 00.
                uint _TMP = (uint)(bo.Instance | ((uint)bo.Type << 22));

                oBuffer[1] = (byte)(_TMP & 0x000000ff);
                oBuffer[2] = (byte)((_TMP & 0x0000ff00) >> 8);
                oBuffer[3] = (byte)((_TMP & 0x00ff0000) >> 16);
                oBuffer[4] = (byte)((_TMP & 0xff000000) >> 24);

                oBuffer[5] = (byte)(value & 0x000000ff);
                oBuffer[6] = (byte)((value & 0x0000ff00) >> 8);
                oBuffer[7] = (byte)((value & 0x00ff0000) >> 16);
                oBuffer[8] = (byte)((value & 0xff000000) >> 24);


                // Same packing: refresh in the low 22 bits, period in the top 10.
                _TMP = (uint)(refresh | ((uint)period << 22));

                oBuffer[9] = (byte)(_TMP & 0x000000ff);
                oBuffer[10] = (byte)((_TMP & 0x0000ff00) >> 8);
                oBuffer[11] = (byte)((_TMP & 0x00ff0000) >> 16);
                oBuffer[12] = (byte)((_TMP & 0xff000000) >> 24);
                oBuffer[13] = (byte)priority;


                // The override exists only in memory and in the table until SETUP NETWORK writes
                // it to the device.
                Override nOver = new Override(dev, index, oBuffer, 0x00);
                dev.OverrideList.Add(nOver);
                nOver.Add2Table();

                // Called directly because this handler already runs on the UI thread.
                AddVar(nOver, dev);
            }
        }
        private void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode currentNode = treeView.SelectedNode;

            // Override handlers act only on depth-four nodes; the device is the grandparent's Tag.
            if (currentNode == null || currentNode.Parent == null || currentNode.Parent.Parent == null ||
                currentNode.Parent.Parent.Parent == null || currentNode.Parent.Parent.Parent.Parent != null)
            {
                return;
            }

            Override iv = (Override)currentNode.Tag;
            BACnetDevice dev = (BACnetDevice)currentNode.Parent.Parent.Tag;

            // Once gone from list and table, the next SETUP NETWORK clears the slot on the device,
            // by a per-slot delete or, if the list is now empty, by the reset request.
            dev.OverrideList.Remove(iv);
            Override.OverrideTable.RemoveOverrideRow(iv.data);
            // The object node turns black again since it no longer carries an override.
            currentNode.Parent.ForeColor = System.Drawing.Color.Black;
            currentNode.Remove();
        }
        private void modifyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode currentNode = treeView.SelectedNode;

            // The tree's double-click also lands here, so double-clicking a node at any other
            // depth does nothing.
            if (currentNode == null || currentNode.Parent == null || currentNode.Parent.Parent == null ||
                currentNode.Parent.Parent.Parent == null || currentNode.Parent.Parent.Parent.Parent != null)
            {
                return;
            }
            Override ovr = (Override)currentNode.Tag;
            BACnetDevice dev = (BACnetDevice)currentNode.Parent.Parent.Tag;

            IntVarEditForm ivf = new IntVarEditForm(ovr, dev);
            if (ivf.ShowDialog(this) == DialogResult.OK)
            {
                uint value = 0, refresh = 0;
                ushort period = 0;
                byte priority = 0, generalPriority = 0;

                ivf.GetSelected(ref value, ref period, ref refresh, ref generalPriority, ref priority);

                // The same Override object is changed, so it keeps its place in the device's list
                // before its node text is rebuilt.
                ovr.ReplaceOverride(value, period, refresh, generalPriority, priority);

                ReplaceVar(currentNode, ovr);
            }
        }
        private void disableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode currentNode = treeView.SelectedNode;

            if (currentNode == null || currentNode.Parent == null || currentNode.Parent.Parent == null ||
                currentNode.Parent.Parent.Parent == null || currentNode.Parent.Parent.Parent.Parent != null)
            {
                return;
            }
            Override iv = (Override)currentNode.Tag;
            BACnetDevice dev = (BACnetDevice)currentNode.Parent.Parent.Tag;

            // Setting bit 0x80 disables without losing the level: 8 becomes 0x88, 136. Only the
            // local copy changes; setup later sends this byte as it is.
            iv.Priority |= 0x80;

            currentNode.ForeColor = System.Drawing.Color.DarkGray;
            currentNode.Parent.ForeColor = System.Drawing.Color.Black;
        }
        private void enableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode currentNode = treeView.SelectedNode;

            if (currentNode == null || currentNode.Parent == null || currentNode.Parent.Parent == null ||
                currentNode.Parent.Parent.Parent == null || currentNode.Parent.Parent.Parent.Parent != null)
            {
                return;
            }
            Override iv = (Override)currentNode.Tag;
            BACnetDevice dev = (BACnetDevice)currentNode.Parent.Parent.Tag;

            // Clearing bit 0x80 restores the level, 0x88 back to 8.
            iv.Priority &= 0x7F;

            currentNode.ForeColor = System.Drawing.Color.Blue;
            currentNode.Parent.ForeColor = System.Drawing.Color.Black;
        }
        private void removeAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode currentNode = treeView.SelectedNode;

            // Acts on a device node: override nodes under each object are cleared, then the
            // device's overrides leave table and list, while device and objects stay.
            if (currentNode == null || currentNode.Parent == null || currentNode.Parent.Parent != null)
            {
                return;
            }
            BACnetDevice dev = (BACnetDevice)currentNode.Tag;

            foreach (TreeNode tn in currentNode.Nodes)
            {
                tn.Nodes.Clear();
                tn.ForeColor = System.Drawing.Color.Black;
            }

            // Rows are removed while walking the list, which is cleared only afterwards, so the
            // foreach over OverrideList is not disturbed.
            foreach (Override io in dev.OverrideList)
            {
                Override.OverrideTable.RemoveOverrideRow(io.data);
            }
            dev.OverrideList.Clear();
        }
        private void setDeviceInstanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode currentNode = treeView.SelectedNode;
            // Only a device node qualifies. The new instance is written to the device first; the
            // model and tree change only after a positive reply.
            if (currentNode != null && currentNode.Parent != null && currentNode.Parent.Parent == null)
            {
                BACnetDevice dev = (BACnetDevice)currentNode.Tag;
                DeviceInstanceForm DIForm = new DeviceInstanceForm(dev.ID);

                if (DIForm.ShowDialog(this) == DialogResult.OK)
                {
                    bool success = false;
                    bool port_opened = false;
                    try
                    {
                        // A throwing open counts as a failed open.
                        port_opened = Connection.ComOpen(false);
                    }
                    catch (Exception)
                    {

                    }
                    if (!port_opened)
                    {
                        MessageBox.Show(this, "Can't open communication port", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        byte[] buffer = new byte[1500];
                        int tmp = 0;
                        // Encodes a write of the object identifier property carrying the instance
                        // chosen in the dialog.
                        tmp = dev.EncodeWriteDeviceProperties(ref buffer, BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_IDENTIFIER, DIForm.DevInstance, 0);

                        Connection.BACnetSendPDU(dev.IP, buffer, tmp);
                        // Replies are polled until the BACnetTimeout timer elapses; the break
                        // below leaves at the first WRITE_DEVICE_ACK for this device, whatever its
                        // outcome.
                        Timer t = new Timer(Communication.Configuration.Current.BACnetTimeout);
                        do
                        {
                            string retIP = null;

                            tmp = Connection.BACnetReceivePDU(ref buffer, ref retIP);

                            if (tmp > 0)
                            {
                                BACnetDevice retDevice = null;
                                BACnetObject retObject = null;

                                if (BACnetInvoke.GetObjectByInvoke(buffer, out retDevice, out retObject) == BACNET_COMMUNICATE.WRITE_DEVICE_ACK)
                                {
                                    if (dev == retDevice)
                                    {
                                        BACNET_PDU_TYPE pduType = 0;
                                        ushort ErClass = 0;
                                        ushort ErCode = 0;
                                        // DecodeSimpleACK returns true only for a reply it cannot
                                        // read; else pduType picks the message, and a SIMPLE_ACK
                                        // counts as success.
                                        if (!dev.DecodeSimpleACK(buffer, out pduType, out ErClass, out ErCode) && pduType == BACNET_PDU_TYPE.SIMPLE_ACK)
                                        {
                                            success = true;
                                        }
                                        else
                                        {
                                            // Error, abort and reject are shown by indexing the
                                            // BACnet.Name tables; abort and reject take their
                                            // reason from ErClass.
                                            switch (pduType)
                                            {
                                                case BACNET_PDU_TYPE.ERROR:
                                                    MessageBox.Show(this, "Error class: " + BACnet.Name.BACNET_ERROR_CLASS[ErClass] + "\r\n" + "Error code: " + BACnet.Name.BACNET_ERROR_CODE[ErCode], "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    break;
                                                case BACNET_PDU_TYPE.ABORT:
                                                    MessageBox.Show(this, "Abort reason: " + BACnet.Name.BACNET_ABORT_REASON[ErClass], "Abort", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    break;
                                                case BACNET_PDU_TYPE.REJECT:
                                                    MessageBox.Show(this, "Reject reason: " + BACnet.Name.BACNET_REJECT_REASON[ErClass], "Reject", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    break;
                                                case BACNET_PDU_TYPE.SIMPLE_ACK:
                                                    success = true;
                                                    break;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }

                        } while (!t.IsElapsed);

                        Connection.Close();
                    }

                    // On failure or no reply nothing changes locally; on success the instance is
                    // stored and the node text rebuilt as in AddBACnetDevice.
                    if (success)
                    {
                        string MAC = "";
                        for (int i = 0; i < dev.MAC.Length; i++)
                        {
                            MAC += dev.MAC[i].ToString() + ":";
                        }
                        if (MAC.Length > 0)
                        {
                            MAC = MAC.Substring(0, MAC.Length - 1);
                        }
                        dev.ID = DIForm.DevInstance;
                        currentNode.Text = dev.Name +
                                            " INST:" + dev.ID.ToString() +
                                            " MAC:" + MAC +
                                            " SOFT:" + dev.Software +
                                            " " + dev.Description +
                                            " (" + dev.Model + ")";
                    }
                }
            }
        }

        private void removeDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode currentNode = treeView.SelectedNode;

            if (currentNode.Parent == null || currentNode.Parent.Parent != null)
            {
                return;
            }

            BACnetDevice dev = (BACnetDevice)currentNode.Tag;

            // Once out of DevicesList the device is skipped by SETUP NETWORK, and AddVar labels
            // overrides pointing at it as UNKNOWN DEVICE.
            BACnetDevice.DevicesList.Remove(dev);
            BACnetDevice.DeviceTable.RemoveDeviceRow(dev.data);

            currentNode.Remove();
        }

        private void IntegratorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Aborts whichever background thread was stored last, then closes the connection to
            // release the port.
            if (workingThread != null && workingThread.IsAlive)
            {
                workingThread.Abort();
            }
            Connection.Close();
        }

        private void toolStripDropDownButtonScan_Click(object sender, EventArgs e)
        {
            bool port_open = false;
            try
            {
                // The port stays open through the scan; getDevicesObjects closes it when the
                // worker finishes.
                port_open = Connection.ComOpen(false);
            }
            catch (Exception)
            {

            }
            if (!port_open)
            {
                MessageBox.Show(this, "Can't open communication port", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // The button stays disabled until UpdateStatus enables it at the end of the
                // worker; a fresh newFindedDevices means only devices new to the tree get read.
                toolStripDropDownButtonScan.Enabled = false;
                newFindedDevices = new ArrayList();
                toolStripStatusLabel.Text = "Scanning in progress";
                // The scanner gets the form and both public delegates; the thread it returns is
                // kept so closing can abort it.
                workingThread = BACnetScanner.BACnetScanDevices(this, DAddBACnetDevice, DFinishScan);
            }
        }
        private void setupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Runs the settings program next to the executable and blocks the UI until it
                // exits, then reloads Communication.cnf; a bad file closes the form as in the
                // constructor.
                System.Diagnostics.Process p = System.Diagnostics.Process.Start(Application.StartupPath + "\\CommunicationSettings.exe");
                p.WaitForExit();
                try
                {
                    Communication.Configuration.readConfiguration(Application.StartupPath + "\\Communication.cnf");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Dispose(true);
                    return;
                }
                bool port_open = false;
                try
                {
                    // The port is closed and opened again; a failed reopen only shows a message.
                    Connection.Close();
                    port_open = Connection.ComOpen(false);
                }
                catch (Exception)
                {

                }
                if (!port_open)
                {
                    MessageBox.Show(this, "Can't open communication port", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void whoIsRangeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Edits the Who-Is low and high limits; on OK they go into the current configuration
            // and are saved to Macrointegrator.cnf at once.
            WhoIsRangeForm wirf = new WhoIsRangeForm(Configuration.Current.LowLimit, Configuration.Current.HighLimit);
            if (wirf.ShowDialog(this) == DialogResult.OK)
            {
                Configuration.Current.LowLimit = wirf.LowLimit;
                Configuration.Current.HighLimit = wirf.HighLimit;
                wirf.Dispose();
                Configuration.writeConfiguration(Application.StartupPath + "\\Macrointegrator.cnf");
            }
        }

        private void saveNetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With no project path yet, Save falls through to Save As.
            if (netProject.Length == 0)
            {
                saveNetAsToolStripMenuItem_Click(sender, e);
                return;
            }

            try
            {
                // Writes every table registered in bds as one XML file.
                bds.WriteXml(netProject);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void saveNetAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Net Files (*.xml)|*.xml";
            sfd.InitialDirectory = Environment.CurrentDirectory;

            if (sfd.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    // The path is stored before writing, so it stays the project path even if the
                    // write fails.
                    netProject = sfd.FileName;
                    bds.WriteXml(netProject);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            sfd.Dispose();
        }
        private void loadNetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Net Files (*.xml)|*.xml";
            ofd.InitialDirectory = Environment.CurrentDirectory;

            if (ofd.ShowDialog(this) == DialogResult.OK)
            {
                // A new dataset replaces the old one before reading, and the shared lists are
                // emptied so the file's contents replace what was shown.
                bds = new BACnetDataSet();
                try
                {
                    netProject = ofd.FileName;

                    BACnetDevice.Clear();
                    Override.Clear();
                    newFindedDevices = new ArrayList();

                    // ReadXml fills the typed tables of the new dataset; each class's static table
                    // is then pointed at them so later edits and saves use the loaded rows.
                    bds.ReadXml(netProject);

                    BACnetDevice.DeviceTable = bds.Device;
                    BACnetObject.ObjectTable = bds.Object;
                    BACnetAI.AITable = bds.AI;
                    BACnetAO.AOTable = bds.AO;
                    BACnetBI.BITable = bds.BI;
                    BACnetBO.BOTable = bds.BO;
                    BACnetBSV.BSVTable = bds.BSV;
                    BACnetBV.BVTable = bds.BV;
                    BACnetDV.DVTable = bds.DV;
                    BACnetIV.IVTable = bds.IV;
                    BACnetMSV.MSVTable = bds.MSV;
                    BACnetProgram.PROGTable = bds.Program;
                    BACnetTV.TVTable = bds.TV;
                    Override.OverrideTable = bds.Override;

                    // NetCreate runs after every static table is rebound; the tree is then rebuilt
                    // from DevicesList and each device's ObjectsList and OverrideList.
                    BACnetDevice.NetCreate();
                    treeView.Nodes.Clear();

                    // Devices go through AddBACnetDevice, so they all join the fresh
                    // newFindedDevices; objects and overrides are added directly as this runs on
                    // the UI thread.
                    foreach (BACnetDevice di in BACnetDevice.DevicesList)
                    {
                        AddBACnetDevice(di);

                        foreach (BACnetObject io in di.ObjectsList)
                        {
                            AddObject(io, di);
                        }

                        foreach (Override iv in di.OverrideList)
                        {
                            AddVar(iv, di);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure shows a message and leaves tree and tables as far as they got.
                    MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            ofd.Dispose();
        }

        private void newNetworkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Clears the tree and shared lists; netProject is kept, so Save afterwards writes to
            // the last project file.
            treeView.Nodes.Clear();
            BACnetDevice.Clear();
            Override.Clear();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Dispose(true);
        }

        private void toolStripDropDownButtonSetup_Click(object sender, EventArgs e)
        {
            // Pushes the in-memory overrides to each device in DevicesList, logging each step in a
            // LogInfo window.
            bool port_open = false;
            try
            {
                port_open = Connection.ComOpen(false);
            }
            catch (Exception)
            {

            }
            if (!port_open)
            {
                MessageBox.Show(this, "Can't open communication port", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            LogInfo li = new LogInfo();
            li.Show(this);
            byte[] rBuffer = new byte[2048];
            byte[] buffer = new byte[2048];
            int PDULength;
            // tries is reset before each exchange below, so every exchange gets its own three
            // attempts.
            int tries = 0;
            byte iid = 0;

            foreach (BACnetDevice dev in BACnetDevice.DevicesList)
            {

                // A device with no overrides gets one reset request: 0x00, the write command and
                // slot 0xFF. A reply counts only if exactly 3 bytes long with status at most 128;
                // three bad tries log ERROR.
                if (dev.OverrideList.Count == 0)
                {
                    li.AddText("Clear overrides from device ID:" + dev.ID + ": ");
                    Connection.SetBACnetAddress(new BACNET_ADDRESS(dev.MAC, dev.Net), dev.IP);

                    rBuffer = new byte[2048];
                    tries = 0;

                    do
                    {

                        // This branch builds the request in rBuffer, which Receive then fills with
                        // the reply.
                        rBuffer[0] = 0x00;
                        rBuffer[1] = 0x4C; //WriteOverride command
                        rBuffer[2] = 0xFF; //index overrides or reset
                        try
                        {
                            Connection.Send(rBuffer, 3, iid);
                            PDULength = Connection.Receive(ref rBuffer, iid);
                        }
                        catch (Exception)
                        {
                            PDULength = 0;
                        }
                        iid++;

                        if (PDULength != 3 || rBuffer[1] > 128) //bad response
                        {
                            tries++;
                        }
                        else
                        {
                            tries = 0;
                        }
                    } while (tries > 0 && tries < 3);
                    if (tries >= 3)
                    {
                        li.AddText("ERROR\r\n");
                    }
                    else
                    {
                        li.AddText("OK\r\n");
                    }
                }
                else
                {
                    // Otherwise the device's current slots are read with the same loop as
                    // getDeviceIntegrations, collected in currentOver instead of the device's
                    // list.
                    Connection.SetBACnetAddress(new BACNET_ADDRESS(dev.MAC, dev.Net), dev.IP);
                    byte index = 0;
                    ArrayList currentOver = new ArrayList();
                    tries = 0;

                    do
                    {
                        buffer[0] = 0x00;
                        buffer[1] = 0x4B; //ReadOverride command
                        buffer[2] = index;
                        try
                        {
                            Connection.Send(buffer, 3, iid);
                            PDULength = Connection.Receive(ref rBuffer, iid);
                        }
                        catch (Exception)
                        {
                            PDULength = 0;
                        }
                        iid++;
                        if (PDULength < 3)
                        {
                            tries++;
                        }
                        else
                        {
                            tries = 0;
                        }

                        if (tries > 0 && tries < 3)
                        {
                            continue;
                        }

                        if (rBuffer[1] > 128) //bad response
                        {
                            break;
                        }
                        if (tries == 0 && rBuffer[2] > 0) //new overrides is obtained
                        {
                            int offset = 0x03;
                            int received = Math.Min(PDULength, rBuffer.Length);

                            for (int i = 0; i < rBuffer[2] && offset < received; i++)
                            {
                                if (rBuffer[offset] != 0 && rBuffer[offset] != 255) //exist integration on remote obj
                                {
                                    if (offset + 14 > received)
                                    {
                                        break;
                                    }
                                    Override ni = new Override(dev, (byte)(index + i), rBuffer, offset);
                                    offset += 14;
                                    currentOver.Add(ni);
                                }
                                else
                                {
                                    offset += 1;
                                }
                            }
                        }

                        index += rBuffer[2];

                        if (tries >= 3 || rBuffer[2] == 0)
                        {
                            break;
                        }
                    } while (true);

                    // If the read fails the device is skipped: nothing is deleted or written on
                    // it.
                    if (tries >= 3)
                    {
                        li.AddText("Read overrides from device ID:" + dev.ID + ": ERROR\r\n");
                        continue;
                    }

                    // Slots on the device whose index has no local override are collected for
                    // deletion; slots with a local override are overwritten below.
                    ArrayList deleteOver = new ArrayList();
                    foreach (Override li1 in currentOver)
                    {
                        bool eq = false;

                        foreach (Override li2 in dev.OverrideList)
                        {
                            if (li2.Index == li1.Index)
                            {
                                eq = true;
                                break;
                            }
                        }

                        if (!eq)
                        {
                            deleteOver.Add(li1);
                        }
                    }

                    foreach (Override o in deleteOver)
                    {
                        Connection.SetBACnetAddress(new BACNET_ADDRESS(dev.MAC, dev.Net), dev.IP);
                        tries = 0;

                        // Delete request: 0x00, the write command, the slot and 0xFF, four bytes
                        // in all.
                        do
                        {
                            buffer[0] = 0x00;
                            buffer[1] = 0x4C; //WriteOverride command
                            buffer[2] = o.Index; //index
                            buffer[3] = 0xFF; //NULL
                            try
                            {
                                Connection.Send(buffer, 4, iid);
                                PDULength = Connection.Receive(ref rBuffer, iid);
                            }
                            catch (Exception)
                            {
                                PDULength = 0;
                            }
                            iid++;
                            
                            if (PDULength != 3 || rBuffer[1] > 128) //bad response
                            {
                                tries++;
                            }
                            else
                            {
                                tries = 0;
                            }
                        } while (tries > 0 && tries < 3);
                        if (tries >= 3)
                        {
                            li.AddText("Remove override " + o.Index + " from device ID:" + dev.ID + ": ERROR\r\n");
                        }
                    }

                    // Each local override goes to its own slot as a 17-byte request: header, slot,
                    // priority byte with its 0x80 disable bit, local object id, remote device
                    // instance, remote object id, each low byte first, then Refresh_Time.
                    foreach (Override o in dev.OverrideList)
                    {
                        Connection.SetBACnetAddress(new BACNET_ADDRESS(dev.MAC, dev.Net), dev.IP);

                        byte[] oBuffer = new byte[2048];
                        tries = 0;

                        do
                        {
                            oBuffer[0] = 0x00;
                            oBuffer[1] = 0x4C; //WriteOverride command
                            oBuffer[2] = o.Index; //index

                            oBuffer[3] = o.Priority;

                            // Same packing as in the add handler: type in the top 10 bits,
                            // instance in the low 22.
                            uint _TMP = (uint)(o.Local_Object_Instance | ((uint)o.Local_Object_Type << 22));

                            oBuffer[4] = (byte)(_TMP & 0x000000ff);
                            oBuffer[5] = (byte)((_TMP & 0x0000ff00) >> 8);
                            oBuffer[6] = (byte)((_TMP & 0x00ff0000) >> 16);
                            oBuffer[7] = (byte)((_TMP & 0xff000000) >> 24);


                            oBuffer[8] = (byte)(o.Remote_Device_Instance & 0x000000ff);
                            oBuffer[9] = (byte)((o.Remote_Device_Instance & 0x0000ff00) >> 8);
                            oBuffer[10] = (byte)((o.Remote_Device_Instance & 0x00ff0000) >> 16);
                            oBuffer[11] = (byte)((o.Remote_Device_Instance & 0xff000000) >> 24);


                            _TMP = (uint)(o.Remote_Object_Instance | ((uint)o.Remote_Object_Type << 22));

                            oBuffer[12] = (byte)(_TMP & 0x000000ff);
                            oBuffer[13] = (byte)((_TMP & 0x0000ff00) >> 8);
                            oBuffer[14] = (byte)((_TMP & 0x00ff0000) >> 16);
                            oBuffer[15] = (byte)((_TMP & 0xff000000) >> 24);

                            oBuffer[16] = o.Refresh_Time;
                            try
                            {
                                Connection.Send(oBuffer, 17, iid);
                                // The reply lands in oBuffer itself, over the request, which is
                                // rebuilt from its first byte on a retry.
                                PDULength = Connection.Receive(ref oBuffer, iid);
                            }
                            catch (Exception)
                            {
                                PDULength = 0;
                            }
                            iid++;

                            if (PDULength != 3 || oBuffer[1] > 128) //bad response
                            {
                                tries++;
                            }
                            else
                            {
                                tries = 0;
                            }
                        } while (tries > 0 && tries < 3);
                        if (tries >= 3)
                        {
                            li.AddText("Setup override " + o.Index + " on device ID:" + dev.ID + ": ERROR\r\n");
                        }
                    }

                    // Single failures above are logged on their own lines; this line follows them
                    // for the device in any case.
                    li.AddText("Setup overrides on device ID:" + dev.ID + ": OK\r\n");
                }
            }
            // Closes the port opened at the top once all devices are done.
            Connection.Close();
            li.AddText("FINISHED!\r\n");
        }

        private void addNetworkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NetworkForm netF = new NetworkForm();
            // A new network root is refused when its number is already shown; otherwise it is
            // tagged with the number as a ushort, as the unboxing casts on roots require.
            if (netF.ShowDialog() == DialogResult.OK)
            {
                TreeNode newNode = null;

                foreach (TreeNode tnn in treeView.Nodes)
                {
                    if ((ushort)tnn.Tag == netF.NetNumber)
                    {
                        newNode = tnn;
                        break;
                    }
                }

                if (newNode != null)
                {
                    MessageBox.Show(this, "Can't add new network. Specifed network number exist", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                newNode = new TreeNode("Net: " + netF.NetNumber);
                newNode.NodeFont = new Font("Microsoft Sans Serif", 8, FontStyle.Italic | FontStyle.Bold);
                newNode.Tag = (ushort)netF.NetNumber;
                treeView.Nodes.Add(newNode);
            }
            netF.Dispose();
        }

        private void addDeviceFromMCProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "MC Files (*.mcf)|*.mcf";
            ofd.InitialDirectory = Environment.CurrentDirectory;

            if (ofd.ShowDialog(this) == DialogResult.OK)
            {
                // Opens the chosen .mcf file for reading; an open failure is not caught here.
                System.IO.Stream DataFile = System.IO.File.OpenRead(ofd.FileName);
            }
            ofd.Dispose();
        }

    }
}
