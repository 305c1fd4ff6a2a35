/*
 * Drives the device search, the system tree view and the set chip type screens from the main
 * window. Each screen is opened through the form manager with a generic key, as the Tools commands
 * do. Buttons are clicked through reflection, because the main window is not shown. The device
 * explorer is expected to list the host's 8532 and 8624. Tests that change the searched hosts or a
 * chip type put them back in finally, so later tests see the same two devices.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using EvriDex;
using PdeDeviceLib;
using PdeManager;
using Xunit;

namespace PexDeviceEditor.Tests
{
	/// <summary>
	/// Finding devices from the main window: Tools > Find (I2C) Devices (PecRemoteSearchForm),
	/// the System Tree View (PecTreeViewForm) and Tools > Set Chip Type (PecSetChipTypeForm),
	/// on the remote host stand-in.
	/// </summary>
	[Collection("RemoteHost")]
	public class FindDevicesTests
	{
		private readonly PdeDeviceManager manager;

		public FindDevicesTests(RemoteHostFixture host)
		{
			Assert.NotNull(host.MainWindow);
			manager = PdeMgrFactory.GetFactory().DeviceManager;
		}

		/// <summary>
		/// Opens the screen of a Tools / toolbar command, as its command does.
		/// </summary>
		private static PecUserFormControl Open(DeviceOperations op)
		{
			// Generic key with instance -1 and PCI id -1, not bound to any device.
			PdeDeviceKey key = new PdeDeviceKey((int)PdeDeviceTypes.PexGeneric, -1);
			key.PdeDevType = PdeDeviceTypes.PexGeneric;
			key.DeviceFamily = PdeDeviceFamily.GenericDeviceFamily;
			key.PciDeviceId = -1;
			PecFormManager.Mgr.DeviceOperationSelected(key, op, DeviceOperationUtil.GetOperationString(op), PdeDeviceAccessMode.REMOTE, null);
			return PecFormManager.Mgr.CurrentControl;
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

		private PdeDeviceKey ChipType(int deviceId)
		{
			return manager.DefaultDeviceKeyList.Find(delegate(PdeDeviceKey k) { return k.PciDeviceId == deviceId; });
		}

		private static List<string> DeviceIds(PdeDeviceKey[] keys)
		{
			List<string> ids = new List<string>();
			foreach (PdeDeviceKey key in keys)
				ids.Add(key.PciDeviceId.ToString("X") + " " + key.BritetorChipType);
			return ids;
		}

		private static T Find<T>(Control form, string name) where T : Control
		{
			// Searches nested controls by name and takes the first match, so the named control
			// must exist.
			return (T)form.Controls.Find(name, true)[0];
		}

		/// <summary>
		/// A click on a button (PerformClick does nothing while the main window is not shown).
		/// </summary>
		private static void Click(Button button)
		{
			// Calls the protected Button.OnClick, which raises the Click handlers directly.
			typeof(Button).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.Invoke(button, new object[] { EventArgs.Empty });
		}

		[Fact]
		public void ASearchFillsTheDevicesFoundWithTheHostsDevices()
		{
			PecRemoteSearchForm search = Assert.IsType<PecRemoteSearchForm>(Open(DeviceOperations.SearchRemoteDevices));
			// Clearing the list first makes the search's results the only devices shown.
			PecFormManager.Mgr.RemoteDeviceList = new PdeDeviceKey[0];
			try
			{
				search.Search();
				Assert.Equal(new List<string> { "8532 8532:BC", "8624 8624:BB" }, DeviceIds(PecFormManager.Mgr.DeviceExplorer.DeviceKeyList));
				Assert.Equal(2, PecFormManager.Mgr.DeviceExplorer.RemoteDeviceList.DeviceKeyList.Length);

				// a second host (the same stand-in on another loopback address) searched, then
				// removed from the list: its devices go with it
				Find<TextBox>(search, "hostTextBox").Text = "127.0.0.2";
				Click(Find<Button>(search, "addHostButton"));
				search.Search();
				Assert.Equal(4, manager.RemoteDeviceKeys.Length);
				Find<ListBox>(search, "hostListBox").SelectedItem = "127.0.0.2";
				Click(Find<Button>(search, "removeHostButton"));
				// After the host is removed, a new search drops its keys, leaving the first host's
				// two.
				search.Search();
				Assert.Equal(new List<string> { "8532 8532:BC", "8624 8624:BB" }, DeviceIds(PecFormManager.Mgr.DeviceExplorer.DeviceKeyList));
				Assert.Equal(2, manager.RemoteDeviceKeys.Length);
			}
			finally
			{
				// Puts the form manager's list back from the manager's keys.
				PecFormManager.Mgr.RemoteDeviceList = manager.RemoteDeviceKeys;
			}
		}

		[Fact]
		public void ASlaveAddressTheLibraryRefusesIsReportedAndTheSearchGoesOn()
		{
			PecRemoteSearchForm search = Assert.IsType<PecRemoteSearchForm>(Open(DeviceOperations.SearchRemoteDevices));
			// An I2C search at slave address 0x80, which the library refuses. The box is cleared
			// afterwards so later searches do not use I2C.
			Find<CheckBox>(search, "i2cCheckBox").Checked = true;
			Find<NumericUpDown>(search, "slaveAddressUpDown").Value = 0x80;
			search.Search();
			Find<CheckBox>(search, "i2cCheckBox").Checked = false;

			// The error names the address, the host and the return code, and the two devices
			// already found stay listed.
			Assert.Contains("slave address 0x80 on 127.0.0.1: BRITETOR_UNSUPPORTED", Find<TextBox>(search, "resultTextBox").Text);
			Assert.Equal(2, PecFormManager.Mgr.DeviceExplorer.DeviceKeyList.Length);
		}

		/// <summary>
		/// The boxes row by row from the top (device id, bus:slot): the host, the 8532's upstream
		/// port at 0:0.0, its ports, the 8624 on the secondary bus of one of them, the 8624's ports.
		/// </summary>
		[Fact]
		public void TheTreeViewDrawsOneTreeFromTheHostThroughThe8532ToThe8624()
		{
			// Maps every device and port key by FullUserName, which the tree view uses as its box
			// names; Dictionary.Add throws on a duplicate name.
			Dictionary<string, PdeDeviceKey> keys = new Dictionary<string, PdeDeviceKey>();
			foreach (PdeDeviceKey key in manager.RemoteDeviceKeys)
			{
				keys.Add(key.FullUserName, key);
				foreach (PdeDeviceKey port in key.SubordinateKeys)
					keys.Add(port.FullUserName, port);
			}
			PecTreeViewForm tree = Assert.IsType<PecTreeViewForm>(Open(DeviceOperations.TreeView));

			SortedDictionary<int, List<string>> rows = new SortedDictionary<int, List<string>>();
			// Boxes are grouped by their Top coordinate, and the SortedDictionary orders the rows
			// from top to bottom.
			foreach (Control box in Find<Panel>(tree, "TopPanel").Controls)
			{
				if (!rows.ContainsKey(box.Top))
					rows.Add(box.Top, new List<string>());
				// The root box has no key, so it is described by its text.
				PdeDeviceKey key = (box.Name == "Root") ? null : keys[box.Name];
				rows[box.Top].Add(key == null ? box.Text : key.PciDeviceId.ToString("X") + " " + key.PciBus + ":" + key.PciSlot);
			}
			List<string> drawn = new List<string>();
			foreach (List<string> row in rows.Values)
			{
				// Sorting within a row makes the boxes' left-to-right order irrelevant.
				row.Sort();
				drawn.Add(string.Join(", ", row.ToArray()));
			}
			Assert.Equal(new List<string> { "Host / PCI", "8532 0:0", "8532 1:1, 8532 1:2, 8532 1:3", "8624 2:0", "8624 3:1, 8624 3:5, 8624 3:6" }, drawn);
		}

		[Fact]
		public void AChipTypeSetReachesTheDeviceAndTheDevicesFoundAgain()
		{
			PecSetChipTypeForm form = Assert.IsType<PecSetChipTypeForm>(Open(DeviceOperations.SetChipType));
			PdeDeviceKey deneb = ChipType(0x8624);
			try
			{
				// Applies the 8624 type to the 8532 device and must report success.
				Assert.True(form.ApplyChipType(manager.GetRemoteDevice(RemoteKey(0x8532).FullUserName), deneb.PdeDevType, deneb));

				TorraZo.BRITETOR_DEVICE_KEY device = new TorraZo.BRITETOR_DEVICE_KEY();
				// Reads device 0's info straight from the loopback host's remote library,
				// bypassing the program's screens.
				manager.GetRemoteLib(IPAddress.Loopback).GetDeviceInfo(0, ref device);
				Assert.Equal(0x8624, device.chipType.deviceId);
				Assert.Equal(PdeDeviceFamily.DenebDeviceFamily, RemoteKey(0x8532).DeviceFamily);
				// The PCI id stays 8532, while the chip type now reads 8624:BB.
				Assert.Equal(new List<string> { "8532 8624:BB", "8624 8624:BB" }, DeviceIds(PecFormManager.Mgr.DeviceExplorer.DeviceKeyList));
			}
			finally
			{
				// the "NonBritetorDevice" choice clears the chip type
				form.ApplyChipType(manager.GetRemoteDevice(RemoteKey(0x8532).FullUserName), PdeDeviceTypes.PexInvalid, null);
			}
			Assert.Equal(new List<string> { "8532 8532:BC", "8624 8624:BB" }, DeviceIds(manager.RemoteDeviceKeys));
		}

		[Fact]
		public void SetChipTypeKeepsSwitchesToSwitchesAndBridgesToTheirDevice()
		{
			// A bridge key: device 0x8114, revision 0xBC, bridge family.
			PdeDeviceKey bridge = new PdeDeviceKey(0x8114, 0xBC);
			bridge.DeviceFamily = PdeDeviceFamily.PbridgeDeviceFamily;

			// Switch to switch is supported; a bridge on either side is not.
			Assert.True(PecSetChipTypeForm.IsSetChipTypeSupported(RemoteKey(0x8532), ChipType(0x8624)));
			Assert.False(PecSetChipTypeForm.IsSetChipTypeSupported(RemoteKey(0x8532), bridge));
			Assert.False(PecSetChipTypeForm.IsSetChipTypeSupported(bridge, ChipType(0x8532)));
		}
	}
}
