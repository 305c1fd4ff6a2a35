using System;
using System.Collections.Generic;
using System.IO;
using PdeDeviceLib;
using Xunit;

namespace PexDeviceEditor.Tests
{
	public class PdeTextImageTests
	{
		private static object[,] WriteAndRead(List<object> lines)
		{
			string txt = Path.Combine(Path.GetTempPath(), "pde_test_dump.txt");
			PdeTextImageWriter writer = new PdeTextImageWriter(txt);
			Assert.Equal(PdeDeviceAccessStatus.SUCESS, writer.OpenDevice((PdeDevice)null, lines));
			Assert.Equal(PdeDeviceAccessStatus.SUCESS, writer.CloseDevice());

			PdeTxtImageReader reader = new PdeTxtImageReader(txt);
			PdeDevice none = null;
			Assert.Equal(PdeDeviceAccessStatus.SUCESS, reader.OpenDevice(ref none));
			reader.CloseDevice();
			return reader.Data;
		}

		[Fact]
		public void ARegisterDumpAndAProbeTraceReadBackAsWritten()
		{
			List<object> dump = new List<object>(new object[] { "DeviceId-8624", "RevisionId-BB", "VendorId-10B5", "DeviceType-Pex8624",
				"DeviceNumber-1", "Bus-6", "Function-0", "Slot-0", "DeviceLocation-127.0.0.1", "Direction-Regular",
				"IsI2cDevice-False", "Register Access Mode-MEMORY_MAP", "----", "Address\tPort\tName\tValue\t", "----",
				"0000507C\tPort: 5\tSlot Capabilities\t00280000\t" });
			object[,] data = WriteAndRead(dump);
			Assert.Equal("8624", data[0, 0]);
			Assert.Equal("BB", data[1, 0]);
			Assert.Equal("Name", data[12, 2]);
			Assert.Equal("0000507C", data[13, 0]);
			Assert.Equal("00280000", data[13, 3]);

			object[,] trace = WriteAndRead(new List<object>(new object[] { "***Probe Mode Trace", "Device : 8624", "Iteration 1", "0 00000001 00000002" }));
			Assert.Equal("8624", trace[0, 0]);
			Assert.Equal("00000002", trace[1, 2]);
		}
	}
}
