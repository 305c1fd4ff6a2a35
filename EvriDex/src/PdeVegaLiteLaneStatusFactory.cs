/*
 * Reports per-port lane status for a VegaLite-family switch from a port-width table and a packed
 * lane-status register. ConstructPortWidthMap must run first to fill DevPortWidthMap for the
 * device type and port configuration, and getLaneStatusFields then walks that map. For each port
 * with a nonzero width, it reads the negotiated link width and takes that many bits from the
 * register, counting set bits as up lanes. It then skips the port's remaining configured lanes so
 * that the next port starts at its own bits, and on Pex8518 it also steps over bits at fixed
 * positions.
 */
using System.Collections;
using System.Collections.Generic;
using PdeDeviceLib;
using PdeManager;
using PdeUtilities;
using EvriDex.PecTypes;

namespace EvriDex
{
    public class PdeVegaLiteLaneStatusFactory : PecQueryLaneStatusFactory
    {
        /// <summary>
        /// Replaced with a new list on each getLaneStatusFields call, so a list returned earlier is
        /// not changed by later calls.
        /// </summary>
        private ArrayList statusList;
        /// <summary>
        /// Maps a port index to its configured lane count and is filled only by
        /// ConstructPortWidthMap; a width of 0 marks a port that gets no row.
        /// </summary>
        private Dictionary<int, int> DevPortWidthMap;


        public PdeVegaLiteLaneStatusFactory()
        {
            statusList = new ArrayList();
            DevPortWidthMap = new Dictionary<int, int>();

        }

        /// <summary>
        /// Returns one row per port with a nonzero configured width; if the map was never filled,
        /// or was filled for a device type it does not handle, the result is empty.
        /// </summary>
        public override ArrayList getLaneStatusFields(PdeDeviceKey deviceKey)
        {
            statusList = new ArrayList();
            PdeDeviceManager devMgr = PdeMgrFactory.GetFactory().DeviceManager;
            PdeDeviceProxy currDevice = devMgr.GetDevice(deviceKey, PdeDeviceAccessMode.REMOTE);

            PdeLaneStatusProperties laneStatusProps = devMgr.GetLaneStatusProperties((int)deviceKey.ChipDeviceId);

            // Holds one status bit per lane for the whole device; the loops below shift it right
            // as lanes are consumed, so bit 0 is always the next lane.
            uint regContent = currDevice.ReadMmapRegisterDirect((uint)laneStatusProps.RegisterAddress);

            Dictionary<int, int>.Enumerator devMapEnum = DevPortWidthMap.GetEnumerator();
            // Counts every bit position consumed so far across all ports, skipped ones included;
            // Pex8518 uses it to recognise the positions to step over.
            int laneStatusBitMask = 0;
            
            // Construct fields for each port on the device
            if (DevPortWidthMap != null)
            {
                // Each port's bits are taken from where the previous port stopped, so the result
                // depends on the map yielding ports in the same order as their lanes sit in the
                // register.
                while (devMapEnum.MoveNext())
                {
                    int port = devMapEnum.Current.Key;
                    int portLaneLength = devMapEnum.Current.Value;

                    // A port with zero width needs to be skipped - this is not exactly correct if there is another
                    // port that is still linking.
                    if (DevPortWidthMap.ContainsKey(port) && portLaneLength > 0)
                    {
                        // Determine the current link width
                        // Port key is an index.  Need to convert to REG_ADDR here
                        uint portBase = (uint)port * PdeCommons.PORT_WIDTH;

                        // This will read a *physical* register, so we need to include the port offset here!
                        uint linkStatusPhyRegAddr = portBase + LINK_STATUS_AND_CONTROL_REG_ADDR;
                        // Port registers sit PORT_WIDTH apart, so port 2 reads its link status at
                        // 2 * PORT_WIDTH plus the base offset.
                        uint linkStatusReg = currDevice.ReadMmapRegisterDirect(linkStatusPhyRegAddr);

                        // Bits 25:20 hold the negotiated width; for example, 0x00400000 becomes 4.
                        linkStatusReg = (uint)(linkStatusReg & 0x03F00000) >> 20;

                        // Configured lanes beyond the negotiated width start out as unused; each
                        // lane within that width is added to numUp or numUnused by its bit below.
                        int numUnused = (int)(portLaneLength - linkStatusReg);
                        int numUp = 0;
                        // Example: Pex8517 PortCfg0x8440 gives port 0 a width of 8. With a
                        // negotiated width of 4 and low register bits 1011 (bit 0 rightmost),
                        // lanes 0, 1 and 3 are up and lane 2 is not, giving 3 up and 4 + 1 = 5
                        // unused.
                        for (int i = 0; i < linkStatusReg; regContent >>= 1, laneStatusBitMask++, i++)
                        {
                            // We want to step over the rate indicator lane
                            if ((int)deviceKey.PdeDevType == (int)PdeDeviceTypes.Pex8518)
                            {
                                // This check runs before each lane is read, so when the counter
                                // reaches 5, 7 or 9 that bit is discarded and the lane comes from
                                // the next bit; a lane that would fall on bit 5 is read from bit
                                // 6.
                                if (laneStatusBitMask == 5 || laneStatusBitMask == 7 || laneStatusBitMask == 9)
                                {
                                    regContent >>= 1;
                                    laneStatusBitMask++;
                                }

                            }

                            // Only bit 0 is tested, so exactly one of the two cases applies.
                            switch (regContent & 1)
                            {
                                case 0:
                                    numUnused++;
                                    break;

                                case 1:
                                    numUp++;
                                    break;
                            }
                        }

                        LaneStatusRowFields newField = new LaneStatusRowFields();

                        newField.portNum = port;
                        newField.numUp = numUp;
                        newField.numUnused = numUnused;
                        statusList.Add(newField);


                        // Configured lanes past the negotiated width still occupy bits, and
                        // skipping them keeps the next port aligned; in the example above, port 0
                        // skips 4 more bits, so port 1 starts at bit 8.
                        int leftOvers = portLaneLength - (int) linkStatusReg;
                        if ((int)deviceKey.PdeDevType == (int)PdeDeviceTypes.Pex8518)
                        {
                            // The bits are skipped one at a time so that positions 5, 7 and 9 are
                            // still stepped over and counted in laneStatusBitMask.
                            for (int i = 0; i < leftOvers; regContent >>= 1, laneStatusBitMask++, i++)
                            {
                                // We want to step over the rate indicator lane
                                if (laneStatusBitMask == 5 || laneStatusBitMask == 7 || laneStatusBitMask == 9)
                                {
                                    regContent >>= 1;
                                    laneStatusBitMask++;
                                }
                            }

                        }
                        else
                        {
                            // Other device types have no skipped positions, so the leftover bits
                            // are dropped in one shift.
                            regContent >>= leftOvers;
                            laneStatusBitMask += leftOvers;
                        }

                    }
                }
            }

            return statusList;
        }


