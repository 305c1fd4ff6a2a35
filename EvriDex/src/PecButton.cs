/*
 * A flat button that paints itself: entering or leaving the pointer sets a hover flag and calls
 * Invalidate, and OnPaint picks the background, border and font from the hover and click flags.
 * Setting ButtonText also resizes the control to fit the measured text. The color, width and font
 * properties only store values and do not invalidate, so they show at the next repaint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace EvriDex
{
    public class PecButton : Button
    {
        
        public PecButton()
        {
            mouseHover = false;
            clicked = false;
            FlatStyle = FlatStyle.Flat;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            mouseHover = true;
            Invalidate();            
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mouseHover = false;
            Invalidate();
        }

        public string ButtonText
        {
            get { return buttonText; }
            set
            {
                
                buttonText = value;

                SizeF textSize;
                using (Graphics g = CreateGraphics())
                {
                    // The text is padded with one space on each side before measuring, so the
                    // button is wider than the bare text. The measurement uses the control's Font
                    // property, not TextFont, which is what OnPaint draws with.
                    textSize = g.MeasureString(" " + buttonText + " ", Font);
                }
                // The measured size is truncated to int, then the margins are added: a measured
                // width of 52.7 with a horizontal margin of 3 on each side gives 52 + 6 = 58.
                Width = (int)textSize.Width + Margin.Horizontal;
                Height = (int)textSize.Height + Margin.Vertical;
            }
        }

        public float LineWidth
        {
            get { return lineWidth; }
            set { lineWidth = value; }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }

        public Color TextColor
        {
            get { return textColor; }
            set { textColor = value; }
        }

        public Color ButtonBackColor
        {
            get { return buttonBackColor; }
            set { buttonBackColor = value; }
        }

        public Color ClickColor
        {
            get { return clickColor; }
            set { clickColor = value; }
        }

        public Color ButtonHoverBackColor
        {
            get { return buttonHoverBackColor; }
            set
            {
                buttonHoverBackColor = value;
            }

        }
        public Font TextFont
        {
            get { return textFont; }
            set
            {
                // Only the family and size are kept, so any style on the given font is dropped. A
                // bold twin is built for the clicked state. A null value throws here.
                textFont = new Font(value.FontFamily, value.Size, FontStyle.Regular);
                clickTextFont = new Font(textFont.FontFamily, textFont.Size, FontStyle.Bold);
            }
        }
        public bool DummyButton
        {
            get { return dummyButton; }
            set { dummyButton = value; }
        }
        /// <summary>
        /// Overrides base class implementation.
        /// </summary>
        /// <param name="pevent">Event Arguments</param>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            Graphics g = pevent.Graphics;
            Rectangle rect = ClientRectangle;
            // The int cast truncates the line width, so the default 1.5 becomes 1 and the
            // rectangle shrinks by 2 pixels on every side. Fill and text then stay clear of the
            // border.
            rect.Inflate((int)lineWidth * -2, (int)lineWidth * -2);
            Color back = buttonBackColor;
            Color border = borderColor;

            // Hover switches the border color and picks the click or hover background. Without
            // hover, the clicked flag only changes the font.
            if (mouseHover)
            {
                border = borderHoverColor;

                if (clicked)
                    back = clickColor;
                else
                    back = buttonHoverBackColor;

            }

            SolidBrush backBrush = new SolidBrush(back);
            g.FillRectangle(backBrush, rect);
            backBrush.Dispose();

            Pen borderPen = new Pen(border, lineWidth);
            // The border uses the full client rectangle, so it sits outside the inset area filled
            // above.
            g.DrawRectangle(borderPen, ClientRectangle);

            Brush textBrush = new SolidBrush(textColor);
            Font textfont = textFont;

            if (clicked)
                textfont = clickTextFont;

            // Drawing into a rectangle lets long text wrap within the inset area.
            g.DrawString(buttonText, textfont, textBrush, rect);

        }

        public delegate void InvalidateButtonArea();

        #region Data

        private bool mouseHover;
        private bool clicked;
        private bool dummyButton;
        /// <summary>
        /// Pen width for the border. OnPaint also uses it, truncated, for the inset of the fill.
        /// </summary>
        private float lineWidth = 1.5f;
        private string buttonText = "";
        private Color borderColor = Color.LightSteelBlue;
        private Color borderHoverColor = Color.Black;
        private Color textColor = Color.Red;
        private Color buttonBackColor = Color.White;
        private Color clickColor = Color.Gold;
        private Color buttonHoverBackColor = Color.LightGray;
        private Font textFont = new Font("Courier New", 8.0f, FontStyle.Regular);
        private Font clickTextFont = new Font("Courier New", 8.0f, FontStyle.Bold);

        #endregion

    }
}
