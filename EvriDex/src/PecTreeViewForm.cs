/*
 * Shows the remote PCI devices as a drawn tree inside a scrollable panel. BuildData turns the
 * device manager's remote keys into a graph of one root node, Bus nodes and DeviceNode nodes,
 * linking each device to the bus it sits on and, for bridge-type devices, to the secondary bus
 * read from its config space. ConstructTree walks that graph breadth first and stores runs of
 * same-level nodes as queues in Q. DrawNode then assigns pixel positions and creates a Label for
 * the root and each device, while TopPanel_Paint draws bus lines and connectors from the same
 * positions on every repaint. Labels drive hover popups, clicks and a context menu that opens
 * register forms; RefreshForm clears the shared maps, Q and panel before rebuilding, because every
 * step appends to them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PdeUtilities;
using PdeDeviceLib;

namespace EvriDex
{
    /// <summary>
    /// Derives from PecUserFormControl: the constructor sets the inherited deviceOp, and
    /// RefreshForm and Status override base members.
    /// </summary>
    public class PecTreeViewForm : PecUserFormControl
    {
        #region Node Classes
        /// <summary>
        /// Kind of each tree node; the layout and paint switches branch on it, and Invalid is not
        /// assigned by any code here.
        /// </summary>
        private enum NodeType { Root, Bus, Device, Invalid }
        /// <summary>
        /// Base graph node. NextPointers holds children, Parent the node above, Level the depth
        /// that ConstructTree uses to split groups, and StartX/StartY the unscrolled top-left
        /// position that DrawNode computes before labels and lines are placed.
        /// </summary>
        private class Node
        {
            private string name;
            private NodeType nodeType;
            /// <summary>
            /// Starts empty rather than null, so a device that never gets a secondary bus still has
            /// an array with GetLength(0) of 0.
            /// </summary>
            private Node[] nextPointers = new Node[0];
            private Node parent;
            /// <summary>
            /// -1 until BuildData gives the node a depth, normally its parent's level plus one.
            /// </summary>
            private int level = -1;
            /// <summary>
            /// Panel coordinates without scroll; the paint handler and label placement add
            /// AutoScrollPosition to them.
            /// </summary>
            private int startX, startY;

            public Node(string name, NodeType type)
            {
                this.name = name;
                this.nodeType = type;
            }

            public string Name { get { return name; } }
            public NodeType Type { get { return nodeType; } }
            public Node[] NextPointers
            {
                get { return nextPointers; }
                set { nextPointers = value; }
            }
            public Node Parent
            {
                get { return parent; }
                set { parent = value; }
            }
            public int Level
            {
                get { return level; }
                set { level = value; }
            }
            public int StartX
            {
                get { return startX; }
                set { startX = value; }
            }
            public int StartY
            {
                get { return startY; }
                set { startY = value; }
            }
        }

        /// <summary>
        /// A horizontal bus line. StartX/StartY to EndX/EndY spans its child devices,
        /// ConnectorPoints is the polyline from the parent box to the line's midpoint, and
        /// DrawColor is chosen during paint and reused by the child devices for their drop lines.
        /// </summary>
        private class Bus : Node
        {
            private uint busNumber;
            /// <summary>
            /// Pixel length of the line, (children - 1) × (box width + spacer), so that it runs
            /// between the centres of the first and last child boxes.
            /// </summary>
            private int busWidth;
            private int endX, endY;
            private Color drawColor;
            /// <summary>
            /// Four points set by DrawNode; TopPanel_Paint draws a segment between each consecutive
            /// pair and writes the bus name beside the last point.
            /// </summary>
            private Point[] connectorPoints;

            public Bus(string name, NodeType type, uint busNumber) : base(name, type) {
                this.busNumber = busNumber;
            }

            public uint BusNumber { get { return busNumber; } }
            public int BusWidth {
                get { return busWidth; }
                set { busWidth = value; }
            }
            public int EndX {
                get { return endX; }
                set { endX = value; }
            }
            public int EndY {
                get { return endY; }
                set { endY = value; }
            }
            public Color DrawColor {
                get { return drawColor; }
                set { drawColor = value; }
            }
            public Point[] ConnectorPoints {
                get { return connectorPoints; }
                set { connectorPoints = value; }
            }
        }

        /// <summary>
        /// One device box. It carries the PCI identity shown in the hover title, the key used to
        /// select the device and open forms, and HoverInfo rows read once in BuildData, so hovering
        /// does not read the device again.
        /// </summary>
        private class DeviceNode : Node
        {
            private int deviceId;
            private int revision;
            private uint vendorId;
            /// <summary>
            /// uint.MaxValue means no secondary bus. The final linking pass in BuildData compares
            /// SecondaryBus with each bus number, so this default links the device to nothing
            /// unless a bus carries that same number.
            /// </summary>
            private uint secondaryBus = 0xffffffff;
            /// <summary>
            /// Also starts at uint.MaxValue, but BuildData sets it for every node it creates, to
            /// the bus the device sits on.
            /// </summary>
            private uint primaryBus = 0xffffffff;
            private uint function;
            /// <summary>
            /// For a top-level key this holds the port number from GetPortFromKey; for a
            /// subordinate key it holds the PCI slot.
            /// </summary>
            private uint slot;
            private bool isBritetorDevice;
            /// <summary>
            /// Holds the key's FullUserName. It names the device's label and keys both
            /// DeviceNodeMap and DeviceLabelMap, so two keys with the same FullUserName make a
            /// Dictionary.Add throw, which DoDraw catches and shows as a message.
            /// </summary>
            string uniqeId;
            private PdeDeviceKey deviceKey;
            private PdeNameValuePair[] hoverInfo;

            public DeviceNode(string name, NodeType type) : base(name, type) {}

            public int DeviceId {
                get { return deviceId; }
                set { deviceId = value; }
            }
            public int Revision {
                get { return revision; }
                set { revision = value; }
            }
            public uint VendorId {
                get { return vendorId; }
                set { vendorId = value; }
            }
            public uint SecondaryBus {
                get { return secondaryBus; }
                set { secondaryBus = value; }
            }
            public uint PrimaryBus {
                get { return primaryBus; }
                set { primaryBus = value; }
            }
            public uint Function {
                get { return function; }
                set { function = value; }
            }
            public uint Slot {
                get { return slot; }
                set { slot = value; }
            }
            public bool IsBritetorDevice {
                get { return isBritetorDevice; }
                set { isBritetorDevice = value; }
            }
            public string UniqueId {
                get { return uniqeId; }
                set { uniqeId = value; }
            }
            public PdeDeviceKey DeviceKey {
                get { return deviceKey; }
                set { deviceKey = value; }
            }
            public PdeNameValuePair[] HoverInfo {
                get { return hoverInfo; }
                set { hoverInfo = value; }
            }
        }
        #endregion

        /// <summary>
        /// Ten colours cycled within each level group by TopPanel_Paint using busCount % 10, so the
        /// eleventh drawn bus in a group reuses the first colour.
        /// </summary>
        private Color[] BusColors = new Color[] { Color.DodgerBlue, Color.Chocolate, Color.LimeGreen, Color.MediumOrchid,
            Color.Maroon, Color.DeepPink, Color.SaddleBrown, Color.DarkOrange, Color.Crimson, Color.Navy };
        
        /// <summary>
        /// Device whose label was last right-clicked; the context-menu click handlers act on it and
        /// return early while it is null.
        /// </summary>
        private DeviceNode currentDeviceNode;
        /// <summary>
        /// Canvas size computed in DrawNode; screenWidth sets the horizontal centre that the root
        /// and first buses are placed on, and neither value is allowed to fall below the panel's
        /// size.
        /// </summary>
        private int screenWidth;
        private int screenHeight;
        // Control sizes
        private int rootWidth = 90;
        /// <summary>
        /// Width of a device box. DrawNode also adds it as the vertical distance from a parent
        /// box's top to its child bus line.
        /// </summary>
        private int rectangleWidth = 80;
        private int rectangleHeight = 30;
        /// <summary>
        /// Extra gap added, after rectangleWidth, below a parent box before its child bus line.
        /// </summary>
        private int verticalDeviceToBusBarHeight = 30;
        /// <summary>
        /// Length of the vertical drop from a bus line to each device box; DrawNode places devices
        /// this far below their bus, and the paint handler draws the drop with the same value.
        /// </summary>
        private int verticalBusToDeviceBarHeight = 20;
        /// <summary>
        /// Horizontal gap between neighbouring boxes and between neighbouring buses in one group.
        /// </summary>
        private int horizontalSpacer = 15;
        // offsets
        private int marginX = 10;
        /// <summary>
        /// Top margin for the root box.
        /// </summary>
        private int marginY = 5;
        /// <summary>
        /// First downward leg of every connector below its parent box; also the gap kept between a
        /// label and a popup that is flipped above it.
        /// </summary>
        private int verticalSpacer = 10;
        /// <summary>
        /// The bus name is written busTextHDisplacement to the right of and busTextVDisplacement
        /// above the connector's last point.
        /// </summary>
        private int busTextVDisplacement = 15;
        private int busTextHDisplacement = 10;
        /// <summary>
        /// Each later bus in a group bends its connector busOffset × index pixels lower, so the
        /// horizontal legs of sibling connectors do not overlap.
        /// </summary>
        private int busOffset = 4;
        /// <summary>
        /// One popup shared by every label; hover fills and shows it and MouseLeave hides it.
        /// </summary>
        private PdeTreePopup popup;
        private Font defaultFont = new Font("Courier New", 8, FontStyle.Bold); 
        /// <summary>
        /// Breadth-first layout built by ConstructTree: each inner queue holds a run of nodes of
        /// one level, in visit order. DrawNode and the paint handlers read it through ToArray
        /// copies, and RefreshForm must clear it, or the old groups would stay in front of the new
        /// ones.
        /// </summary>
        private Queue<Queue<Node>> Q = new Queue<Queue<Node>>();
        /// <summary>
        /// Offset 0x18 of a PCI type 1 config header; DetermineSeconaryBus takes bits 15:8 of it,
        /// the secondary bus number.
        /// </summary>
        private uint BUS_NUMBER_REGISTER = 0x18;
        // Host / PCI root Node
        private Node Root;
        // map which maps node label to device node
        private Dictionary<string, DeviceNode> DeviceNodeMap;
        // map which maps node label name to its label control
        private Dictionary<string, Label> DeviceLabelMap;
        #region ContoleBuilder

        /// <summary>
        /// Paint is hooked before DoDraw so the first repaint draws the tree built here; both maps
        /// must exist before DoDraw, because CreateLabel adds to DeviceLabelMap.
        /// </summary>
        public PecTreeViewForm() 
        {
            InitializeComponent();
            deviceOp = PdeManager.DeviceOperations.TreeView;
            DeviceNodeMap = new Dictionary<string, DeviceNode>();
            DeviceLabelMap = new Dictionary<string, Label>();
            popup = new PdeTreePopup();
            TopPanel.Paint += new PaintEventHandler(TopPanel_Paint);
            DoDraw();
        }

        /// <summary>
        /// Clears every piece of state the draw steps append to, namely the two maps, Q and the
        /// panel's labels, before rebuilding; otherwise CreateLabel's Add would throw on names that
        /// already exist.
        /// </summary>
        public override void RefreshForm()
        {
            DeviceNodeMap.Clear();
            DeviceLabelMap.Clear();
            Q.Clear();
            TopPanel.Controls.Clear();
            // Blanks the current surface at once; the Invalidate after DoDraw requests a normal
            // Paint that draws the lines for the new layout.
            TopPanel.CreateGraphics().Clear(Color.White);
            this.DoDraw();
            TopPanel.Invalidate();
        }
        /// <summary>
        /// Rebuilds the data, groups it by level and lays it out. An exception from the device
        /// layer or the layout is shown in a message box instead of escaping, and any labels
        /// already added stay on the panel.
        /// </summary>
        public void DoDraw()
        {
            try
            {
                BuildData();
                // Root is null when there are no remote device keys, which leaves the panel empty.
                if (Root != null)
                {
                    ConstructTree();
                    DrawNode();
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
            // The root label is named "Root" by DrawNode; scrolling to it matters because the tree
            // is centred on a canvas that can be wider than the panel.
            Control[] children = TopPanel.Controls.Find("Root", false);
            if (children.GetLength(0) > 0)
            {
                TopPanel.ScrollControlIntoView(children[0]);
            }
        }

        /// <summary>
        /// Builds the node graph from RemoteDeviceKeys using two local maps, busMap keyed by bus
        /// number and devNodeMap keyed by FullUserName. Each PCI key that passes the filter becomes
        /// a DeviceNode on its primary bus, plus a secondary Bus when DetermineSeconaryBus finds
        /// one, and each of its SubordinateKeys adds a further node. A final pass fills each bus's
        /// children from devNodeMap and gives parentless buses the device whose SecondaryBus
        /// matches their number.
        /// </summary>
        private void BuildData()
        {
            Dictionary<uint/*bus*/, Bus> busMap = new Dictionary<uint, Bus>();
            Dictionary<string/*unique label*/, DeviceNode> devNodeMap = new Dictionary<string, DeviceNode>();
            
            // I2C keys are skipped below, so only PCI keys produce nodes.
            PdeDeviceKey[] keys = PdeManager.PdeMgrFactory.GetFactory().DeviceManager.RemoteDeviceKeys;
            // No remote devices, return;
            if (keys.GetLength(0) == 0) { Root = null; return; }
            // Create root node
            Root = new Node("Host / PCI", NodeType.Root);
            Root.Level = 0;
            Root.Parent = null;

            for(int k=0;k<keys.GetLength(0);k++)
            {
                PdeDeviceKey key = keys[k];
                if (!key.IsI2cDevice)
                {
                    // A remote proxy is opened per key; its PortInforMap and its config reads feed
                    // the port lookup, the secondary bus and the hover rows.
                    PdeDeviceProxy proxy = PdeManager.PdeMgrFactory.GetFactory().DeviceManager.GetDevice(key, PdeDeviceAccessMode.REMOTE);
                    Dictionary<int, PdePortInfo> portInforMap = proxy.PortInforMap;
                    // The next test drops Britetor keys whose PciFunction is above 0; every other
                    // PCI key produces a node.
                    bool isBritetorDevice = PdeDeviceUtil.IsSupportedBritetorDevice(key, false);
                    // Non transparent virtual ports would have been discarded this already
                    if (!isBritetorDevice || (isBritetorDevice && key.PciFunction <= 0))
                    {
                        // create bus
                        Bus bus = new Bus("Bus " + key.PciBus.ToString("X"), NodeType.Bus, key.PciBus);
                        // create device node
                        DeviceNode dNode = new DeviceNode(key.PciDeviceId.ToString("X").PadLeft(4, '0') + "-" + key.PciVendorId.ToString("X"), NodeType.Device);
                        // setup link from root
                        if (key.PciBus == 0x00 && key.PciFunction == 0x00 && key.PciSlot == 0x00)
                        {
                            // The key at bus 0, slot 0, function 0 links the root. If bus 0
                            // already exists in busMap, that instance is linked, so the root and
                            // other devices on bus 0 share one Bus object; a second such key would
                            // replace the root's only child.
                            if (busMap.ContainsKey(key.PciBus)) { bus = busMap[key.PciBus]; }
                            Root.NextPointers = new Node[1];
                            Root.NextPointers[0] = bus;
                            bus.Parent = Root;
                            // Level 1 under the root, so devices on bus 0 get level 2 from
                            // bus.Level + 1.
                            bus.Level = Root.Level+1;
                        }

                        // The first key seen on a bus registers its Bus; later keys reuse the
                        // stored one, and the Bus created for them above is dropped.
                        if (!busMap.ContainsKey(key.PciBus))
                        {
                            busMap.Add(key.PciBus, bus);
                        }
                        else
                        {
                            bus = busMap[key.PciBus];
                        }
                        // physical port
                        uint port = GetPortFromKey(key, portInforMap);
                        // portInfo stays null for non-Britetor devices; GetHoverInfo reads it only
                        // on Britetor paths.
                        PdePortInfo portInfo = null;
                        if (isBritetorDevice)    // PortInfoMap will only contain info if the device is BRITETOR device
                        {
                            // The indexer throws KeyNotFoundException when the port number is
                            // absent from PortInforMap, which ends the build through DoDraw's
                            // catch.
                            portInfo = portInforMap[(int)port];
                        }
                        // set up pci device properties
                        dNode.DeviceId = key.PciDeviceId;
                        dNode.Revision = key.PciRevision;
                        dNode.VendorId = key.PciVendorId;
                        dNode.PrimaryBus = key.PciBus;
                        // busMap always holds PrimaryBus at this point, because the key's bus was
                        // added or found just above.
                        dNode.Parent = busMap[dNode.PrimaryBus]; // All devices are linked to primary bus, except BRITETOR NT EP port
                        dNode.Function = key.PciFunction;
                        // Slot holds the port number here; it is 0 when no PortInforMap entry
                        // matches the key's bus, slot and function.
                        dNode.Slot = port;
                        // Level is one below the bus's level at this moment; the final pass
                        // updates bus levels but does not revisit device levels.
                        dNode.Level = bus.Level+1;
                        dNode.IsBritetorDevice = isBritetorDevice;
                        dNode.UniqueId = key.FullUserName;
                        dNode.DeviceKey = key;
                        // Hover rows are read now, while the proxy is open, and stored on the
                        // node.
                        dNode.HoverInfo = GetHoverInfo(dNode, port, (uint)key.DeviceHandle, proxy, portInfo, isBritetorDevice, key);

                        // uint.MaxValue here means no secondary bus was found.
                        uint secondaryBus = DetermineSeconaryBus(port, (uint)key.DeviceHandle, key.PciBus, key.DeviceFamily, proxy, isBritetorDevice);
                        if (secondaryBus != uint.MaxValue) // Upstream Port
                        {
                            // A secondary bus seen for the first time gets this device as parent.
                            // If the bus already exists, for example created from another key's
                            // primary bus, its Parent is left as is and the final pass may fill
                            // it.
                            if (!busMap.ContainsKey(secondaryBus))
                            {
                                Bus tmpBus = new Bus("Bus " + secondaryBus.ToString("X"), NodeType.Bus, secondaryBus);
                                tmpBus.Parent = dNode;
                                tmpBus.Level = dNode.Level+1;
                                busMap.Add(secondaryBus, tmpBus);
                            }
                            dNode.SecondaryBus = secondaryBus;
                            // A device has at most one child in this graph: its secondary bus.
                            dNode.NextPointers = new Node[1];
                            dNode.NextPointers[0] = busMap[secondaryBus];
                        }

                        // Add throws on a duplicate FullUserName, which aborts BuildData.
                        devNodeMap.Add(key.FullUserName, dNode);
                        
                        // device with subordinates
                        if (key.SubordinateKeys != null)
                        {
                            // Each subordinate key becomes its own DeviceNode under the bus its
                            // PciBus names. It reuses the parent key's device ID, vendor ID,
                            // revision and Britetor flag, but takes its own bus, function, slot
                            // and key.
                            for (int i = 0; i<key.SubordinateKeys.GetLength(0);i++)
                            {
                                PdeDeviceKey subKey = key.SubordinateKeys[i];
                                // The outer bus variable is reassigned here and is not used again
                                // for the parent key's node, which was attached already.
                                if(!busMap.ContainsKey(subKey.PciBus))
                                {
                                    bus = new Bus("Bus " + subKey.PciBus.ToString("X"), NodeType.Bus, subKey.PciBus);
                                    if(!busMap.ContainsKey(subKey.PciBus)) // Subordinate bus should not have existed
                                                                           // Must be secondary bus
                                        busMap.Add(subKey.PciBus, bus);
                                }
                                else
                                {
                                    bus = busMap[subKey.PciBus];
                                }

                                dNode = new DeviceNode(key.PciDeviceId.ToString("X").PadLeft(4, '0') + "-" + key.PciVendorId.ToString("X"), NodeType.Device);
                                port = GetPortFromKey(subKey, portInforMap);
                                // PortInforMap must hold an entry for the subordinate's port, or
                                // the indexer throws and DoDraw reports it.
                                portInfo = portInforMap[(int)port];
                                
                                dNode.DeviceId = key.PciDeviceId;
                                dNode.Revision = key.PciRevision;
                                dNode.VendorId = key.PciVendorId;
                                dNode.PrimaryBus = subKey.PciBus;
                                dNode.Parent = bus;
                                dNode.Function = subKey.PciFunction;
                                dNode.Slot = subKey.PciSlot;
                                dNode.Level = bus.Level+1;
                                dNode.IsBritetorDevice = isBritetorDevice;
                                dNode.UniqueId = subKey.FullUserName;
                                dNode.DeviceKey = subKey;
                                dNode.HoverInfo = GetHoverInfo(dNode, port, (uint)subKey.DeviceHandle, proxy, portInfo, isBritetorDevice, subKey);

                                // Same secondary-bus handling as for a top-level key, using the
                                // subordinate's own handle, bus and family.
                                secondaryBus = DetermineSeconaryBus(port, (uint)subKey.DeviceHandle, subKey.PciBus, subKey.DeviceFamily, proxy, isBritetorDevice);
                                if (secondaryBus!=uint.MaxValue)
                                {
                                    if (!busMap.ContainsKey(secondaryBus))
                                    {
                                        // secondary bus
                                        Bus tmpBus = new Bus("Bus " + secondaryBus.ToString("X"), NodeType.Bus, secondaryBus);
                                        tmpBus.Parent = dNode;
                                        tmpBus.Level = dNode.Level + 1;
                                        busMap.Add(secondaryBus, tmpBus);
                                    }
                                    dNode.SecondaryBus = secondaryBus;
                                    dNode.NextPointers = new Node[1];
                                    dNode.NextPointers[0] = busMap[secondaryBus];
                                }
                                devNodeMap.Add(subKey.FullUserName, dNode);
                            }
                        }
   
                    }
                }
            }

            // build map between bus --> child node + parent node
            foreach (KeyValuePair<uint, Bus> bentry in busMap)
            {
                // Children of each bus are all devices whose PrimaryBus equals its number, in the
                // order devNodeMap enumerates them, and that order becomes left-to-right order in
                // the drawing.
                List<DeviceNode> nextL = new List<DeviceNode>();
                uint b = bentry.Key;
                foreach (KeyValuePair<string, DeviceNode> dentry in devNodeMap)
                {
                    // primary
                    if (dentry.Value.PrimaryBus == b)
                    {
                        nextL.Add(dentry.Value);
                    }
                    // secondary
                    if (bentry.Value.Parent == null && dentry.Value.SecondaryBus == b)
                    {
                        // Only a bus that has no parent yet takes a matching device; if several
                        // devices name the same secondary bus, the first one enumerated wins,
                        // because Parent is no longer null afterwards.
                        bentry.Value.Parent = dentry.Value;
                        bentry.Value.Level = dentry.Value.Level + 1;
                    }
                }
                // Replaces any array set earlier; a bus with no devices ends with an empty array,
                // which TopPanel_Paint uses to skip it.
                bentry.Value.NextPointers = new Node[nextL.Count];
                bentry.Value.NextPointers = nextL.ToArray();
            }
            
        }

        /// <summary>
        /// Returns the secondary bus number for bridge-type families, or uint.MaxValue. Type-0,
        /// generic and invalid families never get one. The 0x18 register is read through the port
        /// path for Britetor devices and directly otherwise, and an all-ones read is treated like a
        /// failure. Bits 15:8 are kept: a read of 0x00050403 gives 0x04, which is returned unless
        /// it is 0 or equals the device's own bus.
        /// </summary>
        private uint DetermineSeconaryBus(uint port, uint deviceHandle, uint bus, PdeDeviceFamily family, PdeDeviceProxy proxy, bool isBritetorDevice) {
            uint secBus = uint.MaxValue;
            if (family != PdeDeviceFamily.PciType0DeviceFamily&& family != PdeDeviceFamily.GenericDeviceFamily && family != PdeDeviceFamily.InvalidDeviceFamily)
            {
                uint busNumReg = uint.MaxValue;
                // A read exception is swallowed; the device is then drawn without a secondary bus.
                try
                {
                    if (isBritetorDevice)
                    {
                        busNumReg = proxy.ReadPortCfgRegisterDirect(deviceHandle, BUS_NUMBER_REGISTER, port);
                    } else
                    {
                        busNumReg = proxy.ReadCfgRegisterDirect(BUS_NUMBER_REGISTER);
                    }
                }
                catch (Exception err) {
                    // do nothing
                }
                if (busNumReg!=uint.MaxValue)
                {
                    busNumReg = busNumReg & 0x0000ff00;
                    busNumReg = busNumReg >> 8;
                    // A value equal to the primary bus would link the device's own bus below it
                    // and make the breadth-first walk in ConstructTree loop.
                    if (busNumReg!=0x00 && bus!=busNumReg)
                    {
                        secBus = busNumReg;
                    }
                }
            }
            return secBus;
        }

        /// <summary>
        /// Finds the port entry whose bus, function and slot all equal the key's and returns its
        /// PortNumber. The first match in the map's enumeration wins, and 0 is returned when none
        /// matches, so port 0 and "not found" give the same result.
        /// </summary>
        private uint GetPortFromKey(PdeDeviceKey key, Dictionary<int, PdePortInfo> portInfoMap)
        {
            uint port = 0x00;
            foreach (KeyValuePair<int, PdePortInfo> kvpair in portInfoMap)
            {
                PdePortInfo portInfo = kvpair.Value;
                if (portInfo.Bus == key.PciBus
                    && portInfo.Function == key.PciFunction
                    && portInfo.Slot == key.PciSlot)
                {
                    port = portInfo.PortNumber;
                    break;
                }
            }
            return port;
        }
        
        /// <summary>
        /// Builds the name/value rows for the hover popup. Britetor devices begin with port number,
        /// port type and, for NT ports, a requester ID. Every device then gets header type,
        /// command/status, class code and BAR0/BAR1; type 0 headers add BAR2 to BAR5, and other
        /// header types add memory and prefetchable base/limit. Config reads go through
        /// ReadRegister, so a failed read appears as all-ones values.
        /// </summary>
        private PdeNameValuePair[] GetHoverInfo(DeviceNode node, uint port, uint deviceHandle, PdeDeviceProxy proxy, PdePortInfo portInfo, bool isBritetorDevice, PdeDeviceKey key) {
            PdeNameValuePair pair;
            List<PdeNameValuePair> list = new List<PdeNameValuePair>();
            
            if (isBritetorDevice)
            {
                string portType = "";
                uint rid = 0x00;
                // A port with no NT type takes its name from PdeCommons.PortTypeArr, indexed by
                // the port's PortType; the two NT cases use fixed text.
                if (key.NTPortType == PdeNtPortType.NT_Port_None)
                {
                    portType = (PdeCommons.PortTypeArr[(int)portInfo.PortType]);
                }
                else if (key.NTPortType == PdeNtPortType.NT_Port_Virtual)
                {
                    portType = "NT Virtual";
                    PdeDeviceFamily devFamily = proxy.Key.DeviceFamily;
                }
                else
                {
                    portType = "NT Link";
                    PdeDeviceFamily devFamily = proxy.Key.DeviceFamily;
                }
                
                if (key.NTPortType != PdeNtPortType.NT_Port_None) {
                    // The RID is fetched through the device handle of this port's entry in the
                    // proxy's PortInforMap.
                    rid = proxy.FetchRID(proxy.PortInforMap[(int)portInfo.PortNumber].PortDeviceHandle, false);
                }

                pair = new PdeNameValuePair("Port No.", portInfo.PortNumber.ToString());
                list.Add(pair);
                pair = new PdeNameValuePair("Port Type", portType);
                list.Add(pair);
                if (key.NTPortType != PdeNtPortType.NT_Port_None)
                {
                    // Padded to at least four hex digits, e.g. 0x100 shows as 0100.
                    pair = new PdeNameValuePair("Requester ID", rid.ToString("X").PadLeft(4, '0'));
                    list.Add(pair);
                }
            }
            // Header register
            uint value = ReadRegister(0x0C, port, deviceHandle, node.IsBritetorDevice, proxy);
            value = value & (0x007F0000);
            value = value >> 16;
            ConfigHeaderType type = (ConfigHeaderType)(int)value;
            // Every value other than Type0 is labelled "Type 1", including 0x7F from an all-ones
            // failed read.
            if (type == ConfigHeaderType.Type0) {
                pair = new PdeNameValuePair("Header Type", "Type 0");
            } else {
                pair = new PdeNameValuePair("Header Type", "Type 1");
            }
            list.Add(pair);
            // PCI Command register
            value = ReadRegister(0x04, port, deviceHandle, node.IsBritetorDevice, proxy);
            // The full 32-bit value, with command in the low half and status in the high half,
            // padded to eight digits.
            pair = new PdeNameValuePair("PCI Command/Status", value.ToString("X").PadLeft(8, '0'));
            list.Add(pair);

            // class code 
            value = ReadRegister(0x08, port, deviceHandle, node.IsBritetorDevice, proxy);
            // The upper 16 bits of offset 0x08 are base class and subclass, while the low half is
            // dropped; e.g. 0x06040001 shows as 0604.
            value = value & (0xffff0000);
            value = value >> 16;
            pair = new PdeNameValuePair("Class Code", (value.ToString("X")).PadLeft(4, '0'));
            list.Add(pair);

            // BAR0, BAR1
            PdeBarProperties barProp = proxy.GetBarProperties(0);
            // BAR0 and BAR1 are read from the proxy without a port handle on every path, whereas
            // BAR2 to BAR5 below use the port's handle for Britetor devices.
            pair = new PdeNameValuePair("BAR0/Size",barProp.BarValue.ToString("X").PadLeft(8,'0') +"/"+barProp.Size.ToString("X"));
            list.Add(pair);
            barProp = proxy.GetBarProperties(1);
            pair = new PdeNameValuePair("BAR1/Size", barProp.BarValue.ToString("X").PadLeft(8, '0') + "/" + barProp.Size.ToString("X"));
            list.Add(pair);

            // Only type 0 headers have BAR2 to BAR5; for Britetor devices these are read through
            // the port's device handle from PortInforMap.
            if (type == ConfigHeaderType.Type0) 
            {
                // BAR2, BAR3
                if (!node.IsBritetorDevice)
                {
                    barProp = proxy.GetBarProperties(2);
                }
                else
                {
                    barProp = proxy.GetBarProperties(proxy.PortInforMap[(int)portInfo.PortNumber].PortDeviceHandle, 2);
                }
                pair = new PdeNameValuePair("BAR2/Size", barProp.BarValue.ToString("X").PadLeft(8, '0') + "/" + barProp.Size.ToString("X"));
                list.Add(pair);
                if (!node.IsBritetorDevice)
                {
                    barProp = proxy.GetBarProperties(3);
                }
                else
                {
                    barProp = proxy.GetBarProperties(proxy.PortInforMap[(int)portInfo.PortNumber].PortDeviceHandle, 3);
                }
                pair = new PdeNameValuePair("BAR3/Size", barProp.BarValue.ToString("X").PadLeft(8, '0') + "/" + barProp.Size.ToString("X"));
                list.Add(pair);
                // BAR4, BAR5
                if (!node.IsBritetorDevice)
                {
                    barProp = proxy.GetBarProperties(4);
                }
                else
                {
                    barProp = proxy.GetBarProperties(proxy.PortInforMap[(int)portInfo.PortNumber].PortDeviceHandle, 4);
                }
                pair = new PdeNameValuePair("BAR4/Size", barProp.BarValue.ToString("X").PadLeft(8, '0') + "/" + barProp.Size.ToString("X"));
                list.Add(pair);
                if (!node.IsBritetorDevice)
                {
                    barProp = proxy.GetBarProperties(5);
                }
                else
                {
                    barProp = proxy.GetBarProperties(proxy.PortInforMap[(int)portInfo.PortNumber].PortDeviceHandle, 5);
                }
                pair = new PdeNameValuePair("BAR5/Size", barProp.BarValue.ToString("X").PadLeft(8, '0') + "/" + barProp.Size.ToString("X"));
                list.Add(pair);
            }
            else
            {
                // Memory Base, Memory Limit (Type 01h)
                value = ReadRegister(0x20, port, deviceHandle, node.IsBritetorDevice, proxy);
                // Offset 0x20 holds memory base in the low 16 bits and memory limit in the high
                // 16; e.g. 0xFFF0E000 shows base E000 and limit FFF0.
                uint base_t = value;
                base_t = base_t & (0x0000ffff);
                pair = new PdeNameValuePair("Mem Base", base_t.ToString("X").PadLeft(4,'0'));
                list.Add(pair);

                base_t = value;
                base_t = (base_t & (0xffff0000)) >> 16;
                pair = new PdeNameValuePair("Mem Limit", base_t.ToString("X").PadLeft(4, '0'));
                list.Add(pair);
                
                // Pre-fetchable base/limit
                value = ReadRegister(0x24, port, deviceHandle, node.IsBritetorDevice, proxy);
                // The prefetchable pair at 0x24 is split the same way.
                base_t = value;
                base_t = base_t & (0x0000ffff);
                pair = new PdeNameValuePair("Prefetch. Mem Base", base_t.ToString("X").PadLeft(4, '0'));
                list.Add(pair);

                base_t = value;
                base_t = (base_t & (0xffff0000)) >> 16;
                pair = new PdeNameValuePair("Prefetch. Mem Limit", base_t.ToString("X").PadLeft(4, '0'));
                list.Add(pair);
            }
            return list.ToArray();
        }
        /// <summary>
        /// Reads one config dword through the port path for Britetor devices, or directly
        /// otherwise. Any exception is swallowed and uint.MaxValue returned, so callers get all
        /// ones instead of an error.
        /// </summary>
        private uint ReadRegister(uint addr, uint port, uint deviceHandle, bool isBritetorDevice, PdeDeviceProxy proxy)
        {
            uint value = uint.MaxValue;
            try
            {
                if (isBritetorDevice)
                {
                    value = proxy.ReadPortCfgRegisterDirect(deviceHandle, addr, port);
                }
                else
                {
                    value = proxy.ReadCfgRegisterDirect(addr);
                }
            }
            catch (PdeRegisterAccessException accessException)
            {
                // do nothing
            }
            catch (Exception err)
            {
                // do nothing
            }
            return value;
        }

        #endregion

        #region EventHandlers
        /// <summary>
        /// Re-places the root label and every device label at their stored StartX/StartY plus the
        /// current scroll offset.
        /// </summary>
        private void TopPanel_Enter(object sender, EventArgs e)
        {
        Point scrollPos = TopPanel.AutoScrollPosition;
        // Throws KeyNotFoundException if no tree was built, because the "Root" label exists only
        // after DrawNode.
        Label l = DeviceLabelMap["Root"];
        l.SetBounds(scrollPos.X+Root.StartX, scrollPos.Y+Root.StartY, rectangleWidth, rectangleHeight);
        Queue<Node>[] data = Q.ToArray();
        for (int i = 0; i < data.GetLength(0); i++) {
            Node[] nodeArr = data[i].ToArray();
            for (int j = 0; j < nodeArr.GetLength(0); j++) {
                if (nodeArr[j].Type == NodeType.Device) {
                    DeviceNode node = (DeviceNode)nodeArr[j];
                    l = DeviceLabelMap[node.UniqueId];
                    l.SetBounds(scrollPos.X+node.StartX, scrollPos.Y+node.StartY, rectangleWidth, rectangleHeight);
                }
            }
        }
    }
        /// <summary>
        /// Runs on every repaint. It re-places labels at scroll-adjusted positions and draws lines
        /// with the event's Graphics, so lines follow scrolling. Because Q is in breadth-first
        /// order, a bus is handled before its child devices, and that order matters: each device
        /// reads its parent bus's DrawColor, which is assigned here.
        /// </summary>
        private void TopPanel_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Point scrollPos = TopPanel.AutoScrollPosition;
            Queue<Node>[] data = Q.ToArray();
            for (int i=0;i<data.GetLength(0);i++) {
                Node[] nodeArr = data[i].ToArray();
                // The colour index restarts at 0 for each level group, so buses in different
                // groups can share a colour.
                uint busCount = 0x00;
                for(int j=0;j<nodeArr.GetLength(0);j++) {
                    Label l; DeviceNode node;
                    switch (nodeArr[j].Type)
                    {
                        case NodeType.Root:
                            l = DeviceLabelMap["Root"];
                            l.SetBounds(scrollPos.X+Root.StartX, scrollPos.Y+Root.StartY, rootWidth, rectangleHeight);
                            break;
                        case NodeType.Device:
                            node = (DeviceNode)nodeArr[j];
                            l = DeviceLabelMap[node.UniqueId];
                            l.SetBounds(scrollPos.X+node.StartX, scrollPos.Y+node.StartY, rectangleWidth, rectangleHeight);
                            // The cast relies on a device's parent being a Bus, which holds for
                            // every device that BuildData creates.
                            Pen devicePen = new Pen(((Bus)node.Parent).DrawColor);
                            // Vertical drop from the top centre of the device box up
                            // verticalBusToDeviceBarHeight pixels to the bus line.
                            g.DrawLine(devicePen, node.StartX+rectangleWidth/2 + scrollPos.X, node.StartY + scrollPos.Y, node.StartX+rectangleWidth/2 + scrollPos.X, node.StartY-verticalBusToDeviceBarHeight + scrollPos.Y);
                            break;
                        case NodeType.Bus:
                            Bus bus = (Bus)nodeArr[j];
                            // A bus with no devices gets no colour, line or connector, so its name
                            // is not shown either.
                            if (bus.NextPointers.GetLength(0) > 0)
                            {
                                // busCount advances only for drawn buses; e.g. the third drawn bus
                                // in a group gets BusColors[2], LimeGreen.
                                bus.DrawColor = BusColors[(busCount++%10)];
                                Pen pen = new Pen(bus.DrawColor);
                                g.DrawLine(pen, bus.StartX+scrollPos.X, bus.StartY+scrollPos.Y, bus.EndX+scrollPos.X, bus.EndY+scrollPos.Y);
                                // connector
                                int pointCount = bus.ConnectorPoints.GetLength(0);
                                // With the four points from DrawNode this draws three segments and
                                // writes the name after the last one.
                                for (int pc =0;pc<pointCount-1;pc++)
                                {
                                    g.DrawLine(pen, bus.ConnectorPoints[pc].X+scrollPos.X, bus.ConnectorPoints[pc].Y+scrollPos.Y, 
                                                    bus.ConnectorPoints[pc+1].X+scrollPos.X, bus.ConnectorPoints[pc+1].Y+scrollPos.Y);
                                    if (pc + 1 == pointCount - 1)
                                    {
                                        // draw bus name
                                        g.DrawString(bus.Name, defaultFont, Brushes.Black, bus.ConnectorPoints[pc+1].X+scrollPos.X+busTextHDisplacement, bus.ConnectorPoints[pc+1].Y+scrollPos.Y-busTextVDisplacement);
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Breadth-first walk from Root. A new inner queue starts whenever a dequeued node's Level
        /// differs from the previous node's, and each finished queue is appended to Q. In the usual
        /// graph Q[0] is the root, Q[1] bus 0 and Q[2] its devices, after which bus and device
        /// groups alternate.
        /// </summary>
        private void ConstructTree()
        {
            Queue<Node> S = new Queue<Node>();
            Queue<Node> tempQueue = new Queue<Node>();
            if (Root == null)
                return;
            Node curNode = Root;
            S.Enqueue(Root);
            while (S.Count > 0)
            {
                Node node = S.Dequeue();
                // Comparing with the previous node rather than counting levels means that a level
                // value that reappears after a different one starts another group.
                if (node.Level != curNode.Level)
                {
                    Q.Enqueue(tempQueue);
                    tempQueue = new Queue<Node>();
                }
                curNode = node;
                tempQueue.Enqueue(node);
                // Devices without a secondary bus keep the empty array from Node, so nothing is
                // enqueued for them.
                if (node.NextPointers != null)
                {
                    for (int i =0;i<node.NextPointers.GetLength(0);i++)
                    {
                        S.Enqueue(node.NextPointers[i]);
                    }
                }
            }
            // The last group is never closed inside the loop, so it is added here.
            if (tempQueue.Count > 0)
            {
                Q.Enqueue(tempQueue);
            }
        }

        /// <summary>
        /// Makes two passes over Q. The first assigns StartX/StartY to every node and builds each
        /// bus's line and connector; the second creates labels for the root and the devices, adds
        /// them to TopPanel and records the devices in DeviceNodeMap under their label names.
        /// Positions are stored unscrolled, and the current AutoScrollPosition is added only when
        /// bounds are set.
        /// </summary>
        private void DrawNode()
        {
            int startX=0;
            int startY=0;
            

            Queue<Node>[] data = Q.ToArray();
            // The widest group sets the canvas width.
            int maxWidth = 0;
            int dataQueueCount = data.GetLength(0);
            for (int i = 0; i < dataQueueCount; i++) {
                if (maxWidth < data[i].Count) {
                    maxWidth = data[i].Count;
                }
            }
            // E.g. a widest group of 3 gives 80×4 + 15×2 + 2×10 = 370 pixels, which is then raised
            // to the panel width if smaller.
            screenWidth = (rectangleWidth * (maxWidth + 1)) + (horizontalSpacer * (maxWidth - 1)) + 2 * (marginX);
            // E.g. 5 groups give (30+30)×2 + 20×2 + 80 + 2×5 = 250 pixels, which is then raised to
            // the panel height if smaller.
            screenHeight = ((rectangleHeight + verticalDeviceToBusBarHeight) * ((dataQueueCount - 1) / 2)) + ((verticalBusToDeviceBarHeight) * ((dataQueueCount - 1) / 2)) + rectangleWidth + 2 * (marginY);
            
            if (screenHeight < TopPanel.Size.Height) { screenHeight = TopPanel.Size.Height; }
            if (screenWidth < TopPanel.Size.Width) { screenWidth = TopPanel.Size.Width; }

            // Lets the panel scroll once labels lie past its edges.
            TopPanel.AutoScroll = true;

            // Horizontal centre of the canvas; the root and the first bus of each level are
            // centred on it.
            startX = (TopPanel.Location.X + (screenWidth / 2));
            startY = TopPanel.Location.Y;
            
            for (int i=0;i<dataQueueCount;i++) {
                Node[] nodeArr = data[i].ToArray();
                int nodeCount = nodeArr.GetLength(0);
                for (int j=0;j<nodeCount;j++) {
                    switch (nodeArr[j].Type)
                    {
                        case NodeType.Root:
                            // The root's left edge sits half a device box left of the centre and
                            // marginY below the top.
                            nodeArr[j].StartX = startX-rectangleWidth/2;
                            nodeArr[j].StartY = startY + marginY;
                            break;
                        case NodeType.Device:
                            int prevDeviceX = 0;
                            int prevDeviceY = 0;
                            // The first device of a group hangs under its own parent bus, half a
                            // box left of the bus start, so the bus meets the box centre. Each
                            // later device steps right by box width plus spacer from its left
                            // neighbour, whichever bus that neighbour belongs to; e.g. bus.StartX
                            // - 40, then +95.
                            if (j == 0)
                            {
                                prevDeviceX = nodeArr[j].Parent.StartX;
                                prevDeviceY = nodeArr[j].Parent.StartY;
                                nodeArr[j].StartX = prevDeviceX - rectangleWidth / 2;
                                nodeArr[j].StartY = prevDeviceY + verticalBusToDeviceBarHeight;
                            }
                            else
                            {
                                prevDeviceX = nodeArr[j - 1].StartX;
                                prevDeviceY = nodeArr[j - 1].StartY;
                                nodeArr[j].StartX = prevDeviceX + rectangleWidth + horizontalSpacer;
                                nodeArr[j].StartY = prevDeviceY;
                            }
                            break;
                        case NodeType.Bus:
                            Bus bus = (Bus)nodeArr[j];
                            int prevStartX = 0;
                            int prevStartY = 0;
                            // The first bus of a level is centred on startX using the size of the
                            // following group: with 3 devices next, spaceOccupied = 2×80 + 2×15 =
                            // 190, so the line starts 95 left of centre. With no following group,
                            // spaceOccupied is -95 and the bus starts 47 right of centre.
                            if (j == 0)
                            {
                                    // calculate next lvl has no.of children
                                    int nextLevelChildCount = 0;
                                    if ((i + 1) < dataQueueCount)
                                    {
                                        nextLevelChildCount = data[i + 1].Count;
                                    }
                                    int spaceOccupied = ((nextLevelChildCount-1) * rectangleWidth) + ((nextLevelChildCount-1) * horizontalSpacer);
                                    prevStartX = bus.Parent.StartX;
                                    prevStartY = bus.Parent.StartY;
                                    bus.StartX = startX - (spaceOccupied)/2;
                                    bus.StartY = prevStartY + rectangleWidth + verticalDeviceToBusBarHeight;
                            }
                            else
                            {
                                // A later bus in a group starts one box width plus spacer to the
                                // right of the previous bus's end.
                                prevStartX = ((Bus)nodeArr[j - 1]).EndX;
                                prevStartY = ((Bus)nodeArr[j - 1]).EndY;
                                bus.StartX = prevStartX + rectangleWidth + horizontalSpacer;
                                bus.StartY = prevStartY;
                            }
                            // E.g. 3 children give 2×80 + 2×15 = 190; one child gives 0, a line of
                            // no length; no children give -95.
                            bus.BusWidth = ((bus.NextPointers.GetLength(0) - 1) * rectangleWidth) + ((bus.NextPointers.GetLength(0) - 1) * horizontalSpacer);
                            bus.EndX = (bus.StartX + bus.BusWidth);
                            bus.EndY = bus.StartY;

                            // Build Connector
                            List<Point> points = new List<Point>();

                            // The connector runs from the parent box's bottom centre, down
                            // verticalSpacer plus busOffset × j, across to the bus midpoint, then
                            // down to the bus line.
                            int x = bus.Parent.StartX + (rectangleWidth / 2);
                            int y = bus.Parent.StartY + (rectangleHeight);
                            points.Add(new Point(x, y));
                            
                            y = y + verticalSpacer + busOffset*j;
                            points.Add(new Point(x, y));

                            x = (bus.StartX + (bus.BusWidth / 2));
                            points.Add(new Point(x, y));

                            y = bus.StartY;
                            points.Add(new Point(x, y));
                            bus.ConnectorPoints = new Point[points.Count];
                            bus.ConnectorPoints = points.ToArray();
                            break;
                        default:
                            break;
                    }
                }
            }
            // Read once for this pass; labels take positions offset by the scroll at creation
            // time.
            Point scrollPos = TopPanel.AutoScrollPosition;
            for (int i=0;i<dataQueueCount;i++) {
                Node[] nodeArr = data[i].ToArray();
                int outerNodeLen = nodeArr.GetLength(0);
                for (int j=0;j<outerNodeLen;j++) {
                    switch (nodeArr[j].Type)
                    {
                        case NodeType.Root:
                            Node node = nodeArr[j];
                            // The root label's name is the literal "Root", which DoDraw, the paint
                            // handler and TopPanel_Enter look up.
                            Label rootLabel = CreateLabel(node.Name, "Root");
                            rootLabel.SetBounds(scrollPos.X+node.StartX, scrollPos.Y + node.StartY, rootWidth, rectangleHeight);
                            rootLabel.BackColor = Color.LightGray;
                            TopPanel.Controls.Add(rootLabel);
                            break;
                        case NodeType.Device:
                            DeviceNode devNode = (DeviceNode)(nodeArr[j]);
                            // Device labels are named by UniqueId, so DeviceNodeMap and
                            // DeviceLabelMap share that key and the mouse handlers can map a label
                            // back to its node.
                            Label devLabel = CreateLabel(devNode.Name, devNode.UniqueId);
                            devLabel.SetBounds(scrollPos.X + devNode.StartX, scrollPos.Y + devNode.StartY, rectangleWidth, rectangleHeight);
                            // The colours match the legend labels built in InitializeComponent.
                            if (devNode.IsBritetorDevice) { devLabel.BackColor = Color.LightSkyBlue; }
                            else { devLabel.BackColor = Color.LemonChiffon; }
                            TopPanel.Controls.Add(devLabel);
                            // Only device labels enter DeviceNodeMap; the handlers use this to
                            // tell the root label apart from device labels.
                            DeviceNodeMap.Add(devLabel.Name, devNode);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a box label with the shared font and context menu, hooks the hover, click, leave
        /// and mouse-up handlers, and registers the label in DeviceLabelMap by name; a repeated
        /// name makes Add throw, which is why RefreshForm clears the map first.
        /// </summary>
        public Label CreateLabel(string text, string name)
        {
            Label l = new Label();
            l.Text = text;
            l.Name = name;
            l.TextAlign = ContentAlignment.MiddleCenter;
            l.BorderStyle = BorderStyle.FixedSingle;
            l.BackColor = Color.LightYellow;
            l.Font = defaultFont;
            l.MouseHover += new EventHandler(label_MouseHover);
            l.Click += new EventHandler(label_Click);
            l.MouseLeave += new EventHandler(label_MouseLeave);
            l.MouseUp += new MouseEventHandler(label_MouseUp);
            l.ContextMenuStrip = LabelContextMenuStrip;

            DeviceLabelMap.Add(name, l);
            return l;
        }
        /// <summary>
        /// On right-button release, sets the menu state for the label: the whole menu is disabled
        /// for the root label, the memory-mapped item is enabled only for supported Britetor
        /// devices, and the AHB item only for the Vega and Draco2 families. It also records
        /// currentDeviceNode for the menu's click handlers.
        /// </summary>
        private void label_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Label labelObj = (Label)(sender);
                // Context menu enabled only for device labels
                if (!DeviceNodeMap.ContainsKey(labelObj.Name))
                {
                    // Disables the whole shared strip; the next right-click on a device label
                    // enables it again.
                    labelObj.ContextMenuStrip.Enabled = false;
                    return ;
                }
                labelObj.ContextMenuStrip.Enabled = true;
                currentDeviceNode = DeviceNodeMap[labelObj.Name];
                PdeDeviceKey key = currentDeviceNode.DeviceKey;
                if (!PdeDeviceUtil.IsSupportedBritetorDevice(key, false))
                {
                    MmapToolStripMenuItem.Enabled = false;
                }
                else
                {
                    MmapToolStripMenuItem.Enabled = true;
                }
                if (key.DeviceFamily == PdeDeviceFamily.VegaDeviceFamily ||
                    key.DeviceFamily == PdeDeviceFamily.Draco2DeviceFamily)
                {
                    aHBMemoryMappedInterfaceToolStripMenuItem.Enabled = true;
                }
                else
                {
                    aHBMemoryMappedInterfaceToolStripMenuItem.Enabled = false;
                }
            }
        }
        /// <summary>
        /// A click on a device label selects its key in the remote device list; the root label is
        /// not in DeviceNodeMap and is ignored.
        /// </summary>
        private void label_Click(object sender, EventArgs e)
        {
            Label labelObj = (Label)(sender);
            if (DeviceNodeMap.ContainsKey(labelObj.Name))
            {
                DeviceNode node = DeviceNodeMap[labelObj.Name];
                PdeDeviceKey key = node.DeviceKey;
                SelectDevice(key);
            }
        }
        /// <summary>
        /// Resets the hand cursor set on hover and hides the shared popup.
        /// </summary>
        private void label_MouseLeave(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Default;
            popup.HidePopup();
        }

        /// <summary>
        /// Places the popup just below the label in screen coordinates. When it would pass the
        /// primary screen's right edge it shifts left by the overflow, and when it would pass the
        /// bottom it flips above the label with a verticalSpacer gap. E.g. a label at x 1800 with a
        /// popup 200 wide on a 1920 screen overflows by 80 and moves to 1720. The root label
        /// changes only the cursor.
        /// </summary>
        private void label_MouseHover(Object sender, EventArgs e)
        {
            Label labelObj = (Label)(sender);
            this.Cursor = Cursors.Hand;
            Rectangle clientRect = labelObj.ClientRectangle;
            Point screenPoint = labelObj.PointToScreen(new Point(clientRect.X,clientRect.Y));
            int xOffset = screenPoint.X;
            int yOffset = screenPoint.Y+rectangleHeight;

            if ((xOffset + popup.PopupWidth) > Screen.PrimaryScreen.Bounds.Width)
            {
                int diff = (xOffset + popup.PopupWidth)-Screen.PrimaryScreen.Bounds.Width;
                xOffset = xOffset - diff;
            }
            if ((yOffset + popup.PopupHeight) > Screen.PrimaryScreen.Bounds.Height)
            {
                yOffset = screenPoint.Y - popup.PopupHeight-verticalSpacer;
            }

            if (DeviceNodeMap.ContainsKey(labelObj.Name))
            {
                DeviceNode node = DeviceNodeMap[labelObj.Name];

                // Title of device ID (four hex digits), vendor ID and revision, then bus, slot and
                // function from the node's key, e.g. "0A1B 1234 2 [B:3 S:0 F:0]".
                string title = node.DeviceId.ToString("X").PadLeft(4, '0') + " " +
                               node.VendorId.ToString("X")+ " " +
                               node.Revision.ToString("X") + 
                               " [B:"+node.DeviceKey.PciBus.ToString("X") + " S:" + node.DeviceKey.PciSlot.ToString("X") + " F:" + node.DeviceKey.PciFunction.ToString("X") + "]";
                popup.ShowPopup(title, node.HoverInfo, xOffset, yOffset);
            }
        }

        /// <summary>
        /// Selects the right-clicked device in the remote device list, then reads the list's
        /// selected key back and opens the PCI config register form for that key.
        /// </summary>
        private void ConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentDeviceNode == null) { return; }
            PdeDeviceKey key = currentDeviceNode.DeviceKey;
            SelectDevice(key);
            PecRemoteDeviceList remoteDeviceList = PecFormManager.Mgr.DeviceExplorer.RemoteDeviceList;
            key = remoteDeviceList.SelectedDeviceKey;
            OpenForm(PdeManager.DeviceOperations.RegistersPciConfiguration, key);
        }

        /// <summary>
        /// Same flow as the config item, opening the memory-mapped register view.
        /// </summary>
        private void MmapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentDeviceNode == null) { return; }
            PdeDeviceKey key = currentDeviceNode.DeviceKey;
            SelectDevice(key);
            PecRemoteDeviceList remoteDeviceList = PecFormManager.Mgr.DeviceExplorer.RemoteDeviceList;
            key = remoteDeviceList.SelectedDeviceKey;
            OpenForm(PdeManager.DeviceOperations.RegistersMemoryMapped, key);
        }

        /// <summary>
        /// Same flow as the config item, opening the AHB memory-mapped interface view.
        /// </summary>
        private void aHBMemoryMappedInterfaceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentDeviceNode == null) { return; }
            PdeDeviceKey key = currentDeviceNode.DeviceKey;
            SelectDevice(key);
            PecRemoteDeviceList remoteDeviceList = PecFormManager.Mgr.DeviceExplorer.RemoteDeviceList;
            key = remoteDeviceList.SelectedDeviceKey;
            OpenForm(PdeManager.DeviceOperations.AHBMemoryMappedInterface, key);
        }
        #endregion

        #region interactions
        /// <summary>
        /// Setting the AllPciDevices type first means the item is selected from the full PCI list,
        /// whichever type was shown before.
        /// </summary>
        private void SelectDevice(PdeDeviceKey key) {
            PecRemoteDeviceList remoteDeviceList = PecFormManager.Mgr.DeviceExplorer.RemoteDeviceList;
            remoteDeviceList.SelectDeviceType(PecRemoteDeviceList.SelectedPciDeviceType.AllPciDevices);
            remoteDeviceList.SelectItem(key);
        }
        /// <summary>
        /// Builds the label text and asks the form manager to open the operation in remote mode.
        /// Type-0 and Cygnus devices get {device-vendor-revision}; other devices get
        /// {device-revision}, followed by "-" and the direction's name when the direction is not
        /// Regular. A failure is logged and not shown to the user.
        /// </summary>
        private void OpenForm(PdeManager.DeviceOperations deviceOp, PdeDeviceKey deviceKey)
        {
            string buttonLabel = "";

            if(deviceKey.DeviceFamily ==PdeDeviceFamily.PciType0DeviceFamily ||
                deviceKey.DeviceFamily == PdeDeviceFamily.CygnusDeviceFamily) {
                    buttonLabel = PdeManager.DeviceOperationUtil.GetOperationString(deviceOp) + " {" +
                              deviceKey.PciDeviceId.ToString("X") + "-" +
                              deviceKey.PciVendorId.ToString("X") + "-" +
                              deviceKey.PciRevision.ToString("X") + "}";
            }
            else {
                string suffix = deviceKey.Direction!=DeviceDirection.Regular? "-" + deviceKey.Direction:"";
                buttonLabel = PdeManager.DeviceOperationUtil.GetOperationString(deviceOp) + " {" +
                                  deviceKey.PciDeviceId.ToString("X") + "-" +
                                  deviceKey.PciRevision.ToString("X") + suffix + "}";
            }
            try
            {
                PecFormManager.Mgr.DeviceOperationSelected(deviceKey, deviceOp, buttonLabel, PdeDeviceAccessMode.REMOTE, null);
            }
            catch (Exception err)
            {
                PdeLogHandler.logger.logError("Error opening " + deviceOp.ToString(), err);
            }
        }
        #endregion
        #region Misc.
        /// <summary>
        /// Fixed status text for this view, returned through the base class's Status.
        /// </summary>
        public override string Status
        {
            get
            {
                return ("System Tree View");
            }
        }
        
        #endregion

        #region Windows Form Designer generated code
      
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// Scrolling panel that holds every tree label and receives the Paint handler that draws
        /// the lines.
        /// </summary>
        protected System.Windows.Forms.Panel TopPanel;
        protected System.Windows.Forms.Label label3;
        protected System.Windows.Forms.Label label2;
        protected System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Shared by every box label through CreateLabel; label_MouseUp enables or disables it and
        /// its items for each device.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip LabelContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem ConfigToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem MmapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aHBMemoryMappedInterfaceToolStripMenuItem;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components, among them the context menu strip, which was
            // created with this container.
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
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.LabelContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ConfigToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MmapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aHBMemoryMappedInterfaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.TopPanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.LabelContextMenuStrip.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // LabelContextMenuStrip
            // 
            this.LabelContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ConfigToolStripMenuItem,
            this.MmapToolStripMenuItem,
            this.aHBMemoryMappedInterfaceToolStripMenuItem});
            this.LabelContextMenuStrip.Name = "ContextMenuStrip";
            this.LabelContextMenuStrip.ShowImageMargin = false;
            this.LabelContextMenuStrip.Size = new System.Drawing.Size(211, 92);
            // 
            // ConfigToolStripMenuItem
            // 
            this.ConfigToolStripMenuItem.Name = "ConfigToolStripMenuItem";
            this.ConfigToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.ConfigToolStripMenuItem.Text = "PCI Config Register";
            this.ConfigToolStripMenuItem.Click += new System.EventHandler(this.ConfigToolStripMenuItem_Click);
            // 
            // MmapToolStripMenuItem
            // 
            this.MmapToolStripMenuItem.Name = "MmapToolStripMenuItem";
            this.MmapToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.MmapToolStripMenuItem.Text = "Memory Mapped Registers";
            this.MmapToolStripMenuItem.Click += new System.EventHandler(this.MmapToolStripMenuItem_Click);
            // 
            // aHBMemoryMappedInterfaceToolStripMenuItem
            // 
            this.aHBMemoryMappedInterfaceToolStripMenuItem.Name = "aHBMemoryMappedInterfaceToolStripMenuItem";
            this.aHBMemoryMappedInterfaceToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.aHBMemoryMappedInterfaceToolStripMenuItem.Text = "AHB Memory Mapped Interface";
            this.aHBMemoryMappedInterfaceToolStripMenuItem.Click += new System.EventHandler(this.aHBMemoryMappedInterfaceToolStripMenuItem_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.TopPanel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 5.166667F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 94.83334F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(850, 600);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // TopPanel
            // 
            this.TopPanel.BackColor = System.Drawing.Color.White;
            this.TopPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TopPanel.Location = new System.Drawing.Point(0, 30);
            this.TopPanel.Margin = new System.Windows.Forms.Padding(0);
            this.TopPanel.Name = "TopPanel";
            this.TopPanel.Size = new System.Drawing.Size(850, 570);
            this.TopPanel.TabIndex = 3;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(850, 30);
            this.panel1.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.LightSkyBlue;
            this.label2.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(178, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(77, 14);
            this.label2.TabIndex = 5;
            this.label2.Text = "BRITETOR Device";
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.LemonChiffon;
            this.label1.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(67, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(105, 14);
            this.label1.TabIndex = 7;
            this.label1.Text = "Non-BRITETOR Device";
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(5, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 14);
            this.label3.TabIndex = 6;
            this.label3.Text = "Legend-";
            // 
            // PecTreeViewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScroll = true;
            this.AutoSize = true;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "PecTreeViewForm";
            this.Size = new System.Drawing.Size(850, 600);
            this.LabelContextMenuStrip.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

    }
}
