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
			Assert.Equal(new List<int> { 0, 1, 5, 6 }, deneb.GetActivePortNumbers());
			Assert.Same(manager.GetRemoteDevice(RemoteKey(0x8624).FullUserName), deneb);
		}
	}
}
