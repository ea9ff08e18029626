// STAND-IN: DeviceSimulator stands in for the programmable controller that the product's tools
// talk to. No controller is attached on this machine, so this console program answers the
// product's request frames over UDP and TCP on a loopback address, over a serial
// pseudo-terminal, and over BACnet/IP, keeping in memory what it is sent.
using System;
using System.Threading;

namespace DeviceSimulator
{
    public class Program
    {
        const string Usage =
            "use: DeviceSimulator.exe [--name ELP11-SIM] [--app APP] [--addr 1] [--password PW]\n" +
            "                         [--ip 127.0.0.2] [--port 502] [--bacnet-port 47808] [--serial PATH]\n" +
            "                         [--registers 256] [--version 1.0.0.0.0] [--dump FOLDER]";

        public static int Main(string[] args)
        {
            string name = "ELP11-SIM", app = "APP", password = "", ip = "127.0.0.2", serial = null, dump = null;
            byte addr = 1;
            int port = 502, bacnetPort = 47808, registers = 256;
            string version = "1.0.0.0.0";
            try
            {
                for (int i = 0; i < args.Length; i += 2)
                {
                    string value = args[i + 1];
                    switch (args[i])
                    {
                        case "--name": name = value; break;
                        case "--app": app = value; break;
                        case "--addr": addr = byte.Parse(value); break;
                        case "--password": password = value; break;
                        case "--ip": ip = value; break;
                        case "--port": port = int.Parse(value); break;
                        case "--bacnet-port": bacnetPort = int.Parse(value); break;
                        case "--serial": serial = value; break;
                        case "--registers": registers = int.Parse(value); break;
                        case "--version": version = value; break;
                        case "--dump": dump = value; break;
                        default: throw new ArgumentException(args[i]);
                    }
                }
            }
            catch (Exception)
            {
                Console.WriteLine(Usage);
                return 1;
            }

            Device device = new Device(name, app, addr, password);
            device.Registers = registers;
            device.DumpFolder = dump;
            device.FirmwareVersion = Array.ConvertAll(version.Split('.'), byte.Parse);
            new Links(device, ip, port, serial);
            new BACnetLink(device, ip, bacnetPort);
            Console.WriteLine("Device " + name + " (application " + app + ", address " + addr + ") on " + ip +
                ": UDP and TCP port " + port + ", BACnet/IP port " + bacnetPort + (serial != null ? ", serial " + serial : ""));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
