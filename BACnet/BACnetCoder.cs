using System;
using System.Collections;
using System.Text;

namespace BACnet
{
    /// <summary>One property out of a ReadProperty or ReadPropertyMultiple acknowledgement.</summary>
    internal class PropertyResult
    {
        public uint Id;
        /// <summary>Array index, -1 when the whole property was read.</summary>
        public int Index = -1;
        /// <summary>The decoded application values; null when the device answered with an error.</summary>
        public ArrayList Values;
    }

    /// <summary>
    /// BACnet tag, NPDU and APDU encoding and decoding (ANSI/ASHRAE 135 clauses 6 and 20), on a
    /// buffer and a running position.
    /// </summary>
    internal static class BACnetCoder
    {
        public const byte SERVICE_CREATE_OBJECT = 10;
        public const byte SERVICE_DELETE_OBJECT = 11;
        public const byte SERVICE_READ_PROPERTY = 12;
        public const byte SERVICE_READ_PROPERTY_MULTIPLE = 14;
        public const byte SERVICE_WRITE_PROPERTY = 15;
        public const byte SERVICE_DEVICE_COMMUNICATION_CONTROL = 17;
        public const byte SERVICE_REINITIALIZE_DEVICE = 20;

        public const byte TAG_NULL = 0, TAG_BOOLEAN = 1, TAG_UNSIGNED = 2, TAG_SIGNED = 3, TAG_REAL = 4,
            TAG_DOUBLE = 5, TAG_OCTET_STRING = 6, TAG_CHARACTER_STRING = 7, TAG_BIT_STRING = 8,
            TAG_ENUMERATED = 9, TAG_DATE = 10, TAG_TIME = 11, TAG_OBJECT_ID = 12;

        /// <summary>
        /// Writes the NPDU header: to DNET/DADR when net is not 0 (0xFFFF with no MAC is the
        /// global broadcast), asking for a reply when expectingReply.
        /// </summary>
        public static void EncodeNPDU(byte[] buf, ref int i, ushort net, byte[] mac, bool expectingReply)
        {
            buf[i++] = 0x01;
            buf[i++] = (byte)((net != 0 ? 0x20 : 0) | (expectingReply ? 0x04 : 0));
            if (net != 0)
            {
                buf[i++] = (byte)(net >> 8);
                buf[i++] = (byte)net;
                int macLen = mac == null || net == 0xFFFF ? 0 : mac.Length;
                buf[i++] = (byte)macLen;
                if (macLen > 0)
                    Array.Copy(mac, 0, buf, i, macLen);
                i += macLen;
                buf[i++] = 0xFF;
            }
        }

        /// <summary>
        /// Reads the NPDU header and returns where the APDU starts, with the source network and
        /// MAC when a router put them in (net 0 and null otherwise); -1 for a network-layer message.
        /// </summary>
        public static int DecodeNPDU(byte[] buf, out ushort srcNet, out byte[] srcMac)
        {
            srcNet = 0;
            srcMac = null;
            if (buf.Length < 2 || buf[0] != 0x01)
                return -1;
            byte control = buf[1];
            int i = 2;
            if ((control & 0x20) != 0)
                i += 3 + buf[i + 2];
            if ((control & 0x08) != 0)
            {
                srcNet = (ushort)((buf[i] << 8) | buf[i + 1]);
                srcMac = new byte[buf[i + 2]];
                Array.Copy(buf, i + 3, srcMac, 0, srcMac.Length);
                i += 3 + srcMac.Length;
            }
            if ((control & 0x20) != 0)
                i++;
            if ((control & 0x80) != 0)
                return -1;
            return i;
        }

        public static int APDUStart(byte[] buf)
        {
            ushort net;
            byte[] mac;
            return DecodeNPDU(buf, out net, out mac);
        }

        /// <summary>Confirmed-request header: segmented response accepted, more than 64 segments of up to 1476 octets.</summary>
        public static void EncodeConfirmedHeader(byte[] buf, ref int i, byte invokeId, byte service)
        {
            buf[i++] = 0x02;
            buf[i++] = 0x75;
            buf[i++] = invokeId;
            buf[i++] = service;
        }

        public static void EncodeTag(byte[] buf, ref int i, byte tag, bool context, uint len)
        {
            byte first = (byte)((context ? 0x08 : 0) | (tag < 15 ? tag << 4 : 0xF0));
            int at = i++;
            if (tag >= 15)
                buf[i++] = tag;
            if (len < 5)
                first |= (byte)len;
            else
            {
                first |= 5;
                if (len < 254)
                    buf[i++] = (byte)len;
                else
                {
                    buf[i++] = 254;
                    buf[i++] = (byte)(len >> 8);
                    buf[i++] = (byte)len;
                }
            }
            buf[at] = first;
        }

        public static void EncodeOpening(byte[] buf, ref int i, byte tag)
        {
            buf[i++] = (byte)((tag << 4) | 0x0E);
        }

