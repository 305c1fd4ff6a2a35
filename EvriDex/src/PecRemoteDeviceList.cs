using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PdeDeviceLib;
using PdeManager;
using TorraZo;

namespace EvriDex
{
    /// <summary>
    /// List of the devices found on the remote hosts to pick a target device from (the Set
    /// Chip Type screen's left pane; the "Devices Found" explorer offers one that the system
    /// tree view selects its device in). One row per device key: device and revision, the
    /// chip type the device reports, bus/slot/function, host and bus kind. The selector at
    /// the top (EnableDevSelector) shows all PCI devices or the BRITETOR devices only. A device
    /// without an EEPROM (CheckForEeprom) or with a variable-address EEPROM
    /// (DisableForVariableAddressing) is shown greyed and cannot be picked.
    /// </summary>
    public class PecRemoteDeviceList : UserControl
    {
        /// <summary>
        /// Which devices the list shows.
        /// </summary>
        public enum SelectedPciDeviceType
        {
            AllPciDevices,
            AllBritetorDevices
        }

        private IContainer components = null;
        private ComboBox deviceTypeSelector;
        private ListView deviceListView;
        private ColumnHeader deviceColumn;
        private ColumnHeader chipTypeColumn;
        private ColumnHeader locationColumn;
        private ColumnHeader hostColumn;
        private ColumnHeader busColumn;

        private PdeDeviceKey[] deviceKeyList;
        /// <summary>
        /// Default view is the BRITETOR devices; the constructor shows it in the selector.
        /// </summary>
        private SelectedPciDeviceType selectedDeviceType = SelectedPciDeviceType.AllBritetorDevices;
        private bool checkForEeprom;
        private bool disableForVariableAddressing;
        private Font itemFont;
        private Font selectedItemFont;
        private PdeDeviceKey selectedKey;
        private bool updating;

        /// <summary>
        /// Raised when another device is picked, by the user or by SelectItem.
        /// </summary>
        public event EventHandler SelectedDeviceChanged;

        public PecRemoteDeviceList()
        {
            InitializeComponent();
            // These two items must stay in the order of SelectedPciDeviceType, because the
            // selector index and the enum value are cast into each other.
            deviceTypeSelector.Items.Add("All PCI Devices");
            deviceTypeSelector.Items.Add("BRITETOR Devices");
            // This is set before the handler is attached, so it does not trigger a FillList on an
            // empty list.
            deviceTypeSelector.SelectedIndex = (int)selectedDeviceType;
            deviceTypeSelector.SelectedIndexChanged += new EventHandler(deviceTypeSelector_SelectedIndexChanged);
            deviceListView.SelectedIndexChanged += new EventHandler(deviceListView_SelectedIndexChanged);
        }

        #region Properties
        /// <summary>
        /// The devices to pick from.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PdeDeviceKey[] DeviceKeyList
        {
            get { return deviceKeyList; }
            set
            {
                deviceKeyList = value;
                FillList();
            }
        }

        /// <summary>
        /// Which devices are shown: all PCI devices or the BRITETOR devices only.
        /// </summary>
        public SelectedPciDeviceType SelectedDeviceType
        {
            get { return selectedDeviceType; }
            set { SelectDeviceType(value); }
        }

        /// <summary>
        /// Devices whose EEPROM is not present cannot be picked.
        /// </summary>
        public bool CheckForEeprom
        {
            get { return checkForEeprom; }
            set
            {
                checkForEeprom = value;
                FillList();
            }
        }

        /// <summary>
        /// Devices with a variable-address EEPROM cannot be picked.
        /// </summary>
        public bool DisableForVariableAddressing
        {
            get { return disableForVariableAddressing; }
            set
            {
                disableForVariableAddressing = value;
                FillList();
            }
        }

        /// <summary>
        /// Shows the selector of the devices shown (all PCI / BRITETOR only).
        /// </summary>
        public bool EnableDevSelector
        {
            get { return deviceTypeSelector.Visible; }
            set { deviceTypeSelector.Visible = value; }
        }

        /// <summary>
        /// Font of the rows; null: the control's font.
        /// </summary>
        public Font ItemFont
        {
            get { return itemFont; }
            set
            {
                itemFont = value;
                UpdateItemFonts();
            }
        }

        /// <summary>
        /// Font of the picked row; null: the bold row font.
        /// </summary>
        public Font SelectedItemFont
        {
            get { return selectedItemFont; }
            set
            {
                selectedItemFont = value;
                UpdateItemFonts();
            }
        }

        /// <summary>
        /// The device picked, null if none.
        /// </summary>
        [Browsable(false)]
        public PdeDeviceKey SelectedDeviceKey
        {
            get { return selectedKey; }
        }
        #endregion Properties

