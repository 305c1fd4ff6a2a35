using System;
using System.Collections.Generic;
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
	}
}
