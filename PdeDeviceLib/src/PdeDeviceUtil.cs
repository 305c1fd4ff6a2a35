using TorraZo;
using PdeUtilities;

namespace PdeDeviceLib
{
	/// <summary>
	/// Provides utility functions to determine different characteristics
	/// of a device given a device key.
	/// </summary>
	public class PdeDeviceUtil
	{
		/// <summary>
		/// Provides an enumeration of the different types of devices
		/// </summary>
		public enum PdeDeviceClass {

			BritetorPcieSwitchDevice		= 0,	// A BRITETOR PCIe switch except PEX8112, 8114, 8516, 8517,
			// 8518, 8525, 8532, 8533, 8547, 8548, 8612, 8613
			// and 8614 PCIe-to-PCI bridges
			BritetorPcieBridgeDevice		= 1,	// PEX8112, 8114, 8516, 8517, 8518, 8525, 8532, 8533,
			// 8547, 8548, 8612, 8613, or 8614 PCIe-to-PCI bridge
			BritetorPciBridgeDevice		= 2,	// PCI-to-PCI bridge
			NonBritetorPciDevice			= 3,	// Non-bridge PCI/PCIe device
			DeviceClassInvalid		= 4,	// Invalid device class
		};

		#region general device type and family related functions

		/// <summary>
		/// Determines the device class of the device from the device key
		/// </summary>
		/// <param name="deviceKey">Reference to the device key</param>
		/// <returns>The device class</returns>
		public static PdeDeviceClass DetermineDeviceClass( PdeDeviceKey deviceKey )
		{
			PdeDeviceClass type = PdeDeviceClass.DeviceClassInvalid;
			// Only the switch and bridge families are listed. Every other family, including
			// InvalidDeviceFamily and the PCI type 0 and type 1 families, is reported as
			// NonBritetorPciDevice, so DeviceClassInvalid is not returned from here.
			switch( deviceKey.DeviceFamily )
			{
				case PdeDeviceFamily.VegaDeviceFamily:
				case PdeDeviceFamily.VegaLiteDeviceFamily:
				case PdeDeviceFamily.AltairDeviceFamily:
				case PdeDeviceFamily.AltairXLDeviceFamily:
				case PdeDeviceFamily.DenebDeviceFamily:
				case PdeDeviceFamily.SiriusDeviceFamily:
				case PdeDeviceFamily.CygnusDeviceFamily:
				case PdeDeviceFamily.DracoDeviceFamily:
				case PdeDeviceFamily.MiraDeviceFamily:
				case PdeDeviceFamily.Draco2DeviceFamily:
					type = PdeDeviceClass.BritetorPcieSwitchDevice;
					break;
				case PdeDeviceFamily.PbridgeDeviceFamily:
				case PdeDeviceFamily.SlcBridgeDeviceFamily:
					type = PdeDeviceClass.BritetorPcieBridgeDevice;
					break;
				default:
					type = PdeDeviceClass.NonBritetorPciDevice;
					break;
			}
			return type;
		}

		/// <summary>
		/// Determines the device type for BRITETOR devices
		/// </summary>
		/// <param name="deviceKey">Reference to the device key</param>
		/// <returns>devType the device type</returns>
		public static PdeDeviceTypes DetermineBritetorDeviceType( PdeDeviceKey deviceKey )
		{
			// The chip id is cast straight to the enum. Any id not listed below, including values
			// the enum does not name, is replaced by a generic PCI type chosen from the header
			// type.
			PdeDeviceTypes devType = (PdeDeviceTypes)deviceKey.ChipDeviceId;

			switch( devType )
			{
				case PdeDeviceTypes.Pex2380:
				case PdeDeviceTypes.Pex3380:
				case PdeDeviceTypes.Pex3382:
				case PdeDeviceTypes.Pex8111:
				case PdeDeviceTypes.Pex8112:
				case PdeDeviceTypes.Pex8114:
				case PdeDeviceTypes.Pex8408:
				case PdeDeviceTypes.Pex8416:
				case PdeDeviceTypes.Pex8505:
				case PdeDeviceTypes.Pex8508:
				case PdeDeviceTypes.Pex8509:
				case PdeDeviceTypes.Pex8512:
				case PdeDeviceTypes.Pex8516:
				case PdeDeviceTypes.Pex8517:
				case PdeDeviceTypes.Pex8518:
				case PdeDeviceTypes.Pex8524:
				case PdeDeviceTypes.Pex8525:
				case PdeDeviceTypes.Pex8532:
				case PdeDeviceTypes.Pex8533:
				case PdeDeviceTypes.Pex8547:
				case PdeDeviceTypes.Pex8548:
				case PdeDeviceTypes.Pex8603:
				case PdeDeviceTypes.Pex8604:
				case PdeDeviceTypes.Pex8605:
				case PdeDeviceTypes.Pex8606:
				case PdeDeviceTypes.Pex8608:
				case PdeDeviceTypes.Pex8609:
				case PdeDeviceTypes.Pex8612:
				case PdeDeviceTypes.Pex8613:
				case PdeDeviceTypes.Pex8614:
				case PdeDeviceTypes.Pex8615:
				case PdeDeviceTypes.Pex8616:
				case PdeDeviceTypes.Pex8617:
				case PdeDeviceTypes.Pex8618:
				case PdeDeviceTypes.Pex8619:
				case PdeDeviceTypes.Pex8624:
				case PdeDeviceTypes.Pex8625:
				case PdeDeviceTypes.Pex8632:
				case PdeDeviceTypes.Pex8636:
				case PdeDeviceTypes.Pex8647:
				case PdeDeviceTypes.Pex8648:
				case PdeDeviceTypes.Pex8649:
				case PdeDeviceTypes.Pex8664:
				case PdeDeviceTypes.Pex8680:
				case PdeDeviceTypes.Pex8696:
				case PdeDeviceTypes.Pex8700:
				case PdeDeviceTypes.Pex8712:
				case PdeDeviceTypes.Pex8713:
				case PdeDeviceTypes.Pex8716:
				case PdeDeviceTypes.Pex8717:
				case PdeDeviceTypes.Pex8724:
				case PdeDeviceTypes.Pex8725:
				case PdeDeviceTypes.Pex8732:
				case PdeDeviceTypes.Pex8733:
				case PdeDeviceTypes.Pex8747:
				case PdeDeviceTypes.Pex8748:
				case PdeDeviceTypes.Pex8749:
				case PdeDeviceTypes.Pex87A0:
				case PdeDeviceTypes.Pex87A1:
				case PdeDeviceTypes.Pex87B0:
				case PdeDeviceTypes.Pex87B1:
				case PdeDeviceTypes.Pex87D0:
					break;
				default:
					// Any header type other than type 0 is reported as PexPciType1.
					if( deviceKey.BritetorKey.headerType == PCI_HEADER_TYPE.HEADER_TYPE0 )
					{
						devType = PdeDeviceTypes.PexPciType0;
					}
					else
					{
						devType = PdeDeviceTypes.PexPciType1;
					}
					break;
			}
			return devType;
		}

