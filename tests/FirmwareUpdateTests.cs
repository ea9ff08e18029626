/*
 * Drives the FirmwareUpdate main form end to end against a simulated device. Each test writes a
 * .bin file and its .inf into a per-test temporary folder and puts the path into the form's path
 * box. It then runs the form's "download" action and collects the messages shown and the log text.
 * A successful update is judged by the device's FirmwareLength and received bytes. A refusal is
 * judged by the message or log text and by a Firmware left null. SetUp starts the device's links,
 * and TearDown closes them and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using Communication;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// FirmwareUpdate: its worker thread runs against the device stand-in.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class FirmwareUpdateTests
    {
        string folder;
        DeviceSimulator.Device device;
        DeviceSimulator.Links links;

        [SetUp]
        public void SetUp()
        {
            // A GUID per test keeps folders apart, even from one an earlier run left behind.
            folder = Path.Combine(Path.GetTempPath(), "fwtest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            device = new DeviceSimulator.Device("ELP11-SIM", "APP", 1, "");
            // The links StartDevice returns are what the connection talks to; they must be closed
            // in TearDown.
            links = ToolForms.StartDevice(device);
        }

        [TearDown]
        public void TearDown()
        {
            links.Close();
            Directory.Delete(folder, true);
        }

        /// <summary>Writes a firmware file and its .inf (version 1.0, build 0-0-1, device name, MD5).</summary>
        string Firmware(byte[] data, string deviceName, byte[] md5)
        {
            string bin = Path.Combine(folder, deviceName + ".bin");
            File.WriteAllBytes(bin, data);
            // Four lines; with md5 null the hash is the data's real MD5 as hex without dashes, so
            // passing any other hash exercises the refusal.
            File.WriteAllLines(Path.ChangeExtension(bin, "inf"), new[] { "1.0", "0-0-1", deviceName,
                BitConverter.ToString(md5 ?? MD5.Create().ComputeHash(data)).Replace("-", "") });
            return bin;
        }

        string Update(string bin, out string[] messages)
        {
            using (var form = new FirmwareUpdate.MainForm(null))
            {
                Control path = ToolForms.Field<Control>(form, "textBoxPath");
                path.Text = bin;
                // Run triggers the form's download, answers each dialog with OK, and returns the
                // text of every message shown.
                messages = ToolForms.Run(form, "download", DialogResult.OK).ToArray();
                return ToolForms.Field<Control>(form, "textBoxLog").Text;
            }
        }

        [Test]
        public void UpdateSendsTheWholeFile()
        {
            byte[] data = new byte[1000];
            new Random(3).NextBytes(data);
            string[] messages;
            string log = Update(Firmware(data, "ELP11-SIM", null), out messages);

            StringAssert.Contains("Firmware update succesful", log);
            CollectionAssert.AreEqual(new[] { "Firmware update procedure finished" }, messages);
            Assert.AreEqual(data.Length, device.FirmwareLength);
            CollectionAssert.AreEqual(data, device.Firmware.Take(data.Length).ToArray());
        }

        [Test]
        public void UpdateOverBACnetSendsTheWholeFileInWindows()
        {
            int port = Configuration.Current.Port;
            var bacnet = new DeviceSimulator.BACnetLink(device, "127.0.0.2", port);
            try
            {
                Configuration.Current.ComMode = ComModeType.BACnet;
                Configuration.Current.BACnetPort = port;
                Configuration.Current.Devices.Add(new DeviceCom { Marked = true, Instance = 7, IP = "127.0.0.2", MAC = new byte[0] });
                // 10 packets: a window of 8, then the last 2 with the short last packet.
                byte[] data = new byte[2500];
                new Random(4).NextBytes(data);
                string[] messages;
                StringAssert.Contains("Firmware update succesful", Update(Firmware(data, "ELP11-SIM", null), out messages));
                Assert.AreEqual(data.Length, device.FirmwareLength);
                CollectionAssert.AreEqual(data, device.Firmware.Take(data.Length).ToArray());
            }
            finally
            {
                bacnet.Close();
            }
        }

        [Test]
        public void FileWithWrongMD5OrForAnotherDeviceIsRefused()
        {
            string[] messages;
            // Sixteen zero bytes stored as the hash cannot match the data's MD5, so the file is
            // refused with the message checked below.
            Update(Firmware(new byte[300], "ELP11-SIM", new byte[16]), out messages);
            Assert.AreEqual("Firmware file are corrupted.\r\nMD5 hash doesn't match", messages[0]);

            // This file's hash is right, but the device name differs from the simulated
            // "ELP11-SIM".
            string log = Update(Firmware(new byte[300], "ELP22-XYZ", null), out messages);
            StringAssert.Contains("Device is different then firmware update file", log);
            // Neither refused attempt delivered any firmware to the device.
            Assert.IsNull(device.Firmware);
        }
    }
}
