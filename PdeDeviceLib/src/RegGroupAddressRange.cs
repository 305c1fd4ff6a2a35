using System;
using System.Runtime.InteropServices;

namespace PdeDeviceLib
{
    /// <summary>
    /// Registry group address range description
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    internal struct RegGroupAddressRange
    {
        /// <summary>
        /// Hi dword of address range
        /// </summary>
        public uint High;
        /// <summary>
        /// Low dword of address range
        /// </summary>
        public uint Low;
    }
}
