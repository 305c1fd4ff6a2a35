/*
 * Saves a list of objects to a file with BinaryFormatter, the format that PdeEyeDiagramReader
 * deserializes back into a List<object>. Only OpenDevice(PdeDevice, List<object>) does any work:
 * it creates the file and serializes the whole list at once, then leaves the stream open until
 * CloseDevice. The other OpenDevice overloads return INVALID, and WriteDevice does nothing.
 */
using PdeUtilities;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;

using System.ComponentModel;

using TorraZo;

namespace PdeDeviceLib
{
    /// <summary>
    /// This class implements the IDeviceWriter interface
    /// This will write eye diagram data to a file
    /// </summary>
    public class PdeEyeDiagramWriter : IDeviceWriter
    {
        PdeDevice device;
        string fileName;
        protected BinaryFormatter outputFormatter;
        protected Stream outputStream;

        /// <summary>
        /// Writer to write diagram data file
        /// </summary>
        /// <param name="fileName"></param>
        public PdeEyeDiagramWriter(string fileName)
        {
            this.fileName = fileName;
            this.device = null;
        }

        #region IDeviceWriter Members

        /// <summary>
        /// Opening with a register list is not supported by this writer and always reports INVALID.
        /// </summary>
        public PdeDeviceAccessStatus OpenDevice(PdeDevice dev, List<PdeDevRegister> registerList, byte[] header)
        {
            PdeDeviceAccessStatus writerStatus = PdeDeviceAccessStatus.INVALID;
            return writerStatus;
        }

        public PdeDeviceAccessStatus OpenDevice(PdeDeviceFamily deviceFamily, List<PdeDevRegister> registerList, byte[] header, int NTPort)
        {
            return PdeDeviceAccessStatus.INVALID;
        }

        public PdeDeviceAccessStatus OpenDevice(List<object> data, byte[] header)
        {
            return PdeDeviceAccessStatus.INVALID;
        }

        public PdeDeviceAccessStatus OpenDevice(PdeDevice dev, List<object> data)
        {
            PdeDeviceAccessStatus handle = PdeDeviceAccessStatus.INVALID;
            this.device = dev;
            try
            {
                // FileMode.Create replaces any existing file, and FileShare.None keeps other opens
                // out until CloseDevice.
                outputStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
                outputFormatter = new BinaryFormatter();
                handle = PdeDeviceAccessStatus.SUCESS;
            }
            catch
            {
                handle = PdeDeviceAccessStatus.OPEN_ERROR;
            }

            //store diagram data to file
            if (handle != PdeDeviceAccessStatus.OPEN_ERROR)
            {
                try
                {
                    outputFormatter.Serialize(outputStream, data);
                    handle = PdeDeviceAccessStatus.SUCESS;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    handle = PdeDeviceAccessStatus.OPEN_ERROR;
                }
            }

            return handle;
        }

        /// <summary>
        /// Close opened file
        /// </summary>
        /// <returns></returns>
        public PdeDeviceAccessStatus CloseDevice()
        {
            PdeDeviceAccessStatus handle = PdeDeviceAccessStatus.INVALID;

            // If no stream was ever opened, outputStream is null, Close throws, and the catch
            // turns that into OPEN_ERROR.
            try
            {
                this.outputStream.Close();
                handle = PdeDeviceAccessStatus.SUCESS;
            }
            catch
            {
                handle = PdeDeviceAccessStatus.OPEN_ERROR;
            }

            return handle;
        }

        #region IDeviceWriter Members

        /// <summary>
        /// The data was already written during OpenDevice, so nothing is left to do here.
        /// </summary>
        public void WriteDevice(BackgroundWorker worker)
        {
            //nothing here
        }

        #endregion

        #endregion
    }
}