        public static void EncodeClosing(byte[] buf, ref int i, byte tag)
        {
            buf[i++] = (byte)((tag << 4) | 0x0F);
        }

        static uint UnsignedLength(uint value)
        {
            return value < 0x100 ? 1u : value < 0x10000 ? 2u : value < 0x1000000 ? 3u : 4u;
        }

        static void EncodeBigEndian(byte[] buf, ref int i, uint value, uint len)
        {
            for (int b = (int)len - 1; b >= 0; b--)
                buf[i++] = (byte)(value >> (8 * b));
        }

        /// <summary>Unsigned or Enumerated value, application tagged or context tagged.</summary>
        public static void EncodeUnsigned(byte[] buf, ref int i, byte tag, bool context, uint value)
        {
            uint len = UnsignedLength(value);
            EncodeTag(buf, ref i, tag, context, len);
            EncodeBigEndian(buf, ref i, value, len);
        }

        public static void EncodeObjectId(byte[] buf, ref int i, byte tag, bool context, ushort type, uint instance)
        {
            EncodeTag(buf, ref i, tag, context, 4);
            EncodeBigEndian(buf, ref i, ((uint)type << 22) | (instance & 0x3FFFFF), 4);
        }

        public static void EncodeCharacterString(byte[] buf, ref int i, byte tag, bool context, string value)
        {
            byte[] text = Encoding.UTF8.GetBytes(value);
            EncodeTag(buf, ref i, tag, context, (uint)text.Length + 1);
            buf[i++] = 0x00;
            Array.Copy(text, 0, buf, i, text.Length);
            i += text.Length;
        }

        public static void EncodeOctetString(byte[] buf, ref int i, byte[] data)
        {
            EncodeTag(buf, ref i, TAG_OCTET_STRING, false, (uint)data.Length);
            Array.Copy(data, 0, buf, i, data.Length);
            i += data.Length;
        }

        public static void EncodeBoolean(byte[] buf, ref int i, bool value)
        {
            EncodeTag(buf, ref i, TAG_BOOLEAN, false, value ? 1u : 0u);
        }

        public static void EncodeSigned(byte[] buf, ref int i, int value)
        {
            uint len = value >= -0x80 && value < 0x80 ? 1u : value >= -0x8000 && value < 0x8000 ? 2u :
                value >= -0x800000 && value < 0x800000 ? 3u : 4u;
            EncodeTag(buf, ref i, TAG_SIGNED, false, len);
            EncodeBigEndian(buf, ref i, (uint)value, len);
        }

        public static void EncodeReal(byte[] buf, ref int i, float value)
        {
            EncodeTag(buf, ref i, TAG_REAL, false, 4);
            byte[] b = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(b);
            Array.Copy(b, 0, buf, i, 4);
            i += 4;
        }

        /// <summary>
        /// Reads a tag at i: its number, whether it is a context tag, and its length/value field
        /// (6 and 7 mark the opening and closing tags of a constructed value). i moves to the content.
        /// </summary>
        public static void DecodeTag(byte[] buf, ref int i, out byte tag, out bool context, out uint len)
        {
            byte first = buf[i++];
            tag = (byte)(first >> 4);
            if (tag == 15)
                tag = buf[i++];
            context = (first & 0x08) != 0;
            len = (uint)(first & 0x07);
            if (len == 5)
            {
                len = buf[i++];
                if (len == 254)
                {
                    len = (uint)((buf[i] << 8) | buf[i + 1]);
                    i += 2;
                }
                else if (len == 255)
                {
                    len = (uint)((buf[i] << 24) | (buf[i + 1] << 16) | (buf[i + 2] << 8) | buf[i + 3]);
                    i += 4;
                }
            }
        }

        public static bool IsOpening(byte[] buf, int i, byte tag)
        {
            return buf[i] == (byte)((tag << 4) | 0x0E);
        }

        public static bool IsClosing(byte[] buf, int i, byte tag)
        {
            return buf[i] == (byte)((tag << 4) | 0x0F);
        }

        public static uint DecodeUnsigned(byte[] buf, ref int i, uint len)
        {
            uint value = 0;
            for (uint b = 0; b < len; b++)
                value = (value << 8) | buf[i++];
            return value;
        }

        /// <summary>Decodes a context-tagged unsigned, enumerated or object identifier value.</summary>
        public static uint DecodeContextUnsigned(byte[] buf, ref int i)
        {
            byte tag;
            bool context;
            uint len;
            DecodeTag(buf, ref i, out tag, out context, out len);
            return DecodeUnsigned(buf, ref i, len);
        }

