using System;
using System.Collections.Generic;

using PdeDeviceLib;
using PdeUtilities;
using TorraZo;
using System.Security.Permissions;


namespace PdeDeviceLib
{
    #region PdeDeviceProxy

    /// <summary>
    /// Fronts a PdeDevice model. The base members read and write through the model's registers, or
    /// do nothing and return fixed values; subclasses override them.
    /// </summary>
    public class PdeDeviceProxy : PdeDevObject
    {
        #region Members

        /// <summary>
        /// The handler returns true when it dealt with the invalidation.
        /// </summary>
        public delegate bool InvalidDeviceExceptionHandler(string msg);
        public event InvalidDeviceExceptionHandler DeviceInvalidated;

        public delegate PdeDeviceProxy ValidateProxyHandler(PdeDeviceKey deviceKey);
        public event ValidateProxyHandler ValidateProxy;

        protected PdeDevice device;
        protected PdeDevice specialDevice;

        protected Dictionary<int, PdePortInfo> portInfoMap;
        protected Dictionary<int, PdeDeviceKey> portDeviceKeyMap;
        protected PdeDeviceAccessMode accessMode;
        public bool isNtEnabled;
        /// <summary>
        /// -1 means no NT port has been assigned.
        /// </summary>
        int ntport = -1;
        protected bool ntP2PEnabled;
        protected PdeDeviceKey deviceKey;
        protected string userName;
        protected PdeDeviceAccessType[] accessTypes;
        #endregion
        #region Properties

        public PdeDeviceProxy(PdeDevice dev)
            : base(dev.Name, dev.Id)
        {
            // device must be set before the next line, because the CsrAddrToEepromAddrMap setter
            // writes to Device.
            device = dev;
            userName = "DefaultDevice";
            CsrAddrToEepromAddrMap = new List<PdeCsrEepromAddrPair>();
        }

        /// <summary>
        /// This constructor leaves device null, so members that forward to it throw
        /// NullReferenceException until Device is assigned. The base name is the PCI device id in
        /// hex.
        /// </summary>
        public PdeDeviceProxy(PdeDeviceKey key)
            : base(key.PciDeviceId.ToString("X"), key.DeviceHandle)
        {
            userName = "DefaultDevice";
            this.deviceKey = key;
        }

        public virtual PdeDeviceProxy CloneProxy()
        {
            // Shallow copy: the clone shares the device, key, maps, access types and the current
            // event subscribers.
            return (PdeDeviceProxy)this.MemberwiseClone();
        }

        public uint PrgRegionSize
        {
            get { return PdeCommons.PORT_WIDTH; }
        }

        public PdeDevice Device
        {
            get
            {
                return device;
            }
            set
            {
                device = value;
                // Any map already on the assigned device is replaced with an empty one; assigning
                // null throws here.
                CsrAddrToEepromAddrMap = new List<PdeCsrEepromAddrPair>();
            }
        }

        public PdeDevice SpecialDevice
        {
            set
            {
                specialDevice = value;
            }

            get
            {
                return specialDevice;
            }
        }

        public Dictionary<int, PdePortInfo> PortInforMap
        {
            get
            {
                return portInfoMap;
            }
        }

        public Dictionary<int, PdeDeviceKey> PortDeviceKeyMap
        {
            get
            {
                return portDeviceKeyMap;
            }
        }

        public SortedDictionary<int, PdeDevPort>.ValueCollection Ports
        {
            get
            {
                return device.Ports;
            }
        }

        public PdeDeviceAccessMode AccessMode
        {
            get
            {
                return accessMode;
            }
            set
            {
                accessMode = value;
            }
        }

        public bool IsNTEnabled
        {
            get
            {
                return isNtEnabled;
            }
        }

        public int NTPort
        {
            get
            {
                return ntport;
            }
            set
            {
                ntport = value;
                // Setting -1 does not clear isNtEnabled; once true it stays true until the public
                // field is reset.
                if (ntport != -1)
                {
                    isNtEnabled = true;
                }
            }
        }

        public bool NTP2PEnabled
        {
            get
            {

                return ntP2PEnabled;
            }
        }

