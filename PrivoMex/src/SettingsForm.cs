/*
 * Builds one check box per Configuration switch, and writes the boxes back when the dialog is
 * accepted. The switches and texts arrays are parallel: index i names a public static bool field
 * of Configuration and the label for its box. The field is looked up by reflection each time it is
 * read or set. Apply copies every box into its field, then saves the configuration.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace PrivoMex
{
    /// <summary>
    /// View > Settings: the editor's switches (Configuration), saved in Privomex.cnf.
    /// </summary>
    public class SettingsForm : Form
    {
        /// <summary>
        /// Each name must match a public static bool field of Configuration exactly; otherwise
        /// field returns null and reading or setting it throws.
        /// </summary>
        private static string[] switches = { "ShowConnectionPriority", "ShowVirtualConnection", "SnapRegisters", "CopyDescriptions",
            "CollisionDetection", "ZoomOnScroll", "OpenTestLog", "EmulateIO", "Restore", "CMDcompilation", "CodeOptimalization" };
        /// <summary>
        /// Needs one label per entry of switches, in the same order.
        /// </summary>
        private static string[] texts = { "Show connections priority", "Show virtual connections", "Snap variables to blocks",
            "Copy descriptions", "Collision detection", "Zoom on scroll (else on Ctrl+scroll)", "Open the test log with the in-target test",
            "Emulate IO in Test Mode", "Restore variables after Do It All", "CMD compilation (Win8 troubleshooting)", "Code optimalization" };

        private CheckBox[] boxes = new CheckBox[switches.Length];

        public SettingsForm()
        {
            for (int i = 0; i < switches.Length; i++)
            {
                boxes[i] = new CheckBox();
                boxes[i].Text = texts[i];
                // The box starts from the switch's current value, so cancelling leaves
                // Configuration untouched.
                boxes[i].Checked = (bool)field(i).GetValue(null);
                boxes[i].AutoSize = true;
                boxes[i].Location = new Point(12, 12 + i * 24);
            }
            // Height grows with the switch count: with 11 switches the last box sits at y 252, the
            // buttons at 20 + 264 = 284, and the form is 55 + 264 = 319 high.
            AcceptButton = DialogLayout.Finish(this, "Settings", new Size(300, 55 + switches.Length * 24),
                new Point(120, 20 + switches.Length * 24), delegate { DialogLayout.Accept(this, Apply); }, boxes);
        }

        private static FieldInfo field(int i)
        {
            return typeof(Configuration).GetField(switches[i], BindingFlags.Public | BindingFlags.Static);
        }

        /// <summary>
        /// Sets the switches as checked and writes Privomex.cnf.
        /// </summary>
        public void Apply()
        {
            for (int i = 0; i < switches.Length; i++)
                field(i).SetValue(null, boxes[i].Checked);
            Configuration.WriteConfiguration();
        }
    }
}
