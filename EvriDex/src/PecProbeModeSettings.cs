/*
 * Shows and edits a device's probe mode configuration, one ProbeRow per entry in rows. The type of
 * row.Cfg decides which controls the row has and how ReadDevice, WriteDevice, GetRowValue and
 * SetRowValue treat it. The live constructor builds the rows with LoadConfiguration and then fills
 * them with ReadDevice. The file constructor only stores the dictionary, and the rows are built
 * later by FillForm. Apply writes every chosen value with a read-modify-write of its register,
 * then reads all values back. Field values are exchanged as uint, and a module's value as uint[]
 * {signal, port}, both for the device and for the .prb dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
    /// <summary>
    /// The "Configure Probe Mode" screen: the probe configuration of a device, one entry per
    /// probe mode control (PdeProbeModeCfgMgr.SetupMap: a bit field of a register, named
    /// choices) and per probe output (OutSetupMap: PdeProbeOutputObj / PdeProbeStationObj with
    /// named values, PdeProbeModuleObj with a signal and a port number), as the probe mode
    /// files of the device's family (Db/ of the current directory) describe them. On a device
    /// it shows the values read from the memory-mapped registers, Apply writes the choices back
    /// and Refresh reads them again; File > Save writes them to a probe configuration file
    /// (.prb: a Dictionary of entry name to value, and DeviceId), which File > Open shows
    /// off-line (FillForm).
    /// </summary>
    public class PecProbeModeSettings : PecUserFormControl
    {
        /// <summary>
        /// Key of the device id (int) in a probe configuration file.
        /// </summary>
        public const string DeviceIdKey = "DeviceId";

        /// <summary>
        /// One entry of the screen: its configuration object (null for an entry of a file whose
        /// device has no probe mode configuration) and the controls showing its value.
        /// </summary>
        private class ProbeRow
        {
            /// <summary>
            /// Used as the label text and as the key into the .prb dictionary, so a saved value
            /// finds its row again by this name.
            /// </summary>
            public string Name;
            /// <summary>
            /// Every other method dispatches on the runtime type of this object; a null Cfg makes a
            /// row display-only.
            /// </summary>
            public object Cfg;
            public ComboBox Choice;         // controls and outputs
            public NumericUpDown Signal;    // modules
            public NumericUpDown Port;      // modules
            public TextBox Text;            // entries without configuration
        }

        private IContainer components = null;
        private Label titleLabel;
        private Button applyButton;
        private FlowLayoutPanel rowPanel;

        private PdeDeviceKey deviceKey;
        /// <summary>
        /// 0 means no device is known yet (the title then shows "unknown device").
        /// </summary>
        private int deviceId;
        /// <summary>
        /// Stays invalid for a file without DeviceId, which makes FillForm skip LoadConfiguration.
        /// </summary>
        private PdeDeviceFamily family = PdeDeviceFamily.InvalidDeviceFamily;
        /// <summary>
        /// Only set by the file constructor. SaveProbeConfig takes the values of rows without Cfg
        /// from here.
        /// </summary>
        private Dictionary<string, object> settings;
        /// <summary>
        /// Holds the entries in display order; headers are only labels on the panel and are not in
        /// this list.
        /// </summary>
        private List<ProbeRow> rows = new List<ProbeRow>();

        /// <summary>
        /// The probe configuration of a device (REMOTE): read from the device.
        /// </summary>
        public PecProbeModeSettings(PdeDeviceKey deviceKey, PdeDeviceAccessMode mode)
        {
            InitializeComponent();
            this.deviceKey = deviceKey;
            // IsLive depends on this mode as well as on the device proxy.
            devMode = mode;
            if (mode != PdeDeviceAccessMode.OFFLINE)
            {
                SetDevice(PdeMgrFactory.GetFactory().DeviceManager.LoadDeviceObject(deviceKey, mode));
                // The PCI device id selects the probe mode files in LoadConfiguration and is shown
                // in the title.
                deviceId = deviceKey.PciDeviceId;
                family = deviceKey.DeviceFamily;
                // Must run before ReadDevice, which only walks the rows built here. Its exception
                // is not caught, so a device without probe mode files fails here.
                LoadConfiguration();
                ReadDevice();
            }
            // Runs last so that the Apply state sees the rows built above.
            UpdateTitle();
        }

        /// <summary>
        /// A probe configuration read from a file (OFFLINE); FillForm shows it.
        /// </summary>
        public PecProbeModeSettings(PdeDeviceKey deviceKey, PdeDeviceAccessMode mode, Dictionary<string, object> settings)
        {
            InitializeComponent();
            this.deviceKey = deviceKey;
            devMode = mode;
            this.settings = settings;
            // No rows exist yet and deviceId is 0 until FillForm runs.
            UpdateTitle();
        }

        #region Screen
        public override string Status
        {
            get { return titleLabel.Text; }
        }

        public override IEnumerable<PdeDeviceAccessType> AccessTypeList
        {
            get { return new PdeDeviceAccessType[] { PdeDeviceAccessType.CFG_PROBE_MODE, PdeDeviceAccessType.TXT }; }
        }

        /// <summary>
        /// Reads the probe configuration from the device again.
        /// </summary>
        public override void RefreshForm()
        {
            // Off-line screens have nothing to re-read, so Refresh does nothing there.
            if (IsLive)
            {
                ReadDevice();
            }
        }

        /// <summary>
        /// The settings as text lines: the device, then "name\tvalue" per entry.
        /// </summary>
        public override List<object> DumpData()
        {
            List<object> lines = new List<object>();
            lines.Add("Probe Mode Settings");
            // The id is written in hex, so 0x1A2B gives "DeviceId-1A2B".
            lines.Add("DeviceId-" + deviceId.ToString("X"));
            foreach (ProbeRow row in rows)
            {
                // An unchosen entry dumps as an empty value.
                lines.Add(row.Name + "\t" + RowText(row));
            }
            return lines;
        }

        private bool IsLive
        {
            get { return deviceProxy != null && devMode != PdeDeviceAccessMode.OFFLINE; }
        }

        private void UpdateTitle()
        {
            // A file screen names the file by the last part of the key's DeviceLoacation.
            string source = IsLive ? deviceKey.FullName : ((deviceKey != null) ? Path.GetFileName(deviceKey.DeviceLoacation) : "");
            string device = (deviceId != 0) ? "PEX " + deviceId.ToString("X") : "unknown device";
            titleLabel.Text = "Probe Mode Settings - " + device + " (" + source + ")";
            // Writing needs a live device and at least one entry.
            applyButton.Enabled = IsLive && rows.Count > 0;
        }
        #endregion Screen

        #region Configuration
        /// <summary>
        /// Shows the probe configuration read from a file: the entries of the device named in it,
        /// set to the file's values; a file of a device without probe mode configuration shows
        /// its entries as they are.
        /// </summary>
        public void FillForm()
        {
            // A live screen has no file dictionary.
            if (settings == null)
            {
                return;
            }
            if (settings.ContainsKey(DeviceIdKey))
            {
                // The family is derived from the id, so a file whose id maps to no family is shown
                // as plain entries.
                deviceId = Convert.ToInt32(settings[DeviceIdKey]);
                family = PdeDeviceUtil.DetermineDeviceFamily((PdeDeviceTypes)deviceId);
            }
            bool configured = false;
            // Any load failure is swallowed; the file's entries are shown as they are.
            if (family != PdeDeviceFamily.InvalidDeviceFamily)
            {
                try
                {
                    LoadConfiguration();
                    configured = true;
                }
                catch (Exception)
                {
                    // shown below as plain entries
                }
            }
            if (!configured)
            {
                // Clears entries left from an earlier FillForm call; a failed LoadConfiguration
                // throws before it clears anything.
                ClearRows();
                foreach (KeyValuePair<string, object> entry in settings)
                {
                    if (entry.Key != DeviceIdKey)
                    {
                        ProbeRow row = new ProbeRow();
                        row.Name = entry.Key;
                        // Read-only, with Cfg left null, so SetRowValue below skips it and
                        // SaveProbeConfig copies its stored value unchanged.
                        row.Text = new TextBox();
                        row.Text.ReadOnly = true;
                        row.Text.Text = ValueText(entry.Value);
                        AddRow(row, row.Text);
                    }
                }
            }
            // File keys that match no row are ignored. Rows missing from the file stay unchosen,
            // or at 0 for modules.
            foreach (ProbeRow row in rows)
            {
                if (row.Cfg != null && settings.ContainsKey(row.Name))
                {
                    SetRowValue(row, settings[row.Name]);
                }
            }
            UpdateTitle();
        }

        /// <summary>
        /// Writes the settings shown to a probe configuration file (.prb).
        /// </summary>
        public void SaveProbeConfig(string fileName)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data[DeviceIdKey] = deviceId;
            foreach (ProbeRow row in rows)
            {
                // Rows without Cfg exist only when built from settings, so the lookup finds their
                // stored value.
                object value = (row.Cfg == null) ? settings[row.Name] : GetRowValue(row);
                // Unchosen entries are left out, so reopening the file leaves them unchosen.
                if (value != null)
                {
                    data[row.Name] = value;
                }
            }
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                // BinaryFormatter needs every value to be serializable; int, uint and uint[] are.
                new BinaryFormatter().Serialize(fs, data);
            }
        }

        /// <summary>
        /// One entry per probe mode control and per probe output of the device's family.
        /// </summary>
        private void LoadConfiguration()
        {
            PdeProbeModeCfgMgr cfgMgr = new PdeProbeModeCfgMgr(family);
            try
            {
                cfgMgr.Load((uint)deviceId);
                // Null maps are treated like missing files so that callers only see one kind of
                // failure.
                if (cfgMgr.SetupMap == null || cfgMgr.OutSetupMap == null)
                {
                    throw new FileNotFoundException("The probe mode files could not be opened.");
                }
            }
            catch (Exception e)
            {
                // Wraps every failure in a single message; FillForm catches it, but the live
                // constructor does not.
                throw new Exception("There is no probe mode configuration for the " + family +
                    " (the probe mode files in Db/ of the current directory could not be read).", e);
            }

            // Clearing only after a successful load keeps the current entries if loading fails.
            ClearRows();
            AddHeader("Probe Mode");
            foreach (KeyValuePair<string, PdeProbeModeCfgControlObj> entry in cfgMgr.SetupMap)
            {
                ProbeRow row = new ProbeRow();
                row.Name = entry.Key;
                row.Cfg = entry.Value;
                // The choice items are the control's Names, and GetRowValue maps the chosen index
                // into Values, so the two arrays must line up.
                row.Choice = NewChoice(entry.Value.Names);
                AddRow(row, row.Choice);
            }
            AddHeader("Probe Outputs");
            foreach (KeyValuePair<string, PdeProbeBaseObj> entry in cfgMgr.OutSetupMap)
            {
                ProbeRow row = new ProbeRow();
                row.Name = entry.Key;
                row.Cfg = entry.Value;
                // A module selects two fields, so it gets two number boxes, each limited to the
                // width of its bit range.
                if (entry.Value is PdeProbeModuleObj)
                {
                    PdeProbeModuleObj module = (PdeProbeModuleObj)entry.Value;
                    row.Signal = NewNumber(module.SignalSelBitRange);
                    row.Port = NewNumber(module.PortSelBitRange);
                    FlowLayoutPanel pair = new FlowLayoutPanel();
                    pair.AutoSize = true;
                    pair.Margin = new Padding(0);
                    pair.Controls.Add(NewLabel("Signal", 45));
                    pair.Controls.Add(row.Signal);
                    pair.Controls.Add(NewLabel("Port", 35));
                    pair.Controls.Add(row.Port);
                    AddRow(row, pair);
                }
                else
                {
                    // Every output that is not a module, station objects included, is handled as a
                    // PdeProbeOutputObj with named values.
                    PdeNameValuePair[] values = ((PdeProbeOutputObj)entry.Value).Values;
                    string[] names = new string[values.Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        names[i] = values[i].Name;
                    }
                    row.Choice = NewChoice(names);
                    AddRow(row, row.Choice);
                }
            }
        }
        #endregion Configuration

        #region Device
        /// <summary>
        /// Shows the value of every entry read from the device.
        /// </summary>
        private void ReadDevice()
        {
            // Rows without Cfg match none of the branches and keep their text.
            foreach (ProbeRow row in rows)
            {
                if (row.Cfg is PdeProbeModeCfgControlObj)
                {
                    PdeProbeModeCfgControlObj ctl = (PdeProbeModeCfgControlObj)row.Cfg;
                    // For BitRange 4..6 the mask is 0x70, so a register of 0x15 gives (0x15 &
                    // 0x70) >> 4 = 1.
                    SetRowValue(row, ReadField(ControlAddress(ctl), ctl.BitRange, ControlMask(ctl)));
                }
                else if (row.Cfg is PdeProbeModuleObj)
                {
                    PdeProbeModuleObj module = (PdeProbeModuleObj)row.Cfg;
                    // The order {signal, port} matches GetRowValue and WriteDevice.
                    SetRowValue(row, new uint[] {
                        ReadField(module.SignalSelAddress, module.SignalSelBitRange, module.SignalSelBaseMask),
                        ReadField(module.PortSelAddress, module.PortSelBitRange, module.PortSelBaseMask) });
                }
                else if (row.Cfg is PdeProbeOutputObj)
                {
                    PdeProbeOutputObj output = (PdeProbeOutputObj)row.Cfg;
                    SetRowValue(row, ReadField(output.Address, output.BitRange, output.BaseMask));
                }
            }
        }

        /// <summary>
        /// Writes the value chosen for every entry into its bit field of the device; a field
        /// with an update register is then latched: a station output or module sets the update
        /// bits, an output writes the same field into the update register.
        /// </summary>
        private void WriteDevice()
        {
            foreach (ProbeRow row in rows)
            {
                // An unchosen entry leaves its bits on the device untouched.
                object value = GetRowValue(row);
                if (value == null)
                {
                    continue;
                }
                if (row.Cfg is PdeProbeModeCfgControlObj)
                {
                    PdeProbeModeCfgControlObj ctl = (PdeProbeModeCfgControlObj)row.Cfg;
                    // GetRowValue returns a boxed uint for controls, so this unboxing matches.
                    WriteField(ControlAddress(ctl), ctl.BitRange, ControlMask(ctl), (uint)value);
                }
                else if (row.Cfg is PdeProbeModuleObj)
                {
                    PdeProbeModuleObj module = (PdeProbeModuleObj)row.Cfg;
                    uint[] pair = (uint[])value;
                    WriteField(module.SignalSelAddress, module.SignalSelBitRange, module.SignalSelBaseMask, pair[0]);
                    // Each field is latched right after it is written, signal first and then port.
                    SetUpdateBits(module.UpdateSignalSelAddress, module.UpdateSignalSelBaseMask);
                    WriteField(module.PortSelAddress, module.PortSelBitRange, module.PortSelBaseMask, pair[1]);
                    SetUpdateBits(module.UpdatePortSelAddress, module.UpdatePortSelBaseMask);
                }
                else if (row.Cfg is PdeProbeOutputObj)
                {
                    PdeProbeOutputObj output = (PdeProbeOutputObj)row.Cfg;
                    WriteField(output.Address, output.BitRange, output.BaseMask, (uint)value);
                    // A station sets its update mask bits. A plain output with a nonzero update
                    // address gets the same value written into the same field of that register.
                    if (output is PdeProbeStationObj)
                    {
                        SetUpdateBits(output.UpdateRegAddress, ((PdeProbeStationObj)output).UpdateBaseMask);
                    }
                    else if (output.UpdateRegAddress != 0)
                    {
                        WriteField(output.UpdateRegAddress, output.BitRange, output.BaseMask, (uint)value);
                    }
                }
            }
        }

        private static uint ControlAddress(PdeProbeModeCfgControlObj ctl)
        {
            // The address text must be plain hex digits; NumberStyles.HexNumber does not accept a
            // "0x" prefix.
            return uint.Parse(ctl.RegisterAddress, NumberStyles.HexNumber);
        }

        private static uint ControlMask(PdeProbeModeCfgControlObj ctl)
        {
            // A configured mask overrides the one derived from the bit range.
            if (ctl.BaseMask != 0)
            {
                return ctl.BaseMask;
            }
            int bits = ctl.BitRange.High - ctl.BitRange.Low + 1;
            // For Low 4 and High 6, bits is 3, so the mask is 0x7 << 4 = 0x70. The 32-bit case is
            // special because C# masks the shift count to 5 bits, so 1u << 32 would give 1.
            return ((bits >= 32) ? 0xFFFFFFFF : ((1u << bits) - 1)) << ctl.BitRange.Low;
        }

        private uint ReadField(uint address, BitAddressRange range, uint mask)
        {
            // The range must start at the mask's lowest bit, or the shifted value is misplaced.
            return (deviceProxy.ReadMmapRegisterDirect(address) & mask) >> range.Low;
        }

        private void WriteField(uint address, BitAddressRange range, uint mask, uint value)
        {
            uint reg = deviceProxy.ReadMmapRegisterDirect(address);
            // Bits outside the mask keep their device value, and value bits that overflow the
            // field are cut off. For reg 0xFF, mask 0x70 and value 2 the result is 0x8F | 0x20 =
            // 0xAF.
            reg = (reg & ~mask) | ((value << range.Low) & mask);
            deviceProxy.WriteMmapRegister(address, reg);
        }

        private void SetUpdateBits(uint address, uint mask)
        {
            // Address 0 means the field has no update register.
            if (address != 0)
            {
                deviceProxy.WriteMmapRegister(address, deviceProxy.ReadMmapRegisterDirect(address) | mask);
            }
        }

        private void applyButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Reading back after the write shows what the device actually holds. If an
                // exception stops the write partway, some entries may already be written.
                WriteDevice();
                ReadDevice();
                PecFormManager.Mgr.ProgressBar.StatusMessage = "Probe mode settings written.";
            }
            catch (Exception ex)
            {
                PdeLogHandler.logger.logError("Unable to write the probe mode settings.", ex);
            }
        }
        #endregion Device

        #region Values
        /// <summary>
        /// The value of an entry: uint (field value) or uint[] {signal, port} for a module;
        /// null if nothing is chosen.
        /// </summary>
        private static object GetRowValue(ProbeRow row)
        {
            if (row.Cfg is PdeProbeModeCfgControlObj)
            {
                int i = row.Choice.SelectedIndex;
                // Values holds hex strings in the same order as the choice items.
                return (i < 0) ? null : (object)uint.Parse(((PdeProbeModeCfgControlObj)row.Cfg).Values[i], NumberStyles.HexNumber);
            }
            if (row.Cfg is PdeProbeModuleObj)
            {
                // The boxes are limited to 0..Maximum, so the decimal always fits in a uint.
                return new uint[] { (uint)row.Signal.Value, (uint)row.Port.Value };
            }
            if (row.Cfg is PdeProbeOutputObj)
            {
                int i = row.Choice.SelectedIndex;
                return (i < 0) ? null : (object)Convert.ToUInt32(((PdeProbeOutputObj)row.Cfg).Values[i].Value);
            }
            return null;
        }

        /// <summary>
        /// Shows a value in an entry; a value that none of its choices has leaves it unchosen.
        /// </summary>
        private static void SetRowValue(ProbeRow row, object value)
        {
            if (row.Cfg is PdeProbeModuleObj)
            {
                uint[] pair = (uint[])value;
                // Clamped because NumericUpDown.Value throws for values above Maximum, which a
                // file or register value could exceed.
                row.Signal.Value = Math.Min(pair[0], row.Signal.Maximum);
                row.Port.Value = Math.Min(pair[1], row.Port.Maximum);
                return;
            }
            // Accepts both a uint read from the device and a number stored in a file.
            uint field = Convert.ToUInt32(value);
            int index = -1;
            if (row.Cfg is PdeProbeModeCfgControlObj)
            {
                string[] values = ((PdeProbeModeCfgControlObj)row.Cfg).Values;
                // The first matching value wins if two choices share a value.
                for (int i = 0; i < values.Length && index < 0; i++)
                {
                    if (uint.Parse(values[i], NumberStyles.HexNumber) == field)
                    {
                        index = i;
                    }
                }
            }
            else
            {
                PdeNameValuePair[] values = ((PdeProbeOutputObj)row.Cfg).Values;
                for (int i = 0; i < values.Length && index < 0; i++)
                {
                    if (Convert.ToUInt32(values[i].Value) == field)
                    {
                        index = i;
                    }
                }
            }
            // -1 clears the choice when no value matched.
            row.Choice.SelectedIndex = index;
        }

        private static string RowText(ProbeRow row)
        {
            if (row.Choice != null)
            {
                // Text of an unchosen box would be empty anyway, but the index check states it
                // explicitly.
                return (row.Choice.SelectedIndex < 0) ? "" : row.Choice.Text;
            }
            if (row.Signal != null)
            {
                return "Signal " + row.Signal.Value + " Port " + row.Port.Value;
            }
            // Only rows built from file entries reach this line; every other row has a choice or
            // number boxes.
            return row.Text.Text;
        }

        private static string ValueText(object value)
        {
            if (value is uint[])
            {
                uint[] pair = (uint[])value;
                // Same text as RowText gives for a module row.
                return "Signal " + pair[0] + " Port " + pair[1];
            }
            return (value == null) ? "" : value.ToString();
        }
        #endregion Values

        #region Entries
        private void ClearRows()
        {
            rows.Clear();
            // The header labels are removed from the panel too, since they live only on the panel.
            rowPanel.Controls.Clear();
        }

        private void AddHeader(string text)
        {
            Label header = NewLabel(text, 400);
            header.Font = new Font(Font, FontStyle.Bold);
            header.Margin = new Padding(3, 12, 3, 3);
            rowPanel.Controls.Add(header);
            // The flow break keeps the header on its own line in the left-to-right panel.
            rowPanel.SetFlowBreak(header, true);
        }

        private void AddRow(ProbeRow row, Control valueControl)
        {
            rows.Add(row);
            // Label and value control form one line; the break after the value starts the next
            // entry.
            rowPanel.Controls.Add(NewLabel(row.Name, 200));
            rowPanel.Controls.Add(valueControl);
            rowPanel.SetFlowBreak(valueControl, true);
        }

        private static Label NewLabel(string text, int width)
        {
            Label label = new Label();
            label.Text = text;
            label.Width = width;
            label.TextAlign = ContentAlignment.MiddleLeft;
            return label;
        }

        private static ComboBox NewChoice(string[] names)
        {
            ComboBox box = new ComboBox();
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            box.Width = 200;
            box.Items.AddRange(names);
            return box;
        }

        private static NumericUpDown NewNumber(BitAddressRange range)
        {
            NumericUpDown number = new NumericUpDown();
            number.Width = 60;
            number.Minimum = 0;
            int bits = range.High - range.Low + 1;
            // Uses the same width rule as ControlMask, so a 3-bit range allows 0..7.
            number.Maximum = (bits >= 32) ? uint.MaxValue : (1u << bits) - 1;
            return number;
        }
        #endregion Entries

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Title and Apply button sit on top; the scrolling row panel below is anchored on all
        /// sides so it grows with the screen.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.applyButton = new System.Windows.Forms.Button();
            this.rowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.titleLabel.Location = new System.Drawing.Point(8, 8);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(480, 22);
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // applyButton
            // 
            this.applyButton.Location = new System.Drawing.Point(500, 7);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(90, 24);
            this.applyButton.Text = "Apply";
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // rowPanel
            // 
            this.rowPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.rowPanel.AutoScroll = true;
            this.rowPanel.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.rowPanel.Location = new System.Drawing.Point(8, 36);
            this.rowPanel.Name = "rowPanel";
            this.rowPanel.Size = new System.Drawing.Size(600, 420);
            // 
            // PecProbeModeSettings
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.rowPanel);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.titleLabel);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "PecProbeModeSettings";
            this.Size = new System.Drawing.Size(616, 464);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
