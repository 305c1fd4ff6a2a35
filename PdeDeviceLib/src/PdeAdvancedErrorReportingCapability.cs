namespace PdeDeviceLib
{
    /// <summary>
    /// AER capability structure object
    /// </summary>
    public class PdeAdvancedErrorReportingCapability : PdePciCapability
    {
        /// <summary>
        /// This type adds no members; construction only runs the parameterless PdePciCapability
        /// constructor.
        /// </summary>
        public PdeAdvancedErrorReportingCapability()
            : base()
        {
        }


    }
}