        /// <summary>
        /// Decodes one application-tagged value at i into bool, uint (Unsigned, Enumerated, Object
        /// identifier packed as type &lt;&lt; 22 | instance), int, float, double, byte[], string (also
        /// Date and Time as text), or, for a Bit string, a uint whose bit n is BACnet bit n.
        /// </summary>
        public static object DecodeApplicationValue(byte[] buf, ref int i)
        {
            byte tag;
            bool context;
            uint len;
            DecodeTag(buf, ref i, out tag, out context, out len);
            int start = i;
            i += tag == TAG_BOOLEAN ? 0 : (int)len;
            switch (tag)
            {
                case TAG_NULL:
                    return null;
                case TAG_BOOLEAN:
                    return len != 0;
                case TAG_UNSIGNED:
                case TAG_ENUMERATED:
                case TAG_OBJECT_ID:
                    return DecodeUnsigned(buf, ref start, len);
                case TAG_SIGNED:
                    {
                        uint raw = DecodeUnsigned(buf, ref start, len);
                        int shift = 32 - 8 * (int)len;
                        return (int)(raw << shift) >> shift;
                    }
                case TAG_REAL:
                case TAG_DOUBLE:
                    {
                        byte[] b = new byte[len];
                        Array.Copy(buf, start, b, 0, len);
                        if (BitConverter.IsLittleEndian)
                            Array.Reverse(b);
                        if (tag == TAG_REAL)
                            return BitConverter.ToSingle(b, 0);
                        return BitConverter.ToDouble(b, 0);
                    }
                case TAG_OCTET_STRING:
                    {
                        byte[] b = new byte[len];
                        Array.Copy(buf, start, b, 0, len);
                        return b;
                    }
                case TAG_CHARACTER_STRING:
                    return len == 0 ? "" : Encoding.UTF8.GetString(buf, start + 1, (int)len - 1);
                case TAG_BIT_STRING:
                    {
                        // BACnet bit 0 is the most significant bit of the first octet after the
                        // unused-bits count.
                        uint bits = 0;
                        int count = ((int)len - 1) * 8 - buf[start];
                        for (int bit = 0; bit < count && bit < 32; bit++)
                            if ((buf[start + 1 + bit / 8] & (0x80 >> (bit % 8))) != 0)
                                bits |= 1u << bit;
                        return bits;
                    }
                case TAG_DATE:
                    return (1900 + buf[start]) + "-" + buf[start + 1].ToString("00") + "-" + buf[start + 2].ToString("00");
                case TAG_TIME:
                    return buf[start].ToString("00") + ":" + buf[start + 1].ToString("00") + ":" + buf[start + 2].ToString("00");
            }
            return null;
        }

        /// <summary>
        /// Decodes the ComplexACK of a ReadProperty or of a ReadPropertyMultiple for one object
        /// into its property results; null when pdu holds no such acknowledgement.
        /// </summary>
        public static ArrayList DecodeReadAck(byte[] pdu, out ushort type, out uint instance)
        {
            type = 0;
            instance = 0;
            try
            {
                return DecodeResults(pdu, ref type, ref instance);
            }
            catch (IndexOutOfRangeException)
            {
                // cut short
                return null;
            }
        }

        static ArrayList DecodeResults(byte[] pdu, ref ushort type, ref uint instance)
        {
            int i = APDUStart(pdu);
            if (i < 0 || (pdu[i] & 0xF8) != 0x30)
                return null;
            byte service = pdu[i + 2];
            i += 3;
            if (service != SERVICE_READ_PROPERTY && service != SERVICE_READ_PROPERTY_MULTIPLE)
                return null;
            uint id = DecodeContextUnsigned(pdu, ref i);
            type = (ushort)(id >> 22);
            instance = id & 0x3FFFFF;
            ArrayList results = new ArrayList();
            byte propTag = 1;
            byte valueTag = 3;
            if (service == SERVICE_READ_PROPERTY_MULTIPLE)
            {
                i++; // opening tag 1, list of results
                propTag = 2;
                valueTag = 4;
            }
            while (!IsClosing(pdu, i, 1) || service == SERVICE_READ_PROPERTY)
            {
                PropertyResult result = new PropertyResult();
                result.Id = DecodeContextUnsigned(pdu, ref i);
                // The array index is the context tag after the property's, of 1 to 4 octets.
                if ((pdu[i] & 0xF8) == (((propTag + 1) << 4) | 0x08) && (pdu[i] & 0x07) <= 4)
                    result.Index = (int)DecodeContextUnsigned(pdu, ref i);
                if (IsOpening(pdu, i, valueTag))
                {
                    i++;
                    result.Values = new ArrayList();
                    while (!IsClosing(pdu, i, valueTag))
                        result.Values.Add(DecodeApplicationValue(pdu, ref i));
                }
                else
                {
                    // opening tag 5: the property access error, class and code
                    i++;
                    DecodeApplicationValue(pdu, ref i);
                    DecodeApplicationValue(pdu, ref i);
                }
                i++;
                results.Add(result);
                if (service == SERVICE_READ_PROPERTY)
                    break;
            }
            return results;
        }
    }
}
