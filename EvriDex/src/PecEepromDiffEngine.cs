/*
 * Compares two EEPROM binary images register by register and writes a fixed-width text table of
 * the registers whose values differ. The constructor loads both images as offline devices through
 * the device manager and keeps their keys. DiffFiles later looks the devices up by those keys,
 * walks both register sets in step and then compares the CRC registers. Each differing register is
 * printed with its bitfield breakdown under the header from PrintDiffHeader, and every row is
 * padded to maxWidth between plus signs.
 */
using System;
using System.Collections;
using System.IO;
using PdeDeviceLib;
using PdeManager;

namespace EvriDex
{
	public class PecEepromDiffEngine
	{
		string			binFileA;
		string			binFileB;

		PdeDeviceKey	deviceAkey;
		PdeDeviceKey	deviceBkey;

		/// <summary>
		/// Inner width of every table row; names are cut to maxWidth-44 characters (84 at width
		/// 128) so they fit after the three 8-character columns and their separators.
		/// </summary>
		static int		maxWidth = 128;

		/// <summary>
		/// Opens A first, then B; if either open gives no key, the constructor throws with that
		/// file name, so a constructed engine has both keys set.
		/// </summary>
		public PecEepromDiffEngine(string fileA, string fileB)
		{
			binFileA = fileA;
			binFileB = fileB;
			deviceAkey = null;
			deviceBkey = null;
			
			try
			{
				Console.WriteLine("Opening Device A...{0}",binFileA);
				deviceAkey = OpenDevice(binFileA, PdeDeviceAccessType.BIN);
				if (deviceAkey == null)
				{
					throw new Exception("Failed to open file: " + fileA);
				}

				Console.WriteLine("Opening Device B...{0}",binFileB);
				deviceBkey = OpenDevice(binFileB, PdeDeviceAccessType.BIN);
				if (deviceBkey == null)
				{
					throw new Exception("Failed to open file: " + fileB);
				}
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		private PdeDeviceKey OpenDevice(string fileName, PdeDeviceAccessType accessType)
		{
			IDeviceReader		deviceReader	= new PdeEepromBinImageReader(fileName);
			PdeDeviceProxy		dp				= null;
			PdeDevice			device			= null;
			PdeDeviceKey		devKey			= null;

			try
			{
				if(accessType == PdeDeviceAccessType.BIN)
				{
					// For BIN access, the device object is loaded offline from the key the reader
					// derives from the file, and its Device is then handed to the reader to fill
					// in.
					dp		= PdeMgrFactory.GetFactory().DeviceManager.LoadDeviceObject(deviceReader.GetDeviceKey(), PdeDeviceAccessMode.OFFLINE);
					device	= dp.Device;
				}
				
				// A key is built and the device registered only when the open succeeds; otherwise
				// devKey stays null, which the constructor treats as failure.
				if (deviceReader.OpenDevice(ref device) == PdeDeviceAccessStatus.SUCESS)
				{
					deviceReader.CloseDevice();

					// Create deviceKey
					int nameInt		= int.Parse(device.Name, System.Globalization.NumberStyles.HexNumber);
					int revInt		= int.Parse(device.Revision, System.Globalization.NumberStyles.HexNumber);
					devKey			= new PdeDeviceKey(nameInt, revInt);
					devKey.DdbFileName		= device.DdbFile;
					devKey.DeviceLoacation	= fileName;

					// Add device to manger.
					PdeMgrFactory.GetFactory().DeviceManager.AddOfflineDevice(devKey, dp, false, true);
				}
			}
			catch(Exception e)
			{
				throw e;
			}

			return devKey;
		}

		public void DiffFiles(TextWriter writer)
		{
			PdeDeviceProxy	dpA		= PdeMgrFactory.GetFactory().DeviceManager.GetOfflineDevice(deviceAkey);
			if (dpA == null)
			{
				throw new Exception("Unable to open device: " + deviceAkey.FullName);
			}

			PdeDeviceProxy	dpB		= PdeMgrFactory.GetFactory().DeviceManager.GetOfflineDevice(deviceBkey);
			if (dpB == null)
			{
				throw new Exception("Unable to open device: " + deviceBkey.FullName);
			}

			
			
			PdeEepromRegisterWalker walkerA	= new PdeEepromRegisterWalker(dpA);
			PdeEepromRegisterWalker walkerB	= new PdeEepromRegisterWalker(dpB);
			// -1 sets every bit of the mask in two's complement.
			walkerA.PortMask	= -1;
			walkerB.PortMask	= -1;

			walkerA.ResetWalk();
			walkerB.ResetWalk();

			// Both walkers must yield at least one register, or the diff is abandoned before any
			// output.
			bool	endA			= !walkerA.MoveNext();
			bool	endB			= !walkerB.MoveNext();

			if(endA || endB)
			{
				throw new Exception("Error in register walker.");
			}

			PrintDiffHeader(writer);
			PdeDevRegister	raCur	= null;
			PdeDevRegister	rbCur	= null;
			// The walkers advance in lockstep, so registers are paired by position rather than
			// address. The loop stops when either walker runs out, so registers beyond the shorter
			// walk are not compared.
			while (!endA && !endB)
			{
				raCur	= walkerA.Current;
				rbCur	= walkerB.Current;

				if(raCur.GetValue() != rbCur.GetValue())
				{
					PrintDiff(raCur, rbCur, dpA, writer);
				}

				endA			= !walkerA.MoveNext();
				endB			= !walkerB.MoveNext();
			}

			// Do the CRC registers.
			raCur		= dpA.CrcRegister;
			rbCur		= dpB.CrcRegister;
			
			if(raCur.GetValue() != rbCur.GetValue())
			{
				PrintDiff(raCur, rbCur, dpA, writer);
			}

		}//End of function DiffFiles()

		public void PrintDiffHeader(TextWriter w)
		{
			// Print Title Bar
			w.WriteLine("+{0}+","-".PadRight(maxWidth,'-'));
			string title	= string.Format("        Eeprom Diff: {0} (File A)  vs. {1} (File B)",binFileA,binFileB);
			w.WriteLine("+{0}+",title.PadRight(maxWidth,' '));
			w.WriteLine("+{0}+","-".PadRight(maxWidth,'-'));

			// Print column title bars
			string colheader	= "  {0}  |  {1}  |  {2}  |  {3}";
			title				= string.Format(colheader,"EepAddr".PadRight(8,' '), "Value A".PadRight(8,' '), "Value B".PadRight(8,' '), "Desc.".PadRight(8,' '));
			w.WriteLine("+{0}+",title.PadRight(maxWidth,' '));
			w.WriteLine("+{0}+","-".PadRight(maxWidth,'-'));
		}//End of function PrintDiffHeader

		public void PrintDiff(PdeDevRegister ra, PdeDevRegister rb, PdeDeviceProxy devA, TextWriter w)
		{
			ArrayList	bitsListA		= ra.BitFeildList;
			ArrayList	bitsListB		= rb.BitFeildList;

			// Bitfields are paired by index below, so both registers must have the same count.
			if (bitsListA.Count != bitsListB.Count)
			{
				throw new Exception("Error: Bitfeild length mis-match.");
			}

			// Print register line
			int			eeAddr	= devA.AddressMap.GetEepromAddress((int)ra.AbsoluteAddress);
			int			length	= ra.Name.Length < maxWidth-44 ? ra.Name.Length : maxWidth-44;
			string		line	= "  {0}  |  {1}  |  {2}  |  {3}";
			// Register values are hex zero-padded to 8 digits, so 0x3F prints as 0000003F.
			line				= string.Format(line,eeAddr.ToString("X").PadLeft(8, '0'), ra.GetValue().ToString("X").PadLeft(8, '0'), rb.GetValue().ToString("X").PadLeft(8, '0'), ra.Name.Substring(0,length));
			w.WriteLine("+{0}+",line.PadRight(maxWidth,' '));

			// Print bitfeild lines
			for(int i=0; i<bitsListA.Count; i++)
			{
				PdeDevBitFeild	bitA	= (PdeDevBitFeild)(bitsListA[i]);
				PdeDevBitFeild	bitB	= (PdeDevBitFeild)(bitsListB[i]);
				length		= bitA.Name.Length < maxWidth-44 ? bitA.Name.Length : maxWidth-44;
				// Shows the bit range as high:low, for example "[7:4]" for a high of 7 and a low
				// of 4.
				string			rangeStr= string.Format("[{0}:{1}]", bitA.GetAddressRange().High.ToString(), bitA.GetAddressRange().Low.ToString());
				
				line			= "  {0}  |  {1}  |  {2}  |  {3}";
				// Bitfield values are space-padded rather than zero-padded, which sets them apart
				// from the register row above.
				line			= string.Format(line, rangeStr.PadLeft(8, ' '), bitA.GetValue().ToString("X").PadLeft(8, ' '), bitB.GetValue().ToString("X").PadLeft(8, ' '), bitA.Name.Substring(0,length).PadRight(length, ' '));
				w.WriteLine("+{0}+",line.PadRight(maxWidth,' '));
			}

			// Print separator line
			w.WriteLine("+{0}+","-".PadRight(maxWidth,'-'));

		}//End of function PrintDiff

	}//End of PdeEepromDiffEngine
}//End of namespace EvriDex
