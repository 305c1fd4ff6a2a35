namespace PdeDeviceLib
{
    /// <summary>
    /// PCI-X capability structure object
    /// </summary>
    public  class PdePciXCapability : PdePciCapability
    {
        /// <summary>
        /// This type adds no members; construction only runs the parameterless PdePciCapability
        /// constructor.
        /// </summary>
        public PdePciXCapability()
            : base()
        {
        }
    }
}
