using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace btWatch.Tests
{
    /// <summary>
    /// A window run as Program runs it: created on a thread of its own that then runs its message
    /// loop, in a fresh phone folder and registry store.
    /// </summary>
    public class Ui : IDisposable
    {
        public static readonly string Phone = Path.Combine(Path.GetTempPath(), "btwatch-test-phone");
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public Form Form;
        public Thread Thread;
        public Exception Error;

        static Ui()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "btwatch-test-registry"));
            Environment.SetEnvironmentVariable("BTWATCH_PHONE", Phone);
            Environment.SetEnvironmentVariable("BTWATCH_PORT", "15150");
            // the media player stand-in, as the README's start puts it on PATH
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/bin"));
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>An empty phone (one mail account) and registry store.</summary>
        public static void Reset()
        {
            if (Directory.Exists(Phone)) Directory.Delete(Phone, true);
            Directory.CreateDirectory(Path.Combine(Phone, "mail"));
            File.WriteAllText(Path.Combine(Phone, "mail", "Inbox.txt"), "");
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\btWatch", false);
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Microsoft\\Bluetooth", false);
            // setup's state is static: as at a new start of the program
            foreach (string flag in new string[] { "connectionEstablished", "closethreads", "hangup", "interrupt", "WMPactive", "nextMenu", "debugInput" })
            {
                typeof(setup).GetField(flag, Any).SetValue(null, false);
            }
            typeof(setup).GetField("enableWMP", Any).SetValue(null, 0);
            typeof(setup).GetField("currentState", Any).SetValue(null, 0);
            typeof(setup).GetField("cmdBuf", Any).SetValue(null, "");
        }

        public static void Write(string file, string text)
        {
            File.WriteAllText(Path.Combine(Phone, file), text);
        }

        public static RegistryKey Device
        {
            get { return Registry.LocalMachine.CreateSubKey("SOFTWARE\\btWatch\\Device"); }
        }

        public static Ui Start(Func<Form> create)
        {
            Ui ui = new Ui();
            ManualResetEvent shown = new ManualResetEvent(false);
            ui.Thread = new Thread(delegate()
            {
                ui.Form = create();
                ui.Form.Shown += delegate { shown.Set(); };
                Application.ThreadException += delegate(object sender, ThreadExceptionEventArgs e) { ui.Error = e.Exception; shown.Set(); };
                // an exception out of a timer's handler (the phone's state events) ends the loop
                try
                {
                    Application.Run(ui.Form);
                }
                catch (Exception e)
                {
                    ui.Error = e;
                }
            });
            ui.Thread.SetApartmentState(ApartmentState.STA);
            ui.Thread.IsBackground = true;
            ui.Thread.Start();
            Assert.True(shown.WaitOne(20000), "the window did not show");
            Assert.Null(ui.Error);
            return ui;
        }

        public object Field(string name)
        {
            return Form.GetType().GetField(name, Any).GetValue(Form);
        }

        /// <summary>Runs f on the window's thread and waits for it.</summary>
        public T On<T>(Func<T> f)
        {
            IAsyncResult done = Form.BeginInvoke(f);
            Assert.True(done.AsyncWaitHandle.WaitOne(60000), "the window is busy");
            return (T)Form.EndInvoke(done);
        }

        public void On(Action a)
        {
            On(() => { a(); return 0; });
        }

        /// <summary>Clicks a menu item or control as a user does, without waiting for its handler.</summary>
        public void Click(string name)
        {
            object item = Field(name);
            Assert.True(On(() => item is MenuItem ? ((MenuItem)item).Enabled : ((Control)item).Enabled), name + " is disabled");
            Form.BeginInvoke(new MethodInvoker(delegate()
            {
                if (item is MenuItem) ((MenuItem)item).PerformClick();
                else typeof(Control).GetMethod("OnClick", Any).Invoke(item, new object[] { EventArgs.Empty });
            }));
        }

        public string Text(string name)
        {
            Control c = (Control)Field(name);
            return On(() => c.Text);
        }

        /// <summary>Waits until the condition, read on the window's thread, holds.</summary>
        public void WaitFor(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!On(condition))
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            // the monitors stop as Exit stops them
            if (Form is Form1) ((Form1)Form).closethreads = true;
            else
            {
                typeof(setup).GetField("closethreads", Any).SetValue(null, true);
                Watch.StopMonitor();
            }
            if (Thread.IsAlive)
            {
                Form.BeginInvoke(new MethodInvoker(Form.Close));
                if (!Thread.Join(5000))
                {
                    // still listening for a watch (the accept blocks the window's thread): end the
                    // thread and close its listener, which would otherwise take the next test's watch
                    Thread.Abort();
                    Thread.Join(5000);
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
            Watch.CloseAll();
        }
    }
}
