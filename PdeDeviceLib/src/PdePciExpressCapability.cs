namespace PdeDeviceLib
{
    /// <summary>
    /// PCI Express capability structure object
    /// </summary>
    public class PdePciExpressCapability : PdePciCapability
    {
        /// <summary>
        /// This type adds no members; construction only runs the parameterless PdePciCapability
        /// constructor.
        /// </summary>
        public PdePciExpressCapability()
            : base()
        {
        }
    }
}
