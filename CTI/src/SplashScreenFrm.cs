/*
 * Shows a borderless, top-most splash screen in the centre of the screen, with the assembly name
 * in large white type. A three-second timer, a click on the label and a click on the form all run
 * the same handler, which closes the screen.
 */
using System;
using System.Windows.Forms;

namespace CTI
{
    /// <summary>
    /// Splash screen with the program's name; it closes by itself after a few seconds or on a click.
    /// </summary>
    public class SplashScreenFrm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblProgram;
        private System.Windows.Forms.Timer tmrClose;

        public SplashScreenFrm()
        {
            InitializeComponent();
            lblProgram.Text = typeof(SplashScreenFrm).Assembly.GetName().Name;
        }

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
            this.components = new System.ComponentModel.Container();
            this.lblProgram = new System.Windows.Forms.Label();
            this.tmrClose = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblProgram
            // 
            this.lblProgram.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblProgram.Font = new System.Drawing.Font(this.Font.FontFamily, 20F, System.Drawing.FontStyle.Bold);
            this.lblProgram.ForeColor = System.Drawing.Color.White;
            this.lblProgram.Name = "lblProgram";
            this.lblProgram.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblProgram.Click += new System.EventHandler(this.Close_Click);
            // 
            // tmrClose
            // 
            this.tmrClose.Enabled = true;
            this.tmrClose.Interval = 3000;
            this.tmrClose.Tick += new System.EventHandler(this.Close_Click);
            // 
            // SplashScreenFrm
            // 
            this.BackColor = System.Drawing.Color.SteelBlue;
            this.ClientSize = new System.Drawing.Size(320, 160);
            this.Controls.Add(this.lblProgram);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SplashScreenFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Click += new System.EventHandler(this.Close_Click);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The label is docked to fill the whole form, so most clicks land on the label rather than
        /// the form, which is why both of them are wired here. Stopping the timer first means it
        /// cannot tick into Close a second time.
        /// </summary>
        private void Close_Click(object sender, System.EventArgs e)
        {
            tmrClose.Stop();
            Close();
        }
    }
}
