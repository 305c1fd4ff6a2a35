using System.ComponentModel;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriDex
{
    public partial class PecVarAddrMmapEditorForm : PecUserFormControl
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


        #region Windows Form Designer generated code
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn2;
        private PecVarAddrRegTable varAddrRegisterTable;
        private DataGridView GridTable;
        private bool disablePmRegisters = false;
        private bool disableShadowRegisters = false;
        private PecVarAddrMmapEditorRow previousSearchRow;
        private bool isDocEnabled = false;
        private PdeDeviceLib.PdeDeviceFamily deviceFamily = PdeDeviceLib.PdeDeviceFamily.InvalidDeviceFamily;
        private String[] offlineTableColumns = new String[0];
        private PdeDeviceLib.PdeDeviceKey deviceKey;

        private bool showIllegalMessage = true;  
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridViewCheckBoxColumn1 = new DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn2 = new DataGridViewCheckBoxColumn();
            this.varAddrRegisterTable = new PecVarAddrRegTable();
            this.SuspendLayout();
            // 
            // dataGridViewCheckBoxColumn1
            // 
            this.dataGridViewCheckBoxColumn1.FalseValue = "false";
            this.dataGridViewCheckBoxColumn1.FlatStyle = FlatStyle.Flat;
            this.dataGridViewCheckBoxColumn1.HeaderText = "";
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            this.dataGridViewCheckBoxColumn1.Resizable = DataGridViewTriState.True;
            this.dataGridViewCheckBoxColumn1.TrueValue = "true";
            this.dataGridViewCheckBoxColumn1.Width = 40;
            // 
            // dataGridViewCheckBoxColumn2
            // 
            this.dataGridViewCheckBoxColumn2.FlatStyle = FlatStyle.Flat;
            this.dataGridViewCheckBoxColumn2.HeaderText = "Dirty";
            this.dataGridViewCheckBoxColumn2.Name = "dataGridViewCheckBoxColumn2";
            this.dataGridViewCheckBoxColumn2.Resizable = DataGridViewTriState.True;
            this.dataGridViewCheckBoxColumn2.ToolTipText = "Value modified and not committed to register";
            this.dataGridViewCheckBoxColumn2.Width = 60;
            // 
            // varAddrRegisterTable
            // 
            varAddrRegisterTable.DefaultColumnsMask = PecVarAddrRegisterHideMask.Invalid;
            varAddrRegisterTable.Dock = DockStyle.Fill;
            varAddrRegisterTable.Location = new Point(0, 0);
            varAddrRegisterTable.Margin = new Padding(3, 0, 0, 3);
            varAddrRegisterTable.Name = "varAddrRegisterTable";
            varAddrRegisterTable.ParentUserForm = null;
            varAddrRegisterTable.Size = new System.Drawing.Size(835, 721);
            varAddrRegisterTable.TabIndex = 2;
            // 
            // PecVarAddrMmapEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.LightSlateGray;
            this.Controls.Add(this.varAddrRegisterTable);
            this.Margin = new Padding(2);
            this.Name = "PecVarAddrMmapEditorForm";
            this.Size = new System.Drawing.Size(835, 721);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
