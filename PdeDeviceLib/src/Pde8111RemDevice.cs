using System;
using TorraZo;

namespace PdeDeviceLib
{
	/// <summary>
	/// This object is used to model the public behavior of a 
	/// 8111 bridge device that refer to PEX device data registers.  It Needs
	/// to be instantiated by an object factory function or via the britetor api
	/// </summary>
	public class Pde8111RemDevice : PdeAltairRemDevice
    {

		public Pde8111RemDevice(UInt32 handle, PdeDeviceKey key, TorraZo.PdeRemLib rLib)
            : base(handle, key, rLib)
        {
        }

        protected override void OrderEepromRegisterList(bool doSort)
        {
            bool needSort = false;
            // A null list or one with fewer than two registers is left untouched, since there is
            // nothing to order.
            if (this.Device.EeppromPdeDevRegisterList == null || this.Device.EeppromPdeDevRegisterList.Count < 2)
                return;
            // The scan stops at the first adjacent pair whose addresses descend.
            for (int i = 1; i < this.Device.EeppromPdeDevRegisterList.Count && !needSort; i++)
            {
                if (this.Device.EeppromPdeDevRegisterList[i - 1].AbsoluteAddress > this.Device.EeppromPdeDevRegisterList[i].AbsoluteAddress)
                {
                    needSort = true;
                }
            }
            // Orders the registers by ascending AbsoluteAddress using CompareRegisterAddress.
            this.Device.EeppromPdeDevRegisterList.Sort(CompareRegisterAddress);
        }

        public override PdeDeviceProxy CloneProxy()
        {
            // The clone reuses this device's handle, key and remote library, and is recorded in
            // CloneList.
            PdeDeviceProxy ret = new Pde8111RemDevice(this.devHandle, this.deviceKey, this.remoteLib);
            this.CloneList.Add(ret);
            return ret;
        }

        /// <summary>
        /// This is the function used in sorting the list of registers
        /// </summary>
        /// <param name="r1"></param>
        /// <param name="r2"></param>
        /// <returns></returns>
        protected int CompareRegisterAddress(PdeDevRegister r1, PdeDevRegister r2)
        {
            int ret = 0;
            // The same register object compares equal; otherwise the lower or equal address ranks
            // first.
            if (r1 == r2)
            {
                ret = 0;
            }
            else if (r1.AbsoluteAddress <= r2.AbsoluteAddress)
            {
                ret = -1;
            }
            else
            {
                ret = 1;
            }
            return ret;
        }


    }
}
