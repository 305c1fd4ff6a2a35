namespace EvriDex
{
    partial class PecVarAddrEepromEditor
    {
        private enum ConfigPanelRows
        {
            EepromHeader = 0,
            RegisterList,
            Invalid
        };

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
          this.splitContainer1 = new System.Windows.Forms.SplitContainer();
          this.tableLayoutPanelTop = new System.Windows.Forms.TableLayoutPanel();
          this.eepromHeaderControl = new EvriDex.PecEepromHeader();
          this.topPanel = new System.Windows.Forms.Panel();
          this.deviceRegList = new EvriDex.PecRegSelectorList();
          this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
          this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
          this.panel1 = new System.Windows.Forms.Panel();
          this.changebutton = new System.Windows.Forms.Button();
          this.panel2 = new System.Windows.Forms.Panel();
          this.crcTextBox = new System.Windows.Forms.TextBox();
          this.crcButton = new System.Windows.Forms.Button();
          this.writeEepromButton = new System.Windows.Forms.Button();
          this.EepromEditorTable = new EvriDex.PecEepromEditorForm();
          this.splitContainer1.Panel1.SuspendLayout();
          this.splitContainer1.Panel2.SuspendLayout();
          this.splitContainer1.SuspendLayout();
          this.tableLayoutPanelTop.SuspendLayout();
          this.topPanel.SuspendLayout();
          this.tableLayoutPanel1.SuspendLayout();
          this.tableLayoutPanel2.SuspendLayout();
          this.panel1.SuspendLayout();
          this.panel2.SuspendLayout();
          this.SuspendLayout();
          // 
          // splitContainer1
          // 
          this.splitContainer1.BackColor = System.Drawing.Color.White;
          this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
          this.splitContainer1.Location = new System.Drawing.Point(0, 0);
          this.splitContainer1.Margin = new System.Windows.Forms.Padding(0);
          this.splitContainer1.Name = "splitContainer1";
          this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
          // 
          // splitContainer1.Panel1
          // 
          this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanelTop);
          // 
          // splitContainer1.Panel2
          // 
          this.splitContainer1.Panel2.BackColor = System.Drawing.Color.White;
          this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
          this.splitContainer1.Size = new System.Drawing.Size(822, 781);
          this.splitContainer1.SplitterDistance = 391;
          this.splitContainer1.SplitterWidth = 1;
          this.splitContainer1.TabIndex = 0;
          // 
          // tableLayoutPanelTop
          // 
          this.tableLayoutPanelTop.ColumnCount = 1;
          this.tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
          this.tableLayoutPanelTop.Controls.Add(this.eepromHeaderControl, 0, 0);
          this.tableLayoutPanelTop.Controls.Add(this.topPanel, 0, 1);
          this.tableLayoutPanelTop.Dock = System.Windows.Forms.DockStyle.Fill;
          this.tableLayoutPanelTop.Location = new System.Drawing.Point(0, 0);
          this.tableLayoutPanelTop.Margin = new System.Windows.Forms.Padding(0);
          this.tableLayoutPanelTop.Name = "tableLayoutPanelTop";
          this.tableLayoutPanelTop.RowCount = 2;
          this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
          this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
          this.tableLayoutPanelTop.Size = new System.Drawing.Size(822, 391);
          this.tableLayoutPanelTop.TabIndex = 0;
          // 
          // eepromHeaderControl
          // 
          this.eepromHeaderControl.Dock = System.Windows.Forms.DockStyle.Fill;
          this.eepromHeaderControl.EepromFormat = ((byte)(0));
          this.eepromHeaderControl.FormatByteEnabled = false;
          this.eepromHeaderControl.HeaderData = new byte[] {
        ((byte)(90))};
          this.eepromHeaderControl.Location = new System.Drawing.Point(0, 0);
          this.eepromHeaderControl.Margin = new System.Windows.Forms.Padding(0);
          this.eepromHeaderControl.Name = "eepromHeaderControl";
          this.eepromHeaderControl.ParentUserForm = null;
          this.eepromHeaderControl.Size = new System.Drawing.Size(822, 28);
          this.eepromHeaderControl.TabIndex = 13;
          // 
          // topPanel
          // 
          this.topPanel.Controls.Add(this.deviceRegList);
          this.topPanel.Dock = System.Windows.Forms.DockStyle.Fill;
          this.topPanel.Location = new System.Drawing.Point(3, 31);
          this.topPanel.Name = "topPanel";
          this.topPanel.Size = new System.Drawing.Size(816, 357);
          this.topPanel.TabIndex = 14;
          // 
          // deviceRegList
          // 
          this.deviceRegList.AccessType = PdeDeviceLib.PdeDeviceAccessType.EEPROM;
          this.deviceRegList.BackColor = System.Drawing.Color.DarkGray;
          this.deviceRegList.Dock = System.Windows.Forms.DockStyle.Fill;
          this.deviceRegList.DocRetriever = null;
          this.deviceRegList.EditorForm = null;
          this.deviceRegList.FileName = "";
          this.deviceRegList.FindOptionSelected = (int)EvriDex.PecFormManager.SearchType.Description;
          this.deviceRegList.FormKey = null;
          this.deviceRegList.Location = new System.Drawing.Point(0, 0);
          this.deviceRegList.Margin = new System.Windows.Forms.Padding(0);
          this.deviceRegList.Name = "deviceRegList";
          this.deviceRegList.ParentUserForm = null;
          this.deviceRegList.PortMask = -1;
          this.deviceRegList.RegWalker = null;
          this.deviceRegList.Size = new System.Drawing.Size(816, 357);
          this.deviceRegList.TabIndex = 14;
          this.deviceRegList.TopFrom = true;
          // 
          // tableLayoutPanel1
          // 
          this.tableLayoutPanel1.ColumnCount = 1;
          this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
          this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
          this.tableLayoutPanel1.Controls.Add(this.EepromEditorTable, 0, 0);
          this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
          this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
          this.tableLayoutPanel1.Name = "tableLayoutPanel1";
          this.tableLayoutPanel1.RowCount = 2;
          this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 92.90954F));
          this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 7.090465F));
          this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
          this.tableLayoutPanel1.Size = new System.Drawing.Size(822, 389);
          this.tableLayoutPanel1.TabIndex = 0;
          // 
          // tableLayoutPanel2
          // 
          this.tableLayoutPanel2.ColumnCount = 2;
          this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 45.25547F));
          this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 54.74453F));
          this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 0);
          this.tableLayoutPanel2.Controls.Add(this.panel2, 1, 0);
          this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
          this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 361);
          this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
          this.tableLayoutPanel2.Name = "tableLayoutPanel2";
          this.tableLayoutPanel2.RowCount = 1;
          this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
          this.tableLayoutPanel2.Size = new System.Drawing.Size(822, 28);
          this.tableLayoutPanel2.TabIndex = 4;
          // 
          // panel1
          // 
          this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
          this.panel1.Controls.Add(this.changebutton);
          this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
          this.panel1.Location = new System.Drawing.Point(0, 0);
          this.panel1.Margin = new System.Windows.Forms.Padding(0);
          this.panel1.Name = "panel1";
          this.panel1.Size = new System.Drawing.Size(371, 28);
          this.panel1.TabIndex = 1;
          // 
          // changebutton
          // 
          this.changebutton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                      | System.Windows.Forms.AnchorStyles.Right)));
          this.changebutton.BackColor = System.Drawing.Color.AliceBlue;
          this.changebutton.FlatAppearance.BorderColor = System.Drawing.Color.LightSalmon;
          this.changebutton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gainsboro;
          this.changebutton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.changebutton.ForeColor = System.Drawing.Color.Black;
          this.changebutton.Location = new System.Drawing.Point(186, 1);
          this.changebutton.Name = "changebutton";
          this.changebutton.Size = new System.Drawing.Size(180, 26);
          this.changebutton.TabIndex = 0;
          this.changebutton.Text = "Change row order";
          this.changebutton.UseVisualStyleBackColor = false;
          this.changebutton.Click += new System.EventHandler(this.changebutton_Click);
          // 
          // panel2
          // 
          this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
          this.panel2.Controls.Add(this.crcTextBox);
          this.panel2.Controls.Add(this.crcButton);
          this.panel2.Controls.Add(this.writeEepromButton);
          this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
          this.panel2.Location = new System.Drawing.Point(371, 0);
          this.panel2.Margin = new System.Windows.Forms.Padding(0);
          this.panel2.Name = "panel2";
          this.panel2.Size = new System.Drawing.Size(451, 28);
          this.panel2.TabIndex = 2;
          // 
          // crcTextBox
          // 
          this.crcTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
          this.crcTextBox.Location = new System.Drawing.Point(333, 4);
          this.crcTextBox.Name = "crcTextBox";
          this.crcTextBox.Size = new System.Drawing.Size(100, 20);
          this.crcTextBox.TabIndex = 5;
          // 
          // crcButton
          // 
          this.crcButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
          this.crcButton.BackColor = System.Drawing.Color.AliceBlue;
          this.crcButton.FlatAppearance.BorderColor = System.Drawing.Color.LightSalmon;
          this.crcButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gainsboro;
          this.crcButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.crcButton.ForeColor = System.Drawing.Color.Black;
          this.crcButton.Location = new System.Drawing.Point(233, 1);
          this.crcButton.Margin = new System.Windows.Forms.Padding(0);
          this.crcButton.Name = "crcButton";
          this.crcButton.Size = new System.Drawing.Size(91, 26);
          this.crcButton.TabIndex = 4;
          this.crcButton.Text = "Update CRC";
          this.crcButton.UseVisualStyleBackColor = false;
          this.crcButton.Click += new System.EventHandler(this.crcButton_Click);
          // 
          // writeEepromButton
          // 
          this.writeEepromButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                      | System.Windows.Forms.AnchorStyles.Left)));
          this.writeEepromButton.BackColor = System.Drawing.Color.AliceBlue;
          this.writeEepromButton.FlatAppearance.BorderColor = System.Drawing.Color.LightSalmon;
          this.writeEepromButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gainsboro;
          this.writeEepromButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.writeEepromButton.ForeColor = System.Drawing.Color.Black;
          this.writeEepromButton.Location = new System.Drawing.Point(2, 1);
          this.writeEepromButton.Margin = new System.Windows.Forms.Padding(0);
          this.writeEepromButton.Name = "writeEepromButton";
          this.writeEepromButton.Size = new System.Drawing.Size(180, 26);
          this.writeEepromButton.TabIndex = 3;
          this.writeEepromButton.Text = "Write to EEPROM";
          this.writeEepromButton.UseVisualStyleBackColor = false;
          this.writeEepromButton.Click += new System.EventHandler(this.writeEepromButton_Click);
          // 
          // EepromEditorTable
          // 
          this.EepromEditorTable.AccessType = PdeDeviceLib.PdeDeviceAccessType.EEPROM;
          this.EepromEditorTable.BackColor = System.Drawing.Color.White;
          this.EepromEditorTable.Dock = System.Windows.Forms.DockStyle.Fill;
          this.EepromEditorTable.DocRetriever = null;
          this.EepromEditorTable.FileName = "";
          this.EepromEditorTable.FindOptionSelected = (int)EvriDex.PecFormManager.SearchType.Description;
          this.EepromEditorTable.FormKey = null;
          this.EepromEditorTable.Location = new System.Drawing.Point(0, 0);
          this.EepromEditorTable.Margin = new System.Windows.Forms.Padding(0);
          this.EepromEditorTable.Name = "EepromEditorTable";
          this.EepromEditorTable.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
          this.EepromEditorTable.ParentUserForm = null;
          this.EepromEditorTable.PortMask = -1;
          this.EepromEditorTable.RegWalker = null;
          this.EepromEditorTable.Size = new System.Drawing.Size(822, 361);
          this.EepromEditorTable.TabIndex = 2;
          this.EepromEditorTable.TopFrom = true;
          // 
          // PecVarAddrEepromEditor
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.Controls.Add(this.splitContainer1);
          this.Name = "PecVarAddrEepromEditor";
          this.Size = new System.Drawing.Size(822, 781);
          this.splitContainer1.Panel1.ResumeLayout(false);
          this.splitContainer1.Panel2.ResumeLayout(false);
          this.splitContainer1.ResumeLayout(false);
          this.tableLayoutPanelTop.ResumeLayout(false);
          this.topPanel.ResumeLayout(false);
          this.tableLayoutPanel1.ResumeLayout(false);
          this.tableLayoutPanel2.ResumeLayout(false);
          this.panel1.ResumeLayout(false);
          this.panel2.ResumeLayout(false);
          this.panel2.PerformLayout();
          this.ResumeLayout(false);

        }

        private PecEepromEditorForm EepromEditorTable;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelTop;
        private PecEepromHeader eepromHeaderControl;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel topPanel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button writeEepromButton;
        private System.Windows.Forms.Button crcButton;
        private System.Windows.Forms.Button changebutton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private PecRegSelectorList deviceRegList;
        private System.Windows.Forms.TextBox crcTextBox;
        private System.Windows.Forms.RowStyle headerRowStyle;  // variable to store the header rowstyle.

    } // end of class PecVarAddrEepromEditor
}