		/// <summary>
		/// Determines the device family for the device based on the device type.
		/// </summary>
		/// <param name="devType">the device type</param>
		/// <returns>the device family</returns>
		public static PdeDeviceFamily DetermineDeviceFamily( PdeDeviceTypes devType )
		{
			// Determine BRITETOR device family
			PdeDeviceFamily devFamily = PdeDeviceFamily.InvalidDeviceFamily;
			// Types without a case stay InvalidDeviceFamily, which the EEPROM helpers below reject
			// with an exception.
			switch( devType )
			{
				case PdeDeviceTypes.Pex8516:
				case PdeDeviceTypes.Pex8524:
				case PdeDeviceTypes.Pex8532:
				devFamily = PdeDeviceFamily.VegaDeviceFamily;
				break;

				case PdeDeviceTypes.Pex8508:
				case PdeDeviceTypes.Pex8512:
				case PdeDeviceTypes.Pex8517:
				case PdeDeviceTypes.Pex8518:
				devFamily = PdeDeviceFamily.VegaLiteDeviceFamily;
				break;

				case PdeDeviceTypes.Pex8525:
				case PdeDeviceTypes.Pex8533:
				case PdeDeviceTypes.Pex8547:
				case PdeDeviceTypes.Pex8548:
				devFamily = PdeDeviceFamily.AltairDeviceFamily;
				break;
				case PdeDeviceTypes.Pex8505:
				case PdeDeviceTypes.Pex8509:
				devFamily = PdeDeviceFamily.AltairXLDeviceFamily;
				break; // Supports 96-lane version 8505, 8509
				case PdeDeviceTypes.Pex8604:
				case PdeDeviceTypes.Pex8606:
				case PdeDeviceTypes.Pex8608:
				case PdeDeviceTypes.Pex8609:
				case PdeDeviceTypes.Pex8613:
				case PdeDeviceTypes.Pex8614:
				case PdeDeviceTypes.Pex8615:
				case PdeDeviceTypes.Pex8617:
				case PdeDeviceTypes.Pex8618:
				case PdeDeviceTypes.Pex8619:		// 8619 treated as 8615
				devFamily = PdeDeviceFamily.SiriusDeviceFamily;
				break;
				case PdeDeviceTypes.Pex8612:
				case PdeDeviceTypes.Pex8616:
				case PdeDeviceTypes.Pex8624:
				case PdeDeviceTypes.Pex8632:
				case PdeDeviceTypes.Pex8647:
				case PdeDeviceTypes.Pex8648:
				devFamily = PdeDeviceFamily.DenebDeviceFamily;
				break;
				case PdeDeviceTypes.Pex8625:
				case PdeDeviceTypes.Pex8636:
				case PdeDeviceTypes.Pex8649:
				case PdeDeviceTypes.Pex8664:
				case PdeDeviceTypes.Pex8680:
				case PdeDeviceTypes.Pex8696:
				devFamily = PdeDeviceFamily.CygnusDeviceFamily;
				break;
				case PdeDeviceTypes.Pex8408:
				case PdeDeviceTypes.Pex8416:
				case PdeDeviceTypes.Pex8700:
				case PdeDeviceTypes.Pex8712:
				case PdeDeviceTypes.Pex8716:
				case PdeDeviceTypes.Pex8724:
				case PdeDeviceTypes.Pex8732:
				case PdeDeviceTypes.Pex8747:
				case PdeDeviceTypes.Pex8748:
				devFamily = PdeDeviceFamily.DracoDeviceFamily;
				break;
				case PdeDeviceTypes.Pex8713:
				case PdeDeviceTypes.Pex8717:
				case PdeDeviceTypes.Pex8725:
				case PdeDeviceTypes.Pex8733:
				case PdeDeviceTypes.Pex8749:
				case PdeDeviceTypes.Pex87A0:
				case PdeDeviceTypes.Pex87A1:
				case PdeDeviceTypes.Pex87B0:
				case PdeDeviceTypes.Pex87B1:
				case PdeDeviceTypes.Pex87D0:
				devFamily = PdeDeviceFamily.Draco2DeviceFamily;
				break;
				case PdeDeviceTypes.Pex2380:
				case PdeDeviceTypes.Pex3380:
				case PdeDeviceTypes.Pex3382:
				case PdeDeviceTypes.Pex8603:
				case PdeDeviceTypes.Pex8605:
				devFamily = PdeDeviceFamily.MiraDeviceFamily;
				break;
				case PdeDeviceTypes.Pex8114:
				devFamily = PdeDeviceFamily.PbridgeDeviceFamily;
				break;
				case PdeDeviceTypes.Pex8111:
				case PdeDeviceTypes.Pex8112:
				devFamily = PdeDeviceFamily.SlcBridgeDeviceFamily;
				break;
				case PdeDeviceTypes.PexPciType0:
				devFamily = PdeDeviceFamily.PciType0DeviceFamily;
				break;
				case PdeDeviceTypes.PexPciType1:
				devFamily = PdeDeviceFamily.PciType1DeviceFamily;
				break;
				case PdeDeviceTypes.PexGeneric:
				devFamily = PdeDeviceFamily.GenericDeviceFamily;
				break;
				default:
				break;
			}
			return devFamily;
		}

		/// <summary>
		/// Determines if a particular device has its EEPROM API supporting CRC accesses.
		/// </summary>
		/// <param name="family">the device family of the device</param>
		/// <returns>true if EEPROM API supports CRC, false otherwise</returns>
		public static bool DeviceEepromSupportsCrc( PdeDeviceFamily family )
		{
			bool supports = false;
			// Vega, VegaLite and Pbridge are the fixed-layout families and the only ones answering
			// true here. The same split recurs in the header, byte-format, variable-size, id-match
			// and revision checks. Families outside these lists, such as the PCI type 0 and type 1
			// families, throw, so a new family has to be added to each of these switches.
			switch( family )
			{
				case PdeDeviceFamily.AltairDeviceFamily:
				case PdeDeviceFamily.AltairXLDeviceFamily:
				case PdeDeviceFamily.DenebDeviceFamily:
				case PdeDeviceFamily.SiriusDeviceFamily:
				case PdeDeviceFamily.SlcBridgeDeviceFamily:
				case PdeDeviceFamily.CygnusDeviceFamily:
				case PdeDeviceFamily.DracoDeviceFamily:
				case PdeDeviceFamily.MiraDeviceFamily:
				case PdeDeviceFamily.Draco2DeviceFamily:
				supports = false;
				break;
				case PdeDeviceFamily.VegaDeviceFamily:
				case PdeDeviceFamily.VegaLiteDeviceFamily:
				case PdeDeviceFamily.PbridgeDeviceFamily:
				supports = true;
				break;
				default:
				throw new PdeUtilities.PdeUnknownDeviceException( "Invalid device type " );
			}

			return supports;
		}
		#endregion

		#region device type check functions

		/// <summary>
		/// Determines if the BRITETOR device is an i2c mode device
		/// </summary>
		/// <param name="key">the device key</param>
		/// <param name="checkI2c">If true, check if it is i2c mode device,
		/// otherwise not i2c mode device</param>
		/// <returns>
		/// If checkI2c is true, return true if the device is supported i2c device,
		/// return false otherwise.
		/// Otherwise, return true if the device is not an I2c mode device, false otherwise
		/// </returns>
		public static bool IsSupportedBritetorDevice( PdeDeviceKey key, bool checkI2c )
		{
			bool supported = false;
			// Reads the type already stored in the key, not ChipDeviceId.
			switch( key.PdeDevType )
			{
				case PdeDeviceTypes.Pex2380:
				case PdeDeviceTypes.Pex3380:
				case PdeDeviceTypes.Pex3382:
				case PdeDeviceTypes.Pex8408:
				case PdeDeviceTypes.Pex8416:
				case PdeDeviceTypes.Pex8505:
				case PdeDeviceTypes.Pex8508:
				case PdeDeviceTypes.Pex8509:
				case PdeDeviceTypes.Pex8512:
				case PdeDeviceTypes.Pex8518:
				case PdeDeviceTypes.Pex8525:
				case PdeDeviceTypes.Pex8533:
				case PdeDeviceTypes.Pex8547:
				case PdeDeviceTypes.Pex8548:
				case PdeDeviceTypes.Pex8612:
				case PdeDeviceTypes.Pex8613:
				case PdeDeviceTypes.Pex8614:
				case PdeDeviceTypes.Pex8615:
				case PdeDeviceTypes.Pex8616:
				case PdeDeviceTypes.Pex8617:
				case PdeDeviceTypes.Pex8618:
				case PdeDeviceTypes.Pex8619:
				case PdeDeviceTypes.Pex8624:
				case PdeDeviceTypes.Pex8625:
				case PdeDeviceTypes.Pex8632:
				case PdeDeviceTypes.Pex8636:
				case PdeDeviceTypes.Pex8648:
				case PdeDeviceTypes.Pex8649:
				case PdeDeviceTypes.Pex8664:
				case PdeDeviceTypes.Pex8680:
				case PdeDeviceTypes.Pex8696:
				case PdeDeviceTypes.Pex8700:
				case PdeDeviceTypes.Pex8712:
				case PdeDeviceTypes.Pex8716:
				case PdeDeviceTypes.Pex8724:
				case PdeDeviceTypes.Pex8732:
				case PdeDeviceTypes.Pex8747:
				case PdeDeviceTypes.Pex8748:
				case PdeDeviceTypes.Pex8603:
				case PdeDeviceTypes.Pex8604:
				case PdeDeviceTypes.Pex8605:
				case PdeDeviceTypes.Pex8606:
				case PdeDeviceTypes.Pex8608:
				case PdeDeviceTypes.Pex8609:
				case PdeDeviceTypes.Pex8647:
				case PdeDeviceTypes.Pex8713:
				case PdeDeviceTypes.Pex8717:
				case PdeDeviceTypes.Pex8725:
				case PdeDeviceTypes.Pex8733:
				case PdeDeviceTypes.Pex8749:
				case PdeDeviceTypes.Pex87A0:
				case PdeDeviceTypes.Pex87A1:
				case PdeDeviceTypes.Pex87B0:
				case PdeDeviceTypes.Pex87B1:
				case PdeDeviceTypes.Pex87D0:
					// For these types the I2C flag in the key decides. With checkI2c the result is
					// the flag itself; otherwise it is the flag's inverse.
					if( checkI2c )
					{
						supported = key.PciIsI2cDevice;
					}
					else
					{
						supported = !( key.PciIsI2cDevice );
					}
					break;
				case PdeDeviceTypes.Pex8111:
				case PdeDeviceTypes.Pex8112:
				case PdeDeviceTypes.Pex8114:
				case PdeDeviceTypes.Pex8516:
				case PdeDeviceTypes.Pex8517:
				case PdeDeviceTypes.Pex8524:
				case PdeDeviceTypes.Pex8532:
					// These types are never in I2C mode, so the result is true only for the
					// non-I2C query. A key that marks one of them as I2C throws, but only when
					// checkI2c is set; for the non-I2C query the flag is ignored.
					supported = !checkI2c;
					if( checkI2c && key.PciIsI2cDevice )
					{
						throw new PdeUtilities.PdeIllegalDeviceKeySettingException( key.PdeDevType.ToString() +
							": is specifed as I2C device in BRITETOR_KEY." );
					}
					break;
				// Unlisted types return false for both queries.
				default:
					supported = false; // When added, device must be added to eeprom_data.h table
					break;
			}
			return supported;
		}

