/*
 * Contract for reading a device: OpenDevice takes the device by ref, so an implementation can hand
 * a different instance back to the caller, and the getters expose what was read.
 */
using System;
using System.Collections.Generic;

namespace PdeDeviceLib {
    public interface IDeviceReader {
        PdeDeviceAccessStatus OpenDevice(ref PdeDevice dev);
        PdeDeviceAccessStatus CloseDevice();
        PdeDeviceKey GetDeviceKey();
        String GetDeviceFileName();
        List<PdeDevRegister> GetPdeDevRegisterList();
        Byte[] GetEepromHeader();
        List<PdeCsrEepromAddrPair> GetCrsToEepromAddrMap();
    }
}