        #region Selection
        /// <summary>
        /// Shows all PCI devices or the BRITETOR devices only.
        /// </summary>
        public void SelectDeviceType(SelectedPciDeviceType type)
        {
            selectedDeviceType = type;
            // The flag keeps the selector's handler from filling the list a second time; FillList
            // runs once below.
            updating = true;
            deviceTypeSelector.SelectedIndex = (int)type;
            updating = false;
            FillList();
        }

        /// <summary>
        /// Picks the device of the key: the device itself, or the device one of whose ports
        /// (subordinate keys) the key names.
        /// </summary>
        public void SelectItem(PdeDeviceKey key)
        {
            ListViewItem found = null;
            if (key != null)
            {
                foreach (ListViewItem item in deviceListView.Items)
                {
                    // A grey row marks a device that cannot be picked, and the fore colour is the
                    // only record of that. A key naming such a device selects nothing.
                    if (item.ForeColor != SystemColors.GrayText && KeyNames((PdeDeviceKey)item.Tag, key))
                    {
                        found = item;
                        break;
                    }
                }
            }
            // With the flag set, the list view's handler ignores the clear and the new selection.
            // SetSelectedKey then runs once and raises at most one SelectedDeviceChanged.
            updating = true;
            deviceListView.SelectedItems.Clear();
            if (found != null)
            {
                found.Selected = true;
                found.Focused = true;
                found.EnsureVisible();
            }
            updating = false;
            SetSelectedKey(found == null ? null : (PdeDeviceKey)found.Tag);
        }