        #endregion
        #region Methods

        public virtual void BuildPortInfo(bool refresh)
        {
        }

        public virtual PdeDevRegister ReadMmapRegister(uint absoluteMemoryMappedOffset)
        {
            return device.GetRegister(absoluteMemoryMappedOffset);
        }

        public virtual uint ReadMmapRegisterDirect(uint absoluteMemoryMappedOffset)
        {
            PdeDevRegister reg = ReadMmapRegister(absoluteMemoryMappedOffset);
            if (reg != null)
            {
                return reg.GetValue();
            }
            // uint.MaxValue signals a missing register, so a register that actually holds
            // 0xFFFFFFFF reads the same.
            return uint.MaxValue;
        }


        public virtual uint AHBReadMmapRegister(uint quad, uint mod, uint register, uint stationBaseAddr)
        {
            PdeDevRegister reg = ReadMmapRegister(stationBaseAddr + PdeCommons.AHB_ACCESS_CONTROL_REG);
            if (reg != null)
            {
                return reg.GetValue();
            }
            return uint.MaxValue;
        }

        /// <summary>
        /// The base block reads do no I/O and report success.
        /// </summary>
        public virtual bool BlockReadMmapRegisters(uint offset, uint relativeOffset, uint num, Dictionary<int, int> registerMap)
        {
            return true;
        }

        public virtual bool BlockReadMmapRegisters_Legacy(uint offset, uint relativeOffset, uint num)
        {
            return true;
        }

        public virtual bool BlockReadPortMmapRegisters_Legacy(PdeDevPort port, bool checkValidHeader)
        {
            return true;
        }

        public virtual bool BlockReadPortMmapRegisters(PdeDevPort port, ref uint[] buf)
        {
            return true;
        }

        public virtual bool CheckValidHeader()
        {
            return true;
        }

        public virtual PdeDevRegister ReadCfgRegister(uint regAddr)
        {
            return device.GetRegister(regAddr);
        }

        public virtual PdeDevRegister ReadPortCfgRegister_Legacy(uint deviceHandle, uint regAddr, uint port)
        {
            return device.GetRegister(regAddr);
        }

        public virtual PdeDevRegister ReadPortCfgRegister(uint deviceHandle, uint regAddr, uint port)
        {
            return device.GetRegister(regAddr);
        }

        public virtual uint ReadPortCfgRegisterDirect(uint portDeviceHandle, uint regAddr, uint port)
        {
            PdeDevRegister reg = device.GetRegister(regAddr);
            // Unlike ReadCfgRegisterDirect there is no null check, so an unknown address throws
            // NullReferenceException.
            return reg.GetValue();
        }

        public virtual uint ReadCfgRegisterDirect(uint regAddr)
        {
            PdeDevRegister reg = ReadCfgRegister(regAddr);
            if (reg != null)
            {
                return reg.GetValue();
            }
            return uint.MaxValue;
        }

        public virtual PdeDevRegister ReadRegisterAtIndex(int regIndex)
        {
            return device.GetRegisterAtIndex(regIndex);
        }

        public virtual void WriteMmapRegister(PdeDevRegister reg)
        {
        }

        public virtual void WriteMmapRegister(uint address, uint value)
        {
            // An address with no register in the model is ignored.
            PdeDevRegister retReg = device.GetRegister(address);
            if (retReg != null)
            {
                retReg.SetValue(value);
            }
        }


        public virtual void AHBWriteMmapRegister(uint quad, uint module, uint stationBaseAddr, uint address, uint value)
        {
            PdeDevRegister reg = device.GetRegister(PdeCommons.AHB_ACCESS_CONTROL_REG);
            if (reg != null)
            {
                reg.SetValue(value);
            }
        }

        public virtual void WriteCfgRegister(PdeDevRegister reg)
        {
        }

        public virtual void WritePortCfgRegister(PdeDevRegister reg)
        {
        }

        public virtual uint WritePortCfgRegister(uint portDevHandle, uint portAddress, uint value)
        {
            return uint.MaxValue;
        }

