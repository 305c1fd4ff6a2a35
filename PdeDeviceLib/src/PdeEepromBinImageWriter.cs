using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace PdeDeviceLib
{
	/// <summary>
	/// Writes the eeprom image of a device together with its CRC into a binary file.
	/// </summary>
	public class PdeEepromBinImageWriter:IDeviceWriter
	{
		// binary file name
		private string binFile;
		private int binFileDwordSize;
		private int binFileByteSize;
		
		// file writer. 
		private BinaryWriter binWriter;
		private PdeDevice device;

        // data buffer
        private byte[] memImage;
		
		public PdeEepromBinImageWriter ( string binFileName)
		{
			binFile = binFileName;
			device = null;
			binWriter = null;
			binFileDwordSize = 0;
			binFileByteSize = 0;
		    memImage = null;
		}
		
        /// <summary>
        /// The image is built in memory only. Nothing reaches the file until CloseDevice.
        /// </summary>
        public PdeDeviceAccessStatus OpenDevice ( PdeDevice dev, 
                                                  List <PdeDevRegister> registerList, byte[] header )
		{
            PdeDeviceAccessStatus retVal = PdeDeviceAccessStatus.INVALID;
		    device = dev;
		    
		    //get reference to the device object
		    if ( device == null ) 
		    {
		        retVal = PdeDeviceAccessStatus.DEVICE_ERROR;
		        return retVal;
		    }		    		    
		    
		    //open binary file for write operation
		    try
		    {
                // FileMode.Create truncates an existing file, even if the image is never written
                // afterwards.
                binWriter = new BinaryWriter ( File.Open( binFile, FileMode.Create ));
		    }
		    catch ( Exception expObj )
		    {
		        Console.WriteLine ( expObj.Message );
		        retVal = PdeDeviceAccessStatus.DEVICE_NOT_FOUND;
		        return retVal;
		    }
		    
		    // get the check sum address where the file needs to be terminated after checksum dword
		    binFileDwordSize = device.AddressMap.CheckSumAddress;
                                                
            // device id 0x8114 has two crc dwords for the eeprom image.
            if ( dev.Key.ChipDeviceId == 0x8114 )
            {
		        binFileByteSize = ( binFileDwordSize + 2 ) * 4;        
		    }		     
            else // all others have a single crc dword.
            {
		        binFileByteSize = ( binFileDwordSize + 1 ) * 4;
		    }
		    
            memImage = new byte[binFileByteSize];
		                            		    
		    PdeEepromCrcCalculator crcCalc = new PdeEepromCrcCalculator ();
		                               
		    uint csrValCrc32 = 0;
            
            // last index should skip the checksum dword as well.
		    int fixUpIndex;
		    PdeDevRegister eepReg;
		    // registerList must hold at least CheckSumAddress entries, indexed by EEPROM dword
		    // address.
		    for ( fixUpIndex = 0 ; fixUpIndex < binFileDwordSize ; fixUpIndex ++ )
		    {
                // check eeprom address
		        device.AddressMap.GetCsrAddress ( fixUpIndex );

		        // read register value
                eepReg = (PdeDevRegister)registerList [fixUpIndex];
                csrValCrc32 = eepReg.GetValue ();

                // The CRC covers the register values in address order, before they are split into
                // bytes.
                crcCalc.AddToCalculation ( csrValCrc32 );
                //Dwords in this eeprom image need to be dumped in the reverse order.
                memImage [fixUpIndex * 4 + 3] = (byte)(csrValCrc32 &  0x000000FF) ;
                memImage [fixUpIndex * 4 + 2] = (byte)((csrValCrc32 & 0x0000FF00) >> 8 );
                memImage [fixUpIndex * 4 + 1] = (byte)((csrValCrc32 & 0x00FF0000) >> 16 );
                memImage [fixUpIndex * 4]     = (byte)((csrValCrc32 & 0xFF000000) >> 24 );
		    } // end of everything 
		     
		    csrValCrc32 = crcCalc.CrcValue;		     
            // write the CRC dword and then append a zero dword as second crc dword.
            if ( dev.Key.ChipDeviceId == 0x8114 )
            {		     		    
                // For 0x8114 the CRC fills the second-to-last dword, and the last dword is zero.
                memImage [binFileByteSize - 5] = (byte)(csrValCrc32 &  0x000000FF) ;
                memImage [binFileByteSize - 6] = (byte)((csrValCrc32 & 0x0000FF00) >> 8 );
                memImage [binFileByteSize - 7] = (byte)((csrValCrc32 & 0x00FF0000) >> 16 );
                memImage [binFileByteSize - 8] = (byte)((csrValCrc32 & 0xFF000000) >> 24 );

                memImage [binFileByteSize - 1] = 0 ;
                memImage [binFileByteSize - 2] = 0 ;
                memImage [binFileByteSize - 3] = 0 ;
                memImage [binFileByteSize - 4] = 0 ;
            }
            else
            {
                memImage [binFileByteSize - 1] = (byte)(csrValCrc32 &  0x000000FF) ;
                memImage [binFileByteSize - 2] = (byte)((csrValCrc32 & 0x0000FF00) >> 8 );
                memImage [binFileByteSize - 3] = (byte)((csrValCrc32 & 0x00FF0000) >> 16 );
                memImage [binFileByteSize - 4] = (byte)((csrValCrc32 & 0xFF000000) >> 24 );
            }
		    return PdeDeviceAccessStatus.SUCESS;
		}
        
        /// <summary>
        /// These overloads always return INVALID for this writer.
        /// </summary>
        public PdeDeviceAccessStatus OpenDevice ( PdeDevice dev, List<object> data )
        {
            return PdeDeviceAccessStatus.INVALID;
        }
		
        public PdeDeviceAccessStatus OpenDevice( PdeDeviceFamily deviceFamily,
                                                 List <PdeDevRegister> registerList, byte[] header, int NTPort )
		{
            return PdeDeviceAccessStatus.INVALID;
		}
		
        public PdeDeviceAccessStatus OpenDevice ( List<object> data, byte[] header )
        {
            return PdeDeviceAccessStatus.INVALID;
        }		
		
	    /*
		 * Helper method to close device.
		 */
		public PdeDeviceAccessStatus CloseDevice ()
		{
            PdeDeviceAccessStatus retVal = PdeDeviceAccessStatus.INVALID;
		    try
		    {
		        // OpenDevice must have succeeded first. Otherwise the resulting exception is
		        // caught and reported as DEVICE_ERROR.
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
