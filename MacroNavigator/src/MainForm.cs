/*
 * Builds the explorer window and, when it loads, hands CommThread one delegate per tree, status
 * and task-list update, so the thread drives what the tree shows. Net nodes hold device nodes,
 * which hold object nodes; the nodes table maps each device and object to its node so a repeated
 * report renames a node instead of adding one. Selecting a node tells CommThread which net or
 * device to focus on, and the menus turn the selection into scan, upload and service jobs for
 * CommThread.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using BACnet;

namespace MacroNavigator
{
    /// <summary>
    /// The BACnet network explorer: nets, their devices and the objects of the focused device in
    /// a tree, kept up to date by CommThread through the delegates below; the status line and the
    /// list of jobs waiting in CommThread; and the jobs CommThread takes from its form.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Callback signatures for CommThread.StartCommThread; each is bound to one private method
        /// of this form in MainForm_Load.
        /// </summary>
        public delegate void TAddDevice(BACnetDevice dev);
        public delegate void TObject(BACnetObject obj);
        public delegate void TShowMessageBox(string title, string text, MessageBoxButtons buttons, MessageBoxIcon icon);
        public delegate void TUpdateStatus(string text, int percent);
        public delegate void TAddToTasksList(string text, object key);
        public delegate void TRemoveFromTasksList(object key);

        readonly string file;
        /// <summary>The tree node of each device and object.</summary>
        readonly Hashtable nodes = new Hashtable();
        TreeView treeView;
        ListView listViewTasks;
        ToolStripStatusLabel labelStatus;
        ToolStripProgressBar progressBar;
        /// <summary>
        /// Sent with the communication-control and reinitialize services.
        /// </summary>
        TextBox textBoxPassword;

        public MainForm(string file)
        {
            this.file = file;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Text = "MacroNavigator";
            this.ShowIcon = false;
            this.ClientSize = new System.Drawing.Size(720, 480);
            treeView = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
            treeView.AfterSelect += new TreeViewEventHandler(treeView_AfterSelect);
            treeView.DoubleClick += new EventHandler(treeView_DoubleClick);
            listViewTasks = new ListView { Dock = DockStyle.Right, Width = 260, View = View.Details };
            listViewTasks.Columns.Add("Tasks", 250);

            StatusStrip status = new StatusStrip();
            labelStatus = new ToolStripStatusLabel { Spring = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
            progressBar = new ToolStripProgressBar();
            status.Items.AddRange(new ToolStripItem[] { labelStatus, progressBar });

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem network = new ToolStripMenuItem("Network");
            network.DropDownItems.Add("Scan", null, new EventHandler(menuScan_Click));
            network.DropDownItems.Add("Restart communication", null, new EventHandler(menuRestart_Click));
            network.DropDownItems.Add("Exit", null, new EventHandler(menuExit_Click));
            ToolStripMenuItem device = new ToolStripMenuItem("Device");
            device.DropDownItems.Add("Write program", null, new EventHandler(menuWriteProgram_Click));
            device.DropDownItems.Add(new ToolStripSeparator());
            device.DropDownItems.Add("Enable communication", null, new EventHandler(menuService_Click)).Tag = BACNET_SERVICES_SUPPORTED.DEVICE_COMMUNICATION_CONTROL;
            device.DropDownItems.Add("Disable communication", null, new EventHandler(menuService_Click)).Tag = BACNET_SERVICES_SUPPORTED.DEVICE_COMMUNICATION_CONTROL;
            device.DropDownItems.Add("Reinitialize: cold start", null, new EventHandler(menuService_Click)).Tag = BACNET_SERVICES_SUPPORTED.DEVICE_REINITIALIZE;
            device.DropDownItems.Add("Reinitialize: warm start", null, new EventHandler(menuService_Click)).Tag = BACNET_SERVICES_SUPPORTED.DEVICE_REINITIALIZE;
            device.DropDownItems.Add("Synchronize time", null, new EventHandler(menuService_Click)).Tag = BACNET_SERVICES_SUPPORTED.TIME_SYNCHRONIZATION;
            device.DropDownItems.Add("Create object of the selected type", null, new EventHandler(menuService_Click)).Tag = BACNET_SERVICES_SUPPORTED.CREATE_OBJECT;
            device.DropDownItems.Add("Delete selected object", null, new EventHandler(menuService_Click)).Tag = BACNET_SERVICES_SUPPORTED.DELETE_OBJECT;
            menu.Items.AddRange(new ToolStripItem[] { network, device });
            FlowLayoutPanel password = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 28 };
            textBoxPassword = new TextBox { Width = 120, UseSystemPasswordChar = true };
            password.Controls.AddRange(new Control[] { new Label { Text = "Device password", AutoSize = true, Margin = new Padding(3, 6, 3, 0) }, textBoxPassword });

            this.Controls.Add(treeView);
            this.Controls.Add(listViewTasks);
            this.Controls.Add(password);
            this.Controls.Add(menu);
            this.Controls.Add(status);
            this.MainMenuStrip = menu;
            this.Load += new EventHandler(MainForm_Load);
            this.FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                // On failure readConfiguration has already reset Current to defaults, and the
                // thread below is started with them after the message.
                Communication.Configuration.readConfiguration(file);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // StartCommThread returning false means the BACnet port could not be opened.
            if (!CommThread.StartCommThread(this, new TAddDevice(AddDevice), new TObject(AddObject), new TObject(RemoveObject),
                new TShowMessageBox(ShowMessageBox), new TUpdateStatus(UpdateStatus), new TAddToTasksList(AddToTasksList),
                new TRemoveFromTasksList(RemoveFromTasksList)))
                MessageBox.Show(this, "The BACnet port cannot be opened. Set BACnet in the communication settings.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            CommThread.Kill();
        }

        ///////////////////////////////////////////////////////////////////////////
        // Called by CommThread

        /// <summary>Adds the device under the node of its net, or shows its name again.</summary>
        private void AddDevice(BACnetDevice dev)
        {
            // Net nodes are found by key, e.g. Net 5 gives key "net5" and text "Net 5"; the first
            // device of a net creates its node.
            string key = "net" + dev.Net;
            TreeNode net = treeView.Nodes[key];
            if (net == null)
            {
                net = treeView.Nodes.Add(key, "Net " + dev.Net);
                // The net node's Tag is the net number itself, which treeView_AfterSelect tells
                // apart from device and object tags by its type.
                net.Tag = dev.Net;
            }
            // A device already in nodes keeps its node and only gets its text refreshed below.
            TreeNode node = (TreeNode)nodes[dev];
            if (node == null)
            {
                node = net.Nodes.Add("");
                node.Tag = dev;
                nodes[dev] = node;
                net.Expand();
            }
            // Set for new and known nodes alike, so a later name reported for the same device
            // shows up.
            node.Text = dev.Name + " [" + dev.ID + "]";
        }

        /// <summary>Adds the object under its device, or shows its name and present value again.</summary>
        private void AddObject(BACnetObject obj)
        {
            // An object whose device has no node yet is ignored.
            TreeNode dev = (TreeNode)nodes[obj.ParentDevice];
            if (dev == null)
                return;
            TreeNode node = (TreeNode)nodes[obj];
            if (node == null)
            {
                node = dev.Nodes.Add("");
                node.Tag = obj;
                nodes[obj] = node;
                dev.Expand();
            }
            // Type name, instance and name, followed by " = " and the present value only when the
            // object's row has that column.
            string text = BACnet.Name.BACNET_OBJECT_TYPE[obj.Type] + " " + obj.Instance + ": " + obj.Name;
            DataRow row = obj.Row;
            if (row != null && row.Table.Columns.Contains("Present_Value"))
                text += " = " + row["Present_Value"];
            node.Text = text;
        }

        private void RemoveObject(BACnetObject obj)
        {
            TreeNode node = (TreeNode)nodes[obj];
            if (node != null)
                node.Remove();
            nodes.Remove(obj);
        }

        private void ShowMessageBox(string title, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            MessageBox.Show(this, text, title, buttons, icon);
        }

        private void UpdateStatus(string text, int percent)
        {
            labelStatus.Text = text;
            // The scan's share of its wait can pass 100 while devices keep answering.
            progressBar.Value = Math.Max(0, Math.Min(100, percent));
        }

        private void AddToTasksList(string text, object key)
        {
            listViewTasks.Items.Add(text).Tag = key;
        }

        /// <summary>Removes the task of this key (the same reference that added it; null for the program upload).</summary>
        private void RemoveFromTasksList(object key)
        {
            // The == on object compares references, so only the very key object that was added
            // matches; only the first match is removed.
            foreach (ListViewItem item in listViewTasks.Items)
                if (item.Tag == key)
                {
                    item.Remove();
                    return;
                }
        }

        ///////////////////////////////////////////////////////////////////////////
        // User

        /// <summary>The device of the selected node, or of the selected object.</summary>
        private BACnetDevice SelectedDevice()
        {
            if (treeView.SelectedNode == null)
                return null;
            // An object node yields its parent device, so device menus also work with an object
            // selected.
            if (treeView.SelectedNode.Tag is BACnetObject)
                return ((BACnetObject)treeView.SelectedNode.Tag).ParentDevice;
            return treeView.SelectedNode.Tag as BACnetDevice;
        }

        /// <summary>A net shows its devices refreshed, a device (or one of its objects) its objects.</summary>
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Only net nodes carry a ushort Tag; every other node passes its device, or its
            // object's device.
            if (e.Node.Tag is ushort)
                CommThread.FocusOnNet((ushort)e.Node.Tag);
            else
                CommThread.FocusOnDevice(SelectedDevice());
        }

        /// <summary>Opens the properties of a binary input, refreshed by CommThread while open.</summary>
        private void treeView_DoubleClick(object sender, EventArgs e)
        {
            BACnetBI bi = treeView.SelectedNode == null ? null : treeView.SelectedNode.Tag as BACnetBI;
            // Only binary inputs open a window, and one already registered with CommThread does
            // not get a second.
            if (bi == null || CommThread.IsRegisteredObject(bi))
                return;
            BIpropertiesForm form = new BIpropertiesForm(bi);
            CommThread.RegisterObject(false, bi, form, form.DRefresh);
            form.Show(this);
        }

        private void menuScan_Click(object sender, EventArgs e)
        {
            // Only raises a flag; the scan itself runs when CommThread picks it up.
            CommThread.ScanRequest = true;
        }

        private void menuRestart_Click(object sender, EventArgs e)
        {
            if (!CommThread.RestartThread())
                MessageBox.Show(this, "The BACnet port cannot be opened.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void menuExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>Uploads devices\FSG\project.bin, net.bin and source.txt to the program object of the selected device.</summary>
        private void menuWriteProgram_Click(object sender, EventArgs e)
        {
            // Uses the first BACnetProgram in the device's object list; nothing happens when no
            // device is selected or it has none.
            BACnetDevice dev = SelectedDevice();
            if (dev != null)
                foreach (BACnetObject obj in dev.ObjectsList)
                    if (obj is BACnetProgram)
                    {
                        CommThread.WriteProgram((BACnetProgram)obj);
                        return;
                    }
        }

        private void menuService_Click(object sender, EventArgs e)
        {
            BACnetDevice dev = SelectedDevice();
            BACnetObject obj = treeView.SelectedNode == null ? null : treeView.SelectedNode.Tag as BACnetObject;
            // The sender is the menu item whose Tag InitializeComponent set to the service; paired
            // items share a Tag and are told apart by their text.
            ToolStripItem item = (ToolStripItem)sender;
            object[] val;
            switch ((BACNET_SERVICES_SUPPORTED)item.Tag)
            {
                case BACNET_SERVICES_SUPPORTED.DEVICE_COMMUNICATION_CONTROL:
                    val = new object[] { item.Text.StartsWith("Enable"), (uint)0, textBoxPassword.Text };
                    break;
                case BACNET_SERVICES_SUPPORTED.DEVICE_REINITIALIZE:
                    // Cold start sends 0, warm start 1.
                    val = new object[] { item.Text.EndsWith("cold start") ? 0u : 1u, textBoxPassword.Text };
                    break;
                case BACNET_SERVICES_SUPPORTED.TIME_SYNCHRONIZATION:
                    val = new object[] { DateTime.Now };
                    break;
                default:
                    // Create and delete both use the selected object's type and instance; with no
                    // object selected nothing is sent.
                    if (obj == null)
                        return;
                    val = new object[] { obj.Type, obj.Instance };
                    break;
            }
            if (dev != null)
                CommThread.DeviceServiceCall(dev, (BACNET_SERVICES_SUPPORTED)item.Tag, val);
        }
    }
}
