/*
 * Draws one piece of a merged error row, where the cells from LeftColumn to RightColumn of a grid
 * row look like a single cell. Each cell in the span paints its own background and borders. It
 * then draws the text of the left column's cell, centred over the combined width of the whole
 * span. LeftColumn and RightColumn must be set before the grid paints. Any exception during
 * painting is caught and ignored, so the rest of that cell stays undrawn.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using EvriDex.Properties;

namespace EvriDex
{
    public class MergedErrorCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Index of the first grid column in the merged span; its cell's Value supplies the text.
        /// </summary>
        private int m_nLeftColumn;
        public int LeftColumn { get { return m_nLeftColumn; } set { m_nLeftColumn = value; } }
        /// <summary>
        /// Index of the last grid column in the merged span; only this column gets the right-hand
        /// border line.
        /// </summary>
        private int m_nRightColumn;
        public int RightColumn { get { return m_nRightColumn; } set { m_nRightColumn = value; } }
        private bool isCritical;
        /// <summary>
        /// When set, this flag takes priority over isCritical in choosing the background colour.
        /// </summary>
        private bool isNewCritical;

        public MergedErrorCell(bool isCritical, bool isNewCritical)
        {
            this.isCritical = isCritical;
            this.isNewCritical = isNewCritical;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            try
            {
                int columnIndex = this.ColumnIndex;
                int nWidth;
                Pen pen = new Pen(Brushes.Black);

            //********************************* Paint the background and border for this cell. *********************************

                    if (isNewCritical)
                    {
                        graphics.FillRectangle(new SolidBrush(Color.Salmon), cellBounds);
                    }
                    else if (isCritical)
                    {
                            graphics.FillRectangle(new SolidBrush(Color.PeachPuff), cellBounds);
                    }
                    else
                    {
                        graphics.FillRectangle(new SolidBrush(Color.WhiteSmoke), cellBounds);
                    }

            //Border just under row
            graphics.DrawLine(new Pen(new SolidBrush(Color.PaleTurquoise)), cellBounds.Left, cellBounds.Bottom - 1, cellBounds.Right, cellBounds.Bottom - 1);

            // Only the last cell of the span draws a vertical edge, so inner cell boundaries stay
            // invisible.
            if (columnIndex == m_nRightColumn)
            {
                graphics.DrawLine(new Pen(new SolidBrush(Color.PaleTurquoise)), cellBounds.Right - 1, cellBounds.Top, cellBounds.Right - 1, cellBounds.Bottom);
            }

    //********************************* End of paint the background and border for this cell ********************
            int nCurrentCol, nTotalWidth, nXOffset;
            string str;
            RectangleF txtRect = RectangleF.Empty;
            StringFormat stringFormatTitle = new StringFormat();
            stringFormatTitle.Alignment = StringAlignment.Center;
            stringFormatTitle.LineAlignment = StringAlignment.Center;
            // Text too long for the whole span ends with an ellipsis instead of wrapping.
            stringFormatTitle.Trimming = StringTrimming.EllipsisCharacter; // Auto ellipsis

            // We are creating centered text that is cropped. Find the total column width
            nTotalWidth = 0;
            // Width of the merged area is the sum of the widths of every cell in the span. For
            // example, widths of 50, 60 and 70 give 180.
            for (nCurrentCol = m_nLeftColumn; nCurrentCol <= m_nRightColumn; nCurrentCol++)
            {
                nWidth = OwningRow.Cells[nCurrentCol].Size.Width;
                nTotalWidth += nWidth;
            }
            // Calculate offset to next column, that is where the text starts.
            nXOffset = 0;
            // Distance from the span's left edge to this cell is the sum of the widths of the
            // cells before it. For the cell in the middle of the example span this is 50, and for
            // the left cell it is 0.
            for (nCurrentCol = m_nLeftColumn; nCurrentCol < columnIndex; nCurrentCol++)
            {
                nWidth = OwningRow.Cells[nCurrentCol].Size.Width;
                nXOffset += nWidth;
            }
            // A null Value in the left cell throws here, and the catch below skips the text.
            str = OwningRow.Cells[m_nLeftColumn].Value.ToString();
            // The text rectangle starts at the span's left edge (this cell's left minus the
            // offset) and covers the whole span, so every cell in the span draws the same string
            // at the same place.
            txtRect = new RectangleF(cellBounds.Left - nXOffset, cellBounds.Top, nTotalWidth, cellBounds.Height);
            graphics.DrawString(str, new Font("Tahoma", 8, FontStyle.Regular), Brushes.Black, txtRect, stringFormatTitle);
        
            }
            catch (Exception)
            {

            }
        }
    }
}
