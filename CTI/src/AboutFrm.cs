/*
 * Shows a fixed-size About dialog. After the controls are built, the constructor fills one bold
 * label with the assembly's name and version, and a second label with the given licence's
 * customer, user count, file edition, running version and validity. OK or Enter closes a modal
 * dialog.
 */
using System;
using System.Windows.Forms;

namespace CTI
{
    /// <summary>
    /// Dialog with the program's name and version and the licence it runs under.
    /// </summary>
    public class AboutFrm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblProgram;
        private System.Windows.Forms.Label lblLicense;
        private System.Windows.Forms.Button btnOK;

        public AboutFrm(License license)
        {
            InitializeComponent();
            lblProgram.Text = typeof(AboutFrm).Assembly.GetName().Name + " " + typeof(AboutFrm).Assembly.GetName().Version;
            lblLicense.Text = string.Format("Customer: {0}\nUsers: {1}\nEdition: {2} ({3})\nLicence valid: {4}",
                license.Customer, license.NumberOfUsers, license.Edition, license.Version, license.IsValid);
        }

        private void InitializeComponent()
        {
            this.lblProgram = new System.Windows.Forms.Label();
            this.lblLicense = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProgram
            // 
            this.lblProgram.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
            this.lblProgram.Location = new System.Drawing.Point(12, 12);
            this.lblProgram.Name = "lblProgram";
            this.lblProgram.Size = new System.Drawing.Size(266, 20);
            // 
            // lblLicense
            // 
            this.lblLicense.Location = new System.Drawing.Point(12, 40);
            this.lblLicense.Name = "lblLicense";
            this.lblLicense.Size = new System.Drawing.Size(266, 70);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(203, 116);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.Text = "OK";
            // 
            // AboutFrm
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(290, 151);
            this.Controls.Add(this.lblProgram);
            this.Controls.Add(this.lblLicense);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "About";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
