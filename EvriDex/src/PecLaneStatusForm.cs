/*
 * A user control that shows lane status for each port of a device in a grid, or a red text label
 * when the device cannot be queried. Setting DeviceKey stops any polling, gets a lane-status query
 * object and records whether the device is unknown. ShowGrid then swaps either the label or the
 * table layout into the control and fills the rows through PopulateGrid. Polling runs on a
 * BackgroundWorker that every three seconds passes PopulateGrid(false) to the UI thread through
 * UpdateTable until it is cancelled, and the Refresh button stays disabled meanwhile. A second
 * class paints a plus/minus expander glyph in a grid cell derived from the checkbox cell.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
	/// <summary>
	/// Used to populate and display the switch/host lane status
	/// </summary>
	public class PecLaneStatusForm : PecUserFormControl
	{
		/// <summary>
		/// Matches the signature of PopulateGrid so that UpdateTable can marshal it onto the grid's
		/// thread with BeginInvoke.
		/// </summary>
		private delegate void UpdateTableDelegate(bool doRefresh);

		private IContainer components;
		protected TableLayoutPanel topTableLayoutPanel;
		private PecLaneStatusGrid laneStatusGrid;
		private Panel panel1;
		private Button RefreshButton;
		private CheckBox pollCheckBox;
		private PecQueryLaneStatusFactory laneStatusDeviceObject;
		private BackgroundWorker backgroundWorker;
		/// <summary>
		/// Starts true, so ShowGrid shows the label until the DeviceKey setter gets a query object
		/// without an exception.
		/// </summary>
		private bool unknownDevice;
		private Label mLabel;
		private PdeDeviceKey deviceKey;

		/// <summary>
		/// Constructor
		/// </summary>
        public PecLaneStatusForm()
		{
			InitializeComponent();
			laneStatusDeviceObject = null;

			unknownDevice = true;
			
			RefreshButton.Click
				+= new EventHandler(this.RefreshButton_Click);

			// The label is created outside the designer code and is never in Controls until
			// ShowGrid or ShowDeadGrid swaps it in for topTableLayoutPanel.
			mLabel = new Label ();
			mLabel.Dock = DockStyle.Fill;
			mLabel.TextAlign = ContentAlignment.TopLeft;
			mLabel.Font = new Font ("Courier New", 9, FontStyle.Regular);
			mLabel.ForeColor = Color.Red;
		}

		/// <summary>
		/// Cleanup any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
			this.topTableLayoutPanel = new TableLayoutPanel();
			this.laneStatusGrid = new PecLaneStatusGrid();
			this.panel1 = new Panel();
			this.RefreshButton = new Button();
			this.pollCheckBox = new CheckBox();
			this.topTableLayoutPanel.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// topTableLayoutPanel
			// 
			this.topTableLayoutPanel.ColumnCount = 1;
			this.topTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.topTableLayoutPanel.Controls.Add(this.laneStatusGrid, 0, 2);
			this.topTableLayoutPanel.Controls.Add(this.panel1, 0, 1);
			this.topTableLayoutPanel.Controls.Add(this.pollCheckBox, 0, 0);
			this.topTableLayoutPanel.Dock = DockStyle.Fill;
			this.topTableLayoutPanel.Location = new Point(0, 0);
			this.topTableLayoutPanel.Name = "topTableLayoutPanel";
			this.topTableLayoutPanel.RowCount = 3;
			this.topTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
			this.topTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
			this.topTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 155F));
			this.topTableLayoutPanel.Size = new Size(286, 200);
			this.topTableLayoutPanel.TabIndex = 0;
			// 
			// laneStatusGrid
			// 
			this.laneStatusGrid.AutoScroll = true;
			this.laneStatusGrid.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.laneStatusGrid.BackColor = SystemColors.Control;
			this.laneStatusGrid.Dock = DockStyle.Top;
			this.laneStatusGrid.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.laneStatusGrid.Location = new Point(3, 53);
			this.laneStatusGrid.Name = "laneStatusGrid";
			this.laneStatusGrid.Padding = new Padding(0, 5, 0, 0);
			this.laneStatusGrid.Size = new Size(280, 149);
			this.laneStatusGrid.TabIndex = 6;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.RefreshButton);
			this.panel1.Dock = DockStyle.Fill;
			this.panel1.Location = new Point(0, 25);
			this.panel1.Margin = new Padding(0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(286, 25);
			this.panel1.TabIndex = 0;
			// 
			// RefreshButton
			// 
			this.RefreshButton.BackColor = Color.LightGoldenrodYellow;
			this.RefreshButton.Dock = DockStyle.Top;
			this.RefreshButton.FlatAppearance.BorderColor = Color.DimGray;
			this.RefreshButton.FlatAppearance.MouseOverBackColor = Color.LightSalmon;
			this.RefreshButton.FlatStyle = FlatStyle.Flat;
			this.RefreshButton.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.RefreshButton.Location = new Point(0, 0);
			this.RefreshButton.Margin = new Padding(3, 10, 3, 3);
			this.RefreshButton.Name = "RefreshButton";
			this.RefreshButton.Size = new Size(286, 24);
			this.RefreshButton.TabIndex = 3;
			this.RefreshButton.Text = "Click to Refresh Lane Status";
			this.RefreshButton.UseVisualStyleBackColor = false;
			// 
			// pollCheckBox
			// 
			this.pollCheckBox.AutoSize = true;
			this.pollCheckBox.Font = new Font("Courier New", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.pollCheckBox.ForeColor = Color.DimGray;
			this.pollCheckBox.Location = new Point(3, 3);
			this.pollCheckBox.Name = "pollCheckBox";
			this.pollCheckBox.Size = new Size(280, 18);
			this.pollCheckBox.TabIndex = 7;
			this.pollCheckBox.Text = "Automatically poll for lane status updates";
			this.pollCheckBox.UseVisualStyleBackColor = true;
			this.pollCheckBox.CheckedChanged += new EventHandler(this.pollCheckBox_CheckedChanged);
			// 
			// PecLaneStatusForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScroll = true;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.BackColor = SystemColors.Window;
			this.Controls.Add(this.topTableLayoutPanel);
			this.Margin = new Padding(0);
			this.MinimumSize = new Size(286, 200);
			this.Name = "PecLaneStatusForm";
			this.Size = new Size(286, 200);
			this.topTableLayoutPanel.ResumeLayout(false);
			this.topTableLayoutPanel.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Functions gets called as part of the parent class constructor 
		/// and call into device proxy (DeviceInvalidated event) that comes
		/// from the parent class
		/// 
		/// Note: This needs to happen before any functions do's and or calls
		/// are made to our native calls.
		/// </summary>
		protected override void InstantiateDeviceInvalidatedHandler()
		{
			// Once the proxy reports the device invalid, device_DeviceInvalidated disables this
			// whole control, including the Refresh button and poll checkbox.
			deviceProxy.DeviceInvalidated +=
				new PdeDeviceLib.PdeDeviceProxy.InvalidDeviceExceptionHandler(
					this.device_DeviceInvalidated);
		}

		private bool device_DeviceInvalidated(string msg)
		{
			this.Enabled = false;
			return true;
		}

		/// <summary>
		/// Get / Set the primary device key
		/// </summary>
		public PdeDeviceKey DeviceKey
		{
			set
			{
                deviceKey = value;
				// The key is stored before the null check, so a null value still overwrites
				// deviceKey before the exception is thrown.
				if (deviceKey == null)
				{
					throw new Exception(
						"The device key for the selection you have made is invalid. Some error must have occurred.");
				}

				try
				{
                    // Fully shut off the polling so we don't hang (Debug Assertion) when Generation Complete does not occur
                    if (backgroundWorker != null)
                    {
                        // The wait pumps messages because the worker's UpdateTable blocks until
                        // the UI thread runs PopulateGrid; a wait that blocked the UI thread would
                        // never let that marshalled call finish, and the worker would never exit.
                        backgroundWorker.CancelAsync();
                        while (backgroundWorker.IsBusy) Application.DoEvents();
                    }
                    // When the box was checked, this raises CheckedChanged, whose CancelAsync goes
                    // to the worker that has already stopped; when it was already unchecked, no
                    // event is raised.
                    pollCheckBox.Checked = false;

                    // Re-enables the control after device_DeviceInvalidated or ShowDeadGrid
                    // disabled it for a previous key.
                    this.Enabled = true;
					// Only the three exception types below are handled; any other exception leaves
					// unknownDevice and laneStatusDeviceObject as they were and passes to the
					// caller.
					laneStatusDeviceObject = 
						PecQueryLaneStatusFactory.GetFactory(deviceKey);
					unknownDevice = false;
				}
				catch (PdeUnknownPortConfigException e)
				{
					// The message is shown later, when ShowGrid finds unknownDevice set and
					// displays the label instead of the table.
					unknownDevice = true;
					laneStatusDeviceObject = null;
					mLabel.Text = e.Message;
				}
				catch (PdeUnsupportedException e)
				{
					unknownDevice = true;
					laneStatusDeviceObject = null;
					mLabel.Text = e.Message;
				}
				catch (PdeUnknownDeviceException e)
				{
					unknownDevice = true;
					laneStatusDeviceObject = null;
					mLabel.Text = e.Message;
				}
			}
		}

		/// <summary>
		/// Delegate for Refresh Button click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RefreshButton_Click(object sender, EventArgs e)
		{
			ShowGrid(true);
		}

		/// <summary>
		/// Populate the Lane Status form
		/// </summary>
        public void ShowGrid(bool doRefresh)
		{
			// Removing a control that is not in the collection does nothing, so the swap works
			// whichever of the two is currently shown.
			if (unknownDevice)
			{
				this.Controls.Remove(this.topTableLayoutPanel);
				this.Controls.Add(mLabel);
				return;
			}

			this.Controls.Remove(mLabel);
			this.Controls.Add(this.topTableLayoutPanel);
            PopulateGrid(doRefresh);
		}

		/// <summary>
		/// Set controls not visible
		/// </summary>
		public void ShowDeadGrid(string msg)
		{
			// The control stays disabled with the message showing until a new DeviceKey is set.
			laneStatusDeviceObject = null;

			if (msg == null)
			{
				msg = "Invalid Operation.";
			}
			mLabel.Text = msg;
			this.Controls.Remove(this.topTableLayoutPanel);
			this.Controls.Add(mLabel);
			this.Enabled = false;
		}

		/// <summary>
		/// Populate the Lane Status grid
		/// </summary>
        public void PopulateGrid(bool doRefresh)
		{
			try
			{
				DataGridView view = laneStatusGrid.StatusGridView;
				// Each call rebuilds the whole grid; if an exception is thrown partway through,
				// the rows added so far remain.
				view.Rows.Clear();

				/// 
				/// Get any known lane information
				/// 
				ArrayList rowList = laneStatusDeviceObject.getLaneStatusFields(
					deviceKey);

                // Requery for port info in case of port config change
				PdeDeviceProxy device = PdeMgrFactory.GetFactory().DeviceManager.GetDevice(
					deviceKey, PdeDeviceAccessMode.INVALID);
                // Only an explicit refresh rebuilds the port info; polling passes false and reuses
                // the PortInforMap already cached on the proxy.
                if (doRefresh)
                {
                    device.BuildPortInfo(doRefresh);
                }
				Dictionary<int, PdePortInfo> portInfoMap = device.PortInforMap;
                // Subordinate keys are searched for ports that are not on the primary key's own
                // PCI bus, slot and function.
                PdeDeviceKey[] devKeys = deviceKey.SubordinateKeys;

				for (int i = 0; i < rowList.Count; i++)
				{
					LaneStatusRowFields fields = (LaneStatusRowFields)rowList[i];

					// Ports returned by the lane query but absent from the port map get no row.
					if (portInfoMap.ContainsKey(fields.portNum))
					{
						PdePortInfo pInfo = portInfoMap[fields.portNum];
                        PdeDeviceKey subKey;
                        if (pInfo.Bus == deviceKey.PciBus &&
                            pInfo.Function == deviceKey.PciFunction &&
                            pInfo.Slot == deviceKey.PciSlot)
                        {
                            subKey = deviceKey;
                        }
                        else
                        {
                            subKey = PdeDeviceUtil.DetermineSubKey(pInfo, devKeys);
                        }

						DataGridViewRow row = new DataGridViewRow();
						
						PdeLaneStatusGridCell cell = 
							new PdeLaneStatusGridCell((uint)PdeLaneStatusGridCellIndex.CellIndex_PortId);
						cell.Value = fields.portNum;
						row.Cells.Add(cell);

						cell = new PdeLaneStatusGridCell(
							(uint)PdeLaneStatusGridCellIndex.CellIndex_Type);
                        // NT ports show fixed text; any other port uses its PortType value as an
                        // index into PdeCommons.PortTypeArr.
                        if (subKey.NTPortType == PdeNtPortType.NT_Port_None)
						{
							uint index = (uint)pInfo.PortType;
							cell.Value = PdeCommons.PortTypeArr[index];
						}
                        else if (subKey.NTPortType == PdeNtPortType.NT_Port_Virtual)
                        {
                            cell.Value = "NT Virtual";
                        }
                        else
                        {
                            cell.Value = "NT Link";
                        }

						row.Cells.Add(cell);

						cell = new PdeLaneStatusGridCell(
							(uint)PdeLaneStatusGridCellIndex.CellIndex_Speed);
						// With no lanes up the maximum link speed is shown, otherwise the current
						// one. Values 1 to 3 map to GEN-1 to GEN-3, and any other value leaves the
						// cell as an empty string; for example, numUp 0 with MaxLinkSpeed 3 shows
						// GEN-3.
						int speed = 1;
						if (fields.numUp == 0)
						{
							speed = portInfoMap[fields.portNum].MaxLinkSpeed; // Required for unused ports
						}
						else
						{
							speed = portInfoMap[fields.portNum].LinkSpeed;
						}

						string strSpeed = "";
						switch (speed)
						{
							case 1:
								strSpeed = "GEN-1";
								break;
							case 2:
								strSpeed = "GEN-2";
								break;
							case 3:
								strSpeed = "GEN-3";
								break;
						}

						cell.Value = strSpeed;
						row.Cells.Add(cell);

						/// 
						/// Set defaults. If the lane information does not update (the numbers come back negative)
						/// as can happen with some firmware, do not show them.
						/// 
						int up = fields.numUp;
						int un = fields.numUnused;
						// Only the unused count is tested; a negative value zeroes both counts, so
						// numUp 4 with numUnused -1 shows 0 and 0.
						if (un < 0)
						{
							un = 0;
							up = 0;
						}

						cell = new PdeLaneStatusGridCell(
							(uint)PdeLaneStatusGridCellIndex.CellIndex_LaneUp);
						cell.Value = up;
						row.Cells.Add(cell);

						cell = new PdeLaneStatusGridCell(
							(uint)PdeLaneStatusGridCellIndex.CellIndex_LaneUnused);
						cell.Value = un;
						row.Cells.Add(cell);

						view.Rows.Add(row);
                        // Clears the selection the grid applies to the added row, so no row is
                        // highlighted after the refresh.
                        row.Selected = false;
					}
				}

                this.laneStatusGrid.Invalidate();
				rowList.Clear();
			}
			catch (PdeUnknownPortConfigException e)
			{
				ShowDeadGrid(e.Message);
			}
			catch (PdeUnsupportedException e)
			{
				ShowDeadGrid(e.Message);
			}
			catch (Exception e)
			{
                // Other exceptions are only logged, and the grid keeps whatever rows were filled
                // before the failure.
                PdeLogHandler.logger.FileLogger.logError(e);
			}
		}

		/// <summary>
		/// Delegate for auto poll check box
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void pollCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox cBox = sender as CheckBox;

			if (cBox.Checked)
			{
				// Stays disabled until the current worker's RunWorkerCompleted runs, so a manual
				// refresh cannot run alongside a poll.
				RefreshButton.Enabled = false;
				// Each check creates a new worker and replaces the field, so RunWorkerCompleted
				// compares the sender with the field to ignore a worker that was replaced.
				backgroundWorker = new BackgroundWorker();
				backgroundWorker.DoWork +=
					new DoWorkEventHandler(backgroundWorker_DoWork);
				backgroundWorker.RunWorkerCompleted +=
					new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
				backgroundWorker.WorkerSupportsCancellation = true;
				backgroundWorker.RunWorkerAsync();
			}
			else
			{
				// Only requests cancellation; the loop notices it at its next pass, up to three
				// seconds later because of the sleep.
				backgroundWorker.CancelAsync();
			}
		}


		/// <summary>
		/// Delegate for background worker DoWork
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				while (true)
				{
					try
					{
						// Setting e.Cancel marks the run as cancelled in the completion event
						// arguments before the loop exits.
						if (((BackgroundWorker)sender).CancellationPending)
						{
							e.Cancel = true;
							break;
						}
						// Exceptions from the update are swallowed by the inner catch, so polling
						// continues until cancellation is requested.
						UpdateTable();
                        // Use large sleep value to avoid "GC Busy" assertions when this polls during generation
						System.Threading.Thread.Sleep(3000);
					}
					catch
					{
					}
				}
			}
			catch
			{
			}
		}


		/// <summary>
		/// Delegate for background worker complete
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void backgroundWorker_RunWorkerCompleted(
			object sender, RunWorkerCompletedEventArgs e)
		{
			// Only the worker still held in the field re-enables the button.
			if (sender == backgroundWorker)
				RefreshButton.Enabled = true;
		}

		/// <summary>
		/// Update (Refresh) lane status table
		/// </summary>
		private void UpdateTable()
		{
            // Called from the worker thread, it runs PopulateGrid on the grid's UI thread and
            // waits for it to finish, so successive polls never overlap.
            if (InvokeRequired)
            {
                UpdateTableDelegate dits = new UpdateTableDelegate(PopulateGrid);

                IAsyncResult res = laneStatusGrid.StatusGridView.BeginInvoke(dits, new object[] { false });
                res.AsyncWaitHandle.WaitOne();
                EndInvoke(res);
            }
            else
            {
                PopulateGrid(false);
            }
		}

		/// <summary>
		/// Handler to stop the background process
		/// </summary>
		public override void FormClosingAction()
		{
            // Take no chances
            if (backgroundWorker != null)
            {
                // Pumps messages while waiting, for the same reason as the DeviceKey setter: the
                // worker may be blocked on a PopulateGrid call queued to this thread.
                backgroundWorker.CancelAsync();
                while (backgroundWorker.IsBusy) Application.DoEvents();
            }
		}
	}

	/// <summary>
	/// Expanding button cell
	/// </summary>
	public class PecExpandingButtonCell : DataGridViewCheckBoxCell
	{
		/// <summary>
		/// Expanded chooses plus or minus, Dummy suppresses the glyph entirely, and MouseFocus, set
		/// by the enter and leave handlers, adds a hover outline.
		/// </summary>
		bool Expanded;
		bool Dummy;
		float LineWidth;
		bool MouseFocus;

		/// <summary>
		/// Constructor
		/// </summary>
		public PecExpandingButtonCell()
			: base()
		{
			Dummy = false;
			LineWidth = 1.5F;
			MouseFocus = false;
		}

		/// <summary>
		/// Get / Set Expanded state
		/// </summary>
		public bool IsExpanded
		{
			get
			{
				return Expanded;
			}

			set
			{
				Expanded = value;
			}
		}

		/// <summary>
		/// Get / Set Dummy state
		/// </summary>
		public bool IsDummy
		{
			get
			{
				return Dummy;
			}

			set
			{
				Dummy = value;
			}
		}

		/// <summary>
		/// Clone this object
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			// Only Expanded is copied explicitly; the null check covers base.Clone returning
			// something that is not this type.
			PecExpandingButtonCell cell = base.Clone() as PecExpandingButtonCell;
			if (cell != null)
			{
				cell.Expanded = this.Expanded;
			}
			return cell;
		}

		/// <summary>
		/// Handler for on mouse enter
		/// </summary>
		/// <param name="rowIndex"></param>
		protected override void OnMouseEnter(int rowIndex)
		{
			MouseFocus = true;
		}

		/// <summary>
		/// Handler for on mouse leave
		/// </summary>
		/// <param name="rowIndex"></param>
		protected override void OnMouseLeave(int rowIndex)
		{
			MouseFocus = false;
		}

		/// <summary>
		/// Get Edit type
		/// </summary>
		public override Type EditType
		{
			get
			{
				// Returning null means no editing control is hosted, so the cell is drawn but
				// never edited in place.
				return null;
			}
		}

		/// <summary>
		/// Paint the grid cell
		/// </summary>
		/// <param name="graphics"></param>
		/// <param name="clipBounds"></param>
		/// <param name="cellBounds"></param>
		/// <param name="rowIndex"></param>
		/// <param name="elementState"></param>
		/// <param name="value"></param>
		/// <param name="formattedValue"></param>
		/// <param name="errorText"></param>
		/// <param name="cellStyle"></param>
		/// <param name="advancedBorderStyle"></param>
		/// <param name="paintParts"></param>
		protected override void Paint(System.Drawing.Graphics graphics,
									System.Drawing.Rectangle clipBounds,
									System.Drawing.Rectangle cellBounds,
									int rowIndex,
									DataGridViewElementStates elementState,
									object value,
									object formattedValue,
									string errorText,
									DataGridViewCellStyle cellStyle,
									DataGridViewAdvancedBorderStyle advancedBorderStyle,
									DataGridViewPaintParts paintParts)
		{
			// base.Paint is not called, so the checkbox glyph is never drawn; background and
			// border are painted only when paintParts requests them.
			if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
			{
				SolidBrush cellBackground = new SolidBrush(cellStyle.BackColor);
				graphics.FillRectangle(cellBackground, cellBounds);
				cellBackground.Dispose();
			}
			if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
			{
				PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
			}

			Rectangle r = cellBounds;
			
			// The glyph size is the cell height rounded down to a multiple of four. Example:
			// height 22 gives PlusSize 20, half 10 and quarter 2; the glyph's box is 10 by 10 at
			// top, and each bar runs from 2 to 8 pixels inside it, crossing at its centre.
			int PlusSize = (r.Height / 4) * 4;
			int PlusHalfSize = PlusSize / 2;
			int PlusQuarterSize = PlusHalfSize / 4;

			// Plus sign coordinates
			Point top = new Point(r.X + r.Width/2 - PlusHalfSize/2, r.Y + r.Height/4);
			Point ptop1 = new Point(top.X + PlusHalfSize/2, top.Y + PlusQuarterSize);
			Point ptop2 = new Point(ptop1.X, ptop1.Y + PlusHalfSize-2*PlusQuarterSize);
			Point left = new Point(top.X + PlusQuarterSize, top.Y + PlusHalfSize/2);
			Point pleft1 = new Point(left.X + PlusHalfSize-2*PlusQuarterSize, left.Y);

			if (Dummy == false)
			{
				if (Expanded == false)
				{
					// Collapsed cells get a blue plus; expanded cells get a red minus, which is
					// the same horizontal bar without the vertical one.
					Pen plusPen = new Pen(Color.Blue, LineWidth);
					graphics.DrawLine(plusPen, left, pleft1);
					graphics.DrawLine(plusPen, ptop1, ptop2);
				}
				else
				{
					Pen minusPen = new Pen(Color.Red, LineWidth);
					graphics.DrawLine(minusPen, left, pleft1);
				}
				if (MouseFocus)
				{
					// The hover outline traces the PlusHalfSize square that starts at top, drawn
					// at half the line width.
					Pen boundPen = new Pen(Color.LightSteelBlue, LineWidth/2);
					graphics.DrawRectangle(boundPen, top.X, top.Y, PlusHalfSize, PlusHalfSize);
				}
			}
		}
	}
}
