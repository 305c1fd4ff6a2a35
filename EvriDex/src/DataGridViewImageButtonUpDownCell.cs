using System.Drawing;

namespace EvriDex
{
    /// <summary>
    /// Button cell with an up arrow (moves an EEPROM editor row up).
    /// </summary>
    public class DataGridViewImageButtonUpCell : DataGridViewImageButtonCell
    {
        /// <summary>
        /// false makes the button a real one rather than a dummy.
        /// </summary>
        public DataGridViewImageButtonUpCell()
            : base(false)
        {
        }

        public DataGridViewImageButtonUpCell(bool isDummyButton)
            : base(isDummyButton)
        {
        }

        /// <summary>
        /// The arrow images of the button states (there is no art for them: they are drawn).
        /// </summary>
        public override void LoadImages()
        {
            // The same triangle in three colours: black when normal, steel blue when hot, gray
            // when disabled.
            _buttonImageNormal = ArrowImages.Create(true, Color.Black);
            _buttonImageHot = ArrowImages.Create(true, Color.SteelBlue);
            _buttonImageDisabled = ArrowImages.Create(true, Color.Gray);
        }
    }

    /// <summary>
    /// Button cell with a down arrow (moves an EEPROM editor row down).
    /// </summary>
    public class DataGridViewImageButtonDownCell : DataGridViewImageButtonCell
    {
        public DataGridViewImageButtonDownCell()
            : base(false)
        {
        }

        public DataGridViewImageButtonDownCell(bool isDummyButton)
            : base(isDummyButton)
        {
        }

        /// <summary>
        /// The arrow images of the button states (there is no art for them: they are drawn).
        /// </summary>
        public override void LoadImages()
        {
            _buttonImageNormal = ArrowImages.Create(false, Color.Black);
            _buttonImageHot = ArrowImages.Create(false, Color.SteelBlue);
            _buttonImageDisabled = ArrowImages.Create(false, Color.Gray);
        }
    }

    /// <summary>
    /// 16x16 arrow images of the image button cells.
    /// </summary>
    internal static class ArrowImages
    {
        /// <summary>
        /// Each call returns a new 16x16 bitmap that the caller owns. The Graphics and brush are
        /// disposed before it returns.
        /// </summary>
        public static Image Create(bool up, Color color)
        {
            Bitmap image = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(image))
            using (SolidBrush brush = new SolidBrush(color))
            {
                // The background is cleared to transparent so only the triangle shows over the
                // cell.
                g.Clear(Color.Transparent);
                // Both triangles are 12 pixels wide and 8 tall, centred on x = 8. The up arrow has
                // its apex at (8,3) and its base at y = 11. The down arrow has its base at y = 5
                // and its apex at (8,13).
                Point[] arrow = up
                    ? new Point[] { new Point(8, 3), new Point(14, 11), new Point(2, 11) }
                    : new Point[] { new Point(2, 5), new Point(14, 5), new Point(8, 13) };
                g.FillPolygon(brush, arrow);
            }
            return image;
        }
    }
}
