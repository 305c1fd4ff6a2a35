/*
 * Contract for writing register data to a device. Its four OpenDevice overloads name the target as
 * a family plus NT port, as a device, or as raw object data, with or without a register list and
 * header.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PdeDeviceLib {
    public interface IDeviceWriter {
        PdeDeviceAccessStatus OpenDevice(PdeDeviceFamily deviceFamily, List<PdeDevRegister> registerList, byte[] header, int NTPort);
        PdeDeviceAccessStatus OpenDevice(PdeDevice dev, List<PdeDevRegister> registerList, Byte[] header);
        PdeDeviceAccessStatus OpenDevice(PdeDevice dev, List<Object> data);
        PdeDeviceAccessStatus OpenDevice(List<Object> data,Byte[] header);
        PdeDeviceAccessStatus CloseDevice();
        /// <summary>
        /// Takes the standard .NET BackgroundWorker type for running the write off the calling
        /// thread.
        /// </summary>
        void WriteDevice(BackgroundWorker worker);
    }
}
