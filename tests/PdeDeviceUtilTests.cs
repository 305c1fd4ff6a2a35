/*
 * Tests the static PdeDeviceUtil helpers and the EEPROM CRC calculator with no device or window
 * involved. They cover the device type and family chosen from a chip ID and header type, which
 * families have an EEPROM CRC, the mapping between CSR and EEPROM addresses per family, and the
 * CRC of a fixed image. An invalid family is expected to raise PdeUnknownDeviceException.
 */
using System;
using PdeDeviceLib;
using PdeUtilities;
using Xunit;

namespace PexDeviceEditor.Tests
{
	public class PdeDeviceUtilTests
	{
		/// <summary>
		/// Reads BritetorKey into a local, sets its header type, assigns it back and then sets the
		/// chip ID; nothing else on the key is set.
		/// </summary>
		private static PdeDeviceKey ChipKey(ushort chipId, TorraZo.PCI_HEADER_TYPE headerType)
		{
			PdeDeviceKey key = new PdeDeviceKey();
			TorraZo.BRITETOR_DEVICE_KEY britetorKey = key.BritetorKey;
			britetorKey.headerType = headerType;
			key.BritetorKey = britetorKey;
			key.ChipDeviceId = chipId;
			return key;
		}

		[Fact]
		public void FamilyFollowsTheChipTypeAndUnknownChipsByHeaderType()
		{
			Assert.Equal(PdeDeviceFamily.VegaDeviceFamily, PdeDeviceUtil.DetermineDeviceFamily(
				PdeDeviceUtil.DetermineBritetorDeviceType(ChipKey(0x8532, TorraZo.PCI_HEADER_TYPE.HEADER_TYPE1))));
			Assert.Equal(PdeDeviceFamily.DenebDeviceFamily, PdeDeviceUtil.DetermineDeviceFamily(
				PdeDeviceUtil.DetermineBritetorDeviceType(ChipKey(0x8624, TorraZo.PCI_HEADER_TYPE.HEADER_TYPE1))));
			// An unknown chip ID with a type 0 header maps to the PCI type 0 device type; the next
			// assertion checks that, with a type 1 header, it falls into the PCI type 1 family.
			Assert.Equal(PdeDeviceTypes.PexPciType0, PdeDeviceUtil.DetermineBritetorDeviceType(ChipKey(0x1234, TorraZo.PCI_HEADER_TYPE.HEADER_TYPE0)));
			Assert.Equal(PdeDeviceFamily.PciType1DeviceFamily, PdeDeviceUtil.DetermineDeviceFamily(
				PdeDeviceUtil.DetermineBritetorDeviceType(ChipKey(0x1234, TorraZo.PCI_HEADER_TYPE.HEADER_TYPE1))));
		}

		[Fact]
		public void OnlyVegaPbridgeFamiliesHaveAnEepromCrc()
		{
			Assert.True(PdeDeviceUtil.DeviceEepromSupportsCrc(PdeDeviceFamily.VegaDeviceFamily));
			Assert.False(PdeDeviceUtil.DeviceEepromSupportsCrc(PdeDeviceFamily.DenebDeviceFamily));
			Assert.Throws<PdeUnknownDeviceException>(() => PdeDeviceUtil.DeviceEepromSupportsCrc(PdeDeviceFamily.InvalidDeviceFamily));
		}

		[Fact]
		public void EepromAddressesOfCsrRegistersPerFamily()
		{
			// Vega: a DWORD address; Deneb: register DWORD and port packed (Slot Capabilities 0x7C of port 4)
			Assert.Equal((ushort)0x1F, PdeDeviceUtil.GetEepromAddressForCsrAddr(PdeDeviceFamily.VegaDeviceFamily, 0x7C, 0));
			// 0x407C holds port 4 in its 0x1000 digit and register 0x7C; the expected 0x201F is
			// the register's DWORD index 0x1F with the port at 0x2000, which is 4 shifted left by
			// 11.
			ushort denebAddr = PdeDeviceUtil.GetEepromAddressForCsrAddr(PdeDeviceFamily.DenebDeviceFamily, 0x407C, 0);
			Assert.Equal((ushort)0x201F, denebAddr);
			// The reverse mapping must give back the original CSR address, so for this port and
			// register the packing loses nothing.
			Assert.Equal(0x407Cu, PdeDeviceUtil.PdeDenebUtil.GetCsrAddressForEeprom(denebAddr, 0, false));
			Assert.Throws<PdeUnknownDeviceException>(() => PdeDeviceUtil.GetEepromAddressForCsrAddr(PdeDeviceFamily.InvalidDeviceFamily, 0x7C, 0));
		}

		[Fact]
		public void CrcOfAnEepromImage()
		{
			// a small image: header and four [address, value] pairs (cross-checked with the C port of the stand-in)
			uint[] image = { 0x0018005A, 0x8001001B, 0x041F0000, 0x00080000, 0x0000081F, 0x0C1F0010, 0x00180000 };
			// The calculator takes one DWORD per AddToCalculation call, in image order, and
			// CrcValue is read only after the last value has been added.
			PdeEepromCrcCalculator crc = new PdeEepromCrcCalculator();
			foreach (uint value in image)
				crc.AddToCalculation(value);
			Assert.Equal(0xBF1B6E7Eu, crc.CrcValue);
		}
	}
}
