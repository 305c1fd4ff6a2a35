/*
 * Builds an EEPROM editor that pairs a register list (top) with an EEPROM table (bottom) and an
 * optional header strip for devices whose EEPROM uses variable addressing. InitializeForm must run
 * before the form is used: the EEPROM table creates the device proxy, and the register list,
 * header and buttons are then set up from that proxy. The header row appears only while its format
 * byte is enabled, and UpdateControl rebuilds the top layout whenever that changes. Register
 * searches run in both panels and fail only when neither panel finds the register. Write and CRC
 * buttons act through the shared device proxy.
 */
namespace EvriDex
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using ActiproSoftware.UIStudio.Bar;

    using PdeDeviceLib;
    using PdeManager;
    using PdeUtilities;

    /* PecVariableAddrEepromEditor class. */
    public partial class PecVarAddrEepromEditor : PecUserFormControl
    {
        #region Constructors
         /// <summary>
        /// Constructor for setting up common utilities needed in the form.
        /// </summary>
        public PecVarAddrEepromEditor():
        base()
        {
            InitializeComponent();
            try
            {
                // Header edits are forwarded to the device proxy through
                // eepromHeaderControl_HeaderChanged.
                eepromHeaderControl.HeaderChanged += new PecEepromHeader.HeaderValueChanged(eepromHeaderControl_HeaderChanged);
                // The designer's header row style is kept here because UpdateControl clears all
                // row styles and must be able to re-add this same style when the header is shown
                // again.
                headerRowStyle = tableLayoutPanelTop.RowStyles[(int)ConfigPanelRows.EepromHeader];
            }
            catch (Exception exc)
            {
                // Status messaging is switched off before the exception is passed on to the
                // caller.
                EnableStatusMessaging(false);
                throw exc;
            }
        }
        #endregion

        #region Properties
        # region Public Properties
        override public string Status
        {
            get
            {
                // Appends the access mode and the PCI identity in hex to the base status, so a bus
                // number of 10 is shown as "Bus: A". Nothing is appended while the proxy has no
                // key.
                string stat = base.Status;
                if (DeviceProxy.Key != null)
                {
                    PdeDeviceKey Key = DeviceProxy.Key;
                    stat = stat + devMode.ToString() +
                                ": Device Id: " + Key.PciDeviceId.ToString("X")
                                 + ", Vendor Id: " + Key.PciVendorId.ToString("X")
                                 + ", Bus: " + Key.PciBus.ToString("X")
                                 + ", Function: " + Key.PciFunction.ToString("X")
                                 + ", Slot: " + Key.PciSlot.ToString("X"); ;
                }
                return stat;
            }
        }

        /// <summary>
        /// The editor's EEPROM list is saved as an EEPROM image.
        /// </summary>
        public override IEnumerable<PdeDeviceAccessType> AccessTypeList
        {
            // Only the BIN access type is offered.
            get { return new PdeDeviceAccessType[] { PdeDeviceAccessType.BIN }; }
        }

        public PecRegSelectorList RegSelectorList
        {
            get { return deviceRegList; }
        }

        //to propagate portselector value to the register list
        override public int PortMask
        {
            get { return deviceRegList.PortMask; }
            // The port mask lives in the register list; this form only forwards reads and writes
            // to it.
            set { deviceRegList.PortMask = value; }
        }
        #endregion // Public Properties
        #region Private Properties

        #endregion // Private Properties
        #endregion // Properties

        #region Public Methods

        public void InitializeForm(PdeDeviceKey Key, PdeDeviceAccessMode devMode, PdeRegisterAccessMode regMode,
                                    PdeDevRegiseterWalker walker)
        {
            regWalker = walker;
            this.devMode = devMode;
            try
            {
                    // The EEPROM table must be initialized first, because it creates the device
                    // proxy that SetDevice and the register list then use.
                    EepromEditorTable.InitializeForm(Key, devMode, regMode, walker);
                    SetDevice(EepromEditorTable.DeviceProxy);
                    RegSelectorList.InitializeForm(deviceProxy);

                    // Both children are marked as not top-level and the table's offline
                    // notifications are routed to this form.
                    EepromEditorTable.TopFrom = false;
                    EepromEditorTable.TopFormInvalidateDevice += new InvalidateDeviceHandler(DeviceEditorForm_TopFormInvalidateDevice);

                    deviceRegList.TopFrom = false;

                    // Now that the DeviceProxy object and the register list are initialized,
                    // update the eeprom header with the device header, and the register list.
                    if (DeviceProxy != null)
                    {
                        eepromHeaderControl.DevFamily = DeviceProxy.Key.DeviceFamily;
                        // The header format flag and header bytes are loaded only for
                        // variable-address EEPROMs. Setting FormatByteEnabled also rebuilds the
                        // layout through UpdateControl.
                        if (DeviceProxy.Device.EepromHasVariableAddressing)
                        {
                            FormatByteEnabled =
                            PdeDeviceUtil.EepromHeaderContainsByteFormatForDevice(DeviceProxy.Key.DeviceFamily);
                            Header = DeviceProxy.Device.EepromHeader; // retrieve prepared eeprom header
                        }

                        // Linking the register list to the EEPROM table lets selections in the
                        // list act on the table.
                        deviceRegList.EditorForm = EepromEditorTable; // This will assign the register list to the eeprom editor.
                        RefreshForm(); // Will pass to the children the refresh form call.
                    }

                    // Called again here so the layout is correct even when the variable-addressing
                    // branch did not set FormatByteEnabled.
                    UpdateControl();
                    // Program Commands Availability
                    if (devMode == PdeDeviceAccessMode.OFFLINE)
                    {
                        // Offline there is no device to write, so writing is disabled and the CRC
                        // controls are hidden.
                        writeEepromButton.Enabled = false;
                        crcTextBox.Visible = false;
                        crcButton.Visible = false;
                    }
                    else
                    {
                        writeEepromButton.Enabled = true;
                        // The CRC controls are shown only for online Draco2 family devices, and
                        // the box starts with the device's current CRC in hex.
                        if (deviceProxy.Key.DeviceFamily == PdeDeviceFamily.Draco2DeviceFamily)
                        {
                            crcTextBox.Visible = true;
                            crcButton.Visible = true;
                            crcTextBox.Text = deviceProxy.GetEepromCrc().ToString("X");
                        }
                        else
                        {
                            crcTextBox.Visible = false;
                            crcButton.Visible = false;
                        }
                    }
            }
            catch (Exception exc)
            {
                EnableStatusMessaging(false);
                throw exc;
            }
        } // InitializeForm

        private void DeviceEditorForm_TopFormInvalidateDevice(PdeDeviceAccessMode Device_Mode)
        {
            // Only a switch to offline is handled. Any other mode leaves the proxy's access mode
            // as it is.
            if (Device_Mode == PdeDeviceAccessMode.OFFLINE)
            {
                // If_ the device setting was set to offline, then set the window's device setting
                // to reflect the offline setting.
                DeviceProxy.AccessMode = PdeDeviceAccessMode.OFFLINE;
            }
        }

        public override void RefreshForm()
        {
            // Only the EEPROM table is refreshed directly.
            EepromEditorTable.RefreshForm(); // the children have their own refresh form call
            
        }

        public void RefreshForm(bool reloadDevice)
        {
            EepromEditorTable.RefreshForm(reloadDevice); // the children have their own refresh form call
        }

        void eepromHeaderControl_HeaderChanged()
        {
            // The header is pushed only when the format byte is enabled and a register walker has
            // been set. It is written to the proxy of the form manager's current control, and then
            // this form's proxy is synced from the device.
            if (eepromHeaderControl.FormatByteEnabled &&
                deviceRegList.RegWalker != null)
            {
                PecFormManager.Mgr.CurrentControl.DeviceProxy.EepromHeader = Header;
                
              
                deviceProxy.SyncEepromFromDevice();
            } // Eeprom Header Changed
        }

        public List<PdeDevRegister> GetEepromRegisterList()
        {
            // Reads the list from the device behind the EEPROM table's proxy.
            return EepromEditorTable.DeviceProxy.Device.EeppromPdeDevRegisterList;
        }

        public override void selectRegisterInGrid(UInt32 address, UInt32 column)
        {
            PecFindException selLeftRegExc = null, selRightRegExc = null;
            
            try
            {    // search for the register in the left/register list panel
                // Each panel is searched on its own, and a find failure in one panel is kept so
                // the other is still searched.
                deviceRegList.selectRegisterInGrid(address);
            }
            catch (PecFindException fExc)
            {
                selLeftRegExc = fExc;
            }

            try
            {    // search for the register in the right/eeprom editor panel
                EepromEditorTable.selectRegisterInGrid((UInt32)address, column);
            }
            catch (PecFindException fExc)
            {
                selRightRegExc = fExc;
            }

            // Returns when at least one panel found the register. Only when both fail is the
            // list's reference row reset and the left panel's exception rethrown.
            if ((selLeftRegExc == null && selRightRegExc == null) ||
                 (selLeftRegExc == null && selRightRegExc != null) ||
                 (selLeftRegExc != null && selRightRegExc == null))
            {
                return;
            }
            else
            {
                deviceRegList.ResetReferenceRow();
                throw selLeftRegExc;
            }

        }//selectRegisterInGrid


        public override void selectRegisterInGrid(string description)
        {
            PecFindException selLeftRegExc = null, selRightRegExc = null;

            try
            {    // search for the register in the left/register list panel
                // Works like the address search, but matches on the description text.
                deviceRegList.selectRegisterInGrid(description);
            }
            catch (PecFindException fExc)
            {
                selLeftRegExc = fExc;
            }

            try
            {    // search for the register in the right/eeprom editor panel
                EepromEditorTable.selectRegisterInGrid(description);
            }
            catch (PecFindException fExc)
            {
                selRightRegExc = fExc;
            }

            // Returns if either panel found a match. If both failed, the list's reference row is
            // reset and the left panel's exception is rethrown.
            if ((selLeftRegExc == null && selRightRegExc == null) ||
                 (selLeftRegExc == null && selRightRegExc != null) ||
                 (selLeftRegExc != null && selRightRegExc == null))
            {
                return;
            }
            else
            {
                deviceRegList.ResetReferenceRow();
                throw selLeftRegExc;
            }

        }//selectRegisterInGrid

        #endregion // Public Methods

        #region Private Methods
        private void UpdateControl()
        {
            // Rebuilds the top layout from scratch. With the format byte enabled, the header goes
            // in row 0 and topPanel in row 1. Otherwise topPanel alone takes row 0.
            tableLayoutPanelTop.Controls.Clear();
            tableLayoutPanelTop.RowStyles.Clear();
            int rowNum = 0;
            if (eepromHeaderControl.FormatByteEnabled)
            {
                tableLayoutPanelTop.RowStyles.Add(headerRowStyle);
                tableLayoutPanelTop.Controls.Add(eepromHeaderControl, 0, rowNum++);
            }

            // topPanel's row always gets a fresh 84 percent style, added after the optional header
            // style so that style indexes match the row numbers.
            tableLayoutPanelTop.RowStyles.Add(new RowStyle(SizeType.Percent, 84F));
            tableLayoutPanelTop.Controls.Add(topPanel, 0, rowNum);
        }

        public PdeDevRegiseterWalker RegWalker
        {
            set
            {
                // Write-only: the walker is handed straight to the register list.
                deviceRegList.RegWalker = value;
            }
        }

        public PdeDevRegiseterWalker MmapRegListWalker
        {
            get { return deviceRegList.MmapRegWalker; }
        }

        
        public byte[] Header
        {
            get { return eepromHeaderControl.HeaderData; }
            // Header bytes are stored in the header control; this property only passes them
            // through.
            set { eepromHeaderControl.HeaderData = value; }
        }

        public bool FormatByteEnabled
        {
            get { return eepromHeaderControl.FormatByteEnabled; }
            set 
            {   
                eepromHeaderControl.FormatByteEnabled = value;
                // Showing or hiding the header row depends on this flag, so the layout is rebuilt
                // on every set.
                UpdateControl();
            }
        }
 
        private void changebutton_Click(object sender, EventArgs e)
        {
            // The "Change row order" button asks the EEPROM table to rebuild its rows.
            EepromEditorTable.UpdateTable();
        }    
      


        #endregion // Private Methods

        private void writeEepromButton_Click(object sender, EventArgs e)
        {
            // After the table is written to the EEPROM, the CRC is recomputed through the proxy
            // and shown in hex, so a value of 255 appears as "FF".
            EepromEditorTable.WriteEeprom();
            UInt32 crc_val = deviceProxy.EepromCrcUpdate(true);
            crcTextBox.Text = crc_val.ToString("X");
        }

        public bool SaveRegisterList()
        {
            return EepromEditorTable.SaveRegisterList();
        }

        public override void FormClosingAction()
        {
            EepromEditorTable.FormClosingAction();
        }

        private void crcButton_Click(object sender, EventArgs e)
        {
            // Recomputes the CRC without writing the table first, and shows it in hex.
            UInt32 crc_val = deviceProxy.EepromCrcUpdate(true);
            crcTextBox.Text = crc_val.ToString("X");
        }

     


    }
}
