/*
 * Represents one PdeDeviceKey as a DataGridView row whose cells are built in the constructor, one
 * per column type, with an expand-button cell in front of hex-formatted PCI fields, chip type and
 * mode. Expanding the row lazily builds child rows for the key's subordinate keys once, caches
 * them, and inserts them directly below this row in the grid. Collapsing removes those same cached
 * row objects by reference, so a later expand reinserts identical instances. Child rows point back
 * to their parent through TopRow, while rows built directly point to themselves.
 */
using System;

using System.Windows.Forms;
using PdeDeviceLib;

namespace EvriDex
{
    public class PecDeviceKeyTableRow : DataGridViewRow, IExpandableTable 
	{
        /// <summary>
        /// Fixed at construction; when true the expand cell is made a dummy even if the key has
        /// subordinate keys.
        /// </summary>
        bool disabled;
        public bool Disabled
        {
            get {return disabled;}
        }

        protected PdeDeviceKey deviceKey;
        public PdeDeviceKey DeviceKey
        {
            get{return deviceKey;}
        }

        /// <summary>
        /// Holds this row itself unless CreateSubordinateRows replaces it with the parent row.
        /// </summary>
        PecDeviceKeyTableRow topRow;
        protected PecDeviceKeyTableRow[] subordinateRows;
		
        /// <summary>
        /// CreateRow runs here and reads the key's fields, so the key must be non-null before the
        /// row exists.
        /// </summary>
        public PecDeviceKeyTableRow(PdeDeviceKey key, bool disabled)
		{
			deviceKey = key;
            topRow = this;
            this.disabled = disabled;
			CreateRow();
		}

        public PecDeviceKeyTableRow TopRow
        {
            get {return topRow;}
            set {topRow = value;}
        }

        protected void CreateRow()
        {
            DataGridViewCheckBoxCell chkCell=null;//used for the expand button column
            DataGridViewTextBoxCell txtCell=null;//used in all other cases

            // Each index is cast to ColumnType, so cells are added in the enum's numeric order and
            // the grid's columns must follow that same order; an index with no matching case adds
            // no cell.
            for(uint i=0 ; i<9 ; i++)			
            {
                chkCell=null;
                txtCell=null;

                switch((PecDeviceKeyTable.ColumnType)i)
                {
                    case PecDeviceKeyTable.ColumnType.ExpandButton:
                        chkCell=new PecExpandingButtonCell();
                        // A key with no subordinate keys has nothing to expand, and a disabled row
                        // must not expand either.
                        if(deviceKey.SubordinateKeys==null || disabled)
                        {
                            ((PecExpandingButtonCell)chkCell).IsDummy=true;
                        }
                        Cells.Add(chkCell);
                        break;

                    case PecDeviceKeyTable.ColumnType.DeviceId:
                        txtCell=new DataGridViewTextBoxCell();
                        // Uppercase hex left-padded to four digits, e.g. 0x1A3 becomes "01A3";
                        // longer values are not cut.
                        txtCell.Value=deviceKey.PciDeviceId.ToString("X").PadLeft(4,'0');
                        Cells.Add(txtCell);
                        break;

                    case PecDeviceKeyTable.ColumnType.VendorId:
                        txtCell=new DataGridViewTextBoxCell();
                        txtCell.Value=deviceKey.PciVendorId.ToString("X").PadLeft(4,'0');
                        Cells.Add(txtCell);
                        break;

                    case PecDeviceKeyTable.ColumnType.Revision:
                        txtCell=new DataGridViewTextBoxCell();
                        // Byte-sized fields are padded to two hex digits, e.g. 0xA becomes "0A".
                        txtCell.Value=deviceKey.ChipRevisionId.ToString("X").PadLeft(2,'0');
                        Cells.Add(txtCell);
                        break;

                    case PecDeviceKeyTable.ColumnType.Bus:
                        txtCell=new DataGridViewTextBoxCell();
                        txtCell.Value=deviceKey.PciBus.ToString("X").PadLeft(2,'0');
                        Cells.Add(txtCell);
                        break;

                    case PecDeviceKeyTable.ColumnType.Function:
                        txtCell=new DataGridViewTextBoxCell();
                        txtCell.Value=deviceKey.PciFunction.ToString("X").PadLeft(2,'0');
                        Cells.Add(txtCell);
                        break;

                    case PecDeviceKeyTable.ColumnType.Slot:
                        txtCell=new DataGridViewTextBoxCell();
                        txtCell.Value=deviceKey.PciSlot.ToString("X").PadLeft(2,'0');
                        Cells.Add(txtCell);
                        break;

                    case PecDeviceKeyTable.ColumnType.BritetorChipType:
                        txtCell=new DataGridViewTextBoxCell();
                        txtCell.Value=deviceKey.BritetorChipType;
                        Cells.Add(txtCell);
                        break;

                    case PecDeviceKeyTable.ColumnType.Mode:
                        txtCell=new DataGridViewTextBoxCell();
                        string strVal="";
                        // Forward and Reverse show the enum name; Regular shows the bus kind
                        // instead, and any other direction throws, aborting row construction.
                        switch(deviceKey.Direction)
                        {
                            case DeviceDirection.Forward:
                            case DeviceDirection.Reverse:
                                strVal=deviceKey.Direction.ToString();
                                break;

                            case DeviceDirection.Regular:
                                strVal=(deviceKey.IsI2cDevice?"I2C":"PCIe");
                                break;

                            default:
                                throw new Exception("Invalid Device Direction.");
                        }
                        txtCell.Value=strVal;
                        Cells.Add(txtCell);
                        break;

                    case PecDeviceKeyTable.ColumnType.Invalid:
                        throw new Exception("Unknow Column type.");
                }//switch
            }//for
        }

