/*
 * Builds one lane-status row for port 0 of a remote device from three memory-mapped registers. One
 * is the chip's lane-status register, located through the device manager's properties; the other
 * two are the link capability and link status registers at the base class's offsets. Bit 17 of the
 * lane-status register decides whether the negotiated width is reported as up lanes or the whole
 * link counts as unused.
 */
using System;
using System.Collections;
using System.Globalization;
using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
    public class Pde8114LaneStatusFactory : PecQueryLaneStatusFactory
    {
        ArrayList statusList;
        uint LINK_CAPABILITY_REG_ADDR_8111 = (UInt32.Parse("6C", NumberStyles.HexNumber));
        uint LINK_STATUS_REG_ADDR_8111 = (UInt32.Parse("70", NumberStyles.HexNumber));

        public Pde8114LaneStatusFactory()
        {
            statusList = new ArrayList();
        }

        public override ArrayList getLaneStatusFields(PdeDeviceKey deviceKey)
        {
            uint validationBit;
            uint linkWidthStatus;
            uint linkWidthSetting;
            uint scratchReg;
            uint numUnused;

            // The same list instance is returned on every call, so clearing it here also empties a
            // list a caller kept from an earlier call.
            if (statusList != null) statusList.Clear();

            PdeDeviceManager devMgr = PdeMgrFactory.GetFactory().DeviceManager;

            PdeDeviceProxy currDevice = devMgr.GetDevice(deviceKey, PdeDeviceAccessMode.REMOTE);

            // This register's address comes from per-chip properties keyed by ChipDeviceId, not
            // from a fixed offset like the two reads below.
            PdeLaneStatusProperties laneStatusProps = devMgr.GetLaneStatusProperties((int)deviceKey.ChipDeviceId);
            scratchReg = currDevice.ReadMmapRegisterDirect((uint)laneStatusProps.RegisterAddress);


            linkWidthSetting = currDevice.ReadMmapRegisterDirect(PecQueryLaneStatusFactory.LINK_CAPABILITY_REG_ADDR);
            linkWidthStatus = currDevice.ReadMmapRegisterDirect(PecQueryLaneStatusFactory.LINK_STATUS_AND_CONTROL_REG_ADDR);


            linkWidthSetting = (uint)((linkWidthSetting & 0x000003F0) >> 4);
            linkWidthStatus = (uint)((linkWidthStatus & 0x03F00000) >> 20);

            // Only bit 17 is used; the other bits of the lane-status register play no part in this
            // row.
            validationBit = (scratchReg & 0x20000) >> 17;

            // A bogus situation exists where the device is linked up with a single lane
            // but it really isn't a 1.  The 0th lane 'bit number' is really an indicator
            // that the link is good.
            numUnused = (uint)(validationBit == 0 ? linkWidthSetting - linkWidthStatus : linkWidthSetting);
            uint numUpReal = (validationBit == 0 ? linkWidthStatus : 0);

            LaneStatusRowFields newField = new LaneStatusRowFields();
            newField.portNum = 0;
            newField.numUp = (int)numUpReal;
            newField.numUnused = (int)numUnused;

            statusList.Add(newField);


            return statusList;
        }
    } // class Pde8114LaneStatusFactory

} // namespace EvriDex
