/*
 * Collects hex offset/value pairs from a two-column grid. On Write, it parses them and passes the
 * list to the holding screen's WriteMmapRegisters. InitializeForm must run first: it stores the
 * screen and the operation that the Write handler checks, and enables Write only when a device is
 * given. A parse error stops before anything is written and shows a warning. An error during the
 * write is logged and clears the result text. Clear empties the grid and the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
    /// <summary>
    /// Entry of AHB memory-mapped writes (the "AHB M-Map Write" screen, PecAHBMmapWriteForm):
    /// a table of memory-mapped offsets and values (hex), e.g. the AHB access control register
    /// of a station (offset BFCh) and an AHB command; Write hands them, in order, to the screen,
    /// which writes each through PdeDeviceProxy.WriteMmapRegister.
    /// </summary>
    public class PecAHBProgramInterface : UserControl
    {
        private IContainer components = null;
        private Label titleLabel;
        private DataGridView offsetTable;
        private DataGridViewTextBoxColumn offsetColumn;
        private DataGridViewTextBoxColumn valueColumn;
        private Button writeButton;
        private Button clearButton;
        private Label resultLabel;

        private PecUserFormControl parentForm;
        /// <summary>
        /// Stays None until InitializeForm runs, so a click on Write before then writes nothing.
        /// </summary>
        private DeviceOperations operation = DeviceOperations.None;

        public PecAHBProgramInterface()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Makes the entry write for the screen that holds it.
        /// </summary>
        public void InitializeForm(PecUserFormControl parentForm, DeviceOperations operation, PdeDeviceProxy device)
        {
            this.parentForm = parentForm;
            this.operation = operation;
            // Falls back to "no device" when the device or its key is null; the next line leaves
            // Write disabled in that case.
            string name = (device != null && device.Key != null) ? device.Key.FullName : "no device";
            titleLabel.Text = DeviceOperationUtil.GetOperationString(operation) + " - " + name + ": offsets and values (hex)";
            writeButton.Enabled = (device != null);
        }

        /// <summary>
        /// The offset/value pairs entered, in table order: Name is the offset (hex), Value the
        /// value (uint). Throws FormatException naming the first row that is not hex.
        /// </summary>
        internal static List<PdeNameValuePair> OffsetDataList(DataGridView offsetTable)
        {
            List<PdeNameValuePair> list = new List<PdeNameValuePair>();
            foreach (DataGridViewRow row in offsetTable.Rows)
            {
                // Skips the grid's placeholder row for new entries.
                if (row.IsNewRow)
                {
                    continue;
                }
                string offset = (row.Cells[0].Value == null) ? "" : row.Cells[0].Value.ToString().Trim();
                string value = (row.Cells[1].Value == null) ? "" : row.Cells[1].Value.ToString().Trim();
                // Rows with both cells blank are skipped, so gaps in the table are allowed. A row
                // with only one cell filled fails the parse below, because an empty string is not
                // a number.
                if (offset == "" && value == "")
                {
                    continue;
                }
                uint offsetNum, valueNum;
                // HexNumber takes bare hex digits without a "0x" prefix, so "BFC" parses to 3068.
                // Values above FFFFFFFF fail as overflow.
                if (!uint.TryParse(offset, NumberStyles.HexNumber, null, out offsetNum) ||
                    !uint.TryParse(value, NumberStyles.HexNumber, null, out valueNum))
                {
                    // row.Index is zero-based, so the message counts rows from 1.
                    throw new FormatException("Row " + (row.Index + 1) + ": the offset and the value must be hex numbers.");
                }
                PdeNameValuePair pair = new PdeNameValuePair();
                // The offset is kept as uppercase hex without leading zeros, so "0bfc" becomes
                // "BFC".
                pair.Name = offsetNum.ToString("X");
                pair.Value = valueNum;
                list.Add(pair);
            }
            return list;
        }

        private void writeButton_Click(object sender, EventArgs e)
        {
            List<PdeNameValuePair> list;
            try
            {
                // The whole table is parsed before anything is written, so one bad row means no
                // register is written.
                list = OffsetDataList(offsetTable);
            }
            catch (FormatException ex)
            {
                MessageBox.Show(this, ex.Message, "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                // For any other operation or holding screen, nothing is written and the result
                // label keeps its old text.
                if (operation == DeviceOperations.AHBMemoryMappedInterface && parentForm is PecAHBMmapWriteForm)
                {
                    ((PecAHBMmapWriteForm)parentForm).WriteMmapRegisters(list);
                    // Reached only when the write call returns without throwing.
                    resultLabel.Text = list.Count + " register(s) written.";
                }
            }
            catch (Exception ex)
            {
                // Cleared so that the count from an earlier write is not read as this write's
                // result.
                resultLabel.Text = "";
                PdeLogHandler.logger.logError("Unable to write the AHB memory-mapped registers.", ex);
            }
        }

        private void clearButton_Click(object sender, EventArgs e)
        {
            offsetTable.Rows.Clear();
            resultLabel.Text = "";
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
            this.titleLabel = new System.Windows.Forms.Label();
            this.offsetTable = new System.Windows.Forms.DataGridView();
            this.offsetColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.writeButton = new System.Windows.Forms.Button();
            this.clearButton = new System.Windows.Forms.Button();
            this.resultLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.offsetTable)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.titleLabel.Location = new System.Drawing.Point(8, 6);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(590, 20);
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // offsetColumn
            // 
            this.offsetColumn.HeaderText = "Offset";
            this.offsetColumn.MaxInputLength = 8;
            this.offsetColumn.Name = "offsetColumn";
            this.offsetColumn.Width = 150;
            // 
            // valueColumn
            // 
            this.valueColumn.HeaderText = "Value";
            this.valueColumn.MaxInputLength = 8;
            this.valueColumn.Name = "valueColumn";
            this.valueColumn.Width = 150;
            // 
            // offsetTable
            // 
            this.offsetTable.BackgroundColor = System.Drawing.Color.White;
            this.offsetTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.offsetColumn,
            this.valueColumn});
            this.offsetTable.DefaultCellStyle.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.offsetTable.Location = new System.Drawing.Point(8, 30);
            this.offsetTable.Name = "offsetTable";
            this.offsetTable.RowHeadersWidth = 30;
            this.offsetTable.Size = new System.Drawing.Size(360, 215);
            // 
            // writeButton
            // 
            this.writeButton.Location = new System.Drawing.Point(380, 30);
            this.writeButton.Name = "writeButton";
            this.writeButton.Size = new System.Drawing.Size(90, 24);
            this.writeButton.Text = "Write";
            this.writeButton.Click += new System.EventHandler(this.writeButton_Click);
            // 
            // clearButton
            // 
            this.clearButton.Location = new System.Drawing.Point(380, 60);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(90, 24);
            this.clearButton.Text = "Clear";
            this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
            // 
            // resultLabel
            // 
            this.resultLabel.Location = new System.Drawing.Point(380, 92);
            this.resultLabel.Name = "resultLabel";
            this.resultLabel.Size = new System.Drawing.Size(220, 40);
            // 
            // PecAHBProgramInterface
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.resultLabel);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.writeButton);
            this.Controls.Add(this.offsetTable);
            this.Controls.Add(this.titleLabel);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "PecAHBProgramInterface";
            this.Size = new System.Drawing.Size(610, 259);
            ((System.ComponentModel.ISupportInitialize)(this.offsetTable)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