		/// <summary>
		/// Determines if the device supports DMA channel control functions
		/// </summary>
		/// <param name="pdeDevType">the device type</param>
		/// <returns>true if device supports DMA channel control functions, false otherwise</returns>
		public static bool IsSupportedDmaDevice( PdeDeviceTypes pdeDevType )
		{
			bool supported = false;
			switch( pdeDevType )
			{
				// All three types belong to the Sirius family.
				case PdeDeviceTypes.Pex8619:
				case PdeDeviceTypes.Pex8615:
				case PdeDeviceTypes.Pex8609:
				supported = true;
				break;
				default:
				supported = false;
				break;
			}
			return supported;
		}
		#endregion

		/// <summary>
		/// Gets the NT port for the device family
		/// </summary>
		/// <param name="family">the device family</param>
		/// <returns>the NT port number</returns>
		public static uint GetNTPort( PdeDeviceFamily family )
		{
			uint ntPort = 0;
			// The value 0x3E matches the CSR port that the Cygnus, Draco and Draco2 mappers store
			// specially at station 6 or 7. The default 0x10 matches the NT window port that the
			// Deneb and Sirius mappers replace with ntport. Unknown families get 0x10 rather than
			// an exception.
			switch( family )
			{
				case PdeDeviceFamily.DracoDeviceFamily:
				case PdeDeviceFamily.CygnusDeviceFamily:
				case PdeDeviceFamily.Draco2DeviceFamily:
				ntPort = 0x3E;
				break;
				default:
				ntPort = 0x10;
				break;
			}

			return ntPort;
		}
 
		/// <summary>
		/// Determines if EEPROM for the specified device family
		/// contains a header for the device
		/// </summary>
		/// <param name="family">the device family of the device</param>
		/// <returns>if device has an eeprom header</returns>
		public static bool EepromContainsHeaderForDevice( PdeDeviceFamily family )
		{
			bool hasHeader = false;
			switch( family )
			{
				case PdeDeviceFamily.AltairDeviceFamily:
				case PdeDeviceFamily.AltairXLDeviceFamily:
				case PdeDeviceFamily.DenebDeviceFamily:
				case PdeDeviceFamily.SiriusDeviceFamily:
				case PdeDeviceFamily.SlcBridgeDeviceFamily:
				case PdeDeviceFamily.CygnusDeviceFamily:
				case PdeDeviceFamily.DracoDeviceFamily:
				case PdeDeviceFamily.MiraDeviceFamily:
				case PdeDeviceFamily.Draco2DeviceFamily:
				hasHeader = true;
				break;
				case PdeDeviceFamily.VegaDeviceFamily:
				case PdeDeviceFamily.VegaLiteDeviceFamily:
				case PdeDeviceFamily.PbridgeDeviceFamily:
				hasHeader = false;
				break;
				default:
				throw new PdeUtilities.PdeUnknownDeviceException( "Invalid device type" );
			}
 
			return hasHeader;
		}

		/// <summary>
		/// Determines if EEPROM and header for the specified device family has a
		/// byte format bit
		/// </summary>
		/// <param name="family">the device family of the device</param>
		/// <returns>if device has a byte format bit</returns>
		public static bool EepromHeaderContainsByteFormatForDevice( PdeDeviceFamily family )
		{
			bool hasByteFormat = false;
			switch( family )
			{
				// Only Draco2 and SlcBridge headers carry the byte format bit, and unlisted
				// families throw.
				case PdeDeviceFamily.Draco2DeviceFamily:
				case PdeDeviceFamily.SlcBridgeDeviceFamily:
				hasByteFormat = true;
				break;
				case PdeDeviceFamily.VegaDeviceFamily:
				case PdeDeviceFamily.VegaLiteDeviceFamily:
				case PdeDeviceFamily.PbridgeDeviceFamily:
				case PdeDeviceFamily.AltairDeviceFamily:
				case PdeDeviceFamily.AltairXLDeviceFamily:
				case PdeDeviceFamily.DenebDeviceFamily:
				case PdeDeviceFamily.SiriusDeviceFamily:
				case PdeDeviceFamily.CygnusDeviceFamily:
				case PdeDeviceFamily.DracoDeviceFamily:
				case PdeDeviceFamily.MiraDeviceFamily:
				hasByteFormat = false;
				break;
				default:
				throw new PdeUtilities.PdeUnknownDeviceException( "Invalid device type." );
			}

			return hasByteFormat;
		}

		/// <summary>
		/// Determines if the target device uses variable size search
		/// </summary>
		/// <param name="targetDevKey">the target device key</param>
		/// <returns>
		/// false if each device with this eeprom uses the same images (0x8533 and 0x8548 have different eeprom.  0x8532 uses the same eeprom as 0x8533 but
		/// the eeprom layout is variable since the 0x8533 can be down configured to a 0x8532) 
		/// true if eeprom can be different (Cygnus and Draco don't have SPI images at
		/// the top of the eeprom, but BIN image files and more so could have totally
		/// different component sizes.  Note that we assume same revision of 0x8624 will
		/// have the same size component, etc)
		/// </returns> 
		public static bool EepromForTargetHasVariableSize( PdeDeviceKey targetDevKey )
		{
			bool variableSize = false;
			switch( targetDevKey.DeviceFamily )
			{
				case PdeDeviceFamily.AltairDeviceFamily:
				case PdeDeviceFamily.AltairXLDeviceFamily:
				case PdeDeviceFamily.DenebDeviceFamily:
				case PdeDeviceFamily.SiriusDeviceFamily:
				case PdeDeviceFamily.SlcBridgeDeviceFamily:
				case PdeDeviceFamily.CygnusDeviceFamily:
				case PdeDeviceFamily.DracoDeviceFamily:
				case PdeDeviceFamily.MiraDeviceFamily:
				case PdeDeviceFamily.Draco2DeviceFamily:
				variableSize = true;
				break;
				case PdeDeviceFamily.VegaDeviceFamily:
				case PdeDeviceFamily.VegaLiteDeviceFamily:
				case PdeDeviceFamily.PbridgeDeviceFamily:
				variableSize = false;
				break;
				default:
				throw new PdeUtilities.PdeUnknownDeviceException( "Invalid device type: " +
					targetDevKey.PciDeviceId.ToString( "X" ) );
			}

			return variableSize;
		}

