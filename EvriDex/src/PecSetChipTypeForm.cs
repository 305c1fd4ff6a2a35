/*
 * Lets the user retarget a remote device's chip type: pick a device from the left list and a chip
 * type from the combo box, then press Apply. InitializeFormControls fills the combo from the
 * device manager's default key list and adds one extra NonBritetorDevice entry at the end. The
 * click handler asks for confirmation, checks the target and the selection, and applies the class
 * rules in IsSetChipTypeSupported before calling ApplyChipType. On success, ApplyChipType rescans
 * the target's host and rebuilds the controls, which clears the selection again. Combo indices
 * must stay aligned with deviceKeyList, because the handler reads a key by the selected index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Net;

using PdeManager;
using PdeDeviceLib;

namespace EvriDex
{
    public class PecSetChipTypeForm : PecUserFormControl
    {
        /// <summary>
        /// Default device keys, in the same order as the first combo items, so a combo index below
        /// nonBritetorIndex is also an index into this list.
        /// </summary>
        private List<PdeDeviceKey> deviceKeyList;
        /// <summary>
        /// Index of the NonBritetorDevice entry, which equals deviceKeyList.Count because it is
        /// inserted after every key.
        /// </summary>
        protected  int nonBritetorIndex;

        public PecSetChipTypeForm()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so its settings replace the designer values, such as
            // the device-type filter.
            InitializeFormControls();

            // Handlers are attached once here, while InitializeFormControls can run many times, so
            // a refresh adds no duplicate subscriptions.
            deviceTypeCombo.SelectedIndexChanged += new EventHandler(deviceTypeCombo_SelectedIndexChanged);
            deviceTypeCombo.TextChanged += new EventHandler(deviceTypeCombo_TextChanged);
            applyButton.Click += new EventHandler(applyButton_Click);
        }

        private void InitializeFormControls()
        {

            // Overrides the designer's AllBritetorDevices filter so the list shows every PCI
            // device, including non-Britetor targets.
            remoteDeviceList.SelectedDeviceType =  PecRemoteDeviceList.SelectedPciDeviceType.AllPciDevices;

            PdeDeviceManager deviceMgr = PdeMgrFactory.GetFactory().DeviceManager;
            remoteDeviceList.DeviceKeyList = deviceMgr.RemoteDeviceKeys;
            deviceKeyList = deviceMgr.DefaultDeviceKeyList;

            deviceTypeCombo.Items.Clear();
            int j = 0;
            // Inserting at j keeps each item's index equal to its key's position in deviceKeyList.
            foreach (PdeDeviceKey devKey in deviceKeyList)
            {
                // The direction suffix is added to the displayed text only, and only when the key
                // has a valid direction; the autocomplete source gets the bare FullName.
                String sPad = " " + ((devKey.Direction != DeviceDirection.Invalid) ?
                                     devKey.Direction.ToString() : "");
                deviceTypeCombo.Items.Insert(j, devKey.FullName + sPad);
                deviceTypeCombo.AutoCompleteCustomSource.Insert(j, devKey.FullName);
                j++;
            }

            deviceTypeCombo.Items.Insert(j, "NonBritetorDevice");
            deviceTypeCombo.AutoCompleteCustomSource.Insert(j, "NonBritetorDevice");
            // Clearing the selection on every rebuild means Apply is disabled until the user picks
            // a chip type again.
            deviceTypeCombo.SelectedIndex = -1;
            deviceTypeCombo.Text = "";
            applyButton.Enabled = false;
            nonBritetorIndex = j;
            j++;
        }

        private void applyButton_Click(object sender, EventArgs e)
        {
            PdeDeviceKey src = remoteDeviceList.SelectedDeviceKey;
            PdeDeviceTypes dst = PdeDeviceTypes.PexInvalid;
            PdeDeviceKey selctedDevTyp = null;

            // The confirmation comes first, so No ends the handler before any target or selection
            // check.
            String message = String.Format("Warning: Applying SetChipType API on Non-Britetor-Device can cause the system to hang." + Environment.NewLine +
                "Please proceed with caution." + Environment.NewLine +
                "Do you want to continue with SetChipType?");

            DialogResult dlgRes = MessageBox.Show(message, "Caution", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            if (dlgRes == DialogResult.No)
                return;

            if (src == null)
            {
                MessageBox.Show("Plese Select a Target Device for SetChipType operation from the" + Environment.NewLine +
                       "left Pane", "Target Device Not Selected", MessageBoxButtons.OK);
                return;
            }

            PdeDeviceManager devMan = PdeMgrFactory.GetFactory().DeviceManager;
            // Looks up the live device proxy by the selected key's FullUserName; a null result
            // means the device is no longer known.
            PdeDeviceProxy tg = devMan.GetRemoteDevice(src.FullUserName);

            if (tg == null)
            {
                MessageBox.Show("Unable to find device for device key:" + Environment.NewLine +
                                src.FullUserName, "Device Not Found", MessageBoxButtons.OK);
                return;
            }

            if (deviceTypeCombo.SelectedIndex == -1)
            {
                MessageBox.Show("Please Select Chip Type.", "Missing Selection.", MessageBoxButtons.OK);
                return;
            }
            else if (deviceTypeCombo.SelectedIndex == nonBritetorIndex)
            {
                // The non-Britetor choice sends PexInvalid with a null key and skips the class
                // check, because that conversion is allowed unconditionally.
                dst = PdeDeviceTypes.PexInvalid;
            }
            else
            {
                // Valid only because indices below nonBritetorIndex match deviceKeyList positions.
                selctedDevTyp = deviceKeyList[deviceTypeCombo.SelectedIndex];
                dst = selctedDevTyp.PdeDevType;

                if (IsSetChipTypeSupported(src, selctedDevTyp) == false)
                {
                    String warningMessage;

                    warningMessage = "SetChipType is constrained as follows:" + Environment.NewLine +
                                     "1.  85xx Devices can be converted to other 85xx device types." + Environment.NewLine +
                                     "2.  81xx Devices can only have Chip-Revision converted. " + Environment.NewLine +
                                     "3.  Non-Britetor-Device can be converted unconditionally.";

                    MessageBox.Show(warningMessage, "SetChipType does not meet following constraints.",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);

                    return;
                }
            }

            bool bRslt = ApplyChipType(tg, dst, selctedDevTyp);

            if (bRslt == false)
            {
                String strMsg;

                // Hex IDs are padded to at least two digits: a revision of 0xA becomes "0A", and a
                // device ID of 0x8532 stays "8532". The NonBritetorDevice text stands in when no
                // key was chosen.
                String dstDeviceId = (selctedDevTyp != null) ?
                            selctedDevTyp.ChipDeviceId.ToString("X").PadLeft(2, '0') : "NonBritetorDevice";
                String dstRevisionId = (selctedDevTyp != null) ?
                            selctedDevTyp.ChipRevisionId.ToString("X").PadLeft(2, '0') : "";

                strMsg = String.Format("Unable to set {0}{1} to {2}{3}",
                            tg.Key.PciDeviceId.ToString("X").PadLeft(2, '0'),
                            tg.Key.PciRevision.ToString("X").PadLeft(2, '0'),
                            dstDeviceId,
                            dstRevisionId);
                strMsg += Environment.NewLine;
                strMsg += "SetChipType can fail because it is not performed on an upstream port of a device or " + Environment.NewLine +
                           "the physical device is not of specified chip type or it is performed on an I2C device.";

                MessageBox.Show(strMsg, "SetChipType Failed.", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// SetChipType is constrained as follows: 85xx devices (BRITETOR PCIe switches) can be
        /// converted to other 85xx device types, 81xx devices (BRITETOR PCIe bridges) can only
        /// have their chip revision converted, other devices can be converted unconditionally.
        /// </summary>
        public static bool IsSetChipTypeSupported(PdeDeviceKey src, PdeDeviceKey selctedDevTyp)
        {
            // Both keys are classified the same way: src comes from the remote device list and
            // selctedDevTyp from the default key list.
            PdeDeviceUtil.PdeDeviceClass srcDevCls = PdeDeviceUtil.DetermineDeviceClass(src);
            PdeDeviceUtil.PdeDeviceClass dstDevCls = PdeDeviceUtil.DetermineDeviceClass(selctedDevTyp);

            bool IsSetChipTypeSupported = false;

            switch (srcDevCls)
            {
                case PdeDeviceUtil.PdeDeviceClass.BritetorPcieSwitchDevice:
                    // A switch may only become another device of the switch class.
                    IsSetChipTypeSupported = ((srcDevCls == dstDevCls) ? true : false);
                    break;
                case PdeDeviceUtil.PdeDeviceClass.BritetorPcieBridgeDevice:
                    // A bridge passes only when both keys have the same PciDeviceId, so only the
                    // revision can change; for example, the same ID with a different revision
                    // passes.
                    IsSetChipTypeSupported = ((src.PciDeviceId == selctedDevTyp.PciDeviceId) ? true : false);
                    break;
                default:
                    // Any other source class, such as a non-Britetor device, is accepted whatever
                    // the target.
                    IsSetChipTypeSupported = true;
                    break;
            }
            return IsSetChipTypeSupported;
        }

        /// <summary>
        /// Sets the chip type of the target device (dst PexInvalid: clears it) unless it is an
        /// I2C device; on success finds the devices of its host again and shows them. False if
        /// the chip type was not set.
        /// </summary>
        public bool ApplyChipType(PdeDeviceProxy tg, PdeDeviceTypes dst, PdeDeviceKey selctedDevTyp)
        {
            PdeDeviceManager devMan = PdeMgrFactory.GetFactory().DeviceManager;

            // I2C devices give false at once, and SetChipType is never called on them.
            bool bRslt = tg.Key.IsI2cDevice == false;                                                        
            if (bRslt == true)                                                         
            {
                bRslt = tg.SetChipType(dst, selctedDevTyp);
            }

            if (bRslt == true)
            {
                List<IPAddress> hostIpAddresses = new List<IPAddress>();
                // DeviceLoacation must parse as an IP address; IPAddress.Parse throws a
                // FormatException if it does not.
                hostIpAddresses.Add(IPAddress.Parse(tg.Key.DeviceLoacation));

                // Only the target's own host is rescanned, and the result replaces the form
                // manager's remote device list.
                PecFormManager.Mgr.RemoteDeviceList =
                    devMan.FindRemoteDevices(hostIpAddresses, 0, 100, false);

                devMan.RefreshRemoteDevicesFromDevicesFound();
                // Rebuilds the combo and device list from the refreshed manager; this also clears
                // the combo selection and disables Apply.
                InitializeFormControls();
            }
            return bRslt;
        }

        private void deviceTypeCombo_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Apply stays enabled only while a combo item is selected; DropDownList style means the
        /// user cannot type free text.
        /// </summary>
        private void deviceTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (deviceTypeCombo.SelectedIndex == -1)
            {
                applyButton.Enabled = false;
                return;
            }
            applyButton.Enabled = true;
        }

        public override string Status
        {
            get { return "Set Chip Type."; }
        }

        /// <summary>
        /// Reloads both lists from the device manager and drops any current selection.
        /// </summary>
        public override void RefreshForm()
        {
            InitializeFormControls();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // disposing is true only on an explicit Dispose call; the components container is
            // disposed only in that case and only when non-null.
            if (disposing && (components != null))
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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pecGradientLabel1 = new PecGradientLabel();
            this.pecGradientLabel2 = new PecGradientLabel();
            this.pecGradientPanel1 = new PecGradientPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.deviceTypeCombo = new System.Windows.Forms.ComboBox();
            this.applyButton = new System.Windows.Forms.Button();
            this.remoteDeviceList = new PecRemoteDeviceList();
            this.tableLayoutPanel1.SuspendLayout();
            this.pecGradientPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 70F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this.tableLayoutPanel1.Controls.Add(this.pecGradientLabel1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.pecGradientLabel2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.pecGradientPanel1, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.remoteDeviceList, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.MinimumSize = new System.Drawing.Size(600, 520);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 3.080308F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 96.91969F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(618, 623);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // pecGradientLabel1
            // 
            this.pecGradientLabel1.AutoSize = true;
            this.pecGradientLabel1.BorderStyle = System.Windows.Forms.Border3DStyle.Flat;
            this.pecGradientLabel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pecGradientLabel1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pecGradientLabel1.GradientColorTwo = System.Drawing.Color.LightGray;
            this.pecGradientLabel1.Location = new System.Drawing.Point(0, 0);
            this.pecGradientLabel1.Margin = new System.Windows.Forms.Padding(0);
            this.pecGradientLabel1.Name = "pecGradientLabel1";
            this.pecGradientLabel1.Size = new System.Drawing.Size(432, 19);
            this.pecGradientLabel1.TabIndex = 2;
            this.pecGradientLabel1.Text = "Select Target Device";
            this.pecGradientLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pecGradientLabel2
            // 
            this.pecGradientLabel2.AutoSize = true;
            this.pecGradientLabel2.BorderStyle = System.Windows.Forms.Border3DStyle.Flat;
            this.pecGradientLabel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pecGradientLabel2.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pecGradientLabel2.GradientColorTwo = System.Drawing.Color.LightGray;
            this.pecGradientLabel2.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.pecGradientLabel2.Location = new System.Drawing.Point(432, 0);
            this.pecGradientLabel2.Margin = new System.Windows.Forms.Padding(0);
            this.pecGradientLabel2.Name = "pecGradientLabel2";
            this.pecGradientLabel2.Size = new System.Drawing.Size(186, 19);
            this.pecGradientLabel2.TabIndex = 3;
            this.pecGradientLabel2.Text = "Select Chip Type";
            this.pecGradientLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pecGradientPanel1
            // 
            this.pecGradientPanel1.BorderStyle = System.Windows.Forms.Border3DStyle.Flat;
            this.pecGradientPanel1.Controls.Add(this.tableLayoutPanel2);
            this.pecGradientPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pecGradientPanel1.GradientColorOne = System.Drawing.Color.Silver;
            this.pecGradientPanel1.GradientColorTwo = System.Drawing.Color.Silver;
            this.pecGradientPanel1.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.pecGradientPanel1.Location = new System.Drawing.Point(432, 19);
            this.pecGradientPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.pecGradientPanel1.Name = "pecGradientPanel1";
            this.pecGradientPanel1.Size = new System.Drawing.Size(186, 604);
            this.pecGradientPanel1.TabIndex = 5;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel2.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.deviceTypeCombo, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.applyButton, 0, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 33F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(186, 604);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // deviceTypeCombo
            // 
            this.deviceTypeCombo.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.deviceTypeCombo.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.deviceTypeCombo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.deviceTypeCombo.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.deviceTypeCombo.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceTypeCombo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.deviceTypeCombo.FormatString = "X";
            this.deviceTypeCombo.FormattingEnabled = true;
            this.deviceTypeCombo.Location = new System.Drawing.Point(3, 3);
            this.deviceTypeCombo.Margin = new System.Windows.Forms.Padding(2);
            this.deviceTypeCombo.MaxDropDownItems = 12;
            this.deviceTypeCombo.MaxLength = 6;
            this.deviceTypeCombo.Name = "deviceTypeCombo";
            this.deviceTypeCombo.Size = new System.Drawing.Size(180, 24);
            this.deviceTypeCombo.TabIndex = 0;
            // 
            // applyButton
            // 
            this.applyButton.BackColor = System.Drawing.Color.Gainsboro;
            this.applyButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.applyButton.Enabled = false;
            this.applyButton.FlatAppearance.BorderColor = System.Drawing.Color.LightSlateGray;
            this.applyButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.DimGray;
            this.applyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.applyButton.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.applyButton.ForeColor = System.Drawing.SystemColors.InfoText;
            this.applyButton.Location = new System.Drawing.Point(3, 31);
            this.applyButton.Margin = new System.Windows.Forms.Padding(2);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(180, 29);
            this.applyButton.TabIndex = 1;
            this.applyButton.Text = "Apply Chip Type";
            this.applyButton.UseVisualStyleBackColor = false;
            // 
            // remoteDeviceList
            // 
            this.remoteDeviceList.CheckForEeprom = false;
            this.remoteDeviceList.DeviceKeyList = null;
            this.remoteDeviceList.DisableForVariableAddressing = false;
            this.remoteDeviceList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.remoteDeviceList.EnableDevSelector = false;
            this.remoteDeviceList.ItemFont = null;
            this.remoteDeviceList.Location = new System.Drawing.Point(0, 19);
            this.remoteDeviceList.Margin = new System.Windows.Forms.Padding(0);
            this.remoteDeviceList.Name = "remoteDeviceList";
            this.remoteDeviceList.SelectedDeviceType = EvriDex.PecRemoteDeviceList.SelectedPciDeviceType.AllBritetorDevices;
            this.remoteDeviceList.SelectedItemFont = null;
            this.remoteDeviceList.Size = new System.Drawing.Size(432, 604);
            this.remoteDeviceList.TabIndex = 6;
            // 
            // PecSetChipTypeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PecSetChipTypeForm";
            this.Size = new System.Drawing.Size(619, 623);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.pecGradientPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private TableLayoutPanel tableLayoutPanel1;
        private PecGradientLabel pecGradientLabel1;
        /// <summary>
        /// Left-hand device picker; its SelectedDeviceKey is the target, or null if nothing is
        /// selected.
        /// </summary>
        private PecRemoteDeviceList remoteDeviceList;
        private PecGradientLabel pecGradientLabel2;
        private PecGradientPanel pecGradientPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        /// <summary>
        /// Chip-type picker whose item order mirrors deviceKeyList plus the final NonBritetorDevice
        /// entry.
        /// </summary>
        private ComboBox deviceTypeCombo;
        private Button applyButton;
        private IContainer components;
    }
}
