/*
 * Serializable enum separating PCI from PCIe extended capabilities, plus an invalid marker.
 */
using System;

namespace PdeDeviceLib {
    [Serializable]
    public enum PciCapabilityType {
        Pci, PcieExtended, Invalid
    }

}
