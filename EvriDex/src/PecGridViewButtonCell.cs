/*
 * Paints a DataGridView button cell as a flat button whose border and fill change with mouse hover
 * and press; the state is kept in mouseHover and clicked. The mouse overrides update the state and
 * call InvalidateButton. That method asks for a repaint through the ButtonInvalidate event when a
 * handler is attached, or otherwise through the grid, and Paint then picks colors and font from
 * the state. Clone carries the look to the copies the grid makes. DummyButton reduces the cell to
 * a plain background with no button and no repaint requests.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriDex
{
    /// <summary>
    /// Button cell of the register tables (Wr, Rd, Remove), drawn like PecButton: a flat
    /// button with a border that lights up under the mouse. A dummy button only paints the
    /// cell's background (the rows of bit fields have no buttons).
    /// </summary>
    public class PecGridViewButtonCell : DataGridViewButtonCell
    {
        /// <summary>
        /// Raised when the button must be painted again (mouse over, pressed); the row that
        /// holds the cell invalidates it in its table.
        /// </summary>
        public delegate void InvalidateButtonArea();

        /// <summary>
        /// When a handler is attached, the grid's InvalidateCell is not called, so the handler
        /// alone must bring about the repaint.
        /// </summary>
        public event InvalidateButtonArea ButtonInvalidate;

        public PecGridViewButtonCell()
        {
            mouseHover = false;
            clicked = false;
        }

        #region Properties
        public string ButtonText
        {
            get { return buttonText; }
            // Null is stored as an empty string, and Paint then shows the formatted value instead.
            set { buttonText = (value != null) ? value : ""; }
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
            set { buttonHoverBackColor = value; }
        }

        public Font TextFont
        {
            get { return textFont; }
            set
            {
                // Only the family and size of the given font are kept. The normal font is forced
                // to Regular, and a Bold twin is made for the pressed state.
                textFont = new Font(value.FontFamily, value.Size, FontStyle.Regular);
                clickTextFont = new Font(textFont.FontFamily, textFont.Size, FontStyle.Bold);
            }
        }

        public bool DummyButton
        {
            get { return dummyButton; }
            set { dummyButton = value; }
        }
        #endregion Properties

        /// <summary>
        /// A copy with the same look (the grid copies its template cells).
        /// </summary>
        public override object Clone()
        {
            // base.Clone copies only the DataGridViewButtonCell properties, so this class's fields
            // are copied by hand. The fonts are shared by reference, and hover and press start out
            // false in the copy.
            PecGridViewButtonCell cell = (PecGridViewButtonCell)base.Clone();
            cell.buttonText = buttonText;
            cell.lineWidth = lineWidth;
            cell.borderColor = borderColor;
            cell.textColor = textColor;
            cell.buttonBackColor = buttonBackColor;
            cell.clickColor = clickColor;
            cell.buttonHoverBackColor = buttonHoverBackColor;
            cell.textFont = textFont;
            cell.clickTextFont = clickTextFont;
            cell.dummyButton = dummyButton;
            return cell;
        }

        #region Mouse
        protected override void OnMouseEnter(int rowIndex)
        {
            base.OnMouseEnter(rowIndex);
            mouseHover = true;
            InvalidateButton();
        }

        protected override void OnMouseLeave(int rowIndex)
        {
            base.OnMouseLeave(rowIndex);
            mouseHover = false;
            // Leaving the cell also ends a press, so a button pressed and then dragged off does
            // not keep its pressed look.
            clicked = false;
            InvalidateButton();
        }

        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseDown(e);
            clicked = true;
            InvalidateButton();
        }

        protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseUp(e);
            clicked = false;
            InvalidateButton();
        }

        private void InvalidateButton()
        {
            // A dummy button paints the same in every state, so it never needs a repaint.
            if (dummyButton)
            {
                return;
            }
            if (ButtonInvalidate != null)
            {
                ButtonInvalidate();
            }
            else if (DataGridView != null && RowIndex >= 0)
            {
                // Reached only for a cell in a grid with a row index of 0 or more; a shared cell
                // has RowIndex -1 and no single row to invalidate.
                DataGridView.InvalidateCell(this);
            }
        }
        #endregion Mouse

        /// <summary>
        /// Paints the cell's background and border, then (unless a dummy) the button as PecButton does.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            // Background and border follow paintParts, but the button itself is drawn whatever
            // paintParts holds.
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                using (SolidBrush cellBrush = new SolidBrush(cellStyle.BackColor))
                {
                    graphics.FillRectangle(cellBrush, cellBounds);
                }
            }

            if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
            {
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            }

            if (dummyButton)
            {
                return;
            }

            Rectangle rect = cellBounds;
            // The button sits 2 pixels inside each edge: a 60x22 cell gives a 56x18 button, and a
            // cell 4 pixels wide or less gets none.
            rect.Inflate(-2, -2);
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }

            Color back = buttonBackColor;
            Color border = borderColor;
            // Without hover, the normal border and fill are used. With hover, the border takes
            // borderHoverColor and the fill is clickColor while pressed, buttonHoverBackColor
            // otherwise.
            if (mouseHover)
            {
                border = borderHoverColor;
                back = clicked ? clickColor : buttonHoverBackColor;
            }

            using (SolidBrush backBrush = new SolidBrush(back))
            {
                graphics.FillRectangle(backBrush, rect);
            }
            using (Pen borderPen = new Pen(border, lineWidth))
            {
                graphics.DrawRectangle(borderPen, rect);
            }

            string text = buttonText;
            // With no ButtonText the cell's formatted value is shown, so each row can have its own
            // caption.
            if (text == "" && formattedValue != null)
            {
                text = formattedValue.ToString();
            }
            using (SolidBrush textBrush = new SolidBrush(textColor))
            using (StringFormat format = new StringFormat())
            {
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                // The bold font marks the pressed state.
                graphics.DrawString(text, clicked ? clickTextFont : textFont, textBrush, rect, format);
            }
        }

        #region Data
        private bool mouseHover;
        private bool clicked;
        private bool dummyButton;
        private float lineWidth = 1.5f;
        private string buttonText = "";
        private Color borderColor = Color.LightSteelBlue;
        /// <summary>
        /// No property sets this color, so every hovered button gets a black border.
        /// </summary>
        private Color borderHoverColor = Color.Black;
        private Color textColor = Color.Red;
        private Color buttonBackColor = Color.White;
        private Color clickColor = Color.Gold;
        private Color buttonHoverBackColor = Color.LightGray;
        private Font textFont = new Font("Courier New", 8.0f, FontStyle.Regular);
        private Font clickTextFont = new Font("Courier New", 8.0f, FontStyle.Bold);
        #endregion Data
    }
}
