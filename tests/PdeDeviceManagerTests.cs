using System;
using System.Collections.Generic;
using System.IO;
using PdeDeviceLib;
using PdeManager;
using Xunit;

namespace PexDeviceEditor.Tests
{
	/// <summary>
	/// The device manager as the GUI reaches it, PdeMgrFactory.GetFactory(), with the
	/// program's generated data and the remote host stand-in.
	/// </summary>
	[Collection("RemoteHost")]
	public class PdeDeviceManagerTests
	{
		private readonly PdeDeviceManager manager;

		public PdeDeviceManagerTests(RemoteHostFixture host)
		{
			manager = PdeMgrFactory.GetFactory().DeviceManager;
		}

		private PdeDeviceKey RemoteKey(int deviceId)
		{
			foreach (PdeDeviceKey key in manager.RemoteDeviceKeys)
			{
				if (key.PciDeviceId == deviceId)
					return key;
			}
			throw new Exception("no device " + deviceId.ToString("X"));
		}

		private static string Ports(PdeDeviceKey key)
		{
			string ports = "";
			foreach (PdeDeviceKey sub in key.SubordinateKeys)
				ports += sub.BritetorKey.britetorPort;
			return ports;
		}

		[Fact]
		public void FindsTheHostsChipsWithTheirFamiliesModelsAndPorts()
		{
			Assert.Equal(2, manager.RemoteDeviceKeys.Length);
			PdeDeviceKey vega = RemoteKey(0x8532), deneb = RemoteKey(0x8624);
			Assert.Equal(PdeDeviceFamily.VegaDeviceFamily, vega.DeviceFamily);
			Assert.Equal(PdeDeviceFamily.DenebDeviceFamily, deneb.DeviceFamily);
			Assert.Equal("8532BC.db", vega.DdbFileName);
			Assert.Equal("123", Ports(vega));
			Assert.Equal("145", Ports(deneb));
			Assert.Equal(2, manager.DefaultDeviceKeyList.Count);
		}

		[Fact]
		public void LoadDeviceObjectGivesTheProxyWithTheGeneratedModel()
		{
			PdeDeviceProxy vega = manager.LoadDeviceObject(RemoteKey(0x8532), PdeDeviceAccessMode.REMOTE);
			PdeDeviceProxy deneb = manager.LoadDeviceObject(RemoteKey(0x8624), PdeDeviceAccessMode.REMOTE);
			Assert.IsType<PdeRemDevice>(vega);
			Assert.IsType<PdeAltairRemDevice>(deneb);
			Assert.Equal("8532", vega.Device.Name);
			Assert.Equal("BC", vega.Device.Revision);
			Assert.Equal("Slot Capabilities", vega.Device.GetRegister_Legacy(0x207C).Name);
			Assert.Equal(new List<int> { 0, 1, 4, 5 }, deneb.GetActivePortNumbers());
			Assert.Same(manager.GetRemoteDevice(RemoteKey(0x8624).FullUserName), deneb);
		}

		[Fact]
		public void ARegisterReadThroughAProxyIsTheDevicesAndAWriteChangesIt()
		{
			PdeDeviceProxy deneb = manager.LoadDeviceObject(RemoteKey(0x8624), PdeDeviceAccessMode.REMOTE);
			Assert.Equal(0x05100C82u, deneb.ReadMmapRegisterDirect(0x5074));
			Assert.Equal(0x01100C81u, manager.LoadDeviceObject(RemoteKey(0x8532), PdeDeviceAccessMode.REMOTE).ReadMmapRegister(0x1074).GetValue());

			uint slot = deneb.ReadMmapRegisterDirect(0x407C);
			deneb.WriteMmapRegister(0x407C, 0x00300000);
			Assert.Equal(0x00300000u, deneb.ReadMmapRegisterDirect(0x407C));
			deneb.WriteMmapRegister(0x407C, slot);
		}

		[Fact]
		public void AFixedAddressEepromImageWrittenToABinFileOpensOffline()
		{
			PdeDeviceProxy model = manager.LoadDeviceObject(RemoteKey(0x8532), PdeDeviceAccessMode.OFFLINE);
			PdeDevice device = model.Device;
			device.GetRegister_Legacy(0x307C).SetValue(0x00F80000);
			List<PdeDevRegister> image = new List<PdeDevRegister>();
			for (uint i = 0; i < device.AddressMap.CheckSumAddress; i++)
				image.Add(device.GetRegisterAtEepromAddress(i));
			string bin = Path.Combine(Path.GetTempPath(), "pde_test_8532BC.bin");
			File.Delete(bin);
			PdeEepromBinImageWriter writer = new PdeEepromBinImageWriter(bin);
			Assert.Equal(PdeDeviceAccessStatus.SUCESS, writer.OpenDevice(device, image, null));
			writer.CloseDevice();

			// as PecFormManager.OpenDevice does
			PdeDeviceKey key = new PdeEepromBinImageReader(bin).GetDeviceKey();
			Assert.Equal(0x8532, key.PciDeviceId);
			key.DeviceFamily = PdeDeviceFamily.VegaDeviceFamily;
			key.DeviceLoacation = bin;
			PdeDeviceProxy offline = manager.LoadDeviceObject(key, PdeDeviceAccessMode.OFFLINE);
			offline.Device = manager.LoadOfflineDevice(key, offline, -1);
			manager.AddOfflineDevice(key, offline, false, true);

			Assert.Equal(0x00F80000u, manager.GetOfflineDevice(key).Device.GetRegister_Legacy(0x307C).GetValue());
			Assert.Equal(0x853210B5u, offline.Device.GetRegister_Legacy(0x1000).GetValue());
		}

		[Fact]
		public void AVariableAddressEepromReadFromTheDeviceWrittenToABinFileOpensOffline()
		{
			PdeDeviceProxy deneb = manager.LoadDeviceObject(RemoteKey(0x8624), PdeDeviceAccessMode.REMOTE);
			deneb.SyncDeviceFromEeprom();
			List<PdeDevRegister> eeprom = deneb.Device.EeppromPdeDevRegisterList;
			Assert.Equal(4, eeprom.Count);
			Assert.Equal(0x00200000u, eeprom[2].GetValue());
			eeprom[3].SetValue(0x00780000);
			string bin = Path.Combine(Path.GetTempPath(), "pde_test_8624BB.bin");
			File.Delete(bin);
			PdeAltairEepromBinImageWriter writer = new PdeAltairEepromBinImageWriter(bin);
			Assert.Equal(PdeDeviceAccessStatus.SUCESS, writer.OpenDevice(PdeDeviceFamily.DenebDeviceFamily, eeprom, deneb.Device.EepromHeader, deneb.NTPort));
			writer.CloseDevice();

			PdeDeviceKey key = new PdeDeviceKey(RemoteKey(0x8624));
			key.DeviceLoacation = bin;
			PdeDeviceProxy offline = manager.LoadDeviceObject(key, PdeDeviceAccessMode.OFFLINE);
			List<PdeDevRegister> back = manager.LoadOfflineDevice(key, offline, -1).EeppromPdeDevRegisterList;
			Assert.Equal(4, back.Count);
			Assert.Equal(0x507Cu, back[3].AbsoluteAddress);
			Assert.Equal(0x00780000u, back[3].GetValue());
			Assert.Equal("Slot Capabilities", back[3].Name);
		}
	}
}
