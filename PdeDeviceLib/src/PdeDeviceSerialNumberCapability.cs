namespace PdeDeviceLib
{
    /// <summary>
    /// Device Serial Number capability structure object
    /// </summary>
    public class PdeDeviceSerialNumberCapability : PdePciCapability
    {
        /// <summary>
        /// This type adds no members; construction only runs the parameterless PdePciCapability
        /// constructor.
        /// </summary>
        public PdeDeviceSerialNumberCapability()
            : base()
        {
        }

  

    }
}
