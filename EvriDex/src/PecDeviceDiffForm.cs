using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PdeDeviceLib;
using PdeManager;

namespace EvriDex
{
    /// <summary>
    /// Diff of two fixed-address EEPROMs: image files opened offline (PecFormManager.OpenDevice)
    /// or the EEPROM of a device. One row (PecDeviceDiffRow) per EEPROM register whose value
    /// differs, with its bit fields below it, and the CRC row if the CRCs differ. Device A is
    /// the first key, device B the second. Saved as a .txt file (DumpData).
    /// </summary>
    public class PecDeviceDiffForm : PecUserFormControl
    {
        /// <summary>
        /// The columns of the diff table, in the order of the cells of PecDeviceDiffRow.
        /// </summary>
        public enum ColumnType
        {
            ExpandingCheck,
            EepromAddress,
            AbsoluteAddress,
            Range0,
            Range1,
            Value0,
            Value1,
            Name0,
            Name1
        }

        protected PdeDeviceKey key0;
        protected PdeDeviceKey key1;
        protected PdeDeviceAccessMode mode0;
        protected PdeDeviceAccessMode mode1;

        /// <summary>
        /// The two devices compared (A and B).
        /// </summary>
        protected PdeDeviceProxy device0;
        protected PdeDeviceProxy device1;

        protected DataGridView GridTable;
        private Label TitleLabel;

        /// <summary>
        /// Number of register rows (differences) in the table.
        /// </summary>
        private int numDiffs;

        /// <summary>
        /// key0 and mode0 describe device A; key1 and mode1 describe device B.
        /// </summary>
        public PecDeviceDiffForm(PdeDeviceKey key0, PdeDeviceAccessMode mode0, PdeDeviceKey key1, PdeDeviceAccessMode mode1, object offlineData)
        {
            InitializeComponent();
            this.key0 = key0;
            this.key1 = key1;
            this.mode0 = mode0;
            this.mode1 = mode1;
            // The form's own access mode follows device B.
            this.devMode = mode1;
            this.regAccessMode = PdeRegisterAccessMode.EEPROM;
            this.deviceOp = DeviceOperations.EepromDiff;
            TitleLabel.Text = "A: " + SourceName(key0, mode0) + "    B: " + SourceName(key1, mode1);
            GridTable.CellClick += new DataGridViewCellEventHandler(GridTable_CellClick);
            GridTable.CellFormatting += new DataGridViewCellFormattingEventHandler(GridTable_CellFormatting);
            // Called after the event handlers are hooked, so the first rows already get the red
            // formatting.
            RefreshForm();
        }

        private void InitializeComponent()
        {
            this.GridTable = new DataGridView();
            this.TitleLabel = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.GridTable)).BeginInit();
            this.SuspendLayout();

