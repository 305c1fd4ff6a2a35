/*
 * Writes a .bin EEPROM image into a discovered device's EEPROM without blocking the UI.
 * deviceKeyList and the combo's items are kept in step, so the combo's selected index picks the
 * key. Program is enabled only while no write runs, a file name is entered and a device is picked.
 * Clicking it starts a BackgroundWorker whose DoWork calls ProgramDevice. ProgramDevice loads the
 * image into an offline model of the device, then hands a cloned proxy to the EEPROM writer. The
 * worker's progress feeds the bar, and its completion restores the inputs and reports success or
 * logs the error.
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
    /// The "Program Eeprom" screen (Tools > Program Eeprom): the user picks an EEPROM image
    /// (.bin) and one of the devices found; Program reads the image as that device's type and
    /// writes it into the device's EEPROM through the device family's EEPROM writer, showing
    /// the progress.
    /// </summary>
    public class PecProgramEeprom : PecUserFormControl
    {
        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanel;
        private Label fileLabel;
        private TextBox fileTextBox;
        private Button browseButton;
        private Label deviceLabel;
        private ComboBox deviceCombo;
        private Button programButton;
        private ProgressBar progressBar;
        private Label statusLabel;

        /// <summary>
        /// The devices found whose EEPROM can be programmed, beside the items of deviceCombo.
        /// </summary>
        private List<PdeDeviceKey> deviceKeyList;

        /// <summary>
        /// Non-null only while a write runs; selection_Changed checks it so Program cannot be
        /// enabled during that time.
        /// </summary>
        private BackgroundWorker programWorker;

        public PecProgramEeprom()
        {
            InitializeComponent();
            InitializeFormControls();
            browseButton.Click += new EventHandler(browseButton_Click);
            programButton.Click += new EventHandler(programButton_Click);
            fileTextBox.TextChanged += new EventHandler(selection_Changed);
            deviceCombo.SelectedIndexChanged += new EventHandler(selection_Changed);
        }

        private void InitializeFormControls()
        {
            // Both lists are rebuilt together so that combo index i always names deviceKeyList[i];
            // the selection is cleared because the set of devices may have changed.
            deviceKeyList = new List<PdeDeviceKey>();
            deviceCombo.Items.Clear();
            foreach (PdeDeviceKey key in PdeMgrFactory.GetFactory().DeviceManager.RemoteDeviceKeys)
            {
                if (!HasEepromWriter(key))
                {
                    continue;
                }
                deviceKeyList.Add(key);
                deviceCombo.Items.Add(DeviceText(key));
            }
            deviceCombo.SelectedIndex = -1;
            programButton.Enabled = false;
        }

        /// <summary>
        /// True for the device families whose EEPROM image the library can write.
        /// </summary>
        private static bool HasEepromWriter(PdeDeviceKey key)
        {
            try
            {
                // The result is discarded: only whether the call throws PdeUnknownDeviceException
                // decides, and any other exception reaches the caller.
                PdeDeviceUtil.EepromForTargetHasVariableSize(key);
                return true;
            }
            catch (PdeUnknownDeviceException)
            {
                return false;
            }
        }

        private static string DeviceText(PdeDeviceKey key)
        {
            // For device ID 0x1A, revision 0x3, bus 0x4, slot 0, function 1 on PCIe at location L
            // this gives "001A-03 [B:04 S:00 F:1] PCIe L"; the same text names the device in the
            // status line and in the read error.
            return string.Format("{0}-{1} [B:{2} S:{3} F:{4}] {5} {6}",
                key.PciDeviceId.ToString("X").PadLeft(4, '0'),
                key.PciRevision.ToString("X").PadLeft(2, '0'),
                key.PciBus.ToString("X").PadLeft(2, '0'),
                key.PciSlot.ToString("X").PadLeft(2, '0'),
                key.PciFunction.ToString("X"),
                key.IsI2cDevice ? "I2C" : "PCIe",
                key.DeviceLoacation);
        }

        public override string Status
        {
            get { return "Program a device's EEPROM from an EEPROM image (.bin)."; }
        }

        public override void RefreshForm()
        {
            InitializeFormControls();
        }

        /// <summary>
        /// Writes the EEPROM image file into the EEPROM of the device found with the key: the
        /// image is read into a model of the device's type, which the family's EEPROM writer
        /// (PdeEepromWriter for fixed addresses, with the CRC; Pde8111EepromWriter for variable
        /// addresses) writes through a proxy of the device. Progress goes to the worker.
        /// </summary>
        public void ProgramDevice(string fileName, PdeDeviceKey key, BackgroundWorker worker)
        {
            PdeDeviceManager mgr = PdeMgrFactory.GetFactory().DeviceManager;
            // When run by programWorker this is the worker thread, so this exception and any later
            // one surface in RunWorkerCompleted as e.Error.
            PdeDeviceProxy target = mgr.GetRemoteDevice(key.FullUserName);
            if (target == null)
            {
                throw new PdeUnknownDeviceException("Device not found: " + key.FullUserName);
            }

            // Read the image into a model of the target's device type.
            PdeDevice image = mgr.LoadDeviceObject(key, PdeDeviceAccessMode.OFFLINE).Device;
            IDeviceReader reader = PdeIDeviceAccessFactory.GetBinDeviceReader(fileName, key, target.NTPort);
            PdeDeviceAccessStatus status;
            try
            {
                // The finally closes the reader even when OpenDevice throws; the status is checked
                // only after the reader is closed.
                status = reader.OpenDevice(ref image);
            }
            finally
            {
                reader.CloseDevice();
            }
            // Any status other than SUCESS stops here, before the writer is created.
            if (status != PdeDeviceAccessStatus.SUCESS)
            {
                throw new PdeException("The file is not an EEPROM image of device " + DeviceText(key) + ": " + fileName);
            }

            // Write it through a proxy of the device that holds the image's model.
            PdeDeviceProxy writerProxy = target.CloneProxy();
            writerProxy.Device = image;
            writerProxy.NTPort = target.NTPort;
            IDeviceWriter writer = PdeIDeviceAccessFactory.GetEepromBinDeviceWriter(writerProxy);
            writer.WriteDevice(worker);
        }

        private void selection_Changed(object sender, EventArgs e)
        {
            // For example, a file name with no device picked keeps Program disabled, and a
            // whitespace-only path counts as empty.
            programButton.Enabled = (programWorker == null) && (fileTextBox.Text.Trim() != "") && (deviceCombo.SelectedIndex >= 0);
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "Bin file (*.bin)|*.bin";
            openFileDlg.CheckFileExists = true;
            openFileDlg.CheckPathExists = true;
            openFileDlg.Title = "EEPROM image to program";
            openFileDlg.RestoreDirectory = true;
            if (openFileDlg.ShowDialog() == DialogResult.OK)
            {
                fileTextBox.Text = openFileDlg.FileName;
            }
        }

        /// <summary>
        /// Programs the chosen device with the chosen image in the background.
        /// </summary>
        private void programButton_Click(object sender, EventArgs e)
        {
            string fileName = fileTextBox.Text.Trim();
            // The path is checked on the UI thread before the worker starts, so a typed path that
            // does not exist never starts a write.
            if (!File.Exists(fileName))
            {
                MessageBox.Show("The specified file not found on the system. Please verify that the file exists.");
                return;
            }
            // SelectedIndex is at least 0 here because Program is only enabled by
            // selection_Changed with a device picked.
            PdeDeviceKey key = deviceKeyList[deviceCombo.SelectedIndex];

            programWorker = new BackgroundWorker();
            programWorker.WorkerReportsProgress = true;
            // The delegate uses the locals fileName and key captured above, so the worker thread
            // reads no controls.
            programWorker.DoWork += delegate(object s, DoWorkEventArgs args)
            {
                ProgramDevice(fileName, key, (BackgroundWorker)s);
            };
            programWorker.ProgressChanged += new ProgressChangedEventHandler(programWorker_ProgressChanged);
            programWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(programWorker_RunWorkerCompleted);

            // The inputs stay disabled until RunWorkerCompleted, so the file and device cannot
            // change under a running write.
            programButton.Enabled = false;
            browseButton.Enabled = false;
            deviceCombo.Enabled = false;
            progressBar.Value = 0;
            statusLabel.Text = "Programming " + deviceCombo.Text + " ...";
            programWorker.RunWorkerAsync();
        }

        private void programWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Setting ProgressBar.Value outside its 0 to 100 range throws, so reports are clamped:
            // 120 shows 100, -5 shows 0.
            progressBar.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
        }

        private void programWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // programWorker is cleared before selection_Changed runs; otherwise that check would
            // keep Program disabled after the write.
            programWorker = null;
            browseButton.Enabled = true;
            deviceCombo.Enabled = true;
            selection_Changed(sender, e);
            // On failure the bar drops back to 0 and the exception goes to the log; the inputs
            // were already re-enabled above.
            if (e.Error != null)
            {
                progressBar.Value = 0;
                statusLabel.Text = "Programming failed.";
                PdeLogHandler.logger.logError("Error programming the EEPROM.", e.Error);
                return;
            }
            progressBar.Value = 100;
            statusLabel.Text = "Programming complete.";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.fileLabel = new System.Windows.Forms.Label();
            this.fileTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.deviceLabel = new System.Windows.Forms.Label();
            this.deviceCombo = new System.Windows.Forms.ComboBox();
            this.programButton = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.statusLabel = new System.Windows.Forms.Label();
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
            this.tableLayoutPanel.Controls.Add(this.deviceCombo, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.programButton, 2, 1);
            this.tableLayoutPanel.Controls.Add(this.progressBar, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.statusLabel, 1, 3);
            this.tableLayoutPanel.Location = new System.Drawing.Point(10, 10);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 4;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(600, 120);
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
            this.deviceLabel.Text = "Target device:";
            this.deviceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // deviceCombo
            // 
            this.deviceCombo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.deviceCombo.Font = new System.Drawing.Font("Courier New", 9F);
            this.deviceCombo.Name = "deviceCombo";
            this.deviceCombo.TabIndex = 2;
            // 
            // programButton
            // 
            this.programButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.programButton.Enabled = false;
            this.programButton.Name = "programButton";
            this.programButton.TabIndex = 3;
            this.programButton.Text = "Program";
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressBar.Name = "progressBar";
            this.progressBar.Maximum = 100;
            // 
            // statusLabel
            // 
            this.statusLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Text = "";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // PecProgramEeprom
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "PecProgramEeprom";
            this.Size = new System.Drawing.Size(640, 150);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
