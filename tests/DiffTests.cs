/*
 * Tests the EEPROM diffs through the running host's form manager. Register values from the 8532
 * model are written to temp bin images, which are opened as offline devices. A diff document is
 * then built from them, and its grid rows are read back. One test diffs an image against a remote
 * 8624 device's EEPROM after flipping one bit. Another runs the diff engine directly and checks
 * the text report's layout, line by line. Each image is written to a fixed temp path after
 * deleting any earlier file there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EvriDex;
using PdeDeviceLib;
using PdeManager;
using Xunit;

namespace PexDeviceEditor.Tests
{
	/// <summary>
	/// The EEPROM diffs of the Diff tool bar (file to file, file to EEPROM) and the diff
	/// report, on images written by the program's image writers.
	/// </summary>
	[Collection("RemoteHost")]
	public class DiffTests
	{
		private readonly PdeDeviceManager manager;

		public DiffTests(RemoteHostFixture host)
		{
			// Asserting the fixture's window here makes every test fail at construction when the
			// host has none.
			Assert.NotNull(host.MainWindow);
			manager = PdeMgrFactory.GetFactory().DeviceManager;
		}

		/// <summary>
		/// The key of the device type that the browse dialog offers for an image.
		/// </summary>
		private PdeDeviceKey DefaultKey(int deviceId)
		{
			// Returns the first default key whose PCI device ID matches, or the type's default
			// when none does.
			return manager.DefaultDeviceKeyList.Find(delegate(PdeDeviceKey k) { return k.PciDeviceId == deviceId; });
		}

		private PdeDeviceKey RemoteKey(int deviceId)
		{
			// Searches the remote device keys, the ones later loaded in REMOTE mode, rather than
			// the default list.
			return Array.Find(manager.RemoteDeviceKeys, delegate(PdeDeviceKey k) { return k.PciDeviceId == deviceId; });
		}

		/// <summary>
		/// Two PEX 8532 images: A as the register model holds it, B with Slot Capabilities
		/// of ports 1 and 3 changed.
		/// </summary>
		private string[] VegaImagePair()
		{
			// Image A is written before any change, so it holds the model's own values.
			PdeDevice device = manager.LoadDeviceObject(DefaultKey(0x8532), PdeDeviceAccessMode.OFFLINE).Device;
			string a = WriteVegaImage("pde_diff_a_8532BC.bin", device);
			// Image B differs from A only in these two registers, which is what the first test
			// expects as its two rows.
			device.GetRegister_Legacy(0x107C).SetValue(0x00F80000);
			device.GetRegister_Legacy(0x307C).SetValue(0x00780000);
			string b = WriteVegaImage("pde_diff_b_8532BC.bin", device);
			return new string[] { a, b };
		}

		private static string WriteVegaImage(string name, PdeDevice device)
		{
			List<PdeDevRegister> image = new List<PdeDevRegister>();
			// The image takes every EEPROM address below the checksum address; the checksum word
			// itself is not added.
			for (uint i = 0; i < device.AddressMap.CheckSumAddress; i++)
				image.Add(device.GetRegisterAtEepromAddress(i));
			string bin = Path.Combine(Path.GetTempPath(), name);
			// Removes a previous run's image; File.Delete does not throw when the file is absent.
			File.Delete(bin);
			PdeEepromBinImageWriter writer = new PdeEepromBinImageWriter(bin);
			Assert.Equal(PdeDeviceAccessStatus.SUCESS, writer.OpenDevice(device, image, null));
			writer.CloseDevice();
			return bin;
		}

		/// <summary>
		/// Opens the image as PecFormManager.OpenDevice(file, BIN) does once the device type
		/// is chosen in its browse dialog.
		/// </summary>
		private static PdeDeviceKey OpenImage(string bin, PdeDeviceKey chosen)
		{
			return PecFormManager.Mgr.OpenDevice(PdeIDeviceAccessFactory.GetBinDeviceReader(bin, chosen, -1), chosen);
		}

		/// <summary>
		/// "M-Map address: value A, value B" of each register row of the diff on screen.
		/// </summary>
		private static List<string> RegisterRows(PecDeviceDiffForm diff)
		{
			DataGridView grid = null;
			// Keeps the last DataGridView among the form's direct controls; if there is none, grid
			// stays null and reading Rows throws.
			foreach (Control c in diff.Controls)
			{
				if (c is DataGridView)
					grid = (DataGridView)c;
			}
			List<string> rows = new List<string>();
			foreach (PecDeviceDiffRow row in grid.Rows)
			{
				// Skips bit-field child rows and CRC rows, so only register rows remain; cells 2,
				// 5 and 6 hold address, value A and value B.
				if (row.ParentRegisterRow == null && !row.CrcRow)
					rows.Add(row.Cells[2].Value + ": " + row.Cells[5].Value + ", " + row.Cells[6].Value);
			}
			return rows;
		}

		[Fact]
		public void TwoImagesThatDifferInTwoRegistersGiveExactlyThoseRowsAndSaveAsText()
		{
			string[] images = VegaImagePair();
			PdeDeviceKey a = OpenImage(images[0], DefaultKey(0x8532));
			PdeDeviceKey b = OpenImage(images[1], DefaultKey(0x8532));

			PecFormManager.Mgr.CreateDeviceDiffDocument(a, PdeDeviceAccessMode.OFFLINE, b, PdeDeviceAccessMode.OFFLINE,
				"Diff File-To-File", DeviceOperations.EepromDiff, null);

			PecDeviceDiffForm diff = Assert.IsType<PecDeviceDiffForm>(PecFormManager.Mgr.CurrentControl);
			PdeDevice model = manager.LoadDeviceObject(DefaultKey(0x8532), PdeDeviceAccessMode.OFFLINE).Device;
			// Expected A values come from a fresh model load, the same source as image A, so no
			// default is hard-coded.
			string slot1 = model.GetRegister_Legacy(0x107C).GetValue().ToString("X8"), slot3 = model.GetRegister_Legacy(0x307C).GetValue().ToString("X8");
			Assert.Equal(new List<string> { "0000107C: " + slot1 + ", 00F80000", "0000307C: " + slot3 + ", 00780000" }, RegisterRows(diff));

			string txt = Path.Combine(Path.GetTempPath(), "pde_diff_8532BC.txt");
			PecFormManager.Mgr.WriteDevice(txt, PdeDeviceAccessType.TXT);
			string[] lines = File.ReadAllLines(txt);
			Assert.Equal("Diff", lines[0]);
			Assert.Equal("DeviceLocation-" + images[0] + ", DeviceLocation-" + images[1], lines[9]);
			// The text report is tab-separated; this row pairs report address 000000DF with M-Map
			// 0000307C.
			Assert.Contains("000000DF\t0000307C\t31:0\t31:0\t" + slot3 + "\t00780000\tSlot Capabilities\tSlot Capabilities\t", lines);
		}

		[Fact]
		public void AnImageDiffersFromTheDevicesEepromInTheRegisterChanged()
		{
			PdeDeviceProxy deneb = manager.LoadDeviceObject(RemoteKey(0x8624), PdeDeviceAccessMode.REMOTE);
			deneb.SyncDeviceFromEeprom();
			List<PdeDevRegister> eeprom = deneb.Device.EeppromPdeDevRegisterList;
			uint slot6 = eeprom[3].GetValue();
			// Zeroing the copy's entry and checking the original proves the copy does not share
			// those register objects.
			new PdeDevice(deneb.Device).EeppromPdeDevRegisterList[3].SetValue(0);  // a copy's EEPROM list is its own
			Assert.Equal(slot6, eeprom[3].GetValue());
			// XOR flips bit 19, the low bit of Physical Slot Number: 0x00180000 becomes
			// 0x00100000.
			eeprom[3].SetValue(slot6 ^ 0x00080000);
			string bin = Path.Combine(Path.GetTempPath(), "pde_diff_8624BB.bin");
			File.Delete(bin);
			PdeAltairEepromBinImageWriter writer = new PdeAltairEepromBinImageWriter(bin);
			Assert.Equal(PdeDeviceAccessStatus.SUCESS, writer.OpenDevice(PdeDeviceFamily.DenebDeviceFamily, eeprom, deneb.Device.EepromHeader, deneb.NTPort));
			writer.CloseDevice();

			PdeDeviceKey file = OpenImage(bin, DefaultKey(0x8624));
			PecFormManager.Mgr.CreateDeviceDiffDocument(file, PdeDeviceAccessMode.OFFLINE, RemoteKey(0x8624), PdeDeviceAccessMode.REMOTE,
				"Diff File-To-Eeprom", DeviceOperations.EepromDiff, null);

			PecAltairEepromDiffForm diff = Assert.IsType<PecAltairEepromDiffForm>(PecFormManager.Mgr.CurrentControl);
			// The file's flipped value comes first, and the device's EEPROM value second.
			Assert.Equal(new List<string> { "0000607C: " + (slot6 ^ 0x00080000).ToString("X8") + ", " + slot6.ToString("X8") }, RegisterRows(diff));
		}

		[Fact]
		public void TheDiffReportListsTheRegistersThatDifferWithTheirBitFields()
		{
			string[] images = VegaImagePair();
			StringWriter report = new StringWriter();
			new PecEepromDiffEngine(images[0], images[1]).DiffFiles(report);
			string[] lines = report.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

			// 5 header lines, two register blocks of 8 lines each, a 3-line CRC block, and one
			// final element after the last line break; the blocks start at indexes 5, 13 and 21.
			Assert.Equal(5 + 2 * 8 + 3 + 1, lines.Length);
			// the CRC words the two files hold, with their one bit field
			Assert.Contains("|  EEPROM CRC", lines[21]);
			Assert.Equal(Line("  0000005F  |  00080000  |  00F80000  |  Slot Capabilities"), lines[5]);
			// Physical Slot Number is bits 31:19, so 0x00180000 >> 19 = 3 and 0x00780000 >> 19 =
			// 0xF.
			Assert.Equal(new string[] {
				Line("  000000DF  |  00180000  |  00780000  |  Slot Capabilities"),
				Line("     [0:0]  |         0  |         0  |  Attention Button Present"),
				Line("     [1:1]  |         0  |         0  |  Power Controller Present"),
				Line("     [6:6]  |         0  |         0  |  Hot-Plug Capable"),
				Line("    [14:7]  |         0  |         0  |  Slot Power Limit Value"),
				Line("   [16:15]  |         0  |         0  |  Slot Power Limit Scale"),
				Line("   [31:19]  |         3  |         F  |  Physical Slot Number"),
				"+" + new string('-', 128) + "+" }, new ArraySegment<string>(lines, 13, 8));
		}

		private static string Line(string text)
		{
			// Pads to 128 characters between the borders, the width of the 128-dash separator
			// line.
			return "+" + text.PadRight(128) + "+";
		}
	}
}
