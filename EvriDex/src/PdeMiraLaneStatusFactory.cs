/*
 * Reports per-port lane counts for a device from the port information the device proxy supplies,
 * rather than from register reads. A device in legacy endpoint mode yields a single row for its
 * own port. Otherwise each entry in the proxy's port map is matched to the device key or to a
 * subordinate key, and its port information is fetched again through that key's handle.
 * ConstructPortWidthMap separately loads port widths and the raw configuration by key from the
 * port-configuration manager.
 */
using System.Collections.Generic;
using System.Collections;
using PdeDeviceLib;
using PdeManager;
using TorraZo;
using PdeUtilities;

namespace EvriDex
{
    public class PdeMiraLaneStatusFactory : PecQueryLaneStatusFactory
    {

        /// <summary>
        /// Raw configuration value from the last ConstructPortWidthMap call, or 0 before any call.
        /// </summary>
        private uint portConfigInt;
        
        /// <summary>
        /// Cleared and refilled on each query and returned as the same instance.
        /// </summary>
        protected ArrayList statusList;
        protected Dictionary<int, int> DevPortWidthMap;
        protected PdePortConfigObj[] portConfigArr;

        public PdeMiraLaneStatusFactory()
        {
            statusList = new ArrayList();
            DevPortWidthMap = new Dictionary<int, int>();
        }

        public override ArrayList getLaneStatusFields(PdeDeviceKey deviceKey)
        {
            if (statusList != null && statusList.Count > 0)
            {
                statusList.Clear();
            }
            
            PdeDeviceManager deviceManager = PdeMgrFactory.GetFactory().DeviceManager;

			PdeDeviceProxy device = deviceManager.GetDevice(deviceKey, PdeDeviceAccessMode.REMOTE);
            Dictionary<int, int>.Enumerator keyEnum = DevPortWidthMap.GetEnumerator();

            // A legacy endpoint gives exactly one row, built from the port information fetched
            // with the device's own handle.
            if (device.Key.BritetorKey.DeviceMode == PORT_TYPE.BRITETOR_LEGACY_ENDPOINT)
            {
                PdePortInfo portInfo = device.GetPortInfo((uint)device.Key.DeviceHandle, true);
                // Maximum minus current link width. For example, a max of 8 and a current width of
                // 4 gives 4 up and 4 unused.
                int numUnused = portInfo.MaxLinkWidth - portInfo.LinkWidth;
                int numUp = portInfo.LinkWidth;

                LaneStatusRowFields newRow;
                newRow.portNum = portInfo.PortNumber;
                newRow.numUp = numUp;
                newRow.numUnused = numUnused;
                statusList.Add(newRow);
            }
            else
            {
                // Gives one row per entry in the proxy's port map, with the row's port number
                // taken from the map key rather than from the refreshed information.
                foreach (KeyValuePair<int, PdePortInfo> portInfoKvp in device.PortInforMap)
                {

                    int portNumInt = portInfoKvp.Key;
                    PdePortInfo portInfo = portInfoKvp.Value;


                    PdeDeviceKey[] keyArray = device.Key.SubordinateKeys;
                    PdeDeviceKey subKey;
                    // check whether we need to use the main device key or a subordinate key
                    if (portInfo.Bus == device.Key.PciBus &&
                        portInfo.Function == device.Key.PciFunction &&
                        portInfo.Slot == device.Key.PciSlot
                        )
                    {
                        subKey = deviceKey;
                    }
                    else
                    {
                        subKey = PdeDeviceUtil.DetermineSubKey(portInfo, keyArray);
                    }
                    // refresh port information
                    portInfo = device.GetPortInfo((uint)subKey.DeviceHandle, true);
                    int numUnused = portInfo.MaxLinkWidth - portInfo.LinkWidth;
                    int numUp = portInfo.LinkWidth;

                    LaneStatusRowFields newRow;
                    newRow.portNum = portNumInt;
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
        /// The key is the device value in hex, the configuration in decimal and the station, joined
        /// by colons. The configuration is stored first, so it changes even when the lookup fails
        /// and the call throws.
        /// </summary>
        public virtual void ConstructPortWidthMap(PdeDeviceTypes deviceNum, PecTypes.PecDenebPortConfig portConfigInt, byte station)
        {
            this.portConfigInt = (uint)portConfigInt;
            string key = ((uint)deviceNum).ToString("X") + ":" + ((uint)portConfigInt).ToString() + ":" + station.ToString();
            portConfigArr = (PdePortConfigObj[])PdeMgrFactory.GetFactory().PortCfgMgr.GetObjectByKey(key);
            // A missing or empty lookup result throws PdeUnknownPortConfigException.
            if (portConfigArr == null || portConfigArr.GetLength(0) == 0)
            {
                throw new PdeUnknownPortConfigException("Unknown port config {" + ((uint)portConfigInt).ToString() + "} for this device");
            }
            for (int index = 0; index < portConfigArr.Length; index++)
            {
                // Dictionary.Add throws ArgumentException on a port number that is already
                // present.
                DevPortWidthMap.Add((int)portConfigArr[index].PortNum, portConfigArr[index].Width);
            }
        }
    }
}
