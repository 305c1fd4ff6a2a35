using System;
using System.Runtime.InteropServices;

namespace PdeDeviceLib
{
    /// <summary>
    /// Encapsulates PdeRegister Address Range.
    /// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[Serializable]
	public struct PdeAddressRange
	{
		public int High;
		public int Low;

		/// <summary>
		/// Returns the range of the structure i.e. computes High - Low.
		/// </summary>
		public int Range
		{
			get
			{
				// Exclusive difference with no check: High 7, Low 0 gives 7, and High below Low
				// gives a negative value.
				return this.High - this.Low;
			}
		}
	}
}
