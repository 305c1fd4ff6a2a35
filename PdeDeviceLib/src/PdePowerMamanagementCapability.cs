using TorraZo;

namespace PdeDeviceLib
{
    /// <summary>
    /// Power Management Capability Structure obejct
    /// </summary>
    public class PdePowerMamanagementCapability : PdePciCapability
    {
        /// <summary>
        /// This type adds no members; construction only runs the parameterless PdePciCapability
        /// constructor.
        /// </summary>
        public PdePowerMamanagementCapability()
            : base()
        {
        }
    }
}
