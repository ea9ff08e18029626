/*
 * Asks for a device instance number, prefilled with the current one. DevInstance keeps the old
 * value until OK parses the text, and a non-number keeps the dialog open.
 */
namespace BACnetIntegrator
{
    /// <summary>The new instance number for a device's Object_Identifier.</summary>
    public class DeviceInstanceForm : EditDialog
    {
        readonly System.Windows.Forms.TextBox textBoxInstance;
        public uint DevInstance;

        public DeviceInstanceForm(uint instance) : base("Set device instance")
        {
            DevInstance = instance;
            textBoxInstance = AddField("Device instance", instance);
        }

        protected override void Accept()
        {
            DevInstance = uint.Parse(textBoxInstance.Text);
        }
    }
}
