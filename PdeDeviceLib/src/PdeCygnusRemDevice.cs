/*
 * Extends the Altair remote device for a family that also has management-port and virtual-switch
 * state. CheckNTStatus reads up to five device registers in turn to set NTPort, ntP2PEnabled, the
 * active management port and baseMode. When a management port is enabled and NT is not, it also
 * lists the available ports missing from portInfoMap and fills NonVSPortConfigMap through
 * GetNonMgmtPortProperties. GetActivePortNumbers and GetActivePortNames merge portInfoMap, the NT
 * link port and those extra ports, so they rely on CheckNTStatus having set nonMgmtPortNumbers.
 * GetEepromImage sorts the register list before building the image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorraZo;
using PdeUtilities;

namespace PdeDeviceLib
{
    public class PdeCygnusRemDevice : PdeAltairRemDevice
    {
        /// <summary>
        /// Starts true and stays true when the management status register cannot be read.
        /// </summary>
        protected bool baseMode = true;
        public bool BaseMode { get { return baseMode; } set { baseMode = value; } }

        /// <summary>
        /// -1 means there is no active management port; CheckNTStatus stores bits 4:0 of the
        /// management status register here, or resets the field to -1.
        /// </summary>
        protected int activeMgmtPort = -1;
        public int ActiveMgmtPort { get { return activeMgmtPort; } set { activeMgmtPort = value; } }

        protected bool activeMgmtPortEnabled;
        public bool ActiveMgmtPortEnabled { get { return activeMgmtPortEnabled; } set { activeMgmtPortEnabled = value; } }

        /// <summary>
        /// CheckNTStatus replaces this on every call; it stays empty unless the management-port
        /// path runs.
        /// </summary>
        protected Dictionary<int, PdePortInfo> nonVSPortConfigMap;
        public Dictionary<int, PdePortInfo> NonVSPortConfigMap { get { return nonVSPortConfigMap; } set { nonVSPortConfigMap = value; } }

        /// <summary>
        /// Stays null until CheckNTStatus runs or the setter assigns it. Both GetActivePort methods
        /// iterate it when the management port is active.
        /// </summary>
        protected List<int> nonMgmtPortNumbers;
        public List<int> NonMgmtPortNumbers { get { return nonMgmtPortNumbers; } set { nonMgmtPortNumbers = value; } }


        public PdeCygnusRemDevice(uint handle, PdeDeviceKey key, PdeRemLib rLib) : base(handle, key, rLib) { }

        /// <summary>
        /// Keeps the derived type, so the copy also uses the Cygnus overrides.
        /// </summary>
        public override PdeDeviceProxy CloneProxy()
        {
            PdeDeviceProxy cloned = new PdeCygnusRemDevice(devHandle, deviceKey, remoteLib);
            CloneList.Add(cloned);

            return cloned;
        }

        /// <summary>
        /// Unlike the base version, there is no early return by family. Each register read is
        /// guarded by a success code and a not-all-ones value, except the read of the original
        /// registered port.
        /// </summary>
        public override void CheckNTStatus()
        {
            uint PEX9700_NT_STAT_PORT_MASK          = 0x0000_2000;
            uint PEX9700_NT_STAT_DAWN_NT_PORT_MASK  = 0x0000_1F00;
            uint PEX9700_NT_MGMT_EN_MASK            = 0x0000_0020;
            uint PEX9700_NT_MGMT_DEC_MASK           = 0x0000_001F;
            uint PEX9700_NT_STAT_EN_MASK            = 0x0000_4000;
            int PEX9700_NT_STAT_EN_OFFSET           = 14;
            int PEX9700_NT_STAT_PORT_OFFSET         = 13;
            int PEX9700_NT_STAT_DAWN_NT_PORT_OFFSET = 8;
            int PEX9700_NT_MGMT_EN_OFFSET           = 5;

            uint oNtPortStatus                      = 864;
            uint oNtStatus                          = 848;
            uint oNtMgmtStatus                      = 852;
            uint oOriginalRegisteredPort            = 856;
            uint oAvailablePortVector               = 788;

            RETURN_CODE rc  = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
            uint res        = 0;
            uint ntRegValue = 0;

            // Determine Switch Mode
            rc = remoteLib.MemRead(this.devHandle, oNtPortStatus, ref ntRegValue);
            // Bit 13 is the port state and bits 12:8 hold the port: 0x0000_2500 gives res 1 and
            // NTPort 5.
            if ((rc == RETURN_CODE.BRITETOR_SUCCESS) && (ntRegValue != 0xFFFF_FFFF))
            {
                // Capture whether switch mode is enabled or not and the current DAWN Port
                res = ((ntRegValue & PEX9700_NT_STAT_PORT_MASK) >> PEX9700_NT_STAT_PORT_OFFSET);
                if ((res == 0x1) || (res == 0x2))
                {
                    int ntPort = (int)((ntRegValue & PEX9700_NT_STAT_DAWN_NT_PORT_MASK) >> PEX9700_NT_STAT_DAWN_NT_PORT_OFFSET);
                    this.NTPort = ntPort;
                }
            }

            // Determine whether NT P2P is enabled
            rc = remoteLib.MemRead(this.devHandle, oNtStatus, ref ntRegValue);
            if ((rc == RETURN_CODE.BRITETOR_SUCCESS) && (ntRegValue != 0xFFFF_FFFF))
            {
                res = ((ntRegValue & PEX9700_NT_STAT_EN_MASK) >> PEX9700_NT_STAT_EN_OFFSET);
                // Bit 14 enables NT P2P, and this method only ever sets the flag to true.
                if (res == 0x1)
                {
                    ntP2PEnabled = true;
                }
            }


            // Determine whether the active management port is enabled or not
            rc = remoteLib.MemRead(this.devHandle, oNtMgmtStatus, ref ntRegValue);
            if ((rc == RETURN_CODE.BRITETOR_SUCCESS) && (ntRegValue != 0xFFFF_FFFF))
            {
                // Capture whether operational mode is enabled or not and the current management port
                res = ((ntRegValue & PEX9700_NT_MGMT_EN_MASK) >> PEX9700_NT_MGMT_EN_OFFSET);
                // Bit 5 is the enable and bits 4:0 are the port: 0x0000_0023 means enabled, port
                // 3. activeMgmtPort is stored even when the enable bit is clear.
                if (res == 0x1)
                {
                    activeMgmtPortEnabled = true;
                }
                activeMgmtPort = (int)(ntRegValue & PEX9700_NT_MGMT_DEC_MASK);

                // If the Active Management port is Enabled
                // then check to see if we booted into revovery mode then 
                // set mode to recovery and clear the serial eeprom detected bit
                if (activeMgmtPortEnabled)
                {
                    // Zeroed so that the previous register's value is not mistaken for this
                    // result. A value of 1 returns to base mode and drops the management port; any
                    // other value turns base mode off.
                    ntRegValue = 0;
                    rc = remoteLib.MemRead(this.devHandle, oOriginalRegisteredPort, ref ntRegValue);
                    if (ntRegValue == 0x1)
                    {
                        activeMgmtPortEnabled = false;
                        activeMgmtPort = -1;
                        baseMode = true;
                    }
                    else
                    {
                        baseMode = false;
                    }
                }
                else
                {
                    baseMode = false;
                }
            }

            // Save off information for the non base mode ports
            nonVSPortConfigMap = new Dictionary<int, PdePortInfo>();
            // Both collections are replaced on every call, so ports from an earlier call never
            // carry over.
            nonMgmtPortNumbers = new List<int>();

            // If the Active Management port is Enabled
            if (activeMgmtPortEnabled)
            {
                // Extra ports are collected only while NT is not enabled; otherwise both lists
                // stay empty.
                if (!IsNTEnabled)
                {
                    // Save off non management port numbers
                    rc = remoteLib.MemRead(this.devHandle, oAvailablePortVector, ref ntRegValue);

                    // Generation port mask to identify currently available ports
                    uint mask = 1;

                    // Scans bits 0 to 23 of the available-port vector. Example: 0x0000_0013 gives
                    // ports 0, 1 and 4, leaving out any that are already in portInfoMap.
                    for (int i = 0; i < 24; i++)
                    {
                        uint portBit = ntRegValue & (mask << i);

                        // Check for available ports, but skip over ports in portInfoMap
                        // these are the virtual switch ports detected during requeue info
                        if (portBit != 0 && portInfoMap.ContainsKey(i) == false)
                        {
                            nonMgmtPortNumbers.Add(i);
                        }
                    }

                    GetNonMgmtPortProperties();     
                }
            }
        }

        /// <summary>
        /// Returns null and leaves shmStart and shmByteCntOut unchanged unless the EEPROM uses
        /// variable addressing.
        /// </summary>
        public override byte[] GetEepromImage(ref uint shmStart, ref uint shmByteCntOut)
        {
            byte[] pdeDevRegByteAry = null;

            if (Device.EepromHasVariableAddressing)
            {
                uint csrByteCnt         = 0;
                uint shmByteCnt         = 0;
                uint eepromImageByteCnt = 0;
                
                SyncEepromRegisterList();

                // Sorting comes first because BuildEepromImage writes registers in list order and
                // inserts the shared-memory count at the first shared-memory register.
                OrderEepromRegisterList(false);
                SyncCsrAddrToEepromAddrMap(ref csrByteCnt, ref eepromImageByteCnt, ref shmByteCnt);
                pdeDevRegByteAry = BuildEepromImage(csrByteCnt, shmByteCnt, eepromImageByteCnt);

                if (shmByteCnt != 0)
                {
                    // Header length + csrByteCnt + header length. With the two-byte header this is
                    // 4 + csrByteCnt, the byte where the shared-memory count is written;
                    // csrByteCnt 18 gives 22.
                    shmStart = (uint)Device.EepromHeader.Length;
                    shmStart = shmStart + csrByteCnt + (uint)Device.EepromHeader.Length;
                }
                else
                {
                    // With no shared memory, the start is reported as the end of the image.
                    shmStart = (uint)pdeDevRegByteAry.Length;
                }
                shmByteCntOut = shmByteCnt; // shmByteCnt specifies a SHM modification location (if any)
            }

            return pdeDevRegByteAry;
        }

        /// <summary>
        /// Builds an EEPROM image from the current values of EepromRegisterList.
        /// The registers will be sorted by EEPROM address.
        /// </summary>
        /// <returns>Returns a byte array of an EEPROM image.</returns>
        protected override byte[] BuildEepromImage(uint csrByteCnt, uint shmByteCnt, uint byteSize)
        {
                // Same byte layout as the base builder; only the EEPROM address differs, because
                // it uses reg.IsStationRegister in place of NTPort. The caller does the sorting.
                bool shmFlag = true;
                int imageCsrIndex = 0;

                // Rounded up to whole words, so 26 becomes 28.
                if (byteSize % 4 != 0)
                {
                    byteSize = ((byteSize / 4 + 1) * 4);
                }

                byte[] image = new byte[byteSize]; // 4 byte boundry

                for (int i = 0; i < Device.EepromHeader.Length; i++)
                {
                    image[i] = Device.EepromHeader[i];
                    imageCsrIndex++;
                }

                // Write the CSR byte count
                image[imageCsrIndex++] = (byte)(csrByteCnt & 0xFF);
                image[imageCsrIndex++] = (byte )((csrByteCnt >> 8) & 0xFF);

                // Write CSR registers with a CSR Address below the shared memory base
                foreach (PdeDevRegister reg in Device.EeppromPdeDevRegisterList)
                {
                    if (reg.AbsoluteAddress < Device.SharedMemoryBase)
                    {
                        // Write the EEPROM address for the CSR
                        ushort eepromAddr = 0;
                        eepromAddr =  PdeDeviceUtil.GetEepromAddressForCsrAddr(this.Key.DeviceFamily, reg.AbsoluteAddress, reg.IsStationRegister);

                        image[imageCsrIndex++] = (byte)(eepromAddr & 0xFF);
                        image[imageCsrIndex++] = (byte )((eepromAddr >> 8) & 0xFF);
                    }
                    else if (shmFlag)
                    {
                        image[imageCsrIndex++] = (byte)(shmByteCnt & 0xFF);
                        image[imageCsrIndex++] = (byte )((shmByteCnt >> 8) & 0xFF);
                        shmFlag = false;
                    }

                         uint val = reg.GetValue();
                         image[imageCsrIndex++] = (byte)(val & 0xFF);
                         image[imageCsrIndex++] = (byte )((val >> 8) & 0xFF);
                         image[imageCsrIndex++] = (byte)((val >> 16) & 0xFF);
                         image[imageCsrIndex++] = (byte)((val >> 24) & 0xFF);
                }

            return image;
        }

        /// <summary>
        /// Lists portInfoMap ports in map order, skipping the NT link port, and appends the link
        /// port once at the end only when NT is enabled. With no device object, the virtual port is
        /// the family default and the link port is the next number.
        /// </summary>
        public override List<int> GetActivePortNumbers()
        {
            List<int> portList = new List<int>();
            bool isMgmtPortActiveFlag = false;
            uint ntVirtualPort = device == null ? PdeDeviceUtil.GetNTPort(deviceKey.DeviceFamily) : device.NTVirtualPort;
            uint ntLinkPort = device == null ? ntVirtualPort + 1 : device.NTLinkPort;

            foreach (PdePortInfo portInfo in this.portInfoMap.Values)
            {
                if (portInfo.PortNumber != ntLinkPort)
                {
                    // Determine if this port is the enabled Mgmt port
                    if (portInfo.PortNumber == activeMgmtPort)
                    {
                        isMgmtPortActiveFlag = true;
                    }

                    // A non-transparent port whose key is not a secondary NT port is listed as
                    // ntVirtualPort instead of its own number. The PortDeviceKeyMap lookup throws
                    // if the port has no key.
                    if (portInfo.PortType == PORT_TYPE.BRITETOR_NON_TRANS)
                    {
                        PdeDeviceKey key = this.PortDeviceKeyMap[portInfo.PortNumber];
                        if (key.NTPortType != PdeNtPortType.NT_Port_Secondary ||
                            key.NTPortType != PdeNtPortType.NT_Port_Secondary)
                        {
                            portList.Add((int)ntVirtualPort);
                        }
                    }
                    else
                    {
                        portList.Add(portInfo.PortNumber);
                    }
                }
            }

            if (IsNTEnabled)
            {
                portList.Add((int)ntLinkPort);
            }

            // Non-management ports are added only if the active management port appeared in
            // portInfoMap, and each is added at most once.
            if (activeMgmtPortEnabled == true)
            {
                if (isMgmtPortActiveFlag)
                {
                    for (int i = 0; i < nonMgmtPortNumbers.Count; i++)
                    {
                        if (portList.Contains(nonMgmtPortNumbers[i]) == false)
                        {
                            portList.Add(nonMgmtPortNumbers[i]);
                        }
                    }
                }
            }

            return portList;
        }

        /// <summary>
        /// Parallels GetActivePortNumbers with display strings. An NT virtual entry shows its own
        /// port number with an (NT-Virtual) suffix, and the link port is shown as Port: Link.
        /// </summary>
        public override List<string> GetActivePortNames()
        {
            List<string> portList = new List<string>();
            bool isMgmtPortActiveFlag = false;
            uint ntVirtualPort = device == null ? PdeDeviceUtil.GetNTPort(deviceKey.DeviceFamily) : device.NTVirtualPort;
            uint ntLinkPort = device == null ? ntVirtualPort + 1 : device.NTLinkPort;

            foreach (PdePortInfo portInfo in this.portInfoMap.Values)
            {
                if (portInfo.PortNumber != ntLinkPort)
                {
                    // Determine if this port is the enabled Mgmt port
                    if (portInfo.PortNumber == activeMgmtPort)
                    {
                        isMgmtPortActiveFlag = true;
                    }

                    if (portInfo.PortType == PORT_TYPE.BRITETOR_NON_TRANS)
                    {
                        PdeDeviceKey key = this.PortDeviceKeyMap[portInfo.PortNumber];
                        if (key.NTPortType != PdeNtPortType.NT_Port_Secondary ||
                            key.NTPortType != PdeNtPortType.NT_Port_Secondary)
                        {
                            portList.Add("Port: " + portInfo.PortNumber.ToString() + "(NT-Virtual)");
                        }
                    }
                    else
                    {
                        portList.Add("Port: " + portInfo.PortNumber.ToString());
                    }
                }
            }

            if (IsNTEnabled)
            {
                portList.Add("Port: Link");
            }

            // Add in Non Mgmt ports
            if (activeMgmtPortEnabled == true)
            {
                if (isMgmtPortActiveFlag)
                {
                    for (int i = 0; i < nonMgmtPortNumbers.Count; i++)
                    {
                        string val = "Port: " + nonMgmtPortNumbers[i].ToString();

                        // Duplicates are matched by exact string, so only plain "Port: N" entries
                        // are caught.
                        if (portList.Contains(val) == false)
                        {
                            portList.Add(val);
                        }
                    }
                }
            }

            return portList;
        }

        /// <summary>
        /// Reads capability fields for each non-management port into a new NonVSPortConfigMap,
        /// replacing the map that CheckNTStatus created.
        /// </summary>
        public void GetNonMgmtPortProperties()
        {
            NonVSPortConfigMap = new Dictionary<int, PdePortInfo>();

            for (int i = 0; i < nonMgmtPortNumbers.Count; i++)
            {
                // Local Variables
                PdePortInfo portInfo = new PdePortInfo();
                portInfo.PortNumber = (byte)nonMgmtPortNumbers[i];
                // Port register blocks are PORT_WIDTH bytes apart, so port 4 starts at 4 ×
                // PORT_WIDTH.
                uint portAddress = portInfo.PortNumber * PdeCommons.PORT_WIDTH;


                // Get the Extended Capabilities Offset
                uint pexExtCapOdometer = GetExtendedCapabilityOffset(portAddress, 0x10);

                // Next, addresses need to be added relative to the base address
                // Capability address equals 0x00, so skip incrementing odometer
                uint capAddr = pexExtCapOdometer;

                // Implement Capabilites Registers
                uint regValue = ReadMmapRegisterDirect(capAddr);

                // Read Port Type
                portInfo.PortType = (PORT_TYPE)((regValue >> 20) & 0xF);

                // Device Capabilities -- 0x08
                regValue = ReadMmapRegisterDirect(capAddr + 0x08);

                // Calculate Max Payload Size
                uint payloadSizeEncoding = ((regValue >> 5) & 0x7);
                // Bits 7:5 encode the payload size as 128 × 2^n: encoding 2 gives 512 and 5 gives
                // 4096. Encodings 6 and 7 leave MaxPayloadSize at its default.
                if (payloadSizeEncoding <= 5)
                {
                    portInfo.MaxPayloadSize = (uint)(128 * Math.Pow(2, payloadSizeEncoding));
                }

                // Link Capabilities -- 0x0C
                regValue = ReadMmapRegisterDirect(capAddr + 0x0C);

                // Read Maximum Link Width Encoding
                portInfo.MaxLinkWidth = (byte)((regValue >> 4) & 0x3F);

                // Read Maximum Link Speed Encoding
                portInfo.MaxLinkSpeed = (byte)(regValue & 0x0F);

                // Link Status -- 0x10
                regValue = ReadMmapRegisterDirect(capAddr + 0x10);

                // Read Link Width
                portInfo.LinkWidth = (byte)((regValue >> 20) & 0x3F);

                // Read Link Speed
                portInfo.LinkSpeed = (byte)((regValue >> 16) & 0x0F);

                // Add throws on a duplicate key; the list built by CheckNTStatus holds each port
                // only once.
                NonVSPortConfigMap.Add(nonMgmtPortNumbers[i], portInfo);
            }
        }

    }
}
