/*
 * Builds one row of the register-details grid, either for a register or for one of its bit fields,
 * and lets a register row show and hide its bit field rows directly beneath it. A row is made by a
 * constructor and then filled by CreateRegisterRow or CreateBitFeildRow, which add cells in
 * PecRegisterTableColumnType order; the file-based constructor builds the same layout itself.
 * CreateRegisterRow stores the register value, and CreateBitFeildRows cuts each field's value out
 * of it when it builds the child rows. ExpandTable and CollapseTable insert and remove those
 * cached child rows in the grid passed as caller. The Wr and Rd cells call back into the row so
 * the grid repaints only that button cell.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using PdeDeviceLib;

namespace EvriDex
{
    /// <summary>
    /// Row of PecRegisterDetailsTable (the table of PecDeviceEditorForm): a register with its
    /// memory-mapped address, EEPROM address, port, port address, range, value, Wr and Rd
    /// buttons and name, or one of its bit fields. Cells follow PecRegisterTableColumnType.
    /// The fixed-address twin of PecVarAddrMmapEditorRow.
    /// </summary>
    public class PecDeviceEditorRow : DataGridViewRow, IExpandableTable
    {
        /// <summary>
        /// Only stored and returned through Modified and Dirty here; the device constructor clears
        /// both.
        /// </summary>
        protected bool modified;
        protected bool dirty;
        /// <summary>
        /// Width of the Value cell in hex digits; derived from the object's address range in the
        /// device constructor, otherwise 8.
        /// </summary>
        protected int numHexCharacters;
        /// <summary>
        /// Stays null until CreateBitFeildRows runs, then holds the cached child rows in
        /// BitFeildList order; it is empty when the register has one field or none.
        /// </summary>
        protected ArrayList bitFeildRowList;
        /// <summary>
        /// Bit field rows get their parent register's index, not an index of their own.
        /// </summary>
        protected int editorRegRowIndex;
        /// <summary>
        /// Left at false by the device constructor until CreateRegisterRow sets it to true.
        /// </summary>
        bool isRegisterRow;
        protected PdeDevObject devObject;
        /// <summary>
        /// Set on each child row by CreateBitFeildRows; null on register rows.
        /// </summary>
        protected PecDeviceEditorRow parentRegisterRow;
        /// <summary>
        /// Set only by CreateRegisterRow and stays 0 otherwise; GetValue masks it to get bit field
        /// values.
        /// </summary>
        uint registerValue;
        uint absoluteAddress;

        /// <summary>
        /// Chooses a PecGridViewLinkCell instead of a plain text cell for the name column.
        /// </summary>
        bool isDocEnabled;

        /// <summary>
        /// An empty row (the grid makes rows of its type by this constructor when it copies one).
        /// </summary>
        public PecDeviceEditorRow()
        {
            numHexCharacters = 8;
            isRegisterRow = true;
        }

        /// <summary>
        /// A row of a register or bit field of the device; CreateRegisterRow or CreateBitFeildRow adds its cells.
        /// </summary>
        public PecDeviceEditorRow(PdeDevObject DevObj, int RIndex, bool enableDoc)
        {
            editorRegRowIndex = RIndex;
            parentRegisterRow = null;
            devObject = DevObj;
            bitFeildRowList = null;

            // For example, a Range of 31 gives (31 + 4) / 4 = 8 digits and a Range of 7 gives 2; a
            // negative Range falls back to 8.
            int regSize = DevObj.GetAddressRange().Range;
            if (regSize < 0)
                numHexCharacters = 8;
            else
                numHexCharacters = (regSize + 4) / 4;

            dirty = false;
            modified = false;

            isDocEnabled = enableDoc;
        }

        /// <summary>
        /// A row of a register read from a file (no register object): empty text cells
        /// for the caller to fill, no buttons.
        /// </summary>
        public PecDeviceEditorRow(int RIndex)
        {
            editorRegRowIndex = RIndex;
            bitFeildRowList = null;
            isRegisterRow = true;
            numHexCharacters = 8;

            // The row has no register object, so its expander is a dummy and cannot expand.
            PecExpandingButtonCell expCell = new PecExpandingButtonCell();
            expCell.IsDummy = true;
            Cells.Add(expCell);

            // AbsoluteAddress, EepromAddress, Port, PortAddress, Range, Value
            for (int i = (int)PecRegisterTableColumnType.AbsoluteAddress; i <= (int)PecRegisterTableColumnType.Value; i++)
            {
                // Relies on the enum values from AbsoluteAddress to Value being consecutive, so
                // that one text cell lands in each column.
                Cells.Add(new DataGridViewTextBoxCell());
            }

            // Both buttons are dummies, so this row offers no write or read, but it keeps the same
            // column count as a device row.
            PecGridViewButtonCell writeButtonCell = new PecGridViewButtonCell();
            writeButtonCell.ButtonText = "Wr";
            writeButtonCell.Value = "Wr";
            writeButtonCell.DummyButton = true;
            Cells.Add(writeButtonCell);

            PecGridViewButtonCell readButtonCell = new PecGridViewButtonCell();
            readButtonCell.ButtonText = "Rd";
            readButtonCell.Value = "Rd";
            readButtonCell.DummyButton = true;
            Cells.Add(readButtonCell);

            // Name column, left empty like the other text cells.
            Cells.Add(new DataGridViewTextBoxCell());
        }

        #region Properties
        public bool Dirty
        {
            get { return dirty; }
            set { dirty = value; }
        }

        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }

        public int NumHexCharacters
        {
            get { return numHexCharacters; }
        }

        public ArrayList BitFeildRowList
        {
            get { return bitFeildRowList; }
        }

        public int EditorRowIndex
        {
            get { return editorRegRowIndex; }
        }

        public bool IsRegisterRow
        {
            get { return isRegisterRow; }
        }

        public PdeDevRegister Register
        {
            get { return devObject as PdeDevRegister; }
        }

        public PdeDevBitFeild BitFeild
        {
            get { return devObject as PdeDevBitFeild; }
        }

        public PecDeviceEditorRow ParentRegisterRow
        {
            get { return parentRegisterRow; }
            set { parentRegisterRow = value; }
        }

        public uint RegisterValue
        {
            get { return registerValue; }
        }

        public uint AbsoluteAddress
        {
            get { return absoluteAddress; }
        }
        #endregion Properties

        #region Cells
        /// <summary>
        /// Adds the cells of a register row: address, EEPROM address (blank if -1: the register
        /// has none), port (from "Port: n"), port address, range, value, Wr, Rd and name.
        /// </summary>
        public void CreateRegisterRow(uint Address, string PortName, uint Value, int EepromAddress)
        {
            // Address and value are stored before any cells are added; GetValue later depends on
            // registerValue.
            isRegisterRow = true;
            absoluteAddress = Address;
            registerValue = Value;

            // The cast needs a row built from a PdeDevRegister; a bit field object makes this
            // throw.
            PdeDevRegister reg = (PdeDevRegister)devObject;

            // expandCell
            PecExpandingButtonCell expCell = new PecExpandingButtonCell();
            // A register with zero or one bit field gets a dummy expander, which matches
            // CreateBitFeildRows making no child rows in that case.
            if (reg.BitFeildList.Count <= 1)
            {
                expCell.IsDummy = true;
            }
            Cells.Add(expCell);

            // absAddrCell
            DataGridViewTextBoxCell textCell = new DataGridViewTextBoxCell();
            // Always eight hex digits, for example 0x1A04 becomes "00001A04".
            textCell.Value = Address.ToString("X").PadLeft(8, '0');
            Cells.Add(textCell);

            // eepromAddrCell
            textCell = new DataGridViewTextBoxCell();
            // A negative EEPROM address leaves the cell blank.
            if (EepromAddress >= 0)
            {
                textCell.Value = EepromAddress.ToString("X").PadLeft(8, '0');
            }
            else
            {
                textCell.Value = "";
            }
            Cells.Add(textCell);

            // portCell
            textCell = new DataGridViewTextBoxCell();
            // Takes the text after the first colon and trims it, so "Port: 3" gives "3"; a null
            // name or one with no colon gives "0".
            string[] names = (PortName != null) ? PortName.Split(':') : new string[0];
            if (names.GetLength(0) > 1)
            {
                textCell.Value = names[1].Trim();
            }
            else
            {
                textCell.Value = "0";
            }
            Cells.Add(textCell);

            // portAddrCell
            textCell = new DataGridViewTextBoxCell();
            // Keeps the low 12 bits of the address: 0x40021A04 becomes 0xA04, shown as "00000A04".
            uint offsetAddr = Address & 0xfff;
            textCell.Value = offsetAddr.ToString("X").PadLeft(8, '0');
            Cells.Add(textCell);

            // rangeCell
            textCell = new DataGridViewTextBoxCell();
            PdeAddressRange addrRange = devObject.GetAddressRange();
            // Shown as "High:Low", for example "31:0".
            textCell.Value = String.Format("{0}:{1}", addrRange.High, addrRange.Low);
            Cells.Add(textCell);

            // valueCell
            textCell = new DataGridViewTextBoxCell();
            // Padded to the register's width; PadLeft does not cut a longer value, so more digits
            // than NumHexCharacters still show in full.
            textCell.Value = Value.ToString("X").PadLeft(NumHexCharacters, '0');
            Cells.Add(textCell);

            // writeButtonCell
            PecGridViewButtonCell writeButtonCell = new PecGridViewButtonCell();
            // The cell raises ButtonInvalidate when its look changes, and the handler repaints
            // only this cell.
            writeButtonCell.ButtonInvalidate += new PecGridViewButtonCell.InvalidateButtonArea(writeButtonCell_ButtonInvalidate);
            writeButtonCell.ButtonBackColor = Color.Gainsboro;
            writeButtonCell.BorderColor = Color.SteelBlue;
            writeButtonCell.ButtonHoverBackColor = Color.LightSalmon;
            writeButtonCell.TextColor = Color.Black;
            writeButtonCell.ButtonText = "Wr";
            writeButtonCell.Value = "Wr";
            Cells.Add(writeButtonCell);

            // readButtonCell
            PecGridViewButtonCell readButtonCell = new PecGridViewButtonCell();
            readButtonCell.ButtonInvalidate += new PecGridViewButtonCell.InvalidateButtonArea(readButtonCell_ButtonInvalidate);
            readButtonCell.ButtonBackColor = Color.Gainsboro;
            readButtonCell.BorderColor = Color.SteelBlue;
            readButtonCell.ButtonHoverBackColor = Color.LightSalmon;
            readButtonCell.TextColor = Color.Black;
            readButtonCell.ButtonText = "Rd";
            readButtonCell.Value = "Rd";
            Cells.Add(readButtonCell);

            // descCell
            if (isDocEnabled)
            {
                // The link cell and the text cell both show the register name; the choice depends
                // only on isDocEnabled.
                Cells.Add(new PecGridViewLinkCell(reg.Name));
            }
            else
            {
                DataGridViewTextBoxCell descCell = new DataGridViewTextBoxCell();
                descCell.Value = reg.Name;
                Cells.Add(descCell);
            }

            // Registers of type IllegalRegister get the whole row painted light pink.
            if (reg.DevType == PdeDevObjectType.IllegalRegister)
            {
                DefaultCellStyle.BackColor = Color.LightPink;
            }
        }

        /// <summary>
        /// Adds the cells of a bit field row: range, value and name under the register's row.
        /// </summary>
        public void CreateBitFeildRow(PdeUtilities.BitAddressRange range, uint value, string description)
        {
            // The child's NumHexCharacters comes from the field's own range, so the value is
            // padded to the field's width and not the register's.
            isRegisterRow = false;

            PecExpandingButtonCell expCell = new PecExpandingButtonCell();
            expCell.IsDummy = true;
            Cells.Add(expCell);

            // AbsoluteAddress, EepromAddress, Port, PortAddress
            for (int i = (int)PecRegisterTableColumnType.AbsoluteAddress; i <= (int)PecRegisterTableColumnType.PortAddress; i++)
            {
                // The four address columns stay blank so that range and value line up under the
                // register's own columns.
                DataGridViewTextBoxCell blankCell = new DataGridViewTextBoxCell();
                blankCell.Value = "";
                Cells.Add(blankCell);
            }

            DataGridViewTextBoxCell textCell = new DataGridViewTextBoxCell();
            textCell.Value = String.Format("{0}:{1}", range.High, range.Low);
            Cells.Add(textCell);

            textCell = new DataGridViewTextBoxCell();
            textCell.Value = value.ToString("X").PadLeft(NumHexCharacters, '0');
            Cells.Add(textCell);

            // Both button columns hold dummies, so a bit field row cannot be written or read on
            // its own.
            PecGridViewButtonCell dummyButtonCell = new PecGridViewButtonCell();
            dummyButtonCell.DummyButton = true;
            Cells.Add(dummyButtonCell);

            dummyButtonCell = new PecGridViewButtonCell();
            dummyButtonCell.DummyButton = true;
            Cells.Add(dummyButtonCell);

            if (isDocEnabled)
            {
                Cells.Add(new PecGridViewLinkCell(description));
            }
            else
            {
                DataGridViewTextBoxCell descCell = new DataGridViewTextBoxCell();
                descCell.Value = description;
                Cells.Add(descCell);
            }
        }

        private void readButtonCell_ButtonInvalidate()
        {
            // The check skips the repaint while the row is not in a grid; Index is only meaningful
            // once it is.
            if (DataGridView != null)
            {
                DataGridView.InvalidateCell((int)PecRegisterTableColumnType.ReadButton, Index);
            }
        }

        private void writeButtonCell_ButtonInvalidate()
        {
            if (DataGridView != null)
            {
                DataGridView.InvalidateCell((int)PecRegisterTableColumnType.WriteButton, Index);
            }
        }
        #endregion Cells

        #region IExpandableTable
        public void RefreshTable()
        {
        }

        /// <summary>
        /// Shows the rows of the register's bit fields below its row.
        /// </summary>
        public void ExpandTable(object caller, int Column, int Row)
        {
            // Cells[Column] must be a PecExpandingButtonCell and caller must be the grid;
            // otherwise the casts throw.
            PecExpandingButtonCell cell = (PecExpandingButtonCell)Cells[Column];
            if (cell.IsExpanded == false)
            {
                cell.IsExpanded = true;
                // The rows are made on the first expansion only; later expansions reuse the same
                // row objects and the values read then.
                CreateBitFeildRows();

                int rowCount = 1;
                DataGridView table = (DataGridView)caller;
                foreach (PecDeviceEditorRow b in bitFeildRowList)
                {
                    // Inserts at Row+1, Row+2 and so on, so the fields appear under the register
                    // in BitFeildList order.
                    table.Rows.Insert(Row + rowCount++, b);
                }
            }
        }

        /// <summary>
        /// Makes the rows of the register's bit fields (once), with their values in the register's value.
        /// </summary>
        public void CreateBitFeildRows()
        {
            // The check makes the rows once; a value changed afterwards does not reach rows
            // already made.
            if (bitFeildRowList == null)
            {
                PdeDevRegister reg = (PdeDevRegister)devObject;
                bitFeildRowList = new ArrayList(reg.BitFeildList.Count);

                // Only registers with two or more fields get child rows; for one field or none the
                // list stays empty.
                if (reg.BitFeildList.Count > 1)
                {
                    foreach (PdeDevBitFeild b in reg.BitFeildList)
                    {
                        PecDeviceEditorRow bitFeildRow = new PecDeviceEditorRow(b, editorRegRowIndex, isDocEnabled);
                        // Each child's value is cut out of this register's stored value by the
                        // field's bit range.
                        uint value = GetValue(b.GetAddressRange());
                        bitFeildRow.CreateBitFeildRow((PdeUtilities.BitAddressRange)b.GetAddress(), value, b.Name);
                        bitFeildRow.ParentRegisterRow = this;
                        bitFeildRowList.Add(bitFeildRow);
                    }
                }
            }
        }

        protected uint GetValue(PdeAddressRange addressRange)
        {
            uint bitMask = 0;
            uint tmpValue = registerValue;

            // Sets bits Low through High; for High 7 and Low 4 the mask is 0xF0.
            for (int offset = addressRange.Low; offset < addressRange.High + 1; ++offset)
                bitMask |= ((uint)1 << offset);

            // For example 0xABCD masked with 0xF0 gives 0xC0, and the shift by Low gives 0xC.
            tmpValue &= bitMask;
            tmpValue >>= addressRange.Low;

            return tmpValue;
        }

        /// <summary>
        /// Removes the rows of the register's bit fields.
        /// </summary>
        public void CollapseTable(object caller, int Column, int Row)
        {
            PecExpandingButtonCell cell = (PecExpandingButtonCell)Cells[Column];
            // Cleared first, so the cell reads as collapsed even when there are no child rows.
            cell.IsExpanded = false;

            DataGridView table = (DataGridView)caller;
            // A row that never expanded has a null list, so only the flag changes.
            if (bitFeildRowList != null)
            {
                foreach (PecDeviceEditorRow b in bitFeildRowList)
                {
                    // Removes only children that are still in a grid, so rows already gone are
                    // skipped; the cached rows are kept for the next expansion.
                    if (b.DataGridView != null)
                    {
                        table.Rows.Remove(b);
                    }
                }
            }
        }
        #endregion IExpandableTable
    }
}
