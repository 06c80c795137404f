/*
 * Feeds phone events to a connected form through files under Ui.Phone and checks what reaches the
 * watch. state.txt carries call, status and media values; sms.txt, the mail folder,
 * appointments.txt and tasks.txt each add items. Expected watch text is built with Hex, which runs
 * the program's own glyph font, so the tests compare exact +GCLIP payloads without hard-coding
 * glyph bytes. Key presses the program makes are read back from keys.log. Most tests start from
 * BluetoothTests.ConnectedSetup; one uses Form1Tests.Listening, and the Form1 tests check that no
 * error is recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace btWatch.Tests
{
    public class PhoneTests
    {
        /// <summary>A watch line's text as the program writes it in its glyph font (its font table only: no window).</summary>
        static string Hex(Ui ui, string text)
        {
            MethodInfo font = typeof(setup).GetMethod("stringToHexFont", BindingFlags.NonPublic | BindingFlags.Instance);
            return "00" + (string)font.Invoke(ui.Form, new object[] { text });
        }

        /// <summary>
        /// A missing keys.log counts as no keys pressed.
        /// </summary>
        static string Keys()
        {
            string log = Path.Combine(Ui.Phone, "keys.log");
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        /// <summary>
        /// The number has brackets, spaces and a dash. The watch expects 5550100199, so the program
        /// drops them, and the setup form shows the name uppercased as ALICE.
        /// </summary>
        const string Call = "PhoneIncomingCall=1\nPhoneIncomingCallerNumber=(555) 010-0199\nPhoneIncomingCallerName=Alice\n";

        [Fact]
        public void IncomingCallShowsTheCallerAndRingsUntilTheWatchHangsUpOnlyWithCallerId()
        {
            Watch watch;
            using (Ui ui = BluetoothTests.ConnectedSetup(out watch))
            {
                // With caller ID off, a call sends nothing within 3 seconds; the second wait of 1
                // second shows ending it sends nothing either.
                Ui.Device.SetValue("EnableCID", 0);
                Ui.Write("state.txt", Call);
                Assert.Null(watch.Line(3));
                Ui.Write("state.txt", "PhoneIncomingCall=0\n");
                Assert.Null(watch.Line(1));

                Ui.Device.SetValue("EnableCID", 1);
                // With Rings at 0, the call still rings and keeps repeating until the watch hangs
                // up.
                Ui.Device.SetValue("Rings", 0);
                Ui.Write("state.txt", Call);
                List<string> first = watch.Until("+GCLIP: 2,");
                Assert.Equal(new List<string> { "+CIEV: 2,1", "RING" }, first.GetRange(0, 2));
                Assert.StartsWith("+GCLIP: 0,\"" + Hex(ui, "ALICE"), first[2]);
                Assert.StartsWith("+GCLIP: 2,\"" + Hex(ui, "5550100199"), first[3]);
                // Each repeat draws only the name and the number, 2 lines, with no second RING.
                Assert.Equal(2, watch.Until("+GCLIP: 2,", 8).Count);
                watch.Send("AT+CHUP");
                watch.Until("+CIEV: 2,0");
                // After the hang-up the program sends +CIEV: 2,0 once more, and it records key
                // 0x73 as pressed and released.
                Assert.Equal("+CIEV: 2,0", watch.Line(8));
                Assert.Contains("0x73 down\n0x73 up\n", Keys());

                // a withheld number: the phone has neither number nor name
                Ui.Write("state.txt", "PhoneIncomingCall=1\n");
                List<string> withheld = watch.Until("+GCLIP: 2,");
                // A withheld caller gets a blank name row: 192 zeros.
                Assert.Equal("+GCLIP: 0,\"" + new string('0', 192) + "\"", withheld[withheld.Count - 2]);
                Ui.Write("state.txt", "PhoneIncomingCall=0\n");
                watch.Until("+CIEV: 2,0", 8);
            }
        }

        [Fact]
        public void IncomingCallRingsWithTheCallerAfterTheLowerButtonMovedTheMenuOn()
        {
            Watch watch;
            using (Ui ui = BluetoothTests.ConnectedSetup(out watch))
            {
                watch.Send("AT*SEMP=5");
                watch.Until("+GCLIP: 1,");
                watch.Send("AT+CHUP");
                // the menu runs the next item, appointments, 3 s after the press
                watch.Until("+GCLIP: 0,\"" + Hex(ui, "TODAY'S"), 10);
                watch.Until("OK", 15);
                // The caller must still be drawn even though the menu moved on before the call.
                Ui.Write("state.txt", Call);
                List<string> lines = watch.Until("+GCLIP: 2,");
                Assert.Equal(new List<string> { "+CIEV: 2,1", "RING" }, lines.GetRange(0, 2));
                Assert.StartsWith("+GCLIP: 0,\"" + Hex(ui, "ALICE"), lines[2]);
                Ui.Write("state.txt", "PhoneIncomingCall=0\n");
                watch.Until("+CIEV: 2,0", 8);
            }
        }

        [Fact]
        public void Form1IncomingCallRingsWithTheCallerWhileTheCallLasts()
        {
            Watch watch;
            using (Ui ui = Form1Tests.Listening(out watch))
            {
                Ui.Write("state.txt", Call);
                // Form1 sends the number unchanged and the name in its original case, and repeats
                // RING and +CLIP within 8 seconds while state.txt still shows the call.
                Assert.Equal(new List<string> { "+CIEV: 2,1", "RING", "+CLIP: \"5550100199\", 129, \"Alice\"" }, watch.Until("+CLIP"));
                Assert.Equal(new List<string> { "RING", "+CLIP: \"5550100199\", 129, \"Alice\"" }, watch.Until("+CLIP", 8));
                Ui.Write("state.txt", "PhoneIncomingCall=0\n");
                Assert.Equal("+CIEV: 2,0", watch.Until("+CIEV", 8)[0]);
                // the caller's number is gone once the call ends
                System.Threading.Thread.Sleep(1000);
                // Ui.Error stays null, so the ring loop took nothing from the ended call.
                Assert.Null(ui.Error);
            }
        }

        [Fact]
        public void Form1RingsNothingForACallBeforeAWatchConnects()
        {
            Ui.Reset();
            using (Ui ui = Ui.Start(() => new Form1()))
            {
                Ui.Write("state.txt", Call);
                System.Threading.Thread.Sleep(1000);
                // With no watch connected, a call must not record an error.
                Assert.Null(ui.Error);
            }
        }

        [Fact]
        public void SmsRingsAndShowsSenderAndBodyTwiceOnlyWithSmsNotification()
        {
            Watch watch;
            using (Ui ui = BluetoothTests.ConnectedSetup(out watch))
            {
                // An sms.txt line is number|name|body. The watch shows the number and the body in
                // capitals, not the name.
                File.AppendAllText(Path.Combine(Ui.Phone, "sms.txt"), "5550100199|Bob|Hi there\n");
                for (int i = 0; i < 2; i++)
                {
                    List<string> lines = watch.Until("+CIEV: 2,0");
                    Assert.Equal(new List<string> { "RING", "+CIEV: 2,1", "+CLIP: \"NEW SMS: 1\", 129" }, lines.GetRange(0, 3));
                    // Substring(2, 192) drops the 00 prefix and cuts the text to the 192 hex
                    // characters of one row.
                    Assert.Equal("+GCLIP: 0,\"" + Hex(ui, "5550100199: HI THERE").Substring(2, 192) + "\"", lines[3]);
                }
                // With EnableSMS at 0, a new message sends nothing.
                Ui.Device.SetValue("EnableSMS", 0);
                File.AppendAllText(Path.Combine(Ui.Phone, "sms.txt"), "5550100199|Bob|Again\n");
                Assert.Null(watch.Line(3));
            }
        }

        [Fact]
        public void EmailOfTheAccountChosenInSetupEmailGoesToTheWatch()
        {
            Ui.Reset();
            BluetoothTests.StoreWatch();
            // Removing Inbox.txt leaves Home and Work as the only accounts, so Home is listed
            // first.
            File.Delete(Path.Combine(Ui.Phone, "mail", "Inbox.txt"));
            Ui.Write("mail/Home.txt", "");
            Ui.Write("mail/Work.txt", "");
            using (Ui ui = Ui.Start(() => new setup()))
            {
                ui.Click("pickEmail");
                Form choose = null;
                ui.WaitFor(() => (choose = Application.OpenForms["ChooseEmail"]) != null);
                ComboBox accounts = (ComboBox)choose.Controls["Accounts"];
                Assert.Equal("Home", ui.On(() => accounts.Text));
                // Choosing the second account stores index 1 as EmailAccount.
                ui.On(() => accounts.SelectedIndex = 1);
                ui.On(() => ((Button)choose.Controls["SaveEmail"]).PerformClick());
                Assert.Equal(1, Ui.Device.GetValue("EmailAccount"));

                ui.Click("ConnectDev");
                Watch watch = Watch.Connect();
                watch.Setup(13);
                watch.Until("+CIEV: 2,0");
                File.AppendAllText(Path.Combine(Ui.Phone, "mail", "Home.txt"), "Dave|Not this one\n");
                // Mail to the account that was not chosen is ignored.
                Assert.Null(watch.Line(2));
                File.AppendAllText(Path.Combine(Ui.Phone, "mail", "Work.txt"), "Carol|Lunch\n");
                for (int i = 0; i < 2; i++)
                {
                    List<string> lines = watch.Until("+GCLIP: 1,");
                    // SMS and email send RING before +CIEV: 2,1, the reverse of incoming calls.
                    Assert.Equal(new List<string> { "RING", "+CIEV: 2,1", "+CLIP: \"Email: 2\", 129" }, lines.GetRange(0, 3));
                    // The sender row is padded with zeros and cut to 192 hex characters; the
                    // subject goes on row 1.
                    Assert.Equal("+GCLIP: 0,\"" + (Hex(ui, "Carol") + new string('0', 192)).Substring(0, 192) + "\"", lines[3]);
                    Assert.StartsWith("+GCLIP: 1,\"" + Hex(ui, "Lunch"), lines[4]);
                }
                Assert.Equal("+CIEV: 2,0", watch.Line(8));
                Ui.Device.SetValue("EnableEmail", 0);
                File.AppendAllText(Path.Combine(Ui.Phone, "mail", "Work.txt"), "Carol|Again\n");
                Assert.Null(watch.Line(2));
            }
        }

        [Fact]
        public void StatusScreenFromTheWatchButtonAndFromTheTestMenu()
        {
            Watch watch;
            using (Ui ui = BluetoothTests.ConnectedSetup(out watch))
            {
                // The status screen draws calls from PhoneMissedCalls, a battery in its Low state
                // and signal bars from PhoneSignalStrength 40.
                Ui.Write("state.txt", "PhoneMissedCalls=2\nMessagingVoiceMailTotalUnread=1\nPowerBatteryStrength=Low\nPhoneSignalStrength=40\n");
                watch.Send("AT*SEMP=1");
                foreach (bool fromMenu in new bool[] { false, true })
                {
                    if (fromMenu) ui.Click("PhoneStatus");
                    List<string> lines = watch.Until("+CIEV: 2,0");
                    // OK replies are removed so the screen is exactly 10 lines, whether the watch
                    // button or the menu starts it.
                    lines.RemoveAll(l => l == "OK");
                    Assert.Equal(10, lines.Count);
                    Assert.Equal("+GCLIP: 0,\"" + Hex(ui, "Email: 0") + "\"", lines[1]);
                    Assert.Equal("+GCLIP: 2,\"" + Hex(ui, "SMS: 0") + "\"", lines[3]);
                    Assert.StartsWith("+GCLIP: 4,\"" + Hex(ui, "Calls: 2"), lines[5]);
                    // Row 5 has the length of a 16-hex-character payload plus 4.
                    Assert.Equal("+GCLIP: 5,\"0810081008100800\"".Length + 4, lines[6].Length);
                    // the battery's outline with its Low bars, then the signal's three bars
                    Assert.StartsWith("+GCLIP: 6,\"001C77414141415D5D5D417F00", lines[7]);
                    Assert.EndsWith("600070007800\"", lines[7]);
                }
            }
        }

        [Fact]
        public void MenuButtonMovesToAppointmentsWhichShowTodaysFromNow()
        {
            Watch watch;
            using (Ui ui = BluetoothTests.ConnectedSetup(out watch))
            {
                DateTime now = DateTime.Now;
                // Appointment lines are start|end|title, with a trailing 1 marking an all-day
                // entry. The four entries cover all-day, already ended, later today and tomorrow.
                Ui.Write("appointments.txt",
                    now.Date.ToString("s") + "|" + now.Date.AddHours(23).ToString("s") + "|Holiday|1\n" +
                    now.AddMinutes(-2).ToString("s") + "|" + now.AddMinutes(-1).ToString("s") + "|Gone\n" +
                    now.AddMinutes(2).ToString("s") + "|" + now.AddMinutes(30).ToString("s") + "|Dentist\n" +
                    now.AddDays(1).ToString("s") + "|" + now.AddDays(1).AddHours(1).ToString("s") + "|Tomorrow\n");
                watch.Send("AT*SEMP=5");
                watch.Until("+GCLIP: 1,");
                watch.Send("AT+CSIL=1");
                List<string> lines = watch.Until("+GCLIP: 0,\"" + Hex(ui, "TODAY'S"), 30);
                Assert.Contains("+CIEV: 2,1", lines);
                Assert.Contains("+GCLIP: 0,\"" + (Hex(ui, "All Day Event") + new string('0', 192)).Substring(0, 192) + "\"", watch.Until("+GCLIP: 0,", 10));
                Assert.StartsWith("+GCLIP: 1,\"" + Hex(ui, "Holiday"), watch.Line());
                // The next title row after Holiday is Dentist's time range, so the ended Gone
                // entry is passed over.
                Assert.StartsWith("+GCLIP: 0,\"" + Hex(ui, now.AddMinutes(2).ToShortTimeString() + " to " + now.AddMinutes(30).ToShortTimeString()), watch.Next("+GCLIP: 0,", 10));
                Assert.StartsWith("+GCLIP: 1,\"" + Hex(ui, "Dentist"), watch.Line());
                // Only the first 100 hex characters are compared.
                Assert.StartsWith("+GCLIP: 0,\"" + Hex(ui, "No More Appointments Today!").Substring(0, 100), watch.Next("+GCLIP: 0,", 10));
                // Lines are cut to 10 characters to check just their kinds: a last row 1,
                // callsetup down, then OK.
                Assert.Equal(new List<string> { "+GCLIP: 1,", "+CIEV: 2,0", "OK" }, watch.Until("OK", 10).ConvertAll(l => l.Length > 10 ? l.Substring(0, 10) : l));
            }
        }

        [Fact]
        public void NextButtonDuringAppointmentsGoesOnToTasksNotComplete()
        {
            Watch watch;
            using (Ui ui = BluetoothTests.ConnectedSetup(out watch))
            {
                // Task lines are title|priority|due|done, and the done task must not appear.
                Ui.Write("tasks.txt", "Buy milk|High|2026-12-24|0\nDone thing|Low||1\nCall Ann|Low||0\n");
                watch.Send("AT*SEMP=5");
                watch.Until("+GCLIP: 1,");
                watch.Send("AT+CSIL=1");
                // the menu runs appointments 3 s after the last press; they show their title for 3 s
                System.Threading.Thread.Sleep(4500);
                watch.Send("AT+CSIL=1");
                List<string> lines = watch.Until("+GCLIP: 0,\"" + Hex(ui, "TASKS TO"), 30);
                Assert.Contains("+GCLIP: 0,\"" + Hex(ui, "TODAY'S"), lines.Find(l => l.Contains(Hex(ui, "TODAY'S"))));
                // Pressing again during appointments skips their end screen and goes straight on
                // to tasks.
                Assert.DoesNotContain(lines, l => l.StartsWith("+GCLIP: 0,\"" + Hex(ui, "No More")));
                Assert.StartsWith("+GCLIP: 0,\"" + Hex(ui, "BUY MILK"), watch.Next("+GCLIP: 0,", 10));
                // A due date is shown as month/day, and the row is compared in full at 192 hex
                // characters.
                Assert.Equal("+GCLIP: 1,\"" + Hex(ui, "High - Due: 12/24").Substring(0, 192) + "\"", watch.Line());
                Assert.StartsWith("+GCLIP: 0,\"" + Hex(ui, "CALL ANN"), watch.Next("+GCLIP: 0,", 10));
                // An empty due date is shown as None.
                Assert.StartsWith("+GCLIP: 1,\"" + Hex(ui, "Low - Due: None"), watch.Line());
                Assert.Equal("+CIEV: 2,0", watch.Line(10));
            }
        }

        [Fact]
        public void MediaPlayerControlFromTheWatch()
        {
            Watch watch;
            using (Ui ui = BluetoothTests.ConnectedSetup(out watch))
            {
                Ui.Write("state.txt", "MediaPlayerTrackArtist=Band\nMediaPlayerTrackTitle=Song\n");
                // A new track sends its artist and title, then drops callsetup and ends with OK.
                Assert.StartsWith("+GCLIP: 0,\"" + Hex(ui, "Band"), watch.Next("+GCLIP: 0,"));
                Assert.StartsWith("+GCLIP: 1,\"" + Hex(ui, "Song"), watch.Line());
                Assert.Equal(new List<string> { "+CIEV: 2,0", "OK" }, watch.Until("OK", 8));

                // the watch sends each command after the reply to the last
                for (int i = 0; i < 4; i++)
                {
                    watch.Send("AT+CCLK?");
                    watch.Until("OK");
                }
                List<string> lines = watch.Until("+GCLIP: 1,");
                // After four AT+CCLK? commands, each sent only after the OK to the last, media
                // control turns on and the program logs that it started the player.
                Assert.Equal("+GCLIP: 0,\"" + (Hex(ui, "WMP CONTROL") + new string('0', 192)).Substring(0, 192) + "\"", lines[lines.Count - 2]);
                Assert.StartsWith("+GCLIP: 1,\"" + Hex(ui, "ACTIVATED"), lines[lines.Count - 1]);
                watch.Until("OK");
                Assert.Contains("started", File.ReadAllText(Path.Combine(Ui.Phone, "wmplayer.log")));

                watch.Send("AT*SEMP=1");
                // With control on, the upper button redraws the track and presses key 0x0D; the
                // lower button presses key 0x27.
                Assert.StartsWith("+GCLIP: 0,\"" + Hex(ui, "Band"), watch.Next("+GCLIP: 0,"));
                Assert.StartsWith("+GCLIP: 1,\"" + Hex(ui, "Song"), watch.Line());
                watch.Until("OK");
                Assert.Contains("0x0D down\n0x0D up\n", Keys());
                watch.Send("AT*SEMP=5");
                watch.Until("OK");
                ui.WaitFor(() => Keys().Contains("0x27 down\n0x27 up\n"));

                for (int i = 0; i < 4; i++)
                {
                    watch.Send("AT+CCLK?");
                    watch.Until("OK");
                }
                // Four more AT+CCLK? commands turn control off again, ending with DEACTIVATED.
                List<string> off = watch.Until("+GCLIP: 1,");
                Assert.StartsWith("+GCLIP: 1,\"" + Hex(ui, "DEACTIVATED"), off[off.Count - 1]);

                // a track without its artist
                Ui.Write("state.txt", "MediaPlayerTrackTitle=Tune\n");
                // A missing artist leaves the artist row blank: 192 zeros.
                Assert.Equal("+GCLIP: 0,\"" + new string('0', 192) + "\"", watch.Next("+GCLIP: 0,"));
                Assert.StartsWith("+GCLIP: 1,\"" + Hex(ui, "Tune"), watch.Line());
            }
        }
    }
}
