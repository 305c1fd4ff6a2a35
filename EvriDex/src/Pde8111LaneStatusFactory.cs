/*
 * Reads the link capability and link status registers from a remote device's configuration space
 * and turns them into one lane-status row for port 0. The capability width counts the lanes the
 * link can use, the status width counts the lanes that are up, and the difference counts the
 * unused lanes.
 */
using System;
using System.Collections;
using System.Globalization;
using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
    public class Pde8111LaneStatusFactory : PecQueryLaneStatusFactory
    {
        ArrayList statusList;

        uint LINK_CAPABILITY_REG_ADDR_8111 = (UInt32.Parse("6C", NumberStyles.HexNumber));
        uint LINK_STATUS_REG_ADDR_8111 = (UInt32.Parse("70", NumberStyles.HexNumber));

        public Pde8111LaneStatusFactory()
        {
            statusList = new ArrayList();
        }

        public override ArrayList getLaneStatusFields(PdeDeviceKey deviceKey)
        {
            // The same list instance is returned on every call, so clearing it here also empties a
            // list a caller kept from an earlier call.
            if (statusList != null) statusList.Clear();

            PdeDeviceManager devMgr = PdeMgrFactory.GetFactory().DeviceManager;

            PdeDeviceProxy currDevice = devMgr.GetDevice(deviceKey, PdeDeviceAccessMode.REMOTE);

            uint getRegContent = currDevice.ReadCfgRegisterDirect(LINK_CAPABILITY_REG_ADDR_8111);
            uint laneStatReg = currDevice.ReadCfgRegisterDirect(LINK_STATUS_REG_ADDR_8111);

            getRegContent = (uint)((getRegContent & 0x000003F0) >> 4);

            // Example: a status value of 0x00200000 gives width 2, and with a capability width of
            // 4 the row shows 2 up and 2 unused.
            laneStatReg = (uint)((laneStatReg & 0x03F00000) >> 20);

            LaneStatusRowFields newField = new LaneStatusRowFields();
            newField.portNum = 0;
            newField.numUp = (int)laneStatReg;
            newField.numUnused = (int)(getRegContent - laneStatReg);

            statusList.Add(newField);

            return statusList;
       }
    } // class Pde8111LaneStatusFactory

} // namespace EvriDex
