// STAND-IN: the controller's side of the product's request frames, kept in memory. Part of
// stubs/DeviceSimulator, which stands in for a controller on this machine.
using System;
using System.Collections.Generic;
using System.IO;

namespace DeviceSimulator
{
    /// <summary>
    /// Answers one request frame (without its CRC) as the controller would, keeping what it is
    /// sent: registers, uploaded files, password, version, clock, web page, firmware, speed and
    /// override slots. Errors are answered as address, function | 0x80, code.
    /// </summary>
    public class Device
    {
        public const byte NEGOTIATION = 0x7B, ACK = 0x7A;

        public string Name, AppName, Password;
        public byte Address;
        public byte[] FirmwareVersion = { 1, 0, 0, 0, 0 };
        /// <summary>Registers that can be read below 0x8000; the I/O lies from 0x8000 on.</summary>
        public int Registers = 256;
        /// <summary>Two bytes per register address, stored as they arrive.</summary>
        public byte[] Memory = new byte[0x20000];
        /// <summary>Uploaded files by upload mode: 0 project, 2 regsdefvals, 3 alarms, 5 regsdescr, 7 menuctrl, 9 bacnetconf.</summary>
        public Dictionary<byte, MemoryStream> Files = new Dictionary<byte, MemoryStream>();
        public byte[] Version = new byte[16], Clock = new byte[7];
        public MemoryStream WebPage = new MemoryStream();
        public byte[] Firmware;
        public int FirmwareLength = -1, Speed = -1;
        public byte[][] Overrides = new byte[32][];
        public string DumpFolder;

        static readonly string[] FileNames = { "project", null, "regsdefvals", "alarms", null, "regsdescr", null, "menuctrl", null, "bacnetconf" };
        int upload = -1, lastPacket = -1, firmwarePackets;
        uint challenge;
        bool negotiated;
        DateTime unlockedUntil;
        Random random = new Random();

        public Device(string name, string appName, byte address, string password)
        {
            Name = name;
            AppName = appName;
            Address = address;
            Password = password;
        }

        bool Locked
        {
            get { return Password != "" && DateTime.Now > unlockedUntil; }
        }

