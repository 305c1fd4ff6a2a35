/*
 * Host addresses are kept as strings in the list box: AddHost writes them and HostAddresses parses
 * them back into IPAddress values. Search uses that list in a fixed order. It saves the hosts to
 * the settings, listens to the device manager's status messages, and runs the optional I2C scan on
 * each host. It then finds the devices, refreshes the remote device set and reports per host.
 * Finally it hands the keys to the form manager. Every message goes to the read-only results box
 * through AddResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

using PdeDeviceLib;
using PdeManager;
using TorraZo;

namespace EvriDex
{
    /// <summary>
    /// The "Remote Device Search" screen (Tools > Find (I2C) Devices): the user lists the
    /// hosts to search (kept in the application settings, IPAddressList; at first this
    /// machine) and, to reach a device through I2C, the I2C port, slave address and clock
    /// rate that each host's device library scans (PdeRemLib.ScanI2cSlaveDevice). Search runs
    /// the device manager's FindRemoteDevices on the hosts, makes the devices found the remote
    /// devices and lists them in the "Devices Found" explorer. What each step gives (devices
    /// found, a host that does not answer, a slave address the library refuses) is written
    /// to the results pane.
    /// </summary>
    public class PecRemoteSearchForm : PecUserFormControl
    {
        private IContainer components = null;
        private PecGradientLabel titleLabel;
        private GroupBox hostsGroupBox;
        private ListBox hostListBox;
        private TextBox hostTextBox;
        private Button addHostButton;
        private Button removeHostButton;
        private GroupBox i2cGroupBox;
        private CheckBox i2cCheckBox;
        private Label i2cPortLabel;
        private NumericUpDown i2cPortUpDown;
        private Label slaveAddressLabel;
        private NumericUpDown slaveAddressUpDown;
        private Label clockLabel;
        private NumericUpDown clockUpDown;
        private Button searchButton;
        private Label resultLabel;
        private TextBox resultTextBox;

        public PecRemoteSearchForm()
        {
            InitializeComponent();
            deviceOp = DeviceOperations.SearchRemoteDevices;
            InitializeFormControls();
            addHostButton.Click += new EventHandler(addHostButton_Click);
            removeHostButton.Click += new EventHandler(removeHostButton_Click);
            hostTextBox.KeyDown += new KeyEventHandler(hostTextBox_KeyDown);
            hostListBox.SelectedIndexChanged += new EventHandler(hostListBox_SelectedIndexChanged);
            i2cCheckBox.CheckedChanged += new EventHandler(i2cCheckBox_CheckedChanged);
            searchButton.Click += new EventHandler(searchButton_Click);
        }

        /// <summary>
        /// The hosts of the settings, this machine if there are none.
        /// </summary>
        private void InitializeFormControls()
        {
            List<IPAddress> hosts = (List<IPAddress>)PdeMgrFactory.GetFactory().SettingMgr.GetObjectByKey(
                PdeApplicationSettingMgr.ApplicationSettingType.IPAddressList.ToString());
            hostListBox.Items.Clear();
            if (hosts == null || hosts.Count == 0)
            {
                hostListBox.Items.Add(IPAddress.Loopback.ToString());
            }
            else
            {
                foreach (IPAddress ip in hosts)
                {
                    hostListBox.Items.Add(ip.ToString());
                }
            }
            // The refilled list has no selection, so Remove starts disabled. The I2C inputs are
            // synced with the check box.
            removeHostButton.Enabled = false;
            EnableI2cControls();
        }

        public override string Status
        {
            get { return "Search the remote hosts for devices."; }
        }

        /// <summary>
        /// Reloads the hosts from the settings. Hosts added or removed since the last Search are
        /// lost, because only Search saves the list.
        /// </summary>
        public override void RefreshForm()
        {
            InitializeFormControls();
        }

        #region Hosts
        private void addHostButton_Click(object sender, EventArgs e)
        {
            AddHost(hostTextBox.Text.Trim());
        }

        private void hostTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                AddHost(hostTextBox.Text.Trim());
            }
        }

        /// <summary>
        /// Adds a host given by its address or name.
        /// </summary>
        private void AddHost(string host)
        {
            // The callers trim the text, so input of only spaces stops here.
            if (host == "")
            {
                return;
            }
            IPAddress ip = null;
            if (!IPAddress.TryParse(host, out ip))
            {
                try
                {
                    foreach (IPAddress address in Dns.GetHostAddresses(host))
                    {
                        if (address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ip = address;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On a lookup failure or no IPv4 address, the text box keeps the text so it
                    // can be corrected.
                    AddResult("Host " + host + " not found: " + ex.Message);
                    return;
                }
                if (ip == null)
                {
                    AddResult("Host " + host + " has no IPv4 address.");
                    return;
                }
            }
            // Duplicates are compared by their string form. The text box is cleared both when the
            // host is added and when it is already listed.
            if (!hostListBox.Items.Contains(ip.ToString()))
            {
                hostListBox.Items.Add(ip.ToString());
            }
            hostTextBox.Text = "";
        }

        private void removeHostButton_Click(object sender, EventArgs e)
        {
            if (hostListBox.SelectedIndex >= 0)
            {
                hostListBox.Items.RemoveAt(hostListBox.SelectedIndex);
            }
        }

        private void hostListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            removeHostButton.Enabled = (hostListBox.SelectedIndex >= 0);
        }

        private List<IPAddress> HostAddresses()
        {
            List<IPAddress> hosts = new List<IPAddress>();
            foreach (object item in hostListBox.Items)
            {
                // Every entry was produced by IPAddress.ToString in this class, so Parse gets text
                // in a form it reads.
                hosts.Add(IPAddress.Parse((string)item));
            }
            return hosts;
        }
        #endregion Hosts

        #region Search
        private void i2cCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            EnableI2cControls();
        }

        /// <summary>
        /// The three values are read only in Search, and only when the box is checked.
        /// </summary>
        private void EnableI2cControls()
        {
            i2cPortUpDown.Enabled = i2cCheckBox.Checked;
            slaveAddressUpDown.Enabled = i2cCheckBox.Checked;
            clockUpDown.Enabled = i2cCheckBox.Checked;
        }

        private void searchButton_Click(object sender, EventArgs e)
        {
            Search();
        }

        /// <summary>
        /// Searches the hosts listed (after the I2C scan, if asked for), makes the devices
        /// found the remote devices and lists them in the "Devices Found" explorer. The
        /// hosts become the hosts of the settings.
        /// </summary>
        public void Search()
        {
            List<IPAddress> hosts = HostAddresses();
            // An empty list returns before the settings are written, so the saved host list is
            // left as it was.
            if (hosts.Count == 0)
            {
                AddResult("No host to search: add one.");
                return;
            }
            PdeMgrFactory factory = PdeMgrFactory.GetFactory();
            // The hosts are saved before anything is searched, so they are kept even if the search
            // later throws.
            factory.SettingMgr.InsertObjectAtKey(PdeApplicationSettingMgr.ApplicationSettingType.IPAddressList, hosts);
            PdeDeviceManager devMan = factory.DeviceManager;

            Cursor = Cursors.WaitCursor;
            searchButton.Enabled = false;
            // The delegate is held in a local so that the same instance can be removed in finally.
            // Otherwise each Search would add one more subscription and every status message would
            // be written once more per earlier search.
            PdeDbMgrBase.StatusMessageUpdate statusHandler = new PdeDbMgrBase.StatusMessageUpdate(devMan_MessageStatusChanged);
            devMan.MessageStatusChanged += statusHandler;
            try
            {
                // The I2C probe runs per host before FindRemoteDevices, so its results lines come
                // first.
                if (i2cCheckBox.Checked)
                {
                    foreach (IPAddress ip in hosts)
                    {
                        ScanI2cSlave(devMan, ip);
                    }
                }
                PdeDeviceKey[] found = devMan.FindRemoteDevices(hosts, 0, 100, false);
                // The devices found must become the remote devices before RemoteDeviceKeys is read
                // below.
                devMan.RefreshRemoteDevicesFromDevicesFound();
                foreach (IPAddress ip in hosts)
                {
                    ReportDevicesFound(ip, found);
                }

                // Gives the keys to the form manager and brings the Devices Found tool window to
                // the front.
                PecFormManager.Mgr.RemoteDeviceList = devMan.RemoteDeviceKeys;
                PecBarCmdManager.Singleton.DeviceWindowContainer.SelectedToolWindow =
                    PecBarCmdManager.Singleton.DecicesFoundToolWindow;
            }
            finally
            {
                // The button, the cursor and the subscription are restored even when the search
                // throws. The exception still propagates to the caller.
                devMan.MessageStatusChanged -= statusHandler;
                searchButton.Enabled = true;
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Asks the host's device library for the I2C slave device of the port and address.
        /// </summary>
        private void ScanI2cSlave(PdeDeviceManager devMan, IPAddress ip)
        {
            // The up-down values are decimals. Their maximums (65535 for port and address, 10000
            // for clock) fit the casts. The address box is hexadecimal, so a shown 50 is 0x50 = 80
            // and is written "0x50".
            UInt16 slaveAddress = (UInt16)slaveAddressUpDown.Value;
            UInt32 i2cPort = (UInt32)i2cPortUpDown.Value;
            UInt32 clockRate = (UInt32)clockUpDown.Value;
            string where = "I2C port " + i2cPort + ", slave address 0x" + slaveAddress.ToString("X2") + " on " + ip;
            try
            {
                // Any code other than BRITETOR_SUCCESS is reported by its enum name. An exception
                // from getting the library or scanning is reported as the host not answering, and
                // the next host is tried.
                RETURN_CODE rc = devMan.GetRemoteLib(ip).ScanI2cSlaveDevice(slaveAddress, i2cPort, clockRate);
                if (rc == RETURN_CODE.BRITETOR_SUCCESS)
                {
                    AddResult("Device found at " + where + ".");
                }
                else
                {
                    AddResult("No device at " + where + ": " + rc.ToString());
                }
            }
            catch (Exception ex)
            {
                AddResult("Host " + ip + " does not answer: " + ex.Message);
            }
        }

        private void ReportDevicesFound(IPAddress ip, PdeDeviceKey[] found)
        {
            List<string> devices = new List<string>();
            foreach (PdeDeviceKey key in found)
            {
                // A key counts for a host only when its location string equals the host's address
                // text, so a key located under a name or another form is reported for no host. A
                // device 0x8532 with revision 0x1 is listed as "8532-01".
                if (key.DeviceLoacation == ip.ToString())
                {
                    devices.Add(key.PciDeviceId.ToString("X").PadLeft(4, '0') + "-" + key.PciRevision.ToString("X").PadLeft(2, '0')
                        + (key.IsI2cDevice ? " (I2C)" : ""));
                }
            }
            AddResult(devices.Count + " device(s) found on " + ip + (devices.Count > 0 ? ": " + string.Join(", ", devices.ToArray()) : "."));
        }

        /// <summary>
        /// Only the message text is written; the state argument is ignored.
        /// </summary>
        private void devMan_MessageStatusChanged(string state, string msg)
        {
            AddResult(msg);
        }

        private void AddResult(string line)
        {
            // AppendText adds the line at the end and scrolls the box to it.
            resultTextBox.AppendText(line + Environment.NewLine);
        }
        #endregion Search

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// The clock rate box starts at 100 and stays between 1 and 10000, so ScanI2cSlave never
        /// passes a zero clock rate. The slave address box shows and accepts hexadecimal.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new PecGradientLabel();
            this.hostsGroupBox = new System.Windows.Forms.GroupBox();
            this.hostListBox = new System.Windows.Forms.ListBox();
            this.hostTextBox = new System.Windows.Forms.TextBox();
            this.addHostButton = new System.Windows.Forms.Button();
            this.removeHostButton = new System.Windows.Forms.Button();
            this.i2cGroupBox = new System.Windows.Forms.GroupBox();
            this.i2cCheckBox = new System.Windows.Forms.CheckBox();
            this.i2cPortLabel = new System.Windows.Forms.Label();
            this.i2cPortUpDown = new System.Windows.Forms.NumericUpDown();
            this.slaveAddressLabel = new System.Windows.Forms.Label();
            this.slaveAddressUpDown = new System.Windows.Forms.NumericUpDown();
            this.clockLabel = new System.Windows.Forms.Label();
            this.clockUpDown = new System.Windows.Forms.NumericUpDown();
            this.searchButton = new System.Windows.Forms.Button();
            this.resultLabel = new System.Windows.Forms.Label();
            this.resultTextBox = new System.Windows.Forms.TextBox();
            this.hostsGroupBox.SuspendLayout();
            this.i2cGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.i2cPortUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.slaveAddressUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clockUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Flat;
            this.titleLabel.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
            this.titleLabel.GradientColorTwo = System.Drawing.Color.LightGray;
            this.titleLabel.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.titleLabel.Location = new System.Drawing.Point(0, 0);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(620, 19);
            this.titleLabel.Text = "Search Hosts for Devices";
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // hostsGroupBox
            // 
            this.hostsGroupBox.Controls.Add(this.hostListBox);
            this.hostsGroupBox.Controls.Add(this.hostTextBox);
            this.hostsGroupBox.Controls.Add(this.addHostButton);
            this.hostsGroupBox.Controls.Add(this.removeHostButton);
            this.hostsGroupBox.Location = new System.Drawing.Point(10, 28);
            this.hostsGroupBox.Name = "hostsGroupBox";
            this.hostsGroupBox.Size = new System.Drawing.Size(300, 150);
            this.hostsGroupBox.TabIndex = 0;
            this.hostsGroupBox.TabStop = false;
            this.hostsGroupBox.Text = "Hosts (IP address)";
            // 
            // hostListBox
            // 
            this.hostListBox.Font = new System.Drawing.Font("Courier New", 9F);
            this.hostListBox.Location = new System.Drawing.Point(10, 20);
            this.hostListBox.Name = "hostListBox";
            this.hostListBox.Size = new System.Drawing.Size(150, 120);
            this.hostListBox.TabIndex = 0;
            // 
            // hostTextBox
            // 
            this.hostTextBox.Location = new System.Drawing.Point(170, 20);
            this.hostTextBox.Name = "hostTextBox";
            this.hostTextBox.Size = new System.Drawing.Size(120, 20);
            this.hostTextBox.TabIndex = 1;
            // 
            // addHostButton
            // 
            this.addHostButton.Location = new System.Drawing.Point(170, 48);
            this.addHostButton.Name = "addHostButton";
            this.addHostButton.Size = new System.Drawing.Size(120, 24);
            this.addHostButton.TabIndex = 2;
            this.addHostButton.Text = "Add Host";
            // 
            // removeHostButton
            // 
            this.removeHostButton.Location = new System.Drawing.Point(170, 78);
            this.removeHostButton.Name = "removeHostButton";
            this.removeHostButton.Size = new System.Drawing.Size(120, 24);
            this.removeHostButton.TabIndex = 3;
            this.removeHostButton.Text = "Remove Host";
            // 
            // i2cGroupBox
            // 
            this.i2cGroupBox.Controls.Add(this.i2cCheckBox);
            this.i2cGroupBox.Controls.Add(this.i2cPortLabel);
            this.i2cGroupBox.Controls.Add(this.i2cPortUpDown);
            this.i2cGroupBox.Controls.Add(this.slaveAddressLabel);
            this.i2cGroupBox.Controls.Add(this.slaveAddressUpDown);
            this.i2cGroupBox.Controls.Add(this.clockLabel);
            this.i2cGroupBox.Controls.Add(this.clockUpDown);
            this.i2cGroupBox.Location = new System.Drawing.Point(320, 28);
            this.i2cGroupBox.Name = "i2cGroupBox";
            this.i2cGroupBox.Size = new System.Drawing.Size(300, 150);
            this.i2cGroupBox.TabIndex = 1;
            this.i2cGroupBox.TabStop = false;
            this.i2cGroupBox.Text = "I2C";
            // 
            // i2cCheckBox
            // 
            this.i2cCheckBox.Location = new System.Drawing.Point(10, 20);
            this.i2cCheckBox.Name = "i2cCheckBox";
            this.i2cCheckBox.Size = new System.Drawing.Size(280, 22);
            this.i2cCheckBox.TabIndex = 0;
            this.i2cCheckBox.Text = "Scan for an I2C slave device";
            // 
            // i2cPortLabel
            // 
            this.i2cPortLabel.Location = new System.Drawing.Point(10, 52);
            this.i2cPortLabel.Name = "i2cPortLabel";
            this.i2cPortLabel.Size = new System.Drawing.Size(150, 20);
            this.i2cPortLabel.Text = "I2C port:";
            this.i2cPortLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // i2cPortUpDown
            // 
            this.i2cPortUpDown.Location = new System.Drawing.Point(170, 52);
            this.i2cPortUpDown.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.i2cPortUpDown.Name = "i2cPortUpDown";
            this.i2cPortUpDown.Size = new System.Drawing.Size(110, 20);
            this.i2cPortUpDown.TabIndex = 1;
            // 
            // slaveAddressLabel
            // 
            this.slaveAddressLabel.Location = new System.Drawing.Point(10, 82);
            this.slaveAddressLabel.Name = "slaveAddressLabel";
            this.slaveAddressLabel.Size = new System.Drawing.Size(150, 20);
            this.slaveAddressLabel.Text = "Slave address (hex):";
            this.slaveAddressLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // slaveAddressUpDown
            // 
            this.slaveAddressUpDown.Hexadecimal = true;
            this.slaveAddressUpDown.Location = new System.Drawing.Point(170, 82);
            this.slaveAddressUpDown.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.slaveAddressUpDown.Name = "slaveAddressUpDown";
            this.slaveAddressUpDown.Size = new System.Drawing.Size(110, 20);
            this.slaveAddressUpDown.TabIndex = 2;
            // 
            // clockLabel
            // 
            this.clockLabel.Location = new System.Drawing.Point(10, 112);
            this.clockLabel.Name = "clockLabel";
            this.clockLabel.Size = new System.Drawing.Size(150, 20);
            this.clockLabel.Text = "Clock rate (kHz):";
            this.clockLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // clockUpDown
            // 
            this.clockUpDown.Location = new System.Drawing.Point(170, 112);
            this.clockUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.clockUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.clockUpDown.Name = "clockUpDown";
            this.clockUpDown.Size = new System.Drawing.Size(110, 20);
            this.clockUpDown.TabIndex = 3;
            this.clockUpDown.Value = new decimal(new int[] { 100, 0, 0, 0 });
            // 
            // searchButton
            // 
            this.searchButton.Location = new System.Drawing.Point(10, 188);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new System.Drawing.Size(120, 28);
            this.searchButton.TabIndex = 2;
            this.searchButton.Text = "Search";
            // 
            // resultLabel
            // 
            this.resultLabel.Location = new System.Drawing.Point(10, 226);
            this.resultLabel.Name = "resultLabel";
            this.resultLabel.Size = new System.Drawing.Size(200, 18);
            this.resultLabel.Text = "Results:";
            // 
            // resultTextBox
            // 
            this.resultTextBox.BackColor = System.Drawing.Color.White;
            this.resultTextBox.Font = new System.Drawing.Font("Courier New", 9F);
            this.resultTextBox.Location = new System.Drawing.Point(10, 246);
            this.resultTextBox.Multiline = true;
            this.resultTextBox.Name = "resultTextBox";
            this.resultTextBox.ReadOnly = true;
            this.resultTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.resultTextBox.Size = new System.Drawing.Size(610, 220);
            this.resultTextBox.TabIndex = 3;
            // 
            // PecRemoteSearchForm
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.hostsGroupBox);
            this.Controls.Add(this.i2cGroupBox);
            this.Controls.Add(this.searchButton);
            this.Controls.Add(this.resultLabel);
            this.Controls.Add(this.resultTextBox);
            this.Name = "PecRemoteSearchForm";
            this.Size = new System.Drawing.Size(640, 480);
            this.hostsGroupBox.ResumeLayout(false);
            this.hostsGroupBox.PerformLayout();
            this.i2cGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.i2cPortUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.slaveAddressUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clockUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
