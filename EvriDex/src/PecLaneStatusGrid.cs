/*
 * Wraps a read-only, full-row-select DataGridView with five text columns named after
 * PdeLaneStatusGridCellIndex values; the lane status screen fills it through StatusGridView.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EvriDex
{
    /// <summary>
    /// Grid of the lane status screen (PecLaneStatusForm): one row per port, its cells
    /// (PdeLaneStatusGridCell) in the columns of PdeLaneStatusGridCellIndex.
    /// </summary>
    public class PecLaneStatusGrid : UserControl
    {
        private DataGridView statusGridView;

        public PecLaneStatusGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The grid the lane status rows are added to.
        /// </summary>
        public DataGridView StatusGridView
        {
            get { return statusGridView; }
        }

        private void InitializeComponent()
        {
            this.statusGridView = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.statusGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // statusGridView
            // 
            this.statusGridView.AllowUserToAddRows = false;
            this.statusGridView.AllowUserToDeleteRows = false;
            this.statusGridView.AllowUserToResizeRows = false;
            this.statusGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.statusGridView.BackgroundColor = SystemColors.Window;
            this.statusGridView.BorderStyle = BorderStyle.None;
            this.statusGridView.ColumnHeadersDefaultCellStyle.Font = new Font("Tahoma", 7F, FontStyle.Bold);
            this.statusGridView.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
            this.statusGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.statusGridView.Dock = DockStyle.Fill;
            this.statusGridView.MultiSelect = false;
            this.statusGridView.Name = "statusGridView";
            this.statusGridView.ReadOnly = true;
            this.statusGridView.RowHeadersVisible = false;
            this.statusGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            AddColumn("Port", PdeLaneStatusGridCellIndex.CellIndex_PortId);
            AddColumn("Type", PdeLaneStatusGridCellIndex.CellIndex_Type);
            AddColumn("Speed", PdeLaneStatusGridCellIndex.CellIndex_Speed);
            AddColumn("Lanes Up", PdeLaneStatusGridCellIndex.CellIndex_LaneUp);
            AddColumn("Lanes Unused", PdeLaneStatusGridCellIndex.CellIndex_LaneUnused);
            // 
            // PecLaneStatusGrid
            // 
            this.Controls.Add(this.statusGridView);
            this.Name = "PecLaneStatusGrid";
            this.Size = new Size(280, 149);
            ((System.ComponentModel.ISupportInitialize)(this.statusGridView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The column of a cell index, in the order of the indexes.
        /// </summary>
        private void AddColumn(string title, PdeLaneStatusGridCellIndex index)
        {
            // The column's Name is the enum member's name, e.g. "CellIndex_Speed", so a cell can
            // be reached by that name. Its position comes from the order of the AddColumn calls.
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
            column.Name = index.ToString();
            column.HeaderText = title;
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.statusGridView.Columns.Add(column);
        }
    }
}
