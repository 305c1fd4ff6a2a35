/*
 * Reports per-port lane counts for one switch device. ConstructPortWidthMap first fills a
 * port-to-width map from the device type, station and port configuration. getLaneStatusFields then
 * walks that map, reads each port's link status register through remote access and turns the field
 * into counts of lanes up and unused. Both the map and the result list are instance state, so the
 * map must be built before querying, and every query clears and refills the same list object.
 */
using System.Collections.Generic;
using System.Collections;
using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
    public class PdeAltairLaneStatusFactory : PecQueryLaneStatusFactory
    {
  
        /// <summary>
        /// Each query clears this list and returns this same instance, so a reference kept from an
        /// earlier call shows the newest rows.
        /// </summary>
        protected ArrayList statusList;
        /// <summary>
        /// Maps port number to configured lane width; a width of 0 keeps the port in the
        /// configuration but produces no status row.
        /// </summary>
        protected Dictionary<int, int> DevPortWidthMap;

        public PdeAltairLaneStatusFactory()
        {
            statusList = new ArrayList();
            DevPortWidthMap = new Dictionary<int, int>();
        }

        /// <summary>
        /// Yields one row for each map entry with a positive width, in dictionary enumeration
        /// order. An empty map returns an empty list without reading any register.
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
                        // Each port has its own register block: port 2 reads at 2 * PORT_WIDTH
                        // plus the link status offset.
                        uint addr = offsetAddr + PecQueryLaneStatusFactory.LINK_STATUS_AND_CONTROL_REG_ADDR;
                        uint laneStatusReg = device.ReadMmapRegisterDirect(addr);
                        // Keeps bits 20 to 25, a 6-bit value from 0 to 63; a raw value of
                        // 0x00400000 gives 4.
                        laneStatusReg = (laneStatusReg & 0x3F00000) >> 20;

                        // The count is not clamped: width 8 with a field of 4 gives 4 up and 4
                        // unused, and a field above the width gives a negative unused count.
                        int numUnused = (int)portWidth - (int)laneStatusReg;
                        int numUp = (int)laneStatusReg;
                        // The row is filled field by field without new, so it is a value type, and
                        // the ArrayList holds a boxed copy of it.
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
        /// Only adds to the map and never clears it. A second call that reaches a port already
        /// present makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public virtual void ConstructPortWidthMap(PdeDeviceTypes deviceNum, STATIONS station, PecTypes.PecAltairPortConfig portConfigInt)
        {
            // Ports start at 0, or at 8 for STATION1; STATION2 moves the start to 12 only in the
            // device cases that test it below.
            int index = 0;
            if (station == STATIONS.STATION1)
            {
                index = 8;
            }
            switch (deviceNum)
            {
                case PdeDeviceTypes.Pex8525:
                case PdeDeviceTypes.Pex8533:
                case PdeDeviceTypes.Pex8548:
                    if (station == STATIONS.STATION2)
                    {
                        index = 12;
                    }
                    // Every known configuration adds three consecutive ports. With STATION1 and
                    // PortCfg0x844 the map gets 8:8, 9:4 and 10:4.
                    switch (portConfigInt)
                    {
                        case PecTypes.PecAltairPortConfig.PortCfg0x844:
                        case PecTypes.PecAltairPortConfig.PortCfgDefault1:
                        case PecTypes.PecAltairPortConfig.PortCfgDefault2:
                        case PecTypes.PecAltairPortConfig.PortCfgDefault3:
                        case PecTypes.PecAltairPortConfig.PortCfgDefault4:
                        case PecTypes.PecAltairPortConfig.PortCfgDefault5:
                        case PecTypes.PecAltairPortConfig.PortCfgDefault6:
                            DevPortWidthMap.Add(index, 8);
                            DevPortWidthMap.Add(++index, 4);
                            DevPortWidthMap.Add(++index, 4);
                            break;
                        case PecTypes.PecAltairPortConfig.PortCfg0x16:
                            // One x16 port followed by two zero-width ports, which the query
                            // skips.
                            DevPortWidthMap.Add(index, 16);
                            DevPortWidthMap.Add(++index, 0);
                            DevPortWidthMap.Add(++index, 0);
                            break;
                        case PecTypes.PecAltairPortConfig.PortCfg0x88:
                            DevPortWidthMap.Add(index, 8);
                            DevPortWidthMap.Add(++index, 8);
                            DevPortWidthMap.Add(++index, 0);
                            break;
                        default:    // Not Defined or Unknown portCfg 
                            // An unrecognised configuration throws with its numeric value before
                            // any entry is added for this call.
                            throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
                    }
                    break;
                case PdeDeviceTypes.Pex8547:
                    if (station == STATIONS.STATION2)
                    {
                        index = 12;
                    }
                    // One x16 port at 0, 8 or 12. Device types not listed in this switch add
                    // nothing and do not throw.
                    DevPortWidthMap.Add(index, 16);
                    break;
            }
        }
    }
}
