/*
 * Shows a fixed dialog with the product name, a description and the version of the assembly
 * holding this class. The background art is applied only if loading the resource does not throw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriDex
{
    /// <summary>
    /// The About box: the product, its version and what it does, on the help background art.
    /// </summary>
    public class PecAboutBox : Form
    {
        private Label productLabel;
        private Label versionLabel;
        private Label descriptionLabel;
        private Button okButton;

        public PecAboutBox()
        {
            InitializeComponent();
            versionLabel.Text = "Version " + typeof(PecAboutBox).Assembly.GetName().Version.ToString();
            try
            {
                BackgroundImage = Properties.Resources.HelpBackGround;
                BackgroundImageLayout = ImageLayout.Stretch;
            }
            catch (Exception)
            {
                // no art: the plain background
            }
        }

        /// <summary>
        /// The OK button is both the Accept and Cancel button, so Enter and Escape both close the
        /// dialog with OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.productLabel = new System.Windows.Forms.Label();
            this.versionLabel = new System.Windows.Forms.Label();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // productLabel
            // 
            this.productLabel.BackColor = System.Drawing.Color.Transparent;
            this.productLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.productLabel.Location = new System.Drawing.Point(16, 16);
            this.productLabel.Name = "productLabel";
            this.productLabel.Size = new System.Drawing.Size(380, 24);
            this.productLabel.Text = "BRITETOR PEX Device Editor";
            // 
            // versionLabel
            // 
            this.versionLabel.BackColor = System.Drawing.Color.Transparent;
            this.versionLabel.Location = new System.Drawing.Point(16, 44);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(380, 18);
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.BackColor = System.Drawing.Color.Transparent;
            this.descriptionLabel.Location = new System.Drawing.Point(16, 70);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(380, 60);
            this.descriptionLabel.Text = "Finds the PEX switch devices of local and remote hosts and reads, writes, "
                + "programs and compares their registers and EEPROM.";
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(321, 140);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            // 
            // PecAboutBox
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(412, 176);
            this.Controls.Add(this.productLabel);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.descriptionLabel);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PecAboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About BRITETOR PEX Device Editor";
            this.ResumeLayout(false);
        }
    }
}
