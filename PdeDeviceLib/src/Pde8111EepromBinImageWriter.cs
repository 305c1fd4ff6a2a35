using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using PdeUtilities;

namespace PdeDeviceLib
{
    /// <summary>
    /// Writes the default configurations of 8111 onto the binary file (which can be grabbed further to be used to get the eeprom
    /// image onto eeprom)
    /// </summary>
	public class Pde8111EepromBinImageWriter : IDeviceWriter
	{
		// binary file name
		private string binFile;
		private int binFileByteSize;
		
		// file writer. 
		private BinaryWriter binWriter;
              
        // data buffer
        private byte[] memImage;

        /// <summary>
        /// Default constructor that sets local references 
        /// </summary>
        /// <param name="binFileName">name of the binary (intermediate) file to be created.</param>
		public Pde8111EepromBinImageWriter ( string binFileName)
		{
			binFile = binFileName;
			binWriter = null;
			
			binFileByteSize = 0;
		    memImage = null;
		}

        /// <summary>
        /// Not supported by this writer.
        /// </summary>
        /// <returns>always INVALID.</returns>
        public PdeDeviceAccessStatus OpenDevice ( PdeDevice dev, 
                                                  List <PdeDevRegister> registerList, byte[] header )
		{
            return PdeDeviceAccessStatus.INVALID;
		}
		
        public PdeDeviceAccessStatus OpenDevice ( PdeDevice dev, 
                                                  List <object> data )
		{
            return PdeDeviceAccessStatus.INVALID;
		}
		
        public PdeDeviceAccessStatus OpenDevice ( List <object> data, byte[] header )
		{
            return PdeDeviceAccessStatus.INVALID;
		}

        /// <summary>
        /// The only supported overload. It builds the image in memory, and nothing reaches the file
        /// until CloseDevice. FileMode.Create truncates an existing file even when this call
        /// returns early.
        /// </summary>
        public PdeDeviceAccessStatus OpenDevice ( PdeDeviceFamily deviceFamily,
                                                  List <PdeDevRegister> registerList, byte[] header, int NTPort )
		{
            PdeDeviceAccessStatus retVal = PdeDeviceAccessStatus.INVALID;
		    
		    //open binary file for write operation
		    try
		    {
                binWriter = new BinaryWriter ( File.Open( binFile, FileMode.Create ));
		    }
		    catch ( Exception expObj )
		    {
		        Console.WriteLine ( expObj.Message );
		        retVal = PdeDeviceAccessStatus.DEVICE_NOT_FOUND;
		        return retVal;
		    }

            // An empty list, or a header that is not exactly 2 bytes, returns SUCESS without
            // building an image.
            if ( registerList == null || registerList.Count == 0 )
            {
                return PdeDeviceAccessStatus.SUCESS;
            }

            if ( header == null || header.Length != 2 )
            {
                return PdeDeviceAccessStatus.SUCESS;
            }
            
            List<PdeDevRegister> cfgSpOnlyList = new List<PdeDevRegister>();
            List<PdeDevRegister> csrOnlyList = new List<PdeDevRegister>();
            
            // sort out csr and cfg reg
            foreach ( PdeDevRegister reg in registerList )
            {
                // Addresses below 0x8000 are stored with a 16-bit address in 6-byte entries; the
                // rest are stored without one in 4-byte entries. Pde8111EepromBinImageReader
                // assigns those from 0x8000 in list order, so the order of csrOnlyList decides the
                // address each value is read back at.
                if ( reg.AbsoluteAddress < 0x8000 ) 
                {
                    cfgSpOnlyList.Add ( reg );
                }
                else
                {
                    csrOnlyList.Add ( reg );
                }
            }
            
            // file size: header and both block sizes ( header.Length * 3 ) + config registers * 6 + csr registers * 4
            binFileByteSize = header.Length * 3;
            if ( cfgSpOnlyList.Count > 0 )
            {
                binFileByteSize += cfgSpOnlyList.Count * 6 ; 
            }
            if ( csrOnlyList.Count > 0 )
            {
                binFileByteSize += csrOnlyList.Count * 4 ;
            }
            
            memImage = new byte[binFileByteSize];
            
            int byteIndex = 0;
            // C# evaluates the left index before the right-hand increment, so header byte 0 goes
            // to 0 and byte 1 goes to 1.
            memImage [byteIndex] = header [byteIndex++];
            memImage [byteIndex] = header [byteIndex++];
            
            // The 6-byte block must come first, because the reader parses it first.
            WriteRegisterList ( ref memImage, ref byteIndex, cfgSpOnlyList, true );
            WriteRegisterList ( ref memImage, ref byteIndex, csrOnlyList, false ); 

            return PdeDeviceAccessStatus.SUCESS;
		}

