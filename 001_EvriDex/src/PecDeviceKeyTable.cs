using System.Drawing;
using System.Windows.Forms;

using PdeDeviceLib;

namespace EvriDex
{
    /// <summary>
    /// Table of device keys: one PecDeviceKeyTableRow per device, its columns those of
    /// ColumnType; the expand button of a row shows the device's subordinate keys under it.
    /// </summary>
    public class PecDeviceKeyTable : UserControl
    {
        /// <summary>
        /// Columns of the table, in the order of its grid.
        /// </summary>
        public enum ColumnType
        {
            ExpandButton,
            DeviceId,
            VendorId,
            Revision,
            Bus,
            Function,
            Slot,
            BritetorChipType,
            Mode,
            Invalid
        }

        private DataGridView keyGridView;
        private PdeDeviceKey[] deviceKeyList;

        public PecDeviceKeyTable()
        {
            InitializeComponent();
            keyGridView.CellClick += new DataGridViewCellEventHandler(keyGridView_CellClick);
        }

        /// <summary>
        /// The devices listed, one row each.
        /// </summary>
        public PdeDeviceKey[] DeviceKeyList
        {
            get { return deviceKeyList; }
            set
            {
                deviceKeyList = value;
                keyGridView.Rows.Clear();
                if (deviceKeyList != null)
                {
                    foreach (PdeDeviceKey key in deviceKeyList)
                    {
                        keyGridView.Rows.Add(new PecDeviceKeyTableRow(key, false));
                    }
                }
            }
        }

        /// <summary>
        /// The expand button of a row shows or hides the subordinate keys of its device.
        /// </summary>
        private void keyGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || (ColumnType)e.ColumnIndex != ColumnType.ExpandButton)
            {
                return;
            }
            PecExpandingButtonCell cell = (PecExpandingButtonCell)keyGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (cell.IsDummy)
            {
                return;
            }
            PecDeviceKeyTableRow row = (PecDeviceKeyTableRow)keyGridView.Rows[e.RowIndex];
            if (cell.IsExpanded)
            {
                row.CollapseTable(keyGridView, e.ColumnIndex, e.RowIndex);
            }
            else
            {
                row.ExpandTable(keyGridView, e.ColumnIndex, e.RowIndex);
            }
            keyGridView.InvalidateCell(cell);
        }

        private void InitializeComponent()
        {
            this.keyGridView = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.keyGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // keyGridView
            // 
            this.keyGridView.AllowUserToAddRows = false;
            this.keyGridView.AllowUserToDeleteRows = false;
            this.keyGridView.AllowUserToResizeRows = false;
            this.keyGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.keyGridView.BackgroundColor = SystemColors.Window;
            this.keyGridView.Dock = DockStyle.Fill;
            this.keyGridView.Name = "keyGridView";
            this.keyGridView.ReadOnly = true;
            this.keyGridView.RowHeadersVisible = false;
            this.keyGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            DataGridViewCheckBoxColumn expand = new DataGridViewCheckBoxColumn();
            expand.HeaderText = "";
            expand.Width = 20;
            this.keyGridView.Columns.Add(expand);
            AddColumn("Device ID");
            AddColumn("Vendor ID");
            AddColumn("Revision");
            AddColumn("Bus");
            AddColumn("Function");
            AddColumn("Slot");
            AddColumn("Chip Type");
            AddColumn("Mode");
            // 
            // PecDeviceKeyTable
            // 
            this.Controls.Add(this.keyGridView);
            this.Name = "PecDeviceKeyTable";
            this.Size = new Size(480, 200);
            ((System.ComponentModel.ISupportInitialize)(this.keyGridView)).EndInit();
            this.ResumeLayout(false);
        }

        private void AddColumn(string title)
        {
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
            column.HeaderText = title;
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.keyGridView.Columns.Add(column);
        }
    }
}
