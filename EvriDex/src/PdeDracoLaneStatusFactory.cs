/*
 * Reports per-port lane counts for a device whose proxy is treated as a PdeCygnusRemDevice. With
 * the active management port enabled or in base mode, ports and widths come from a map that
 * ConstructPortWidthMap loads by key from the port-configuration manager. Otherwise the device
 * reports its active ports, and each width is read from the link capability register. Both paths
 * take the lanes up from the link status register and fill one shared list that each query clears
 * and returns.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
    public class PdeDracoLaneStatusFactory : PecQueryLaneStatusFactory
    {

        /// <summary>
        /// The last configuration passed to ConstructPortWidthMap, as a raw number; 0 before the
        /// first call.
        /// </summary>
        private uint portConfigInt;
        
        /// <summary>
        /// The same instance is returned by every query and is cleared each time.
        /// </summary>
        protected ArrayList statusList;
        protected Dictionary<int, int> DevPortWidthMap;
        protected PdePortConfigObj[] portConfigArr;

        public PdeDracoLaneStatusFactory()
        {
            statusList = new ArrayList();
            DevPortWidthMap = new Dictionary<int, int>();
        }

        public override ArrayList getLaneStatusFields(PdeDeviceLib.PdeDeviceKey deviceKey)
        {
            if (statusList != null && statusList.Count > 0)
            {
                statusList.Clear();
            }

            PdeDeviceManager deviceManager = PdeMgrFactory.GetFactory().DeviceManager;

            PdeDeviceProxy device = deviceManager.GetDevice(deviceKey, PdeDeviceAccessMode.REMOTE);
            // Either flag selects the map-driven path; a proxy of any other type makes the cast
            // throw InvalidCastException.
            if (((PdeCygnusRemDevice)device).ActiveMgmtPortEnabled || ((PdeCygnusRemDevice)device).BaseMode)
            {
                // Entries with width 0 are skipped, and an empty map yields an empty list.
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
                            // Bits 20 to 25 hold the lanes up, a value from 0 to 63.
                            laneStatusReg = (laneStatusReg & 0x3F00000) >> 20;

                            int numUnused = (int)portWidth - (int)laneStatusReg;
                            int numUp = (int)laneStatusReg;
                            LaneStatusRowFields newRow;
                            newRow.portNum = portNum;
                            newRow.numUp = numUp;
                            newRow.numUnused = numUnused;
                            statusList.Add(newRow);
                        }
                    }
                }
            }
            else
            {
                // The map is not consulted here, so this branch does not depend on
                // ConstructPortWidthMap having run.
                List<int> portNumArr = device.GetActivePortNumbersPci();
                for (int i = 0; i < portNumArr.Count; i++)
                {
                    int portNum = portNumArr[i];                 
                    UInt32 offsetAddr = (UInt32)portNum * PdeCommons.PORT_WIDTH;

                    // get the lane status
                    uint addr = offsetAddr + PecQueryLaneStatusFactory.LINK_STATUS_AND_CONTROL_REG_ADDR;
                    uint laneStatusReg = device.ReadMmapRegisterDirect(addr);
                    laneStatusReg = (laneStatusReg & 0x3F00000) >> 20;

                    uint capabReg = device.ReadMmapRegisterDirect(offsetAddr + PecQueryLaneStatusFactory.LINK_CAPABILITY_REG_ADDR);
                    // Bits 4 to 9 of the capability register give the width. A raw 0x40 gives 4,
                    // and a status field of 1 then gives 1 up and 3 unused.
                    capabReg = (capabReg & 0x3F0) >> 4;

                    // Not clamped: a status value above the capability gives a negative unused
                    // count.
                    int numUnused = (int)capabReg - (int)laneStatusReg;
                    int numUp = (int)laneStatusReg;
                    LaneStatusRowFields newRow;
                    newRow.portNum = portNum;
                    newRow.numUp = numUp;
                    newRow.numUnused = numUnused;
                    statusList.Add(newRow);
                }
            }
            return statusList;
        }

        public uint GetPortConfigInt()
        {
            return portConfigInt;
        }

        /// <summary>
        /// The key joins the device value in hex, the configuration in decimal and the station, so
        /// 0x2B, 3 and 0 give "2B:3:0". The configuration value is saved before the lookup and
        /// stays saved even if the lookup throws.
        /// </summary>
        public virtual void ConstructPortWidthMap(PdeDeviceTypes deviceNum, PecTypes.PecDracoPortConfig portConfigInt, byte station)
        {
            this.portConfigInt = (uint)portConfigInt;
            string key = ((uint)deviceNum).ToString("X") + ":" + ((uint)portConfigInt).ToString() + ":" + station.ToString();
            portConfigArr = (PdePortConfigObj[])PdeMgrFactory.GetFactory().PortCfgMgr.GetObjectByKey(key);
            // If the manager has no entry, or an empty one, the call throws
            // PdeUnknownPortConfigException and no ports are added.
            if (portConfigArr == null || portConfigArr.GetLength(0) == 0)
            {
                throw new PdeUnknownPortConfigException("Unknown port config {" + ((uint)portConfigInt).ToString() + "} for this device");
            }
            for (int index = 0; index < portConfigArr.Length; index++)
            {
                // A repeated port number, whether from the array or from an earlier call, causes
                // Dictionary.Add to throw ArgumentException.
                DevPortWidthMap.Add((int)portConfigArr[index].PortNum, portConfigArr[index].Width);
            }
        }
    }
}
