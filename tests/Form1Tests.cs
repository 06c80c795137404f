/*
 * Drives Form1, the older form, through Ui and Watch in the same way as the setup tests.
 * Discovered covers the search path: it lists the devices in devices.txt and waits until button1,
 * Connect, is enabled. Listening covers the stored-watch path through menuItem4, Listen. Both
 * paths end in Served, which checks Form1's shorter handshake and that the monitor answers
 * commands. PhoneTests reuses Listening for Form1's call handling.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace btWatch.Tests
{
    public class Form1Tests
    {
        /// <summary>The watch served by Form1's ListenForDevice: ten setup replies, RING, then the monitor's.</summary>
        static Watch Served(Ui ui)
        {
            Watch watch = Watch.Connect();
            watch.Setup(10);
            Assert.Equal("RING", watch.Line());
            ui.WaitFor(() => ((Control)ui.Field("call")).Enabled && ((Control)ui.Field("sms")).Enabled);
            watch.Send("AT+CSIL?");
            Assert.Equal(new List<string> { "+CSIL: 0", "OK" }, watch.Until("OK"));
            return watch;
        }

        static Ui Discovered()
        {
            Ui.Reset();
            // The device's PIN here is 0000, so Connect pairs without a PIN being typed.
            Ui.Write("devices.txt", "0012EE0A1B2C|0000|MBW-150\n");
            Ui ui = Ui.Start(() => new Form1());
            ui.Click("menuItem3");
            ui.WaitFor(() => ((Control)ui.Field("button1")).Enabled);
            return ui;
        }

        /// <summary>Form1 listening for the stored watch, as Listen starts it.</summary>
        public static Ui Listening(out Watch watch)
        {
            Ui.Reset();
            BluetoothTests.StoreWatch();
            Ui ui = Ui.Start(() => new Form1());
            ui.Click("menuItem4");
            watch = Served(ui);
            return ui;
        }

        [Fact]
        public void DiscoverListsTheDevicesAndConnectPairsThenServesTheWatch()
        {
            using (Ui ui = Discovered())
            {
                // The list shows one line per device: its number, the name and the address,
                // separated by two spaces.
                Assert.Contains("1:  MBW-150  0012EE0A1B2C\r\n", ui.Text("output2"));
                ui.Click("button1");
                Served(ui);
                Assert.Contains("Pairing Successfull", ui.Text("output2"));
                Assert.Equal("0012EE0A1B2C", Ui.Device.GetValue("Address"));
                Assert.Equal("MBW-150", Ui.Device.GetValue("Name"));
                Assert.NotNull(Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Bluetooth\\Device\\0012EE0A1B2C"));
            }
        }

        [Fact]
        public void ListenServesTheStoredWatchAndSendCallRingsUntilItHangsUp()
        {
            Watch watch;
            using (Ui ui = Listening(out watch))
            {
                ui.Click("call");
                Assert.Equal(new List<string> { "+CIEV: 2,1", "RING", "+CLIP: \"5550100\", 129, \"TestCaller\"" }, watch.Until("+CLIP"));
                watch.Send("AT+CHUP");
                // Form1 answers AT+CHUP with OK before it drops callsetup with +CIEV: 2,0.
                Assert.Equal(new List<string> { "OK", "+CIEV: 2,0" }, watch.Until("+CIEV: 2,0", 10));
            }
        }

        [Fact]
        public void ListenServesTheWatchAgainOnceItsLinkIsLost()
        {
            Watch watch;
            using (Ui ui = Listening(out watch))
            {
                // Closing the link must send Form1 back to listening, so a second connection is
                // served from the start.
                watch.Close();
                Served(ui);
            }
        }

        [Fact]
        public void ListenServesTheStoredWatchThatConnectsAfterAWrongDevice()
        {
            Ui.Reset();
            BluetoothTests.StoreWatch();
            using (Ui ui = Ui.Start(() => new Form1()))
            {
                ui.Click("menuItem4");
                // The wrong device is never read from; the test only needs it to connect first.
                Watch.Connect("001122334455");
                // the phone stops listening while it checks the address, then listens again
                System.Threading.Thread.Sleep(1500);
                Served(ui);
                Assert.Contains("Wrong Device!!!", ui.Text("output2"));
            }
        }

        [Fact]
        public void ListenServesAWatchThatSendsFewerSetupCommandsOrTwoInOneRead()
        {
            Ui.Reset();
            BluetoothTests.StoreWatch();
            using (Ui ui = Ui.Start(() => new Form1()))
            {
                ui.Click("menuItem4");
                Watch watch = Watch.Connect();
                // After only 4 setup exchanges, two commands arrive in one send, split by a
                // carriage return, and the watch must still reach RING.
                watch.Setup(4);
                watch.Send("AT+CMER=3,0,0,1\rAT+CCWA=1");
                watch.Until("RING", 10);
                ui.WaitFor(() => ((Control)ui.Field("call")).Enabled);
            }
        }

        [Fact]
        public void AlreadyPairedWatchIsServedAndSendSmsPulsesTheIndicatorTwice()
        {
            using (Ui ui = Discovered())
            {
                // A device key that already exists makes Connect report Already Paired and go
                // straight on to serving the watch.
                Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Bluetooth\\Device\\0012EE0A1B2C");
                ui.Click("button1");
                Watch watch = Served(ui);
                Assert.Contains("Already Paired!", ui.Text("output2"));
                ui.Click("sms");
                Assert.Equal(new List<string> { "+CIEV: 1,1", "+CIEV: 1,0", "+CIEV: 1,1", "+CIEV: 1,0" }, new List<string> { watch.Line(), watch.Line(), watch.Line(), watch.Line() });
            }
        }
    }
}
