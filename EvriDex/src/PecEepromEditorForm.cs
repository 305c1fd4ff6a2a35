/*
 * Shows a device's registers in a grid where the user can reorder, remove, expand into bit fields,
 * edit hex values, read single registers back from EEPROM and write the ordered list out through
 * the device proxy. InitializeForm binds the device proxy and register walker, and RefreshForm or
 * PortMask then rebuilds the grid through CreateTableGrid, one PecEepromEditorRow per visible
 * register. Grid events are routed by column index to the Handle methods, which write edits into
 * the register objects and set each row's Dirty and Modified flags; GridTable_CellFormatting reads
 * those flags to colour the cells. The writeEeprom flag records unsaved changes for
 * FormClosingAction. The updatingCell flag stops the handlers' own cell writes from re-entering
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Data;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;

using PdeDeviceLib;
using PdeUtilities;
using PdeManager;

namespace EvriDex
{
    public partial class PecEepromEditorForm : PecUserFormControl
    {
        /// <summary>
        /// When true, CreateTableGrid and AddRegisterAt skip registers flagged as power management.
        /// InitializeForm resets it to false, so those registers are shown after every
        /// initialization.
        /// </summary>
        private bool disablePmRegisters = false;
        /// <summary>
        /// Same role as disablePmRegisters, but for shadow registers; it is also reset to false by
        /// InitializeForm.
        /// </summary>
        private bool disableShadowRegisters = false;
        /// <summary>
        /// Row chosen by the last successful find from either selectRegisterInGrid overload; a
        /// repeated search with the same key resumes scanning from the row after it.
        /// </summary>
        private PecEepromEditorRow previousSearchRow = null;

        /// <summary>
        /// Font for clean text
        /// </summary>
        private Font cleanFont;
        /// <summary>
        /// Font for dirty text
        /// </summary>
        private Font dirtyFont;
        
        /// <summary>
        /// Cell color for clean text
        /// </summary>
        private Color cleanColor;
        
        /// <summary>
        /// Cell color for dirty text
        /// </summary>
        private Color dirtyColor;

        /// <summary>
        /// Cell color for modified text
        /// </summary>
        private Color modifiedColor;

        /// <summary>
        /// Flag to say if the cell value is being updated.
        /// Prevents recursion.
        /// </summary>
        private bool updatingCell;

        /// <summary>
        /// Flag for fresh read.
        /// </summary>
        private bool freshRead;

        /// <summary>
        /// Instance of the PDE browser.
        /// </summary>
        private PecBrowserForm browser;

        /// <summary>
        /// Flag which says there are registers which need to be updated
        /// in EEPROM.
        /// </summary>
        private bool writeEeprom;

        /// <summary>
        /// Number of registers in the table.
        /// </summary>
        private int numRegisters;

        /// <summary>
        /// Creates an instance of the Eeprom Editor form.
        /// </summary> 
        public PecEepromEditorForm()
        {
            // InitializeComponent has to run first, because it creates GridTable and its columns,
            // which the event wiring and the header measurements below depend on.
            InitializeComponent();
            InitailizeFromEvents();
            updatingCell = false;
            freshRead = false;
            cleanColor = Color.Black;
            // Both fonts are 7.8 point Courier New and differ only in weight;
            // GridTable_CellFormatting uses the bold dirtyFont for both dirty and modified cells
            // and tells them apart only by colour.
            cleanFont = new Font("Courier New", (float)7.8, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dirtyColor = Color.Red;
            dirtyFont = new Font("Courier New", (float)7.8, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            modifiedColor = Color.DarkBlue;

            // The RemoveButton column header has empty text, so a real "Rem All" button is built
            // here and laid over that header cell to clear the whole table.
            Button tempButton = new Button();
            tempButton.BackColor = Color.Azure;
            tempButton.FlatStyle = FlatStyle.Flat;
            tempButton.FlatAppearance.BorderColor = Color.SteelBlue;
            tempButton.FlatAppearance.MouseOverBackColor = Color.LightSteelBlue;
            tempButton.FlatAppearance.MouseDownBackColor = Color.SteelBlue;
            tempButton.ForeColor = Color.Black;
            tempButton.Font = new Font("Courier New", (float)8, FontStyle.Regular);
            tempButton.Text = "Rem All";
            tempButton.TextAlign = ContentAlignment.MiddleLeft;
            tempButton.Click += new EventHandler(removeAllButton_Click);

            // Row index -1 asks for the column header cells. When both headers are displayed, t2.X
            // minus t1.X is the width of column 1 (70 in the designer), so the button is 66 pixels
            // wide with a 2-pixel margin on each side.
            Rectangle t1 = GridTable.GetCellDisplayRectangle(1, -1, true);
            Rectangle t2 = GridTable.GetCellDisplayRectangle(2, -1, true);
            tempButton.Location = new Point(t1.Location.X + 2, t1.Location.Y + 2);
            tempButton.Size = new Size((t2.X - t1.X) - 4, 22);
            // The button is a child of the grid, so the header rectangles, which are in grid
            // coordinates, can be used directly as its location.
            GridTable.Controls.Add(tempButton);
        }

        /// <summary>
        /// Event handler for the Remove All table button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void removeAllButton_Click(object sender, EventArgs e) 
        {
            // An empty table returns at once, without showing the confirmation prompt.
            if (GridTable.Rows.Count == 0)
                return;
            MessageBoxButtons buttons = MessageBoxButtons.YesNo;
            DialogResult result = System.Windows.Forms.MessageBox.Show("You are about to remove all registers from the table. Do you wish to continue?", "WARNING!", buttons);
            if (result == DialogResult.No)
                return;

            // If the device handle check fails, the table is left unchanged.
            if (!ValidateDeviceHandle())
                return;

            // Always removes row 0 until none remain. An expanded register row is collapsed before
            // it is removed, the same step that every other removal and move path takes first.
            while (GridTable.Rows.Count > 0)
            {
                PecExpandingButtonCell ebuttonCell = (PecExpandingButtonCell)GridTable.Rows[0].Cells[(int)PecEepromEditorTableColumn.ExpandingCheck];
                if (ebuttonCell.IsExpanded)
                {
                    ((PecEepromEditorRow)GridTable.Rows[0]).CollapseTable(GridTable, 0, 0);
                }

                GridTable.Rows.RemoveAt(0);
            }
            // The count is reset and writeEeprom is raised, so closing the form while online asks
            // whether to update EEPROM.
            numRegisters = 0;
            writeEeprom = true;
        }

        /// <summary>
        /// Port mask of the register walker. Setting it refreshes the form.
        /// </summary>
        public override int PortMask
        {
            // Returns -1 while no walker is bound, that is, before InitializeForm has run.
            get
            {
                if (regWalker != null)
                    return regWalker.PortMask;

                return -1;
            }
            set
            {
                // Without a walker the assignment is silently ignored. With one, RefreshForm
                // rebuilds the whole grid from the walker, which drops any reordering, removals
                // and unsaved values shown in the table.
                if (regWalker != null)
                {
                    regWalker.PortMask = value;
                    RefreshForm();
                }
            }
        }

        /// <summary>
        /// Font for clean text
        /// </summary>
        public Font CleanFont
        {
            get { return cleanFont; }
        }

        /// <summary>
        /// Cell color for clean text
        /// </summary>
        public Color CleanColor
        {
            get { return cleanColor; }
        }

        /// <summary>
        /// Font for dirty text
        /// </summary>
        public Font DirtyFont
        {
            get { return dirtyFont; }
        }

        /// <summary>
        /// Cell color for dirty text
        /// </summary>
        public Color DirtyColor
        {
            get { return dirtyColor; }
        }

        /// <summary>
        /// Cell color for modified text
        /// </summary>
        public Color ModifiedColor
        {
            get { return modifiedColor; }
        }

        /// <summary>
        /// PDE browser instance.  Creates a new instance if one doesn't exsist.
        /// </summary>
        public PecBrowserForm BrowserInstance
        {
            // Created lazily. HandleDescription sets browser to null once the window has been
            // disposed, so the next access here builds a new one.
            get
            {
                if (browser == null)
                    browser = new PecBrowserForm();

                return browser;
            }
        }

        /// <summary>
        /// Initializes the Eeprom Editor with a device.
        /// </summary>
        /// <param name="Key">Device key</param>
        /// <param name="devMode">Device access mode</param>
        /// <param name="regMode">Register access mode</param>
        public void InitializeForm(PdeDeviceKey Key, PdeDeviceAccessMode devMode, PdeRegisterAccessMode regMode, PdeDevRegiseterWalker walker)
        {
            // Status and progress messaging are switched on here and switched off in the finally
            // block of CreateTableGrid, so they stay active only until the first table build ends.
            EnableStatusMessaging(true);
            EnableProgressMessaging(true);
            regWalker_StatusChanged("Loading device information");
            // Off-line: the device read from the image file, if the file was opened.
            PdeDeviceProxy offlineProxy = (devMode == PdeDeviceAccessMode.OFFLINE) ? PdeMgrFactory.GetFactory().DeviceManager.GetOfflineDevice(Key) : null;
            // An offline request uses the device already read from the image file when the manager
            // has one; otherwise, including offline with no such device, LoadDeviceObject is
            // called with the same key and mode.
            SetDevice(offlineProxy != null ? offlineProxy : PdeMgrFactory.GetFactory().DeviceManager.LoadDeviceObject(Key, devMode));
            this.regAccessMode = regMode;
            this.devMode = devMode;
            this.regWalker = walker;
            // The walker is pointed at this.deviceProxy, which is read only after SetDevice has
            // run.
            this.regWalker.Device = this.deviceProxy;
            // The walker's progress and status events are forwarded to the same handlers that
            // CreateTableGrid also calls directly while it reads registers.
            this.regWalker.PercentChanged += new PdeDevRegiseterWalker.ProcessingPercentChanged(regWalker_PercentChanged);
            this.regWalker.StatusChanged += new PdeDevRegiseterWalker.ProcessingStatusChanged(regWalker_StatusChanged);
            // Every initialization shows power management and shadow registers again.
            disablePmRegisters = false;
            disableShadowRegisters = false;
        }

        /// <summary>
        /// Refreshes the EEPROM Editor form.
        /// </summary>
        public override void RefreshForm()
        {
            // The walker is reset before the grid is cleared, because CreateTableGrid enumerates
            // it from the start to refill the table.
            this.regWalker.ResetWalk();
            this.GridTable.Rows.Clear();
            CreateTableGrid();
        }

        /// <summary>
        /// Refreshes the EEPROM Editor form.
        /// </summary>
        public void RefreshForm(bool reloadDevice)
        {
            // Reloading only applies to an offline device: the device is read again from the image
            // for the same key and port and registered with the manager again. For an online
            // device this does the same as the parameterless RefreshForm.
            if (reloadDevice == true && this.deviceProxy.AccessMode == PdeDeviceAccessMode.OFFLINE)
            {
                this.deviceProxy.Device = PdeMgrFactory.GetFactory().DeviceManager.LoadOfflineDevice(this.deviceProxy.Key, this.deviceProxy, this.deviceProxy.NTPort);
                PdeMgrFactory.GetFactory().DeviceManager.AddOfflineDevice(this.deviceProxy.Key, this.deviceProxy, false, true);
            }
            this.regWalker.ResetWalk();
            this.GridTable.Rows.Clear();
            CreateTableGrid();
        }

        /// <summary>
        /// Adds event handlers to this form.
        /// </summary>
        private void InitailizeFromEvents() 
        {
            // Called once from the constructor, so each grid event has exactly one handler from
            // this form.
            GridTable.CellValueChanged += new DataGridViewCellEventHandler(GridTable_CellValueChanged);
            GridTable.CellEndEdit += new DataGridViewCellEventHandler(GridTable_CellEndEdit);
            // Commits an edit as soon as the cell becomes dirty, which raises CellValueChanged
            // while the editor is still open; that drives HandleValueChangeRealTime.
            GridTable.CurrentCellDirtyStateChanged += new EventHandler(GridTable_CurrentCellDirtyStateChanged);
            GridTable.ColumnHeaderMouseClick +=new DataGridViewCellMouseEventHandler(GridTable_ColumnHeaderMouseClick);
            GridTable.CellClick += new DataGridViewCellEventHandler(GridTable_CellClick);
            GridTable.CellFormatting += new DataGridViewCellFormattingEventHandler(GridTable_CellFormatting);
            GridTable.CellContentClick += new DataGridViewCellEventHandler(GridTable_CellContentClick);
        }

        /// <summary>
        /// Creates EEPROM Editor table with register information.
        /// </summary>
        protected void CreateTableGrid() 
        {
            // Makes sure the illegal-register warning is shown at most once per build.
            bool removeIllegalRegs = true;
            PecProgressForm pb = PecFormManager.Mgr.ProgressBar;
            // 1-based editor order given to each added row; it only advances when a row is
            // actually added.
            int serialNum = 1;
            // Counts added rows whose DevType is IllegalRegister; any count above zero triggers
            // the warning after the walk.
            int dupeCount = 0;    //Tracks number of duplicates found

            PecFormManager.Mgr.StatusMessageBox.Title = "PDE Processing.";
            pb.State = "Processing";
            try
            {
                String message = "Reading registers.";
                regWalker_StatusChanged(message);
                // The walker's registers are refreshed before the enumeration starts.
                regWalker.RefreshRegisters();
                while (regWalker.MoveNext())
                {
                    PdeDevRegister register = regWalker.Current;

                    // Null entries are skipped without using up an order number.
                    if (register == null)
                    {
                        continue;
                    }
                    // Progress is reported when serialNum is a multiple of 256, and a dot is added
                    // to the status text every 4096. Because serialNum does not advance for
                    // filtered registers, the same count can trigger several reports in a row.
                    if (serialNum % 256 == 0)
                    {
                        regWalker_PercentChanged(regWalker.PercentDone);
                    }
                    if (serialNum % (16 * 256) == 0)
                    {
                        message += ".";
                        regWalker_StatusChanged(message);
                    }

                    // Filter rules: power management registers are shown unless disablePmRegisters
                    // is set, hidden registers are never shown, and shadow registers are shown
                    // unless disableShadowRegisters is set.
                    if (!register.PowerManagementRegister ||
                        this.disablePmRegisters == false)
                    {
                        if (register.Hidden == false)
                        {
                            if (!register.ShadowRegister ||
                                (register.ShadowRegister && this.disableShadowRegisters == false))
                            {
                                // The row takes the current order number, and the counter is then
                                // advanced. Whether documentation is available is passed into
                                // every row.
                                PecEepromEditorRow rRow = new PecEepromEditorRow(register, serialNum++, DocRetriever.IsDocEnabled());
                                this.GridTable.Rows.Add(rRow);
                                // Illegal registers are still added to the table; they are only
                                // counted so the user is warned to remove them.
                                numRegisters++;
                                if (register.DevType == PdeDevObjectType.IllegalRegister)
                                {
                                    dupeCount++;
                                }
                            }
                        }
                    }
                }

                // The warning is shown once, after all rows are in the grid, not once per illegal
                // register.
                if (dupeCount > 0)
                {
                    if (removeIllegalRegs == true)
                    {
                        String resultMesage = string.Format("One or more registers were found to be illegal.  Please insure illegal registers" + System.Environment.NewLine + 
                            "are removed.");
                        // Show results.
                        MessageBox.Show(resultMesage, "Illegal Register Detected.",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        removeIllegalRegs = false;
                    }
                }
            }
            catch (DeviceProxyException de)
            {
                // Device proxy errors propagate with their own type. Any other failure is wrapped
                // in a plain Exception whose message adds a prefix to the original message.
                throw de;
            }
            catch (Exception e)
            {
                throw new Exception("Operation failed due to an unexpected error- " + e.Message);
            }
            finally
            {
                // Runs whether the walk succeeds or throws, so messaging is always switched off
                // and the progress state returns to Ready.
                EnableProgressMessaging(false);
                EnableStatusMessaging(false);
                pb.State = "Ready";
            }
        }

        /// <summary>
        /// Adds a register to the register table.
        /// </summary>
        /// <param name="reg">Register to add to the EEPROM Editor table.</param>
        public void AddRegister(PdeDevRegister reg)
        {
            // Appends the register after the last grid row, including any bit field rows shown
            // there.
            this.writeEeprom = true;
            AddRegisterAt(reg, GridTable.Rows.Count);
        }

        /// <summary>
        /// Uses the same visibility filters as CreateTableGrid. writeEeprom is set before the
        /// filters, so it is set even when the register is not shown. The new row is numbered from
        /// numRegisters, not from rIndex.
        /// </summary>
        private void AddRegisterAt(PdeDevRegister reg, int rIndex)
        {
            this.writeEeprom = true;
            bool isDupe = false;
            if (!reg.PowerManagementRegister ||
                this.disablePmRegisters == false)
            {
                if (reg.Hidden == false)
                {
                    if (!reg.ShadowRegister ||
                        (reg.ShadowRegister && this.disableShadowRegisters == false))
                    {
                        PecEepromEditorRow rRow = new PecEepromEditorRow(reg, numRegisters+1, DocRetriever.IsDocEnabled());
                        numRegisters++;
                        this.GridTable.Rows.Insert(rIndex, rRow);
                        // An illegal register is inserted anyway, and the warning is shown for
                        // every such insertion.
                        if (reg.DevType == PdeDevObjectType.IllegalRegister)
                        {
                            isDupe = true;
                        }
                        if (isDupe)
                        {
                            String message = string.Format("One or more registers were found to be illegal.  Please insure illegal registers" + System.Environment.NewLine +
                                "are removed.");
                            // Show results.
                            MessageBox.Show(message, "Illegal Register Detected.",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the EEPROM Editor register table.
        /// </summary>
        public void UpdateTable()
        {
            // Applies the order numbers typed into the SerialNum cells. Register rows whose typed
            // number equals their EditorRowIndex are renumbered in sequence. Changed rows are
            // collapsed, grouped by target number and removed, then inserted again at target minus
            // one, in ascending target order.
            int serialNum = 1;
            SortedDictionary<int, List<PecEepromEditorRow>> insertOrder = new SortedDictionary<int, List<PecEepromEditorRow>>();
            List<int> removeList = new List<int>();
            int i;
            for (i = 0; i < GridTable.Rows.Count; i++)
            {
                PecEepromEditorRow row = (PecEepromEditorRow)GridTable.Rows[i];
                if (row.IsRegisterRow == true)
                {
                    int currentOrder = row.EditorRowIndex;
                    // HandleOrderValueChange leaves an integer, or restores one, in every register
                    // row's order cell. Bit field rows, whose cells it clears, are skipped by the
                    // IsRegisterRow check above.
                    int editedOrder = int.Parse(row.Cells[(int)PecEepromEditorTableColumn.SerialNum].Value.ToString());
                    if (editedOrder == currentOrder)
                    {
                        row.EditorRowIndex = serialNum;
                        serialNum++;
                    }
                    else
                    {
                        if (insertOrder.ContainsKey(editedOrder))
                        {
                            insertOrder[editedOrder].Add(row);
                        }
                        else
                        {
                            List<PecEepromEditorRow> rList = new List<PecEepromEditorRow>();
                            rList.Add(row);
                            insertOrder.Add(editedOrder, rList);
                        }
                        PecExpandingButtonCell ebuttonCell = (PecExpandingButtonCell)row.Cells[(int)PecEepromEditorTableColumn.ExpandingCheck];
                        if (ebuttonCell.IsExpanded)
                        {
                            // A moved row is collapsed before its index is recorded for removal.
                            row.CollapseTable(GridTable, 0, i);
                        }
                        removeList.Add(i);
                    }
                }
            }

            // When nothing moved, only the sequential EditorRowIndex values are written back;
            // writeEeprom is left as it was.
            if (removeList.Count == 0)
            {
                return;
            }

            if (removeList.Count > 0 || insertOrder.Count > 0)
            {
                writeEeprom = true;
            }

            // removeList is ascending, so every earlier removal shifts the later rows up by one.
            // For indices 2 and 5 this calls RemoveAt(2) and then RemoveAt(4), which is the row
            // that was at 5.
            for (i = 0; i < removeList.Count; i++)
            {
                GridTable.Rows.RemoveAt(removeList[i] - i);
            }

            // SortedDictionary yields targets in ascending order. Rows sharing a target are
            // inserted one after another at the same index, so if A and then B both asked for 3, B
            // ends up at index 2 and A at index 3.
            foreach (KeyValuePair<int, List<PecEepromEditorRow>> row in insertOrder)
            {
                List<PecEepromEditorRow> rList = row.Value;
                for (int j = 0; j < rList.Count; j++)
                {
                    PecEepromEditorRow addRow = rList[j];
                    GridTable.Rows.Insert(row.Key - 1, addRow);
                }
            }

            if (insertOrder.Count > 0)
            {
                // Every register row is renumbered 1..n in its final grid order.
                UpdateSerialNumber();
            }
        }

        /// <summary>
        /// Updates the serial order number.
        /// </summary>
        private void UpdateSerialNumber()
        {
            // Only register rows take numbers, so bit field rows between them are skipped:
            // register, field, field, register becomes 1 and 2.
            int serialNum = 1;
            for (int rIndex = 0; rIndex < GridTable.Rows.Count; rIndex++)
            {
                PecEepromEditorRow row = (PecEepromEditorRow)GridTable.Rows[rIndex];
                if (row.IsRegisterRow == true)
                {
                    row.EditorRowIndex = serialNum++;
                }
            }
        }

        /// <summary>
        /// Function to handle the case where a description is clicked.
        /// </summary>
        /// <param name="e">Cell event arguments.</param>
        public void HandleDescription(DataGridViewCellEventArgs e) 
        {
            // A bit field row shows the documentation of its parent register.
            PecEepromEditorRow eRow = (PecEepromEditorRow)GridTable.Rows[e.RowIndex];
            PdeDevRegister reg = null;

            if (eRow.IsRegisterRow)
            {
                reg = eRow.Register;
            }
            else
            {
                reg = eRow.ParentRegisterRow.Register;
            }

            // A disposed browser is dropped so that BrowserInstance builds a new one; a visible
            // one is hidden first so Show(this) below can run again with this form as owner.
            if (browser != null)
            {
                if (this.BrowserInstance.IsDisposed)
                {
                    browser = null;
                }
                else
                {
                    if (this.BrowserInstance.Visible)
                        this.BrowserInstance.Hide();
                }
            }

            // The title uses only the low 12 bits of the address: 0x00012F4C gives "Register
            // F4Ch". The full address is still used to look up the URL.
            uint newAbsAdd = reg.AbsoluteAddress & 0x00000FFF;
            String url = DocRetriever.GetURL(reg.AbsoluteAddress);
            this.BrowserInstance.DisplayDoc("Register " + newAbsAdd.ToString("X") + "h", url);
            // Showing with this form as owner and then setting Normal restores a window that was
            // left minimized.
            this.BrowserInstance.Show(this);
            this.BrowserInstance.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Function to handle the case where a Move Up button is clicked.
        /// </summary>
        /// <param name="e">Cell event arguments.</param>
        public void HandleMoveUp(DataGridViewCellEventArgs e)
        {
            // Row 0 has nothing above it, so the request is logged as an error and ignored.
            if (e.RowIndex == 0)
            {
                PdeLogHandler.logger.logError("Move error", "You are already at the top of the list.");
                return;
            }
            writeEeprom = true;
            // The clicked row is collapsed first so that the swap moves only the register row
            // itself.
            PecEepromEditorRow eRow = (PecEepromEditorRow)GridTable.Rows[e.RowIndex];
            PecExpandingButtonCell ebuttonCell = (PecExpandingButtonCell)eRow.Cells[(int)PecEepromEditorTableColumn.ExpandingCheck];
            if (ebuttonCell.IsExpanded)
            {
                eRow.CollapseTable(GridTable, 0, e.RowIndex);
            }

            // The row just above may be a bit field row of an expanded register; in that case its
            // parent register row is used and then collapsed, so the swap is always between two
            // register rows.
            PecEepromEditorRow nextERow = (PecEepromEditorRow)GridTable.Rows[e.RowIndex - 1];
            if (!nextERow.IsRegisterRow)
            {
                nextERow = nextERow.ParentRegisterRow;
            }

            ebuttonCell = (PecExpandingButtonCell)nextERow.Cells[(int)PecEepromEditorTableColumn.ExpandingCheck];
            if (ebuttonCell.IsExpanded)
            {
                nextERow.CollapseTable(GridTable, 0, GridTable.Rows.IndexOf(nextERow));
            }

            // Positions are looked up again after the collapses instead of reusing e.RowIndex.
            int currentRow = GridTable.Rows.IndexOf(eRow);
            int newRow = GridTable.Rows.IndexOf(nextERow);
            GridTable.Rows.RemoveAt(currentRow);
            // After the removal, inserting at the upper position pushes the row that was there
            // down into currentRow. Example: rows at 4 and 5 numbered 5 and 6; the clicked row
            // becomes 5 at index 4, and the other becomes 6 at index 5.
            eRow.EditorRowIndex -= 1;
            GridTable.Rows.Insert(newRow, eRow);
            ((PecEepromEditorRow)GridTable.Rows[currentRow]).EditorRowIndex += 1;
        }

        /// <summary>
        /// Function to handle the case where a Move Down button is clicked.
        /// </summary>
        /// <param name="e">Cell event arguments.</param>
        public void HandleMoveDown(DataGridViewCellEventArgs e)
        {
            // The last row has nothing below it, so the request is logged as an error and ignored.
            if (e.RowIndex == this.GridTable.Rows.Count - 1)
            {
                PdeLogHandler.logger.logError("Move error", "You are already at the bottom of the list.");
                return;
            }
            writeEeprom = true;
            PecEepromEditorRow eRow = (PecEepromEditorRow)this.GridTable.Rows[e.RowIndex];
            PecExpandingButtonCell ebuttonCell = (PecExpandingButtonCell)eRow.Cells[(int)PecEepromEditorTableColumn.ExpandingCheck];
            if (ebuttonCell.IsExpanded)
            {
                eRow.CollapseTable(this.GridTable, 0, e.RowIndex);
            }

            // The clicked row and then the row below it are collapsed before their positions are
            // taken.
            int currentRow = this.GridTable.Rows.IndexOf(eRow);
            PecEepromEditorRow nextERow = (PecEepromEditorRow)this.GridTable.Rows[currentRow + 1];
            ebuttonCell = (PecExpandingButtonCell)nextERow.Cells[(int)PecEepromEditorTableColumn.ExpandingCheck];
            if (ebuttonCell.IsExpanded)
            {
                nextERow.CollapseTable(this.GridTable, 0, currentRow + 1);
            }

            int newRow = this.GridTable.Rows.IndexOf(nextERow);
            // Removing currentRow shifts nextERow up into currentRow, so inserting at its old
            // index puts the clicked row just after it. Example: rows at 3 and 4 numbered 4 and 5
            // end as 5 at index 4 and 4 at index 3.
            this.GridTable.Rows.RemoveAt(currentRow);
            eRow.EditorRowIndex += 1;
            this.GridTable.Rows.Insert(newRow, eRow);
            ((PecEepromEditorRow)this.GridTable.Rows[currentRow]).EditorRowIndex -= 1;
        }

        /// <summary>
        /// Function to handle the case where a value changes in real time.
        /// </summary>
        /// <param name="e">Cell event arguments.</param>
        public void HandleValueChangeRealTime(DataGridViewCellEventArgs e)
        {
            // Runs while a Value cell is being edited, guarded by updatingCell. A register row
            // that is not expanded returns here, and its change is applied later by
            // HandleValueChange at the end of the edit.
            PecExpandingButtonCell ebuttonCell = (PecExpandingButtonCell)this.GridTable.Rows[e.RowIndex].Cells[(int)PecEepromEditorTableColumn.ExpandingCheck];
            DataGridViewTextBoxCell valueCell = (DataGridViewTextBoxCell)this.GridTable.Rows[e.RowIndex].Cells[e.ColumnIndex];
            PecEepromEditorRow eRow = (PecEepromEditorRow)this.GridTable.Rows[e.RowIndex];
            bool isBitFeild = !eRow.IsRegisterRow;

            if (!isBitFeild && !ebuttonCell.IsExpanded)
            {
                return;
            }
            uint bitFeildValue = 0;
            DataGridViewTextBoxCell tempCell = null;
            // NumberStyles.HexNumber takes plain hex digits such as "1F" but not a "0x" prefix, so
            // "0x1F" falls through to the revert branch.
            if (UInt32.TryParse((string)valueCell.FormattedValue, NumberStyles.HexNumber, null, out bitFeildValue))
            {
                if (isBitFeild)
                {
                    // For a bit field, the parent's displayed hex value is parsed and passed to
                    // SetValue with the new field value. The parent cell is then rewritten from
                    // its register.
                    PecEepromEditorRow pRow = eRow.ParentRegisterRow;
                    tempCell = (DataGridViewTextBoxCell)pRow.Cells[(int)PecEepromEditorTableColumn.Value];
                    uint sharedRegVal = pRow.Register.SharedRegister;
                    UInt32.TryParse((string)tempCell.FormattedValue, NumberStyles.HexNumber, null, out sharedRegVal);
                    eRow.BitFeild.SetValue(bitFeildValue, sharedRegVal);
                    eRow.Dirty = true;
                    // Values are padded with zeros to the row's hex width: 0x1F with four
                    // characters shows "001F". This write raises CellValueChanged again, which the
                    // caller's updatingCell flag ignores.
                    tempCell.Value = ((PdeDevObject)pRow.Register).GetValue().ToString("X").PadLeft(pRow.NumHexCharacters, '0');
                    pRow.Modified = true;
                }
                else
                {
                    ((PdeDevObject)eRow.Register).SetValue(bitFeildValue);
                    // For an expanded register, the register is set and every bit field cell whose
                    // text changed is refreshed and marked modified.
                    eRow.Dirty = true;
                    valueCell.Value = ((PdeDevObject)eRow.Register).GetValue().ToString("X").PadLeft(eRow.NumHexCharacters, '0');
                    foreach (PecEepromEditorRow bfRow in eRow.BitFeildRowList)
                    {
                        tempCell = (DataGridViewTextBoxCell)bfRow.Cells[(int)PecEepromEditorTableColumn.Value];
                        uint bfrVal = ((PdeDevObject)bfRow.BitFeild).GetValue();
                        String displayValue = bfrVal.ToString("X").PadLeft(bfRow.NumHexCharacters, '0');
                        if ((string)tempCell.Value != displayValue)
                        {
                            tempCell.Value = displayValue;
                            bfRow.Modified = true;
                        }
                    }
                }
            }
            else if ((string)valueCell.FormattedValue == "")
            {
                eRow.Dirty = true;
            }
            else
            {
                // Text that is not hex is replaced with the object's current value.
                if (isBitFeild)
                {
                    valueCell.Value = ((PdeDevObject)eRow.BitFeild).GetValue().ToString("X").PadLeft(eRow.NumHexCharacters, '0');
                }
                else
                {
                    valueCell.Value = ((PdeDevObject)eRow.Register).GetValue().ToString("X").PadLeft(eRow.NumHexCharacters, '0');
                }
            }
            // On every path the edited row ends with Dirty false and Modified true, so it is drawn
            // in the modified colour.
            eRow.Dirty = false;
            eRow.Modified = true;
        }

        /// <summary>
        /// Function to handle the case where a value is changed upon the 
        /// end of a cell edit.
        /// </summary>
        /// <param name="e">Cell event arugments.</param>
        public void HandleValueChange(DataGridViewCellEventArgs e) 
        {
            // Runs at the end of an edit of a Value cell; bit field rows return without changes.
            PecExpandingButtonCell ebuttonCell = (PecExpandingButtonCell)this.GridTable.Rows[e.RowIndex].Cells[(int)PecEepromEditorTableColumn.ExpandingCheck];
            DataGridViewTextBoxCell valueCell = (DataGridViewTextBoxCell)this.GridTable.Rows[e.RowIndex].Cells[e.ColumnIndex];
            PecEepromEditorRow eRow = (PecEepromEditorRow)this.GridTable.Rows[e.RowIndex];
            bool flagBitFeild = false;
            // Verify row is not a bit feild row.
            if (!eRow.IsRegisterRow)
                return;
            
            // A register that has bit fields but is not expanded gets its field rows built, so
            // those values can be refreshed from the new register value below.
            if (!ebuttonCell.IsDummy && !ebuttonCell.IsExpanded)
            {
                eRow.CreateBitFeildRows();
                flagBitFeild = true;
            }
            uint value = 0;

            DataGridViewTextBoxCell tempCell = null;
            // A valid hex entry is written to the register, and the cell shows the value read back
            // from the register, zero-padded.
            if (UInt32.TryParse((string)valueCell.FormattedValue, NumberStyles.HexNumber, null, out value))
            {
                ((PdeDevObject)eRow.Register).SetValue(value);
                eRow.Dirty = true;
                valueCell.Value = ((PdeDevObject)eRow.Register).GetValue().ToString("X").PadLeft(eRow.NumHexCharacters, '0');
                if (flagBitFeild)
                {
                    foreach(PecEepromEditorRow row in eRow.BitFeildRowList)
                    {
                        tempCell = (DataGridViewTextBoxCell)row.Cells[(int)PecEepromEditorTableColumn.Value];
                        uint bRow = ((PdeDevObject)row.BitFeild).GetValue();
                        String displayValue = bRow.ToString("X").PadLeft(row.NumHexCharacters, '0');
                        if ((string)tempCell.Value != displayValue)
                        {
                            tempCell.Value = displayValue;
                            row.Dirty = true;
                        }
                    }
                }
            }
            else if ((string)valueCell.FormattedValue == "")
            {
                eRow.Dirty = true;
            }
            else
            {
                // Invalid text is reverted and the row loses its modified state.
                valueCell.Value = ((PdeDevObject)eRow.Register).GetValue().ToString("X").PadLeft(eRow.NumHexCharacters, '0');
                eRow.Modified = false;
            }
            // The row ends clean, and any field rows built above are marked modified.
            eRow.Dirty = false;
            if (flagBitFeild)
            {
                foreach (PecEepromEditorRow row in eRow.BitFeildRowList)
                {
                    row.Dirty = false;
                    row.Modified = true;
                }
            }
        }

        /// <summary>
        /// Function to handle the case where the order value changes.
        /// </summary>
        /// <param name="e">Cell event arguments.</param>
        public void HandleOrderValueChange(DataGridViewCellEventArgs e)
        {
            // Runs at the end of an edit of the order cell. Bit field rows have no order, so their
            // cell is cleared.
            DataGridViewTextBoxCell valueCell = (DataGridViewTextBoxCell)this.GridTable.Rows[e.RowIndex].Cells[e.ColumnIndex];
            PecEepromEditorRow eRow = (PecEepromEditorRow)this.GridTable.Rows[e.RowIndex];
            if (!eRow.IsRegisterRow)
            {
                valueCell.Value = "";
                return;
            }
            eRow.Dirty = true;
            // An empty entry restores the row's current order number.
            if ((string)valueCell.FormattedValue == "")
            {
                valueCell.Value = eRow.EditorRowIndex;
                return;
            }
            int order = -1;
            try
            {
                // A value that is not an integer is logged and replaced with the row's grid
                // position plus one, which can differ from EditorRowIndex when bit field rows are
                // shown above it.
                order = int.Parse(valueCell.Value.ToString());
            }
            catch (Exception)
            {
                PdeLogHandler.logger.logError("Number format error", "The register order number has to be an integer. Please enter a valid value.");
                valueCell.Value = e.RowIndex + 1;
                return;
            }
            // Accepted range is 1 to Rows.Count, so with 10 grid rows both 0 and 11 are rejected
            // and the old number is restored. A valid number stays in the cell until UpdateTable
            // applies it.
            if (order > this.GridTable.Rows.Count || order <= 0)
            {
                PdeLogHandler.logger.logError("Invalid row#", "The row# you have entered is invalid. Please enter a valid number");
                valueCell.Value = eRow.EditorRowIndex;
            }
        }

        /// <summary>
        /// Function to handle the case where the expanding button is clicked.
        /// </summary>
        /// <param name="e">Cell event arguments.</param>
        public void HandleExpandCheckChange(DataGridViewCellEventArgs e)
        {
            // Dummy cells belong to registers without bit fields and ignore clicks; otherwise the
            // click toggles between ExpandTable and CollapseTable.
            PecExpandingButtonCell ebuttonCell = (PecExpandingButtonCell)this.GridTable.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (!ebuttonCell.IsDummy)
            {
                PecEepromEditorRow eRow = (PecEepromEditorRow)this.GridTable.Rows[e.RowIndex];
                if (!ebuttonCell.IsExpanded)
                {
                    eRow.ExpandTable(this.GridTable, e.ColumnIndex, e.RowIndex);
                }
                else
                {
                    eRow.CollapseTable(this.GridTable, e.ColumnIndex, e.RowIndex);
                }
            }
        }

        /// <summary>
        /// Function to handle the case where the remove row button is clicked.
        /// </summary>
        /// <param name="e">Cell event arguments.</param>
        public void HandleRemove(DataGridViewCellEventArgs e) 
        {
            // Header clicks are ignored. The user must confirm, and the device handle must be
            // valid, before anything is removed.
            if (e.RowIndex == -1)
                return;
            MessageBoxButtons buttons = MessageBoxButtons.YesNo;
            DialogResult result = System.Windows.Forms.MessageBox.Show("You are about to remove this register from the table. Do you wish to continue?", "WARNING!", buttons);
            if (result == DialogResult.No) 
                return;

            if (!ValidateDeviceHandle())
                return;

            PecExpandingButtonCell ebuttonCell = (PecExpandingButtonCell)this.GridTable.Rows[e.RowIndex].Cells[(int)PecEepromEditorTableColumn.ExpandingCheck];
            if (ebuttonCell.IsExpanded)
            {
                ((PecEepromEditorRow)this.GridTable.Rows[e.RowIndex]).CollapseTable(this.GridTable, 0, e.RowIndex);
            }

            // After removal the register rows are renumbered so the order numbers stay
            // consecutive, and writeEeprom is raised.
            this.GridTable.Rows.RemoveAt(e.RowIndex);
            UpdateSerialNumber();
            numRegisters--;
            writeEeprom = true;
        }

        /// <summary>
        /// Function to handle the case when the edit button is clicked.
        /// </summary>
        /// <param name="e">Cell event arguments.</param>
        public void HandleEditButtonClicked(DataGridViewCellEventArgs e) 
        {
            // writeEeprom is raised before the header check, so even a header click marks the form
            // as changed.
            writeEeprom = true;
            if (e.RowIndex == -1)
                return;
            PecEepromEditorRow eRow = (PecEepromEditorRow)this.GridTable.Rows[e.RowIndex];
            PecGridViewButtonCell pecButtonCell = (PecGridViewButtonCell)eRow.Cells[e.ColumnIndex];
            if (!pecButtonCell.DummyButton)
            {
                uint value = 0;
                DataGridViewTextBoxCell vCell = (DataGridViewTextBoxCell)eRow.Cells[(int)PecEepromEditorTableColumn.Value];
                // The cell's stored Value is parsed, not its formatted text. If parsing fails,
                // nothing changes.
                if (UInt32.TryParse((string)vCell.Value, NumberStyles.HexNumber, null, out value))
                {
                    ((PdeDevObject)eRow.Register).SetValue(value);
                    // Only a dirty row moves to modified, together with any dirty bit field rows;
                    // Invalidate repaints them with the colours from CellFormatting.
                    if (eRow.Dirty)
                    {
                        eRow.Dirty = false;
                        eRow.Modified = true;
                        if (eRow.BitFeildRowList != null)
                        {
                            foreach (PecEepromEditorRow bfRow in eRow.BitFeildRowList)
                            {
                                if (bfRow.Dirty)
                                {
                                    bfRow.Dirty = false;
                                    bfRow.Modified = true;
                                }
                            }
                        }
                        this.GridTable.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Function to handle the case where a read button is clicked.
        /// </summary>
        /// <param name="e">Cell event arguments.</param>
        public void HandleReadButtonClicked(DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1)
                return;
            PecEepromEditorRow eRow = (PecEepromEditorRow)this.GridTable.Rows[e.RowIndex];
            
            // Registers that are not in EEPROM are logged as errors and not read.
            if (!eRow.Register.IsInEeprom)
            {
                PdeLogHandler.logger.logError("Cannot read this register. It is not present in EEPROM.");
                return;
            }

            PecGridViewButtonCell pecButtonCell = (PecGridViewButtonCell)eRow.Cells[e.ColumnIndex];
            if (!pecButtonCell.DummyButton)
            {
                DataGridViewTextBoxCell vCell = (DataGridViewTextBoxCell)eRow.Cells[(int)PecEepromEditorTableColumn.Value];

                // The value read from EEPROM is copied into the row's own register object through
                // SetValue.
                PdeDevRegister reg = this.DeviceProxy.ReadEeprom(eRow.Register);
                ((PdeDevObject)eRow.Register).SetValue(reg.SharedRegister);
                // updatingCell stays set while cells are rewritten, so CellValueChanged does not
                // treat the read-back as a user edit. Rows and fields are marked clean because
                // they now match EEPROM.
                updatingCell = true;
                eRow.Dirty = false;
                eRow.Modified = false;
                if (eRow.BitFeildRowList != null)
                {
                    DataGridViewTextBoxCell dCell;
                    foreach (PecEepromEditorRow bfRow in eRow.BitFeildRowList)
                    {
                        if (!bfRow.IsRegisterRow)
                        {
                            bfRow.Dirty = false;
                            bfRow.Modified = false;
                            dCell = (DataGridViewTextBoxCell)bfRow.Cells[(int)PecEepromEditorTableColumn.Value];
                            // Field values are taken after the register has been set, so they
                            // reflect the value just read.
                            dCell.Value = ((PdeDevObject)bfRow.BitFeild).GetValue().ToString("X").PadLeft(bfRow.NumHexCharacters, '0');
                        }
                    }
                }

                vCell.Value = eRow.Register.SharedRegister.ToString("X").PadLeft(eRow.NumHexCharacters, '0');
                updatingCell = false;
                this.GridTable.Invalidate();
            }
        }

        /// <summary>
        /// Function to perform the register array write back routine.
        /// </summary>
        public void WriteEeprom()
        {
            // The walker's list is rebuilt from the register rows in grid order, and each register
            // is marked as not in EEPROM before the proxy sync runs.
            regWalker.PdeDevRegisterList = new List<PdeDevRegister>();
            for (int i = 0; i < GridTable.Rows.Count; i++)
            {
                PecEepromEditorRow row = (PecEepromEditorRow)GridTable.Rows[i];
                if (row.IsRegisterRow == true)
                {
                    PdeDevRegister register = row.Register;
                    register.IsInEeprom = false;
                    regWalker.PdeDevRegisterList.Add(register);
                }
            }

            // After the sync, the register rows are pointed by position at the device's EEPROM
            // register list; the loop stops at whichever of the two runs out first.
            DeviceProxy.SyncEepromFromDevice();
            // The register rows in order (bit field rows of expanded registers between them).
            for (int i = 0, r = 0; i < GridTable.Rows.Count && r < deviceProxy.Device.EeppromPdeDevRegisterList.Count; i++)
            {
                PecEepromEditorRow row = (PecEepromEditorRow)GridTable.Rows[i];
                if (row.IsRegisterRow)
                {
                    // The r-th register row gets the r-th EEPROM register, so the table order and
                    // the list order must match.
                    row.Register = deviceProxy.Device.EeppromPdeDevRegisterList[r++];
                }
            }

            PecFormManager.Mgr.StatusMessageBox.SetLocation(this.GridTable.Bounds);
            PecFormManager.Mgr.StatusMessageBox.Show();
            PecFormManager.Mgr.StatusMessageBox.Message = "Write to EEPROM Complete";
            PecFormManager.Mgr.StatusMessageBox.Refresh();
            // The message is refreshed so it paints, then held for one second by blocking the
            // calling thread, then hidden. writeEeprom is cleared only after all of this.
            Thread.Sleep(1000);
            PecFormManager.Mgr.StatusMessageBox.ResetLocation();
            PecFormManager.Mgr.HideStatusBox();
            writeEeprom = false;
        }

        /// <summary>
        /// Function that updates the register list of the walker with
        /// the registers in the table.
        /// </summary>
        /// <returns>False if the user chooses not to proceed. Otherwise, returns true.</returns>
        public bool SaveRegisterList()
        {
            // Online only: if the walker's list size differs from the grid's row count, the user
            // is warned and can decline, in which case false is returned with the list untouched.
            if (this.devMode != PdeDeviceAccessMode.OFFLINE &&
                regWalker.PdeDevRegisterList != null && regWalker.PdeDevRegisterList.Count != GridTable.Rows.Count)
            {
                DialogResult result = System.Windows.Forms.MessageBox.Show("There is unsaved data in the editor. " +
                    "Only the contents of the EEPROM will be written to the file.\nDo you wish to proceed?",
                    "WARNING!", MessageBoxButtons.YesNo);
                if (result == DialogResult.No)
                    return false;
            }

            // The list is rebuilt the same way as at the start of WriteEeprom, but nothing is
            // written to the device.
            regWalker.PdeDevRegisterList = new List<PdeDevRegister>();
            for (int i = 0; i < GridTable.Rows.Count; i++)
            {
                PecEepromEditorRow row = (PecEepromEditorRow)GridTable.Rows[i];
                if (row.IsRegisterRow == true)
                {
                    PdeDevRegister register = row.Register;
                    register.IsInEeprom = false;
                    regWalker.PdeDevRegisterList.Add(register);
                }
            }
            return true;
        }

        /// <summary>
        /// Function to handle any extra actions which must be taken when
        /// the form is closing.
        /// </summary>
        public override void FormClosingAction()
        {
            // An offline device never triggers the prompt. Online, answering Yes writes before the
            // form closes, and No discards the changes.
            if (devMode == PdeDeviceAccessMode.OFFLINE)
            {
                writeEeprom = false;
            }
            if (writeEeprom == true)
            {
                DialogResult result = System.Windows.Forms.MessageBox.Show("There is unsaved data in your form. Would you like to update EEPROM before you quit?", "WARNING!", MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    WriteEeprom();
                    writeEeprom = false;
                }
            }
        }

        /// <summary>
        /// Function to search and select a row with an address value in a column.
        /// </summary>
        /// <param name="address">Address value</param>
        /// <param name="column">Column number to search for address value.</param>
        public override void selectRegisterInGrid(uint address, uint column)
        {
            // Keys are 8-digit uppercase hex, so 0x1F4C is compared against the AbsoluteAddress
            // text "00001F4C". A new key clears the selection, checks row 0, then scans later
            // register rows. Repeating the same key resumes after previousSearchRow, or after the
            // last selected row.
            bool found = false;
            int indexFound = -1;
            bool endOfFind = false;
            if (GridTable.Rows.Count > 0)
            {
                
                PecEepromEditorRow refRow = (PecEepromEditorRow)GridTable.Rows[0];
                if (previousSearchKey == address.ToString("X8"))
                {
                    DataGridViewSelectedRowCollection rowArray = this.GridTable.SelectedRows;
                    if (previousSearchRow != null)
                    {
                        refRow = previousSearchRow;
                    }
                    else if (rowArray.Count > 0)
                    {
                        refRow = (PecEepromEditorRow)rowArray[rowArray.Count-1];
                    }
                    // endOfFind marks a repeated search, so a miss means no further match exists
                    // below the starting row.
                    endOfFind = true;
                }
                else
                {
                    this.GridTable.ClearSelection();
                    if ((string)refRow.Cells[(int)PecEepromEditorTableColumn.AbsoluteAddress].Value == address.ToString("X8"))
                    {
                        indexFound = refRow.Index;
                        found = true;
                    }
                    endOfFind = false;
                }
                // The key is stored before the scan, so the next call with the same address counts
                // as a repeat.
                previousSearchKey = address.ToString("X8");
                if (!found)
                {
                    DataGridViewRowCollection range = GridTable.Rows;
                    for (int i = 0; !found && i < range.Count; i++)
                    {
                        PecEepromEditorRow refRow2 = (PecEepromEditorRow)range[i];
                        if (refRow2.Index > refRow.Index &&
                            refRow2.IsRegisterRow &&
                            (string)refRow2.Cells[(int)PecEepromEditorTableColumn.AbsoluteAddress].Value == address.ToString("X8"))
                        {
                            indexFound = refRow2.Index;
                            found = true;
                        }
                    }
                }
                if (found)
                {
                    this.GridTable.ClearSelection();
                    // SelectRow returns the selected row, which becomes the starting point for the
                    // next repeat.
                    previousSearchRow = SelectRow(indexFound);
                }
                else
                {
                    if (endOfFind)
                    {
                        // Clearing the key makes the next search for this address start over from
                        // the top.
                        previousSearchKey = "";
                        PecFindException ex = new PecFindException("Reached end of find.", PecFindException.ErrorCode.END_OF_FIND);
                        throw ex;
                    }
                    else
                    {
                        PecFindException ex = new PecFindException("Cannot find the address you are searching for.", PecFindException.ErrorCode.ADDRESS_NOT_FOUND);
                        throw ex;
                    }
                }
            }
            else
            {
                PecFindException ex = new PecFindException("Cannot find the address you are searching for.", PecFindException.ErrorCode.ADDRESS_NOT_FOUND);
                throw ex;
            }
        }

        /// <summary>
        /// Function to search and select a row whose register name starts with the description.
        /// </summary>
        /// <param name="description">Description value to match as prefix.</param>
        public override void selectRegisterInGrid(string description)
        {
            // Same flow as the address search, but matches register names by case-insensitive
            // prefix after trimming: "ctrl" matches " CTRL_STATUS ". Unlike the address search,
            // reaching the end does not clear previousSearchKey, and the exceptions carry no error
            // code.
            bool found = false;
            int indexFound = -1;
            bool endOfFind = false;
            if (this.GridTable.Rows.Count == 0)
            {
                throw new PecFindException("Cannot find the string you are searching for.");
            }
            PecEepromEditorRow refRow = (PecEepromEditorRow)this.GridTable.Rows[0];
            if (previousSearchKey == description)
            {
                DataGridViewSelectedRowCollection rowArray = this.GridTable.SelectedRows;
                if (previousSearchRow != null)
                {
                    refRow = previousSearchRow;
                    previousSearchRow = refRow;
                }
                else if (rowArray.Count > 0)
                {
                    refRow = (PecEepromEditorRow)rowArray[rowArray.Count-1];
                    previousSearchRow = refRow;
                }
                endOfFind = true;
            }
            else
            {
                this.GridTable.ClearSelection();
                // Row 0 is checked without testing IsRegisterRow; the scan below only considers
                // register rows after the reference row.
                if (((PdeDevObject)refRow.Register).Name.Trim().StartsWith(description, StringComparison.InvariantCultureIgnoreCase))
                {
                    indexFound = refRow.Index;
                    found = true;
                }
                previousSearchKey = description;
                endOfFind = false;
            }
            if (!found)
            {
                DataGridViewRowCollection range = GridTable.Rows;
                for (int i = 0; !found && i < range.Count; i++)
                {
                    PecEepromEditorRow refRow2 = (PecEepromEditorRow)range[i];
                    if (refRow2.IsRegisterRow && refRow2.Index > refRow.Index && ((PdeDevObject)refRow2.Register).Name.Trim().StartsWith(description, StringComparison.InvariantCultureIgnoreCase))
                    {
                        indexFound = refRow2.Index;
                        found = true;
                    }
                }
            }
            if (found)
            {
                this.GridTable.ClearSelection();
                previousSearchRow = SelectRow(indexFound);
            }
            else
            {
                if (endOfFind)
                {
                    PecFindException ex = new PecFindException("Reached end of find.");
                    throw ex;
                }
                else
                {
                    PecFindException ex = new PecFindException("Cannot find the string you are searching for.");
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Function to select a row in the grid.
        /// </summary>
        /// <param name="index">Index of row.</param>
        /// <returns>Row object at the index.</returns>
        public PecEepromEditorRow SelectRow(int index)
        {
            // Scrolls so the selected row sits ten rows below the top: index 25 shows from row 15,
            // while any index up to 10 is scrolled to the top itself, so index 11 shows from row
            // 1.
            this.GridTable.Rows[index].Selected = true;
            if (index - 10 <= 0)
            {
                this.GridTable.FirstDisplayedScrollingRowIndex = index;
            }
            else
            {
                this.GridTable.FirstDisplayedScrollingRowIndex = index - 10;
            }
            return (PecEepromEditorRow)this.GridTable.Rows[index];
        }

        /// <summary>
        /// Event handler for custom formatting.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">Cell formatting event arguments</param>
        private void GridTable_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only the Value and order columns are styled. Dirty takes priority (red, bold), then
            // modified (dark blue, bold), then clean (black, regular).
            PecEepromEditorTableColumn column = (PecEepromEditorTableColumn)e.ColumnIndex;
            if (column == PecEepromEditorTableColumn.Value ||
                column == PecEepromEditorTableColumn.SerialNum)
            {
                PecEepromEditorRow tempRow = (PecEepromEditorRow)this.GridTable.Rows[e.RowIndex];
                if (tempRow.Dirty)
                {
                    e.CellStyle.ForeColor = this.DirtyColor;
                    e.CellStyle.Font = this.dirtyFont;
                }
                else if (tempRow.Modified)
                {
                    e.CellStyle.ForeColor = this.modifiedColor;
                    e.CellStyle.Font = this.dirtyFont;
                }
                else
                {
                    e.CellStyle.ForeColor = this.cleanColor;
                    e.CellStyle.Font = this.cleanFont;
                }
            }
        }

        /// <summary>
        /// Event handler for cell content click.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">Cell click event arguments.</param>
        private void GridTable_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // A click on the content of a Description cell opens that register's documentation.
            PecEepromEditorTableColumn column = (PecEepromEditorTableColumn)e.ColumnIndex;
            if(column == PecEepromEditorTableColumn.Description)
            {
                HandleDescription(e);
            }
        }

        /// <summary>
        /// Event handler for cell single click.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">Cell click event arguments.</param>
        private void GridTable_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // The cast treats the column index as a PecEepromEditorTableColumn value, so the enum
            // values must follow the designer's column order. Order edits are handled in
            // CellEndEdit, so the SerialNum case does nothing here.
            if (e.RowIndex == -1)
                return;

            PecEepromEditorTableColumn column = (PecEepromEditorTableColumn)e.ColumnIndex;

            switch (column)
            {
                case PecEepromEditorTableColumn.ReadButton:
                    HandleReadButtonClicked(e);
                    break;
                case PecEepromEditorTableColumn.RemoveRowButton:
                    HandleRemove(e);
                    break;
                case PecEepromEditorTableColumn.MoveUp:
                    HandleMoveUp(e);
                    break;
                case PecEepromEditorTableColumn.MoveDown:
                    HandleMoveDown(e);
                    break;
                case PecEepromEditorTableColumn.ExpandingCheck:
                    HandleExpandCheckChange(e);
                    break;
                case PecEepromEditorTableColumn.SerialNum:
                    break;
            }
        }

        /// <summary>
        /// Event handler for column header mouse clicked.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">Cell mouse click event arguments</param>
        private void GridTable_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // The AbsoluteAddress column's SortMode is Programmatic, so the grid does not sort by
            // itself. A left click collapses every expanded row, sorts, renumbers all rows 1..n by
            // position and sets the glyph itself.
            if (e.ColumnIndex == -1)
                return;
            if (e.Button == MouseButtons.Left)
            {
                PecEepromEditorTableColumn column = (PecEepromEditorTableColumn)e.ColumnIndex;
                if (column == PecEepromEditorTableColumn.AbsoluteAddress)
                {
                    for (int i = 0; i < this.GridTable.Rows.Count; i++)
                    {
                        PecEepromEditorRow regRow = (PecEepromEditorRow)this.GridTable.Rows[i];
                        PecExpandingButtonCell ebuttonCell = (PecExpandingButtonCell)this.GridTable.Rows[i].Cells[0];
                        if (ebuttonCell.IsExpanded)
                        {
                            regRow.CollapseTable(this.GridTable, 0, i);
                        }
                    }
                    DataGridViewColumnHeaderCell curAddCol = this.GridTable.Columns[e.ColumnIndex].HeaderCell;
                    ListSortDirection sort = ListSortDirection.Ascending;
                    // Direction alternates: descending only when the glyph currently shows
                    // ascending, otherwise ascending, including on the first click.
                    if (curAddCol.SortGlyphDirection == SortOrder.Ascending)
                         sort = ListSortDirection.Descending;

                    this.GridTable.Sort(this.GridTable.Columns[e.ColumnIndex], sort);
                    for (int i = 0; i < this.GridTable.Rows.Count; i++)
                    {
                        ((PecEepromEditorRow)this.GridTable.Rows[i]).EditorRowIndex = i + 1;
                    }

                    curAddCol.SortGlyphDirection = sort == ListSortDirection.Ascending ? SortOrder.Ascending : SortOrder.Descending;
                }
            }
        }

        private void GridTable_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Committing here raises CellValueChanged during typing, not only when the cell loses
            // focus.
            if (this.GridTable.IsCurrentCellDirty)
            {
                this.GridTable.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void GridTable_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            PecEepromEditorTableColumn column = (PecEepromEditorTableColumn)e.ColumnIndex;
            switch (column)
            {
                case PecEepromEditorTableColumn.Value:
                    // Skips changes while a handler is writing cells itself or while freshRead is
                    // set, so the handlers' own writes do not re-enter.
                    if (updatingCell || freshRead)
                    {
                        break;
                    }
                    updatingCell = true;
                    HandleValueChangeRealTime(e);

                    updatingCell = false;
                    break;
            }
        }
        /// <summary>
        /// Event handler for cell end edit event.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">Cell event arguments</param>
        private void GridTable_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // End of edit: Value cells go to HandleValueChange and order cells to
            // HandleOrderValueChange, both under the same updatingCell and freshRead guard as
            // CellValueChanged.
            PecEepromEditorTableColumn column = (PecEepromEditorTableColumn)e.ColumnIndex;
            switch (column)
            {
                case PecEepromEditorTableColumn.Value:
                    if (updatingCell || freshRead)
                    {
                        break;
                    }
                    updatingCell = true;
                    HandleValueChange(e);
                    updatingCell = false;
                    break;
                case PecEepromEditorTableColumn.SerialNum:
                    if (!updatingCell && !freshRead)
                    {
                        updatingCell = true;
                        HandleOrderValueChange(e);
                        updatingCell = false;
                    }
                    break;
            }
        }
    }
}
