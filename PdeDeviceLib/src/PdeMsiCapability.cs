using TorraZo;

namespace PdeDeviceLib
{
    /// <summary>
    /// MSI Capability object
    /// </summary>
    public class PdeMsiCapability : PdePciCapability
    {
        /// <summary>
        /// This type adds no members; construction only runs the parameterless PdePciCapability
        /// constructor.
        /// </summary>
        public PdeMsiCapability()
            : base()
        {
        }
    }
}