        public virtual void WriteCfgDirect(uint port, uint address, uint value)
        {
            PdeDevRegister retReg = device.GetRegister(address);
            if (retReg != null)
            {
                retReg.SetValue(value);
            }
        }

        public virtual bool SetChipType(PdeDeviceTypes devType, PdeDeviceKey setTo)
        {
            return false;
        }


        public PdeDevAddressMapper AddressMap
        {
            get { return device.AddressMap; }
        }

        public string DdbFile
        {
            get { return device.DdbFile; }
            set { device.DdbFile = value; }
        }

        public int DeviceId
        {
            get { return device.DeviceId; }
        }

        public bool DeviceFrozen
        {
            get { return device.DeviceFrozen; }
        }

        public uint NumRegisters
        {
            get { return device.NumRegisters; }
        }

        public string Revision
        {
            get { return device.Revision; }
        }


        public PdeDeviceKey Key
        {
            get { return deviceKey; }
        }

        public string FullName
        {
            get { return device.FullName; }
        }

        public string UserName
        {
            get { return userName; }
        }

        public virtual PdeDevRegister CrcRegister
        {
            get
            {
                return device.CrcRegister;
            }
            set
            {
                device.CrcRegister = value;
            }
        }

        public virtual TorraZo.PDE_EEPROM_STATUS EepromPresent
        {
            get
            {
                return 0;
            }
        }

        public PdeDeviceAccessType[] AccessTypes
        {
            get { return accessTypes; }
        }

        public List<PdeCsrEepromAddrPair> CsrAddrToEepromAddrMap
        {
            // The map lives on the device object, so a proxy without a device throws here.
            get { return Device.CsrAddrToEepromAddrMap; }
            set { Device.CsrAddrToEepromAddrMap = value; }
        }

        public virtual TorraZo.PCI_DEVICE_TYPE PciType
        {
            // Forwards to the key; a proxy built only from a PdeDevice has no key and throws.
            get { return Key.PciType; }
            set { Key.PciType = value; }
        }

        public virtual bool ProbePresence
        {
            get { return false; }
        }

        public virtual byte[] EepromHeader
        {
            get
            {
                return Device.EepromHeader;
            }
            set
            {
                Device.EepromHeader = value;
            }
        }


        public virtual void BlockReadEepromRegisters(uint offset, uint num)
        {
        }

        //
        // Yes, sometimes its just nice to use them - the correct way is to inherit from IComparer!
        //
        protected virtual int SortByAbsoluteOffset(PdeDevRegister list0, PdeDevRegister list1)
        {
            // Compares explicitly, because subtracting the uint addresses would wrap and give the
            // wrong sign.
            if (list0.AbsoluteAddress > list1.AbsoluteAddress)
            {
                return 1;
            }
            else if (list0.AbsoluteAddress == list1.AbsoluteAddress)
            {
                return 0;
            }
            else
            {
                return -1;
            }

        }

        // If there are CSR registers that mask off to EEPROM, we need to order them 
        // such that the EEPROM register read proceeds the CSR register read.
        // The result would be an EEPROM image that *always* when loaded into the EEPROM,
        // will cause the device to function in the mode of the EEPROM image read, regardless of
        // what is programmed into the CSR registers.
        //
        protected virtual void OrderEepromRegisterList(bool doSort)
        {
            if (doSort)
            {
                // List.Sort is not stable, so registers with the same address may change their
                // relative order.
                device.EeppromPdeDevRegisterList.Sort(SortByAbsoluteOffset);
            }

            for (int x = 0; x < Device.EeppromPdeDevRegisterList.Count; x++)
            {
                // Only the low 9 bits are compared, so 0x1DC, 0x3DC and 0x5DC all count as the
                // header.
                uint eepromAddr = device.EeppromPdeDevRegisterList[x].AbsoluteAddress & 0x1ff;
                if (eepromAddr == 0x1dc)
                {
                    // ok this is the header (it lines up correctly), and we need to ensure its the first item in our list.
                    PdeDevRegister r = Device.EeppromPdeDevRegisterList[x];
                    // Removing at x and inserting at 0 shifts the earlier entries up by one, so
                    // the next index is still an unvisited entry. With several matches, the last
                    // one found ends up first.
                    Device.EeppromPdeDevRegisterList.RemoveAt(x);
                    device.EeppromPdeDevRegisterList.Insert(0, r);
                }
            }
        }

