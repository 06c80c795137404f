/*
 * Fills the drop-down with the phone's mail store names in the order MAPI lists them, so the
 * stored EmailAccount value is a position in that list, not a name. The constructor preselects
 * that position when it is in range, and Save writes the current selection back.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using MAPIdotnet;

namespace btWatch
{
    /// <summary>
    /// Picks the mail account whose new messages go to the watch. Save stores the chosen index
    /// as EmailAccount under HKLM\SOFTWARE\btWatch\Device, where setup reads it.
    /// </summary>
    public class ChooseEmail : Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Label SetupTitle;
        private System.Windows.Forms.ComboBox Accounts;
        private System.Windows.Forms.Button CancelEmail;
        private System.Windows.Forms.Button SaveEmail;
        private System.ComponentModel.IContainer components = null;

        public ChooseEmail()
        {
            InitializeComponent();

            foreach (IMAPIMsgStore store in new MAPI().MesssageStores)
            {
                Accounts.Items.Add(store.DisplayName);
            }
            // A missing value reads as 0, the first account; the Device key itself must already
            // exist.
            object stored = Registry.LocalMachine.OpenSubKey("SOFTWARE\\btWatch\\Device").GetValue("EmailAccount", 0);
            // A stored index past the end, say 3 with two stores, leaves nothing selected.
            if ((int)stored < Accounts.Items.Count)
            {
                Accounts.SelectedIndex = (int)stored;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void SaveEmail_Click(object sender, EventArgs e)
        {
            // With nothing selected (-1), Save leaves the stored value as it was and just closes.
            if (Accounts.SelectedIndex >= 0)
            {
                Registry.LocalMachine.OpenSubKey("SOFTWARE\\btWatch\\Device", true).SetValue("EmailAccount", Accounts.SelectedIndex, RegistryValueKind.DWord);
            }
            this.Close();
        }

        private void CancelEmail_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.SetupTitle = new System.Windows.Forms.Label();
            this.Accounts = new System.Windows.Forms.ComboBox();
            this.CancelEmail = new System.Windows.Forms.Button();
            this.SaveEmail = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // SetupTitle
            // 
            this.SetupTitle.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.SetupTitle.Location = new System.Drawing.Point(5, 7);
            this.SetupTitle.Name = "SetupTitle";
            this.SetupTitle.Size = new System.Drawing.Size(228, 20);
            this.SetupTitle.Text = "Choose Email Account:";
            // 
            // Accounts
            // 
            this.Accounts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Accounts.Location = new System.Drawing.Point(5, 31);
            this.Accounts.Name = "Accounts";
            this.Accounts.Size = new System.Drawing.Size(228, 22);
            this.Accounts.TabIndex = 1;
            // 
            // CancelEmail
            // 
            this.CancelEmail.Location = new System.Drawing.Point(7, 213);
            this.CancelEmail.Name = "CancelEmail";
            this.CancelEmail.Size = new System.Drawing.Size(72, 22);
            this.CancelEmail.TabIndex = 2;
            this.CancelEmail.Text = "Cancel";
            this.CancelEmail.Click += new System.EventHandler(this.CancelEmail_Click);
            // 
            // SaveEmail
            // 
            this.SaveEmail.Location = new System.Drawing.Point(161, 213);
            this.SaveEmail.Name = "SaveEmail";
            this.SaveEmail.Size = new System.Drawing.Size(72, 22);
            this.SaveEmail.TabIndex = 3;
            this.SaveEmail.Text = "Save";
            this.SaveEmail.Click += new System.EventHandler(this.SaveEmail_Click);
            // 
            // ChooseEmail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.SaveEmail);
            this.Controls.Add(this.CancelEmail);
            this.Controls.Add(this.Accounts);
            this.Controls.Add(this.SetupTitle);
            this.Menu = this.mainMenu1;
            this.Name = "ChooseEmail";
            this.Text = "Email";
            this.ResumeLayout(false);
        }
    }
}
