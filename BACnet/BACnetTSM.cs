using System;
using Communication;

namespace BACnet
{
    /// <summary>
    /// The client side of segmentation: puts a segmented ComplexACK back together, answering
    /// each segment with a SegmentACK.
    /// </summary>
    public class BACnetTSM
    {
        static byte[] assembly = new byte[1600];
        static int assembled = 0;
        static byte assemblyInvoke;
        static string assemblyFrom;
        static int nextSequence = -1;

        /// <summary>
        /// Receives one message like Connection.BACnetReceivePDU. A whole message is returned as
        /// it came; a segment is taken and gives -1, until the last one, which gives the whole
        /// acknowledgement, unsegmented, in pdu (grown when needed). 0 when nothing arrives.
        /// </summary>
        public static int BACnetReceiveSegmentedPDU(ref byte[] pdu, ref string srcIP)
        {
            byte[] buf = new byte[1600];
            int len = Connection.BACnetReceivePDU(ref buf, ref srcIP);
            if (len <= 0)
                return 0;
            ushort net;
            byte[] mac;
            int a = BACnetCoder.DecodeNPDU(buf, out net, out mac);
            if (a < 0 || (buf[a] & 0xF8) != 0x38)
            {
                if (pdu.Length < len)
                    Array.Resize(ref pdu, len);
                Array.Copy(buf, pdu, len);
                return len;
            }

            byte invoke = buf[a + 1];
            byte sequence = buf[a + 2];
            if (sequence == 0)
            {
                // The first segment: keep its NPDU, then an unsegmented ComplexACK header.
                Array.Copy(buf, assembly, a);
                assembled = a;
                assembly[assembled++] = 0x30;
                assembly[assembled++] = invoke;
                assembly[assembled++] = buf[a + 4];
                assemblyInvoke = invoke;
                assemblyFrom = srcIP;
                nextSequence = 0;
            }
            bool inOrder = nextSequence == sequence && assemblyInvoke == invoke && assemblyFrom == srcIP;
            if (inOrder)
            {
                int data = len - (a + 5);
                if (assembly.Length < assembled + data)
                    Array.Resize(ref assembly, Math.Max(assembly.Length * 2, assembled + data));
                Array.Copy(buf, a + 5, assembly, assembled, data);
                assembled += data;
                nextSequence++;
            }

            // SegmentACK from the client, negative when a segment is missing, back to the sender.
            byte[] ack = new byte[32];
            int i = 0;
            BACnetCoder.EncodeNPDU(ack, ref i, net, mac, false);
            ack[i++] = (byte)(inOrder ? 0x40 : 0x42);
            ack[i++] = invoke;
            ack[i++] = (byte)(inOrder ? sequence : nextSequence - 1);
            ack[i++] = buf[a + 3];
            Connection.BACnetSendPDU(srcIP, ack, i);

            if (!inOrder || (buf[a] & 0x04) != 0)
                return -1;
            nextSequence = -1;
            if (pdu.Length < assembled)
                Array.Resize(ref pdu, assembled);
            Array.Copy(assembly, pdu, assembled);
            return assembled;
        }
    }
}
