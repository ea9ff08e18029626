using System;

namespace BACnet
{
    /// <summary>
    /// Network number and MAC of a BACnet device. It lives in the Communication assembly because
    /// the BACnet library sends through Communication, and Connection.SetBACnetAddress takes it.
    /// Net 0 means the device is on the local network, reached at its IP directly.
    /// </summary>
    [Serializable]
    public class BACNET_ADDRESS
    {
        public byte[] MAC;
        public ushort Net;

        public BACNET_ADDRESS(byte[] mac, ushort net)
        {
            MAC = mac;
            Net = net;
        }
    }
}
