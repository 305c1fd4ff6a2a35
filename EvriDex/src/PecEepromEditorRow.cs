/*
 * Builds one DataGridView row for a device register or for one of its bit fields, always with
 * eleven cells in the same order: expander, remove button, row index, up, down, address, port,
 * range, value, read button and name. The constructor picks the register or bit-field layout from
 * the object's type. A register row builds its bit-field child rows lazily on the first expand and
 * inserts them beneath itself; collapsing removes the same row objects. Column positions are
 * fixed: the index setter writes cell 2, the button repaints target cells 1 and 9, and plain-text
 * names go in cell 10.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using PdeDeviceLib;
using PdeUtilities;

namespace EvriDex
{
	public class PecEepromEditorRow : System.Windows.Forms.DataGridViewRow, IExpandableTable
	{
		protected bool modified;
		protected bool dirty;
		protected int numHexCharacters;
		/// <summary>
		/// Child rows for a register's bit fields; null until CreateBitFeildRows runs, and empty
		/// when the register has one bit field or none.
		/// </summary>
		protected ArrayList bitFeildRowList;

		protected int editorRegRowIndex;

		private bool isRegisterRow;

		protected PdeDevObject devObject;
		/// <summary>
		/// Set only on bit-field rows, by CreateBitFeildRows; null for register rows.
		/// </summary>
		protected PecEepromEditorRow parentRegisterRow;

		private bool isDocEnabled;		// Indicates if Device Editor Document is enabled

		public PecEepromEditorRow ( PdeDevObject DevObj, int RIndex, bool isDocEnabled )
		{
			editorRegRowIndex = RIndex;
			parentRegisterRow = null;
			devObject = DevObj;
			bitFeildRowList = null;
			// Integer division: a Range of 7 gives (4 + 7) / 4 = 2 hex digits, and 31 gives 35 / 4
			// = 8. The result pads the value column.
			numHexCharacters = ( 4 + DevObj.GetAddressRange().Range ) / 4;

			this.dirty = false;
			this.modified = false;

			this.isDocEnabled = isDocEnabled;

			// Any other object type throws, so only registers (including special and illegal ones)
			// and bit fields can be shown.
			switch ( devObject.DevType )
			{
				case PdeDevObjectType.MiraSpecialRegister:
				case PdeDevObjectType.Register:
				case PdeDevObjectType.IllegalRegister:
					isRegisterRow = true;
					CreateRegisterRow();
					break;

				case PdeDevObjectType.BitFeild:
					isRegisterRow = false;
					this.CreateBitFeildRow();
					break;

				default:
					throw new Exception("Invalid Device object.");
			}
		}

		//
		// Public Properities
		//
		public bool Dirty
		{
			get
			{
				return this.dirty;
			}
			set
			{
				this.dirty = value;
			}
		}

		public bool Modified
		{
			get
			{
				return this.modified;
			}
			set
			{
				this.modified = value;
			}
		}

		public int NumHexCharacters
		{
			get
			{
				return this.numHexCharacters;
			}
		}

		public ArrayList BitFeildRowList
		{
			get
			{
				return this.bitFeildRowList;
			}
		}

		public int EditorRowIndex
		{
			get
			{
				return this.editorRegRowIndex;
			}
			set
			{
				this.editorRegRowIndex = value;
				// Keeps the row-index cell in step; on a bit-field row this replaces the empty
				// text it was built with.
				this.Cells[2].Value = this.editorRegRowIndex.ToString();
			}
		}

		public bool IsRegisterRow
		{
			get
			{
				return this.isRegisterRow;
			}
		}

		/// <summary>
		/// Both Register and BitFeild are direct casts, so Register throws InvalidCastException on
		/// a bit-field row and BitFeild throws it on a register row; check IsRegisterRow first.
		/// </summary>
		public PdeDevRegister Register
		{
			get
			{
				return ( PdeDevRegister ) this.devObject;
			}
			set
			{
				this.devObject = value;
			}
		}

		public PdeDevBitFeild BitFeild
		{
			get
			{
				return ( PdeDevBitFeild ) this.devObject;
			}
		}


		public PecEepromEditorRow ParentRegisterRow
		{
			get
			{
				return ( this.parentRegisterRow );
			}
			set
			{
				this.parentRegisterRow = value;
			}
		}
		//
		// Private Helper Functions
		//
		protected void CreateRegisterRow()
		{
			PdeDevRegister dReg = (PdeDevRegister) this.devObject;

			// 
			// Add cells to the row
			//

			DataGridViewCheckBoxCell expanderCell = new PecExpandingButtonCell();

			// A register with exactly one bit field gets a dummy expander, matching
			// CreateBitFeildRows, which makes child rows only when there are two or more.
			if ( dReg.BitFeildList.Count == 1 )
			{
				((PecExpandingButtonCell)expanderCell).IsDummy = true;
			}
			this.Cells.Add(expanderCell);
			
			// Add remove button cell.
			DataGridViewButtonCell btnCell = new PecGridViewButtonCell();
			((PecGridViewButtonCell)btnCell).ButtonInvalidate += new PecGridViewButtonCell.InvalidateButtonArea(removeButtonCell_ButtonInvalidate);
			((PecGridViewButtonCell)btnCell).ButtonBackColor = Color.Azure;
			((PecGridViewButtonCell)btnCell).BorderColor = Color.SteelBlue;
			((PecGridViewButtonCell)btnCell).ButtonHoverBackColor = Color.LightSteelBlue;
			((PecGridViewButtonCell)btnCell).TextColor = Color.Black;
			((PecGridViewButtonCell)btnCell).ButtonText = " Remove";
			btnCell.Value = "Remove";
			this.Cells.Add(btnCell);

			// Add row Index Cell.
			DataGridViewTextBoxCell rowIndexTextCell = new DataGridViewTextBoxCell();
			rowIndexTextCell.Value = this.editorRegRowIndex.ToString();
			this.Cells.Add(rowIndexTextCell);
			
			// Add up image Cell.
			btnCell = new DataGridViewImageButtonUpCell();
			this.Cells.Add(btnCell);

			// Add down image Cell.
			btnCell = new DataGridViewImageButtonDownCell();
			this.Cells.Add(btnCell);

			// Add Address
			rowIndexTextCell = new DataGridViewTextBoxCell();
			// Example: 0x41234 / 0x1000 is 0x41, so 0x41234 & 0xfff gives 0x234, shown as
			// 00000234. Addresses outside the three listed blocks are shown whole, padded to eight
			// hex digits.
			uint regAddr = dReg.AbsoluteAddress;

			// KLUDGE: The absolute address is the internal address for the framework
			// So mask off the external port address.
			if ( ( ( dReg.AbsoluteAddress / 0x1000 ) == 0x41 ) ||
				( ( dReg.AbsoluteAddress / 0x1000 ) == 0x40 ) ||
				( ( dReg.AbsoluteAddress / 0x1000 ) == 0xff )
				)
			{
				regAddr = ( dReg.AbsoluteAddress & 0xfff );
			}
			rowIndexTextCell.Value = regAddr.ToString( "X" ).PadLeft( 8, '0' );
			this.Cells.Add(rowIndexTextCell);

			// Add Port
			rowIndexTextCell = new DataGridViewTextBoxCell();
			string[] Port;
			if ( !dReg.ShadowRegister )
			{
				// Shows the trimmed text after the first colon, so a PortName of "P: 3" shows "3";
				// with no colon the cell shows "0". Shadow registers skip the split and show
				// Shadow.
				Port = dReg.PortName.Split(':');
				if ( Port.GetLength( 0 ) > 1 )
				{
					rowIndexTextCell.Value = Port[1].Trim();
				}
				else
				{
					rowIndexTextCell.Value = "0";
				}
			}
			else
			{
				rowIndexTextCell.Value = "Shadow";
			}
			this.Cells.Add(rowIndexTextCell);

			// Add Range
			rowIndexTextCell = new DataGridViewTextBoxCell();
			PdeAddressRange dAddrRange = ( (PdeDevObject)dReg ).GetAddressRange();
			rowIndexTextCell.Value = string.Format( "{0}:{1}", dAddrRange.High, dAddrRange.Low );
			this.Cells.Add(rowIndexTextCell);
			
			// Add Shared
			rowIndexTextCell = new DataGridViewTextBoxCell();
			// PadLeft only widens, so a value with more digits than NumHexCharacters is shown in
			// full.
			rowIndexTextCell.Value = dReg.SharedRegister.ToString("X").PadLeft( this.NumHexCharacters, '0' );
			this.Cells.Add(rowIndexTextCell);

			// Add Read button cell.
			btnCell = new PecGridViewButtonCell();
			((PecGridViewButtonCell)btnCell).ButtonInvalidate += new PecGridViewButtonCell.InvalidateButtonArea(readButtonCell_ButtonInvalidate);
			((PecGridViewButtonCell)btnCell).ButtonBackColor = Color.Gainsboro;
			((PecGridViewButtonCell)btnCell).BorderColor = Color.SteelBlue;
			((PecGridViewButtonCell)btnCell).ButtonHoverBackColor = Color.LightSalmon;
			((PecGridViewButtonCell)btnCell).TextColor = Color.Black;
			((PecGridViewButtonCell)btnCell).ButtonText = "Rd";
			btnCell.Value = "Rd";
			this.Cells.Add(btnCell);

			// Add Name
			if ( this.isDocEnabled )
			{
				PecGridViewLinkCell linkCell = new PecGridViewLinkCell( dReg.Name );
				linkCell.CellFont = new Font( "Tahoma", 8, FontStyle.Bold );
				this.Cells.Add( linkCell );
			}
			else
			{
				// Cells[10] is this name cell only because exactly ten cells were added before it.
				this.Cells.Add( new DataGridViewTextBoxCell() );
				( ( DataGridViewTextBoxCell ) this.Cells[ 10 ] ).Value = dReg.Name;
			}

			if ( ( ( PdeDevObject ) dReg ).DevType == PdeDevObjectType.MiraSpecialRegister )
			{
				this.DefaultCellStyle.BackColor = Color.Tan;
			}
			// Checked after the special-register colour, so a station register is always shown
			// yellow even when it is also a special register.
			if ( dReg.IsStationRegister )
			{
				this.DefaultCellStyle.BackColor = Color.LightGoldenrodYellow;
			}
		}

		protected void CreateBitFeildRow()
		{
			PdeDevBitFeild dBitFeild = (PdeDevBitFeild) this.devObject;

			// 
			// Add cells to the row
			//
			DataGridViewCheckBoxCell expanderCell = new PecExpandingButtonCell();
			((PecExpandingButtonCell)expanderCell).IsDummy = true;
			// Bit-field rows keep the register layout with inert cells (dummy expander, dummy
			// remove and read buttons, and empty index, address and port) so their columns line up
			// with the parent row.
			this.Cells.Add(expanderCell);
			
			// Add dummy cell the same size as the 1st button cell.
			DataGridViewButtonCell btnCell = new PecGridViewButtonCell();
			((PecGridViewButtonCell)btnCell).ButtonText = "X";
			((PecGridViewButtonCell)btnCell).DummyButton = true;
			btnCell.Value = "Remove";
			this.Cells.Add(btnCell);

			// Add dummy row Index Cell.
			DataGridViewTextBoxCell rowIndexTextCell = new DataGridViewTextBoxCell();
			rowIndexTextCell.Value = "";
			this.Cells.Add(rowIndexTextCell);

			// Built with true, unlike the up and down cells of a register row.
			btnCell = new DataGridViewImageButtonUpCell( true );
			this.Cells.Add(btnCell);

			// Add down image Cell.
			btnCell = new DataGridViewImageButtonDownCell( true );
			this.Cells.Add(btnCell);

			// Add dummy cells for the Address and Port columns.
			rowIndexTextCell = new DataGridViewTextBoxCell();
			rowIndexTextCell.Value = "";
			this.Cells.Add(rowIndexTextCell);
			rowIndexTextCell = new DataGridViewTextBoxCell();
			rowIndexTextCell.Value = "";
			this.Cells.Add(rowIndexTextCell);

			// Add Range
			rowIndexTextCell = new DataGridViewTextBoxCell();
			// A bit field takes its span from GetAddress cast to BitAddressRange and its value
			// from GetValue, not from the register's address range and shared value.
			BitAddressRange dBitRange = (BitAddressRange)((PdeDevObject)dBitFeild).GetAddress();
			rowIndexTextCell.Value = string.Format( "{0}:{1}", dBitRange.High, dBitRange.Low );
			this.Cells.Add(rowIndexTextCell);
			
			// Add Shared
			rowIndexTextCell = new DataGridViewTextBoxCell();
			rowIndexTextCell.Value = ( (PdeDevObject)dBitFeild ).GetValue().ToString("X").PadLeft( NumHexCharacters, '0' );
			this.Cells.Add(rowIndexTextCell);

			// Add Read button cell.
			btnCell = new PecGridViewButtonCell();
			((PecGridViewButtonCell)btnCell).DummyButton = true;
			this.Cells.Add(btnCell);

			// Add Name
			if ( this.isDocEnabled )
			{
				PecGridViewLinkCell linkCell = new PecGridViewLinkCell( dBitFeild.Name );
				linkCell.CellFont = new Font( "Tahoma", 8, FontStyle.Bold );
				this.Cells.Add( linkCell );
			}
			else
			{
				this.Cells.Add( new DataGridViewTextBoxCell() );
				( ( DataGridViewTextBoxCell ) this.Cells[ 10 ] ).Value = dBitFeild.Name;
			}
		}

		private void removeButtonCell_ButtonInvalidate()
		{
			// Repaints this row's remove-button cell; DataGridView is read directly, so the row
			// must already be in a grid.
			this.DataGridView.InvalidateCell( 1, this.Index );
		}
		private void readButtonCell_ButtonInvalidate()
		{
			// Same for the read button in column 9.
			this.DataGridView.InvalidateCell( 9, this.Index );
		}
		//
		// IExpandableTable
		//
		/// <summary>
		/// Refresh the table with the appropriate onscreen data
		/// </summary>
		public void RefreshTable()
		{

		}

		/// <summary>
		/// Perform the Expansion of the table what selected row/column
		/// </summary>
		/// <param name="caller"></param>
		public void ExpandTable( Object caller, int Column, int Row )
		{
			// Column must point at the expander cell, or the cast throws; nothing happens if the
			// row is already expanded.
			DataGridView dataGrid = ( DataGridView ) caller;
			PecExpandingButtonCell cell = ( PecExpandingButtonCell ) this.Cells[ Column ];
			if ( !cell.IsExpanded )
			{
				cell.IsExpanded = true;
				this.CreateBitFeildRows();
				// Children go directly below the register in list order: with Row 5 and three bit
				// fields they land at 6, 7 and 8.
				int i = 1;
				DataGridView dGrid = ( DataGridView ) dataGrid;
				foreach( PecEepromEditorRow thisBitFeildRow in this.bitFeildRowList )
				{
					dGrid.Rows.Insert( Row + i++, (DataGridViewRow) thisBitFeildRow );
				}
			}
		}

		public void CreateBitFeildRows()
		{
			// Built only once; later expansions reuse the same row objects, which CollapseTable
			// takes out of the grid without discarding.
			if ( this.bitFeildRowList == null )
			{
				PdeDevRegister myReg = (PdeDevRegister) devObject;
				this.bitFeildRowList = new ArrayList( myReg.BitFeildList.Count );
				if ( myReg.BitFeildList.Count > 1 )
				{
					foreach( PdeDevBitFeild bitFeild in myReg.BitFeildList )
					{
						// Each child inherits the register's index and document-enabled setting,
						// though a bit-field row shows an empty index cell.
						PecEepromEditorRow thisBFRow = new PecEepromEditorRow( bitFeild, this.editorRegRowIndex, this.isDocEnabled );
						thisBFRow.ParentRegisterRow = this;
						bitFeildRowList.Add( thisBFRow );
					}
				}
			}
		}

		/// <summary>
		/// Perform the Collapse of the table what selected row/column
		/// </summary>
		/// <param name="caller"></param>
		public void CollapseTable( Object caller, int Column, int Row )
		{
			// Marks the cell collapsed even when there are no child rows; the null check covers a
			// register that was never expanded.
			PecExpandingButtonCell cell = ( PecExpandingButtonCell ) this.Cells[ Column ];
			cell.IsExpanded = false;
			DataGridView dGrid = ( DataGridView ) caller;
			if ( this.bitFeildRowList != null )
			{
				foreach( PecEepromEditorRow thisBitFeildRow in this.bitFeildRowList )
				{
					dGrid.Rows.Remove( (DataGridViewRow) thisBitFeildRow );
				}
			}
		}
	}
}
