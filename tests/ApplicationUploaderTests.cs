/*
 * Runs the ApplicationUploader form's "download" worker against an in-memory Device reached
 * through the links that ToolForms.StartDevice opens, then checks what the device kept. SetUp
 * writes a fresh temporary project folder for each test: project.inf naming ELP11, six random
 * parts and a version.bin. It also starts a Device with no password, and TearDown closes its links
 * and deletes the folder. Each test calls Upload, which fills the path and HMI-only fields and
 * answers a password dialog. The test then compares the device's Files by upload mode, and its
 * Version, Clock or Password.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Communication;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// ApplicationUploader: its worker uploads a project folder to the device stand-in.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class ApplicationUploaderTests
    {
        /// <summary>
        /// Parts[i] is uploaded under mode Modes[i], the same pairs as the device's FileNames
        /// table.
        /// </summary>
        static readonly string[] Parts = { "project", "regsdefvals", "alarms", "regsdescr", "menuctrl", "bacnetconf" };
        static readonly byte[] Modes = { 0, 2, 3, 5, 7, 9 };
        string folder;
        DeviceSimulator.Device device;
        DeviceSimulator.Links links;

        [SetUp]
        public void SetUp()
        {
            folder = Path.Combine(Path.GetTempPath(), "projtest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "project.inf"), new[] { "ELP11" });
            // The fixed seed gives the same part contents on every run; sizes grow from 100 to 850
            // bytes (i = 5: 100 + 150 * 5).
            Random random = new Random(9);
            for (int i = 0; i < Parts.Length; i++)
            {
                byte[] data = new byte[100 + 150 * i];
                random.NextBytes(data);
                // alarms as .hex: the uploader takes a .hex where there is no .bin.
                File.WriteAllBytes(Path.Combine(folder, Parts[i] + (Parts[i] == "alarms" ? ".hex" : ".bin")), data);
            }
            File.WriteAllText(Path.Combine(folder, "version.bin"), "APPVERSION-1.2.3");
            // With an empty password the device is never Locked, so its upload modes open without
            // an unlock step.
            device = new DeviceSimulator.Device("ELP11-SIM", "APP", 1, "");
            links = ToolForms.StartDevice(device);
        }

        [TearDown]
        public void TearDown()
        {
            links.Close();
            Directory.Delete(folder, true);
        }

        /// <summary>Uploads the folder; a password dialog gets password typed and OK.</summary>
        string[] Upload(bool hmiOnly, string password)
        {
            using (var form = new ApplicationUploader.MainForm(null))
            {
                // As Browse leaves it: the folder with a backslash after it.
                ToolForms.Field<TextBox>(form, "textBoxPath").Text = folder + "\\";
                ToolForms.Field<CheckBox>(form, "checkBoxHMIOnly").Checked = hmiOnly;
                return ToolForms.Run(form, "download", DialogResult.OK, dialog => dialog.BeginInvoke((MethodInvoker)delegate
                {
                    Assert.IsInstanceOf<ApplicationUploader.SoftPass>(dialog);
                    dialog.Controls.OfType<TextBox>().Single().Text = password;
                    dialog.Controls.OfType<Button>().Single().PerformClick();
                })).ToArray();
            }
        }

        byte[] Part(int i)
        {
            // Finds the part whatever extension SetUp gave it, such as alarms.hex.
            return File.ReadAllBytes(Directory.GetFiles(folder, Parts[i] + ".*")[0]);
        }

        [Test]
        public void UploadSendsEveryPartOnceThePasswordIsTyped()
        {
            device.Password = "abc123";
            CollectionAssert.AreEqual(new[] { "Software upload finished." }, Upload(false, "abc123"));
            for (int i = 0; i < Parts.Length; i++)
                CollectionAssert.AreEqual(Part(i), device.Files[Modes[i]].ToArray(), Parts[i]);
            // Version holds 16 bytes and "APPVERSION-1.2.3" is exactly 16 characters, so no
            // trailing zeros take part in the comparison.
            Assert.AreEqual("APPVERSION-1.2.3", System.Text.Encoding.ASCII.GetString(device.Version));
            // Clock[6] is read as two BCD digits: 0x37 gives 3 * 10 + 7 = 37.
            Assert.AreEqual(DateTime.Now.Year % 100, (device.Clock[6] >> 4) * 10 + (device.Clock[6] & 15));
        }

        [Test]
        public void HmiOnlyUploadSendsTheHmiPartsAndSetsTheConfiguredPassword()
        {
            Configuration.Current.SoftPassProt = true;
            Configuration.Current.SoftPassword = "newpw";
            CollectionAssert.AreEqual(new[] { "Software upload finished." }, Upload(true, null));
            // HMI-only sends just regsdescr, menuctrl and bacnetconf; Part(5) is bacnetconf,
            // stored under mode 9.
            CollectionAssert.AreEquivalent(new byte[] { 5, 7, 9 }, device.Files.Keys);
            CollectionAssert.AreEqual(Part(5), device.Files[9].ToArray());
            Assert.AreEqual("newpw", device.Password);
        }

        [Test]
        public void WrongPasswordOrProjectForAnotherDeviceIsRefused()
        {
            device.Password = "abc123";
            // "abc" differs from the zero-padded 8 bytes of "abc123", so the device refuses the
            // password and the uploader reports it.
            Assert.AreEqual("Can't set software upload mode on device!\nProbably password is incorrect.", Upload(false, "abc")[0]);
            File.WriteAllLines(Path.Combine(folder, "project.inf"), new[] { "ELP22" });
            StringAssert.StartsWith("Connected device is different then project!", Upload(false, "abc123")[0]);
            // Files only gains an entry when an upload mode is accepted, so zero shows that
            // neither refused attempt opened one.
            Assert.AreEqual(0, device.Files.Count);
        }
    }
}
