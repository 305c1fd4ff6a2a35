using System;
using System.Collections.Generic;
using System.ComponentModel;

using PdeUtilities;
using TorraZo;

namespace PdeDeviceLib
{
    /// <summary>
    /// This implements teh IDeviceWriter interface to write EEPROM
    /// to a device
    /// </summary>
	public class Pde8111EepromWriter : IDeviceWriter
    {
        PdeDeviceProxy deviceProxy;

		public Pde8111EepromWriter(PdeDeviceProxy deviceProxy)
        {
            this.deviceProxy = deviceProxy;
        }

        #region IDeviceWriter Members

        /// <summary>
        /// This opens the device for writing
        /// register values are updated to the values in the specified
        /// list.
        /// It is assume the register list, contains the specified SERDES registers
        /// </summary>
        /// <param name="registerList">Register list used to update device</param>
        /// <param name="header">Header to be written</param>
        /// <returns></returns>
        public PdeDeviceAccessStatus OpenDevice(PdeDevice dev, List<PdeDevRegister> registerList, Byte[] header)
        {
            // This writer supports only WriteDevice; every OpenDevice overload and CloseDevice
            // return INVALID.
            return PdeDeviceAccessStatus.INVALID;
        }

        /// <summary>
        /// This opens the device for writing
        /// This updates the internal header and registers with the 
        /// contents of the EEPROM IMAGE
        /// It is assume the register list, contains the specified SERDES registers
        /// </summary>
        /// <param name="deviceFamily">Device family</param>
        /// <param name="registerList">Register list used to update device</param>
        /// <param name="header">Header to be written</param>
        /// <returns></returns>
        public PdeDeviceAccessStatus OpenDevice(PdeDeviceFamily deviceFamily, List<PdeDevRegister> registerList, Byte[] header, int NTPort)
        {
            return PdeDeviceAccessStatus.INVALID;
        }

        /// <summary>
        /// This opens the device for writing
        /// object list is used to write the device
        /// </summary>
        /// <param name="data"></param>
        /// <param name="header"></param>
        /// <returns></returns>
        public PdeDeviceAccessStatus OpenDevice(PdeDevice dev, List<object> data)
        {
            return PdeDeviceAccessStatus.INVALID;
        }

        /// <summary>
        /// This opens the device for writing
        /// object list is used to write the device
        /// </summary>
        /// <param name="data"></param>
        /// <param name="header"></param>
        /// <returns></returns>
        public PdeDeviceAccessStatus OpenDevice(List<object> data, Byte[] header)
        {
            return PdeDeviceAccessStatus.INVALID;
        }

        public PdeDeviceAccessStatus CloseDevice()
        {
            return PdeDeviceAccessStatus.INVALID;
        }

        /// <summary>
        /// Write device information
        /// </summary>
        /// <param name="worker">thread worker to use</param>
        public void WriteDevice(BackgroundWorker worker)
        {
            PdeDevice dev = this.deviceProxy.Device;
            // Throws InvalidCastException unless the proxy is a PdeRemDevice.
            PdeRemDevice rDevice = (PdeRemDevice)this.deviceProxy;
            bool isEepromPresent = rDevice.EepromPresent == PDE_EEPROM_STATUS.PDE_EEPROM_STATUS_PRESENT_VALID;

            // The EEPROM work is done entirely by this call on the remote device, not by
            // OpenDevice or CloseDevice.
            rDevice.SyncEepromFromDevice();
        }
        #endregion
    }
}