        /// <summary>
        /// The function is to serialize the registervalues into memory.
        /// </summary>
        private void WriteRegisterList ( ref byte[] memImage, ref int byteIndex, List<PdeDevRegister> regList, bool wrAddr)
        {
            // value should take 6 bytes while csr only should take 4 bytes.
            int regValAddressSize = ( wrAddr ) ? 6 : 4;
            
            //  now write the whole config. reg.. using special meaning of the number.
            uint regLength = 0;
            // Only Register and MiraSpecialRegister entries are counted and written. Other entries
            // are skipped, so the buffer (sized on all registers) ends in zero bytes that the
            // counts never reach.
            foreach ( PdeDevRegister reg in regList )
            {
                if ( reg.DevType == PdeDevObjectType.Register || 
                     reg.DevType == PdeDevObjectType.MiraSpecialRegister )
                {
                    regLength ++;
                }
            }
            
            // wrting config info serially.
            ushort dataSize = (ushort)( regLength * regValAddressSize );
            // The count is the region's byte length, little-endian. It is cast to ushort, so more
            // than 10922 six-byte or 16383 four-byte entries would wrap.
            memImage [ byteIndex++ ] = ( byte )( dataSize & 0xFF );
            memImage [ byteIndex++ ] = ( byte )( dataSize >> 8 );

            // now traverse sequence to patch databuffer with reg value and address
            if ( regList.Count > 0 )
            {
                foreach ( PdeDevRegister reg in regList )
                {
                    if ( reg.DevType == PdeDevObjectType.Register || 
                         reg.DevType == PdeDevObjectType.MiraSpecialRegister )
                    {                            
                        if ( wrAddr )
                        {
                            // These addresses are below 0x8000, so 16 bits hold them.
                            ushort cfgFbAddr = (ushort)reg.AbsoluteAddress;
                            
                            memImage [ byteIndex++ ] = ( byte )( cfgFbAddr & 0xFF );
                            memImage [ byteIndex++ ] = ( byte )( cfgFbAddr >> 8 );                                
                        }
                        
                        uint value = reg.GetValue ();
                        
                        memImage [ byteIndex ] =     ( byte )( ( value & 0x000000FF ) ) ;
                        memImage [ byteIndex + 1 ] = ( byte )( ( value & 0x0000FF00 ) >> 8 ) ;
                        memImage [ byteIndex + 2 ] = ( byte )( ( value & 0x00FF0000 ) >> 16 ) ;
                        memImage [ byteIndex + 3 ] = ( byte )( ( value & 0xFF000000 ) >> 24 ) ;
                        // increment for next 4 bytes.
                        byteIndex += 4;
                    } // if not a reserved field type
                } // patch loop for one config space entity
            } // if we actually read anything
        }
		
	    /*
		 * Helper method to close device.
		 */
		public PdeDeviceAccessStatus CloseDevice ()
		{
            // Writes the whole buffer, then closes. Any exception is reported as DEVICE_ERROR.
            PdeDeviceAccessStatus retVal = PdeDeviceAccessStatus.INVALID;
		    try
		    {
		        for ( int writeCtr = 0 ; writeCtr < memImage.Length ; writeCtr ++ )
		        {
                    binWriter.Write ( memImage[writeCtr]);
		        }
		        binWriter.Close ();
		        retVal = PdeDeviceAccessStatus.SUCESS;
		    }
		    catch ( Exception expObj )
		    {
		        Console.WriteLine ( expObj.Message );
		        retVal = PdeDeviceAccessStatus.DEVICE_ERROR;
		        return retVal;
		    }		    
		    
		    return retVal;
		}

        public void WriteDevice ( BackgroundWorker worker )
        {
        }
    }
}
