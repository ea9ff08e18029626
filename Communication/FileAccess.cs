namespace Communication.FileAccess
{
    /// <summary>
    /// Function codes of the firmware transfer. READ_DEVICE_INFO gives the same 18-byte reply as
    /// the INFORMATION request 0x11; NEGOTIATION carries the challenge, the packet count and the
    /// firmware packets; the device answers each of them with ACK.
    /// </summary>
    public enum FileTransferFunction : byte
    {
        READ_DEVICE_INFO = 0x11,
        NEGOTIATION = 0x7B,
        ACK = 0x7A
    }
}
