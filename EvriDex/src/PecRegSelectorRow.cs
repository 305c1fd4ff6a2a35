using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PdeDeviceLib;
using PdeUtilities;

namespace EvriDex
{
    /// <summary>
    /// Row of the register list of the EEPROM editor (PecRegSelectorList): a device register
    /// at its memory-mapped address with its Add button, or one of its bit fields when the
    /// register row is expanded. Cells in the order of PecRegSelectorList.ColumnType.
    /// </summary>
    public class PecRegSelectorRow : DataGridViewRow, IExpandableTable
    {
        private PdeDevRegister rowRegister;
        private PdeDevBitFeild bitFeild;
        private PecRegSelectorRow parentRegisterRow;
        private List<PecRegSelectorRow> bitFeildRows;
        private bool isRegisterRow;
        private bool isStationRegister;
        private uint absoluteAddress;
        private int port;
        private bool docEnabled;

        /// <summary>
        /// A row of the register; CreateRegisterRow then fills its cells.
        /// </summary>
        public PecRegSelectorRow(PdeDevRegister register, bool docEnabled)
        {
            rowRegister = register;
            this.docEnabled = docEnabled;
            isRegisterRow = true;
            isStationRegister = register.IsStationRegister;
        }

        /// <summary>
        /// A row of a bit field of the register of the parent row.
        /// </summary>
        private PecRegSelectorRow(PecRegSelectorRow parent, PdeDevBitFeild bitFeild)
        {
            parentRegisterRow = parent;
            // Address and port are copied from the parent when the row is built, so the parent's
            // CreateRegisterRow must have run first. Later changes to the parent are not seen
            // here.
            rowRegister = parent.rowRegister;
            this.bitFeild = bitFeild;
            docEnabled = parent.docEnabled;
            isRegisterRow = false;
            absoluteAddress = parent.absoluteAddress;
            port = parent.port;
            // Needs bitFeild, set above, and docEnabled for the name cell.
            CreateBitFeildRow();
        }

        #region Properties
        /// <summary>
        /// The register of the row (of the parent row for a bit field row).
        /// </summary>
        public PdeDevRegister RowRegister
        {
            get { return rowRegister; }
            set { rowRegister = value; }
        }

        public PecRegSelectorRow ParentRegisterRow
        {
            get { return parentRegisterRow; }
            set { parentRegisterRow = value; }
        }

        public bool IsRegisterRow
        {
            get { return isRegisterRow; }
            set { isRegisterRow = value; }
        }

        /// <summary>
        /// True to add the register as a station register (virtual switch mode).
        /// </summary>
        public bool IsStationRegister
        {
            get { return isStationRegister; }
            set { isStationRegister = value; }
        }

        /// <summary>
        /// Memory-mapped address of the register at its port.
        /// </summary>
        public uint AbsoluteAddress
        {
            get { return absoluteAddress; }
            set { absoluteAddress = value; }
        }

        /// <summary>
        /// Port of the register, from its memory-mapped address.
        /// </summary>
        public int Port
        {
            get { return port; }
            set { port = value; }
        }
        #endregion Properties

        /// <summary>
        /// Fills the cells of the register row for the register at the memory-mapped address.
        /// </summary>
        public void CreateRegisterRow(uint address)
        {
            absoluteAddress = address;
            // Integer division: every address from n * PORT_WIDTH up to (n + 1) * PORT_WIDTH - 1
            // gives port n.
            port = (int)(address / PdeCommons.PORT_WIDTH);

            PecExpandingButtonCell expanderCell = new PecExpandingButtonCell();
            // A register with no more than one bit field has nothing to expand, so its expander is
            // a dummy.
            expanderCell.IsDummy = rowRegister.BitFeildList.Count <= 1;
            Cells.Add(expanderCell);

            PecDataGridViewCheckBoxCell stationCell = new PecDataGridViewCheckBoxCell(false);
            // Value and Checked both take the flag. Changing IsStationRegister after this call
            // updates neither the cell nor the row colour.
            stationCell.Value = isStationRegister;
            stationCell.Checked = isStationRegister;
            Cells.Add(stationCell);

            DataGridViewButtonCell addCell = new DataGridViewButtonCell();
            addCell.Value = "Add";
            Cells.Add(addCell);

            DataGridViewTextBoxCell textCell = new DataGridViewTextBoxCell();
            // Upper-case hex padded to eight digits, so 0x1A3F shows as "00001A3F". A uint never
            // needs more than eight.
            textCell.Value = address.ToString("X").PadLeft(8, '0');
            Cells.Add(textCell);

            textCell = new DataGridViewTextBoxCell();
            PdeAddressRange range = ((PdeDevObject)rowRegister).GetAddressRange();
            // The bit range as "High:Low", e.g. "31:0".
            textCell.Value = string.Format("{0}:{1}", range.High, range.Low);
            Cells.Add(textCell);

            Cells.Add(NameCell(rowRegister.Name));

            if (isStationRegister)
            {
                DefaultCellStyle.BackColor = Color.LightGoldenrodYellow;
            }
        }

