/*
 * Paints a cell of the lane status grid. Column 0 gets a flat PaleTurquoise fill, and the other
 * columns get a diagonal white-to-Gainsboro gradient. Over that go the standard border and the
 * cell's value, centred in bold Tahoma 7. The text colour depends on the cell's column position,
 * read as a LaneStatusGridCols value. Columns for lanes up, lanes down and link speed get green,
 * red and blue text; every other column gets dim gray.
 */
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms.Design;
using System.Windows.Forms.ComponentModel;

namespace EvriDex
{
    /// <summary>
    /// Lane status grid.  
    /// </summary>
    
    # region PdeLaneStatusGridCell
    internal class PdeLaneStatusGridCell : DataGridViewTextBoxCell
    {
        private uint colIndex;
        private Color gradientColorOne = Color.White;
        /// <summary>
        /// End colour of the gradient, used for every column except column 0.
        /// </summary>
        private Color gradientColorTwo = Color.Gainsboro;
        /// <summary>
        /// Fill colour for column 0 only.
        /// </summary>
        private Color solidColor = Color.PaleTurquoise;

        public PdeLaneStatusGridCell(uint colIndex)
        {
            this.colIndex = colIndex;
        }

        /// <summary>
        /// Paint the cell background, border and text.
        /// </summary>
        protected override void Paint(
            System.Drawing.Graphics graphics,
            System.Drawing.Rectangle clipBounds,
            System.Drawing.Rectangle cellBounds,
            int rowIndex,
            DataGridViewElementStates cellState,
            object value,
            object formattedValue,
            string errorText,
            DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            //*************************************** Paint the background for this cell. ***********************************************
            if (this.ColumnIndex == 0)
            {
                // Using the same colour at both ends of the gradient makes the fill solid.
                using (var brash = new LinearGradientBrush(cellBounds, solidColor, solidColor, LinearGradientMode.Horizontal))
                {
                    brash.GammaCorrection = true;
                    graphics.FillRectangle(brash, cellBounds );
                }
            }
            else
            {
                // ForwardDiagonal runs the gradient from the top-left corner of the cell to its
                // bottom-right corner.
                using (var brash = new LinearGradientBrush(cellBounds, gradientColorOne, gradientColorTwo, LinearGradientMode.ForwardDiagonal))
                {
                    brash.GammaCorrection = true;
                    graphics.FillRectangle(brash, cellBounds);
                }
            }
            //*********************************** End of Paint background cell. *************************************************
            PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);


            //***************************** Now draw the cell status Title. *****************************
            StringFormat cellTitleStringFormat = new StringFormat();
            cellTitleStringFormat.LineAlignment = StringAlignment.Center;
            cellTitleStringFormat.Alignment = StringAlignment.Center;

            // Cell Title Font is Tahoma bold 7.
            Font cellTitleFont = new Font("Tahoma", 7, System.Drawing.FontStyle.Bold);
            Brush cellTitleBrush = Brushes.DimGray;  // Default color is gray for cell title.
            // The grid's column position is cast straight to the enum, so the enum values must
            // match the column order for the colours to land on the right columns.
            switch ((LaneStatusGridCols)this.ColumnIndex)
            {
                case (LaneStatusGridCols.LANES_UP):
                    {
                        cellTitleBrush = Brushes.DarkGreen;
                        break;
                    }
                case (LaneStatusGridCols.LANES_DOWN):
                    {
                        cellTitleBrush = Brushes.Red;
                        break;
                    }
                case (LaneStatusGridCols.LINK_SPEED):
                    {
                        cellTitleBrush = Brushes.RoyalBlue;
                        break;
                    }
            }
            // Value must be non-null here; unlike MergedErrorCell, this Paint has no try/catch.
            graphics.DrawString(value.ToString(), cellTitleFont, cellTitleBrush, cellBounds, cellTitleStringFormat);
        }
    }
    #endregion
}
