/*
 * Exercises the EEPROM editors, the saving and opening of EEPROM images, and EEPROM programming
 * against the remote host's PEX 8532 and PEX 8624. The 8532's EEPROM has fixed addresses and a CRC
 * DWORD at index 0x100; the 8624's EEPROM is a header followed by address and value entries. The
 * helpers read and write the device's EEPROM directly through the remote library, outside the
 * screens. That lets each test take a snapshot first, check what a screen did, and write the
 * snapshot back in a finally block. Screens are opened through the form manager, and the wanted
 * grid is found by walking the control tree for its row type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Dock;
using EvriDex;
using PdeDeviceLib;
using PdeManager;
using TorraZo;
using Xunit;

namespace PexDeviceEditor.Tests
{
	/// <summary>
	/// The EEPROM editors, saving and opening EEPROM images and programming an EEPROM, on the
	/// stand-in's PEX 8532 (fixed addresses, CRC) and PEX 8624 (variable addresses). Each test
	/// gives the stand-in's EEPROM back as it found it.
	/// </summary>
	[Collection("RemoteHost")]
	public class EepromTests
	{
		/// <summary>
		/// DWORD index of the 8532's CRC. The CRC covers DWORDs 0..0xFF, so reading VegaCrcIndex +
		/// 1 = 257 DWORDs gets both the data and the CRC, 1028 bytes in all.
		/// </summary>
		private const int VegaCrcIndex = 0x100;

		private readonly PdeDeviceManager manager;

		public EepromTests(RemoteHostFixture host)
		{
			Assert.NotNull(host.MainWindow);
			manager = PdeMgrFactory.GetFactory().DeviceManager;
		}

		#region Helpers
		/// <summary>
		/// Throws rather than returning null, so a missing device fails the test at its first use.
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
		/// Default keys describe device types for opening files offline, not devices on the host.
		/// </summary>
		private PdeDeviceKey TypeKey(int deviceId)
		{
			foreach (PdeDeviceKey key in manager.DefaultDeviceKeyList)
			{
				if (key.PciDeviceId == deviceId)
					return key;
			}
			throw new Exception("no device type " + deviceId.ToString("X"));
		}

		/// <summary>
		/// The stand-in's EEPROM DWORDs 0 .. count-1, read past the program.
		/// </summary>
		private uint[] ReadEeprom(PdeDeviceKey key, int count)
		{
			// Goes straight to the remote library with the device's handle, and each read must
			// return success.
			PdeRemDevice dev = (PdeRemDevice)manager.GetRemoteDevice(key.FullUserName);
			uint[] dwords = new uint[count];
			for (uint i = 0; i < count; i++)
				Assert.Equal(RETURN_CODE.BRITETOR_SUCCESS, dev.RemoteLib.EepromRead(dev.RemoteLibDeviceHandle, i, ref dwords[i]));
			return dwords;
		}

		private void WriteEeprom(PdeDeviceKey key, uint[] dwords)
		{
			PdeRemDevice dev = (PdeRemDevice)manager.GetRemoteDevice(key.FullUserName);
			// Writes DWORD i for each i from 0, so restoring a snapshot rewrites exactly the range
			// that was read. The return codes are not checked here.
			for (uint i = 0; i < dwords.Length; i++)
				dev.RemoteLib.EepromWrite(dev.RemoteLibDeviceHandle, i, dwords[i]);
		}

		private static byte[] Bytes(uint[] dwords)
		{
			byte[] bytes = new byte[dwords.Length * 4];
			// BlockCopy copies raw memory, so the bytes come out in the machine's byte order; on
			// x86 and x64, 0x001E005A becomes 5A 00 1E 00.
			Buffer.BlockCopy(dwords, 0, bytes, 0, bytes.Length);
			return bytes;
		}

		private static byte[] Slice(byte[] bytes, int start, int count)
		{
			byte[] slice = new byte[count];
			Array.Copy(bytes, start, slice, 0, count);
			return slice;
		}

		/// <summary>
		/// Feeds DWORDs 0..count-1 in order; with count 0x100 the result is what a valid EEPROM
		/// holds at index 0x100.
		/// </summary>
		private static uint Crc(uint[] dwords, int count)
		{
			PdeEepromCrcCalculator calc = new PdeEepromCrcCalculator();
			for (int i = 0; i < count; i++)
				calc.AddToCalculation(dwords[i]);
			return calc.CrcValue;
		}

		private static PecUserFormControl Open(PdeDeviceKey key, DeviceOperations op, PdeDeviceAccessMode mode)
		{
			// The title gets a " {test}" suffix, and the new screen becomes CurrentControl.
			PecFormManager.Mgr.DeviceOperationSelected(key, op, DeviceOperationUtil.GetOperationString(op) + " {test}", mode, null);
			return PecFormManager.Mgr.CurrentControl;
		}

		/// <summary>
		/// The grid of a screen whose rows are of the given type.
		/// </summary>
		private static DataGridView Grid<TRow>(Control control)
		{
			// Searches depth first and returns the first grid whose first row is a TRow. Empty
			// grids are skipped, because their row type cannot be checked.
			foreach (Control child in control.Controls)
			{
				DataGridView grid = child as DataGridView;
				if (grid != null && grid.Rows.Count > 0 && grid.Rows[0] is TRow)
					return grid;
				grid = Grid<TRow>(child);
				if (grid != null)
					return grid;
			}
			return null;
		}

		private static List<string> List(PecVarAddrEepromEditor editor)
		{
			List<string> list = new List<string>();
			foreach (PdeDevRegister reg in editor.GetEepromRegisterList())
				list.Add(reg.AbsoluteAddress.ToString("X") + "=" + reg.GetValue().ToString("X"));
			return list;
		}

		private static string TempFile(string name)
		{
			return Path.Combine(Path.GetTempPath(), "EepromTests_" + name);
		}

		/// <summary>
		/// A PEX 8624 image: the 5Ah signature, the byte count, then [EEPROM address, value]
		/// for each CSR address of port 0.
		/// </summary>
		private static string DenebImage(string name, uint[] csrs, uint[] values)
		{
			// Header: 5A 00, then the entries' byte count (six bytes per entry: two for the
			// address, four for the value), then 00. Three entries give a count of 18.
			List<byte> image = new List<byte> { 0x5A, 0x00, (byte)(csrs.Length * 6), 0x00 };
			for (int i = 0; i < csrs.Length; i++)
			{
				// Maps the CSR address to its EEPROM address for port 0 of the Deneb family, then
				// writes it low byte first.
				ushort addr = PdeDeviceUtil.GetEepromAddressForCsrAddr(PdeDeviceFamily.DenebDeviceFamily, csrs[i], 0u);
				image.AddRange(new byte[] { (byte)addr, (byte)(addr >> 8) });
				// BitConverter uses the machine's byte order, which is little-endian on x86 and
				// x64.
				image.AddRange(BitConverter.GetBytes(values[i]));
			}
			string file = TempFile(name);
			File.WriteAllBytes(file, image.ToArray());
			return file;
		}
		#endregion Helpers

		[Fact]
		public void AnEepromValueWrittenByTheEditorChangesTheDevicesEepromAndCrc()
		{
			PdeDeviceKey key = RemoteKey(0x8532);
			// Snapshot of the data and CRC, used both to restore the EEPROM and for the final
			// comparison.
			uint[] before = ReadEeprom(key, VegaCrcIndex + 1);
			PecDeviceEditorForm editor = (PecDeviceEditorForm)Open(key, DeviceOperations.EepromEditor, PdeDeviceAccessMode.REMOTE);
			DataGridView grid = Grid<PecDeviceEditorRow>(editor);
			int row = -1;
			for (int i = 0; i < grid.Rows.Count && row < 0; i++)
			{
				PecDeviceEditorRow r = (PecDeviceEditorRow)grid.Rows[i];
				// Looks at register rows only and stops at the first one whose EEPROM address is
				// 5.
				if (r.IsRegisterRow && r.Register.EepromAddress == 5)	// Base Address 1 of port 0
					row = i;
			}
			// The same event args serve both the write and the restore, pointing at the write
			// button cell of the found row.
			DataGridViewCellEventArgs write = new DataGridViewCellEventArgs((int)PecRegisterTableColumnType.WriteButton, row);
			try
			{
				// The value is typed into the grid as hex text, as a user would type it, before
				// the write button is handled.
				grid.Rows[row].Cells[(int)PecRegisterTableColumnType.Value].Value = "12345678";
				editor.HandleWriteButtonClicked(write);

				uint[] after = ReadEeprom(key, VegaCrcIndex + 1);
				Assert.Equal(0x12345678u, after[5]);
				// The editor must also have rewritten the CRC: recomputed over the 256 data
				// DWORDs, it must equal DWORD 0x100 and differ from the old CRC.
				Assert.Equal(Crc(after, VegaCrcIndex), after[VegaCrcIndex]);
				Assert.NotEqual(before[VegaCrcIndex], after[VegaCrcIndex]);
			}
			finally
			{
				grid.Rows[row].Cells[(int)PecRegisterTableColumnType.Value].Value = before[5].ToString("X8");
				editor.HandleWriteButtonClicked(write);
				PecFormManager.Mgr.CloseActiveDocument();
			}
			Assert.Equal(before, ReadEeprom(key, VegaCrcIndex + 1));
		}

		[Fact]
		public void TheVariableAddressEditorShowsTheEepromListAndWritesItsRowsAsTheImage()
		{
			PdeDeviceKey key = RemoteKey(0x8624);
			// 16 DWORDs, or 64 bytes, cover the header and every entry this test writes; they are
			// written back in finally.
			uint[] before = ReadEeprom(key, 16);
			PecVarAddrEepromEditor editor = (PecVarAddrEepromEditor)Open(key, DeviceOperations.EepromConfiguration, PdeDeviceAccessMode.REMOTE);
			try
			{
				// the stand-in's image: Device Capabilities of port 0, Slot Capabilities of ports 1, 5, 6
				Assert.Equal(new List<string> { "6C=8002", "107C=80000", "507C=280000", "607C=300000" }, List(editor));

				// A clone of register 0Ch is added, so the device model's own register keeps its
				// value.
				PdeDevRegister reg = (PdeDevRegister)editor.DeviceProxy.Device.GetRegister(0x0C).Clone();
				reg.SetValue(0xCAFE0001);
				editor.RegSelectorList.EditorForm.AddRegister(reg);
				editor.RegSelectorList.EditorForm.WriteEeprom();

				// signature, byte count of five [address, value] entries, the fifth: EEPROM address 3 (0Ch, port 0)
				byte[] after = Bytes(ReadEeprom(key, 9));
				// 30 bytes = five entries of six bytes: the four entries listed plus the one
				// added.
				Assert.Equal(new byte[] { 0x5A, 0x00, 30, 0x00 }, Slice(after, 0, 4));
				// The fifth entry starts at 4 + 4 * 6 = 28: address 03 00, then 0xCAFE0001 low
				// byte first as 01 00 FE CA. Nine DWORDs (36 bytes) reach past its end at 34.
				Assert.Equal(new byte[] { 0x03, 0x00, 0x01, 0x00, 0xFE, 0xCA }, Slice(after, 28, 6));
				// RefreshForm rereads the EEPROM list, so the new entry now shows fifth.
				editor.RefreshForm();
				Assert.Equal("C=CAFE0001", List(editor)[4]);

				// Read puts the EEPROM's value back in an expanded register row and its bit-field rows
				DataGridView rows = Grid<PecEepromEditorRow>(editor);
				PecEepromEditorRow devCap = rows.Rows.Cast<PecEepromEditorRow>().First(r => r.IsRegisterRow && r.Register.AbsoluteAddress == 0x6C);
				devCap.ExpandTable(rows, (int)PecEepromEditorTableColumn.ExpandingCheck, devCap.Index);
				// A different value is typed first, so the test can see the read replace it.
				devCap.Cells[(int)PecEepromEditorTableColumn.Value].Value = "FFFFFFFF";
				editor.RegSelectorList.EditorForm.HandleReadButtonClicked(new DataGridViewCellEventArgs((int)PecEepromEditorTableColumn.ReadButton, devCap.Index));
				// The value cell is padded to the row's hex width, and the row is no longer marked
				// modified.
				Assert.Equal("8002".PadLeft(devCap.NumHexCharacters, '0'), devCap.Cells[(int)PecEepromEditorTableColumn.Value].Value);
				Assert.False(devCap.Modified);
				Assert.NotEmpty(devCap.BitFeildRowList);
				foreach (PecEepromEditorRow field in devCap.BitFeildRowList)
				{
					// After the read, each bit-field row must show its own field value and must
					// not be marked modified.
					Assert.Equal(field.BitFeild.GetValue().ToString("X").PadLeft(field.NumHexCharacters, '0'), field.Cells[(int)PecEepromEditorTableColumn.Value].Value);
					Assert.False(field.Modified);
				}
			}
			finally
			{
				WriteEeprom(key, before);
				PecFormManager.Mgr.CloseActiveDocument();
			}
		}

		[Fact]
		public void AnEepromSavedAsBinOpensOffLineWithTheSameValues()
		{
			// fixed addresses: the EEPROM editor of the 8532, with a value that is not the model's
			PdeDeviceKey vega = RemoteKey(0x8532);
			string vegaFile = TempFile("vega.bin");
			// Snapshot for the finally block; the copy, with DWORD 5 changed, is written to the
			// device, so the saved image must carry that value.
			uint[] before = ReadEeprom(vega, VegaCrcIndex + 1);
			uint[] eeprom = (uint[])before.Clone();
			eeprom[5] = 0x0BADCAFE;
			WriteEeprom(vega, eeprom);
			File.WriteAllBytes(vegaFile, new byte[0x800]);	// a longer file saved over
			try
			{
				PecUserFormControl editor = Open(vega, DeviceOperations.EepromEditor, PdeDeviceAccessMode.REMOTE);
				// another screen of the chip opened in between leaves the editor's model alone
				PecUserFormControl header = Open(vega, DeviceOperations.RegistersPciConfiguration, PdeDeviceAccessMode.REMOTE);
				((DocumentWindow)editor.Parent).Activate();
				PecFormManager.Mgr.WriteDevice(vegaFile, PdeDeviceAccessType.BIN);
				PecFormManager.Mgr.CloseActiveDocument();
				((TabbedMdiWindow)header.Parent).Close();
			}
			finally
			{
				// Restores the device even if the save fails.
				WriteEeprom(vega, before);
			}
			// 257 DWORDs * 4 = 1028 bytes, shorter than the 2048-byte file it overwrote.
			Assert.Equal((VegaCrcIndex + 1) * 4, new FileInfo(vegaFile).Length);
			PdeDeviceKey vegaFileKey = PecFormManager.Mgr.OpenDevice(PdeIDeviceAccessFactory.GetBinDeviceReader(vegaFile, TypeKey(0x8532), -1), TypeKey(0x8532));
			PecDeviceEditorForm offline = (PecDeviceEditorForm)Open(vegaFileKey, DeviceOperations.EepromEditor, PdeDeviceAccessMode.OFFLINE);
			// Every one of the 256 data DWORDs, including 0BADCAFE at index 5, must match what the
			// device held when the file was saved.
			for (uint i = 0; i < VegaCrcIndex; i++)
				Assert.Equal(eeprom[i], offline.DeviceProxy.Device.GetRegisterAtEepromAddress(i).GetValue());
			PecFormManager.Mgr.CloseActiveDocument();
			// its EEPROM Config. shows the image's values too
			DataGridView config = Grid<PecDeviceEditorRow>(Open(vegaFileKey, DeviceOperations.EepromConfiguration, PdeDeviceAccessMode.OFFLINE));
			PecDeviceEditorRow baseAddress1 = config.Rows.Cast<PecDeviceEditorRow>().First(r => r.IsRegisterRow && r.Register.EepromAddress == 5);
			Assert.Equal("0BADCAFE", baseAddress1.Cells[(int)PecRegisterTableColumnType.Value].Value);
			PecFormManager.Mgr.CloseActiveDocument();
			// an image opened as another chip is refused and not listed
			TreeView files = PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0].Controls.OfType<TreeView>().First();
			int listed = files.Nodes.Count;
			// Opening the 8532 image as the 8624 type throws the EEPROM exception, and the tree
			// must gain no node.
			Assert.Throws<PdeUtilities.PdeDeviceEepromException>(() => PecFormManager.Mgr.OpenDevice(PdeIDeviceAccessFactory.GetBinDeviceReader(vegaFile, TypeKey(0x8624), -1), TypeKey(0x8624)));
			Assert.Equal(listed, files.Nodes.Count);

			// variable addresses: the EEPROM list of the 8624
			PdeDeviceKey deneb = RemoteKey(0x8624);
			string denebFile = TempFile("deneb.bin");
			PecVarAddrEepromEditor live = (PecVarAddrEepromEditor)Open(deneb, DeviceOperations.EepromConfiguration, PdeDeviceAccessMode.REMOTE);
			// The list shown before saving is what the reopened file must show.
			List<string> shown = List(live);
			// The live screen is active, so its EEPROM list is what gets saved.
			PecFormManager.Mgr.WriteDevice(denebFile, PdeDeviceAccessType.BIN);
			PecFormManager.Mgr.CloseActiveDocument();
			PdeDeviceKey denebFileKey = PecFormManager.Mgr.OpenDevice(PdeIDeviceAccessFactory.GetBinDeviceReader(denebFile, TypeKey(0x8624), -1), TypeKey(0x8624));
			// its image is offered as EEPROM Config. alone (the EEPROM Editor walks fixed addresses)
			TreeNode last = files.Nodes[files.Nodes.Count - 1];
			Assert.Equal(new object[] { DeviceOperations.EepromConfiguration }, last.Nodes.Cast<TreeNode>().Select(n => n.Tag));
			PecVarAddrEepromEditor reopened = (PecVarAddrEepromEditor)Open(denebFileKey, DeviceOperations.EepromConfiguration, PdeDeviceAccessMode.OFFLINE);
			Assert.Equal(shown, List(reopened));
			PecFormManager.Mgr.CloseActiveDocument();
		}

		[Fact]
		public void ProgrammingAnImageWritesItIntoTheDevicesEeprom()
		{
			// as Tools > Program Eeprom opens it
			PdeDeviceKey generic = new PdeDeviceKey((int)PdeDeviceTypes.PexGeneric, -1);
			generic.PdeDevType = PdeDeviceTypes.PexGeneric;
			generic.DeviceFamily = PdeDeviceFamily.GenericDeviceFamily;
			PecProgramEeprom programmer = (PecProgramEeprom)Open(generic, DeviceOperations.ProgramEeprom, PdeDeviceAccessMode.REMOTE);
			// ProgramDevice is called directly, not from the worker's DoWork; the worker only
			// carries the progress reports collected below.
			BackgroundWorker worker = new BackgroundWorker();
			worker.WorkerReportsProgress = true;
			List<int> progress = new List<int>();
			worker.ProgressChanged += delegate(object s, ProgressChangedEventArgs e) { progress.Add(e.ProgressPercentage); };

			// fixed addresses: the image's DWORDs (big-endian) and then a valid CRC
			PdeDeviceKey vega = RemoteKey(0x8532);
			uint[] vegaBefore = ReadEeprom(vega, VegaCrcIndex + 1);
			// 1028 bytes in all. The last four, the CRC slot, stay zero, yet the device must still
			// end up with a valid CRC.
			byte[] image = new byte[(VegaCrcIndex + 1) * 4];
			for (int i = 0; i < VegaCrcIndex; i++)
			{
				uint dw = (i == 5) ? 0xA5A5A5A5 : vegaBefore[i];
				// Most significant byte first, so 0x12345678 is stored as 12 34 56 78.
				image[4 * i] = (byte)(dw >> 24); image[4 * i + 1] = (byte)(dw >> 16); image[4 * i + 2] = (byte)(dw >> 8); image[4 * i + 3] = (byte)dw;
			}
			string vegaFile = TempFile("program_vega.bin");
			File.WriteAllBytes(vegaFile, image);
			try
			{
				programmer.ProgramDevice(vegaFile, vega, worker);
				uint[] after = ReadEeprom(vega, VegaCrcIndex + 1);
				Assert.Equal(0xA5A5A5A5u, after[5]);
				// DWORD 6 is unchanged, showing that the unmodified DWORDs came through as well.
				Assert.Equal(vegaBefore[6], after[6]);
				Assert.Equal(Crc(after, VegaCrcIndex), after[VegaCrcIndex]);
				Assert.Contains(100, progress);
			}
			finally
			{
				WriteEeprom(vega, vegaBefore);
			}

			// variable addresses: the image as it is in the file
			PdeDeviceKey deneb = RemoteKey(0x8624);
			uint[] denebBefore = ReadEeprom(deneb, 16);
			// Two entries: 4 + 12 = 16 bytes, which is four DWORDs.
			string denebFile = DenebImage("program_deneb.bin", new uint[] { 0x6C, 0x0C }, new uint[] { 0x8002, 0x11223344 });
			try
			{
				programmer.ProgramDevice(denebFile, deneb, worker);
				// The file's bytes must land unchanged, so the first four DWORDs, turned back into
				// bytes in machine order, must equal the file.
				Assert.Equal(File.ReadAllBytes(denebFile), Bytes(ReadEeprom(deneb, 4)));
			}
			finally
			{
				WriteEeprom(deneb, denebBefore);
				PecFormManager.Mgr.CloseActiveDocument();
			}
		}

		[Fact]
		public void RowsMoveAndTakeTheRowNumbersTypedAndTheEepromListFollowsTheRows()
		{
			// Three entries, in the order 3C, 0C, 04.
			string file = DenebImage("order.bin", new uint[] { 0x3C, 0x0C, 0x04 }, new uint[] { 0x000001FF, 0x00010000, 0x00100007 });
			PdeDeviceKey fileKey = PecFormManager.Mgr.OpenDevice(PdeIDeviceAccessFactory.GetBinDeviceReader(file, TypeKey(0x8624), -1), TypeKey(0x8624));
			PecVarAddrEepromEditor editor = (PecVarAddrEepromEditor)Open(fileKey, DeviceOperations.EepromConfiguration, PdeDeviceAccessMode.OFFLINE);
			PecEepromEditorForm table = editor.RegSelectorList.EditorForm;
			DataGridView grid = Grid<PecEepromEditorRow>(editor);
			// Renders the grid as one string: register rows as "row number:address" and other rows
			// as "-", e.g. "1:3C - - - 2:C 3:4" when the first register shows three bit-field
			// rows.
			Func<string> order = delegate
			{
				string s = "";
				foreach (DataGridViewRow row in grid.Rows)
				{
					PecEepromEditorRow r = (PecEepromEditorRow)row;
					s += r.IsRegisterRow ? " " + r.EditorRowIndex + ":" + r.Register.AbsoluteAddress.ToString("X") : " -";
				}
				return s.Trim();
			};
			try
			{
				Assert.Equal("1:3C 2:C 3:4", order());

				// a register moved is collapsed first: its bit field rows do not stay behind
				table.HandleExpandCheckChange(new DataGridViewCellEventArgs((int)PecEepromEditorTableColumn.ExpandingCheck, 0));
				Assert.Equal("1:3C - - - 2:C 3:4", order());
				// Moving row 0 down collapses it first, and the rows are renumbered so numbers
				// stay 1..3 from the top.
				table.HandleMoveDown(new DataGridViewCellEventArgs((int)PecEepromEditorTableColumn.MoveDown, 0));
				Assert.Equal("1:C 2:3C 3:4", order());
				// Row 2 (address 4) moves up above 3C.
				table.HandleMoveUp(new DataGridViewCellEventArgs((int)PecEepromEditorTableColumn.MoveUp, 2));
				Assert.Equal("1:C 2:4 3:3C", order());

				// "Change row order": a row takes the number typed, the others keep their order
				grid.Rows[2].Cells[(int)PecEepromEditorTableColumn.SerialNum].Value = "1";
				table.UpdateTable();
				Assert.Equal("1:3C 2:C 3:4", order());

				// the EEPROM list to write or save is the rows' list
				Assert.True(table.SaveRegisterList());
				List<string> list = new List<string>();
				foreach (PdeDevRegister reg in table.RegWalkerList)
					list.Add(reg.AbsoluteAddress.ToString("X"));
				Assert.Equal(new List<string> { "3C", "C", "4" }, list);
			}
			finally
			{
				PecFormManager.Mgr.CloseActiveDocument();
			}
		}
	}
}
