using ActiproSoftware.UIStudio.Bar;

namespace EvriDex
{
    /// <summary>
    /// Raised by a port button of the standard tool bar when it is clicked, with the link
    /// clicked (a CheckablePortButtonLink: its LinkIndex is the port, -1 for all ports).
    /// </summary>
    public delegate void LinkIndexChanged(BarButtonLink link);

    /// <summary>
    /// A port button of the standard tool bar (" All Ports ", one per port of the active
    /// register editor): a click checks it and raises IndexChanged; the tool bar then
    /// unchecks the others and shows only the registers of that port.
    /// </summary>
    public class CheckablePortButton : BarButtonCommand
    {
        /// <summary>
        /// The explicit backing field lets OnClick raise the event.
        /// </summary>
        private LinkIndexChanged indexChanged;

        public event LinkIndexChanged IndexChanged
        {
            add { indexChanged += value; }
            remove { indexChanged -= value; }
        }

        public CheckablePortButton(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
        }

        /// <summary>
        /// The button checks itself before raising the event, so handlers already see it checked.
        /// </summary>
        protected override void OnClick(BarCommandLinkEventArgs e)
        {
            this.Checked = true;
            if (indexChanged != null)
            {
                // The link must be a BarButtonLink, or the cast throws InvalidCastException.
                indexChanged((BarButtonLink)e.CommandLink);
            }
        }
    }
}
