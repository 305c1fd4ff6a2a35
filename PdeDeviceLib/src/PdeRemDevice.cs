/*
 * Acts as a device proxy that sends register, port, EEPROM, CRC and BAR requests for one switch
 * device to a remote library object, using a device handle. The constructor asks the remote
 * library for port information, which fills portInfoMap. MapPortToDeviceKey then links each port
 * number to the device key whose PCI bus, slot and function match it. Later port-based reads and
 * writes look their handles up in those maps. Most access methods first call ValidateDevice, which
 * can reattach a fresh handle or switch the proxy to OFFLINE, and they reach the remote library
 * only while accessMode is REMOTE. Values read back are stored in register model objects owned by
 * device, and InvalidateDevice spreads through every proxy made by CloneProxy.
 */
using System;
using System.IO;
using System.Collections.Generic;
using TorraZo;
using PdeUtilities;

namespace PdeDeviceLib
{
    public class PdeRemDevice : PdeDeviceProxy
    {
        /// <summary>
        /// Holds each proxy returned by CloneProxy, so that InvalidateDevice can cut the remote
        /// link of all of them together with this one.
        /// </summary>
        protected List<PdeDeviceProxy> CloneList;

        /// <summary>
        /// A null value here is the signal ValidateDevice uses to try to revalidate;
        /// InvalidateDevice sets it to null.
        /// </summary>
        protected TorraZo.PdeRemLib remoteLib;
        /// <summary>
        /// Handle used for device-wide calls; InvalidateDevice sets it to UInt32.MaxValue.
        /// Port-specific calls use the per-port handles stored in portInfoMap instead.
        /// </summary>
        protected UInt32 devHandle;

        /// <summary>
        /// The order matters: remoteLib must be set before BuildPortInfo, which queries it, and
        /// MapPortToDeviceKey reads the portInfoMap that BuildPortInfo fills. userName becomes the
        /// host IP text that appears in the invalid-device message.
        /// </summary>
        public PdeRemDevice(UInt32 handle, PdeDeviceKey key, TorraZo.PdeRemLib rLib)
            : base(key)
        {
            accessMode = PdeDeviceAccessMode.REMOTE;
            remoteLib = rLib;
            userName = rLib.HostIpAddress.ToString();
            devHandle = handle;
            // Passes false, so the remote side is not asked to refresh its port data while the
            // proxy is being built.
            BuildPortInfo(false);
            MapPortToDeviceKey();
            CloneList = new List<PdeDeviceProxy>();
        }

        public override PdeDeviceProxy CloneProxy()
        {
            // The clone gets the same handle, key and library, and its constructor queries port
            // info remotely again. Adding it to CloneList ties its lifetime to this proxy's
            // InvalidateDevice.
            PdeDeviceProxy clone = new PdeRemDevice(devHandle, deviceKey, remoteLib);
            CloneList.Add(clone);
            return clone;
        }

        public TorraZo.PdeRemLib RemoteLib
        {
            get { return remoteLib; }
        }
        public UInt32 RemoteLibDeviceHandle
        {
            get { return devHandle; }
        }
        /// <summary>
        /// Only forwards to the register model on device; neither get nor set touches the remote
        /// library.
        /// </summary>
        public override PdeDevRegister CrcRegister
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
        /// <summary>
        /// Clears the link but leaves accessMode unchanged, so the next ValidateDevice sees
        /// remoteLib as null and tries RevalidateProxy. Each clone runs its own InvalidateDevice,
        /// which also walks that clone's CloneList.
        /// </summary>
        public override void InvalidateDevice()
        {
            remoteLib = null;
            devHandle = UInt32.MaxValue;
            if (CloneList != null)
            {
                foreach (PdeDeviceProxy c in CloneList)
                {
                    c.InvalidateDevice();
                }
            }
        }

