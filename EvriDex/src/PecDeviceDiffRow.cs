/*
 * Builds one grid row that compares two device objects side by side, either a register pair or a
 * bit-field pair. A filled row has nine cells: an expander button, the EEPROM address, the
 * absolute address, then each side's high:low range, zero-padded hex value and name, with "-" for
 * a side that is absent. Register rows serve as expandable tables. The first expand builds one
 * child row per bit-field position and caches it, expanding inserts those rows directly below, and
 * collapsing removes the same cached rows. The single-index constructor makes an empty nine-cell
 * placeholder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using PdeManager;
using PdeDeviceLib;
using PdeUtilities;

namespace EvriDex
{
    /// <summary>
    /// Device collection editor data grid view row.
    /// </summary>
    public class PecDeviceDiffRow : DataGridViewRow, IExpandableTable
    {
        /// <summary>
        /// Created by InitializeComponent and released in Dispose.
        /// </summary>
        private IContainer components;


        // If this row is a crc row.
        private bool crcRow;
        // Pde device object, cannot be interpreted until known type.
        protected PdeDevObject devObject0;
        /// <summary>
        /// The counterpart of devObject0 from the second side. Either one may be null, but not
        /// both, because the constructor reads the address range of whichever is present.
        /// </summary>
        protected PdeDevObject devObject1;
        // Parent register row, if bit feild row exists.
        protected PecDeviceDiffRow parentRegisterRow;
        // Hexadecimal characters.
        protected int numHexCharacters;
        // Bit feild row list.
        protected ArrayList bitFeildRowList;
        // Row number in editor.  This could change if register rows are added/deleted.
        protected int editorRegRowIndex;

        /// <summary>
        /// Disposes the component container only on an explicit dispose, then lets the base row
        /// clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="devObj0">First device object</param>
        /// <param name="devObj1">Second device object</param>
        /// <param name="RIndex">Register row index in editor.</param>
        /// <param name="crc">If row is crc</param>
        public PecDeviceDiffRow(PdeDevObject devObj0, PdeDevObject devObj1, int RIndex, bool crc)
        {
            this.InitializeComponent();

            this.editorRegRowIndex = RIndex;
            parentRegisterRow = null;
            this.devObject0 = devObj0;
            this.devObject1 = devObj1;
            // dev is the first non-null object, so its type and address range drive the whole row
            // even when the other side differs.
            PdeDevObject dev = devObj0;
            if (devObj0 == null)
                dev = devObj1;
            crcRow = crc;
            this.bitFeildRowList = null;
            // Hex digit count used to pad register values. A Range of 31 gives (31+4)/4 = 8
            // digits, and a Range of 7 gives 11/4 = 2.
            this.numHexCharacters = (dev.GetAddressRange().Range + 4) / 4;
            
            // Only dev's type is checked. The Create methods then cast both sides to that same
            // type.
            switch (dev.DevType)
            {
                case PdeDevObjectType.Register:

                    CreateRegisterRow();
                    break;


                case PdeDevObjectType.BitFeild:

                    CreateBitFeildRow();
                    break;
                case PdeDevObjectType.Device:
                case PdeDevObjectType.RegisterGroup:
                case PdeDevObjectType.Port:
                case PdeDevObjectType.Invalid:
                    // Container-level objects cannot appear as a row and stop construction with an
                    // exception.
                    throw new Exception("Invalid Device object.");

                // These types produce a row with no cells at all.
                case PdeDevObjectType.IllegalRegister:
                case PdeDevObjectType.MiraSpecialRegister:
                    break;
            }
        }
   
        /// <summary>
        /// Dummy Constructor.
        /// </summary>
        /// <param name="RIndex">Register row index in editor.</param>
        public PecDeviceDiffRow(int RIndex)
        {
            // Leaves both device objects null, crcRow false and numHexCharacters 0. This row has
            // cells but no data behind them.
            this.InitializeComponent();

            this.editorRegRowIndex = RIndex;

            // Add the dummy cell.
            DataGridViewCheckBoxCell cell0 = new PecExpandingButtonCell();
            // The expander cell in column 0, so the placeholder has the same nine-column layout as
            // a data row.
            this.Cells.Add(cell0);

            //1
            DataGridViewTextBoxCell cell1 = new DataGridViewTextBoxCell();
            this.Cells.Add(cell1);
            
            //2
            cell1 = new DataGridViewTextBoxCell();
            this.Cells.Add(cell1);
            
            //3
            cell1 = new DataGridViewTextBoxCell();
            this.Cells.Add(cell1);
            
            //4
            cell1 = new DataGridViewTextBoxCell();
            this.Cells.Add(cell1);
            
            //5
            cell1 = new DataGridViewTextBoxCell();
            this.Cells.Add(cell1);
            
            //6
            cell1 = new DataGridViewTextBoxCell();
            this.Cells.Add(cell1);
            
            //7
            cell1 = new DataGridViewTextBoxCell();
            this.Cells.Add(cell1);

            //8
            cell1 = new DataGridViewTextBoxCell();
            this.Cells.Add(cell1);
        }

        public bool CrcRow
        {
            get
            {
                return crcRow;
            }
        }

        /// <summary>
        /// These getters cast directly, so reading the wrong kind (for example Register0 on a
        /// bit-field row) throws InvalidCastException. A null object comes back as null.
        /// </summary>
        public PdeDevRegister Register0
        {
            get
            {
                return (PdeDevRegister)devObject0;
            }
        }

        public PdeDevBitFeild BitFeild0
        {
            get
            {
                return (PdeDevBitFeild)devObject0;
            }
        }

        public PdeDevRegister Register1
        {
            get
            {
                return (PdeDevRegister)devObject1;
            }
        }

        public PdeDevBitFeild BitFeild1
        {
            get
            {
                return (PdeDevBitFeild)devObject1;
            }
        }

        /// <summary>
        /// CreateBitFeildRows sets this on every child row it builds. It stays null on register
        /// rows.
        /// </summary>
        public PecDeviceDiffRow ParentRegisterRow
        {
            get
            {
                return parentRegisterRow;
            }
            set
            {
                parentRegisterRow = value;
            }
        }

        public int NumHexCharacters
        {
            get
            {
                return numHexCharacters;
            }
        }

        /// <summary>
        /// Null until the first CreateBitFeildRows call, and cached after that.
        /// </summary>
        public ArrayList BitFeildRowList
        {
            get
            {
                return bitFeildRowList;
            }
        }

        /// <summary>
        /// Child bit-field rows carry their parent register's index, not their own grid position.
        /// </summary>
        public int EditorRowIndex
        {
            get
            {
                return editorRegRowIndex;
            }
        }

        protected void CreateRegisterRow()
        {

            PdeDevRegister Register0 = (PdeDevRegister)devObject0;
            PdeDevRegister Register1 = (PdeDevRegister)devObject1;
            if (Register0 == null && Register1 == null)
                return;

            PdeDevRegister Register = Register0;
            // A hidden or missing first register hands display of the shared columns to the
            // second. When no usable register remains, the method returns before adding any cell.
            if (Register0 == null || Register0.Hidden)
            {
                if (Register1 == null)
                    return;
                Register = Register1;
            }

            DataGridViewCheckBoxCell ecellChk = new PecExpandingButtonCell();

            // If only one bit feild exists, it is dummy by default.
            if (Register.BitFeildList.Count == 1)
                ((PecExpandingButtonCell)ecellChk).IsDummy = true;

            Cells.Add(ecellChk);

            DataGridViewTextBoxCell ecellText = new DataGridViewTextBoxCell();

            // uint.MaxValue marks an unset EEPROM address, which is shown blank. Otherwise the
            // address is shown as 8 hex digits, so 0x1A0 becomes "000001A0".
            uint addr = Register.EepromAddress;
            if (addr != uint.MaxValue)
                ecellText.Value = addr.ToString("X").PadLeft(8, (char)('0'));
            else
                ecellText.Value = "";

            Cells.Add(ecellText);
            ecellText = new DataGridViewTextBoxCell();

            // if crc row, the absolute address if not set. 
            if (crcRow)
            {
                addr = uint.MaxValue;
                ecellText.Value = "";
            }
            else
            {
                addr = Register.AbsoluteAddress;
                // Put the absolute address is hex with zero fill
                ecellText.Value = addr.ToString("X").PadLeft(8, (char)('0'));
            }

            Cells.Add(ecellText);

            ecellText = new DataGridViewTextBoxCell();
            PdeAddressRange ar;

            // First sw file value.
            if (Register0 != null)
            {
                // Shown as "High:Low" from the register's address range, for example "31:0".
                ar = Register0.GetAddressRange();
                ecellText.Value = string.Format("{0}:{1}", ar.High, ar.Low);
            }
            else
                ecellText.Value = "-";

            Cells.Add(ecellText);

            ecellText = new DataGridViewTextBoxCell();
            // Second sw file value.
            if (Register1 != null)
            {
                ar = Register1.GetAddressRange();
                ecellText.Value = string.Format("{0}:{1}", ar.High, ar.Low);
            }
            else
                ecellText.Value = "-";

            Cells.Add(ecellText);

            ecellText = new DataGridViewTextBoxCell();
            // First reg value.
            if (Register0 != null)
            {
                // Both sides pad to NumHexCharacters, which comes from the first non-null object,
                // so the two value columns share one width. With width 8, a value of 0x3F shows as
                // "0000003F". PadLeft never truncates a longer value.
                ecellText.Value = Register0.SharedRegister.ToString("X").PadLeft(this.NumHexCharacters, (char)('0'));
            }
            else
                ecellText.Value = "-";

            Cells.Add(ecellText);

            ecellText = new DataGridViewTextBoxCell();
            // Second reg value.
            if (Register1 != null)
            {
                ecellText.Value = Register1.SharedRegister.ToString("X").PadLeft(this.NumHexCharacters, (char)('0'));
            }
            else
                ecellText.Value = "-";

            Cells.Add(ecellText);

            ecellText = new DataGridViewTextBoxCell();
            // First reg name.
            if (Register0 != null)
            {
                ecellText.Value = Register0.Name;
            }
            else
                ecellText.Value = "-";

            Cells.Add(ecellText);

            ecellText = new DataGridViewTextBoxCell();
            // Second reg name.
            if (Register1 != null)
            {
                ecellText.Value = Register1.Name;
            }
            else
                ecellText.Value = "-";

            Cells.Add(ecellText);
        }

        /// <summary>
        /// Fills the same nine columns for a bit-field pair. The expander is always a dummy, and
        /// both address columns are blank because a field has no address of its own.
        /// </summary>
        protected void CreateBitFeildRow()
        {
            PdeDevBitFeild BitFeild0 = (PdeDevBitFeild)devObject0;
            PdeDevBitFeild BitFeild1 = (PdeDevBitFeild)devObject1;
            if (BitFeild0 == null && BitFeild1 == null)
                return;

            DataGridViewCheckBoxCell ecellChk = new PecExpandingButtonCell();
            ((PecExpandingButtonCell)ecellChk).IsDummy = true;
            Cells.Add(ecellChk);

            DataGridViewTextBoxCell ecellText = new DataGridViewTextBoxCell();
            ecellText.Value = "";
            Cells.Add(ecellText);

            ecellText = new DataGridViewTextBoxCell();
            ecellText.Value = "";
            Cells.Add(ecellText);

            ecellText = new DataGridViewTextBoxCell();
            if (BitFeild0 != null)
            {
                // GetAddress is cast to BitAddressRange, so the field's address must be a bit
                // range. Otherwise the cast throws.
                BitAddressRange ar = (BitAddressRange)BitFeild0.GetAddress();
                ecellText.Value = string.Format("{0}:{1}", ar.High, ar.Low);
            }
            else
                ecellText.Value = "-";
            Cells.Add(ecellText);

            ecellText = new DataGridViewTextBoxCell();
            if (BitFeild1 != null)
            {
                BitAddressRange ar = (BitAddressRange)BitFeild1.GetAddress();
                ecellText.Value = string.Format("{0}:{1}", ar.High, ar.Low);
            }
            else
                ecellText.Value = "-";
            Cells.Add(ecellText);

            ecellText = new DataGridViewTextBoxCell();
            if (BitFeild0 != null)
            {
                // Unlike register rows, each side computes its own padding width from that field's
                // range. A 4-bit field with Range 3 gets (3+4)/4 = 1 digit.
                int NumHexChar = (BitFeild0.GetAddressRange().Range + 4) / 4;

                BitFeild0.GetValue();
                ecellText.Value = BitFeild0.GetValue().ToString("X").PadLeft(NumHexChar, (char)('0'));
            }
            else
                ecellText.Value = "-";

            Cells.Add(ecellText);

            ecellText = new DataGridViewTextBoxCell();
            if (BitFeild1 != null)
            {
                int NumHexChar = (BitFeild1.GetAddressRange().Range + 4) / 4;
                ecellText.Value = BitFeild1.GetValue().ToString("X").PadLeft(NumHexChar, (char)('0'));
            }
            else
                ecellText.Value = "-";
            Cells.Add(ecellText);

            ecellText = new DataGridViewTextBoxCell();
            if (BitFeild0 != null)
            {
                ecellText.Value = BitFeild0.Name;
            }
            else
                ecellText.Value = "-";
            Cells.Add(ecellText);

            ecellText = new DataGridViewTextBoxCell();
            if (BitFeild1 != null)
            {
                ecellText.Value = BitFeild1.Name;
            }
            else
                ecellText.Value = "-";
            Cells.Add(ecellText);
        }

        public void RefreshTable()
        {
        }

        /// <summary>
        /// caller must be the DataGridView, Column must be the expander cell's index, and Row must
        /// be this row's index in the grid.
        /// </summary>
        public void ExpandTable(object caller, int Column, int Row)
        {
            PecExpandingButtonCell Cell = (PecExpandingButtonCell)Cells[Column];
            Cell.IsExpanded = true;

            // Builds the child rows only on the first expand. Later expands reinsert the same
            // cached row objects.
            this.CreateBitFeildRows();

            // Bit feild rows start at the next row.
            int RowIndex = 1;

            DataGridView Grid = (DataGridView)caller;
            foreach (PecDeviceDiffRow bitRow in bitFeildRowList)
            {
                // Inserts at Row+1, Row+2 and so on, which keeps list order. For a register at row
                // 5 with three fields, the children land at rows 6, 7 and 8.
                Grid.Rows.Insert(Row + RowIndex, bitRow);
                RowIndex++;
            }
        }

        /// <summary>
        /// Pairs bit fields by list position. The row count is the larger of the two field counts,
        /// and the shorter side is null-padded. With 3 fields against 5, rows 4 and 5 have a null
        /// BitFeild0 and show "-" on that side.
        /// </summary>
        public void CreateBitFeildRows()
        {

            if (bitFeildRowList == null)
            {
                PdeDevRegister Register0 = (PdeDevRegister)devObject0;
                PdeDevRegister Register1 = (PdeDevRegister)devObject1;

                int Count0 = (Register0 != null) ? Register0.BitFeildList.Count : 0;
                int Count = Count0;
                int Count1 = (Register1 != null) ? Register1.BitFeildList.Count : 0;

                if(Count1  > Count)
                    Count = Count1;

                bitFeildRowList = new ArrayList(Count);
                for (int i = 0; i < Count; i++)
                {
                    PdeDevBitFeild BitFeild0 = null;
                    PdeDevBitFeild BitFeild1 = null;

                    if (i < Count0)
                        BitFeild0 = (PdeDevBitFeild)Register0.BitFeildList[i];

                    if (i < Count1)
                        BitFeild1 = (PdeDevBitFeild)Register1.BitFeildList[i];


                    // Children are never CRC rows and share the parent's editor index. Because at
                    // least one side is non-null at every position, the constructor always has an
                    // object to read.
                    PecDeviceDiffRow BitFeildRow = new PecDeviceDiffRow(BitFeild0, BitFeild1, editorRegRowIndex, false);
                    BitFeildRow.ParentRegisterRow = this;

                    bitFeildRowList.Add(BitFeildRow);
                }
            }
        }

        /// <summary>
        /// Removes exactly the rows ExpandTable inserted. It needs bitFeildRowList to be built
        /// already, or the loop throws a NullReferenceException.
        /// </summary>
        public void CollapseTable(object caller, int Column, int Row)
        {
            PecExpandingButtonCell Cell = (PecExpandingButtonCell)Cells[Column];
            Cell.IsExpanded = false;

            DataGridView Grid = (DataGridView)caller;
            foreach (PecDeviceDiffRow bitRow in bitFeildRowList)
            {
                // The rows stay in bitFeildRowList after removal, so the next expand reinserts the
                // same objects.
                Grid.Rows.Remove(bitRow);
            }
        }
    }
}
