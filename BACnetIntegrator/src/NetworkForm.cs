namespace BACnetIntegrator
{
    /// <summary>The number of a BACnet network to add to the tree.</summary>
    public class NetworkForm : EditDialog
    {
        readonly System.Windows.Forms.TextBox textBoxNet;
        public ushort NetNumber;

        public NetworkForm() : base("Add network")
        {
            textBoxNet = AddField("Network number", 0);
        }

        protected override void Accept()
        {
            NetNumber = ushort.Parse(textBoxNet.Text);
        }
    }
}
