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
    /// The "Off-Line Mode" tool window: the files opened (EEPROM images .bin, probe mode
    /// settings .prb, eye diagrams .eye, register dumps and probe traces .txt), under each the
    /// operations it can be opened with. Double-clicking an operation (or Enter) opens its
    /// screen off-line through the form manager.
    /// </summary>
    public class PecDeviceSelector : PecUserControlBase
    {
        /// <summary>
        /// A file opened: the device it is read as, the operations offered and the data read
        /// from it (handed to the screen; null for EEPROM images, which the device manager holds).
        /// </summary>
        private class OfflineFile
        {
            public PdeDeviceKey Key;
            public string FileName;
            public DeviceOperations[] Operations;
            public object Data;
        }

        private IContainer components = null;
        private Label titleLabel;
        private TreeView fileTree;

        private string[] activeDeviceList;
        private string[] activeRevisionList;
        private string[] currentOperationNames;
        private DeviceOperations[] currentOperations;
        private string[] operationIconKeys;

        public PecDeviceSelector()
        {
            InitializeComponent();
            fileTree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(fileTree_NodeMouseDoubleClick);
            fileTree.KeyDown += new KeyEventHandler(fileTree_KeyDown);
        }

        #region Properties
        /// <summary>
        /// Device ids (hex) of the device types the application knows, one per type and revision.
        /// </summary>
        public string[] ActiveDeviceList
        {
            get { return activeDeviceList; }
            set { activeDeviceList = value; }
        }

        /// <summary>
        /// Revisions (hex) of the device types the application knows, beside ActiveDeviceList.
        /// </summary>
        public string[] ActiveRevisionList
        {
            get { return activeRevisionList; }
            set { activeRevisionList = value; }
        }

        /// <summary>
        /// Names of the operations offered for an EEPROM image, beside CurrentOperations.
        /// </summary>
        public string[] CurrentOperationNames
        {
            get { return currentOperationNames; }
            set { currentOperationNames = value; }
        }

        /// <summary>
        /// The operations offered for an EEPROM image.
        /// </summary>
        public DeviceOperations[] CurrentOperations
        {
            get { return currentOperations; }
            set { currentOperations = value; }
        }

        /// <summary>
        /// Image keys of the operations, beside CurrentOperations.
        /// </summary>
        public string[] OperationIconKeys
        {
            get { return operationIconKeys; }
            set { operationIconKeys = value; }
        }

        public Font LabelFont
        {
            get { return titleLabel.Font; }
            set { titleLabel.Font = value; }
        }

        public Font TreeFont
        {
            get { return fileTree.Font; }
            set { fileTree.Font = value; }
        }

        /// <summary>
        /// The selected file; setting it selects the (last added) node of that file.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectFileName
        {
            get
            {
                OfflineFile file = SelectedFile;
                return (file != null) ? file.FileName : null;
            }
            set
            {
                // Searched from the last node so the most recently added node of the file wins; an
                // unknown name leaves the selection as it is.
                for (int i = fileTree.Nodes.Count - 1; i >= 0; i--)
                {
                    OfflineFile file = (OfflineFile)fileTree.Nodes[i].Tag;
                    if (file.FileName == value)
                    {
                        fileTree.SelectedNode = fileTree.Nodes[i];
                        fileTree.Nodes[i].Expand();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The table of the selected register dump (.txt): rows 0-11 its header values, row 12
        /// its column names, then one row per register; null if no register dump is selected.
        /// </summary>
        [Browsable(false)]
        public object[,] OfflineData
        {
            get
            {
                OfflineFile file = SelectedFile;
                // Probe settings and eye diagrams hold other data, so they also give null here.
                return (file != null) ? file.Data as object[,] : null;
            }
        }

        private OfflineFile SelectedFile
        {
            get
            {
                TreeNode node = fileTree.SelectedNode;
                if (node == null)
                {
                    return null;
                }
                // An operation node's Tag is the operation; its file is on the parent node, as the
                // tree has only these two levels.
                if (node.Parent != null)
                {
                    node = node.Parent;
                }
                return (OfflineFile)node.Tag;
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Takes the device types and revisions from the application information, and the
        /// operations offered for EEPROM images unless they are set.
        /// </summary>
        public void InitControlPropertiesFromDb()
        {
            // The two lists are filled side by side, so index i of both is one device type.
            List<PdeDeviceKey> keys = PdeMgrFactory.GetFactory().DeviceManager.DefaultDeviceKeyList;
            activeDeviceList = new string[keys.Count];
            activeRevisionList = new string[keys.Count];
            for (int i = 0; i < keys.Count; i++)
            {
                activeDeviceList[i] = keys[i].PciDeviceId.ToString("X");
                activeRevisionList[i] = keys[i].PciRevision.ToString("X");
            }

            // Only filled when unset, so operations set before this call are kept.
            if (currentOperations == null)
            {
                currentOperations = new DeviceOperations[] {
                    DeviceOperations.EepromEditor,
                    DeviceOperations.EepromConfiguration };
            }
            // The names follow currentOperations by index, so they are made after the operations
            // are settled.
            if (currentOperationNames == null)
            {
                currentOperationNames = new string[currentOperations.Length];
                for (int i = 0; i < currentOperations.Length; i++)
                {
                    currentOperationNames[i] = DeviceOperationUtil.GetOperationString(currentOperations[i]);
                }
            }
        }

        /// <summary>
        /// Lists an EEPROM image opened by the form manager; key.DeviceLoacation is the file.
        /// </summary>
        public void AddNewBin(PdeDeviceKey key)
        {
            // The same two operations as InitControlPropertiesFromDb uses, for when it has not
            // run.
            DeviceOperations[] ops = currentOperations;
            if (ops == null)
            {
                ops = new DeviceOperations[] { DeviceOperations.EepromEditor, DeviceOperations.EepromConfiguration };
            }
            if (PecFormFactory.GetFormFactory(key) is AltairFormFactory)
            {
                // its EEPROM Editor shows a variable-address EEPROM from a register dump (.txt) only
                ops = new DeviceOperations[] { DeviceOperations.EepromConfiguration };
            }
            AddFile(key, key.DeviceLoacation, ops, null);
        }

        /// <summary>
        /// Opens an EEPROM image as the given device type; the form manager reads it into the
        /// device manager and lists it here.
        /// </summary>
        public void OpenBinFile(PdeDeviceKey key, string fileName)
        {
            IDeviceReader reader = PdeIDeviceAccessFactory.GetBinDeviceReader(fileName, key, -1);
            PecFormManager.Mgr.OpenDevice(reader, key);
        }

        /// <summary>
        /// Opens probe mode settings (operation ConfigureProbeMode) or an eye diagram
        /// (operation SerdesEyeWidth) and lists it with that operation.
        /// </summary>
        public void OpenOfflineFile(DeviceOperations operation, string fileName)
        {
            object data;
            PdeDevice dev = null;
            switch (operation)
            {
                case DeviceOperations.ConfigureProbeMode:
                    PdeProbeModeConfigReader probeReader = new PdeProbeModeConfigReader(fileName);
                    // The file's content is taken from the reader's Data after CloseDevice; dev is
                    // not used.
                    probeReader.OpenDevice(ref dev);
                    probeReader.CloseDevice();
                    data = probeReader.Data;
                    break;
                case DeviceOperations.SerdesEyeWidth:
                    PdeEyeDiagramReader eyeReader = new PdeEyeDiagramReader(fileName);
                    eyeReader.OpenDevice(ref dev);
                    eyeReader.CloseDevice();
                    data = eyeReader.Data;
                    break;
                default:
                    throw new PdeExceptionUnsupportedDeviceOperation(operation);
            }

            // Every probe settings file and eye diagram gets this one generic key, so AddFile
            // replaces a file's node only when the same path is opened again.
            PdeDeviceKey key = new PdeDeviceKey(0xFFFD, -1);
            key.PdeDevType = PdeDeviceTypes.PexGeneric;
            key.DeviceFamily = PdeDeviceFamily.GenericDeviceFamily;
            key.DeviceLoacation = fileName;
            AddFile(key, fileName, new DeviceOperations[] { operation }, data);
            // Selected after AddFile, which puts the new node last, where SelectFileName looks
            // first.
            SelectFileName = fileName;
        }

        /// <summary>
        /// Opens a text file: a probe trace (operation ProbeOutputTrace, a generic device) or a
        /// register dump (operation RegistersMemoryMapped, device as named in the dump).
        /// </summary>
        public void OpenTxtFile(PdeDeviceKey key, string fileName)
        {
            string firstLine;
            // The first line is read and the file closed before the reader opens it again.
            using (StreamReader sr = new StreamReader(fileName))
            {
                firstLine = sr.ReadLine();
            }

            PdeTxtImageReader reader = new PdeTxtImageReader(fileName);
            PdeDevice dev = null;
            PdeDeviceAccessStatus status = reader.OpenDevice(ref dev);
            reader.CloseDevice();
            // Any file the reader rejects fails here, whatever its first line says.
            if (status != PdeDeviceAccessStatus.SUCESS)
            {
                throw new Exception("The file is neither a register dump nor a probe trace: " + fileName);
            }

            DeviceOperations op;
            // An empty file has no first line and goes the register dump way.
            if (firstLine != null && firstLine.StartsWith("***Probe Mode Trace"))
            {
                op = DeviceOperations.ProbeOutputTrace;
                // Type and location are set on the key made here, not on the key passed in.
                key = new PdeDeviceKey(key);
                key.PdeDevType = PdeDeviceTypes.PexGeneric;
            }
            else
            {
                op = DeviceOperations.RegistersMemoryMapped;
                // A dump naming no known device keeps the device type the caller gave.
                key = DumpDeviceKey(reader.Data, key);
            }
            key.DeviceLoacation = fileName;
            DeviceOperations[] ops = new DeviceOperations[] { op };
            // Tested on the key from the dump, so only a dump of such a device gets the extra
            // EEPROM Editor.
            if (op == DeviceOperations.RegistersMemoryMapped && PecFormFactory.GetFormFactory(key) is AltairFormFactory)
            {
                ops = new DeviceOperations[] { op, DeviceOperations.EepromEditor };
            }
            AddFile(key, fileName, ops, reader.Data);
            SelectFileName = fileName;
        }

        /// <summary>
        /// The known device type named by the DeviceId and RevisionId lines of a register dump;
        /// the given key if there is none.
        /// </summary>
        private static PdeDeviceKey DumpDeviceKey(object[,] data, PdeDeviceKey key)
        {
            try
            {
                // Rows 0 and 1 hold the dump's DeviceId and RevisionId as hex text, e.g. "8725"
                // gives 0x8725. Only a FormatException falls back to the given key; any other
                // failure reaches the caller.
                int deviceId = Int32.Parse((string)data[0, 0], System.Globalization.NumberStyles.HexNumber);
                int revision = Int32.Parse((string)data[1, 0], System.Globalization.NumberStyles.HexNumber);
                foreach (PdeDeviceKey known in PdeMgrFactory.GetFactory().DeviceManager.DefaultDeviceKeyList)
                {
                    // Both id and revision have to match; the first match in the list is used.
                    if (known.PciDeviceId == deviceId && known.PciRevision == revision)
                    {
                        return new PdeDeviceKey(known);
                    }
                }
            }
            catch (FormatException)
            {
            }
            return new PdeDeviceKey(key);
        }

        /// <summary>
        /// Lists a file with its operations, replacing an earlier node of the same file and device.
        /// </summary>
        private void AddFile(PdeDeviceKey key, string fileName, DeviceOperations[] ops, object data)
        {
            OfflineFile file = new OfflineFile();
            file.Key = key;
            file.FileName = fileName;
            file.Operations = ops;
            file.Data = data;

            // Example: C:\logs\dump.txt read as device 0x8725 revision 0xCA shows as "dump.txt
            // [8725-CA]".
            string text = Path.GetFileName(fileName) + " [" + key.PciDeviceId.ToString("X") + "-" + key.PciRevision.ToString("X") + "]";
            // Runs backwards so RemoveAt does not shift nodes still to be checked. Both text and
            // full path must match: the same name in another folder, or the same file read as
            // another device, stays listed.
            for (int i = fileTree.Nodes.Count - 1; i >= 0; i--)
            {
                if (fileTree.Nodes[i].Text == text && ((OfflineFile)fileTree.Nodes[i].Tag).FileName == fileName)
                {
                    fileTree.Nodes.RemoveAt(i);
                }
            }

            TreeNode fileNode = new TreeNode(text);
            fileNode.Tag = file;
            fileNode.ToolTipText = fileName;
            foreach (DeviceOperations op in ops)
            {
                // Names and icons are looked up by the operation's index in currentOperations.
                TreeNode opNode = new TreeNode(OperationName(op));
                opNode.Tag = op;
                string icon = OperationIcon(op);
                if (icon != null)
                {
                    opNode.ImageKey = icon;
                    opNode.SelectedImageKey = icon;
                }
                fileNode.Nodes.Add(opNode);
            }
            // Added last; SelectFileName relies on the newest node of a file being the last one.
            fileTree.Nodes.Add(fileNode);
            fileNode.Expand();
        }

        private string OperationName(DeviceOperations op)
        {
            // An operation not in currentOperations, e.g. ProbeOutputTrace, gets the library's
            // name and no icon.
            int index = (currentOperations != null) ? Array.IndexOf(currentOperations, op) : -1;
            if (currentOperationNames != null && index >= 0 && index < currentOperationNames.Length)
            {
                return currentOperationNames[index];
            }
            return DeviceOperationUtil.GetOperationString(op);
        }

        private string OperationIcon(DeviceOperations op)
        {
            int index = (currentOperations != null) ? Array.IndexOf(currentOperations, op) : -1;
            if (operationIconKeys != null && index >= 0 && index < operationIconKeys.Length)
            {
                return operationIconKeys[index];
            }
            return null;
        }
        #endregion Methods

        #region Starting an operation
        private void fileTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            StartOperation(e.Node);
        }

        private void fileTree_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                StartOperation(fileTree.SelectedNode);
            }
        }

        /// <summary>
        /// Opens the screen of an operation node off-line for its file.
        /// </summary>
        private void StartOperation(TreeNode node)
        {
            // A file node or an empty click starts nothing; only an operation node under a file
            // does.
            if (node == null || !(node.Tag is DeviceOperations) || node.Parent == null)
            {
                return;
            }
            // Selected first, so SelectFileName and OfflineData name this file while its screen
            // opens.
            fileTree.SelectedNode = node;
            DeviceOperations op = (DeviceOperations)node.Tag;
            OfflineFile file = (OfflineFile)node.Parent.Tag;
            // Example: operation "Registers" of C:\logs\dump.txt gives "Registers {dump.txt}".
            string text = node.Text + " {" + Path.GetFileName(file.FileName) + "}";
            try
            {
                // The file's data goes to the screen; it is null for EEPROM images.
                PecFormManager.Mgr.DeviceOperationSelected(file.Key, op, text, PdeDeviceAccessMode.OFFLINE, file.Data);
            }
            catch (Exception ex)
            {
                // A failure is only logged; the tree stays as it was.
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
            this.titleLabel = new System.Windows.Forms.Label();
            this.fileTree = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(299, 20);
            this.titleLabel.Text = "Files Opened";
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // fileTree
            // 
            this.fileTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fileTree.HideSelection = false;
            this.fileTree.Name = "fileTree";
            this.fileTree.ShowNodeToolTips = true;
            // 
            // PecDeviceSelector
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.fileTree);
            this.Controls.Add(this.titleLabel);
            this.Name = "PecDeviceSelector";
            this.Size = new System.Drawing.Size(299, 638);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
