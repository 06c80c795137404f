/*
 * Lays out a 176 by 173 form titled "Setup New Device:" with the same option checkboxes and
 * ring-count list, placed closer to the left edge. It has no Save or Cancel buttons. Every control
 * except the link label starts hidden.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Status;
using InTheHand.Net;
using Microsoft.WindowsMobile.Telephony;
using System.Security.Cryptography;
using Microsoft.WindowsMobile.PocketOutlook;
using MAPIdotnet;

namespace btWatch
{
    public class Form3 : Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.CheckBox OptionStartup;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Offers "1" to "4" and "ALL" with no initial selection.
        /// </summary>
        private System.Windows.Forms.ComboBox OptionRings;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox OptionVib;
        private System.Windows.Forms.CheckBox OptionEmail;
        private System.Windows.Forms.CheckBox OptionSMS;
        private System.Windows.Forms.CheckBox OptionCID;
        private System.Windows.Forms.Label SetupTitle;
        /// <summary>
        /// This is the only control left visible, and it displays its own name as text.
        /// </summary>
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.ComponentModel.IContainer components = null;

        public Form3()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the container only when disposing and non-null; base.Dispose always runs.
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
        /// Layout is suspended while controls are created, positioned and added, then resumed
        /// without forcing a pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.OptionStartup = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.OptionRings = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.OptionVib = new System.Windows.Forms.CheckBox();
            this.OptionEmail = new System.Windows.Forms.CheckBox();
            this.OptionSMS = new System.Windows.Forms.CheckBox();
            this.OptionCID = new System.Windows.Forms.CheckBox();
            this.SetupTitle = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // OptionStartup
            // 
            this.OptionStartup.Location = new System.Drawing.Point(0, 99);
            this.OptionStartup.Name = "OptionStartup";
            this.OptionStartup.Size = new System.Drawing.Size(138, 20);
            this.OptionStartup.TabIndex = 29;
            this.OptionStartup.Text = "Run on Startup";
            this.OptionStartup.Visible = false;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(133, 122);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 20);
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
            this.OptionRings.Location = new System.Drawing.Point(79, 119);
            this.OptionRings.Name = "OptionRings";
            this.OptionRings.Size = new System.Drawing.Size(49, 22);
            this.OptionRings.TabIndex = 28;
            this.OptionRings.Visible = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 122);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(83, 20);
            this.label1.Text = "Vibrate on 1st ";
            this.label1.Visible = false;
            // 
            // OptionVib
            // 
            this.OptionVib.Location = new System.Drawing.Point(0, 80);
            this.OptionVib.Name = "OptionVib";
            this.OptionVib.Size = new System.Drawing.Size(178, 20);
            this.OptionVib.TabIndex = 27;
            this.OptionVib.Text = "Enable Vibrate on Ring";
            this.OptionVib.Visible = false;
            // 
            // OptionEmail
            // 
            this.OptionEmail.Location = new System.Drawing.Point(0, 61);
            this.OptionEmail.Name = "OptionEmail";
            this.OptionEmail.Size = new System.Drawing.Size(169, 20);
            this.OptionEmail.TabIndex = 26;
            this.OptionEmail.Text = "Enable Email Notification";
            this.OptionEmail.Visible = false;
            // 
            // OptionSMS
            // 
            this.OptionSMS.Location = new System.Drawing.Point(0, 42);
            this.OptionSMS.Name = "OptionSMS";
            this.OptionSMS.Size = new System.Drawing.Size(169, 20);
            this.OptionSMS.TabIndex = 25;
            this.OptionSMS.Text = "Enable SMS Notification";
            this.OptionSMS.Visible = false;
            // 
            // OptionCID
            // 
            this.OptionCID.Location = new System.Drawing.Point(0, 23);
            this.OptionCID.Name = "OptionCID";
            this.OptionCID.Size = new System.Drawing.Size(126, 20);
            this.OptionCID.TabIndex = 24;
            this.OptionCID.Text = "Enable CallerID";
            this.OptionCID.Visible = false;
            // 
            // SetupTitle
            // 
            this.SetupTitle.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.SetupTitle.Location = new System.Drawing.Point(1, 1);
            this.SetupTitle.Name = "SetupTitle";
            this.SetupTitle.Size = new System.Drawing.Size(152, 20);
            this.SetupTitle.Text = "Setup New Device:";
            this.SetupTitle.Visible = false;
            // 
            // linkLabel1
            // 
            this.linkLabel1.Location = new System.Drawing.Point(4, 146);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(152, 22);
            this.linkLabel1.TabIndex = 33;
            this.linkLabel1.Text = "linkLabel1";
            // 
            // Form3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(176, 173);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.OptionStartup);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.OptionRings);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.OptionVib);
            this.Controls.Add(this.OptionEmail);
            this.Controls.Add(this.OptionSMS);
            this.Controls.Add(this.OptionCID);
            this.Controls.Add(this.SetupTitle);
            this.Menu = this.mainMenu1;
            this.Name = "Form3";
            this.Text = "Form3";
            this.ResumeLayout(false);
        }
    }
}
