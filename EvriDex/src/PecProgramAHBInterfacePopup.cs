/*
 * Collects AHB register offset and value pairs typed into a two-column grid and passes them to the
 * PecRegSelectorList given to the constructor. The constructor keeps that list and builds the
 * controls. When a device key is known, it adds the device ID and revision to the title. It then
 * wires the two buttons. Add parses the whole grid through PecAHBProgramInterface.OffsetDataList
 * before anything is saved, so an entry that fails to parse saves none of the rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PdeDeviceLib;
using PdeUtilities;

namespace EvriDex
{
    /// <summary>
    /// Window of the EEPROM editor's register list ("Program AHB Registers") in which the user
    /// enters AHB register offsets and values (hex); Add hands them to the register list,
    /// which adds them to the EEPROM list as AHB access control register writes.
    /// </summary>
    public class PecProgramAHBInterfacePopup : Form
    {
        private IContainer components = null;
        private Label promptLabel;
        private DataGridView offsetTable;
        private DataGridViewTextBoxColumn offsetColumn;
        private DataGridViewTextBoxColumn valueColumn;
        private Button addButton;
        private Button cancelButton;

        private PecRegSelectorList regSelectorList;

        public PecProgramAHBInterfacePopup(PecRegSelectorList regSelectorList, PdeDeviceProxy device)
        {
            this.regSelectorList = regSelectorList;
            InitializeComponent();
            if (device != null && device.Key != null)
            {
                // ToString("X") adds no padding: device ID 0x1A with revision 0x3 gives "Program
                // AHB Registers - 1A-3".
                Text = "Program AHB Registers - " + device.Key.PciDeviceId.ToString("X") + "-" + device.Key.PciRevision.ToString("X");
            }
            addButton.Click += new EventHandler(addButton_Click);
            cancelButton.Click += new EventHandler(cancelButton_Click);
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            List<PdeNameValuePair> list;
            try
            {
                list = PecAHBProgramInterface.OffsetDataList(offsetTable);
            }
            catch (FormatException ex)
            {
                // A bad entry only warns and returns, so the window stays open with the user's
                // rows for correction.
                MessageBox.Show(this, ex.Message, "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // An empty grid saves nothing, yet the window still closes like Cancel.
            if (list.Count > 0)
            {
                regSelectorList.SaveAhBRegisters(list);
            }
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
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
            this.promptLabel = new System.Windows.Forms.Label();
            this.offsetTable = new System.Windows.Forms.DataGridView();
            this.offsetColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.addButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.offsetTable)).BeginInit();
            this.SuspendLayout();
            // 
            // promptLabel
            // 
            this.promptLabel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.promptLabel.Location = new System.Drawing.Point(10, 8);
            this.promptLabel.Name = "promptLabel";
            this.promptLabel.Size = new System.Drawing.Size(330, 20);
            this.promptLabel.Text = "AHB register offsets and values (hex):";
            this.promptLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // offsetColumn
            // 
            this.offsetColumn.HeaderText = "Offset";
            this.offsetColumn.MaxInputLength = 8;
            this.offsetColumn.Name = "offsetColumn";
            this.offsetColumn.Width = 140;
            // 
            // valueColumn
            // 
            this.valueColumn.HeaderText = "Value";
            this.valueColumn.MaxInputLength = 8;
            this.valueColumn.Name = "valueColumn";
            this.valueColumn.Width = 140;
            // 
            // offsetTable
            // 
            this.offsetTable.BackgroundColor = System.Drawing.Color.White;
            this.offsetTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.offsetColumn,
            this.valueColumn});
            this.offsetTable.DefaultCellStyle.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.offsetTable.Location = new System.Drawing.Point(10, 32);
            this.offsetTable.Name = "offsetTable";
            this.offsetTable.RowHeadersWidth = 30;
            this.offsetTable.Size = new System.Drawing.Size(330, 180);
            this.offsetTable.TabIndex = 0;
            // 
            // addButton
            // 
            this.addButton.Location = new System.Drawing.Point(184, 222);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(75, 24);
            this.addButton.TabIndex = 1;
            this.addButton.Text = "Add";
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(265, 222);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 24);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            // 
            // PecProgramAHBInterfacePopup
            // 
            this.ClientSize = new System.Drawing.Size(350, 256);
            this.Controls.Add(this.promptLabel);
            this.Controls.Add(this.offsetTable);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PecProgramAHBInterfacePopup";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Program AHB Registers";
            ((System.ComponentModel.ISupportInitialize)(this.offsetTable)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
