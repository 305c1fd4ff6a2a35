/*
 * Shows a read-only table of probe RAM rows taken from an object[,] passed to the constructor,
 * with a right-click menu that shows or hides six of the twelve columns. The constructor turns all
 * six optional columns on and checks their menu items. It then copies source rows into the grid,
 * skipping two source columns and separating runs with blank rows. Each menu handler sets one
 * column's visibility from its item's check state, and DefaultView rechecks all six.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using PdeUtilities;
using EvriDex.PecInfo;


namespace EvriDex
{
    //----------------------------------------------------------------------------
    public class PecProbeRamOutput : PecUserFormControl
    {
        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView OutDataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn ProbeARAMAddr;
        private System.Windows.Forms.DataGridViewTextBoxColumn OutA2;
        private System.Windows.Forms.DataGridViewTextBoxColumn PrbAStateName;
        private System.Windows.Forms.DataGridViewTextBoxColumn RxState;
        private System.Windows.Forms.DataGridViewTextBoxColumn SerdesPwrState;
        private System.Windows.Forms.DataGridViewTextBoxColumn ProbeBRAMAddr;
        private System.Windows.Forms.DataGridViewTextBoxColumn OutA1;
        private System.Windows.Forms.DataGridViewTextBoxColumn PrbBStateName;
        private System.Windows.Forms.DataGridViewTextBoxColumn PrbBRxState;
        private System.Windows.Forms.DataGridViewTextBoxColumn PrbBPwrState;
        private System.Windows.Forms.DataGridViewTextBoxColumn OutA0;
        private System.Windows.Forms.DataGridViewTextBoxColumn CountIncrUnit;

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                // components owns TableContextMenuStrip, which was created with it, so this
                // disposes the menu too.
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.OutDataGridView = new System.Windows.Forms.DataGridView();
            this.ProbeARAMAddr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OutA2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PrbAStateName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RxState = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SerdesPwrState = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ProbeBRAMAddr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OutA1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PrbBStateName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PrbBRxState = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PrbBPwrState = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OutA0 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CountIncrUnit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TableContextMenuStrip = new System.Windows.Forms.ContextMenuStrip( this.components );
            this.ShowMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PrbARxStateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PrbAPwrStateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PrbBRxStateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PrbBPwrStateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PrbALTSSMStateNameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PrbBLTSSMStateNameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DefaultView = new System.Windows.Forms.ToolStripMenuItem();
            ( (System.ComponentModel.ISupportInitialize)( this.OutDataGridView ) ).BeginInit();
            this.TableContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // OutDataGridView
            // 
            this.OutDataGridView.AllowUserToAddRows = false;
            this.OutDataGridView.AllowUserToDeleteRows = false;
            this.OutDataGridView.AllowUserToOrderColumns = true;
            this.OutDataGridView.BackgroundColor = System.Drawing.Color.WhiteSmoke;
            this.OutDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.DimGray;
            dataGridViewCellStyle1.Font = new System.Drawing.Font( "Courier New", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.OutDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.OutDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.OutDataGridView.Columns.AddRange( new System.Windows.Forms.DataGridViewColumn[] {
            this.ProbeARAMAddr,
            this.OutA2,
            this.PrbAStateName,
            this.RxState,
            this.SerdesPwrState,
            this.ProbeBRAMAddr,
            this.OutA1,
            this.PrbBStateName,
            this.PrbBRxState,
            this.PrbBPwrState,
            this.OutA0,
            this.CountIncrUnit} );
            this.OutDataGridView.ContextMenuStrip = this.TableContextMenuStrip;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font( "Courier New", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.Gainsboro;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.OutDataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.OutDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.OutDataGridView.EnableHeadersVisualStyles = false;
            this.OutDataGridView.GridColor = System.Drawing.Color.LightBlue;
            this.OutDataGridView.Location = new System.Drawing.Point( 0, 0 );
            this.OutDataGridView.Name = "OutDataGridView";
            this.OutDataGridView.ReadOnly = true;
            this.OutDataGridView.RowHeadersVisible = false;
            dataGridViewCellStyle3.Font = new System.Drawing.Font( "Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.OutDataGridView.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.OutDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.OutDataGridView.Size = new System.Drawing.Size( 800, 400 );
            this.OutDataGridView.TabIndex = 35;
            // 
            // ProbeARAMAddr
            // 
            this.ProbeARAMAddr.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.ProbeARAMAddr.FillWeight = 15F;
            this.ProbeARAMAddr.HeaderText = "ProbeA RAM Addr";
            this.ProbeARAMAddr.MinimumWidth = 80;
            this.ProbeARAMAddr.Name = "ProbeARAMAddr";
            this.ProbeARAMAddr.ReadOnly = true;
            // 
            // OutA2
            // 
            this.OutA2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.OutA2.FillWeight = 15F;
            this.OutA2.HeaderText = "Probe OutA";
            this.OutA2.MinimumWidth = 70;
            this.OutA2.Name = "OutA2";
            this.OutA2.ReadOnly = true;
            this.OutA2.Width = 70;
            // 
            // PrbAStateName
            // 
            this.PrbAStateName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PrbAStateName.FillWeight = 20F;
            this.PrbAStateName.HeaderText = "PrbA LTSSM State Name";
            this.PrbAStateName.MinimumWidth = 120;
            this.PrbAStateName.Name = "PrbAStateName";
            this.PrbAStateName.ReadOnly = true;
            // 
            // RxState
            // 
            this.RxState.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.RxState.FillWeight = 15F;
            this.RxState.HeaderText = "PrbA Rx State Name";
            this.RxState.MinimumWidth = 100;
            this.RxState.Name = "RxState";
            this.RxState.ReadOnly = true;
            this.RxState.Visible = false;
            // 
            // SerdesPwrState
            // 
            this.SerdesPwrState.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.SerdesPwrState.FillWeight = 15F;
            this.SerdesPwrState.HeaderText = "PrbA Serdes Pwr State Name";
            this.SerdesPwrState.MinimumWidth = 120;
            this.SerdesPwrState.Name = "SerdesPwrState";
            this.SerdesPwrState.ReadOnly = true;
            this.SerdesPwrState.Visible = false;
            // 
            // ProbeBRAMAddr
            // 
            this.ProbeBRAMAddr.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ProbeBRAMAddr.FillWeight = 15F;
            this.ProbeBRAMAddr.HeaderText = "ProbeB RAM Addr";
            this.ProbeBRAMAddr.MinimumWidth = 60;
            this.ProbeBRAMAddr.Name = "ProbeBRAMAddr";
            this.ProbeBRAMAddr.ReadOnly = true;
            // 
            // OutA1
            // 
            this.OutA1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.OutA1.FillWeight = 15F;
            this.OutA1.HeaderText = "Probe OutB";
            this.OutA1.MinimumWidth = 80;
            this.OutA1.Name = "OutA1";
            this.OutA1.ReadOnly = true;
            // 
            // PrbBStateName
            // 
            this.PrbBStateName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PrbBStateName.FillWeight = 20F;
            this.PrbBStateName.HeaderText = "PrbB LTSSM State Name";
            this.PrbBStateName.MinimumWidth = 120;
            this.PrbBStateName.Name = "PrbBStateName";
            this.PrbBStateName.ReadOnly = true;
            // 
            // PrbBRxState
            // 
            this.PrbBRxState.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PrbBRxState.FillWeight = 15F;
            this.PrbBRxState.HeaderText = "PrbB Rx State Name";
            this.PrbBRxState.MinimumWidth = 100;
            this.PrbBRxState.Name = "PrbBRxState";
            this.PrbBRxState.ReadOnly = true;
            this.PrbBRxState.Visible = false;
            // 
            // PrbBPwrState
            // 
            this.PrbBPwrState.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PrbBPwrState.FillWeight = 15F;
            this.PrbBPwrState.HeaderText = "PrbB Serdes Pwr State Name";
            this.PrbBPwrState.MinimumWidth = 120;
            this.PrbBPwrState.Name = "PrbBPwrState";
            this.PrbBPwrState.ReadOnly = true;
            this.PrbBPwrState.Visible = false;
            // 
            // OutA0
            // 
            this.OutA0.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.OutA0.FillWeight = 10F;
            this.OutA0.HeaderText = "Cycle Count (decimal)";
            this.OutA0.MinimumWidth = 70;
            this.OutA0.Name = "OutA0";
            this.OutA0.ReadOnly = true;
            // 
            // CountIncrUnit
            // 
            this.CountIncrUnit.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.CountIncrUnit.FillWeight = 10F;
            this.CountIncrUnit.HeaderText = "Increment Unit";
            this.CountIncrUnit.MinimumWidth = 70;
            this.CountIncrUnit.Name = "CountIncrUnit";
            this.CountIncrUnit.ReadOnly = true;
            // 
            // TableContextMenuStrip
            // 
            this.TableContextMenuStrip.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.ShowMenuItem,
            this.DefaultView} );
            this.TableContextMenuStrip.Name = "TableContextMenuStrip";
            this.TableContextMenuStrip.ShowImageMargin = false;
            this.TableContextMenuStrip.Size = new System.Drawing.Size( 128, 70 );
            // 
            // ShowMenuItem
            // 
            this.ShowMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.PrbARxStateMenuItem,
            this.PrbAPwrStateMenuItem,
            this.PrbALTSSMStateNameMenuItem,
            this.PrbBRxStateMenuItem,
            this.PrbBPwrStateMenuItem,
            this.PrbBLTSSMStateNameMenuItem} );
            this.ShowMenuItem.Name = "ShowMenuItem";
            this.ShowMenuItem.Size = new System.Drawing.Size( 127, 22 );
            this.ShowMenuItem.Text = "Show Column";
            // 
            // PrbARxStateMenuItem
            // 
            this.PrbARxStateMenuItem.CheckOnClick = true;
            this.PrbARxStateMenuItem.Name = "PrbARxStateMenuItem";
            this.PrbARxStateMenuItem.Size = new System.Drawing.Size( 239, 22 );
            this.PrbARxStateMenuItem.Text = "Prb A Rx State Name";
            this.PrbARxStateMenuItem.ToolTipText = "Probe A RxState";
            this.PrbARxStateMenuItem.Click += new System.EventHandler( this.PrbARxStateMenuItem_Click );
            // 
            // PrbAPwrStateMenuItem
            // 
            this.PrbAPwrStateMenuItem.CheckOnClick = true;
            this.PrbAPwrStateMenuItem.Name = "PrbAPwrStateMenuItem";
            this.PrbAPwrStateMenuItem.Size = new System.Drawing.Size( 239, 22 );
            this.PrbAPwrStateMenuItem.Text = "Prb A Serdes Power State Name";
            this.PrbAPwrStateMenuItem.ToolTipText = "Probe A Serdes Power State";
            this.PrbAPwrStateMenuItem.Click += new System.EventHandler( this.PrbAPwrStateMenuItem_Click );
            // 
            // PrbBRxStateMenuItem
            // 
            this.PrbBRxStateMenuItem.CheckOnClick = true;
            this.PrbBRxStateMenuItem.Name = "PrbBRxStateMenuItem";
            this.PrbBRxStateMenuItem.Size = new System.Drawing.Size( 239, 22 );
            this.PrbBRxStateMenuItem.Text = "Prb B Rx State Name";
            this.PrbBRxStateMenuItem.ToolTipText = "Probe B RxState";
            this.PrbBRxStateMenuItem.Click += new System.EventHandler( this.PrbBRxStateMenuItem_Click );
            // 
            // PrbBPwrStateMenuItem
            // 
            this.PrbBPwrStateMenuItem.CheckOnClick = true;
            this.PrbBPwrStateMenuItem.Name = "PrbBPwrStateMenuItem";
            this.PrbBPwrStateMenuItem.Size = new System.Drawing.Size( 239, 22 );
            this.PrbBPwrStateMenuItem.Text = "Prb B Serdes Power State Name";
            this.PrbBPwrStateMenuItem.ToolTipText = "Probe B Serdes Power State";
            this.PrbBPwrStateMenuItem.Click += new System.EventHandler( this.PrbBPwrStateMenuItem_Click );
            // 
            // PrbALTSSMStateNameMenuItem
            // 
            this.PrbALTSSMStateNameMenuItem.CheckOnClick = true;
            this.PrbALTSSMStateNameMenuItem.Name = "PrbALTSSMStateNameMenuItem";
            this.PrbALTSSMStateNameMenuItem.Size = new System.Drawing.Size( 239, 22 );
            this.PrbALTSSMStateNameMenuItem.Text = "Prb A LTSSM State Name";
            this.PrbALTSSMStateNameMenuItem.Click += new System.EventHandler( this.PrbALTSSMStateNameMenuItem_Click );
            // 
            // PrbBLTSSMStateNameMenuItem
            // 
            this.PrbBLTSSMStateNameMenuItem.CheckOnClick = true;
            this.PrbBLTSSMStateNameMenuItem.Name = "PrbBLTSSMStateNameMenuItem";
            this.PrbBLTSSMStateNameMenuItem.Size = new System.Drawing.Size( 239, 22 );
            this.PrbBLTSSMStateNameMenuItem.Text = "Prb B LTSSM State Name";
            this.PrbBLTSSMStateNameMenuItem.Click += new System.EventHandler( this.PrbBLTSSMStateNameMenuItem_Click );
            // 
            // DefaultView
            // 
            this.DefaultView.CheckOnClick = true;
            this.DefaultView.Name = "DefaultView";
            this.DefaultView.Size = new System.Drawing.Size( 127, 22 );
            this.DefaultView.Text = "Default View";
            this.DefaultView.Click += new System.EventHandler( this.DefaultView_Click );
            // 
            // PecProbeRamOutput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.Controls.Add( this.OutDataGridView );
            this.Name = "PecProbeRamOutput";
            this.Size = new System.Drawing.Size( 800, 400 );
            ( (System.ComponentModel.ISupportInitialize)( this.OutDataGridView ) ).EndInit();
            this.TableContextMenuStrip.ResumeLayout( false );
            this.ResumeLayout( false );

        }
        #endregion        

        /// <summary>
        /// Source table; rows 0 and 1 are never shown, and column 0 decides whether a row is
        /// copied.
        /// </summary>
        private object[,] data;
        protected System.Windows.Forms.ContextMenuStrip TableContextMenuStrip;
        protected System.Windows.Forms.ToolStripMenuItem ShowMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem PrbARxStateMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem PrbAPwrStateMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem PrbBRxStateMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem PrbBPwrStateMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem DefaultView;
        private System.Windows.Forms.ToolStripMenuItem PrbALTSSMStateNameMenuItem;
        private System.Windows.Forms.ToolStripMenuItem PrbBLTSSMStateNameMenuItem;


        public PecProbeRamOutput( object offlineData )
        {
            InitializeComponent();

            this.data = ( object[,] )offlineData;

            // Indexes are positions in the Columns collection: 2-4 are probe A's LTSSM, Rx and
            // power names, 7-9 probe B's. Users may drag columns because AllowUserToOrderColumns
            // is true, but that changes only display order, so these indexes stay valid.
            this.OutDataGridView.Columns[3].Visible = true;     // RxState
            this.OutDataGridView.Columns[4].Visible = true;     // SerdesPwrState
            this.OutDataGridView.Columns[8].Visible = true;     // RxState
            this.OutDataGridView.Columns[9].Visible = true;     // SerdesPwrState
            this.OutDataGridView.Columns[2].Visible = true;     // Probe A LTSSM State Name
            this.OutDataGridView.Columns[7].Visible = true;     // Probe B LTSSM State Name
            
            this.PrbAPwrStateMenuItem.Checked = true;
            this.PrbARxStateMenuItem.Checked = true;
            this.PrbBPwrStateMenuItem.Checked = true;
            this.PrbBRxStateMenuItem.Checked = true;
            this.PrbALTSSMStateNameMenuItem.Checked = true;
            this.PrbBLTSSMStateNameMenuItem.Checked = true;

            // k is the index of the grid row being filled, counting both data rows and blank
            // separators.
            int k = 0;
            for( int i = 2; i < data.GetLength( 0 ); i++ )
            {
                if( data[i, 0] != null )
                {
					// A source row whose column 0 is "0" starts a new run, and every run after the
					// first gets a blank row before it. For rows reading "0", "1", "0" the grid
					// gets data at 0 and 1, a blank at 2 and data at 3.
					if( (k != 0) && data[i,0].Equals("0"))
					{
						this.OutDataGridView.Rows.Add( new DataGridViewRow() );        // this will create a blank line between 
						k++;
					}

                    // l is the next grid cell; it advances only for copied columns, so the grid is
                    // packed from the left.
                    int l = 0;
                    this.OutDataGridView.Rows.Add( new DataGridViewRow() ); 

                    for( int j = 0; j < data.GetLength( 1 ); j++ )
                    {
                        // Source columns 1 and 7 are dropped and the rest shift left: source 2
                        // fills grid cell 1, source 8 fills cell 6. A source with 14 columns thus
                        // fills all 12 grid cells. Each copied value must be a non-null string for
                        // the cast and Trim.
                        switch( j )
                        {
                            case 1: continue;                    // OutA2
                            case 7: continue;                    // PrbBStateName
                            default:
                                this.OutDataGridView.Rows[k].Cells[l] = new DataGridViewTextBoxCell();
                                this.OutDataGridView.Rows[k].Cells[l++].Value = ( (string)data[i, j] ).Trim();
                                break;
                        }
                    }
                    k++;
                }
            }
            this.OutDataGridView.ClearSelection();
        }

        /// <summary>
        /// CheckOnClick flips Checked before Click is raised, so each handler reads the new state
        /// and the column follows the tick mark.
        /// </summary>
        private void PrbARxStateMenuItem_Click( object sender, EventArgs e )
        {
            this.OutDataGridView.Columns[3].Visible = PrbARxStateMenuItem.Checked;
        }

        private void PrbAPwrStateMenuItem_Click( object sender, EventArgs e )
        {
            this.OutDataGridView.Columns[4].Visible = PrbAPwrStateMenuItem.Checked;
        }

        private void PrbBRxStateMenuItem_Click( object sender, EventArgs e )
        {
            this.OutDataGridView.Columns[8].Visible = PrbBRxStateMenuItem.Checked;
        }

        private void PrbBPwrStateMenuItem_Click( object sender, EventArgs e )
        {
            this.OutDataGridView.Columns[9].Visible = PrbBPwrStateMenuItem.Checked;
        }

        private void DefaultView_Click( object sender, EventArgs e )
        {
            // Forces every optional column back on, whatever the current check states.
            PrbAPwrStateMenuItem.Checked = true;
            PrbARxStateMenuItem.Checked = true;
            PrbALTSSMStateNameMenuItem.Checked = true;
            PrbBPwrStateMenuItem.Checked = true;
            PrbBRxStateMenuItem.Checked = true;
            PrbBLTSSMStateNameMenuItem.Checked = true;

            this.OutDataGridView.Columns[3].Visible = PrbARxStateMenuItem.Checked;
            this.OutDataGridView.Columns[4].Visible = PrbAPwrStateMenuItem.Checked;
            this.OutDataGridView.Columns[2].Visible = PrbALTSSMStateNameMenuItem.Checked;
            this.OutDataGridView.Columns[8].Visible = PrbBRxStateMenuItem.Checked;
            this.OutDataGridView.Columns[9].Visible = PrbBPwrStateMenuItem.Checked;
            this.OutDataGridView.Columns[7].Visible = PrbBLTSSMStateNameMenuItem.Checked;
        }

        private void PrbALTSSMStateNameMenuItem_Click(object sender, EventArgs e)
        {
            this.OutDataGridView.Columns[2].Visible = PrbALTSSMStateNameMenuItem.Checked;
        }

        private void PrbBLTSSMStateNameMenuItem_Click(object sender, EventArgs e)
        {
            this.OutDataGridView.Columns[7].Visible = PrbBLTSSMStateNameMenuItem.Checked;
        }

    }
}
