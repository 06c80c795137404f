namespace btWatch
{
    partial class setup
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem Exit;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem TestSMS;
        private System.Windows.Forms.MenuItem TestCall;
        private System.Windows.Forms.MenuItem MonitorConnectionStatus;
        private System.Windows.Forms.MenuItem SetupDev;
        private System.Windows.Forms.MenuItem ConnectDev;
        private System.Windows.Forms.MenuItem About;
        private System.Windows.Forms.MenuItem AddWatch;
        private System.Windows.Forms.MenuItem Options;
        private System.Windows.Forms.ComboBox BtDevs;
        private System.Windows.Forms.TextBox Pin;
        private System.Windows.Forms.Label UsePin;
        private System.Windows.Forms.TextBox SetupTxt;
        private System.Windows.Forms.TextBox Welcome;
        private System.Windows.Forms.Label SetupTitle;
        private System.Windows.Forms.LinkLabel Search;
        private System.Windows.Forms.LinkLabel PairDev;
        private System.Windows.Forms.LinkLabel CancelAdd;
        private System.Windows.Forms.MainMenu mainMenu2;
        private System.Windows.Forms.LinkLabel SaveOptions;
        private System.Windows.Forms.LinkLabel CancelOptions;
        private System.Windows.Forms.CheckBox OptionStartup;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox OptionRings;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox OptionVib;
        private System.Windows.Forms.CheckBox OptionEmail;
        private System.Windows.Forms.CheckBox OptionSMS;
        private System.Windows.Forms.CheckBox OptionCID;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem PhoneStatus;
        private System.Windows.Forms.MenuItem Heart;
        private System.Windows.Forms.MenuItem FontTest;
        private System.Windows.Forms.MenuItem ShowBmp;
        private System.Windows.Forms.MenuItem pickEmail;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.About = new System.Windows.Forms.MenuItem();
            this.SetupDev = new System.Windows.Forms.MenuItem();
            this.AddWatch = new System.Windows.Forms.MenuItem();
            this.Options = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.TestSMS = new System.Windows.Forms.MenuItem();
            this.TestCall = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.PhoneStatus = new System.Windows.Forms.MenuItem();
            this.Heart = new System.Windows.Forms.MenuItem();
            this.FontTest = new System.Windows.Forms.MenuItem();
            this.MonitorConnectionStatus = new System.Windows.Forms.MenuItem();
            this.ShowBmp = new System.Windows.Forms.MenuItem();
            this.Exit = new System.Windows.Forms.MenuItem();
            this.ConnectDev = new System.Windows.Forms.MenuItem();
            this.BtDevs = new System.Windows.Forms.ComboBox();
            this.Pin = new System.Windows.Forms.TextBox();
            this.UsePin = new System.Windows.Forms.Label();
            this.SetupTxt = new System.Windows.Forms.TextBox();
            this.Welcome = new System.Windows.Forms.TextBox();
            this.SetupTitle = new System.Windows.Forms.Label();
            this.Search = new System.Windows.Forms.LinkLabel();
            this.PairDev = new System.Windows.Forms.LinkLabel();
            this.CancelAdd = new System.Windows.Forms.LinkLabel();
            this.mainMenu2 = new System.Windows.Forms.MainMenu();
            this.SaveOptions = new System.Windows.Forms.LinkLabel();
            this.CancelOptions = new System.Windows.Forms.LinkLabel();
            this.OptionStartup = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.OptionRings = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.OptionVib = new System.Windows.Forms.CheckBox();
            this.OptionEmail = new System.Windows.Forms.CheckBox();
            this.OptionSMS = new System.Windows.Forms.CheckBox();
            this.OptionCID = new System.Windows.Forms.CheckBox();
            this.pickEmail = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.ConnectDev);
            // 
            // menuItem1
            // 
            this.menuItem1.MenuItems.Add(this.About);
            this.menuItem1.MenuItems.Add(this.SetupDev);
            this.menuItem1.MenuItems.Add(this.menuItem4);
            this.menuItem1.MenuItems.Add(this.Exit);
            this.menuItem1.Text = "Menu";
            // 
            // About
            // 
            this.About.Text = "About";
            this.About.Click += new System.EventHandler(this.About_Click);
            // 
            // SetupDev
            // 
            this.SetupDev.MenuItems.Add(this.AddWatch);
            this.SetupDev.MenuItems.Add(this.Options);
            this.SetupDev.MenuItems.Add(this.pickEmail);
            this.SetupDev.Text = "Setup";
            // 
            // AddWatch
            // 
            this.AddWatch.Text = "Add Watch";
            this.AddWatch.Click += new System.EventHandler(this.AddWatch_Click);
            // 
            // Options
            // 
            this.Options.Text = "Options";
            this.Options.Click += new System.EventHandler(this.Options_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.MenuItems.Add(this.TestSMS);
            this.menuItem4.MenuItems.Add(this.TestCall);
            this.menuItem4.MenuItems.Add(this.menuItem2);
            this.menuItem4.MenuItems.Add(this.PhoneStatus);
            this.menuItem4.MenuItems.Add(this.Heart);
            this.menuItem4.MenuItems.Add(this.FontTest);
            this.menuItem4.MenuItems.Add(this.MonitorConnectionStatus);
            this.menuItem4.MenuItems.Add(this.ShowBmp);
            this.menuItem4.Text = "Test";
            // 
            // TestSMS
            // 
            this.TestSMS.Enabled = false;
            this.TestSMS.Text = "Send SMS";
            this.TestSMS.Click += new System.EventHandler(this.TestSMS_Click);
            // 
            // TestCall
            // 
            this.TestCall.Enabled = false;
            this.TestCall.Text = "Send Call";
            this.TestCall.Click += new System.EventHandler(this.TestCall_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Enabled = false;
            this.menuItem2.Text = "Status and Scrolling";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // PhoneStatus
            // 
            this.PhoneStatus.Enabled = false;
            this.PhoneStatus.Text = "Status";
            this.PhoneStatus.Click += new System.EventHandler(this.PhoneStatus_Click);
            // 
            // Heart
            // 
            this.Heart.Enabled = false;
            this.Heart.Text = "Heart Beat EKG";
            this.Heart.Click += new System.EventHandler(this.EKG_Click);
            // 
            // FontTest
            // 
            this.FontTest.Enabled = false;
            this.FontTest.Text = "2-Line Font Test";
            this.FontTest.Click += new System.EventHandler(this.FontTest_Click);
            // 
            // MonitorConnectionStatus
            // 
            this.MonitorConnectionStatus.Enabled = false;
            this.MonitorConnectionStatus.Text = "Monitor Connection";
            this.MonitorConnectionStatus.Click += new System.EventHandler(this.MonitorConnection_Click);
            // 
            // ShowBmp
            // 
            this.ShowBmp.Enabled = false;
            this.ShowBmp.Text = "Test Menu";
            this.ShowBmp.Click += new System.EventHandler(this.ShowBmp_Click);
            // 
            // Exit
            // 
            this.Exit.Text = "Exit";
            this.Exit.Click += new System.EventHandler(this.Exit_Click);
            // 
            // ConnectDev
            // 
            this.ConnectDev.Enabled = false;
            this.ConnectDev.Text = "Connect";
            this.ConnectDev.Click += new System.EventHandler(this.ConnectDev_Click);
            // 
            // BtDevs
            // 
            this.BtDevs.Items.Add("Click Search");
            this.BtDevs.Location = new System.Drawing.Point(4, 17);
            this.BtDevs.Name = "BtDevs";
            this.BtDevs.Size = new System.Drawing.Size(109, 22);
            this.BtDevs.TabIndex = 30;
            this.BtDevs.Visible = false;
            // 
            // Pin
            // 
            this.Pin.Enabled = false;
            this.Pin.Location = new System.Drawing.Point(66, 41);
            this.Pin.Name = "Pin";
            this.Pin.Size = new System.Drawing.Size(39, 22);
            this.Pin.TabIndex = 31;
            this.Pin.Text = "0000";
            this.Pin.Visible = false;
            // 
            // UsePin
            // 
            this.UsePin.Enabled = false;
            this.UsePin.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.UsePin.Location = new System.Drawing.Point(6, 42);
            this.UsePin.Name = "UsePin";
            this.UsePin.Size = new System.Drawing.Size(57, 18);
            this.UsePin.Text = "Use Pin:";
            this.UsePin.Visible = false;
            // 
            // SetupTxt
            // 
            this.SetupTxt.Location = new System.Drawing.Point(7, 83);
            this.SetupTxt.Multiline = true;
            this.SetupTxt.Name = "SetupTxt";
            this.SetupTxt.Size = new System.Drawing.Size(157, 87);
            this.SetupTxt.TabIndex = 34;
            this.SetupTxt.Visible = false;
            // 
            // Welcome
            // 
            this.Welcome.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.Welcome.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Welcome.Location = new System.Drawing.Point(0, 0);
            this.Welcome.Multiline = true;
            this.Welcome.Name = "Welcome";
            this.Welcome.Size = new System.Drawing.Size(176, 180);
            this.Welcome.TabIndex = 25;
            // 
            // SetupTitle
            // 
            this.SetupTitle.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.SetupTitle.Location = new System.Drawing.Point(3, 0);
            this.SetupTitle.Name = "SetupTitle";
            this.SetupTitle.Size = new System.Drawing.Size(152, 20);
            this.SetupTitle.Text = "Setup New Device:";
            this.SetupTitle.Visible = false;
            // 
            // Search
            // 
            this.Search.Location = new System.Drawing.Point(120, 19);
            this.Search.Name = "Search";
            this.Search.Size = new System.Drawing.Size(44, 22);
            this.Search.TabIndex = 29;
            this.Search.Text = "Search";
            this.Search.Visible = false;
            this.Search.Click += new System.EventHandler(this.Search_Click);
            // 
            // PairDev
            // 
            this.PairDev.Enabled = false;
            this.PairDev.Location = new System.Drawing.Point(112, 41);
            this.PairDev.Name = "PairDev";
            this.PairDev.Size = new System.Drawing.Size(51, 22);
            this.PairDev.TabIndex = 32;
            this.PairDev.Text = "Connect";
            this.PairDev.Visible = false;
            this.PairDev.Click += new System.EventHandler(this.PairDev_Click);
            // 
            // CancelAdd
            // 
            this.CancelAdd.Location = new System.Drawing.Point(120, 62);
            this.CancelAdd.Name = "CancelAdd";
            this.CancelAdd.Size = new System.Drawing.Size(44, 18);
            this.CancelAdd.TabIndex = 33;
            this.CancelAdd.Text = "Cancel";
            this.CancelAdd.Visible = false;
            this.CancelAdd.Click += new System.EventHandler(this.CancelAdd_Click);
            // 
            // SaveOptions
            // 
            this.SaveOptions.Location = new System.Drawing.Point(100, 141);
            this.SaveOptions.Name = "SaveOptions";
            this.SaveOptions.Size = new System.Drawing.Size(33, 15);
            this.SaveOptions.TabIndex = 47;
            this.SaveOptions.Text = "Save";
            this.SaveOptions.Visible = false;
            this.SaveOptions.Click += new System.EventHandler(this.SaveOptions_Click);
            // 
            // CancelOptions
            // 
            this.CancelOptions.Location = new System.Drawing.Point(30, 141);
            this.CancelOptions.Name = "CancelOptions";
            this.CancelOptions.Size = new System.Drawing.Size(47, 15);
            this.CancelOptions.TabIndex = 46;
            this.CancelOptions.Text = "Cancel";
            this.CancelOptions.Visible = false;
            this.CancelOptions.Click += new System.EventHandler(this.CancelOptions_Click);
            // 
            // OptionStartup
            // 
            this.OptionStartup.Location = new System.Drawing.Point(3, 78);
            this.OptionStartup.Name = "OptionStartup";
            this.OptionStartup.Size = new System.Drawing.Size(150, 15);
            this.OptionStartup.TabIndex = 44;
            this.OptionStartup.Text = "Run on Startup";
            this.OptionStartup.Visible = false;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(136, 97);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(36, 13);
            this.label2.Text = "rings.";
            this.label2.Visible = false;
            // 
            // OptionRings
            // 
            this.OptionRings.Items.Add("1");
            this.OptionRings.Items.Add("2");
            this.OptionRings.Items.Add("3");
            this.OptionRings.Items.Add("4");
            this.OptionRings.Items.Add("ALL");
            this.OptionRings.Location = new System.Drawing.Point(84, 97);
            this.OptionRings.Name = "OptionRings";
            this.OptionRings.Size = new System.Drawing.Size(49, 15);
            this.OptionRings.TabIndex = 45;
            this.OptionRings.Visible = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 97);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.Text = "Vibrate on 1st ";
            this.label1.Visible = false;
            // 
            // OptionVib
            // 
            this.OptionVib.Location = new System.Drawing.Point(3, 63);
            this.OptionVib.Name = "OptionVib";
            this.OptionVib.Size = new System.Drawing.Size(150, 15);
            this.OptionVib.TabIndex = 43;
            this.OptionVib.Text = "Enable Vibrate on Ring";
            this.OptionVib.Visible = false;
            // 
            // OptionEmail
            // 
            this.OptionEmail.Location = new System.Drawing.Point(3, 48);
            this.OptionEmail.Name = "OptionEmail";
            this.OptionEmail.Size = new System.Drawing.Size(150, 15);
            this.OptionEmail.TabIndex = 42;
            this.OptionEmail.Text = "Enable Email Notification";
            this.OptionEmail.Visible = false;
            // 
            // OptionSMS
            // 
            this.OptionSMS.Location = new System.Drawing.Point(3, 33);
            this.OptionSMS.Name = "OptionSMS";
            this.OptionSMS.Size = new System.Drawing.Size(150, 15);
            this.OptionSMS.TabIndex = 41;
            this.OptionSMS.Text = "Enable SMS Notification";
            this.OptionSMS.Visible = false;
            // 
            // OptionCID
            // 
            this.OptionCID.Location = new System.Drawing.Point(3, 18);
            this.OptionCID.Name = "OptionCID";
            this.OptionCID.Size = new System.Drawing.Size(150, 15);
            this.OptionCID.TabIndex = 40;
            this.OptionCID.Text = "Enable CallerID";
            this.OptionCID.Visible = false;
            // 
            // pickEmail
            // 
            this.pickEmail.Text = "Email";
            this.pickEmail.Click += new System.EventHandler(this.pickEmail_Click);
            // 
            // setup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Controls.Add(this.SaveOptions);
            this.Controls.Add(this.CancelOptions);
            this.Controls.Add(this.OptionStartup);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.OptionRings);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.OptionVib);
            this.Controls.Add(this.OptionEmail);
            this.Controls.Add(this.OptionSMS);
            this.Controls.Add(this.OptionCID);
            this.Controls.Add(this.Welcome);
            this.Controls.Add(this.CancelAdd);
            this.Controls.Add(this.Search);
            this.Controls.Add(this.UsePin);
            this.Controls.Add(this.Pin);
            this.Controls.Add(this.BtDevs);
            this.Controls.Add(this.SetupTxt);
            this.Controls.Add(this.SetupTitle);
            this.Controls.Add(this.PairDev);
            this.Menu = this.mainMenu1;
            this.Name = "setup";
            this.Text = "btWatch";
            this.Load += new System.EventHandler(this.setup_Load);
            this.ResumeLayout(false);
        }
    }
}
