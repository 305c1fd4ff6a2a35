using System;
using System.Collections;

namespace PdeDeviceLib
{
    /// <summary>
    /// Reserved special register of a Mira device, covering all 32 bits.
    /// </summary>
	[Serializable]
	public class PdeMiraDevRegister : PdeDevRegister
	{
		/// <summary>
		/// Creates a reserved special register at the given address.
		/// </summary>
		/// <param name="index">Identifier to set in this object.</param>
		/// <param name="address">The absolute and port address offset of the register.</param>
		public PdeMiraDevRegister(int index, uint address) : base("Reserved", index, address)
		{
			registerValue = 0;
			// Starts a fresh list, so the field added below is its only entry.
			devBitFeildList = new ArrayList();
			// The absolute and port offsets both take the same address.
			absoluteAddressOffset = address;
			portAddressOffset = address;
			PortNum = 255;
			DeviceObjectType = PdeDevObjectType.MiraSpecialRegister;
			// One field from bit 31 down to bit 0 covers the whole 32-bit word as reserved.
			devBitFeildList.Add(new PdeDevBitFeild("Reserved", index, 31, 0, 0, this));
		}
	}
}
