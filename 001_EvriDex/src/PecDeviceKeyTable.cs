namespace EvriDex
{
    /// <summary>
    /// Table of device keys: one PecDeviceKeyTableRow per device, its columns those of
    /// ColumnType.
    /// </summary>
    public class PecDeviceKeyTable
    {
        /// <summary>
        /// Columns of the table, in the order of its grid.
        /// </summary>
        public enum ColumnType
        {
            ExpandButton,
            DeviceId,
            VendorId,
            Revision,
            Bus,
            Function,
            Slot,
            BritetorChipType,
            Mode,
            Invalid
        }
    }
}
