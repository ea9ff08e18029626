/*
 * Discovers BACnet devices on a worker thread and reports each one to a Windows Forms form. A
 * Who-Is request is broadcast, and I-Am replies are collected until a quiet timeout. Devices whose
 * replies call for it then get read-all-properties requests, up to three each. Every decoded
 * device goes to the form's update delegate through Form.Invoke, and the finish delegate runs once
 * the scan ends, whether or not an exception occurred.
 */
using System;
using Timer = MacroNavigator.Timer;
using System.Windows.Forms;
using System.Threading;
using System.Collections;

namespace BACnetIntegrator
{
    class BACnetScanner
    {
        /// <summary>
        /// Set by BACnetScanDevices and read by the worker thread; a second call replaces them for
        /// any scan still running.
        /// </summary>
        private static Delegate bacNetMethod = null;
        private static Delegate bacNetFinish = null;
        private static Form bacNetForm = null;

        /// <summary>
        /// Stores the form and callbacks, then starts and returns the scanning thread without
        /// waiting for it; method must accept one device argument and finishOK none, since that is
        /// how bacNetScan invokes them.
        /// </summary>
        public static Thread BACnetScanDevices(Form form, Delegate method, Delegate finishOK)
        {
            bacNetForm = form;
            bacNetMethod = method;
            bacNetFinish = finishOK;
            Thread thread = new Thread(bacNetScan);
            thread.Start();
            return thread;
        }

      
        /// <summary>
        /// Runs on the worker thread; any exception ends the scan silently so that the finish
        /// callback still runs.
        /// </summary>
        private static void bacNetScan()
        {
            int offset;
            try
            {
                byte[] buffer = new byte[1500];

                // The Who-Is carries the configured device-instance range; offset is the encoded
                // length that gets sent.
                offset = BACnet.BACnetDevice.EncodeWhoIs(ref buffer, Configuration.Current.LowLimit, Configuration.Current.HighLimit);
                // With no broadcast addresses configured, the global limited broadcast is used and
                // stored back into the shared configuration.
                if (Communication.Configuration.Current.BroadcastIPs == null || Communication.Configuration.Current.BroadcastIPs.Length == 0)
                    Communication.Configuration.Current.BroadcastIPs = new string[] { "255.255.255.255" };
                foreach (string ip in Communication.Configuration.Current.BroadcastIPs)
                    Communication.Connection.BACnetSendPDU(ip, buffer, offset);

                // Discovery ends once this timeout passes with no new device, because each decoded
                // I-Am restarts the timer.
                Timer timer = new Timer(Communication.Configuration.Current.BACnetTimeout);
                ArrayList devicesWithAddress = new ArrayList();

                do
                {
                    string addr = null;                    
                    offset = Communication.Connection.BACnetReceivePDU(ref buffer, ref addr);
                    // A receive that yields no data ends discovery at once, even if time remains.
                    if (offset > 0)
                    {
                        BACnet.BACnetDevice device;
                        bool needProperty = false;
                        device = BACnet.BACnetDevice.DecodeIAm(buffer, addr, ref needProperty);
                        if (device != null)
                        {
                            bacNetForm.Invoke(bacNetMethod, new Object[] { device });
                            timer.Reset();
                        }
                        // Only devices flagged by DecodeIAm are queued for the property-read
                        // phase.
                        if (needProperty)
                            devicesWithAddress.Add(device);
                    }
                    else
                        break;
                } while (!timer.IsElapsed);

                // Per queued device, the number of read requests sent; the value 3 marks it
                // finished, either after three tries or when its answer was matched.
                byte[] scanned = new byte[devicesWithAddress.Count];
                for (int i = 0; i < scanned.Length; i++)
                    scanned[i] = 0;

                int nextToScan = 0;
                // Counts devices asked at least once whose answer has not yet been matched.
                int waitForRead = 0;
                while (nextToScan < devicesWithAddress.Count)
                {
                    int i;
                    // Skips finished devices, wrapping round; if a full pass finds none below 3,
                    // every device is done.
                    for (i = 0; i < devicesWithAddress.Count; i++)
                    {
                        if (scanned[nextToScan] < 3)
                            break;
                        else
                        {
                            nextToScan++;
                            if (nextToScan >= devicesWithAddress.Count)
                                nextToScan = 0;
                        }
                    }
                    if (i >= devicesWithAddress.Count) // all devices scanned
                        break;

                    BACnet.BACnetDevice device = (BACnet.BACnetDevice)devicesWithAddress[nextToScan];

                    offset = device.EncodeReadDeviceAllProperties(ref buffer);
                    Communication.Connection.BACnetSendPDU(device.IP, buffer, offset);
                    // Example with two silent devices: requests go A, B, A, B, A, B, both counts
                    // reach 3, the loop ends and waitForRead stays 2.
                    if (scanned[nextToScan] == 0)
                        waitForRead++;
                    scanned[nextToScan]++;

                    string addressFrom = null;
                    // One receive per request; the reply may come from any queued device, so it is
                    // matched through its invoke data rather than assumed to be from the device
                    // just asked.
                    offset = Communication.Connection.BACnetReceivePDU(ref buffer, ref addressFrom);
                    if (offset > 0)
                    {
                        BACnet.BACnetDevice deviceResponse = null;
                        BACnet.BACnetObject objectResponse = null;
                        if (BACnet.BACnetInvoke.GetObjectByInvoke(buffer, out deviceResponse, out objectResponse) == BACnet.BACNET_COMMUNICATE.READ_DEVICE_ACK)
                            if (deviceResponse != null && objectResponse == null)
                            {
                                deviceResponse.DecodeReadDeviceAllProperties(buffer);
                                bacNetForm.Invoke(bacNetMethod, new Object[] { deviceResponse });
                                int index = devicesWithAddress.IndexOf(deviceResponse);
                                if (index >= 0)
                                {
                                    scanned[index] = 3;
                                    waitForRead--;                                    
                                }
                            }
                    }
                    nextToScan++;
                    if (nextToScan >= devicesWithAddress.Count)
                        nextToScan = 0;
                }
                // Late answers from devices asked but still unmatched are collected until all
                // arrive or a fresh timeout passes.
                if (waitForRead > 0) // not all devices responded, lost PDU?
                {
                    timer = new Timer(Communication.Configuration.Current.BACnetTimeout);
                    do
                    {
                        string addressFrom = null;
                        offset = Communication.Connection.BACnetReceivePDU(ref buffer, ref addressFrom);
                        if (offset > 0)
                        {
                            BACnet.BACnetDevice deviceResponse = null;
                            BACnet.BACnetObject objectResponse = null;
                            if (BACnet.BACnetInvoke.GetObjectByInvoke(buffer, out deviceResponse, out objectResponse) == BACnet.BACNET_COMMUNICATE.READ_DEVICE_ACK)
                                if (deviceResponse != null && objectResponse == null)
                                {
                                    deviceResponse.DecodeReadDeviceAllProperties(buffer);
                                    bacNetForm.Invoke(bacNetMethod, new Object[] { deviceResponse });
                                    int index = devicesWithAddress.IndexOf(deviceResponse);
                                    if (index >= 0)
                                            waitForRead--;
                                }
                        }
                    }
                    while ((waitForRead > 0) && !timer.IsElapsed);
                }
            }
            catch (Exception)
            {
            }
            // Reached after success or a swallowed exception, so the form always learns the scan
            // finished.
            bacNetForm.Invoke(bacNetFinish);
        }


    }

}