		/// <summary>
		/// Determines if eeprom device id should match the target device id.  In some cases, the target
		/// will download an eeprom image with a different device id (for instance, target 0x8533 with
		/// 0x8532 eeprom image).
		/// </summary>
		/// <param name="eepromDevKey">the device id specified by the eeprom</param>
		/// <param name="targetDevKey">the target device id</param>
		/// <returns>true if ids should match, false otherwise</returns>
		public static bool CheckEepromMatchesTargetDeviceId( PdeDeviceKey eepromDevKey, PdeDeviceKey targetDevKey )
		{
			bool deviceIdsShouldMatch = false;
			// For the families with an EEPROM header the result is true whatever the EEPROM key
			// holds. Only the fixed-layout families compare the two PCI device ids.
			switch( targetDevKey.DeviceFamily )
			{
				case PdeDeviceFamily.AltairDeviceFamily:
				case PdeDeviceFamily.AltairXLDeviceFamily:
				case PdeDeviceFamily.DenebDeviceFamily:
				case PdeDeviceFamily.SiriusDeviceFamily:
				case PdeDeviceFamily.SlcBridgeDeviceFamily:
				case PdeDeviceFamily.CygnusDeviceFamily:
				case PdeDeviceFamily.DracoDeviceFamily:
				case PdeDeviceFamily.MiraDeviceFamily:
				case PdeDeviceFamily.Draco2DeviceFamily:
				deviceIdsShouldMatch = true;
				break;
				case PdeDeviceFamily.VegaDeviceFamily:
				case PdeDeviceFamily.VegaLiteDeviceFamily:
				case PdeDeviceFamily.PbridgeDeviceFamily:
				deviceIdsShouldMatch = eepromDevKey.PciDeviceId == targetDevKey.PciDeviceId;
				break;
				default:
				throw new PdeUtilities.PdeUnknownDeviceException( "Invalid device type: " +
					targetDevKey.PciDeviceId.ToString( "X" ) );
			}

			return deviceIdsShouldMatch;
		}

		/// <summary>
		/// Determines if the eeprom revision should match the target device's revision.  In some cases, such as
		/// for a 0x8533AA stepping target, the eeprom might revision match the target exactly.
		/// </summary>
		/// <param name="eepromDevKey">the device id specified by the eeprom</param>
		/// <param name="targetDevKey">the target device id</param>
		/// <returns>true if ids should match, false otherwise</returns>
		public static bool CheckEepromMatchesTargetRevision( PdeDeviceKey eepromDevKey, PdeDeviceKey targetDevKey )
		{
			bool revisionShouldMatch = false;
			// As with the device id check, header families always return true, and only Vega,
			// VegaLite and Pbridge compare the PCI revisions.
			switch( targetDevKey.DeviceFamily )
			{
				case PdeDeviceFamily.AltairDeviceFamily:
				case PdeDeviceFamily.AltairXLDeviceFamily:
				case PdeDeviceFamily.DenebDeviceFamily:
				case PdeDeviceFamily.SiriusDeviceFamily:
				case PdeDeviceFamily.SlcBridgeDeviceFamily:
				case PdeDeviceFamily.CygnusDeviceFamily:
				case PdeDeviceFamily.DracoDeviceFamily:
				case PdeDeviceFamily.MiraDeviceFamily:
				case PdeDeviceFamily.Draco2DeviceFamily:
				revisionShouldMatch = true;
				break;
				case PdeDeviceFamily.VegaDeviceFamily:
				case PdeDeviceFamily.VegaLiteDeviceFamily:
				case PdeDeviceFamily.PbridgeDeviceFamily:
				revisionShouldMatch = eepromDevKey.PciRevision == targetDevKey.PciRevision;
				break;
				default:
				throw new PdeUtilities.PdeUnknownDeviceException( "Invalid device type: " +
					targetDevKey.PciDeviceId.ToString( "X" ) );
			}

			return revisionShouldMatch;
		}

		/// <summary>
		/// Gets the Eeprom Address for a CSR Addr in a station register or non-station register (non-NT) space.
		/// </summary>
		/// <param name="family">The device family being accessed</param>
		/// <param name="csrAddr">The CSR address</param>
		/// <param name="isStationRegister">If the address is to a station register</param>
		/// <returns>The EEPROM address</returns>
		public static ushort GetEepromAddressForCsrAddr( PdeDeviceFamily family, uint csrAddr, bool isStationRegister )
		{
			ushort eepromAddr = 0;
			// Covers only the families whose mappers take a station-register flag. The other
			// families are handled by the ntport overload below and throw here.
			switch( family )
			{
				case PdeDeviceFamily.CygnusDeviceFamily:
				eepromAddr = PdeCygnusUtil.GetEepromAddressForCsrAddr( csrAddr, false, isStationRegister );
				break;
				case PdeDeviceFamily.DracoDeviceFamily:
				eepromAddr = PdeDracoUtil.GetEepromAddressForCsrAddr( csrAddr, false, isStationRegister );
				break;
				case PdeDeviceFamily.Draco2DeviceFamily:
				eepromAddr = PdeDraco2Util.GetEepromAddressForCsrAddr( csrAddr, false, isStationRegister );
				break;
				case PdeDeviceFamily.MiraDeviceFamily:
				// For Mira, the caller's station-register flag is passed in the special-register
				// position, and validation is turned off.
				eepromAddr = PdeMiraUtil.GetEepromAddressForCsrAddr( csrAddr, isStationRegister, false );
				break;
				default:
				throw new PdeUtilities.PdeUnknownDeviceException( "Invalid device type." );
			}

			return eepromAddr;
		}

		/// <summary>
		/// Gets the EEPROM Address for a CSR Address and device def
		/// </summary>
		/// <param name="family">The device family being accessed</param>
		/// <param name="csrAddr">The CSR address</param>
		/// <param name="ntport">the NT port</param>
		/// <returns>the EEPROM address</returns>
		public static ushort GetEepromAddressForCsrAddr( PdeDeviceFamily family, uint csrAddr, uint ntport )
		{
			ushort eepromAddr = 0;

			// This is the complement of the overload above, so Cygnus, Draco, Draco2 and Mira are
			// rejected here.
			switch( family )
			{
				case PdeDeviceFamily.AltairDeviceFamily:
				case PdeDeviceFamily.AltairXLDeviceFamily:
				eepromAddr = PdeAltairUtil.GetEepromAddressForCsrAddr( csrAddr, false );
				break;
				case PdeDeviceFamily.DenebDeviceFamily:
				eepromAddr = PdeDenebUtil.GetEepromAddressForCsrAddr( csrAddr, false, ntport );
				break;
				case PdeDeviceFamily.SiriusDeviceFamily:
				bool dmaAddr = false, isP2PAddr = false;
				// Sirius DMA (port 0x41) and NT port-to-port (port 0x40) CSR addresses are reduced
				// here to their 4 KB offset. The inner mapper then sees port 0, and the two flags
				// pick the space. Example: 0x41010 becomes 0x010 with dmaAddr set and maps to
				// EEPROM address 0xC804, which is station 12, port 2, offset 4.
				if( csrAddr >> 12 == 0x41 )
				{
					dmaAddr = true;
					csrAddr &= 0xfff;
				}
				if( csrAddr >> 12 == 0x40 )
				{
					isP2PAddr = true;
					csrAddr &= 0xfff;
				}
				eepromAddr = PdeSiriusUtil.GetEepromAddressForCsrAddr( csrAddr, false, ntport, dmaAddr, isP2PAddr );
				break;

				case PdeDeviceFamily.SlcBridgeDeviceFamily:
				// The cast keeps only the low 16 bits of the CSR address.
				eepromAddr = (ushort)csrAddr; // 1-1 mapping
				break;

				case PdeDeviceFamily.VegaDeviceFamily:
				case PdeDeviceFamily.VegaLiteDeviceFamily:
				case PdeDeviceFamily.PbridgeDeviceFamily:
				// This gives a dword index: CSR 0x1F4 becomes 0x7D, and CSR addresses up to
				// 0x3FFFF fit in the result.
				eepromAddr = (ushort)( csrAddr >> 2 ); // Strip lower two bits
				break;
				default:
				throw new PdeUtilities.PdeUnknownDeviceException( "Invalid device type." );
			}
			return eepromAddr;
		}


