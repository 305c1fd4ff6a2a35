using System.Drawing;
using System.Windows.Forms;

namespace EvriDex
{
    /// <summary>
    /// Link cell of the register tables: the name of a register or bit field whose click
    /// opens the register's documentation (the table handles CellContentClick).
    /// </summary>
    public class PecGridViewLinkCell : DataGridViewLinkCell
    {
        /// <summary>
        /// Null means the font of the cell style is used.
        /// </summary>
        private Font cellFont = null;

        public PecGridViewLinkCell()
        {
        }

        /// <summary>
        /// A link cell showing the text.
        /// </summary>
        public PecGridViewLinkCell(string text)
        {
            Value = text;
        }

        /// <summary>
        /// Font of the link text; null for the font of the cell's style.
        /// </summary>
        public Font CellFont
        {
            get { return cellFont; }
            set { cellFont = value; }
        }

        public override object Clone()
        {
            PecGridViewLinkCell cell = (PecGridViewLinkCell)base.Clone();
            // The font is shared with the clone, not copied.
            cell.cellFont = cellFont;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            if (cellFont != null)
            {
                // The style passed in may be shared with other cells or the column. The copy keeps
                // the font change to this cell.
                cellStyle = new DataGridViewCellStyle(cellStyle);
                cellStyle.Font = cellFont;
            }
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                cellStyle, advancedBorderStyle, paintParts);
        }
    }
}
