using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BACnet;
using Communication;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// BACnet Integrator's scan and setup against the stand-in's BACnet side, started in this
    /// process on 127.0.0.2.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class BACnetIntegratorTests
    {
        const int BACnetPort = 47721;
        DeviceSimulator.Device device;
        DeviceSimulator.BACnetLink link;
        BACnetIntegrator.MainForm form;

        /// <summary>
        /// SetUp and OpenForm write their configuration files here, and TearDown deletes them from
        /// the same place.
        /// </summary>
        static string StartupFile(string name)
        {
            return Path.Combine(Application.StartupPath, name);
        }

        [SetUp]
        public void SetUp()
        {
            device = new DeviceSimulator.Device("ELP11-INT", "APP", 1, "");
            link = new DeviceSimulator.BACnetLink(device, "127.0.0.2", BACnetPort);
            Configuration.Current = new CurrentConfiguration();
            Configuration.Current.ComMode = ComModeType.BACnet;
            Configuration.Current.localAddr = "127.0.0.1";
            Configuration.Current.BACnetPort = BACnetPort;
            Configuration.Current.BACnetTimeout = 500;
            Configuration.Current.ComTimeout = 500;
            Configuration.Current.BroadcastIPs = new[] { "127.0.0.2" };
            Configuration.writeConfiguration(StartupFile("Communication.cnf"));
            // Reset so Who-Is limits set by one test do not carry into the next.
            BACnetIntegrator.Configuration.Current = new BACnetIntegrator.CurrentConfiguration();
        }

        [TearDown]
        public void TearDown()
        {
            // The form puts the library's static tables into its data set; the next form needs them free.
            ToolForms.Field<System.Data.DataSet>(form, "bds").Tables.Clear();
            form.Dispose();
            Connection.Close();
            link.Close();
            File.Delete(StartupFile("Communication.cnf"));
            File.Delete(StartupFile("Macrointegrator.cnf"));
        }

        void OpenForm()
        {
            // Written here and not in SetUp, so the limits a test sets on
            // BACnetIntegrator.Configuration.Current reach Macrointegrator.cnf before the form is
            // created.
            BACnetIntegrator.Configuration.writeConfiguration(StartupFile("Macrointegrator.cnf"));
            form = new BACnetIntegrator.MainForm();
            form.Show();
        }

        void Click(string item)
        {
            // Finds the form's private menu item by field name and clicks it, which runs that
            // item's own handler.
            ToolForms.Field<ToolStripItem>(form, item).PerformClick();
        }

        TreeView Tree
        {
            get { return ToolForms.Field<TreeView>(form, "treeView"); }
        }

        /// <summary>Scans and waits until the objects and overrides of every new device are read.</summary>
        void Scan()
        {
            ToolStripItem scan = ToolForms.Field<ToolStripItem>(form, "toolStripDropDownButtonScan");
            scan.PerformClick();
            // The scan button is disabled while a scan runs, so the scan has ended once it is
            // enabled again; 30 is the limit given to ToolForms.Until.
            Assert.IsTrue(ToolForms.Until(() => scan.Enabled, 30), "the scan did not end");
        }

        /// <summary>Fills the override dialog, once it is shown, with the fields' values and accepts it.</summary>
        static void FillOverrideDialog(params string[] values)
        {
            // The timer is started before the click that opens the dialog, and every 50 ms its
            // Tick, on the UI thread, looks for a visible IntVarEditForm.
            System.Windows.Forms.Timer fill = new System.Windows.Forms.Timer { Interval = 50 };
            fill.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                    if (open is BACnetIntegrator.IntVarEditForm && open.Visible)
                    {
                        // Stopped before filling, so a later tick cannot fill a second dialog with
                        // the same values.
                        fill.Stop();
                        int i = 0;
                        // values go to the TextBoxes in the order of this control collection:
                        // values[0] to the first, values[1] to the second and so on. More
                        // TextBoxes than values throws IndexOutOfRangeException.
                        foreach (Control c in open.Controls[0].Controls)
                            if (c is TextBox)
                                c.Text = values[i++];
                        ((Button)open.AcceptButton).PerformClick();
                        return;
                    }
            };
            fill.Start();
        }

        [Test]
        public void ScanFindsTheDevicesAndTheirObjects()
        {
            OpenForm();
            Scan();
            // The BACnetDevice objects sit on the tree's second level (the Tag of
            // Nodes[0].Nodes[0] is one), and the first of them has seven child nodes.
            Assert.AreEqual(2, BACnetDevice.DevicesList.Count);
            Assert.AreEqual(2, Tree.Nodes.Count);
            Assert.AreEqual(7, Tree.Nodes[0].Nodes[0].Nodes.Count);
        }

        [Test]
        public void WhoIsRangeOfTheIntegratorsOwnSettingsLimitsTheScan()
        {
            // With instances limited to 1 to 1000, no device of the link answers, so the tree
            // stays empty.
            BACnetIntegrator.Configuration.Current.LowLimit = 1;
            BACnetIntegrator.Configuration.Current.HighLimit = 1000;
            OpenForm();
            Scan();
            Assert.AreEqual(0, Tree.Nodes.Count);
        }

        [Test]
        public void SetupWritesAnAddedOverrideThatTheNextScanReadsBack()
        {
            OpenForm();
            Scan();
            // Add Override on the controller's first object, filled in its dialog.
            Tree.SelectedNode = Tree.Nodes[0].Nodes[0].Nodes[0];
            // The values are remote device, remote object type, remote object instance, priority
            // and refresh time; the read-back asserts below check the first three.
            FillOverrideDialog("2001", "3", "4", "8", "10");
            Click("addToolStripMenuItem");
            BACnetDevice controller = (BACnetDevice)Tree.Nodes[0].Nodes[0].Tag;
            Assert.AreEqual(1, controller.OverrideList.Count);

            // Setup sends the override to the simulated device. Its first stored record holds 8
            // first, 2001 as 0xD1, 0x07 (low octet first) and 10 last.
            Click("toolStripDropDownButtonSetup");
            CollectionAssert.AreEqual(new byte[] { 8, 1, 0, 0xC0, 0, 0xD1, 7, 0, 0, 4, 0, 0xC0, 0, 10 }, device.Overrides[0]);

            // After New Network and a second scan, the override is read from the new BACnetDevice
            // in the tree, so the asserted values come from the simulated device.
            Click("newNetworkToolStripMenuItem");
            Scan();
            controller = (BACnetDevice)Tree.Nodes[0].Nodes[0].Tag;
            Override read = (Override)controller.OverrideList[0];
            Assert.AreEqual(2001u, read.Remote_Device_Instance);
            Assert.AreEqual(3, read.Remote_Object_Type);
            Assert.AreEqual(4u, read.Remote_Object_Instance);
        }

        [Test]
        public void OverridesAddedAfterARemovalTakeFreeSlots()
        {
            OpenForm();
            Scan();
            TreeNode obj = Tree.Nodes[0].Nodes[0].Nodes[0];
            // Adds at i = 0, 1 and 2 take indexes 0, 1 and 2. At i = 3 the second override node is
            // removed first, freeing index 1, so that add takes 1 and the add at i = 4 takes 3.
            // AreEquivalent then compares the indexes as a set, {0, 1, 2, 3}.
            for (int i = 0; i < 5; i++)
            {
                if (i == 3)
                {
                    Tree.SelectedNode = obj.Nodes[1];
                    Click("removeToolStripMenuItem");
                }
                Tree.SelectedNode = obj;
                FillOverrideDialog("2001", "3", i.ToString(), "8", "10");
                Click("addToolStripMenuItem");
            }
            BACnetDevice controller = (BACnetDevice)Tree.Nodes[0].Nodes[0].Tag;
            CollectionAssert.AreEquivalent(new byte[] { 0, 1, 2, 3 }, controller.OverrideList.Cast<Override>().Select(o => o.Index));
        }

        [Test]
        public void CancelledLoadNetKeepsTheScannedNetworkToSave()
        {
            OpenForm();
            Scan();
            // Arms an answer for the dialog Load Net opens that sets its result to Cancel;
            // stopping it after the click keeps it off later dialogs.
            Timer cancel = ToolForms.Answer(form, new List<string>(), DialogResult.OK, d => d.DialogResult = DialogResult.Cancel);
            Click("loadNetToolStripMenuItem");
            cancel.Stop();
            // Save Net writes bds, which still holds the scanned devices.
            Assert.AreSame(BACnetDevice.DeviceTable.DataSet, ToolForms.Field<System.Data.DataSet>(form, "bds"));
            Assert.AreEqual(2, BACnetDevice.DeviceTable.Rows.Count);
        }

        [Test]
        public void ModifyOfADisabledOverrideKeepsItDisabled()
        {
            OpenForm();
            Scan();
            Tree.SelectedNode = Tree.Nodes[0].Nodes[0].Nodes[0];
            FillOverrideDialog("2001", "3", "4", "8", "10");
            Click("addToolStripMenuItem");
            // Selects the override node itself, one level below the object it was added to.
            Tree.SelectedNode = Tree.Nodes[0].Nodes[0].Nodes[0].Nodes[0];
            Click("disableToolStripMenuItem");
            FillOverrideDialog("2001", "3", "5", "6", "10");
            Click("modifyToolStripMenuItem");
            Click("toolStripDropDownButtonSetup");
            // The first octet is the new priority 6 with bit 0x80 set (0x86), which marks the
            // override as still disabled, and octet 9 holds the new remote object instance 5.
            Assert.AreEqual(0x86, device.Overrides[0][0]);
            Assert.AreEqual(5, device.Overrides[0][9]);
        }
    }
}