		#region sub-key functions
		/// <summary>
		/// Determines the subkey by comparing the devicekey bus, function and slot number
		/// with the ones in the sub keys and return the matching one.  This function searches
		/// a device and the functions on it such as the upstream and downstreams with matching bus,
		/// device and function numbers
		/// </summary>
		/// <param name="info">the device info</param>
		/// <param name="subKeys">the sub keys of the device key</param>
		/// <returns>the matching sub-key</returns>
		public static PdeDeviceKey DetermineSubKey( PdePortInfo info, PdeDeviceKey [] subKeys )
		{
			PdeDeviceKey subKey = null;
			// A linear scan returns the first key whose bus, slot and function all match. It
			// returns null when nothing matches or the array is empty, and a null array throws
			// NullReferenceException.
			for( int index = 0; index < subKeys.GetLength(0); index ++ )
			{
				PdeDeviceKey curr = subKeys[ index ];
				if( info.Bus == curr.PciBus &&
					info.Function == curr.PciFunction &&
					info.Slot == curr.PciSlot )
				{
					subKey = curr;
					break;
				}
			}
			return subKey;
		}
		#endregion

		#region Address translation for station registers and non-NT registers class definitions
		/// <summary>
		/// Provides device specific conversions to or from EEPROM Address to CSR Addresses 
		/// that are used in LUT or station 
		/// registers (non-NT registers) 
		/// </summary>
		public class PdeAltairUtil
		{
			/// <summary>
			/// EEPROM address layout: bits 0-9 hold the dword offset within the 4 KB port, bits
			/// 10-12 the port within the station, and bits 13-15 the station. Only CSR bits 2-11
			/// survive, so only dword-aligned offsets round-trip.
			/// </summary>
			private static uint ADDRESS_MASK = 0x3FF;	// Mask for two upper address bits
			private static int ADDRESS_SHIFT = 0x2;	// Shift for address
			private static uint PORT_MASK = 0x7;		// Mask for port
			private static int PORT_SHIFT = 0xA;		// Shift for port
			private static int STATION_SHIFT = 0xD;	// Shift for station

			/// <summary>
			/// Gets the Eeprom Address for a CSR Addr in a station register or non-station register (non-NT) space.
			/// </summary>
			/// <param name="csrAddr">The CSR address</param>
			/// <param name="validateAddress">set to true to validate address</param>
			/// <returns>The EEPROM address</returns>
			public static ushort GetEepromAddressForCsrAddr( uint csrAddr, bool validateAddress )
			{
				byte stationAddr = 0;
				ushort eepromAddr = 0;
				uint csrPort = csrAddr / 0x1000;

				// Assign station number and station offset
				switch( csrPort )
				{
					// Ports 0-2, 8-0xA and 0xC-0xE sit in stations 0, 1 and 2, and the port is
					// rebased to 0-2 within its station. Example: CSR 0x9048 is port 9, giving
					// station 1, port 1 and EEPROM address 0x2412; GetCsrAddressForEeprom returns
					// 0x9048 from it.
					case 0x0:
					case 0x1:
					case 0x2:
					stationAddr = 0;
					break;
					case 0x8:
					case 0x9:
					case 0xA:
					stationAddr = 1;
					csrPort -= 8;
					break;
					case 0xC:
					case 0xD:
					case 0xE:
					stationAddr = 2;
					csrPort -= 12;
					break;
					default:
					// With validation off, an unlisted port stays at station 0 and only its low
					// three bits are stored; for example, port 0x10 is stored as port 0.
					if( validateAddress )
					{
						throw new PdeUtilities.PdeIllegalDeviceStructureException( "Unknown port: " + csrPort );
					}
					break;
				}

				// EepromAddr = ((CsrAddr & 0x1FFF) >> 2)  | (Port & 0x7) << 10 | (Station & 0x3) << 13)
				// CsrAddr = ((PortNumber * 0x1000) + RegisterOffset).
				eepromAddr = (ushort)( ( ( csrAddr >> ADDRESS_SHIFT ) & ADDRESS_MASK ) );
				eepromAddr |= (ushort)( ( csrPort & PORT_MASK ) << PORT_SHIFT );
				eepromAddr |= (ushort)( stationAddr << STATION_SHIFT );

				return eepromAddr;
			}

			/// <summary>
			/// Gets the CSR address from the eeprom address
			/// </summary>
			/// <param name="eepromAddr">the eeprom address</param>
			/// <param name="validateAddress">set to true to validate address</param>
			/// <returns>the csr address</returns>
			public static uint GetCsrAddressForEeprom( ushort eepromAddr, bool validateAddress )
			{
				// Inverse of the encoder: station 0 adds no port base, and stations 1 and 2 add 8
				// and 12 to the port field.
				uint csrAddr = (uint)( eepromAddr & ADDRESS_MASK ) << ADDRESS_SHIFT;
				uint offset = (uint)( ( eepromAddr >> PORT_SHIFT ) & PORT_MASK );
				uint station = (uint)( eepromAddr >> STATION_SHIFT );

				switch( station )
				{
					case 0:
					csrAddr += offset * 0x1000;
					break;
					case 1:
					offset += 8;
					csrAddr += offset * 0x1000;
					break;
					case 2:
					offset += 12;
					csrAddr += offset * 0x1000;
					break;
					default:
					// Stations 3-7 have no port range. The port field is offset by 0xF and, with
					// validation off, is still used to build the address.
					offset += 0xf;
					if( validateAddress )
					{
						throw new PdeUtilities.PdeIllegalDeviceStructureException( "Unknown port: " + offset );
					}
					csrAddr += offset * 0x1000;
					break;
				}

				return csrAddr;
			}
		}

		/// <summary>
		/// Provides device specific conversions to or from EEPROM Address to CSR Addresses 
		/// that are used in LUT or station 
		/// registers (non-NT registers) 
		/// </summary>
		public class PdeDenebUtil
		{
			private static uint ADDRESS_MASK = 0x3FF;	// Mask for two upper address bits
			private static int ADDRESS_SHIFT = 0x2;	// Shift for address
			private static uint PORT_MASK = 0x7;		// Mask for port
			private static int PORT_SHIFT = 0xA;		// Shift for port
			private static int STATION_SHIFT = 0xD;	// Shift for station

			/// <summary>
			/// Gets the Eeprom Address for a CSR Addr
			/// </summary>
			/// <param name="csrAddr">The CSR address</param>
			/// <param name="validateAddress">set to true to validate the address</param>
			/// <param name="ntport">the ntport number</param>
			/// <returns>The EEPROM address</returns>
			public static ushort GetEepromAddressForCsrAddr( uint csrAddr, bool validateAddress, uint ntport )
			{
				byte stationAddr = 0;
				ushort eepromAddr = 0;
				uint csrPort = csrAddr / 0x1000;

				// Assign station number and station offset
				switch( csrPort )
				{
					case 0x00:
					case 0x01:
					case 0x02:
					case 0x03:
					stationAddr = 0;
					break;
					case 0x04:
					case 0x05:
					case 0x06:
					case 0x07:
					stationAddr = 1;
					csrPort -= 0x4;
					break;
					case 0x08:
					case 0x09:
					case 0x0A:
					case 0x0B:
					stationAddr = 2;
					csrPort -= 0x8;
					break;
					// Port 0x11 takes station 7, outside the stations 0-2 used for ports 0-0xB.
					// Port 0x10, the NT window, is stored at station 0 under ntport, so the result
					// depends on the ntport passed in. Example with ntport 2: CSR 0x10020 gives
					// EEPROM address 0x808.
					case 0x11:
					stationAddr = 7;
					csrPort = 0;
					break;
					case 0x10:
					stationAddr = 0;
					csrPort = ntport;
					break;
					default:
					if( validateAddress )
					{
						throw new PdeUtilities.PdeIllegalDeviceStructureException( "Unknown port: " + csrPort );
					}
					break;
				}

				// EepromAddr = ((CsrAddr & 0x1FFF) >> 2)  | (Port & 0x7) << 10 | (Station & 0x7) << 13)
				// CsrAddr = ((PortNumber * 0x1000) + RegisterOffset).
				eepromAddr = (ushort)( ( ( csrAddr >> ADDRESS_SHIFT ) & ADDRESS_MASK ) );
				eepromAddr |= (ushort)( ( csrPort & PORT_MASK ) << PORT_SHIFT );
				eepromAddr |= (ushort)( stationAddr << STATION_SHIFT );

				return eepromAddr;
			}

