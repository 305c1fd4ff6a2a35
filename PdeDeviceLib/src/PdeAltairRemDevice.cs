/*
 * Gives remote access through a PdeRemLib handle to one group of device families: it reads an NT
 * status register and moves configuration between the device and its EEPROM. SyncEepromFromDevice
 * builds an image from the register list with BuildEepromImage and writes it word by word.
 * SyncDeviceFromEeprom reads the raw image with ReadEepromImage, whose length comes from
 * DetermineEepromImageSize, and parses it with a family-specific reader; if parsing fails it
 * rewrites the EEPROM from the device. NTPort, which CheckNTStatus sets, feeds both the
 * Deneb/Sirius reader and the EEPROM address computation, so CheckNTStatus should run before
 * either sync.
 */
using System;
using System.Collections.Generic;
using TorraZo;
using PdeUtilities;

namespace PdeDeviceLib
{
    /// <summary>
    /// PdeCygnusRemDevice derives from this class and replaces the NT check and the image builder;
    /// the other overrides here are shared with it.
    /// </summary>
    public class PdeAltairRemDevice : PdeRemDevice
    {
        public PdeAltairRemDevice(uint handle, PdeDeviceKey key, PdeRemLib rLib) : base(handle, key, rLib) { }

        /// <summary>
        /// The new proxy uses the same handle, key and remote library, so it reaches the same
        /// device, and it is recorded in CloneList.
        /// </summary>
        public override PdeDeviceProxy CloneProxy()
        {
            PdeDeviceProxy cloned = new PdeAltairRemDevice(devHandle, deviceKey, remoteLib);
            CloneList.Add(cloned);

            return cloned;
        }

        /// <summary>
        /// Reads one 32-bit status register and may update NTPort and ntP2PEnabled. It only ever
        /// sets them and never clears them, and it returns at once for the Altair, AltairXL and
        /// Mira families.
        /// </summary>
        public override void CheckNTStatus()
        {
            uint NT_STAT_PORT_MASK  = 0x0004_0000;
            uint NT_STAT_EN_MASK    = 0x0000_0040;
            int NT_STAT_PORT_OFFSET = 18;
            int NT_STAT_EN_OFFSET   = 6;
            uint res                = 0;

            RETURN_CODE rc      = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
            uint ntStatId       = 0x1DC;
            // The default mask keeps bits 25:24, a two-bit port number; Sirius widens it to bits
            // 27:24.
            uint ntStatIdmask   = 0x0300_0000;

            PdeDeviceFamily df = Key.DeviceFamily;

            if ((df == PdeDeviceFamily.AltairDeviceFamily) ||
                (df == PdeDeviceFamily.AltairXLDeviceFamily) ||
                (df == PdeDeviceFamily.MiraDeviceFamily))
            {
                return;
            }
            if (df == PdeDeviceFamily.SiriusDeviceFamily)
            {
                ntStatIdmask = 0x0F00_0000;
            }

            uint ntRegValue = 0;
            // Every later bit test requires a successful read; a value of all ones is treated like
            // a failed read.
            rc = remoteLib.MemRead(devHandle, ntStatId, ref ntRegValue);

            // if we couldn't read the register or if we're reading a device with NT not active
            // just return and leave initialized state
            if ((rc == RETURN_CODE.BRITETOR_SUCCESS) && (ntRegValue != 0xFFFF_FFFF))
            {
                // mask off state bits
                res = ((ntRegValue & NT_STAT_PORT_MASK) >> NT_STAT_PORT_OFFSET);
                // res is bit 18 of the register. Example: 0x0204_0040 gives res 1 and port
                // (0x0200_0000 >> 24) = 2.
                if ((res == 0x1) || (res == 0x2))
                {
                    // mask off NT port bits
                    int ntPort = (int)((ntRegValue & ntStatIdmask) >> 24);
                    this.NTPort = ntPort;
                }
            }

            // Bit 6 is tested even when the port bit was clear, so the success and not-all-ones
            // guard is repeated here. With 0x0204_0040, bit 6 is set and ntP2PEnabled becomes
            // true.
            res = ((ntRegValue & NT_STAT_EN_MASK) >> NT_STAT_EN_OFFSET);
            if ((res == 0x1) && (rc == RETURN_CODE.BRITETOR_SUCCESS) && (ntRegValue != 0xFFFF_FFFF))
            {
                ntP2PEnabled = true;
            }
        }

