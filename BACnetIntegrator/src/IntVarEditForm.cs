using BACnet;

namespace BACnetIntegrator
{
    /// <summary>
    /// Edits one override of a device's local object: the remote device and object it takes its
    /// value from, the priority, and the refresh time. GetSelected gives them in the places of the
    /// slot record that Override.ReplaceOverride and Add Override fill.
    /// </summary>
    public class IntVarEditForm : EditDialog
    {
        readonly System.Windows.Forms.TextBox textBoxDevice, textBoxType, textBoxInstance, textBoxPriority, textBoxRefresh;
        uint remoteDevice, remoteInstance;
        ushort remoteType;
        byte priority, refreshTime;

        public IntVarEditForm(BACnetDevice dev) : this(null, dev)
        {
        }

        public IntVarEditForm(Override ovr, BACnetDevice dev) : base("Override on device " + dev.ID)
        {
            textBoxDevice = AddField("Remote device instance", ovr == null ? 0 : ovr.Remote_Device_Instance);
            textBoxType = AddField("Remote object type", ovr == null ? 0 : ovr.Remote_Object_Type);
            textBoxInstance = AddField("Remote object instance", ovr == null ? 0 : ovr.Remote_Object_Instance);
            textBoxPriority = AddField("Priority (1-16)", ovr == null ? 16 : ovr.Priority & 0x7F);
            textBoxRefresh = AddField("Refresh time", ovr == null ? 1 : ovr.Refresh_Time);
        }

        protected override void Accept()
        {
            remoteDevice = uint.Parse(textBoxDevice.Text);
            remoteType = ushort.Parse(textBoxType.Text);
            remoteInstance = uint.Parse(textBoxInstance.Text);
            priority = byte.Parse(textBoxPriority.Text);
            refreshTime = byte.Parse(textBoxRefresh.Text);
        }

        public void GetSelected(ref uint value, ref ushort period, ref uint refresh, ref byte generalPriority, ref byte priority)
        {
            value = remoteDevice;
            period = remoteType;
            refresh = remoteInstance;
            generalPriority = this.priority;
            priority = refreshTime;
        }
    }
}