			/// <summary>
			/// Gets the CSR address from the eeprom address
			/// </summary>
			/// <param name="eepromAddr">the eeprom address</param>
			/// <param name="ntPort">the ntport number</param>
			/// <param name="validateAddress">set to true to validate address</param>
			/// <returns>the csr address</returns>
			public static uint GetCsrAddressForEeprom( ushort eepromAddr, int ntPort, bool validateAddress )
			{
				// Stations 1 and 2 add 4 and 8 to the port field, and station 7 always means port
				// 0x11.
				uint csrAddr = (uint)( eepromAddr & ADDRESS_MASK ) << ADDRESS_SHIFT;
				uint offset = ( (uint)( eepromAddr >> PORT_SHIFT ) & PORT_MASK );
				uint station = (uint)( eepromAddr >> STATION_SHIFT );
				switch( station )
				{
					case 0:
					{
						// A station-0 port field equal to ntPort always comes back as 0x10. ntPort
						// must therefore match the value used when the address was encoded.
						if( offset == ntPort )
						{
							offset = 0x10;
						}
						break;
					}
					case 1:
					{
						offset += 4;
						break;
					}
					case 2:
					{
						offset += 8;
						break;
					}
					case 7:
					{
						offset = 0x11;
						break;
					}
					default:
					{
						offset += 0xf;
						if( validateAddress )
						{
							throw new PdeUtilities.PdeIllegalDeviceStructureException( "Unknown port: " + offset );
						}
						break;
					}
				}
				csrAddr += ( offset * 0x1000 );
				return csrAddr;
			}
		}

		/// <summary>
		/// Provides device specific conversions to or from EEPROM Address to CSR Addresses 
		/// that are used in LUT or station 
		/// registers (non-NT registers) 
		/// </summary>
		public class PdeSiriusUtil
		{
			/// <summary>
			/// The Sirius layout differs: bits 10-11 hold the port, four per station, and bits
			/// 12-15 hold the station, which leaves room for station 12.
			/// </summary>
			private static uint ADDRESS_MASK = 0x3FF;	// Mask for two upper address bits
			private static int ADDRESS_SHIFT = 0x2;	// Shift for address
			private static uint PORT_MASK = 0x3;		// Mask for port
			private static int PORT_SHIFT = 0xA;		// Shift for port
			private static int STATION_SHIFT = 0xC;	// Shift for station


			/// <summary>
			/// Gets the Eeprom Address for a CSR Addr
			/// </summary>
			/// <param name="csrAddr">The CSR address</param>
			/// <param name="validateAddress">set to true to validate the address</param>
			/// <param name="ntport">the ntport number</param>
			/// <param name="isDmaReg">the csr address is a dma register space address</param>
			/// <param name="isntP2P">the csr address is a NT Port-to-Port register space address</param>
			/// <returns>The EEPROM address</returns>
			public static ushort GetEepromAddressForCsrAddr( uint csrAddr,
				bool validateAddress, uint ntport, bool isDmaReg, bool isntP2P )
			{
				uint stationAddr = 0;	// defaults to 0 according to spec
				ushort eepromAddr = 0;
				uint csrPort = csrAddr / 0x1000;

				// Port 0x11 is tested before the flags. All three special spaces share station 12,
				// and only the 2-bit port field tells them apart: 0 for port 0x11, 1 for
				// port-to-port, 2 for DMA. GetCsrAddressForEeprom maps these back to 0x11, 0x40
				// and 0x41.
				if( csrPort == ( 0x10 + 1 ) )
				{
					csrPort = 0;
					stationAddr = 12;
				}
				else if( isntP2P ) // NT port-to-port address, needs 400 offset
				{
					csrPort = 1;
					stationAddr = 12;
				}
				else if( isDmaReg ) // if this is a dma register, use CSR port # 2
				{
					csrPort = 2;
					stationAddr = 12;
				}
				else
				{
					// The NT window 0x10 is replaced by the real NT port before the station is
					// derived, so the station is ntport / 4. GetCsrAddressForEeprom can only
					// restore 0x10 when it is given the same ntPort.
					if( csrPort == 0x10 )
					{
						csrPort = ntport;
					}
					// Assign station
					stationAddr = csrPort / 4;
					// Assign port
					csrPort -= stationAddr * 4;
				}
				// EepromAddr = ((CsrAddr & 0x1FFF) >> 2)  | (Port & 0x3) << 10 | (Station & 0x7) << 12)
				eepromAddr = (ushort)( ( ( csrAddr >> ADDRESS_SHIFT ) & ADDRESS_MASK ) );
				eepromAddr |= (ushort)( ( csrPort & PORT_MASK ) << PORT_SHIFT );
				eepromAddr |= (ushort)( stationAddr << STATION_SHIFT );

				return eepromAddr;
			}

			/// <summary>
			/// Gets the CSR address from the eeprom address
			/// </summary>
			/// <param name="eepromAddr">the eeprom address</param>
			/// <param name="ntPort">the ntport number</param>
			/// <param name="validateAddress">set to true to validate address</param>
			/// <returns>the csr address</returns>
			public static uint GetCsrAddressForEeprom( ushort eepromAddr, int ntPort, bool validateAddress )
			{
				uint csrAddr = (uint)( eepromAddr & ADDRESS_MASK ) << ADDRESS_SHIFT;
				uint offset = ( (uint)( eepromAddr >> PORT_SHIFT ) & PORT_MASK );
				uint station = (uint)( eepromAddr >> STATION_SHIFT );
				switch( station )
				{
					case 0:
					case 1:
					case 2:
					case 3:
					{
						// A station 0-3 port equal to ntPort is always returned as 0x10. The
						// physical port serving as NT port therefore has no separate CSR form in
						// this direction.
						offset += station * 4;
						if( offset == ntPort )
						{
							offset = 0x10;
						}
						break;
					}
					case 12:
					{
						if( offset == 0 )
						{
							offset = 0x11;
						}
						else if( offset == 1 )
						{
							offset = 0x40;
						}
						else
						{
							// Any other port field at station 12 (2 or 3) is returned as the DMA
							// space 0x41.
							offset = 0x41;
						}
						break;
					}
					default:
					{
						offset += 0xf;
						if( validateAddress )
						{
							throw new PdeUtilities.PdeIllegalDeviceStructureException( "Unknown port: " + offset );
						}
						break;
					}
				}
				csrAddr += ( offset * 0x1000 );
				return csrAddr;
			}
		}

		/// <summary>
		/// Provides device specific conversions to or from EEPROM Address to CSR Addresses 
		/// that are used in LUT or station 
		/// registers (non-NT registers) 
		/// </summary>
		public class PdeCygnusUtil
		{
			private static uint ADDRESS_MASK = 0x3FF;	// Mask for two upper address bits
			private static int ADDRESS_SHIFT = 0x2;	// Shift for address
			private static uint PORT_MASK = 0x7;		// Mask for port
			private static int PORT_SHIFT = 0xA;		// Shift for port
			private static int STATION_SHIFT = 0xD;	// Shift for station

			/// <summary>
			/// Gets the Eeprom Address for a CSR Addr
			/// </summary>
			/// <param name="csrAddr">The CSR address</param>
			/// <param name="validateAddress">set to true to validate the address</param>
			/// <param name="isStationReg">if this is a station register space address</param>
			/// <returns>The EEPROM address</returns>
			public static ushort GetEepromAddressForCsrAddr( uint csrAddr, bool validateAddress, bool isStationReg )
			{
				uint stationAddr = 0;
				uint csrPort = csrAddr / 0x1000;
				// For station registers, the station is the CSR port divided by four and the port
				// field is set to 7. Ordinary ports never reach 7 because they are reduced modulo
				// four. GetCsrAddressForEeprom returns station * 4 as the port, so only ports that
				// are multiples of four round-trip.
				if( isStationReg )
				{
					stationAddr = csrPort / 4;
					// port defaults to 7 for station registers per spec
					csrPort = 7;
				}
				/* CRX-1509: reordered registers for Cygnus. however,
				the data array is not ordered for these regs.  so, 
				update csrPort here and access data as in a normal way
				63 (0xfc0) is the csr port for reg 0x214 upper
				62 (0xf80) is the csr port for reg 0x200 upper */
				else if( csrPort == 0x3F )
				{
					csrPort = 0;
					stationAddr = 7;
				}
				else if( csrPort == 0x3E )
				{
					csrPort = 0;
					stationAddr = 6;
				}
				else
				{
					// Example: CSR 0x14ABC is port 0x14, giving station 5, port 0 and EEPROM
					// address 0xA2AF.
					stationAddr = csrPort / 4;
					csrPort -= stationAddr * 4;
				}
				// EepromAddr = ((CsrAddr & 0x1FFF) >> 2)  | (Port & 0x7) << 10 | (Station & 0x7) << 13)
				ushort eepromAddr = (ushort)( ( ( csrAddr >> ADDRESS_SHIFT ) & ADDRESS_MASK ) );
				eepromAddr |= (ushort)( ( csrPort & PORT_MASK ) << PORT_SHIFT );
				eepromAddr |= (ushort)( stationAddr << STATION_SHIFT );

				return eepromAddr;
			}