        /// <summary>
        /// Fills DevPortWidthMap for one device type and port configuration. Call it once per
        /// instance before getLaneStatusFields, because Dictionary.Add throws on a key that is
        /// already present.
        /// </summary>
        public void ConstructPortWidthMap(PdeDeviceTypes deviceNum, STATIONS station, PecVegaPortConfig portConfigInt)
        {
            int port = 0;

            // Device types other than Pex8517, Pex8508 and Pex8518 reach the default case and
            // leave the map empty.
            switch (deviceNum)
            {
                case PdeDeviceTypes.Pex8517:
                case PdeDeviceTypes.Pex8508:

                    // Each configuration assigns widths to ports 0 through 4 in order, with ++port
                    // advancing the key before each Add; for example, PortCfg0x8422 gives 8, 4, 2,
                    // 2, 0.
                    switch (portConfigInt)
                    {
                        case PecVegaPortConfig.PortCfg0x4444:
                            DevPortWidthMap.Add(port, 4); DevPortWidthMap.Add(++port, 4);
                            DevPortWidthMap.Add(++port, 4); DevPortWidthMap.Add(++port, 4);
                            // Port 4 gets width 0, so it is listed but produces no row and
                            // consumes no lane bits.
                            DevPortWidthMap.Add(++port, 0);
                            break;

                        case PecVegaPortConfig.PortCfg0x8800:
                            DevPortWidthMap.Add(port, 8); DevPortWidthMap.Add(++port, 8);
                            DevPortWidthMap.Add(++port, 0); DevPortWidthMap.Add(++port, 0);
                            DevPortWidthMap.Add(++port, 0);
                            break;

                        case PecVegaPortConfig.PortCfg0x8440:
                            DevPortWidthMap.Add(port, 8); DevPortWidthMap.Add(++port, 4);
                            DevPortWidthMap.Add(++port, 4); DevPortWidthMap.Add(++port, 0);
                            DevPortWidthMap.Add(++port, 0);
                            break;

                        case PecVegaPortConfig.PortCfg0x8422:
                            DevPortWidthMap.Add(port, 8);
                            DevPortWidthMap.Add(++port, 4);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 0);
                            break;

                        case PecVegaPortConfig.PortCfg0x8224:
                            DevPortWidthMap.Add(port, 8);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 4);
                            DevPortWidthMap.Add(++port, 0);
                            break;

                        case PecVegaPortConfig.PortCfg0x8242:
                            DevPortWidthMap.Add(port, 8);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 4);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 0);

