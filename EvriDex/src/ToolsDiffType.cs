using ActiproSoftware.UIStudio.Bar;

namespace EvriDex
{
    /// <summary>
    /// The "DIFF Type" drop-down of the diff tool bar: file to file, file to EEPROM or text
    /// file to text file. The choice decides which targets and which diff button the
    /// DiffToolBar shows.
    /// </summary>
    public class ToolsDiffType : BarExpanderButtonCommand
    {
        /// <summary>
        /// Stays -1 until SetCheck or the setter picks a type.
        /// </summary>
        private int selectedIndex = -1;

        /// <summary>
        /// The tool bar that shows the targets of the chosen diff type.
        /// </summary>
        internal DiffToolBar toolBar;

        public ToolsDiffType(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
        }

        /// <summary>
        /// Creates one button per diff type; the link index is the diff type.
        /// </summary>
        public void CreateChildren()
        {
            // Clearing first keeps repeated calls from adding duplicate buttons.
            base.CommandLinks.Clear();
            string[] names = new string[] { "File To File", "File To EEPROM", "Text File To Text File" };
            for (int i = 0; i < names.Length; i++)
            {
                ToolsDiffTypeButton buttonCommand = new ToolsDiffTypeButton("Tools", "DiffTypeButton", names[i], -1);
                ToolsDiffTypeLink buttonLink = new ToolsDiffTypeLink(buttonCommand, this);
                // The link index is the value SetCheck and ShowDiffType get: 0 file to file, 1
                // file to EEPROM, 2 text to text.
                buttonLink.LinkIndex = i;
                base.CommandLinks.Add(buttonLink);
            }
        }

        /// <summary>
        /// Checks the button at the index, unchecks the rest and shows the targets of that
        /// diff type.
        /// </summary>
        public void SetCheck(int index)
        {
            foreach (BarButtonLink buttonLink in this.CommandLinks)
            {
                ToolsDiffTypeLink link = (ToolsDiffTypeLink)buttonLink;
                // An index with no matching link leaves every button unchecked and the text
                // unchanged, but it is still stored.
                if (link.LinkIndex != index)
                {
                    link.Command.Checked = false;
                }
                else
                {
                    link.Command.Checked = true;
                    this.Text = link.Command.Text;
                }
            }
            this.selectedIndex = index;
            // Before the tool bar is attached, only the check marks and the text change.
            if (this.toolBar != null)
            {
                this.toolBar.ShowDiffType(index);
            }
        }

        /// <summary>
        /// The chosen diff type, -1 for none.
        /// </summary>
        public int SelectedIndex
        {
            get { return this.selectedIndex; }
            // Setting this directly changes neither the check marks nor the tool bar.
            set { this.selectedIndex = value; }
        }
    }
}
