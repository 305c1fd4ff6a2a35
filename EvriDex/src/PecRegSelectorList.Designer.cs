using PdeDeviceLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvriDex
{
    public partial class PecRegSelectorList
    {
        
        private System.ComponentModel.IContainer components;

        private DataGridViewButtonColumn dataGridViewButtonColumn1;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;

        private System.Windows.Forms.Panel panel2;

        private System.Windows.Forms.DataGridView registerTable;

        private System.Windows.Forms.DataGridViewCheckBoxColumn ExpandingCheck;

        private System.Windows.Forms.DataGridViewCheckBoxColumn StationRegColumn;

        private System.Windows.Forms.DataGridViewButtonColumn addRemoveRegister;

        private System.Windows.Forms.DataGridViewTextBoxColumn memMapAddr;

        private System.Windows.Forms.DataGridViewTextBoxColumn Range;

        private System.Windows.Forms.DataGridViewTextBoxColumn regDesc;

        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;

        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn2;

        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;

        private System.Windows.Forms.Panel panel1;
        
        private System.Windows.Forms.CheckBox enableStationRegCheckBox;
        private System.Windows.Forms.Button programAHBBtton;
        
        /// <summary> 
        ///Clean up any resources being used.
        ///</summary>
        ///<param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer Code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.registerTable = new System.Windows.Forms.DataGridView();
            this.ExpandingCheck = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.StationRegColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.addRemoveRegister = new System.Windows.Forms.DataGridViewButtonColumn();
            this.memMapAddr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Range = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.regDesc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.programAHBBtton = new System.Windows.Forms.Button();
            this.enableStationRegCheckBox = new System.Windows.Forms.CheckBox();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn2 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewButtonColumn1 = new System.Windows.Forms.DataGridViewButtonColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.registerTable)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.panel2, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 7.375271F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 92.62473F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(488, 461);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.registerTable);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 33);
            this.panel2.Margin = new System.Windows.Forms.Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(488, 428);
            this.panel2.TabIndex = 1;
            // 
            // registerTable
            // 
            this.registerTable.AllowUserToAddRows = false;
            this.registerTable.AllowUserToResizeColumns = false;
            this.registerTable.AllowUserToResizeRows = false;
            this.registerTable.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.registerTable.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            this.registerTable.BackgroundColor = System.Drawing.Color.White;
            this.registerTable.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.ControlLight;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.registerTable.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.registerTable.ColumnHeadersHeight = 30;
            this.registerTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.registerTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ExpandingCheck,
            this.StationRegColumn,
            this.addRemoveRegister,
            this.memMapAddr,
            this.Range,
            this.regDesc});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.Wheat;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.registerTable.DefaultCellStyle = dataGridViewCellStyle2;
            this.registerTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.registerTable.EnableHeadersVisualStyles = false;
            this.registerTable.GridColor = System.Drawing.Color.LightGray;
            this.registerTable.Location = new System.Drawing.Point(0, 0);
            this.registerTable.Margin = new System.Windows.Forms.Padding(0);
            this.registerTable.Name = "registerTable";
            this.registerTable.ReadOnly = true;
            this.registerTable.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.GrayText;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.registerTable.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.registerTable.RowHeadersVisible = false;
            this.registerTable.RowHeadersWidth = 34;
            this.registerTable.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.registerTable.Size = new System.Drawing.Size(488, 428);
            this.registerTable.TabIndex = 5;
            // 
            // ExpandingCheck
            // 
            this.ExpandingCheck.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.ExpandingCheck.FillWeight = 86.20691F;
            this.ExpandingCheck.HeaderText = "";
            this.ExpandingCheck.MinimumWidth = 30;
            this.ExpandingCheck.Name = "ExpandingCheck";
            this.ExpandingCheck.ReadOnly = true;
            this.ExpandingCheck.Width = 30;
            // 
            // StationRegColumn
            // 
            this.StationRegColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.StationRegColumn.HeaderText = "Station Register";
            this.StationRegColumn.Name = "StationRegColumn";
            this.StationRegColumn.ReadOnly = true;
            this.StationRegColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.StationRegColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.StationRegColumn.Width = 50;
            // 
            // addRemoveRegister
            // 
            this.addRemoveRegister.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addRemoveRegister.DefaultCellStyle = dataGridViewCellStyle4;
            this.addRemoveRegister.FillWeight = 1F;
            this.addRemoveRegister.HeaderText = "";
            this.addRemoveRegister.MinimumWidth = 40;
            this.addRemoveRegister.Name = "addRemoveRegister";
            this.addRemoveRegister.ReadOnly = true;
            this.addRemoveRegister.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.addRemoveRegister.Text = "Add";
            this.addRemoveRegister.ToolTipText = "Click to add to eeprom editor";
            this.addRemoveRegister.Width = 60;
            // 
            // memMapAddr
            // 
            this.memMapAddr.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.memMapAddr.DefaultCellStyle = dataGridViewCellStyle5;
            this.memMapAddr.FillWeight = 20F;
            this.memMapAddr.HeaderText = "M-Map Address";
            this.memMapAddr.MaxInputLength = 8;
            this.memMapAddr.MinimumWidth = 120;
            this.memMapAddr.Name = "memMapAddr";
            this.memMapAddr.ReadOnly = true;
            this.memMapAddr.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.memMapAddr.ToolTipText = "Memory mapped address";
            // 
            // Range
            // 
            this.Range.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.Range.DefaultCellStyle = dataGridViewCellStyle6;
            this.Range.FillWeight = 83.10994F;
            this.Range.HeaderText = "Range";
            this.Range.MinimumWidth = 70;
            this.Range.Name = "Range";
            this.Range.ReadOnly = true;
            this.Range.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Range.Width = 70;
            // 
            // regDesc
            // 
            this.regDesc.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle7.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle7.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.regDesc.DefaultCellStyle = dataGridViewCellStyle7;
            this.regDesc.FillWeight = 80F;
            this.regDesc.HeaderText = "Description";
            this.regDesc.MaxInputLength = 1024;
            this.regDesc.Name = "regDesc";
            this.regDesc.ReadOnly = true;
            this.regDesc.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.regDesc.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.programAHBBtton);
            this.panel1.Controls.Add(this.enableStationRegCheckBox);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(488, 33);
            this.panel1.TabIndex = 2;
            // 
            // programAHBBtton
            // 
            this.programAHBBtton.BackColor = System.Drawing.Color.Azure;
            this.programAHBBtton.FlatAppearance.BorderColor = System.Drawing.Color.LightSteelBlue;
            this.programAHBBtton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.programAHBBtton.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.programAHBBtton.Location = new System.Drawing.Point(297, 1);
            this.programAHBBtton.Margin = new System.Windows.Forms.Padding(0);
            this.programAHBBtton.Name = "programAHBBtton";
            this.programAHBBtton.Size = new System.Drawing.Size(167, 23);
            this.programAHBBtton.TabIndex = 2;
            this.programAHBBtton.Text = "Program AHB Registers";
            this.programAHBBtton.UseVisualStyleBackColor = false;
            this.programAHBBtton.Click += new System.EventHandler(this.programAHBBtton_Click);
            // 
            // enableStationRegCheckBox
            // 
            this.enableStationRegCheckBox.AutoSize = true;
            this.enableStationRegCheckBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.enableStationRegCheckBox.Location = new System.Drawing.Point(3, 5);
            this.enableStationRegCheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.enableStationRegCheckBox.Name = "enableStationRegCheckBox";
            this.enableStationRegCheckBox.Size = new System.Drawing.Size(285, 18);
            this.enableStationRegCheckBox.TabIndex = 1;
            this.enableStationRegCheckBox.Text = "Add registers in  virtual switch mode";
            this.enableStationRegCheckBox.UseVisualStyleBackColor = true;
            this.enableStationRegCheckBox.CheckedChanged += new System.EventHandler(this.enableStationRegCheckBox_CheckedChanged);
            // 
            // dataGridViewCheckBoxColumn1
            // 
            this.dataGridViewCheckBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.dataGridViewCheckBoxColumn1.FillWeight = 86.20691F;
            this.dataGridViewCheckBoxColumn1.HeaderText = "";
            this.dataGridViewCheckBoxColumn1.MinimumWidth = 30;
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            this.dataGridViewCheckBoxColumn1.Width = 30;
            // 
            // dataGridViewCheckBoxColumn2
            // 
            this.dataGridViewCheckBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.dataGridViewCheckBoxColumn2.HeaderText = "Station Register";
            this.dataGridViewCheckBoxColumn2.Name = "dataGridViewCheckBoxColumn2";
            this.dataGridViewCheckBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewCheckBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.dataGridViewCheckBoxColumn2.Width = 50;
            // 
            // dataGridViewButtonColumn1
            // 
            this.dataGridViewButtonColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle8.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataGridViewButtonColumn1.DefaultCellStyle = dataGridViewCellStyle8;
            this.dataGridViewButtonColumn1.FillWeight = 1F;
            this.dataGridViewButtonColumn1.HeaderText = "Add/Remove";
            this.dataGridViewButtonColumn1.MinimumWidth = 80;
            this.dataGridViewButtonColumn1.Name = "dataGridViewButtonColumn1";
            this.dataGridViewButtonColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewButtonColumn1.Text = "Add";
            this.dataGridViewButtonColumn1.ToolTipText = "Click to add to eeprom editor";
            this.dataGridViewButtonColumn1.Width = 80;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle9.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle9.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle9;
            this.dataGridViewTextBoxColumn1.FillWeight = 20F;
            this.dataGridViewTextBoxColumn1.HeaderText = "M-Map Address";
            this.dataGridViewTextBoxColumn1.MaxInputLength = 8;
            this.dataGridViewTextBoxColumn1.MinimumWidth = 120;
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn1.ToolTipText = "Memory mapped address";
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewTextBoxColumn2.DefaultCellStyle = dataGridViewCellStyle10;
            this.dataGridViewTextBoxColumn2.FillWeight = 83.10994F;
            this.dataGridViewTextBoxColumn2.HeaderText = "Range";
            this.dataGridViewTextBoxColumn2.MinimumWidth = 70;
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn2.Width = 70;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle11.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle11.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataGridViewTextBoxColumn3.DefaultCellStyle = dataGridViewCellStyle11;
            this.dataGridViewTextBoxColumn3.FillWeight = 80F;
            this.dataGridViewTextBoxColumn3.HeaderText = "Description";
            this.dataGridViewTextBoxColumn3.MaxInputLength = 1024;
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // PecRegSelectorList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "PecRegSelectorList";
            this.Size = new System.Drawing.Size(488, 461);
            this.tableLayoutPanel.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.registerTable)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
