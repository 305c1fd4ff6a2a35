/*
 * Hosts a PecTimerWidget in a fixed 100 by 50 user control and starts its timer when the control
 * is constructed.
 */
using System.Windows.Forms;

namespace EvriDex
{
    public class PecTimerWidgetControl : UserControl
    {
        PecTimerWidget timer = new PecTimerWidget();

        public PecTimerWidgetControl()
        {
            Width = 100;
            Height = 50;
            Controls.Add(timer);
            timer.StartTimer();
        }
    }
}
