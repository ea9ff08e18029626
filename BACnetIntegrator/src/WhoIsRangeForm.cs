/*
 * Shows the Who-Is low and high instance limits in two fields; Accept parses the edited text back
 * into LowLimit and HighLimit for the caller.
 */
namespace BACnetIntegrator
{
    /// <summary>The device instance range a scan asks with Who-Is; -1 means no limit.</summary>
    public class WhoIsRangeForm : EditDialog
    {
        readonly System.Windows.Forms.TextBox textBoxLow, textBoxHigh;
        public int LowLimit, HighLimit;

        public WhoIsRangeForm(int lowLimit, int highLimit) : base("Who-Is range")
        {
            textBoxLow = AddField("Low device instance", lowLimit);
            textBoxHigh = AddField("High device instance", highLimit);
        }

        protected override void Accept()
        {
            // int.Parse throws on an empty or non-numeric field.
            LowLimit = int.Parse(textBoxLow.Text);
            HighLimit = int.Parse(textBoxHigh.Text);
        }
    }
}
