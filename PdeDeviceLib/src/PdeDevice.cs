/*
 * Holds one device's register layout: a fixed-size register array indexed by each register's
 * Index, ports keyed by port number, register groups filed per port, and dictionaries that turn
 * memory-mapped offsets or EEPROM addresses into indices of that array. A device is built in
 * steps: the constructor sizes the array, then AddRegister, AddDevPort, AddRegisterGroup and
 * AddAddressMap fill it in, and BuildEepromAddrToIndexMap then links EEPROM addresses to
 * registers. Once deviceStructureFrozen is set, those builders throw. The copy constructors
 * rebuild every register, group and port through the same Add methods and freeze the result at the
 * end. Lookups such as GetRegister, GetPmRegister and GetShadowRegister read a map to get an
 * index, then read the register from the array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;    // for TextWriter...

using PdeUtilities;

namespace PdeDeviceLib
{
    /// <summary>
    /// A device with its registers, ports, register groups and address maps. Its structure can be
    /// changed only until it is frozen.
    /// </summary>
    [Serializable]
    public class PdeDevice : PdeDevObject
    {
        /// <summary>
        /// Only stored and copied in this class. It is exposed through PerformShadow, and copy
        /// constructors take it from the source device.
        /// </summary>
        bool performShadow = false;

        // list of p.m.registers and shadow registers...
        List<PdeDevRegister> pmRegisterList;
        /// <summary>
        /// Power-management registers and shadow registers are kept in these two lists, in the
        /// order they were added, and not in registerAbsoluteOffsetIndexMap.
        /// BuildEepromAddrToIndexMap relies on that insertion order when it gives them EEPROM
        /// addresses.
        /// </summary>
        List<PdeDevRegister> shadowRegisterList;
        /// <summary>
        /// Flat list of every register group, whatever its port. GetObjectDescCoverFlat counts its
        /// entries.
        /// </summary>
        ArrayList devRegisterGroupList;
        /// <summary>
        /// Register groups filed by the port number passed to AddRegisterGroup. One port can hold
        /// several groups.
        /// </summary>
        Dictionary<int, ArrayList> devRegisterGroupMap;
        /// <summary>
        /// Sorted by port number, so enumerating Ports, GetRegisterAtPort and Dump all visit ports
        /// in ascending number order.
        /// </summary>
        SortedDictionary<int, PdeDevPort> devPortMap;
        /// <summary>
        /// Absolute memory-mapped address to register index, for ordinary registers only;
        /// AddRegister leaves PM and shadow registers out of it.
        /// </summary>
        Dictionary<uint, uint> registerAbsoluteOffsetIndexMap;
        /// <summary>
        /// EEPROM address to register index for PM registers. Only BuildEepromAddrToIndexMap fills
        /// it; the copy constructors copy it from the source device.
        /// </summary>
        Dictionary<uint, uint> pmRegisterEepromAddressToIndexMap;
        /// <summary>
        /// EEPROM address to register index for shadow registers. BuildEepromAddrToIndexMap fills
        /// it, starting after the last address already mapped.
        /// </summary>
        Dictionary<uint, uint> shadowRegisterEepromAddressToIndexMap;

        /// <summary>
        /// Creates an empty, unfrozen device with room for numReg registers. Every register later
        /// added must have an Index below numReg.
        /// </summary>
        public PdeDevice(String Name, String Function, String Rev, int Identifier, uint numReg)
            : base(Name, Identifier)
        {
            this.deviceRev = Rev;
            this.function = Function;
            this.numRegisters = numReg;
            // Slots start as null. AddRegister fills them and refuses to overwrite a slot that is
            // already filled.
            this.devRegisterList = new PdeDevRegister[numRegisters];
            this.pmRegisterList = new List<PdeDevRegister>();
            this.shadowRegisterList = new List<PdeDevRegister>();
            this.devRegisterGroupList = new ArrayList();
            this.devRegisterGroupMap = new Dictionary<int, ArrayList>();
            this.devPortMap = new SortedDictionary<int, PdeDevPort>();
            this.registerAbsoluteOffsetIndexMap = new Dictionary<uint, uint>();
            this.pmRegisterEepromAddressToIndexMap = new Dictionary<uint, uint>();
            this.shadowRegisterEepromAddressToIndexMap = new Dictionary<uint, uint>();
            this.eepromHasVariableAddressing = false;
            // sharedMemoryBase starts at uint.MaxValue until the SharedMemoryBase setter changes
            // it.
            this.sharedMemoryBase = uint.MaxValue;
            this.csrAddrToEepromAddrMap = null;

            // The device must stay unfrozen here, because AddRegister, AddDevPort and the other
            // builders throw on a frozen device.
            this.deviceStructureFrozen = false;
            this.DeviceObjectType = PdeDevObjectType.Device;
            // A null key makes the Key getter build the key from Name, Revision and Function on
            // first use.
            this.key = null;
            this.performShadow = false;
        }

        /// <summary>
        /// Deep copy that is always frozen. Registers, groups, ports, the EEPROM register list and
        /// the header bytes are new objects; the address mapper is shared with the source.
        /// </summary>
        public PdeDevice(PdeDevice dev)
            : base(dev)     // base copy the basic properties
        {
            // ObjId is reset to -1 so the DeviceId setter accepts one new ID for the copy.
            this.ObjId = -1;
            this.deviceRev = dev.Revision;
            this.function = dev.Function;
            this.numRegisters = dev.NumRegisters;

            this.devRegisterList = new PdeDevRegister[numRegisters];
            this.pmRegisterList = new List<PdeDevRegister>();
            this.shadowRegisterList = new List<PdeDevRegister>();
            this.registerAbsoluteOffsetIndexMap = new Dictionary<uint, uint>();
            // AddRegister does not fill the PM and shadow EEPROM maps, so they are copied from the
            // source rather than rebuilt.
            this.pmRegisterEepromAddressToIndexMap = new Dictionary<uint, uint>(dev.pmRegisterEepromAddressToIndexMap);
            this.shadowRegisterEepromAddressToIndexMap = new Dictionary<uint, uint>(dev.shadowRegisterEepromAddressToIndexMap);

            // Passes each copied register through AddRegister, which refills the array, the PM and
            // shadow lists, and the absolute-offset map. Walking the array in index order rebuilds
            // the PM and shadow lists in index order too.
            for (int i = 0; i < numRegisters; i++)
            {
                this.AddRegister(new PdeDevRegister(dev.devRegisterList[i]));
            }

            this.devRegisterGroupList = new ArrayList();
            this.devRegisterGroupMap = new Dictionary<int, ArrayList>();

            // Make new register groups and attach to the right registers in the new register array...
            foreach (KeyValuePair<int, ArrayList> p in dev.devRegisterGroupMap)
            {
                foreach (Object o in p.Value)
                {
                    PdeDevRegisterGroup rg = (PdeDevRegisterGroup)o;
                    // Each group is copied with this device as its owner and filed under the same
                    // port key as in the source, so it refers to the copied registers rather than
                    // the originals.
                    this.AddRegisterGroup(new PdeDevRegisterGroup(rg, this), p.Key);
                }
            }

            this.devPortMap = new SortedDictionary<int, PdeDevPort>();

            // Make new set of ports for new device...
            foreach (KeyValuePair<int, PdeDevPort> p in dev.devPortMap)
            {
                // AddDevPort files each port under its own Number and sets DMAPort again if the
                // port's name contains "DMA".
                this.AddDevPort(new PdeDevPort(p.Value, this));
            }

            // AddrressMap is immutable, so, we can copy it across without fear...
            this.devAddressMap = dev.AddressMap;
            // The EEPROM address map is copied entry by entry into a new dictionary, so later
            // changes to one device's map do not reach the other.
            this.eepromAddressToIndexMap = new Dictionary<uint, uint>();
            // eeprom address to index map is immutable as well...
            foreach (KeyValuePair<uint, uint> p in dev.eepromAddressToIndexMap)
            {
                this.eepromAddressToIndexMap[p.Key] = p.Value;
            }

            // When the source list is null, this field keeps its initializer's empty list, so the
            // copy never holds null here.
            if (dev.EeppromPdeDevRegisterList != null)
            {
                this.eeppromPdeDevRegisterList = new List<PdeDevRegister>();

                foreach (PdeDevRegister d in dev.EeppromPdeDevRegisterList)
                {
                    this.eeppromPdeDevRegisterList.Add(new PdeDevRegister(d));
                }        
            }

            if (dev.EepromHeader != null)
            {
                // The header is copied into a new byte array of the same length, so the two
                // devices never share header bytes.
                this.eepromHeader = new byte[dev.EepromHeader.Length];

                for (int i = 0; i < eepromHeader.Length; i++)
                    this.eepromHeader[i] = dev.EepromHeader[i];
            }

            this.deviceDbFile = dev.DdbFile;
            this.CrcRegister = new PdeDevRegister(dev.CrcRegister);
            this.eepromHasVariableAddressing = dev.eepromHasVariableAddressing;
            this.sharedMemoryBase = dev.sharedMemoryBase;
            // The CSR-to-EEPROM pair list is not carried over; the copy starts with null.
            this.csrAddrToEepromAddrMap = null;

            // The freeze comes after every Add call above, because those calls would throw on a
            // frozen device.
            this.deviceStructureFrozen = true;
            this.DeviceObjectType = PdeDevObjectType.Device;
            // The key is a new PdeDeviceKey built from the source's Key. Reading that property may
            // first make the source parse its own hex fields.
            this.key = new PdeDeviceKey(dev.Key);
            this.performShadow = dev.PerformShadow;
            this.ntLinkPort = dev.NTLinkPort;
            this.ntVirtualPort = dev.NTVirtualPort;
        }

        /// <summary>
        ///  Makes a new PdeDevice object same as dev and freeze it depending on 'freeze' argument.
        /// </summary>
        /// <param name="dev"></param>
        public PdeDevice(PdeDevice dev, bool freeze)
            : base((PdeDevObject)dev)     // base copy the basic properties
        {
            // Does the same steps as the one-argument copy constructor. Only the final frozen flag
            // differs.
            this.ObjId = -1;
            this.deviceRev = dev.Revision;
            this.function = dev.Function;
            this.numRegisters = dev.NumRegisters;

            this.devRegisterList = new PdeDevRegister[numRegisters];
            this.pmRegisterList = new List<PdeDevRegister>();
            this.shadowRegisterList = new List<PdeDevRegister>();
            this.registerAbsoluteOffsetIndexMap = new Dictionary<uint, uint>();
            this.pmRegisterEepromAddressToIndexMap = new Dictionary<uint, uint>(dev.pmRegisterEepromAddressToIndexMap);
            this.shadowRegisterEepromAddressToIndexMap = new Dictionary<uint, uint>(dev.shadowRegisterEepromAddressToIndexMap);

            for (int i = 0; i < numRegisters; i++)
            {
                this.AddRegister(new PdeDevRegister(dev.devRegisterList[i]));
            }

            this.devRegisterGroupList = new ArrayList();
            this.devRegisterGroupMap = new Dictionary<int, ArrayList>();

            // Make new register groups and attach to the right registers in the new register array...
            foreach (KeyValuePair<int, ArrayList> p in dev.devRegisterGroupMap)
            {
                foreach (Object o in p.Value)
                {
                    PdeDevRegisterGroup rg = (PdeDevRegisterGroup)o;
                    this.AddRegisterGroup(new PdeDevRegisterGroup(rg, this), p.Key);
                }
            }

            this.devPortMap = new SortedDictionary<int, PdeDevPort>();

            // Make new set of ports for new device...
            foreach (KeyValuePair<int, PdeDevPort> p in dev.devPortMap)
            {
                this.AddDevPort(new PdeDevPort(p.Value, this));
            }

            // AddrressMap is immutable, so, we can copy it across without fear...
            this.devAddressMap = dev.AddressMap;
            this.eepromAddressToIndexMap = new Dictionary<uint, uint>();
            // eeprom address to index map is immutable as well...
            foreach (KeyValuePair<uint, uint> p in dev.eepromAddressToIndexMap)
            {
                this.eepromAddressToIndexMap[p.Key] = p.Value;
            }

            if (dev.EeppromPdeDevRegisterList != null)
            {
                this.eeppromPdeDevRegisterList = new List<PdeDevRegister>();

                foreach (PdeDevRegister d in dev.EeppromPdeDevRegisterList)
                {
                    this.eeppromPdeDevRegisterList.Add(new PdeDevRegister(d));
                }
            }

            if (dev.EepromHeader != null)
            {
                this.eepromHeader = new byte[dev.EepromHeader.Length];

                for (int i = 0; i < eepromHeader.Length; i++)
                    this.eepromHeader[i] = dev.EepromHeader[i];
            }

            this.deviceDbFile = dev.DdbFile;
            this.CrcRegister = new PdeDevRegister(dev.CrcRegister);
            this.eepromHasVariableAddressing = dev.eepromHasVariableAddressing;
            this.sharedMemoryBase = dev.sharedMemoryBase;
            this.csrAddrToEepromAddrMap = null;

            // With freeze false the copy stays open to AddRegister, AddDevPort and the other
            // builders.
            this.deviceStructureFrozen = freeze;
            this.DeviceObjectType = PdeDevObjectType.Device;
            this.key = new PdeDeviceKey(dev.Key);
            this.performShadow = dev.PerformShadow;
            this.ntLinkPort = dev.NTLinkPort;
            this.ntVirtualPort = dev.NTVirtualPort;
        }

        // ***********************************************************
        //                          SHORTCUTS 
        // ***********************************************************
        public bool PerformShadow
        {
            get { return this.performShadow;  }
            set { this.performShadow = value; }
        }

        public SortedDictionary<int, PdeDevPort> DevPortMap
        {
            // Returns the live dictionary, not a copy, so callers can change the ports without the
            // frozen check.
            get { return this.devPortMap; }
        }

        public SortedDictionary<int, PdeDevPort>.ValueCollection Ports
        {
            // A live view over the port map's values, in ascending port number.
            get { return this.devPortMap.Values; }
        }

        PdeDevPort dmaPort;
        public PdeDevPort DMAPort
        {
            get { return this.dmaPort;     }
            // Setting this, even to null, marks the device as a DMA device. Nothing here clears
            // the flag again.
            set { this.isDmaDevice = true; this.dmaPort = value;  }
        }

        bool isDmaDevice = false;
        public bool IsDmaDevice
        {
            // Becomes true only through the DMAPort setter. AddDevPort calls that setter for any
            // port whose name contains "DMA".
            get { return this.isDmaDevice;  }
        }

        public override String GetObjectDescCoverDepth()
        {
            // The depth description is the same as the flat one.
            return GetObjectDescCoverFlat();
        }

        Dictionary<uint, uint> eepromAddressToIndexMap;
        //////////////////// Started: For backwards compatibility with Legacy indexing...
        public Dictionary<uint, uint> EepromAddressToIndexMap
        {
            get
            {
                // The map can be read only while the device is unfrozen; a frozen device throws
                // here. GetRegisterAtEepromAddress still reads the map on a frozen device.
                if (this.deviceStructureFrozen == true)
                    throw new PdeFrozenDeviceAccessException("Can't change EEPROM-Address-To-Index Map.");

                return this.eepromAddressToIndexMap;
            }
        }

        uint sharedMemoryBase;
        public uint SharedMemoryBase
        {
            get
            {
                return this.sharedMemoryBase;
            }
            set
            {
                // Once frozen, the base address can no longer be changed.
                if (this.deviceStructureFrozen == true)
                    throw new PdeFrozenDeviceAccessException("Can't change SharedMemoryBase.");

                this.sharedMemoryBase = value;
            }
        }

        bool eepromHasVariableAddressing;
        public virtual bool EepromHasVariableAddressing
        {
            get
            {
                return this.eepromHasVariableAddressing;
            }
            set
            {
                // This flag is guarded by the frozen state in the same way.
                if (this.deviceStructureFrozen == true)
                    throw new PdeFrozenDeviceAccessException("Can't change Varible Address flag.");

                this.eepromHasVariableAddressing = value;
            }
        }

        /// <summary>
        /// Not guarded by the frozen state. Both copy constructors reset it to null.
        /// </summary>
        protected List<PdeCsrEepromAddrPair> csrAddrToEepromAddrMap;
        public List<PdeCsrEepromAddrPair> CsrAddrToEepromAddrMap
        {
            get
            {
                return this.csrAddrToEepromAddrMap;
            }
            set
            {
                this.csrAddrToEepromAddrMap = value;
            }
        }
        //////////////////// Finished: For backwards compatibility with Legacy indexing...

        PdeDevRegister[] devRegisterList;
        public PdeDevRegister[] DevRegisterList
        {
            get
            {
                // Returns the live array. Writing to its slots skips AddRegister's duplicate check
                // and its index maps.
                return this.devRegisterList;
            }
        }

        /// <summary>
        /// NTVirtualPort is the port number at and above which GetRegister keeps offsets absolute
        /// on devices outside the Draco2 family.
        /// </summary>
        protected uint ntLinkPort;
        public uint NTLinkPort
        {
            get { return this.ntLinkPort; }
            set { this.ntLinkPort = value; }
        }

        protected uint ntVirtualPort;
        public uint NTVirtualPort
        {
            get { return this.ntVirtualPort; }
            set { this.ntVirtualPort = value; }
        }


        /// <summary>
        /// Set by AddAddressMap. BuildEepromAddrToIndexMap uses it to turn EEPROM addresses into
        /// CSR addresses and to find the PM and shadow base addresses and the checksum address.
        /// </summary>
        PdeDevAddressMapper devAddressMap;
        public PdeDevAddressMapper AddressMap
        {
            get
            {
                return this.devAddressMap;
            }
        }

        string deviceDbFile;
        public string DdbFile
        {
            get
            {
                return this.deviceDbFile;
            }
            set
            {
                this.deviceDbFile = value;
            }
        }

        public int DeviceId
        {
            get
            {
                return this.Id;
            }
            set
            {
                // The ID can be set only once: while ObjId is -1. A second assignment throws. The
                // copy constructors reset ObjId to -1, so a copy can take a new ID.
                if (this.ObjId == -1)
                {
                    this.ObjId = value;
                }
                else
                {
                    throw new Exception(String.Format("Error: Trying to change a valid Device ID for {0}, {1}", this.ObjName, this.Name));
                }
            }
        }

        PdeDevRegister crcRegister;
        public PdeDevRegister CrcRegister
        {
            get
            {
                return this.crcRegister;
            }
            set
            {
                // Not guarded by the frozen state. The copy constructors give each copy its own
                // register built from the source's.
                this.crcRegister = value;
            }
        }

        bool deviceStructureFrozen;
        public bool DeviceFrozen
        {
            get
            {
                return this.deviceStructureFrozen;
            }
            set
            {
                // After freezing, the setter always throws, even when the value is true again, so
                // a frozen device cannot be unfrozen through this property.
                if (this.deviceStructureFrozen == true)
                    throw new PdeFrozenDeviceAccessException("Can't change Frozen flag.");

                this.deviceStructureFrozen = value;
            }
        }

        uint numRegisters;
        public uint NumRegisters
        {
            get
            {
                return this.numRegisters;
            }
            set
            {
                // Changes only the count. The register array keeps its old size;
                // ResizeRegisterList reallocates both together.
                this.numRegisters = value;
            }
        }

        /// <summary>
        /// Starts as an empty list, so a new device reads an empty list here rather than null.
        /// </summary>
        List<PdeDevRegister> eeppromPdeDevRegisterList = new List<PdeDevRegister>(0);
        public List<PdeDevRegister> EeppromPdeDevRegisterList
        {
            get
            {
                return this.eeppromPdeDevRegisterList;
            }
            set
            {
                this.eeppromPdeDevRegisterList = value;
            }
        }

        byte[] eepromHeader;
        public byte[] EepromHeader
        {
            get
            {
                return this.eepromHeader;
            }
            set
            {
                this.eepromHeader = value;
            }
        }

        string deviceRev;
        public string Revision
        {
            get
            {
                return this.deviceRev;
            }
        }

        string function;
        public string Function
        {
            get
            {
                return this.function;
            }
        }

        PdeDeviceKey key = null;

        public PdeDeviceKey Key
        {
            get
            {
                // Built once, then cached. Name, Revision and Function are each parsed as hex; for
                // example Name "1A" becomes 26. A string that is not valid hex makes int.Parse
                // throw a FormatException.
                if (key == null)
                {
                    int devId = int.Parse(this.Name, System.Globalization.NumberStyles.HexNumber);
                    int devRev = int.Parse(this.deviceRev, System.Globalization.NumberStyles.HexNumber);
                    int devFun = int.Parse(this.function, System.Globalization.NumberStyles.HexNumber);
                    key = new PdeDeviceKey(devId, devFun, devRev);
                }

                return this.key;
            }
            set
            {
                // Replaces the cached key. Setting null makes the next read parse the strings
                // again.
                this.key = value;
            }
        }

        public String FullName
        {
            // Plain concatenation with no separator: Name "ABCD" and Revision "B0" give "ABCDB0".
            get { return this.Name + this.Revision; }
        }

        // Sometimes it is useful just to set all the register values at once, order does matter...
        public void SetRegisterListValues(uint[] values)
        {
            // values[i] goes to the register at index i, so the array must be exactly as long as
            // the register array. Every slot must also hold a register, because a null slot fails
            // at SetValue.
            if (this.devRegisterList.Length != values.Length)
            {
                throw new Exception("Mismatch in sizes");
            }

            for (int i = 0; i < values.Length; i++)
                this.devRegisterList[i].SetValue(values[i]);

            return;
        }

        // shallow clone, the copy is not frozen.
        public override Object Clone()
        {
            // MemberwiseClone copies only references, so the clone shares the register array,
            // lists and maps with this device; adding to the unfrozen clone also changes this one.
            // The clone is unfrozen even when this device is frozen.
            PdeDevice dev = (PdeDevice)this.MemberwiseClone();
            dev.deviceStructureFrozen = false;
            return dev;
        }

        public override String GetObjectDescCoverFlat()
        {
            String s = base.GetObjectDescCoverFlat();

            // Adds revision, register count, port count and register-group count to the base
            // description. The group count comes from the flat list.
            s += String.Format("\tRevision\t:{0}\n\tNumbRegisters\t:{1}\n\tNumPorts\t:{2}\n\tNumRegGroups\t:{3}|",
                this.deviceRev,
                this.numRegisters,
                this.devPortMap.Count,
                this.devRegisterGroupList.Count);

            return s;
        }

        public void AddAddressMap(PdeDevAddressMapper AddrMap)
        {
            // The address map can be set or replaced only while the device is unfrozen.
            if (this.deviceStructureFrozen == true)
            {
                throw new PdeFrozenDeviceAccessException("Can't change Address Map.");
            }

            this.devAddressMap = AddrMap;
        }

        public void ResizeRegisterList(int numReg)
        {
            if (this.deviceStructureFrozen == true)
                throw new PdeFrozenDeviceAccessException("Can't Re-size register list.");

            // Drops every register and empties the register index maps. Ports, register groups and
            // the EEPROM address map are kept as they were.
            this.numRegisters = (uint)numReg;
            this.devRegisterList = new PdeDevRegister[numRegisters];
            this.pmRegisterList = new List<PdeDevRegister>();
            this.shadowRegisterList = new List<PdeDevRegister>();
            this.registerAbsoluteOffsetIndexMap = new Dictionary<uint, uint>();
            this.pmRegisterEepromAddressToIndexMap = new Dictionary<uint, uint>();
            this.shadowRegisterEepromAddressToIndexMap = new Dictionary<uint, uint>();
        }

        public void BuildEepromAddrToIndexMap()
        {
            // Rebuilds the EEPROM-address-to-index map in three passes: ordinary registers from
            // address 0, then PM registers, then shadow registers after the last address mapped.
            // Each register found is also given its EepromAddress.
            if (this.deviceStructureFrozen == true)
                throw new PdeFrozenDeviceAccessException("Can't build EEPROM-To-Index Map.");

            // Every entry in the EEPROM map is rebuilt, but the PM and shadow maps only get
            // entries added or overwritten.
            this.eepromAddressToIndexMap = new Dictionary<uint, uint>();

            PdeDevRegister devReg = null;
            // The first pass covers addresses below the PM base. When there is no PM area (PM base
            // of -1), it covers addresses below the shadow base instead. For example, a PM base of
            // 0x40 gives addresses 0 to 0x3F.
            int numReg = this.AddressMap.EepromPmRegBaseAddr == -1 ? this.AddressMap.EepromShadowRegBaseAddr : this.AddressMap.EepromPmRegBaseAddr;

            for (int i = 0; i < numReg; i++)
            {
                // Device IDs below 0x8600 find registers by exact absolute offset through
                // GetRegister_Legacy. Higher IDs go through GetRegister, which first folds
                // per-port offsets.
                if (this.DeviceId < 0x8600)
                    devReg = this.GetRegister_Legacy((uint)AddressMap.GetCsrAddress(i));
                else
                    devReg = this.GetRegister((uint)AddressMap.GetCsrAddress(i));

                // An EEPROM address with no matching register is still entered, mapped to
                // uint.MaxValue. Every address in the range therefore has an entry, which the
                // shadow pass relies on when it counts entries.
                if (devReg == null)
                {
                    this.eepromAddressToIndexMap[(uint)i] = uint.MaxValue;
                    continue;
                }

                this.eepromAddressToIndexMap[(uint)i] = (uint)devReg.Index;
                devReg.EepromAddress = (uint)i;
            }

            // PM registers are not in the absolute-offset map, so the first pass cannot find them.
            // Here they are paired in list order with the EEPROM addresses from the PM base up to,
            // but not including, the checksum address.
            if (this.AddressMap.EepromPmRegBaseAddr != -1)
            {
                IEnumerator<PdeDevRegister> enumerator = this.pmRegisterList.GetEnumerator();
                bool gotOne = enumerator.MoveNext();

                // Each EEPROM address in the PM range needs a PM register whose absolute address
                // equals that EEPROM address's CSR address. If the list runs out or an address
                // differs, the build throws. PM registers left after the checksum address are not
                // visited.
                for (int i = this.AddressMap.EepromPmRegBaseAddr; i < this.AddressMap.CheckSumAddress; i++)
                {
                    if (gotOne == false)
                        throw new PdeIllegalDeviceStructureException("pm register doesn't exsist to map into eeprom map.");

                    uint addr = (uint)AddressMap.GetCsrAddress(i);
                    devReg = enumerator.Current;

                    if (devReg.AbsoluteAddress != addr)
                        throw new PdeIllegalDeviceStructureException("pm register doesn't match eeprom map.");

                    this.eepromAddressToIndexMap[(uint)i] = (uint)devReg.Index;
                    devReg.EepromAddress = (uint)i;
                    gotOne = enumerator.MoveNext();
                    // The PM map gets the same address-to-index entry as the main map, which lets
                    // GetPmRegister find the register by EEPROM address.
                    this.pmRegisterEepromAddressToIndexMap[(uint)i] = devReg.Index;
                }
            }

            if (this.shadowRegisterList.Count != 0)
            {
                // The entry count gives the next free address only because the earlier passes
                // filled a contiguous range from 0. For example, with PM base 0x40 and checksum
                // address 0x48, the map holds 0x48 entries, so the first shadow register gets
                // 0x48, the next 0x49, and so on.
                uint max = (uint) this.eepromAddressToIndexMap.Count;  // NOTE: Shadow registers follow the last mapped address

                foreach (PdeDevRegister r in this.shadowRegisterList)
                {
                    r.EepromAddress = max++;
                    this.eepromAddressToIndexMap[r.EepromAddress] = r.Index;
                    this.shadowRegisterEepromAddressToIndexMap[r.EepromAddress] = r.Index;
                }
            }
        }

        // **************************************************************
        //                          GETTERS/SETTERS
        // **************************************************************
        public void AddRegister(PdeDevRegister DevRegister)
        {
            // Unlike the other builders, a frozen device throws a plain Exception here. Index must
            // lie within the array, or the array access throws.
            if (this.deviceStructureFrozen == true)
                throw new Exception("Device Structure is frozen, can't add new Register.");

            // Two registers with the same Index are refused, so a register placed in a slot is
            // never silently replaced.
            if (this.devRegisterList[DevRegister.Index] != null)  // do not allow overwrites!
            {
                // it is a bug if device list are being erased through overwrite
                String str = String.Format("Adding to register to index that already exists, Index: {0}", DevRegister.Index);
                throw new Exception(str);
            }

            this.devRegisterList[DevRegister.Index] = DevRegister;

            // A register flagged as PM goes only to the PM list, even if it is also flagged as
            // shadow. Neither kind enters the absolute-offset map, so GetRegister and
            // GetRegister_Legacy never return them; they are reached through their EEPROM address
            // maps.
            if (DevRegister.PowerManagementRegister == true)                // NOTE: Special handling of power management regs and shadow regs for legacy backword compat.
            {
                pmRegisterList.Add(DevRegister);
                return;
            }
            else if (DevRegister.ShadowRegister == true)
            {
                shadowRegisterList.Add(DevRegister);
                return;
            }
            // A later register with the same absolute address replaces the earlier one in this
            // map, while both stay in the array.
            this.registerAbsoluteOffsetIndexMap[DevRegister.AbsoluteAddress] = DevRegister.Index;
        }

        private void AddRegisterGroup(PdeDevRegisterGroup DevRegGroup)
        {
            // Adds to the flat list only. It is reached through the public overload, so the
            // per-port map and the flat list stay in step.
            if (this.deviceStructureFrozen == true)
                throw new PdeFrozenDeviceAccessException("Can't add new Register Group.");

            this.devRegisterGroupList.Add(DevRegGroup);
        }

        // To create the mapping table during the XML file parsing/device object building...
        public void AddRegisterGroup(PdeDevRegisterGroup DevRegGroup, int Port)
        {
            if (this.deviceStructureFrozen == true)
                throw new PdeFrozenDeviceAccessException("Can't add new Register Group.");

            ArrayList rGroups = null;

            // The first group for a port creates that port's list. Later groups are appended in
            // call order, and the same group may be added twice.
            if (this.devRegisterGroupMap.ContainsKey(Port))
            {
                rGroups = this.devRegisterGroupMap[Port];
            }
            else
            {
                rGroups = new ArrayList();
                this.devRegisterGroupMap[Port] = rGroups;
            }

            rGroups.Add(DevRegGroup);
            // Each group goes into the per-port map and the flat list, so the two always hold the
            // same groups.
            this.AddRegisterGroup(DevRegGroup); // Also add to the device Register Group list...
        }

        public void AddDevPort(PdeDevPort DevPort)
        {
            if (this.deviceStructureFrozen == true)
                throw new PdeFrozenDeviceAccessException("Can't add new Ports.");

            // The name check is case-sensitive: a port named "DMA" marks the device as a DMA
            // device, but "dma" does not.
            if (DevPort.Name.Contains("DMA"))
            {
                DMAPort = DevPort;
            }

            // A port with a Number already in the map replaces the earlier one.
            this.devPortMap[DevPort.Number] = DevPort;
        }

        public void AddDevPort(uint portNumber)
        {
            // Builds a default name such as "Port: 5" for port 5.
            String portName = "Port: " + portNumber.ToString();

            AddDevPort(portNumber, portName);
        }

        public void AddDevPort(uint portNumber, String portName)
        {
            // These overloads skip the frozen check and write straight into the port map. Port 0
            // must already exist, or the port 0 lookup below throws KeyNotFoundException.
            PdeDevPort devPort = new PdeDevPort(portName, -1, this);
            devPort.Number = (int)portNumber;

            // We are copying the offsets from port 0 for this port, signal to external XML people to change if these are wrong, highly likely...
            devPort.PortAddressLow = devPortMap[0].PortAddressLow + portNumber * 4096;
            // Each port gets a 4096-byte window. For port 3, the address range is port 0's plus
            // 0x3000, the memory-map base is 0x3000 and the high end is 0x3FFF.
            devPort.PortAddressHigh = devPortMap[0].PortAddressHigh + portNumber * 4096;
            devPort.PortMemMapBase = portNumber * 4096;
            devPort.PortMemMapHigh = ((portNumber + 1) * 4096) - 1;

            this.devPortMap[(int)portNumber] = devPort;
        }

        public PdeDevRegister GetRegisterAtIndex(int RegIndex)
        {
            // An index at or above the array length gives null. The slot itself may also be null
            // when no register was added there.
            if (RegIndex < this.devRegisterList.Length)
                return this.devRegisterList[RegIndex];

            return null;
        }

        public PdeDevRegister GetRegisterAtEepromAddress(uint addr)
        {
            PdeDevRegister reg = null;

            // Returns null for an address with no entry in the EEPROM map.
            if (this.eepromAddressToIndexMap.ContainsKey(addr) == true)
            {
                reg = GetRegisterAtIndex((int)this.eepromAddressToIndexMap[addr]);
            }
   
            return reg;
        }

        uint GetRegisterIndex(PdeDevRegister DevRegister)
        {
            // The dictionary indexer throws KeyNotFoundException when the register's absolute
            // address is not in the map, for example for PM and shadow registers.
            return this.registerAbsoluteOffsetIndexMap[DevRegister.AbsoluteAddress];
        }

        uint GetPmRegisterIndex(PdeDevRegister DevRegister)
        {
            // Looks up the register's current EepromAddress, so it works only after
            // BuildEepromAddrToIndexMap has set it.
            return pmRegisterEepromAddressToIndexMap[DevRegister.EepromAddress];
        }

        public PdeDevRegister GetRegisterAtPort(uint portAddr, uint portNum)
        {
            PdeDevRegister requestedReg = null;

            SortedDictionary<int, PdeDevPort>.ValueCollection portValues = this.devPortMap.Values;
            IEnumerator<PdeDevPort> port = portValues.GetEnumerator();

            bool targetPort = false;
            // Scans the ports in ascending order and stops at the first one whose Number equals
            // portNum. Port.Current is then that port.
            while (targetPort != true && port.MoveNext())
            {
                targetPort = (port.Current.Number == portNum);
            }

            if (targetPort == true)
            {
                // The port-relative address is added to the port's memory-map base. With a base of
                // 0x3000 and portAddr 0x10, the exact-match lookup uses 0x3010, and returns null
                // when no port matches or no register sits at that offset.
                uint memMappedOffset = port.Current.PortMemMapBase + portAddr;
                requestedReg = this.GetRegister_Legacy(memMappedOffset);
            }

            return requestedReg;
        }

        public PdeDevRegister GetRegister_Legacy(uint AbsoluteMemoryMappedOffset)
        {
            uint val = 0;
            PdeDevRegister reg = null;

            // An exact-match lookup on the absolute offset, with no per-port folding. It returns
            // null when nothing is mapped there.
            if (this.registerAbsoluteOffsetIndexMap.ContainsKey(AbsoluteMemoryMappedOffset))
            {
                val = this.registerAbsoluteOffsetIndexMap[AbsoluteMemoryMappedOffset];
                reg = this.devRegisterList[val];
            }

            return reg;
        }

        public PdeDevRegister GetRegister(uint offset)
        {
            uint val = 0;
            PdeDevRegister reg = null;
            uint absoluteAddress = 0;
            // Each port covers PORT_WIDTH bytes of offsets, so dividing gives the port number, and
            // offset % PORT_WIDTH is the position within that port.
            uint portNo = offset/PdeCommons.PORT_WIDTH;

            // In the Draco2 family, ports share one register image and only some ports keep their
            // own. Ports 60 and 61 move to 62 and 63, ports from 62 up keep their number, and the
            // in-port offset is kept in each case. With W = PORT_WIDTH, offset 60*W+0x10 looks up
            // 62*W+0x10.
            if (this.Key.DeviceFamily == PdeDeviceFamily.Draco2DeviceFamily)
            {
                if (portNo >= 60)
                {
                    if (portNo == 60)
                    {
                        portNo = 62;
                    }
                    else if (portNo == 61)
                    {
                        portNo = 63;
                    }
                    absoluteAddress = offset % PdeCommons.PORT_WIDTH;
                    absoluteAddress += (portNo * PdeCommons.PORT_WIDTH);
                }
                else
                {
                    // In the Draco2 family below port 60: function 0 on ports 0 to 32 folds to
                    // port 0's image, so 5*W+0x10 becomes 0x10. Ports 33 to 59, and every port on
                    // any function above 0, fold onto port 33's image, so 40*W+0x10 becomes
                    // 33*W+0x10.
                    if (portNo >= 33 || this.Key.PciFunction >= 1)
                    {
                        if (portNo == 33)
                        {
                            // An offset already in port 33 is used as given, which is the same as
                            // 33*W plus its in-port offset.
                            absoluteAddress = offset;
                        }
                        else
                        {
                            absoluteAddress = offset % PdeCommons.PORT_WIDTH;
                            absoluteAddress += (33 * PdeCommons.PORT_WIDTH);
                        }
                    }
                    else
                    {
                        absoluteAddress = offset % PdeCommons.PORT_WIDTH;
                    }
                }
            }
            else
            {
                // Outside Draco2, offsets in ports at or above NTVirtualPort are looked up as
                // given, and lower ports fold to port 0. With NTVirtualPort 8, 9*W+4 stays as it
                // is, while 2*W+4 becomes 4.
                if ((offset / PdeCommons.PORT_WIDTH) >= this.NTVirtualPort)
                {
                    absoluteAddress = offset;
                }
                else
                {
                    absoluteAddress = (offset % PdeCommons.PORT_WIDTH);
                }
            }

            // The folded address must be in the absolute-offset map, which holds only ordinary
            // registers. Otherwise the result is null.
            if (this.registerAbsoluteOffsetIndexMap.ContainsKey(absoluteAddress))
            {
                val = this.registerAbsoluteOffsetIndexMap[absoluteAddress];
                reg = this.devRegisterList[val];
            }

            return reg;
        }

        public PdeDevRegister GetPmRegister(uint eepromAddress)
        {
            uint val = 0;
            PdeDevRegister reg = null;

            // Filled by BuildEepromAddrToIndexMap or copied from a source device. An unmapped
            // address gives null.
            if (this.pmRegisterEepromAddressToIndexMap.ContainsKey(eepromAddress))
            {
                val = this.pmRegisterEepromAddressToIndexMap[eepromAddress];
                reg = this.devRegisterList[val];
            }

            return reg;
        }

        public PdeDevRegister GetShadowRegister(uint eepromAddress)
        {
            uint val = 0;
            PdeDevRegister reg = null;

            // Shadow registers get addresses after the ordinary and PM ranges, so the addresses
            // given here start at the map size at build time.
            if (this.shadowRegisterEepromAddressToIndexMap.ContainsKey(eepromAddress))
            {
                val = this.shadowRegisterEepromAddressToIndexMap[eepromAddress];
                reg = this.devRegisterList[val];
            }

            return reg;
        }

        public uint GetPortBaseMemMapAddress(int portNum)
        {
            // The dictionary indexer throws KeyNotFoundException for a port number with no entry.
            PdeDevPort port = this.devPortMap[portNum];
            return port.PortMemMapBase;
        }

        // for debug/backdoor
        public void Dump(TextWriter w)
        {
            // Writes a fixed-width text report, 140 characters between '+' borders. It has
            // sections for ports, register groups, registers, registers with their bit fields, and
            // three index maps. Numbers are shown in hex, zero-padded to eight digits.
            int maxWidth = 140;
            String bar = "-";
            String blank = " ";

            String tmp = "";
            String str = "";
            w.WriteLine("+{0}+", bar.PadRight(maxWidth, '-'));
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));

            tmp = String.Format(" Device : {0}{1}", this.Name, this.deviceRev);
            str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
            w.WriteLine(str);

            tmp = String.Format(" Number of Ports : {0}", this.devPortMap.Count);
            str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
            w.WriteLine(str);

            tmp = String.Format(" Number of Registers : {0}", this.numRegisters);
            str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
            w.WriteLine(str);

            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            w.WriteLine("+{0}+", bar.PadRight(maxWidth, '-'));
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            tmp = String.Format("        Ports");
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
            w.WriteLine(str);

            String fmt = " {0}  {1}  {2}  {3}";
            tmp = String.Format(fmt, "Id".PadRight(8, ' '), "Port Range".PadRight(16, ' '), "Mem Map Range".PadRight(16, ' '), "Group Name");
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
            w.WriteLine(str);
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));

            // One row per port in ascending number order, showing Id, address range high:low,
            // memory-map range high:base, and name.
            foreach (PdeDevPort port in this.devPortMap.Values)
            {
                fmt = " {0}  [{1}:{2}]  [{3}:{4}]  {5}";
                tmp = String.Format(fmt,
                    port.Id.ToString("X").PadLeft(8, '0'),
                    port.PortAddressHigh.ToString("X").PadLeft(8, '0'),
                    port.PortAddressLow.ToString("X").PadLeft(8, '0'),
                    port.PortMemMapHigh.ToString("X").PadLeft(8, '0'),
                    port.PortMemMapBase.ToString("X").PadLeft(8, '0'),
                    port.Name);
                str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
                w.WriteLine(str);
            }

            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            w.WriteLine("+{0}+", bar.PadRight(maxWidth, '-'));
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            tmp = String.Format("        Register Groups");
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
            w.WriteLine(str);

            int port_number;
            fmt = " {0}  {1}  {2}  {3}";

            tmp = String.Format(fmt, "Id".PadRight(8, ' '), "Port".PadRight(8, ' '), "Range".PadRight(11, ' '), "Group Name");
		    w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
            w.WriteLine(str);
		    w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));

            port_number = 0;
            // One row per group, showing the port key it was filed under and its high:low address
            // range.
            foreach (KeyValuePair<int, ArrayList> entry in this.devRegisterGroupMap)
            {
                port_number = entry.Key;
                foreach (PdeDevRegisterGroup groups in entry.Value)
                {
                    fmt = " {0}  {1}  [{2}:{3}]  {4}";
                    tmp = String.Format(fmt,
                        groups.Id.ToString("X").PadLeft(8, '0'),
                        port_number.ToString("X").PadLeft(8, '0'),
                        groups.GroupAddressHigh.ToString("X").PadLeft(4, '0'),
                        groups.GroupAddressLow.ToString("X").PadLeft(4, '0'),
                        groups.Name);
                    str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
                    w.WriteLine(str);
                }
                port_number++;
            }

            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            w.WriteLine("+{0}+", bar.PadRight(maxWidth, '-'));
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            tmp = String.Format("        Registers");
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
            w.WriteLine(str);

            int reg_number = 0;
            fmt = " {0}  {1}  {2}  {3}  {4}  {5}  {6} {7}  {8}";
            tmp = String.Format(fmt, "Index".PadRight(8, ' '), "Id".PadRight(8, ' '), "Port".PadRight(8, ' '), "PortAddr".PadRight(8, ' '), "MM Addr".PadRight(8, ' '), "EE Addr".PadRight(8, ' '), "Range".PadRight(8, ' '), "Value".PadRight(8, ' '), "Name".PadRight(8, ' '));
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
		    w.WriteLine(str);
		    w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));

            // One row per array slot, so the row number equals the register index. Empty slots
            // print "null", and PM registers get a leading '*'.
            foreach (PdeDevRegister reg in this.devRegisterList)
            {
                if (reg != null)
                {
                    String isPm = reg.PowerManagementRegister == true ? "*" : " ";
                    uint addr = (uint)reg.GetAddress();
                    // Names longer than 50 characters are cut to their first 50 characters so the
                    // row fits the width.
                    int maxLength = reg.Name.Length > 50 ? (50) : reg.Name.Length;
                    PdeAddressRange range = reg.GetAddressRange();
                    String rangeStr = "[" + range.High.ToString() + ":" + range.Low.ToString() + "]";
                    fmt = "{0}{1}  {2}  {3}  {4}  {5}  {6}  {7}  {8}  {9}";
                    tmp = String.Format(fmt,
                        isPm,
                        reg_number.ToString("X").PadLeft(8, '0'),
                        reg.Id.ToString("X").PadLeft(8, '0'),
                        reg.Port.ToString("X").PadLeft(8, '0'),
                        addr.ToString("X").PadLeft(8, '0'),
                        reg.AbsoluteAddress.ToString("X").PadLeft(8, '0'),
                        reg.EepromAddress.ToString("X").PadLeft(8, '0'),
                        rangeStr.PadRight(8,' '),
                        reg.GetValue().ToString("X").PadLeft(8, '0'),
                        reg.Name.Substring(0, maxLength)
                        );
                }
                else
                {
                    tmp = " " + reg_number.ToString("X").PadLeft(8, '0') + "  null";
                }
			    str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
                w.WriteLine(str);
                reg_number += 1;
            }

		    w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
		    w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
		    w.WriteLine("+{0}+", bar.PadRight(maxWidth, '-'));
            w.WriteLine("+{0}+", bar.PadRight(maxWidth, '-'));
            w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
		    w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
		    tmp = String.Format("        Registers Expanded");
		    w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
		    w.WriteLine(str);

            reg_number = 0;
		    fmt = " {0}  {1}  {2}  {3}  {4}  {5}  {6} {7}  {8}";
		    tmp = String.Format(fmt, "Index".PadRight(8, ' '), "Id".PadRight(8, ' '), "Port".PadRight(8, ' '), "PortAddr".PadRight(8, ' '), "MM Addr".PadRight(8, ' '), "EE Addr".PadRight(8, ' '), "Range".PadRight(8, ' '), "Value".PadRight(8, ' '), "Name".PadRight(8, ' '));
		    w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
            str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
            w.WriteLine(str);
		    w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));

		    // Repeats the register table, printing each register's bit fields below it. Bit-field
		    // rows leave the address columns blank.
		    foreach (PdeDevRegister reg in this.devRegisterList)
		    {
			    if (reg != null)
			    {
				    String isPm = reg.PowerManagementRegister == true ? "*" : " ";
				    uint addr = (uint)reg.GetAddress();
				    int maxLength = reg.Name.Length > 50 ? (50) : reg.Name.Length;
                    PdeAddressRange range = reg.GetAddressRange();
                    String rangeStr = "[" + range.High.ToString() + ":" + range.Low.ToString() + "]";
				    fmt = "{0}{1}  {2}  {3}  {4}  {5}  {6}  {7}  {8}  {9}";
				    tmp = String.Format(fmt,
					    isPm,
					    reg_number.ToString("X").PadLeft(8, '0'),
					    reg.Id.ToString("X").PadLeft(8, '0'),
					    reg.Port.ToString("X").PadLeft(8, '0'),
					    addr.ToString("X").PadLeft(8, '0'),
					    reg.AbsoluteAddress.ToString("X").PadLeft(8, '0'),
					    reg.EepromAddress.ToString("X").PadLeft(8, '0'),
					    rangeStr.PadRight(8, ' '),
					    reg.GetValue().ToString("X").PadLeft(8, '0'),
					    reg.Name.Substring(0, maxLength)
					    );
			    }
			    else
			    {
				    tmp = " " + reg_number.ToString("X").PadLeft(8, '0') + "  null";
			    }
                
			    str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
			    w.WriteLine(str);
			    reg_number += 1;

			    if (reg != null)
			    {
				    foreach (PdeDevBitFeild bit in reg.BitFeildList)
				    {
                        PdeAddressRange range2 = bit.GetAddressRange();
                        String rangeStr2 = "[" + range2.High.ToString() + ":" + range2.Low.ToString() + "]";
					    int maxLength2 = bit.Name.Length > 50 ? (50) : bit.Name.Length;
					    fmt = "{0}{1}  {2}  {3}  {4}  {5}  {6}  {7}  {8}  {9}";
					    tmp = String.Format(fmt, 
                            " ",
						    ">".PadLeft(8, '-'),
						    bit.Id.ToString("X").PadLeft(8, '0'),
						    " ".PadLeft(8, ' '), 
						    " ".PadLeft(8, ' '), 
						    " ".PadLeft(8, ' '), 
						    " ".PadLeft(8, ' '), 
						    rangeStr2.PadRight(8, ' '), 
						    bit.GetValue().ToString("X").PadLeft(8, '0'),
						    bit.Name.Substring(0, maxLength2)
						    );
					    str = String.Format("+{0}+", tmp.PadRight(maxWidth, ' '));
					    w.WriteLine(str);
				    }
			    }
		    }

		     w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
		    w.WriteLine("+{0}+", blank.PadRight(maxWidth, ' '));
		    w.WriteLine("+{0}+", bar.PadRight(maxWidth, '-'));           
            // The shadow register map is not printed. The three maps shown are printed in each
            // dictionary's own enumeration order, not sorted.
            DumpMap(this.registerAbsoluteOffsetIndexMap, "Register M-Map to Index", "Memory Mapped Address", "Register Index", w);
            DumpMap(this.pmRegisterEepromAddressToIndexMap, "Register M-Map to Index (PM Registers)", "Memory Mapped Address", "Register Index", w);
            DumpMap(this.eepromAddressToIndexMap, "Eeprom Address to Index", "Eeprom Address", "Register Index", w);
        }

        private void DumpMap(Dictionary<uint, uint> map, string mapName, string key, string value, TextWriter w)
        {
            // Prints one map as a 64-wide table under its title, with key and value in hex on each
            // row.
            int maxWidth = 64;
            String bar = "-";
            String blank = " ";
            String str = String.Format("+{0}+", bar.PadRight(maxWidth, '-'));
            w.WriteLine(str);
            str = String.Format("+{0}+", mapName.PadRight(maxWidth, ' '));
            w.WriteLine(str);
            str = String.Format("+{0}+", bar.PadRight(maxWidth, '-'));
            w.WriteLine(str);
            str = String.Format("+{0}+", bar.PadRight(maxWidth, '-'));
            w.WriteLine(str);
            str = String.Format("+{0}  |  {1}  |  {2}+", key.PadRight(20, ' '), blank.PadRight(16, ' '), value.PadRight(18, ' '));
            w.WriteLine(str);
            foreach (KeyValuePair<uint, uint> entry in map)
            {
                str = String.Format("+{0}  |  {1}  |  {2}+", entry.Key.ToString("X").PadRight(20, ' '), "  --->  ".PadRight(16, ' '), entry.Value.ToString("X").PadRight(18, ' '));
                w.WriteLine(str);
            }
        } // End of dump
    }; // end of class
} // end of the PdeDeviceLib name-space.
