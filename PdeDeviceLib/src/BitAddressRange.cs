using System;

namespace PdeDeviceLib
{
    /// <summary>
    /// Structure indicating high and low address for a bit range.
    /// </summary>
    [Serializable()]
    public struct BitAddressRange
    {
        /// <summary>
        /// Plain public bytes with no check that High is at least Low.
        /// </summary>
        public Byte High;
        public Byte Low;
    }
}