        #region Events
        /// <summary>
        /// Column must be the expand-button column and Row this row's current grid index; nothing
        /// happens if the row is already expanded.
        /// </summary>
        public void ExpandTable(object caller, int Column, int Row)
        {
            DataGridView gv=(DataGridView)caller;
            PecExpandingButtonCell ec = (PecExpandingButtonCell)this.Cells[Column];
            if (ec.IsExpanded==false)
            {
                ec.IsExpanded = true;
                CreateSubordinateRows();
                int count = 1;
                DataGridView tb1 = (DataGridView)caller;
                foreach (PecDeviceKeyTableRow row in subordinateRows)
                {
                    // Postfix increment places the first child at Row + 1, the next at Row + 2,
                    // keeping the subordinate keys' order.
                    tb1.Rows.Insert(Row + count++, row);
                }
            }
        }

        /// <summary>
        /// Builds the child rows only on the first call, so every later expand reuses the same
        /// objects that CollapseTable removes by reference.
        /// </summary>
        protected void CreateSubordinateRows()
        {           
            if(subordinateRows==null)
            {
                int rowIndex=0;
                subordinateRows=new PecDeviceKeyTableRow[deviceKey.SubordinateKeys.Length];
                foreach(PdeDeviceKey key in deviceKey.SubordinateKeys)
                {
                    // Children are never disabled, so each child's expand cell depends only on
                    // whether its own key has subordinate keys.
                    subordinateRows[rowIndex]=new PecDeviceKeyTableRow(key, false);
                    subordinateRows[rowIndex].TopRow=this;
                    rowIndex++;
                }
            }
        }
        public void CollapseTable(object caller, int Column, int Row)
        {
            // The button is reset even when no child rows were ever built, so the null check below
            // covers a collapse before any expand.
            PecExpandingButtonCell ec = (PecExpandingButtonCell)this.Cells[Column];
            ec.IsExpanded = false;
            DataGridView tb1 = (DataGridView) caller;
            if(subordinateRows!=null)
            {
                foreach(PecDeviceKeyTableRow row in subordinateRows)
                {
                    tb1.Rows.Remove(row);
                }
            }
        }
		public void RefreshTable()
		{
		}

        #endregion
    }
}
