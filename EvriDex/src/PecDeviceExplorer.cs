using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
    /// <summary>
    /// The "Devices Found" tool window: one node per device found on the remote hosts, under
    /// it one node per operation the device offers. Double-clicking an operation (or Enter)
    /// opens its screen for the device through the form manager.
    /// </summary>
    public class PecDeviceExplorer : PecUserControlBase
    {
        private IContainer components = null;
        private TreeView deviceTree;

        private PdeDeviceKey[] deviceKeyList;
        private string[] supportedDeviceOperations;
        private string[] supportedDeviceOperationsIcons;
        private DeviceOperations[] supportedDeviceOperationsTypes;
        private PecRemoteDeviceList remoteDeviceList;

        /// <summary>
        /// Operations offered for a BRITETOR device when none are set.
        /// </summary>
        private static readonly DeviceOperations[] DefaultOperations = new DeviceOperations[] {
            DeviceOperations.RegistersMemoryMapped,
            DeviceOperations.RegistersPciConfiguration,
            DeviceOperations.EepromEditor,
            DeviceOperations.EepromConfiguration,
            DeviceOperations.DeviceConsole };

        public PecDeviceExplorer()
        {
            InitializeComponent();
            // AfterSelect and SelectedDeviceChanged update each other. The guards in both handlers
            // end the round trip.
            deviceTree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(deviceTree_NodeMouseDoubleClick);
            deviceTree.KeyDown += new KeyEventHandler(deviceTree_KeyDown);
            remoteDeviceList = new PecRemoteDeviceList();
            remoteDeviceList.SelectedDeviceType = PecRemoteDeviceList.SelectedPciDeviceType.AllPciDevices;
            remoteDeviceList.SelectedDeviceChanged += new EventHandler(remoteDeviceList_SelectedDeviceChanged);
            deviceTree.AfterSelect += new TreeViewEventHandler(deviceTree_AfterSelect);
        }

        #region Properties
        /// <summary>
        /// The devices listed.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PdeDeviceKey[] DeviceKeyList
        {
            get { return deviceKeyList; }
            set
            {
                deviceKeyList = value;
                // The tree is rebuilt before the list gets the keys, because
                // remoteDeviceList_SelectedDeviceChanged looks the keys up among the tree's nodes.
                BuildTree();
                remoteDeviceList.DeviceKeyList = value;
            }
        }

        /// <summary>
        /// Names of the operations offered, one per SupportedDeviceOperationsTypes entry;
        /// null names them by DeviceOperationUtil.
        /// </summary>
        public string[] SupportedDeviceOperations
        {
            get { return supportedDeviceOperations; }
            set
            {
                supportedDeviceOperations = value;
                // Each setter rebuilds the whole tree, dropping the current selection.
                BuildTree();
            }
        }

        /// <summary>
        /// Image keys of the operations offered, one per SupportedDeviceOperationsTypes entry.
        /// </summary>
        public string[] SupportedDeviceOperationsIcons
        {
            get { return supportedDeviceOperationsIcons; }
            set
            {
                supportedDeviceOperationsIcons = value;
                BuildTree();
            }
        }

        /// <summary>
        /// The operations offered for each BRITETOR device; null offers the register, EEPROM and
        /// console screens. Other PCI devices offer their configuration header only.
        /// </summary>
        public DeviceOperations[] SupportedDeviceOperationsTypes
        {
            get { return supportedDeviceOperationsTypes; }
            set
            {
                supportedDeviceOperationsTypes = value;
                BuildTree();
            }
        }

        /// <summary>
        /// The selectable list of the devices found, which the system tree view selects its
        /// device in: it follows DeviceKeyList, and its selection and the tree's selected
        /// device follow each other.
        /// </summary>
        [Browsable(false)]
        public PecRemoteDeviceList RemoteDeviceList
        {
            get { return remoteDeviceList; }
        }
        #endregion Properties

        #region Tree
        /// <summary>
        /// One node per device, its operations as child nodes.
        /// </summary>
        private void BuildTree()
        {
            // Repainting is held off while every node is cleared and re-added.
            deviceTree.BeginUpdate();
            deviceTree.Nodes.Clear();
            if (deviceKeyList != null)
            {
                foreach (PdeDeviceKey key in deviceKeyList)
                {
                    TreeNode deviceNode = new TreeNode(DeviceText(key));
                    deviceNode.Tag = key;
                    DeviceOperations[] operations = OperationsFor(key);
                    foreach (DeviceOperations op in operations)
                    {
                        TreeNode opNode = new TreeNode(OperationName(op));
                        opNode.Tag = op;
                        // With no icon, the node keeps the tree's default image.
                        string icon = OperationIcon(op);
                        if (icon != null)
                        {
                            opNode.ImageKey = icon;
                            opNode.SelectedImageKey = icon;
                        }
                        deviceNode.Nodes.Add(opNode);
                    }
                    deviceTree.Nodes.Add(deviceNode);
                }
            }
            deviceTree.ExpandAll();
            deviceTree.EndUpdate();
        }

        private static string DeviceText(PdeDeviceKey key)
        {
            // e.g. device 0x1234 rev 0x0A on bus 3, slot 0, function 0 gives "1234-0A [B:03 S:00
            // F:0] PCIe <location>". The chip type is appended only when the chip IDs differ from
            // the PCI IDs.
            return string.Format("{0}-{1} [B:{2} S:{3} F:{4}] {5} {6}",
                key.PciDeviceId.ToString("X").PadLeft(4, '0'),
                key.PciRevision.ToString("X").PadLeft(2, '0'),
                key.PciBus.ToString("X").PadLeft(2, '0'),
                key.PciSlot.ToString("X").PadLeft(2, '0'),
                key.PciFunction.ToString("X"),
                key.IsI2cDevice ? "I2C" : "PCIe",
                key.DeviceLoacation)
                + ((key.ChipDeviceId != key.PciDeviceId || key.ChipRevisionId != key.PciRevision) ?
                    " (chip type " + key.BritetorChipType + ")" : "");
        }

        private DeviceOperations[] OperationsFor(PdeDeviceKey key)
        {
            // A device that is not a supported BRITETOR device gets PCI configuration only,
            // whatever SupportedDeviceOperationsTypes holds.
            if (!PdeDeviceUtil.IsSupportedBritetorDevice(key, key.IsI2cDevice))
            {
                return new DeviceOperations[] { DeviceOperations.RegistersPciConfiguration };
            }
            if (supportedDeviceOperationsTypes != null)
            {
                // The array itself is returned, shared by every device.
                return supportedDeviceOperationsTypes;
            }
            if (PecFormFactory.GetFormFactory(key) is AltairFormFactory)
            {
                // Its EEPROM Editor walks fixed EEPROM addresses: a variable-address EEPROM
                // is shown by EEPROM Config. alone.
                List<DeviceOperations> ops = new List<DeviceOperations>(DefaultOperations);
                ops.Remove(DeviceOperations.EepromEditor);
                ops.AddRange(AltairOperations);
                return ops.ToArray();
            }
            // This is the shared static array, so callers must not write into it.
            return DefaultOperations;
        }

        /// <summary>
        /// Operations offered besides DefaultOperations for a device whose screens
        /// AltairFormFactory makes (it alone has them).
        /// </summary>
        private static readonly DeviceOperations[] AltairOperations = new DeviceOperations[] {
            DeviceOperations.ConfigureProbeMode,
            DeviceOperations.SerdesEyeWidth,
            DeviceOperations.EqStatus,
            DeviceOperations.AHBMemoryMappedInterface };

        private string OperationName(DeviceOperations op)
        {
            // Names and icons are matched by the operation's position in
            // SupportedDeviceOperationsTypes. With types null, or for an operation not in them,
            // the index is -1 and the default name is used with no icon.
            int index = IndexOfType(op);
            if (supportedDeviceOperations != null && index >= 0 && index < supportedDeviceOperations.Length)
            {
                return supportedDeviceOperations[index];
            }
            return DeviceOperationUtil.GetOperationString(op);
        }

        private string OperationIcon(DeviceOperations op)
        {
            int index = IndexOfType(op);
            if (supportedDeviceOperationsIcons != null && index >= 0 && index < supportedDeviceOperationsIcons.Length)
            {
                return supportedDeviceOperationsIcons[index];
            }
            return null;
        }

        private int IndexOfType(DeviceOperations op)
        {
            if (supportedDeviceOperationsTypes == null)
            {
                return -1;
            }
            return Array.IndexOf(supportedDeviceOperationsTypes, op);
        }

        /// <summary>
        /// The device picked in the remote device list (e.g. by the system tree view) is
        /// selected in the tree.
        /// </summary>
        private void remoteDeviceList_SelectedDeviceChanged(object sender, EventArgs e)
        {
            PdeDeviceKey key = remoteDeviceList.SelectedDeviceKey;
            if (key == null)
            {
                return;
            }
            foreach (TreeNode node in deviceTree.Nodes)
            {
                // Only device nodes (top level) are searched, comparing the key with ==.
                if (node.Tag == key)
                {
                    // SelectedNode is set only when it differs, so AfterSelect is not raised back
                    // into the list.
                    if (deviceTree.SelectedNode != node)
                    {
                        deviceTree.SelectedNode = node;
                    }
                    node.EnsureVisible();
                    return;
                }
            }
        }

        /// <summary>
        /// The device of the node selected in the tree is picked in the remote device list.
        /// </summary>
        private void deviceTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode node = e.Node;
            if (node != null && node.Parent != null)
            {
                // An operation node stands for its parent device.
                node = node.Parent;
            }
            // This is a reference comparison (node.Tag is an object). Skipping a key that is
            // already selected ends the round trip with the list.
            if (node != null && node.Tag is PdeDeviceKey && remoteDeviceList.SelectedDeviceKey != node.Tag)
            {
                remoteDeviceList.SelectItem((PdeDeviceKey)node.Tag);
            }
        }
        #endregion Tree

        #region Starting an operation
        private void deviceTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            StartOperation(e.Node);
        }

        private void deviceTree_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                StartOperation(deviceTree.SelectedNode);
            }
        }

        /// <summary>
        /// Opens the screen of an operation node for its device.
        /// </summary>
        private void StartOperation(TreeNode node)
        {
            // Only operation nodes open a screen. Device nodes and parentless nodes are ignored.
            if (node == null || !(node.Tag is DeviceOperations) || node.Parent == null)
            {
                return;
            }
            DeviceOperations op = (DeviceOperations)node.Tag;
            PdeDeviceKey key = (PdeDeviceKey)node.Parent.Tag;
            // e.g. "<operation> {1234-A}" for device 0x1234 rev 0x0A. The digits are not padded
            // here.
            string text = node.Text + " {" + key.PciDeviceId.ToString("X") + "-" + key.PciRevision.ToString("X") + "}";
            try
            {
                // Screens opened from this window always use remote access.
                PecFormManager.Mgr.DeviceOperationSelected(key, op, text, PdeDeviceAccessMode.REMOTE, null);
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the double-click or Enter handler never
                // throws.
                PdeLogHandler.logger.logError("Error opening " + text, ex);
            }
        }
        #endregion Starting an operation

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
            this.deviceTree = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // deviceTree
            // 
            this.deviceTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceTree.Font = new System.Drawing.Font("Courier New", 9F);
            this.deviceTree.HideSelection = false;
            this.deviceTree.Name = "deviceTree";
            // 
            // PecDeviceExplorer
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.deviceTree);
            this.Name = "PecDeviceExplorer";
            this.Size = new System.Drawing.Size(299, 638);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
