/*
 * Builds and drives an editable grid of device registers, filled either by walking a device's
 * registers or from the rows of a parsed text dump. Each constructor runs InitializeComponent and
 * then an InitializeForm overload. The device overload picks a device proxy, creates a register
 * walker from the access mode and family, and fills the grid in CreateTableGrid. Cell edits update
 * the register model and the related value cells and mark rows Dirty. Wr sends the value to the
 * device and turns Dirty into Modified, while Rd reloads the value and clears both flags. The find
 * methods keep previousSearchKey and previousSearchRow between calls so that a repeated search
 * resumes after its last hit.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PdeUtilities;

namespace EvriDex
{
    /// <summary>
    /// Register editor of a device with fixed EEPROM addresses (Vega, VegaLite, Pbridge, 8111
    /// families): its memory-mapped registers, PCI configuration registers or EEPROM, one row
    /// per register (PecDeviceEditorRow) in a PecRegisterDetailsTable. The user expands a
    /// register's bit fields, edits a value, writes it (Wr) and reads it back (Rd); the form
    /// filters by port, finds a register, dumps the table to a text file, and shows such a
    /// text file off-line. The fixed-address twin of PecVarAddrMmapEditorForm.
    /// </summary>
    public partial class PecDeviceEditorForm : PecUserFormControl
    {
        /// <summary>
        /// Builds the form for a device whose registers are walked. continueWalkOnTimeout is handed
        /// to the walker as ContinueWalkOnTimeOut.
        /// </summary>
        public PecDeviceEditorForm(PdeDeviceLib.PdeDeviceKey Key, PdeDeviceLib.PdeDeviceAccessMode devMode, PdeDeviceLib.PdeRegisterAccessMode regMode, bool continueWalkOnTimeout)
        {
            //  Required for WinForms Designer support
            //
            InitializeComponent();
            InitializeForm(Key, devMode, regMode, continueWalkOnTimeout);
        }

        /// <summary>
        /// Builds a display-only form from a text dump, in which no device proxy or walker is set
        /// up.
        /// </summary>
        public PecDeviceEditorForm(PdeDeviceLib.PdeDeviceKey Key, PdeDeviceLib.PdeDeviceAccessMode devMode, PdeDeviceLib.PdeRegisterAccessMode regMode, object[,] data, String[] regNames)
        {
            //  Required for WinForms Designer support
            //
            InitializeComponent();
            // This has to be assigned before InitializeForm, because CreateTableGrid(object[,])
            // maps each data column to a grid column through these names.
            this.offlineTableColumns = regNames;
            InitializeForm(Key, devMode, regMode, data);
        }

        public override int PortMask
        {
            get
            {
                // -1 stands for "no walker".
                if (regWalker != null)
                {
                    return regWalker.PortMask;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                if (regWalker != null)
                {
                    regWalker.PortMask = value;
                    // Rebuilding the table walks the registers again with the new mask.
                    RefreshForm();
                }
            }
        }

        public PdeDeviceLib.PdeDeviceKey ControlDeviceKey
        {
            get
            {
                // Set by either InitializeForm overload.
                return deviceKey;
            }
        }

        /// <summary>
        /// The table of the form can be saved as a text dump and, in EEPROM mode, as an EEPROM image.
        /// </summary>
        public override IEnumerable<PdeDeviceLib.PdeDeviceAccessType> AccessTypeList
        {
            get
            {
                return new PdeDeviceLib.PdeDeviceAccessType[] { PdeDeviceLib.PdeDeviceAccessType.BIN, PdeDeviceLib.PdeDeviceAccessType.TXT };
            }
        }

        #region TableColumnHandling

        /// <summary>
        /// Hides the columns of the register table that are selected by the mask.
        /// </summary>
        public void HideColumns(HidableColumnTypeMask mask)
        {
            // The mask is stored as the table's default as well as applied at once.
            registerDetailsTable.DefaultColumnsMask = mask;
            registerDetailsTable.HideColumns(mask);
        }
        #endregion TableColumnHandling

        #region TableInitialization
        public void InitializeForm(PdeDeviceLib.PdeDeviceKey Key, PdeDeviceLib.PdeDeviceAccessMode devMode, PdeDeviceLib.PdeRegisterAccessMode regMode, object[,] data)
        {
            // Messaging is switched on here and switched off again in the finally block of
            // CreateTableGrid.
            this.EnableStatusMessaging(true);
            this.EnableProgressMessaging(true);

            this.regAccessMode = regMode;
            this.devMode = devMode;
            this.deviceKey = Key;

            // GridTable is an alias of the details table's grid. It must be set before
            // CreateTableGrid, which adds its rows to it.
            GridTable = registerDetailsTable.RegisterTable;
            CreateTableGrid(data);
            // Runs after the rows exist, so the table gets its parent only once it is filled.
            registerDetailsTable.SetParentInfo(this, PecRegisterDetailsTable.FormType.EditorForm);
        }

        public void InitializeForm(PdeDeviceLib.PdeDeviceKey Key, PdeDeviceLib.PdeDeviceAccessMode devMode, PdeDeviceLib.PdeRegisterAccessMode regMode, bool continueWalkOnTimeout)
        {
            this.EnableStatusMessaging(true);
            this.EnableProgressMessaging(true);

            // Any failure while loading the device, building the walker or reading the registers
            // ends in the catch below.
            try
            {
                // off-line: the device read from the EEPROM image (.bin), if the file was opened
                PdeDeviceLib.PdeDeviceProxy offlineProxy = (devMode == PdeDeviceLib.PdeDeviceAccessMode.OFFLINE) ?
                    PdeManager.PdeMgrFactory.GetFactory().DeviceManager.GetOfflineDevice(Key) : null;
                // The device manager loads the device by key and mode when no off-line device was
                // returned, either because the mode is not OFFLINE or because no image was opened.
                SetDevice(offlineProxy != null ? offlineProxy : PdeManager.PdeMgrFactory.GetFactory().DeviceManager.LoadDeviceObject(Key, devMode));
                // The walker type depends on the register access mode and, for configuration
                // space, on the device family (see GetRegisterWalker).
                regWalker = GetRegisterWalker(regMode, Key.DeviceFamily);
                regWalker.ContinueWalkOnTimeOut = continueWalkOnTimeout;
                // The progress and status events are hooked up before the walk so that
                // CreateTableGrid can report through them.
                regWalker.PercentChanged += new PdeDeviceLib.PdeDevRegiseterWalker.ProcessingPercentChanged(regWalker_PercentChanged);
                regWalker.StatusChanged += new PdeDeviceLib.PdeDevRegiseterWalker.ProcessingStatusChanged(regWalker_StatusChanged);
                // The handler is called directly to show a status line before any register is
                // read.
                regWalker_StatusChanged("Loading device information");
                regWalker.Device = deviceProxy;

                this.deviceKey = Key;

                this.regAccessMode = regMode;
                this.devMode = devMode;

                // Both flags make CreateTableGrid and SaveRegisterList leave out power management
                // and shadow registers. They have to be set before CreateTableGrid runs.
                disablePmRegisters = true;
                disableShadowRegisters = true;

                GridTable = registerDetailsTable.RegisterTable;

                // Stored so that RefreshForm rebuilds its rows with the same documentation
                // setting.
                isDocEnabled = DocRetriever.IsDocEnabled();
                deviceFamily = deviceProxy.Key.DeviceFamily;
                // Reads every register through the walker and adds one row for each shown
                // register.
                CreateTableGrid(isDocEnabled);
                registerDetailsTable.SetParentInfo(this, PecRegisterDetailsTable.FormType.EditorForm);
            }
            catch (Exception ex)
            {
                // Status messaging is turned off so that a failed load does not leave it on, and
                // the exception goes on to the caller.
                this.EnableStatusMessaging(false);
                throw ex;
            }
        }

        /// <summary>
        /// Returns a new walker for the access mode. Every mode other than MEMORY_MAP,
        /// CONFIGURATION and EEPROM throws.
        /// </summary>
        public PdeDeviceLib.PdeDevRegiseterWalker GetRegisterWalker(PdeDeviceLib.PdeRegisterAccessMode devOperation, PdeDeviceLib.PdeDeviceFamily family)
        {
            PdeDeviceLib.PdeDevRegiseterWalker walker = null;

            switch (devOperation)
            {
                case (PdeDeviceLib.PdeRegisterAccessMode.MEMORY_MAP):
                    walker = new PdeDeviceLib.PdeMMappedRegisterWalker();
                    break;
                case (PdeDeviceLib.PdeRegisterAccessMode.CONFIGURATION):
                    // In configuration space, PCI type 0 and type 1, generic and invalid families
                    // get PdeNonBritetorPciConfigRegisterWalker. Every other family gets
                    // PdePciConfigRegisterWalker.
                    switch (family)
                    {
                        case (PdeDeviceLib.PdeDeviceFamily.PciType0DeviceFamily):
                        case (PdeDeviceLib.PdeDeviceFamily.PciType1DeviceFamily):
                        case (PdeDeviceLib.PdeDeviceFamily.GenericDeviceFamily):
                        case (PdeDeviceLib.PdeDeviceFamily.InvalidDeviceFamily):
                            walker = new PdeDeviceLib.PdeNonBritetorPciConfigRegisterWalker();
                            break;
                        default:
                            walker = new PdeDeviceLib.PdePciConfigRegisterWalker();
                            break;
                    }
                    break;
                case (PdeDeviceLib.PdeRegisterAccessMode.EEPROM):
                    walker = new PdeDeviceLib.PdeEepromRegisterWalker();
                    break;
                default:
                    // The caller's InitializeForm catches this and rethrows it.
                    throw new Exception("Device register walker for operation not supported.");
            }

            return walker;
        }

        /// <summary>
        /// Hides the columns of the mask and marks the column the table is ordered by: the
        /// memory-mapped address for the register screens, the EEPROM address for the EEPROM ones.
        /// </summary>
        public void InitializeTableInForm(PdeManager.DeviceOperations operation, HidableColumnTypeMask mask)
        {
            HideColumns(mask);
            // The operation decides which column carries the ascending sort glyph. Any other
            // operation throws PdeExceptionUnsupportedDeviceOperation.
            switch (operation)
            {
                case (PdeManager.DeviceOperations.RegistersPciConfiguration):
                case (PdeManager.DeviceOperations.RegistersMemoryMapped):
                    InitializeTable((int)PecRegisterTableColumnType.AbsoluteAddress);
                    break;
                case (PdeManager.DeviceOperations.EepromEditor):
                case (PdeManager.DeviceOperations.EepromConfiguration):
                    InitializeTable((int)PecRegisterTableColumnType.EepromAddress);
                    break;
                default:
                    throw new PdeManager.PdeExceptionUnsupportedDeviceOperation(operation);
            }
        }

        private void InitializeTable(int column)
        {
            // Only the header glyph is set. The rows stay in the order the walker added them.
            GridTable.Columns[column].HeaderCell.SortGlyphDirection = SortOrder.Ascending;
        }
        #endregion TableInitialization

        #region TableEvents

        /// <summary>
        /// Handles a Value cell as it is edited. For a bit field row, the hex text is put into the
        /// parent register and the parent's cell is redrawn. For an expanded register row, the
        /// register is set and every child field cell is redrawn from it. Collapsed register rows
        /// are left to HandleValueChange.
        /// </summary>
        public void HandleValueChangeRealTime(DataGridViewCellEventArgs e)
        {
            // Cell 0 of every row is taken to be the expanding button cell, and the edited cell a
            // text cell.
            PecExpandingButtonCell buttonCell = (PecExpandingButtonCell)GridTable.Rows[e.RowIndex].Cells[0];
            DataGridViewTextBoxCell textCell = (DataGridViewTextBoxCell)GridTable.Rows[e.RowIndex].Cells[e.ColumnIndex];

            PecDeviceEditorRow rw = (PecDeviceEditorRow)GridTable.Rows[e.RowIndex];
            // Rows built from a dump have neither a register nor a bit field, so there is nothing
            // to update.
            if (rw.Register == null && rw.BitFeild == null)
            {
                // a row read from a file
                return;
            }
            bool isBitFeild = !rw.IsRegisterRow;

            // A collapsed register row has no child rows to keep in step, so HandleValueChange
            // handles it on commit.
            if (!isBitFeild && !buttonCell.IsExpanded) return;

            uint val = 0;
            DataGridViewTextBoxCell regCell = null;

            // HexNumber accepts plain hex digits with no prefix. For example "1F" gives 31, while
            // "0x1F", a sign or more than 32 bits fails and takes the else branch.
            if (uint.TryParse((String)textCell.FormattedValue, System.Globalization.NumberStyles.HexNumber, null, out val))
            {
                // look for parent and change its value by doing an OR on the current value of register and the val of Feild
                if (isBitFeild)
                {
                    PecDeviceEditorRow parent = rw.ParentRegisterRow;
                    regCell = (DataGridViewTextBoxCell)parent.Cells[(int)PecRegisterTableColumnType.Value];
                    // regVal is overwritten by the parent cell's parsed text, and TryParse sets it
                    // to 0 if that text is not hex.
                    uint regVal = parent.Register.SharedRegister;
                    uint.TryParse((String)regCell.FormattedValue, System.Globalization.NumberStyles.HexNumber, null, out regVal);

                    // The parent's cell is then rebuilt from parent.Register.GetValue(), so the
                    // field's new bits show in the register value.
                    rw.BitFeild.SetValue(val, regVal);
                    rw.Dirty = true;
                    // Values are left-padded to the row's width. For example, 0x1F with 8
                    // characters becomes "0000001F".
                    regCell.Value = parent.Register.GetValue().ToString("X").PadLeft(parent.NumHexCharacters, '0');
                    parent.Dirty = true;
                }
                else
                {
                    // The register value is set first, so each child field's GetValue below
                    // reflects it.
                    rw.Register.SetValue(val);
                    rw.Dirty = true;
                    textCell.Value = rw.Register.GetValue().ToString("X").PadLeft(rw.NumHexCharacters, '0');

                    // must change the actual bit feild values to match the overall register value
                    foreach (PecDeviceEditorRow childRw in rw.BitFeildRowList)
                    {
                        regCell = (DataGridViewTextBoxCell)childRw.Cells[(int)PecRegisterTableColumnType.Value];
                        uint newBfeildVal = childRw.BitFeild.GetValue();
                        String hexString = newBfeildVal.ToString("X").PadLeft(childRw.NumHexCharacters, '0');
                        // Only field cells whose text changes are rewritten and marked Dirty, so
                        // fields the new value leaves as they were keep their flags.
                        if ((String)regCell.Value != hexString)
                        {
                            regCell.Value = hexString;
                            childRw.Dirty = true;
                        }
                    }
                }
            }
            else
            {
                // Empty text only marks the row Dirty and leaves the cell empty. Any other text
                // that does not parse is replaced by the model's current value.
                if ((String)textCell.FormattedValue == "")
                {
                    rw.Dirty = true;
                }
                else
                {
                    if (isBitFeild)
                    {
                        textCell.Value = rw.BitFeild.GetValue().ToString("X").PadLeft(rw.NumHexCharacters, '0');
                    }
                    else
                    {
                        textCell.Value = rw.Register.GetValue().ToString("X").PadLeft(rw.NumHexCharacters, '0');
                    }
                }
            }
        }

        /// <summary>
        /// Handles a committed register Value cell. Bit field rows and dump rows return early. A
        /// collapsed register gets its bit field rows created so their cells can be brought in line
        /// with the new value.
        /// </summary>
        public void HandleValueChange(DataGridViewCellEventArgs e)
        {
            PecExpandingButtonCell buttonCell = (PecExpandingButtonCell)GridTable.Rows[e.RowIndex].Cells[0];
            DataGridViewTextBoxCell textCell = (DataGridViewTextBoxCell)GridTable.Rows[e.RowIndex].Cells[e.ColumnIndex];
            PecDeviceEditorRow rw = (PecDeviceEditorRow)GridTable.Rows[e.RowIndex];
            bool expanded = false;

            if (rw.Register == null && rw.BitFeild == null)
            {
                // a row read from a file
                return;
            }

            bool isBitFeild = !rw.IsRegisterRow;

            // Bit field edits were already merged into the parent by HandleValueChangeRealTime.
            if (isBitFeild)
            {
                // var was saved realtime dont save here.
                return;
            }

            // expanded records that the child rows were created just now. Rows that were already
            // expanded were updated by the real-time handler.
            if (!buttonCell.IsDummy && !buttonCell.IsExpanded)
            {
                rw.CreateBitFeildRows();
                expanded = true;
            }

            uint val = 0;
            DataGridViewTextBoxCell regCell = null;

            // Uses the same hex parsing and fallbacks as HandleValueChangeRealTime.
            if (uint.TryParse((String)textCell.FormattedValue, System.Globalization.NumberStyles.HexNumber, null, out val))
            {
                rw.Register.SetValue(val);
                rw.Dirty = true;
                textCell.Value = rw.Register.GetValue().ToString("X").PadLeft(rw.NumHexCharacters, '0');

                // must change the actual bit feild values to match the overall register value
                if (expanded)
                {
                    foreach (PecDeviceEditorRow children in rw.BitFeildRowList)
                    {
                        regCell = (DataGridViewTextBoxCell)children.Cells[(int)PecRegisterTableColumnType.Value];
                        uint newBfeildVal = children.BitFeild.GetValue();
                        String hexString = newBfeildVal.ToString("X").PadLeft(children.NumHexCharacters, '0');
                        if ((String)regCell.Value != hexString)
                        {
                            regCell.Value = hexString;
                            children.Dirty = true;
                        }
                    }
                }
            }
            else
            {
                if ((String)textCell.FormattedValue == "")
                {
                    rw.Dirty = true;
                }
                else
                {
                    textCell.Value = rw.Register.GetValue().ToString("X").PadLeft(rw.NumHexCharacters, '0');
                }
            }
        }

        /// <summary>
        /// Toggles a register's bit field rows on the expanding cell. Dummy cells do nothing.
        /// </summary>
        public void HandleExpandCheckChange(DataGridViewCellEventArgs e)
        {
            PecExpandingButtonCell buttonCell = (PecExpandingButtonCell)GridTable.Rows[e.RowIndex].Cells[e.ColumnIndex];

            if (!buttonCell.IsDummy)
            {
                PecDeviceEditorRow rw = (PecDeviceEditorRow)GridTable.Rows[e.RowIndex];
                if (!buttonCell.IsExpanded)
                {
                    // Add expanded rows to table here
                    rw.ExpandTable(GridTable, e.ColumnIndex, e.RowIndex);
                }
                else
                {
                    rw.CollapseTable(GridTable, e.ColumnIndex, e.RowIndex);
                }
            }
        }

        /// <summary>
        /// Writes the value typed in the register's Value cell to the device: the memory-mapped
        /// register, the port's configuration register or the EEPROM DWORD.
        /// </summary>
        public void HandleWriteButtonClicked(DataGridViewCellEventArgs e)
        {
            // A click on the header row has index -1 and is ignored.
            if (e.RowIndex == -1)
            {
                return;
            }
            PecDeviceEditorRow regRow = (PecDeviceEditorRow)GridTable.Rows[e.RowIndex];
            PecGridViewButtonCell buttonCell = (PecGridViewButtonCell)regRow.Cells[e.ColumnIndex];

            // Dummy buttons do nothing.
            if (!buttonCell.DummyButton)
            {
                uint val = 0;
                DataGridViewTextBoxCell textCell = (DataGridViewTextBoxCell)regRow.Cells[(int)PecRegisterTableColumnType.Value];
                // The raw cell Value is parsed, not its formatted text. Text that does not parse
                // writes nothing.
                if (uint.TryParse((String)textCell.Value, System.Globalization.NumberStyles.HexNumber, null, out val))
                {
                    // The model takes the value before the device write, so it keeps the value
                    // even if the write fails.
                    regRow.Register.SetValue(val);
                    // write reg value back to device
                    try
                    {
                        // Integer division, so every absolute address within one port's window
                        // gives the same port index.
                        uint portIndex = regRow.AbsoluteAddress / PdeUtilities.PdeCommons.PORT_WIDTH;
                        switch (regAccessMode)
                        {
                            case PdeDeviceLib.PdeRegisterAccessMode.CONFIGURATION:
                                // Configuration writes go to the port, at the register's
                                // port-relative address, using the register's shared value.
                                deviceProxy.WriteCfgDirect(portIndex, regRow.Register.PortAddress, regRow.Register.SharedRegister);
                                break;
                            case PdeDeviceLib.PdeRegisterAccessMode.EEPROM:
                                deviceProxy.WriteEeprom(regRow.Register);
                                // keep the EEPROM's CRC valid (as PdeEepromWriter does after an image)
                                if (PdeDeviceLib.PdeDeviceUtil.DeviceEepromSupportsCrc(deviceProxy.Key.DeviceFamily) && !deviceProxy.Key.IsI2cDevice)
                                {
                                    deviceProxy.EepromCrcUpdate(true);
                                }
                                break;
                            default:
                                // MEMORY_MAP and any other mode write at the row's absolute
                                // address.
                                deviceProxy.WriteMmapRegister(regRow.AbsoluteAddress, regRow.Register.SharedRegister);
                                break;
                        }
                    }
                    catch (PdeDeviceLib.DeviceProxyException)
                    {
                        // A DeviceProxyException ends the click without touching the Dirty or
                        // Modified flags. Other exceptions are logged first.
                        return;
                    }
                    catch (Exception ex)
                    {
                        PdeUtilities.PdeLogHandler.logger.logError("Write operation failed. " + ex.Message);
                        return;
                    }

                    // A successful write turns Dirty into Modified on the register and on any
                    // dirty field rows, and then repaints the grid.
                    if (regRow.Dirty)
                    {
                        regRow.Dirty = false;
                        regRow.Modified = true;

                        if (regRow.BitFeildRowList != null)
                        {
                            foreach (PecDeviceEditorRow bitRow in regRow.BitFeildRowList)
                            {
                                if (bitRow.Dirty)
                                {
                                    bitRow.Dirty = false;
                                    bitRow.Modified = true;
                                }
                            }
                        }
                        GridTable.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the register from the device again and shows its value and its bit fields' values.
        /// </summary>
        public void HandleReadButtonClicked(DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1)
            {
                return;
            }
            PecDeviceEditorRow regRow = (PecDeviceEditorRow)GridTable.Rows[e.RowIndex];
            PecGridViewButtonCell buttonCell = (PecGridViewButtonCell)regRow.Cells[e.ColumnIndex];

            if (!buttonCell.DummyButton)
            {
                DataGridViewTextBoxCell textCell = (DataGridViewTextBoxCell)regRow.Cells[(int)PecRegisterTableColumnType.Value];
                try
                {
                    // Gives the same port index as the write handler; it picks the port's entry in
                    // PortInforMap.
                    uint portIndex = regRow.AbsoluteAddress / PdeUtilities.PdeCommons.PORT_WIDTH;
                    switch (regAccessMode)
                    {
                        case PdeDeviceLib.PdeRegisterAccessMode.CONFIGURATION:
                            // The configuration read uses the port's device handle, the register's
                            // port-relative address and the port index.
                            uint CfgVal = deviceProxy.ReadPortCfgRegisterDirect(deviceProxy.PortInforMap[(int)portIndex].PortDeviceHandle, regRow.Register.PortAddress, portIndex);
                            regRow.Register.SetValue(CfgVal);
                            break;
                        case PdeDeviceLib.PdeRegisterAccessMode.MEMORY_MAP:
                            regRow.Register.SetValue(deviceProxy.ReadMmapRegisterDirect(regRow.AbsoluteAddress));
                            break;
                        case PdeDeviceLib.PdeRegisterAccessMode.EEPROM:
                            // No SetValue is called in this mode. The cell below is filled from
                            // the register's SharedRegister, and a null result counts as failure.
                            if (deviceProxy.ReadEeprom((int)regRow.Register.Index) == null)
                            {
                                throw new Exception("EEPROM read failed.");
                            }
                            break;
                        default:
                            // Failures, including an unsupported mode, are logged and leave the
                            // cells and flags unchanged.
                            throw new Exception("Register access mode not supported.");
                    }
                }
                catch (PdeDeviceLib.DeviceProxyException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    PdeUtilities.PdeLogHandler.logger.logError("Read operation failed. " + ex.Message);
                    return;
                }

                // The register cell shows SharedRegister and each field cell shows
                // BitFeild.GetValue(), both padded to the row's width.
                textCell.Value = regRow.Register.SharedRegister.ToString("X").PadLeft(regRow.NumHexCharacters, '0');
                if (regRow.BitFeildRowList != null)
                {
                    foreach (PecDeviceEditorRow bitRow in regRow.BitFeildRowList)
                    {
                        DataGridViewTextBoxCell childTextCell = (DataGridViewTextBoxCell)bitRow.Cells[(int)PecRegisterTableColumnType.Value];
                        childTextCell.Value = bitRow.BitFeild.GetValue().ToString("X").PadLeft(bitRow.NumHexCharacters, '0');
                        // The value now matches the device, so neither Dirty nor Modified is kept.
                        bitRow.Dirty = false;
                        bitRow.Modified = false;
                    }
                }
                // set modified etc for the read to be traced.
                regRow.Dirty = false;
                regRow.Modified = false;
                GridTable.Invalidate();
            }
        }
        #endregion TableEvents

        #region Utilities

        /// <summary>
        /// Finds the next row whose cell in the given column equals the address as 8 hex digits,
        /// for example 0x40 becomes "00000040". A new key checks row 0 and then scans forward. A
        /// repeated key resumes after the last hit and throws END_OF_FIND when nothing follows.
        /// </summary>
        public override void selectRegisterInGrid(uint address, uint column)
        {
            bool found = false;
            int selectedRow = -1;
            bool wrappedAround = false;

            if (GridTable.Rows.Count > 0)
            {
                PecDeviceEditorRow searchRow = (PecDeviceEditorRow)GridTable.Rows[0];
                // A repeated search starts after the last hit if that row is still in the grid,
                // otherwise after the last selected row, otherwise after row 0.
                if (previousSearchKey == address.ToString("X8"))
                {
                    DataGridViewSelectedRowCollection rows = GridTable.SelectedRows;

                    // A row whose DataGridView is null has been removed from the grid, for example
                    // by a collapse or a refresh.
                    if (previousSearchRow != null && previousSearchRow.DataGridView != null)
                    {
                        searchRow = previousSearchRow;
                    }
                    else if (rows.Count > 0)
                    {
                        searchRow = (PecDeviceEditorRow)rows[rows.Count - 1];
                    }
                    wrappedAround = true;
                }
                else
                {
                    GridTable.ClearSelection();
                    // Row 0 is compared without the register-row test that the scan below applies.
                    if ((String)searchRow.Cells[(int)column].Value == address.ToString("X8"))
                    {
                        selectedRow = searchRow.Index;
                        found = true;
                    }
                    wrappedAround = false;
                }
                // Stored before the scan so that the next call with the same address continues the
                // search.
                previousSearchKey = address.ToString("X8");
                if (!found)
                {
                    DataGridViewRowCollection rows = GridTable.Rows;
                    // Only register rows after searchRow count.
                    for (int i = 0; ((!found) && (i < rows.Count)); i++)
                    {
                        PecDeviceEditorRow row = (PecDeviceEditorRow)rows[i];
                        if ((row.Index > searchRow.Index) && (row.IsRegisterRow) && ((String)row.Cells[(int)column].Value == address.ToString("X8")))
                        {
                            selectedRow = row.Index;
                            found = true;
                        }
                    }
                }
                if (found)
                {
                    GridTable.ClearSelection();
                    // SelectRow returns the row that the next repeated search resumes after.
                    previousSearchRow = registerDetailsTable.SelectRow(selectedRow);
                }
                else
                {
                    if (wrappedAround)
                    {
                        // Clearing the key makes the next search for the same value start again
                        // from the top.
                        previousSearchKey = "";
                        throw new PecFindException("Reached end of find.", PecFindException.ErrorCode.END_OF_FIND);
                    }
                    else
                    {
                        throw new PecFindException("Cannot find the address you are searching for.", PecFindException.ErrorCode.ADDRESS_NOT_FOUND);
                    }
                }
            }
            else
            {
                throw new PecFindException("Cannot find the address you are searching for.", PecFindException.ErrorCode.ADDRESS_NOT_FOUND);
            }
        }

        /// <summary>
        /// Finds the next row whose description contains the text, ignoring case and surrounding
        /// spaces. Bit field names of registers are searched too, and a register is expanded when
        /// one of its fields matches. It keeps the same resume and END_OF_FIND rules as the address
        /// search.
        /// </summary>
        public override void selectRegisterInGrid(String description)
        {
            bool found = false;
            int selectedRow = -1;
            bool wrappedAround = false;

            // Upper-cased to match DescriptionOf and the upper-cased field names.
            description = description.ToUpper();
            if (GridTable.Rows.Count > 0)
            {
                PecDeviceEditorRow searchRow = (PecDeviceEditorRow)GridTable.Rows[0];
                if (previousSearchKey == description)
                {
                    DataGridViewSelectedRowCollection rows = GridTable.SelectedRows;

                    if (previousSearchRow != null && previousSearchRow.DataGridView != null)
                    {
                        searchRow = previousSearchRow;
                    }
                    else if (rows.Count > 0)
                    {
                        searchRow = (PecDeviceEditorRow)rows[rows.Count - 1];
                    }
                    wrappedAround = true;
                }
                else
                {
                    GridTable.ClearSelection();
                    if (DescriptionOf(searchRow).Contains(description))
                    {
                        selectedRow = searchRow.Index;
                        found = true;
                    }
                    wrappedAround = false;
                }
                previousSearchKey = description;
                if (!found)
                {
                    // check inside current row's bit feilds if there are any
                    if (searchRow.IsRegisterRow)
                    {
                        // From a register row, its own bit field names are tried first, and only a
                        // match lying after it counts.
                        if (searchRow.BitFeildRowList != null && searchRow.Register != null)
                        {
                            selectedRow = searchBitFieldForRegister(searchRow, description);
                            if (selectedRow != -1 && selectedRow > searchRow.Index)
                            {
                                found = true;
                            }
                        }
                    }
                    else
                    {
                        // From a bit field row, only its later siblings under the same parent are
                        // tried.
                        PecDeviceEditorRow parent = searchRow.ParentRegisterRow;
                        foreach (PecDeviceEditorRow childRow in parent.BitFeildRowList)
                        {
                            if (childRow.Index > searchRow.Index)
                            {
                                if (DescriptionOf(childRow).Contains(description))
                                {
                                    found = true;
                                    selectedRow = childRow.Index;
                                    break;
                                }
                            }
                        }
                    }
                    // or the rest of the rows
                    DataGridViewRowCollection rows = GridTable.Rows;
                    // Scans every row after searchRow. A register whose description does not match
                    // but has more than one bit field is searched by field name.
                    for (int i = 0; ((!found) && (i < rows.Count)); i++)
                    {
                        PecDeviceEditorRow row = (PecDeviceEditorRow)rows[i];
                        if (row.Index > searchRow.Index)
                        {
                            if (DescriptionOf(row).Contains(description))
                            {
                                selectedRow = row.Index;
                                found = true;
                            }
                            else if (row.IsRegisterRow && row.Register != null && row.Register.BitFeildList.Count > 1)
                            {
                                selectedRow = searchBitFieldForRegister(row, description);
                                if (selectedRow != -1)
                                {
                                    found = true;
                                }
                            }
                        }
                    }
                }
                if (found)
                {
                    GridTable.ClearSelection();
                    // The selected row is remembered for the next repeated search.
                    previousSearchRow = registerDetailsTable.SelectRow(selectedRow);
                }
                else
                {
                    if (wrappedAround)
                    {
                        previousSearchKey = "";
                        throw new PecFindException("Reached end of find.", PecFindException.ErrorCode.END_OF_FIND);
                    }
                    else
                    {
                        throw new PecFindException("Cannot find the string you are searching for.");
                    }
                }
            }
            else
            {
                throw new PecFindException("Cannot find the string you are searching for.");
            }
        }

        private static String DescriptionOf(PecDeviceEditorRow row)
        {
            // An empty cell gives "", which only contains an empty search text.
            object data = row.Cells[(int)PecRegisterTableColumnType.Description].Value;
            return (data != null) ? data.ToString().Trim().ToUpper() : "";
        }

        /// <summary>
        /// Expands the register's row if one of its bit fields holds the text; the index of
        /// that bit field's row, -1 if none does.
        /// </summary>
        private int searchBitFieldForRegister(PecDeviceEditorRow row, String description)
        {
            PdeDeviceLib.PdeDevRegister reg = row.Register;

            int bitFieldMatch = -1;
            bool foundBF = false;
            int row_index = -1;

            // Only the first field whose name contains the text is used, and its Id is kept.
            foreach (PdeDeviceLib.PdeDevBitFeild bf in reg.BitFeildList)
            {
                String name = bf.Name.Trim().ToUpper();
                if (name.Contains(description))
                {
                    foundBF = true;
                    bitFieldMatch = bf.Id;
                    break;
                }
            }
            // must expand to get at bitfields
            if (foundBF && reg.BitFeildList.Count > 1)
            {
                row.ExpandTable(GridTable, 0, row.Index);
                // The matching child row is found by its BitFeild Id.
                foreach (PecDeviceEditorRow bfChild in row.BitFeildRowList)
                {
                    if (bitFieldMatch == bfChild.BitFeild.Id)
                    {
                        row_index = bfChild.Index;
                    }
                }
            }
            return row_index;
        }

        /// <summary>
        /// The lines of the text dump of the table: the device's key, a line of column names
        /// and one line per row (tab separated, "-" for an empty cell), without the expand,
        /// Wr and Rd columns and the hidden ones.
        /// </summary>
        public override List<object> DumpData()
        {
            List<object> ret = new List<object>();
            // Eleven key lines and the access-mode line come first, then three header lines. Data
            // rows therefore start at the 16th line.
            ret.Add("DeviceId-" + deviceProxy.Key.PciDeviceId.ToString("X"));
            ret.Add("RevisionId-" + deviceProxy.Key.PciRevision.ToString("X"));
            ret.Add("VendorId-" + deviceProxy.Key.ChipVendorId.ToString("X"));
            ret.Add("DeviceType-" + deviceProxy.Key.PdeDevType.ToString());
            ret.Add("DeviceNumber-" + deviceProxy.Key.PciDeviceNumber.ToString("X"));
            ret.Add("Bus-" + deviceProxy.Key.PciBus.ToString());
            ret.Add("Function-" + deviceProxy.Key.PciFunction.ToString());
            ret.Add("Slot-" + deviceProxy.Key.PciSlot.ToString());
            ret.Add("DeviceLocation-" + deviceProxy.Key.DeviceLoacation.ToString());
            ret.Add("Direction-" + deviceProxy.Key.Direction.ToString());
            ret.Add("IsI2cDevice-" + deviceProxy.Key.IsI2cDevice.ToString());

            ret.Add("Register Access Mode-" + regAccessMode.ToString());

            DataGridViewColumnCollection columns = GridTable.Columns;
            String line = "";
            for (int i = 0; i < columns.Count; i++)
            {
                if (IsDumpedColumn(i))
                {
                    // Each column name is followed by a tab, so header and data lines end with a
                    // tab.
                    line += columns[i].Name + "\t";
                }
            }
            ret.Add("--------------------------------------------------------------------------------------------");
            ret.Add(line);
            ret.Add("--------------------------------------------------------------------------------------------");

            for (int i = 0; i < GridTable.Rows.Count; i++)
            {
                line = "";
                for (int j = 0; j < columns.Count; j++)
                {
                    if (IsDumpedColumn(j))
                    {
                        object value = GridTable[j, i].Value;
                        String s = (value != null) ? value.ToString() : "";
                        // A null or whitespace cell becomes "-", so every dumped column keeps one
                        // token per line.
                        if ((s.Trim()).Equals(""))
                        {
                            line += "-\t";
                        }
                        else
                        {
                            line += s + "\t";
                        }
                    }
                }
                ret.Add(line);
            }

            return ret;
        }

        private bool IsDumpedColumn(int column)
        {
            // A column is dumped only if it is visible and is not the expand, Wr or Rd column.
            return GridTable.Columns[column].Visible
                && column != (int)PecRegisterTableColumnType.ExpandingCheck
                && column != (int)PecRegisterTableColumnType.WriteButton
                && column != (int)PecRegisterTableColumnType.ReadButton;
        }

        #endregion Utilities

        /// <summary>
        /// One row per register the walker visits (power management, shadow and hidden
        /// registers left out), with the value read from the device.
        /// </summary>
        protected void CreateTableGrid(bool enableDoc)
        {
            // The progress form and status box are shared through PecFormManager.Mgr.
            PecProgressForm pbar = PecFormManager.Mgr.ProgressBar;
            int index = 0;
            int errorCount = 0;

            PecFormManager.Mgr.StatusMessageBox.Title = "PDE Processing.";
            pbar.State = "Processing";

            try
            {
                String message = "Reading registers.";
                regWalker_StatusChanged(message);
                // The walker refreshes its registers before the MoveNext loop.
                regWalker.RefreshRegisters();

                while (regWalker.MoveNext())
                {
                    PdeDeviceLib.PdeDevRegister cmp = regWalker.Current;
                    if (cmp != null)
                    {
                        // index only advances when a row is added, so these checks count shown
                        // rows. Progress is reported every 256 rows and a dot is added every 4096,
                        // both at the first row.
                        if ((index % 256) == 0)
                        {
                            regWalker_PercentChanged(regWalker.PercentDone);
                        }

                        if (index % 4096 == 0)
                        {
                            message += ".";
                            regWalker_StatusChanged(message);
                        }

                        // Hidden registers are always dropped. Power management and shadow
                        // registers stay only when their disable flag is false.
                        if (((!cmp.PowerManagementRegister) || (!this.disablePmRegisters)) && (!cmp.Hidden) && ((!cmp.ShadowRegister) || (!this.disableShadowRegisters)))
                        {
                            // The row keeps the register, its running index and the documentation
                            // setting.
                            PecDeviceEditorRow row = new PecDeviceEditorRow(cmp, index++, enableDoc);
                            if (regAccessMode == PdeDeviceLib.PdeRegisterAccessMode.EEPROM)
                            {
                                // the EEPROM walker reads the EEPROM into the registers
                                row.CreateRegisterRow(cmp.AbsoluteAddress, cmp.PortName, cmp.GetValue(), (int)cmp.EepromAddress);
                            }
                            else
                            {
                                // the register of a port's address may be the model's one of port 0:
                                // the EEPROM address is that of the address walked
                                row.CreateRegisterRow(regWalker.CurrentAddress, regWalker.CurrentPort.Name, regWalker.CurrentValue,
                                    (deviceProxy.AddressMap != null) ? deviceProxy.AddressMap.GetEepromAddress((int)regWalker.CurrentAddress) : -1);
                            }

                            GridTable.Rows.Add(row);

                            // Illegal registers are still shown, but they are counted for the
                            // warning.
                            if (cmp.DevType == PdeDeviceLib.PdeDevObjectType.IllegalRegister)
                            {
                                errorCount++;
                            }
                        }
                    }
                }

                if ((errorCount > 0) && this.showIllegalMessage)
                {
                    String errorMessage = string.Format("One or more registers were found to be illegal.  Please insure illegal registers\r\nare removed.");
                    System.Windows.Forms.MessageBox.Show(errorMessage, "Illegal Register Detected.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Cleared so that later refreshes of this form do not show the warning again.
                    this.showIllegalMessage = false;
                }
            }
            catch (PdeDeviceLib.DeviceProxyException devEx)
            {
                // this is handled higher up
                throw devEx;
            }
            catch (Exception ex)
            {
                // Any other failure is rethrown as a plain Exception carrying only the original
                // message.
                throw new Exception("Operation failed due to an unexpected error- " + ex.Message);
            }
            finally
            {
                // Runs on success and on failure, so the progress and status messaging are always
                // switched off here.
                this.EnableProgressMessaging(false);
                this.EnableStatusMessaging(false);
                pbar.State = "Ready";
            }
        }

        /// <summary>
        /// The rows of a text dump (data as PdeTxtImageReader reads it: rows 13 and on, in
        /// the columns named by offlineTableColumns); display only.
        /// </summary>
        protected void CreateTableGrid(object[,] data)
        {
            int index = 0;
            PecProgressForm pbar = PecFormManager.Mgr.ProgressBar;

            PecFormManager.Mgr.StatusMessageBox.Title = "PDE Processing.";
            pbar.State = "Processing";
            regWalker_StatusChanged("Loading data for Device, operation requires a few seconds!");

            try
            {
                // Rows whose first cell is null or blank are skipped.
                for (int i = 13; i < data.GetLength(0); i++)
                {
                    if (data[i, 0] != null && !((data[i, 0].ToString()).Trim()).Equals(""))
                    {
                        PecDeviceEditorRow row = new PecDeviceEditorRow(index++);
                        for (int j = 0; j < data.GetLength(1); j++)
                        {
                            // Each name in offlineTableColumns must match a
                            // PecRegisterTableColumnType name exactly, since Enum.Parse is
                            // case-sensitive here. The array needs an entry for every data column,
                            // and a bad name or a short array is wrapped in the exception below.
                            PecRegisterTableColumnType c = (PecRegisterTableColumnType)Enum.Parse(typeof(PecRegisterTableColumnType), offlineTableColumns[j]);
                            // Each value is cast to string, so non-string cells also end in the
                            // wrapped exception.
                            row.Cells[(int)c].Value = (string)data[i, j];
                        }

                        GridTable.Rows.Add(row);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Operation failed due to an unexpected error- " + ex.Message);
            }
            finally
            {
                this.EnableProgressMessaging(false);
                this.EnableStatusMessaging(false);
                pbar.State = "Ready";
            }
        }

        /// <summary>
        /// Rebuilds the grid from the device. It does nothing for a form without a device proxy.
        /// </summary>
        public override void RefreshForm()
        {
            if (deviceProxy != null)
            {
                // The walk restarts from its beginning, and the remembered search row is dropped
                // because its row is about to be removed.
                regWalker.ResetWalk();
                previousSearchRow = null;
                GridTable.Rows.Clear();
                this.Invalidate();
                CreateTableGrid(isDocEnabled);
            }
        }

        public override string Status
        {
            get
            {
                string ret = base.Status;
                // With no device key only the base status is shown. Otherwise the device mode and
                // the key's ids follow in hex.
                if (deviceKey != null)
                {
                    ret = ret + devMode.ToString()
                              + ": Device Id: " + deviceKey.PciDeviceId.ToString("X")
                              + ", Vendor Id: " + deviceKey.PciVendorId.ToString("X")
                              + ", Bus: " + deviceKey.PciBus.ToString("X")
                              + ", Function: " + deviceKey.PciFunction.ToString("X")
                              + ", Slot: " + deviceKey.PciSlot.ToString("X");
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns the registers of the device that are shown in the table, skipping hidden registers
        /// and, when disabled, power management and shadow registers.
        /// </summary>
        public List<PdeDeviceLib.PdeDevRegister> SaveRegisterList()
        {
            List<PdeDeviceLib.PdeDevRegister> registers = new List<PdeDeviceLib.PdeDevRegister>();

            // Restarts the walk. Unlike CreateTableGrid, it does not call RefreshRegisters, and it
            // leaves the walker at its end.
            regWalker.ResetWalk();

            while (regWalker.MoveNext())
            {
                PdeDeviceLib.PdeDevRegister cmp = regWalker.Current;
                if (cmp != null)
                {
                    // The same filter as in CreateTableGrid, so the list matches the registers the
                    // table shows from a walk.
                    if (((!cmp.PowerManagementRegister) || (!this.disablePmRegisters)) && (!cmp.Hidden) && ((!cmp.ShadowRegister) || (!this.disableShadowRegisters)))
                    {
                        registers.Add(cmp);
                    }
                }
            }

            return registers;
        }
    }
}
