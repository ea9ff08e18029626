/*
 * Runs a background test session against a connected controller. Start resets the project's
 * variables and pins and launches one polling thread; Exit, Stop and Restart abort that thread and
 * wait until PrivoMex.Configuration.InTest goes false. The thread opens the port and checks the
 * device name and application version against the project. When IO emulation is on, it seeds
 * emulated inputs. It then loops, sleeping 500 ms between cycles: it writes any queued variable
 * value, resends the emulated input word, reads every variable and reads the device outputs into
 * the output pins. SetValue and SetIO only store values in static fields that the polling thread
 * sends on its next cycle.
 */
namespace PrivoMex
{
    using Communication;
    using System;
    using System.Collections;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// All session state lives in static fields, so only one test session exists at a time. The
    /// public methods write these fields from the caller's thread, and the single polling thread
    /// reads them.
    /// </summary>
    public class Test
    {
        /// <summary>
        /// Kept across Restart, which passes null to Start, so Start must first be called with a
        /// non-null project.
        /// </summary>
        private static Project proj;
        /// <summary>
        /// Project variables ordered by their Index. Position n matches the nth two-word slot read
        /// from the device, which starts at word offset 2n.
        /// </summary>
        private static ArrayList regsList;
        private static ArrayList InputsList;
        private static ArrayList OutputsList;
        /// <summary>
        /// The code reads these counts as follows: [0] digital inputs and [1] analog inputs, in
        /// that order in InputsList; [2] digital outputs and [3] analog outputs, in that order in
        /// OutputsList.
        /// </summary>
        private static int[] noIO;
        /// <summary>
        /// Pending variable write. SetValue fills address and setVal and raises this flag last; the
        /// polling thread reads the two values only after seeing the flag.
        /// </summary>
        private static bool isSetVal = false;
        private static int address;
        private static int setVal;
        /// <summary>
        /// Emulated input word that the polling thread resends on every cycle while IO emulation is
        /// on. SetIO fills these fields, and the startup seeding pass also leaves its last written
        /// address and value in them.
        /// </summary>
        private static bool digitalIO;
        private static int addressIO;
        private static int setValIO;
        /// <summary>
        /// Invoked on the main form to switch the display between Edit, Test and Offline. Like
        /// proj, it is kept across Restart.
        /// </summary>
        private static UpdateMode updateMode;
        private static Thread thread;

