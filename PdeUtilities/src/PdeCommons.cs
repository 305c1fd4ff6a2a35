using System.Windows.Forms;
using System.IO;

namespace PdeUtilities
{
    public static class PdeCommons
    {
        #region enum
        /// <summary>
        /// Each of these enums ends with an INVALID member numbered one past the last real value.
        /// </summary>
        public enum DENEB_PROBE_SELECT
        {
            SEL_A = 0,
            SEL_B = 1,
            INVALID = 2
        }

        public enum DENEB_MODULES
        {
            PHY = 0,
            DLL = 1,
            TIC = 2,
            RDR = 3,
            SCH = 4,
            SOPS = 5,
            INVALID = 6
        }


        public enum DENEB_VCORE_MODULES
        {
            RESET = 0,
            EEPROM = 1,
            CHIME = 2,
            I2C = 3,
            INVALID = 4
        }

        public enum BRITETOR_FUNCTIONS
        {
            PCIEXPRESS = 0,
            DMA = 1,
            INVALID = 2,

        }




        /// <summary>
        /// FAMILY_INVALID (13) is the last member; a family inserted before it changes its value.
        /// </summary>
        public enum DEVICES_FAMILY
        {
            VEGA = 0,
            VEGA_LITE = 1,
            PBRIDGE = 2,
            ALTAIR = 3,
            ALTAIRXL = 4,
            DENEB = 5,
            SIRIUS = 6,
            CYGNUS = 7,
            DRACO = 8,
            DRACO2 = 9,
            MIRA = 10,
            MIRALEGACY = 11,
            NONPLX = 12,
            FAMILY_INVALID = 13
        }

        #endregion enum

        #region  const data types
        /// <summary>
        /// A mutable static, not a constant: any code may change it at run time, and every reader
        /// sees the change.
        /// </summary>
        public static bool INTERNAL_MODE_ENABLED = false;

        public const uint NT_VIRTUAL_PORT = 16;
        public const uint NT_LINK_PORT = 17;
        /// <summary>
        /// 0x3E and 0x3F are 62 and 63; the _1 pair below is 60 and 61. All four sit just under
        /// NT_P2P_PORT (64) and DMA_PORT (65).
        /// </summary>
        public const uint CYG_NT_VIRTUAL_PORT = 0x3E;
        public const uint CYG_NT_LINK_PORT = 0x3F;
        // BRITETOR ,  cyg, sirius..
        public const uint CYG_NT_VIRTUAL_PORT_1 = 0x3C;
        public const uint CYG_NT_LINK_PORT_1 = 0x3D;
        public const uint DMA_PORT = 65;
        public const uint NT_P2P_PORT = 64;
        /// <summary>
        /// Consecutive values, so function n for n in 0-3 is DMA_FUNCTION0 + n, e.g. 33 + 2 = 35.
        /// </summary>
        public const uint DMA_FUNCTION0 = 33;
        public const uint DMA_FUNCTION1 = 34;
        public const uint DMA_FUNCTION2 = 35;
        public const uint DMA_FUNCTION3 = 36;
        public const uint DMA_DESCRIPTOR = 32;

        public static uint PORT_WIDTH = 4096;
        public static uint AHB_ACCESS_CONTROL_REG = 0xbfc;


        /// <summary>
        /// Example: a register value of 0x00005001, masked and shifted right by 8, gives a next
        /// pointer of 0x50.
        /// </summary>
        public static uint PciConfigHeaderNextCapMask = 0x0000ff00;  // mask to extarct the next capability pointer from Symbol register
        public static uint PciConfigHeaderNextShift = 8;   // # bit shift to extarct the next capability pointer from Symbol register

        /// <summary>
        /// The standard PCI header fills offsets 0x00-0x3F, so capability structures start at 0x40
        /// or higher.
        /// </summary>
        public static uint PciConfigHeaderLimit = 0x40;  // value to determine if the structure is PCIE by detecting the PCI cap pointer
        /// <summary>
        /// Example: 0x14010001, masked with 0xfff00000 and shifted right by 20, gives a next offset
        /// of 0x140.
        /// </summary>
        public static uint PcieConfigNextCapMask = 0xfff00000;  // mask to extarct the next ext  capability pointer from PC Symbol register
        public static uint PcieConfigNextCapEndMask = 0xFFF;  // mask to extarct the next ext  capability pointer from PC Symbol register
        public static uint PcieConfigNextCapShift = 20;   // bit shift to extarct the ext capability pointer from PCIE Symbol register