            this.TitleLabel.Dock = DockStyle.Top;
            this.TitleLabel.Height = 24;
            this.TitleLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.TitleLabel.BackColor = SystemColors.ControlLight;
            this.TitleLabel.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));

            this.GridTable.AllowUserToAddRows = false;
            this.GridTable.AllowUserToDeleteRows = false;
            this.GridTable.ReadOnly = true;
            this.GridTable.BackgroundColor = Color.White;
            this.GridTable.BorderStyle = BorderStyle.Fixed3D;
            this.GridTable.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            this.GridTable.ColumnHeadersDefaultCellStyle.BackColor = SystemColors.ControlLight;
            this.GridTable.ColumnHeadersDefaultCellStyle.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.GridTable.ColumnHeadersHeight = 28;
            this.GridTable.DefaultCellStyle.Font = new Font("Courier New", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.GridTable.DefaultCellStyle.SelectionBackColor = Color.Wheat;
            this.GridTable.DefaultCellStyle.SelectionForeColor = Color.Black;
            this.GridTable.Dock = DockStyle.Fill;
            this.GridTable.EnableHeadersVisualStyles = false;
            this.GridTable.GridColor = Color.LightGray;
            this.GridTable.RowHeadersVisible = false;
            this.GridTable.Name = "GridTable";

            DataGridViewCheckBoxColumn expand = new DataGridViewCheckBoxColumn();
            expand.HeaderText = "";
            expand.Name = "ExpandingCheck";
            expand.Width = 30;
            this.GridTable.Columns.Add(expand);
            AddTextColumn("EepromAddress", "EEPROM Address", 110);
            AddTextColumn("AbsoluteAddress", "M-Map Address", 110);
            AddTextColumn("Range0", "Range A", 70);
            AddTextColumn("Range1", "Range B", 70);
            AddTextColumn("Value0", "Value A", 90);
            AddTextColumn("Value1", "Value B", 90);
            AddTextColumn("Name0", "Name A", 200);
            AddTextColumn("Name1", "Name B", 200);

            this.BackColor = Color.White;
            this.Controls.Add(this.GridTable);
            this.Controls.Add(this.TitleLabel);
            this.Name = "PecDeviceDiffForm";
            this.Size = new Size(668, 545);
            ((System.ComponentModel.ISupportInitialize)(this.GridTable)).EndInit();
            this.ResumeLayout(false);
        }

        private void AddTextColumn(string name, string headerText, int width)
        {
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
            column.Name = name;
            column.HeaderText = headerText;
            column.Width = width;
            // Not sortable, because row order carries meaning: each register row is followed by
            // its bit-field rows, and DumpData writes rows in grid order.
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.GridTable.Columns.Add(column);
        }

        /// <summary>
        /// The file of an offline device, the device itself otherwise.
        /// </summary>
        private static string SourceName(PdeDeviceKey key, PdeDeviceAccessMode mode)
        {
            if (mode == PdeDeviceAccessMode.OFFLINE)
            {
                return key.DeviceLoacation;
            }
            return "EEPROM of " + key.FullUserName;
        }

        /// <summary>
        /// The device of the key: the file opened offline by PecFormManager.OpenDevice, or
        /// the device found, with its register model.
        /// </summary>
        private static PdeDeviceProxy GetDiffDevice(PdeDeviceKey key, PdeDeviceAccessMode mode)
        {
            PdeDeviceManager manager = PdeMgrFactory.GetFactory().DeviceManager;
            PdeDeviceProxy proxy = manager.GetDevice(key, mode);
            // Loads the device when the manager has none for the key or has no device object
            // behind the proxy.
            if (proxy == null || proxy.Device == null)
            {
                proxy = manager.LoadDeviceObject(key, mode);
            }
            return proxy;
        }

        /// <summary>
        /// Reads both devices again and shows their differences.
        /// </summary>
        public override void RefreshForm()
        {
            device0 = GetDiffDevice(key0, mode0);
            device1 = GetDiffDevice(key1, mode1);
            GridTable.Rows.Clear();
            numDiffs = 0;
            DiffRegisters();
        }

        /// <summary>
        /// Walks both EEPROMs address by address and adds a row for each register whose
        /// value differs, then the CRC row if the CRCs differ.
        /// </summary>
        protected virtual void DiffRegisters()
        {
            PdeEepromRegisterWalker walker0 = new PdeEepromRegisterWalker(device0);
            PdeEepromRegisterWalker walker1 = new PdeEepromRegisterWalker(device1);
            walker0.PortMask = -1;
            walker1.PortMask = -1;
            walker0.ResetWalk();
            walker1.ResetWalk();
            walker0.RefreshRegisters();
            walker1.RefreshRegisters();

            bool more0 = walker0.MoveNext();
            bool more1 = walker1.MoveNext();
            // Registers are paired by walk position, not by address. The loop ends when either
            // walk ends, so extra registers of the longer EEPROM produce no row.
            while (more0 && more1)
            {
                PdeDevRegister reg0 = walker0.Current;
                PdeDevRegister reg1 = walker1.Current;
                if (reg0.GetValue() != reg1.GetValue())
                {
                    AddDiffRow(reg0, reg1, false);
                }
                more0 = walker0.MoveNext();
                more1 = walker1.MoveNext();
            }

            // The CRC is compared separately from the register walk, and its row is flagged as the
            // CRC row.
            if (device0.GetEepromCrc() != device1.GetEepromCrc())
            {
                AddDiffRow(device0.CrcRegister, device1.CrcRegister, true);
            }
        }

        /// <summary>
        /// Adds the row of a register that differs (either may be null: not in that EEPROM)
        /// and shows its bit fields.
        /// </summary>
        protected void AddDiffRow(PdeDevRegister reg0, PdeDevRegister reg1, bool crc)
        {
            PecDeviceDiffRow row = new PecDeviceDiffRow(reg0, reg1, numDiffs, crc);
            int rowIndex = GridTable.Rows.Add(row);
            // Counts register rows only. Bit-field rows inserted by ExpandTable are not counted,
            // so Status reports register differences.
            numDiffs++;
            PecExpandingButtonCell cell = (PecExpandingButtonCell)row.Cells[(int)ColumnType.ExpandingCheck];
            // New rows are expanded at once, unless the row's cell is a dummy.
            if (!cell.IsDummy)
            {
                row.ExpandTable(GridTable, (int)ColumnType.ExpandingCheck, rowIndex);
            }
        }

        /// <summary>
        /// The expand button shows or hides the bit fields of a register.
        /// </summary>
        private void GridTable_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks have RowIndex -1.
            if (e.RowIndex < 0 || e.ColumnIndex != (int)ColumnType.ExpandingCheck)
            {
                return;
            }
            PecDeviceDiffRow row = (PecDeviceDiffRow)GridTable.Rows[e.RowIndex];
            PecExpandingButtonCell cell = (PecExpandingButtonCell)row.Cells[e.ColumnIndex];
            // Bit-field rows have a parent register row. Only register rows with a real button
            // toggle.
            if (row.ParentRegisterRow != null || cell.IsDummy)
            {
                return;
            }
            if (cell.IsExpanded)
            {
                row.CollapseTable(GridTable, e.ColumnIndex, e.RowIndex);
            }
            else
            {
                row.ExpandTable(GridTable, e.ColumnIndex, e.RowIndex);
            }
        }

        /// <summary>
        /// Values that differ are shown in red.
        /// </summary>
        private void GridTable_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 ||
                (e.ColumnIndex != (int)ColumnType.Value0 && e.ColumnIndex != (int)ColumnType.Value1))
            {
                return;
            }
            DataGridViewRow row = GridTable.Rows[e.RowIndex];
            // The static Equals treats two nulls as equal. When the values differ, both value
            // cells of the row turn red.
            if (!Equals(row.Cells[(int)ColumnType.Value0].Value, row.Cells[(int)ColumnType.Value1].Value))
            {
                e.CellStyle.ForeColor = Color.Red;
            }
        }

        public override string Status
        {
            get { return numDiffs.ToString() + " register(s) differ"; }
        }

        /// <summary>
        /// A diff is saved as a text file only.
        /// </summary>
        public override IEnumerable<PdeDeviceAccessType> AccessTypeList
        {
            get { return new PdeDeviceAccessType[] { PdeDeviceAccessType.TXT }; }
        }

        /// <summary>
        /// The lines of the saved .txt file, in the layout that PdeTxtImageReader reads for a
        /// diff: "Diff", the keys of A and B, the column names and the rows of the table.
        /// </summary>
        public override List<object> DumpData()
        {
            List<object> ret = new List<object>();
            ret.Add("Diff");
            // IDs and the device number are written in uppercase hex without a prefix, for example
            // 255 as "FF". Bus, Function and Slot are decimal.
            ret.Add(HeaderLine("DeviceId", key0.PciDeviceId.ToString("X"), key1.PciDeviceId.ToString("X")));
            ret.Add(HeaderLine("RevisionId", key0.PciRevision.ToString("X"), key1.PciRevision.ToString("X")));
            ret.Add(HeaderLine("VendorId", key0.ChipVendorId.ToString("X"), key1.ChipVendorId.ToString("X")));
            ret.Add(HeaderLine("DeviceType", key0.PdeDevType.ToString(), key1.PdeDevType.ToString()));
            ret.Add(HeaderLine("DeviceNumber", key0.PciDeviceNumber.ToString("X"), key1.PciDeviceNumber.ToString("X")));
            ret.Add(HeaderLine("Bus", key0.PciBus.ToString(), key1.PciBus.ToString()));
            ret.Add(HeaderLine("Function", key0.PciFunction.ToString(), key1.PciFunction.ToString()));
            ret.Add(HeaderLine("Slot", key0.PciSlot.ToString(), key1.PciSlot.ToString()));
            ret.Add(HeaderLine("DeviceLocation", key0.DeviceLoacation, key1.DeviceLoacation));
            ret.Add(HeaderLine("Direction", key0.Direction.ToString(), key1.Direction.ToString()));
            ret.Add(HeaderLine("IsI2cDevice", key0.IsI2cDevice.ToString(), key1.IsI2cDevice.ToString()));

            string line = "";
            // Starts after the expand column, so the checkbox is never saved. Every field,
            // including the last, is followed by a tab.
            for (int i = (int)ColumnType.EepromAddress; i < GridTable.Columns.Count; i++)
            {
                line += GridTable.Columns[i].HeaderText + "\t";
            }
            ret.Add("--------------------------------------------------------------------------------------------");
            ret.Add(line);
            ret.Add("--------------------------------------------------------------------------------------------");

            foreach (DataGridViewRow row in GridTable.Rows)
            {
                line = "";
                for (int i = (int)ColumnType.EepromAddress; i < GridTable.Columns.Count; i++)
                {
                    string s = Convert.ToString(row.Cells[i].Value);
                    // An empty or blank cell, including a null value, is written as "-", so no
                    // field in the line is empty.
                    line += ((s.Trim() == "") ? "-" : s) + "\t";
                }
                ret.Add(line);
            }
            return ret;
        }

        private static string HeaderLine(string name, string value0, string value1)
        {
            // For example, ("Bus", "3", "4") gives "Bus-3, Bus-4".
            return name + "-" + value0 + ", " + name + "-" + value1;
        }
    }
}
