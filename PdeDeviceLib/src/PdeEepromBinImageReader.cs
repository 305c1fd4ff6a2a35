using System;
using System.IO;
using System.Collections.Generic;

using PdeUtilities;

namespace PdeDeviceLib
{
    /// <summary>
    /// This class implements the IDeviceReader interface. Designed to
    /// read offline .bin files as if they were hardware devices.
    /// </summary>
    public class PdeEepromBinImageReader : IDeviceReader
    {
        private string binFile;

        /// <summary>
        /// The first 256 bytes of the file are read as a PCI configuration header to identify the
        /// device.
        /// </summary>
        private const int pciHeaderSize = 256;
        private int binFileDwordSize;                   // number of dwords in file
        private int binFileByteSize;                    // number of bytes in file

        private byte[] memImage;
                
        // binary file stuff
        private BinaryReader binReader;

        private PdeDeviceKey deviceKey;

        /// <summary>
        /// The header is read at construction. A file shorter than 256 bytes, or one with an
        /// unknown port type, throws PdeUnknownDeviceException. File-open failures propagate.
        /// </summary>
        public PdeEepromBinImageReader(string binFileName)
        {
            // reader info
            binFile = binFileName;
            binReader = null;

            // reads the Pci Config Space and determines the device key to access
            ReadBinHeader();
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

        public PdeDeviceKey GetDeviceKey()
        {
            return deviceKey;
        }

        //If the EEPROM's content does not "appear formatted" , or the EEPROM is inaccessible, the read fails.
        /*
         *  parameters:
         *      dev - DBB device to use for validating Eeprom
         */
        public PdeDeviceAccessStatus OpenDevice(ref PdeDevice dev)
        {
            PdeDeviceAccessStatus accessStatus = PdeDeviceAccessStatus.INVALID;

            // open input bin file for reading data
            try
            {
                binReader = new BinaryReader(File.Open(binFile, FileMode.Open, FileAccess.Read));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                // In OpenDevice, open failures are reported as a status instead of being thrown.
                accessStatus = PdeDeviceAccessStatus.DEVICE_NOT_FOUND;
                return accessStatus;
            } // end try

            // READ BIN FILE
            // allocate memory for eeprom image, size will be (bin file size)
            binFileByteSize = (int)binReader.BaseStream.Length;
            // Index of the last whole dword. Example: a 1024-byte file gives 256 dwords, so index
            // 255. A 1026-byte file gives 255 too.
            binFileDwordSize = (binFileByteSize / 4) - 1;

            memImage = new byte[binFileByteSize];

            int readCnt = 0;

            // Read may return fewer bytes than requested, so the loop repeats until the whole file
            // is in memory. The body runs at least once, so a zero-length read at any point,
            // including on an empty file, throws PdeException.
            do
            {
                int thisCnt = binReader.Read(memImage, readCnt, (binFileByteSize - readCnt));
                readCnt += thisCnt;

                if (thisCnt == 0)
                {
                    throw new PdeUtilities.PdeException("Unexpected end of file reached.");
                }
            } while (readCnt < binFileByteSize);

            // file read in, now check some file paramaters
            // does parsed value match number of elements from file
            if (binFileDwordSize < dev.AddressMap.CheckSumAddress)
            {
                CloseDevice();

                return PdeDeviceAccessStatus.ADDRESS_ERROR;
            }

            // get register array to fill
            // by construction the binArray (.bin array) and
            // the regArray (hw access array) are equal counts
            // so we can fill them from .bin file

            int localValue = 0;
            int i;
            PdeDevRegister localReg;
            // three big farts to get a dword from memImage, in the form
            // memImage = { MemImage[0] = {Pci header dword[0] {bit[0] = LSBit of dword} }
            // memImage[1] = { Pci header dword[1] }   ... memImage[7] = { Pci header dword[7] }
            // memImage[8] = { dword in image local to EEPROM[0] }   ...   
            // memImage[20] = { dword in image local to EEPROM[3] }
            // array. So we have to iterate in 4 byte intervals inorder to get all the 4 bytes
            // ie at i = 0, we grab bits 0-7 then iteration jumps to i = 4, which grabs bits 8-15 etc
            // My god this is confusing.

            for (i = 0; i <= dev.AddressMap.CheckSumAddress; i++)
            {
                // Each dword is stored most significant byte first. Example: bytes 12 34 56 78
                // give 0x12345678.
                localValue = memImage[(i * 4) + 3];
                localValue = (int)(localValue & 0xFFFF00FF) | ((memImage[(i * 4) + 2]) << 8);
                localValue = (int)(localValue & 0xFF00FFFF) | ((memImage[(i * 4) + 1]) << 16);
                localValue = (localValue & 0x00FFFFFF) | ((memImage[(i * 4)]) << 24);

                // Every index up to the checksum address must map to a register. Only the checksum
                // index may lack one, and its value goes to CrcRegister.
                localReg = dev.GetRegisterAtEepromAddress((uint)i);
                if (localReg != null)
                {
                    localReg.SetValue((UInt32)localValue);
                }
                else
                {
                    if (i != dev.AddressMap.CheckSumAddress)
                    {
                        // no registers found due to unsupported
                        // device or corrupt eeprom
                        CloseDevice();
                        return PdeDeviceAccessStatus.ADDRESS_ERROR;
                    }
                    dev.CrcRegister.SetValue((UInt32)localValue);
                }
            }

            // The file stays open until CloseDevice is called.
            return PdeDeviceAccessStatus.SUCESS;
        } // end OpenDevice

        public PdeDeviceAccessStatus CloseDevice()
        {
            // close read file
            if (binReader != null)
            {
                binReader.Close();
            }
            
            return PdeDeviceAccessStatus.SUCESS;
        }

        public void ReadBinHeader()
        {
            // open input bin file for reading data
            try
            {
                binReader = new BinaryReader(File.Open(binFile, FileMode.Open, FileAccess.Read));
            }
            catch (Exception e)
            {
                throw e;
            }

            int readCnt = 0;
            int totalCnt = 0;
            byte[] headerImage = new byte[pciHeaderSize];

            int devIdNum = 0;
            int vendIdNum = 0;

            // Only a single Read call is made. Fewer than 256 bytes returned is treated as an
            // unknown device.
            readCnt = binReader.Read(headerImage, totalCnt, pciHeaderSize);
            totalCnt += readCnt;
            
            if (readCnt < pciHeaderSize)
            {
                binReader.Close();
                throw new PdeUnknownDeviceException("Unable to determine device from EEPROM Context.");
            }
            //Reads the vendor and device ID from the pci header.
            devIdNum = (headerImage[1] | (headerImage[0] << 8));
            vendIdNum = (headerImage[3] | (headerImage[2] << 8));
            int revisionId = headerImage[11];

            
            deviceKey = new PdeDeviceKey(devIdNum, revisionId);
            deviceKey.PciVendorId = (UInt32)vendIdNum;
            deviceKey.ChipDeviceId = (UInt16)deviceKey.PciDeviceId;
            deviceKey.ChipVendorId = (UInt16)deviceKey.PciVendorId;
            deviceKey.ChipRevisionId = (Byte)deviceKey.PciRevision;
            deviceKey.PdeDevType = PdeDeviceUtil.DetermineBritetorDeviceType(deviceKey);
            binReader.Close();

            // An unsupported device returns without error and with Direction left unset.
            if (!PdeDeviceUtil.IsSupportedBritetorDevice(deviceKey, false))
            {
                return;
            }

            // The port type is the upper nibble of byte 105. Example: 0x45 gives type 4.
            PortType devicePort = (PortType)(headerImage[105] >> 4);
            switch (devicePort)
            {
                case PortType.PcieToPciBridge:
                    deviceKey.Direction = DeviceDirection.Forward;
                    break;

                case PortType.PciToPcieBridge:
                    deviceKey.Direction = DeviceDirection.Reverse;
                    break;

                // For endpoints, only Pex8114 gets Forward. The listed 85xx types keep Direction
                // unset, and any other type throws.
                case PortType.Endpoint:
                    switch(deviceKey.PdeDevType)
                    {
                        case PdeDeviceTypes.Pex8114:
                            deviceKey.Direction = DeviceDirection.Forward;
                            break;
                        case PdeDeviceTypes.Pex8508:
                        case PdeDeviceTypes.Pex8512:
                        case PdeDeviceTypes.Pex8516:
                        case PdeDeviceTypes.Pex8517:
                        case PdeDeviceTypes.Pex8518:
                        case PdeDeviceTypes.Pex8524:
                        case PdeDeviceTypes.Pex8532:
                            break;

                        default:
                            throw new PdeUnknownDeviceException("Unknown Device Id: " + devIdNum.ToString("X"));
                    }
                    break;

                case PortType.LegacyEndpoint:
                case PortType.RootPort:
                case PortType.Upstream:
                case PortType.Downstream:
                case PortType.RootEndpoint:
                case PortType.RootEventCollector:
                    deviceKey.Direction = DeviceDirection.Regular;
                    break;

                case PortType.PortInvalid:
                default:
                    throw new PdeUnknownDeviceException("Unknown Device/Port Type.");
            }
        }
    } // end class
} // end namespace
