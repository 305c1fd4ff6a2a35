/*
 * PdeDataGen: writes the data files that PexDeviceEditor reads at run time into the folder given
 * as its argument (a program's output folder: data/PdeData.targets runs it after the build).
 * Generated, never committed. The files, by the classes of the project that read them:
 *   pde_cfg.xml                       the names of the files below (PdeConfigSettingMgr)
 *   db/8532BC.db, db/8624BB.db        register models of the two chips of the device stand-in
 *                                     stubs/pde_cam_mgr (PdeDevice, read by PdeDbImageReader)
 *   db/pde_pci_caps.db, db/pde_pci_caps2.db, db/pci_capability_registers_type0.db, ..type1.db,
 *   db/pcie_ext_cap_registers_type0.db, ..type1.db      PCI capabilities (PdeCommonDataMgr)
 *   db/pde_info.db                    the chips the editor knows, the 8532's lane status (PdeInfoMgr)
 *   db/pde_settings.db                application settings: IPAddressList = 127.0.0.1
 *   db/pde_port_cfg.db                port configurations (PdePortConfigMgr)
 *   docs/pde_doc.db, docs/<dev>-<rev>/TMode/<OFFSET>.htm   register documentation (PdeDocManager)
 *   Db/pde_probe_mode_cfg.db, Db/pde_den_probe_cfg.db      probe mode controls and probe outputs of
 *                                     the Deneb chip (PdeProbeModeCfgMgr; "Db/" as that code builds it)
 * Register values are those the stand-in holds at start (its build_config and build_eeprom).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using PdeDeviceLib;
using PdeManager;
using TorraZo;

namespace PdeDataGen
{
    /// <summary>
    /// One chip of the device stand-in (table defs in stubs/pde_cam_mgr/pde_cam_mgr.c).
    /// </summary>
    class Chip
    {
        public const uint Vendor = 0x10B5;

        /// <summary>
        /// The serial number lower DWORD (13Ch) carries this value in bits 15:8, so two chips get
        /// distinct serial numbers even when they have the same port number.
        /// </summary>
        public int Index;          // position in the stand-in's table (part of the serial number)
        public int DeviceId;
        public int Revision;
        /// <summary>
        /// Returned only for port index 0 at 10h. Every downstream port reads 0 there.
        /// </summary>
        public uint Bar0;
        /// <summary>
        /// The primary bus number of port index 0 (register 18h). The downstream ports take Sec[0]
        /// as their primary bus instead.
        /// </summary>
        public uint Bus;
        /// <summary>
        /// Put unchanged into bits 2:0 (Max Payload Size Supported) of Device Capabilities 6Ch.
        /// </summary>
        public uint MpsSupported;
        /// <summary>
        /// Shifted into bits 7:5 (Max Payload Size) of Device Control 70h.
        /// </summary>
        public uint MpsEncoded;
        /// <summary>
        /// Every per-port array below is indexed by the same k and must have the same length as
        /// Ports. The port number p is what appears in 74h bits 31:24, in the slot number and in
        /// the memory-mapped base p * width.
        /// </summary>
        public int[] Ports;        // port 0 upstream, then the downstream ports
        public int[] MaxWidth;
        /// <summary>
        /// A Width of 0 marks a downstream port without a link: Value then leaves Data Link Layer
        /// Link Active and Presence Detect State clear.
        /// </summary>
        public int[] Width;
        public int[] MaxSpeed;
        public int[] Speed;
        public uint[] Sec;         // each port's secondary and subordinate bus
        public uint[] Sub;
        /// <summary>
        /// WriteInfo adds lane status properties only when this is non-zero.
        /// </summary>
        public int LaneStatusAddress;  // the lane status register (LaneStatusProperties), 0 for none

        /// <summary>
        /// Uppercase hex without padding, e.g. 0x8532 gives "8532". With RevHex "BC" the DbFile is
        /// "8532BC.db".
        /// </summary>
        public string IdHex { get { return DeviceId.ToString("X"); } }
        public string RevHex { get { return Revision.ToString("X"); } }
        public string DbFile { get { return IdHex + RevHex + ".db"; } }

        /// <summary>
        /// The id, vendor and type fields are set before DetermineBritetorDeviceType reads the key,
        /// and DeviceFamily is derived from that result. WriteModel relies on DeviceFamily to
        /// choose the EEPROM layout.
        /// </summary>
        public PdeDeviceKey CreateKey()
        {
            PdeDeviceKey key = new PdeDeviceKey(DeviceId, Revision);
            key.PciVendorId = Vendor;
            key.ChipDeviceId = (UInt16)DeviceId;
            key.ChipVendorId = (UInt16)Vendor;
            key.ChipRevisionId = (byte)Revision;
            key.PciType = PCI_DEVICE_TYPE.BRITETOR_PEX_DEVICE;
            key.PdeDevType = PdeDeviceUtil.DetermineBritetorDeviceType(key);
            key.DeviceFamily = PdeDeviceUtil.DetermineDeviceFamily(key.PdeDevType);
            key.DdbFileName = DbFile;
            return key;
        }

        /// <summary>
        /// The value of config register off of port index k at start (build_config, build_eeprom).
        /// </summary>
        public uint Value(int k, uint off)
        {
            // Port index 0 is upstream. Its primary bus is the chip's Bus, while a downstream
            // port's primary bus is the upstream port's secondary bus Sec[0].
            bool up = (k == 0);
            uint p = (uint)Ports[k];
            uint pri = up ? Bus : Sec[0];
            uint sec = Sec[k];
            uint sub = Sub[k];
            // Only a downstream port with a non-zero current width counts as linked. Port index 3
            // of the 8532 (Width 0) is unlinked, and port index 0 never counts.
            bool linked = !up && Width[k] != 0;

            switch (off)
            {
                // Device id in the high half, vendor in the low half. For the 8532 this is 8532h
                // << 16 | Vendor.
                case 0x00: return (uint)DeviceId << 16 | Vendor;
                case 0x04: return 0x00100007;
                // Revision in the low byte, e.g. 060400BCh for revision BCh.
                case 0x08: return 0x06040000 | (uint)Revision;
                case 0x0C: return 0x00010000;
                case 0x10: return up ? Bar0 : 0;
                // Subordinate, secondary, primary from the top byte down. For the 8624 at port
                // index 1: pri 3, sec 4, sub 4, giving 00040403h.
                case 0x18: return sub << 16 | sec << 8 | pri;
                case 0x1C: return 0x000001F1;
                case 0x20: return 0x0000FFF0;
                case 0x24: return 0x0001FFF1;
                // The capability list starts at 40h, the first entry of PciCaps.
                case 0x34: return 0x40;
                case 0x3C: return 0x000001FF;
                case 0x40: return 0x00034801;
                case 0x44: return 0x00000008;
                case 0x48: return 0x00806805;
                // With the field layout of Documented, 0052h puts 5 in Device/Port Type. 0162h
                // puts 6 there and sets Slot Implemented, so only downstream ports claim a slot.
                case 0x68: return (up ? 0x0052u : 0x0162u) << 16 | 0x0010;
                case 0x6C: return 0x00008000 | MpsSupported;
                // For MpsEncoded 1: 2000h | 20h | 10h = 2030h.
                case 0x70: return 0x2000 | MpsEncoded << 5 | 0x10;
                // Port number 31:24, link active reporting bit 20 only downstream, ASPM 3 in
                // 11:10, max width 9:4, max speed 3:0. For the 8532 at port index 1: 01000000h |
                // 100000h | C00h | 40h | 1 = 01100C41h.
                case 0x74: return p << 24 | (up ? 0 : 1u << 20) | 3u << 10 | (uint)MaxWidth[k] << 4 | (uint)MaxSpeed[k];
                // Link status sits in the upper half: bit 28 always, bit 29 when linked, width
                // 25:20, speed 19:16. For the 8624 at port index 2 (width 2, speed 1): (1000h |
                // 2000h | 20h | 1) << 16 = 30210000h.
                case 0x78: return (0x1000u | (linked ? 0x2000u : 0) | (uint)Width[k] << 4 | (uint)Speed[k]) << 16;
                // The physical slot number is the port number in bits 31:19, e.g. port 5 gives
                // 00280000h.
                case 0x7C: return up ? 0 : p << 19;
                // Sets only bit 22, Presence Detect State, for linked downstream ports.
                case 0x80: return linked ? 0x00400000u : 0;
                // Target Link Speed equals the port's maximum speed.
                case 0x98: return (uint)MaxSpeed[k];
                case 0x100: return 0x13810001;
                case 0x10C: return 0x00062030;
                case 0x114: return 0x00002000;
                case 0x118: return 0x000000A0;
                case 0x138: return 0x00010003;
                // For Index 1 and port 5 this gives C0DE0105h.
                case 0x13C: return 0xC0DE0000 | (uint)Index << 8 | p;
                // The reverse of 00h: vendor in the high half, device id in the low half.
                case 0x140: return Vendor << 16 | (uint)DeviceId;
                // Reserved filler offsets and any documented register without a case above read 0.
                default: return 0;
            }
        }

        /// <summary>
        /// True for the registers whose value the stand-in's EEPROM holds: Device Capabilities
        /// of port 0, Slot Capabilities of the downstream ports.
        /// </summary>
        public static bool InEeprom(int k, uint off)
        {
            // Port index 0 has only Device Capabilities 6Ch in EEPROM, each downstream port only
            // Slot Capabilities 7Ch. WriteModel marks exactly these registers IsInEeprom.
            return (k == 0) ? off == 0x6C : off == 0x7C;
        }
    }

    /// <summary>
    /// A register of a port's config space: offset, name and bit fields ("name:high:low").
    /// </summary>
    class Reg
    {
        /// <summary>
        /// Byte offset in the port's config space, a multiple of 4 for all entries built here.
        /// </summary>
        public uint Offset;
        public string Name;
        /// <summary>
        /// Each entry is "name:high:low" with inclusive bit positions and high &gt;= low.
        /// CreateRegister and Page split on ':', so a name must not itself contain a colon.
        /// </summary>
        public string[] Fields;
        /// <summary>
        /// True unless BuildPortRegisters marks the register as a reserved filler. WriteDocs writes
        /// pages only for documented registers.
        /// </summary>
        public bool Documented;

        /// <summary>
        /// The params array is stored as given, not copied. Registers built from
        /// UncorrectableErrors or ExtCapHeader share one Fields array.
        /// </summary>
        public Reg(uint offset, string name, params string[] fields)
        {
            Offset = offset;
            Name = name;
            Fields = fields;
            Documented = true;
        }
    }

    /// <summary>
    /// Holds the register and capability tables and the writers. Main sets outDir and then runs the
    /// writers, each producing one part of the data set.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Shared by 104h, 108h and 10Ch, since status, mask and severity use the same bit layout.
        /// </summary>
        static readonly string[] UncorrectableErrors = {
            "Data Link Protocol Error:4:4", "Surprise Down Error:5:5", "Poisoned TLP:12:12",
            "Flow Control Protocol Error:13:13", "Completion Timeout:14:14", "Completer Abort:15:15",
            "Unexpected Completion:16:16", "Receiver Overflow:17:17", "Malformed TLP:18:18",
            "ECRC Error:19:19", "Unsupported Request Error:20:20" };
        /// <summary>
        /// Shared by Correctable Error Status 110h and Mask 114h.
        /// </summary>
        static readonly string[] CorrectableErrors = {
            "Receiver Error:0:0", "Bad TLP:6:6", "Bad DLLP:7:7", "REPLAY_NUM Rollover:8:8",
            "Replay Timer Timeout:12:12", "Advisory Non-Fatal Error:13:13" };
        /// <summary>
        /// Used by 100h, by 138h and by the header-only block of an unknown extended capability in
        /// WriteCapabilityRegisters.
        /// </summary>
        static readonly string[] ExtCapHeader = { "Capability ID:15:0", "Capability Version:19:16", "Next Capability Offset:31:20" };

        // The documented registers of every port: type 1 header, power management 40h, MSI 48h,
        // PCI Express 68h, AER 100h, device serial number 138h (the stand-in's layout).
        static readonly Reg[] Documented = {
            new Reg(0x00, "Vendor ID / Device ID", "Vendor ID:15:0", "Device ID:31:16"),
            new Reg(0x04, "Command / Status", "I/O Space Enable:0:0", "Memory Space Enable:1:1", "Bus Master Enable:2:2",
                "Interrupt Disable:10:10", "Capabilities List:20:20", "Detected Parity Error:31:31"),
            new Reg(0x08, "Class Code / Revision ID", "Revision ID:7:0", "Programming Interface:15:8", "Sub-Class Code:23:16", "Base Class Code:31:24"),
            new Reg(0x0C, "BIST / Header Type / Latency Timer / Cache Line Size", "Cache Line Size:7:0", "Primary Latency Timer:15:8",
                "Header Type:22:16", "Multi-Function Device:23:23", "BIST:31:24"),
            new Reg(0x10, "Base Address 0", "Memory Space Indicator:0:0", "Memory Type:2:1", "Prefetchable:3:3", "Base Address:31:4"),
            new Reg(0x14, "Base Address 1", "Base Address:31:0"),
            new Reg(0x18, "Bus Numbers", "Primary Bus Number:7:0", "Secondary Bus Number:15:8", "Subordinate Bus Number:23:16",
                "Secondary Latency Timer:31:24"),
            new Reg(0x1C, "I/O Base / I/O Limit / Secondary Status", "I/O Base:7:0", "I/O Limit:15:8", "Secondary Status:31:16"),
            new Reg(0x20, "Memory Base / Memory Limit", "Memory Base:15:0", "Memory Limit:31:16"),
            new Reg(0x24, "Prefetchable Memory Base / Limit", "Prefetchable Memory Base:15:0", "Prefetchable Memory Limit:31:16"),
            new Reg(0x28, "Prefetchable Memory Base Upper 32 Bits", "Prefetchable Base Upper:31:0"),
            new Reg(0x2C, "Prefetchable Memory Limit Upper 32 Bits", "Prefetchable Limit Upper:31:0"),
            new Reg(0x30, "I/O Base / Limit Upper 16 Bits", "I/O Base Upper:15:0", "I/O Limit Upper:31:16"),
            new Reg(0x34, "Capability Pointer", "Capability Pointer:7:0"),
            new Reg(0x38, "Expansion ROM Base Address", "Expansion ROM Base Address:31:0"),
            new Reg(0x3C, "Interrupt Line / Pin / Bridge Control", "Interrupt Line:7:0", "Interrupt Pin:15:8", "Bridge Control:31:16"),
            new Reg(0x40, "Power Management Capability", "Capability ID:7:0", "Next Capability Pointer:15:8", "Version:18:16", "PME Support:31:27"),
            new Reg(0x44, "Power Management Control / Status", "Power State:1:0", "No Soft Reset:3:3", "PME Enable:8:8", "PME Status:15:15"),
            new Reg(0x48, "MSI Capability / Control", "Capability ID:7:0", "Next Capability Pointer:15:8", "MSI Enable:16:16",
                "Multiple Message Capable:19:17", "Multiple Message Enable:22:20", "64-bit Address Capable:23:23", "Per-Vector Masking Capable:24:24"),
            new Reg(0x4C, "MSI Address", "Message Address:31:2"),
            new Reg(0x50, "MSI Upper Address", "Message Upper Address:31:0"),
            new Reg(0x54, "MSI Data", "Message Data:15:0"),
            new Reg(0x58, "MSI Mask Bits", "Mask Bits:31:0"),
            new Reg(0x5C, "MSI Pending Bits", "Pending Bits:31:0"),
            new Reg(0x68, "PCI Express Capability", "Capability ID:7:0", "Next Capability Pointer:15:8", "Capability Version:19:16",
                "Device/Port Type:23:20", "Slot Implemented:24:24", "Interrupt Message Number:29:25"),
            new Reg(0x6C, "Device Capabilities", "Max Payload Size Supported:2:0", "Extended Tag Field Supported:5:5",
                "Role-Based Error Reporting:15:15", "Captured Slot Power Limit Value:25:18"),
            new Reg(0x70, "Device Control / Status", "Correctable Error Reporting Enable:0:0", "Non-Fatal Error Reporting Enable:1:1",
                "Fatal Error Reporting Enable:2:2", "Unsupported Request Reporting Enable:3:3", "Enable Relaxed Ordering:4:4",
                "Max Payload Size:7:5", "Max Read Request Size:14:12", "Correctable Error Detected:16:16", "Unsupported Request Detected:19:19"),
            new Reg(0x74, "Link Capabilities", "Max Link Speed:3:0", "Max Link Width:9:4", "ASPM Support:11:10",
                "Data Link Layer Link Active Reporting Capable:20:20", "Port Number:31:24"),
            new Reg(0x78, "Link Control / Status", "ASPM Control:1:0", "Link Disable:4:4", "Retrain Link:5:5", "Current Link Speed:19:16",
                "Negotiated Link Width:25:20", "Slot Clock Configuration:28:28", "Data Link Layer Link Active:29:29"),
            new Reg(0x7C, "Slot Capabilities", "Attention Button Present:0:0", "Power Controller Present:1:1", "Hot-Plug Capable:6:6",
                "Slot Power Limit Value:14:7", "Slot Power Limit Scale:16:15", "Physical Slot Number:31:19"),
            new Reg(0x80, "Slot Control / Status", "Presence Detect Changed Enable:3:3", "Hot-Plug Interrupt Enable:5:5",
                "Presence Detect Changed:19:19", "Presence Detect State:22:22"),
            new Reg(0x84, "Root Control / Capabilities", "Root Control:15:0", "Root Capabilities:31:16"),
            new Reg(0x88, "Root Status", "PME Requester ID:15:0", "PME Status:16:16"),
            new Reg(0x8C, "Device Capabilities 2", "Completion Timeout Ranges Supported:3:0", "Completion Timeout Disable Supported:4:4"),
            new Reg(0x90, "Device Control 2 / Status 2", "Completion Timeout Value:3:0", "Completion Timeout Disable:4:4"),
            new Reg(0x94, "Link Capabilities 2", "Link Capabilities 2:31:0"),
            new Reg(0x98, "Link Control 2 / Status 2", "Target Link Speed:3:0", "Enter Compliance:4:4", "Selectable De-emphasis:6:6",
                "Current De-emphasis Level:16:16"),
            new Reg(0x9C, "Slot Capabilities 2", "Slot Capabilities 2:31:0"),
            new Reg(0xA0, "Slot Control 2 / Status 2", "Slot Control 2:15:0", "Slot Status 2:31:16"),
            new Reg(0x100, "AER Capability Header", ExtCapHeader),
            new Reg(0x104, "Uncorrectable Error Status", UncorrectableErrors),
            new Reg(0x108, "Uncorrectable Error Mask", UncorrectableErrors),
            new Reg(0x10C, "Uncorrectable Error Severity", UncorrectableErrors),
            new Reg(0x110, "Correctable Error Status", CorrectableErrors),
            new Reg(0x114, "Correctable Error Mask", CorrectableErrors),
            new Reg(0x118, "Advanced Error Capabilities and Control", "First Error Pointer:4:0", "ECRC Generation Capable:5:5",
                "ECRC Generation Enable:6:6", "ECRC Check Capable:7:7", "ECRC Check Enable:8:8"),
            new Reg(0x11C, "Header Log 0", "Header Log:31:0"),
            new Reg(0x120, "Header Log 1", "Header Log:31:0"),
            new Reg(0x124, "Header Log 2", "Header Log:31:0"),
            new Reg(0x128, "Header Log 3", "Header Log:31:0"),
            new Reg(0x12C, "Root Error Command", "Correctable Error Reporting Enable:0:0", "Non-Fatal Error Reporting Enable:1:1",
                "Fatal Error Reporting Enable:2:2"),
            new Reg(0x130, "Root Error Status", "ERR_COR Received:0:0", "ERR_FATAL/NONFATAL Received:2:2",
                "Advanced Error Interrupt Message Number:31:27"),
            new Reg(0x134, "Error Source Identification", "ERR_COR Source Identification:15:0", "ERR_FATAL/NONFATAL Source Identification:31:16"),
            new Reg(0x138, "Device Serial Number Capability Header", ExtCapHeader),
            new Reg(0x13C, "Serial Number Lower DWORD", "Serial Number Lower:31:0"),
            new Reg(0x140, "Serial Number Upper DWORD", "Serial Number Upper:31:0"),
        };

        // Capabilities: id, offset in the stand-in's config space, size, name, variable size.
        static readonly object[][] PciCaps = {
            new object[] { 0x01u, 0x40u, 0x08u, "Power Management", false },
            new object[] { 0x05u, 0x48u, 0x18u, "Message Signaled Interrupts", true },
            new object[] { 0x10u, 0x68u, 0x3Cu, "PCI Express", true },
        };
        /// <summary>
        /// Same columns as PciCaps, and the numbers must be boxed uint because readers unbox them
        /// with (uint). The sizes cover 100h..134h (14 registers) for AER and 138h..140h (3) for
        /// the serial number. PciCaps likewise covers 40h..44h, 48h..5Ch and 68h..A0h.
        /// </summary>
        static readonly object[][] ExtCaps = {
            new object[] { 0x01u, 0x100u, 0x38u, "Advanced Error Reporting", true },
            new object[] { 0x03u, 0x138u, 0x0Cu, "Device Serial Number", false },
        };
        /// <summary>
        /// CapabilityList appends an entry with this id to both capability lists.
        /// </summary>
        const uint UnknownCapId = 0xFF;     // what the capability managers return for an id they do not know

        // Each port's registers: DWORDs 00h..FCh (the EEPROM image of a Vega chip holds whole
        // headers) followed by the extended ones documented above.
        static readonly Reg[] PortRegisters = BuildPortRegisters();

        /// <summary>
        /// Order matters: WritePortConfig and WriteProbeModeCfg take Chips[1] as the Deneb chip.
        /// The bus numbers nest: the 8624's Bus 2 and subordinate 6 equal the secondary and
        /// subordinate bus of the 8532's port 1.
        /// </summary>
        static readonly Chip[] Chips = {
            new Chip { Index = 0, DeviceId = 0x8532, Revision = 0xBC, Bar0 = 0xFE800000, Bus = 0, MpsSupported = 1, MpsEncoded = 1,
                Ports = new[] { 0, 1, 2, 3 }, MaxWidth = new[] { 8, 4, 2, 2 }, Width = new[] { 8, 4, 1, 0 },
                MaxSpeed = new[] { 1, 1, 1, 1 }, Speed = new[] { 1, 1, 1, 1 },
                Sec = new uint[] { 1, 2, 7, 8 }, Sub = new uint[] { 8, 6, 7, 8 }, LaneStatusAddress = 0x1F4 },
            new Chip { Index = 1, DeviceId = 0x8624, Revision = 0xBB, Bar0 = 0xFE600000, Bus = 2, MpsSupported = 2, MpsEncoded = 1,
                Ports = new[] { 0, 1, 5, 6 }, MaxWidth = new[] { 4, 4, 4, 4 }, Width = new[] { 4, 4, 2, 4 },
                MaxSpeed = new[] { 2, 2, 2, 2 }, Speed = new[] { 2, 2, 1, 2 },
                Sec = new uint[] { 3, 4, 5, 6 }, Sub = new uint[] { 6, 4, 5, 6 } },
        };

        // Vega EEPROM: DWORD 40h * k + n holds register 4 * n of port index k; the CRC follows.
        const int VegaEepromDwordsPerPort = 0x40;

        /// <summary>
        /// Set once in Main and always ending in a separator, so the writers append relative names
        /// directly. It must be set before any writer runs.
        /// </summary>
        static string outDir;

        /// <summary>
        /// The db and docs folders are created before the writers because Serialize and FileStream
        /// do not create folders. WriteDocs and WriteProbeModeCfg create their own subfolders. An
        /// exception from a writer is not caught here.
        /// </summary>
        static int Main(string[] args)
        {
            // Exactly one argument is accepted; anything else prints the usage and returns 1.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: PdeDataGen.exe <output folder>");
                return 1;
            }
            // A relative argument such as "out" becomes an absolute path, and a separator is added
            // if it has none.
            outDir = Path.GetFullPath(args[0]);
            if (!outDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                outDir += Path.DirectorySeparatorChar;
            Directory.CreateDirectory(outDir + "db");
            Directory.CreateDirectory(outDir + "docs");

            WriteConfig();
            WriteCapabilities();
            foreach (Chip chip in Chips)
                WriteModel(chip);
            WriteInfo();
            WriteSettings();
            WritePortConfig();
            WriteDocs();
            WriteProbeModeCfg();

            Console.WriteLine("PdeDataGen: data written to " + outDir);
            return 0;
        }

        /// <summary>
        /// Static field initializers run in text order, so Documented must be declared above
        /// PortRegisters, or this would read null. The result has 64 DWORDs 00h..FCh plus 17
        /// extended registers, 81 in all, ending at 140h.
        /// </summary>
        static Reg[] BuildPortRegisters()
        {
            // A duplicate offset in Documented would keep the later entry.
            Dictionary<uint, Reg> byOffset = new Dictionary<uint, Reg>();
            foreach (Reg r in Documented)
                byOffset[r.Offset] = r;

            List<Reg> list = new List<Reg>();
            for (uint off = 0; off < 0x100; off += 4)
            {
                if (byOffset.ContainsKey(off))
                {
                    list.Add(byOffset[off]);
                }
                else
                {
                    // Offsets without a documented register get a one-field filler, e.g. 64h
                    // becomes "Reserved 64h".
                    Reg filler = new Reg(off, "Reserved " + off.ToString("X2") + "h", "Reserved:31:0");
                    filler.Documented = false;
                    list.Add(filler);
                }
            }
            // Offsets of 100h and up follow in Documented order, after all the lower DWORDs.
            foreach (Reg r in Documented)
            {
                if (r.Offset >= 0x100)
                    list.Add(r);
            }
            return list.ToArray();
        }

        /// <summary>
        /// FileMode.Create replaces any earlier file. The graph's types must be serializable for
        /// BinaryFormatter.
        /// </summary>
        static void Serialize(string relativeFile, object graph)
        {
            using (FileStream fs = new FileStream(outDir + relativeFile, FileMode.Create, FileAccess.Write))
            {
                new BinaryFormatter().Serialize(fs, graph);
            }
        }

        /// <summary>
        /// A register of the table with its bit fields, at the given index, address and value.
        /// </summary>
        static PdeDevRegister CreateRegister(Reg r, int index, int port, uint portAddress, uint absoluteAddress, uint value)
        {
            PdeDevRegister reg = new PdeDevRegister(r.Name, index, portAddress);
            reg.Index = (uint)index;
            reg.Port = port;
            reg.PortAddress = portAddress;
            reg.PortName = "Port: " + port;
            reg.AbsoluteAddress = absoluteAddress;

            // Field ids count up in the order of Fields, starting at 0.
            int id = 0;
            foreach (string field in r.Fields)
            {
                string[] part = field.Split(':');
                byte high = byte.Parse(part[1]), low = byte.Parse(part[2]);
                // A 32-bit field needs its own case, because a C# uint shift uses only the low 5
                // bits of the count, so 1u << 32 would give 1 and a mask of 0. For "Max Link
                // Width:9:4" the mask is 3Fh; for the 8532's port 0 value C81h at 74h the field is
                // (C81h >> 4) & 3Fh = 8.
                uint mask = (high - low == 31) ? 0xFFFFFFFF : ((1u << (high - low + 1)) - 1);
                reg.AddBitFeild(new PdeDevBitFeild(part[0], id++, high, low, (value >> low) & mask, reg));
            }
            reg.SetValue(value);
            return reg;
        }

        /// <summary>
        /// The register model of a chip: the registers of each port at their memory-mapped
        /// addresses (port p at p * 1000h), the ports and the CSR/EEPROM address map. NT ports
        /// 10h/11h as the code expects them (the chips have none): PdeDevice.GetRegister then
        /// answers an address of port 1..15 with the register of port 0 at the same offset,
        /// GetRegister_Legacy with the port's own register.
        /// </summary>
        static void WriteModel(Chip chip)
        {
            // Reads DeviceFamily here: the Vega family takes the fixed per-port EEPROM layout,
            // every other family the address PdeDeviceUtil computes.
            PdeDeviceKey key = chip.CreateKey();
            bool vega = key.DeviceFamily == PdeDeviceFamily.VegaDeviceFamily;
            uint width = PdeUtilities.PdeCommons.PORT_WIDTH;

            // The size is ports times registers per port, e.g. 4 * 81 = 324, the number the loop
            // below adds.
            PdeDevice dev = new PdeDevice(chip.IdHex, "0", chip.RevHex, chip.DeviceId, (uint)(chip.Ports.Length * PortRegisters.Length));
            dev.Key = key;
            dev.DdbFile = chip.DbFile;
            dev.NTVirtualPort = PdeUtilities.PdeCommons.NT_VIRTUAL_PORT;
            dev.NTLinkPort = PdeUtilities.PdeCommons.NT_LINK_PORT;
            // Vega chips get false, every other family true.
            dev.EepromHasVariableAddressing = !vega;
            dev.EepromHeader = new byte[] { 0x5A, 0x00 };

            // Runs on across ports, so the register at position i of port index k gets index k *
            // 81 + i, e.g. 81 for port index 1's first register.
            int index = 0;
            for (int k = 0; k < chip.Ports.Length; k++)
            {
                int p = chip.Ports[k];
                // PortAddressLow/High: the port's register range (the walkers look up base + High)
                PdeDevPort port = new PdeDevPort("Port: " + p, p, dev);
                port.Number = p;
                port.PortAddressLow = 0;
                // The highest register offset of a port, 140h with the table above.
                port.PortAddressHigh = PortRegisters[PortRegisters.Length - 1].Offset;
                // Port p owns the window p * width .. (p + 1) * width - 1.
                port.PortMemMapBase = (uint)p * width;
                port.PortMemMapHigh = (uint)(p + 1) * width - 1;
                dev.AddDevPort(port);

                foreach (Reg r in PortRegisters)
                {
                    // The absolute address adds the offset to the port's window base. The value
                    // comes from Chip.Value for the port index, not the port number.
                    PdeDevRegister reg = CreateRegister(r, index++, p, r.Offset, (uint)p * width + r.Offset, chip.Value(k, r.Offset));
                    if (Chip.InEeprom(k, r.Offset))
                    {
                        reg.IsInEeprom = true;
                        // Outside Vega, the EEPROM address is computed from the absolute address
                        // here.
                        if (!vega)  // Vega: the address map gives it below
                            reg.EepromAddress = PdeDeviceUtil.GetEepromAddressForCsrAddr(key.DeviceFamily, reg.AbsoluteAddress, PdeUtilities.PdeCommons.NT_VIRTUAL_PORT);
                    }
                    dev.AddRegister(reg);
                }
            }

            // CSR <-> EEPROM address map. Vega: DWORD 40h * k + n <-> register 4 * n of port index k
            // (whole headers, the CRC after them); Deneb: the station/port coded EEPROM address
            // that PdeDeviceUtil gives, for DWORDs 000h..1FCh of each port.
            PdeDevAddressMapper map = new PdeDevAddressMapper(key);
            // Vega: CSR 00h..FCh (64 DWORDs) map to EEPROM DWORDs 40h * k .. 40h * k + 3Fh, e.g.
            // 80h..BFh for port index 2. Otherwise CSR 000h..1FCh (128 DWORDs) map to low..low +
            // 7Fh.
            for (int k = 0; k < chip.Ports.Length; k++)
            {
                PdePortAttributes attr = new PdePortAttributes();
                attr.Number = chip.Ports[k];
                attr.Name = "Port: " + chip.Ports[k];
                // The map is given each port's maximum width, not its current width.
                attr.Width = chip.MaxWidth[k];
                attr.Offset = chip.Ports[k] * (int)width;
                if (vega)
                {
                    map.AddCsrInfo(attr, 0xFC, 0x00);
                    map.AddEepormInfo(attr, k * VegaEepromDwordsPerPort + VegaEepromDwordsPerPort - 1, k * VegaEepromDwordsPerPort);
                }
                else
                {
                    int low = PdeDeviceUtil.GetEepromAddressForCsrAddr(key.DeviceFamily, (uint)attr.Offset, PdeUtilities.PdeCommons.NT_VIRTUAL_PORT);
                    map.AddCsrInfo(attr, 0x1FC, 0x00);
                    map.AddEepormInfo(attr, low + 0x7F, low);
                }
            }
            // Builds the maps in a scratch folder before the map is added to the device.
            BuildMaps(map);
            dev.AddAddressMap(map);

            // Index -1 keeps it apart from the table's numbered registers. It has one field
            // covering all 32 bits.
            PdeDevRegister crc = new PdeDevRegister("EEPROM CRC", -1, 0);
            crc.AddBitFeild(new PdeDevBitFeild("EEPROM CRC", 0, 31, 0, 0, crc));
            if (vega)
            {
                // No power management or shadow registers: every EEPROM DWORD below the CRC is a CSR.
                map.CheckSumAddress = chip.Ports.Length * VegaEepromDwordsPerPort;
                map.EepromPmRegBaseAddr = map.CheckSumAddress;
                crc.EepromAddress = (uint)map.CheckSumAddress;
            }
            // Done after all registers and the address map are added and before the CRC loop,
            // which looks registers up by EEPROM address.
            dev.BuildEepromAddrToIndexMap();
            if (vega)
            {
                PdeEepromCrcCalculator calc = new PdeEepromCrcCalculator();
                // Only Vega gets a computed CRC, over EEPROM DWORDs 0 .. CheckSumAddress - 1 in
                // address order. Other families keep the CRC register's initial value.
                for (int i = 0; i < map.CheckSumAddress; i++)
                    calc.AddToCalculation(dev.GetRegisterAtEepromAddress((uint)i).GetValue());
                crc.SetValue(calc.CrcValue);
            }
            dev.CrcRegister = crc;

            PdeDbImageWriter writer = new PdeDbImageWriter(outDir + "db" + Path.DirectorySeparatorChar + chip.DbFile);
            writer.OpenDevice(dev, null, null);
            // A status other than SUCESS aborts the whole run through the exception.
            if (writer.CloseDevice() != PdeDeviceAccessStatus.SUCESS)
                throw new Exception("Could not write " + chip.DbFile);
        }

        /// <summary>
        /// PdeDevAddressMapper.BuildMapsFromPortInfo also dumps the maps to "&lt;FullName&gt;.map" in
        /// the current folder: let it do so in a scratch folder.
        /// </summary>
        static void BuildMaps(PdeDevAddressMapper map)
        {
            // The current folder is saved so the finally block can restore it.
            string saved = Environment.CurrentDirectory;
            // The process id in the folder name keeps runs at the same time from sharing a scratch
            // folder.
            string scratch = Path.Combine(Path.GetTempPath(), "PdeDataGen." + System.Diagnostics.Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(scratch);
            try
            {
                Environment.CurrentDirectory = scratch;
                map.BuildMapsFromPortInfo();
            }
            finally
            {
                // The current folder is restored before the scratch folder is deleted, since the
                // process would otherwise still stand in the folder being removed. The recursive
                // delete also removes the dumped .map files.
                Environment.CurrentDirectory = saved;
                Directory.Delete(scratch, true);
            }
        }

        /// <summary>
        /// The capability managers and the capability register models: per capability a block
        /// of registers whose first one has the capability id as AbsoluteAddress (the others 0xFFFF).
        /// </summary>
        static void WriteCapabilities()
        {
            // Both managers get the same entries: the PCI ones, then the extended ones, each list
            // ending in the unknown capability.
            PdePciCapabilitiesMgr mgr = new PdePciCapabilitiesMgr();
            PdePciCapabilitiesMgr2 mgr2 = new PdePciCapabilitiesMgr2();
            foreach (PciCapabilityType type in new PciCapabilityType[] { PciCapabilityType.Pci, PciCapabilityType.PcieExtended })
            {
                foreach (object[] cap in CapabilityList(type))
                {
                    PdePciCapability c = new PdePciCapability();
                    c.Name = (string)cap[3];
                    c.Id = (uint)cap[0];
                    c.Size = (uint)cap[2];
                    c.VariableSize = (bool)cap[4];
                    c.CapType = type;
                    mgr.AddObject(c);

                    PdePciCapability2 c2 = new PdePciCapability2();
                    c2.Name = c.Name;
                    c2.Id = c.Id;
                    c2.Size = c.Size;
                    c2.VariableSize = c.VariableSize;
                    c2.CapType = type;
                    mgr2.AddObject(c2);     // HeaderType Invalid: for both header types
                }
            }
            Serialize("db/pde_pci_caps.db", mgr);
            Serialize("db/pde_pci_caps2.db", mgr2);

            // Type 0 files are named "FFFF", type 1 files "FFFE". The name is also parsed as the
            // device id in WriteCapabilityRegisters, so the two types differ only in name and id.
            WriteCapabilityRegisters("pci_capability_registers_type0.db", "FFFF", PciCapabilityType.Pci);
            WriteCapabilityRegisters("pci_capability_registers_type1.db", "FFFE", PciCapabilityType.Pci);
            WriteCapabilityRegisters("pcie_ext_cap_registers_type0.db", "FFFF", PciCapabilityType.PcieExtended);
            WriteCapabilityRegisters("pcie_ext_cap_registers_type1.db", "FFFE", PciCapabilityType.PcieExtended);
        }

        static List<object[]> CapabilityList(PciCapabilityType type)
        {
            // A copy, so the added unknown entry never reaches PciCaps or ExtCaps. The entry
            // arrays themselves are shared.
            List<object[]> list = new List<object[]>(type == PciCapabilityType.Pci ? PciCaps : ExtCaps);
            // 0u and 4u must stay uint literals: unboxing a boxed int with (uint) throws
            // InvalidCastException.
            list.Add(new object[] { UnknownCapId, 0u, 4u, "Unknown Capability", false });
            return list;
        }

        static void WriteCapabilityRegisters(string file, string name, PciCapabilityType type)
        {
            List<Reg[]> blocks = new List<Reg[]>();
            List<uint> ids = new List<uint>();
            int count = 0;
            foreach (object[] cap in CapabilityList(type))
            {
                // The columns are id, start offset and size in bytes. The name and the
                // variable-size flag are not used here.
                uint id = (uint)cap[0], start = (uint)cap[1], size = (uint)cap[2];
                List<Reg> block = new List<Reg>();
                // The unknown capability gets just a header: the 8-bit PCI form or the 32-bit
                // extended form.
                if (id == UnknownCapId)
                {
                    block.Add(type == PciCapabilityType.Pci
                        ? new Reg(0, "Capability Header", "Capability ID:7:0", "Next Capability Pointer:15:8")
                        : new Reg(0, "Capability Header", ExtCapHeader));
                }
                else
                {
                    foreach (Reg r in PortRegisters)
                    {
                        // The registers in [start, start + size) are rebased to the capability
                        // start. MSI at 48h with size 18h gives 48h..5Ch at offsets 0..14h. The
                        // PCI file holds 2 + 6 + 15 + 1 = 24 registers, the extended one 14 + 3 +
                        // 1 = 18.
                        if (r.Offset >= start && r.Offset < start + size)
                            block.Add(new Reg(r.Offset - start, r.Name, r.Fields));
                    }
                }
                blocks.Add(block.ToArray());
                ids.Add(id);
                count += block.Count;
            }

            // The hex name gives the device id, e.g. "FFFF" parses to 65535. The count sizes the
            // device to the blocks just built.
            PdeDevice dev = new PdeDevice(name, "0", "0", int.Parse(name, System.Globalization.NumberStyles.HexNumber), (uint)count);
            int index = 0;
            for (int b = 0; b < blocks.Count; b++)
            {
                for (int i = 0; i < blocks[b].Length; i++)
                {
                    Reg r = blocks[b][i];
                    // The first register of a block gets the capability id as its absolute
                    // address, e.g. 10h for the PCI Express block or FFh for the unknown one. The
                    // others get FFFFh, and all values are 0.
                    dev.AddRegister(CreateRegister(r, index++, 0, r.Offset, (i == 0) ? ids[b] : 0xFFFF, 0));
                }
            }
            // The CRC register is present but left without fields or value.
            dev.CrcRegister = new PdeDevRegister("EEPROM CRC", -1, 0);
            Serialize("db/" + file, dev);
        }

        static void WriteInfo()
        {
            // Each chip becomes one device entry named "PEX <id>", with a single revision and a
            // single database file.
            PdeInfo info = new PdeInfo();
            foreach (Chip chip in Chips)
            {
                PdeDeviceInfo dev = new PdeDeviceInfo();
                dev.Number = chip.DeviceId;
                dev.Name = "PEX " + chip.IdHex;
                dev.Function = "Switch";
                dev.Revisions = new int[] { chip.Revision };
                dev.DeviceDirectionStrings = new string[] { DeviceDirection.Regular.ToString() };
                dev.DbDeviceFile = new string[] { chip.DbFile };
                dev.RawDbDeviceFile = new string[] { chip.DbFile };
                dev.BritetorDevice = true;
                // Only the 8532 has a non-zero LaneStatusAddress (1F4h), so only its entry gets
                // lane status properties.
                if (chip.LaneStatusAddress != 0)
                {
                    dev.LaneStatusProperties = new PdeLaneStatusProperties();
                    dev.LaneStatusProperties.RegisterAddress = chip.LaneStatusAddress;
                }
                info.Devices.Add(dev);
            }
            PdeInfoMgr mgr = new PdeInfoMgr();
            mgr.AddObject(info);
            Serialize("db/pde_info.db", mgr);
        }

        static void WriteSettings()
        {
            string file = outDir + "db" + Path.DirectorySeparatorChar + "pde_settings.db";
            // Removes a file from an earlier run before the manager opens the path. File.Delete
            // raises no error when the file is missing.
            File.Delete(file);
            PdeApplicationSettingMgr mgr = new PdeApplicationSettingMgr(file);
            List<IPAddress> hosts = new List<IPAddress>();
            hosts.Add(IPAddress.Parse("127.0.0.1"));  // not IPAddress.Loopback: Mono's is a subclass BinaryFormatter refuses
            mgr.InsertObjectAtKey(PdeApplicationSettingMgr.ApplicationSettingType.IPAddressList, hosts);
            mgr.Store();
        }

        /// <summary>
        /// Port configuration 0 of each chip ("&lt;DevIdHex&gt;:0": its ports with their maximum
        /// width), and per station ("&lt;DevIdHex&gt;:0:&lt;station&gt;") for the Deneb chip.
        /// </summary>
        static void WritePortConfig()
        {
            // Keys are "<id>:0", e.g. "8532:0" with ports 0..3 and their maximum widths.
            Dictionary<string, PdePortConfigObj[]> map = new Dictionary<string, PdePortConfigObj[]>();
            foreach (Chip chip in Chips)
            {
                List<PdePortConfigObj> all = new List<PdePortConfigObj>();
                for (int k = 0; k < chip.Ports.Length; k++)
                    all.Add(new PdePortConfigObj(chip.Ports[k], chip.MaxWidth[k]));
                map[chip.IdHex + ":0"] = all.ToArray();
            }
            Chip deneb = Chips[1];
            // A port's station is its number divided by 4. For the 8624, ports 0 and 1 go to
            // "8624:0:0" and ports 5 and 6 to "8624:0:1". Only stations 0 and 1 are written, so a
            // port of 8 or more would land in neither.
            for (int station = 0; station < 2; station++)
            {
                List<PdePortConfigObj> ports = new List<PdePortConfigObj>();
                for (int k = 0; k < deneb.Ports.Length; k++)
                {
                    if (deneb.Ports[k] / 4 == station)
                        ports.Add(new PdePortConfigObj(deneb.Ports[k], deneb.MaxWidth[k]));
                }
                map[deneb.IdHex + ":0:" + station] = ports.ToArray();
            }
            Serialize("db/pde_port_cfg.db", map);
        }

        /// <summary>
        /// The doc objects ("&lt;DevIdHex&gt;-&lt;RevHex&gt;") and one page per documented register,
        /// docs/&lt;dev&gt;-&lt;rev&gt;/TMode/&lt;OFFSETHEX&gt;.htm, the URL that PdeVegaDocObj builds.
        /// </summary>
        static void WriteDocs()
        {
            Dictionary<string, PdeVegaDocObj> docs = new Dictionary<string, PdeVegaDocObj>();
            foreach (Chip chip in Chips)
            {
                // Gives keys and folder names like "8532-BC" and "8624-BB".
                string devRev = chip.IdHex + "-" + chip.RevHex;
                docs[devRev] = new PdeVegaDocObj();
                // Concatenating the enum value inserts its name, so the path ends in
                // docs/8532-BC/TMode/.
                string dir = outDir + "docs" + Path.DirectorySeparatorChar + devRev + Path.DirectorySeparatorChar
                    + PdeGenericDocObj.Modes.TMode + Path.DirectorySeparatorChar;
                Directory.CreateDirectory(dir);
                foreach (Reg r in PortRegisters)
                {
                    // Reserved fillers get no page. Names use unpadded uppercase hex, e.g. 68.htm,
                    // 13C.htm and 0.htm for offset 00h.
                    if (r.Documented)
                        File.WriteAllText(dir + r.Offset.ToString("X") + ".htm", Page(chip, r));
                }
            }
            Serialize("docs/pde_doc.db", docs);
        }

        static string Page(Chip chip, Reg r)
        {
            StringBuilder s = new StringBuilder();
            // X3 pads the offset to three digits, e.g. "068h".
            string title = string.Format("PEX {0} rev {1}: {2} ({3}h)", chip.IdHex, chip.RevHex, r.Name, r.Offset.ToString("X3"));
            s.AppendLine("<html><head><title>" + title + "</title></head><body>");
            s.AppendLine("<h1>" + r.Name + "</h1>");
            s.AppendLine(string.Format("<p>PEX {0} rev {1}, offset {2}h in the config space of each port; memory-mapped at port * 1000h + {2}h.</p>",
                chip.IdHex, chip.RevHex, r.Offset.ToString("X3")));
            s.AppendLine("<table border=\"1\"><tr><th>Bits</th><th>Field</th></tr>");
            foreach (string field in r.Fields)
            {
                string[] part = field.Split(':');
                // A one-bit field shows a single position such as "20", a wider one shows "31:16".
                string bits = (part[1] == part[2]) ? part[1] : part[1] + ":" + part[2];
                s.AppendLine("<tr><td>" + bits + "</td><td>" + part[0] + "</td></tr>");
            }
            s.AppendLine("</table></body></html>");
            return s.ToString();
        }

        /// <summary>
        /// The probe mode files that PdeProbeModeCfgMgr.Load reads for the Deneb family (relative
        /// to the current directory there: the program is started from its folder):
        /// Db/pde_probe_mode_cfg.db, the probe mode controls, fields of the probe mode control
        /// register 3E0h of port 0 (values hex); Db/pde_den_probe_cfg.db, the probe outputs,
        /// fields of the probe output select register 3E4h. The stand-in holds both registers.
        /// </summary>
        static void WriteProbeModeCfg()
        {
            // On a case-insensitive file system this is the same folder as db.
            Directory.CreateDirectory(outDir + "Db");
            string[] ltssm = { "Detect", "Polling", "Configuration", "L0", "Recovery", "L0s", "L1", "Disabled", "Hot Reset" };
            Dictionary<string, PdeProbeModeCfgControlObj> setup = new Dictionary<string, PdeProbeModeCfgControlObj>();
            // Each control is a field of 3E0h whose values are the name indexes. Trigger LTSSM
            // State spans bits 12:8, room for 32 states, of which the nine names use 0..8.
            AddProbeControl(setup, "Probe Mode", 0, 0, "Disabled", "Enabled");
            AddProbeControl(setup, "Capture Mode", 2, 1, "Single", "Continuous", "Stop On Trigger");
            AddProbeControl(setup, "Trigger Source", 5, 4, "Immediate", "LTSSM State", "Link Down");
            AddProbeControl(setup, "Trigger LTSSM State", 12, 8, ltssm);
            AddProbeControl(setup, "Sample Interval", 17, 16, "1 Cycle", "2 Cycles", "4 Cycles", "8 Cycles");
            Serialize("Db/pde_probe_mode_cfg.db", setup);

            Dictionary<string, PdeProbeBaseObj> outputs = new Dictionary<string, PdeProbeBaseObj>();
            Chip deneb = Chips[1];
            string[] signals = { "LTSSM State", "Rx State", "SerDes Power State" };
            foreach (string probe in new string[] { "A", "B" })
            {
                // Probe A uses bits 7:0 of 3E4h and probe B bits 23:16, each with its port in the
                // low nibble and its signal in the next one. For B, Port is 19:16 and Signal is
                // 23:20.
                byte low = (byte)(probe == "A" ? 0 : 16);
                PdeUtilities.PdeNameValuePair[] ports = new PdeUtilities.PdeNameValuePair[deneb.Ports.Length];
                for (int k = 0; k < ports.Length; k++)
                    ports[k] = NameValue("Port " + deneb.Ports[k], (uint)deneb.Ports[k]);
                PdeUtilities.PdeNameValuePair[] sigs = new PdeUtilities.PdeNameValuePair[signals.Length];
                for (int i = 0; i < sigs.Length; i++)
                    sigs[i] = NameValue(signals[i], (uint)i);
                AddProbeOutput(outputs, "Probe " + probe + " Port", low, ports);
                AddProbeOutput(outputs, "Probe " + probe + " Signal", (byte)(low + 4), sigs);
            }
            Serialize("Db/pde_den_probe_cfg.db", outputs);
        }

        /// <summary>
        /// Keyed by name, so adding the same name twice keeps the later control.
        /// </summary>
        static void AddProbeControl(Dictionary<string, PdeProbeModeCfgControlObj> map, string name, byte high, byte low, params string[] names)
        {
            PdeProbeModeCfgControlObj ctl = new PdeProbeModeCfgControlObj();
            ctl.ControlName = name;
            ctl.RegisterAddress = "3E0";
            PdeUtilities.BitAddressRange range = new PdeUtilities.BitAddressRange();
            range.High = high;
            range.Low = low;
            ctl.BitRange = range;
            ctl.Names = names;
            ctl.Values = new string[names.Length];
            for (int i = 0; i < names.Length; i++)
                ctl.Values[i] = i.ToString("X");
            ctl.DefaultValue = 0;
            // The mask covers the field's bits in place, with the same 32-bit special case as
            // CreateRegister. Capture Mode 2:1 gives 3 << 1 = 6h and Trigger LTSSM State 12:8
            // gives 1Fh << 8 = 1F00h.
            ctl.BaseMask = ((high - low == 31) ? 0xFFFFFFFF : ((1u << (high - low + 1)) - 1)) << low;
            map[name] = ctl;
        }

        /// <summary>
        /// Every output field is four bits wide, from low to low + 3, so it can select at most 16
        /// values.
        /// </summary>
        static void AddProbeOutput(Dictionary<string, PdeProbeBaseObj> map, string name, byte low, PdeUtilities.PdeNameValuePair[] values)
        {
            PdeProbeOutputObj output = new PdeProbeOutputObj();
            output.Name = name;
            // The address is numeric here, while AddProbeControl stores "3E0" as a hex string.
            output.Address = 0x3E4;
            PdeUtilities.BitAddressRange range = new PdeUtilities.BitAddressRange();
            range.High = (byte)(low + 3);
            range.Low = low;
            output.BitRange = range;
            output.Values = values;
            map[name] = output;
        }

        static PdeUtilities.PdeNameValuePair NameValue(string name, uint value)
        {
            PdeUtilities.PdeNameValuePair pair = new PdeUtilities.PdeNameValuePair();
            pair.Name = name;
            pair.Value = value;
            return pair;
        }

        /// <summary>
        /// pde_cfg.xml: flat &lt;root&gt;&lt;Key&gt;value&lt;/Key&gt;...&lt;/root&gt;, one element a line
        /// (PdeConfigSettingMgr.ReadSettings skips an element that follows another directly).
        /// Paths are relative to the program folder.
        /// </summary>
        static void WriteConfig()
        {
            // Each row is an element name and its value. PdeDeviceDbPath ends in "db/" so that
            // database file names can be appended to it.
            string[,] settings = {
                { "PdePciCapabilitiesMgr", "db/pde_pci_caps.db" },
                { "PdePciCapabilitiesMgr2", "db/pde_pci_caps2.db" },
                { "PdeInfoMgr", "db/pde_info.db" },
                { "PdeApplicationSettingMgr", "db/pde_settings.db" },
                { "PdePortConfigMgr", "db/pde_port_cfg.db" },
                { "PdeDocManager", "docs/pde_doc.db" },
                { "PdeDeviceDbPath", "db/" },
            };
            StringBuilder s = new StringBuilder();
            s.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            s.AppendLine("<!-- Written by PdeDataGen (data/PdeDataGen): the data files of PexDeviceEditor, relative to this folder. -->");
            s.AppendLine("<root>");
            for (int i = 0; i < settings.GetLength(0); i++)
                s.AppendLine(string.Format("  <{0}>{1}</{0}>", settings[i, 0], settings[i, 1]));
            s.AppendLine("</root>");
            // File.WriteAllText writes UTF-8 by default, matching the declaration above.
            File.WriteAllText(outDir + "pde_cfg.xml", s.ToString());
        }
    }
}
