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
    public class Pde8111EepromBinImageReader : IDeviceReader
    {
        /// <summary>
        /// Set by OpenDevice or the device constructor. OpenDeviceFromMemImage needs it, since
        /// every entry is looked up through it.
        /// </summary>
        private PdeDevice device;

        private PdeDeviceKey key;

        private string binFile;

        private int binFileDwordSize;                   // number of dwords in file
        private int binFileByteSize;                    // number of bytes in file

        // binary file stuff
        private BinaryReader binReader;        

        // registers stuff
        private List<PdeDevRegister> registerList;

        // misc bin parameters
        private int csrStart;       // where csr region starts
        private int csrCnt;         // # of bytes of csr region
        private int shmStart;       // where share mem region starts
        private int shmCnt;         // # of bytes of shared mem region

        private byte[] memImage;                    // holds bytes from file

        // header info read from eeprom
        private byte[] eepromHeader;                // header info in eeprom
        private List<PdeCsrEepromAddrPair> cstToEepromAddrMap;

        /// <summary>
        /// Reads from the named .bin file through OpenDevice. Every file opened this way reports
        /// the same fixed key.
        /// </summary>
        public Pde8111EepromBinImageReader(string binFileName)
        {
            // reader info
            binFile = binFileName;
            binReader = null;

            // header info read from eeprom
            eepromHeader = null;
            cstToEepromAddrMap = null;

            // reg info
            memImage = null;

            key = new PdeDeviceKey(0x8111, 0x10);
        }

        /// <summary>
        /// Leaves the file name, key and reader null. Use it with MemImage and
        /// OpenDeviceFromMemImage.
        /// </summary>
        public Pde8111EepromBinImageReader(PdeDevice device)
        {
            this.device = device;
        }
        
        public byte[] MemImage
        {
            get { return memImage; }
            set { memImage = value; }
        }

        public byte[] EepromHeader
        {
            get { return eepromHeader; }
        }

        public List<PdeDevRegister> GetPdeDevRegisterList()
        {
            return registerList;
        }

        public byte[] GetEepromHeader()
        {
            return eepromHeader;
        }

        public List<PdeCsrEepromAddrPair> GetCrsToEepromAddrMap()
        {
            return cstToEepromAddrMap;
        }

        public string GetDeviceFileName()
        {
            return binFile;
        }

        public PdeDeviceKey GetDeviceKey()
        {
            return key;
        }

        /// <summary>
        /// Layout: 2 header bytes, then a little-endian 16-bit byte count followed by that many
        /// 6-byte entries (address word, value dword), then a second count followed by that many
        /// 4-byte value entries. Example: count bytes 0C 00 give csrCnt 12, which is two entries
        /// from offset 4. The second count then sits at offset 16 and its entries start at 18.
        /// Returns false only for an image under 2 bytes, a count that is not a multiple of the
        /// entry width, or a region running past the end.
        /// </summary>
        private bool DetermineBinParamaters()
        {
            bool goodParser = true;
            int parsePos = 0;       // integer pointer into mem image

            if (memImage.Length < 2)
            {
                return !goodParser;
            }

            eepromHeader = new byte[2];
            eepromHeader[0] = memImage[0];
            eepromHeader[1] = memImage[1];
            parsePos += 2;

            // An image ending after the header still counts as parsed. The region counts keep
            // their earlier values, which are zero on a new reader.
            if (memImage.Length < parsePos + 2)
            {
                return goodParser;
            }

            csrCnt = (memImage[parsePos + 1] << 8) | memImage[parsePos];
            parsePos += 2;
            csrStart = parsePos;
            if ((csrCnt % 6) != 0 || memImage.Length < parsePos + csrCnt)
            {
                return !goodParser;
            }
            parsePos += csrCnt;

            // Likewise, an image ending after the first region parses, with shmCnt left as it was.
            if (memImage.Length < parsePos + 2)
            {
                return goodParser;
            }

            shmCnt = (memImage[parsePos + 1] << 8) | memImage[parsePos];
            parsePos += 2;
            if ((shmCnt % 4) != 0 || memImage.Length < parsePos + shmCnt)
            {
                return !goodParser;
            }
            shmStart = parsePos;
            
            return goodParser;
        }        

        //If the EEPROM's content does not "appear formatted" , or the EEPROM is inaccessible, the read fails.
        /*
         *  parameters:
         *      dev - DBB device to use for validating Eeprom
         */
        public PdeDeviceAccessStatus OpenDevice(ref PdeDevice dev)
        {
            PdeDeviceAccessStatus accessStatus = PdeDeviceAccessStatus.INVALID;
            device = dev;
            // open input bin file for reading data
            try
            {
                // FileShare.ReadWrite allows the open while another process has the file open for
                // writing. The reader stays open until CloseDevice.
                binReader = new BinaryReader(File.Open(binFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                accessStatus = PdeDeviceAccessStatus.DEVICE_NOT_FOUND;
                return accessStatus;
            } // end try

            // READ BIN FILE
            // allocate memory for eeprom image, size will be (bin file size)
            binFileByteSize = (int)binReader.BaseStream.Length;
            binFileDwordSize = (binFileByteSize / 4) - 1;

            memImage = new byte[binFileByteSize];

            int readCnt = 0;

            // Read may return fewer bytes than asked, so loop until the buffer is full. A zero
            // return throws rather than returning a status. A zero-length file also throws,
            // because the first Read asks for 0 bytes and gets 0.
            do
            {
                int thisCnt = binReader.Read(memImage, readCnt, (binFileByteSize - readCnt));
                readCnt += thisCnt;

                if (thisCnt == 0)
                {
                    throw new PdeUtilities.PdeException("Unexpected end of file reached.");
                }
            } while (readCnt < binFileByteSize);

            PdeDeviceAccessStatus stat = OpenDeviceFromMemImage(true);
            // Assigned even on OPEN_ERROR, when it holds the list from any earlier parse, or null.
            dev.EeppromPdeDevRegisterList = registerList;
            return stat;
        }

        public PdeDeviceAccessStatus OpenDeviceFromMemImage(bool fillDevice)
        {
            if (this.DetermineBinParamaters() == true)
            {
                // New lists for each parse. Both regions append in file order, so list and map
                // entries correspond one to one.
                registerList = new List<PdeDevRegister>();
                cstToEepromAddrMap = new List<PdeCsrEepromAddrPair>();

                //byte, byte, byte, byte region count, ... region ..., byte, byte, byte, byte region count, ... region...
                ReadRegisterList(csrStart, csrCnt, 6, true, fillDevice);

                ReadRegisterList(shmStart, shmCnt, 4, false, fillDevice);
            }
            else
            {
                return PdeDeviceAccessStatus.OPEN_ERROR;
            }

            return PdeDeviceAccessStatus.SUCESS;
        } // end OpenDevice

        /// <summary>
        /// With csrList, the first two bytes of each entry are the address. Without it, addresses
        /// run from 0x8000 by position, so the third 4-byte entry becomes 0x8008.
        /// </summary>
        private void ReadRegisterList(int startAddr, int byteCnt, int entryWidth, bool csrList, bool fillDevice)
        {
            UInt32 regStart = 0x00008000;
            int byteIndex = 0;
            for (int i = startAddr; i < (startAddr + byteCnt); i += entryWidth)
            {
                UInt32 localReg = 0;

                if (csrList)
                {
                    regStart = (UInt32)(memImage[i + 1] << 8) | (UInt32)(memImage[i]);

                    // The value follows the 2-byte address. EepromAddress and the map record this
                    // offset, not the entry start.
                    byteIndex = i + 2;
                }
                else
                {
                    byteIndex = i;
                }

                // Little-endian: bytes 78 56 34 12 give 0x12345678.
                localReg |= memImage[byteIndex];
                localReg |= (UInt32)((UInt32)memImage[byteIndex + 1] << 8);
                localReg |= (UInt32)((UInt32)memImage[byteIndex + 2] << 16);
                localReg |= (UInt32)((UInt32)memImage[byteIndex + 3] << 24);



                PdeCsrEepromAddrPair cear;
                cear = new PdeCsrEepromAddrPair();
                cear.csrAddr = regStart;
                cear.eepromAddr = (UInt32)byteIndex;
                cstToEepromAddrMap.Add(cear);


                PdeDevRegister localPdeReg = device.GetRegister(regStart);
                // Unknown addresses still yield an entry, so list positions stay aligned with the
                // image.
                if (localPdeReg == null)
                {
                    localPdeReg = new PdeDevIllegalRegister(regStart);
                }
                // clone reg list address
                PdeDevRegister holdReg = (PdeDevRegister)localPdeReg.Clone();
                // The value is set on the clone, not on the register returned by the device.
                holdReg.SetValue(localReg);
                holdReg.IsInEeprom = true;
                holdReg.EepromAddress = (UInt32)byteIndex;
                // Only 4-byte entries use this; 6-byte entries reload the address on every pass.
                regStart += 4;

                registerList.Add(holdReg);
            }
        }

        public PdeDeviceAccessStatus CloseDevice()
        {
            // Expects the file opened by OpenDevice.
            binReader.Close();

            return PdeDeviceAccessStatus.SUCESS;
        }
    } // end class
} // end namespace
