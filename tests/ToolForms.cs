using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Communication;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// Runs a tool's job as its form does, against the device stand-in started in this process.
    /// </summary>
    static class ToolForms
    {
        /// <summary>
        /// Starts the stand-in's links on 127.0.0.2 at a port free on both loopback addresses, and
        /// points Configuration.Current at it (Ethernet, UDP).
        /// </summary>
        public static DeviceSimulator.Links StartDevice(DeviceSimulator.Device device)
        {
            int port;
            using (Socket probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                probe.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                port = ((IPEndPoint)probe.LocalEndPoint).Port;
            }
            Configuration.Current = new CurrentConfiguration();
            Configuration.Current.ComMode = ComModeType.Ethernet;
            Configuration.Current.localAddr = "127.0.0.1";
            Configuration.Current.remoteAddr = "127.0.0.2";
            Configuration.Current.Port = port;
            Configuration.Current.ComTimeout = 300;
            return new DeviceSimulator.Links(device, "127.0.0.2", port, null);
        }

        /// <summary>
        /// Shows form, runs its worker method on a thread while pumping the form's messages, and
        /// answers every message box with answer; any other dialog is handed once to dialog.
        /// Returns the message boxes' texts.
        /// </summary>
        public static List<string> Run(Form form, string method, DialogResult answer, Action<Form> dialog = null)
        {
            List<string> messages = new List<string>();
            form.Show();
            MethodInfo worker = form.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    worker.Invoke(form, null);
                }
                catch (TargetInvocationException ex)
                {
                    error = ex.InnerException;
                }
            });
            System.Windows.Forms.Timer timer = Answer(form, messages, answer, dialog);
            thread.Start();
            Until(() => !thread.IsAlive, 30);
            timer.Stop();
            if (thread.IsAlive)
            {
                thread.Abort();
                Assert.Fail(method + " did not end; messages: " + string.Join(" | ", messages));
            }
            Connection.Close();
            if (error != null && !(error is ThreadAbortException))
                Assert.Fail(method + " threw " + error);
            return messages;
        }

        /// <summary>
        /// Starts a timer that answers every message box with answer, keeping its text in
        /// messages, and hands any other dialog than form once to dialog.
        /// </summary>
        public static System.Windows.Forms.Timer Answer(Form form, List<string> messages, DialogResult answer, Action<Form> dialog = null)
        {
            List<Form> dialogs = new List<Form>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null && open.Visible)
                    {
                        messages.Add((string)text.GetValue(open));
                        open.DialogResult = answer;
                        break;
                    }
                    if (text == null && open != form && open.Visible && dialog != null && !dialogs.Contains(open))
                    {
                        dialogs.Add(open);
                        dialog(open);
                        break;
                    }
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>The private field name of o.</summary>
        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Calls the private method name of o with args; returns what it returns.</summary>
        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        /// <summary>Pumps the forms' messages until done holds, for seconds at most; returns done().</summary>
        public static bool Until(Func<bool> done, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }
    }
}
