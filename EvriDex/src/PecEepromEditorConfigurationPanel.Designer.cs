using System.Windows.Forms;

using PdeDeviceLib;

namespace EvriDex
{
    public class PecEepromEditorConfigurationPanel : EvriDex.PecUserControlBase
    {
        RowStyle headerRowStyle;

        enum ConfigPanelRows
        {
            EepromHeader,
            RegisterList,
            Invalid
        }

        private System.ComponentModel.IContainer components = null;

        private TableLayoutPanel tableLayoutPanelTop;
        private TableLayoutPanel tableLayoutPanel4;

        public PecEepromEditorConfigurationPanel()
        {
            InitializeComponent();

            eepromHeaderControl.Visible = true;
            eepromHeaderControl.Width = deviceRegList.Width;

            eepromHeaderControl.HeaderChanged += new PecEepromHeader.HeaderValueChanged(eepromHeaderControl_HeaderChanged);

            headerRowStyle = tableLayoutPanelTop.RowStyles[(int)ConfigPanelRows.EepromHeader];
            UpdateControl();
        }

        void eepromHeaderControl_HeaderChanged()
        {
            if (eepromHeaderControl.FormatByteEnabled && (deviceRegList.RegWalker != null))
            {
                PecFormManager.Mgr.CurrentControl.Device.EepromHeader = Header;
                Device.SyncEepromFromDevice();
            }
        }

        PecRegSelectorList deviceRegList;
        PecEepromHeader eepromHeaderControl;

        public PecRegSelectorList RegSelectorList
        {
            get { return deviceRegList; }
        }

        private void UpdateControl()
        {
            tableLayoutPanelTop.Controls.Clear();
            tableLayoutPanelTop.RowStyles.Clear();

            int rowIdx = 0;
            {

                if (eepromHeaderControl.FormatByteEnabled)
                {
                    tableLayoutPanelTop.RowStyles.Add(headerRowStyle);
                    tableLayoutPanelTop.Controls.Add(eepromHeaderControl, 0, rowIdx);
                    rowIdx++;
                }

                tableLayoutPanelTop.RowStyles.Add(new RowStyle(SizeType.Percent, 100.0f));
                tableLayoutPanelTop.Controls.Add(deviceRegList, 0, rowIdx);
            }

        }

        public new PdeDeviceLib.PdeDeviceProxy Device
        {
            get
            {
                return deviceRegList.RegWalker.Device;
            }

        }

        public PdeDeviceLib.PdeDevRegiseterWalker RegWalker
        {
            set {

                deviceRegList.RegWalker = value;
            }
        }

        public PdeDeviceLib.PdeDevRegiseterWalker MmapRegListWalker
        {
            get
            {
                return deviceRegList.MmapRegWalker;
            }
        }

        public PecUserFormControl EditorForm
        {
            set
            {
                if (value != null)
                {
                    if (value.Device != null)
                    {
                        if (value.Device.Device.EepromHasVariableAddressing)
                        {
                            FormatByteEnabled = PdeDeviceUtil.EepromHeaderContainsByteFormatForDevice(value.Device.Key.DeviceFamily);
                            Header = value.Device.Device.EepromHeader;
                        }
                    }
                }

                deviceRegList.EditorForm = (PecEepromEditorForm)value;
            }

            get
            {
                return deviceRegList.EditorForm;
            }
        }

        public byte[] Header
        {
            get
            {
                return eepromHeaderControl.HeaderData;
            }

            set
            {
                eepromHeaderControl.HeaderData = value;
            }
        }

        public bool FormatByteEnabled
        {
            get
            {
                return eepromHeaderControl.FormatByteEnabled;
            }

            set
            {
                eepromHeaderControl.FormatByteEnabled = value;
                UpdateControl();
            }
        }

        public void RemoveRegister(uint rowIndex)
        {
            deviceRegList.RemoveRegister(rowIndex);
        }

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
            this.tableLayoutPanelTop = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.deviceRegList = new EvriDex.PecRegSelectorList();
            this.eepromHeaderControl = new EvriDex.PecEepromHeader();
            this.tableLayoutPanelTop.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelTop
            // 
            this.tableLayoutPanelTop.BackColor = System.Drawing.SystemColors.ControlDark;
            this.tableLayoutPanelTop.ColumnCount = 1;
            this.tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelTop.Controls.Add(this.tableLayoutPanel4, 0, 1);
            this.tableLayoutPanelTop.Controls.Add(this.eepromHeaderControl, 0, 0);
            this.tableLayoutPanelTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelTop.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelTop.Name = "tableLayoutPanelTop";
            this.tableLayoutPanelTop.RowCount = 2;
            this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 81F));
            this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 458F));
            this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelTop.Size = new System.Drawing.Size(438, 848);
            this.tableLayoutPanelTop.TabIndex = 0;
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.BackColor = System.Drawing.SystemColors.ControlDark;
            this.tableLayoutPanel4.ColumnCount = 1;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.Controls.Add(this.deviceRegList, 0, 0);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(2, 83);
            this.tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(2, 2, 2, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 765F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 765F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(434, 765);
            this.tableLayoutPanel4.TabIndex = 3;
            // 
            // deviceRegList
            // 
            this.deviceRegList.BackColor = System.Drawing.SystemColors.ControlDark;
            this.deviceRegList.BitBase = 0;
            this.deviceRegList.BitRange = 0;
            this.deviceRegList.ControlType = EvriDex.PecTypes.PexUserControlTypes.PexControlEepromConfigMode;
            this.deviceRegList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceRegList.EditorForm = null;
            this.deviceRegList.Location = new System.Drawing.Point(2, 2);
            this.deviceRegList.Margin = new System.Windows.Forms.Padding(2);
            this.deviceRegList.Name = "deviceRegList";
            this.deviceRegList.OperatorType = EvriDex.PecOperatorType.SetDeviceMode;
            this.deviceRegList.ParentUserForm = null;
            this.deviceRegList.RegAddress = ((uint)(0u));
            this.deviceRegList.Size = new System.Drawing.Size(430, 761);
            this.deviceRegList.TabIndex = 3;
            this.deviceRegList.TableMargin = new System.Windows.Forms.Padding(0);
            // 
            // eepromHeaderControl
            // 
            this.eepromHeaderControl.BitBase = 0;
            this.eepromHeaderControl.BitRange = 0;
            this.eepromHeaderControl.ControlType = EvriDex.PecTypes.PexUserControlTypes.PexControlEepromConfigMode;
            this.eepromHeaderControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.eepromHeaderControl.EepromFormat = 0;
            this.eepromHeaderControl.FormatByteEnabled = false;
            this.eepromHeaderControl.HeaderData = new byte[] {
        ((byte)(90))};
            this.eepromHeaderControl.Location = new System.Drawing.Point(1, 1);
            this.eepromHeaderControl.Margin = new System.Windows.Forms.Padding(1);
            this.eepromHeaderControl.Name = "eepromHeaderControl";
            this.eepromHeaderControl.OperatorType = EvriDex.PecOperatorType.SetDeviceMode;
            this.eepromHeaderControl.ParentUserForm = null;
            this.eepromHeaderControl.RegAddress = ((uint)(0u));
            this.eepromHeaderControl.Size = new System.Drawing.Size(436, 79);
            this.eepromHeaderControl.TabIndex = 4;
            // 
            // PecEepromEditorConfigurationPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.Controls.Add(this.tableLayoutPanelTop);
            this.Name = "PecEepromEditorConfigurationPanel";
            this.Size = new System.Drawing.Size(438, 848);
            this.tableLayoutPanelTop.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
