/*
 * Models one row of a DataGridView memory-map editor: either a register row or a bit-field row
 * shown beneath its register. Every row holds nine cells in a fixed order: expand button, absolute
 * address, port, offset, bit range, hex value, write button, read button and description. A
 * register row is built by the device constructor followed by CreateRegisterRow. ExpandTable then
 * lazily builds one child row per bit field through CreateBitFeildRows and inserts the children
 * directly below the register. Each child shows its slice of the register value, cut out by
 * GetValue. CollapseTable removes the children from the grid but keeps them cached for the next
 * expansion.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using PdeDeviceLib;

namespace EvriDex
{
    /// <summary>
    /// Implements IExpandableTable so the grid can call ExpandTable and CollapseTable when the
    /// expand cell in a register row is clicked.
    /// </summary>
    public class PecVarAddrMmapEditorRow : DataGridViewRow, IExpandableTable
	{
        /// <summary>
        /// Only InitializeComponent creates this container, and only the device constructor calls
        /// it. In placeholder rows it stays null, which is why Dispose checks it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        protected bool modified;
        protected bool dirty;
        /// <summary>
        /// Pad width for the hex value cell. It is derived from the device object's address range
        /// in the constructor.
        /// </summary>
        protected int  numHexCharacters;
        /// <summary>
        /// Child bit-field rows, built once and reused. It stays null until CreateBitFeildRows
        /// runs; for a register with at most one bit field it becomes an empty list.
        /// </summary>
        protected ArrayList bitFeildRowList;
        /// <summary>
        /// Child rows are given their parent's index, so a register and its bit fields share the
        /// same value.
        /// </summary>
        protected int      editorRegRowIndex;
        bool               isRegisterRow;
        protected PdeDevObject devObject;
        /// <summary>
        /// Set only on bit-field rows, pointing back to the register row that created them.
        /// </summary>
        protected PecVarAddrMmapEditorRow parentRegisterRow;
        /// <summary>
        /// Raw register value passed to CreateRegisterRow; GetValue extracts each bit field from
        /// it.
        /// </summary>
        uint               registerValue;
        /// <summary>
        /// Kept as passed in, before the display masking applied to the address cell.
        /// </summary>
        uint               absoluteAddress;

        /// <summary>
        /// When true, description cells become link cells instead of plain text.
        /// </summary>
        bool               isDocEnabled;

        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - 
		/// do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
		}
        #endregion

        /// <summary>
        /// Sets up a row for a register or bit field but adds no cells; CreateRegisterRow or
        /// CreateBitFeildRow must follow to fill the nine columns.
        /// </summary>
        public PecVarAddrMmapEditorRow(PdeDevObject DevObj, int RIndex, bool enableDoc)
        {
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            editorRegRowIndex = RIndex;
            parentRegisterRow = null;
            devObject = DevObj;
            bitFeildRowList = null;

            // For a Range of 32 the width is (32 + 4) / 4 = 9 hex digits; for 8 it is 3.
            int regSize = DevObj.GetAddressRange().Range;
            if (regSize < 0)
                regSize = 8;
            else
                numHexCharacters = (regSize + 4) / 4;

            // Some important behaviors
            dirty         = false;
            modified      = false;

            isDocEnabled = enableDoc;
        }
 
        /// <summary>
        /// Builds a placeholder row with all nine columns but no device object: the expand and
        /// button cells are dummies and the text cells are empty.
        /// </summary>
        public PecVarAddrMmapEditorRow (int RIndex)
        {
            editorRegRowIndex = RIndex;
            bitFeildRowList   = null;
            isRegisterRow = true;

            PecExpandingButtonCell expCell = new PecExpandingButtonCell();
            expCell.IsDummy = true;
            Cells.Add(expCell);

			DataGridViewTextBoxCell absAddrCell = new DataGridViewTextBoxCell();
            Cells.Add(absAddrCell);

			absAddrCell = new DataGridViewTextBoxCell();
			Cells.Add(absAddrCell);

			absAddrCell = new DataGridViewTextBoxCell();
			Cells.Add(absAddrCell);

			absAddrCell = new DataGridViewTextBoxCell();
			Cells.Add(absAddrCell);

			absAddrCell = new DataGridViewTextBoxCell();
			Cells.Add(absAddrCell);

			// Dummy button cells still get the normal colours and caption so the placeholder row
			// looks like a register row.
			PecGridViewButtonCell writeButtonCell = new PecGridViewButtonCell();
            writeButtonCell.ButtonBackColor      = Color.Gainsboro;
            writeButtonCell.BorderColor          = Color.SteelBlue;
            writeButtonCell.ButtonHoverBackColor = Color.LightSalmon;
            writeButtonCell.TextColor            = Color.Black;
			writeButtonCell.ButtonText           = "Wr";
			writeButtonCell.Value                = "Wr";
			writeButtonCell.ButtonText           = "Wr";
			writeButtonCell.Value                = "Wr";
            writeButtonCell.DummyButton          = true;
            Cells.Add(writeButtonCell);

			PecGridViewButtonCell readButtonCell = new PecGridViewButtonCell();
            readButtonCell.ButtonBackColor      = Color.Gainsboro;
            readButtonCell.BorderColor          = Color.SteelBlue;
            readButtonCell.ButtonHoverBackColor = Color.LightSalmon;
            readButtonCell.TextColor            = Color.Black;
			readButtonCell.ButtonText           = "Wr";
			readButtonCell.Value                = "Wr";
			readButtonCell.ButtonText           = "Rd";
			readButtonCell.Value                = "Rd";
            readButtonCell.DummyButton          = true;
            Cells.Add(readButtonCell);

            DataGridViewTextBoxCell descCell = new DataGridViewTextBoxCell();
            Cells.Add(descCell);
        }

        public bool Dirty
        {
            get{return dirty;}
            set{dirty = value;}
        }

        public bool Modified
        {
            get{return modified;}
            set{modified = value;}
        }

        public int NumHexCharacters
        {
            get {return numHexCharacters;}
        }

        public ArrayList BitFeildRowList
        {
            get {return bitFeildRowList;}
        }

        public int EditorRowIndex
        {
            get {return editorRegRowIndex;}
        }

        public bool IsRegisterRow
        {
            get {return isRegisterRow;}
        }

        /// <summary>
        /// Casts devObject with no type check, so use it only on rows built for a register;
        /// BitFeild below has the same limit for bit-field rows.
        /// </summary>
        public PdeDevRegister Register
        {
            get {return (PdeDevRegister)devObject;}
        }

        public PdeDevBitFeild BitFeild
        {
            get {return (PdeDevBitFeild)devObject;}
        }

        public PecVarAddrMmapEditorRow ParentRegisterRow
        {
            get {return this.parentRegisterRow;}
            set {this.parentRegisterRow = value;}
        }

        public uint RegisterValue
        {
            get {return this.registerValue;}
        }

        public uint AbsoluteAddress
        {
            get {return this.absoluteAddress;}
        }

        /// <summary>
        /// Appends the nine cells in column order. The button invalidate handlers depend on the
        /// write and read buttons landing at columns 6 and 7.
        /// </summary>
        public void CreateRegisterRow(uint Address, string PortName, uint Value)
        {
            isRegisterRow = true;
            this.absoluteAddress = Address;
            this.registerValue = Value;

            PdeDevRegister reg = (PdeDevRegister) devObject;

            // expandCell
            PecExpandingButtonCell expCell = new PecExpandingButtonCell ();
            // A register with a single bit field gets a dummy expand cell. CreateBitFeildRows
            // likewise builds no children for it, so there would be nothing to expand.
            if (reg.BitFeildList.Count == 1)
            {
                expCell.IsDummy = true;
            }
            Cells.Add(expCell);

            // absAddrCell
            DataGridViewTextBoxCell absAddrCell = new DataGridViewTextBoxCell();
            // Only the displayed address is shortened. For example, 0x41234 shifts right to 0x41
            // and is shown as 00000234, while absoluteAddress keeps 0x41234.
            if ((Address >> 12) == 0x41)
            {
                Address &= 0xfff;
            }
            absAddrCell.Value = Address.ToString("X").PadLeft(8, '0');
            Cells.Add(absAddrCell);

            // portCell
            absAddrCell = new DataGridViewTextBoxCell();
            // The port is the text after the first colon, trimmed: "Port : 3" gives "3", and a
            // name with no colon shows "0".
            string [] names = PortName.Split(new char[]{Convert.ToChar(":")});
            if (names.GetLength(0) > 1)
            {
                absAddrCell.Value = names[1].Trim();
            }
            else
            {
                absAddrCell.Value = "0";
            }
            Cells.Add(absAddrCell);

            // offsetAddrCell
            absAddrCell = new DataGridViewTextBoxCell();
            // Keeps the low 12 bits, so 0x5A7F0 gives an offset of 7F0, padded to 000007F0.
            uint offsetAddr = Address & 0xfff;
            absAddrCell.Value = offsetAddr.ToString("X").PadLeft(8, '0');
            Cells.Add(absAddrCell);

            // addrRangeCell
            absAddrCell = new DataGridViewTextBoxCell();
            PdeAddressRange addrRange = devObject.GetAddressRange();
            absAddrCell.Value = String.Format("{0}:{1}",
                                              addrRange.High,
                                              addrRange.Low);
            Cells.Add(absAddrCell);

            // valueCell
            absAddrCell = new DataGridViewTextBoxCell();
            // For example, a value of 0x1F with a width of 9 is shown as 00000001F.
            absAddrCell.Value = Value.ToString("X").PadLeft(NumHexCharacters, '0');
            Cells.Add(absAddrCell);

            // writeButtonCell
            PecGridViewButtonCell writeButtonCell = new PecGridViewButtonCell();
            // Each button asks the row to repaint its own cell; the handlers below hard-code
            // columns 6 and 7.
            writeButtonCell.ButtonInvalidate += new PecGridViewButtonCell.InvalidateButtonArea(this.writeButtonCell_ButtonInvalidate);
            writeButtonCell.ButtonBackColor      = Color.Gainsboro;
            writeButtonCell.BorderColor          = Color.SteelBlue;
            writeButtonCell.ButtonHoverBackColor = Color.LightSalmon;
            writeButtonCell.TextColor            = Color.Black;
			writeButtonCell.ButtonText           = "Wr";
			writeButtonCell.Value                = "Wr";
            Cells.Add(writeButtonCell);

			// readButtonCell
			PecGridViewButtonCell readButtonCell = new PecGridViewButtonCell();
            readButtonCell.ButtonInvalidate += new PecGridViewButtonCell.InvalidateButtonArea(this.readButtonCell_ButtonInvalidate);
            readButtonCell.ButtonBackColor      = Color.Gainsboro;
            readButtonCell.BorderColor          = Color.SteelBlue;
            readButtonCell.ButtonHoverBackColor = Color.LightSalmon;
            readButtonCell.TextColor            = Color.Black;
			readButtonCell.ButtonText           = "Rd";
			readButtonCell.Value                = "Rd";
            Cells.Add(readButtonCell);

            // descCell
            if (isDocEnabled && reg.DevType != PdeDevObjectType.Register &&
                reg.DevType != PdeDevObjectType.BitFeild)
            {
                // A link cell is used only when documentation is enabled and the register's type
                // is neither Register nor BitFeild; every other case falls through to a plain text
                // cell with the name.
                PecGridViewLinkCell descCell = new PecGridViewLinkCell(reg.Name);
                Cells.Add(descCell);
            }
            else
            {
                DataGridViewTextBoxCell descCell = new DataGridViewTextBoxCell();
                descCell.Value = reg.Name;
                Cells.Add(descCell);
            }
        }

        /// <summary>
        /// Greys out the row through its default cell style before building the same cells as the
        /// three-argument overload.
        /// </summary>
        public void CreateRegisterRow(uint Address, string PortName, uint Value,
                                      bool disableonMgmtPort)
        {
            if (disableonMgmtPort == true)
            {
                this.DefaultCellStyle.BackColor = Color.LightGray;
                this.DefaultCellStyle.ForeColor = Color.DimGray;
            }

            CreateRegisterRow(Address, PortName, Value);
        }

        /// <summary>
        /// Builds a child row. The address, port and offset cells are left blank and the buttons
        /// are dummies, so only the range, value and description are shown.
        /// </summary>
        public void CreateBitFeildRow(PdeUtilities.BitAddressRange range, uint value, string description)
        {
            isRegisterRow = false;

            // dummy expand cell
            PecExpandingButtonCell expCell = new PecExpandingButtonCell();
            expCell.IsDummy = true;
            Cells.Add(expCell);

            // absAddrCell
            DataGridViewTextBoxCell absAddrCell = new DataGridViewTextBoxCell();
            absAddrCell.Value = "";
            Cells.Add(absAddrCell);

            // portCell
            absAddrCell = new DataGridViewTextBoxCell();
            absAddrCell.Value = "";
            Cells.Add(absAddrCell);

            // offsetAddrCell
            absAddrCell = new DataGridViewTextBoxCell();
            absAddrCell.Value = "";
            Cells.Add(absAddrCell);

            absAddrCell = new DataGridViewTextBoxCell();
            absAddrCell.Value = String.Format("{0}:{1}", range.High, range.Low);
            Cells.Add(absAddrCell);

            absAddrCell = new DataGridViewTextBoxCell();
            // The padding comes from this bit field's own address range, set in the constructor,
            // not from the register's.
            absAddrCell.Value = value.ToString("X").PadLeft(NumHexCharacters, '0');
            Cells.Add(absAddrCell);


            // dummy wr button cell
            PecGridViewButtonCell dummyButtonCell = new PecGridViewButtonCell();
            dummyButtonCell.DummyButton = true;
            Cells.Add(dummyButtonCell);

            // dummy rd button cell
            dummyButtonCell = new PecGridViewButtonCell();
            dummyButtonCell.DummyButton = true;
            Cells.Add(dummyButtonCell);

            // descCell
            if (this.isDocEnabled == true)
            {
                // Unlike register rows, this uses a link cell whenever documentation is enabled,
                // with no check on the type.
                PecGridViewLinkCell descCell = new PecGridViewLinkCell(description);
                Cells.Add(descCell);
            }
            else
            {
                DataGridViewTextBoxCell descCell = new DataGridViewTextBoxCell();
                descCell.Value = description;
                Cells.Add(descCell);
            }
        }

        /// <summary>
        /// Column 7 is where CreateRegisterRow adds the read button.
        /// </summary>
        private void readButtonCell_ButtonInvalidate()
        {
            this.DataGridView.InvalidateCell(7, this.Index);
        }

        /// <summary>
        /// Column 6 is where CreateRegisterRow adds the write button.
        /// </summary>
        private void writeButtonCell_ButtonInvalidate()
        {
            this.DataGridView.InvalidateCell(6, this.Index);
        }

        public void RefreshTable()
        {
        }

        /// <summary>
        /// Does nothing if the cell is already expanded, so repeated clicks never insert the child
        /// rows twice.
        /// </summary>
        public void ExpandTable(object caller, int Column, int Row)
        {
            DataGridView dataGridView = (DataGridView) caller;
            PecExpandingButtonCell cell  = (PecExpandingButtonCell)Cells[Column];
            if (cell.IsExpanded == false)
            {
                cell.IsExpanded = true;
                CreateBitFeildRows();

                int rowCount = 1;
                DataGridView table = (DataGridView) caller;
                foreach (PecVarAddrMmapEditorRow b in this.bitFeildRowList)
                {
                    // Children go in order directly below this row: with Row = 4 and three bit
                    // fields they land at indexes 5, 6 and 7.
                    table.Rows.Insert(Row + rowCount++, b);
                }
            }
        }

        /// <summary>
        /// The null check caches the list, so the same child row objects are reinserted after a
        /// collapse and their values are not recomputed.
        /// </summary>
        public void CreateBitFeildRows()
        {
            if (this.bitFeildRowList == null)
            {
                PdeDevRegister reg = (PdeDevRegister)this.devObject;
                bitFeildRowList   = new ArrayList(reg.BitFeildList.Count);

                // With one bit field or none the list stays empty, which matches the dummy expand
                // cell set up in CreateRegisterRow.
                if (reg.BitFeildList.Count > 1)
                {
                    foreach (PdeDevBitFeild b in reg.BitFeildList)
                    {
                        PecVarAddrMmapEditorRow bitFeildRow =
                        new PecVarAddrMmapEditorRow(b, this.editorRegRowIndex,
                                                    this.isDocEnabled);


                        // Each child's value is sliced from this register's stored value, not read
                        // again from the device.
                        uint value = this.GetValue(b.GetAddressRange());
                        bitFeildRow.CreateBitFeildRow(
                            (PdeUtilities.BitAddressRange) b.GetAddress(),
                            value, b.Name);
                        // Links each child back to this register row.
                        bitFeildRow.ParentRegisterRow = this;
                        this.bitFeildRowList.Add (bitFeildRow);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a mask covering bits Low..High, inclusive of both ends, ANDs it with
        /// registerValue and shifts the result down to bit 0. For example, with registerValue
        /// 0xABCD and bits 7:4, the mask is 0xF0, the AND gives 0xC0 and the result is 0xC.
        /// </summary>
        protected uint GetValue (PdeAddressRange addressRange)
        {
            uint bitMask = 0;

            uint tmpValue = this.registerValue;

            for (int offset = addressRange.Low; offset < addressRange.High + 1; ++offset)
                bitMask |= ((uint)1 << offset);

            tmpValue &= (bitMask);
            tmpValue >>= addressRange.Low;

            return (tmpValue);
        }

        /// <summary>
        /// Resets the expand state unconditionally. It removes any cached children from the grid
        /// but leaves bitFeildRowList intact for the next ExpandTable.
        /// </summary>
        public void CollapseTable (object caller, int Column, int Row)
        {
            PecExpandingButtonCell cell  = (PecExpandingButtonCell)Cells[Column];
            cell.IsExpanded = false;

            DataGridView table = (DataGridView) caller;
            if (this.bitFeildRowList != null)
            {
                foreach (PecVarAddrMmapEditorRow b in this.bitFeildRowList)
                {
                    // Removes each child row by reference, so it works wherever the children
                    // currently sit in the grid.
                    table.Rows.Remove (b);
                }
            }
        }
	}
}
