namespace PdeDeviceLib {
    public enum PdeRegisterAccessMode {
        /// <summary>
        /// INVALID is last; keep the order if these values are persisted.
        /// </summary>
        MEMORY_MAP, CONFIGURATION, EEPROM, INVALID
    }
}
