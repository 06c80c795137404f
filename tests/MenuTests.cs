/*
 * Checks the setup form's menu pages and Form1's Quit. The option checkboxes and the rings combo
 * reflect Ui.Device when Options is opened, Save writes them back and Cancel writes nothing. About
 * is found among the open forms by its title. Exit and Quit are judged by the UI thread ending
 * within 10 seconds.
 */
using System.Windows.Forms;
using Xunit;

namespace btWatch.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Reads Visible through ui.On, as every control read in these tests does.
        /// </summary>
        static bool Visible(Ui ui, string name)
        {
            Control c = (Control)ui.Field(name);
            return ui.On(() => c.Visible);
        }

        [Fact]
        public void OptionsShowTheStoredValuesAndSaveWritesThem()
        {
            Ui.Reset();
            using (Ui ui = Ui.Start(() => new setup()))
            {
                // The values are written after the form starts, so the Options page has to read
                // them when it opens, not at startup.
                Ui.Device.SetValue("EnableCID", 0);
                Ui.Device.SetValue("AutoStart", 1);
                Ui.Device.SetValue("Rings", 3);
                ui.Click("Options");
                ui.WaitFor(() => ((Control)ui.Field("SaveOptions")).Visible);
                Assert.False(Visible(ui, "Welcome"));
                Assert.False(ui.On(() => ((CheckBox)ui.Field("OptionCID")).Checked));
                Assert.True(ui.On(() => ((CheckBox)ui.Field("OptionStartup")).Checked));
                // OptionSMS starts checked although the test never sets it, so it comes from the
                // reset settings.
                Assert.True(ui.On(() => ((CheckBox)ui.Field("OptionSMS")).Checked));
                // The combo index equals the stored ring count: Rings 3 selects index 3.
                Assert.Equal(3, ui.On(() => ((ComboBox)ui.Field("OptionRings")).SelectedIndex));

                ui.On(() => { ((CheckBox)ui.Field("OptionCID")).Checked = true; ((CheckBox)ui.Field("OptionVib")).Checked = false; ((ComboBox)ui.Field("OptionRings")).SelectedIndex = 4; });
                ui.Click("SaveOptions");
                ui.WaitFor(() => ((Control)ui.Field("Welcome")).Text.EndsWith("Options Saved!\r\n"));
                Assert.True(Visible(ui, "Welcome"));
                Assert.False(Visible(ui, "SaveOptions"));
                // Each checkbox is saved as 1 or 0; clearing OptionVib stores EnableVibration as
                // 0.
                Assert.Equal(1, Ui.Device.GetValue("EnableCID"));
                Assert.Equal(0, Ui.Device.GetValue("EnableVibration"));
                Assert.Equal(1, Ui.Device.GetValue("AutoStart"));
                Assert.Equal(4, Ui.Device.GetValue("Rings"));
            }
        }

        [Fact]
        public void CancelOptionsGoesBackToTheWelcomeAndWritesNothing()
        {
            Ui.Reset();
            using (Ui ui = Ui.Start(() => new setup()))
            {
                ui.Click("Options");
                ui.WaitFor(() => ((Control)ui.Field("CancelOptions")).Visible);
                ui.On(() => ((CheckBox)ui.Field("OptionCID")).Checked = false);
                ui.Click("CancelOptions");
                ui.WaitFor(() => ((Control)ui.Field("Welcome")).Visible);
                Assert.False(Visible(ui, "OptionCID"));
                // EnableCID is still 1, the reset value, although OptionCID was cleared before
                // Cancel.
                Assert.Equal(1, Ui.Device.GetValue("EnableCID"));
            }
        }

        [Fact]
        public void AboutShowsTheVersion()
        {
            Ui.Reset();
            using (Ui ui = Ui.Start(() => new setup()))
            {
                ui.Click("About");
                Form box = null;
                ui.WaitFor(() =>
                {
                    // The About box is matched by its title, and the last match wins.
                    foreach (Form f in Application.OpenForms) if (f.Text == "About btWatch") box = f;
                    return box != null;
                });
                // The box's text is read from its private msgbox_text field through reflection.
                string text = ui.On(() => (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box));
                Assert.Contains("Version 0.1.8", text);
                ui.On(() => box.Close());
            }
        }

        [Fact]
        public void ExitEndsTheProgram()
        {
            Ui.Reset();
            using (Ui ui = Ui.Start(() => new setup()))
            {
                ui.Click("Exit");
                // Exit passes only if the UI thread ends within 10 seconds.
                Assert.True(ui.Thread.Join(10000));
            }
        }

        [Fact]
        public void Form1QuitEndsTheProgram()
        {
            Ui.Reset();
            using (Ui ui = Ui.Start(() => new Form1()))
            {
                ui.Click("menuItem1");
                Assert.True(ui.Thread.Join(10000));
            }
        }
    }
}
