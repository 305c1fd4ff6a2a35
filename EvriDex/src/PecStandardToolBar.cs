/*
 * Builds the search and port-selection controls of the main toolbar, and the menu commands that
 * open dialogs, documents and device operations. StandardToolBar creates a search-option expander,
 * a search-key combo box and a Find Next button once. CreateChildrenCustom then places them on the
 * bar, together with one checkable button per device port, for memory-mapped and PCI configuration
 * register views. Find Next finds the expander and combo box by their positions after the
 * toolbar's default links, so those links must be added in that order. Port buttons are subscribed
 * to the toolbar's ah delegate, whose first handler, PdeMenuBar_IndexChanged, moves the check mark
 * and writes the chosen port into the current form control's PortMask.
 */
using System;
using System.Windows.Forms;

using System.ComponentModel;
using System.Collections.Generic;

using ActiproSoftware.ComponentModel;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;

using PdeManager;

using PdeDeviceLib;


namespace EvriDex
{
    /// <summary>
    /// Implements the default Command behavior for
    /// ToolsSearchTypeCommand objects.
    /// </summary>
    public class ToolsSearchType: BarExpanderButtonCommand
    {
        /// <summary>
        /// Read and written only through SelectedIndex; CreateChildrenCustom sets it from the form
        /// control's FindOptionSelected. It holds -1 until first set.
        /// </summary>
        private int selectedIndex = -1;
        
         public ToolsSearchType(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex) {
            
        }

        /// <summary>
        /// Create children for our ToolsSearchTypeCommand
        /// </summary>
         public void CreateChildren() {
             // Clearing first lets CreateChildren run again without duplicating the three options.
             base.CommandLinks.Clear();

            // Each option gets a LinkIndex equal to its position, 0 to 2: memory-mapped address,
            // EEPROM address, description. SetCheck compares against these numbers, and
            // StandardToolBar passes control.FindOptionSelected to it, so the saved option values
            // must use the same numbering.
            ToolsSearchTypeButton buttonCommand = new ToolsSearchTypeButton("Tools", "SearchTypeButton",
                                                    "MemoryMapped Address", -1);
            ToolsSearchTypeLink buttonLink = new ToolsSearchTypeLink(buttonCommand, this);
            buttonLink.LinkIndex = 0;
            base.CommandLinks.Add(buttonLink);

            buttonCommand = new ToolsSearchTypeButton("Tools", "SearchTypeButton",
                                                    "Eeprom Address", -1);
            buttonLink = new ToolsSearchTypeLink(buttonCommand, this);
            buttonLink.LinkIndex = 1;
            base.CommandLinks.Add(buttonLink);

            buttonCommand = new ToolsSearchTypeButton("Tools", "SearchTypeButton",
                                                    "Description", -1);
            buttonLink = new ToolsSearchTypeLink(buttonCommand, this);
            buttonLink.LinkIndex = 2;
            base.CommandLinks.Add(buttonLink);
         }

         /// <summary>
         /// Finds the EEPROM option by its button text, so this string must match the one used in
         /// CreateChildren. Every link must be a ToolsSearchTypeLink holding a
         /// ToolsSearchTypeButton, or the casts throw InvalidCastException. Only the first match is
         /// changed, then the loop stops.
         /// </summary>
         public void EnableDisableEepromAddress(bool isEnabled)
         {
             foreach (BarButtonLink link in this.CommandLinks)
             {
                 ToolsSearchTypeLink parentLink = (ToolsSearchTypeLink)link;
                 ToolsSearchTypeButton toolsButton = (ToolsSearchTypeButton)parentLink.Command;
                 if (toolsButton.Text == "Eeprom Address")
                 {
                     if (isEnabled)
                     {
                         parentLink.Enabled = DefaultableBoolean.True;
                     }
                     else
                     {
                         parentLink.Enabled = DefaultableBoolean.False;
                     }
                     break;

                 }
                 
             }
         }

