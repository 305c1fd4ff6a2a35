/*
 * Hosts a register grid whose cell and header events are routed by column index, cast to
 * PecRegisterTableColumnType, to small handlers that forward the event to the owning editor form.
 * SetParentInfo must run before users click or edit, because the forwarding handlers cast
 * parentForm to PecDeviceEditorForm and choose by formType, which does nothing for a diff form.
 * The Value column is styled on the fly from each row's Dirty and Modified flags. A context menu
 * hides and shows columns through a bitmask with one bit per column index. Clicking a Description
 * link cell opens register documentation in a browser form that is created on demand.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PdeDeviceLib;

namespace EvriDex
{
    public partial class PecRegisterDetailsTable : PecUserControlBase, IExpandableTable
    {
        /// <summary>
        /// Created only through the BrowserInstance getter and set back to null once the form is
        /// found disposed, so the next access builds a new one.
        /// </summary>
        PecBrowserForm browser = null;

        /// <summary>
        /// Null until SetParentInfo is called; every forwarding handler reads it.
        /// </summary>
        private PecUserFormControl      parentForm;
        private FormType                formType;

        /// <summary>
        /// The Value-column styles chosen in GridTable_CellFormatting; the constructor sets them
        /// and the properties below only read them.
        /// </summary>
        private Font                    cleanFont;
        private Color                   cleanColor;
        private Font                    dirtyFont;
        private Color                   dirtyColor;
        private Color                   modifiedColor;

        /// <summary>
        /// Bit i set means column i is hidden; restored by "Show All Columns".
        /// </summary>
        private HidableColumnTypeMask   defaultMask = HidableColumnTypeMask.Invalid;
        /// <summary>
        /// Working copy of the hidden-column bits, changed by the context menu and reset whenever
        /// DefaultColumnsMask is set.
        /// </summary>
        private HidableColumnTypeMask   runtimeMask;

        /// <summary>
        /// Starts at 1, so an unset formType (0) matches neither case and the switch-based
        /// forwarding handlers ignore the event.
        /// </summary>
        public enum FormType
        {
            EditorForm = 1,
            DiffForm,
        };

        public PecRegisterDetailsTable()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because GridTable does not exist before it.
            InitailizeFromEvents();
            updateingCell = false;
            freshRead = false;

            cleanColor      = Color.Black;
            cleanFont       = new Font("Courier New", 7.8f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
               
            dirtyColor      = Color.Red;
            dirtyFont       = new Font("Courier New", 7.8f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));

            modifiedColor   = Color.DarkBlue;
        }

        /// <summary>
        /// Attaches the grid handlers in code rather than in the designer file, once per instance;
        /// attaching twice would make each event run twice.
        /// </summary>
        private void InitailizeFromEvents()
        {
            GridTable.CellValueChanged  += new DataGridViewCellEventHandler(GridTable_CellValueChanged);
            GridTable.CellEndEdit       += new DataGridViewCellEventHandler(GridTable_CellEndEdit);
            GridTable.CurrentCellDirtyStateChanged += new EventHandler(GridTable_CurrentCellDirtyStateChanged);
            GridTable.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(GridTable_ColumnHeaderMouseClick);
            GridTable.CellClick += new DataGridViewCellEventHandler(GridTable_CellClick);
            GridTable.CellFormatting += new DataGridViewCellFormattingEventHandler(GridTable_CellFormatting);
            GridTable.CellContentClick += new DataGridViewCellEventHandler(GridTable_CellContentClick);
        }


        /// <summary>
        /// Stores the owner the handlers forward to and the kind of form it is; call it once after
        /// construction.
        /// </summary>
        public void SetParentInfo(PecUserFormControl form, FormType type)
        {
            parentForm = form;
            formType = type;
        }

        /// <summary>
        /// Forwards a click in the write column to the editor form; a diff form ignores it.
        /// </summary>
        private void HandleWriteButtonClicked(DataGridViewCellEventArgs e)
        {
            switch(formType)
            {
                case FormType.EditorForm:
                    PecDeviceEditorForm fEditor = (PecDeviceEditorForm)parentForm;
                    fEditor.HandleWriteButtonClicked(e);
                    break;

                case FormType.DiffForm:
                    break;
            }
        }


        private void HandleReadButtonClicked(DataGridViewCellEventArgs e)
        {
            switch(formType)
            {
                case FormType.EditorForm:
                        PecDeviceEditorForm fEditor = (PecDeviceEditorForm)parentForm;
                        fEditor.HandleReadButtonClicked(e);
                        break;

                case FormType.DiffForm:
                        break;
            }
        }


        /// <summary>
        /// Unlike the other forwarders, does not check formType and always treats parentForm as a
        /// PecDeviceEditorForm.
        /// </summary>
        private void HandleExpandCheckChange(DataGridViewCellEventArgs e)
        {
            PecDeviceEditorForm frm = (PecDeviceEditorForm)parentForm;
           
            frm.HandleExpandCheckChange(e);
        }


        private void HandleValueChange(DataGridViewCellEventArgs e)
        {
            switch(formType)
            {
                case FormType.EditorForm:
                    PecDeviceEditorForm fEditor = (PecDeviceEditorForm)parentForm;
                    fEditor.HandleValueChange(e);
                    break;

                case FormType.DiffForm:
                    break;
            }
        }

        /// <summary>
        /// Runs on each committed change while the cell is still being edited, whereas
        /// HandleValueChange runs once editing ends.
        /// </summary>
        private void HandleValueChangeRealTime(DataGridViewCellEventArgs e)
        {
            switch(formType)
            {
                case FormType.EditorForm:
                    PecDeviceEditorForm fEditor = (PecDeviceEditorForm)parentForm;
                    fEditor.HandleValueChangeRealTime(e);
                    break;

                case FormType.DiffForm:
                    break;
            }
        }

        #region TableEvents

        /// <summary>
        /// Handles clicks on cell content: commits pending check box edits and opens documentation
        /// for link cells in the Description column.
        /// </summary>
        private void GridTable_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            PecRegisterTableColumnType hit = (PecRegisterTableColumnType)e.ColumnIndex;

            switch(hit)
            {
                // Mono commits a check box cell's click only at the next mouse down: commit it now
                case PecRegisterTableColumnType.ExpandingCheck:
                    if(GridTable.IsCurrentCellInEditMode)
                    {
                        GridTable.EndEdit();
                    }
                    break;

                case PecRegisterTableColumnType.Description:
                    DataGridView gridView = sender as DataGridView;
                    // Only link cells open documentation; plain description text is ignored.
                    if(gridView.CurrentCell is DataGridViewLinkCell)
                    {
                        PecDeviceEditorRow  row = (PecDeviceEditorRow)gridView.Rows[e.RowIndex];
                        PdeDevRegister reg = null;

                        // A sub-row has no register of its own, so the documentation shown is that
                        // of its parent register.
                        if(row.IsRegisterRow == true)
                        {
                            reg = row.Register;
                        }
                        else
                        {
                            reg = row.ParentRegisterRow.Register;
                        }

                        // A visible browser is hidden before new content is loaded; a disposed one
                        // is dropped so BrowserInstance builds a fresh form.
                        if(browser != null)
                        {
                            if(BrowserInstance.IsDisposed)
                            {
                                browser = null;
                            }
                            else if(BrowserInstance.Visible)
                            {
                                BrowserInstance.Hide();
                            }
                        }

                        // treat NT as AB Port
                        uint addr           = reg.AbsoluteAddress;
                        // Keeps only the low 12 bits, the offset inside one 0x1000 block; for
                        // AbsoluteAddress 0x2345 this gives 0x345.
                        uint modAddr        = reg.AbsoluteAddress & 0xFFF;

                        // Moves an address below the virtual port's block into that block: with
                        // NTVirtualPort 3 and address 0x2345, 0x2345 < 0x3000, so addr becomes
                        // 0x345 + 0x3000 = 0x3345.
                        if(parentForm.DeviceProxy.Key.NTPortType == PdeNtPortType.NT_Port_Virtual &&
                            reg.AbsoluteAddress < (parentForm.DeviceProxy.Device.NTVirtualPort * 0x1000))
                        {
                            addr = modAddr + (parentForm.DeviceProxy.Device.NTVirtualPort * 0x1000);
                        }

                        // Same relocation for a link port; an address already at or above the
                        // port's block keeps its full value.
                        if(parentForm.DeviceProxy.Key.NTPortType == PdeNtPortType.NT_Port_Link   &&
                            reg.AbsoluteAddress < parentForm.DeviceProxy.Device.NTLinkPort * 0x1000)
                        {
                            addr = modAddr + (parentForm.DeviceProxy.Device.NTLinkPort * 0x1000);
                        }

                        // The window title shows only the offset, so address 0x3345 is titled
                        // "Register 345h".
                        string  url = parentForm.DocRetriever.GetURL(addr);
                        BrowserInstance.DisplayDoc(string.Format("Register {0:X}h", modAddr), url);
                        BrowserInstance.Show(this);
                        BrowserInstance.WindowState = FormWindowState.Normal;
                    }
                    break;
            }
        }

        /// <summary>
        /// Styles only Value cells: Dirty wins over Modified, both use the bold font, and Modified
        /// shows dark blue instead of red.
        /// </summary>
        private void GridTable_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            PecRegisterTableColumnType type = (PecRegisterTableColumnType)e.ColumnIndex;
            if(type == PecRegisterTableColumnType.Value)
            {
                PecDeviceEditorRow  row = (PecDeviceEditorRow)GridTable.Rows[e.RowIndex];

                if(row.Dirty == true)
                {
                    e.CellStyle.ForeColor   = dirtyColor;
                    e.CellStyle.Font        = dirtyFont;
                    return;
                }

                if(row.Modified == true )
                {
                    e.CellStyle.ForeColor   = modifiedColor;
                    e.CellStyle.Font        = dirtyFont;
                    return;
                }

                e.CellStyle.ForeColor   = cleanColor;
                e.CellStyle.Font        = cleanFont;
            }
        }

        /// <summary>
        /// Routes clicks in the write and read button columns; clicks in other columns do nothing
        /// here.
        /// </summary>
        private void GridTable_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            PecRegisterTableColumnType type = (PecRegisterTableColumnType)e.ColumnIndex;

            switch(type)
            {
                case PecRegisterTableColumnType.WriteButton:
                    HandleWriteButtonClicked(e);
                    break;

                case PecRegisterTableColumnType.ReadButton:
                    HandleReadButtonClicked(e);
                    break;
            }
        }

        /// <summary>
        /// Sorts the grid only when the Eeprom Address header is left-clicked; other headers are
        /// ignored.
        /// </summary>
        private void GridTable_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {        
            // Index -1 is the top-left header cell, which belongs to no column.
            if(e.ColumnIndex == -1)
            {
                return;
            }

            if(e.Button == MouseButtons.Left)
            {
                PecRegisterTableColumnType hit              = (PecRegisterTableColumnType)e.ColumnIndex;
                DataGridViewRowCollection rows              = GridTable.Rows;
                
                switch(hit)
                {
                    case PecRegisterTableColumnType.EepromAddress:

                        // collapse table before sort
                        for(int i = 0; i < rows.Count; i++)
                        {
                            // Cell 0 is the expanding column; each expanded row is collapsed in
                            // place, and rows.Count is re-read on every pass so rows removed by a
                            // collapse are not over-indexed.
                            PecDeviceEditorRow row          = (PecDeviceEditorRow)rows[i];
                            PecExpandingButtonCell cell     = (PecExpandingButtonCell)GridTable.Rows[i].Cells[0];

                            // collapse tables immediately
                            if(cell.IsExpanded == true)
                            {
                                row.CollapseTable(GridTable, 0, i);
                            }
                        }

                        // sort the table
                        DataGridViewColumnHeaderCell headerCell = GridTable.Columns[e.ColumnIndex].HeaderCell;

                        // sort list based on last sorting order for this column
                        ListSortDirection direction = ListSortDirection.Ascending;
                        // Toggles from the header's glyph: none or descending gives ascending,
                        // ascending gives descending.
                        if(headerCell.SortGlyphDirection == SortOrder.None)
                        {
                            direction  = ListSortDirection.Ascending;
                        }
                        else if(headerCell.SortGlyphDirection == SortOrder.Ascending)
                        {
                            direction  = ListSortDirection.Descending;
                        }
    
                        GridTable.Sort(GridTable.Columns[e.ColumnIndex], direction);

                        // remove sort order from all headers to eliminate the check mark bug
                        foreach(DataGridViewColumn col in GridTable.Columns)
                        {
                            // Clears every header's glyph before setting the clicked one, so only
                            // one column ever shows a sort arrow.
                            col.HeaderCell.SortGlyphDirection   = SortOrder.None;
                        }

                        // set the clicked header to correct sort order
                        headerCell.SortGlyphDirection   = (direction == ListSortDirection.Ascending ? SortOrder.Ascending : SortOrder.Descending);
                        
                        break;
                }
            }
        }

        /// <summary>
        /// Committing at the first change makes CellValueChanged fire right away, for a check box
        /// toggle or for every keystroke in a Value cell, instead of only when the cell loses
        /// focus.
        /// </summary>
        private void GridTable_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if(GridTable.IsCurrentCellDirty == true)
            {
                GridTable.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// While either flag is true, Value changes are not forwarded; updateingCell stops changes
        /// made by the editor form's own handler from re-entering it.
        /// </summary>
        bool updateingCell; // control flow handle
        bool freshRead;     // control flow handle
        /// <summary>
        /// Forwards check box toggles to the editor's expand/collapse logic and live Value edits to
        /// HandleValueChangeRealTime.
        /// </summary>
        private void GridTable_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            PecRegisterTableColumnType type = (PecRegisterTableColumnType)e.ColumnIndex;
            switch(type)
            {
                // value edited in row of an expandable register
                // when a user is not committing a write
                case PecRegisterTableColumnType.ExpandingCheck:
                    this.HandleExpandCheckChange(e);
                    break; 

                // value edited in row of an expandable column
                // used when user is committing a write
                case PecRegisterTableColumnType.Value:
                    // let control under program guidance flow through
                    if(updateingCell == false && freshRead == false)
                    {
                        updateingCell = true;
                        this.HandleValueChangeRealTime(e);
                        updateingCell = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Forwards a finished Value edit once; the same guards as in GridTable_CellValueChanged
        /// keep program-driven updates from looping back.
        /// </summary>
        private void GridTable_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {        
            PecRegisterTableColumnType type = (PecRegisterTableColumnType)e.ColumnIndex;
            switch(type)
            {
                // value edited in row of an expandable register
                // when a user is not committing a write
                case PecRegisterTableColumnType.Value:
                    // let control under program guidance flow through
                    if(updateingCell == false && freshRead == false)
                    {
                        updateingCell = true;
                        this.HandleValueChange(e);
                        updateingCell = false;
                    }
                    break;

                // value edited in row of an expandable column
                // used when user is committing a write
                case PecRegisterTableColumnType.ExpandingCheck:
                    break;
            }
        }

        #endregion

        #region ColumnContextMenu

        /// <summary>
        /// Column 3 maps to bit 1 &lt;&lt; 3 = 8; checking sets that bit, unchecking XORs it,
        /// clearing the bit the check had set, and the whole mask is then reapplied.
        /// </summary>
        private void HandleShowHide(bool isChecked, Int32 column)
        {
            if(isChecked == true)
            {
                runtimeMask |= (HidableColumnTypeMask)(1 << column);
            }
            else
            {
                runtimeMask ^= (HidableColumnTypeMask)(1 << column);
            }

            HideColumns(runtimeMask);
        }

        /// <summary>
        /// With CheckOnClick, Checked already holds the new state when Click is raised, so true
        /// here means the column is to be hidden.
        /// </summary>
        private void mMapAddressToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            this.HandleShowHide(menuItem.Checked, (Int32)PecRegisterTableColumnType.AbsoluteAddress);
        }

        private void eepromAddressToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            this.HandleShowHide(menuItem.Checked, (Int32)PecRegisterTableColumnType.EepromAddress);
        }

        private void portToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            this.HandleShowHide(menuItem.Checked, (Int32)PecRegisterTableColumnType.Port);
        }
        
        private void portAddressToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            this.HandleShowHide(menuItem.Checked, (Int32)PecRegisterTableColumnType.PortAddress);
        }

        private void descriptionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            this.HandleShowHide(menuItem.Checked, (Int32)PecRegisterTableColumnType.Description);
        }

        /// <summary>
        /// Restores the default hidden columns, not necessarily every column, and clears all five
        /// check marks to match.
        /// </summary>
        private void showAllColumnsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HideColumns(defaultMask);
           
            mMapAddressToolStripMenuItem.Checked    = false;
            eepromAddressToolStripMenuItem.Checked  = false;
            portAddressToolStripMenuItem.Checked    = false;
            portToolStripMenuItem.Checked           = false;
            descriptionToolStripMenuItem.Checked    = false;

            this.runtimeMask = defaultMask;
        }

        /// <summary>
        /// Applies the mask to the ten columns in designer order: mask 0x20 (bit 5) hides only the
        /// Range column and shows the other nine.
        /// </summary>
        public void HideColumns(HidableColumnTypeMask hiddenColumns)
        {
            for(Int32 i = 0; i < 10; i++)
            {
                if(((Int32)hiddenColumns & (1 << i)) != 0)
                {
                    GridTable.Columns[(Int32)i].Visible = false;
                }
                else
                {
                    GridTable.Columns[(Int32)i].Visible = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Makes the row current and selected, then scrolls it to about ten rows below the top:
        /// index 25 puts row 15 first, while index 7 puts row 7 itself first.
        /// </summary>
        public PecDeviceEditorRow SelectRow(Int32 index)
        {
            // Mono scrolls a row into view only as the current cell's row
            foreach(DataGridViewCell cell in GridTable.Rows[index].Cells)
            {
                if(cell.Visible)
                {
                    GridTable.CurrentCell = cell;
                    break;
                }
            }
            GridTable.Rows[index].Selected = true;
            if(index - 10 <= 0)
            {
                GridTable.FirstDisplayedScrollingRowIndex = index;
            }
            else
            {
                GridTable.FirstDisplayedScrollingRowIndex = index - 10;
            }
            return (PecDeviceEditorRow)GridTable.Rows[index];
        }

        #region IExpandableTable Implemenation

        public void RefreshTable()
        {
            //not used for this table, but must satisfy interface
        }

        public void ExpandTable(object caller, Int32 Column, Int32 Row)
        {
            //not used for this table, but must satisfy interface
        }

        public void CollapseTable(object caller, Int32 Column, Int32 Row)
        {
            //not used for this table, but must satisfy interface
        }

        #endregion


        #region Properties

        /// <summary>
        /// Lazily creates the browser form; the link-click handler drops a disposed instance so
        /// this getter can rebuild it.
        /// </summary>
        public PecBrowserForm BrowserInstance
        {
            get
            {
                if(browser == null)
                {
                    browser = new PecBrowserForm();
                }

                return browser;
            }
        }

        /// <summary>
        /// Gives the owning form direct access to the grid for filling and reading rows.
        /// </summary>
        public DataGridView RegisterTable
        {
            get
            {
                return GridTable;
            }
        }

        public Font CleanFont
        {
            get
            {
                return cleanFont;
            }
        }

        public Color CleanColor
        {
            get
            {
                return cleanColor;
            }
        }

        public Font DirtyFont
        {
            get
            {
                return dirtyFont;
            }
        }

        public Color DirtyColor
        {
            get
            {
                return dirtyColor;
            }
        }

        public Color ModifiedColor
        {
            get
            {
                return modifiedColor;
            }
        }

        /// <summary>
        /// Setting also resets runtimeMask, discarding menu changes, but column visibility only
        /// changes when HideColumns is next called.
        /// </summary>
        public HidableColumnTypeMask DefaultColumnsMask
        {
            get { return defaultMask; }
            set { defaultMask = value; runtimeMask = defaultMask; }
        }

        #endregion
    }
}
