/*
 * Tests what the two windows show and store right after they start. Each test clears the phone
 * folder, the registry and setup's static state with Ui.Reset, then opens a window on its own
 * thread with Ui.Start. It reads values on that thread through Ui.On and Ui.Text, and disposing
 * the Ui closes the window.
 */
using System.Windows.Forms;
using Xunit;

namespace btWatch.Tests
{
    public class StartTests
    {
        [Fact]
        public void EmptyStoreSaysNoWatchAndWritesTheDefaultOptions()
        {
            Ui.Reset();
            using (Ui ui = Ui.Start(() => new setup()))
            {
                Assert.StartsWith("There is currently no watch associated", ui.Text("Welcome"));
                // GetValue gives null for a missing value, so these checks only pass if setup
                // wrote every default into the emptied Device key.
                Assert.Equal(0, Ui.Device.GetValue("ExistingDev"));
                Assert.Equal(1, Ui.Device.GetValue("EnableCID"));
                Assert.Equal(1, Ui.Device.GetValue("EnableEmail"));
                Assert.Equal(1, Ui.Device.GetValue("EnableSMS"));
                Assert.Equal(0, Ui.Device.GetValue("AutoStart"));
                Assert.Equal(1, Ui.Device.GetValue("EnableVibration"));
                Assert.Equal(1, Ui.Device.GetValue("Rings"));
                Assert.Equal(0, Ui.Device.GetValue("EmailAccount"));
            }
        }

        [Fact]
        public void StoredWatchIsNamedInTheWelcome()
        {
            Ui.Reset();
            // With ExistingDev set to 1, setup takes the stored Name and Address for its welcome
            // text.
            Ui.Device.SetValue("ExistingDev", 1);
            Ui.Device.SetValue("Name", "MBW-150");
            Ui.Device.SetValue("Address", "0012EE0A1B2C");
            using (Ui ui = Ui.Start(() => new setup()))
            {
                string welcome = ui.Text("Welcome");
                Assert.StartsWith("Your watch has been detected!", welcome);
                Assert.Contains("Name: MBW-150", welcome);
                Assert.Contains("Address: 0012EE0A1B2C", welcome);
            }
        }

        [Fact]
        public void FontTableGivesEachGlyphsColumnsAndWrapsAtTheLineEnd()
        {
            Ui.Reset();
            using (Ui ui = Ui.Start(() => new setup()))
            {
                // stringToHexFont is a private instance method, so it is found by reflection and
                // invoked on the window's thread.
                System.Reflection.MethodInfo hex = typeof(setup).GetMethod("stringToHexFont", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // Each glyph gives 12 hex digits, so "Hi" gives 24.
                Assert.Equal("7F0808087F00" + "00447D400000", ui.On(() => (string)hex.Invoke(ui.Form, new object[] { "Hi" })));
                // 16 glyphs fill a 192-digit line; the space that would begin the next is dropped
                string two = ui.On(() => (string)hex.Invoke(ui.Form, new object[] { "ABCDEFGHIJKLMNOP QR" }));
                // The 16 letters A to P give 16 × 12 = 192 digits, and Q and R add 24 more, making
                // 216.
                Assert.Equal(216, two.Length);
                // Everything from digit 192 on is the wrapped line, which holds Q then R.
                Assert.Equal("3E4151215E00" + "7F0919294600", two.Substring(192));
            }
        }

        [Fact]
        public void Form1StartsWithItsMenu()
        {
            Ui.Reset();
            using (Ui ui = Ui.Start(() => new Form1()))
            {
                Assert.Equal("btWatch", ui.On(() => ui.Form.Text));
                Assert.Equal("Discover Devices", ((MenuItem)ui.Field("menuItem3")).Text);
            }
        }
    }
}
