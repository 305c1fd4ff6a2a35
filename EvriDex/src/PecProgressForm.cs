using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvriDex
{
    /// <summary>
    /// The status bar at the bottom of the main window: the state ("Ready", "Processing"),
    /// a message, a progress bar shown while a long operation runs and the indicator of the
    /// global error monitor.
    /// </summary>
    public class PecProgressForm : UserControl
    {
        private IContainer components = null;
        private Label stateLabel;
        private Label messageLabel;
        private ProgressBar progressBar;
        private Panel errorIndicator;
        private bool globalErrorDetected;

        public PecProgressForm()
        {
            InitializeComponent();
        }

        #region Properties
        /// <summary>
        /// What the application does now, e.g. "Ready" or "Processing".
        /// </summary>
        public string State
        {
            get { return stateLabel.Text; }
            set
            {
                stateLabel.Text = value;
                // Update repaints at once, so the text shows even while the UI thread is busy with
                // a long operation.
                stateLabel.Update();
            }
        }

        /// <summary>
        /// The message beside the state.
        /// </summary>
        public string StatusMessage
        {
            get { return messageLabel.Text; }
            set
            {
                messageLabel.Text = value;
                messageLabel.Update();
            }
        }

        /// <summary>
        /// The percent shown by the progress bar (0 to 100).
        /// </summary>
        public int Progress
        {
            get { return progressBar.Value; }
            set
            {
                // Value throws outside Minimum to Maximum, so the value is clamped, e.g. 150 gives
                // 100 and -5 gives 0.
                progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, value));
                progressBar.Update();
            }
        }

        /// <summary>
        /// Shows or hides the progress bar.
        /// </summary>
        public bool ProgressVisible
        {
            get { return progressBar.Visible; }
            set { progressBar.Visible = value; }
        }

        /// <summary>
        /// True once the global error monitor found an error: the indicator turns red.
        /// </summary>
        public bool GlobalErrorDetected
        {
            get { return globalErrorDetected; }
            set
            {
                globalErrorDetected = value;
                // Green means no error found; setting false turns it back to green.
                errorIndicator.BackColor = value ? Color.Red : Color.LimeGreen;
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Back to "Ready", no message, no progress bar.
        /// </summary>
        public void Reset()
        {
            State = "Ready";
            StatusMessage = "";
            Progress = 0;
            ProgressVisible = false;
        }

        /// <summary>
        /// Shows the global error indicator while the global error monitor runs
        /// (GlobalErrorMonitoring passes true when it starts, false when it stops).
        /// </summary>
        public void HideStatusIndicator(bool monitoring)
        {
            // True shows the indicator and false hides it.
            errorIndicator.Visible = monitoring;
        }

        /// <summary>
        /// Releases the status bar when the application's thread ends.
        /// </summary>
        public void DisposeT()
        {
            // Does nothing when the status bar is already disposed, so it may be called more than
            // once.
            if (!IsDisposed)
            {
                Dispose();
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
        #endregion Methods

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.stateLabel = new System.Windows.Forms.Label();
            this.messageLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.errorIndicator = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // stateLabel
            // 
            this.stateLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.stateLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.stateLabel.Name = "stateLabel";
            this.stateLabel.Size = new System.Drawing.Size(120, 24);
            this.stateLabel.Text = "Ready";
            this.stateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // messageLabel
            // 
            this.messageLabel.AutoEllipsis = true;
            this.messageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.messageLabel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Right;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(200, 24);
            this.progressBar.Visible = false;
            // 
            // errorIndicator
            // 
            this.errorIndicator.BackColor = System.Drawing.Color.LimeGreen;
            this.errorIndicator.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.errorIndicator.Dock = System.Windows.Forms.DockStyle.Right;
            this.errorIndicator.Name = "errorIndicator";
            this.errorIndicator.Size = new System.Drawing.Size(24, 24);
            this.errorIndicator.Visible = false;
            // 
            // PecProgressForm
            // 
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.errorIndicator);
            this.Controls.Add(this.stateLabel);
            this.Name = "PecProgressForm";
            this.Size = new System.Drawing.Size(600, 24);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
