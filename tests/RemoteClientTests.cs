/*
 * Runs the remote client as a separate mono process, feeds it scripted shell commands on standard
 * input and checks its printed text. Both tests share one loopback server through the "RemoteHost"
 * collection fixture, which supplies the port.
 */
using System;
using System.Diagnostics;
using Xunit;

namespace PexDeviceEditor.Tests
{
	[Collection("RemoteHost")]
	public class RemoteClientTests
	{
		private readonly RemoteHostFixture host;

		public RemoteClientTests(RemoteHostFixture host)
		{
			this.host = host;
		}

		private static string RunClient(string arguments, string input)
		{
			Process client = RemoteHostFixture.Mono("PdeRemoteClient.exe", arguments);
			client.StandardInput.Write(input);
			client.StandardInput.Close();
			// Reading all output before waiting keeps a full output pipe from stalling the client.
			string output = client.StandardOutput.ReadToEnd();
			// Fails the test if the client is still running after 60 seconds.
			Assert.True(client.WaitForExit(60000));
			return output;
		}

		[Fact]
		public void HelpOptionPrintsTheOptionsAndConnectsToNothing()
		{
			string output = RunClient("--help", "");
			Assert.Contains("--ip=127.0.0.1", output);
			Assert.DoesNotContain("Scan for PCI Devices", output);
		}

		[Fact]
		public void ShellCommandsShowTheHostsDevicesAndRegisters()
		{
			string output = RunClient("--ip=127.0.0.1 --port=" + host.Port,
				"dev\nset 1\npci\ndl\ndw\ndb\nhelp\nset 99\nexit\n");

			Assert.Contains("Num Devices :  2", output);
			Assert.Contains("|  10B5 |  8532 |  BC |", output);
			Assert.Contains("|  10B5 |  8624 |  BB |", output);
			// pci and dl on the selected PEX 8624: vendor/device id and class/revision
			Assert.Contains("0000 : 862410B5 00100007 060400BB", output);
			// dw and db go on from where dl stopped
			Assert.Contains("0040 : 4801 0003", output);
			Assert.Contains("0060 : 00 00 00 00", output);
			Assert.Contains("Remote Deivce Client Help", output);
			// This error comes from "set 99" on the host's two devices.
			Assert.Contains("Error: \"set\" expects valid integer device number!", output);
		}
	}
}