        internal void Log(string text)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + text);
        }

        void Dump(string file, byte[] data)
        {
            Log("holds " + file + ", " + data.Length + " bytes");
            if (DumpFolder != null)
                File.WriteAllBytes(Path.Combine(DumpFolder, file), data);
        }

        byte[] Reply(params byte[] b)
        {
            return b;
        }

        byte[] Error(byte function, byte code)
        {
            return Reply(Address, (byte)(function | 0x80), code);
        }

        static void PutName(byte[] reply, string text)
        {
            for (int i = 0; i < 11; i++)
                reply[7 + i] = i < text.Length ? (byte)text[i] : (byte)0;
        }

        /// <summary>
        /// Returns the reply to the frame f of n bytes, or null when it is not for this device.
        /// A frame tunnelled over BACnet reaches the device whatever its address byte.
        /// </summary>
        public byte[] Handle(byte[] f, int n, bool tunnelled)
        {
            if (n < 2 || (!tunnelled && f[0] != Address))
                return null;
            lock (this)
            {
                if (!Locked && Password != "")
                    unlockedUntil = DateTime.Now.AddSeconds(10);
                byte[] r;
                switch (f[1])
                {
                    case 0x11:
                        r = new byte[18];
                        r[0] = Address;
                        r[1] = 0x11;
                        Array.Copy(FirmwareVersion, 0, r, 2, 5);
                        PutName(r, Name);
                        return r;
                    case 0x7C:
                        r = new byte[18];
                        r[0] = Address;
                        r[1] = 0x7C;
                        PutName(r, AppName);
                        return r;
                    case 0x03:
                        return ReadRegisters(f, n);
                    case 0x10:
                        return WriteRegisters(f, n);
                    case 0x06:
                        if (n < 6)
                            return Error(f[1], 3);
                        Memory[((f[2] << 8) | f[3]) * 2] = f[4];
                        Memory[((f[2] << 8) | f[3]) * 2 + 1] = f[5];
                        Log("register 0x" + ((f[2] << 8) | f[3]).ToString("X4") + " = " + ((f[4] << 8) | f[5]));
                        return Reply(f[0], f[1], f[2], f[3], f[4], f[5]);
                    case 0x7F:
                        return Upload(f, n);
                    case 0x7D:
                        Array.Copy(f, 2, Version, 0, Math.Min(16, n - 2));
                        // The version name uploaded is the application name the device reports (0x7C).
                        AppName = System.Text.Encoding.ASCII.GetString(Version).Split('\0')[0];
                        Log("version set");
                        return Reply(Address, 0x7D);
                    case 0x4E:
                        Array.Copy(f, 2, Clock, 0, Math.Min(7, n - 2));
                        Log("clock set to " + BitConverter.ToString(Clock));
                        return Reply(Address, 0x4E);
                    case 0x4A:
                        if (n < 6)
                            return Error(f[1], 3);
                        WebPage.Position = BitConverter.ToUInt32(f, 2);
                        // An upload that starts again at offset 0 is a new page.
                        if (WebPage.Position == 0)
                            WebPage.SetLength(0);
                        WebPage.Write(f, 6, n - 6);
                        Dump("webpage.mcw", WebPage.ToArray());
                        return Reply(f[0], f[1], f[2], f[3], f[4], f[5]);
                    case 0x4B:
                        return ReadOverrides(f, n);
                    case 0x4C:
                        return WriteOverride(f, n);
                    case 0x7E:
                        Speed = f[2];
                        Log("speed index set to " + Speed);
                        return Reply(Address, 0x7E, f[2]);
                    case NEGOTIATION:
                        return FirmwareTransfer(f, n);
                }
                return Error(f[1], 1);
            }
        }

        byte[] ReadRegisters(byte[] f, int n)
        {
            int address = (f[2] << 8) | f[3];
            int count = Math.Min((f[4] << 8) | f[5], 126);
            if (address < 0x8000)
                count = Math.Max(0, Math.Min(count, Registers - address));
            byte[] r = new byte[3 + count * 2];
            r[0] = Address;
            r[1] = 0x03;
            r[2] = (byte)(count * 2);
            Array.Copy(Memory, address * 2, r, 3, count * 2);
            return r;
        }

        byte[] WriteRegisters(byte[] f, int n)
        {
            int address = (f[2] << 8) | f[3];
            int count = (f[4] << 8) | f[5];
            if (n < 7 + count * 2 || (address < 0x8000 && address + count > Registers))
                return Error(f[1], 2);
            Array.Copy(f, 7, Memory, address * 2, count * 2);
            Log("registers " + address + ".." + (address + count - 1) + " written");
            return Reply(f[0], f[1], f[2], f[3], f[4], f[5]);
        }

        byte[] Upload(byte[] f, int n)
        {
            byte command = n > 2 ? f[2] : (byte)0xFF;
            switch (command)
            {
                case 0x0F:
                    if (PasswordMatches(f, n))
                    {
                        unlockedUntil = DateTime.Now.AddSeconds(10);
                        return Reply(Address, 0x7F, 0x0F);
                    }
                    Log("wrong password");
                    return Reply(Address, 0xFF, 3);
                case 0x0E:
                    if (Locked)
                        return Reply(Address, 0xFF, 4);
                    Password = System.Text.Encoding.ASCII.GetString(f, 3, Math.Min(8, n - 3)).TrimEnd('\0');
                    Log("new password set");
                    return Reply(Address, 0x7F, 0x0E);
                case 0x01:
                    if (upload < 0)
                        return Reply(Address, 0xFF, 2);
                    int start = 3;
                    if (!Name.StartsWith("ELP07") && !Name.StartsWith("ELP09") && !Name.StartsWith("ELP10"))
                    {
                        // A packet sent again after a lost reply is acknowledged without storing it twice.
                        start = 4;
                        if (f[3] == lastPacket)
                            return Reply(Address, 0x7F, 0x01);
                        lastPacket = f[3];
                    }
                    Files[(byte)upload].Write(f, start, n - start);
                    return Reply(Address, 0x7F, 0x01);
                case 4:
                case 6:
                case 8:
                case 10:
                    foreach (KeyValuePair<byte, MemoryStream> file in Files)
                        if (file.Key < command && file.Key >= command - (command == 4 ? 4 : 1))
                            Dump(FileNames[file.Key], file.Value.ToArray());
                    upload = -1;
                    return Reply(Address, 0x7F, command);
                case 0:
                case 2:
                case 3:
                case 5:
                case 7:
                case 9:
                    if (Locked)
                        return Reply(Address, 0xFF, 4);
                    upload = command;
                    lastPacket = -1;
                    Files[command] = new MemoryStream();
                    return Reply(Address, 0x7F, command);
            }
            return Reply(Address, 0xFF, 1);
        }

        bool PasswordMatches(byte[] f, int n)
        {
            for (int i = 0; i < 8; i++)
            {
                byte expected = i < Password.Length ? (byte)Password[i] : (byte)0;
                if (3 + i >= n || f[3 + i] != expected)
                    return false;
            }
            return true;
        }

        byte[] FirmwareTransfer(byte[] f, int n)
        {
            if (n < 5 || f[2] != 0x1F || f[3] != 0xBA)
                return Error(f[1], 3);
            byte step = f[4];
            switch (step)
            {
                case 0x90:
                    challenge = (uint)random.Next();
                    negotiated = false;
                    byte[] r = Reply(Address, ACK, 0x1F, 0xBA, 0x90, 0, 0, 0, 0);
                    Array.Copy(BitConverter.GetBytes(challenge), 0, r, 5, 4);
                    return r;
                case 0x91:
                    if (n < 9 || BitConverter.ToUInt32(f, 5) != (challenge ^ 0xFFFFFFFF))
                        return Error(f[1], 4);
                    negotiated = true;
                    break;
                case 0x92:
                    if (!negotiated)
                        return Error(f[1], 4);
                    firmwarePackets = f[5] | (f[6] << 8);
                    Firmware = new byte[firmwarePackets * 256];
                    FirmwareLength = 0;
                    break;
                case 0x93:
                    int packet = f[5] | (f[6] << 8);
                    if (Firmware == null || packet >= firmwarePackets)
                        return Error(f[1], 2);
                    Array.Copy(f, 7, Firmware, packet * 256, n - 7);
                    FirmwareLength = Math.Max(FirmwareLength, packet * 256 + n - 7);
                    if (packet == firmwarePackets - 1)
                    {
                        byte[] image = new byte[FirmwareLength];
                        Array.Copy(Firmware, image, FirmwareLength);
                        Dump("firmware.bin", image);
                    }
                    break;
                default:
                    return Error(f[1], 3);
            }
            return Reply(Address, ACK, 0x1F, 0xBA, step);
        }

        /// <summary>
        /// The slots from index f[2] on, as many as fit one reply: an empty slot is one byte 0xFF,
        /// a used one its 14-byte record.
        /// </summary>
        byte[] ReadOverrides(byte[] f, int n)
        {
            MemoryStream r = new MemoryStream();
            r.WriteByte(f[0]);
            r.WriteByte(0x4B);
            r.WriteByte(0);
            byte count = 0;
            for (int i = f[2]; i < Overrides.Length && r.Length < 200; i++, count++)
            {
                if (Overrides[i] == null)
                    r.WriteByte(0xFF);
                else
                    r.Write(Overrides[i], 0, 14);
            }
            byte[] reply = r.ToArray();
            reply[2] = count;
            return reply;
        }

        byte[] WriteOverride(byte[] f, int n)
        {
            if (n == 3 && f[2] == 0xFF)
            {
                Overrides = new byte[Overrides.Length][];
                Log("overrides reset");
            }
            else if (n >= 4 && f[2] < Overrides.Length && f[3] == 0xFF)
            {
                Overrides[f[2]] = null;
                Log("override " + f[2] + " removed");
            }
            else if (n == 17 && f[2] < Overrides.Length)
            {
                Overrides[f[2]] = new byte[14];
                Array.Copy(f, 3, Overrides[f[2]], 0, 14);
                Log("override " + f[2] + " written");
            }
            else
                return Reply(f[0], 0xCC, 2);
            return Reply(f[0], 0x4C, 0);
        }
    }
}
