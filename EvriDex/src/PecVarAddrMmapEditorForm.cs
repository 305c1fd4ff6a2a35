using System;
using System.Windows.Forms;
using PdeUtilities;

namespace EvriDex
{
    public partial class PecVarAddrMmapEditorForm : PecUserFormControl
    {
        /// <summary>
        /// This is the live-device form. It loads the device and walks its registers to fill the
        /// grid.
        /// </summary>
        public PecVarAddrMmapEditorForm(PdeDeviceLib.PdeDeviceKey Key, PdeDeviceLib.PdeDeviceAccessMode devMode, PdeDeviceLib.PdeRegisterAccessMode regMode, bool continueWalkOnTimeout)
        {
            //  Required for WinForms Designer support
            //
            InitializeComponent();
            InitializeForm(Key, devMode, regMode, continueWalkOnTimeout);
           
        }

        /// <summary>
        /// This is the offline form, built from tabular data. offlineTableColumns must be set
        /// before InitializeForm, because each data column is mapped to a grid column through it.
        /// </summary>
        public PecVarAddrMmapEditorForm(PdeDeviceLib.PdeDeviceKey Key, PdeDeviceLib.PdeDeviceAccessMode devMode, PdeDeviceLib.PdeRegisterAccessMode regMode, object[,] data, String[] cols)
        {
            //  Required for WinForms Designer support
            //
            InitializeComponent();
            this.offlineTableColumns = cols;
            InitializeForm(Key, devMode, regMode, data);
        }

        /// <summary>
        /// Without a walker the getter returns -1 and the setter is ignored. With a walker, a new
        /// mask rebuilds the whole grid.
        /// </summary>
        public override int PortMask
        {
            get
            {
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
                    RefreshForm();
                }
            }
        }

        public PdeDeviceLib.PdeDeviceKey ControlDeviceKey
        {
            get
            {
                return deviceKey;
            }
        }

        /// <summary>
        /// The table of the form can be saved as a text dump.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<PdeDeviceLib.PdeDeviceAccessType> AccessTypeList
        {
            get
            {
                return new PdeDeviceLib.PdeDeviceAccessType[] { PdeDeviceLib.PdeDeviceAccessType.TXT };
            }
        }

        #region TableColumnHandling

        /// <summary>
        /// Hides the columns of the register table that are selected by the mask.
        /// </summary>
        /// <param name="mask"></param>
        public void HideColumns(PecVarAddrRegisterHideMask mask)
        {
            varAddrRegisterTable.DefaultColumnsMask = mask;
            varAddrRegisterTable.HideColumns(mask);
        }
        #endregion TableColumnHandling

        #region TableInitialization
        /// <summary>
        /// This is the offline path. No device is loaded and no register walker is created here.
        /// </summary>
        public void InitializeForm(PdeDeviceLib.PdeDeviceKey Key, PdeDeviceLib.PdeDeviceAccessMode devMode, PdeDeviceLib.PdeRegisterAccessMode regMode, object[,] data)
        {
            this.EnableStatusMessaging(true);
            this.EnableProgressMessaging(true);

            this.regAccessMode = regMode;
            this.devMode = devMode;
            this.deviceKey = Key;

            GridTable = varAddrRegisterTable.RegisterTable;
            CreateTableGrid(data, isDocEnabled);
            varAddrRegisterTable.SetParentInfo(this, PecVarAddrRegTable.FormType.EditorForm);
        }

        public void InitializeForm(PdeDeviceLib.PdeDeviceKey Key, PdeDeviceLib.PdeDeviceAccessMode devMode, PdeDeviceLib.PdeRegisterAccessMode regMode, bool continueWalkOnTimeout)
        {
            this.EnableStatusMessaging(true);
            this.EnableProgressMessaging(true);

            try
            {
                // SetDevice must run before GetRegisterWalker, because the Mira branch reads
                // this.deviceProxy.
                SetDevice(PdeManager.PdeMgrFactory.GetFactory().DeviceManager.LoadDeviceObject(Key, devMode));
                regWalker = GetRegisterWalker(regMode, Key.DeviceFamily);
                // Both handlers are attached before the first walk, so progress and status from
                // CreateTableGrid reach the form.
                regWalker.ContinueWalkOnTimeOut = continueWalkOnTimeout;
                regWalker.PercentChanged += new PdeDeviceLib.PdeDevRegiseterWalker.ProcessingPercentChanged(regWalker_PercentChanged);
                regWalker.StatusChanged += new PdeDeviceLib.PdeDevRegiseterWalker.ProcessingStatusChanged(regWalker_StatusChanged);
                regWalker_StatusChanged("Loading device information");
                regWalker.Device = deviceProxy;

                this.deviceKey = Key;

                this.regAccessMode = regMode;
                this.devMode = devMode;

                // A DMA proxy is attached only for DMA devices on a non-zero PCI function. A null
                // result from GetDmaDevice leaves the walker without one.
                if (deviceProxy.Device.IsDmaDevice && deviceProxy.Key.PciFunction > 0)
                {
                    regWalker.DMAProxy = PdeManager.PdeMgrFactory.GetFactory().DeviceManager.GetDmaDevice(deviceKey);
                    if (null != regWalker.DMAProxy)
                    {
                        regWalker.DMAProxy.Device = deviceProxy.Device;
                    }
                }

                // Power-management and shadow registers are always filtered out on a live form.
                // CreateTableGrid and SaveRegisterList both apply these flags.
                disablePmRegisters = true;
                disableShadowRegisters = true;

                GridTable = varAddrRegisterTable.RegisterTable;

                isDocEnabled = DocRetriever.IsDocEnabled();
                // deviceFamily must be set before CreateTableGrid, which picks the row setup by
                // family.
                deviceFamily = deviceProxy.Key.DeviceFamily;
                CreateTableGrid(isDocEnabled);
                varAddrRegisterTable.SetParentInfo(this, PecVarAddrRegTable.FormType.EditorForm);
            }
            catch (Exception ex)
            {
                this.EnableStatusMessaging(false);
                throw ex;
            }
        }