        /// <summary>
        /// Returns true at once when a link exists or the proxy is already OFFLINE. Otherwise it
        /// asks RevalidateProxy for a new proxy with the same Key and copies only its library and
        /// handle; the port maps are not rebuilt. If no proxy comes back,
        /// RaiseInvalidDeviceException decides the outcome: true turns this proxy OFFLINE, false
        /// throws DeviceProxyException. Most callers ignore the return value and check accessMode
        /// afterwards.
        /// </summary>
        public override bool ValidateDevice()
        {
            bool bRetVal = false;
            if (remoteLib != null || accessMode == PdeDeviceAccessMode.OFFLINE)
                bRetVal = true;
            else
            {
                // The cast requires RevalidateProxy to return a PdeRemDevice or null; any other
                // proxy type makes the cast throw InvalidCastException.
                PdeRemDevice revRdev = (PdeRemDevice)RevalidateProxy(Key);
                if (revRdev != null)
                {
                    remoteLib = revRdev.RemoteLib;
                    devHandle = revRdev.RemoteLibDeviceHandle;
                    bRetVal = true;
                }
                else
                {
                    // Names the device by device.FullName and the host by userName, which holds
                    // the IP string set in the constructor.
                    string excMsg = String.Format("Device {0} at Address {1} is no longer valid.\nIt has been removed from the system." + Environment.NewLine,  device.FullName, userName);
                    if (RaiseInvalidDeviceException(excMsg))
                    {
                        accessMode = PdeDeviceAccessMode.OFFLINE;
                        bRetVal = true;
                    }
                    else
                        throw new DeviceProxyException(DeviceProxyException.DevExceptionType.InvalidDeviceProxy.ToString());
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Rebuilds portDeviceKeyMap from scratch. A port maps to the main deviceKey when bus,
        /// function and slot all match. Otherwise it maps to the first subordinate key that
        /// matches. A port that matches no key gets no entry, and callers that index the map by
        /// port number depend on an entry being there.
        /// </summary>
        private void MapPortToDeviceKey()
        {
            portDeviceKeyMap = new Dictionary<Int32, PdeDeviceKey>();
            PdePortInfo portInfo;
            PdeDeviceKey dKey;
            foreach (Int32 port in portInfoMap.Keys)
            {
                portInfo = portInfoMap[port];
                dKey = null;

                if (portInfo.Bus == deviceKey.PciBus && portInfo.Function == deviceKey.PciFunction && portInfo.Slot == deviceKey.PciSlot)
                {
                    dKey = deviceKey;
                }
                else
                {
                    for (int i = 0; i < deviceKey.SubordinateKeys.GetLength(0); i++)
                    {
                        PdeDeviceKey key = deviceKey.SubordinateKeys[i];

                        if (portInfo.Bus == key.PciBus && portInfo.Function == key.PciFunction && portInfo.Slot == key.PciSlot)
                        {
                            dKey = key;
                            break;
                        }
                    }
                }
                if (dKey != null)
                    portDeviceKeyMap[port] = dKey;
            }
        }

        /// <summary>
        /// Replaces portInfoMap on every call. It first stores the port behind
        /// deviceKey.DeviceHandle, then the port behind each subordinate handle that
        /// GetSubordianteDeviceKeys reports for devHandle. Entries are keyed by PortNumber, so a
        /// later port with the same number overwrites an earlier one. A failed query just leaves
        /// that port out, and if every query fails the map is empty.
        /// </summary>
        public override void BuildPortInfo(Boolean refresh)
        {
            PdePortInfo info = null;
            BRITETOR_PORT_INFO remoteInfo = new BRITETOR_PORT_INFO();
            RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
            portInfoMap = new Dictionary<int, PdePortInfo>();
            BRITETOR_DEVICE_KEY[] subKeys = null;
            UInt32 numSubKeys = 0;
            //
            // Get values from local port to build port info
            //
            errorStatus = remoteLib.GetPortInfo((UInt32)deviceKey.DeviceHandle, refresh, ref remoteInfo);
            if (errorStatus == RETURN_CODE.BRITETOR_SUCCESS)
            {
                info = new PdePortInfo(remoteInfo);
                // Records which handle answered for this port; WritePortCfgRegister(reg) later
                // uses it to address the port.
                info.PortDeviceHandle = (UInt32)deviceKey.DeviceHandle;
                portInfoMap[(int)info.PortNumber] = info;
            }
            //
            // Get subordinate device keys
            //
            errorStatus = remoteLib.GetSubordianteDeviceKeys(devHandle, ref subKeys, ref numSubKeys);
            if (errorStatus == RETURN_CODE.BRITETOR_SUCCESS)
            {
                // Iterates numSubKeys times rather than subKeys.Length, so the remote call must
                // return at least numSubKeys entries.
                for (int i = 0; i < numSubKeys; i++)
                {
                    errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                    errorStatus = remoteLib.GetPortInfo(subKeys[i].deviceHandle, refresh, ref remoteInfo);
                    if (errorStatus == RETURN_CODE.BRITETOR_SUCCESS)
                    {
                        info = new PdePortInfo(remoteInfo);
                        info.PortDeviceHandle = subKeys[i].deviceHandle;
                        portInfoMap[(int)info.PortNumber] = info;
                    }
                }
            }
        }
        /// <summary>
        /// Queries the port behind this proxy's own devHandle.
        /// </summary>
        public override PdePortInfo GetPortInfo(bool refresh)
        {
            return GetPortInfo(devHandle, refresh);
        }
        /// <summary>
        /// Returns null when the remote call fails and does not update portInfoMap. It does not
        /// call ValidateDevice, so remoteLib must already be set.
        /// </summary>
        public override PdePortInfo GetPortInfo(UInt32 handle, Boolean refresh)
        {
            PdePortInfo info = null;
            BRITETOR_PORT_INFO remoteInfo = new BRITETOR_PORT_INFO();
            RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
            //
            // Get values from local port to build port info
            //
            errorStatus = remoteLib.GetPortInfo(handle, refresh, ref remoteInfo);
            if (errorStatus == RETURN_CODE.BRITETOR_SUCCESS)
            {
                info = new PdePortInfo(remoteInfo);
            }
            return info;
        }

        /// <summary>
        /// Asks for ports by PciDeviceId rather than by handle, and copies only the first numPorts
        /// entries. The list is empty when the call fails or reports zero ports.
        /// </summary>
        public override List<UInt32> GetPorts()
        {
            List<UInt32> activePorts = new List<UInt32>();
            UInt32[] ports = new UInt32[0];
            UInt32 numPorts = 0;
            RETURN_CODE errCode = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;

            errCode = remoteLib.GetPorts((UInt32)Key.PciDeviceId, ref ports, ref numPorts);
            if (errCode == RETURN_CODE.BRITETOR_SUCCESS)
            {
                if (numPorts > 0)
                {
                    for (int i = 0; i < (int)numPorts; i++)
                    {
                        activePorts.Add(ports[i]);
                    }
                }
            }
            return activePorts;
        }

        /// <summary>
        /// Ignores the return code, so the result is 0 unless the remote call sets numStations.
        /// </summary>
        public override UInt32 GetNumStations()
        {
            UInt32 numStations = 0;
            remoteLib.GetNumStations((UInt32)Key.PciDeviceId, ref numStations);
            return numStations;
        }
        /// <summary>
        /// Builds the port-number list. Without a device model, the NT virtual port comes from the
        /// device family and the link port is taken to be the next number; with N = 16, for
        /// example, the link port is 17. Ports appear in portInfoMap enumeration order, followed by
        /// the link port and then 65 when those cases apply.
        /// </summary>
        public override List<int> GetActivePortNumbers()
        {
            List<Int32> ActivePorts = new List<Int32>();

            // A model, when present, takes precedence over the family default for the NT port
            // numbers.
            UInt32 NtPortNum = (device == null) ? PdeDeviceUtil.GetNTPort(deviceKey.DeviceFamily) : device.NTVirtualPort;
            UInt32 NtLinkPortNum = (device == null) ? NtPortNum + 1 : device.NTLinkPort;

            // If this is function 1, only port 65 is available
            if (Key.PciFunction == 1)
            {
                ActivePorts.Add(65);
                return ActivePorts;
            }

            // The link port is always left out of this loop and added separately below, so it
            // appears at most once.
            foreach (PdePortInfo info in portInfoMap.Values)
            {
                if (info.PortNumber != NtLinkPortNum)
                {
                    if (info.PortType == PORT_TYPE.BRITETOR_NON_TRANS)
                    {
                        // Expects MapPortToDeviceKey to have found a key for every non-transparent
                        // port in portInfoMap.
                        PdeDeviceKey key = PortDeviceKeyMap[(Int32)info.PortNumber];

                        // Adds the NT virtual port number, not the port's own number, whenever the
                        // key is not an NT secondary.
                        if ((key.NTPortType != PdeNtPortType.NT_Port_Secondary) ||
                            (key.NTPortType != PdeNtPortType.NT_Port_Secondary))
                        {
                            ActivePorts.Add((Int32)NtPortNum);
                        }
                    }
                    else
                    {
                        ActivePorts.Add((Int32)info.PortNumber);
                    }
                }
            }

            // The link port is listed when NT is enabled on this device, or when this key is
            // itself the NT secondary.
            if (IsNTEnabled)
            {
                ActivePorts.Add((Int32)NtLinkPortNum);
            }
            else if (Key.NTPortType == PdeNtPortType.NT_Port_Secondary)
            {
                ActivePorts.Add((Int32)NtLinkPortNum);
            }


            // The function-1 case has already returned above, so for supported DMA types the port
            // 65 entry is added after all the others.
            if (PdeDeviceUtil.IsSupportedDmaDevice(Key.PdeDevType) == true)
            {
                if (Key.PciFunction != 1)
                {
                    ActivePorts.Add(65);
                }
            }

            return ActivePorts;
        }
         /// <summary>
         /// Follows the same selection as GetActivePortNumbers but returns display text. Function 1
         /// yields only "DMA", where the number list yields 65. Non-transparent ports keep their
         /// own number with an "(NT-Virtual)" suffix. The DMA test uses Device.IsDmaDevice rather
         /// than PdeDeviceUtil, so the two lists can differ on that last entry.
         /// </summary>
         public override List<String> GetActivePortNames()
        {
            List<String> ActivePorts = new List<String>();
            UInt32 NtPortNum = (device == null) ? PdeDeviceUtil.GetNTPort(deviceKey.DeviceFamily) : device.NTVirtualPort;
            UInt32 NtLinkPortNum = (device == null) ? NtPortNum + 1 : device.NTLinkPort;

            // If this is function 1, only port 65 is available
            if (Key.PciFunction == 1)
            {
                ActivePorts.Add("DMA");
                return ActivePorts;
            }

            foreach (PdePortInfo info in portInfoMap.Values)
            {
                if (info.PortNumber != NtLinkPortNum)
                {
                    if (info.PortType == PORT_TYPE.BRITETOR_NON_TRANS)
                    {
                        PdeDeviceKey key = PortDeviceKeyMap[(Int32)info.PortNumber];

                        if ((key.NTPortType != PdeNtPortType.NT_Port_Secondary) ||
                            (key.NTPortType != PdeNtPortType.NT_Port_Secondary))
                        {
                            ActivePorts.Add("Port: " + info.PortNumber.ToString() + "(NT-Virtual)");
                        }
                    }
                    else
                    {
                        ActivePorts.Add("Port: " + info.PortNumber.ToString());
                    }
                }
            }

            if (IsNTEnabled)
            {
                ActivePorts.Add("Port: Link");
            }
            else if (Key.NTPortType == PdeNtPortType.NT_Port_Secondary)
            {
                ActivePorts.Add("Port: Link");
            }

            if (Device.IsDmaDevice)
            {
                if (Key.PciFunction != 1)
                {
                    ActivePorts.Add("DMA");
                }
            }

            return ActivePorts;
        }

        /// <summary>
        /// Returns every port in portInfoMap except the NT virtual and link ports. It has no
        /// function-1 rule, no NT link entry and no DMA entry. For example, ports {0, 1, 16, 17}
        /// with NT virtual port 16 give {0, 1}.
        /// </summary>
        public override List<int> GetActivePortNumbersPci()
        {
            List<Int32> ActivePorts = new List<Int32>();

            // Get PCI NT virtual port number
            UInt32 NtPortNum = (device == null) ? PdeDeviceUtil.GetNTPort(deviceKey.DeviceFamily) : device.NTVirtualPort;

            // Get NT Link port
            UInt32 NtLinkPortNum = (device == null) ? NtPortNum + 1 : device.NTLinkPort;
            foreach (PdePortInfo info in portInfoMap.Values)
            {
                if (info.PortNumber != NtLinkPortNum  && info.PortNumber != NtPortNum)
                {
                    ActivePorts.Add((Int32)info.PortNumber);
                }
            }

            return ActivePorts;
        }
        /// <summary>
        /// Gives the same selection as GetActivePortNumbersPci, formatted as "Port: N".
        /// </summary>
        public override List<String> GetActivePortNamesPci()
        {
            List<String> ActivePorts = new List<String>();

            // Get PCI NT virtual port number
            UInt32 NtPortNum = (device == null) ? PdeDeviceUtil.GetNTPort(deviceKey.DeviceFamily) : device.NTVirtualPort;
            
            // Get NT Link port
            UInt32 NtLinkPortNum = (device == null) ? NtPortNum + 1 : device.NTLinkPort;
            foreach (PdePortInfo info in portInfoMap.Values)
            {
                if (info.PortNumber != NtLinkPortNum && info.PortNumber  != NtPortNum)
                {
                    ActivePorts.Add("Port: " + info.PortNumber.ToString());
                }
            }
            return ActivePorts;
        }
        /// <summary>
        /// Writes the register's SharedRegister value to its AbsoluteAddress. In OFFLINE mode it
        /// writes nothing, and the caller gets no status either way.
        /// </summary>
        public override void WriteMmapRegister(PdeDevRegister reg)
        {
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.MemWrite(devHandle, reg.AbsoluteAddress, reg.SharedRegister);
            }
        }

        public override void WriteMmapRegister(uint address, uint value)
        {
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.MemWrite(devHandle, address, value);
            }
        }

        public override void WriteCfgRegister(PdeDevRegister reg)
        {
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.ConfigWrite(devHandle, reg.AbsoluteAddress, reg.SharedRegister);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                }
            }
        }

