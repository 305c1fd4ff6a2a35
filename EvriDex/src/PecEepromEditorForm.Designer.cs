namespace EvriDex
{
    partial class PecEepromEditorForm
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridViewImageColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
            this.GridTable = new System.Windows.Forms.DataGridView();
            this.ExpandingCheck = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.RemoveButton = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.SerialNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MoveUp = new EvriDex.DataGridViewImageButtonUpColumn();
            this.MoveDown = new EvriDex.DataGridViewImageButtonDownColumn();
            this.AbsoluteAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Port = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Range = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ReadButton = new System.Windows.Forms.DataGridViewButtonColumn();
            this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.GridTable)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewImageColumn1
            // 
            this.dataGridViewImageColumn1.HeaderText = "Move To Top";
            this.dataGridViewImageColumn1.Name = "dataGridViewImageColumn1";
            this.dataGridViewImageColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewImageColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.dataGridViewImageColumn1.Width = 50;
            // 
            // GridTable
            // 
            this.GridTable.AllowUserToAddRows = false;
            this.GridTable.AllowUserToDeleteRows = false;
            this.GridTable.AllowUserToResizeColumns = false;
            this.GridTable.BackgroundColor = System.Drawing.Color.White;
            this.GridTable.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.GridTable.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.ControlLight;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.GridTable.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.GridTable.ColumnHeadersHeight = 28;
            this.GridTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.GridTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ExpandingCheck,
            this.RemoveButton,
            this.SerialNumber,
            this.MoveUp,
            this.MoveDown,
            this.AbsoluteAddress,
            this.Port,
            this.Range,
            this.Value,
            this.ReadButton,
            this.Description});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.Wheat;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.GridTable.DefaultCellStyle = dataGridViewCellStyle2;
            this.GridTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GridTable.EnableHeadersVisualStyles = false;
            this.GridTable.GridColor = System.Drawing.Color.LightGray;
            this.GridTable.Location = new System.Drawing.Point(0, 0);
            this.GridTable.Margin = new System.Windows.Forms.Padding(0);
            this.GridTable.Name = "GridTable";
            this.GridTable.RowHeadersVisible = false;
            this.GridTable.Size = new System.Drawing.Size(668, 545);
            this.GridTable.TabIndex = 0;
            // 
            // ExpandingCheck
            // 
            this.ExpandingCheck.HeaderText = "";
            this.ExpandingCheck.MinimumWidth = 30;
            this.ExpandingCheck.Name = "ExpandingCheck";
            this.ExpandingCheck.ReadOnly = true;
            this.ExpandingCheck.Width = 30;
            // 
            // RemoveButton
            // 
            this.RemoveButton.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Comic Sans MS", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            dataGridViewCellStyle3.NullValue = false;
            this.RemoveButton.DefaultCellStyle = dataGridViewCellStyle3;
            this.RemoveButton.HeaderText = "";
            this.RemoveButton.MinimumWidth = 30;
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.ReadOnly = true;
            this.RemoveButton.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.RemoveButton.ToolTipText = "Remove from list";
            this.RemoveButton.Width = 70;
            // 
            // SerialNumber
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.Ivory;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SerialNumber.DefaultCellStyle = dataGridViewCellStyle4;
            this.SerialNumber.HeaderText = "Edit Row#";
            this.SerialNumber.MinimumWidth = 40;
            this.SerialNumber.Name = "SerialNumber";
            this.SerialNumber.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.SerialNumber.ToolTipText = "Edit to change order of registers";
            this.SerialNumber.Width = 70;
            // 
            // MoveUp
            // 
            this.MoveUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.MoveUp.HeaderText = "";
            this.MoveUp.MinimumWidth = 22;
            this.MoveUp.Name = "MoveUp";
            this.MoveUp.ReadOnly = true;
            this.MoveUp.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.MoveUp.ToolTipText = "Click to move up";
            this.MoveUp.Width = 22;
            // 
            // MoveDown
            // 
            this.MoveDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.MoveDown.HeaderText = "";
            this.MoveDown.Name = "MoveDown";
            this.MoveDown.ReadOnly = true;
            this.MoveDown.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.MoveDown.Width = 22;
            // 
            // AbsoluteAddress
            // 
            this.AbsoluteAddress.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle5.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AbsoluteAddress.DefaultCellStyle = dataGridViewCellStyle5;
            this.AbsoluteAddress.FillWeight = 10F;
            this.AbsoluteAddress.HeaderText = "M-Map Address";
            this.AbsoluteAddress.MinimumWidth = 100;
            this.AbsoluteAddress.Name = "AbsoluteAddress";
            this.AbsoluteAddress.ReadOnly = true;
            this.AbsoluteAddress.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // Port
            // 
            this.Port.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Port.DefaultCellStyle = dataGridViewCellStyle6;
            this.Port.FillWeight = 50F;
            this.Port.HeaderText = "Port";
            this.Port.MinimumWidth = 80;
            this.Port.Name = "Port";
            this.Port.ReadOnly = true;
            this.Port.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            this.Port.Width = 80;
            // 
            // Range
            // 
            this.Range.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle7.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle7.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Range.DefaultCellStyle = dataGridViewCellStyle7;
            this.Range.FillWeight = 50F;
            this.Range.HeaderText = "Range";
            this.Range.MinimumWidth = 50;
            this.Range.Name = "Range";
            this.Range.ReadOnly = true;
            this.Range.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Range.Width = 50;
            // 
            // Value
            // 
            dataGridViewCellStyle8.BackColor = System.Drawing.Color.Ivory;
            dataGridViewCellStyle8.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Value.DefaultCellStyle = dataGridViewCellStyle8;
            this.Value.FillWeight = 50F;
            this.Value.HeaderText = "Value";
            this.Value.MinimumWidth = 90;
            this.Value.Name = "Value";
            this.Value.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Value.Width = 90;
            // 
            // ReadButton
            // 
            this.ReadButton.HeaderText = "";
            this.ReadButton.MinimumWidth = 30;
            this.ReadButton.Name = "ReadButton";
            this.ReadButton.ReadOnly = true;
            this.ReadButton.Width = 40;
            // 
            // Description
            // 
            this.Description.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Description.FillWeight = 90F;
            this.Description.HeaderText = "Description";
            this.Description.MinimumWidth = 100;
            this.Description.Name = "Description";
            this.Description.ReadOnly = true;
            // 
            // PecEepromEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.GridTable);
            this.Name = "PecEepromEditorForm";
            this.Size = new System.Drawing.Size(668, 545);
            ((System.ComponentModel.ISupportInitialize)(this.GridTable)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn1;
        private System.Windows.Forms.DataGridView GridTable;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ExpandingCheck;
        private System.Windows.Forms.DataGridViewCheckBoxColumn RemoveButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn SerialNumber;
        private DataGridViewImageButtonUpColumn MoveUp;
        private DataGridViewImageButtonDownColumn MoveDown;
        private System.Windows.Forms.DataGridViewTextBoxColumn AbsoluteAddress;
        private System.Windows.Forms.DataGridViewTextBoxColumn Port;
        private System.Windows.Forms.DataGridViewTextBoxColumn Range;
        private System.Windows.Forms.DataGridViewTextBoxColumn Value;
        private System.Windows.Forms.DataGridViewButtonColumn ReadButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn Description;
    }
}
