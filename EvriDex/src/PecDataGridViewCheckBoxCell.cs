using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvriDex
{
    /// <summary>
    /// Checkbox cell that paints its own box from the Checked flag rather than from the cell value.
    /// A dummy cell paints only background and border.
    /// </summary>
    public class PecDataGridViewCheckBoxCell: DataGridViewCheckBoxCell
    {
        private bool Dummy = false;
        public bool ischecked = false;
        
        /// <summary>
        /// public Constructor of the class
        /// </summary>
        /// <param name="isDummy">if true, we will paint an empty spot, no checkBox</param>
        public PecDataGridViewCheckBoxCell(bool isDummy)
        {
            //implicit call to base class constructor.
            Dummy = isDummy;
        }

        public PecDataGridViewCheckBoxCell() : this(false)
        {
        }

        public bool IsDummy
        {
            get
            {
                return Dummy;
            }
            set
            {
                Dummy = value;
            }
        }
        public bool Checked
        {
            get
            {
                return ischecked;
            }
            set
            {
                ischecked = value;
            }
        }
        public override object Clone()
        {
            // base.Clone() builds the copy but does not copy Dummy and ischecked, so they are
            // copied here. Without this, a cloned cell would paint as an unchecked, non-dummy box.
            PecDataGridViewCheckBoxCell cAux = base.Clone() as PecDataGridViewCheckBoxCell;
            if (cAux != null)
            {
                cAux.Dummy = Dummy;
                cAux.ischecked = ischecked;
            }
            return cAux;
        }

        /// <summary>
        /// This implements an empty edit type. Because this is a checkbox there is no need to "Edit"
        /// and by virtue of returning null, it also implies that we don't implement a "EditingControl"
        /// </summary>
        public override System.Type EditType
        {
            get
            {
                return null;
            }
        }
        protected override void OnClick(DataGridViewCellEventArgs e)
        {
            base.OnClick(e);
        }

 
         /// <summary>
        /// 2nd time implementation to better control the drawing, which is what it is all about. (for now)
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                              DataGridViewElementStates elementState, object value,
                              object formattedValue, string errorText,
                              DataGridViewCellStyle cellStyle,
                              DataGridViewAdvancedBorderStyle advancedBorderStyle,
                              DataGridViewPaintParts paintParts)
        {
            SolidBrush cellBackground;
            
            //Background
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                // The brush is disposed as soon as it is used, because Paint runs on every
                // repaint.
                cellBackground = new SolidBrush(cellStyle.BackColor);
                graphics.FillRectangle(cellBackground, cellBounds);
                cellBackground.Dispose();
            }    
            //border...
            if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
            {
                this.PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            }
            Rectangle cellArea = cellBounds;
            
            // Height is rounded down to a multiple of 4. For a 30x22 cell: 22/4*4 = 20 and half =
            // 10. The box then goes at (X + 15 - 5, Y + 22/4) = (X + 10, Y + 5).
            int vertTriangleSize = ((cellArea.Height / 4) *4);
            int halfVertTriangleSize = (vertTriangleSize / 2);
            int quarterVertTriangleSize = (halfVertTriangleSize / 4);
    
            Point windowArrowPoint = new Point(cellArea.X + ((cellArea.Width / 2) - (halfVertTriangleSize / 2)),
                                      cellArea.Y + (cellArea.Height / 4));
            
            // Only Checked decides the drawn state; value and formattedValue are ignored. A dummy
            // cell leaves the spot empty.
            if (!Dummy)
            {
                if (Checked)
                {
                    CheckBoxRenderer.DrawCheckBox(graphics, windowArrowPoint, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);
                }
                else
                {
                    CheckBoxRenderer.DrawCheckBox(graphics, windowArrowPoint, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
                }
            }
       }
    }
}
