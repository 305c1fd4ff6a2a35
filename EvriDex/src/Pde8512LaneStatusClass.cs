/*
 * Reports, for one device, how many lanes of each port are up and how many are unused. It does
 * this by walking the bits of one lane status register against a table of port widths.
 * ConstructPortWidthMap fills that table from a port configuration and must run first; with an
 * empty table getLaneStatusFields returns an empty list. For each port with a nonzero width,
 * getLaneStatusFields reads the port's configured width and consumes that many bits. It then skips
 * the bits of the port's remaining lanes, so the next port starts on its own bits. The walk jumps
 * from bit position 4 straight to 8.
 */
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using PdeUtilities;
using PdeManager;
using PdeDeviceLib;

namespace EvriDex
{
    public class Pde8512LaneStatusClass : PecQueryLaneStatusFactory
    {
        /// <summary>
        /// Replaced by a new list on every getLaneStatusFields call, and that list is what the
        /// caller receives.
        /// </summary>
        private ArrayList statusList;
        /// <summary>
        /// Maps a port index to the lane width of that port's slot. Entries with width 0 are passed
        /// over when counting.
        /// </summary>
        private Dictionary<int, int> DevPortWidthMap;

        public Pde8512LaneStatusClass()
        {
            statusList = new ArrayList();
            DevPortWidthMap = new Dictionary<int, int>();
        }

        /// <summary>
        /// Returns one LaneStatusRowFields per table entry with a nonzero width. currentPosition
        /// counts the bits consumed from linkStatusReg, so every shift in both inner loops must
        /// advance it too.
        /// </summary>
        public override ArrayList getLaneStatusFields(PdeDeviceKey deviceKey)
        {
            statusList = new ArrayList();
            PdeDeviceManager deviceMgr = PdeMgrFactory.GetFactory().DeviceManager;
            PdeDeviceProxy device = deviceMgr.GetDevice(deviceKey, PdeDeviceAccessMode.REMOTE);

            PdeLaneStatusProperties allProps = deviceMgr.GetLaneStatusProperties((int)deviceKey.ChipDeviceId);
            // Read only once; each lane's bit is brought down to bit 0 by cumulative right shifts,
            // so ports are taken in the order the enumerator yields them.
            uint linkStatusReg = device.ReadMmapRegisterDirect((uint)allProps.RegisterAddress);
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
                        // Each port's registers lie PORT_WIDTH apart, so the port index scales to
                        // that port's base address.
                        uint baseAddr = (uint)(key * PdeCommons.PORT_WIDTH);
                        uint linkCtrlStatusRegAddr = baseAddr + LINK_STATUS_AND_CONTROL_REG_ADDR;
                        uint configWidth = device.ReadMmapRegisterDirect(linkCtrlStatusRegAddr); //Get configured lane width of this lane
                        // Example: a read of 0x00400000 gives 0x400000 after the mask and 4 after
                        // the shift.
                        configWidth = (configWidth & 0x3F00000) >> 20; //Lane width in bits 25:20 of LinkStatus reg 0x90

                        // Lanes the table gives the port beyond its configured width count as
                        // unused before any bit is tested.
                        int numDown = value - (int)configWidth;  //Number of lanes not connected.
                        int numUp = 0;
                        for (int j = 0; j < configWidth; linkStatusReg = linkStatusReg >> 1, currentPosition++, j++)   //Number of lanes connected. Amount to shift to get near the status register for next lane
                        {
                            // Before the lane at position 4 is tested, four extra shifts move the
                            // walk to position 8, so bits 4 to 7 are passed over. After that
                            // currentPosition never equals 4 again in this call.
                            if (currentPosition == 4)
                            {
                                for (; currentPosition < 8; currentPosition++)
                                {
                                    linkStatusReg = linkStatusReg >> 1;
                                }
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
                        // Example: with a table width of 4, a configured width of 2 and lane bits
                        // 1 then 0, numDown starts at 2, giving numUp 1 and numDown 3.
                        LaneStatusRowFields row = new LaneStatusRowFields();
                        row.portNum = key;
                        row.numUp = numUp;
                        row.numUnused = numDown;
                        statusList.Add(row);
                        // Skips the bits of the port's unconfigured lanes, with the same 4-to-8
                        // jump. Example: for PortCfg0x8440 with every port at full width 4, port 0
                        // tests bits 0 to 3, port 1 bits 8 to 11 and port 2 bits 12 to 15.
                        int numToShift = value - (int)configWidth;
                        for (int i = 0; i < numToShift; i++)
                        {
                            if (currentPosition == 4)
                            {
                                for (; currentPosition < 8; currentPosition++)
                                {
                                    linkStatusReg = linkStatusReg >> 1;
                                }
                            }
                            linkStatusReg = linkStatusReg >> 1;
                            currentPosition++;
                        }
                    }
                }
            }
            return statusList;
        }

        /// <summary>
        /// Adds the entries for one configuration with Dictionary.Add, so a second call on the same
        /// instance throws ArgumentException. An unknown configuration throws
        /// PdeUnknownPortConfigException carrying its numeric value.
        /// </summary>
        public void ConstructPortWidthMap(PdeDeviceTypes deviceNum, STATIONS station, PecTypes.PecVegaPortConfig portConfigInt)
        {
            int nextIndex = 0;
            switch(portConfigInt)
            {
                // The last two keys get width 0, so only ports 0 to 2 produce rows.
                case PecTypes.PecVegaPortConfig.PortCfg0x8440:                    
                    DevPortWidthMap.Add(nextIndex, 4);
                    DevPortWidthMap.Add(++nextIndex, 4);
                    DevPortWidthMap.Add(++nextIndex, 4);
                    DevPortWidthMap.Add(++nextIndex, 0);
                    DevPortWidthMap.Add(++nextIndex, 0);
                    break;
                case PecTypes.PecVegaPortConfig.PortCfg0x8422:                    
                    DevPortWidthMap.Add(nextIndex, 4);
                    DevPortWidthMap.Add(++nextIndex, 4);
                    DevPortWidthMap.Add(++nextIndex, 2);
                    DevPortWidthMap.Add(++nextIndex, 2);
                    DevPortWidthMap.Add(++nextIndex, 0);
                    break;
                case PecTypes.PecVegaPortConfig.PortCfg0x8224:                    
                    DevPortWidthMap.Add(nextIndex, 4);
                    DevPortWidthMap.Add(++nextIndex, 2);
                    DevPortWidthMap.Add(++nextIndex, 2);
                    DevPortWidthMap.Add(++nextIndex, 4);
                    DevPortWidthMap.Add(++nextIndex, 0);
                    break;                
                case PecTypes.PecVegaPortConfig.PortCfg0x8242:                    
                    DevPortWidthMap.Add(nextIndex, 4);
                    DevPortWidthMap.Add(++nextIndex, 2);
                    DevPortWidthMap.Add(++nextIndex, 4);
                    DevPortWidthMap.Add(++nextIndex, 2);
                    DevPortWidthMap.Add(++nextIndex, 0);
                    break;                
                case PecTypes.PecVegaPortConfig.PortCfg0x82222:
                    DevPortWidthMap.Add(nextIndex, 4);
                    DevPortWidthMap.Add(++nextIndex, 2);
                    DevPortWidthMap.Add(++nextIndex, 2);
                    DevPortWidthMap.Add(++nextIndex, 2);
                    DevPortWidthMap.Add(++nextIndex, 2);
                    break;
                default:
                    throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
            }
        }
    }
}
