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

		private PdeDeviceKey RemoteKey(int deviceId)
		{
			foreach (PdeDeviceKey key in manager.RemoteDeviceKeys)
			{
				if (key.PciDeviceId == deviceId)
					return key;
			}
			throw new Exception("no device " + deviceId.ToString("X"));
		}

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
			foreach (DataGridViewRow row in Find<PecLaneStatusGrid>(form).StatusGridView.Rows)
			{
				List<string> cells = new List<string>();
				foreach (DataGridViewCell cell in row.Cells)
					cells.Add(cell.Value.ToString());
				rows.Add(string.Join(" ", cells.ToArray()));
			}
			return rows;
		}

		[Fact]
		public void TheLaneStatusWindowShowsTheLanesOfTheSelectedDocumentsDevice()
		{
			Assert.NotNull(host.MainWindow);
			PdeDeviceKey deneb = RemoteKey(0x8624);
			PecFormManager.Mgr.DeviceOperationSelected(deneb, DeviceOperations.RegistersPciConfiguration,
				"Lane status test {8624}", PdeDeviceAccessMode.REMOTE, null);

			PecLaneStatusForm laneStatus = (PecLaneStatusForm)PecBarCmdManager.Singleton.LaneStatusToolWindow.Controls[0];
			// Port configuration register 574h reads 0: stations 0 and 1 as two x4 ports each
			// (ports 0, 1 and 5, 6 of a PEX 8624; the stand-in has 0, 1, 4, 5). A port linked
			// wider than its configured width shows no lanes.
			Assert.Equal(new List<string> { "0 Upstream GEN-2 0 0", "1 Dnstream GEN-2 4 0", "5 Dnstream GEN-2 0 0" },
				Rows(laneStatus));
		}

		[Fact]
		public void ADeviceTheLaneStatusDoesNotKnowShowsItsIdsInstead()
		{
			PdeDeviceKey generic = new PdeDeviceKey((int)PdeDeviceTypes.PexGeneric, -1);
			generic.PdeDevType = PdeDeviceTypes.PexGeneric;
			PecLaneStatusForm laneStatus = new PecLaneStatusForm();
			laneStatus.DeviceKey = generic;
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
			uint pcieCap2 = vega.Device.GetRegisterAtPort(0x68, 2).GetValue();

			serial.Apply(vega, new object[] { 0x12345678u, 0x9ABCDEF0u });
			slots.Apply(vega, new object[] { "Port1", "Port3" });

			Assert.Equal(new uint[] { 0x12345678, 0x9ABCDEF0 }, (uint[])serial.Reflect(vega));
			Assert.Equal(0x9ABCDEF0u, vega.Device.GetRegisterAtPort(0x13C, 0).GetValue());
			Assert.Equal(new string[] { "Port1", "Port3" }, (string[])slots.Reflect(vega));
			// Slot Implemented is bit 24 of the PCI Express Capability register: the other bits stay
			Assert.Equal(pcieCap2 & ~(1u << 24), vega.Device.GetRegisterAtPort(0x68, 2).GetValue());
		}
	}
}
