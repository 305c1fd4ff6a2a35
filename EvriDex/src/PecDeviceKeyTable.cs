namespace EvriDex
{
    /// <summary>
    /// Table of device keys: of it only the column enum is kept, the columns of the
    /// PecDeviceKeyTableRow rows in which File > Open File's EEPROM browse dialog
    /// (PecEepromBrowseDialog) lists the devices.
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
            /// <summary>
            /// Invalid marks no column. CreateRow stops before it, and throws if it is ever
            /// reached.
            /// </summary>
            Invalid
        }
    }
}
