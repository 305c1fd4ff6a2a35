/*
 * Shows a device's memory-mapped registers in a grid and lets the user copy them into an EEPROM
 * editor form, open a register's documentation in a browser window, mark station registers, and
 * search rows by address or name prefix. Setting EditorForm passes the editor's walker to
 * RegWalker. That setter picks the memory-map walker for the device, flags the walker's registers
 * as in EEPROM and rebuilds the grid with CreateRegisterListTable. Grid events are routed by
 * casting the column index to ColumnType. Both selectRegisterInGrid overloads share
 * previousSearchKey and previousSearchRow, so repeating the same search continues below the last
 * match. EditorForm must be set before any Add click, because HandleAddButtonClick calls into
 * editorForm without a null check.
 */
using EvriDex;
using PdeDeviceLib;
using PdeManager;
using PdeUtilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace EvriDex
{
    public partial class PecRegSelectorList : PecUserFormControl
    {

        /// <summary>
        /// Handlers cast e.ColumnIndex straight to this enum, so the member order must match the
        /// column order in registerTable: ExpandingCheck 0, StationRegColumn 1, addRemoveRegister
        /// 2, memMapAddr 3, Range 4, regDesc 5.
        /// </summary>
        public enum ColumnType
        {
            ExpandingCheck,
            Mode2RegCheck,
            AddButton,
            MemoryMappedAddress,
            Range,
            Description,
            Invalid
        }

        

        /// <summary>
        /// Replaced by a device-specific walker each time RegWalker is set; PortMask reads and
        /// writes go through this field.
        /// </summary>
        protected PdeDevRegiseterWalker mmapRegWalker = new PdeMMapRegisterWalkerUnFiltered();
        /// <summary>
        /// Row chosen by the last successful search; a repeat search with the same key starts
        /// scanning after this row.
        /// </summary>
        private PecRegSelectorRow previousSearchRow;

        /// <summary>
        /// Taken from the walker's device in the RegWalker setter; CreateRegisterListTable returns
        /// without building rows while this is null.
        /// </summary>
        private PdeDeviceLib.PdeDevice deviceHandle;

        private List<PdeDevRegister> registerList;

        private PecBrowserForm browser;

        private PecEepromEditorForm editorForm;
        
        public PecRegSelectorList()
        {
            
            // InitializeComponent must run first, because InitializeEvents attaches handlers to
            // registerTable, which it creates.
            InitializeComponent();
            deviceHandle = null;
            InitializeEvents();   
        }

        public PdeDevRegiseterWalker MmapRegWalker
        {
            get { return mmapRegWalker; }
        }

        /// <summary>
        /// SetDevice runs before the family switch, and then the switch enables the top-row
        /// controls according to the device family.
        /// </summary>
        public void InitializeForm(PdeDeviceProxy proxy)
        {
            this.SetDevice(proxy);
            bool hideLayout = false;

            switch (proxy.Key.DeviceFamily)
            {
                case PdeDeviceFamily.CygnusDeviceFamily:
                    bool stationRegState = true;
                    // For remote access the proxy is cast to PdeCygnusRemDevice, and the checkbox
                    // is enabled only when that device's active management port is enabled.
                    if (proxy.AccessMode == PdeDeviceAccessMode.REMOTE)
                    {
                        stationRegState = ((PdeCygnusRemDevice)proxy).ActiveMgmtPortEnabled;
                    }
                    enableStationRegCheckBox.Enabled = stationRegState;
                    programAHBBtton.Enabled = false;
                    break;

                case PdeDeviceFamily.DracoDeviceFamily:
                case PdeDeviceFamily.Draco2DeviceFamily:
                    bool stationRegEnabled = true;
                    if (proxy.AccessMode == PdeDeviceAccessMode.REMOTE)
                    {
                        // The Draco families use the same remote-access cast and check as Cygnus,
                        // but they also enable the AHB programming button.
                        stationRegEnabled = ((PdeCygnusRemDevice)proxy).ActiveMgmtPortEnabled;
                    }
                    enableStationRegCheckBox.Enabled = stationRegEnabled;
                    programAHBBtton.Enabled = true;
                    break;

                default:
                    hideLayout = true;
                    break;
            }

            if (hideLayout)
            {
                // Row 0 holds panel1 with the checkbox and the AHB button; giving it zero height
                // hides both for any family not listed above.
                tableLayoutPanel.RowStyles[0].Height = 0;
            }
            // Column 1 is StationRegColumn, which stays hidden until enableStationRegCheckBox is
            // checked.
            registerTable.Columns[1].Visible = false;
        }

        /// <summary>
        /// Use this property to set register walker that comes with a device handle.
        /// </summary>
        public override PdeDevRegiseterWalker RegWalker
        {
            get { return regWalker; }
            set
            {
                // A null assignment is ignored, and the previous walker, table and device stay in
                // place.
                if (value == null)
                {
                    return;
                }
                regWalker = value;
                deviceHandle = regWalker.Device.Device;
                PdeDeviceFamily devFamily = deviceHandle.Key.DeviceFamily;

                // These checks read deviceProxy, not the new walker. A DMA device gets a Deneb
                // walker built from the device that GetDmaDevice returns for this key, the Mira
                // family gets a Mira walker carrying the special device, and every other device
                // gets an unfiltered Deneb walker.
                if (deviceProxy.Device.IsDmaDevice)
                {
                    PdeDeviceProxy nonDmaDev = PdeMgrFactory.GetFactory().DeviceManager.GetDmaDevice(this.deviceHandle.Key);
                    this.mmapRegWalker = new PdeDenebMMapRegisterWalkerUnFiltered(nonDmaDev);
                }
                else if (deviceProxy.Key.DeviceFamily == PdeDeviceFamily.MiraDeviceFamily)
                {
                    this.mmapRegWalker = new PdeMiraMMapRegisterWalker();
                    ((PdeMiraMMapRegisterWalker)this.mmapRegWalker).MiraSpecialDevice = this.regWalker.Device.SpecialDevice;
                }
                else
                {
                    this.mmapRegWalker = new PdeDenebMMapRegisterWalkerUnFiltered();
                }
                
                // The new memory-map walker is pointed at the same device as regWalker, so the
                // grid lists that device's registers.
                this.mmapRegWalker.Device = regWalker.Device;
                registerList = regWalker.PdeDevRegisterList;
                if (registerList != null)
                {
                    // Every register in the walker's list is flagged as in EEPROM, and the grid is
                    // rebuilt only when that list is non-null.
                    foreach (PdeDevRegister pdeDevReg in registerList)
                    {
                        pdeDevReg.IsInEeprom = true;
                    }
                    CreateRegisterListTable();
                }
            }
        }

        private void InitializeEvents()
        {
            this.registerTable.CellClick += new DataGridViewCellEventHandler(registerTable_CellClick);
            this.registerTable.CellContentClick += new DataGridViewCellEventHandler(registerTable_CellContentClick);
            this.registerTable.CellValueChanged += new DataGridViewCellEventHandler(registerTable_CellValueChanged);
        }

        /// <summary>
        /// Copies the Value of a station-register cell into the cell's Checked state and into the
        /// row's IsStationRegister flag. Setting Value in registerTable_CellContentClick raises
        /// this event, and that is how a click reaches the row flag. Dummy cells are skipped.
        /// </summary>
        void registerTable_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            int colmIndex = e.ColumnIndex;

            ColumnType type = (ColumnType)colmIndex;

            // Handle the clicks of the Mode2 Reg Check box column.
            if (type == ColumnType.Mode2RegCheck)
            {
                PecDataGridViewCheckBoxCell checkBoxCell = (PecDataGridViewCheckBoxCell)registerTable.Rows[e.RowIndex].Cells[e.ColumnIndex];
                if (!checkBoxCell.IsDummy)
                {
                    PecRegSelectorRow regRow = (PecRegSelectorRow)registerTable.Rows[e.RowIndex];
                    
                    checkBoxCell.Checked = (bool)((PecDataGridViewCheckBoxCell)checkBoxCell).Value;
                    regRow.IsStationRegister = (bool)((PecDataGridViewCheckBoxCell)checkBoxCell).Value;
                    
                }
            }
        }

        /*
         * Expand button column.
         * Event handler to handle +/- button click.
         */
        void registerTable_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Reacts only to column 0 in data rows; header clicks arrive with a row index of -1.
            if (e.ColumnIndex != 0 || e.RowIndex < 0)
            {
                return;
            }

            int colmIndex = e.ColumnIndex;
            ColumnType type = (ColumnType)colmIndex;

            // Handle the expand button clicks.
            if (type == ColumnType.ExpandingCheck)
            {
                PecExpandingButtonCell expandButtonCell = (PecExpandingButtonCell)registerTable.Rows[e.RowIndex].Cells[e.ColumnIndex];
                if (!expandButtonCell.IsDummy)
                {
                    PecRegSelectorRow regRow = (PecRegSelectorRow)registerTable.Rows[e.RowIndex];

                    // Toggles the row according to the cell's IsExpanded state; the row itself
                    // adds or removes the expanded rows in the grid, using the column and row
                    // indices passed to it.
                    if (!expandButtonCell.IsExpanded)
                    {
                        regRow.ExpandTable(registerTable, e.ColumnIndex, e.RowIndex);
                    }
                    else
                    {
                        regRow.CollapseTable(registerTable, e.ColumnIndex, e.RowIndex);
                    }
                }
            }            
        }


        private void registerTable_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            int rowIndex = e.RowIndex;
            // A click on a column header reports row -1 and has no row to act on.
            if (rowIndex == -1)
            {
                return;
            }

            int colmIndex = e.ColumnIndex;
            ColumnType type = (ColumnType)colmIndex;

            // Handle the add button clicks.
            switch (type)
            {
                case ColumnType.AddButton:
                    HandleAddButtonClick(rowIndex);
                    break;

                case ColumnType.Mode2RegCheck:
                    {
                        PecRegSelectorRow regRow = (PecRegSelectorRow)registerTable.Rows[e.RowIndex];
                        PecDataGridViewCheckBoxCell checkBoxCell = (PecDataGridViewCheckBoxCell)regRow.Cells[e.ColumnIndex];
                        // A cell that has never been set has a null Value, which is treated as
                        // unchecked, so the first click sets it to true.
                        if (checkBoxCell.Value == null)
                        {
                            checkBoxCell.Value = false;
                            checkBoxCell.Value = false;
                        }
                        // The grid and the column are read-only, so the checkbox is flipped here
                        // by hand; the new Value then reaches the row through
                        // registerTable_CellValueChanged.
                        if (!((bool)checkBoxCell.Value))
                        {
                            checkBoxCell.Value = true;
                        }
                        else
                        {
                            checkBoxCell.Value = false;
                        }

                        break;
                    }
                case ColumnType.Description:
                    {
                        DataGridView grid = sender as DataGridView;
                        PecRegSelectorRow regRow = (PecRegSelectorRow)grid.Rows[e.RowIndex];

                        PdeDevRegister reg = null;
                        // A sub-row opened by expansion has no register of its own, so the
                        // documentation comes from its parent register.
                        if (regRow.IsRegisterRow)
                        {
                            reg = regRow.RowRegister;
                        }
                        else
                        {
                            reg = regRow.ParentRegisterRow.RowRegister;
                        }

                        // A disposed browser is dropped so that BrowserInstance creates a new one,
                        // and a visible browser is hidden so that Show(this) below brings it back
                        // with the new page.
                        if (browser != null)
                        {
                            if (BrowserInstance.IsDisposed)
                            {
                                browser = null;
                            }
                            else if (BrowserInstance.Visible)
                            {
                                BrowserInstance.Hide();
                            }
                        }
                        // The title uses only the low 12 bits in hex. For example, AbsoluteAddress
                        // 0x3A10 gives 0xA10 and the title "Register A10h", while the URL is
                        // looked up from the full address.
                        uint lowAddress = reg.AbsoluteAddress & 0xFFF;
                        string url = DocRetriever.GetURL(reg.AbsoluteAddress);
                        BrowserInstance.DisplayDoc("Register " + lowAddress.ToString("X") + "h", url);
                        BrowserInstance.Show(this);
                        // Restores the window in case it was left minimized.
                        BrowserInstance.WindowState = FormWindowState.Normal;
                        break;
                    }
                case ColumnType.Invalid:
                    // Column index 6 maps to ColumnType.Invalid and raises this exception; any
                    // other index not named in the switch is ignored.
                    throw new Exception("Unknown row clicked.");
                default:
                    break;
            }
        }

        private void HandleAddButtonClick(int row)
        {
            //check that there is at least one valid device handle to write to
            if (!this.editorForm.ValidateDeviceHandle())
            {
                return;
            }
            
            PecRegSelectorRow regRow = (PecRegSelectorRow)registerTable.Rows[row];


            // For Cygnus, Draco and Draco2, a row marked as a station register may be added only
            // if its register's port is 0, 4, 8, 12, 16 or 20. For example, port 8 passes, while
            // port 9 logs an error and nothing is added.
            if (deviceHandle.Key.DeviceFamily == PdeDeviceFamily.CygnusDeviceFamily ||
                deviceHandle.Key.DeviceFamily == PdeDeviceFamily.DracoDeviceFamily ||
                deviceHandle.Key.DeviceFamily == PdeDeviceFamily.Draco2DeviceFamily)
            {
                //Validate stationRegister flag for virtual switch mode
                if (regRow.IsStationRegister)
                {
                    int rowPort = regRow.RowRegister.Port;
                    switch (rowPort)
                    {
                        case 0:
                        case 4:
                        case 8:
                        case 12:
                        case 16:
                        case 20:
                            break;
                        default:
                            PdeLogHandler.logger.logError("Register Add Error", "You cannot add this register in virtual switch mode.");
                            return;

                    }
                }
            }
            
            /*
             * If NTVirtual port is 0, then ask the user what the device port is for this device.
             */
            if (deviceHandle.Key.DeviceFamily != PdeDeviceFamily.SiriusDeviceFamily
                && regRow.RowRegister.Port == this.deviceHandle.NTVirtualPort
                && regWalker.Device.NTPort == -1
                && regWalker.Device.Key.DeviceFamily < PdeDeviceFamily.CygnusDeviceFamily)
            {
                // The prompt appears only when the family is not Sirius, the register's port
                // equals the device's NT virtual port, the walker device's NTPort is still -1, and
                // the family enum value is below Cygnus. The entry is trimmed and parsed as a
                // decimal int; an empty or non-numeric entry logs an error and cancels the add,
                // and cancelling the dialog also ends the add.
                PecInputDialog dialog = new PecInputDialog();
                dialog.Title = "";
                dialog.Prompt = "Enter the port you are setting as the NT Virtual port";
                dialog.ShowDialog();
                if (!dialog.DialogCancelled)
                {
                    string nPort = dialog.ReturnValue.Trim();
                    int parsedPort;
                    if (nPort == null || nPort.Equals("") || !int.TryParse(nPort, out parsedPort))
                    {
                        PdeLogHandler.logger.logError("Invalid Entry", "Invalid port number! Your NT port has not been set properly.");
                        return;
                    }
                    else
                    {
                        // Once a port is stored, NTPort is no longer -1, so later adds skip the
                        // prompt.
                        this.regWalker.Device.NTPort = parsedPort;
                    }
                }
                else
                {
                    return;//don't ask again.
                }
            }
            
            // The address, port and name set below are written to this clone, not to the register
            // that the grid row holds.
            PdeDevRegister reg = (PdeDevRegister)regRow.RowRegister.Clone();
            string strPortName = "";
            // For a legal register the name becomes "Port:" plus a label, checked in this order.
            // The device's NT link port or 61 gives NT-Link, the NT virtual port or 60 gives
            // NT-Virtual, 64 gives NTP2P, and 65 or 33 to 36 give DMA. Any other port gives its
            // number, for example port 5 gives "Port:5". A port equal to both the link and the
            // virtual port is labelled NT-Link.
            if (reg.DevType != PdeDevObjectType.IllegalRegister)
            {
                reg.AbsoluteAddress = regRow.AbsoluteAddress;
                reg.Port = regRow.Port;
                reg.PortName = "Port:";
                if (regRow.Port == this.deviceProxy.Device.NTLinkPort || regRow.Port == 61)
                {
                    strPortName = "NT-Link";
                }
                else if (regRow.Port == (long)deviceProxy.Device.NTVirtualPort || regRow.Port == 60)
                {
                    strPortName = "NT-Virtual";
                }
                else if (regRow.Port == 64)
                {
                    strPortName = "NTP2P";
                }
                else if (regRow.Port == 65 || regRow.Port == 33 || regRow.Port == 34 || regRow.Port == 35 || regRow.Port == 36)
                {
                    strPortName = "DMA";
                }
                else
                {
                    strPortName = regRow.Port.ToString();
                }
            }
            else
            {
                // For an illegal register, the cloned address and PortName are kept as they are.
                // Addresses below 0x1000 or in the 0x3000–0x3FFF block get "Port: 3" appended, for
                // example 0x3004 / 0x1000 = 3, and all others, such as 0x4010, get "Port: 4".
                if (reg.AbsoluteAddress < 0x1000 ||
                    reg.AbsoluteAddress / 0x1000 == 3)
                {
                    strPortName = "Port: 3";
                }
                else
                {
                    strPortName = "Port: 4";
                }
            }

            reg.PortName += strPortName;
            // The row's station-register choice travels with the copy, so the editor receives the
            // flag the user set in column 1.
            reg.IsStationRegister = regRow.IsStationRegister;
            this.editorForm.AddRegister(reg);
        }

        /// <summary>
        /// Rebuilds every row from scratch. The walker is reset first, so the walk always starts at
        /// its first register, and null entries from the walk are skipped.
        /// </summary>
        private void CreateRegisterListTable()
        {
            if (deviceHandle == null)
            {
                return;
            }
            this.mmapRegWalker.ResetWalk();
            registerTable.Rows.Clear();
            while (this.mmapRegWalker.MoveNext())
            {
                PdeDevRegister pdeReg = mmapRegWalker.Current;
                if (pdeReg != null)
                {
                    PecRegSelectorRow row = new PecRegSelectorRow(pdeReg, DocRetriever.IsDocEnabled());
                    // CurrentAddress is read at the same step of the walk as Current, so each row
                    // gets the address of its own register.
                    row.CreateRegisterRow(this.mmapRegWalker.CurrentAddress);
                    registerTable.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Checks deviceProxy, while CreateRegisterListTable separately returns early when
        /// deviceHandle is still null.
        /// </summary>
        public override void RefreshForm()
        {
            if (deviceProxy == null)
            {
                return;
            }
            CreateRegisterListTable();
        }

        /// <summary>
        /// Unknown addresses fail at once with ADDRESS_NOT_FOUND. The search key is the address in
        /// eight hex digits, for example 0x1A gives "0000001A". A repeated key resumes after
        /// previousSearchRow, or else after the last selected row, and a miss then reports
        /// END_OF_FIND. A new key clears the selection, tests row 0 directly and then scans the
        /// rows after it. Rows[0] is read before anything else, so the grid must hold at least one
        /// row.
        /// </summary>
        public override void selectRegisterInGrid(uint address)
        {
            bool found = false;
            int rowIndex = -1;
            bool endOfSearchKey = false;

            PdeDevRegister reg = deviceHandle.GetRegister(address);

            if (reg != null)
            {
                PecRegSelectorRow currentRow = (PecRegSelectorRow)registerTable.Rows[0];

                if (this.previousSearchKey == address.ToString("X8"))
                {
                    DataGridViewSelectedRowCollection rows = this.registerTable.SelectedRows;
                    if (previousSearchRow != null)
                    {
                        currentRow = previousSearchRow;
                    }
                    else if (rows.Count > 0)
                    {
                        currentRow = (PecRegSelectorRow)rows[rows.Count - 1];
                    }
                    endOfSearchKey = true;
                }
                else
                {
                    registerTable.ClearSelection();
                    if (currentRow.AbsoluteAddress == address)
                    {
                        rowIndex = currentRow.Index;
                        found = true;
                    }
                    endOfSearchKey = false;
                }
                this.previousSearchKey = address.ToString("X8");

                if (!found)
                {
                    DataGridViewRowCollection rows = registerTable.Rows;
                    for (int i = 0; !found && i < rows.Count; i++)
                    {
                        PecRegSelectorRow row = (PecRegSelectorRow)rows[i];
                        // Only register rows, not expanded sub-rows, below currentRow are matched,
                        // and the first match ends the loop.
                        if (row.IsRegisterRow && row.Index > currentRow.Index && row.AbsoluteAddress == address)
                        {
                            rowIndex = row.Index;
                            found = true;
                        }
                    }
                }


                if (found)
                {
                    this.registerTable.ClearSelection();
                    // Storing the selected row lets the next search with the same key continue
                    // below it.
                    this.previousSearchRow = SelectRow(rowIndex);
                }
                else if (endOfSearchKey)
                {
                    throw new PecFindException("Reached end of find.", PecFindException.ErrorCode.END_OF_FIND);
                }
                else
                {
                    throw new PecFindException("Cannot find the address you are searching for.", PecFindException.ErrorCode.ADDRESS_NOT_FOUND);
                }
            }
            else
            {
                throw new PecFindException("Cannot find the address you are searching for.", PecFindException.ErrorCode.ADDRESS_NOT_FOUND);
            }
        }

        /// <summary>
        /// Works like the address search, but matches register names that start with the text,
        /// ignoring case, after trimming the name; for example, "port" matches "Port Control". A
        /// miss is reported without an error code.
        /// </summary>
        public override void selectRegisterInGrid(String description)
        {

            bool found = false;
            int rowIndex = -1;
            bool endOfSearchKey = false;

            PecRegSelectorRow currentRow = (PecRegSelectorRow)registerTable.Rows[0];

            if (this.previousSearchKey == description)
            {
                DataGridViewSelectedRowCollection rows = this.registerTable.SelectedRows;
                if (previousSearchRow != null)
                {
                    currentRow = previousSearchRow;
                    previousSearchRow = currentRow;
                }
                else if (rows.Count > 0)
                {
                    currentRow = (PecRegSelectorRow)rows[rows.Count - 1];
                    previousSearchRow = currentRow;
                }
                endOfSearchKey = true;
            }
            else
            {
                this.registerTable.ClearSelection();
                if (currentRow.RowRegister.Name.Trim().StartsWith(description, StringComparison.InvariantCultureIgnoreCase))
                {
                    rowIndex = currentRow.Index;
                    found = true;
                }
                this.previousSearchKey = description;
                endOfSearchKey = false;
            }


            if (!found)
            {
                DataGridViewRowCollection rows = registerTable.Rows;
                for (int i = 0; !found && i < rows.Count; i++)
                {
                    PecRegSelectorRow row = (PecRegSelectorRow)rows[i];
                    if (row.IsRegisterRow && row.Index > currentRow.Index && row.RowRegister.Name.Trim().StartsWith(description, StringComparison.InvariantCultureIgnoreCase))
                    {
                        rowIndex = row.Index;
                        found = true;
                    }
                }
            }

            if (found)
            {
                this.registerTable.ClearSelection();
                this.previousSearchRow = SelectRow(rowIndex);
            }
            else if (endOfSearchKey)
            {
                throw new PecFindException("Reached end of find.");
            }
            else
            {
                throw new PecFindException("Cannot find the string you are searching for.");
            }
        }
        /// <summary>
        /// An empty key makes the next search count as new, so it starts again from row 0 instead
        /// of resuming below previousSearchRow.
        /// </summary>
        public void ResetReferenceRow()
        {
            this.previousSearchKey = "";
        }

        /// <summary>
        /// Selects the row and scrolls so that it sits about ten rows below the top. For example,
        /// index 25 scrolls to 15, while index 7 gives 7 - 10 &lt;= 0 and scrolls to 7 itself.
        /// </summary>
        public PecRegSelectorRow SelectRow(int index)
        {
            registerTable.Rows[index].Selected = true;
            if ((index - 10) <= 0)
            {
                registerTable.FirstDisplayedScrollingRowIndex = index;
            }
            else
            {
                registerTable.FirstDisplayedScrollingRowIndex = index - 10;
            }
            return (PecRegSelectorRow)registerTable.Rows[index];
        }

        /// <summary>
        /// Returns -1 when there is no walker; setting a mask updates the walker and rebuilds the
        /// grid through RefreshForm.
        /// </summary>
        public override int PortMask
        {
            get { if (this.mmapRegWalker != null)
                        return this.mmapRegWalker.PortMask;
                    else return -1;
                }
            set { 
                if (this.mmapRegWalker != null)
                {
                    this.mmapRegWalker.PortMask = value;
                    this.RefreshForm();
                }
                }
        }

        /// <summary>
        /// Setting an editor passes its walker to RegWalker, which rebuilds the grid; a null editor
        /// leaves the current walker and rows unchanged.
        /// </summary>
        public PecEepromEditorForm EditorForm
        {
            set { 
                this.editorForm = value;
                if(this.editorForm != null)
                    this.RegWalker = this.editorForm.RegWalker;
                }
            get { return this.editorForm; }
        }

        public Padding TableMargin
        {
            get { return this.registerTable.Margin; }
            set { this.registerTable.Margin = value; }
        }

        /// <summary>
        /// Forwards to the editor's remove handler as a column-0 cell event at the given row, and
        /// does nothing when no editor is set.
        /// </summary>
        public void RemoveRegister(uint rowIndex)
        {
            if (this.editorForm != null)
                this.editorForm.HandleRemove(new DataGridViewCellEventArgs(0, (int)rowIndex));
        }

        /// <summary>
        /// The browser is created on first use and then reused; the Description handler clears a
        /// disposed one so that a fresh one is created here.
        /// </summary>
        public PecBrowserForm BrowserInstance
        {
            get
            {
                if (browser == null)
                {
                    browser = new PecBrowserForm();
                }
                return browser;
            }
        }

        private void enableStationRegCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox chkBox = sender as CheckBox;
            // Column 1 is StationRegColumn, so the checkbox shows or hides the station-register
            // checkboxes.
            registerTable.Columns[1].Visible = chkBox.Checked;
        }

        private void programAHBBtton_Click(object sender, EventArgs e)
        {
            // The popup receives this control and the device proxy.
            PecProgramAHBInterfacePopup popup = new PecProgramAHBInterfacePopup(this, deviceProxy);
            popup.Show();
        }

        /// <summary>
        /// Clones the AHB access control register once and reuses that one clone for every pair.
        /// Each Name is parsed as a hex address, for example "1F0" gives 0x1F0, and uint.Parse
        /// throws on text that is not hex. Each Value is cast to uint, and the clone is passed to
        /// AddRegister after each update. An empty list adds nothing, and EditorForm must be set
        /// first.
        /// </summary>
        public void SaveAhBRegisters(List<PdeNameValuePair> offsetsList)
        {
            PdeDevRegister cloneReg = (PdeDevRegister)deviceHandle.GetRegister(PdeCommons.AHB_ACCESS_CONTROL_REG).Clone();
            for (int i = 0; i < offsetsList.Count; i++)
            {
                PdeNameValuePair nameValuePair = offsetsList[i];

                cloneReg.SetAddress(uint.Parse(nameValuePair.Name, System.Globalization.NumberStyles.HexNumber));
                cloneReg.SetValue(((uint)nameValuePair.Value));

                this.EditorForm.AddRegister(cloneReg);
            }
        }
    }
}