        /// <summary>
        /// Aborts the polling thread and blocks, checking every 100 ms, until the thread's catch
        /// block or abortFromThread clears InTest. If the thread has already ended, one of those
        /// has already cleared the flag, so the wait ends at once. Unlike Stop, it leaves the
        /// form's mode unchanged.
        /// </summary>
        public static void Exit()
        {
            if (thread != null)
            {
                // Abort raises ThreadAbortException inside run, and the outer catch (Exception)
                // handles it by closing the port and clearing InTest.
                thread.Abort();
                while (PrivoMex.Configuration.InTest)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Same abort and wait as Exit, then starts a new session. Start keeps the stored project
        /// and mode delegate because both arguments are null, and the log graph form passed on is
        /// null.
        /// </summary>
        public static void Restart()
        {
            if (thread != null)
            {
                thread.Abort();
                while (PrivoMex.Configuration.InTest)
                {
                    Thread.Sleep(100);
                }
            }
            Start(null, null, null);
        }

        /// <summary>
        /// Turns a change to one emulated input pin into the address and raw value the polling
        /// thread writes next cycle. A digital pin is packed with the other pins of its 16-pin
        /// word, because the write sends a whole word. An analog pin is scaled and placed after all
        /// the digital words.
        /// </summary>
        public static void SetIO(IOPin iopin, int val)
        {
            int word;
            if (iopin.IOType == IOType.DI)
            {
                word = 0;
                // Pins 0..15 form word 0, pins 16..31 form word 1, and so on.
                int wordIndex = iopin.Nr / 0x10;
                // Walks down from the upper bound to the word's first pin, shifting left before
                // each bit, so the lowest-numbered pin lands in bit 0. Only the changed pin uses
                // val instead of its current value. Example: with noIO[0] = 20 and pin 18, the
                // loop starts at min(32, 19) = 19 and visits pins 19..16, so pin 18 becomes bit 2.
                for (int i = Math.Min((wordIndex * 0x10) + 0x10, noIO[0] - 1); i >= (wordIndex * 0x10); i--)
                {
                    word = word << 1;
                    if (i == iopin.Nr)
                    {
                        // val is ORed in without a mask, so it must be 0 or 1 to affect only this
                        // pin's bit.
                        word |= val;
                        continue;
                    }
                    word |= ((IOPin) InputsList[i]).GetValue();
                }
                setValIO = word;
                addressIO = iopin.Nr / 0x10;
                digitalIO = true;
            }
            else
            {
                // Only the first five characters choose the analog layout; names of four
                // characters or fewer are compared whole.
                string deviceName = proj.DeviceName;
                if (proj.DeviceName.Length > 4)
                {
                    deviceName = proj.DeviceName.Substring(0, 5);
                }
                // Rounded-up count of 16-bit words used by the digital inputs: 20 pins give (19 /
                // 16) + 1 = 2. With no digital pins the formula still gives 1, because -1 / 16
                // truncates to 0 in C#, so the next step forces 0.
                int digitalWords = ((noIO[0] - 1) / 0x10) + 1;
                if (noIO[0] == 0)
                {
                    digitalWords = 0;
                }
                // For these three names each analog input takes one word. With 20 digital pins,
                // analog pin Nr 22 maps to 2 + 2 = 4. Otherwise each input takes two words and the
                // same pin maps to 2 + 4 = 6.
                if (((deviceName == "ELP07") || (deviceName == "ELP09")) || (deviceName == "ELP10"))
                {
                    addressIO = digitalWords + (iopin.Nr - noIO[0]);
                }
                else
                {
                    addressIO = digitalWords + ((iopin.Nr - noIO[0]) * 2);
                }
                // The pin value is scaled into the device's raw units by scaleIO and translateIO;
                // the int cast truncates the float result toward zero.
                setValIO = (int) ((val * iopin.scaleIO) + iopin.translateIO);
                digitalIO = false;
            }
        }

        /// <summary>
        /// The value is only queued here. The polling thread clears the flag when it starts the
        /// write on its next cycle and sets it again if the write fails.
        /// </summary>
        public static void SetValue(int addr, int val)
        {
            address = addr;
            setVal = val;
            isSetVal = true;
        }

        /// <summary>
        /// Resets per-session state and starts the polling thread. A null p or um keeps the
        /// previous project or delegate, which is how Restart reuses them. Clearing isSetVal drops
        /// any value queued by SetValue before this call.
        /// </summary>
        public static void Start(Project p, UpdateMode um, VariableLogGraphForm vlgf)
        {
            if (p != null)
            {
                proj = p;
            }
            if (um != null)
            {
                updateMode = um;
            }
            // Set before the thread starts, so Exit, Stop or Restart called right afterwards
            // always waits for the thread to clear it.
            PrivoMex.Configuration.InTest = true;
            isSetVal = false;
            ArrayList list = new ArrayList();
            // For variables, TestInit resets each register entry, and the variable is collected
            // for ordering below. For every other object, TestInit resets its input and output
            // pins.
            foreach (PrivoMex.Object obj in proj.Objects)
            {
                if (obj.ObjType == ObjectType.Variable)
                {
                    list.Add(obj);
                    foreach (VarValue value in ((Variable) obj).Regs)
                    {
                        value.TestInit();
                    }
                    continue;
                }
                foreach (IOPin pin in obj.I_list)
                {
                    pin.TestInit();
                }
                foreach (IOPin pin in obj.O_list)
                {
                    pin.TestInit();
                }
            }
            // SetIO and the polling thread index these lists by pin number.
            InputsList = proj.I_list;
            OutputsList = proj.O_list;
            noIO = proj.noIO;
            foreach (IOPin pin in InputsList)
            {
                pin.TestInit();
            }
            foreach (IOPin pin in OutputsList)
            {
                pin.TestInit();
            }
            // Builds regsList in Index order. For each i from 0 to count - 1, the first variable
            // whose Index is i is added. A variable with a duplicate Index, or an Index outside
            // that range, is left out, and later variables move up. Example: Indexes 2, 0, 1 give
            // the order 0, 1, 2.
            regsList = new ArrayList();
            for (int i = 0; i < list.Count; i++)
            {
                foreach (Variable variable in list)
                {
                    if (variable.Index == i)
                    {
                        regsList.Add(variable);
                        break;
                    }
                }
            }
            // The same ordered list is later passed to StoreValues on every successful read cycle.
            PrivoMex.LogValues.NewLog(regsList, vlgf);
            thread = new Thread(new ThreadStart(Test.run));
            thread.Start();
        }

        /// <summary>
        /// Like Exit, but then returns the main form to Edit mode and repaints it. Nothing happens
        /// if Start has never created a thread.
        /// </summary>
        public static void Stop()
        {
            if (thread != null)
            {
                thread.Abort();
                while (PrivoMex.Configuration.InTest)
                {
                    Thread.Sleep(100);
                }
                // Calls SetMode directly, while the polling thread goes through Invoke for its
                // mode changes.
                proj.mainForm.SetMode(Mode.Edit);
                proj.mainForm.panelMain.Invalidate();
            }
        }

        /// <summary>
        /// Ends the session from the polling thread itself after a failed handshake. The caller
        /// returns right afterwards, which ends the thread.
        /// </summary>
        private static void abortFromThread()
        {
            // Cleared first, so a thread waiting on this flag in Exit, Stop or Restart is released
            // before the form handles the mode change.
            PrivoMex.Configuration.InTest = false;
            Communication.Connection.Close();
            // The switch to Edit goes through Invoke on the main form rather than a direct call
            // from this thread.
            proj.mainForm.Invoke(updateMode, new object[] { Mode.Edit });
            proj.mainForm.panelMain.Invalidate();
        }

        /// <summary>
        /// Body of the polling thread. Each pass of the outer loop is one connection: open,
        /// identify, verify the application, seed emulated inputs, then poll. Breaking out of the
        /// polling loop on linkLost closes the port and starts a new pass. A failed handshake
        /// returns through abortFromThread. Any exception that escapes, including the abort from
        /// Exit, Stop or Restart, lands in the outer catch.
        /// </summary>
        private static void run()
        {
            try
            {
                while (true)
                {
                    bool opened;
                    // packetNo restarts at 0 on every new connection.
                    byte packetNo = 0;
                    bool oneWordAnalogs = false;
                    string deviceName = proj.DeviceName;
                    if (proj.DeviceName.Length > 4)
                    {
                        deviceName = proj.DeviceName.Substring(0, 5);
                    }
                    // Same five-character name test as SetIO, decided once per connection.
                    if (((deviceName == "ELP07") || (deviceName == "ELP09")) || (deviceName == "ELP10"))
                    {
                        oneWordAnalogs = true;
                    }
                    try
                    {
                        // ComOpen may throw or return false. Either way the session ends with a
                        // message box shown through Invoke.
                        opened = Communication.Connection.ComOpen(false);
                    }
                    catch (Exception exception)
                    {
                        proj.mainForm.Invoke(proj.mainForm.DShowMessageBox, new string[] { exception.Message });
                        abortFromThread();
                        return;
                    }
                    if (!opened)
                    {
                        proj.mainForm.Invoke(proj.mainForm.DShowMessageBox, new string[] { "Can't open communication port!\nPlease check connection." });
                        abortFromThread();
                        return;
                    }
                    // The display switches to Test as soon as the port opens, before the device
                    // has been identified.
                    proj.mainForm.Invoke(updateMode, new object[] { Mode.Test });
                    byte[] buffer = new byte[0x800];
                    int length = 0;
                    int tries = 0;
                    // Identification request: device address, then command byte 0x11. Only a reply
                    // of exactly 0x12 bytes is accepted. Any other length, or an exception from
                    // Send or Receive, counts as a failed try, and three failures end the session.
                    do
                    {
                        buffer[0] = Communication.Configuration.Current.DeviceAddr;
                        buffer[1] = 0x11;
                        try
                        {
                            Communication.Connection.Send(buffer, 2, packetNo);
                            length = Communication.Connection.Receive(ref buffer, packetNo);
                        }
                        catch (Exception)
                        {
                            length = 0;
                        }
                        // The sequence byte packetNo is passed to every Send and Receive and is
                        // incremented after each exchange. It wraps at 256.
                        packetNo = (byte) (packetNo + 1);
                        if (length != 0x12)
                        {
                            tries++;
                        }
                    }
                    while ((length != 0x12) && (tries < 3));
                    if (length != 0x12)
                    {
                        proj.mainForm.Invoke(proj.mainForm.DShowMessageBox, new string[] { "Can't connect to device!\nPlease check connection." });
                        abortFromThread();
                        return;
                    }
                    // The device name runs from byte 7 up to the first 0x00 or 0xFF, or to the end
                    // of the 0x12-byte reply, so it is at most 11 characters. Example: name bytes
                    // at 7..11 followed by 0 at byte 12 give a 5-character name.
                    int index = 7;
                    while (index < 0x12)
                    {
                        if ((buffer[index] == 0xff) || (buffer[index] == 0))
                        {
                            break;
                        }
                        index++;
                    }
                    string connectedName = Encoding.ASCII.GetString(buffer, 7, index - 7);
                    // The names must match exactly, and a name shorter than 3 characters on either
                    // side is rejected even if the two are equal.
                    if (((proj.DeviceName.Length < 3) || (connectedName.Length < 3)) || (proj.DeviceName != connectedName))
                    {
                        proj.mainForm.Invoke(proj.mainForm.DShowMessageBox, new string[] { "Connected device is different then project!\n\rConnected device name: " + connectedName + "\n\rDevice in project: " + proj.DeviceName });
                        abortFromThread();
                        return;
                    }
                    // Second handshake with command byte 0x7c, using the same three tries and the
                    // same 0x12-byte reply rule. Its text is parsed from byte 7 the same way.
                    tries = 0;
                    do
                    {
                        buffer[0] = Communication.Configuration.Current.DeviceAddr;
                        buffer[1] = 0x7c;
                        try
                        {
                            Communication.Connection.Send(buffer, 2, packetNo);
                            length = Communication.Connection.Receive(ref buffer, packetNo);
                        }
                        catch (Exception)
                        {
                            length = 0;
                        }
                        packetNo = (byte) (packetNo + 1);
                        if (length != 0x12)
                        {
                            tries++;
                        }
                    }
                    while ((length != 0x12) && (tries < 3));
                    if (length != 0x12)
                    {
                        proj.mainForm.Invoke(proj.mainForm.DShowMessageBox, new string[] { "Can't get information about application!\nPlease check connection." });
                        abortFromThread();
                        return;
                    }
                    index = 7;
                    while (index < 0x12)
                    {
                        if ((buffer[index] == 0xff) || (buffer[index] == 0))
                        {
                            break;
                        }
                        index++;
                    }
                    string deviceVersion = Encoding.ASCII.GetString(buffer, 7, index - 7);
                    // A VersionForm is created only to read VersionName from version.hex in the
                    // project folder, for comparison with the text the device reported.
                    VersionForm form = new VersionForm(Project.ProjectFolder + "version.hex", proj.Name);
                    if (form.VersionName != deviceVersion)
                    {
                        proj.mainForm.Invoke(proj.mainForm.DShowMessageBox, new string[] { "Connected device have different application then current project!\n\rApplication readed from device: " + deviceVersion + "\n\rCurrent project application: " + form.VersionName });
                        abortFromThread();
                        return;
                    }
                    form.Dispose();
                    // Seeds every emulated input on the device from the pins' current values
                    // before polling starts: first the packed digital words, then each analog
                    // input. Because addressIO and setValIO are the shared fields, they afterwards
                    // hold the last value written here. The polling loop resends that value until
                    // SetIO changes them.
                    if (PrivoMex.Configuration.EmulateIO && ((noIO[0] + noIO[1]) > 0))
                    {
                        // (noIO[0] + 15) / 16 is the rounded-up digital word count: 20 pins give 2
                        // words, 0 pins give none.
                        for (addressIO = 0; addressIO < ((noIO[0] + 15) / 0x10); addressIO++)
                        {
                            setValIO = 0;
                            // Bits are packed the same way as in SetIO, from the highest pin down,
                            // so the word's first pin ends up in bit 0.
                            index = Math.Min((addressIO * 0x10) + 0x10, noIO[0] - 1);
                            while (index >= (addressIO * 0x10))
                            {
                                setValIO = setValIO << 1;
                                IOPin pin = (IOPin) InputsList[index];
                                setValIO |= pin.GetValue();
                                index--;
                            }
                            tries = 0;
                            do
                            {
                                // Write request: command 6, then an address with high byte 0x80
                                // and low byte addressIO, then the value high byte first. Only the
                                // low 16 bits of setValIO go out.
                                buffer[0] = Communication.Configuration.Current.DeviceAddr;
                                buffer[1] = 6;
                                buffer[2] = 0x80;
                                buffer[3] = (byte) addressIO;
                                buffer[4] = (byte) (setValIO >> 8);
                                buffer[5] = (byte) setValIO;
                                try
                                {
                                    Communication.Connection.Send(buffer, 6, packetNo);
                                    length = Communication.Connection.Receive(ref buffer, packetNo);
                                }
                                catch (Exception)
                                {
                                    length = 0;
                                }
                                packetNo = (byte) (packetNo + 1);
                                // A reply of at least 3 bytes that echoes command 6 counts as
                                // success and resets tries, which ends the loop. Three failures in
                                // a row end the session.
                                if ((length < 3) || (buffer[1] != 6))
                                {
                                    tries++;
                                }
                                else
                                {
                                    tries = 0;
                                }
                            }
                            while ((tries > 0) && (tries < 3));
                            if (tries >= 3)
                            {
                                proj.mainForm.Invoke(proj.mainForm.DShowMessageBox, new string[] { "Can't set emulation on digital inputs!\nCommunication stopped." });
                                abortFromThread();
                                return;
                            }
                        }
                        // Analog inputs follow the digital words on the device and the digital
                        // pins in InputsList, so analog input k is pin noIO[0] + k.
                        for (index = 0; index < noIO[1]; index++)
                        {
                            tries = 0;
                            do
                            {
                                if (oneWordAnalogs)
                                {
                                    if (noIO[0] > 0)
                                    {
                                        // Word address as in SetIO. With 20 digital pins in the
                                        // one-word layout, analog index 1 goes to 2 + 1 = 3.
                                        addressIO = ((noIO[0] - 1) / 0x10) + 1 + index;
                                    }
                                    else
                                    {
                                        addressIO = index;
                                    }
                                    IOPin pin = (IOPin) InputsList[noIO[0] + index];
                                    setValIO = (int) ((pin.GetValue() * pin.scaleIO) + pin.translateIO);
                                    buffer[0] = Communication.Configuration.Current.DeviceAddr;
                                    buffer[1] = 6;
                                    buffer[2] = 0x80;
                                    buffer[3] = (byte) addressIO;
                                    buffer[4] = (byte) (setValIO >> 8);
                                    buffer[5] = (byte) setValIO;
                                    try
                                    {
                                        Communication.Connection.Send(buffer, 6, packetNo);
                                        length = Communication.Connection.Receive(ref buffer, packetNo);
                                    }
                                    catch (Exception)
                                    {
                                        length = 0;
                                    }
                                    packetNo = (byte) (packetNo + 1);
                                }
                                else
                                {
                                    if (noIO[0] > 0)
                                    {
                                        // Two words per analog input. With 20 digital pins, analog
                                        // index 1 starts at 2 + 2 = 4: bits 15..0 go to word 4 and
                                        // bits 31..16 to word 5.
                                        addressIO = (((noIO[0] - 1) / 0x10) + 1) + (index * 2);
                                    }
                                    else
                                    {
                                        addressIO = index * 2;
                                    }
                                    IOPin pin = (IOPin) InputsList[noIO[0] + index];
                                    setValIO = (int) ((pin.GetValue() * pin.scaleIO) + pin.translateIO);
                                    buffer[0] = Communication.Configuration.Current.DeviceAddr;
                                    buffer[1] = 6;
                                    buffer[2] = 0x80;
                                    buffer[3] = (byte) addressIO;
                                    buffer[4] = (byte) (setValIO >> 8);
                                    buffer[5] = (byte) setValIO;
                                    try
                                    {
                                        Communication.Connection.Send(buffer, 6, packetNo);
                                        length = Communication.Connection.Receive(ref buffer, packetNo);
                                    }
                                    catch (Exception)
                                    {
                                        length = 0;
                                    }
                                    packetNo = (byte) (packetNo + 1);
                                    // Second write: bits 31..16 go to the next word. length and
                                    // buffer now hold only this reply, so the success test after
                                    // the branch checks just this write.
                                    buffer[0] = Communication.Configuration.Current.DeviceAddr;
                                    buffer[1] = 6;
                                    buffer[2] = 0x80;
                                    buffer[3] = (byte) (addressIO + 1);
                                    buffer[4] = (byte) (setValIO >> 0x18);
                                    buffer[5] = (byte) (setValIO >> 0x10);
                                    try
                                    {
                                        Communication.Connection.Send(buffer, 6, packetNo);
                                        length = Communication.Connection.Receive(ref buffer, packetNo);
                                    }
                                    catch (Exception)
                                    {
                                        length = 0;
                                    }
                                    packetNo = (byte) (packetNo + 1);
                                }
                                if ((length < 3) || (buffer[1] != 6))
                                {
                                    tries++;
                                }
                                else
                                {
                                    tries = 0;
                                }
                            }
                            while ((tries > 0) && (tries < 3));
                            if (tries >= 3)
                            {
                                proj.mainForm.Invoke(proj.mainForm.DShowMessageBox, new string[] { "Can't set emulation on analog inputs!\nCommunication stopped." });
                                abortFromThread();
                                return;
                            }
                        }
                    }
                    // offlineShown records whether this loop last switched the form to Offline.
                    // linkLost is set when any Send throws. Both start fresh on every connection.
                    bool offlineShown = false;
                    bool linkLost = false;
                    while (true)
                    {
                        if (isSetVal)
                        {
                            isSetVal = false;
                            tries = 0;
                            do
                            {
                                buffer[0] = Communication.Configuration.Current.DeviceAddr;
                                buffer[1] = 0x10;
                                // address counts variables, and each variable spans two 16-bit
                                // registers, so variable 5 starts at register 10, sent as bytes
                                // 0x00 then 0x0A.
                                int register = address * 2;
                                buffer[2] = (byte) (register >> 8);
                                buffer[3] = (byte) register;
                                // Register count 2 and byte count 4, then the value low word
                                // first: bits 15..8, 7..0, 31..24, 23..16. Example: 0x00012345
                                // goes out as 23 45 00 01.
                                buffer[4] = 0;
                                buffer[5] = 2;
                                buffer[6] = 4;
                                buffer[7] = (byte) (setVal >> 8);
                                buffer[8] = (byte) setVal;
                                buffer[9] = (byte) (setVal >> 0x18);
                                buffer[10] = (byte) (setVal >> 0x10);
                                try
                                {
                                    Communication.Connection.Send(buffer, 11, packetNo);
                                }
                                catch (Exception)
                                {
                                    // A Send that throws stops retrying at once. The value is
                                    // queued again below, and the loop then reconnects.
                                    linkLost = true;
                                    break;
                                }
                                try
                                {
                                    length = Communication.Connection.Receive(ref buffer, packetNo);
                                }
                                catch (Exception)
                                {
                                    length = 0;
                                }
                                packetNo = (byte) (packetNo + 1);
                                // Success needs a 6-byte reply that echoes command 0x10. A Receive
                                // that throws counts as a failed try.
                                if ((length == 6) && (buffer[1] == 0x10))
                                {
                                    tries = 0;
                                }
                                else
                                {
                                    tries++;
                                }
                            }
                            while ((tries > 0) && (tries < 3));
                            if (linkLost || (tries >= 3))
                            {
                                isSetVal = true;
                            }
                            // The first retry failure switches the display to Offline and the next
                            // pass switches it back to Test. While offlineShown is set, any later
                            // pass, failed or not, clears it again, so the mode can alternate on
                            // every cycle while the link is down.
                            if ((tries >= 3) && !offlineShown)
                            {
                                proj.mainForm.Invoke(updateMode, new object[] { Mode.Offline });
                                offlineShown = true;
                            }
                            else if (offlineShown)
                            {
                                proj.mainForm.Invoke(updateMode, new object[] { Mode.Test });
                                offlineShown = false;
                            }
                        }
                        // A send that throws sets linkLost and ends the polling loop. The outer loop
                        // then closes the port and reconnects from the identification step.
                        if (linkLost)
                        {
                            break;
                        }
                        // Resends the stored emulated input word on every cycle, not only after
                        // SetIO. Send failures and retries follow the same rules as the value
                        // write.
                        if (PrivoMex.Configuration.EmulateIO && ((noIO[0] + noIO[1]) > 0))
                        {
                            tries = 0;
                            do
                            {
                                // A single-word write is used when the last SetIO was for a
                                // digital pin or the device uses one-word analogs. digitalIO stays
                                // false until SetIO first sets it.
                                if (oneWordAnalogs || digitalIO)
                                {
                                    buffer[0] = Communication.Configuration.Current.DeviceAddr;
                                    buffer[1] = 6;
                                    buffer[2] = 0x80;
                                    buffer[3] = (byte) addressIO;
                                    buffer[4] = (byte) (setValIO >> 8);
                                    buffer[5] = (byte) setValIO;
                                    try
                                    {
                                        Communication.Connection.Send(buffer, 6, packetNo);
                                    }
                                    catch (Exception)
                                    {
                                        linkLost = true;
                                        break;
                                    }
                                    try
                                    {
                                        length = Communication.Connection.Receive(ref buffer, packetNo);
                                    }
                                    catch (Exception)
                                    {
                                        length = 0;
                                    }
                                    packetNo = (byte) (packetNo + 1);
                                    // This path requires exactly 6 bytes, stricter than the
                                    // at-least-3 test used while seeding.
                                    if ((length != 6) || (buffer[1] != 6))
                                    {
                                        tries++;
                                    }
                                    else
                                    {
                                        tries = 0;
                                    }
                                }
                                else
                                {
                                    buffer[0] = Communication.Configuration.Current.DeviceAddr;
                                    buffer[1] = 6;
                                    buffer[2] = 0x80;
                                    buffer[3] = (byte) addressIO;
                                    buffer[4] = (byte) (setValIO >> 8);
                                    buffer[5] = (byte) setValIO;
                                    try
                                    {
                                        Communication.Connection.Send(buffer, 6, packetNo);
                                    }
                                    catch (Exception)
                                    {
                                        linkLost = true;
                                        break;
                                    }
                                    try
                                    {
                                        length = Communication.Connection.Receive(ref buffer, packetNo);
                                    }
                                    catch (Exception)
                                    {
                                        length = 0;
                                    }
                                    packetNo = (byte) (packetNo + 1);
                                    // The high word is sent only after the low word is
                                    // acknowledged. If the low word fails, tries is not counted, so
                                    // the loop ends with no retry.
                                    if ((length == 6) && (buffer[1] == 6))
                                    {
                                        buffer[0] = Communication.Configuration.Current.DeviceAddr;
                                        buffer[1] = 6;
                                        buffer[2] = 0x80;
                                        buffer[3] = (byte) (addressIO + 1);
                                        buffer[4] = (byte) (setValIO >> 0x18);
                                        buffer[5] = (byte) (setValIO >> 0x10);
                                        try
                                        {
                                            Communication.Connection.Send(buffer, 6, packetNo);
                                        }
                                        catch (Exception)
                                        {
                                            linkLost = true;
                                            break;
                                        }
                                        try
                                        {
                                            length = Communication.Connection.Receive(ref buffer, packetNo);
                                        }
                                        catch (Exception)
                                        {
                                            length = 0;
                                        }
                                        packetNo = (byte) (packetNo + 1);
                                        if ((length != 6) || (buffer[1] != 6))
                                        {
                                            tries++;
                                        }
                                        else
                                        {
                                            tries = 0;
                                        }
                                    }
                                }
                            }
                            while ((tries > 0) && (tries < 3));
                            if ((tries >= 3) && !offlineShown)
                            {
                                proj.mainForm.Invoke(updateMode, new object[] { Mode.Offline });
                                offlineShown = true;
                            }
                            else if (offlineShown)
                            {
                                proj.mainForm.Invoke(updateMode, new object[] { Mode.Test });
                                offlineShown = false;
                            }
                        }
                        if (linkLost)
                        {
                            break;
                        }
                        // Reads all variable values in blocks, starting at word 0.
                        int wordOffset = 0;
                        if (regsList.Count > 0)
                        {
                            // Repeats while the last reply held a full 0x7e words (252 data
                            // bytes), since more variables may follow. A shorter block ends the
                            // read.
                            do
                            {
                                tries = 0;
                                do
                                {
                                    buffer[0] = Communication.Configuration.Current.DeviceAddr;
                                    // Read request: command 3, start word wordOffset high byte
                                    // first, and a count of 0x007e words.
                                    buffer[1] = 3;
                                    buffer[2] = (byte) (wordOffset >> 8);
                                    buffer[3] = (byte) wordOffset;
                                    buffer[4] = 0;
                                    buffer[5] = 0x7e;
                                    try
                                    {
                                        Communication.Connection.Send(buffer, 6, packetNo);
                                    }
                                    catch (Exception)
                                    {
                                        linkLost = true;
                                        break;
                                    }
                                    try
                                    {
                                        length = Communication.Connection.Receive(ref buffer, packetNo);
                                    }
                                    catch (Exception)
                                    {
                                        length = 0;
                                    }
                                    packetNo = (byte) (packetNo + 1);
                                    // Accepted when the reply echoes command 3 and buffer[2], the
                                    // data byte count, equals the number of bytes received after
                                    // the three header bytes.
                                    if (((length > 2) && (buffer[1] == 3)) && ((length - 3) == buffer[2]))
                                    {
                                        // Each variable takes 4 data bytes, low word first, each
                                        // word high byte first: bytes 12 34 00 01 decode to
                                        // 0x00011234.
                                        uint[] values = new uint[buffer[2] / 4];
                                        for (index = 0; index < (buffer[2] / 4); index++)
                                        {
                                            values[index] = (((uint) buffer[3 + (index * 4)]) << 8) | buffer[(3 + (index * 4)) + 1];
                                            values[index] |= ((uint) buffer[(3 + (index * 4)) + 2]) << 0x18;
                                            values[index] |= ((uint) buffer[(3 + (index * 4)) + 3]) << 0x10;
                                        }
                                        for (index = 0; index < values.Length; index++)
                                        {
                                            // Values past the end of regsList are ignored, so the
                                            // last block may hold more than needed.
                                            if (((wordOffset / 2) + index) < regsList.Count)
                                            {
                                                Variable variable = (Variable) regsList[(wordOffset / 2) + index];
                                                variable.CurVal = (int) values[index];
                                                // An analog variable copies the whole value into its
                                                // first register entry. Any other variable spreads
                                                // the value over its register entries one bit each,
                                                // starting at bit 0, so the value 5 with three
                                                // entries gives 1, 0, 1.
                                                if (variable.SType == SubType.Analog)
                                                {
                                                    ((VarValue) variable.Regs[0]).CurVal = (int) values[index];
                                                }
                                                else
                                                {
                                                    foreach (VarValue value in variable.Regs)
                                                    {
                                                        value.CurVal = ((int) values[index]) & 1;
                                                        values[index] = values[index] >> 1;
                                                    }
                                                }
                                            }
                                        }
                                        // The read offset counts 16-bit words, so each variable
                                        // takes two words and the variable index is wordOffset / 2.
                                        // Each block asks for 0x7e words, which is 63 variables.
                                        wordOffset += 0x7e;
                                        tries = 0;
                                        continue;
                                    }
                                    // Only a failure on the first block is retried. A failure on a
                                    // later block leaves tries at 0, so the inner loop ends without
                                    // counting it.
                                    if (wordOffset == 0)
                                    {
                                        tries++;
                                    }
                                }
                                while ((tries > 0) && (tries < 3));
                                if ((tries >= 3) && !offlineShown)
                                {
                                    proj.mainForm.Invoke(updateMode, new object[] { Mode.Offline });
                                    offlineShown = true;
                                }
                                else if (offlineShown)
                                {
                                    proj.mainForm.Invoke(updateMode, new object[] { Mode.Test });
                                    offlineShown = false;
                                }
                            }
                            while (!linkLost && ((buffer[2] / 2) == 0x7e));
                            if (linkLost)
                            {
                                break;
                            }
                            // Reached only when at least one variable exists and no Send threw.
                            // LogValues stores the snapshot, and the returned text goes to the log
                            // graph form through Invoke.
                            string storedValues = PrivoMex.LogValues.StoreValues(regsList);
                            proj.mainForm.Invoke(proj.mainForm.DUpdateTestLogGraphForm, new object[] { storedValues });
                        }
                        // Reads all device outputs in one request, starting right after the
                        // emulated input words. Example: 20 digital and 3 analog inputs, 10
                        // digital and 2 analog outputs, two-word layout. The start low byte is 2 +
                        // 6 = 8 and the count is 1 + 4 = 5 words.
                        if ((noIO[2] + noIO[3]) > 0)
                        {
                            tries = 0;
                            do
                            {
                                int digitalWords;
                                buffer[0] = Communication.Configuration.Current.DeviceAddr;
                                buffer[1] = 3;
                                // The start address uses high byte 0x80, like the input writes.
                                // The byte casts on the start and count keep only their low 8
                                // bits.
                                buffer[2] = 0x80;
                                if (noIO[0] > 0)
                                {
                                    digitalWords = ((noIO[0] - 1) / 0x10) + 1;
                                }
                                else
                                {
                                    digitalWords = 0;
                                }
                                if (oneWordAnalogs)
                                {
                                    buffer[3] = (byte) (digitalWords + noIO[1]);
                                }
                                else
                                {
                                    buffer[3] = (byte) (digitalWords + (noIO[1] * 2));
                                }
                                buffer[4] = 0;
                                if (noIO[2] > 0)
                                {
                                    digitalWords = ((noIO[2] - 1) / 0x10) + 1;
                                }
                                else
                                {
                                    digitalWords = 0;
                                }
                                if (oneWordAnalogs)
                                {
                                    buffer[5] = (byte) (digitalWords + noIO[3]);
                                }
                                else
                                {
                                    buffer[5] = (byte) (digitalWords + (noIO[3] * 2));
                                }
                                try
                                {
                                    Communication.Connection.Send(buffer, 6, packetNo);
                                }
                                catch (Exception)
                                {
                                    linkLost = true;
                                    break;
                                }
                                try
                                {
                                    length = Communication.Connection.Receive(ref buffer, packetNo);
                                }
                                catch (Exception)
                                {
                                    length = 0;
                                }
                                packetNo = (byte) (packetNo + 1);
                                // Unlike the variable read, the byte count is not checked: any
                                // reply of at least 3 bytes that echoes command 3 is used.
                                if ((length < 3) || (buffer[1] != 3))
                                {
                                    tries++;
                                }
                                else
                                {
                                    tries = 0;
                                }
                            }
                            while ((tries > 0) && (tries < 3));
                            if ((tries >= 3) && !offlineShown)
                            {
                                proj.mainForm.Invoke(updateMode, new object[] { Mode.Offline });
                                offlineShown = true;
                            }
                            else if (offlineShown)
                            {
                                proj.mainForm.Invoke(updateMode, new object[] { Mode.Test });
                                offlineShown = false;
                            }
                        }
                        if (linkLost)
                        {
                            break;
                        }
                        // Pins change only when the read succeeded, because both loops stop once
                        // tries reaches 3. Digital output i is bit i % 16 of word i / 16, whose
                        // bytes start at buffer[3 + 2 * (i / 16)], high byte first. Example: index
                        // 17 is bit 1 of bytes 5 and 6.
                        for (index = 0; (tries < 3) && (index < noIO[2]); index++)
                        {
                            IOPin pin = (IOPin) OutputsList[index];
                            int word = (buffer[3 + ((index / 0x10) * 2)] << 8) | buffer[4 + ((index / 0x10) * 2)];
                            pin.SetValue((word >> (index % 0x10)) & 1);
                        }
                        // Analog outputs start after the (noIO[2] + 15) / 16 digital output words,
                        // 2 bytes per word. The one-word layout reads 2 bytes per pin, high byte
                        // first. Otherwise each pin takes 4 bytes, low word then high word. With
                        // 10 digital outputs the analogs start at buffer[5], and the second
                        // two-word analog starts at buffer[9].
                        for (index = 0; (tries < 3) && (index < noIO[3]); index++)
                        {
                            IOPin pin = (IOPin) OutputsList[index + noIO[2]];
                            float analog;
                            if (oneWordAnalogs)
                            {
                                analog = (buffer[3 + (((noIO[2] + 15) / 0x10) * 2) + (index * 2)] * 0x100) + buffer[4 + (((noIO[2] + 15) / 0x10) * 2) + (index * 2)];
                            }
                            else
                            {
                                analog = buffer[3 + (((noIO[2] + 15) / 0x10) * 2) + (index * 4)] * 0x100;
                                analog += buffer[4 + (((noIO[2] + 15) / 0x10) * 2) + (index * 4)];
                                analog += (buffer[5 + (((noIO[2] + 15) / 0x10) * 2) + (index * 4)] << 0x18) + (buffer[6 + (((noIO[2] + 15) / 0x10) * 2) + (index * 4)] << 0x10);
                            }
                            // The raw value is scaled by the pin's scaleIO and offset by
                            // translateIO, then truncated by the int cast.
                            analog = (analog * pin.scaleIO) + pin.translateIO;
                            pin.SetValue((int) analog);
                        }
                        // Repaints with the new pin values, then waits 500 ms before the next
                        // cycle.
                        proj.mainForm.panelMain.Invalidate();
                        Thread.Sleep(500);
                    }
                    // The next outer pass repeats both handshakes and seeds the emulated inputs
                    // again.
                    Communication.Connection.Close();
                }
            }
            catch (Exception)
            {
                // Any exception ends the thread here, including the ThreadAbortException from
                // Exit, Stop or Restart. Clearing InTest releases the callers waiting in those
                // methods. No message is shown, and the form's mode is not changed.
                Communication.Connection.Close();
                PrivoMex.Configuration.InTest = false;
            }
        }

        /// <summary>
        /// Signature of the mode switch passed to Start, which is invoked on the main form with
        /// Edit, Test or Offline.
        /// </summary>
        public delegate void UpdateMode(Mode mode);
    }
}
