/*
 * Reads the PCI Express Advanced Error Reporting status of every port of each remote device and
 * lists each set bit in a grid: one merged title row per device, then one row per error. FillForm
 * drives the reading. For each device key it calls ReadErrors, which walks each port's extended
 * capability list with FindAerCapability, reads three AER registers and turns each set bit into a
 * PortError through NewError. The uncorrectable errors of one reading are kept in
 * lastUncorrectable, so the next FillForm can tell which ones are new. The constructor and
 * RefreshForm both run a full reading.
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
    /// The "Global Errors" screen (Tools > Run Error Monitor): the errors of every device found,
    /// read from the Advanced Error Reporting capability of each of its ports. A device's title
    /// row is PeachPuff when it has an uncorrectable error, Salmon when one appeared since the
    /// last reading; under it one row per error bit set. View > Refresh reads them again.
    /// </summary>
    public class PecGlobalErrorsForm : PecUserFormControl
    {
        /// <summary>
        /// One error bit set in the AER status registers of a port.
        /// </summary>
        public class PortError
        {
            public int Port;
            public string Register;
            public string Error;
            public string Severity;
            public bool Uncorrectable;
        }

        // Offsets in the AER capability (PdeAdvancedErrorReportingCapability).
        private const uint UncorrectableStatus = 0x04;
        /// <summary>
        /// A set bit in the severity register makes the uncorrectable error of the same bit Fatal;
        /// a clear bit makes it Non-Fatal.
        /// </summary>
        private const uint UncorrectableSeverity = 0x0C;
        private const uint CorrectableStatus = 0x10;

        // Names of the status bits, by bit number.
        private static readonly string[] UncorrectableErrors = { null, null, null, null,
            "Data Link Protocol Error", "Surprise Down Error", null, null, null, null, null, null,
            "Poisoned TLP", "Flow Control Protocol Error", "Completion Timeout", "Completer Abort",
            "Unexpected Completion", "Receiver Overflow", "Malformed TLP", "ECRC Error",
            "Unsupported Request Error" };
        /// <summary>
        /// Both arrays are indexed by bit number. A null entry, or a bit past the end of an array,
        /// is named "Bit n" by NewError. For example, bit 22 of the uncorrectable status gets that
        /// name, since that array holds 21 entries.
        /// </summary>
        private static readonly string[] CorrectableErrors = { "Receiver Error", null, null, null,
            null, null, "Bad TLP", "Bad DLLP", "REPLAY_NUM Rollover", null, null, null,
            "Replay Timer Timeout", "Advisory Non-Fatal Error" };

        private IContainer components = null;
        private Label titleLabel;
        private DataGridView errorGrid;

        /// <summary>
        /// The uncorrectable errors (device, port, error) of the last reading.
        /// </summary>
        private List<string> lastUncorrectable = new List<string>();

        public PecGlobalErrorsForm()
        {
            // InitializeComponent has to run before FillForm, because FillForm clears and fills
            // errorGrid and sets titleLabel.
            InitializeComponent();
            deviceOp = DeviceOperations.GlobalErrorMon;
            // The first reading starts with an empty lastUncorrectable, so every uncorrectable
            // error found now counts as new.
            FillForm();
        }

        public override string Status
        {
            get { return "Global Errors"; }
        }

        public override void RefreshForm()
        {
            FillForm();
        }

        #region Reading the errors
        /// <summary>
        /// The error bits set in the AER capability of each port of the device.
        /// </summary>
        public static List<PortError> ReadErrors(PdeDeviceProxy proxy)
        {
            List<PortError> errors = new List<PortError>();
            // Ports are sorted so each device's rows come in port number order, whatever the order
            // of the map's keys.
            List<int> ports = new List<int>(proxy.PortInforMap.Keys);
            ports.Sort();
            foreach (int port in ports)
            {
                uint handle = proxy.PortInforMap[port].PortDeviceHandle;
                uint aer = FindAerCapability(proxy, handle, (uint)port);
                // A port whose capability list has no AER entry adds no rows.
                if (aer == 0)
                {
                    continue;
                }
                // All three registers are read before decoding, so each uncorrectable status bit
                // can be matched to the severity bit of the same number.
                uint uncorrectable = proxy.ReadPortCfgRegisterDirect(handle, aer + UncorrectableStatus, (uint)port);
                uint severity = proxy.ReadPortCfgRegisterDirect(handle, aer + UncorrectableSeverity, (uint)port);
                uint correctable = proxy.ReadPortCfgRegisterDirect(handle, aer + CorrectableStatus, (uint)port);
                // Each of the 32 set bits yields one PortError. A port's uncorrectable errors come
                // before its correctable ones, each group in ascending bit order.
                for (int bit = 0; bit < 32; bit++)
                {
                    if ((uncorrectable & (1u << bit)) != 0)
                    {
                        errors.Add(NewError(port, "Uncorrectable Error Status", UncorrectableErrors, bit,
                            ((severity & (1u << bit)) != 0) ? "Fatal" : "Non-Fatal", true));
                    }
                }
                for (int bit = 0; bit < 32; bit++)
                {
                    if ((correctable & (1u << bit)) != 0)
                    {
                        errors.Add(NewError(port, "Correctable Error Status", CorrectableErrors, bit, "Correctable", false));
                    }
                }
            }
            return errors;
        }

        private static PortError NewError(int port, string register, string[] names, int bit, string severity, bool uncorrectable)
        {
            PortError error = new PortError();
            error.Port = port;
            error.Register = register;
            // Falls back to the bit number when the table has no name. Bit 13 of the correctable
            // status gives "Advisory Non-Fatal Error", while bit 1 is null there and gives "Bit
            // 1".
            error.Error = (bit < names.Length && names[bit] != null) ? names[bit] : "Bit " + bit;
            error.Severity = severity;
            error.Uncorrectable = uncorrectable;
            return error;
        }

        /// <summary>
        /// Offset of the port's AER capability in its configuration space, following the list
        /// of PCI Express extended capabilities from 100h; 0 if it has none.
        /// </summary>
        private static uint FindAerCapability(PdeDeviceProxy proxy, uint handle, uint port)
        {
            // Extended capabilities start at 100h. That makes 0 usable as the "not found" result,
            // since no capability found here lies below that offset.
            uint offset = 0x100;
            // The loop ends when the next pointer leaves the range 100h to FFFh (a pointer of 0
            // ends the list) or after 64 headers. The header limit means a list that points back
            // on itself cannot loop without end.
            for (int i = 0; offset >= 0x100 && offset < 0x1000 && i < 64; i++)
            {
                uint header = proxy.ReadPortCfgRegisterDirect(handle, offset, port);
                // A header of 0 or all ones means nothing readable at this offset, so the search
                // stops.
                if (header == 0 || header == UInt32.MaxValue)
                {
                    return 0;
                }
                // Bits 15:0 of the header hold the capability ID.
                if ((header & 0xFFFF) == (uint)PdeCommons.PCI_EXPRESS_EXT_CAP_ID.PCIE_CAP_ID_ADV_ERROR_REPORTING)
                {
                    return offset;
                }
                // Bits 31:20 hold the offset of the next capability. For example, a non-matching
                // header of 0x14810003 moves the search to offset 0x148.
                offset = header >> 20;
            }
            return 0;
        }
        #endregion Reading the errors

        #region Showing the errors
        /// <summary>
        /// Reads the errors of the devices found and shows them.
        /// </summary>
        private void FillForm()
        {
            // The previous reading's rows are cleared first, so the grid shows only this reading.
            errorGrid.Rows.Clear();
            PdeDeviceManager deviceMgr = PdeMgrFactory.GetFactory().DeviceManager;
            // Collects this reading's keys; it replaces lastUncorrectable only after every device
            // has been read.
            List<string> uncorrectableNow = new List<string>();
            foreach (PdeDeviceKey key in deviceMgr.RemoteDeviceKeys)
            {
                string title = DeviceText(key);
                List<PortError> errors;
                try
                {
                    // If a device cannot be read, it gets a title row with the exception message
                    // and no error rows, and the other devices are still read. Its errors add no
                    // keys, so the next time it is read they all count as new.
                    errors = ReadErrors(deviceMgr.GetDevice(key, PdeDeviceAccessMode.REMOTE));
                }
                catch (Exception e)
                {
                    AddTitleRow(title + " : not read (" + e.Message + ")", false, false);
                    continue;
                }
                bool isCritical = false;
                bool isNewCritical = false;
                int uncorrectableCount = 0;
                foreach (PortError error in errors)
                {
                    if (error.Uncorrectable)
                    {
                        // The key combines device, port and error name, so the same error on
                        // another port or device counts separately: errors on ports 0 and 4 give
                        // two keys.
                        string errorKey = key.FullUserName + ":" + error.Port + ":" + error.Error;
                        uncorrectableNow.Add(errorKey);
                        isCritical = true;
                        // One error missing from the previous reading is enough to mark the whole
                        // device's title row as new.
                        isNewCritical |= !lastUncorrectable.Contains(errorKey);
                        uncorrectableCount++;
                    }
                }
                // For example, 3 errors of which 1 is uncorrectable give the summary ": 3
                // error(s), 1 uncorrectable".
                AddTitleRow(title + " : " + ((errors.Count == 0) ? "no errors" :
                    errors.Count + " error(s), " + uncorrectableCount + " uncorrectable"), isCritical, isNewCritical);
                foreach (PortError error in errors)
                {
                    // The Device column is left blank on error rows, since the title row above
                    // names the device.
                    errorGrid.Rows.Add("", error.Port, error.Register, error.Error, error.Severity);
                }
            }
            // Errors that have gone since the previous reading drop out here, so if they come back
            // they count as new again.
            lastUncorrectable = uncorrectableNow;
            titleLabel.Text = "Errors of the devices found, read at " + DateTime.Now.ToLongTimeString();
        }

        /// <summary>
        /// A row across all columns with the device and the summary of its errors.
        /// </summary>
        private void AddTitleRow(string text, bool isCritical, bool isNewCritical)
        {
            DataGridViewRow row = new DataGridViewRow();
            // Every cell of the row is a MergedErrorCell spanning column 0 to the last column.
            // Each cell gets the same two flags, and the text is set on the first cell only.
            for (int i = 0; i < errorGrid.Columns.Count; i++)
            {
                MergedErrorCell cell = new MergedErrorCell(isCritical, isNewCritical);
                cell.LeftColumn = 0;
                cell.RightColumn = errorGrid.Columns.Count - 1;
                row.Cells.Add(cell);
            }
            row.Cells[0].Value = text;
            errorGrid.Rows.Add(row);
        }

        private static string DeviceText(PdeDeviceKey key)
        {
            // Device ID, revision, bus and slot are shown in upper-case hex, padded to 4, 2, 2 and
            // 2 digits; the function is not padded. For example, ID 0x1234, revision 0xAB, bus 3,
            // slot 0 and function 1 give "1234-AB [B:03 S:00 F:1]" followed by DeviceLoacation.
            return string.Format("{0}-{1} [B:{2} S:{3} F:{4}] {5}",
                key.PciDeviceId.ToString("X").PadLeft(4, '0'),
                key.PciRevision.ToString("X").PadLeft(2, '0'),
                key.PciBus.ToString("X").PadLeft(2, '0'),
                key.PciSlot.ToString("X").PadLeft(2, '0'),
                key.PciFunction.ToString("X"),
                key.DeviceLoacation);
        }
        #endregion Showing the errors

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Five text columns in this order: Device, Port, Error Register, Error, Severity. FillForm
        /// adds row values in the same order, and AddTitleRow spans all of them.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.errorGrid = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.errorGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.BackColor = System.Drawing.Color.AliceBlue;
            this.titleLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.titleLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.titleLabel.Size = new System.Drawing.Size(700, 24);
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // errorGrid
            // 
            this.errorGrid.AllowUserToAddRows = false;
            this.errorGrid.AllowUserToDeleteRows = false;
            this.errorGrid.AllowUserToResizeRows = false;
            this.errorGrid.BackgroundColor = System.Drawing.Color.White;
            this.errorGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.errorGrid.Columns.Add("Device", "Device");
            this.errorGrid.Columns.Add("Port", "Port");
            this.errorGrid.Columns.Add("Register", "Error Register");
            this.errorGrid.Columns.Add("Error", "Error");
            this.errorGrid.Columns.Add("Severity", "Severity");
            this.errorGrid.Columns[0].Width = 60;
            this.errorGrid.Columns[1].Width = 50;
            this.errorGrid.Columns[2].Width = 200;
            this.errorGrid.Columns[3].Width = 220;
            this.errorGrid.Columns[4].Width = 100;
            this.errorGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.errorGrid.Name = "errorGrid";
            this.errorGrid.ReadOnly = true;
            this.errorGrid.RowHeadersVisible = false;
            this.errorGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.errorGrid.Size = new System.Drawing.Size(700, 476);
            // 
            // PecGlobalErrorsForm
            // 
            this.Controls.Add(this.errorGrid);
            this.Controls.Add(this.titleLabel);
            this.Name = "PecGlobalErrorsForm";
            this.Size = new System.Drawing.Size(700, 500);
            ((System.ComponentModel.ISupportInitialize)(this.errorGrid)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
