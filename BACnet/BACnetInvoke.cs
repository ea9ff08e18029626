namespace BACnet
{
    /// <summary>
    /// The confirmed requests in flight: for each invoke ID, the device and object it was sent
    /// for, its service and what kind of request it was, so that a reply is matched by its invoke
    /// ID alone.
    /// </summary>
    public class BACnetInvoke
    {
        static BACnetDevice[] devices = new BACnetDevice[256];
        static BACnetObject[] objects = new BACnetObject[256];
        static BACNET_COMMUNICATE[] kinds = new BACNET_COMMUNICATE[256];
        static byte[] services = new byte[256];
        static byte nextInvoke = 0;

        /// <summary>Takes the next invoke ID for a request.</summary>
        internal static byte Add(BACnetDevice device, BACnetObject obj, BACNET_COMMUNICATE kind, byte service)
        {
            lock (kinds)
            {
                byte id = nextInvoke++;
                devices[id] = device;
                objects[id] = obj;
                kinds[id] = kind;
                services[id] = service;
                return id;
            }
        }

        /// <summary>
        /// Finds the request that the reply in pdu answers: its kind, device and object (null for
        /// a device request). NONE, with both null, for anything that is no reply to a request of
        /// this library, e.g. an I-Am or a reply to a tunnelled frame.
        /// </summary>
        public static BACNET_COMMUNICATE GetObjectByInvoke(byte[] pdu, out BACnetDevice device, out BACnetObject obj)
        {
            device = null;
            obj = null;
            int i = BACnetCoder.APDUStart(pdu);
            if (i < 0)
                return BACNET_COMMUNICATE.NONE;
            int type = pdu[i] & 0xF0;
            byte id = pdu[i + 1];
            lock (kinds)
            {
                if (kinds[id] == BACNET_COMMUNICATE.NONE)
                    return BACNET_COMMUNICATE.NONE;
                // Acknowledgements and errors name their service; reject and abort do not.
                int serviceAt = type == 0x20 || type == 0x50 ? i + 2 : type == 0x30 ? i + ((pdu[i] & 0x08) != 0 ? 4 : 2) : -1;
                if (type < 0x20 || type == 0x40 || serviceAt >= 0 && pdu[serviceAt] != services[id])
                    return BACNET_COMMUNICATE.NONE;
                device = devices[id];
                obj = objects[id];
                return kinds[id];
            }
        }
    }
}
