/*
 * Reports per-port lane counts for switch devices of several types. ConstructPortWidthMap encodes
 * a table that chooses a starting port and a set of lane widths from the device type, station,
 * port configuration and, for one type, a port mode. getLaneStatusFields walks the resulting map,
 * reads each port's link status register remotely, and compares the lanes up with the configured
 * width. The map must be built before the query, the map is never cleared, and each query clears
 * and refills the same result list.
 */
using System.Collections.Generic;
using System.Collections;
using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
    public class PdeDenebLaneStatusFactory : PecQueryLaneStatusFactory
    {
    
        /// <summary>
        /// Every query returns this same list after clearing it, so earlier results are overwritten
        /// in place.
        /// </summary>
        protected ArrayList statusList;
        /// <summary>
        /// Maps port number to configured width; zero-width entries mark ports that exist in the
        /// configuration but report nothing.
        /// </summary>
        protected Dictionary<int, int> DevPortWidthMap;

        public PdeDenebLaneStatusFactory()
        {
            statusList = new ArrayList();
            DevPortWidthMap = new Dictionary<int, int>();
        }

        /// <summary>
        /// Gives one row per positive-width map entry, in dictionary enumeration order. With an
        /// empty map it returns an empty list without register reads.
        /// </summary>
        public override ArrayList getLaneStatusFields(PdeDeviceLib.PdeDeviceKey deviceKey)
        {
            if (statusList != null && statusList.Count > 0)
            {
                statusList.Clear();
            }

            PdeDeviceManager deviceManager = PdeMgrFactory.GetFactory().DeviceManager;

            PdeDeviceProxy device = deviceManager.GetDevice(deviceKey, PdeDeviceAccessMode.REMOTE);
            Dictionary<int, int>.Enumerator keyEnum = DevPortWidthMap.GetEnumerator();
            if (DevPortWidthMap != null)
            {
                while (keyEnum.MoveNext())
                {
                    KeyValuePair<int, int> kvp = keyEnum.Current;
                    int portNum = kvp.Key;
                    int portWidth = keyEnum.Current.Value;
                    if (DevPortWidthMap.ContainsKey(portNum) && portWidth > 0)
                    {

                        // get the lane status
                        uint offsetAddr = (uint)portNum * PdeCommons.PORT_WIDTH;
                        uint addr = offsetAddr + PecQueryLaneStatusFactory.LINK_STATUS_AND_CONTROL_REG_ADDR;
                        uint laneStatusReg = device.ReadMmapRegisterDirect(addr);
                        // Keeps bits 20 to 25; for example a raw 0x00200000 gives 2 lanes up.
                        laneStatusReg = (laneStatusReg & 0x3F00000) >> 20;

                        // Not clamped: a x4 port reporting 2 gives 2 up and 2 unused, and a
                        // reading above the width gives a negative unused count.
                        int numUnused = (int)portWidth - (int)laneStatusReg;
                        int numUp = (int)laneStatusReg;
                        // Filled without new, so the row is a value type and the list stores a
                        // boxed copy.
                        LaneStatusRowFields newRow;
                        newRow.portNum = portNum;
                        newRow.numUp = numUp;
                        newRow.numUnused = numUnused;
                        statusList.Add(newRow);
                    }
                }
            }

            return statusList;
        }

        /// <summary>
        /// Adds entries with Dictionary.Add, so calling again with a port already in the map throws
        /// ArgumentException. Device types without a case, and portMode values other than 0 or 1
        /// for Pex8632, add nothing and throw nothing. Every unknown configuration on a handled
        /// path throws PdeUnknownPortConfigException before adding anything.
        /// </summary>
        public virtual void ConstructPortWidthMap(PdeDeviceTypes deviceNum, STATIONS station, PecTypes.PecDenebPortConfig portConfigInt, uint portMode)
        {
            // Default start port for stations not named in a branch; several branches move it to
            // 4, 5 or 8.
            int portIndex = 0;
            switch (deviceNum)
            {
                case PdeDeviceTypes.Pex8612:
                        // STATION1 accepts only PortCfg11, which gives a single x4 port at 5.
                        if (station == STATIONS.STATION1)
                        {
                            portIndex = 5;
                            switch (portConfigInt)
                            {
                                case PecTypes.PecDenebPortConfig.PortCfg11:
                                    DevPortWidthMap.Add(portIndex, 4);
                                    break;
                                default:
                                    throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
                            }
                        }
                        else
                        {
                            // Any station other than STATION1 starts at 0. PortCfg00 gives 0:4 and
                            // 1:4, and PortCfg10 gives 0:8.
                            switch (portConfigInt)
                            {
                                case PecTypes.PecDenebPortConfig.PortCfg00:
                                    DevPortWidthMap.Add(portIndex, 4);
                                    DevPortWidthMap.Add(++portIndex, 4);
                                    break;
                                case PecTypes.PecDenebPortConfig.PortCfg10:
                                    DevPortWidthMap.Add(portIndex, 8);
                                    break;
                                default:
                                    throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
                            }
                        }
                        break;
                case PdeDeviceTypes.Pex8624:
                        if (station == STATIONS.STATION1)
                        {
                            portIndex = 5;
                        }
                        else if (station == STATIONS.STATION2)
                        {
                            portIndex = 8;
                        }
                        // Start is 5 for STATION1, 8 for STATION2 and 0 otherwise. PortCfg00 and
                        // PortCfg11 both give two x4 ports, so STATION2 with PortCfg00 gives 8:4
                        // and 9:4.
                        switch (portConfigInt)
                        {
                            case PecTypes.PecDenebPortConfig.PortCfg00:
                            case PecTypes.PecDenebPortConfig.PortCfg11:
                                DevPortWidthMap.Add(portIndex, 4);
                                DevPortWidthMap.Add(++portIndex, 4);
                                break;
                            case PecTypes.PecDenebPortConfig.PortCfg10:
                                DevPortWidthMap.Add(portIndex, 8);
                                break;
                            default:
                                throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
                        }
                        break;
                case PdeDeviceTypes.Pex8632:
                        // Port mode 1 splits the lanes differently from port mode 0, and the two
                        // modes accept different configurations.
                        if (portMode == 1)
                        {
                            if (station == STATIONS.STATION1)
                            {
                                portIndex = 4;
                            }
                            else if (station == STATIONS.STATION2)
                            {
                                // STATION2 adds four x2 ports, 8 to 11, whatever the
                                // configuration. The break here leaves the device switch, so the
                                // configuration switch below is skipped.
                                portIndex = 8;
                                DevPortWidthMap.Add(portIndex, 2);
                                DevPortWidthMap.Add(++portIndex, 2);
                                DevPortWidthMap.Add(++portIndex, 2);
                                DevPortWidthMap.Add(++portIndex, 2);
                                break;
                            }
                            // STATION1 starts at 4 and any other station at 0. PortCfg00 at
                            // STATION1 gives 4:4, 5:4, 6:2 and 7:2, while PortCfg01, 10 and 11
                            // give 4:8, 5:2, 6:2 and 7:0.
                            switch (portConfigInt)
                            {
                                case PecTypes.PecDenebPortConfig.PortCfg00:
                                    DevPortWidthMap.Add(portIndex, 4);
                                    DevPortWidthMap.Add(++portIndex, 4);
                                    DevPortWidthMap.Add(++portIndex, 2);
                                    DevPortWidthMap.Add(++portIndex, 2);
                                    break;
                                case PecTypes.PecDenebPortConfig.PortCfg01:
                                case PecTypes.PecDenebPortConfig.PortCfg10:
                                case PecTypes.PecDenebPortConfig.PortCfg11:
                                    DevPortWidthMap.Add(portIndex, 8);
                                    DevPortWidthMap.Add(++portIndex, 2);
                                    DevPortWidthMap.Add(++portIndex, 2);
                                    DevPortWidthMap.Add(++portIndex, 0);
                                    break;
                                default:
                                    throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
                            }
                        }
                        else if (portMode == 0)
                        {
                            // In port mode 0, STATION2 leaves the map unchanged and nothing is
                            // thrown.
                            if (station == STATIONS.STATION2)
                            {
                                break;
                            }
                            if (station == STATIONS.STATION1)
                            {
                                portIndex = 4;
                            }
                            // Each configuration fills four consecutive ports whose widths add up
                            // to 16. For example, PortCfg11 at STATION1 gives 4:8, 5:4, 6:4 and
                            // 7:0.
                            switch (portConfigInt)
                            {
                                case PecTypes.PecDenebPortConfig.PortCfg00:
                                    DevPortWidthMap.Add(portIndex, 4);
                                    DevPortWidthMap.Add(++portIndex, 4);
                                    DevPortWidthMap.Add(++portIndex, 4);
                                    DevPortWidthMap.Add(++portIndex, 4);
                                    break;
                                case PecTypes.PecDenebPortConfig.PortCfg01:
                                    DevPortWidthMap.Add(portIndex, 16);
                                    DevPortWidthMap.Add(++portIndex, 0);
                                    DevPortWidthMap.Add(++portIndex, 0);
                                    DevPortWidthMap.Add(++portIndex, 0);
                                    break;
                                case PecTypes.PecDenebPortConfig.PortCfg10:
                                    DevPortWidthMap.Add(portIndex, 8);
                                    DevPortWidthMap.Add(++portIndex, 8);
                                    DevPortWidthMap.Add(++portIndex, 0);
                                    DevPortWidthMap.Add(++portIndex, 0);
                                    break;
                                case PecTypes.PecDenebPortConfig.PortCfg11:
                                    DevPortWidthMap.Add(portIndex, 8);
                                    DevPortWidthMap.Add(++portIndex, 4);
                                    DevPortWidthMap.Add(++portIndex, 4);
                                    DevPortWidthMap.Add(++portIndex, 0);
                                    break;
                                default:
                                    throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
                            }
                        }
                        break;
                case PdeDeviceTypes.Pex8616:
                        // Only STATION1 moves the start, to 5. PortCfg00 and PortCfg11 give two x4
                        // ports, and PortCfg10 gives one x8.
                        if (station == STATIONS.STATION1)
                        {
                            portIndex = 5;
                        }
                        switch (portConfigInt)
                        {
                            case PecTypes.PecDenebPortConfig.PortCfg00:
                            case PecTypes.PecDenebPortConfig.PortCfg11:
                                DevPortWidthMap.Add(portIndex, 4);
                                DevPortWidthMap.Add(++portIndex, 4);
                                break;
                            case PecTypes.PecDenebPortConfig.PortCfg10:
                                DevPortWidthMap.Add(portIndex, 8);
                                break;
                            default:
                                throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
                        }   
                    break;
                case PdeDeviceTypes.Pex8647:
                    if (station == STATIONS.STATION1)
                    {
                        portIndex = 4;
                    }
                    else if (station == STATIONS.STATION2)
                    {
                        portIndex = 8;
                    }

                    // Accepts only PortCfg01, which gives one x16 port at 4, 8 or 0 depending on
                    // the station.
                    switch (portConfigInt)
                    {
                        case PecTypes.PecDenebPortConfig.PortCfg01:
                            DevPortWidthMap.Add(portIndex, 16);
                            break;
                        default:
                            throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
                    }
                    break;
                case PdeDeviceTypes.Pex8648:
                    if (station == STATIONS.STATION1)
                    {
                        portIndex = 4;
                    }
                    else if (station == STATIONS.STATION2)
                    {
                        portIndex = 8;
                    }

                    // Each configuration fills four ports from the station's start with widths
                    // that add up to 16. PortCfg10 at STATION2 gives 8:8, 9:8, 10:0 and 11:0.
                    switch (portConfigInt)
                    {
                        case PecTypes.PecDenebPortConfig.PortCfg01:
                            DevPortWidthMap.Add(portIndex, 16);
                            DevPortWidthMap.Add(++portIndex, 0);
                            DevPortWidthMap.Add(++portIndex, 0);
                            DevPortWidthMap.Add(++portIndex, 0);
                            break;
                        case PecTypes.PecDenebPortConfig.PortCfg00:
                            DevPortWidthMap.Add(portIndex, 4);
                            DevPortWidthMap.Add(++portIndex, 4);
                            DevPortWidthMap.Add(++portIndex, 4);
                            DevPortWidthMap.Add(++portIndex, 4);
                            break;
                        case PecTypes.PecDenebPortConfig.PortCfg10:
                            DevPortWidthMap.Add(portIndex, 8);
                            DevPortWidthMap.Add(++portIndex, 8);
                            DevPortWidthMap.Add(++portIndex, 0);
                            DevPortWidthMap.Add(++portIndex, 0);
                            break;
                        case PecTypes.PecDenebPortConfig.PortCfg11:
                            DevPortWidthMap.Add(portIndex, 8);
                            DevPortWidthMap.Add(++portIndex, 4);
                            DevPortWidthMap.Add(++portIndex, 4);
                            DevPortWidthMap.Add(++portIndex, 0);
                            break;
                        default:
                            throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
                    }
                    break;
            }
        }
    }
}
