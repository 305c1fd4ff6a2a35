using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvriDex
{
    public partial class PecDeviceEditorForm : PecUserFormControl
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
        private PecRegisterDetailsTable registerDetailsTable;
        private DataGridView GridTable;
        private bool disablePmRegisters = false;
        private bool disableShadowRegisters = false;
        private PecDeviceEditorRow previousSearchRow;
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
            this.registerDetailsTable = new PecRegisterDetailsTable();
            this.SuspendLayout();
            // 
            // registerDetailsTable
            // 
            this.registerDetailsTable.DefaultColumnsMask = HidableColumnTypeMask.Invalid;
            this.registerDetailsTable.Dock = DockStyle.Fill;
            this.registerDetailsTable.Location = new Point(0, 0);
            this.registerDetailsTable.Margin = new Padding(3, 0, 0, 3);
            this.registerDetailsTable.Name = "registerDetailsTable";
            this.registerDetailsTable.ParentUserForm = null;
            this.registerDetailsTable.Size = new System.Drawing.Size(835, 721);
            this.registerDetailsTable.TabIndex = 2;
            // 
            // PecDeviceEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.LightSlateGray;
            this.Controls.Add(this.registerDetailsTable);
            this.Margin = new Padding(2);
            this.Name = "PecDeviceEditorForm";
            this.Size = new System.Drawing.Size(835, 721);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
