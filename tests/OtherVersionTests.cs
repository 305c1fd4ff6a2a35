using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriDex;
using PdeDeviceLib;
using PdeManager;
using Xunit;

namespace PexDeviceEditor.Tests
{
	/// <summary>
	/// Classes from other versions joined where the program has a place for them: the lane
	/// status tool window, the device operators.
	/// </summary>
	[Collection("RemoteHost")]
	public class OtherVersionTests
	{
		private readonly RemoteHostFixture host;
		private readonly PdeDeviceManager manager;

		public OtherVersionTests(RemoteHostFixture host)
		{
			this.host = host;
			manager = PdeMgrFactory.GetFactory().DeviceManager;
		}

		/// <summary>
		/// Only keys the manager found remotely count. A missing id throws here, so the test fails
		/// at the lookup and not later on a null key.
		/// </summary>
		private PdeDeviceKey RemoteKey(int deviceId)
		{
			foreach (PdeDeviceKey key in manager.RemoteDeviceKeys)
			{
				if (key.PciDeviceId == deviceId)
					return key;
			}
			throw new Exception("no device " + deviceId.ToString("X"));
		}

		/// <summary>
		/// Depth first, first match wins: a child is tested before its own subtree and before later
		/// siblings. Returns null when nothing matches.
		/// </summary>
		private static T Find<T>(Control control) where T : Control
		{
			foreach (Control child in control.Controls)
			{
				if (child is T)
					return (T)child;
				T found = Find<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// The rows of the lane status grid: port, type, speed, lanes up, lanes unused.
		/// </summary>
		private static List<string> Rows(PecLaneStatusForm form)
		{
			List<string> rows = new List<string>();
			// Every cell's Value is turned into text, so a null cell would throw; each row must
			// fill every column.
			foreach (DataGridViewRow row in Find<PecLaneStatusGrid>(form).StatusGridView.Rows)
			{
				List<string> cells = new List<string>();
				foreach (DataGridViewCell cell in row.Cells)
					cells.Add(cell.Value.ToString());
				rows.Add(string.Join(" ", cells.ToArray()));
			}
			return rows;
		}

		/// <summary>
		/// A row per port of the port configuration the device holds, with the lanes of the stand-in:
		/// up as linked, unused the rest of the port's configured width.
		/// </summary>
		[Theory]
		// PEX 8532: 224h = 8422h, ports 0-3 at x8, x4, x2, x2; port 2 linked x1, port 3 not linked
		[InlineData(0x8532, new string[] { "0 Upstream GEN-1 8 0", "1 Dnstream GEN-1 4 0", "2 Dnstream GEN-1 1 1", "3 Dnstream GEN-1 0 2" })]
		// PEX 8624: 574h = 0, stations 0 and 1 as two x4 ports each (0, 1 and 5, 6); port 5 linked x2
		[InlineData(0x8624, new string[] { "0 Upstream GEN-2 4 0", "1 Dnstream GEN-2 4 0", "5 Dnstream GEN-1 2 2", "6 Dnstream GEN-2 4 0" })]
		public void TheLaneStatusWindowShowsTheLanesOfTheSelectedDocumentsDevice(int deviceId, string[] rows)
		{
			Assert.NotNull(host.MainWindow);
			// The hex id in the title keeps the documents of the two devices apart. The lane
			// status tool window then follows the selected one.
			PecFormManager.Mgr.DeviceOperationSelected(RemoteKey(deviceId), DeviceOperations.RegistersPciConfiguration,
				"Lane status test {" + deviceId.ToString("X") + "}", PdeDeviceAccessMode.REMOTE, null);

			PecLaneStatusForm laneStatus = (PecLaneStatusForm)PecBarCmdManager.Singleton.LaneStatusToolWindow.Controls[0];
			Assert.Equal(new List<string>(rows), Rows(laneStatus));
		}

		[Fact]
		public void ADeviceTheLaneStatusDoesNotKnowShowsItsIdsInstead()
		{
			PdeDeviceKey generic = new PdeDeviceKey((int)PdeDeviceTypes.PexGeneric, -1);
			generic.PdeDevType = PdeDeviceTypes.PexGeneric;
			PecLaneStatusForm laneStatus = new PecLaneStatusForm();
			laneStatus.DeviceKey = generic;
			// With the device unknown to the lane status, the form shows a message label and holds
			// no PecLaneStatusGrid.
			laneStatus.ShowGrid(false);

			Label message = Find<Label>(laneStatus);
			Assert.Null(Find<PecLaneStatusGrid>(laneStatus));
			Assert.Contains("Lane status not supported for device.", message.Text);
			Assert.Contains("Device Id: " + ((int)PdeDeviceTypes.PexGeneric).ToString("X"), message.Text);
		}

		[Fact]
		public void AnOperatorAppliedToADeviceModelIsReflectedBack()
		{
			PdeDeviceProxy vega = manager.LoadDeviceObject(RemoteKey(0x8532), PdeDeviceAccessMode.OFFLINE);
			PecDeviceOperator serial = PecDevcieOperatorFactory.CreateDeviceOperator(PecOperatorType.SetDeviceSerialNumber, vega.Key);
			PecDeviceOperator slots = PecDevcieOperatorFactory.CreateDeviceOperator(PecOperatorType.SetDeviceImplementedSlots, vega.Key);
			// Read before either operator runs, so the last assertion can check that every other
			// bit of this register is unchanged.
			uint pcieCap2 = vega.Device.GetRegisterAtPort(0x68, 2).GetValue();

			serial.Apply(vega, new object[] { 0x12345678u, 0x9ABCDEF0u });
			slots.Apply(vega, new object[] { "Port1", "Port3" });

			Assert.Equal(new uint[] { 0x12345678, 0x9ABCDEF0 }, (uint[])serial.Reflect(vega));
			// The second serial value lands in register 13Ch of port 0.
			Assert.Equal(0x9ABCDEF0u, vega.Device.GetRegisterAtPort(0x13C, 0).GetValue());
			Assert.Equal(new string[] { "Port1", "Port3" }, (string[])slots.Reflect(vega));
			// Slot Implemented is bit 24 of the PCI Express Capability register: the other bits stay
			Assert.Equal(pcieCap2 & ~(1u << 24), vega.Device.GetRegisterAtPort(0x68, 2).GetValue());
		}
	}
}