                            break;

                        // Here all five ports carry lanes, 8 + 2 + 2 + 2 + 2 = 16, which is the
                        // same total as every other layout for these two devices.
                        case PecVegaPortConfig.PortCfg0x82222:
                            DevPortWidthMap.Add(port, 8);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 2);

                            break;

                        case PecVegaPortConfig.PortCfg0x44422:
                            DevPortWidthMap.Add(port, 4);
                            DevPortWidthMap.Add(++port, 4);
                            DevPortWidthMap.Add(++port, 4);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 2);
                            break;

                        default:
                            // An unlisted configuration throws PdeUnknownPortConfigException
                            // carrying its numeric value; nothing has been added to the map by
                            // then.
                            throw new PdeUnknownPortConfigException("Unknwon port configuration {"
                                                            + ((uint)portConfigInt).ToString()
                                                            + "} for this device.");
                    }
                    break;

                // Pex8518 uses the same configuration names with every width halved, so each
                // layout totals 8 lanes; PortCfg0x8440 gives 4, 2, 2, 0, 0, and PortCfg0x4444 has
                // no case here, so it throws.
                case PdeDeviceTypes.Pex8518:

                    switch (portConfigInt)
                    {
                        case PecVegaPortConfig.PortCfg0x8800:
                            DevPortWidthMap.Add(port, 4); DevPortWidthMap.Add(++port, 4);
                            DevPortWidthMap.Add(++port, 0); DevPortWidthMap.Add(++port, 0);
                            DevPortWidthMap.Add(++port, 0);
                            break;

                        case PecVegaPortConfig.PortCfg0x8440:
                            DevPortWidthMap.Add(port, 4); DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 2); DevPortWidthMap.Add(++port, 0);
                            DevPortWidthMap.Add(++port, 0);
                            break;

                        case PecVegaPortConfig.PortCfg0x8422:
                            DevPortWidthMap.Add(port, 4);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 1);
                            DevPortWidthMap.Add(++port, 1);
                            DevPortWidthMap.Add(++port, 0);
                            break;

                        case PecVegaPortConfig.PortCfg0x8224:
                            DevPortWidthMap.Add(port, 4);
                            DevPortWidthMap.Add(++port, 1);
                            DevPortWidthMap.Add(++port, 1);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 0);
                            break;

                        case PecVegaPortConfig.PortCfg0x8242:
                            DevPortWidthMap.Add(port, 4);
                            DevPortWidthMap.Add(++port, 1);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 1);
                            DevPortWidthMap.Add(++port, 0);
                            break;

                        case PecVegaPortConfig.PortCfg0x82222:
                            DevPortWidthMap.Add(port, 4);
                            DevPortWidthMap.Add(++port, 1);
                            DevPortWidthMap.Add(++port, 1);
                            DevPortWidthMap.Add(++port, 1);
                            DevPortWidthMap.Add(++port, 1);
                            break;

                        case PecVegaPortConfig.PortCfg0x44422:
                            DevPortWidthMap.Add(port, 2);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 2);
                            DevPortWidthMap.Add(++port, 1);
                            DevPortWidthMap.Add(++port, 1);
                            break;

                        default:
                            throw new PdeUnknownPortConfigException("Unknwon port configuration {"
                                                            + ((uint)portConfigInt).ToString()
                                                            + "} for this device.");
                    }
                    break;

                default:
                    break;

            }         // switch (deviceNum)


        } // function ConstructPortWidthMap


    }           // class PdeVegaLiteLaneStatusFactory


}           // namespace EvriDex