         /// <summary>
         /// Check the button at the specified index & uncheck the rest
         /// </summary>
         /// <param name="index">The index to check</param>
         public void SetCheck(int index)
         {
             // Exactly one option ends up checked when index is 0, 1 or 2; any other index
             // unchecks all three and leaves the caption unchanged.
             foreach (BarButtonLink buttonLink in this.CommandLinks)
             {
                 ToolsSearchTypeLink link = (ToolsSearchTypeLink)buttonLink;
                 if (link.LinkIndex != index)
                 {
                     link.Command.Checked = false;
                 }
                 else
                 {
                     link.Command.Checked = true;
                     // Copying the chosen option's text into the expander's own Text makes the
                     // toolbar show the active option, replacing the initial Find Options caption.
                     this.Text = link.Command.Text;
                 }

             }


         }
        /// <summary>
        /// Returns/Sets the currently selected index.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
            set
            {
                this.selectedIndex = value;
            }
        }
    }

    /// <summary>
    /// Implements the default BarButtonLink behavior for
    /// ToolsSearchTypeCommands objects. 
    /// </summary>
    public class ToolsSearchTypeExpanderButtonLink: PecBarExpanderButtonLink
    {
        /// <summary>
        /// Wraps a ToolsSearchType so it can be placed on StandardToolBar, where
        /// CreateChildrenCustom adds it as the first search link.
        /// </summary>
        public ToolsSearchTypeExpanderButtonLink(ToolsSearchType expanderButton): 
            base(expanderButton)
        { }
    }
    #region ToolsDiffType
    /// <summary>
    /// Implements the default BarButtonLink behavior for
    /// ToolsDiffTypeExpanderButtonLink objects. 
    /// </summary>
    public class ToolsDiffTypeExpanderButtonLink : PecBarExpanderButtonLink
    {
        public ToolsDiffTypeExpanderButtonLink(ToolsSearchType expanderButton) :
            base(expanderButton)
        { }
    }
    #endregion ToolsDiffType
    #region ToolsDiffTypeButton
    /// <summary>
    /// Checkable option button for a ToolsDiffType expander. A click checks this button, then hands
    /// the link's index to the parent expander's SetCheck.
    /// </summary>
    public class ToolsDiffTypeButton : BarButtonCommand
    {
        public ToolsDiffTypeButton(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
           // Checkable so the button can show the checked state that OnClick sets.
           this.Checkable = true; 
        }

        protected override void OnClick(BarCommandLinkEventArgs e)
        {



            // The cast requires the click to come from a ToolsDiffTypeLink, which carries both the
            // index and the parent expander.
            ToolsDiffTypeLink currentLink = (ToolsDiffTypeLink)e.CommandLink;
            this.Checked = true;
            currentLink.ParentExpander.SetCheck(currentLink.LinkIndex);
        }
    }
    #endregion ToolsDiffTypeButton

    #region ToolsDiffTypeLink
    /// <summary>
    /// Link that remembers its parent expander and its position among the expander's options.
    /// ParentExpander is fixed at construction, while LinkIndex is assigned afterwards.
    /// </summary>
    public class ToolsDiffTypeLink : BarButtonLink
    {
        private ToolsDiffType parentExpander;
        private int linkIndex;

        public ToolsDiffTypeLink(ToolsDiffTypeButton button, ToolsDiffType parent)
            : base(button)
        {
           this.parentExpander = parent;
           this.DisplayStyle = BarCommandLinkDisplayStyle.ImageAndTextOnPopup;
        }

        public ToolsDiffType ParentExpander
        {
            get
            {
                return this.parentExpander;
            }
        }

        public int LinkIndex
        {
            get
            {
                return this.linkIndex;
            }
            set
            {
                this.linkIndex = value;
            }
        }
    }
    #endregion ToolsDiffTypeLink
    #region FindRegisterButton
    /// <summary>
    /// Find Next button: reads the search key and find option, then asks the form manager to run
    /// the search.
    /// </summary>
    public class FindRegisterButton : BarButtonCommand
    {
       
         public FindRegisterButton(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex) {
            
        }

         public void SetText(string text)
         {
             this.Text = text;
         }
        /// <summary>
        /// The command logic that is executed when the command
        /// link is executed by an end-user.
        /// </summary>
        /// <param name="e">A BarCommandLinkEventArgs that contains the event data.</param>
        protected override void OnClick(BarCommandLinkEventArgs e) {

            // The click must come from a FindRegisterButtonLink, because only that link carries
            // the toolbar needed to reach the sibling links.
            FindRegisterButtonLink buttonLink = (FindRegisterButtonLink)e.CommandLink;

            this.Checked = true;
            
            // Positions are counted after the toolbar's default links. The search-type expander
            // sits at NUM_DEFAULTS and the combo box at NUM_DEFAULTS+1, which holds when
            // CreateChildrenCustom has added them directly after the defaults. With 3 default
            // links, for example, the expander is links[3] and the combo box links[4]. Any other
            // layout makes a cast throw InvalidCastException before any search runs.
            BarCommandLink[] links = buttonLink.ParentExpander.CommandLinks.ToArray();
            int NUM_DEFAULTS = buttonLink.ParentExpander.DefaultCommandLinks.Count;
            ToolsSearchTypeExpanderButtonLink expLink =  (ToolsSearchTypeExpanderButtonLink)links[NUM_DEFAULTS+0];
            ToolsSearchType command = (ToolsSearchType)expLink.Command; //These are ugly, but avoid the fear that we'll be calling this event from another ToolBar.
            
            // The find option comes from the current form control, not from the expander's checked
            // button.
            object isFind = PecFormManager.Mgr.CurrentControl.FindOptionSelected;
            
            RegisterSearchComboBoxLink comboBoxLink = (RegisterSearchComboBoxLink)links[NUM_DEFAULTS+1];
            RegisterSearchComboBox searchComboBox = (RegisterSearchComboBox)comboBoxLink.Command;
            
            // ControlValue is treated as a string; a null or blank key is logged and no search is
            // made.
            object key = searchComboBox.ControlValue;

            if (key == null || ((String)key).Trim()=="")
            {
                PdeUtilities.PdeLogHandler.logger.logError("Find Error", "Enter a valid address.");
                return; //don't add empty string or invalid address.
            }
            
            // New keys go to the top so the latest search appears first in the drop-down; a key
            // already in the list keeps its place.
            if (!searchComboBox.Items.Contains(key) && ((String)key).Trim()!="")
            {
                searchComboBox.Items.Insert(0, key);
            }

            // Any exception from the search is logged rather than propagated, so the click handler
            // returns normally.
            try
            {
                PecFormManager.Mgr.findAction(isFind, key);
                
            }
            catch (Exception ex)
            {
                PdeUtilities.PdeLogHandler.logger.logError("Find Error", ex);
            }
        }
    }
    #endregion
    #region FindRegisterButtonLink
    /// <summary>
    /// Link for the Find Next button. It keeps the toolbar it belongs to, so OnClick can reach the
    /// other search links through ParentExpander.CommandLinks.
    /// </summary>
    public class FindRegisterButtonLink : PecButtonLink
    {
        private DockableToolBar parentExpander;

        public FindRegisterButtonLink(FindRegisterButton button, DockableToolBar parent)
            : base(button)
        {
            this.parentExpander = parent;
            this.DisplayStyle = BarCommandLinkDisplayStyle.ImageAndTextOnPopup;
        }

        public DockableToolBar ParentExpander
        {
            get
            {
                return this.parentExpander;
            }
        }


    }
    #endregion FindRegisterButtonLink
    #region RegisterSearchComboBox
    /// <summary>
    /// Search-key combo box that keeps a history of entered keys, newest first.
    /// </summary>
    public class RegisterSearchComboBox : BarComboBoxCommand
    {
        public RegisterSearchComboBox(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
            this.Width = 120;
            // Subscribing here sends every new value through the history handler below.
            this.ControlValueChanged += new EventHandler(RegisterSearchComboBox_ControlValueChanged);    
        }

        public void RegisterSearchComboBox_ControlValueChanged(object sender, EventArgs e)
        {
           BarComboBoxCommand by = ((BarComboBoxCommand)sender);
           String val = (String)by.ControlValue;
           // A value is inserted at index 0 only when it is new and not blank, so repeated
           // searches for one key do not grow the list.
           if (!by.Items.Contains(val) && val.Trim() != "")
            {
                by.Items.Insert(0, val);
            }
        }
    }
    #endregion
    #region RegisterSearchComboBoxLink
    /// <summary>
    /// Combo box link that handles the Up, Down and Enter keys itself and passes every other key to
    /// the base handler.
    /// </summary>
    public class RegisterSearchComboBoxLink : BarComboBoxLink
    {
        private String searchKey = "";
        /// <summary>
        /// Kept as the base command type so ProcessKeyDown can read and change SelectedIndex and
        /// Items directly.
        /// </summary>
        private BarComboBoxCommand comboBox;
        /// <summary>
        /// Set by StandardToolBar.CreateSearchElements to the owning toolbar.
        /// </summary>
        private DockableToolBar parentExpander;
        

        public RegisterSearchComboBoxLink(RegisterSearchComboBox comboBox)
            : base(comboBox)
        {
            this.comboBox = comboBox;
        }

        public DockableToolBar ParentExpander
        {
            get
            {
                return this.parentExpander;
            }
            set
            {
                this.parentExpander = value;
            }
        }

        /// <summary>
        /// Up, Down and Enter return at once without calling the base handler. Down moves one item
        /// toward the end and stops at the last: with 4 items and SelectedIndex 3, the test 3 + 1
        /// &lt; 4 fails and the selection stays. From -1, Down selects item 0. Up stops at item 0
        /// and does nothing from -1.
        /// </summary>
        protected override DefaultableBoolean ProcessKeyDown(Keys key)
        {
            if (key == Keys.Down)
            {
                if (comboBox.SelectedIndex + 1 < comboBox.Items.Count)
                {
                    comboBox.SelectedIndex += 1;
                }
                return DefaultableBoolean.True;
            }
            else if (key == Keys.Up)
            {
                if (comboBox.SelectedIndex - 1 >= 0)
                {
                    comboBox.SelectedIndex -= 1;
                }
                return DefaultableBoolean.True;
            }
            else if (key == Keys.Enter)
            {
                // Enter triggers nothing here; searching is done by FindRegisterButton.OnClick.
                return DefaultableBoolean.True;
            }
            else 
            {
                searchKey += GetStringFromKey(key);
            }
            key |= key;
 
            return base.ProcessKeyDown(key);
            
        }

        /// <summary>
        /// Digit keys are named D0 to D9 in Keys, so dropping the first character leaves the digit:
        /// Keys.D7 gives "D7" and then "7". Every other key keeps its full enum name, such as "A"
        /// or "OemPeriod". Modifier flags combined into k give a comma-separated name and never
        /// match the digit cases.
        /// </summary>
        private string GetStringFromKey(Keys k)
        {
            String keyString = "";
            switch (k)
            {
                case Keys.D0:
                case Keys.D1:
                case Keys.D2:
                case Keys.D3:
                case Keys.D4:
                case Keys.D5:
                case Keys.D6:
                case Keys.D7:
                case Keys.D8:
                case Keys.D9:
                    keyString = k.ToString().Substring(1);
                    break;
                default:
                    keyString = k.ToString();
                    break;
                   
            }
            return keyString;
        }
    }
    #endregion RegisterSearchComboBoxLink
     #region CheckablePortButtonLink
    /// <summary>
    /// Port button link whose LinkIndex holds a port number, or AllPortsIndex for the all-ports
    /// entry, rather than its position on the bar.
    /// </summary>
    public class CheckablePortButtonLink: PecButtonLink {

        /// <summary>
        /// Marks the All Ports link. PdeMenuBar_IndexChanged passes -1 on to SetCheck and PortMask
        /// like any port number.
        /// </summary>
        public static int AllPortsIndex = -1;
        private int linkIndex;
        
        public CheckablePortButtonLink(CheckablePortButton button) : base(button) {
       
            this.DisplayStyle = BarCommandLinkDisplayStyle.ImageAndTextOnPopup;
        }
        public int LinkIndex
        {
            get
            {
                return this.linkIndex;
            }
            set
            {
                this.linkIndex = value;
            }
        }
    }
    #endregion
    #region StandardToolBar
    /// <summary>
    /// This toolbar encapsulates the following commands:
    /// LoadDeviceCommand, CreateDeviceCommand, SaveDeviceCommand, CloseDeviceCommand, RefreshDeviceCommand
    /// </summary>
    public class StandardToolBar : DockableToolBar {


        /// <summary>
        /// True while the search links and port buttons are on the bar. RemoveSearchElements resets
        /// the bar only when it is set.
        /// </summary>
        protected bool searchElementsAdded;

        /// <summary>
        /// Maps each port button's text to its LinkIndex, so PdeMenuBar_IndexChanged can recover a
        /// port number from the text. Dictionary.Add throws on a duplicate key, so the button texts
        /// added in one pass must all differ.
        /// </summary>
        private Dictionary<String, int> portNameToIndexMap = new Dictionary<String, int>();
        /// <summary>
        /// Port links added by CreateChildrenCustom, used by SetCheck and by the final check loop
        /// there; ResetToolBar clears it.
        /// </summary>
        private List<CheckablePortButtonLink> checkablePortLinks;

        private ToolsSearchType toolsSearchType;
        private ToolsSearchTypeExpanderButtonLink toolsSearchTypeExpanderButtonLink;
        private RegisterSearchComboBox searchComboBox;
        private RegisterSearchComboBoxLink searchComboBoxLink;
        private FindRegisterButton toolsFindRegisterButton;
        private FindRegisterButtonLink toolsFindRegisterButtonLink;

        /// <summary>
        /// Delegate shared by all port buttons. It starts with PdeMenuBar_IndexChanged, and the
        /// IndexChanged accessors add or remove further handlers. Because delegates are immutable,
        /// a button receives the handlers present at the moment it subscribes, not handlers added
        /// later.
        /// </summary>
        private LinkIndexChanged ah;
        public event LinkIndexChanged IndexChanged
        {
            // Synchronized accessors lock on the instance while ah is replaced.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                ah += value;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                ah -= value;
            }
        }
        
        /// <summary>
        /// Ten spaces; twenty are appended to the Find Options caption to widen the expander.
        /// </summary>
        private string SPACER = "          ";
        /// <summary>
        /// Creates the search links once; CreateChildrenCustom puts them on the bar later.
        /// </summary>
        public StandardToolBar(string key)  : base(key){
        
         checkablePortLinks = new List<CheckablePortButtonLink>();    
         ah = new LinkIndexChanged(this.PdeMenuBar_IndexChanged);
         CreateSearchElements();
         
        }

        protected void CreateSearchElements()
        {
            // The new links are not on the bar yet, so the flag starts false.
            this.searchElementsAdded = false;

            toolsSearchType = new ToolsSearchType("Tools", "SearchType", "Find Options" + SPACER+SPACER, -1); 
            toolsSearchTypeExpanderButtonLink = new ToolsSearchTypeExpanderButtonLink(toolsSearchType);
            toolsSearchTypeExpanderButtonLink.BeginAGroup = true;
            // Fills the expander with its three find options.
            toolsSearchType.CreateChildren();
            
            
            searchComboBox = new RegisterSearchComboBox("Tools", "SearchKey", "Search Key", -1); 
            searchComboBoxLink = new RegisterSearchComboBoxLink(searchComboBox);
            searchComboBoxLink.ParentExpander = this;
            
            toolsFindRegisterButton = new FindRegisterButton("Tools", "FindRegister", "   Find Next   ", -1);
            toolsFindRegisterButtonLink = new FindRegisterButtonLink(toolsFindRegisterButton, this); //this=DockableToolBar ParentExpander toolBar.

        }


        /// <summary>
        /// Does nothing unless the search links were added. Otherwise it calls the bar's Reset and
        /// clears the flag, so CreateChildrenCustom can add the links again.
        /// </summary>
        public void RemoveSearchElements()
        {
            if (searchElementsAdded)
	        {
                this.Reset();
                this.searchElementsAdded = false;
	        }
        }
        
        //called to update the device editor form, so that it knows we changed port selection..
        public void PdeMenuBar_IndexChanged(BarButtonLink link) {

            // The link raised through ah must be a CheckablePortButtonLink, or this cast throws.
            CheckablePortButtonLink portLink = (CheckablePortButtonLink)link;

            int PortSelected = portLink.LinkIndex;
            // When the bar has overflowed links, the port number is looked up by button text in
            // portNameToIndexMap instead of being read from the link. A text missing from the map
            // throws KeyNotFoundException.
            if (this.HasOverflowedCommandLinks)
            {
                PortSelected = portNameToIndexMap[portLink.Command.Text];
            }

            // The check mark moves before any dialog, so the bar shows the click even when the NT
            // prompt is rejected.
            SetCheck(PortSelected);
            PecUserFormControl control = PecFormManager.Mgr.CurrentControl;
            if (control != null)
            {

                // The NT virtual port prompt appears only for a PecVarAddrEepromEditor, when the
                // chosen port is the device's NT virtual port, no NT port is set yet (-1), and the
                // device family ranks below GenericDeviceFamily.
                if (control is PecVarAddrEepromEditor //NT Device Determination
                     && PortSelected == control.DeviceProxy.Device.NTVirtualPort
                     && control.DeviceProxy.NTPort == -1
                     && (int)control.DeviceProxy.Key.DeviceFamily < (int)PdeDeviceFamily.GenericDeviceFamily) //PEX9000 and up don't support
                {
 
                   PecInputDialog dialog = new PecInputDialog();

                   dialog.Title = PdeResources.NtPortSet;
                   dialog.Prompt = "Enter the port want to set as the NT Virtual port";

                   dialog.ShowDialog();

                   // A cancelled dialog skips validation and falls through to setting PortMask.
                   if (!dialog.DialogCancelled)
                   {
                       //user may have clicked cancel, or not..
                       String valueText = dialog.ReturnValue.Trim();
                       
                       // Blank or non-numeric input is logged and returns before PortMask is
                       // updated, so the control keeps its earlier port mask.
                       if (valueText == null || valueText.Equals(""))
                       {
                           PdeUtilities.PdeLogHandler.logger.logError("Invalid Input", "Invalid port number! Your NT port has not been set properly.");
                           return;
                       }

                       int port;
                       if (!Int32.TryParse(valueText, out port))
                       {
                           PdeUtilities.PdeLogHandler.logger.logError("Invalid Input", "Invalid port number! Your NT port has not been set properly.");
                           return;
                       }
                       //641 and 643 are architecturally different, and only device that device kit supports, but not the NT port
                       if (control.DeviceProxy.Key.DeviceFamily == PdeDeviceFamily.SiriusDeviceFamily  && port > 3)
                       {
                          PdeUtilities.PdeLogHandler.logger.logError("Invalid Input", "Only ports numbers 0,1,2 & 3 can be set as the NT port for this device.Please enter a valid port number.");
                           return;
                       }
                      
                       // RefreshForm(true) runs after the new NTPort is stored, so the editor sees
                       // it.
                       control.DeviceProxy.NTPort = port;
                       ((PecVarAddrEepromEditor)control).RefreshForm(true);
                   }
                }
                
                // Records the chosen port on the current control, -1 for All Ports.
                PecFormManager.Mgr.CurrentControl.PortMask = PortSelected;

            }

        }

        /// <summary>
        /// Rebuilds the bar for the document now shown. Only memory-mapped and PCI configuration
        /// register operations get the search links and port buttons; any other operation just
        /// removes them. The document's first control must be a PecUserFormControl. The bar is
        /// inactive during the rebuild and is activated once all links are in place.
        /// </summary>
        public void CreateChildrenCustom(DocumentWindow doc, PdeManager.DeviceOperations operation) {
           
           bool showPorts = false;
           bool isOwp = false;
           switch (operation) {
           case PdeManager.DeviceOperations.RegistersMemoryMapped:
               isOwp = true;
               showPorts = true;
                break;
            case PdeManager.DeviceOperations.RegistersPciConfiguration:
                showPorts = true;
                break;
           }

           // Runs for every operation, so a previous document's search and port links are gone
           // before new ones are added.
           RemoveSearchElements();

           if (showPorts)
           {

               this.Active = false;

               PecUserFormControl control = (PecUserFormControl)doc.Controls[0];
               toolsSearchType.SelectedIndex = control.FindOptionSelected;
               // Order matters: the expander, then the combo box, then Find Next.
               // FindRegisterButton.OnClick finds the first two by these positions after the
               // default links.
               this.CommandLinks.Add(toolsSearchTypeExpanderButtonLink);
               
               this.CommandLinks.Add(searchComboBoxLink); 
               this.CommandLinks.Add(toolsFindRegisterButtonLink);
               
                // Without a device proxy, the EEPROM option depends on the editor form: the Draco
                // family and later disable it, while earlier families and other forms without a
                // proxy enable it. With a proxy, the option is disabled when the device's EEPROM
                // uses variable addressing.
                if(control.DeviceProxy==null)
                {
                    //This is a PecDeviceEditor..
                    if(control is PecDeviceEditorForm)
                    {
                        PecDeviceEditorForm eForm = (control as PecDeviceEditorForm);
                        if(eForm.ControlDeviceKey!=null)
                        {
                            PdeDeviceFamily devfam = eForm.ControlDeviceKey.DeviceFamily;
                            if(devfam>=PdeDeviceFamily.DracoDeviceFamily)
                            {
                                toolsSearchType.EnableDisableEepromAddress(false);
                            }
                            else
                            {
                                toolsSearchType.EnableDisableEepromAddress(true);
                            }
                        }
                    }
                    else
                    {
                        toolsSearchType.EnableDisableEepromAddress(true);
                    }
                }
                else 
                {
                    if (control.DeviceProxy.Device.EepromHasVariableAddressing)
                    {
                        toolsSearchType.EnableDisableEepromAddress(false);
                    }
                    else
                    {
                        toolsSearchType.EnableDisableEepromAddress(true);
                    }
                }


               // Shows the control's saved find option as checked and as the expander caption.
               toolsSearchType.SetCheck(control.FindOptionSelected);
                // Port buttons are built only when the control has a device proxy; the map is
                // cleared here before the All Ports entry is added.
                if (control.DeviceProxy != null)
                {
                    // The All Ports button starts checked, begins a new group and uses
                    // AllPortsIndex as its index.
                    CheckablePortButton button = new CheckablePortButton("Tools", "SelectedEditorPort", " All Ports ", -1); 
                    CheckablePortButtonLink allPortsLink = new CheckablePortButtonLink(button);
                    allPortsLink.Command.Checked = true;
                    allPortsLink.BeginAGroup = true;
                    allPortsLink.LinkIndex = CheckablePortButtonLink.AllPortsIndex;
                    this.CommandLinks.Add(allPortsLink);
                    checkablePortLinks.Add(allPortsLink);
                    button.IndexChanged += ah;
                    portNameToIndexMap.Clear();
                    portNameToIndexMap.Add(button.Text, allPortsLink.LinkIndex);
                

                    PdeDeviceFamily currentFmaily = control.DeviceProxy.Key.DeviceFamily;
                    // Memory-mapped views list every visible port from the proxy; PCI
                    // configuration views use the proxy's active-port lists below.
                    if (isOwp)
                    {
                        foreach (PdeDevPort port in control.DeviceProxy.Ports)
                        {
                            if (!port.Hidden)
                            {
                                String portName = " ";
                                int portNumber = port.Number;
                                // With NT P2P enabled, each visible port shows its plain name.
                                // Otherwise the NT virtual port is skipped when NT is enabled, and
                                // the port whose number equals NTPort gets an (NT-Virtual) suffix
                                // and takes the virtual port's number. With NT enabled, NTPort 2
                                // and NTVirtualPort 8, port 8 is left out and port 2 appears as "
                                // name(NT-Virtual)" with LinkIndex 8.
                                if (control.DeviceProxy.NTP2PEnabled)
                                {
                                    portName = " " + port.Name + " ";
                                }
                                else
                                {
                                    if (control.DeviceProxy.IsNTEnabled && portNumber == control.DeviceProxy.Device.NTVirtualPort)
                                        continue;
                                    else if (port.Number == control.DeviceProxy.NTPort)
                                    {
                                        portName = " " + port.Name + "(NT-Virtual)";
                                        portNumber = (int)control.DeviceProxy.Device.NTVirtualPort;
                                    }
                                    else
                                    {
                                        portName = " " + port.Name + " ";
                                    }
                                }
                                // Each listed port gets its own button, link and map entry, and
                                // the button is subscribed to ah.
                                button = new CheckablePortButton("Tools", "SelectedEditorPort", portName, -1);
                                CheckablePortButtonLink link = new CheckablePortButtonLink(button);
                                link.LinkIndex = portNumber;
                               
                                this.CommandLinks.Add(link);
                                checkablePortLinks.Add(link);
                                portNameToIndexMap.Add(button.Text, link.LinkIndex);
                                button.IndexChanged += ah;
                            }

                        }


                        //Devices used without an EEPROM need knowledge of the special ports.
                        if (control.DeviceProxy.Key.DeviceFamily == PdeDeviceFamily.MiraDeviceFamily &&
                            (control.DeviceProxy.Key.PciDeviceId == 0x3380 ||
                            control.DeviceProxy.Key.PciDeviceId == 0x3382 ||
                            control.DeviceProxy.Key.PciDeviceId == 0x2380)
                            )
                        {
                            // The listed Mira family device IDs get one extra Special Ports button
                            // with index 255, which reaches PortMask like any port number.
                            String specialPortsName = " Special Ports ";
                            button = new CheckablePortButton("Tools", "SelectedEditorPort", specialPortsName, -1);
                            CheckablePortButtonLink link = new CheckablePortButtonLink(button);
                            link.LinkIndex = 255;
                            this.CommandLinks.Add(link);
                            checkablePortLinks.Add(link);
                            portNameToIndexMap.Add(button.Text, link.LinkIndex);
                            button.IndexChanged += ah;
                        }
                        
                    }
                    else
                    {
                        List<String> portNames;
                        List<int> portNums;
                        // The names and numbers lists are read in parallel: name i labels port
                        // number i, so portNums must hold at least as many entries as portNames.
                        if (operation == PdeManager.DeviceOperations.RegistersPciConfiguration)
                        {
                            portNames = control.DeviceProxy.GetActivePortNamesPci();
                            portNums = control.DeviceProxy.GetActivePortNumbersPci();
                        }
                        else
                        {
                            portNames = control.DeviceProxy.GetActivePortNames();
                            portNums = control.DeviceProxy.GetActivePortNumbers();      
                        }
                       

                        for (int i = 0; i < portNames.Count; i++)
                        {
                            // In PCI configuration views, ports whose names contain DMA are left
                            // out unless the device key's PCI function is 1.
                            if (operation != DeviceOperations.RegistersPciConfiguration
                                || control.DeviceProxy.Key.PciFunction == 1u
                                || !portNames[i].Contains("DMA"))
                            {
                                String portName = "";
                                int portNumber = portNums[i];
                                portName = " " + portNames[i] + " ";
                                button = new CheckablePortButton("Tools", "SelectedEditorPort", portName, -1);
                                button.IndexChanged += ah;
                                CheckablePortButtonLink link = new CheckablePortButtonLink(button);
                                link.LinkIndex = portNumber;
                                this.CommandLinks.Add(link);
                                portNameToIndexMap.Add(button.Text, link.LinkIndex);
                                checkablePortLinks.Add(link);

                            }
                        }


                    }
                }
                //End port Initialization

                foreach (CheckablePortButtonLink c in checkablePortLinks) {
                    // Checks only the link whose index equals the control's PortMask and unchecks
                    // the rest, which overrides the initial check on All Ports; with PortMask -1,
                    // All Ports stays checked. Links from earlier builds stay in
                    // checkablePortLinks until ResetToolBar clears it.
                    if (c.LinkIndex == control.PortMask) 
                    {
                        c.Command.Checked = true;
                    }
                    else
                    {
                        c.Command.Checked = false;
                    }
                }
               // Marks the search links as present, so the next RemoveSearchElements resets the
               // bar.
               this.searchElementsAdded = true;

               this.Active = true;
           } //end if showPorts
            
        }

        /// <summary>
        /// Reset the Toolbar, so that (when it is activated and show) it will add back port specific
        /// objects (such as selected port, gen registers etc.)
        /// </summary>
        public void ResetToolBar()
        {
            // Keeps every link whose exact type is not CheckablePortButtonLink, so the search
            // links survive and only port buttons are dropped. The type comparison does not match
            // subclasses of CheckablePortButtonLink.
            List<BarCommandLink> links = new List<BarCommandLink>();

            foreach(BarCommandLink link in this.CommandLinks) {
                if (link.GetType() != Type.GetType("EvriDex.CheckablePortButtonLink")) {
                    links.Add(link);
                }
            }
            
            // Clearing and re-adding keeps the surviving links in their former order, which
            // FindRegisterButton.OnClick depends on.
            this.CommandLinks.Clear();
            this.checkablePortLinks.Clear();

            foreach (BarCommandLink link in links)
            {
                this.CommandLinks.Add(link);
            }
   
        }

        /// <summary>
        /// Check the command link at the specified index & UNCHECK all the rest
        /// </summary>
        /// <param name="index">The index to check</param>
        public void SetCheck(int index) 
        {
            // Unchecks every port link whose index differs from index; the matching link's own
            // Checked state is left as it is.
            foreach (CheckablePortButtonLink c in checkablePortLinks) 
            {
                if (c.LinkIndex != index) 
                {
                    c.Command.Checked = false;
                }
                
            }
            // Invalidate requests a repaint so the changed check marks appear.
            this.Invalidate();
        }
    }
    #endregion

	#region QA Commands
    /// <summary>
    /// QA command to open up the about box.
    /// </summary>
    public class AboutPdeCommand :  BarButtonCommand
    {

        /// <summary>
        /// Creates the command & initializes all its attributes
        /// </summary>
        public AboutPdeCommand(string category, string name, string text, int imageIndex)  : base(category, name, text, imageIndex)
        {
        }

        /// <summary>
        /// The command logic that is executed when the command link is executed by an end-user.
        /// </summary>
        /// <param name="e">A BarCommandLinkEventArgs that contains the event data.</param>
        protected override void OnClick(BarCommandLinkEventArgs e) {
            // Shown modally, so the click handler returns only after the about box closes.
            PecAboutBox f = new PecAboutBox();
            f.ShowDialog();
        }
    }
    /// <summary>
    /// QA command to open up a browser window to view the pex device editor user manual.
    /// </summary>
    public class ViewUserManualCommand : BarButtonCommand
    {

        /// <summary>
        /// Creates the command & initializes all its attributes
        /// </summary>
        public ViewUserManualCommand(string category, string name, string text, int imageIndex)  : base(category, name, text, imageIndex)
        {
        }

        /// <summary>
        /// The command logic that is executed when the command link is executed by an end-user.
        /// </summary>
        /// <param name="e">A BarCommandLinkEventArgs that contains the event data.</param>
        protected override void OnClick(BarCommandLinkEventArgs e)
        {
            // The manual path joins the factory's Path directly with "docs", the separator and the
            // file name, so Path must already end in a separator. The form is shown modelessly and
            // then set to Normal.
            PecBrowserForm userManualForm = new PecBrowserForm();
            
            String userManualPath = PdeManager.PdeMgrFactory.GetFactory().Path + "docs" + PdeUtilities.PdeCommons.SLASH + "PexDeviceEditorGuiUsage.htm";
            userManualForm.DisplayDoc("Pex Device Editor User Manual", userManualPath);
            userManualForm.Show();
            userManualForm.WindowState = FormWindowState.Normal;
        }
    }

    /// <summary>
    /// Starts the ProgramEeprom operation for a generic PEX device key with PCI device ID -1 and
    /// remote access. Any exception is logged instead of thrown.
    /// </summary>
    public class ProgramEepromCommand : BarButtonCommand
    {
        /// <summary>
        /// Creates the command & initializes all its attributes
        /// </summary>
        public ProgramEepromCommand(string category, string name, string text, int imageIndex)  : base(category, name, text, imageIndex)
        {
            
        }

        /// <summary>
        /// The command logic that is executed when the command
        /// link is executed by an end-user.  By default, command links
        /// that are on an ribbon popup (such as the application menu,
        /// a category menu, or a full size ribbon gallery popup) will always
        /// close the popup to give the illusion that the user has chosen a command.
        /// This behavior can be overidden for each command by setting
        /// BarCommandLink.ClosePopupOnClick to false.
        /// </summary>
        /// <param name="e">A BarCommandLinkEventArgs that contains the event data.</param>
        protected override void OnClick(BarCommandLinkEventArgs e)
        {
            DeviceOperations op = DeviceOperations.ProgramEeprom;
            PdeDeviceKey deviceKey = new PdeDeviceKey((int)PdeDeviceTypes.PexGeneric, -1);
            deviceKey.PdeDevType = PdeDeviceTypes.PexGeneric;
            deviceKey.DeviceFamily = PdeDeviceFamily.GenericDeviceFamily;
            deviceKey.PciDeviceId = -1;

            try
            {
                PecFormManager.Mgr.DeviceOperationSelected(deviceKey, op, PdeManager.DeviceOperationUtil.GetOperationString(op), PdeDeviceAccessMode.REMOTE, null);
            }
            catch (Exception ex)
            {
                PdeUtilities.PdeLogHandler.logger.logError("Error Opening Device File", ex);
            }
        }
    }

    /// <summary>
    /// Same pattern as ProgramEepromCommand, but selects the SetChipType operation; errors are
    /// logged under the same title.
    /// </summary>
    public class SetChipTypeCommand : BarButtonCommand
    {
        /// <summary>
        /// Creates the command & initializes all its attributes
        /// </summary>
        public SetChipTypeCommand(string category, string name, string text, int imageIndex)  : base(category, name, text, imageIndex)
        {
            
        }

        /// <summary>
        /// The command logic that is executed when the command
        /// link is executed by an end-user.  By default, command links
        /// that are on an ribbon popup (such as the application menu,
        /// a category menu, or a full size ribbon gallery popup) will always
        /// close the popup to give the illusion that the user has chosen a command.
        /// This behavior can be overidden for each command by setting
        /// BarCommandLink.ClosePopupOnClick to false.
        /// </summary>
        /// <param name="e">A BarCommandLinkEventArgs that contains the event data.</param>
        protected override void OnClick(BarCommandLinkEventArgs e)
        {
            DeviceOperations op = DeviceOperations.SetChipType;
            
            PdeDeviceKey deviceKey = new PdeDeviceKey((int)PdeDeviceTypes.PexGeneric, -1);
            deviceKey.PdeDevType = PdeDeviceTypes.PexGeneric;
            deviceKey.DeviceFamily = PdeDeviceFamily.GenericDeviceFamily;
            deviceKey.PciDeviceId = -1;

            try
            {
                PecFormManager.Mgr.DeviceOperationSelected(deviceKey, op, PdeManager.DeviceOperationUtil.GetOperationString(op), PdeDeviceAccessMode.REMOTE, null);
            }
            catch (Exception ex)
            {
                PdeUtilities.PdeLogHandler.logger.logError("Error Opening Device File", ex);
            }
        }
    }
	#endregion

	#region Global Error Monitoring Command
	/// <summary>
	/// Toggles global error monitoring, using the command's own caption as the on/off state.
	/// </summary>
	public class GlobalErrorMonitoring : BarButtonCommand
	{
		public GlobalErrorMonitoring(string category, string name, string text, int imageIndex)  : base(category, name, text, imageIndex)
        {
            
        }

		protected override void OnClick(BarCommandLinkEventArgs e)
		{

			PecProgressForm statusForm = PecFormManager.Mgr.ProgressBar;
			
			GlobalErrorMonitorThread thread = GlobalErrorMonitorThread.GetInstance();
			// A caption starting with Enable means monitoring is off. The click then starts the
			// thread from GetInstance, switches the caption to Disable and calls
			// HideStatusIndicator(true). Any other caption stops the thread and calls
			// HideStatusIndicator(false). The caption given at creation therefore decides what the
			// first click does.
			if(this.Text.StartsWith("Enable"))
			{
				this.Text = "Disable Global Error Monitoring";
				statusForm.HideStatusIndicator(true);
				thread.Start();
			}
			else
			{
				this.Text = "Enable Global Error Monitoring";
				statusForm.HideStatusIndicator(false);
				thread.Stop();
			}

		}
	}
	#endregion
}