        public virtual byte[] ReadEepromImage()
        {
            int i;
            // Used as the number of 32-bit entries: each index fills 4 bytes, and one extra entry
            // holds the CRC. A CheckSumAddress of 0x40 gives 65 entries, 260 bytes.
            int totalEepromBytes = device.AddressMap.CheckSumAddress;

            //
            // This is the checksum, it is already calculated for us if we read it from the device, but we need to append 
            // it to the EEPROM and then re-calculate the checksum to write back out via EEPROM on save.
            //
            uint totalRegBytes = (uint)(totalEepromBytes + 1 /* For SW Checksum */) * (uint)sizeof(uint);

            // read the whole eeprom from the current regard ddb device.
            byte[] ee = new byte[totalRegBytes];

            PdeEepromCrcCalculator calc = new PdeEepromCrcCalculator();

            uint regValue = 0;
            for (i = 0; i < totalEepromBytes; ++i)
            {
                uint register = (uint)device.AddressMap.GetCsrAddress(i);

                // Assume that the index == offset for eeppom registers
                PdeDevRegister reg = null;
                // For EEPROM-only registers the loop index is taken as the EEPROM address.
                if (!device.AddressMap.EepromOnly((int)register, i))
                {
                    reg = device.GetRegister(register);
                }
                else
                {
                    reg = device.GetRegisterAtEepromAddress((uint)i);
                }

                if (reg == null)
                {
                    string msg = string.Format("Unable to find register at EEPROM Address: {0}, Device: {1}",
                                                   i.ToString("X").PadLeft(8, '0'), device.FullName);
                    throw new PdeIllegalDeviceStructureException(msg);
                }

                regValue = reg.GetValue();

                // The CRC accumulates in read order, so reordering this loop changes the checksum.
                calc.AddToCalculation(regValue);
                // Most significant byte first: 0x12345678 is stored as 12 34 56 78.
                ee[(i * 4) + 3] = (byte)(regValue & 0xFF);                //
                ee[(i * 4) + 2] = (byte)((regValue & 0xFF00) >> 8);       //  We push the values to the back of the byte []
                ee[(i * 4) + 1] = (byte)((regValue & 0xFF0000) >> 16);    //  because the PDE_App software and registry build
                ee[(i * 4) + 0] = (byte)((regValue & 0xFF000000) >> 24);  //  use this same format.
            }

            //
            // Force our re-calculated CRC, write it to the registry and
            // append it to the end of the eeprom image:
            //
            device.CrcRegister.SetValue(calc.CrcValue);
            // This overwrites the model's CRC register as a side effect. The last 4 bytes use the
            // value read back from that register.
            regValue = device.CrcRegister.GetValue();

            ee[totalRegBytes - 1] = (byte)(regValue & 0xFF);                 //
            ee[totalRegBytes - 2] = (byte)((regValue & 0xFF00) >> 8);        //  We push the values to the back of the byte []
            ee[totalRegBytes - 3] = (byte)((regValue & 0xFF0000) >> 16);     //  because the PDE_App software and registry build
            ee[totalRegBytes - 4] = (byte)((regValue & 0xFF000000) >> 24);   //  use this same format.

            return ee;
        }

        /// <summary>
        /// Drops registers flagged RemoveFromEeprom and marks the rest as in EEPROM. Removal waits
        /// until after the loop, because changing a List during foreach throws
        /// InvalidOperationException.
        /// </summary>
        protected void SyncEepromRegisterList()
        {
            List<PdeDevRegister> regList = new List<PdeDevRegister>();
            foreach (PdeDevRegister reg in Device.EeppromPdeDevRegisterList)
            {
                if (reg.RemoveFromEeprom)
                {
                    regList.Add(reg);
                }

                // Synchronise In Eeprom state
                if (!reg.IsInEeprom)
                {
                    // Flagged registers are marked as well, before they are removed.
                    reg.IsInEeprom = true;
                }
            }

            foreach (PdeDevRegister r in regList)
            {
                Device.EeppromPdeDevRegisterList.Remove(r);
            }
        }

