/*
 * Builds HMI and BACnet data for a project with two analog variables and checks what gets saved.
 * One test adds two menu entries and two main pages through the HMI editor's handlers. It then
 * saves and reopens the project and checks the menu, the export text and the pages. The other test
 * fills the BACnet objects grid, writes its files and compares the binary file byte for byte with
 * a layout built by record. ToolForms reaches private fields and handlers, and export reaches the
 * internal Export2 class by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using PrivoMex;
using PrivoMex.XML;

namespace Tests
{
    /// <summary>
    /// PrivoMex's HMI menu, main pages and BACnet objects, made as the editors' handlers make
    /// them, on a project with two analog variables in a temporary folder.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class PrivoMexHmiTests
    {
        string dir;
        MainForm form;

        [SetUp]
        public void SetUp()
        {
            // The trailing "/" matters because file names are appended to dir directly, as in dir
            // + "Plant.pmx".
            dir = Path.Combine(Path.GetTempPath(), "privomexhmi" + Path.GetRandomFileName()) + "/";
            form = PrivoMexTests.newProject("Plant", dir);
            TreeNode n = PrivoMexTests.block(form, "Analog Variable");
            // The same node is placed twice, giving the two registers AR0 and AR1.
            form.PlaceBlock(n, new Point(300, 100));
            form.PlaceBlock(n, new Point(300, 250));
        }

        [TearDown]
        public void TearDown()
        {
            form.Dispose();
            Directory.Delete(dir, true);
        }

        CtrlEditorForm openHmiEditor()
        {
            // The click stores the editor in the form's ctrlEditor field, which is read after it.
            ToolForms.Call(form, "menuItemCtrlEditor_Click", form, EventArgs.Empty);
            return ToolForms.Field<CtrlEditorForm>(form, "ctrlEditor");
        }

        [Test]
        public void MenuAndMainPageAreSavedWithTheProjectAndReopened()
        {
            CtrlEditorForm ed = openHmiEditor();
            TreeView menu = ToolForms.Field<TreeView>(ed, "treeViewMenu");
            TreeNode root = menu.Nodes[0];
            string[] names = { "Temperature", "Setpoint" };
            for (int i = 0; i < 2; i++)
            {
                menu.SelectedNode = root;
                ToolForms.Call(ed, "menuItemAdd_Click", ed, EventArgs.Empty);
                ToolForms.Field<TextBox>(ed, "textBoxName1").Text = names[i];
                ToolForms.Field<ComboBox>(ed, "comboBoxType").SelectedItem = "Variable";
                // Register index i + 1 links Temperature to AR0 and Setpoint to AR1, as the
                // reopened menu shows.
                ToolForms.Field<ComboBox>(ed, "comboBoxRegister").SelectedIndex = i + 1;
            }
            ToolForms.Call(ed, "mainPagesEditorToolStripMenuItem_Click", ed, EventArgs.Empty);
            MainPagesEditorForm mp = ToolForms.Field<MainPagesEditorForm>(ed, "mpef");
            ToolForms.Field<ComboBox>(mp, "comboBoxSize").SelectedItem = "480x272";
            HMI_MainPages hmi = ToolForms.Field<HMI_MainPages>(mp, "hmi");
            // two pages: a text on the first, a variable on the second
            foreach (string kind in new string[] { "Text", "Variable" })
            {
                ToolForms.Call(hmi, "buttonAddPage_Click", hmi, EventArgs.Empty);
                // DragEventArgs carries screen coordinates, so page points are converted; the
                // variable's page position (20, 60) is checked after reopening.
                Point p = hmi.CurrentPage.PointToScreen(new Point(20, kind == "Text" ? 20 : 60));
                mp.MainPage_DragDrop(hmi.CurrentPage, new DragEventArgs(new DataObject(kind), 0, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.Copy));
            }
            Assert.IsTrue(ed.Modified);
            // Store, as its check box sets it, on a variable that has no calendar rank
            ((Variable)MainForm.project.GetRegisters()[0]).Store = true;

            // Saving clears Modified; opening disposes the editor, so a new one is opened to read
            // the reloaded menu.
            form.SaveProject(dir + "Plant.pmx");
            Assert.IsFalse(ed.Modified);
            form.OpenProject(dir + "Plant.pmx");

            Assert.IsTrue(ed.IsDisposed);
            Assert.IsTrue(((Variable)MainForm.project.GetRegisters()[0]).Store);
            ed = openHmiEditor();
            root = ToolForms.Field<TreeView>(ed, "treeViewMenu").Nodes[0];
            Assert.AreEqual(new string[] { "Temperature (AR0)", "Setpoint (AR1)" }, new string[] { root.Nodes[0].Text, root.Nodes[1].Text });
            CtrlConf conf = new CtrlConf();
            conf.ReadXml(dir + "CtrlConf.xml");
            StringAssert.Contains("Setpoint (AR1)  (Fixed ", export("ExportHMI", conf, 0, form.GetRegistersList()));
            ToolForms.Call(ed, "mainPagesEditorToolStripMenuItem_Click", ed, EventArgs.Empty);
            hmi = ToolForms.Field<HMI_MainPages>(ToolForms.Field<Form>(ed, "mpef"), "hmi");
            Assert.AreEqual(2, hmi.PagesCount);
            // The text dropped on the first page comes back as a StaticGroup holding a StaticText.
            ArrayList items = hmi.CurrentPage.Items;
            Assert.AreEqual(1, items.Count);
            Assert.IsInstanceOf<StaticGroup>(items[0]);
            Assert.IsInstanceOf<StaticText>(((StaticGroup)items[0]).StaticElements[0]);
            hmi.CurrentPageIndex = 1;
            items = hmi.CurrentPage.Items;
            Assert.AreEqual(1, items.Count);
            Assert.IsInstanceOf<VariableG>(items[0]);
            Assert.AreEqual(new Point(20, 60), new Point(((Item)items[0]).X, ((Item)items[0]).Y));
        }

        [Test]
        public void BACnetObjectsAreWrittenToTheFileAndTheDeviceTable()
        {
            ArrayList regs = form.GetRegistersList();
            // AR1 is added before AR0, so grid row 1 is AR0, the row made a multi-state value with
            // states.
            BACnetObjectsForm f = new BACnetObjectsForm(dir, regs);
            f.AddObject((Variable)regs[1]);
            f.AddObject((Variable)regs[0]);
            DataGridView grid = ToolForms.Field<DataGridView>(f, "grid");
            grid.Rows[1].Cells[1].Value = "multi-state-value";
            grid.Rows[1].Cells[9].Value = "1=Off, 2=On";
            f.WriteFiles();
            f.Dispose();

            BACnetConf conf = new BACnetConf();
            conf.ReadXml(dir + "BACnetConf.xml");
            Assert.AreEqual(2, conf.Variable.Count);
            // count, one pointer per object (from its own end), then the records by address:
            // AR0 as a multi-state value with its states, AR1 as an analog value with its unit
            List<byte> ar0 = record(19, 0, 0, "AR0", ((Variable)regs[0]).Description);
            ar0.AddRange(new byte[] { 2, 1, 0, 0, 0, 3, (byte)'O', (byte)'f', (byte)'f', 2, 0, 0, 0, 2, (byte)'O', (byte)'n' });
            List<byte> ar1 = record(2, 1, 0, "AR1", ((Variable)regs[1]).Description);
            ar1.AddRange(new byte[] { 95, 0 });
            List<byte> expected = new List<byte> { 2, 0, 2, 0, (byte)ar0.Count, 0 };
            expected.AddRange(ar0);
            expected.AddRange(ar1);
            Assert.AreEqual(expected.ToArray(), File.ReadAllBytes(dir + "bacnetconf.bin"));

            // The export lists each object's type, address and name, tab separated, with its
            // states or unit.
            string text = export("ExportBACnet", conf, new CtrlConf(), (byte)0);
            StringAssert.Contains("multi-state-value\t0\tAR0\t", text);
            StringAssert.Contains("States: Off,On", text);
            StringAssert.Contains("analog-value\t1\tAR1\t", text);
            StringAssert.Contains("SI unit: no-units", text);
        }

        // Export2 is internal to the program
        static string export(string method, params object[] args)
        {
            // Invoke with a null target needs the named method to be public and static in Export2.
            return (string)typeof(MainForm).Assembly.GetType("PrivoMex.Export2").GetMethod(method).Invoke(null, args);
        }

        static List<byte> record(int type, int address, int flags, string name, string descr)
        {
            // Type, a zero byte, address, a zero byte and flags, then name and description, each
            // after a one-byte length; name "AR0" adds 3, 'A', 'R', '0'.
            List<byte> r = new List<byte> { (byte)type, 0, (byte)address, 0, (byte)flags, (byte)name.Length };
            r.AddRange(System.Text.Encoding.ASCII.GetBytes(name));
            r.Add((byte)descr.Length);
            r.AddRange(System.Text.Encoding.ASCII.GetBytes(descr));
            return r;
        }
    }
}
