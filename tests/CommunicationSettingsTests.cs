/*
 * Round trip of CommunicationSettings.MainForm through a temporary file: a configuration written
 * there appears in the form's controls, edits to the remote address, broadcast list and device
 * grid are saved with the Save button, and reading the file again gives back the edited values.
 */
using System.IO;
using System.Windows.Forms;
using Communication;
using NUnit.Framework;

namespace Tests
{
    [TestFixture, NonParallelizable]
    public class CommunicationSettingsTests
    {
        [Test]
        public void ShowsTheSavedFileAndSavesTheEdits()
        {
            string file = Path.GetTempFileName();
            try
            {
                Configuration.Current = new CurrentConfiguration();
                Configuration.Current.ComMode = ComModeType.Ethernet;
                Configuration.Current.remoteAddr = "127.0.0.2";
                Configuration.writeConfiguration(file);

                using (var form = new CommunicationSettings.MainForm(file))
                {
                    form.Show();
                    Assert.AreEqual("127.0.0.2", ToolForms.Field<TextBox>(form, "textBoxRemoteAddr").Text);
                    // Ethernet appears as index 1 of the mode box.
                    Assert.AreEqual(1, ToolForms.Field<ComboBox>(form, "comboBoxMode").SelectedIndex);

                    ToolForms.Field<TextBox>(form, "textBoxRemoteAddr").Text = "127.0.0.3";
                    // One broadcast address per line, saved as an array of two.
                    ToolForms.Field<TextBox>(form, "textBoxBroadcastIPs").Text = "127.0.0.2\r\n127.0.0.4";
                    // The columns are marked, instance, IP, MAC and net; the MAC text "0A-01" is
                    // read back as the octets 10 and 1.
                    ToolForms.Field<DataGridView>(form, "gridDevices").Rows.Add(true, "12", "127.0.0.2", "0A-01", "5");
                    ToolForms.Field<Button>(form, "buttonSave").PerformClick();
                }

                // Cleared so the asserts see only what readConfiguration takes from the file.
                Configuration.Current = null;
                Configuration.readConfiguration(file);
                Assert.AreEqual(ComModeType.Ethernet, Configuration.Current.ComMode);
                Assert.AreEqual("127.0.0.3", Configuration.Current.remoteAddr);
                CollectionAssert.AreEqual(new[] { "127.0.0.2", "127.0.0.4" }, Configuration.Current.BroadcastIPs);
                Assert.AreEqual(12u, Configuration.Current.Devices[0].Instance);
                Assert.IsTrue(Configuration.Current.Devices[0].Marked);
                CollectionAssert.AreEqual(new byte[] { 10, 1 }, Configuration.Current.Devices[0].MAC);
                Assert.AreEqual(5, Configuration.Current.Devices[0].Net);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
