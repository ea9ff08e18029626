using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using PrivoMex;
using PrivoMex.XML;

namespace Tests
{
    /// <summary>
    /// PrivoMex's in-target test against the device stand-in: the polling thread as Tools > Start
    /// In-Target Test starts it, with the form pumping its messages.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class PrivoMexTestModeTests
    {
        string dir;
        MainForm form;
        List<string> messages;
        DeviceSimulator.Links links;

        [SetUp]
        public void SetUp()
        {
            dir = Path.Combine(Path.GetTempPath(), "pmtest" + Path.GetRandomFileName()) + "/";
            form = PrivoMexTests.newProject("Plant", dir);
            form.Show();
            messages = new List<string>();
            form.DShowMessageBox = new MainForm.ShowMessageBoxHandler(messages.Add);
        }

        [TearDown]
        public void TearDown()
        {
            Test.Stop();
            // the polling thread closes the link on its way out: let it end before the next test
            System.Threading.Thread t = (System.Threading.Thread)typeof(Test).GetField("thread", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            ToolForms.Until(() => !t.IsAlive);
            PrivoMex.Configuration.EmulateIO = false;
            if (links != null)
                links.Close();
            form.Dispose();
            Directory.Delete(dir, true);
        }

        [Test]
        public void PollShowsTheDeviceValuesAndSendsTheEmulatedInput()
        {
            Variable v = (Variable)form.PlaceBlock(PrivoMexTests.block(form, "Analog Variable"), new Point(20, 100));
            Project p = MainForm.project;
            DeviceSimulator.Device device = new DeviceSimulator.Device("ELP11R32", "Plant", 1, "");
            // variable 0 = 0x00012345, two words low word first; the first output word after the
            // emulated inputs (1 digital word, 2 analog inputs of 2 words) has output 1 on
            device.Memory[0] = 0x23;
            device.Memory[1] = 0x45;
            device.Memory[3] = 0x01;
            device.Memory[0x8005 * 2 + 1] = 1;
            links = ToolForms.StartDevice(device);
            PrivoMex.Configuration.EmulateIO = true;
            IOPin di1 = (IOPin)p.I_list[0], do1 = (IOPin)p.O_list[0];

            Test.Start(p, new Test.UpdateMode(form.SetMode), null);
            ToolForms.Until(() => v.CurVal != 0 && do1.GetValue() != 0);
            di1.SetValue(1);
            ToolForms.Until(() => device.Memory[0x8000 * 2 + 1] == 1);

            CollectionAssert.IsEmpty(messages);
            Assert.AreEqual(0x12345, v.CurVal);
            Assert.AreEqual(0x12345, ((VarValue)v.Regs[0]).CurVal);
            Assert.AreEqual(1, do1.GetValue());
            Assert.AreEqual(1, device.Memory[0x8000 * 2 + 1]);
            StringAssert.EndsWith("\t" + 0x12345, File.ReadAllLines(dir + "Variables.log")[2]);
        }

        [Test]
        public void DeviceOfAnotherNameStopsTheTest()
        {
            links = ToolForms.StartDevice(new DeviceSimulator.Device("ELP11R16", "Plant", 1, ""));

            Test.Start(MainForm.project, new Test.UpdateMode(form.SetMode), null);
            ToolForms.Until(() => !PrivoMex.Configuration.InTest);

            Assert.IsFalse(PrivoMex.Configuration.InTest);
            Assert.AreEqual(1, messages.Count);
            StringAssert.StartsWith("Connected device is different then project!", messages[0]);
        }
    }
}