        /// <summary>
        /// Layout: the header, a 2-byte CSR byte count, then a 2-byte EEPROM address and a 4-byte
        /// value for each CSR register. A 2-byte shared-memory byte count comes before the first
        /// shared-memory register, which, like the rest, is written as a 4-byte value only. Every
        /// multibyte field goes least significant byte first, unlike ReadEepromImage.
        /// </summary>
        protected virtual byte[] BuildEepromImage(uint csrByteCnt, uint shmByteCnt, uint byteSize)
        {
            bool first = true;

            uint regValue;
            UInt16 eepromAddr;

            int j = 0;

            if ((byteSize % 4) != 0)
            {
                // Rounded up to whole 32-bit words: 30 becomes 32. The array must still hold the
                // header plus everything written, or indexing throws IndexOutOfRangeException.
                byteSize = (byteSize / 4 + 1) * 4;

            }
            byte[] ee = new byte[byteSize];

            for (int i = 0; i < Device.EepromHeader.Length; i++)
            {
                ee[i] = Device.EepromHeader[i];
                j++;
            }

            // Assign the byte count of csr registers
            ee[j++] = (byte)((csrByteCnt >> 0) & 0x0ff);
            ee[j++] = (byte)((csrByteCnt >> 8) & 0x0ff);

 
            // Pick the register from eeppromRegList and place it at the correct address.
            foreach (PdeDevRegister reg in Device.EeppromPdeDevRegisterList)
            {
                // Shared memory always at the end.
                if (reg.AbsoluteAddress < Device.SharedMemoryBase)
                {
                    // CSR entries must come before shared-memory entries in the list, because the
                    // shared-memory count is written once, just before the first shared-memory
                    // register.
                    eepromAddr = 0;
                    // Relies on enum order: families at or after CygnusDeviceFamily use the bool
                    // overload, and earlier ones use the numeric one.
                    if (device.Key.DeviceFamily >= PdeDeviceFamily.CygnusDeviceFamily)
                    {
                       eepromAddr = PdeDeviceUtil.GetEepromAddressForCsrAddr(device.Key.DeviceFamily, reg.AbsoluteAddress, false);
                    }
                    else
                    {
                        eepromAddr = PdeDeviceUtil.GetEepromAddressForCsrAddr(device.Key.DeviceFamily, reg.AbsoluteAddress, 0);
                    }

                    ee[j++] = (byte)((eepromAddr >> 0) & 0xff);
                    ee[j++] = (byte)((eepromAddr >> 8) & 0xff);
                }
                else if (first)
                {
                    // Copy the byte count of shared memory
                    ee[j++] = (byte)((shmByteCnt >> 0) & 0xff);
                    ee[j++] = (byte)((shmByteCnt >> 8) & 0xff);

                    first = false;
                }

                regValue = reg.GetValue();

                ee[j++] = (byte)((regValue >> 0) & 0xFF);                //
                ee[j++] = (byte)((regValue >> 8) & 0xFF);                //  We push the values to the back of the byte []
                ee[j++] = (byte)((regValue >> 16) & 0xFF);               //  because the PDE_App software and registry build
                ee[j++] = (byte)((regValue >> 24) & 0xFF);               //  use this same format.
            }

            return ee;
        }