        /// <summary>
        /// Replaces the EEPROM contents with an image built from the current register values.
        /// </summary>
        public override void SyncEepromFromDevice()
        {
            // OFFLINE mode is handed to the base implementation before any remote call is made.
            if (AccessMode == PdeDeviceAccessMode.OFFLINE)
            {
                base.SyncEepromFromDevice();
                return;
            }

            if (!this.ValidateDevice())
            {
                return;
            }

            // Checked again after ValidateDevice has run; if the mode is OFFLINE by now, the base
            // implementation handles it.
            if (AccessMode == PdeDeviceAccessMode.OFFLINE)
            {
                base.SyncEepromFromDevice();
                return;
            }

            uint csrByteCnt         = 0;
            uint shmByteCnt         = 0;
            uint eepromImageByteCnt = 0;

            // The register list sync runs before the counts are computed, and the counts are
            // passed by ref so that BuildEepromImage receives exactly what
            // SyncCsrAddrToEepromAddrMap produced.
            SyncEepromRegisterList();

            SyncCsrAddrToEepromAddrMap(ref csrByteCnt, ref eepromImageByteCnt, ref shmByteCnt);
            byte[] eepromImage = BuildEepromImage(csrByteCnt, shmByteCnt, eepromImageByteCnt);
            uint val;

            // BuildEepromImage rounds the length up to a multiple of 4, so i + 3 stays in range.
            // Bytes are packed little-endian: 5A 00 10 00 becomes 0x0010_005A and is written at
            // word index i / 4 = 0.
            for (uint i = 0; i < eepromImage.Length; i += 4)
            {
                val = ((uint)eepromImage[i]);
                val |= ((uint)eepromImage[i + 1] << 8);
                val |= ((uint)eepromImage[i + 2] << 16);
                val |= ((uint)eepromImage[i + 3] << 24);
                remoteLib.EepromWrite(devHandle, i / 4, val);
            }
        }

