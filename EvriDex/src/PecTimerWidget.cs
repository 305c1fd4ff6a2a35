/*
 * Shows, as a centred hh:mm:ss text, the time since StartTimer was last called. A one-second
 * Windows Forms timer repaints it, and that timer's Enabled flag decides whether time is counted
 * at all.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriDex
{
    /// <summary>
    /// Timer shown by PecTimerWidgetControl: the time passed since StartTimer, as
    /// hours:minutes:seconds, redrawn every second.
    /// </summary>
    public class PecTimerWidget : Control
    {
        /// <summary>
        /// Its Enabled flag doubles as the "started" state read by Elapsed.
        /// </summary>
        private Timer clock;
        private DateTime started;

        public PecTimerWidget()
        {
            Dock = DockStyle.Fill;
            Font = new Font("Tahoma", 12F, FontStyle.Bold);
            ForeColor = Color.DimGray;
            // Double buffering stops the once-a-second repaint from flickering; ResizeRedraw keeps
            // the text centred after a resize.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            clock = new Timer();
            clock.Interval = 1000;
            clock.Tick += new EventHandler(clock_Tick);
        }

        /// <summary>
        /// Starts counting from zero.
        /// </summary>
        public void StartTimer()
        {
            // Calling it again restarts the count from zero.
            started = DateTime.Now;
            clock.Start();
            Invalidate();
        }

        /// <summary>
        /// The time passed since StartTimer (zero before).
        /// </summary>
        private TimeSpan Elapsed
        {
            get { return clock.Enabled ? DateTime.Now - started : TimeSpan.Zero; }
        }

        private void clock_Tick(object sender, EventArgs e)
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TimeSpan t = Elapsed;
            // Hours come from TotalHours, so they pass 24 (25 h 3 min 7 s shows "25:03:07");
            // minutes and seconds stay 0..59.
            string text = string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
            TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the timer stops the ticks that would repaint a disposed control.
                clock.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
