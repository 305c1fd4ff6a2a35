/*
 * Reports per-port counts of up and unused lanes by walking the bits of one lane status register
 * against a port-width table. It can also report a port with lanes up as fully down, based on
 * values read from that port's own registers. ConstructPortWidthMap fills the table for Pex8516,
 * Pex8532 or Pex8524 and must be called before getLaneStatusFields; with an empty table,
 * getLaneStatusFields returns an empty list. The station decides whether keys start at 0 or 8, but
 * the bit walk always starts at bit 0. Only on a Pex8532 does the walk jump from bit 8 to bit 16.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using PdeManager;
using PdeUtilities;
using PdeDeviceLib;

namespace EvriDex
{
    public class PdeVegaLaneStatusFactory : PecQueryLaneStatusFactory
    {
        /// <summary>
        /// Replaced by a new list on each getLaneStatusFields call, and that list is what the
        /// caller receives.
        /// </summary>
        private ArrayList statusList;
        /// <summary>
        /// Maps a port index to the lane width of its slot; keys start at 0 or 8 depending on
        /// station. Width 0 entries produce no row.
        /// </summary>
        private Dictionary<int, int> DevPortWidthMap;
        /// <summary>
        /// Offset from a port's base address of the register whose bits 23:20 must equal 6 before
        /// the presence register is read.
        /// </summary>
        private uint CAPABILITY_LIST_REGISTER = 0x68;
        /// <summary>
        /// Offset from a port's base address of the register whose bit 22 decides whether a port
        /// with lanes up is reported as all down.
        /// </summary>
        private uint PRESENCE_DETECT_REGISTER_ADDR = 0x80;

        public PdeVegaLaneStatusFactory()
        {
            DevPortWidthMap = new Dictionary<int, int>();
            statusList = new ArrayList();
        }

        /// <summary>
        /// Returns one LaneStatusRowFields per nonzero-width entry, in the table's enumeration
        /// order. currentPosition counts the bits consumed from linkStatusReg, and the lane loop,
        /// the Pex8532 jump and the trailing skip all keep it in step.
        /// </summary>
        public override ArrayList getLaneStatusFields(PdeDeviceKey deviceKey)
        {
            PdeDeviceManager virtDevMgr = PdeMgrFactory.GetFactory().DeviceManager;
            PdeDeviceProxy device = virtDevMgr.GetDevice(deviceKey, PdeDeviceAccessMode.REMOTE);
            PdeLaneStatusProperties propList = virtDevMgr.GetLaneStatusProperties((int)deviceKey.ChipDeviceId);

            // One read serves every port: each lane's bit reaches bit 0 by cumulative right
            // shifts, so ports are consumed in the order the enumerator yields them.
            uint linkStatusReg = device.ReadMmapRegisterDirect((uint)propList.RegisterAddress);
            statusList = new ArrayList();

            Dictionary<int, int>.Enumerator mapEnumerator = DevPortWidthMap.GetEnumerator();
            int currentPosition = 0;
            if (DevPortWidthMap != null)
            {
                while (mapEnumerator.MoveNext())
                {
                    int key = mapEnumerator.Current.Key;
                    int value = mapEnumerator.Current.Value;
                    if (DevPortWidthMap.ContainsKey(key) && (value > 0))
                    {
                        // Port registers lie PORT_WIDTH apart, and the capability and presence
                        // registers below are read at offsets from this same base.
                        uint baseAddr = (uint)(key * PdeCommons.PORT_WIDTH);
                        uint linkCtrlStatusRegAddr = baseAddr + LINK_STATUS_AND_CONTROL_REG_ADDR;
                        // Example: a read of 0x00800000 gives (0x00800000 & 0x3F00000) >> 20 = 8.
                        uint configWidth = device.ReadMmapRegisterDirect(linkCtrlStatusRegAddr); //Get configured lane width of this lane
                        configWidth = (configWidth & 0x3F00000) >> 20; //Lane width in bits 25:20 of LinkStatus reg 0x90

                        // Starts with the lanes the table gives beyond the configured width, so
                        // before the presence check numUp plus numDown equals the table width.
                        int numDown = value - (int)configWidth;  //Number of lanes not connected.
                        int numUp = 0;
                        for (int j = 0; j < configWidth; linkStatusReg = linkStatusReg >> 1, currentPosition++, j++)   //Number of lanes connected. Amount to shift to get near the status register for next lane
                        {
                            // On a Pex8532 only, eight extra shifts skip bits 8 to 15. Example:
                            // with PortCfg0x1600 and a configured width of 16, lanes 0 to 7 read
                            // bits 0 to 7 and lanes 8 to 15 read bits 16 to 23.
                            if ((int)deviceKey.PdeDevType == (int)PdeDeviceTypes.Pex8532 && currentPosition == 8)
                            {
                                linkStatusReg = linkStatusReg >> 8;
                                currentPosition = currentPosition + 8;
                            }
                            // A set bit counts the lane as up and a clear bit as down; the value
                            // is masked to one bit, so the default arm never runs.
                            switch ((int)linkStatusReg & 0x1)   //Check register bits corresponding to lane badge position for connectivity
                            {
                                case 0:
                                    numDown++;
                                    break;
                                case 1:
                                    numUp++;
                                    break;
                                default:
                                    break;
                            }
                        }
                        // Only ports with at least one lane up are checked further, since a port
                        // already all down has nothing to override.
                        if (numUp > 0)
                        {
                            uint vsecCapabilityReg = device.ReadMmapRegisterDirect(baseAddr + CAPABILITY_LIST_REGISTER);
                            // Keeps the 4-bit field at bits 23:20; only the value 6 leads on to
                            // the presence read.
                            vsecCapabilityReg = (vsecCapabilityReg & 0xF00000) >> 20;
                            if (vsecCapabilityReg == 6)
                            {
                                uint presenceDetect = device.ReadMmapRegisterDirect(baseAddr + PRESENCE_DETECT_REGISTER_ADDR);
                                // 2 to the power 22, cast to uint, is 0x400000, a mask for bit 22
                                // alone.
                                uint mask = (uint)Math.Pow(2, 22);
                                uint slotBit = (presenceDetect & mask) >> 22;
                                // A clear bit 22 overrides the lane bits: numUp becomes 0 and
                                // numDown becomes the configured width. Example: a configured
                                // width of 4 with three lanes up is reported as 0 up and 4 unused.
                                if (slotBit == 0)
                                {
                                    numUp = 0;
                                    numDown = (int)configWidth;
                                }
                            }
                        }
                        // The row records the table key, which for a non-STATION0 table starts at
                        // 8 rather than 0.
                        LaneStatusRowFields row = new LaneStatusRowFields();
                        row.portNum = key;
                        row.numUp = numUp;
                        row.numUnused = numDown;
                        statusList.Add(row);

                        // Skips the unconfigured lanes' bits in one shift so the next port starts
                        // at its own first bit. Example: a table width of 8 with a configured
                        // width of 4 shifts 4 more bits, moving currentPosition from 4 to 8.
                        int numToShift = value - (int)configWidth;
                        linkStatusReg = linkStatusReg >> numToShift;
                        currentPosition = currentPosition + numToShift;
                    }
                }
            }
            return statusList;
        }

        /// <summary>
        /// Adds entries with Dictionary.Add, so calling it again with overlapping keys throws
        /// ArgumentException. An unlisted device type adds nothing. An unsupported configuration
        /// for a listed device throws PdeUnknownPortConfigException with the configuration's
        /// numeric value.
        /// </summary>
        public void ConstructPortWidthMap(PdeDeviceTypes deviceNum, STATIONS station, PecTypes.PecVegaPortConfig portConfigInt)
        {
            int nextIndex;
            switch(deviceNum)
            {
                // Each configuration gives four entries, keyed 0 to 3 for STATION0 and 8 to 11 for
                // any other station.
                case PdeDeviceTypes.Pex8516:
                    if (station == STATIONS.STATION0)
                    {
                        nextIndex = 0;
                    }
                    else
                    {
                        nextIndex = 8;
                    }
                    switch(portConfigInt)
                    {
                        case PecTypes.PecVegaPortConfig.PortCfg0x4444:
                            DevPortWidthMap.Add(nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 4);                            
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x1600:
                            // One port takes all 16 lanes, and the other three keys get width 0
                            // and produce no rows.
                            DevPortWidthMap.Add(nextIndex, 16);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8800:
                            DevPortWidthMap.Add(nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8440:
                            DevPortWidthMap.Add(nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8422:
                            DevPortWidthMap.Add(nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8224:
                            DevPortWidthMap.Add(nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8242:
                            DevPortWidthMap.Add(nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            break;
                        default:
                            throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
                    }
                    break;
                // Keys start as for Pex8516, but PortCfg0x4444 and PortCfg0x8800 add only two
                // entries on STATION0.
                case PdeDeviceTypes.Pex8532:
                    if (station == STATIONS.STATION0)
                    {
                        nextIndex = 0;
                    }
                    else
                    {
                        nextIndex = 8;
                    }
                    switch(portConfigInt)
                    {
                        case PecTypes.PecVegaPortConfig.PortCfg0x4444:
                            // STATION0 gets keys 0 and 1 only; other stations get keys 8 to 11.
                            if (station == STATIONS.STATION0)
                            {
                                DevPortWidthMap.Add(nextIndex, 4);
                                DevPortWidthMap.Add(++nextIndex, 4);
                            }
                            else
                            {
                                DevPortWidthMap.Add(nextIndex, 4);
                                DevPortWidthMap.Add(++nextIndex, 4);
                                DevPortWidthMap.Add(++nextIndex, 4);
                                DevPortWidthMap.Add(++nextIndex, 4);                                
                            }
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x1600:
                            DevPortWidthMap.Add(nextIndex, 16);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8800:
                            // STATION0 gets key 0 at width 8 and key 1 at width 0; other stations
                            // get four keys from 8.
                            if(station == STATIONS.STATION0)
                            {
                                DevPortWidthMap.Add(nextIndex, 8);
                                DevPortWidthMap.Add(++nextIndex, 0);
                            }
                            else
                            {
                                DevPortWidthMap.Add(nextIndex, 8);
                                DevPortWidthMap.Add(++nextIndex, 8);
                                DevPortWidthMap.Add(++nextIndex, 0);
                                DevPortWidthMap.Add(++nextIndex, 0);
                            }
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8440:
                            DevPortWidthMap.Add(nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8422:
                            DevPortWidthMap.Add(nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8224:
                            DevPortWidthMap.Add(nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8242:
                            DevPortWidthMap.Add(nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            break;
                        default:
                            throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
                    }
                    break;
                // The station is not consulted and keys always start at 0. PortCfg0x1600 has no
                // case here, so it throws.
                case PdeDeviceTypes.Pex8524:
                    nextIndex = 0;
                    switch (portConfigInt)
                    {
                        case PecTypes.PecVegaPortConfig.PortCfg0x4444:
                            DevPortWidthMap.Add(nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 4);                            
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8800:
                            // Example: ports 0 and 1 get width 8, and ports 2 and 3 get width 0,
                            // so only ports 0 and 1 produce rows.
                            DevPortWidthMap.Add(nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8440:
                            DevPortWidthMap.Add(nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8422:
                            DevPortWidthMap.Add(nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8224:
                            DevPortWidthMap.Add(nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            break;
                        case PecTypes.PecVegaPortConfig.PortCfg0x8242:
                            DevPortWidthMap.Add(nextIndex, 8);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            break;
                        default:
                            throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
                    }                        
                    break;
            }
        }
    }
}
