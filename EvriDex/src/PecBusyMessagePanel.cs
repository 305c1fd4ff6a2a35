using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvriDex
{
    /// <summary>
    /// A small window with a title and a message that tells the user the application is
    /// busy or done (e.g. "Write to EEPROM Complete"); shown over a screen's table or in the
    /// middle of the main window.
    /// </summary>
    public class PecBusyMessagePanel : Form
    {
        private IContainer components = null;
        private Label messageLabel;

        public PecBusyMessagePanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Title of the window.
        /// </summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// The message shown.
        /// </summary>
        public string Message
        {
            get { return messageLabel.Text; }
            set
            {
                messageLabel.Text = value;
                // Update repaints the label at once, so the message shows while the UI thread is
                // still busy.
                messageLabel.Update();
            }
        }

        /// <summary>
        /// Places the window in the middle of the area, given in client coordinates of the
        /// main window.
        /// </summary>
        public void SetLocation(Rectangle area)
        {
            Point origin = Point.Empty;
            // Without a main window the area is taken as screen coordinates.
            if (PecFormManager.Mgr != null && PecFormManager.Mgr.MainApplicationForm != null)
            {
                origin = PecFormManager.Mgr.MainApplicationForm.PointToScreen(Point.Empty);
            }
            // Manual makes Location count when the window is shown.
            StartPosition = FormStartPosition.Manual;
            // For example, an area at (100, 50), 600 x 400, and a window 320 x 100 give left =
            // origin.X + 240 and top = origin.Y + 200.
            Location = new Point(origin.X + area.X + (area.Width - Width) / 2,
                                 origin.Y + area.Y + (area.Height - Height) / 2);
        }

        /// <summary>
        /// Places the window in the middle of the main window again.
        /// </summary>
        public void ResetLocation()
        {
            Form main = (PecFormManager.Mgr != null) ? PecFormManager.Mgr.MainApplicationForm : null;
            if (main != null)
            {
                StartPosition = FormStartPosition.Manual;
                // Centers on the main window's outer bounds, which are already screen coordinates.
                Location = new Point(main.Left + (main.Width - Width) / 2, main.Top + (main.Height - Height) / 2);
            }
            else
            {
                StartPosition = FormStartPosition.CenterScreen;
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

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.messageLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.messageLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // PecBusyMessagePanel
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(320, 80);
            this.Controls.Add(this.messageLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PecBusyMessagePanel";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Please wait";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