        /// <summary>
        /// Loads the register list, the header and the CSR-to-EEPROM address map from the raw
        /// EEPROM image, using a parser chosen by family.
        /// </summary>
        public override void SyncDeviceFromEeprom()
        {
            string errMsg;
            if (AccessMode == PdeDeviceAccessMode.OFFLINE)
            {
                base.SyncDeviceFromEeprom();
                return;
            }

            if (!this.ValidateDevice())
            {
                return;
            }

            if (AccessMode == PdeDeviceAccessMode.OFFLINE)
            {
                base.SyncDeviceFromEeprom();
                return;
            }

            PdeDeviceTypes devType      = Key.PdeDevType;
            PdeDeviceFamily devFamily   = Key.DeviceFamily;

            // Families not listed here throw PdeUnknownDeviceException from the default case.
            switch (devFamily)
            {
                case PdeDeviceFamily.SlcBridgeDeviceFamily:
                case PdeDeviceFamily.AltairDeviceFamily:
                case PdeDeviceFamily.AltairXLDeviceFamily:
                case PdeDeviceFamily.DenebDeviceFamily:
                case PdeDeviceFamily.SiriusDeviceFamily:
                case PdeDeviceFamily.CygnusDeviceFamily:
                case PdeDeviceFamily.DracoDeviceFamily:
                case PdeDeviceFamily.MiraDeviceFamily:
                case PdeDeviceFamily.Draco2DeviceFamily:
                    {
                        // When the EEPROM is reported missing or access is denied, nothing is
                        // reset and the device model is left as it was.
                        PDE_EEPROM_STATUS eepromStatus = RemoteLib.EepromPresent(devHandle);

                        // return for if device access was, strap pulled device, and access denied device.
                        if (eepromStatus == PDE_EEPROM_STATUS.PDE_EEPROM_STATUS_NOT_PRESENT
                            || eepromStatus == PDE_EEPROM_STATUS.PDE_EEPROM_STATUS_ACCESS_DENIED)
                        {
                            return;
                        }

                        // Initialize
                        Device.CsrAddrToEepromAddrMap = new List<PdeCsrEepromAddrPair>();
                        // The map and header are reset before reading. A null or empty image
                        // therefore leaves an empty map and the default two-byte header, while
                        // EeppromPdeDevRegisterList keeps its previous value.
                        Device.EepromHeader = new byte[] { 0x5A, 0x00 };
        
                        try
                        {
                            // Returns null when the first word lacks the expected signature byte,
                            // and throws PdeDeviceEepromException if that first read fails.
                            byte[] image = ReadEepromImage();
                            if (image != null && image.Length > 0)
                            {
                                IDeviceReader rdr = null;
                                PdeDeviceAccessStatus rc = PdeDeviceAccessStatus.INVALID;

                                // Every family listed uses PdeAltairEepromBinImageReader except
                                // SlcBridge. Mira also passes SpecialDevice, and Deneb and Sirius
                                // pass the NTPort that CheckNTStatus set.
                                switch (devFamily)
                                {
                                    case PdeDeviceFamily.AltairDeviceFamily:
                                    case PdeDeviceFamily.AltairXLDeviceFamily:
                                    case PdeDeviceFamily.CygnusDeviceFamily:
                                    case PdeDeviceFamily.DracoDeviceFamily:
                                    case PdeDeviceFamily.Draco2DeviceFamily:
                                        {
                                            PdeAltairEepromBinImageReader altairRdr = new PdeAltairEepromBinImageReader(Device);
                                            altairRdr.MemImage = image;
                                            rc = altairRdr.OpenDeviceFromMemImage(false);
                                            rdr = altairRdr;
                                            break;
                                        }
                                    case PdeDeviceFamily.MiraDeviceFamily:
                                        {
                                            PdeAltairEepromBinImageReader miraRdr = new PdeAltairEepromBinImageReader(Device);
                                            miraRdr.SpecialDevice = this.SpecialDevice;
                                            miraRdr.MemImage = image;
                                            rc = miraRdr.OpenDeviceFromMemImage(false);
                                            rdr = miraRdr;
                                            break;
                                        }
                                    case PdeDeviceFamily.DenebDeviceFamily:
                                    case PdeDeviceFamily.SiriusDeviceFamily:
                                        {
                                            PdeAltairEepromBinImageReader siriusRdr = new PdeAltairEepromBinImageReader(Device, this.NTPort);
                                            siriusRdr.MemImage = image;
                                            rc = siriusRdr.OpenDeviceFromMemImage(false);
                                            rdr = siriusRdr;
                                            break;
                                        }
                                    case PdeDeviceFamily.SlcBridgeDeviceFamily:
                                        {
                                            Pde8111EepromBinImageReader bridgeRdr = new Pde8111EepromBinImageReader(Device);
                                            bridgeRdr.MemImage = image;
                                            rc = bridgeRdr.OpenDeviceFromMemImage(false);
                                            rdr = bridgeRdr;
                                            break;
                                        }
                                    default:
                                        errMsg = "Device Type " + devType.ToString() + "does not support variable EEPROM addressing.";
                                        throw new PdeUnknownDeviceException(errMsg);
                                }//switch (devFamily)
                      
                                // Only a successful parse replaces the register list, header and
                                // map. Otherwise SyncEepromFromDevice rewrites the EEPROM from the
                                // device's current registers, so an image that cannot be parsed
                                // gets replaced.
                                if (rc == PdeDeviceAccessStatus.SUCESS)
                                {
                                    Device.EeppromPdeDevRegisterList    = rdr.GetPdeDevRegisterList();
                                    Device.EepromHeader                 = rdr.GetEepromHeader();
                                    Device.CsrAddrToEepromAddrMap       = rdr.GetCrsToEepromAddrMap();                 
                                }
                                else
                                {
                                    // there was a problem reading the new format so refresh the EEPROM
                                    SyncEepromFromDevice();
                                }
                            }
                        }
                        catch (System.Exception exception)
                        {
                            // On any exception the message is printed, the register list is set to
                            // null, the header and map go back to their defaults, and the
                            // exception is thrown again to the caller.
                            Console.WriteLine(exception.Message);
    
                            Device.EeppromPdeDevRegisterList    = null;
                            Device.EepromHeader                 = new byte[] { 0x5A, 0x00 };
                            Device.CsrAddrToEepromAddrMap       = new List<PdeCsrEepromAddrPair>();
    
                            throw exception;
                        }
    
                        break;
                    }
                default:
                    {
                        errMsg = "Device Type " + devType.ToString() + "does not support variable EEPROM addressing.";
                        throw new PdeUnknownDeviceException(errMsg);
                    }
            }
        }

