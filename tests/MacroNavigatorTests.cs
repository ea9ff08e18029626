/*
 * Checks MacroNavigator's main window against a simulated BACnet device on loopback. SetUp writes
 * a BACnet configuration to a temporary file. It then resets Configuration.Current and the
 * BACnetDevice list so that the file is the only source of settings, and opens the window on that
 * file. Tests poll with ToolForms.Until while the background scan fills the tree with per-network
 * nodes and then the selected controller's objects. They then act through the window's handlers
 * and watch the tasks list, the object's data and CommThread's registration. TearDown closes the
 * window, the link and the file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BACnet;
using Communication;
using MacroNavigator;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// MacroNavigator's window with its CommThread against the device stand-in's BACnet side on
    /// loopback, read from a Communication.cnf as the program reads its own.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class MacroNavigatorTests
    {
        /// <summary>
        /// The simulated link listens on this port, and the written configuration gives the same
        /// BACnetPort.
        /// </summary>
        const int BACnetPort = 47793;
        DeviceSimulator.BACnetLink link;
        string file;
        MainForm form;
        TreeView tree;

        [SetUp]
        public void SetUp()
        {
            link = new DeviceSimulator.BACnetLink(new DeviceSimulator.Device("ELP11-SIM", "APP", 1, ""), "127.0.0.2", BACnetPort);
            file = Path.GetTempFileName();
            Configuration.Current = new CurrentConfiguration();
            Configuration.Current.ComMode = ComModeType.BACnet;
            Configuration.Current.localAddr = "127.0.0.1";
            Configuration.Current.BACnetPort = BACnetPort;
            Configuration.Current.BACnetTimeout = 300;
            Configuration.Current.BroadcastIPs = new string[] { "127.0.0.2" };
            // Written out and then replaced by an empty configuration, so whatever the form uses
            // must come from reading the file.
            Configuration.writeConfiguration(file);
            Configuration.Current = new CurrentConfiguration();
            // Drops devices a previous test's scan found, so the tree lists only this link's
            // devices.
            BACnetDevice.Clear();

            form = new MainForm(file);
            tree = ToolForms.Field<TreeView>(form, "treeView");
            form.Show();
        }

        [TearDown]
        public void TearDown()
        {
            form.Close();
            link.Close();
            File.Delete(file);
        }

        /// <summary>
        /// Looks only at direct children and returns the first one with exactly that text, or null.
        /// </summary>
        TreeNode Node(TreeNodeCollection nodes, string text)
        {
            foreach (TreeNode n in nodes)
                if (n.Text == text)
                    return n;
            return null;
        }

        /// <summary>The controller's node, selected once the scan has listed both devices.</summary>
        TreeNode SelectController()
        {
            // Both network nodes and both device nodes must exist before the controller is
            // selected; selecting it starts the reading of its objects.
            Assert.IsTrue(ToolForms.Until(() => Node(tree.Nodes, "Net 0") != null && Node(tree.Nodes, "Net 2") != null &&
                Node(tree.Nodes["net0"].Nodes, "ELP11-SIM [1001]") != null && Node(tree.Nodes["net2"].Nodes, "ELP11-SIM-IO [2001]") != null));
            tree.SelectedNode = Node(tree.Nodes["net0"].Nodes, "ELP11-SIM [1001]");
            return tree.SelectedNode;
        }

        [Test]
        public void ScanListsTheDevicesByNetAndTheSelectedDevicesObjects()
        {
            TreeNode controller = SelectController();
            // The controller has seven objects, and the last one to appear is "program 1"; waiting
            // for it means indexes 0 and 3 are already filled.
            Assert.IsTrue(ToolForms.Until(() => controller.Nodes.Count == 7 && controller.Nodes[6].Text == "program 1: Application"));
            Assert.AreEqual("binary-input 1: Input 1 = False", controller.Nodes[0].Text);
            Assert.AreEqual("analog-input 1: Temperature = 21.5", controller.Nodes[3].Text);
        }

        [Test]
        public void APresentValueAppliedInTheBinaryInputsPropertiesIsWrittenAndReadBack()
        {
            TreeNode controller = SelectController();
            Assert.IsTrue(ToolForms.Until(() => Node(controller.Nodes, "binary-input 1: Input 1 = False") != null));
            tree.SelectedNode = Node(controller.Nodes, "binary-input 1: Input 1 = False");
            // Each object node's Tag holds the BACnet object it shows.
            BACnetBI bi = (BACnetBI)tree.SelectedNode.Tag;
            // The double click opens a BIpropertiesForm owned by the main form and registers the
            // object with CommThread for refreshing.
            ToolForms.Call(form, "treeView_DoubleClick", null, null);
            Assert.IsTrue(CommThread.IsRegisteredObject(bi));
            BIpropertiesForm properties = (BIpropertiesForm)form.OwnedForms[0];

            // Index 1 selects the second value; Apply queues one write task, which leaves the list
            // once written, and Present_Value reads back true and the combo shows "ON".
            ToolForms.Field<ComboBox>(properties, "comboBoxPresentValue").SelectedIndex = 1;
            ToolForms.Field<Button>(properties, "buttonApply").PerformClick();
            ListView tasks = ToolForms.Field<ListView>(form, "listViewTasks");
            // Checked right after Apply, before the thread has taken the task.
            Assert.AreEqual(1, tasks.Items.Count);
            Assert.IsTrue(ToolForms.Until(() => tasks.Items.Count == 0 && bi.data.Present_Value));
            Assert.IsTrue(ToolForms.Until(() => ToolForms.Field<ComboBox>(properties, "comboBoxPresentValue").Text == "ON"));

            // Closed, the window is taken off CommThread's refresh list.
            properties.Close();
            Assert.IsTrue(ToolForms.Until(() => !CommThread.IsRegisteredObject(bi)));
        }
    }
}
