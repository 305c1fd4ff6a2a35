/*
 * Lets the user pick a .bin file and a device type, then opens that file off-line as the chosen
 * type. The device type list comes from the device manager's DefaultDeviceKeyList and is kept in
 * deviceKeyList in the same order as the combo items, so a combo index selects the matching key.
 * Open is enabled only while both a path and a type are chosen. On Open, the form builds a BIN
 * reader for the file and key, hands it to PecFormManager.Mgr.OpenDevice, and switches the device
 * window container to the off-line tool window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
    /// <summary>
    /// The "Open BIN" screen shown at start: the user picks an EEPROM image (.bin) and the
    /// device type it was written for; Open reads it through the form manager into the
    /// device manager and lists it in the "Off-Line Mode" window, where its screens open.
    /// </summary>
    public class PecOpenBinForm : PecUserFormControl
    {
        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanel;
        private Label fileLabel;
        private TextBox fileTextBox;
        private Button browseButton;
        private Label deviceLabel;
        private ComboBox deviceTypeCombo;
        private Button openButton;

        /// <summary>
        /// The device types the application knows, beside the items of deviceTypeCombo.
        /// </summary>
        private List<PdeDeviceKey> deviceKeyList;

        public PecOpenBinForm()
        {
            InitializeComponent();
            // Needs the controls that InitializeComponent creates, so it must come second.
            InitializeFormControls();
            // The handlers are attached after the first fill, so the initial reset of the combo
            // does not run selection_Changed.
            browseButton.Click += new EventHandler(browseButton_Click);
            openButton.Click += new EventHandler(openButton_Click);
            // Both inputs share one handler that recomputes whether Open is enabled.
            fileTextBox.TextChanged += new EventHandler(selection_Changed);
            deviceTypeCombo.SelectedIndexChanged += new EventHandler(selection_Changed);
        }

        private void InitializeFormControls()
        {
            // Kept so that openButton_Click can turn a combo index back into a key; the items
            // below are added in the same order.
            deviceKeyList = PdeMgrFactory.GetFactory().DeviceManager.DefaultDeviceKeyList;
            deviceTypeCombo.Items.Clear();
            foreach (PdeDeviceKey key in deviceKeyList)
            {
                // The direction is part of the item text, so two keys with the same FullName are
                // still told apart in the list.
                deviceTypeCombo.Items.Add(key.FullName + " " + key.Direction.ToString());
            }
            // No type is preselected. After RefreshForm any earlier choice is dropped and Open is
            // disabled, even if a path is still typed in.
            deviceTypeCombo.SelectedIndex = -1;
            openButton.Enabled = false;
        }

        public override string Status
        {
            get { return "Open an EEPROM image (.bin) off-line."; }
        }

        public override void RefreshForm()
        {
            InitializeFormControls();
        }

        private void selection_Changed(object sender, EventArgs e)
        {
            // A path of only blanks trims to "" and keeps Open disabled.
            openButton.Enabled = (fileTextBox.Text.Trim() != "") && (deviceTypeCombo.SelectedIndex >= 0);
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "Bin file (*.bin)|*.bin";
            // These checks only cover names chosen in the dialog; a path typed by hand is checked
            // again in openButton_Click.
            openFileDlg.CheckFileExists = true;
            openFileDlg.CheckPathExists = true;
            openFileDlg.Title = "Open BIN";
            openFileDlg.RestoreDirectory = true;
            if (openFileDlg.ShowDialog() == DialogResult.OK)
            {
                // Setting Text raises TextChanged, so the Open button is re-evaluated.
                fileTextBox.Text = openFileDlg.FileName;
            }
        }

        /// <summary>
        /// Reads the image as the chosen device type and shows it in the "Off-Line Mode" window.
        /// </summary>
        private void openButton_Click(object sender, EventArgs e)
        {
            string fileName = fileTextBox.Text.Trim();
            // The text box can be edited freely, so the path may not exist even though Open is
            // enabled.
            if (!File.Exists(fileName))
            {
                MessageBox.Show("The specified file not found on the system. Please verify that the file exists.");
                return;
            }
            // SelectedIndex is at least 0 here because Open is only enabled then; it indexes
            // deviceKeyList because both lists share one order.
            PdeDeviceKey key = new PdeDeviceKey(deviceKeyList[deviceTypeCombo.SelectedIndex]);
            try
            {
                IDeviceReader reader = PdeIDeviceAccessFactory.GetBinDeviceReader(fileName, key, -1);
                PecFormManager.Mgr.OpenDevice(reader, key);
                // Brings the off-line devices window forward so the opened file is visible.
                PecBarCmdManager.Singleton.DeviceWindowContainer.SelectedToolWindow =
                    PecBarCmdManager.Singleton.OfflineDevicesToolWindow;
            }
            catch (Exception ex)
            {
                // Failures are only logged; the form keeps its inputs so the user can retry.
                PdeLogHandler.logger.logError("Error opening device file.", ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is only set by designer code, so it may be null.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Lays the controls out in a 3-column by 2-row table: label, input, button per row.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.fileLabel = new System.Windows.Forms.Label();
            this.fileTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.deviceLabel = new System.Windows.Forms.Label();
            this.deviceTypeCombo = new System.Windows.Forms.ComboBox();
            this.openButton = new System.Windows.Forms.Button();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 3;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 130F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 360F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            this.tableLayoutPanel.Controls.Add(this.fileLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.fileTextBox, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.browseButton, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.deviceLabel, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.deviceTypeCombo, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.openButton, 2, 1);
            this.tableLayoutPanel.Location = new System.Drawing.Point(10, 10);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(600, 64);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // fileLabel
            // 
            this.fileLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fileLabel.Name = "fileLabel";
            this.fileLabel.Text = "EEPROM image:";
            this.fileLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // fileTextBox
            // 
            this.fileTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fileTextBox.Name = "fileTextBox";
            this.fileTextBox.TabIndex = 0;
            // 
            // browseButton
            // 
            this.browseButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browseButton.Name = "browseButton";
            this.browseButton.TabIndex = 1;
            this.browseButton.Text = "Browse...";
            // 
            // deviceLabel
            // 
            this.deviceLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceLabel.Name = "deviceLabel";
            this.deviceLabel.Text = "Target device type:";
            this.deviceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // deviceTypeCombo
            // 
            this.deviceTypeCombo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.deviceTypeCombo.Font = new System.Drawing.Font("Courier New", 9F);
            this.deviceTypeCombo.Name = "deviceTypeCombo";
            this.deviceTypeCombo.TabIndex = 2;
            // 
            // openButton
            // 
            this.openButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.openButton.Enabled = false;
            this.openButton.Name = "openButton";
            this.openButton.TabIndex = 3;
            this.openButton.Text = "Open";
            // 
            // PecOpenBinForm
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "PecOpenBinForm";
            this.Size = new System.Drawing.Size(640, 100);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