        /// <summary>
        /// Rebuilds the map with CSR entries, in list order, ahead of shared-memory entries. It
        /// then assigns EEPROM addresses from 6: 6 bytes per CSR entry and 4 per shared-memory
        /// entry. With 2 CSR and 3 shared-memory registers the addresses are 6, 12, 18, 22 and 26.
        /// csrByteCnt and shmByteCnt are both 12, and eepromAddr ends at 30, which is used as the
        /// image size.
        /// </summary>
        protected void SyncCsrAddrToEepromAddrMap(ref uint csrByteCnt, ref uint eepromAddr, ref uint shmByteCnt)
        {
            int csrCnt = 0;
            PdeCsrEepromAddrPair csrEepromAddrPair;

            Device.CsrAddrToEepromAddrMap.Clear();

            foreach (PdeDevRegister reg in Device.EeppromPdeDevRegisterList)
            {
                csrEepromAddrPair = new PdeCsrEepromAddrPair();

                csrEepromAddrPair.csrAddr = reg.AbsoluteAddress;
                // Placeholder, overwritten by the address pass below.
                csrEepromAddrPair.eepromAddr = 0xFFFFFFFF;

                if (reg.AbsoluteAddress < Device.SharedMemoryBase)
                    Device.CsrAddrToEepromAddrMap.Insert(csrCnt++, csrEepromAddrPair);
                else
                    Device.CsrAddrToEepromAddrMap.Add(csrEepromAddrPair);
            }

            csrByteCnt = 0;
            eepromAddr = 6;
            shmByteCnt = 0;
            for (int i = 0; i < Device.CsrAddrToEepromAddrMap.Count; i++)
            {
                csrEepromAddrPair = Device.CsrAddrToEepromAddrMap[i];
                csrEepromAddrPair.eepromAddr = eepromAddr;
                Device.CsrAddrToEepromAddrMap[i] = csrEepromAddrPair;

                // Map index i is applied to list index i, so both refer to the same register only
                // when the list already has its CSR registers before its shared-memory ones.
                Device.EeppromPdeDevRegisterList[i].EepromAddress = eepromAddr;
                if (csrEepromAddrPair.csrAddr < Device.SharedMemoryBase)
                {
                    csrByteCnt += 6;
                    eepromAddr += 6;
                }
                else
                {
                    eepromAddr += 4;
                    shmByteCnt += 4;
                }
            }
        }

        // An EEPROM image is always written to a device
        // starting at CSR space 0. The EEPROM image may, however, have a non
        // zero offset, which implies SHM space should actually be non ZERO
        // when the eeprom is programmed into the device (ie we should add
        // that offset).
        protected void FixShmOffset()
        {
            uint actualShmOffset = 0;
            string memoryLocationTag = "Memory Location ";
            PdeDeviceFamily family = Device.Key.DeviceFamily;

            if (family == PdeDeviceFamily.SlcBridgeDeviceFamily)
            {
                for (int i = 0; i < Device.EeppromPdeDevRegisterList.Count; i++)
                {
                    if (Device.EeppromPdeDevRegisterList[i].AbsoluteAddress >= Device.SharedMemoryBase)
                    {
                        // Renumbers shared-memory registers contiguously from SharedMemoryBase in
                        // list order: the third one gets SharedMemoryBase + 8 and the name "Memory
                        // Location 2".
                        Device.EeppromPdeDevRegisterList[i].AbsoluteAddress = Device.SharedMemoryBase + actualShmOffset;
                        Device.EeppromPdeDevRegisterList[i].SetAddress(Device.SharedMemoryBase + actualShmOffset);
                        Device.EeppromPdeDevRegisterList[i].Name = memoryLocationTag + Convert.ToString(actualShmOffset / 4);
                        actualShmOffset += 4;
                    }
                }
            }
        }

        public virtual void SyncEepromFromDevice()
        {
            //
            // Remove any registers that were only present in the CSR space
            //
            SyncEepromRegisterList();

            // The counts are discarded; only the map and each register's EepromAddress are kept.
            uint csrByteCnt = 0;
            uint eepromAddr = 0;
            uint shmByteCnt = 0;

            // save off the CRs -> EE mappings
            SyncCsrAddrToEepromAddrMap(ref csrByteCnt, ref eepromAddr, ref shmByteCnt);
        }

        public virtual void SyncDeviceFromEeprom()
        {
            // Pruning first keeps removed registers out of the shared-memory renumbering.
            SyncEepromRegisterList();
            FixShmOffset();
        }

        public virtual PdeDevRegister ReadEeprom(int regIndex)
        {
            return device.GetRegisterAtIndex(regIndex);
        }

