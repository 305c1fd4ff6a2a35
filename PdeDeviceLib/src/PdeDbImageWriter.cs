/*
 * Saves a PdeDevice to a file as a BinaryFormatter image. Only the OpenDevice overload taking a
 * device, register list and header does work: it keeps the device and creates or truncates the
 * file, ignoring the list and header. The other overloads return INVALID. Nothing is written until
 * CloseDevice, which serializes the kept device into the stream and closes it, so the file
 * reflects the device object's state at close time.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace PdeDeviceLib
{
    public class PdeDbImageWriter : IDeviceWriter
    {
        private PdeDevice device;
        private string dbFileName;
        protected BinaryFormatter outputFormatter;
        protected Stream outputStream;

        public PdeDbImageWriter(string fileName)
        {
            this.dbFileName = fileName;
            this.device = null;
        }

        public PdeDeviceAccessStatus OpenDevice(PdeDevice dev, List<PdeDevRegister> registerList, byte[] header)
        {
            PdeDeviceAccessStatus status = PdeDeviceAccessStatus.INVALID;
            device = dev;

            try
            {
                // FileShare.None keeps other openers out until CloseDevice; any failure here, such
                // as a bad path, is reported as OPEN_ERROR instead of thrown.
                outputStream = new FileStream(dbFileName, FileMode.Create, FileAccess.Write, FileShare.None);
                outputFormatter = new BinaryFormatter();

                status = PdeDeviceAccessStatus.SUCESS;
            }
            catch
            {
                status = PdeDeviceAccessStatus.OPEN_ERROR;
            }

            return status;
        }

        public PdeDeviceAccessStatus OpenDevice(PdeDevice dev, List<object> data)
        {
            return PdeDeviceAccessStatus.INVALID;
        }

        public PdeDeviceAccessStatus OpenDevice(PdeDeviceFamily deviceFamily, List<PdeDevRegister> registerList,
                                                byte[] header, int NTPort)
        {
            return PdeDeviceAccessStatus.INVALID;
        }

        public PdeDeviceAccessStatus OpenDevice(List<object> data, byte[] header)
        {
            return PdeDeviceAccessStatus.INVALID;
        }

        public PdeDeviceAccessStatus CloseDevice()
        {
            PdeDeviceAccessStatus status = PdeDeviceAccessStatus.INVALID;

            try
            {
                // A serialization failure is also reported as OPEN_ERROR; the stream is closed
                // after the try whether or not serialization succeeded.
                outputFormatter.Serialize(outputStream, device);
                status = PdeDeviceAccessStatus.SUCESS;
            }
            catch
            {
                status = PdeDeviceAccessStatus.OPEN_ERROR;
            }

            outputStream.Close();
            return status;
        }

        public void WriteDevice(BackgroundWorker worker)
        {
        }
    }
}
