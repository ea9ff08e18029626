/*
 * Runs SettingsTool's private download and upload workers against a DeviceSimulator ELP11-SIM
 * device running application MYAPP at address 1. ToolForms.StartDevice points the communication
 * configuration at that device. Each test gets a fresh temporary file, and TearDown closes the
 * links and deletes the file. Run sets the form's path box to that file, runs the named worker on
 * a thread, answers every message box with OK and returns the boxes' texts. SetFile builds the
 * settings file layout the tests expect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// SettingsTool: its download and upload workers run against the device stand-in.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class SettingsToolTests
    {
        string file;
        DeviceSimulator.Device device;
        DeviceSimulator.Links links;

        [SetUp]
        public void SetUp()
        {
            file = Path.GetTempFileName();
            device = new DeviceSimulator.Device("ELP11-SIM", "MYAPP", 1, "");
            links = ToolForms.StartDevice(device);
        }

        [TearDown]
        public void TearDown()
        {
            links.Close();
            File.Delete(file);
        }

        string[] Run(string worker)
        {
            // A new form per run, so each run starts without state from an earlier one.
            using (var form = new SettingsTool.MainForm(null))
            {
                ToolForms.Field<TextBox>(form, "textBoxPath").Text = file;
                return ToolForms.Run(form, worker, DialogResult.OK).ToArray();
            }
        }

        static byte[] SetFile(string name, string app, byte[] registers)
        {
            // For example, SetFile("ELP11-SIM", "MYAPP", {1, 2}) gives the ASCII bytes of
            // "ELP11-SIM\r\nMYAPP\r\n" followed by 1 and 2.
            return Encoding.ASCII.GetBytes(name + "\r\n" + app + "\r\n").Concat(registers).ToArray();
        }

        [Test]
        public void DownloadSavesTheRegistersWithTheNames()
        {
            // The fixed seed fills the whole memory the same way on every run; only its first 512
            // bytes are expected in the file.
            new Random(5).NextBytes(device.Memory);
            CollectionAssert.AreEqual(new[] { "Settings downloading finished." }, Run("download"));
            CollectionAssert.AreEqual(SetFile("ELP11-SIM", "MYAPP", device.Memory.Take(512).ToArray()), File.ReadAllBytes(file));
        }

        [Test]
        public void CancelledSaveDialogStartsNoDownloadOverTheChosenFile()
        {
            string settings = Path.Combine(Application.StartupPath, "Communication.cnf");
            // The current configuration, which points at the DeviceSimulator, is written to
            // Communication.cnf in the startup folder while the click handler runs, and deleted
            // afterwards.
            Communication.Configuration.writeConfiguration(settings);
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            List<string> messages = new List<string>();
            using (var form = new SettingsTool.MainForm(null))
            {
                ToolForms.Field<TextBox>(form, "textBoxPath").Text = file;
                form.Show();
                // The timer answers any message box with OK and cancels the first other dialog it
                // sees, which here is the save dialog.
                System.Windows.Forms.Timer cancel = ToolForms.Answer(form, messages, DialogResult.OK, d => d.DialogResult = DialogResult.Cancel);
                // The click handler is called on this thread, so the timer's ticks run while the
                // dialog is modal.
                ToolForms.Call(form, "buttonDownload_Click", null, EventArgs.Empty);
                cancel.Stop();
                // A null thread field means no worker started, and the file's three bytes are left
                // untouched.
                Assert.IsNull(ToolForms.Field<Thread>(form, "thread"));
            }
            File.Delete(settings);
            CollectionAssert.IsEmpty(messages);
            CollectionAssert.AreEqual(new byte[] { 1, 2, 3 }, File.ReadAllBytes(file));
        }

        [Test]
        public void UploadWritesTheRegisters()
        {
            byte[] registers = new byte[512];
            new Random(6).NextBytes(registers);
            File.WriteAllBytes(file, SetFile("ELP11-SIM", "MYAPP", registers));
            CollectionAssert.AreEqual(new[] { "Settings upload finished." }, Run("upload"));
            CollectionAssert.AreEqual(registers, device.Memory.Take(512).ToArray());
        }

        [Test]
        public void UploadForAnotherDeviceOrApplicationIsRefused()
        {
            File.WriteAllBytes(file, SetFile("ELP22-XYZ", "MYAPP", new byte[] { 1, 2 }));
            StringAssert.StartsWith("Connected device is different then settings file!", Run("upload")[0]);
            File.WriteAllBytes(file, SetFile("ELP11-SIM", "OTHER", new byte[] { 1, 2 }));
            StringAssert.StartsWith("Connected device have different application then settings file!", Run("upload")[0]);
            // Had either refused file been written, its first register byte, 1, would be in
            // Memory[0]. The fresh device's 0 shows that nothing was written.
            Assert.AreEqual(0, device.Memory[0]);
        }
    }
}
