/*
 * Restores a PdeDevice object from a binary-serialized image file. OpenDevice opens the file,
 * deserializes the device into the caller's reference and leaves the stream open until CloseDevice
 * closes it. The register list, EEPROM header, address map and device key queries all return null
 * here.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace PdeDeviceLib
{
    public class PdeDbImageReader : IDeviceReader
    {
        private FileStream fs;
        private BinaryFormatter binFormatter;
        string binFile;

        public PdeDbImageReader(string fileName)
        {
            binFile = fileName;
            fs = null;
            binFormatter = null;
        }

        public string GetDeviceFileName()
        {
            return binFile;
        }

        public List<PdeDevRegister> GetPdeDevRegisterList()
        {
            return null;
        }

        public byte[] GetEepromHeader()
        {
            return null;
        }

        public List<PdeCsrEepromAddrPair> GetCrsToEepromAddrMap()
        {
            return null;
        }

        public PdeDeviceAccessStatus OpenDevice(ref PdeDevice dev)
        {
            PdeDeviceAccessStatus status = PdeDeviceAccessStatus.INVALID;

            // FileMode.Open throws if the file does not exist, and the stream is kept open until
            // CloseDevice.
            fs = new FileStream(binFile, FileMode.Open);
            binFormatter = new BinaryFormatter();
            binFormatter.Binder = new PdeProbeModeConfigReader.ProbeModeConfigBinder();

            // A non-null result gives SUCESS; an object that is not a PdeDevice throws
            // InvalidCastException instead of returning INVALID.
            dev = (PdeDevice)binFormatter.Deserialize(fs);
            if (dev != null)
            {
                status = PdeDeviceAccessStatus.SUCESS;
            }

            return status;
        }

        public PdeDeviceAccessStatus CloseDevice()
        {
            // fs stays null until OpenDevice runs, so calling this first throws.
            fs.Close();
            return PdeDeviceAccessStatus.SUCESS;
        }

        public PdeDeviceKey GetDeviceKey()
        {
            return null;
        }
    }
}