			/// <summary>
			/// Gets the CSR address from the eeprom address
			/// </summary>
			/// <param name="eepromAddr">the eeprom address</param>
			/// <param name="validateAddress">set to true to validate address</param>
			/// <returns>the csr address</returns>
			public static uint GetCsrAddressForEeprom( ushort eepromAddr, bool validateAddress )
			{
				uint csrAddr = (uint)( eepromAddr & ADDRESS_MASK ) << ADDRESS_SHIFT;
				uint portAddr = (uint)( ( eepromAddr >> PORT_SHIFT ) & PORT_MASK );
				uint stationAddr = (uint)( eepromAddr >> STATION_SHIFT );
				// Port field 7 is checked before the station. Stations 6 and 7 therefore mean
				// ports 62 and 63 only when the port field is not 7.
				if( portAddr == 7 ) // station register
				{
					// csr addr = station id * 4 * 0x1000 for this port which is station register port # 7
					portAddr = stationAddr * 4;
				}
				else
				{
					switch( stationAddr )
					{
						case 0:
						case 1:
						case 2:
						case 3:
						case 4:
						case 5:
						portAddr += stationAddr * 4;
						break;
						/* CRX-1509: reordered registers for Cygnus. however,
						the data array is not ordered for these regs.  so, 
						update csrPort here and access data as in a normal way
						Remember, for these registers, the csr address is the same
						as the eeprom address (1 to 1 mapping of registers)
						63 (0xfc0) is the csr port for reg 0x214 upper
						62 (0xf80) is the csr port for reg 0x200 upper */
						case 6:
						portAddr = 62;
						break;
						case 7:
						portAddr = 63;
						break;

						default:
						if( validateAddress )
						{
							throw new PdeUtilities.PdeIllegalDeviceStructureException( "Unknown port: " + portAddr );
						}
						break;
					}
				}
				csrAddr += ( portAddr * 0x1000 );
				return csrAddr;
			}

			/// <summary>
			/// Compares the port address with 7 to determine if this device
			/// is addressing from the station register space
			/// </summary>
			/// <param name="eepromAddr">the eeprom address of the read or write</param>
			/// <returns>true if the device is in station register space, false otherwise</returns>
			public static bool IsStationRegister( ushort eepromAddr )
			{
				uint portAddr = ( (uint)( eepromAddr >> PORT_SHIFT ) & PORT_MASK );
				bool stationRegister = false;
				if( portAddr == 7 )
				{
					stationRegister = true;
				}
				else
				{
					stationRegister = false;
				}
				return stationRegister;
			}
		}

		/// <summary>
		/// Provides device specific conversions to or from EEPROM Address to CSR Addresses 
		/// that are used in LUT or station 
		/// registers (non-NT registers) 
		/// </summary>
		public class PdeDracoUtil
		{
			private static uint ADDRESS_MASK = 0x3FF;	// Mask for two upper address bits
			private static int ADDRESS_SHIFT = 0x2;	// Shift for address
			private static uint PORT_MASK = 0x7;		// Mask for port
			private static int PORT_SHIFT = 0xA;		// Shift for port
			private static int STATION_SHIFT = 0xD;	// Shift for station

			/// <summary>
			/// Gets the Eeprom Address for a CSR Addr
			/// </summary>
			/// <param name="csrAddr">The CSR address</param>
			/// <param name="validateAddress">set to true to validate address</param>
			/// <param name="isStationReg">if this is a station register space address</param>
			/// <returns>The EEPROM address</returns>
			public static ushort GetEepromAddressForCsrAddr( uint csrAddr, bool validateAddress, bool isStationReg )
			{
				uint stationAddr = 0;
				uint csrPort = csrAddr / 0x1000;
				if( isStationReg )
				{
					// Station registers go to station 6 with the port divided by eight.
					// GetCsrAddressForEeprom multiplies it back, so only ports that are multiples
					// of eight round-trip. Example: CSR 0x10004 gives EEPROM address 0xC801.
					stationAddr = 6;
					csrPort /= 8;
				}
				else if( csrPort == 0x3F )
				{
					csrPort = 0;
					stationAddr = 7;
				}
				else if( csrPort == 0x3E )
				{
					csrPort = 1;
					stationAddr = 7;
				}
				else
				{
					// Eight ports per station; the reverse mapping accepts stations 0-2, which
					// covers ports 0-0x17.
					stationAddr = csrPort / 8;
					csrPort -= stationAddr * 8;
				}
				// EepromAddr = ((CsrAddr & 0x1FFF) >> 2)  | (Port & 0x7) << 10 | (Station & 0x7) << 13)
				ushort eepromAddr = (ushort)( ( ( csrAddr >> ADDRESS_SHIFT ) & ADDRESS_MASK ) );
				eepromAddr |= (ushort)( ( csrPort & PORT_MASK ) << PORT_SHIFT );
				eepromAddr |= (ushort)( stationAddr << STATION_SHIFT );

				return eepromAddr;
			}

			/// <summary>
			/// Gets the CSR address from the eeprom address
			/// </summary>
			/// <param name="eepromAddr">the eeprom address</param>
			/// <param name="validateAddress">set to true to validate address</param>
			/// <returns>the csr address</returns>
			public static uint GetCsrAddressForEeprom( ushort eepromAddr, bool validateAddress )
			{
				uint csrAddr = (uint)( eepromAddr & ADDRESS_MASK ) << ADDRESS_SHIFT;
				uint offset = ( (uint)( eepromAddr >> PORT_SHIFT ) & PORT_MASK );
				uint station = (uint)( eepromAddr >> STATION_SHIFT );
				switch( station )
				{
					case 0:
					case 1:
					case 2:
					offset += station * 8;
					break;
					// station register space
					case 6:
					offset *= 8;
					break;
					case 7:
					{
						// Any nonzero port field at station 7 is read back as port 0x3E.
						offset = (uint)( ( offset == 0 ) ? ( 0x3F ) : ( 0x3E ) );
						break;
					}

					default:
					if( validateAddress )
					{
						throw new PdeUtilities.PdeIllegalDeviceStructureException( "Unknown port: " + offset );
					}
					break;
				}
				csrAddr += ( offset * 0x1000 );
				return csrAddr;
			}

			/// <summary>
			/// Compares the stationAddr with 6 to determine if this device
			/// is addressing from the station register space
			/// </summary>
			/// <param name="eepromAddr">the eeprom address of the read or write</param>
			/// <returns>true if the device is in station register space, false otherwise</returns>
			public static bool IsStationRegister( ushort eepromAddr )
			{
				// Draco marks station registers by station 6, unlike Cygnus, which marks them by
				// port field 7.
				uint stationAddr = (uint)( eepromAddr >> STATION_SHIFT );
				bool stationRegister = ( ( stationAddr == 6 ) ? ( true ) : ( false ) );
				return stationRegister;
			}
		}

		/// <summary>
		/// Provides device specific conversions to or from EEPROM Address to CSR Addresses 
		/// that are used in LUT or station 
		/// registers (non-NT registers) 
		/// </summary>
		public class PdeDraco2Util
		{
			private static uint ADDRESS_MASK = 0x3FF;	// Mask for two upper address bits
			private static int ADDRESS_SHIFT = 0x2;	// Shift for address
			private static uint PORT_MASK = 0x7;		// Mask for port
			private static int PORT_SHIFT = 0xA;		// Shift for port
			private static int STATION_SHIFT = 0xD;	// Shift for station