        /// <summary>
        /// The walker class is chosen from access mode and family. For memory-mapped access, Draco,
        /// Cygnus and Draco2 share one walker, and Mira needs deviceProxy already set. For
        /// configuration access, the generic PCI families and InvalidDeviceFamily get one walker
        /// and every other family gets the other. Any other access mode throws.
        /// </summary>
        public PdeDeviceLib.PdeDevRegiseterWalker GetRegisterWalker(PdeDeviceLib.PdeRegisterAccessMode devOperation, PdeDeviceLib.PdeDeviceFamily family)
        {
            PdeDeviceLib.PdeDevRegiseterWalker walker = null;

            switch (devOperation)
            {
                case (PdeDeviceLib.PdeRegisterAccessMode.MEMORY_MAP):
                    switch (family)
                    {
                        case (PdeDeviceLib.PdeDeviceFamily.DracoDeviceFamily):
                        case (PdeDeviceLib.PdeDeviceFamily.CygnusDeviceFamily):
                        case (PdeDeviceLib.PdeDeviceFamily.Draco2DeviceFamily):
                            walker = new PdeDeviceLib.PdeCygMMappedRegisterWalker();
                            break;
                        case (PdeDeviceLib.PdeDeviceFamily.MiraDeviceFamily):
                            walker = new PdeDeviceLib.PdeMiraMMappedRegisterWalker(this.deviceProxy.Key.IsI2cDevice);
                            ((PdeDeviceLib.PdeMiraMMappedRegisterWalker)walker).MiraSpecialDevice = this.deviceProxy.SpecialDevice;
                            break;
                        default:
                            walker = new PdeDeviceLib.PdeMMappedRegisterWalker();
                            break;
                    }
                    break;
                case (PdeDeviceLib.PdeRegisterAccessMode.CONFIGURATION):
                    switch (family)
                    {
                        case (PdeDeviceLib.PdeDeviceFamily.PciType0DeviceFamily):
                        case (PdeDeviceLib.PdeDeviceFamily.PciType1DeviceFamily):
                        case (PdeDeviceLib.PdeDeviceFamily.GenericDeviceFamily):
                        case (PdeDeviceLib.PdeDeviceFamily.InvalidDeviceFamily):
                            walker = new PdeDeviceLib.PdeNonBritetorPciConfigRegisterWalker();
                            break;
                        case (PdeDeviceLib.PdeDeviceFamily.VegaDeviceFamily):
                        default:
                            walker = new PdeDeviceLib.PdePciConfigRegisterWalker();
                            break;
                    }

                    break;
                case (PdeDeviceLib.PdeRegisterAccessMode.EEPROM):
                    walker = new PdeDeviceLib.PdeEepromRegisterWalker();
                    break;
                default:
                    throw new Exception("Device register walker for operation not supported.");
            }

            return walker;
        }

        public void InitializeTableInForm(PdeManager.DeviceOperations operation)
        {
            SetSortGlyphDirection(operation);
        }

        /// <summary>
        /// This sets only the header glyph: column 1 for configuration and memory-mapped views,
        /// column 2 for the EEPROM editor. Rows are not sorted here, and any other operation
        /// throws.
        /// </summary>
        private void SetSortGlyphDirection(PdeManager.DeviceOperations operation)
        {
            switch (operation)
            {
                case (PdeManager.DeviceOperations.RegistersPciConfiguration):
                case (PdeManager.DeviceOperations.RegistersMemoryMapped):
                    InitializeTable(1);
                    break;
                case (PdeManager.DeviceOperations.EepromEditor):
                    InitializeTable(2);
                    break;
                default:
                    throw new PdeManager.PdeExceptionUnsupportedDeviceOperation(operation);
            }
        }

