/*
 * Lets the user pick one device from a grid and keeps a new key built from the chosen row. A
 * caller sets Title, ShowOfflineDevices and HideEepromsWithVariableAddressing, then calls
 * ShowEepromDailog, which fills the grid before showing the dialog modally. The grid is filled
 * from the device manager's DefaultDeviceKeyList or RemoteDeviceKeys. OK is enabled only while a
 * row is selected. OK, or a double-click on a row, stores the key in SelectedDevice and closes
 * with DialogResult.OK; Cancel leaves SelectedDevice as it was.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
    /// <summary>
    /// Dialog in which the user picks the device an EEPROM belongs to: with ShowOfflineDevices
    /// one of the device types the application knows (the target of an EEPROM image file),
    /// otherwise one of the devices found on the remote hosts (a live EEPROM).
    /// </summary>
    public class PecEepromBrowseDialog : Form
    {
        private IContainer components = null;
        private Label titleLabel;
        private DataGridView deviceTable;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// Read only when the table is filled, so a change made after ShowEepromDailog has started
        /// takes effect on the next call.
        /// </summary>
        private bool showOfflineDevices;
        private PdeDeviceAccessType devAccessType = PdeDeviceAccessType.EEPROM;
        private bool hideEepromsWithVariableAddressing;
        /// <summary>
        /// Set only by okButton_Click; it stays null if the first showing is cancelled, and keeps
        /// the earlier key if a later showing is cancelled.
        /// </summary>
        private PdeDeviceKey selectedDevice;

        public PecEepromBrowseDialog()
        {
            InitializeComponent();
            // Handlers are attached after InitializeComponent because the controls are created
            // there.
            deviceTable.SelectionChanged += new EventHandler(deviceTable_SelectionChanged);
            deviceTable.CellDoubleClick += new DataGridViewCellEventHandler(deviceTable_CellDoubleClick);
            okButton.Click += new EventHandler(okButton_Click);
        }

        #region Properties
        /// <summary>
        /// Text of the dialog's title bar and heading.
        /// </summary>
        public string Title
        {
            get { return Text; }
            // The setter writes both the caption and the heading label; the getter reads only the
            // caption.
            set
            {
                Text = value;
                titleLabel.Text = value;
            }
        }

        /// <summary>
        /// True to list the device types the application knows (for an image file), false
        /// to list the devices found.
        /// </summary>
        public bool ShowOfflineDevices
        {
            get { return showOfflineDevices; }
            set { showOfflineDevices = value; }
        }

        /// <summary>
        /// How the chosen device is to be reached (BIN for an image file).
        /// </summary>
        public PdeDeviceAccessType DevAccessType
        {
            get { return devAccessType; }
            set { devAccessType = value; }
        }

        /// <summary>
        /// True to leave out the devices whose EEPROM has variable addressing.
        /// </summary>
        public bool HideEepromsWithVariableAddressing
        {
            get { return hideEepromsWithVariableAddressing; }
            set { hideEepromsWithVariableAddressing = value; }
        }

        /// <summary>
        /// The device chosen (a copy of its key); null until the user confirms one.
        /// </summary>
        public PdeDeviceKey SelectedDevice
        {
            get { return selectedDevice; }
        }
        #endregion Properties

        /// <summary>
        /// Lists the devices and shows the dialog modally.
        /// </summary>
        public DialogResult ShowEepromDailog()
        {
            // The table is rebuilt on every call, so property changes and newly found devices show
            // up each time the dialog is opened.
            FillDeviceTable();
            return ShowDialog();
        }

        /// <summary>
        /// The keys the dialog offers, by ShowOfflineDevices and HideEepromsWithVariableAddressing.
        /// </summary>
        private List<PdeDeviceKey> DeviceKeys()
        {
            PdeDeviceManager mgr = PdeMgrFactory.GetFactory().DeviceManager;
            List<PdeDeviceKey> keys = new List<PdeDeviceKey>();
            // The cast gives both branches of the conditional a common type.
            IEnumerable<PdeDeviceKey> all = showOfflineDevices ? (IEnumerable<PdeDeviceKey>)mgr.DefaultDeviceKeyList : mgr.RemoteDeviceKeys;
            foreach (PdeDeviceKey key in all)
            {
                // With filtering off, HasVariableAddressing is never called.
                if (hideEepromsWithVariableAddressing && HasVariableAddressing(key))
                {
                    continue;
                }
                keys.Add(key);
            }
            return keys;
        }

        /// <summary>
        /// A device the library does not know throws PdeUnknownDeviceException; it counts as fixed
        /// addressing, so it is still listed when filtering is on.
        /// </summary>
        private static bool HasVariableAddressing(PdeDeviceKey key)
        {
            try
            {
                return PdeDeviceUtil.EepromForTargetHasVariableSize(key);
            }
            catch (PdeUnknownDeviceException)
            {
                return false;
            }
        }

        private void FillDeviceTable()
        {
            deviceTable.Rows.Clear();
            // The vendor, bus, slot and function of a device type mean nothing.
            deviceTable.Columns[(int)PecDeviceKeyTable.ColumnType.VendorId].Visible = !showOfflineDevices;
            // Columns are indexed by PecDeviceKeyTable.ColumnType, so the order of columns added
            // in InitializeComponent must match that enum.
            deviceTable.Columns[(int)PecDeviceKeyTable.ColumnType.Bus].Visible = !showOfflineDevices;
            deviceTable.Columns[(int)PecDeviceKeyTable.ColumnType.Function].Visible = !showOfflineDevices;
            deviceTable.Columns[(int)PecDeviceKeyTable.ColumnType.Slot].Visible = !showOfflineDevices;
            foreach (PdeDeviceKey key in DeviceKeys())
            {
                deviceTable.Rows.Add(new PecDeviceKeyTableRow(key, true));
            }
            // Starts with no row selected and OK disabled, so the dialog can't be confirmed until
            // the user picks a row.
            deviceTable.ClearSelection();
            okButton.Enabled = false;
        }

        private void deviceTable_SelectionChanged(object sender, EventArgs e)
        {
            okButton.Enabled = deviceTable.SelectedRows.Count > 0;
        }

        private void deviceTable_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // The header row has index -1, so double-clicks on it are ignored.
            if (e.RowIndex >= 0)
            {
                // With MultiSelect off, selecting the clicked row makes it the only selected row,
                // which is the one okButton_Click reads.
                deviceTable.Rows[e.RowIndex].Selected = true;
                okButton_Click(sender, e);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Guards against Enter (okButton is the AcceptButton) with no row selected; the dialog
            // stays open.
            if (deviceTable.SelectedRows.Count == 0)
            {
                return;
            }
            // Rows are only ever added as PecDeviceKeyTableRow, so the cast holds.
            selectedDevice = new PdeDeviceKey(((PecDeviceKeyTableRow)deviceTable.SelectedRows[0]).DeviceKey);
            DialogResult = DialogResult.OK;
            // Setting DialogResult to OK makes ShowDialog return OK.
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private DataGridViewTextBoxColumn TextColumn(string header, int width)
        {
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
            column.HeaderText = header;
            column.Width = width;
            column.ReadOnly = true;
            // Unsortable columns keep the rows in the order the device manager listed them.
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
            return column;
        }

        /// <summary>
        /// Cancel closes the dialog with Cancel through its DialogResult and CancelButton, without
        /// any handler. OK has no DialogResult, so it closes only through okButton_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.deviceTable = new System.Windows.Forms.DataGridView();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.deviceTable)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.titleLabel.Location = new System.Drawing.Point(10, 8);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(560, 20);
            this.titleLabel.Text = "Select Target Device";
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // deviceTable (columns in the order of PecDeviceKeyTable.ColumnType)
            // 
            DataGridViewCheckBoxColumn expandColumn = new DataGridViewCheckBoxColumn();
            expandColumn.Width = 20;
            expandColumn.Visible = false;
            this.deviceTable.Columns.Add(expandColumn);
            this.deviceTable.Columns.Add(TextColumn("Device Id", 70));
            this.deviceTable.Columns.Add(TextColumn("Vendor Id", 70));
            this.deviceTable.Columns.Add(TextColumn("Revision", 60));
            this.deviceTable.Columns.Add(TextColumn("Bus", 40));
            this.deviceTable.Columns.Add(TextColumn("Function", 60));
            this.deviceTable.Columns.Add(TextColumn("Slot", 40));
            this.deviceTable.Columns.Add(TextColumn("Chip Type", 80));
            this.deviceTable.Columns.Add(TextColumn("Mode", 70));
            this.deviceTable.AllowUserToAddRows = false;
            this.deviceTable.AllowUserToDeleteRows = false;
            this.deviceTable.AllowUserToResizeRows = false;
            this.deviceTable.BackgroundColor = System.Drawing.Color.White;
            this.deviceTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.deviceTable.DefaultCellStyle.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.deviceTable.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.Wheat;
            this.deviceTable.DefaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            this.deviceTable.Location = new System.Drawing.Point(10, 32);
            this.deviceTable.MultiSelect = false;
            this.deviceTable.Name = "deviceTable";
            this.deviceTable.ReadOnly = true;
            this.deviceTable.RowHeadersVisible = false;
            this.deviceTable.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.deviceTable.Size = new System.Drawing.Size(560, 200);
            this.deviceTable.TabIndex = 0;
            // 
            // okButton
            // 
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(410, 242);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 24);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(495, 242);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 24);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            // 
            // PecEepromBrowseDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(580, 276);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.deviceTable);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PecEepromBrowseDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Target Device";
            ((System.ComponentModel.ISupportInitialize)(this.deviceTable)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