        /// <summary>
        /// Conventional config space is 256 bytes; extended capabilities start at 0x100.
        /// </summary>
        public static uint PciConfigSpaceLimit = 0x100;  // value to determine if the structure is extended config space cap

        /// <summary>
        /// Offset of the Capabilities Pointer in the standard PCI configuration header.
        /// </summary>
        public static uint PciCapabilitiesPointer = 0x34;


        public enum  PCI_EXPRESS_CAP_ID
        {
            CAP_ID_POWER_MAN = 0x01,  // Caps ID for power management, 
            CAP_ID_AGP = 0x02,        // AGP
            CAP_ID_VPD = 0x03,        // VPD info
            CAP_ID_SLOT_ID = 0x04,    // slot ID
            CAP_ID_MSI = 0x05,        // msi Capability
            CAP_ID_HOT_SWAP = 0x06,   // capabilities for hot swap devices
            CAP_ID_PCIX = 0x07,       // PCI X
            CAP_ID_HYPER_TRANSPORT = 0x08, // HyperTransport
            CAP_ID_VENDOR_SPECIFIC = 0x09, // Vendor specific 
            CAP_ID_DEBUG_PORT = 0x0a,  // debug port
            CAP_ID_RESOURCE_CTRL = 0x0b,
            CAP_ID_HOT_PLUG = 0x0c,   // One or more hot plug ports
            CAP_ID_BRIDGE_SUB_ID = 0x0d,  // Info on PCI system fixed device
            CAP_ID_AGP_8X = 0x0e,     // AGP 8x capabilities 
            CAP_ID_SECURE_DEVICE = 0x0f,  // Secure device, ex- a 2D graphics encryption chip
            CAP_ID_PCI_EXPRESS = 0x10,// PCI Express info
            CAP_ID_MSI_X = 0x11, // MSI-X capabilities
            /// <summary>
            /// 0x012 is 0x12, the ID after MSI-X.
            /// </summary>
            CAP_ID_SATA = 0x012
        };


        public enum PCI_EXPRESS_EXT_CAP_ID
        {
            PCIE_CAP_ID_ADV_ERROR_REPORTING = 0x0001, // Advanced Error Ropirtng (AER)
            PCIE_CAP_ID_VIRTUAL_CHANNEL = 0x0002, // Virtual Channel (VC) 
            PCIE_CAP_ID_DEV_SERIAL_NUMBER = 0x0003, // Device Serial Number
            PCIE_CAP_ID_POWER_BUDGETING = 0x0004, // Power Budgeting
            PCIE_CAP_ID_RC_LINK_DECLARATION = 0x0005, // Root Complex Link Declaration 
            PCIE_CAP_ID_RC_INT_LINK_CONTROL = 0x0006, // Root Complex Internal Link Control 
            PCIE_CAP_ID_RC_EVENT_COLLECTOR = 0x0007, // Root Complex Event Collector Endpoint Association 
            PCIE_CAP_ID_MF_VIRTUAL_CHANNEL = 0x0008, // Multi - Function Virtual Channel (MFVC)
            PCIE_CAP_ID_VC_WITH_MULTI_FN = 0x0009, // Virtual Channel (VC) with Multi Function Capability
            PCIE_CAP_ID_RC_REG_BLOCK = 0x000A, // Root Complex Register Block
            PCIE_CAP_ID_VENDOR_SPECIFIC = 0x000B, // Vendor Specific Extended Capability (VSEC)
            PCIE_CAP_ID_ACCESS_CTRL_SERVICES = 0x000C, // Access Control Services Extended Capability (ACS) 


        };



        #endregion const

        public static char SLASH = Path.DirectorySeparatorChar;
        public static string EXERCISER = "BritetorGenMon.exe";
        public static string IMAGEDIR = "Images";

        /// <summary>
        /// Port Operating Modes, Currently supported.
        /// </summary>
        public static string[] PortTypeArr = {
                                                "Endpoint", //0
                                                "Legacy Endpt", //1
                                                "",  //2
                                                "",  //3
                                                "Root port", //4
                                                "Upstream", //5
                                                "Dnstream", //6
                                                "Pcie-Pci Brdg", //7
                                                "Pci-Pcie Brdg", //8
                                                "Root Endpoint", //9
                                                "Root event coll"}; //10

    }
}
