using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// The RS485 speed setter over a serial pseudo-terminal and over the FTDI "USB" driver,
    /// and the Modbus tool over the FTDI driver, against the device stand-in.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class SerialLinkTests
    {
        /// <summary>
        /// The pseudo-terminal test reuses Port in its terminal link names, for the second
        /// simulator's port, and for that simulator's BACnet port at Port + 1.
        /// </summary>
        const int Port = 47711;
        /// <summary>
        /// The folder holding the built executables and libptyserial.so, which Start and the
        /// preload path are resolved against.
        /// </summary>
        static readonly string Bin = TestContext.CurrentContext.TestDirectory;
        DeviceSimulator.Device device;
        DeviceSimulator.Links links;

        [SetUp]
        public void SetUp()
        {
            device = new DeviceSimulator.Device("ELP11-T", "APP", 3, "");
            links = new DeviceSimulator.Links(device, "127.0.0.2", Port, null);
        }

        [TearDown]
        public void TearDown()
        {
            links.Close();
        }

        static Process Start(string program, string arguments, string variable, string value)
        {
            // The program runs under mono. Its path is quoted so a folder with spaces stays one
            // argument.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, program) + "\" " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardInput = true;
            // A null variable leaves the child's environment as inherited.
            if (variable != null)
                info.EnvironmentVariables[variable] = value;
            return Process.Start(info);
        }

        static string RunSpeedSetter(string arguments, string variable, string value)
        {
            using (Process p = Start("RS485set.exe", arguments, variable, value))
            {
                // Closing standard input first means any read the program makes from its input
                // ends at once instead of waiting.
                p.StandardInput.Close();
                // The whole output is read before waiting, so a full output pipe can't block the
                // child while the test waits. WaitForExit fails the test after 20 seconds.
                string output = p.StandardOutput.ReadToEnd();
                Assert.IsTrue(p.WaitForExit(20000));
                return output;
            }
        }

        [Test]
        public void SpeedSetterOverUsb()
        {
            // The arguments follow the usage text: port "USB", current speed, speed to set, and
            // address 3, which matches the device made in SetUp.
            RunSpeedSetter("USB 9k6 38k4 3", "FTD2XX_DEVICE", "127.0.0.2:" + Port);
            Assert.AreEqual(6, device.Speed);
        }

        [Test]
        public void SpeedSetterOverPseudoTerminal()
        {
            // The two link names sit in the temporary folder: the simulator opens dev and the
            // speed setter opens pc.
            string dev = Path.Combine(Path.GetTempPath(), "ttyDEV" + Port), pc = Path.Combine(Path.GetTempPath(), "ttyPC" + Port);
            using (Process socat = Process.Start("socat", "pty,raw,echo=0,link=" + dev + " pty,raw,echo=0,link=" + pc))
            {
                // Waits up to 50 × 100 ms = 5 s for socat to create the link, then goes on even if
                // it still hasn't appeared.
                for (int i = 0; i < 50 && !File.Exists(pc); i++)
                    Thread.Sleep(100);
                string preload = Path.Combine(Bin, "libptyserial.so");
                Process simulator = Start("DeviceSimulator.exe", "--addr 3 --ip 127.0.0.3 --port " + Port + " --bacnet-port " + (Port + 1) + " --serial " + dev, "LD_PRELOAD", preload);
                try
                {
                    // The first output line is taken as the sign that the simulator is up; its
                    // text isn't checked.
                    Assert.IsNotNull(simulator.StandardOutput.ReadLine());
                    RunSpeedSetter(pc + " 9k6 115k2 3", "LD_PRELOAD", preload);
                    StringAssert.Contains("speed index set to 9", simulator.StandardOutput.ReadLine());
                }
                finally
                {
                    // Both processes are killed in finally so a failed assertion doesn't leave
                    // them running.
                    simulator.Kill();
                    socat.Kill();
                }
            }
        }

        [Test]
        public void SpeedSetterPrintsUsageOnBadArguments()
        {
            // Two arguments instead of four make the program print its usage line.
            StringAssert.StartsWith("use: RS485set.exe com_port cur_speed speed_to_set dev_addr", RunSpeedSetter("USB 9k6", null, null));
        }

        [Test]
        public void ModbusToolShowsRegistersAndWritesOne()
        {
            // The form runs in this process, so the variable is set here. It stays set until
            // ModbusToolWithoutADeviceStaysOnStart clears it.
            Environment.SetEnvironmentVariable("FTD2XX_DEVICE", "127.0.0.2:" + Port);
            device.Address = 1;
            // Register n occupies Memory[2n] (high byte) and Memory[2n+1] (low byte). So byte 9 =
            // 77 shows as register 4 = 77, and writing 513 = 0x0201 to register 2 puts 2 in
            // Memory[4] and 1 in Memory[5].
            device.Memory[9] = 77;
            string file = Path.GetTempFileName();
            // GetTempFileName creates the file; deleting it lets the form start with no
            // configuration file at that path.
            File.Delete(file);
            try
            {
                using (var form = new ModBusVC.MainForm(file))
                {
                    form.Show();
                    ToolForms.Field<TextBox>(form, "textBoxRegistersNo").Text = "10";
                    ToolForms.Field<Button>(form, "buttonStart").PerformClick();
                    ListView list = ToolForms.Field<ListView>(form, "listViewValues");
                    Assert.IsTrue(ToolForms.Until(() => list.Items.Count == 10));
                    Assert.AreEqual("77", list.Items[4].SubItems[1].Text);

                    ToolForms.Field<TextBox>(form, "textBoxSetAddr").Text = "2";
                    ToolForms.Field<TextBox>(form, "textBoxSetValue").Text = "513";
                    ToolForms.Field<Button>(form, "buttonSet").PerformClick();
                    Assert.IsTrue(ToolForms.Until(() => list.Items[2].SubItems[1].Text == "513"));
                    Assert.AreEqual(2, device.Memory[4]);
                    Assert.AreEqual(1, device.Memory[5]);
                    // A second click on Start stops the polling, which the status label then
                    // reports as "Stop".
                    ToolForms.Field<Button>(form, "buttonStart").PerformClick();
                    Assert.IsTrue(ToolForms.Until(() => ToolForms.Field<Label>(form, "labelStatus").Text == "Stop"));
                }
                // After the form is disposed, the file it was given holds the register count typed
                // into the form.
                ModbusCom.Configuration.readConfiguration(file);
                Assert.AreEqual(10u, ModbusCom.Configuration.Current.RegistersNo);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Test]
        public void ModbusToolWithoutADeviceStaysOnStart()
        {
            // With the variable cleared there is no device to reach, so the status reports the
            // failed connection and the button keeps its "Start" text.
            Environment.SetEnvironmentVariable("FTD2XX_DEVICE", null);
            string file = Path.GetTempFileName();
            try
            {
                using (var form = new ModBusVC.MainForm(file))
                {
                    form.Show();
                    ToolForms.Field<Button>(form, "buttonStart").PerformClick();
                    Assert.IsTrue(ToolForms.Until(() => ToolForms.Field<Label>(form, "labelStatus").Text.StartsWith("Can't connected")));
                    Assert.AreEqual("Start", ToolForms.Field<Button>(form, "buttonStart").Text);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
