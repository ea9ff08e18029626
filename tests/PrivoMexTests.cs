/*
 * Drives the PrivoMex main form through the same calls its menu items use. SetUp creates a fresh
 * project in a random temporary folder, and TearDown disposes the form and deletes that folder.
 * newProject and block are shared helpers that other fixtures call as well. The test places an ADD
 * block and an Analog Variable, then wires the variable's first register output to ADD's first
 * input. It saves the project, opens the file again and compares the reloaded objects with the
 * placed ones.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using PrivoMex;
using PrivoMex.XML;

namespace Tests
{
    /// <summary>
    /// The PrivoMex editor driven as its menu items do, on a project in a temporary folder.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class PrivoMexTests
    {
        string dir;
        MainForm form;

        [SetUp]
        public void SetUp()
        {
            dir = Path.Combine(Path.GetTempPath(), "privomex" + Path.GetRandomFileName());
            // dir has no trailing separator here, so a backslash is added for newProject and again
            // when the .pmx path is built.
            form = newProject("Plant", dir + "\\");
        }

        [TearDown]
        public void TearDown()
        {
            form.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>A new main form holding a new project, named name, for the first device of Devices.xml in the folder dir.</summary>
        internal static MainForm newProject(string name, string dir)
        {
            MainForm form = new MainForm();
            Devices dv = new Devices();
            // Devices.xml is read from the installed configuration folder, not from dir; the test
            // expects its first entry to be the ELP11R32.
            dv.ReadXml(PrivoMex.Configuration.Path + "devices\\Devices.xml");
            form.NewProject(name, "Test plant", dir, dv.device[0]);
            return form;
        }

        /// <summary>The blocks tree's node of a library block, or a top node, named name.</summary>
        internal static TreeNode block(MainForm form, string name)
        {
            // The search has two passes. The first looks at the second-level nodes of every top
            // node and keeps a TreeNodeCtrl of type Basic whose GetName matches, which is how
            // "ADD" is found. Failing that, the second pass matches a top node by its Text. If
            // neither pass matches, the result is null.
            TreeView tree = ToolForms.Field<TreeView>(form, "blocks_tree");
            foreach (TreeNode lib in tree.Nodes)
                foreach (TreeNode n in lib.Nodes)
                    if (n is TreeNodeCtrl && ((TreeNodeCtrl)n).GetObjectType() == ObjectType.Basic && ((TreeNodeCtrl)n).GetName() == name)
                        return n;
            foreach (TreeNode n in tree.Nodes)
                if (n.Text == name)
                    return n;
            return null;
        }

        [Test]
        public void SavedProjectOpensWithItsBlocksAndConnection()
        {
            Basic add = (Basic)form.PlaceBlock(block(form, "ADD"), new Point(200, 100));
            Variable v = (Variable)form.PlaceBlock(block(form, "Analog Variable"), new Point(20, 100));
            Macro p = MainForm.project;
            IOPin from = (IOPin)((VarValue)v.Regs[0]).O_list[0];
            // The link's priority comes from the project for this particular pair of pins. Update
            // runs before the link joins ConnectionsList.
            Link l = new Link(from, (IOPin)add.I_list[0], p, p.GetPriority(from, (IOPin)add.I_list[0]));
            l.Update();
            p.ConnectionsList.Add(l);
            string file = dir + "\\Plant.pmx";
            form.SaveProject(file);

            // Opening replaces the static MainForm.project, which is why p keeps the old project
            // for the AreNotSame check.
            form.OpenProject(file);

            Project q = MainForm.project;
            Assert.AreNotSame(p, q);
            Assert.AreEqual("ELP11R32", q.DeviceName);
            Assert.AreEqual(12, q.I_list.Count + q.O_list.Count);
            Basic add2 = null;
            Variable v2 = null;
            // If several objects match, the last one wins. Only one ADD and one Variable are
            // placed, so each match is unique.
            foreach (PrivoMex.Object o in q.Objects)
            {
                if (o.Name == "ADD")
                    add2 = (Basic)o;
                if (o is Variable)
                    v2 = (Variable)o;
            }
            Assert.IsNotNull(add2);
            Assert.AreEqual(new Point(200, 100), add2.RealLocation);
            Assert.AreEqual(3, add2.I_list.Count + add2.O_list.Count);
            Assert.AreEqual(v.Name, v2.Name);
            Assert.AreEqual(1, q.ConnectionsList.Count);
            Link l2 = (Link)q.ConnectionsList[0];
            // AreSame requires the link to be rebound to the reloaded pins themselves, not to
            // copies with equal values.
            Assert.AreSame(add2.I_list[0], l2.to);
            Assert.AreSame(((VarValue)v2.Regs[0]).O_list[0], l2.from);
            Assert.AreEqual(l2.from.Name, l2.to.Name);
        }
    }
}
