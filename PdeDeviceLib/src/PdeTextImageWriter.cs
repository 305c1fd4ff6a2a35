/*
 * Writes a list of text lines to the file named at construction. Only the OpenDevice overload
 * taking a device and a data list does any work: it creates or overwrites the file, writes one
 * line per item and flushes. It leaves the writer open until CloseDevice closes it. The other
 * OpenDevice overloads only return INVALID, and WriteDevice does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace PdeDeviceLib
{
    public class PdeTextImageWriter : IDeviceWriter
    {
        private PdeDevice device;
        private string txtFileName;
        protected TextWriter writer;

        public PdeTextImageWriter(string fileName)
        {
            txtFileName = fileName;
            device = null;
        }

        public PdeDeviceAccessStatus OpenDevice(PdeDevice dev, List<PdeDevRegister> registerList, byte[] header)
        {

            PdeDeviceAccessStatus status = PdeDeviceAccessStatus.INVALID;

            return status;
        }

        public PdeDeviceAccessStatus OpenDevice(PdeDeviceFamily deviceFamily, List<PdeDevRegister> registerList, byte[] header, int NTPort) 
        { 
            return PdeDeviceAccessStatus.INVALID; 
        }

        public PdeDeviceAccessStatus OpenDevice(List<object> data, byte[] header)
        {
            return PdeDeviceAccessStatus.INVALID;
        }

        /// <summary>
        /// Returns SUCESS when the file opened and OPEN_ERROR when creating the StreamWriter threw;
        /// lines are written only in the first case.
        /// </summary>
        public PdeDeviceAccessStatus OpenDevice(PdeDevice dev, List<Object> data)
        {

            PdeDeviceAccessStatus status = PdeDeviceAccessStatus.INVALID;
            device = dev;

            try
            {
                // With append set to false, an existing file is truncated.
                writer = new StreamWriter(txtFileName, false);
                status = PdeDeviceAccessStatus.SUCESS;
            }
            catch
            {
                status = PdeDeviceAccessStatus.OPEN_ERROR;
            }

            //device is open, go ahead and write out the data lines
            if (status != PdeDeviceAccessStatus.OPEN_ERROR)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    // Each item must be a string; the cast throws for any other type, and nothing
                    // here catches it.
                    writer.WriteLine((string)data[i]);
                }

                writer.Flush();
            }
            return status;
        }

        /// <summary>
        /// Any exception from closing, including when no writer was ever created, is reported as
        /// OPEN_ERROR.
        /// </summary>
        public PdeDeviceAccessStatus CloseDevice()
        {

            PdeDeviceAccessStatus status = PdeDeviceAccessStatus.INVALID;

            try
            {
                writer.Close();
                status = PdeDeviceAccessStatus.SUCESS;
            }
            catch
            {
                status = PdeDeviceAccessStatus.OPEN_ERROR;
            }

            return status;
        }

        public void WriteDevice(BackgroundWorker worker)
        {
        }
    }
}