        /// <summary>
        /// The layout is all little-endian: the header bytes, then a 2-byte CSR byte count, then a
        /// 2-byte EEPROM address and a 4-byte value for each register below SharedMemoryBase. At
        /// the first register at or above that base, a 2-byte shared-memory count is inserted, and
        /// later shared-memory registers get only their value. CSR registers must come before
        /// shared-memory registers in the list, and byteSize must cover every byte written.
        /// </summary>
        protected override byte[] BuildEepromImage(uint csrByteCnt, uint shmByteCnt, uint byteSize)
        {
            bool shmFlag        = true;
            int imageCsrIndex   = 0;

            // Rounds up to a whole word. Example: header 2 + count 2 + three CSR registers × 6 =
            // 22, which becomes (5 + 1) × 4 = 24; the trailing bytes stay zero.
            if (byteSize % 4 != 0)
            {
                byteSize = ((byteSize / 4 + 1) * 4);
            }

            byte[] image = new byte[byteSize]; // 4 byte boundry

            for (int i = 0; i < Device.EepromHeader.Length; i++)
            {
                image[i] = Device.EepromHeader[i];
                imageCsrIndex++;
            }

            // Write the CSR byte count
            image[imageCsrIndex++] = (byte)(csrByteCnt & 0xFF);
            image[imageCsrIndex++] = (byte)((csrByteCnt >> 8) & 0xFF);

            // Write CSR registers with a CSR Address below the shared memory base
            foreach (PdeDevRegister reg in Device.EeppromPdeDevRegisterList)
            {
                if (reg.AbsoluteAddress < Device.SharedMemoryBase)
                {
                    // Write the EEPROM address for the CSR
                    ushort eepromAddr = 0;
                    // The address depends on the family, the CSR address and NTPort, so NTPort
                    // must already match the device.
                    eepromAddr = PdeDeviceUtil.GetEepromAddressForCsrAddr(Key.DeviceFamily, reg.AbsoluteAddress, (uint)NTPort);

                    image[imageCsrIndex++] = (byte)(eepromAddr & 0xFF);
                    image[imageCsrIndex++] = (byte)((eepromAddr >> 8) & 0xFF);
                }
                else if (shmFlag)
                {
                    image[imageCsrIndex++] = (byte)(shmByteCnt & 0xFF);
                    image[imageCsrIndex++] = (byte)((shmByteCnt >> 8) & 0xFF);
                    shmFlag = false;
                }

                uint val = reg.GetValue();
                image[imageCsrIndex++] = (byte)(val & 0xFF);
                image[imageCsrIndex++] = (byte)((val >> 8) & 0xFF);
                image[imageCsrIndex++] = (byte)((val >> 16) & 0xFF);
                image[imageCsrIndex++] = (byte)((val >> 24) & 0xFF);
            }

            return image;
        }

