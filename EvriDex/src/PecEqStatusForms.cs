using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PdeDeviceLib;
using PdeUtilities;

namespace EvriDex
{
    /// <summary>
    /// "Rx Eq Data" tab of the Eq status screen (PecEqDataMainTab): per lane the receiver
    /// equalisation status, AHB registers 60h (CTLE peaking), 61h and 62h (DFE taps 1 and 2).
    /// </summary>
    public class PecRxEqStatusForm : PecEqLaneTable
    {
        public PecRxEqStatusForm()
            : base(new string[] { "CTLE Peaking", "DFE Tap 1", "DFE Tap 2" }, 0x60)
        {
        }
    }

    /// <summary>
    /// "Tx Eq Data" tab of the Eq status screen (PecEqDataMainTab): per lane the transmitter
    /// equalisation coefficients, AHB registers 70h (pre-cursor), 71h (main cursor) and 72h
    /// (post-cursor).
    /// </summary>
    public class PecTxEqDataForm : PecEqLaneTable
    {
        public PecTxEqDataForm()
            : base(new string[] { "Pre-cursor (C-1)", "Main Cursor (C0)", "Post-cursor (C+1)" }, 0x70)
        {
        }
    }

    /// <summary>
    /// A table of per-lane equalisation values read from the device: one row per lane of each
    /// station (16 lanes: 4 quads of 4), one column per AHB register from the first register on.
    /// A lane's registers are in the AHB module 1 + lane % 4 of its quad (module 0 is CMU0),
    /// read through the AHB access control register of the station (PdeDeviceProxy.AHBReadMmapRegister).
    /// </summary>
    public class PecEqLaneTable : PecUserControlBase
    {
        /// <summary>
        /// Memory-mapped offset of each station (the same as PecEqDataMainTab's).
        /// </summary>
        private static readonly uint[] StationBaseAddresses = new uint[] { 0x000000, 0x008000, 0x010000 };
        private const uint LaneModuleBase = 1;
        private const int LanesPerStation = 16;

        private IContainer components = null;
        private DataGridView laneGrid;
        private string[] valueNames;
        private uint firstRegister;

        /// <summary>
        /// Columns are built here from valueNames. The registers read per lane are firstRegister to
        /// firstRegister + valueNames.Length - 1.
        /// </summary>
        protected PecEqLaneTable(string[] valueNames, uint firstRegister)
        {
            this.valueNames = valueNames;
            this.firstRegister = firstRegister;
            InitializeComponent();
            laneGrid.Columns.Add("Lane", "Lane");
            laneGrid.Columns.Add("Station", "Station");
            laneGrid.Columns.Add("Quad", "Quad");
            foreach (string name in valueNames)
            {
                laneGrid.Columns.Add(name, name);
            }
            foreach (DataGridViewColumn column in laneGrid.Columns)
            {
                // Sorting is off so the rows always stay in station and lane order.
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
        }

        /// <summary>
        /// Reads the values of every lane of every station of the device.
        /// </summary>
        public void InitializeForm(PdeDeviceProxy device)
        {
            // Clearing first makes a second call replace the rows instead of appending another
            // set.
            laneGrid.Rows.Clear();
            // Capped at the number of known station offsets so StationBaseAddresses is never
            // indexed past its end; a device reporting 4 stations shows only the first 3.
            int stations = (int)Math.Min(device.GetNumStations(), (uint)StationBaseAddresses.Length);
            for (int station = 0; station < stations; station++)
            {
                for (int lane = 0; lane < LanesPerStation; lane++)
                {
                    // Lanes 0-3 are quad 0 and lanes 12-15 are quad 3. Lane 13 gives quad 3 and
                    // module 1 + 1 = 2.
                    uint quad = (uint)(lane / 4);
                    uint module = LaneModuleBase + (uint)(lane % 4);
                    // Three fixed cells (lane, station, quad), then one per register, in the
                    // column order added by the constructor.
                    object[] cells = new object[3 + valueNames.Length];
                    // The lane number runs across stations. Station 1, lane 13 is shown as lane
                    // 29.
                    cells[0] = (station * LanesPerStation + lane).ToString();
                    cells[1] = station.ToString();
                    cells[2] = quad.ToString();
                    for (int i = 0; i < valueNames.Length; i++)
                    {
                        uint value = device.AHBReadMmapRegister(quad, module, firstRegister + (uint)i, StationBaseAddresses[station]);
                        // Only one-byte values are shown, as two hex digits and "h" (0x1A gives
                        // "1Ah"); anything above FFh is shown as "--".
                        cells[3 + i] = (value > 0xFF) ? "--" : value.ToString("X2") + "h";
                    }
                    laneGrid.Rows.Add(cells);
                }
            }
            laneGrid.ClearSelection();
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
        private void InitializeComponent()
        {
            this.laneGrid = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.laneGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // laneGrid
            // 
            this.laneGrid.AllowUserToAddRows = false;
            this.laneGrid.AllowUserToDeleteRows = false;
            this.laneGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.laneGrid.BackgroundColor = System.Drawing.Color.WhiteSmoke;
            this.laneGrid.DefaultCellStyle.Font = new System.Drawing.Font("Courier New", 9F);
            this.laneGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.laneGrid.GridColor = System.Drawing.Color.LightBlue;
            this.laneGrid.Name = "laneGrid";
            this.laneGrid.ReadOnly = true;
            this.laneGrid.RowHeadersVisible = false;
            this.laneGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // PecEqLaneTable
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.laneGrid);
            this.Name = "PecEqLaneTable";
            this.Size = new System.Drawing.Size(622, 441);
            ((System.ComponentModel.ISupportInitialize)(this.laneGrid)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