        /// <summary>
        /// True if the key is the device's key or the key of one of its ports.
        /// </summary>
        private static bool KeyNames(PdeDeviceKey device, PdeDeviceKey key)
        {
            // Devices are matched by FullUserName, not by instance, so a key from another list
            // still finds its row.
            if (device.FullUserName == key.FullUserName)
            {
                return true;
            }
            if (device.SubordinateKeys != null)
            {
                foreach (PdeDeviceKey sub in device.SubordinateKeys)
                {
                    if (sub.FullUserName == key.FullUserName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void SetSelectedKey(PdeDeviceKey key)
        {
            // Fonts are refreshed on every call, but the event is raised only when the key differs
            // from the one held.
            bool changed = (key != selectedKey);
            selectedKey = key;
            UpdateItemFonts();
            if (changed && SelectedDeviceChanged != null)
            {
                SelectedDeviceChanged(this, EventArgs.Empty);
            }
        }

        private void deviceListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            PdeDeviceKey key = null;
            if (deviceListView.SelectedItems.Count > 0)
            {
                ListViewItem item = deviceListView.SelectedItems[0];
                // Clicking a grey row takes its highlight off and also clears the current pick,
                // since key stays null.
                if (item.ForeColor == SystemColors.GrayText)
                {
                    // a device that cannot be picked
                    updating = true;
                    item.Selected = false;
                    updating = false;
                }
                else
                {
                    key = (PdeDeviceKey)item.Tag;
                }
            }
            SetSelectedKey(key);
        }

        private void deviceTypeSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index -1 means nothing is chosen in the selector, which gives no device type.
            if (updating || deviceTypeSelector.SelectedIndex < 0)
            {
                return;
            }
            selectedDeviceType = (SelectedPciDeviceType)deviceTypeSelector.SelectedIndex;
            FillList();
        }
        #endregion Selection

        #region List
        /// <summary>
        /// One row per device shown; the device picked stays picked if it is still shown.
        /// </summary>
        private void FillList()
        {
            // The pick is saved before the rows are cleared, because the clear drops the
            // selection.
            PdeDeviceKey previous = selectedKey;
            ListViewItem selectedItem = null;
            // The flag keeps Items.Clear and the reselect below from reaching SetSelectedKey with
            // a half-built list.
            updating = true;
            deviceListView.BeginUpdate();
            deviceListView.Items.Clear();
            if (deviceKeyList != null)
            {
                foreach (PdeDeviceKey key in deviceKeyList)
                {
                    // This is computed in both views, because CanBePicked needs it too.
                    bool britetor = PdeDeviceUtil.IsSupportedBritetorDevice(key, key.IsI2cDevice);
                    if (selectedDeviceType == SelectedPciDeviceType.AllBritetorDevices && !britetor)
                    {
                        continue;
                    }
                    // The cells follow the column order Device, Chip Type, B:S:F, Host, Bus. For
                    // device 0x1A3 revision 2 on bus 3 slot 0 function 1, the first and third
                    // cells read "01A3-02" and "03:00:1".
                    ListViewItem item = new ListViewItem(new string[] {
                        key.PciDeviceId.ToString("X").PadLeft(4, '0') + "-" + key.PciRevision.ToString("X").PadLeft(2, '0'),
                        key.BritetorChipType,
                        string.Format("{0}:{1}:{2}", key.PciBus.ToString("X").PadLeft(2, '0'),
                            key.PciSlot.ToString("X").PadLeft(2, '0'), key.PciFunction.ToString("X")),
                        key.DeviceLoacation,
                        key.IsI2cDevice ? "I2C" : "PCIe" });
                    item.Tag = key;
                    // A device that became unpickable is never reselected, so the pick is dropped
                    // and the change is raised.
                    if (!CanBePicked(key, britetor))
                    {
                        item.ForeColor = SystemColors.GrayText;
                    }
                    else if (previous != null && previous.FullUserName == key.FullUserName)
                    {
                        selectedItem = item;
                    }
                    deviceListView.Items.Add(item);
                }
            }
            deviceListView.EndUpdate();
            if (selectedItem != null)
            {
                selectedItem.Selected = true;
            }
            updating = false;
            // The picked key becomes the new list's instance of the same device. UpdateItemFonts
            // relies on this, because it compares by reference.
            SetSelectedKey(selectedItem == null ? null : (PdeDeviceKey)selectedItem.Tag);
        }

        private bool CanBePicked(PdeDeviceKey key, bool britetor)
        {
            // The variable-address check applies only to BRITETOR devices; other devices pass it.
            if (disableForVariableAddressing && britetor && PdeDeviceUtil.EepromForTargetHasVariableSize(key))
            {
                return false;
            }
            if (checkForEeprom)
            {
                try
                {
                    // This asks the remote device manager once per row on every refill. A missing
                    // proxy, an absent EEPROM or any exception all make the row grey.
                    PdeDeviceProxy proxy = PdeMgrFactory.GetFactory().DeviceManager.GetRemoteDevice(key.FullUserName);
                    if (proxy == null || proxy.EepromPresent == PDE_EEPROM_STATUS.PDE_EEPROM_STATUS_NOT_PRESENT)
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        private void UpdateItemFonts()
        {
            Font rowFont = (itemFont != null) ? itemFont : deviceListView.Font;
            Font pickedFont = (selectedItemFont != null) ? selectedItemFont : new Font(rowFont, FontStyle.Bold);
            foreach (ListViewItem item in deviceListView.Items)
            {
                // Tag is an object, so == compares references. Only the instance taken from a row
                // matches, which is why selectedKey is always set from an item's Tag.
                item.Font = (selectedKey != null && item.Tag == selectedKey) ? pickedFont : rowFont;
            }
        }
        #endregion List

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
            this.deviceTypeSelector = new System.Windows.Forms.ComboBox();
            this.deviceListView = new System.Windows.Forms.ListView();
            this.deviceColumn = new System.Windows.Forms.ColumnHeader();
            this.chipTypeColumn = new System.Windows.Forms.ColumnHeader();
            this.locationColumn = new System.Windows.Forms.ColumnHeader();
            this.hostColumn = new System.Windows.Forms.ColumnHeader();
            this.busColumn = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // deviceTypeSelector
            // 
            this.deviceTypeSelector.Dock = System.Windows.Forms.DockStyle.Top;
            this.deviceTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.deviceTypeSelector.Name = "deviceTypeSelector";
            this.deviceTypeSelector.TabIndex = 0;
            this.deviceTypeSelector.Visible = false;
            // 
            // deviceListView
            // 
            this.deviceListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.deviceColumn,
            this.chipTypeColumn,
            this.locationColumn,
            this.hostColumn,
            this.busColumn});
            this.deviceListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceListView.Font = new System.Drawing.Font("Courier New", 9F);
            this.deviceListView.FullRowSelect = true;
            this.deviceListView.HideSelection = false;
            this.deviceListView.MultiSelect = false;
            this.deviceListView.Name = "deviceListView";
            this.deviceListView.TabIndex = 1;
            this.deviceListView.View = System.Windows.Forms.View.Details;
            // 
            // columns
            // 
            this.deviceColumn.Text = "Device";
            this.deviceColumn.Width = 80;
            this.chipTypeColumn.Text = "Chip Type";
            this.chipTypeColumn.Width = 80;
            this.locationColumn.Text = "B:S:F";
            this.locationColumn.Width = 70;
            this.hostColumn.Text = "Host";
            this.hostColumn.Width = 110;
            this.busColumn.Text = "Bus";
            this.busColumn.Width = 50;
            // 
            // PecRemoteDeviceList
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.deviceListView);
            this.Controls.Add(this.deviceTypeSelector);
            this.Name = "PecRemoteDeviceList";
            this.Size = new System.Drawing.Size(400, 300);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
