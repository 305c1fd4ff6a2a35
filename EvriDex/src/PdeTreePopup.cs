using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using PdeUtilities;

namespace EvriDex
{
    /// <summary>
    /// Hover window of the system tree view (PecTreeViewForm): a small borderless window
    /// with the device's title (ids and bus/slot/function) and its details, one name and
    /// value a line (port number and type, requester id, header type, command/status,
    /// class code, BARs, ...). The tree view sizes its placement by PopupWidth and
    /// PopupHeight, then shows it at a screen point with ShowPopup and hides it when the
    /// mouse leaves the device with HidePopup.
    /// </summary>
    public class PdeTreePopup
    {
        /// <summary>
        /// The window shown: it never takes the focus from the tree view.
        /// </summary>
        private class PopupWindow : Form
        {
            protected override bool ShowWithoutActivation
            {
                get { return true; }
            }
        }

        private PopupWindow window;
        private Label titleLabel;
        private Label infoLabel;
        private int popupWidth = 280;
        private int popupHeight = 220;
        private const int TitleHeight = 20;
        private const int Margin = 4;

        public PdeTreePopup()
        {
            titleLabel = new Label();
            titleLabel.Dock = DockStyle.Top;
            titleLabel.Height = TitleHeight;
            titleLabel.BackColor = Color.SteelBlue;
            titleLabel.ForeColor = Color.White;
            titleLabel.Font = new Font("Courier New", 8, FontStyle.Bold);
            titleLabel.TextAlign = ContentAlignment.MiddleLeft;

            infoLabel = new Label();
            infoLabel.Dock = DockStyle.Fill;
            infoLabel.BackColor = Color.LightYellow;
            infoLabel.Font = new Font("Courier New", 8);
            infoLabel.Padding = new Padding(Margin);

            window = new PopupWindow();
            window.FormBorderStyle = FormBorderStyle.None;
            window.ShowInTaskbar = false;
            // Manual, so the Bounds set in ShowPopup decide where the window appears.
            window.StartPosition = FormStartPosition.Manual;
            window.TopMost = true;
            window.BackColor = Color.DimGray;
            // With no border, this pixel of padding lets the DimGray back color show as a thin
            // frame.
            window.Padding = new Padding(1);
            // Keep this order. Docking runs from the last added control back to the first, so the
            // title claims the top strip before the info label fills the rest.
            window.Controls.Add(infoLabel);
            window.Controls.Add(titleLabel);
            window.Size = new Size(popupWidth, popupHeight);
        }

        /// <summary>
        /// Width of the window, in pixels.
        /// </summary>
        public int PopupWidth
        {
            get { return popupWidth; }
            set { popupWidth = value; }
        }

        /// <summary>
        /// Height of the window, in pixels (set to fit the lines by each ShowPopup).
        /// </summary>
        public int PopupHeight
        {
            get { return popupHeight; }
            set { popupHeight = value; }
        }

        /// <summary>
        /// Shows the title and the name/value lines at the screen point (x, y).
        /// </summary>
        public void ShowPopup(string title, PdeNameValuePair[] info, int x, int y)
        {
            int nameWidth = 0;
            if (info != null)
            {
                foreach (PdeNameValuePair pair in info)
                {
                    nameWidth = Math.Max(nameWidth, pair.Name == null ? 0 : pair.Name.Length);
                }
            }
            StringBuilder text = new StringBuilder();
            int lines = 0;
            if (info != null)
            {
                foreach (PdeNameValuePair pair in info)
                {
                    object value = pair.Value;
                    // The column only lines up because the label uses the fixed-width Courier New.
                    text.Append((pair.Name == null ? "" : pair.Name).PadRight(nameWidth));
                    text.Append(" : ");
                    text.Append(value == null ? "" : value.ToString());
                    text.Append(Environment.NewLine);
                    lines++;
                }
            }
            titleLabel.Text = title;
            infoLabel.Text = text.ToString();
            // The height covers the title, the info padding on both sides, the frame, and one line
            // more than the count. For example, 3 lines at a font height of 13 give 20 + 8 + 2 + 4
            // * 13 = 82. Any PopupHeight set by a caller is replaced here.
            popupHeight = TitleHeight + 2 * Margin + 2 + (lines + 1) * infoLabel.Font.Height;

            window.Bounds = new Rectangle(x, y, popupWidth, popupHeight);
            if (!window.Visible)
            {
                window.Show();
            }
            // Applied again once visible. The assignment above places a hidden window before it
            // appears.
            window.Bounds = new Rectangle(x, y, popupWidth, popupHeight);
        }

        /// <summary>
        /// Hides the window.
        /// </summary>
        public void HidePopup()
        {
            if (window.Visible)
            {
                window.Hide();
            }
        }
    }
}