			/// <summary>
			/// Gets the Eeprom Address for a CSR Addr
			/// </summary>
			/// <param name="csrAddr">The CSR address</param>
			/// <param name="validateAddress">set to true to validate address</param>
			/// <param name="isStationReg">if this is a station register space address</param>
			/// <returns>The EEPROM address</returns>
			public static ushort GetEepromAddressForCsrAddr( uint csrAddr, bool validateAddress, bool isStationReg )
			{
				uint stationAddr = 0;
				uint csrPort = csrAddr / 0x1000;
				if( isStationReg )
				{
					stationAddr = 6;
					csrPort /= 8;
				}
				else if( csrPort == 0x21 )   // CT Stat regs, port 1
				{
					stationAddr = 5;
					csrPort = 0;
				}
				else if( csrPort == 0x22 )   // CT Stat regs, port 2
				{
					stationAddr = 5;
					csrPort = 1;
				}
				else if( csrPort == 0x23 )   // CT Stat regs, port 3
				{
					stationAddr = 5;
					csrPort = 2;
				}
				else if( csrPort == 0x24 )   // CT Stat regs, port 4
				{
					stationAddr = 5;
					csrPort = 3;
				}
				else if( csrPort == 0x20 )   // CT Stat Info reg
				{
					stationAddr = 5;
					csrPort = 4;
				}
				else if( csrPort == 0x3F )
				{
					csrPort = 0;
					stationAddr = 7;
				}
				else if( csrPort == 0x3D )
				{
					csrPort = 2;
					stationAddr = 7;
				}
				else if( csrPort == 0x3E )
				{
					csrPort = 1;
					stationAddr = 7;
				}
				else if( csrPort == 0x3C )
				{
					csrPort = 3;
					stationAddr = 7;
				}
				else
				{
					stationAddr = csrPort / 8;
					csrPort -= stationAddr * 8;
				}
				// EepromAddr = ((CsrAddr & 0x1FFF) >> 2)  | (Port & 0x7) << 10 | (Station & 0x7) << 13)
				ushort eepromAddr = (ushort)( ( ( csrAddr >> ADDRESS_SHIFT ) & ADDRESS_MASK ) );
				eepromAddr |= (ushort)( ( csrPort & PORT_MASK ) << PORT_SHIFT );
				eepromAddr |= (ushort)( stationAddr << STATION_SHIFT );

				return eepromAddr;
			}

			/// <summary>
			/// Gets the CSR address from the eeprom address
			/// </summary>
			/// <param name="eepromAddr">the eeprom address</param>
			/// <param name="validateAddress">set to true to validate address</param>
			/// <returns>the csr address</returns>
			public static uint GetCsrAddressForEeprom( ushort eepromAddr, bool validateAddress )
			{
				uint csrAddr = (uint)( eepromAddr & ADDRESS_MASK ) << ADDRESS_SHIFT;
				uint offset = ( (uint)( eepromAddr >> PORT_SHIFT ) & PORT_MASK );
				uint station = (uint)( eepromAddr >> STATION_SHIFT );
				switch( station )
				{
					case 0:
					case 1:
					case 2:
					offset += station * 8;
					break;
					// Ct Stat Info and Stat Regs
					case 5:
					switch( offset )
					{
						case 0:
						offset = 0x21;
						break;
						case 1:
						offset = 0x22;
						break;
						case 2:
						offset = 0x23;
						break;
						case 3:
						offset = 0x24;
						break;
						case 4:
						offset = 0x20;
						break;
					}
					break;
					// station register space
					case 6:
					{
						offset *= 8;
						break;
					}
					case 7:
					{
						switch( offset )
						{
							case 0:
							offset = 0x3f;
							break;
							case 1:
							offset = 0x3e;
							break;
							case 2:
							offset = 0x3d;
							break;
							case 3:
							offset = 0x3c;
							break;
						}
						break;
					}

					default:
					if( validateAddress )
					{
						throw new PdeUtilities.PdeIllegalDeviceStructureException( "Unknown port: " + offset );
					}
					break;
				}
				csrAddr += ( offset * 0x1000 );
				return csrAddr;
			}

			/// <summary>
			/// Compares the stationAddr with 6 to determine if this device
			/// is addressing from the station register space
			/// </summary>
			/// <param name="eepromAddr">the eeprom address of the read or write</param>
			/// <returns>true if the device is in station register space, false otherwise</returns>
			public static bool IsStationRegister( ushort eepromAddr )
			{
				uint stationAddr = (uint)( eepromAddr >> STATION_SHIFT );
				bool stationRegister = ( ( stationAddr == 6 ) ? ( true ) : ( false ) );
				return stationRegister;
			}
		}

		/// <summary>
		/// Provides device specific conversions to or from EEPROM Address to CSR Addresses 
		/// that are used in the special PCI address space register or GPIO/Message space 
		/// </summary>
		public class PdeMiraUtil
		{
			/// <summary>
			/// Mira has no station field; everything from bit 10 upward is the port number and is
			/// not masked.
			/// </summary>
			private static uint ADDRESS_MASK = 0x3FF;	// Mask for two upper address bits
			private static int ADDRESS_SHIFT = 0x2;		// Shift for address
			private static int PORT_SHIFT = 0xA;		// Shift for port

			/// <summary>
			/// Gets the Eeprom Address for a CSR Addr
			/// </summary>
			/// <param name="csrAddr">The CSR address</param>
			/// <param name="isSpecialRegister">If the address is to a special register</param>
			/// <param name="validateAddress">set to true to validate the address</param>
			/// <returns>the EEPROM address</returns>
			public static ushort GetEepromAddressForCsrAddr( uint csrAddr, bool isSpecialRegister, bool validateAddress )
			{
				// Assume there are 2 Ports: 0, 1 and the Special Registers Port(3)
				// 4K Port 3 is split between special registers 0x0000 and GPIO/Message Space 0x1000

				ushort eepromAddr = 0;
				uint port = csrAddr / 0x1000;
				// The special 4 KB port is split in two. Offsets below 0x1000 are stored as port
				// 4, and offsets from 0x1000 up are stored as port 3; the offset keeps only CSR
				// bits 2-11. Example: special CSR 0x1008 gives EEPROM address 0xC02, and special
				// CSR 0x0010 gives 0x1004.
				if( isSpecialRegister && csrAddr < 0x1000 )
				{
					port = 4;
				}
				else if( isSpecialRegister && csrAddr >= 0x1000 )
				{
					port = 3;
				}
				else
				{
					port = csrAddr / 0x1000;
				}
				eepromAddr = (ushort)( ( ( csrAddr >> ADDRESS_SHIFT ) & ADDRESS_MASK ) );
				eepromAddr |= (ushort)( port << PORT_SHIFT );

				return eepromAddr;
			}

			/// <summary>
			/// Gets the CSR address from the eeprom address
			/// </summary>
			/// <param name="eepromAddr">the eeprom address</param>
			/// <param name="isSpecialRegister">If the address is to a special register</param>
			/// <param name="validateAddress">set to true to validate address</param>
			/// <returns>the csr address</returns>
			public static uint GetCsrAddressForEeprom( ushort eepromAddr, bool isSpecialRegister, bool validateAddress )
			{
				uint csrAddr = (uint)( eepromAddr & ADDRESS_MASK ) << ADDRESS_SHIFT;
				uint offset = (uint)( eepromAddr >> PORT_SHIFT );
				// Port 4 adds no port base. Port 3 adds 0x1000 only when isSpecialRegister is set,
				// and 0x3000 otherwise, so the flag must match the one used when encoding: 0xC02
				// reads back as 0x1008 with the flag or 0x3008 without it.
				if( offset != 4 ) //4 does not exist (port offset 0 == 4k)
				{
					if( offset == 3 && isSpecialRegister == true )
					{
						csrAddr += 0x1000;
					}
					else
					{
						csrAddr += ( offset * 0x1000 );
					}
				}
				return csrAddr;
			}

			/// <summary>
			/// Compares the port offset with 3 and 4 which correspond to the 
			/// special register space (3) and GPIO/Message address space(4) for
			/// MIRA devices 
			/// </summary>
			/// <param name="eepromAddr">the eeprom address of the read or write</param>
			/// <returns>true if the address is in special register space, false otherwise</returns>
			public static bool IsSpecialRegister( ushort eepromAddr )
			{
				uint portAddr = (uint)( eepromAddr >> PORT_SHIFT );
				if( portAddr == 3 || portAddr == 4 )
				{
					return true;
				}
				return false;
			}
		}
		#endregion
	}
}