        private void InitializeTable(int column)
        {
            GridTable.Columns[column].HeaderCell.SortGlyphDirection = SortOrder.Ascending;
        }
        #endregion TableInitialization

        #region TableEvents

        /// <summary>
        /// This is called while a cell is edited. Bit-field edits always apply. Register edits
        /// apply only when the register row is expanded; otherwise HandleValueChange deals with
        /// them.
        /// </summary>
        public void HandleValueChangeRealTime(DataGridViewCellEventArgs e)
        {
            PecExpandingButtonCell buttonCell = (PecExpandingButtonCell)GridTable.Rows[e.RowIndex].Cells[0];
            DataGridViewTextBoxCell textCell = (DataGridViewTextBoxCell)GridTable.Rows[e.RowIndex].Cells[e.ColumnIndex];

            PecVarAddrMmapEditorRow rw = (PecVarAddrMmapEditorRow)GridTable.Rows[e.RowIndex];
            bool isBitFeild = !rw.IsRegisterRow;

            if (!isBitFeild && !buttonCell.IsExpanded) return;

            uint val = 0;
            DataGridViewTextBoxCell regCell = null;

            // Cell text is parsed as hex, so "1f" becomes 0x1F and is written back padded to
            // NumHexCharacters, for example "0000001F" for 8.
            if (uint.TryParse((String)textCell.FormattedValue, System.Globalization.NumberStyles.HexNumber, null, out val))
            {
                //look for parent and change its value by doing an OR on the current value of register and the val of Feild

                if (isBitFeild)
                {
                    PecVarAddrMmapEditorRow parent = rw.ParentRegisterRow;
                    // The parent's pending value is read from its WRITE_PENDING cell and the field
                    // is merged into it. The parent cell is then redrawn from the register's
                    // resulting value.
                    regCell = (DataGridViewTextBoxCell)parent.Cells[(int)PecVarAddrRegisterTableColumnType.WRITE_PENDING];
                    uint regVal = parent.Register.SharedRegister;
                    uint.TryParse((String)regCell.FormattedValue, System.Globalization.NumberStyles.HexNumber, null, out regVal);

                    rw.BitFeild.SetValue(val, regVal);
                    rw.Dirty = true;
                    regCell.Value = parent.Register.GetValue().ToString("X").PadLeft(parent.NumHexCharacters, '0');
                    parent.Dirty = true;
                }
                else
                {
                    rw.Register.SetValue(val);
                    rw.Dirty = true;
                    textCell.Value = rw.Register.GetValue().ToString("X").PadLeft(rw.NumHexCharacters, '0');

                    //must change the actual bit feild values to match the overall register value
                    foreach (PecVarAddrMmapEditorRow childRw in rw.BitFeildRowList)
                    {
                        // Child cells are rewritten only when their text differs, so only fields
                        // whose value actually changed are marked dirty.
                        regCell = (DataGridViewTextBoxCell)childRw.Cells[(int)PecVarAddrRegisterTableColumnType.WRITE_PENDING];
                        uint newBfeildVal = childRw.BitFeild.GetValue();
                        String hexString = newBfeildVal.ToString("X").PadLeft(childRw.NumHexCharacters, '0');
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
                // An emptied cell is kept empty and marked dirty. Any other unparsable text is
                // replaced with the current model value.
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

        public void HandleValueChange(DataGridViewCellEventArgs e)
        {

            PecExpandingButtonCell buttonCell = (PecExpandingButtonCell)GridTable.Rows[e.RowIndex].Cells[0];
            DataGridViewTextBoxCell textCell = (DataGridViewTextBoxCell)GridTable.Rows[e.RowIndex].Cells[e.ColumnIndex];
            PecVarAddrMmapEditorRow rw = (PecVarAddrMmapEditorRow)GridTable.Rows[e.RowIndex];
            bool expanded = false;

            bool isBitFeild = !rw.IsRegisterRow;

            // Bit-field rows were already applied in real time.
            if (isBitFeild)
            {
                //var was saved realtime dont save here.
                return;
            }

            // A collapsed register gets its bit-field rows created first so they can be resynced
            // below. Rows that were already expanded were kept in sync by
            // HandleValueChangeRealTime.
            if (!buttonCell.IsDummy && !buttonCell.IsExpanded)
            {
                rw.CreateBitFeildRows();
                expanded = true;
            }

            uint val = 0;
            DataGridViewTextBoxCell regCell = null;

            if (uint.TryParse((String)textCell.FormattedValue, System.Globalization.NumberStyles.HexNumber, null, out val))
            {
                rw.Register.SetValue(val);
                rw.Dirty = true;
                textCell.Value = rw.Register.GetValue().ToString("X").PadLeft(rw.NumHexCharacters, '0');

                //must change the actual bit feild values to match the overall register value
                if (expanded)
                {
                    foreach (PecVarAddrMmapEditorRow children in rw.BitFeildRowList)
                    {
                        regCell = (DataGridViewTextBoxCell)children.Cells[(int)PecVarAddrRegisterTableColumnType.WRITE_PENDING];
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

        public void HandleExpandCheckChange(DataGridViewCellEventArgs e)
        {
            // Dummy cells never expand or collapse.
            PecExpandingButtonCell buttonCell = (PecExpandingButtonCell)GridTable.Rows[e.RowIndex].Cells[e.ColumnIndex];

            if (!buttonCell.IsDummy)
            {
                PecVarAddrMmapEditorRow rw = (PecVarAddrMmapEditorRow)GridTable.Rows[e.RowIndex];
                if (!buttonCell.IsExpanded)
                {                    
                    // Add expanded rows to table here
                    rw.ExpandTable(GridTable, e.ColumnIndex, e.RowIndex);
                }
                else
                {
                    rw.CollapseTable(GridTable, e.ColumnIndex, e.RowIndex);
                    System.Collections.ArrayList feilds = rw.Register.BitFeildList;
                    for (int i = 0; i < feilds.Count; i++)
                    {
                        PdeDeviceLib.PdeDevBitFeild feild = (PdeDeviceLib.PdeDevBitFeild)feilds[i];
                    }
                }
            }
        }

        public void HandleWriteButtonClicked(DataGridViewCellEventArgs e)
        {
            // A click on the header row has index -1 and is ignored.
            if (e.RowIndex == -1)
            {
                return;
            }
            PecVarAddrMmapEditorRow regRow = (PecVarAddrMmapEditorRow)GridTable.Rows[e.RowIndex];
            PecGridViewButtonCell buttonCell = (PecGridViewButtonCell)regRow.Cells[e.ColumnIndex];

            if (!buttonCell.DummyButton)
            {
                uint val = 0;
                DataGridViewTextBoxCell textCell = (DataGridViewTextBoxCell)regRow.Cells[(int)PecVarAddrRegisterTableColumnType.WRITE_PENDING];
                // The value comes from the WRITE_PENDING cell. If the text does not parse as hex,
                // nothing is written.
                if (uint.TryParse((String)textCell.Value, System.Globalization.NumberStyles.HexNumber, null, out val))
                {
                    regRow.Register.SetValue(val);
                    //write reg value back to device
                    try
                    {
                        // The port index is the absolute address divided by PORT_WIDTH.
                        uint portIndex = regRow.AbsoluteAddress / PdeUtilities.PdeCommons.PORT_WIDTH;
                        if (regAccessMode == PdeDeviceLib.PdeRegisterAccessMode.CONFIGURATION)
                        {

                            deviceProxy.WriteCfgDirect(portIndex, regRow.Register.PortAddress, regRow.Register.SharedRegister);
                        }
                        else
                        {
                            // The DMA and NT P2P ports are written through the DMA proxy using
                            // only the low 12 bits of the address, e.g. 0x3004 & 0xFFF = 0x004.
                            if (portIndex == PdeUtilities.PdeCommons.DMA_PORT || portIndex == PdeUtilities.PdeCommons.NT_P2P_PORT)
                            {
                                PdeDeviceLib.PdeDeviceProxy dmaProxy = PdeManager.PdeMgrFactory.GetFactory().DeviceManager.GetDmaDevice(this.deviceKey);
                                dmaProxy.WriteMmapRegister(regRow.AbsoluteAddress & 0xFFF, regRow.Register.SharedRegister);
                            }
                            else
                            {
                                deviceProxy.WriteMmapRegister(regRow.AbsoluteAddress, regRow.Register.SharedRegister);
                            }
                        }
                    }
                    catch (PdeDeviceLib.DeviceProxyException)
                    {
                        // Device proxy errors return without logging, while other errors are
                        // logged. Either way a failed write returns before the flags below change,
                        // so the row stays dirty.
                        return;
                    }
                    catch (Exception ex)
                    {
                        if (ex.GetType().Equals(Type.GetType("PdeDeviceLib.DeviceProxyException")))
                        {
                            return; 
                        }
                        else
                        {
                            PdeUtilities.PdeLogHandler.logger.logError("Write operation failed. " + ex.Message);
                            return;
                        }
                    }

                    // After a successful write, dirty becomes modified for the register and for
                    // each of its dirty bit-field rows. Clean rows are left alone.
                    if (regRow.Dirty)
                    {
                        regRow.Dirty = false;
                        regRow.Modified = true;

                        if(regRow.BitFeildRowList != null)
                        {
                            foreach (PecVarAddrMmapEditorRow bitRow in regRow.BitFeildRowList)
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

        public void HandleReadButtonClicked(DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1)
            {
                return;
            }
            PecVarAddrMmapEditorRow regRow = (PecVarAddrMmapEditorRow)GridTable.Rows[e.RowIndex];
            PecGridViewButtonCell buttonCell = (PecGridViewButtonCell)regRow.Cells[e.ColumnIndex];

            // Dummy buttons do nothing.
            if (!buttonCell.DummyButton)
            {
                bool update = false;

                DataGridViewTextBoxCell textCell = (DataGridViewTextBoxCell)regRow.Cells[(int)PecVarAddrRegisterTableColumnType.WRITE_PENDING];
                try
                {
                    switch (regAccessMode)
                    {
                        case PdeDeviceLib.PdeRegisterAccessMode.CONFIGURATION:
                            uint portIndex = regRow.AbsoluteAddress /  PdeUtilities.PdeCommons.PORT_WIDTH;
                            // The port index selects the PortInforMap entry whose handle is used
                            // for the read.
                            uint CfgVal = deviceProxy.ReadPortCfgRegisterDirect(deviceProxy.PortInforMap[(int)portIndex].PortDeviceHandle, regRow.Register.PortAddress, portIndex);
                            regRow.Register.SetValue(CfgVal);
                            break;
                        case PdeDeviceLib.PdeRegisterAccessMode.MEMORY_MAP:
                            uint val = 0;
                            // This uses the same port routing as the write: DMA and NT P2P ports
                            // are read through the DMA proxy with the low 12 bits of the address.
                            if ((regRow.Register.AbsoluteAddress / PdeUtilities.PdeCommons.PORT_WIDTH) == PdeUtilities.PdeCommons.DMA_PORT || (regRow.Register.AbsoluteAddress / PdeUtilities.PdeCommons.PORT_WIDTH) == PdeUtilities.PdeCommons.NT_P2P_PORT)
                            {
                                PdeDeviceLib.PdeDeviceProxy dmaProxy = PdeManager.PdeMgrFactory.GetFactory().DeviceManager.GetDmaDevice(this.deviceKey);
                                val = dmaProxy.ReadMmapRegisterDirect(regRow.Register.AbsoluteAddress & 0xFFF);
                            }
                            else
                            {
                                val = deviceProxy.ReadMmapRegisterDirect(regRow.AbsoluteAddress);
                            }

                            regRow.Register.SetValue(val);
                            break;
                        default:
                            throw new Exception("Register access mode not supported.");
                    }
                }
                catch (PdeDeviceLib.DeviceProxyException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    Type current = ex.GetType();
                    Type other = Type.GetType("PdeDeviceLib.DeviceProxyException, pde_device_lib");
                    // Only errors other than DeviceProxyException are logged. Every failure
                    // returns with the cells unchanged.
                    if (other.ToString() != current.ToString())
                    {
                        PdeUtilities.PdeLogHandler.logger.logError("Read operation failed. " + ex.Message);
                    }
                    return;
                }
                // A successful read clears both dirty and modified on the register and its field
                // rows, and refreshes every field cell from the new value.
                regRow.Dirty = false;
                regRow.Modified = false;
                update = true;
                //set modified etc for the read to be traced.
                if (regRow.BitFeildRowList != null)
                {
                    foreach (PecVarAddrMmapEditorRow bitRow in regRow.BitFeildRowList)
                    {
                        bitRow.Dirty = false;
                        bitRow.Modified = false;

                        DataGridViewTextBoxCell childTextCell = (DataGridViewTextBoxCell)bitRow.Cells[(int)PecVarAddrRegisterTableColumnType.WRITE_PENDING];
                        childTextCell.Value = bitRow.BitFeild.GetValue().ToString("X").PadLeft(bitRow.NumHexCharacters, '0');
                    }
                }
                // The pending cell is overwritten with the value just read, discarding any
                // unwritten edit.
                textCell.Value = regRow.Register.SharedRegister.ToString("X").PadLeft(regRow.NumHexCharacters, '0');
                if (update)
                {
                    GridTable.Invalidate();
                }
            }
        }
        #endregion TableEvents

        #region Utilities

        /// <summary>
        /// This is the address search. The key is the address as 8-digit uppercase hex, so 0x1A is
        /// matched as "0000001A" against the cell text exactly.
        /// </summary>
        public override void selectRegisterInGrid(uint address, uint column)
        {
            bool found = false;
            int selectedRow = -1;
            bool wrappedAround = false;

            if (GridTable.Rows.Count > 0)
            {
                PecVarAddrMmapEditorRow searchRow = (PecVarAddrMmapEditorRow)GridTable.Rows[0];
                // Repeating the last key continues after the previous hit, or after the last
                // selected row if there is no previous hit. A new key clears the selection and
                // starts at row 0.
                if (previousSearchKey == address.ToString("X8"))
                {
                    DataGridViewSelectedRowCollection rows = GridTable.SelectedRows;

                    if (previousSearchRow != null)
                    {
                        searchRow = previousSearchRow;
                    }
                    else if (rows.Count > 0)
                    {
                        searchRow = (PecVarAddrMmapEditorRow)rows[rows.Count - 1];
                    }
                    wrappedAround = true;
                }
                else
                {
                    GridTable.ClearSelection();
                    // Row 0 is tested directly. The scan below only looks at register rows after
                    // the starting row.
                    if ((String)searchRow.Cells[(int)column].Value == address.ToString("X8"))
                    {
                        selectedRow = searchRow.Index;
                        found = true;
                    }
                    wrappedAround = false;
                }
                previousSearchKey = address.ToString("X8");
                if (!found)
                {
                    DataGridViewRowCollection rows = GridTable.Rows;
                    for (int i = 0; ((!found) && (i < rows.Count)); i++)
                    {
                        PecVarAddrMmapEditorRow row = (PecVarAddrMmapEditorRow)rows[i];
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
                    previousSearchRow = varAddrRegisterTable.SelectRow(selectedRow);
                }
                else
                {
                    // A repeated search with no further match clears the key and throws
                    // END_OF_FIND, so the next search restarts from the top.
                    if (wrappedAround)
                    {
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
        /// This is the description search: a case-insensitive substring match on register and
        /// bit-field names. Repeating a search continues from the last hit, as in the address
        /// search.
        /// </summary>
        public override void selectRegisterInGrid(String description)
        {
            bool found = false;
            int selectedRow = -1;
            bool wrappedAround = false;

            DataGridView gridTable = varAddrRegisterTable.RegisterTable;
            description = description.ToUpper();
            if (gridTable.Rows.Count > 0)
            {
                PecVarAddrMmapEditorRow searchRow = (PecVarAddrMmapEditorRow)gridTable.Rows[0];
                if (previousSearchKey == description)
                {
                    DataGridViewSelectedRowCollection rows = gridTable.SelectedRows;

                    if (previousSearchRow != null)
                    {
                        searchRow = previousSearchRow;
                    }
                    else if (rows.Count > 0)
                    {
                        searchRow = (PecVarAddrMmapEditorRow)rows[rows.Count - 1];
                    }
                    wrappedAround = true;
                }
                else
                {
                    gridTable.ClearSelection();
                    String compName = searchRow.Cells[(int)PecVarAddrRegisterTableColumnType.COMPONENT_NAME].Value.ToString().ToUpper();
                    if (compName.Contains(description))
                    {
                        selectedRow = searchRow.Index;
                        found = true;
                    }
                    wrappedAround = false;
                }
                previousSearchKey = description;
                // Before later rows are scanned, the starting row's fields are searched: a
                // register's own field rows, or the sibling rows after a field row.
                if (!found)
                {
                    //check inside current row's bit feilds if there are any
                    if (searchRow.IsRegisterRow)
                    {
                        if (searchRow.BitFeildRowList != null)
                        {
                            selectedRow = searchBitFieldForRegister(searchRow, description);
                            if (selectedRow != -1)
                            {
                                found = true;
                            }
                        }
                    }
                    else
                    {
                        PecVarAddrMmapEditorRow parent = searchRow.ParentRegisterRow;
                        foreach (PecVarAddrMmapEditorRow childRow in parent.BitFeildRowList)
                        {
                            if (childRow.Index > searchRow.Index)
                            {
                                PdeDeviceLib.PdeDevBitFeild bf = childRow.BitFeild;
                                String name = bf.Name.Trim().ToUpper();
                                if (name.Contains(description))
                                {
                                    found = true;
                                    selectedRow = childRow.Index;
                                    break;
                                }
                            }
                        }
                    }
                    //or the rest of the rows
                    DataGridViewRowCollection rows = gridTable.Rows;
                    for (int i = 0; ((!found) && (i < rows.Count)); i++)
                    {
                        PecVarAddrMmapEditorRow row = (PecVarAddrMmapEditorRow)rows[i];
                        if (row.Index > searchRow.Index)
                        {
                            if (row.IsRegisterRow)
                            {
                                object data = row.Cells[(int)PecVarAddrRegisterTableColumnType.COMPONENT_NAME].Value;
                                if (data != null)
                                {
                                    String name = data.ToString().Trim().ToUpper();
                                    if (name.Contains(description))
                                    {
                                        selectedRow = row.Index;
                                        found = true;
                                    }
                                    else if (row.Register != null && row.Register.BitFeildList.Count > 0)
                                    {
                                        // When a register's name does not match, its fields are
                                        // still searched even if it is collapsed. A field match
                                        // expands that register.
                                        selectedRow = searchBitFieldForRegister(row, description);
                                        if (selectedRow != -1)
                                        {
                                            found = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //search bit feild rows also that are not expanded
                                String name = row.BitFeild.Name.Trim().ToUpper();
                                // Field rows already in the grid are matched by their own name.
                                if (name.Contains(description))
                                {
                                    found = true;
                                    selectedRow = row.Index;
                                }
                            }
                        }
                    }
                }
                if (found)
                {
                    gridTable.ClearSelection();
                    previousSearchRow = varAddrRegisterTable.SelectRow(selectedRow);
                }
                else
                {
                    if (wrappedAround)
                    {
                        previousSearchKey = "";
                        throw new PecFindException("Reached end of find.");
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

        /// <summary>
        /// This returns the grid index of the first field whose name contains description, or -1. A
        /// match expands the row so the field gets a grid row, which is then located by field Id.
        /// </summary>
        private int searchBitFieldForRegister(PecVarAddrMmapEditorRow row, String description)
        {
            PdeDeviceLib.PdeDevRegister reg = row.Register;
            System.Collections.ArrayList bitFieldList = reg.BitFeildList;

            int bitFieldMatch = -1;
            bool foundBF = false;
            int row_index = -1;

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
            //must expand to get at bitfields
            if (foundBF)
            {
                row.ExpandTable(GridTable, 0, row.Index);
                foreach (PecVarAddrMmapEditorRow bfChild in row.BitFeildRowList)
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
        /// This builds a text dump: device identification lines, the register access mode, a
        /// tab-separated header, and one line per grid row. Hidden columns and columns 0, 6 and 7
        /// are left out, and blank cells are written as "-".
        /// </summary>
        public override System.Collections.Generic.List<object> DumpData()
        {
            System.Collections.Generic.List<object> ret = new System.Collections.Generic.List<object>();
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
            int numValidColumns = 0;
            String columnHeaders = "";
            for (int i = 0; i < columns.Count; i++)
            {
                if (columns[i].Visible && i != 0 && i != 6 && i != 7)
                {
                    columnHeaders += columns[i].Name + "\t";
                    numValidColumns++;
                }
            }
            ret.Add("--------------------------------------------------------------------------------------------");
            ret.Add(columnHeaders);
            ret.Add("--------------------------------------------------------------------------------------------");


            for (int i = 0; i < GridTable.Rows.Count; i++)
            {
                columnHeaders = "";
                for (int j = 0; j < columns.Count; j++)
                {
                    if (GridTable.Columns[j].Visible && j != 0 && j != 6 && j != 7)
                    {
                        String s = (String)GridTable[j, i].Value ?? "";
                        if ((s.Trim()).Equals(""))
                        {
                            columnHeaders += "-\t";
                        }
                        else
                        {
                            columnHeaders += s + "\t";
                        }
                    }
                }
                ret.Add(columnHeaders);
            }

            return ret;
        }

        #endregion Utilities


        /// <summary>
        /// This walks the device and adds one grid row per shown register. Status and progress
        /// messaging are switched off on every exit, including success.
        /// </summary>
        protected void CreateTableGrid(bool enableDoc)
        {
           PecProgressForm pbar = PecFormManager.Mgr.ProgressBar;
           int index = 0;
           int errorCount = 0;

           PecFormManager.Mgr.StatusMessageBox.Title = "PDE Processing.";
           pbar.State = "Processing";

            try
            {
                String message = "Reading registers.";
                regWalker_StatusChanged(message);
                regWalker.RefreshRegisters();
                
                while (regWalker.MoveNext())
                {
                    PdeDeviceLib.PdeDevRegister cmp = regWalker.Current;
                    if(cmp != null)
                    {
                         // index counts added rows only. Progress is reported when it is a
                         // multiple of 256, and a dot is added at multiples of 4096; both fire at
                         // 0.
                         if ((index % 256) == 0)
                         {
                             regWalker_PercentChanged(regWalker.PercentDone);
                         }
         
                         if (index % 4096 == 0)
                         {
                             message += ".";
                             regWalker_StatusChanged(message);
                         }

                          // A register is shown unless it is hidden, or unless it is a
                          // power-management or shadow register while that filter is on.
                          if (((!cmp.PowerManagementRegister) || (!this.disablePmRegisters)) && (!cmp.Hidden) && ((!cmp.ShadowRegister) || (!this.disableShadowRegisters)))
                          {
                             PecVarAddrMmapEditorRow row = new PecVarAddrMmapEditorRow(cmp, index++, enableDoc); ;
                             // For Draco, Cygnus and Draco2, non-I2C devices are treated as
                             // PdeCygnusRemDevice. Child rows are disabled when the device is
                             // neither in base mode nor has an active management port, and the
                             // register is flagged DisableOnNonMgmtPort. I2C devices never disable
                             // them.
                             if(this.deviceFamily == PdeDeviceLib.PdeDeviceFamily.DracoDeviceFamily || this.deviceFamily == PdeDeviceLib.PdeDeviceFamily.CygnusDeviceFamily || this.deviceFamily == PdeDeviceLib.PdeDeviceFamily.Draco2DeviceFamily)
                             {
                                  if(this.deviceProxy.Key.IsI2cDevice)
                                  {
                                      row.CreateRegisterRow(regWalker.CurrentAddress, regWalker.CurrentPort.Name, regWalker.CurrentValue, false);
                                  }
                                  else
                                  {
                                      bool disabeChildren = !((PdeDeviceLib.PdeCygnusRemDevice)deviceProxy).BaseMode &&
                                                            !((PdeDeviceLib.PdeCygnusRemDevice)deviceProxy).ActiveMgmtPortEnabled &&
                                                            cmp.DisableOnNonMgmtPort;
                                      row.CreateRegisterRow(regWalker.CurrentAddress, regWalker.CurrentPort.Name, regWalker.CurrentValue, disabeChildren);
                                  }
                              }
                              else
                              {
                                  row.CreateRegisterRow(regWalker.CurrentAddress, regWalker.CurrentPort.Name, regWalker.CurrentValue);
                              }

                              GridTable.Rows.Add(row);
                              
                              // Illegal registers are still shown; they are only counted.
                              if (cmp.DevType == PdeDeviceLib.PdeDevObjectType.IllegalRegister)
                              {
                                  errorCount++;
                              }
                         }
                    }
                }
                
                // The warning appears at most once per form, even across refreshes.
                if ((errorCount > 0) && this.showIllegalMessage)
                {
                    String errorMessage = string.Format("One or more registers were found to be illegal.  Please insure illegal registers\r\nare removed.");
                    System.Windows.Forms.MessageBox.Show(errorMessage, "Illegal Register Detected.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.showIllegalMessage = false;
                }
            }
            catch (PdeDeviceLib.DeviceProxyException devEx)
            {
               //this is handled higher up
               throw devEx;
            }
            catch (Exception ex)
            {
                // Unexpected errors are rethrown as a plain Exception that carries only the
                // message.
                throw new Exception("Operation failed due to an unexpected error- " + ex.Message);
            }
            finally
            {
                this.EnableProgressMessaging(false);
                this.EnableStatusMessaging(false);
                pbar.State = "Ready";
            }
        }

        protected void CreateTableGrid(object[,] data, bool enableDoc)
        {
            int index = 0;
            PecProgressForm pbar = PecFormManager.Mgr.ProgressBar;
            
            PecFormManager.Mgr.StatusMessageBox.Title = "PDE Processing.";
            pbar.State = "Processing";
            regWalker_StatusChanged("Loading data for Device, operation requires a few seconds!");

            try
            {
                // Rows before index 13 of the data are skipped, as are rows whose first cell is
                // null or blank.
                for (int i = 13; i < data.GetLength(0); i++)
                {
                    if (data[i, 0] != null && !((data[i, 0].ToString()).Trim()).Equals(""))
                    {
                        PecVarAddrMmapEditorRow row = new PecVarAddrMmapEditorRow(index++);
                        for (int j = 0; j < data.GetLength(1); j++)
                        {
                           // Each data column is placed according to the enum name in
                           // offlineTableColumns. The name must match a member exactly, and a cell
                           // that is not a string throws.
                           PecVarAddrRegisterTableColumnType c = (PecVarAddrRegisterTableColumnType)Enum.Parse(typeof(PecVarAddrRegisterTableColumnType), offlineTableColumns[j]);
                           row.Cells[(int)c].Value = (string)data[i,j];   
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

        public override void RefreshForm()
        {
            // Nothing is rebuilt without a device proxy. The walker is reset before the grid is
            // cleared and walked again.
            if (deviceProxy != null)
            {
                regWalker.ResetWalk();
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
        public System.Collections.Generic.List<PdeDeviceLib.PdeDevRegister> SaveRegisterList()
        {
            // This uses the same filter as CreateTableGrid, so the list matches the registers
            // shown for the device. The walker is reset first, so this can run after the grid is
            // built.
            System.Collections.Generic.List<PdeDeviceLib.PdeDevRegister> registers = new System.Collections.Generic.List<PdeDeviceLib.PdeDevRegister>();

            regWalker.ResetWalk();

            while (regWalker.MoveNext())
            {
                PdeDeviceLib.PdeDevRegister cmp = regWalker.Current;
                if (cmp != null)
                {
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
