/*
 * Serializable enum of four device directions, the last marking an invalid value.
 */
using System;

namespace PdeDeviceLib {
    [Serializable]
    public enum DeviceDirection {
        Regular, Forward, Reverse, Invalid
    }
}
