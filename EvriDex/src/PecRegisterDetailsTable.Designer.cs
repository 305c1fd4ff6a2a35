namespace EvriDex
{
    partial class PecRegisterDetailsTable
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            this.GridTable = new System.Windows.Forms.DataGridView();
            this.TableColumnMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.showToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mMapAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.eepromAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.portToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.portAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.descriptionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.showAllColumnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ExpandingCheck = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.AbsoluteAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EepromAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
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
            this.EepromAddress,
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
            this.eepromAddressToolStripMenuItem,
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
            this.mMapAddressToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.mMapAddressToolStripMenuItem.Text = "M-Map Address";
            this.mMapAddressToolStripMenuItem.Click += new System.EventHandler(this.mMapAddressToolStripMenuItem_Click);
            // 
            // eepromAddressToolStripMenuItem
            // 
            this.eepromAddressToolStripMenuItem.CheckOnClick = true;
            this.eepromAddressToolStripMenuItem.Name = "eepromAddressToolStripMenuItem";
            this.eepromAddressToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.eepromAddressToolStripMenuItem.Text = "Eeprom Address";
            this.eepromAddressToolStripMenuItem.Click += new System.EventHandler(this.eepromAddressToolStripMenuItem_Click);
            // 
            // portToolStripMenuItem
            // 
            this.portToolStripMenuItem.CheckOnClick = true;
            this.portToolStripMenuItem.Name = "portToolStripMenuItem";
            this.portToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.portToolStripMenuItem.Text = "Port";
            this.portToolStripMenuItem.Click += new System.EventHandler(this.portToolStripMenuItem_Click);
            // 
            // portAddressToolStripMenuItem
            // 
            this.portAddressToolStripMenuItem.CheckOnClick = true;
            this.portAddressToolStripMenuItem.Name = "portAddressToolStripMenuItem";
            this.portAddressToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.portAddressToolStripMenuItem.Text = "Port Address";
            this.portAddressToolStripMenuItem.Click += new System.EventHandler(this.portAddressToolStripMenuItem_Click);
            // 
            // descriptionToolStripMenuItem
            // 
            this.descriptionToolStripMenuItem.CheckOnClick = true;
            this.descriptionToolStripMenuItem.Name = "descriptionToolStripMenuItem";
            this.descriptionToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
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
            // EepromAddress
            // 
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.Azure;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.EepromAddress.DefaultCellStyle = dataGridViewCellStyle4;
            this.EepromAddress.FillWeight = 10F;
            this.EepromAddress.HeaderText = "Eeprom Address";
            this.EepromAddress.MaxInputLength = 8;
            this.EepromAddress.Name = "EepromAddress";
            this.EepromAddress.ReadOnly = true;
            this.EepromAddress.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            this.EepromAddress.ToolTipText = "CSR to Eeprom Address";
            this.EepromAddress.Width = 105;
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
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PortAddress.DefaultCellStyle = dataGridViewCellStyle5;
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
            dataGridViewCellStyle6.BackColor = System.Drawing.Color.Azure;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Range.DefaultCellStyle = dataGridViewCellStyle6;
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
            dataGridViewCellStyle7.BackColor = System.Drawing.Color.Azure;
            dataGridViewCellStyle7.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Value.DefaultCellStyle = dataGridViewCellStyle7;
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
            dataGridViewCellStyle8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Description.DefaultCellStyle = dataGridViewCellStyle8;
            this.Description.HeaderText = "Description";
            this.Description.Name = "Description";
            this.Description.ReadOnly = true;
            this.Description.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // PecRegisterDetailsTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.GridTable);
            this.Name = "PecRegisterDetailsTable";
            this.Size = new System.Drawing.Size(862, 485);
            ((System.ComponentModel.ISupportInitialize)(this.GridTable)).EndInit();
            this.TableColumnMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        protected System.Windows.Forms.DataGridView GridTable;
        private System.Windows.Forms.ContextMenuStrip TableColumnMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem showToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mMapAddressToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem eepromAddressToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem portToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem portAddressToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem descriptionToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem showAllColumnsToolStripMenuItem;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ExpandingCheck;
        private System.Windows.Forms.DataGridViewTextBoxColumn AbsoluteAddress;
        private System.Windows.Forms.DataGridViewTextBoxColumn EepromAddress;
        private System.Windows.Forms.DataGridViewTextBoxColumn Port;
        private System.Windows.Forms.DataGridViewTextBoxColumn PortAddress;
        private System.Windows.Forms.DataGridViewTextBoxColumn Range;
        private System.Windows.Forms.DataGridViewTextBoxColumn Value;
        private System.Windows.Forms.DataGridViewButtonColumn WriteButton;
        private System.Windows.Forms.DataGridViewButtonColumn ReadButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn Description;
    }
}
