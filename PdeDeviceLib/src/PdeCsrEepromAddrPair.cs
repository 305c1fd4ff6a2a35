/*
 * Serializable value pair linking one CSR address to one EEPROM address.
 */
using System;

namespace PdeDeviceLib {
    [Serializable]
    public struct PdeCsrEepromAddrPair {
        public uint csrAddr;
        public uint eepromAddr;
    }
}
