using System;
using System.IO;
using Xunit;

namespace PexDeviceEditor.Tests
{
	public class RemoteClientTests
	{
		[Fact]
		public void HelpOptionPrintsTheOptionTable()
		{
			StringWriter output = new StringWriter();
			TextWriter saved = Console.Out;
			Console.SetOut(output);
			try
			{
				typeof(PdeRemoteClient.PdeRemClient).GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
					.Invoke(null, new object[] { new string[] { "--help" } });
			}
			finally
			{
				Console.SetOut(saved);
			}
			Assert.Contains("--ip=127.0.0.1", output.ToString());
			Assert.DoesNotContain("Scan for PCI Devices", output.ToString());
		}
	}
}
