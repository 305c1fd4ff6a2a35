using PdeUtilities;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace PdeDeviceLib
{
    /// <summary>
    /// This class implements the IDeviceReader interface
    /// This will read eye diagram data from a file
    /// </summary>
    public class PdeEyeDiagramReader : IDeviceReader
    {
        private FileStream fs;
        private BinaryFormatter binFormatter;
        private string fileName;
        private List<object> data = new List<object>();

        public PdeEyeDiagramReader(string fileName)
        {
            this.fileName = fileName;
            fs = null;
        }

        #region Public Properties
        public List<object> Data
        {
            get { return data; }
        }
        #endregion

        #region IDeviceReader Members
        /// <summary>
        /// Return file name for device
        /// </summary>
        /// <returns></returns>
        public string GetDeviceFileName()
        {
            return this.fileName;
        }

        /// <summary>
        /// Get device Register
        /// </summary>
        /// <returns></returns>
        public List<PdeDevRegister> GetPdeDevRegisterList()
        {
            return null;
        }

        /// <summary>
        /// Get device Eeprom header
        /// </summary>
        /// <returns></returns>
        public byte[] GetEepromHeader()
        {
            return null;
        }

        /// <summary>
        /// Get CSR to Eeprom address mapping
        /// </summary>
        /// <returns></returns>
        public List<PdeCsrEepromAddrPair> GetCrsToEepromAddrMap()
        {
            return null;
        }

        /// <summary>
        /// Open device for eye diagram reading
        /// </summary>
        /// <param name="dev"></param>
        /// <returns></returns>
        public PdeDeviceAccessStatus OpenDevice(ref PdeDevice dev)
        {
            PdeDeviceAccessStatus handle = PdeDeviceAccessStatus.INVALID;

            this.fs = new FileStream(fileName, FileMode.Open);
            this.binFormatter = new BinaryFormatter();
            this.binFormatter.Binder = new PdeProbeModeConfigReader.ProbeModeConfigBinder();
            data = (List<object>)(binFormatter.Deserialize(this.fs));
            handle = PdeDeviceAccessStatus.SUCESS;

            return handle;
        }

        /// <summary>
        /// Close file
        /// </summary>
        /// <returns></returns>
        public PdeDeviceAccessStatus CloseDevice()
        {
            this.fs.Close();

            return PdeDeviceAccessStatus.SUCESS;
        }

        public PdeDeviceKey GetDeviceKey()
        {
            return null;
        }
        #endregion
    }
}
