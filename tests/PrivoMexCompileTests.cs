/*
 * Builds a small project in a fresh temporary folder, compiles it, and checks the generated C
 * source and binary files byte by byte. It then uploads those files to a simulated device through
 * the uploader and runs the in-target test against it. SetUp gives each test its own folder and
 * form, and TearDown disposes the form before deleting the folder and everything in it.
 */
using System;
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
    /// PrivoMex's Project > Compile on a small project, and ApplicationUploader uploading what it wrote.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class PrivoMexCompileTests
    {
        string dir;
        MainForm form;

        [SetUp]
        public void SetUp()
        {
            // The trailing slash is needed because the tests build file paths by plain
            // concatenation, as in dir + "project.c".
            dir = Path.Combine(Path.GetTempPath(), "pmcompile" + Path.GetRandomFileName()) + "/";
            form = PrivoMexTests.newProject("BoilerControl1", dir);
        }

        [TearDown]
        public void TearDown()
        {
            form.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>Calls the form's method, closing any message box it shows; returns their texts.</summary>
        List<string> call(string method)
        {
            List<string> messages = new List<string>();
            // The answering timer is started before the call, which may block on a modal box, and
            // stopped once the call returns.
            Timer timer = ToolForms.Answer(form, messages, DialogResult.OK);
            ToolForms.Call(form, method);
            timer.Stop();
            return messages;
        }

        [Test]
        public void CompiledProjectIsUploadedByTheUploader()
        {
            Basic add = (Basic)form.PlaceBlock(PrivoMexTests.block(form, "ADD"), new Point(200, 100));
            Variable v = (Variable)form.PlaceBlock(PrivoMexTests.block(form, "Analog Variable"), new Point(20, 100));
            form.PlaceBlock(PrivoMexTests.block(form, "Alarm"), new Point(200, 300));
            ((VarValue)v.Regs[0]).DefVal = 0x12345678;
            Macro p = MainForm.project;
            // Wires the variable's first output to ADD's first input.
            Link l = new Link((IOPin)((VarValue)v.Regs[0]).O_list[0], (IOPin)add.I_list[0], p, 1);
            l.Update();
            p.ConnectionsList.Add(l);
            // ADD drives the device's analog output 1 (after DO1-DO4)
            Link o = new Link((IOPin)add.O_list[0], (IOPin)p.O_list[4], p, 2);
            o.Update();
            p.ConnectionsList.Add(o);

            // An empty list means compiling showed no message box at all.
            CollectionAssert.IsEmpty(call("compile"));

            string c = File.ReadAllText(dir + "project.c");
            StringAssert.Contains("void ADD(API_Analog in1", c);
            StringAssert.Contains("void BoilerControl1(", c);
            // The ADD output pin's value is assigned to AO1 as the last statement before a closing
            // brace. The next line checks that AO1 is not declared as a local.
            StringAssert.Contains("\tAO1 = " + ((IOPin)add.O_list[0]).Name + ";\r\n}", c);
            StringAssert.DoesNotContain(" AO1;", c);
            StringAssert.Contains("\tALARM(", c);
            // project.bin must match project.c exactly.
            CollectionAssert.AreEqual(File.ReadAllBytes(dir + "project.c"), File.ReadAllBytes(dir + "project.bin"));
            // one variable: count, pointer, then its default as the registers hold it
            byte[] defs = File.ReadAllBytes(dir + "regsdefvals.bin");
            // The default 0x12345678 appears as bytes 0x56 0x78 0x12 0x34: the low 16-bit word
            // comes first, and each word is high byte first.
            CollectionAssert.AreEqual(new byte[] { 1, 0, 0, 0, 0x56, 0x78, 0x12, 0x34 }, new ArraySegment<byte>(defs, 0, 8));
            // one variable, its address 0, its name after the numbers
            byte[] descr = File.ReadAllBytes(dir + "regsdescr.bin");
            CollectionAssert.AreEqual(new byte[] { 1, 0, 0, 0, 0, 0 }, new ArraySegment<byte>(descr, 0, 6));
            Assert.AreEqual(v.Name, System.Text.Encoding.ASCII.GetString(descr, 4 + 19, v.Name.Length));
            Assert.AreEqual("ELP11R32", File.ReadAllLines(dir + "project.inf")[0]);

            DeviceSimulator.Device device = new DeviceSimulator.Device("ELP11R32", "Plant", 1, "");
            List<string> shown = new List<string>();
            // The device links are closed in the finally block, so the simulated device is shut
            // down even when an assertion or the upload fails.
            DeviceSimulator.Links links = ToolForms.StartDevice(device);
            try
            {
                using (var uploader = new ApplicationUploader.MainForm(null))
                {
                    ToolForms.Field<TextBox>(uploader, "textBoxPath").Text = dir;
                    CollectionAssert.AreEqual(new[] { "Software upload finished." }, ToolForms.Run(uploader, "download", DialogResult.OK));
                }
                // the in-target test finds the application uploaded (the device keeps 11 characters
                // of its name) and polls
                form.DShowMessageBox = new MainForm.ShowMessageBoxHandler(shown.Add);
                form.Show();
                Test.Start(MainForm.project, new Test.UpdateMode(form.SetMode), null);
                // Polling stops once any message has been captured or Variables.log holds at least
                // three lines. The empty check below then rules out the first case.
                ToolForms.Until(() => shown.Count > 0 || File.ReadAllLines(dir + "Variables.log").Length >= 3);
                Test.Stop();
            }
            finally
            {
                links.Close();
            }
            CollectionAssert.IsEmpty(shown);
            // The device keeps the uploaded project binary in slot 0, the register defaults in
            // slot 2 and the menu file in slot 7.
            CollectionAssert.AreEqual(File.ReadAllBytes(dir + "project.bin"), device.Files[0].ToArray());
            CollectionAssert.AreEqual(defs, device.Files[2].ToArray());
            CollectionAssert.AreEqual(File.ReadAllBytes(dir + "menuctrl.bin"), device.Files[7].ToArray());
        }

        [Test]
        public void UnreadableBACnetObjectsFailTheCompile()
        {
            // The XML is cut off with unclosed elements, so exactly one message box is expected
            // from the compile.
            File.WriteAllText(dir + "BACnetConf.xml", "<BACnetConf><Variable>");
            Assert.AreEqual(1, call("compile").Count);
        }
    }
}
