/*
 * A panel that paints its background as a linear gradient between two colors in a chosen
 * direction, then draws a 3D border over it. Each appearance setter calls Invalidate, so a change
 * repaints at once. The DefaultValue attributes match the field initializers. BackColor is hidden
 * from the designer and ignores assignments, so only the gradient decides the background.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace EvriDex
{
    public class PecGradientPanel : Panel
    {
        #region Properties

        [Category("Appearance")]
        [DefaultValue(typeof(Color), "White")]
        [Description("The first gradient color.")]
        public Color GradientColorOne
        {
            get { return gradientColorOne; }
            set { gradientColorOne = value; Invalidate(); }
        }

        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Blue")]
        [Description("The second gradient color.")]
        public Color GradientColorTwo
        {
            get { return gradientColorTwo; }
            set { gradientColorTwo = value; Invalidate(); }
        }

        [Category("Appearance")]
        [DefaultValue(typeof(LinearGradientMode), "ForwardDiagonal")]
        [Description("Gradient Mode")]
        public LinearGradientMode GradientMode
        {
            get { return lgm; }
            set { lgm = value; Invalidate(); }
        }

        [Category("Appearance")]
        [DefaultValue(typeof(Border3DStyle), "Bump")]
        [Description("BorderStyle")]
        public Border3DStyle BorderStyle
        {
            get { return b3dstyle; }
            set { b3dstyle = value; Invalidate(); }
        }

        [Category("Appearance")]
        [DefaultValue(typeof(float), "1")]
        [Description("Scalar Transfor X value.")]
        public float ScalarX
        {
            get { return scalarX; }
            set { scalarX = value; Invalidate(); }
        }

        [Category("Appearance")]
        [DefaultValue(typeof(float), "1")]
        [Description("Scalar Transfor Y value.")]
        public float ScalarY
        {
            get { return scalarY; }
            set { scalarY = value; Invalidate(); }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Color BackColor
        {
            // Always returns Color.Empty and discards any value set, so the base background color
            // never takes part in painting.
            get { return default(Color); }
            set { }
        }

        #endregion


        #region Data

        protected Color gradientColorOne = Color.White;
        protected Color gradientColorTwo = Color.Blue;
        protected LinearGradientMode lgm = LinearGradientMode.ForwardDiagonal;
        protected Border3DStyle b3dstyle = Border3DStyle.Bump;
        protected float scalarX = 1.0f;
        protected float scalarY = 1.0f;
        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public PecGradientPanel()
        {

        }

        /// <summary>
        /// Overloaded Constructor to specify colors of gradient
        /// </summary>
        public PecGradientPanel(Color color1, Color color2)
        {
            // Only replaces the initial colors. The direction, border and scale keep their field
            // defaults.
            gradientColorOne = color1;
            gradientColorTwo = color2;
        }

        #endregion

        #region Overrides

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            Graphics g = pevent.Graphics;
            // The rectangle covers the whole control from its origin, so the gradient spans the
            // full panel.
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);

            using (LinearGradientBrush brush = new LinearGradientBrush(rect, gradientColorOne, gradientColorTwo, lgm))
            {
                // Scales the gradient relative to the rectangle. With the default wrap mode Tile,
                // a ScalarX of 0.5 squeezes one color run into half the width, so it repeats twice
                // across the panel.
                brush.ScaleTransform(scalarX, scalarY);
                // Blends the two colors with gamma correction, which changes how the midpoint
                // tones look compared with a plain blend.
                brush.GammaCorrection = true;
                g.FillRectangle(brush, rect);
            }

            // Drawn after the fill so the border sits on top of the gradient.
            ControlPaint.DrawBorder3D(g, rect, b3dstyle);

        }

        #endregion

    }
}
