/*
 * Shows memory-mapped registers in a DataGridView and forwards clicks and value edits to the
 * owning editor form. The constructor builds the grid and then subscribes to its events.
 * SetParentInfo should be called before the user interacts, because the handlers read formType
 * and, for EditorForm, cast parentForm to PecVarAddrMmapEditorForm; other form types get no
 * forwarding. Value edits pass through two flags that stop re-entry while the parent form handles
 * a change. Column visibility is a bit mask, with bit n hiding column n, shared by HideColumns,
 * the Hide Column menu and DefaultColumnsMask.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using PdeDeviceLib;

namespace EvriDex
{
	public class PecVarAddrRegTable : PecUserControlBase, IExpandableTable	
	{
		/// <summary>
		/// Only EditorForm makes the handlers below forward anything; DiffForm leaves clicks and
		/// edits with the grid alone.
		/// </summary>
		public enum FormType { EditorForm = 0x01, DiffForm = 0x02 };
		
		PecBrowserForm					browser = null;
		PecUserFormControl				parentForm = null;
		FormType						formType;
		/// <summary>
		/// Starts as Invalid and is replaced through DefaultColumnsMask; Show All Columns goes back
		/// to this mask rather than to an empty one.
		/// </summary>
		PecVarAddrRegisterHideMask		defaultMask = PecVarAddrRegisterHideMask.Invalid;
		System.Drawing.Font				cleanFont = null;
		System.Drawing.Color			cleanColor = System.Drawing.Color.Black;
		System.Drawing.Font				dirtyFont = null;
		System.Drawing.Color			dirtyColor = System.Drawing.Color.Red;
		System.Drawing.Color			modifiedColor = System.Drawing.Color.DarkBlue;
		/// <summary>
		/// Hidden-column bits currently in effect, changed by the menu toggles and reset from
		/// defaultMask.
		/// </summary>
		PecVarAddrRegisterHideMask		runtimeMask;
		
		/// <summary>
		/// True while a Value change is being forwarded, so cell writes the parent form makes
		/// during that call do not forward again.
		/// </summary>
		bool							updateingCell;
		/// <summary>
		/// While true, Value edits are not forwarded at all.
		/// </summary>
		bool							freshRead;
	
		public PecVarAddrRegTable()
		{
			// Must run before InitailizeFromEvents, which subscribes to GridTable and needs the
			// grid that InitializeComponent creates.
			InitializeComponent();
			InitailizeFromEvents();
			
			this.updateingCell = false;
			this.freshRead = false;
			
			// Setup default fonts.
			this.cleanColor = System.Drawing.Color.Black;
			// The regular font marks unchanged values; the bold font below is shared by dirty and
			// modified values, which differ only by colour.
			this.cleanFont = new System.Drawing.Font("Courier New", 7.8f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (Byte)(0));
			
			this.dirtyColor = System.Drawing.Color.Red;
			this.dirtyFont = new System.Drawing.Font("Courier New", 7.8f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (Byte)(0));
			
			this.modifiedColor = System.Drawing.Color.DarkBlue;
		}
		
		void InitailizeFromEvents()
		{
			this.GridTable.CellValueChanged				+=new DataGridViewCellEventHandler(this.GridTable_CellValueChanged);
			this.GridTable.CellEndEdit					+=new DataGridViewCellEventHandler(this.GridTable_CellEndEdit);
			this.GridTable.CurrentCellDirtyStateChanged	+=new EventHandler(this.GridTable_CurrentCellDirtyStateChanged);
			this.GridTable.CellClick					+=new DataGridViewCellEventHandler(this.GridTable_CellClick);
			this.GridTable.CellFormatting				+=new DataGridViewCellFormattingEventHandler(this.GridTable_CellFormatting);
			this.GridTable.CellContentClick				+=new DataGridViewCellEventHandler(this.GridTable_CellContentClick);
		}
		
		/// <summary>
		/// With EditorForm, form must be a PecVarAddrMmapEditorForm, or the casts in the Handle
		/// methods throw InvalidCastException.
		/// </summary>
		public void SetParentInfo(PecUserFormControl form, FormType type)
		{
			this.parentForm = form;
			this.formType = type;			
		}

		/// <summary>
		/// Passes the grid's event args on unchanged, so the editor form finds the row and column
		/// from e itself.
		/// </summary>
		void HandleWriteButtonClicked(DataGridViewCellEventArgs e)
		{	
			switch(this.formType)
			{
				case FormType.EditorForm: 
				{
					PecVarAddrMmapEditorForm	form = (PecVarAddrMmapEditorForm)this.parentForm;
					form.HandleWriteButtonClicked(e);
				}
				break;
			}
		}
		
		void HandleReadButtonClicked(DataGridViewCellEventArgs e)
		{		
			switch(this.formType)
			{
				case FormType.EditorForm: 
				{
					PecVarAddrMmapEditorForm	form = (PecVarAddrMmapEditorForm)this.parentForm;
					form.HandleReadButtonClicked(e);
				}
				break;
			}
		}
		
		void HandleExpandCheckChange(DataGridViewCellEventArgs e)
		{
			if (this.formType == FormType.EditorForm)
			{
				PecVarAddrMmapEditorForm    form = (PecVarAddrMmapEditorForm)this.parentForm;
			
				form.HandleExpandCheckChange(e);
			}
		}
		
		/// <summary>
		/// Called when a Value edit ends.
		/// </summary>
		void HandleValueChange(DataGridViewCellEventArgs e)
		{			
			if (this.formType == FormType.EditorForm)
			{
				PecVarAddrMmapEditorForm	form = (PecVarAddrMmapEditorForm)this.parentForm;
			
				form.HandleValueChange(e);
			}
		}
		
		/// <summary>
		/// Called on each committed Value change, which GridTable_CurrentCellDirtyStateChanged
		/// makes happen as soon as the cell turns dirty.
		/// </summary>
		void HandleValueChangeRealTime(DataGridViewCellEventArgs e)
		{			
			if (this.formType == FormType.EditorForm)
			{
				PecVarAddrMmapEditorForm	form = (PecVarAddrMmapEditorForm)this.parentForm;
			
				form.HandleValueChangeRealTime(e);
			}
		}
		
		void GridTable_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			PecVarAddrRegisterTableColumnType	colIndex = (PecVarAddrRegisterTableColumnType)e.ColumnIndex;
		
			// Mono commits a check box cell's click only at the next mouse down: commit it now
			if (colIndex == PecVarAddrRegisterTableColumnType.ExpandingCheck && this.GridTable.IsCurrentCellInEditMode)
			{
				this.GridTable.EndEdit();
			}

			// Only care about if the DocLink cell has been clicked
			if (colIndex == PecVarAddrRegisterTableColumnType.Description)
			{
				DataGridView		table = sender as DataGridView;
				
				// Check if the DocLink cell has been clicked on.
				if (table.CurrentCell is DataGridViewLinkCell)
				{
					// Expects every row to be a PecVarAddrMmapEditorRow; a field row uses its
					// parent's register, so documentation is always looked up per register.
					PecVarAddrMmapEditorRow	row = (PecVarAddrMmapEditorRow)table.Rows[e.RowIndex];
					PdeDevRegister	regInfo = null;
					
					if (row.IsRegisterRow)
					{
						regInfo = row.Register;
					}
					else
					{
						regInfo = row.ParentRegisterRow.Register;
					}
						
					//Clean up previous instance of the browser if the user selects a different device.
					if (browser != null)
					{
						// A browser the user has closed is disposed, so it is dropped and
						// BrowserInstance builds a new one; a live one is hidden and reused.
						if (this.BrowserInstance.IsDisposed == true)
						{
							browser = null;
						}
						else
						{
							if (this.BrowserInstance.Visible == true)
							{
								this.BrowserInstance.Hide();
							}
						}			
					}
					
					uint	mMapAddress = regInfo.AbsoluteAddress;
					// Keeps the low 12 bits, the offset inside a 4 KB page, e.g. 0x1A24 gives
					// 0xA24.
					uint	pageAddr = regInfo.AbsoluteAddress & 0xfff;					
					
					// For a virtual NT port, an address below that port's page base is moved into
					// it: port 3 and address 0x0A24 give 0xA24 + 0x3000 = 0x3A24. Addresses at or
					// above the base stay unchanged.
					if ((this.parentForm.DeviceProxy.Key.NTPortType == PdeNtPortType.NT_Port_Virtual) &&
						(regInfo.AbsoluteAddress < (this.parentForm.DeviceProxy.Device.NTVirtualPort * 0x1000)))
					{
						mMapAddress = (uint)(pageAddr + (this.parentForm.DeviceProxy.Device.NTVirtualPort * 0x1000));
					}
					
					// Same adjustment for a link NT port, still tested against the unadjusted
					// address.
					if ((this.parentForm.DeviceProxy.Key.NTPortType == PdeNtPortType.NT_Port_Link) &&
						(regInfo.AbsoluteAddress < (this.parentForm.DeviceProxy.Device.NTLinkPort * 0x1000)))
					{
						mMapAddress = (uint)(pageAddr + (this.parentForm.DeviceProxy.Device.NTLinkPort * 0x1000));
					}
					
					// Display the documentation for this register in the browser.
					String		relUrlPart = this.parentForm.DocRetriever.GetURL(mMapAddress);
					// The title shows the page offset in hex, e.g. "Register A24h", while the URL
					// is built from the adjusted address.
					this.BrowserInstance.DisplayDoc("Register " + pageAddr.ToString("X") + "h", relUrlPart);
					// The control is passed as owner; the next line restores a minimized window.
					this.BrowserInstance.Show(this);
					this.BrowserInstance.WindowState = FormWindowState.Normal;
				}
			}
		}
			
		void GridTable_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			PecVarAddrRegisterTableColumnType	colIndex = (PecVarAddrRegisterTableColumnType)e.ColumnIndex;
		
			if (colIndex == PecVarAddrRegisterTableColumnType.Value)
			{
				// Dirty takes precedence over Modified: dirty is red bold, modified is dark blue
				// bold, anything else is black regular.
				PecVarAddrMmapEditorRow	row = (PecVarAddrMmapEditorRow)GridTable.Rows[e.RowIndex];

				if (row.Dirty == true)
				{
					e.CellStyle.ForeColor = this.dirtyColor;
					e.CellStyle.Font = this.dirtyFont;
				}
				else
				{
					if (row.Modified == true)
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
		}
		
		void GridTable_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			PecVarAddrRegisterTableColumnType	colIndex = (PecVarAddrRegisterTableColumnType)e.ColumnIndex;
		
			switch(colIndex)
			{
				case PecVarAddrRegisterTableColumnType.WriteButton:
				{	
					HandleWriteButtonClicked(e);
				}
				break;
				
				case PecVarAddrRegisterTableColumnType.ReadButton:
				{
					HandleReadButtonClicked(e);
				}
				break;
			}
		}
	
		void GridTable_CurrentCellDirtyStateChanged(object sender, System.EventArgs e)
		{
			if(GridTable.IsCurrentCellDirty)
			{
				// Committing at once makes CellValueChanged fire while the user is still in the
				// cell, which drives the expand check box and real-time value forwarding.
				GridTable.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
		}
		
		void GridTable_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			PecVarAddrRegisterTableColumnType	colIndex = (PecVarAddrRegisterTableColumnType)e.ColumnIndex;
						
			switch(colIndex)
			{
				case PecVarAddrRegisterTableColumnType.ExpandingCheck:
				{
					HandleExpandCheckChange(e);
				}
				break;
				
				case PecVarAddrRegisterTableColumnType.Value:
				// Skipped while a forward is already running or while freshRead is set.
				if (this.updateingCell == false)
				{
					if (this.freshRead == false)
					{
						this.updateingCell = true;
						HandleValueChangeRealTime(e);
						this.updateingCell =false;
					}
				}
				break;
			}
		}
		
		void GridTable_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			PecVarAddrRegisterTableColumnType	colIndex = (PecVarAddrRegisterTableColumnType)e.ColumnIndex;
			
			switch(colIndex)
			{				
				case PecVarAddrRegisterTableColumnType.Value:
					// Same guards as the real-time path, so the end-of-edit forward cannot
					// re-enter either.
					if (this.updateingCell == false)
					{
						if (this.freshRead == false)
						{
							this.updateingCell = true;
							HandleValueChange(e);
							this.updateingCell = false;
						}
					}
				break;
			}
		}
		
		void HandleShowHide(bool isChecked, Int32 column)
		{
			// For column n the bit is 1 << n, e.g. n = 3 gives 0x8. Checking ORs the bit in;
			// unchecking flips it with XOR.
			if (isChecked == true)
			{
				this.runtimeMask |= (PecVarAddrRegisterHideMask)( 1 << column);
			}
			else
			{
				this.runtimeMask ^= (PecVarAddrRegisterHideMask)(1 << column);
			}

			HideColumns(this.runtimeMask);
		}
		
		void mMapAddressToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			ToolStripMenuItem	toggle = sender as ToolStripMenuItem;
			
			this.HandleShowHide(toggle.Checked, (Int32)(PecVarAddrRegisterTableColumnType.AbsoluteAddress));
		}
		
		void portToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			ToolStripMenuItem	toggle = sender as ToolStripMenuItem;
			
			this.HandleShowHide(toggle.Checked, (Int32)(PecVarAddrRegisterTableColumnType.Port));
		}
		
		void portAddressToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			ToolStripMenuItem	toggle = sender as ToolStripMenuItem;
			
			this.HandleShowHide(toggle.Checked, (Int32)(PecVarAddrRegisterTableColumnType.PortAddress));
		}
		
		void descriptionToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			ToolStripMenuItem	toggle = sender as ToolStripMenuItem;
			
			this.HandleShowHide(toggle.Checked, (Int32)(PecVarAddrRegisterTableColumnType.Description));
		}

		void showAllColumnsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{					
			// Applies the default mask, so columns hidden by default stay hidden, then unchecks
			// the four toggles to match.
			this.HideColumns(this.defaultMask);
		
			this.mMapAddressToolStripMenuItem.Checked = false;
			this.portAddressToolStripMenuItem.Checked = false;
			this.portToolStripMenuItem.Checked = false;
			this.descriptionToolStripMenuItem.Checked = false;
			// Set up the mask for showing the columns.
			this.runtimeMask = this.defaultMask;
		}

		// Public container interface	
		
		// Hide and show columns per the passed-in mask.
		public void HideColumns(PecVarAddrRegisterHideMask hiddenColumns)
		{
			// Nine columns, indexed in the order InitializeComponent adds them; reordering by the
			// user changes only display order, not these indices. A mask of 0x6 hides columns 1
			// and 2 and shows the rest.
			for (int idx = 0; idx < 9; idx++)
			{
				if ((int)(hiddenColumns & (PecVarAddrRegisterHideMask)(1 << idx)) != 0)
				{
					this.GridTable.Columns[idx].Visible = false;
				}
				else
				{
					this.GridTable.Columns[idx].Visible = true;
				}
			}
		}
		
		// Make the selected register row visible.
		public PecVarAddrMmapEditorRow SelectRow(Int32 index)
		{
			// Mono scrolls a row into view only as the current cell's row
			foreach (DataGridViewCell cell in GridTable.Rows[index].Cells)
			{
				// The first visible cell becomes current, because a hidden cell cannot be made
				// current.
				if (cell.Visible)
				{
					GridTable.CurrentCell = cell;
					break;
				}
			}
			GridTable.Rows[index].Selected = true;
			// Keeps up to ten rows above the selection: index 25 scrolls to 15, while index 4
			// scrolls to 4.
			if (index-10 <= 0)
			{
				GridTable.FirstDisplayedScrollingRowIndex = index;
			}
			else
 			{
				GridTable.FirstDisplayedScrollingRowIndex = index-10;
			}
			return (PecVarAddrMmapEditorRow)GridTable.Rows[index];
		}
		
		public void RefreshTable()
		{
			
		}
		
		public void ExpandTable(Object caller, Int32 Column, Int32 Row)
		{
		}

		public void CollapseTable(Object caller, Int32 Column, Int32 Row)
		{
		}

		// Properties.
		public PecBrowserForm BrowserInstance
		{
			get
			{
				// Built on first use, and again after CellContentClick drops a disposed instance.
				if (this.browser == null)
				{
					this.browser = new PecBrowserForm();
				}
				
				return this.browser;
			}
		}
		
		public DataGridView RegisterTable
		{
			get	
			{ 
				return this.GridTable; 
			}
		}
			
		public System.Drawing.Font CleanFont
		{ 
			get { return this.cleanFont; }
		}
		
		public System.Drawing.Color CleanColor
		{ 
			get { return this.cleanColor; }
		}
		
		public System.Drawing.Font DirtyFont
		{ 
			get { return this.dirtyFont; }
		}
		
		public System.Drawing.Color DirtyColor
		{ 
			get { return this.dirtyColor; }
		}
		
		public System.Drawing.Color ModifiedColor
		{ 
			get { return this.modifiedColor; }
		}

		public PecVarAddrRegisterHideMask DefaultColumnsMask 
		{
			get { return defaultMask;}
			set 
			{ 
				defaultMask = value;
				// Resets the runtime mask too, but does not call HideColumns, so the grid changes
				// only at the next HideColumns call.
				this.runtimeMask = this.defaultMask;
			}
		}
			
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				// components owns the context menu, so it is disposed here as well.
				this.components.Dispose();
			}
			
			base.Dispose(disposing);
		}
		
		#region Component Designer generated code
		private System.ComponentModel.IContainer components;
		protected System.Windows.Forms.DataGridView GridTable;
		private System.Windows.Forms.DataGridViewCheckBoxColumn ExpandingCheck;
		private System.Windows.Forms.DataGridViewTextBoxColumn AbsoluteAddress;
		private System.Windows.Forms.DataGridViewTextBoxColumn Port;
		private System.Windows.Forms.DataGridViewTextBoxColumn PortAddress;
		private System.Windows.Forms.DataGridViewTextBoxColumn Range;
		private System.Windows.Forms.DataGridViewTextBoxColumn Value;
		private System.Windows.Forms.DataGridViewButtonColumn WriteButton;
		private System.Windows.Forms.DataGridViewButtonColumn ReadButton;
		private System.Windows.Forms.DataGridViewTextBoxColumn Description;
		private System.Windows.Forms.ContextMenuStrip TableColumnMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem showToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mMapAddressToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem portToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem portAddressToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem showAllColumnsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem descriptionToolStripMenuItem;

		/// <summary>
		/// The AddRange order fixes column indices 0 to 8, which the mask bits and the casts of
		/// ColumnIndex to PecVarAddrRegisterTableColumnType rely on. The Hide Column items use
		/// CheckOnClick, so Checked is already toggled when their Click handlers read it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
			this.GridTable = new System.Windows.Forms.DataGridView();
			this.TableColumnMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.showToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mMapAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.portToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.portAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.descriptionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.showAllColumnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ExpandingCheck = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.AbsoluteAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Port = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.PortAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Range = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.WriteButton = new System.Windows.Forms.DataGridViewButtonColumn();
			this.ReadButton = new System.Windows.Forms.DataGridViewButtonColumn();
			this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.GridTable)).BeginInit();
			this.TableColumnMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// GridTable
			// 
			this.GridTable.AllowUserToAddRows = false;
			this.GridTable.AllowUserToDeleteRows = false;
			this.GridTable.AllowUserToOrderColumns = true;
			this.GridTable.BackgroundColor = System.Drawing.Color.LightGray;
			this.GridTable.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.ControlLight;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Bold);
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.LightYellow;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.GridTable.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.GridTable.ColumnHeadersHeight = 25;
			this.GridTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.GridTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ExpandingCheck,
            this.AbsoluteAddress,
            this.Port,
            this.PortAddress,
            this.Range,
            this.Value,
            this.WriteButton,
            this.ReadButton,
            this.Description});
			this.GridTable.ContextMenuStrip = this.TableColumnMenuStrip;
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.LightSalmon;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.GridTable.DefaultCellStyle = dataGridViewCellStyle2;
			this.GridTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.GridTable.EnableHeadersVisualStyles = false;
			this.GridTable.GridColor = System.Drawing.Color.LightGray;
			this.GridTable.Location = new System.Drawing.Point(0, 0);
			this.GridTable.Name = "GridTable";
			this.GridTable.RowHeadersVisible = false;
			this.GridTable.Size = new System.Drawing.Size(862, 485);
			this.GridTable.TabIndex = 0;
			// 
			// TableColumnMenuStrip
			// 
			this.TableColumnMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showToolStripMenuItem,
            this.toolStripMenuItem1,
            this.showAllColumnsToolStripMenuItem});
			this.TableColumnMenuStrip.Name = "TableColumnMenuStrip";
			this.TableColumnMenuStrip.Size = new System.Drawing.Size(169, 54);
			// 
			// showToolStripMenuItem
			// 
			this.showToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mMapAddressToolStripMenuItem,
            this.portToolStripMenuItem,
            this.portAddressToolStripMenuItem,
            this.descriptionToolStripMenuItem});
			this.showToolStripMenuItem.Name = "showToolStripMenuItem";
			this.showToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
			this.showToolStripMenuItem.Text = "Hide Column";
			// 
			// mMapAddressToolStripMenuItem
			// 
			this.mMapAddressToolStripMenuItem.CheckOnClick = true;
			this.mMapAddressToolStripMenuItem.Name = "mMapAddressToolStripMenuItem";
			this.mMapAddressToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.mMapAddressToolStripMenuItem.Text = "M-Map Address";
			this.mMapAddressToolStripMenuItem.Click += new System.EventHandler(this.mMapAddressToolStripMenuItem_Click);
			// 
			// portToolStripMenuItem
			// 
			this.portToolStripMenuItem.CheckOnClick = true;
			this.portToolStripMenuItem.Name = "portToolStripMenuItem";
			this.portToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.portToolStripMenuItem.Text = "Port";
			this.portToolStripMenuItem.Click += new System.EventHandler(this.portToolStripMenuItem_Click);
			// 
			// portAddressToolStripMenuItem
			// 
			this.portAddressToolStripMenuItem.CheckOnClick = true;
			this.portAddressToolStripMenuItem.Name = "portAddressToolStripMenuItem";
			this.portAddressToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.portAddressToolStripMenuItem.Text = "Port Address";
			this.portAddressToolStripMenuItem.Click += new System.EventHandler(this.portAddressToolStripMenuItem_Click);
			// 
			// descriptionToolStripMenuItem
			// 
			this.descriptionToolStripMenuItem.CheckOnClick = true;
			this.descriptionToolStripMenuItem.Name = "descriptionToolStripMenuItem";
			this.descriptionToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.descriptionToolStripMenuItem.Text = "Description";
			this.descriptionToolStripMenuItem.Click += new System.EventHandler(this.descriptionToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(165, 6);
			// 
			// showAllColumnsToolStripMenuItem
			// 
			this.showAllColumnsToolStripMenuItem.Name = "showAllColumnsToolStripMenuItem";
			this.showAllColumnsToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
			this.showAllColumnsToolStripMenuItem.Text = "Show All Columns";
			this.showAllColumnsToolStripMenuItem.Click += new System.EventHandler(this.showAllColumnsToolStripMenuItem_Click);
			// 
			// ExpandingCheck
			// 
			this.ExpandingCheck.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ExpandingCheck.HeaderText = "";
			this.ExpandingCheck.Name = "ExpandingCheck";
			this.ExpandingCheck.Width = 30;
			// 
			// AbsoluteAddress
			// 
			dataGridViewCellStyle3.BackColor = System.Drawing.Color.Azure;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.AbsoluteAddress.DefaultCellStyle = dataGridViewCellStyle3;
			this.AbsoluteAddress.FillWeight = 10F;
			this.AbsoluteAddress.HeaderText = "M-Map Address";
			this.AbsoluteAddress.MaxInputLength = 8;
			this.AbsoluteAddress.Name = "AbsoluteAddress";
			this.AbsoluteAddress.ReadOnly = true;
			this.AbsoluteAddress.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
			// 
			// Port
			// 
			this.Port.HeaderText = "Port";
			this.Port.MaxInputLength = 64;
			this.Port.Name = "Port";
			this.Port.ReadOnly = true;
			this.Port.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
			this.Port.ToolTipText = "Port";
			this.Port.Width = 55;
			// 
			// PortAddress
			// 
			dataGridViewCellStyle4.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.PortAddress.DefaultCellStyle = dataGridViewCellStyle4;
			this.PortAddress.FillWeight = 10F;
			this.PortAddress.HeaderText = "Port Addr";
			this.PortAddress.MaxInputLength = 8;
			this.PortAddress.Name = "PortAddress";
			this.PortAddress.ReadOnly = true;
			this.PortAddress.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
			this.PortAddress.Width = 80;
			// 
			// Range
			// 
			dataGridViewCellStyle5.BackColor = System.Drawing.Color.Azure;
			dataGridViewCellStyle5.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Range.DefaultCellStyle = dataGridViewCellStyle5;
			this.Range.HeaderText = "Range";
			this.Range.MaxInputLength = 16;
			this.Range.Name = "Range";
			this.Range.ReadOnly = true;
			this.Range.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.Range.ToolTipText = "Register Range";
			this.Range.Width = 55;
			// 
			// Value
			// 
			dataGridViewCellStyle6.BackColor = System.Drawing.Color.Azure;
			dataGridViewCellStyle6.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Value.DefaultCellStyle = dataGridViewCellStyle6;
			this.Value.HeaderText = "Value";
			this.Value.MaxInputLength = 8;
			this.Value.Name = "Value";
			this.Value.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.Value.ToolTipText = "Value";
			this.Value.Width = 75;
			// 
			// WriteButton
			// 
			this.WriteButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.WriteButton.HeaderText = "Wr";
			this.WriteButton.Name = "WriteButton";
			this.WriteButton.ReadOnly = true;
			this.WriteButton.Text = "Wr";
			this.WriteButton.ToolTipText = "Write value to register";
			this.WriteButton.Width = 40;
			// 
			// ReadButton
			// 
			this.ReadButton.HeaderText = "Rd";
			this.ReadButton.Name = "ReadButton";
			this.ReadButton.ReadOnly = true;
			this.ReadButton.Width = 40;
			// 
			// Description
			// 
			this.Description.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewCellStyle7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Description.DefaultCellStyle = dataGridViewCellStyle7;
			this.Description.HeaderText = "Description";
			this.Description.Name = "Description";
			this.Description.ReadOnly = true;
			this.Description.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
			// 
			// PecVarAddrRegTable
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.GridTable);
			this.Name = "PecVarAddrRegTable";
			this.Size = new System.Drawing.Size(862, 485);
			((System.ComponentModel.ISupportInitialize)(this.GridTable)).EndInit();
			this.TableColumnMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	} 
}