        /// <summary>
        /// Returns null when DetermineEepromImageSize finds no signature.
        /// </summary>
        public override byte[] ReadEepromImage()
        {
            byte[] eepromImage  = null;
            uint eepromSize     = DetermineEepromImageSize(Key.DeviceFamily);

            if (eepromSize > 0)
            {
                RETURN_CODE eepromStatus    = RETURN_CODE.BRITETOR_SUCCESS;
                // Adds the remainder modulo 4: 22 becomes 24, which is read as six 32-bit words.
                // Only eepromSize / 4 whole words are read.
                eepromSize += (eepromSize % 4);
                eepromImage = new byte[eepromSize];

                // Reading stops at the first failed EepromRead. Words not read stay zero, so a
                // partial image is returned without an error.
                for (uint i = 0; (i < eepromSize / 4) && (eepromStatus == RETURN_CODE.BRITETOR_SUCCESS); i++)
                {
                    uint eepromReadData = 0xFFFF_FFFF;
                    eepromStatus = RemoteLib.EepromRead(devHandle, i, ref eepromReadData);

                    if (eepromStatus == RETURN_CODE.BRITETOR_SUCCESS)
                    {
                        // Each word is unpacked little-endian: 0x0010_005A gives the bytes 5A 00
                        // 10 00.
                        eepromImage[i * 4]          = (byte)(eepromReadData & 0xFF);
                        eepromImage[(i * 4) + 1]    = (byte)(((eepromReadData & 0xFF00) >> 8) & 0xFF);
                        eepromImage[(i * 4) + 2]    = (byte)(((eepromReadData & 0xFF_0000) >> 16) & 0xFF);
                        eepromImage[(i * 4) + 3]    = (byte)(((eepromReadData & 0xFF00_0000) >> 24) & 0xFF);
                    }
                }
            }
            return eepromImage;
        }

        /// <summary>
        /// The low byte of word 0 must match the signature, or 0 is returned. The upper 16 bits
        /// give the first section's byte count, and for SlcBridge a second 16-bit count after that
        /// section is added too. Example: word 0 = 0x0010_005A gives 2 + 16 + 2 = 20 bytes.
        /// </summary>
        private uint DetermineEepromImageSize(PdeDeviceFamily family)
        {
            RETURN_CODE eepromStatus    = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
            uint eepromReadData         = 0xFFFF_FFFF;
            uint eepromSize             = 0;
            uint index                  = 0;
            uint remainder              = 0;
            uint shfSize                = 0;
            uint temp                   = 0;
            byte expectedHeaderValue    = 0xFF;
            bool isSixteenBit           = false;
            bool shfSizeExists          = false;

            switch (family)
            {
                case PdeDeviceFamily.AltairDeviceFamily:
                case PdeDeviceFamily.AltairXLDeviceFamily:
                case PdeDeviceFamily.DenebDeviceFamily:
                case PdeDeviceFamily.SiriusDeviceFamily:
                case PdeDeviceFamily.CygnusDeviceFamily:
                case PdeDeviceFamily.DracoDeviceFamily:
                case PdeDeviceFamily.MiraDeviceFamily:
                case PdeDeviceFamily.Draco2DeviceFamily:
                    expectedHeaderValue = 0x5A;
                    break;

                case PdeDeviceFamily.SlcBridgeDeviceFamily:
                    isSixteenBit = true;
                    shfSizeExists = true;
                    expectedHeaderValue = 0x5A;
                    break;

                default:
                    throw new PdeUnknownDeviceException("Device does not support variable EEPROM addressing.");
            }

            // A failure on this first read throws; a failure on the later SlcBridge read returns
            // the size found so far.
            eepromStatus = RemoteLib.EepromRead(this.devHandle, index, ref eepromReadData);
            if (eepromStatus != RETURN_CODE.BRITETOR_SUCCESS)
            {
                throw new PdeDeviceEepromException("EepromRead Failed.  Try again or abort.");
            }

            if ((eepromReadData & 0xFF) != expectedHeaderValue)
            {
                return eepromSize;
            }

            if (!isSixteenBit)
            {
                // signature and CSR byte count
                eepromSize += 2; 
            }
            else
            {
                // signature and CSR byte count
                eepromSize += 2; 
            }

            // An upper half of 0xFFFF stops here, with only the first 2 bytes counted.
            shfSize = eepromReadData >> 16;
            if (shfSize == 0xffff)
            {
                return eepromSize;
            }

            // SHF byte count
            eepromSize += shfSize + 2; 

            // This is the byte address to start scanning for SHF size
            index = eepromSize;
            // Splits the byte address of the second count into a word index and a byte offset:
            // byte 20 is word 5, offset 0.
            remainder = index % 4;
            index /= 4;
      
            if (shfSizeExists)
            {
                eepromStatus = RemoteLib.EepromRead(this.devHandle, index, ref eepromReadData);
                if (eepromStatus != RETURN_CODE.BRITETOR_SUCCESS)
                {
                    return eepromSize;
                }

                // Takes the 16-bit little-endian count that starts at that byte offset. Example:
                // at offset 0, word 0x1234_0008 gives 8, so the size becomes 20 + 2 + 8 = 30.
                int shift = (int)remainder * 8;
                int mask = 0xFF << shift;
                temp = eepromReadData & (uint)mask;
                temp = (uint)((int)temp >> shift);
                mask = 0xFF << (shift + 8);
                uint temp2 = eepromReadData & (uint)mask;
                temp2 = (uint)((int)temp2 >> shift);
                temp |= temp2;

                // A count of 0xFFFF or more ends the scan without adding the second section.
                if (temp >= 0xFFFF)
                {
                    return eepromSize;
                }

                // Account for two-byte byte count
                eepromSize += 2; 
                eepromSize += temp;
            }

            return eepromSize;
        }

