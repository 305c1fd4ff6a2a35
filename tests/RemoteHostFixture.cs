using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace PexDeviceEditor.Tests
{
	/// <summary>
	/// Starts the remote host stand-in (stubs/PdeRemoteServer) on a free loopback port
	/// for the tests of a collection and stops it after them.
	/// </summary>
	public class RemoteHostFixture : IDisposable
	{
		public readonly int Port;
		private readonly Process server;
		private global::PexDeviceEditor.PexDeviceEditor mainWindow;

		/// <summary>
		/// The main window as Program.Main creates it, made once for the tests that need it.
		/// </summary>
		public global::PexDeviceEditor.PexDeviceEditor MainWindow
		{
			get
			{
				if (mainWindow == null)
					mainWindow = new global::PexDeviceEditor.PexDeviceEditor();
				return mainWindow;
			}
		}

		public RemoteHostFixture()
		{
			// Port 0 lets the system pick a free loopback port; the probe is stopped so the server
			// can bind it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			server = Mono("PdeRemoteServer.exe", Port.ToString());
			// The first output line shows the server is listening, so no test connects too early.
			string line = server.StandardOutput.ReadLine();
			Assert.Contains("listening", line);
			// This is set on the type, so every reader of it in this process sees the port.
			PdeManager.PdeDeviceManager.RemotePort = Port;
		}

		public static Process Mono(string program, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program) + " " + arguments);
			info.UseShellExecute = false;
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
			return Process.Start(info);
		}

		public void Dispose()
		{
			server.Kill();
			server.WaitForExit();
		}
	}

	[CollectionDefinition("RemoteHost")]
	public class RemoteHostCollection : ICollectionFixture<RemoteHostFixture>
	{
	}
}
