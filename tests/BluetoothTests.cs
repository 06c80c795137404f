/*
 * Exercises the setup form end to end: each test starts from Ui.Reset, opens the form through Ui,
 * clicks its menu items and plays the watch's side with Watch, checking the AT lines the phone
 * sends. StoreWatch and ConnectedSetup build the state most tests need, and PhoneTests reuses
 * both: a stored watch, a click on Connect, then Served, which runs the handshake and waits
 * through the EKG frames that follow it. Ui.Device holds the settings the form reads and writes,
 * so tests set values there before a click and read them back after it. Form and control reads go
 * through ui.On or ui.WaitFor rather than touching controls directly.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace btWatch.Tests
{
    public class BluetoothTests
    {
        /// <summary>
        /// Stores the watch that Connect looks for: the ExistingDev flag, the name MBW-150 and the
        /// address 0012EE0A1B2C, the same address used in the tests' devices.txt files and registry
        /// paths.
        /// </summary>
        internal static void StoreWatch()
        {
            Ui.Device.SetValue("ExistingDev", 1);
            Ui.Device.SetValue("Name", "MBW-150");
            Ui.Device.SetValue("Address", "0012EE0A1B2C");
        }

        /// <summary>setup with a stored watch, Connect clicked and the watch served up to its EKG frames.</summary>
        public static Ui ConnectedSetup(out Watch watch)
        {
            Ui.Reset();
            StoreWatch();
            // The Ui is returned undisposed, and callers wrap it in using.
            Ui ui = Ui.Start(() => new setup());
            ui.Click("ConnectDev");
            watch = Served(ui);
            return ui;
        }

        /// <summary>
        /// Plays a newly connected watch through the setup form's handshake of 13 setup exchanges.
        /// It then checks that a +CCLK= line comes before RING and that the frames run up to +CIEV:
        /// 2,0. It returns only once TestCall is enabled, so later clicks reach a served watch.
        /// Form1's handshake has 10 exchanges.
        /// </summary>
        static Watch Served(Ui ui)
        {
            Watch watch = Watch.Connect();
            List<string> replies = watch.Setup(13);
            // The +CIND list fixes the indicator numbers used by later +CIEV lines: 1 is message,
            // 2 is callsetup and 3 is call.
            Assert.Contains("+CIND: (\"message\",(0-1)), (\"callsetup\",(0-3)), (\"call\",(0-1))", replies);
            Assert.Contains("+CIND: 0,0,0", replies);
            Assert.Contains("*SEVOL:3,15", replies);
            // Until returns the lines up to and including the match, so element 0 is the first
            // line after setup.
            Assert.StartsWith("+CCLK=\"", watch.Until("RING")[0]);
            List<string> frames = watch.Until("+CIEV: 2,0");
            // The frames sit between +CIEV: 2,1 and +CIEV: 2,0, and exactly 32 × 4 = 128 of them
            // are +GCLIP lines.
            Assert.Equal("+CIEV: 2,1", frames[0]);
            Assert.Equal(32 * 4, frames.FindAll(l => l.StartsWith("+GCLIP: ")).Count);
            ui.WaitFor(() => ((MenuItem)ui.Field("TestCall")).Enabled);
            return watch;
        }

        [Fact]
        public void AddWatchPairsOnlyWithTheDevicesPin()
        {
            // Only the PIN from devices.txt pairs. A wrong PIN writes neither the settings nor the
            // Bluetooth registry key, the right PIN writes both, and pairing again reports Already
            // Paired.
            Ui.Reset();
            Ui.Write("devices.txt", "0012EE0A1B2C|1234|MBW-150\n");
            using (Ui ui = Ui.Start(() => new setup()))
            {
                ui.Click("AddWatch");
                // Cancelling before any search has to return to Welcome.
                ui.Click("CancelAdd");
                ui.WaitFor(() => ((Control)ui.Field("Welcome")).Visible);
                ui.Click("AddWatch");
                ui.Click("Search");
                ui.WaitFor(() => ((Control)ui.Field("PairDev")).Enabled);
                ComboBox devs = (ComboBox)ui.Field("BtDevs");
                Assert.Equal("MBW-150", ui.On(() => devs.GetItemText(devs.Items[0])));

                ui.On(() => ((Control)ui.Field("Pin")).Text = "0000");
                ui.Click("PairDev");
                ui.WaitFor(() => ((Control)ui.Field("SetupTxt")).Text.Contains("Pin may be incorrect."));
                Assert.Contains("Pairing Failed!", ui.Text("SetupTxt"));
                // A failed pairing must leave no Name and no device key under the Bluetooth
                // registry path.
                Assert.Null(Ui.Device.GetValue("Name"));
                Assert.Null(Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Bluetooth\\Device\\0012EE0A1B2C"));

                ui.On(() => ((Control)ui.Field("Pin")).Text = "1234");
                ui.Click("PairDev");
                ui.WaitFor(() => ((Control)ui.Field("Welcome")).Visible);
                Assert.Contains("Name: MBW-150\r\nAddress: 0012EE0A1B2C", ui.Text("Welcome"));
                Assert.Equal("1234", Ui.Device.GetValue("Pin"));
                Assert.Equal(1, Ui.Device.GetValue("ExistingDev"));
                Assert.Equal("MBW-150", Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Bluetooth\\Device\\0012EE0A1B2C").GetValue("name"));
                Assert.True(ui.On(() => ((MenuItem)ui.Field("ConnectDev")).Enabled));

                // Blanking Name shows that the already-paired path still writes the name back.
                Ui.Device.SetValue("Name", "");
                ui.Click("AddWatch");
                ui.Click("Search");
                ui.WaitFor(() => ((Control)ui.Field("PairDev")).Enabled);
                ui.Click("PairDev");
                ui.WaitFor(() => ((Control)ui.Field("Welcome")).Visible);
                Assert.Contains("Already Paired!", ui.Text("SetupTxt"));
                Assert.Equal("MBW-150", Ui.Device.GetValue("Name"));
            }
        }

        [Fact]
        public void ConnectServesOnlyTheStoredWatchAndWaitsForItAgainWhenLost()
        {
            // Connect accepts only the stored address. A watch at 001122334455 is turned away with
            // Wrong Device!!!, the stored watch is then served, and after its link closes the form
            // serves it again.
            Ui.Reset();
            StoreWatch();
            using (Ui ui = Ui.Start(() => new setup()))
            {
                List<string> shown = new List<string>();
                TextBox welcome = (TextBox)ui.Field("Welcome");
                // Every Welcome text is recorded because the lost-link message can be replaced
                // before the test reads the box.
                ui.On(() => welcome.TextChanged += delegate { shown.Add(welcome.Text); });
                ui.Click("ConnectDev");
                Watch stranger = Watch.Connect("001122334455");
                // the phone stops listening while it checks the address, then listens again
                System.Threading.Thread.Sleep(1500);
                Watch watch = Served(ui);
                // The stranger never gets a single line.
                Assert.Null(stranger.Line(1));
                Assert.Contains("Wrong Device!!!", ui.Text("Welcome"));
                Assert.True(ui.On(() => ((MenuItem)ui.Field("ShowBmp")).Enabled));

                // Once the watch is served, AT+CSIL? is answered with +CSIL: 0 and then OK.
                watch.Send("AT+CSIL?");
                Assert.Equal(new List<string> { "+CSIL: 0", "OK" }, watch.Until("OK"));

                watch.Close();
                Served(ui);
                Assert.Contains("Connection Lost! Waiting for reconnect.\r\n", shown);
            }
        }

        [Fact]
        public void TestSendSmsPulsesTheMessageIndicatorTwice()
        {
            Watch watch;
            using (Ui ui = ConnectedSetup(out watch))
            {
                ui.Click("TestSMS");
                // Indicator 1 is message in the +CIND list, so the SMS test raises it and drops it
                // twice.
                Assert.Equal(new List<string> { "+CIEV: 1,1", "+CIEV: 1,0", "+CIEV: 1,1", "+CIEV: 1,0" }, new List<string> { watch.Line(), watch.Line(), watch.Line(), watch.Line() });
            }
        }

        [Fact]
        public void TestSendCallRingsUntilTheWatchHangsUp()
        {
            Watch watch;
            using (Ui ui = ConnectedSetup(out watch))
            {
                ui.Click("TestCall");
                // Callsetup rises, then RING and a +CLIP carrying the name first and the number
                // second; Form1's call sends them the other way round.
                Assert.Equal(new List<string> { "+CIEV: 2,1", "RING", "+CLIP: \"TestCaller\", 129, \"5555550100\"" }, watch.Until("+CLIP"));
                watch.Send("AT+CHUP");
                watch.Until("+CIEV: 2,0");
                // Reading on until Line(8) returns null shows that no RING follows the hang-up.
                for (string line = watch.Line(8); line != null; line = watch.Line(8))
                {
                    Assert.NotEqual("RING", line);
                }
            }
        }

        [Fact]
        public void TestStatusAndScrollingShowsCountsThenScrolls()
        {
            Watch watch;
            using (Ui ui = ConnectedSetup(out watch))
            {
                ui.Click("menuItem2");
                // The counts come in one +CLIP, then the text scrolls in 11-character windows. The
                // two later checks are consecutive +CLIP lines three characters apart, "Test of
                // scr" then "t of scroll".
                Assert.Equal("+CLIP: \"Email: 0\", 129, \"SMS: 0\"", watch.Until("+CLIP")[1]);
                Assert.Equal("+CLIP: \"Test of scr\", 129", watch.Until("+CLIP")[2]);
                Assert.Equal("+CLIP: \"t of scroll\", 129", watch.Until("+CLIP")[2]);
            }
        }

        [Fact]
        public void TestHeartBeatEkgShowsTheFrames()
        {
            Watch watch;
            using (Ui ui = ConnectedSetup(out watch))
            {
                ui.Click("Heart");
                List<string> frames = watch.Until("+CIEV: 2,0");
                Assert.Equal(32 * 4, frames.FindAll(l => l.StartsWith("+GCLIP: ")).Count);
                Assert.Equal("+GCLIP: 0,\"000000\"", frames[1]);
                // A full frame line is 11 characters of +GCLIP: 0," prefix, then 192 hex
                // characters, then the closing quote: 204 in all.
                Assert.Equal(11 + 192 + 1, frames[frames.Count - 5].Length);
            }
        }

        [Fact]
        public void TestFontShowsThreeScreensOfGlyphs()
        {
            Watch watch;
            using (Ui ui = ConnectedSetup(out watch))
            {
                ui.Click("FontTest");
                // The second argument to Until gives the longer font run more time than the
                // default.
                List<string> lines = watch.Until("OK", 30);
                List<string> top = lines.FindAll(l => l.StartsWith("+GCLIP: 0,"));
                Assert.Equal(3, top.Count);
                // Each screen's top row starts with the 00 prefix, followed by the expected column
                // bytes of its first glyphs.
                Assert.StartsWith("+GCLIP: 0,\"00" + "7E1111117E00" + "7F4949493600", top[0]);
                Assert.StartsWith("+GCLIP: 0,\"00" + "205454547800", top[1]);
                Assert.StartsWith("+GCLIP: 0,\"00" + "080404080400", top[2]);
            }
        }

        [Fact]
        public void MonitorConnectionEchoesIncomingCommandsWhileChecked()
        {
            Watch watch;
            using (Ui ui = ConnectedSetup(out watch))
            {
                ui.Click("MonitorConnectionStatus");
                ui.WaitFor(() => ((MenuItem)ui.Field("MonitorConnectionStatus")).Checked);
                watch.Send("AT+CSIL=0");
                watch.Until("OK");
                ui.WaitFor(() => ((Control)ui.Field("Welcome")).Text.Contains("Incoming Data: \r\nAT+CSIL=0\r\n"));
            }
        }

        [Fact]
        public void TestMenuShowsTheFourMenuBitmaps()
        {
            Watch watch;
            using (Ui ui = ConnectedSetup(out watch))
            {
                ui.Click("ShowBmp");
                List<string> lines = watch.Until("OK");
                List<string> top = lines.FindAll(l => l.StartsWith("+GCLIP: 0,"));
                Assert.Equal(4, top.Count);
                // The four menu bitmaps must differ from each other, and none may be blank.
                Assert.Equal(4, new HashSet<string>(top).Count);
                Assert.DoesNotContain(top, l => l == "+GCLIP: 0,\"" + new string('0', 192) + "\"");

                // a 96x16 bitmap drawn only in its last column: both rows end with that column
                byte[] bmp = new byte[254];
                bmp[0] = (byte)'B';
                bmp[1] = (byte)'M';
                // Standard BMP header fields as offset and value pairs: file size 254, pixel data
                // at 62, a 40-byte info header, width 96, height 16, 1 plane, 1 bit per pixel and
                // 192 bytes of image data (16 rows × 12 bytes).
                foreach (int[] field in new int[][] { new int[] { 2, 254 }, new int[] { 10, 62 }, new int[] { 14, 40 }, new int[] { 18, 96 }, new int[] { 22, 16 }, new int[] { 26, 1 }, new int[] { 28, 1 }, new int[] { 34, 192 } })
                {
                    System.BitConverter.GetBytes(field[1]).CopyTo(bmp, field[0]);
                }
                // white as the second colour, then 16 rows of 12 bytes: a 0 bit is a drawn pixel
                for (int i = 58; i < 254; i++) bmp[i] = (byte)(i == 61 ? 0 : (i - 62) % 12 == 11 ? 0xFE : 0xFF);
                // The file goes next to the program's assembly because bmpToHex is given only the
                // bare name.
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(setup).Assembly.Location), "edge.bmp"), bmp);
                System.Reflection.MethodInfo toHex = typeof(setup).GetMethod("bmpToHex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // The result is two bands of 96 column bytes, 192 hex characters each. Only column
                // 95 has drawn pixels, so each band is 190 zeros followed by FF.
                Assert.Equal(new string('0', 190) + "FF" + new string('0', 190) + "FF", ui.On(() => (string)toHex.Invoke(ui.Form, new object[] { "edge.bmp" })));
            }
        }
    }
}
