using ActiproSoftware.UIStudio.Bar;

namespace EvriDex
{
    /// <summary>
    /// The diff tool bar: the diff type, the two targets with their browse buttons and the
    /// diff button of the chosen type. File to file diffs Tools.FirstDiffTarget with
    /// Tools.SecondDiffTarget (Tools.Diff); file to EEPROM diffs Tools.FirstDiffTarget with
    /// the device of Tools.SecondEepromTarget (Tools.DiffEepromVsFile); text file to text
    /// file hands the two files of the file targets to the text diff program (Tools.DiffTxt).
    /// </summary>
    public class DiffToolBar : DockableToolBar
    {
        /// <summary>
        /// Link indexes of ToolsDiffType. They also index diffTypeLinks, so the two orders must
        /// match.
        /// </summary>
        private const int FileToFile = 0;
        private const int FileToEeprom = 1;
        private const int TextFileToTextFile = 2;

        /// <summary>
        /// Read only by CreateMembers, so BrowseComboWidth must be set before that call.
        /// </summary>
        private int browseComboWidth = 300;
        private int expanderWidth = 100;
        private ToolsDiffType diffType;
        private BarCommandLink[][] diffTypeLinks;

        public DiffToolBar(string key)
            : base(key)
        {
        }

        /// <summary>
        /// Width of the target combo boxes.
        /// </summary>
        public int BrowseComboWidth
        {
            get { return browseComboWidth; }
            set { browseComboWidth = value; }
        }

        /// <summary>
        /// Width of the diff type drop-down (the stand-in sizes it by its text).
        /// </summary>
        public int ExpanderWidth
        {
            get { return expanderWidth; }
            set { expanderWidth = value; }
        }

        /// <summary>
        /// Registers the diff commands with the bar manager (the diff type command is taken
        /// from it if the main window registered it) and shows the file to file diff.
        /// </summary>
        public void CreateMembers(BarManager barMgr)
        {
            // diffType is set only in this method, so a second call returns before registering the
            // commands again.
            if (diffType != null)
            {
                return;
            }

            // An existing "Tools.DiffType" command is reused. If it is not a ToolsDiffType, the
            // cast throws InvalidCastException.
            int index = barMgr.Commands.IndexOf("Tools.DiffType");
            if (index >= 0)
            {
                diffType = (ToolsDiffType)barMgr.Commands[index];
            }
            else
            {
                diffType = new ToolsDiffType("Tools", "DiffType", "  DIFF Type  ", -1);
                barMgr.Commands.AddRange(new BarCommand[] { diffType });
            }
            // The tool bar is attached before CreateChildren and SetCheck run.
            diffType.toolBar = this;
            diffType.CreateChildren();

            ToolsFirstDiffTarget firstFile = new ToolsFirstDiffTarget("Tools", "FirstDiffTarget", "First File", -1);
            ToolsSecondDiffTarget secondFile = new ToolsSecondDiffTarget("Tools", "SecondDiffTarget", "Second File", -1);
            ToolsSecondEepromTarget secondEeprom = new ToolsSecondEepromTarget("Tools", "SecondEepromTarget", "EEPROM", -1);
            firstFile.Width = browseComboWidth;
            secondFile.Width = browseComboWidth;
            secondEeprom.Width = browseComboWidth;

            BrowseButton browseFirstFile = new BrowseButton("Tools", "BrowseFileToFileTarget0", "Browse File 1...", -1);
            browseFirstFile.ComboBox = firstFile;
            BrowseButton browseSecondFile = new BrowseButton("Tools", "BrowseFileToFileTarget1", "Browse File 2...", -1);
            browseSecondFile.ComboBox = secondFile;
            BrowseButton browseEeprom = new BrowseButton("Tools", "BrowseFileToEepromTarget1", "Browse EEPROM...", -1);
            browseEeprom.ComboBox = secondEeprom;

            ToolsDiff diff = new ToolsDiff("Tools", "Diff", "Diff", -1);
            ToolsDiffEepromVsFile diffEeprom = new ToolsDiffEepromVsFile("Tools", "DiffEepromVsFile", "Diff", -1);
            ToolsDiffTxt diffTxt = new ToolsDiffTxt("Tools", "DiffTxt", "Diff", -1);

            barMgr.Commands.AddRange(new BarCommand[] {
                firstFile, secondFile, secondEeprom,
                browseFirstFile, browseSecondFile, browseEeprom,
                diff, diffEeprom, diffTxt });

            // Each link object is shared by every diff type that shows it. The first file target
            // and its browse button appear in all three types.
            PecBarExpanderButtonLink diffTypeLink = new PecBarExpanderButtonLink(diffType);
            PecBarComboBoxLink firstFileLink = new PecBarComboBoxLink(firstFile);
            firstFileLink.BeginAGroup = true;
            PecButtonLink browseFirstFileLink = new PecButtonLink(browseFirstFile);
            PecBarComboBoxLink secondFileLink = new PecBarComboBoxLink(secondFile);
            secondFileLink.BeginAGroup = true;
            PecButtonLink browseSecondFileLink = new PecButtonLink(browseSecondFile);
            PecBarComboBoxLink secondEepromLink = new PecBarComboBoxLink(secondEeprom);
            secondEepromLink.BeginAGroup = true;
            PecButtonLink browseEepromLink = new PecButtonLink(browseEeprom);
            PecButtonLink diffLink = new PecButtonLink(diff);
            diffLink.BeginAGroup = true;
            PecButtonLink diffEepromLink = new PecButtonLink(diffEeprom);
            diffEepromLink.BeginAGroup = true;
            PecButtonLink diffTxtLink = new PecButtonLink(diffTxt);
            diffTxtLink.BeginAGroup = true;

            // Every diff type has the same six slots: type drop-down, first target, its browse
            // button, second target, its browse button, diff button.
            diffTypeLinks = new BarCommandLink[3][];
            diffTypeLinks[FileToFile] = new BarCommandLink[] {
                diffTypeLink, firstFileLink, browseFirstFileLink, secondFileLink, browseSecondFileLink, diffLink };
            diffTypeLinks[FileToEeprom] = new BarCommandLink[] {
                diffTypeLink, firstFileLink, browseFirstFileLink, secondEepromLink, browseEepromLink, diffEepromLink };
            diffTypeLinks[TextFileToTextFile] = new BarCommandLink[] {
                diffTypeLink, firstFileLink, browseFirstFileLink, secondFileLink, browseSecondFileLink, diffTxtLink };

            // The tool bar starts on the file to file diff.
            diffType.SetCheck(FileToFile);
        }

        /// <summary>
        /// Shows the links of the diff type (a ToolsDiffType link index).
        /// </summary>
        internal void ShowDiffType(int index)
        {
            // Calls made before CreateMembers, or with an index outside 0..2, leave the tool bar
            // unchanged.
            if (diffTypeLinks == null || index < 0 || index >= diffTypeLinks.Length)
            {
                return;
            }
            // The links shown are replaced as a whole, not merged.
            CommandLinks.Clear();
            CommandLinks.AddRange(diffTypeLinks[index]);
        }
    }
}