        public virtual PdeDevRegister ReadEeprom(PdeDevRegister register)
        {
            if (device.EepromHasVariableAddressing)
            {
                // With variable addressing, the caller's register is returned as is, without a
                // lookup.
                return register;
            }
            else
            {
                return device.GetRegisterAtIndex((int)register.Index);
            }
        }

        public virtual void WriteEeprom(PdeDevRegister reg)
        {
        }

        public virtual void WriteEepromRaw(uint addr, uint value)
        {
        }

        public virtual uint EepromCrcUpdate(bool bUpdateEeprom)
        {
            return CrcRegister.GetValue();
        }

        public virtual uint GetEepromCrc()
        {
            return CrcRegister.GetValue();
        }

        public virtual PdePortInfo GetPortInfo(bool refresh)
        {
            return null;
        }

        public virtual PdePortInfo GetPortInfo(uint handle, bool refresh)
        {
            return null;
        }

        public virtual List<uint> GetPorts()
        {
            return null;
        }

        public virtual uint GetNumStations()
        {
            return 0;
        }

        public virtual PdeBarProperties GetBarProperties(uint portDevHandle, uint barIndex)
        {
            return null;
        }

        public virtual PdeBarProperties GetBarProperties(uint barIndex)
        {
            return null;
        }

        public virtual uint PciBarMap(uint portDevHandle, uint barIndex)
        {
            return 0;
        }

        public virtual void PciBarUnMap(uint barVa)
        {
        }

        /// <summary>
        /// Get the active port numbers.  Typically used in objects descending from
        /// base PdeDevice, where UnusedPorts and ActuvePorts have been initialized.
        /// </summary>
        /// <returns>List of active ports numbers</returns>
        public virtual List<int> GetActivePortNumbers()
        {
            // Ports come from the SortedDictionary in ascending port number order; hidden ports
            // are left out.
            SortedDictionary<int, PdeDevPort>.ValueCollection.Enumerator enumPort = Device.Ports.GetEnumerator();
            List<int> pNumList = new List<int>();

            while (enumPort.MoveNext())
            {
                if (enumPort.Current.Hidden == false)
                {
                    pNumList.Add(enumPort.Current.Number);
                }
            }

            return pNumList;
        }

        /// <summary>
        /// Get the active port names.  Typically used in objects descending from
        /// base PdeDevice, where UnusedPorts and ActuvePorts have been initialized.
        /// </summary>
        /// <returns>List of active port names.</returns>
        public virtual List<string> GetActivePortNames()
        {
            // Unlike GetActivePortNumbers, hidden ports are included here, so the two lists can
            // differ in length.
            SortedDictionary<int, PdeDevPort>.ValueCollection.Enumerator enumPort = Device.Ports.GetEnumerator();
            List<string> pNameList = new List<string>();

            while (enumPort.MoveNext())
            {
                pNameList.Add(enumPort.Current.Name);
            }

            return pNameList;
        }

        /// <summary>
        /// Get the active port numbers.  Typically used in objects descending from
        /// base PdeDevice, where UnusedPorts and ActuvePorts have been initialized.
        /// </summary>
        /// <returns>List of active ports numbers</returns>
        public virtual List<int> GetActivePortNumbersPci()
        {
            SortedDictionary<int, PdeDevPort>.ValueCollection.Enumerator enumPort = Device.Ports.GetEnumerator();
            List<int> pNumList = new List<int>();

            while (enumPort.MoveNext())
            {
                if (enumPort.Current.Hidden == false)
                {
                    pNumList.Add(enumPort.Current.Number);
                }
            }

            return pNumList;
        }

        /// <summary>
        /// Get the active port names.  Typically used in objects descending from
        /// base PdeDevice, where UnusedPorts and ActuvePorts have been initialized.
        /// </summary>
        /// <returns>List of active port names.</returns>
        public virtual List<string> GetActivePortNamesPci()
        {
            SortedDictionary<int, PdeDevPort>.ValueCollection.Enumerator enumPort = Device.Ports.GetEnumerator();
            List<string> pNameList = new List<string>();

            while (enumPort.MoveNext())
            {
                pNameList.Add(enumPort.Current.Name);
            }

            return pNameList;
        }

