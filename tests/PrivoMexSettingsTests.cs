/*
 * Checks that every switch on the settings form survives a write to and a read from the
 * configuration file. The test first saves the current configuration and its folder, then points
 * Configuration.Path at an empty temporary folder. It inverts each checkbox and applies the form,
 * then inverts each matching static field on Configuration and reads the file back. Each field
 * must then equal its box. The finally block puts back the saved configuration and folder whatever
 * the outcome.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using PrivoMex;

namespace Tests
{
    /// <summary>
    /// View > Settings: the switches checked in the dialog are written to Privomex.cnf and
    /// read back on the next start.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class PrivoMexSettingsTests
    {
        [Test]
        public void EverySwitchSurvivesARestart()
        {
            string path = PrivoMex.Configuration.Path;
            SerializedConfiguration saved = PrivoMex.Configuration.Serialize();
            // The trailing separator matters because Configuration.Path is used as a prefix to
            // file names, as newProject does with "devices\\Devices.xml".
            string dir = Path.Combine(Path.GetTempPath(), "privomexcnf" + Path.GetRandomFileName()) + "/";
            Directory.CreateDirectory(dir);
            try
            {
                PrivoMex.Configuration.Path = dir;
                SettingsForm f = new SettingsForm();
                // Both arrays are private and read by reflection; the comparison at the end pairs
                // them by index, so boxes[i] must belong to switches[i].
                string[] switches = (string[])typeof(SettingsForm).GetField("switches", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                CheckBox[] boxes = (CheckBox[])typeof(SettingsForm).GetField("boxes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                foreach (CheckBox b in boxes)
                    b.Checked = !b.Checked;
                f.Apply();
                f.Dispose();
                // Inverting the fields after Apply means a field can only match its box again if
                // the file read sets it; whatever Apply left in memory can't make the test pass.
                foreach (string s in switches)
                    field(s).SetValue(null, !(bool)field(s).GetValue(null));

                PrivoMex.Configuration.readConfiguration("Privomex.cnf");

                for (int i = 0; i < switches.Length; i++)
                    Assert.AreEqual(boxes[i].Checked, field(switches[i]).GetValue(null), switches[i]);
            }
            finally
            {
                PrivoMex.Configuration.Deserialize(saved);
                PrivoMex.Configuration.Path = path;
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// GetField returns null for a name that isn't a public static field of Configuration, so a
        /// misspelt switch fails with a NullReferenceException rather than an assertion.
        /// </summary>
        static FieldInfo field(string name)
        {
            return typeof(PrivoMex.Configuration).GetField(name, BindingFlags.Public | BindingFlags.Static);
        }
    }
}