        /// <summary>
        /// Addresses the port by the handle stored in portInfoMap for reg.Port, at reg.PortAddress,
        /// the offset inside that port. reg.Port must be a key of portInfoMap, or the dictionary
        /// indexer throws KeyNotFoundException.
        /// </summary>
        public override void WritePortCfgRegister(PdeDevRegister reg)
        {
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.PortConfigWrite(portInfoMap[reg.Port].PortDeviceHandle, reg.PortAddress, reg.SharedRegister);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                }
            }
        }

        /// <summary>
        /// Unlike the overload above, it throws PdeRegisterAccessException on a failed write, with
        /// the handle shown in hex. It returns the value passed in, even when offline and nothing
        /// was written.
        /// </summary>
        public override UInt32 WritePortCfgRegister(UInt32 portDevHandle, UInt32 portAddr, UInt32 value)
        {
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.PortConfigWrite(portDevHandle, portAddr, value);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    throw new PdeRegisterAccessException(Key.PciDeviceId, portAddr, String.Format("Port [{0}] Config. write failed. ", portDevHandle.ToString("X")));
                }
            }
            return value;
        }

        /// <summary>
        /// Resolves the device key for the port the same way MapPortToDeviceKey does, by matching
        /// bus, function and slot, then writes through that key's DeviceHandle. The port must be in
        /// PortInforMap and must match either the main key or a subordinate key.
        /// </summary>
        public override void WriteCfgDirect(UInt32 port, UInt32 address, UInt32 value)
        {
            ValidateDevice();
            PdePortInfo portInfo = PortInforMap[(Int32) port];
            PdeDeviceKey DKey;
            
            if (portInfo.Bus == deviceKey.PciBus && portInfo.Function == deviceKey.PciFunction && portInfo.Slot == deviceKey.PciSlot)
            {
                DKey = deviceKey;
            }
            else
            {
                DKey = DetermineSubKey(portInfo, deviceKey.SubordinateKeys);
            }

            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.PortConfigWrite((UInt32)DKey.DeviceHandle, address, value);
            }
        }
        /// <summary>
        /// Returns the first key whose bus, function and slot equal those of the port, or null if
        /// none matches or subKeys is empty.
        /// </summary>
        public PdeDeviceKey DetermineSubKey(PdePortInfo info, PdeDeviceKey[] subKeys)
        {
            PdeDeviceKey selectedKey = null;

            for (int i = 0; i < subKeys.GetLength(0); i++)
            {
                PdeDeviceKey key = subKeys[i];

                if (info.Bus == key.PciBus && info.Function == key.PciFunction && info.Slot == key.PciSlot)
                {
                    selectedKey = key;
                    break;
                }
            }
            return selectedKey;
        }
        /// <summary>
        /// PexInvalid sends zero device, vendor and revision IDs; any other type copies them from
        /// setTo. The device and vendor IDs are narrowed to 16 bits and the revision to 8 bits,
        /// keeping only the low bits. When offline, errorStatus keeps its failure default, so the
        /// method returns false.
        /// </summary>
        public override Boolean SetChipType(PdeDeviceTypes devType, PdeDeviceKey setTo)
        {
            ValidateDevice();
            BRITETOR_DEVICE_KEY chipInfo = new BRITETOR_DEVICE_KEY();
            RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                if (devType == PdeDeviceTypes.PexInvalid)
                {
                    chipInfo.chipType.deviceId = 0; 
                    chipInfo.chipType.vendorId = 0;
                    chipInfo.chipType.revisionId = 0; 
                }
                else
                {
                    chipInfo.chipType.deviceId = (UInt16)setTo.PciDeviceId;
                    chipInfo.chipType.vendorId = (UInt16)setTo.PciVendorId;
                    chipInfo.chipType.revisionId = (byte)setTo.PciRevision;
                }

                errorStatus = remoteLib.SetDeviceType(devHandle, ref chipInfo);
            }
            return (errorStatus == RETURN_CODE.BRITETOR_SUCCESS);
        }

        /// <summary>
        /// A read happens only if device has a model for the offset; otherwise it returns null
        /// without touching hardware. A failed remote read throws. On success the value is stored
        /// in the shared model object, which is then returned. Offline reads go to the base class.
        /// </summary>
        public override PdeDevRegister ReadMmapRegister(UInt32 absoluteMemoryMappedOffset)
        {
            PdeDevRegister register = null;

            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                register = device.GetRegister(absoluteMemoryMappedOffset);
                if(register != null)
                {
                    RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                    UInt32 value = 0;

                    errorStatus = remoteLib.MemRead(devHandle, absoluteMemoryMappedOffset, ref value);
                    if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                    {
                        throw new PdeRegisterAccessException(Key.PciDeviceId, register.AbsoluteAddress, String.Format("Memory mapped read failed."));
                    }

                    register.SetValue(value);
                    return register;
                }
            }
            else
            {
                register = base.ReadMmapRegister(absoluteMemoryMappedOffset);
            }
            return register;
        }
        /// <summary>
        /// Skips the register model entirely. It returns 0 when offline and throws on a failed
        /// remote read.
        /// </summary>
        public override UInt32 ReadMmapRegisterDirect(UInt32 absoluteMemoryMappedOffset)
        {
            UInt32 value = 0;
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.MemRead(devHandle, absoluteMemoryMappedOffset, ref value);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    throw new PdeRegisterAccessException(Key.PciDeviceId, absoluteMemoryMappedOffset, String.Format("Memory mapped read failed."));
                }
            }
            return value;
        }

        /// <summary>
        /// Reads num dwords starting at actualOffset. Any offsets the remote call reports as failed
        /// are appended, in hex, to a per-chip text file in the working directory, up to the first
        /// zero entry. The return value is true when failures were reported and false otherwise,
        /// including when offline. A file that cannot be opened is skipped without error.
        /// </summary>
        public override bool BlockReadMmapRegisters_Legacy(UInt32 actualOffset, UInt32 relativeOffset, UInt32 num)
        {
            ValidateDevice();
            bool bRetVal = false;
            TextWriter tw = null;
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                UInt32[] rdBk = null;
                UInt32[] failOffset = null;
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;

                errorStatus = remoteLib.MemBlockRead(devHandle, actualOffset, num, ref rdBk, ref failOffset);
                if (failOffset != null && failOffset.Length > 0)
                {
                    bRetVal = true;
                    try
                    {
                        tw = new StreamWriter("pde_rdfail_list_" + device.Key.ChipDeviceId.ToString("X") + ".txt", true);
                    }
                    catch (Exception)
                    {

                    }
                    if (tw != null)
                    {
                        for (int i = 0; i < failOffset.Length; i++)
                        {
                            if (failOffset[i] == 0)
                            {
                                break;
                            }
                            tw.WriteLine(failOffset[i].ToString("X"));
                        }
                        tw.Close();
                    }
                }
                //Read back device registers and update GUI device model
                //Each iteration updates one device register model.
                UInt32 counter = 0x00;
                counter = actualOffset;
                while (counter < (actualOffset + num * 0x04))
                {
                    PdeDevRegister register = device.GetRegister_Legacy(relativeOffset);

                    if (register != null)
                    {
                        register.SetValue(rdBk[(counter - actualOffset) / 0x04]);
                    }
                    counter += 0x04;
                    relativeOffset += 0x04;
                }
            }
            return bRetVal;
        }
        /// <summary>
        /// Refreshes the register models for one port. The dword count is (PortAddressHigh -
        /// PortAddressLow + 1) / 4 + 1; for Low 0 and High 0xFFF that is 1025. With
        /// checkValidHeader set, it reads 16 header dwords first and fills the rest from hardware
        /// only if some header value is not 0xFFFFFFFF; otherwise the rest is set to 0xFFFFFFFF. It
        /// returns true on success, and offline it returns true untouched.
        /// </summary>
        public override bool BlockReadPortMmapRegisters_Legacy(PdeDevPort port, Boolean checkValidHeader)
        {
            ValidateDevice();
            bool bRetVal = true;
            TextWriter tw = null;
            UInt32 relativeOffset = port.PortMemMapBase;
            UInt32 actualOffsetBase = port.PortMemMapBase;
            // For the DMA port, hardware reads start at address 0 while the model offsets still
            // start at PortMemMapBase.
            if (port.Number == PdeCommons.DMA_PORT)
            {
                actualOffsetBase = 0;
            }
            UInt32 num = (port.PortAddressHigh - port.PortAddressLow + 1) / 0x04 + 1;
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                Boolean readAll = !checkValidHeader;
                UInt32 hdrNum = 0;
                UInt32 counter = 0;
                UInt32 value = 0;
                
                if (checkValidHeader)
                {
                    hdrNum = 16;
                    UInt32[] rdBk = null;
                    UInt32[] failOffsetList = null;
                    errorStatus = remoteLib.MemBlockRead(devHandle, actualOffsetBase, hdrNum, ref rdBk, ref failOffsetList);
                    if (failOffsetList != null && failOffsetList.Length > 0)
                    {
                        bRetVal = false;
                        try
                        {
                            tw = new StreamWriter("pde_rdfail_list_" + device.Key.ChipDeviceId.ToString("X") + ".txt", true);
                        }
                        catch (Exception)
                        {

                        }
                        if (tw != null)
                        {
                            for (int i = 0; i < failOffsetList.Length; i++)
                            {
                                if (failOffsetList[i] == 0)
                                {
                                    break;
                                }
                                tw.WriteLine(failOffsetList[i].ToString("X"));
                            }
                            tw.Close();
                        }
                    }
                    //Read back device registers and update GUI device model
                    //Each iteration updates one device register model.
                    counter = actualOffsetBase;
                    while (counter < (actualOffsetBase + hdrNum * 0x04))
                    {
                        PdeDevRegister register = device.GetRegister_Legacy(relativeOffset);
                        if (register != null)
                        {
                            value = rdBk[(counter - actualOffsetBase) / 0x04];
                            register.SetValue(value);
                            // Once any header dword reads back as something other than all ones,
                            // readAll stays true.
                            readAll = readAll || (value != UInt32.MaxValue);
                        }
                        else
                        {
                            // In the header pass, a missing model is an error here, whereas the
                            // legacy block read skips such gaps.
                            throw new PdeIllegalDeviceStructureException(String.Format("DevRegister not found: [Dev: {0} Addr: {1}]\n", Key.PciDeviceId.ToString("X").PadLeft(4, '0'), counter.ToString("X").PadLeft(8, '0')));
                        }
                        counter += 0x04;
                        relativeOffset += 0x04;
                    }
                }
                // Moves both offsets past the header; when checkValidHeader is false, hdrNum is 0
                // and nothing moves.
                relativeOffset = port.PortMemMapBase + hdrNum * 0x04;
                actualOffsetBase += hdrNum * 0x04;
                num -= hdrNum;
                if (readAll)
                {
                    //Read back device registers and update GUI device model
                    //Each iteration updates one device register model.
                    bool firstRetVal = BlockReadMmapRegisters_Legacy(actualOffsetBase, relativeOffset, num);
                    // BlockReadMmapRegisters_Legacy returns true on failure, so its result is
                    // inverted before being combined.
                    bRetVal = bRetVal && !firstRetVal;
                }
                else
                {
                    //Temporary method in case some buggy boards do not allow reading the upper memory space
                    counter = actualOffsetBase;
                    while (counter < (actualOffsetBase + num * 0x04))
                    {
                        PdeDevRegister register = device.GetRegister_Legacy(relativeOffset);
                        if (register != null)
                        {
                            register.SetValue(UInt32.MaxValue);
                        }
                        counter += 0x04;
                        relativeOffset += 0x04;
                    }
                }
            }
            return bRetVal;
        }
        /// <summary>
        /// Reads dword 0 and returns true when it is not all ones. When offline, value keeps its
        /// initial UInt32.MaxValue and the result is false.
        /// </summary>
        public override Boolean CheckValidHeader()
        {
            ValidateDevice();
            UInt32 value = UInt32.MaxValue;
            RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
            if (accessMode == PdeDeviceAccessMode.REMOTE)
                errorStatus = remoteLib.MemRead(devHandle, 0, ref value);
            return (value != UInt32.MaxValue);
        }
        /// <summary>
        /// Reads raw dwords into the caller's buf without touching the models. relativeOffset here
        /// is the hardware address. It is 0 for the DMA port and for some Mira-family ports, and
        /// PortMemMapBase otherwise. It returns false on a failed call, on any listed failed
        /// offset, or when offline.
        /// </summary>
        public override Boolean BlockReadPortMmapRegisters(PdeDevPort port, ref UInt32[] buf)
        {
            ValidateDevice();
            //first register Index at the port
            UInt32 relativeOffset = port.PortMemMapBase;
            bool bRetVal = true;
            if (port.Number == PdeCommons.DMA_PORT)
            {
                relativeOffset = 0;
            }

            UInt32 numRegisters = 0;

            //Number of DWORD registers available at the port
            if (Key.DeviceFamily == PdeDeviceFamily.MiraDeviceFamily)
            {
                // The Mira branch applies to port 3 on devices other than ID 0x8605, and to
                // upstream ports. The upstream test indexes portInfoMap, so it needs port.Number
                // to be present there.
                if (Key.PciDeviceId != 0x8605 && port.Number == 3)
                {
                    // For I2C devices the start is 1024 * 3 * 4 = 12288 (0x3000); otherwise it is
                    // 0.
                    relativeOffset = Key.IsI2cDevice ? (uint)1024 * 3 * 4 : 0;
                }
                else if (portInfoMap[port.Number].PortType == PORT_TYPE.BRITETOR_UPSTREAM)
                {
                    relativeOffset = Key.IsI2cDevice ? (uint)1024 * 3 * 4 : 0;
                }
                // The Mira family always reads 512 * 4 = 2048 dwords, whatever the port's address
                // range.
                numRegisters = 512 * 4;
            }
            else
            {
                numRegisters = (port.PortAddressHigh - port.PortAddressLow + 1) / 0x04 + 1;
            }
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                UInt32[] failOffsetList = null;
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.MemBlockRead(devHandle, relativeOffset, numRegisters, ref buf, ref failOffsetList);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS || (failOffsetList != null && failOffsetList.Length > 0))
                {
                    bRetVal = false;
                }
            }
            else
            {
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Works like ReadMmapRegister but uses a config-space read. It returns null when device
        /// has no model at regAddr, throws on a remote failure, and defers to the base class when
        /// offline.
        /// </summary>
        public override PdeDevRegister ReadCfgRegister(UInt32 regAddr)
        {
            PdeDevRegister register = null;

            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                register = device.GetRegister(regAddr);
                if (register != null)
                {
                    RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                    UInt32 value = 0;

                    errorStatus = remoteLib.ConfigRead(devHandle, regAddr, ref value);
                    if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                    {
                        throw new PdeRegisterAccessException(Key.PciDeviceId, regAddr, String.Format("Config. read failed. "));
                    }

                    register.SetValue(value);
                    return register;
                }
            }
            else
            {
                register = base.ReadCfgRegister(regAddr);
            }
            return register;
        }

        /// <summary>
        /// Returns UInt32.MaxValue when offline, unlike ReadMmapRegisterDirect, which returns 0.
        /// </summary>
        public override UInt32 ReadCfgRegisterDirect(UInt32 regAddr)
        {
            UInt32 value = UInt32.MaxValue;
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.ConfigRead(devHandle, regAddr, ref value);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    throw new PdeRegisterAccessException(Key.PciDeviceId, regAddr, String.Format("Config. Read failed. ", regAddr.ToString("X")));
                }
            }
            return value;
        }

        /// <summary>
        /// Reads a port config register into the device model at (regAddr, port); if no model
        /// exists there, it uses a throwaway "Internal Reg". For an NT primary or secondary device,
        /// the register name is taken from the model at the NT virtual or link port. The value is
        /// written into the shared model object, and offline reads defer to the base class.
        /// </summary>
        public override PdeDevRegister ReadPortCfgRegister_Legacy(UInt32 portDevHandle, UInt32 regAddr, UInt32 port)
        {
            PdeDevRegister register = null;
            UInt32 metaPort = 0;
            ValidateDevice();
            switch (device.Key.NTPortType)
            {
                case PdeNtPortType.NT_Port_Primary:
                    metaPort = device.NTVirtualPort;
                    break;
                case PdeNtPortType.NT_Port_Secondary:
                    metaPort = device.NTLinkPort;
                    break;
                default:
                    metaPort = port;
                    break;
            }
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                register = device.GetRegisterAtPort(regAddr, port);
                if (register == null)
                {
                    register = new PdeDevRegister("Internal Reg", -1, 0);
                }
                if (metaPort != port)
                {
                    PdeDevRegister mataRegister = device.GetRegisterAtPort(regAddr, metaPort);
                    register.Name = mataRegister.Name;
                }
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                UInt32 value = UInt32.MaxValue;
                errorStatus = remoteLib.PortConfigRead(portDevHandle, regAddr, ref value);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    throw new PdeRegisterAccessException(Key.PciDeviceId, regAddr, String.Format("Port [{0}] config. Read failed. ", port.ToString("X")));
                }
                register.SetValue(value);
            }
            else
            {
                register = base.ReadPortCfgRegister_Legacy(portDevHandle, regAddr, port);
            }
            return register;
        }

        /// <summary>
        /// Returns a new register copied from a model, so the device model itself is left
        /// unchanged. The model is looked up at PortMemMapBase of the chosen port plus regAddr.
        /// That port is the NT virtual port for a primary and the NT link port for a secondary. For
        /// function 1 and above it is 65, or 33–36 for Draco2 functions 1–4; other Draco2 functions
        /// leave it at 0. For a function-0 device that is not NT, regAddr alone is looked up.
        /// </summary>
        public override PdeDevRegister ReadPortCfgRegister(UInt32 portDevHandle, UInt32 regAddr, UInt32 port)
        {
            PdeDevRegister register = null;
            PdeDevRegister devRegister = null;
            RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
            UInt32 value = UInt32.MaxValue;
            ValidateDevice();

            //Get the eqv xml publised virtual port for Secondary NT link port and publish the data accordingly

            UInt32 metaPort = 0;
            UInt32 metaPortAddr = 0;

            if (device.Key.NTPortType == PdeNtPortType.NT_Port_Primary)
            {
                metaPort = device.NTVirtualPort;
                metaPortAddr = device.DevPortMap[(Int32)metaPort].PortMemMapBase + regAddr;
            }
            else if (device.Key.NTPortType == PdeNtPortType.NT_Port_Secondary)
            {
                metaPort = device.NTLinkPort;
                metaPortAddr = device.DevPortMap[(Int32)metaPort].PortMemMapBase + regAddr;
            }
            else if (device.Key.PciFunction >= 1)
            {
                if (Key.DeviceFamily == PdeDeviceFamily.Draco2DeviceFamily)
                {
                    switch (device.Key.PciFunction)
                    {
                        case 1:
                            metaPort = 33;
                            break;
                        case 2:
                            metaPort = 34;
                            break;
                        case 3:
                            metaPort = 35;
                            break;
                        case 4:
                            metaPort = 36;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    metaPort = 65;
                }
                metaPortAddr = device.DevPortMap[(Int32)metaPort].PortMemMapBase + regAddr;
            }
            else
            {
                metaPort = port;
                metaPortAddr = regAddr;
            }
            devRegister = device.GetRegister(metaPortAddr);
            if (devRegister == null)
            {
                devRegister = new PdeDevRegister("Internal Reg", -1, 0);
            }
            // When offline, value stays UInt32.MaxValue, and that value is still returned in the
            // copy.
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                errorStatus = remoteLib.PortConfigRead(portDevHandle, regAddr, ref value);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    throw new PdeRegisterAccessException(Key.PciDeviceId, regAddr, String.Format("Port [{0}] config. Read failed. ", port.ToString("X")));
                }
            }
            register = new PdeDevRegister(devRegister);
            register.SetValue(value);
            // The reported address uses a 0x1000 stride per port; for example, port 2 with regAddr
            // 0x10 gives 0x2010.
            register.AbsoluteAddress = regAddr + port * 0x1000;
            register.PortAddress = regAddr;
            register.PortName = device.DevPortMap[(Int32)port].Name;
            return register;
        }

        /// <summary>
        /// Returns UInt32.MaxValue when offline and throws on a failed remote read.
        /// </summary>
        public override UInt32 ReadPortCfgRegisterDirect(UInt32 portDevHandle, UInt32 regAddr, UInt32 port)
        {
            UInt32 value = UInt32.MaxValue;
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.PortConfigRead(portDevHandle, regAddr, ref value);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    throw new PdeRegisterAccessException(Key.PciDeviceId, regAddr, String.Format("Port [{0}] config. Read failed. ", port.ToString("X")));
                }
            }
            return value;
        }

        /// <summary>
        /// The index must exist in device's register list, because the model supplies the address
        /// to read. The value is stored in that shared model.
        /// </summary>
        public override PdeDevRegister ReadRegisterAtIndex(Int32 regIndex)
        {
            PdeDevRegister register = null;
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                register = device.GetRegisterAtIndex(regIndex);
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                UInt32 value = 0;

                errorStatus = remoteLib.MemRead(devHandle, register.AbsoluteAddress, ref value);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    throw new PdeRegisterAccessException(Key.PciDeviceId, register.AbsoluteAddress, String.Format("Register read failed."));
                }

                register.SetValue(value);
                return register;
            }
            else
            {
                register = base.ReadRegisterAtIndex(regIndex);
            }
            return register;
        }

        /// <summary>
        /// Returns PDE_EEPROM_STATUS_INVALID when offline.
        /// </summary>
        public override PDE_EEPROM_STATUS EepromPresent
        {
            get
            {
                PDE_EEPROM_STATUS rFlag = PDE_EEPROM_STATUS.PDE_EEPROM_STATUS_INVALID;
                ValidateDevice();
                if (accessMode == PdeDeviceAccessMode.REMOTE)
                {
                    rFlag = remoteLib.EepromPresent(devHandle);
                }
                return rFlag;
            }
        }

        /// <summary>
        /// Any exception from the remote probe becomes false, as does offline mode.
        /// </summary>
        public override Boolean ProbePresence
        {
            get
            {
                bool bFilePresent = false;
                ValidateDevice();
                if (accessMode == PdeDeviceAccessMode.REMOTE)
                {
                    try
                    {
                        bFilePresent = remoteLib.ProbeEepromPresence(devHandle);
                    }
                    catch (Exception)
                    {
                        bFilePresent = false;
                    }
                }
                return bFilePresent;
            }
        }
        /// <summary>
        /// The getter reads EEPROM dword 0 and caches its low two bytes. For example, 0x1234ABCD
        /// stores 0xCD in [0] and 0xAB in [1]. After a failure, or when offline, it returns the
        /// cached bytes unchanged.
        /// </summary>
        public override Byte[] EepromHeader
        {
            get
            {
                ValidateDevice();
                if (accessMode == PdeDeviceAccessMode.REMOTE)
                {
                    RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                    UInt32 retVal = 0;

                    errorStatus = remoteLib.EepromRead(devHandle, 0, ref retVal);
                    if (errorStatus == RETURN_CODE.BRITETOR_SUCCESS)
                    {
                        Device.EepromHeader[0] = (Byte)(retVal & 0xFF);
                        Device.EepromHeader[1] = (Byte)((retVal >> 8) & 0xFF);
                    }
                }
                return Device.EepromHeader;
            }
            // Needs exactly two bytes and otherwise does nothing. It performs a read-modify-write
            // of dword 0 that replaces only bits 8–15 with value[1]; value[0] is not used. For
            // example, 0x1234ABCD with value[1] = 0x5A becomes 0x12345ACD. The cache is updated
            // only after the write succeeds.
            set
            {
                if (value.Length != 2)
                {
                    return;
                }
                ValidateDevice();
                if (accessMode == PdeDeviceAccessMode.REMOTE)
                {
                    RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;

                    UInt32 retVal = 0;

                    errorStatus = remoteLib.EepromRead(devHandle, 0, ref retVal);
                    if (errorStatus == RETURN_CODE.BRITETOR_SUCCESS)
                    {
                        retVal &= 0xFFFF00FF;
                        retVal |= ((UInt32)value[1] << 8);

                        errorStatus = remoteLib.EepromWrite(devHandle, 0, retVal);
                        if (errorStatus == RETURN_CODE.BRITETOR_SUCCESS)
                        {
                            Device.EepromHeader[1] = value[1];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads num EEPROM entries from offset and maps each index to a CSR address through
        /// AddressMap. Entries that AddressMap marks EEPROM-only are looked up by EEPROM address
        /// instead. A missing model throws, except for the final entry, which may have no model. A
        /// failed read also throws.
        /// </summary>
        public override void BlockReadEepromRegisters(UInt32 offset, UInt32 num)
        {
            UInt32[] rdBk = null;
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.EepromBlockRead(devHandle, offset, num, ref rdBk);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    throw new PdeRegisterAccessException(Key.PciDeviceId, offset, String.Format("EEPROM block Read failed. "));
                }

                for (Int32 i = 0; i < rdBk.Length; i++)
                {
                    UInt32 csrAddress = (UInt32) device.AddressMap.GetCsrAddress((Int32)offset + i);
                    PdeDevRegister reg = null;
                    
                    if (!this.device.AddressMap.EepromOnly((Int32)csrAddress, i))
                        reg = device.GetRegister(csrAddress);
                    else
                        reg = device.GetRegisterAtEepromAddress(offset + (UInt32)i);

                    if (reg != null)
                    {
                        reg.SetValue(rdBk[i]);
                    }
                    else if (i + 1 != rdBk.Length)
                    {
                        throw new PdeIllegalDeviceStructureException(String.Format("DevRegister not found: [Dev: {0} Addr: {1}]\n", Key.PciDeviceId.ToString("X").PadLeft(4, '0'), csrAddress.ToString("X").PadLeft(8, '0')));
                    }
                }
            }
        }
        /// <summary>
        /// Takes the register from base.ReadEeprom, then reads its EepromAddress as the offset,
        /// unscaled; the overload below divides the address by 4. It returns null when the remote
        /// read fails.
        /// </summary>
        public override PdeDevRegister ReadEeprom(Int32 regIndex)
        {
            PdeDevRegister register = null;
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                register = base.ReadEeprom(regIndex);

                UInt32 offset = register.EepromAddress;
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                UInt32 retVal = 0;

                errorStatus = remoteLib.EepromRead(devHandle, offset, ref retVal);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    return null;
                }

                register.SetValue(retVal);
            }
            else
            {
                register = base.ReadEeprom(regIndex);
            }
            return register;
        }

        /// <summary>
        /// Treats EepromAddress as a byte address and reads dword address / 4. A value starting at
        /// byte 2 of a dword spans two dwords. For address 0x0A, dwords 2 = 0xAAAA1111 and 3 =
        /// 0x2222BBBB give 0xBBBBAAAA. It returns null on a failed read and the register unchanged
        /// when offline.
        /// </summary>
        public override PdeDevRegister ReadEeprom(PdeDevRegister register)
        {
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                UInt32 address = register.EepromAddress;
                UInt32 offset = address / 4;
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                UInt32 retVal = 0;

                errorStatus = remoteLib.EepromRead(devHandle, offset, ref retVal);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    return null;
                }

                if (address % 4 == 2)
                {
                    UInt32 retVal2 = UInt32.MaxValue;
                    errorStatus = remoteLib.EepromRead(devHandle, offset + 1, ref retVal2);
                    if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                    {
                        return null;
                    }

                    // Keeps the upper half of the first dword as the low 16 bits; the shift on
                    // UInt32 discards the low half of the second dword's contribution.
                    retVal >>= 16;
                    retVal |= (retVal2 << 16);

                }

                register.SetValue(retVal);
            }
            return register;
        }
        /// <summary>
        /// Passes EepromAddress unscaled as the write offset and writes SharedRegister there; the
        /// caller gets no status.
        /// </summary>
        public override void WriteEeprom(PdeDevRegister reg)
        {
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                UInt32 offset = reg.EepromAddress;
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.EepromWrite(devHandle, offset, reg.SharedRegister);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    ;
                }
            }
        }

        /// <summary>
        /// Writes value directly at eepromOffset, without going through any register model.
        /// </summary>
        public override void WriteEepromRaw(UInt32 eepromOffset, UInt32 value)
        {
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.EepromWrite(devHandle, eepromOffset, value);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    ;
                }
            }
        }

        /// <summary>
        /// bUpdateEeprom is passed to the remote CRC update. A successful result is stored in
        /// device.CrcRegister. The method returns that model's value in every case, so offline mode
        /// or a failure returns the previously cached CRC.
        /// </summary>
        public override UInt32 EepromCrcUpdate(Boolean bUpdateEeprom)
        {
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                PDE_EEPROM_STATUS eepStatus = EepromPresent;

                UInt32 crcValue = 0;
                RETURN_CODE errorStatus = remoteLib.EepromCrcUpdate(devHandle, ref crcValue, bUpdateEeprom);
                if (errorStatus == RETURN_CODE.BRITETOR_SUCCESS)
                {
                    device.CrcRegister.SetValue(crcValue);
                }
            }
            return device.CrcRegister.GetValue();
        }
        /// <summary>
        /// Stores crcValue without checking the status, then returns the value held by CrcRegister.
        /// </summary>
        public override UInt32 GetEepromCrc()
        {
            ValidateDevice();
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                PDE_EEPROM_STATUS eepStatus = EepromPresent;

                UInt32 crcValue = 0;
                remoteLib.GetEepromCrc(devHandle, ref crcValue);
                CrcRegister.SetValue(crcValue);
            }
            return CrcRegister.GetValue();
        }

        /// <summary>
        /// Decodes NT settings from the dword at 0x1DC, reading it directly without ValidateDevice
        /// or an accessMode check. Bits 18–19 are compared with the primary and secondary enum
        /// values; on a match, bits 24–27 become NTPort. Bit 6 set turns ntP2PEnabled on, and
        /// nothing here turns it off. For example, 0x03040040 gives type 1, port 3 and bit 6 set.
        /// </summary>
        public override void CheckNTStatus()
        {
            const UInt32 NtPortBitMask = 0xC0000;
            const Int32 NtPortBitShift = 18;
            const UInt32 NtSecondaryBitMask = 0x40;
            const Int32 NtSecondaryBitShift = 6;
            const UInt32 NtPrimaryPortBitMask = 0xF << 24;
            const Int32 NtPrimaryPortBitShift = 24;

            RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
            UInt32 value = 0;
            errorStatus = remoteLib.MemRead(devHandle, 0x1DC, ref value);
            // A read of all ones is treated as no usable data, and all NT state is left untouched.
            if (errorStatus == RETURN_CODE.BRITETOR_SUCCESS && value != 0xFFFFFFFF)
            {
                UInt32 NTPortType = (value & NtPortBitMask) >> NtPortBitShift;
                if (NTPortType == (UInt32)PdeNtPortType.NT_Port_Primary ||
                    NTPortType == (UInt32)PdeNtPortType.NT_Port_Secondary)
                {
                    Int32 NTPortValue = ((Int32)(value & NtPrimaryPortBitMask) >> NtPrimaryPortBitShift);
                    NTPort = NTPortValue;
                }
                NTPortType = (value & NtSecondaryBitMask) >> NtSecondaryBitShift;
                if (NTPortType == (UInt32)1)
                {
                    ntP2PEnabled = true;
                }
            }
        }

        /// <summary>
        /// On failure it returns a default-constructed PdeBarProperties rather than null, so
        /// callers never receive null.
        /// </summary>
        public override PdeBarProperties GetBarProperties(UInt32 portDevHandle, UInt32 barIndex)
        {
            PdeBarProperties property = null;
            BRITETOR_BAR_PROPERTIES propertyTmp = new BRITETOR_BAR_PROPERTIES();

            RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
            errorStatus = remoteLib.GetBarProperties(portDevHandle, barIndex, ref propertyTmp);
            if (errorStatus == RETURN_CODE.BRITETOR_SUCCESS)
            {
                property = new PdeBarProperties(propertyTmp);
            }
            else
            {
                property = new PdeBarProperties();
            }
            return property;
        }

        /// <summary>
        /// Does the same as the overload above but for this proxy's own devHandle.
        /// </summary>
        public override PdeBarProperties GetBarProperties(UInt32 barIndex)
        {
            PdeBarProperties property = null;
            BRITETOR_BAR_PROPERTIES propertyTmp = new BRITETOR_BAR_PROPERTIES();

            RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
            errorStatus = remoteLib.GetBarProperties(devHandle, barIndex, ref propertyTmp);
            if (errorStatus == RETURN_CODE.BRITETOR_SUCCESS)
            {
                property = new PdeBarProperties(propertyTmp);
            }
            else
            {
                property = new PdeBarProperties();
            }
            return property;
        }

        /// <summary>
        /// Returns the mapped address, or 0 if the remote call does not set barVa; the status is
        /// not checked.
        /// </summary>
        public override UInt32 PciBarMap(UInt32 portDevHandle, UInt32 barIndex)
        {
            UInt32 barVa = 0;
            RETURN_CODE errorStatus = remoteLib.PciBarMap(portDevHandle, barIndex, ref barVa);
            return barVa;
        }

        /// <summary>
        /// Unmaps through devHandle, while PciBarMap maps through the port handle given by the
        /// caller.
        /// </summary>
        public override void PciBarUnMap(UInt32 barVa)
        {
            RETURN_CODE errorStatus = remoteLib.PciBarUnMap(devHandle, barVa);
        }

        /// <summary>
        /// Passes bRead through to the remote call and returns rid, which stays 0 unless the call
        /// sets it.
        /// </summary>
        public override UInt32 FetchRID(UInt32 portDevHandle, Boolean bRead)
        {
            UInt32 rid = 0;
            RETURN_CODE errorStatus = remoteLib.FetchRID(portDevHandle, bRead, ref rid);
            return rid;
        }

        /// <summary>
        /// Walks the capability list through ReadMmapRegisterDirect, with every address relative to
        /// baseOffset. The whole dword read at 0x34 is used as the first offset. At each entry, the
        /// low byte is compared with capabilityId and bits 8–15 become the next offset. For
        /// example, 0x34 → 0x40, and the value 0x00005005 there gives ID 5 and next 0x50. It
        /// returns baseOffset + offset on a match and 0 otherwise; offline reads return 0 and end
        /// the walk at once.
        /// </summary>
        public override UInt32 GetExtendedCapabilityOffset(UInt32 baseOffset, UInt32 capabilityId)
        {
            //The offset of the first capability is stored in the Offset 34h of the device
            //The capability id is stores at bits 0-7 and the double-word offset of the next
            //capability is stored in bits 8-15
            UInt32 offset, value;

            //Verify device is present
            value = ReadMmapRegisterDirect(baseOffset + 0x34);
            if (value == UInt32.MaxValue)
                return 0;

            //If offset is 0, there are no capabilities
            offset = value;
            while (offset != 0 && offset != UInt32.MaxValue)
            {
                value = ReadMmapRegisterDirect(baseOffset + offset);

                //Check capability ID
                UInt32 tmp = value & 0xFF;
                if (tmp == capabilityId)
                {
                    return (baseOffset + offset);
                }

                //Get the next double-word offset
                offset = (value >> 8) & 0xFF;
            }
            return 0;
        }

        /// <summary>
        /// Builds an AHB command with quad at bit 21, module at bit 17 and register at bit 8. For
        /// example, quad 1, module 2 and register 0x10 give 0x241000. The command is written to the
        /// station's control register, and the same register is then read back. A failed write
        /// returns UInt32.MaxValue, while a failed read throws. The result keeps only the low 8
        /// bits, so offline it is 0.
        /// </summary>
        public override UInt32 AHBReadMmapRegister(UInt32 quad, UInt32 module, UInt32 register, UInt32 stationBaseAddr)
        {
            UInt32 value = 0;
            ValidateDevice();

            //Compose Ahb access Registers
            UInt32 cmdReg = 0;
            cmdReg |= (quad << 21);      //quad
            cmdReg |= (module << 17);      //module
            cmdReg |= (register << 8);     //register
            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.MemWrite(devHandle, stationBaseAddr + PdeCommons.AHB_ACCESS_CONTROL_REG, cmdReg);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    return UInt32.MaxValue;
                }

                errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.MemRead(devHandle, stationBaseAddr + PdeCommons.AHB_ACCESS_CONTROL_REG, ref value);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    throw new PdeRegisterAccessException(Key.PciDeviceId, PdeCommons.AHB_ACCESS_CONTROL_REG, String.Format("Memory mapped read failed."));
                }
            }

            value &= 0xFF;
            return value;
        }

        /// <summary>
        /// Sets bit 23, masks the address to 9 bits at bit 8 and the data to 8 bits at bit 0. For
        /// example, quad 0, module 1, address 0x123 and value 0x1AB give 0x8323AB. The command is
        /// written once to the station's control register, and the caller gets no status.
        /// </summary>
        public override void AHBWriteMmapRegister(UInt32 quad, UInt32 module, UInt32 stationBaseAddr, UInt32 address, UInt32 value)
        {

            ValidateDevice();

            UInt32 cmdReg = 0;
            cmdReg |= 0x00800000;              //rw
            cmdReg |= (quad << 21);      //quad
            cmdReg |= (module << 17);      //module
            address &= 0x1ff;
            cmdReg |= (address << 8);     //register
            value &= 0xff;
            cmdReg |= value;                 //data

            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                RETURN_CODE errorStatus = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                errorStatus = remoteLib.MemWrite(devHandle, stationBaseAddr + PdeCommons.AHB_ACCESS_CONTROL_REG, cmdReg);
                if (errorStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {

                }
            }
        }

    }//class PdeRemDevice

}//namespace