        public virtual void InvalidateDevice()
        {
        }

        public virtual bool ValidateDevice()
        {
            return true;
        }

        protected bool RaiseInvalidDeviceException(string msg)
        {
            bool handled = false;
            if (DeviceInvalidated != null)
            {
                // With several subscribers, only the last handler's result is returned; with none
                // attached the result is false.
                handled = DeviceInvalidated(msg);
            }

            return handled;
        }

        protected PdeDeviceProxy RevalidateProxy(PdeDeviceKey deviceKey)
        {
            PdeDeviceProxy proxy = null;

            if (ValidateProxy != null)
            {
                // The handler must return a PdeRemDevice or null; any other proxy type throws
                // InvalidCastException.
                proxy = (PdeRemDevice)ValidateProxy(deviceKey);
            }

            return proxy;
        }

        /// <summary>
        /// We override these two virtual base class functions to return Device object description.
        /// This is because, in the GUI tree view, the device proxy objects are what we display
        /// at the top, but the Device object actually contains all of the addressing information.
        /// 
        /// That said, we need the GUI to believe we've just asked for the object description for
        /// this object (it doesn't know or care that a proxy is really this object at this instance)
        /// </summary>
        /// <returns>
        /// Object description from proxy device object.  Used by GUI, for example to 
        /// determine the object icon.
        /// </returns>
        public override string GetObjectDescCoverDepth()
        {
            return device.GetObjectDescCoverFlat();
        }

        /// <summary>
        /// We override these two virtual base class functions to return Device object description.
        /// This is because, in the GUI tree view, the device proxy objects are what we display
        /// at the top, but the Device object actually contains all of the addressing information.
        /// 
        /// That said, we need the GUI to believe we've just asked for the object description for
        /// this object (it doesn't know or care that a proxy is really this object at this instance)
        /// </summary>
        /// <returns>
        /// Object description from proxy device object.  Used by GUI, for example to 
        /// determine the object icon.
        /// </returns>
        public override string GetObjectDescCoverFlat()
        {
            return device.GetObjectDescCoverFlat();
        }

        #region IPCIDevice	Members

        public virtual uint FetchRID(uint portDevHandle, bool bRead)
        {
            return 0;
        }

        #endregion

        #endregion
        #region Misc

        public virtual byte[] GetEepromImage(ref uint shmStart, ref uint shmByteCntOut)
        {
            // Stays null when the device lacks variable EEPROM addressing, and the ref arguments
            // are then left unchanged.
            byte[] eepromImage = null;

            if (Device.EepromHasVariableAddressing)
            {

                uint csrByteCnt = 0;
                uint eepromAddr = 0;
                uint shmByteCnt = 0;

                //
                // Remove any registers that were only present in the CSR space
                //
                SyncEepromRegisterList();
                // Order matters: prune, move the header entry to the front, assign addresses, then
                // build the image from the counts and end address just computed.
                OrderEepromRegisterList(false);

                //
                // This will setup the addresses for the EEPROM/CSRs
                //
                SyncCsrAddrToEepromAddrMap(ref csrByteCnt, ref eepromAddr, ref shmByteCnt);
                //
                // Build the EEPROM image
                //
                eepromImage = BuildEepromImage(csrByteCnt, shmByteCnt, eepromAddr);

                //
                // Based on what we have calculated work out the offsets
                //
                if (shmByteCnt != 0)
                {
                    shmStart = (uint)Device.EepromHeader.Length;
                    // A 4-byte header with 12 CSR bytes gives 4 + 12 + 4 = 20.
                    shmStart = shmStart + csrByteCnt + (uint)Device.EepromHeader.Length;
                }
                else
                {
                    // With no shared memory, the start points at the end of the image.
                    shmStart = (uint)eepromImage.Length;
                }

                shmByteCntOut = shmByteCnt;
            }
            return eepromImage;
        }

        public virtual void CheckNTStatus()
        {
        }

        public virtual uint GetExtendedCapabilityOffset(uint baseOffset, uint capabilityId)
        {
            return 0;
        }

        #endregion // Misc
    }
    #endregion
}
