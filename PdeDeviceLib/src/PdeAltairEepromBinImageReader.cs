/*
 * Loads a binary EEPROM image, from a file or from a byte array set through MemImage, and turns it
 * into a list of cloned register objects plus a map from CSR address to image offset. OpenDevice
 * reads the whole file into memImage and then calls OpenDeviceFromMemImage, which uses
 * DetermineBinParamaters to check a two-byte header and a little-endian CSR byte count before
 * ReadRegisterList walks the 6-byte entries. Each entry's 16-bit address is converted to a CSR
 * address by the utility chosen from device.Key.DeviceFamily, looked up on device (or on
 * specialDevice for special registers), cloned, and given the stored value, port and port name.
 * device must be set by a constructor or OpenDevice before OpenDeviceFromMemImage runs, and
 * specialDevice must be set before any image holding special registers is parsed.
 */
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
    public class PdeAltairEepromBinImageReader : IDeviceReader
    {
        /// <summary>
        /// Used only for lookups of registers flagged special in the family switch, through
        /// GetRegister_Legacy; it has no default and is set only through SpecialDevice.
        /// </summary>
        private PdeDevice specialDevice;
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

        /// <summary>
        /// Stays zero unless a two-argument constructor sets it, and the address conversion reads
        /// it only for the Deneb and Sirius families.
        /// </summary>
        private int ntPort;         // for conversion of CSR addresses, if necessary

        private byte[] memImage;                    // holds bytes from file

        // header info read from eeprom
        private byte[] eepromHeader;                // header info in eeprom
        /// <summary>
        /// Filled in image order, one pair per entry, so the n-th pair and the n-th register in
        /// registerList describe the same entry.
        /// </summary>
        private List<PdeCsrEepromAddrPair> cstToEepromAddrMap;

        public PdeAltairEepromBinImageReader(string binFileName)
        {
            // reader info
            binFile = binFileName;
            binReader = null;

            // header info read from eeprom
            eepromHeader = null;
            cstToEepromAddrMap = null;

            // reg info
            memImage = null;
            
            // This is bogus, but Mira/Altair/AltairXL Eeprom Header doesn't contain
            // any device Info to let us tell these devices apart.
            key = new PdeDeviceKey(0x8548, 0xAA);
        }

        // overloaded constructor... for use with NT Port conversions
        public PdeAltairEepromBinImageReader(string binFileName, int ntPort)
            : this(binFileName) {
                this.ntPort = ntPort;
        }

        /// <summary>
        /// This path leaves binFile and key null, so it suits callers that assign MemImage and call
        /// OpenDeviceFromMemImage instead of opening a file.
        /// </summary>
        public PdeAltairEepromBinImageReader(PdeDevice device)
        {
            this.device = device;
        }

        // overloaded constructor
        public PdeAltairEepromBinImageReader(PdeDevice device, int ntPort)
            : this(device) {
                this.ntPort = ntPort;
        }
        
        public PdeDevice SpecialDevice
        {
            set { specialDevice = value; }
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
        /// Returns 0 when the layout fits, -1 when the image is too short or the count is not a
        /// whole number of 6-byte entries, and -2 when the count is 0xFF00 or more. An image of two
        /// or three bytes returns 0 without touching csrCnt, which then keeps its previous value,
        /// zero on a fresh object. Example: bytes 2 and 3 of 0x0C, 0x00 give csrCnt 12, two entries
        /// starting at offset 4, and need at least 16 bytes in the image.
        /// </summary>
        private int DetermineBinParamaters()
        {
            int returnVal = 0;
            int DBCnt = -1;

            int parsePos = 0;       // integer pointer into mem image

            if (memImage.Length < 2)
            {
                return DBCnt;
            }

            eepromHeader = new byte[2];
            eepromHeader[0] = memImage[0];
            eepromHeader[1] = memImage[1];
            parsePos += 2;

            if (memImage.Length < parsePos + 2)
            {
                return returnVal;
            }


            // Low byte comes first, so 0x0C followed by 0x01 gives 0x010C.
            csrCnt = (memImage[parsePos + 1] << 8) | memImage[parsePos];

            // csrCnt is zeroed here so a later two- or three-byte image cannot reuse this count.
            if (csrCnt >= 0xFF00)
            {
                csrCnt = 0;
                return -2;
            }

            parsePos += 2;
            csrStart = parsePos;
            if ((csrCnt % 6) != 0 || memImage.Length < parsePos + csrCnt)
            {
                return DBCnt;
            }
            parsePos += csrCnt;

            return returnVal;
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
                // FileShare.ReadWrite lets the file stay open for writing elsewhere while it is
                // read; any open failure is printed and reported as DEVICE_NOT_FOUND rather than
                // thrown.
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

            // Read may return fewer bytes than asked, so the loop repeats until the whole length
            // is in memImage; a zero-byte read before then throws instead of leaving a partly
            // filled image.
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
            // Assigned whatever the parse produced; on a failed parse this is the empty list
            // created at the start of OpenDeviceFromMemImage, not null.
            dev.EeppromPdeDevRegisterList = registerList;
            return stat;

        }

        public PdeDeviceAccessStatus OpenDeviceFromMemImage(bool fillDevice)
        {
            // Both lists are replaced before parsing, so each call starts fresh and results from
            // an earlier image are dropped even when this parse fails.
            registerList = new List<PdeDevRegister>();
            cstToEepromAddrMap = new List<PdeCsrEepromAddrPair>();

            // parse it, yo
            int statusFlag = this.DetermineBinParamaters();

            if (statusFlag == 0)
            {
                ReadRegisterList(csrStart, csrCnt, 6, true, fillDevice);
            }
            else if (statusFlag == -2)
            {
                return PdeDeviceAccessStatus.INVALID_LENGTH;
            }
            else
            {
                return PdeDeviceAccessStatus.OPEN_ERROR;
            }
            return PdeDeviceAccessStatus.SUCESS;
        } // end OpenDevice

        /// <summary>
        /// entryWidth sets the step between entries; with csrList true each entry is a 2-byte
        /// address followed by a 4-byte value, otherwise each entry is a bare 4-byte value whose
        /// address runs on from 0x8000 in steps of 4.
        /// </summary>
        private void ReadRegisterList(int startAddr, int byteCnt, int entryWidth, bool csrList, bool fillDevice)
        {
            UInt32 regStart = 0x00008000;
            int byteIndex = 0;
            for (int i = startAddr; i < (startAddr + byteCnt); i += entryWidth)
            {
                UInt32 localReg = 0;
                bool isSpecialRegister = false;
                bool isStationRegister = false;

                if (csrList)
                {
                    // read in the CSR address and convert it to a value we can
                    // use to lookup in our Dbb Device.
                    ushort eepromCsrToConvert = (ushort)((memImage[i + 1] << 8) | (memImage[i]));

                    // A family not listed leaves regStart unchanged, so such an entry takes the
                    // previous entry's address plus 4, or 0x8000 for the first entry.
                    switch (device.Key.DeviceFamily)
                    {
                        // Altair will not entertain an NT Port, so go like hell if some clown does this.
                        case PdeDeviceFamily.AltairDeviceFamily:
                        case PdeDeviceFamily.AltairXLDeviceFamily:
                            regStart = PdeDeviceUtil.PdeAltairUtil.GetCsrAddressForEeprom(eepromCsrToConvert, false);
                            break;

                        case PdeDeviceFamily.DenebDeviceFamily:
                            regStart = PdeDeviceUtil.PdeDenebUtil.GetCsrAddressForEeprom(eepromCsrToConvert, this.ntPort, false);
                            break;

                        case PdeDeviceFamily.SiriusDeviceFamily:
                            regStart = PdeDeviceUtil.PdeSiriusUtil.GetCsrAddressForEeprom(eepromCsrToConvert, this.ntPort, false);
                            break;

                        case PdeDeviceFamily.CygnusDeviceFamily:
                            regStart = PdeDeviceUtil.PdeCygnusUtil.GetCsrAddressForEeprom(eepromCsrToConvert, false);

                            if (PdeDeviceUtil.PdeCygnusUtil.IsStationRegister(eepromCsrToConvert))
                            {
                                isStationRegister = true;
                            }
                            else
                            {
                                isStationRegister = false;
                            }

                            break;

                        case PdeDeviceFamily.DracoDeviceFamily:
                            regStart = PdeDeviceUtil.PdeDracoUtil.GetCsrAddressForEeprom(eepromCsrToConvert, false);

                            if (PdeDeviceUtil.PdeDracoUtil.IsStationRegister(eepromCsrToConvert))
                            {
                                isStationRegister = true;
                            }
                            else
                            {
                                isStationRegister = false;
                            }

                            break;
                        case PdeDeviceFamily.Draco2DeviceFamily:
                            regStart = PdeDeviceUtil.PdeDraco2Util.GetCsrAddressForEeprom(eepromCsrToConvert, false);

                            if (PdeDeviceUtil.PdeDraco2Util.IsStationRegister(eepromCsrToConvert))
                            {
                                isStationRegister = true;
                            }
                            else
                            {
                                isStationRegister = false;
                            }

                            break;

                        case PdeDeviceFamily.MiraDeviceFamily:
                            // When PciDeviceId is 0x8605 no address is treated as special, so all
                            // lookups go to device rather than specialDevice.
                            isSpecialRegister = (this.device.Key.PciDeviceId != 0x8605)
                                && PdeDeviceUtil.PdeMiraUtil.IsSpecialRegister(eepromCsrToConvert);

                            regStart = PdeDeviceUtil.PdeMiraUtil.GetCsrAddressForEeprom(eepromCsrToConvert, isSpecialRegister, false);

                            break;
                    }

                    // The 4-byte value starts just after the 2-byte address.
                    byteIndex = i + 2;
                }
                else
                {
                    byteIndex = i;
                }

                // Bytes are assembled least significant first, so 0x78, 0x56, 0x34, 0x12 give
                // 0x12345678.
                localReg |= memImage[byteIndex];
                localReg |= (UInt32)((UInt32)memImage[byteIndex + 1] << 8);
                localReg |= (UInt32)((UInt32)memImage[byteIndex + 2] << 16);
                localReg |= (UInt32)((UInt32)memImage[byteIndex + 3] << 24);



                // The map keeps the converted CSR address and the offset of the value bytes, not
                // of the address bytes.
                PdeCsrEepromAddrPair cear;
                cear = new PdeCsrEepromAddrPair();
                cear.csrAddr = regStart;
                cear.eepromAddr = (UInt32)byteIndex;
                cstToEepromAddrMap.Add(cear);


                // retrieve the register for this start address
                PdeDevRegister localPdeReg = null;

                if (isSpecialRegister)
                {
                    localPdeReg = this.specialDevice.GetRegister_Legacy(regStart);
                }
                else
                {
                    localPdeReg = device.GetRegister(regStart);
                }

                // Addresses the device does not know still become entries, as illegal registers,
                // so the register list and the address map always stay the same length.
                if (localPdeReg == null)
                {
                    localPdeReg = new PdeDevIllegalRegister(regStart);
                }

                // This sets the flag on the object returned by the lookup, before cloning, so the
                // clone made next carries it too.
                localPdeReg.IsStationRegister = isStationRegister;

                // clone reg
                PdeDevRegister holdReg = (PdeDevRegister)localPdeReg.Clone();
                holdReg.AbsoluteAddress = regStart;
                // Port is the integer quotient of the absolute address by the port width, and the
                // name checks below run in order with the first match winning.
                holdReg.Port = (Int32)(regStart / PdeUtilities.PdeCommons.PORT_WIDTH);

                holdReg.PortName = "Port:";

                string localPortName = "";

                // Special registers are named by address alone, 3 below 4096 and 4 from there up,
                // before any port-number check.
                if (holdReg.DevType == PdeDevObjectType.MiraSpecialRegister)
                {
                    if (holdReg.AbsoluteAddress < 4096)
                    {
                        localPortName = "3";
                    }
                    else
                    {
                        localPortName = "4";
                    }
                }
                else if ((holdReg.Port == this.device.NTLinkPort) || (holdReg.Port == 0x3D))
                {
                    // The device's own NT link port wins over the NT virtual check because it is
                    // tested first.
                    localPortName = "NT-Link";
                }
                else if ((holdReg.Port == this.device.NTVirtualPort) || (holdReg.Port == 0x3C))
                {
                    localPortName = "NT-Virtual";
                }
                else if (holdReg.Port == 0x40)
                {
                    localPortName = "NTP2P";
                }
                else if ((holdReg.Port == 0x41) || (holdReg.Port == 0x21) || (holdReg.Port == 0x22) || 
                    (holdReg.Port == 0x23) || (holdReg.Port == 0x24))
                {
                    localPortName = "DMA";
                }
                else
                {
                    localPortName = holdReg.Port.ToString();
                }
                // The final name is always "Port:" followed by one of the labels above or the
                // decimal port number.
                holdReg.PortName += localPortName;

                holdReg.SetValue(localReg);
                holdReg.IsInEeprom = true;
                holdReg.EepromAddress = (UInt32)byteIndex;
                holdReg.EepromAddress = (UInt32)byteIndex;
                // This only matters when csrList is false, where the next entry's address is not
                // read from the image.
                regStart += 4;

                registerList.Add(holdReg);

            }
        }

        public PdeDeviceAccessStatus CloseDevice()
        {
            //This is possible for case of filetoload errors
            if (binReader != null)
            {
                // binReader is null when the object came from a device constructor or when the
                // file failed to open.
                binReader.Close();
            }

            return PdeDeviceAccessStatus.SUCESS;
        }
    } // end class
} // end namespace