        /// <summary>
        /// Writes one register's value at its EepromAddress, but only in REMOTE mode; any other
        /// mode returns without writing.
        /// </summary>
        public override void WriteEeprom(PdeDevRegister reg)
        {
            this.ValidateDevice();

            if (accessMode == PdeDeviceAccessMode.REMOTE)
            {
                uint baseEepromAddr     = reg.EepromAddress;
                uint baseEepromValAddr  = baseEepromAddr / 4;
                RETURN_CODE rc = RETURN_CODE.BRITETOR_DRIVER_INTERNAL_FAIL;
                uint eepromVal = 0;

                // At byte offset 2 the value spans two words, so each half is merged by
                // read-modify-write. Example: address 0x0A with value 0x1234_5678 puts 0x5678 in
                // the high half of word 2 and 0x1234 in the low half of word 3, keeping the other
                // halves. A failed read or write skips the remaining steps.
                if ((baseEepromAddr % 4) == 2)
                {
                    rc = this.remoteLib.EepromRead(devHandle, baseEepromValAddr, ref eepromVal);
                    if (rc == RETURN_CODE.BRITETOR_SUCCESS)
                    {
                        eepromVal &= 0xFFFF;
                        eepromVal |= ((reg.GetValue() & (uint)0xFFFF) << 16);
                        rc = this.remoteLib.EepromWrite(devHandle, baseEepromValAddr, eepromVal);
                        if (rc == RETURN_CODE.BRITETOR_SUCCESS)
                        {
                            rc = this.remoteLib.EepromRead(devHandle, baseEepromValAddr + 1, ref eepromVal);
                            if (rc == RETURN_CODE.BRITETOR_SUCCESS)
                            {
                                eepromVal &= 0xFFFF_0000;
                                eepromVal |= ((reg.GetValue() & (uint)0xFFFF_0000) >> 16);
                                rc = this.remoteLib.EepromWrite(devHandle, baseEepromValAddr + 1, eepromVal);
                            }
                        }
                    }
                }
                else
                {
                    // Any other offset writes the whole value to word address / 4.
                    rc = this.remoteLib.EepromWrite(devHandle, baseEepromValAddr, reg.GetValue());
                }
            }

            return;
        }
    }
}
