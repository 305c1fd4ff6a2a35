namespace PdeDeviceLib
{
    /// <summary>
    /// PCIe device types.
    /// </summary>
    public enum PortType : int
    {
        /// <summary>
        /// Invalid port type.
        /// </summary>
        PortInvalid = -1,
        /// <summary>
        /// Endpoint port.
        /// </summary>
        Endpoint = 0,
        /// <summary>
        /// Legacy endpoint port.
        /// </summary>
        LegacyEndpoint = 1,
        /// <summary>
        /// Root port.
        /// </summary>
        RootPort = 4,
        /// <summary>
        /// Upstream port.
        /// </summary>
        Upstream = 5,
        /// <summary>
        /// Downstream port.
        /// </summary>
        Downstream = 6,
        /// <summary>
        /// PCIE to PCI bridge port.
        /// </summary>
        PcieToPciBridge = 7,
        /// <summary>
        /// PCI to PCIE bridge port.
        /// </summary>
        PciToPcieBridge = 8,
        /// <summary>
        /// Root endpoint port.
        /// </summary>
        RootEndpoint = 9,
        /// <summary>
        /// Root event collector port.
        /// </summary>
        RootEventCollector = 10,
    }
}
