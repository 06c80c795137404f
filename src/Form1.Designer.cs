namespace btWatch
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.output2 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.selection = new System.Windows.Forms.NumericUpDown();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.call = new System.Windows.Forms.Button();
            this.sms = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Quit";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuItem3);
            this.menuItem2.MenuItems.Add(this.menuItem4);
            this.menuItem2.Text = "Menu";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "Discover Devices";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "Listen";
            this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // output2
            // 
            this.output2.Location = new System.Drawing.Point(4, 26);
            this.output2.Multiline = true;
            this.output2.Name = "output2";
            this.output2.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.output2.Size = new System.Drawing.Size(233, 139);
            this.output2.TabIndex = 0;
            this.output2.WordWrap = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(2, 172);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(119, 22);
            this.label1.Text = "Connect to Device #";
            this.label1.Visible = false;
            // 
            // button1
            // 
            this.button1.Enabled = false;
            this.button1.Location = new System.Drawing.Point(165, 198);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(72, 22);
            this.button1.TabIndex = 3;
            this.button1.Text = "Connect";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // selection
            // 
            this.selection.Enabled = false;
            this.selection.Location = new System.Drawing.Point(127, 170);
            this.selection.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.selection.Name = "selection";
            this.selection.Size = new System.Drawing.Size(55, 22);
            this.selection.TabIndex = 0;
            this.selection.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.selection.Visible = false;
            // 
            // comboBox1
            // 
            this.comboBox1.Location = new System.Drawing.Point(4, 198);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(155, 22);
            this.comboBox1.TabIndex = 5;
            // 
            // call
            // 
            this.call.Enabled = false;
            this.call.Location = new System.Drawing.Point(4, 227);
            this.call.Name = "call";
            this.call.Size = new System.Drawing.Size(72, 22);
            this.call.TabIndex = 7;
            this.call.Text = "Send Call";
            this.call.Click += new System.EventHandler(this.button2_Click);
            // 
            // sms
            // 
            this.sms.Enabled = false;
            this.sms.Location = new System.Drawing.Point(82, 227);
            this.sms.Name = "sms";
            this.sms.Size = new System.Drawing.Size(72, 22);
            this.sms.TabIndex = 8;
            this.sms.Text = "Send SMS";
            this.sms.Click += new System.EventHandler(this.button3_Click);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(2, 6);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 20);
            this.label2.Text = "Output:";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.sms);
            this.Controls.Add(this.call);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.selection);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.output2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "btWatch";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.TextBox output2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.NumericUpDown selection;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.Button call;
        private System.Windows.Forms.Button sms;
        private System.Windows.Forms.Label label2;
    }
}
