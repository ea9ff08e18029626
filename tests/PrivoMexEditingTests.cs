/*
 * Edits a new PrivoMex project through the main form's private handlers. ToolForms.Call invokes
 * the canvas mouse handlers with built MouseEventArgs and the menu click handlers, so selection
 * and wiring run as in the program. So do moving, copy and paste, undo and redo, macro conversion
 * and library storing. Helpers turn diagram points into canvas points, pick pins by index from a
 * block's input or output list, and place blocks with PlaceBlock. The outcome is read from
 * MainForm.project's Objects, ConnectionsList and selection lists. SetUp makes the project in a
 * random temporary folder, and TearDown disposes the form, deletes the folder and switches
 * CollisionDetection off again.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using PrivoMex;
using PrivoMex.XML;

namespace Tests
{
    /// <summary>
    /// Editing the diagram of a new project as a user does: blocks dragged from the blocks tree,
    /// pins wired and objects selected with the mouse handlers of the canvas, and the Edit and
    /// Commands menu items clicked.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class PrivoMexEditingTests
    {
        string dir;
        MainForm form;
        Project project;

        [SetUp]
        public void SetUp()
        {
            dir = Path.Combine(Path.GetTempPath(), "privomex" + Path.GetRandomFileName());
            form = PrivoMexTests.newProject("Plant", dir + "\\");
            project = MainForm.project;
        }

        [TearDown]
        public void TearDown()
        {
            // CollisionDetection is a static setting; resetting it here stops a test that failed
            // with it on from affecting the tests after it.
            PrivoMex.Configuration.CollisionDetection = false;
            form.Dispose();
            Directory.Delete(dir, true);
        }

        void click(string handler)
        {
            ToolForms.Call(form, handler, form, EventArgs.Empty);
        }

        // the mouse on the canvas at a point of the diagram (zoom 100 %, expanded pins at the left)
        void mouse(string handler, Point p, int clicks = 1)
        {
            // Adds the expanded pins' width to x because that column sits left of the diagram;
            // with a width of w, diagram point (100, 100) becomes (100 + w, 100) on the canvas.
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, clicks, p.X + PrivoMex.Configuration.SizeOfExpandedPin.X, p.Y, 0);
            ToolForms.Call(form, handler, form, e);
        }

        void drag(Point from, Point to)
        {
            // A press, a move to the midpoint, a move to the end and a release, so the handlers
            // see an intermediate move as in a real drag.
            mouse("panelMain_MouseDown", from);
            mouse("panelMain_MouseMove", new Point((from.X + to.X) / 2, (from.Y + to.Y) / 2));
            mouse("panelMain_MouseMove", to);
            mouse("panelMain_MouseUp", to);
        }

        static Point centre(IOPin p)
        {
            // Midpoint of the pin's rectangle; a rectangle at (90, 110) sized 10 by 6 gives (95,
            // 113).
            Rectangle r = p.ClientRectangle;
            return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        static IOPin pin(PrivoMex.Object o, bool input, int i)
        {
            // Pins are taken by position in the object's untyped input or output list, so an index
            // past its count throws.
            return (IOPin)(input ? o.I_list : o.O_list)[i];
        }

        Basic place(string name, int x, int y)
        {
            // The named node is found in the blocks tree, and PlaceBlock returns the object it
            // created.
            return (Basic)form.PlaceBlock(PrivoMexTests.block(form, name), new Point(x, y));
        }

        int count(string name)
        {
            // Counts by Name, so pasted copies count alongside the originals.
            int c = 0;
            foreach (PrivoMex.Object o in project.Objects)
                if (o.Name == name)
                    c++;
            return c;
        }

        // the project's analog input 1 wired to ADD, ADD to a second ADD, that one to GT and
        // GT to the digital output 1, wired from the end
        Basic[] chain()
        {
            // After the four drags the chain holds four links, which the macro test counts inside
            // the macro.
            Basic add1 = place("ADD", 100, 100), add2 = place("ADD", 300, 100), gt = place("GT", 500, 100);
            drag(centre(pin(gt, false, 0)), centre(pin(project, false, 0)));
            drag(centre(pin(project, true, 4)), centre(pin(add1, true, 0)));
            drag(centre(pin(add2, false, 0)), centre(pin(gt, true, 0)));
            drag(centre(pin(add1, false, 0)), centre(pin(add2, true, 0)));
            return new Basic[] { add1, add2, gt };
        }

        [Test]
        public void DraggingFromAnOutputToAnInputConnectsThem()
        {
            Basic add = place("ADD", 100, 100), gt = place("GT", 400, 100);

            drag(centre(pin(add, false, 0)), centre(pin(gt, true, 0)));

            Assert.AreEqual(1, project.ConnectionsList.Count);
            Link l = (Link)project.ConnectionsList[0];
            Assert.AreSame(pin(add, false, 0), l.from);
            Assert.AreSame(pin(gt, true, 0), l.to);
            Assert.AreNotEqual("", l.to.Name);
            Assert.AreEqual(l.from.Name, l.to.Name);
        }

        [Test]
        public void ConnectionsTheRulesRefuseAreNotMade()
        {
            Basic[] b = chain();
            // Each refused drag below must leave this count unchanged.
            int links = project.ConnectionsList.Count;
            Macro m;

            // GT's digital output to an analog input, two inputs, a second wire into an input
            drag(centre(pin(b[2], false, 0)), centre(pin(b[1], true, 1)));
            // Drags from ADD1's input 1 to ADD2's input 1.
            drag(centre(pin(b[0], true, 1)), centre(pin(b[1], true, 1)));
            drag(centre(pin(project, true, 5)), centre(pin(b[0], true, 0)));
            Assert.AreEqual(links, project.ConnectionsList.Count);

            // a second wire from outside into a macro's input
            mouse("panelMain_MouseDown", new Point(80, 80));
            // A rectangle from (80, 80) to (380, 200) takes the two ADDs at x 100 and 300 but not
            // GT at 500; the macro made from them is appended last in Objects, and its input 0
            // already has a wire.
            mouse("panelMain_MouseMove", new Point(380, 200));
            mouse("panelMain_MouseUp", new Point(380, 200));
            click("menuItemConvertToMacro_Click");
            m = (Macro)project.Objects[project.Objects.Count - 1];
            links = project.ConnectionsList.Count;
            drag(centre(pin(project, true, 5)), centre(pin(m, true, 0)));
            Assert.AreEqual(links, project.ConnectionsList.Count);
        }

        [Test]
        public void DeletedConnectionComesBackWithUndoAndGoesAgainWithRedo()
        {
            Basic add = place("ADD", 100, 100), add2 = place("ADD", 300, 100);
            drag(centre(pin(add, false, 0)), centre(pin(add2, true, 0)));
            string name = pin(add2, true, 0).Name;
            // x 270 lies between the first ADD and the second ADD's input at x 300, at that
            // input's height, so the click falls on the wire and not on a block.
            Point onLink = new Point(270, centre(pin(add2, true, 0)).Y);
            mouse("panelMain_MouseDown", onLink);
            mouse("panelMain_MouseUp", onLink);
            Assert.AreEqual(1, project.SelectedConnection.Count);

            // Deleting also clears the input pin's name to ""; undo restores the name and the
            // output's ConnectionList entry, and redo takes both away again.
            click("menuItemDelete_Click");
            Assert.AreEqual(0, project.ConnectionsList.Count);
            Assert.AreEqual("", pin(add2, true, 0).Name);

            click("menuItemUndo_Click");
            Assert.AreEqual(1, project.ConnectionsList.Count);
            Assert.AreEqual(name, pin(add2, true, 0).Name);
            Assert.AreEqual(1, pin(add, false, 0).ConnectionList.Count);

            click("menuItemRedo_Click");
            Assert.AreEqual(0, project.ConnectionsList.Count);
            Assert.AreEqual(0, pin(add, false, 0).ConnectionList.Count);
        }

        [Test]
        public void CopiedBlocksArePastedWithTheirInnerConnectionAsOneUndoStep()
        {
            Basic add = place("ADD", 100, 100), add2 = place("ADD", 300, 100);
            drag(centre(pin(add, false, 0)), centre(pin(add2, true, 0)));
            // A value on ADD's input 1 shows whether pin values travel with copied blocks.
            pin(add, true, 1).SetValue(1280);
            // The rectangle up to (460, 160) selects both ADDs.
            mouse("panelMain_MouseDown", new Point(80, 80));
            mouse("panelMain_MouseMove", new Point(460, 160));
            mouse("panelMain_MouseUp", new Point(460, 160));
            click("menuItemCopy_Click");
            // A click on empty canvas at (300, 400) sets where the paste lands, which is why the
            // pasted first block ends below y 300.
            mouse("panelMain_MouseDown", new Point(300, 400));
            mouse("panelMain_MouseUp", new Point(300, 400));

            click("menuItemPaste_Click");

            Assert.AreEqual(4, count("ADD"));
            Assert.AreEqual(2, project.ConnectionsList.Count);
            Assert.AreEqual(2, project.SelectedList.Count);
            // Pasted blocks are appended at indexes 2 and 3, and their connection is second in
            // ConnectionsList.
            Basic p1 = (Basic)project.Objects[2], p2 = (Basic)project.Objects[3];
            Assert.Greater(p1.RealLocation.Y, 300);
            // The pasted pair keeps the originals' horizontal spacing, and the new link gets its
            // own signal name.
            Assert.AreEqual(add2.RealLocation.X - add.RealLocation.X, p2.RealLocation.X - p1.RealLocation.X);
            Assert.AreEqual(1280, pin(p1, true, 1).GetValue());
            Link l = (Link)project.ConnectionsList[1];
            Assert.AreSame(pin(p1, false, 0), l.from);
            Assert.AreSame(pin(p2, true, 0), l.to);
            Assert.AreNotEqual(pin(add, false, 0).Name, l.from.Name);

            // the two blocks and their connection, then the connection made before
            for (int i = 0; i < 3; i++)
                click("menuItemUndo_Click");
            Assert.AreEqual(2, count("ADD"));
            Assert.AreEqual(1, project.ConnectionsList.Count);
            click("menuItemUndo_Click");
            Assert.AreEqual(0, project.ConnectionsList.Count);
            // Only four steps were undone, so the fifth redo finds nothing left and must leave
            // four ADDs and two connections.
            for (int i = 0; i < 5; i++)
                click("menuItemRedo_Click");
            Assert.AreEqual(4, count("ADD"));
            Assert.AreEqual(2, project.ConnectionsList.Count);
        }

        [Test]
        public void WithCollisionDetectionABlockStopsAtAnother()
        {
            Basic add = place("ADD", 100, 100), gt = place("GT", 300, 100);
            // (310, 105) grabs GT 10 right and 5 below its corner; a move to (170, 105) shifts it
            // by -140 to x 160, on top of ADD.
            Point title = new Point(310, 105);

            PrivoMex.Configuration.CollisionDetection = true;
            drag(title, new Point(170, 105));
            // With detection on, the move onto ADD is refused and GT stays put, while the move of
            // 200 down into free space is carried out.
            Assert.AreEqual(new Point(300, 100), gt.RealLocation);
            drag(title, new Point(310, 305));
            Assert.AreEqual(new Point(300, 300), gt.RealLocation);

            PrivoMex.Configuration.CollisionDetection = false;
            drag(new Point(310, 305), new Point(170, 105));
            // With detection off, the same drag puts GT at 300 - 140 = 160, which is ADD's x + 60.
            Assert.AreEqual(add.RealLocation.X + 60, gt.RealLocation.X);
        }

        [Test]
        public void BlocksConvertedToAMacroKeepTheirConnectionsAndBreakingItRestoresThem()
        {
            Basic[] b = chain();
            string in1 = pin(b[0], true, 0).Name, out1 = pin(project, false, 0).Name;
            // Priorities follow the chain: the link into ADD1 gets 1, and the link into the
            // project's output, the fourth, gets 4.
            click("menuItemOptimalizeConnPrior_Click");
            Assert.AreEqual(1, ((Link)pin(b[0], true, 0).ConnectionList[0]).Priority);
            Assert.AreEqual(4, ((Link)pin(project, false, 0).ConnectionList[0]).Priority);
            // The rectangle up to (660, 200) covers all three blocks.
            mouse("panelMain_MouseDown", new Point(80, 80));
            mouse("panelMain_MouseMove", new Point(660, 200));
            mouse("panelMain_MouseUp", new Point(660, 200));
            Assert.AreEqual(3, project.SelectedList.Count);

            click("menuItemConvertToMacro_Click");

            // Only the macro is left on the project; the four chain links move inside it, and the
            // project gets two links to the macro's single input and output, with signal names
            // kept.
            Assert.AreEqual(1, project.Objects.Count, "convert");
            Macro m = (Macro)project.Objects[0];
            Assert.AreEqual(ObjectType.Macro, m.ObjType);
            Assert.AreEqual(3, m.Objects.Count);
            Assert.AreEqual(1, m.I_list.Count);
            Assert.AreEqual(1, m.O_list.Count);
            Assert.AreEqual(2, project.ConnectionsList.Count);
            Assert.AreSame(pin(project, true, 4), ((Link)pin(m, true, 0).ConnectionList[0]).from);
            Assert.AreEqual(out1, pin(project, false, 0).Name);
            Assert.AreEqual(4, m.ConnectionsList.Count);
            Assert.AreEqual(in1, pin(b[0], true, 0).Name);
            // No two links inside the macro may share a priority.
            ArrayList priorities = new ArrayList();
            foreach (Link l in m.ConnectionsList)
            {
                Assert.IsFalse(priorities.Contains(l.Priority));
                priorities.Add(l.Priority);
            }

            // A double click on the macro, 60 right of its corner, opens it in a second tab and
            // marks it expanded.
            mouse("panelMain_MouseDoubleClick", new Point(m.RealLocation.X + 60, m.RealLocation.Y + 5), 2);
            TabControl tabs = ToolForms.Field<TabControl>(form, "tabControl");
            Assert.AreEqual(2, tabs.TabCount);
            Assert.IsTrue(m.isExpanded);
            // the PROJECT tab clicked (without a window the control does not raise the event)
            tabs.SelectedIndex = 0;
            // Selecting the project tab closes the macro's tab and collapses the macro; the
            // following click selects it for breaking.
            click("tabControl_SelectedIndexChanged");
            Assert.AreEqual(1, tabs.TabCount, "tabs");
            Assert.IsFalse(m.isExpanded);
            mouse("panelMain_MouseDown", new Point(m.RealLocation.X + 60, m.RealLocation.Y + 5));
            mouse("panelMain_MouseUp", new Point(m.RealLocation.X + 60, m.RealLocation.Y + 5));

            click("menuItemBreakMacro_Click");

            // Breaking puts back the three blocks, four links, the original signal names and
            // ADD1's location (100, 100); one undo brings back the whole macro.
            Assert.AreEqual(3, project.Objects.Count);
            Assert.AreEqual(4, project.ConnectionsList.Count);
            Assert.AreEqual(in1, pin(b[0], true, 0).Name);
            Assert.AreEqual(pin(b[1], false, 0).Name, pin(b[2], true, 0).Name);
            Assert.AreEqual(pin(b[2], false, 0).Name, pin(project, false, 0).Name);
            Assert.AreSame(pin(b[2], false, 0), ((Link)pin(project, false, 0).ConnectionList[0]).from);
            Assert.AreEqual(new Point(100, 100), b[0].RealLocation);

            click("menuItemUndo_Click");
            Assert.AreEqual(1, project.Objects.Count, "undo");
            Assert.AreEqual(ObjectType.Macro, ((PrivoMex.Object)project.Objects[0]).ObjType);
        }

        [Test]
        public void ShortcutWorksThoughItsMenuWasLastOpenedBeforeTheSelection()
        {
            Basic add = place("ADD", 100, 100);
            project.UnselectAll();
            // The Commands popup handler runs while nothing is selected, and only then is the
            // block selected.
            click("menuItemCommands_Popup");
            mouse("panelMain_MouseDown", new Point(add.RealLocation.X + 20, add.RealLocation.Y + 10));
            mouse("panelMain_MouseUp", new Point(add.RealLocation.X + 20, add.RealLocation.Y + 10));
            Assert.AreEqual(1, project.SelectedList.Count);

            object[] key = { new Message(), Keys.F1 };
            // F1 through ProcessCmdKey must still act on the new selection and report the key
            // handled, turning the block into a Device.
            Assert.IsTrue((bool)ToolForms.Call(form, "ProcessCmdKey", key));

            Assert.AreEqual(ObjectType.Device, ((PrivoMex.Object)project.Objects[0]).ObjType);
        }

        [Test]
        public void DeviceAddedToALibraryIsInTheBlocksTreeAndPlacesAsAMacro()
        {
            string lib = dir + "\\Mine.xml";
            // An empty library file is written first, and AddToBlocksTree appends its node last in
            // blocks_tree.
            new ObjectsLibrary().WriteXml(lib);
            form.AddToBlocksTree(lib, false);
            TreeView tree = ToolForms.Field<TreeView>(form, "blocks_tree");
            TreeNode node = tree.Nodes[tree.Nodes.Count - 1];
            // The selected library node is where AddToLib stores the device, as the asserts on
            // node show.
            tree.SelectedNode = node;
            chain();
            mouse("panelMain_MouseDown", new Point(80, 80));
            mouse("panelMain_MouseMove", new Point(460, 200));
            mouse("panelMain_MouseUp", new Point(460, 200));
            // Convert turns the selected chain into a Device; the click at (110, 105) then selects
            // that device.
            click("menuItemConvert_Click");
            mouse("panelMain_MouseDown", new Point(110, 105));
            mouse("panelMain_MouseUp", new Point(110, 105));
            Macro d = (Macro)project.SelectedList[0];
            Assert.AreEqual(ObjectType.Device, d.ObjType);

            click("menuItemAddToLib_Click");

            Assert.AreEqual(1, node.Nodes.Count);
            TreeNodeCtrl tn = (TreeNodeCtrl)node.Nodes[0];
            Assert.AreEqual(d.Name, tn.Text);
            ObjectsLibrary saved = new ObjectsLibrary();
            saved.ReadXml(lib);
            Assert.AreEqual(1, saved.Macro.Count);
            // The saved source holds the device name with spaces as underscores, followed by "(".
            StringAssert.Contains(d.Name.Replace(' ', '_') + "(", saved.Macro[0].source);
            // Placing the library entry gives an ordinary Macro with the same pin counts as the
            // device.
            Macro placed = (Macro)form.PlaceBlock(tn, new Point(100, 400));
            Assert.AreEqual(ObjectType.Macro, placed.ObjType);
            Assert.AreEqual(d.I_list.Count, placed.I_list.Count);
            Assert.AreEqual(d.O_list.Count, placed.O_list.Count);

            tree.SelectedNode = tn;
            // Removing the entry deletes it from both the library file and the tree.
            click("menuItemRemoveLib_Click");
            saved = new ObjectsLibrary();
            saved.ReadXml(lib);
            Assert.AreEqual(0, saved.Macro.Count);
            Assert.AreEqual(0, node.Nodes.Count);
        }
    }
}
