using System;

namespace PdeDeviceLib {
    [Serializable]
     
    /*
     * - PCIe Configuration Space header type.
     * - Type-0 is for Endpoint devices
     * - Type-1 is for Bridges and Switch ports.
     * - Invalid is for all other type;
     */
    public enum ConfigHeaderType {
        /// <summary>
        /// Implicit values 0, 1, 2; keep this order, since serialized data stores the number.
        /// </summary>
        Type0, Type1, Invalid
    }
}
