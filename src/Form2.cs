/*
 * Builds a fixed 240 by 268 options screen with checkboxes for caller ID, SMS, email, vibrate and
 * startup, a ring-count list, and Cancel and Save buttons. Every control starts with Visible set
 * to false, so the form shows an empty client area until their Visible is set to true.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Status;
using InTheHand.Net;
using Microsoft.WindowsMobile.Telephony;
using System.Security.Cryptography;
using Microsoft.WindowsMobile.PocketOutlook;

namespace btWatch
{
    public class Form2 : Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Label SetupTitle;
        private System.Windows.Forms.CheckBox OptionCID;
        private System.Windows.Forms.CheckBox OptionSMS;
        private System.Windows.Forms.CheckBox OptionEmail;
        private System.Windows.Forms.CheckBox OptionVib;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// The choices are "1" to "4" and "ALL". No selected index is set, so the list starts with
        /// no selection.
        /// </summary>
        private System.Windows.Forms.ComboBox OptionRings;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button CancelOptions;
        private System.Windows.Forms.Button SaveOptions;
        private System.Windows.Forms.CheckBox OptionStartup;
        private System.ComponentModel.IContainer components = null;

        public Form2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The components container is disposed only on an explicit dispose and only if it exists.
        /// Here it stays null, so only base.Dispose does work.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// SuspendLayout and ResumeLayout(false) bracket the property settings, so layout is not
        /// recomputed after each one.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.SetupTitle = new System.Windows.Forms.Label();
            this.OptionCID = new System.Windows.Forms.CheckBox();
            this.OptionSMS = new System.Windows.Forms.CheckBox();
            this.OptionEmail = new System.Windows.Forms.CheckBox();
            this.OptionVib = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.OptionRings = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.CancelOptions = new System.Windows.Forms.Button();
            this.SaveOptions = new System.Windows.Forms.Button();
            this.OptionStartup = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // SetupTitle
            // 
            this.SetupTitle.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.SetupTitle.Location = new System.Drawing.Point(5, 7);
            this.SetupTitle.Name = "SetupTitle";
            this.SetupTitle.Size = new System.Drawing.Size(228, 20);
            this.SetupTitle.Text = "Configure Options:";
            this.SetupTitle.Visible = false;
            // 
            // OptionCID
            // 
            this.OptionCID.Location = new System.Drawing.Point(5, 31);
            this.OptionCID.Name = "OptionCID";
            this.OptionCID.Size = new System.Drawing.Size(126, 20);
            this.OptionCID.TabIndex = 1;
            this.OptionCID.Text = "Enable CallerID";
            this.OptionCID.Visible = false;
            // 
            // OptionSMS
            // 
            this.OptionSMS.Location = new System.Drawing.Point(5, 50);
            this.OptionSMS.Name = "OptionSMS";
            this.OptionSMS.Size = new System.Drawing.Size(169, 20);
            this.OptionSMS.TabIndex = 2;
            this.OptionSMS.Text = "Enable SMS Notification";
            this.OptionSMS.Visible = false;
            // 
            // OptionEmail
            // 
            this.OptionEmail.Location = new System.Drawing.Point(5, 69);
            this.OptionEmail.Name = "OptionEmail";
            this.OptionEmail.Size = new System.Drawing.Size(169, 20);
            this.OptionEmail.TabIndex = 3;
            this.OptionEmail.Text = "Enable Email Notification";
            this.OptionEmail.Visible = false;
            // 
            // OptionVib
            // 
            this.OptionVib.Location = new System.Drawing.Point(5, 88);
            this.OptionVib.Name = "OptionVib";
            this.OptionVib.Size = new System.Drawing.Size(178, 20);
            this.OptionVib.TabIndex = 4;
            this.OptionVib.Text = "Enable Vibrate on Ring";
            this.OptionVib.Visible = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(7, 145);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 20);
            this.label1.Text = "Vibrate on 1st ";
            this.label1.Visible = false;
            // 
            // OptionRings
            // 
            this.OptionRings.Items.Add("1");
            this.OptionRings.Items.Add("2");
            this.OptionRings.Items.Add("3");
            this.OptionRings.Items.Add("4");
            this.OptionRings.Items.Add("ALL");
            this.OptionRings.Location = new System.Drawing.Point(94, 142);
            this.OptionRings.Name = "OptionRings";
            this.OptionRings.Size = new System.Drawing.Size(49, 22);
            this.OptionRings.TabIndex = 6;
            this.OptionRings.Visible = false;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(147, 145);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 20);
            this.label2.Text = "rings.";
            this.label2.Visible = false;
            // 
            // CancelOptions
            // 
            this.CancelOptions.Location = new System.Drawing.Point(7, 213);
            this.CancelOptions.Name = "CancelOptions";
            this.CancelOptions.Size = new System.Drawing.Size(72, 20);
            this.CancelOptions.TabIndex = 8;
            this.CancelOptions.Text = "Cancel";
            this.CancelOptions.Visible = false;
            // 
            // SaveOptions
            // 
            this.SaveOptions.Location = new System.Drawing.Point(161, 213);
            this.SaveOptions.Name = "SaveOptions";
            this.SaveOptions.Size = new System.Drawing.Size(72, 20);
            this.SaveOptions.TabIndex = 9;
            this.SaveOptions.Text = "Save";
            this.SaveOptions.Visible = false;
            // 
            // OptionStartup
            // 
            this.OptionStartup.Location = new System.Drawing.Point(5, 107);
            this.OptionStartup.Name = "OptionStartup";
            this.OptionStartup.Size = new System.Drawing.Size(138, 20);
            this.OptionStartup.TabIndex = 10;
            this.OptionStartup.Text = "Run on Startup";
            this.OptionStartup.Visible = false;
            // 
            // Form2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.OptionStartup);
            this.Controls.Add(this.SaveOptions);
            this.Controls.Add(this.CancelOptions);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.OptionRings);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.OptionVib);
            this.Controls.Add(this.OptionEmail);
            this.Controls.Add(this.OptionSMS);
            this.Controls.Add(this.OptionCID);
            this.Controls.Add(this.SetupTitle);
            this.Menu = this.mainMenu1;
            this.Name = "Form2";
            this.Text = "Form2";
            this.ResumeLayout(false);
        }
    }
}
