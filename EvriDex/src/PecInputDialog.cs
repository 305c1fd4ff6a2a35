/*
 * Modal prompt with one text box. The caller sets Title, Prompt and optionally ReturnValue, calls
 * ShowDialog, then reads DialogCancelled and ReturnValue. The OK and Cancel handlers set the flag
 * and DialogResult before closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriDex
{
    /// <summary>
    /// Asks the user for one value (e.g. the port to set as the NT virtual port): a prompt,
    /// a text box, OK and Cancel. After ShowDialog, DialogCancelled tells whether the user
    /// cancelled and ReturnValue holds the text typed.
    /// </summary>
    public class PecInputDialog : Form
    {
        private Label promptLabel;
        private TextBox valueTextBox;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// Starts true so that any way of closing other than OK, such as the title bar's close box,
        /// counts as cancelled.
        /// </summary>
        private bool dialogCancelled = true;

        public PecInputDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Title of the dialog.
        /// </summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// The question asked.
        /// </summary>
        public string Prompt
        {
            get { return promptLabel.Text; }
            set { promptLabel.Text = value; }
        }

        /// <summary>
        /// True unless the user closed the dialog with OK.
        /// </summary>
        public bool DialogCancelled
        {
            get { return dialogCancelled; }
            set { dialogCancelled = value; }
        }

        /// <summary>
        /// The text typed (never null).
        /// </summary>
        public string ReturnValue
        {
            get { return valueTextBox.Text; }
            set { valueTextBox.Text = (value != null) ? value : ""; }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The flag is set before closing so it is ready when ShowDialog returns.
            dialogCancelled = false;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            dialogCancelled = true;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Setting AcceptButton and CancelButton below makes Enter click OK and Esc click Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.promptLabel = new System.Windows.Forms.Label();
            this.valueTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // promptLabel
            // 
            this.promptLabel.Location = new System.Drawing.Point(12, 12);
            this.promptLabel.Name = "promptLabel";
            this.promptLabel.Size = new System.Drawing.Size(360, 32);
            // 
            // valueTextBox
            // 
            this.valueTextBox.Location = new System.Drawing.Point(12, 48);
            this.valueTextBox.Name = "valueTextBox";
            this.valueTextBox.Size = new System.Drawing.Size(360, 20);
            this.valueTextBox.TabIndex = 0;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(216, 80);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(297, 80);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // PecInputDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 115);
            this.Controls.Add(this.promptLabel);
            this.Controls.Add(this.valueTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PecInputDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
