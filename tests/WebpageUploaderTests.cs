/*
 * Runs WebpageUploader's private worker named download against a DeviceSimulator ELP11-SIM device.
 * Each test gets its own temporary folder with a Guid in its name. webpage.inf in that folder
 * holds the device name and then pairs of file name and MD5 hex. The worker writes the pack of the
 * listed files to webpage.mcw, and the test compares that file with the device's WebPage bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// WebpageUploader: its worker packs webpage.mcw and uploads it to the device stand-in.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class WebpageUploaderTests
    {
        string folder;
        DeviceSimulator.Device device;
        DeviceSimulator.Links links;

        [SetUp]
        public void SetUp()
        {
            folder = Path.Combine(Path.GetTempPath(), "webtest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            device = new DeviceSimulator.Device("ELP11-SIM", "APP", 1, "");
            links = ToolForms.StartDevice(device);
        }

        [TearDown]
        public void TearDown()
        {
            links.Close();
            Directory.Delete(folder, true);
        }

        string[] Upload()
        {
            using (var form = new WebpageUploader.MainForm(null))
            {
                // As Browse leaves it: the folder with a backslash after it.
                ToolForms.Field<Control>(form, "textBoxPath").Text = folder + "\\";
                return ToolForms.Run(form, "download", DialogResult.OK).ToArray();
            }
        }

        static string Hash(byte[] data)
        {
            // BitConverter.ToString gives upper-case hex pairs separated by dashes, such as
            // "AB-CD"; dropping the dashes gives "ABCD".
            return BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", "");
        }

        [Test]
        public void UploadPacksTheFilesWhoseMD5MatchesAndSendsThePack()
        {
            byte[] page = new byte[300], logo = new byte[500];
            new Random(7).NextBytes(page);
            new Random(8).NextBytes(logo);
            File.WriteAllBytes(Path.Combine(folder, "index.htm"), page);
            File.WriteAllBytes(Path.Combine(folder, "logo.gif"), logo);
            File.WriteAllBytes(Path.Combine(folder, "old.js"), new byte[] { 1 });
            // old.js is listed with the hash of {2} but holds {1}. It doesn't match, so it is left
            // out and the pack counts 2 files.
            File.WriteAllLines(Path.Combine(folder, "webpage.inf"), new[] { "ELP11-SIM", "index.htm", Hash(page), "logo.gif", Hash(logo), "old.js", Hash(new byte[] { 2 }) });

            CollectionAssert.AreEqual(new[] { "Webpage upload finished" }, Upload());
            byte[] pack = File.ReadAllBytes(Path.Combine(folder, "webpage.mcw"));
            CollectionAssert.AreEqual(pack, device.WebPage.ToArray());
            // A count byte, then a 40-byte entry per file (name, offset from the entry, length), then the files.
            Assert.AreEqual(2, pack[0]);
            Assert.AreEqual("logo.gif", System.Text.Encoding.ASCII.GetString(pack, 41, 32).TrimEnd('\0'));
            // The first entry starts at byte 1 and stores 80. 1 + 80 = 81 = 1 + 2 × 40, the first
            // byte after both entries, where index.htm begins.
            Assert.AreEqual(80, BitConverter.ToInt32(pack, 33));
            // The file contents follow in the order webpage.inf lists them: index.htm, then
            // logo.gif.
            CollectionAssert.AreEqual(page.Concat(logo), pack.Skip(81));
        }

        [Test]
        public void FolderWithoutInfOrForAnotherDeviceIsRefused()
        {
            // The first call runs on an empty folder. The second adds a webpage.inf naming another
            // device, and the device's WebPage must stay empty after both refusals.
            Assert.AreEqual("Can't find inf file", Upload()[0]);
            File.WriteAllLines(Path.Combine(folder, "webpage.inf"), new[] { "ELP22-XYZ" });
            StringAssert.StartsWith("Connected device is different then webpage files!", Upload()[0]);
            Assert.AreEqual(0, device.WebPage.Length);
        }
    }
}