        private void CreateBitFeildRow()
        {
            PecExpandingButtonCell expanderCell = new PecExpandingButtonCell();
            expanderCell.IsDummy = true;
            Cells.Add(expanderCell);

            Cells.Add(new PecDataGridViewCheckBoxCell(true));

            // No Add button: a bit field is added with its register.
            DataGridViewTextBoxCell textCell = new DataGridViewTextBoxCell();
            textCell.Value = "";
            Cells.Add(textCell);

            // An empty address cell keeps the range and name in their columns.
            textCell = new DataGridViewTextBoxCell();
            textCell.Value = "";
            Cells.Add(textCell);

            textCell = new DataGridViewTextBoxCell();
            // The cast throws InvalidCastException if the field's address is not a
            // BitAddressRange.
            BitAddressRange range = (BitAddressRange)((PdeDevObject)bitFeild).GetAddress();
            textCell.Value = string.Format("{0}:{1}", range.High, range.Low);
            Cells.Add(textCell);

            Cells.Add(NameCell(bitFeild.Name));
        }

        private DataGridViewCell NameCell(string name)
        {
            if (docEnabled)
            {
                PecGridViewLinkCell linkCell = new PecGridViewLinkCell(name);
                linkCell.CellFont = new Font("Tahoma", 8, FontStyle.Bold);
                return linkCell;
            }
            DataGridViewTextBoxCell textCell = new DataGridViewTextBoxCell();
            textCell.Value = name;
            return textCell;
        }

        #region IExpandableTable
        public void RefreshTable()
        {
        }

        /// <summary>
        /// Shows the rows of the register's bit fields below this row.
        /// </summary>
        public void ExpandTable(object caller, int Column, int Row)
        {
            DataGridView grid = (DataGridView)caller;
            PecExpandingButtonCell cell = (PecExpandingButtonCell)Cells[Column];
            // An expanded row returns here, so its fields are never inserted twice.
            if (cell.IsExpanded)
            {
                return;
            }
            cell.IsExpanded = true;
            // The field rows are built once and reused on every expansion. Fields added to the
            // register afterwards are not shown.
            if (bitFeildRows == null)
            {
                bitFeildRows = new List<PecRegSelectorRow>();
                foreach (PdeDevBitFeild field in rowRegister.BitFeildList)
                {
                    bitFeildRows.Add(new PecRegSelectorRow(this, field));
                }
            }
            // Row must be this row's index. Starting at 1 puts the first field directly below it,
            // and the fields keep the register's order.
            int i = 1;
            foreach (PecRegSelectorRow row in bitFeildRows)
            {
                grid.Rows.Insert(Row + i++, row);
            }
        }

        /// <summary>
        /// Removes the rows of the register's bit fields.
        /// </summary>
        public void CollapseTable(object caller, int Column, int Row)
        {
            DataGridView grid = (DataGridView)caller;
            PecExpandingButtonCell cell = (PecExpandingButtonCell)Cells[Column];
            // The flag is cleared even if the row was never expanded.
            cell.IsExpanded = false;
            if (bitFeildRows != null)
            {
                foreach (PecRegSelectorRow row in bitFeildRows)
                {
                    // Only field rows currently in this grid are removed. Any other row is
                    // skipped.
                    if (row.DataGridView == grid)
                    {
                        grid.Rows.Remove(row);
                    }
                }
            }
        }
        #endregion IExpandableTable
    }
}
