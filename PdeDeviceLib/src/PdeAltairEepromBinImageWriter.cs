using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using PdeDeviceLib;
using PdeUtilities;

namespace PdeDeviceLib
{
    /// <summary>
    /// Builds an EEPROM binary image in memory during OpenDevice, and writes it to the bin file
    /// only in CloseDevice.
    /// </summary>
    public class PdeAltairEepromBinImageWriter : IDeviceWriter
    {
        private string binFile;
        private int binFileByteSize;
        private byte[] memImage;
        private BinaryWriter binWriter;

        private int NTPort;

        private PdeDeviceFamily deviceFamily;

        public PdeAltairEepromBinImageWriter(string binFileName)
        {
            // reader info
            binFile = binFileName;

            // writer info
            binWriter = null;

            // reg info
            binFileByteSize = 0;
            memImage = null;
        }

        /// <summary>
        /// Image layout: byte 0 is the 0x5A signature, byte 1 is left zero, bytes 2-3 hold the CSR
        /// byte count (low byte first), then 6 bytes per register. For example, 3 registers give 4
        /// + 3 * 6 = 22 bytes.
        /// </summary>
        public PdeDeviceAccessStatus OpenDevice(PdeDeviceFamily deviceFamily, List<PdeDevRegister> registerList, byte[] header, int NTPort)
        {
            PdeDeviceAccessStatus accessStatus = PdeDeviceAccessStatus.INVALID;
            this.deviceFamily = deviceFamily;
            this.NTPort = NTPort;

            // open output bin file for writing
            try
            {
                // FileMode.Create truncates an existing file, so a previous image is lost as soon
                // as this succeeds.
                binWriter = new BinaryWriter(File.Open(binFile, FileMode.Create));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                // A file that cannot be opened is reported as DEVICE_NOT_FOUND, and no image is
                // built.
                accessStatus = PdeDeviceAccessStatus.DEVICE_NOT_FOUND;
                return accessStatus;
            } // end try


            // put registers to write in a local list
            List<PdeDevRegister> writeRegList = new List<PdeDevRegister>();
            // A null or empty list yields a 4-byte image with a zero count.
            if (registerList != null && registerList.Count != 0)
            {
                foreach (PdeDevRegister reg in registerList)
                {
                    writeRegList.Add(reg);
                }
            }

            // allocate memory for eeprom image
            // size will be (reglistcnt * 6) + 4
            // return register list
            binFileByteSize = 4;

            if (writeRegList.Count > 0)
            {
                binFileByteSize += writeRegList.Count * 6;
            }

            memImage = new byte[binFileByteSize];

            // fill in binary image
            // now with memImage ready, let create eeprom image
            int byteIndex = 0;    // index into mem image

            // fill in bin header
            memImage[byteIndex] = (byte)0x5A; byteIndex++;

            // Byte 1 is skipped and stays zero from the allocation, so the count always starts at
            // offset 2.
            byteIndex++;

            // return reg list
            WriteRegisterList(ref memImage, ref byteIndex, writeRegList);

            // Nothing has been written to the file yet; CloseDevice writes memImage.
            return PdeDeviceAccessStatus.SUCESS;
            // end OpenDevice
        }

        /// <summary>
        /// The remaining overloads are not supported by this writer and always report INVALID.
        /// </summary>
        public PdeDeviceAccessStatus OpenDevice(PdeDevice dev, List<PdeDevRegister> registerList, byte[] header)
        {
            return PdeDeviceAccessStatus.INVALID;
        }

        public PdeDeviceAccessStatus OpenDevice(PdeDevice dev, List<object> data)
        {
            return PdeDeviceAccessStatus.INVALID;
        }

        public PdeDeviceAccessStatus OpenDevice(List<object> data, byte[] header)
        {
            return PdeDeviceAccessStatus.INVALID;
        }

        /// <summary>
        /// The count field is in bytes, not registers: 3 registers give 18 (0x12), stored as 0x12
        /// 0x00. Only entries of type Register are counted and written. The ushort cast wraps if
        /// the count passes 65535 bytes.
        /// </summary>
        private void WriteRegisterList(ref byte[] memImage, ref int byteIndex, List<PdeDevRegister> regList)
        {
            // Set the count of registers on what we are writing

            int registerSize = 6;
           
            int cntCsrsToWrite = 0;
            foreach (PdeDevRegister pdeReg in regList)
            {
                if (pdeReg.DevType == PdeDevObjectType.Register)
                {
                    cntCsrsToWrite++;
                }
            }

            // fill in number of registers to follow
            ushort localCount;
            localCount = (ushort)(cntCsrsToWrite * registerSize);
            memImage[byteIndex++] = (byte)(localCount & 0x00ff);
            memImage[byteIndex++] = (byte)(localCount >> 8);

            // first for csr registers
            // byte by byte
            ushort regAddr;
            uint regValue;
            if (regList.Count > 0)
            {
                foreach (PdeDevRegister pdeReg in regList)
                {
                    if (pdeReg.DevType == PdeDevObjectType.Register)
                    {
                        regAddr = 0;

                        // get address in eeprom
                        regAddr = PdeDeviceUtil.GetEepromAddressForCsrAddr(deviceFamily,
                            pdeReg.AbsoluteAddress, (uint)NTPort);

                        memImage[byteIndex++] = (byte)(regAddr & 0x00ff);
                        memImage[byteIndex++] = (byte)(regAddr >> 8);
                        


                        // get value
                        regValue = pdeReg.GetValue();

                        // least significant first
                        memImage[byteIndex + 0] = (byte)(regValue & 0x000000FF);
                        memImage[byteIndex + 1] = (byte)((regValue & 0x0000FF00) >> 8);
                        memImage[byteIndex + 2] = (byte)((regValue & 0x00FF0000) >> 16);
                        memImage[byteIndex + 3] = (byte)((regValue & 0xFF000000) >> 24);
                        byteIndex += 4;
                    }
                }
            }
            
            // end write regs
        }

        /// <summary>
        /// Requires a successful OpenDevice first. Otherwise the null writer or image throws, which
        /// is caught and reported as DEVICE_ERROR.
        /// </summary>
        public PdeDeviceAccessStatus CloseDevice()
        {
            PdeDeviceAccessStatus accessStatus = PdeDeviceAccessStatus.INVALID;

            try
            {
                for (int i = 0; i < memImage.Length; i++)
                {
                    binWriter.Write(memImage[i]);
                }

                binWriter.Close();
                accessStatus = PdeDeviceAccessStatus.SUCESS;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                accessStatus = PdeDeviceAccessStatus.DEVICE_ERROR;
                return accessStatus;
            } // end try

            return accessStatus;
        }

        /*  
         * This method has nothing to do since our entire component act as 
         * a background worker.
         */
        public void WriteDevice(BackgroundWorker worker)
        {
        }
        
    } // end class
} // end namespace
