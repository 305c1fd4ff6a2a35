/*
 * Opens the memory-mapped and PCI configuration register editors of the PEX 8532 and PEX 8624
 * through PecFormManager. The tests edit, read, search, filter by port, save and reload registers,
 * follow documentation links, and compare the grid with the device proxy. Cells are looked up by
 * column name and rows by AbsoluteAddress as eight hex digits. The Wr and Rd actions are called
 * directly on the editor because the window is not shown. Each opened screen becomes the manager's
 * current control, which findAction and WriteDevice act on, so those calls must follow the Open of
 * their target screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvriDex;
using PdeDeviceLib;
using PdeManager;
using Xunit;

namespace PexDeviceEditor.Tests
{
	/// <summary>
	/// The register editors (PecDeviceEditorForm of the PEX 8532, PecVarAddrMmapEditorForm of the
	/// PEX 8624) opened from the devices found, on the remote host stand-in.
	/// </summary>
	[Collection("RemoteHost")]
	public class RegisterEditorTests
	{
		private const int Vega = 0x8532;
		private const int Deneb = 0x8624;

		public RegisterEditorTests(RemoteHostFixture host)
		{
			// Only asserts that the fixture built the main window; the tests reach it afterwards
			// through PecFormManager.Mgr.
			Assert.NotNull(host.MainWindow);
		}

		/// <summary>
		/// Opens the screen of the operation for the device found, as the "Devices Found" window does.
		/// </summary>
		private static PecUserFormControl Open(int deviceId, DeviceOperations op)
		{
			// Uses the explorer's own key for the device and titles the screen with the operation
			// name plus the device ID in hex, such as {8532}; an ID not in the list throws.
			foreach (PdeDeviceKey key in PecFormManager.Mgr.DeviceExplorer.DeviceKeyList)
			{
				if (key.PciDeviceId == deviceId)
				{
					PecFormManager.Mgr.DeviceOperationSelected(key, op, DeviceOperationUtil.GetOperationString(op) + " {" + deviceId.ToString("X") + "}",
						PdeDeviceAccessMode.REMOTE, null);
					return PecFormManager.Mgr.CurrentControl;
				}
			}
			throw new Exception("device not found: " + deviceId.ToString("X"));
		}

		private static DataGridView Grid(Control control)
		{
			foreach (Control child in control.Controls)
			{
				// Returns the first DataGridView in depth-first order, checking each child before
				// its descendants.
				DataGridView grid = child as DataGridView ?? Grid(child);
				if (grid != null)
					return grid;
			}
			return null;
		}

		private static int Column(DataGridView grid, string name)
		{
			// Columns[name] returns null for an unknown name, so a misspelt column name ends in a
			// NullReferenceException here.
			return grid.Columns[name].Index;
		}

		private static int RowAt(DataGridView grid, uint address)
		{
			int column = Column(grid, "AbsoluteAddress");
			for (int i = 0; i < grid.Rows.Count; i++)
			{
				// Addresses are matched as text, so 0x1038 must appear as 00001038; -1 means no
				// row has it.
				if ((string)grid[column, i].Value == address.ToString("X8"))
					return i;
			}
			return -1;
		}

		private static int LastRow(DataGridView grid, string description)
		{
			// Keeps scanning to the end so the last matching row wins, which is the Bus Numbers
			// row of the last port.
			int row = -1;
			for (int i = 0; i < grid.Rows.Count; i++)
			{
				if (Cell(grid, i, "Description") == description)
					row = i;
			}
			return row;
		}

		private static string Cell(DataGridView grid, int row, string column)
		{
			return (string)grid[Column(grid, column), row].Value;
		}

		/// <summary>
		/// What the editor's table does on a click of a Wr or Rd button.
		/// </summary>
		private static void Click(PecUserFormControl form, DataGridViewCellEventArgs e, bool write)
		{
			// Any form that is not a PecDeviceEditorForm is cast to PecVarAddrMmapEditorForm, so
			// only these two editor types can be passed in.
			if (form is PecDeviceEditorForm)
			{
				if (write)
					((PecDeviceEditorForm)form).HandleWriteButtonClicked(e);
				else
					((PecDeviceEditorForm)form).HandleReadButtonClicked(e);
			}
			else
			{
				if (write)
					((PecVarAddrMmapEditorForm)form).HandleWriteButtonClicked(e);
				else
					((PecVarAddrMmapEditorForm)form).HandleReadButtonClicked(e);
			}
		}

		[Theory]
		[InlineData(Vega, typeof(PecDeviceEditorForm))]
		[InlineData(Deneb, typeof(PecVarAddrMmapEditorForm))]
		public void ARegisterWrittenInTheEditorChangesTheDeviceAndReadsBack(int deviceId, Type editor)
		{
			PecUserFormControl form = Open(deviceId, DeviceOperations.RegistersMemoryMapped);
			Assert.IsType(editor, form);
			DataGridView grid = Grid(form);
			uint address = 0x1038;   // Expansion ROM Base Address of port 1
			int row = RowAt(grid, address);
			DataGridViewCellEventArgs write = new DataGridViewCellEventArgs(Column(grid, "WriteButton"), row);
			DataGridViewCellEventArgs read = new DataGridViewCellEventArgs(Column(grid, "ReadButton"), row);
			try
			{
				// The value is typed as hex text into the Value cell, and the Wr handler takes it
				// from there and writes the register.
				grid[Column(grid, "Value"), row].Value = "12345678";
				Click(form, write, true);
				Assert.Equal(0x12345678u, form.DeviceProxy.ReadMmapRegisterDirect(address));

				// The cell is set to 0 first, so the Rd check proves the value came back from the
				// device.
				grid[Column(grid, "Value"), row].Value = "0";
				Click(form, read, false);
				Assert.Equal("12345678", Cell(grid, row, "Value"));
			}
			finally
			{
				// Writing zero back in finally leaves the register at the value the assertion
				// after the block expects.
				grid[Column(grid, "Value"), row].Value = "00000000";
				Click(form, write, true);
			}
			Assert.Equal(0u, form.DeviceProxy.ReadMmapRegisterDirect(address));
		}

		[Theory]
		[InlineData(Vega)]
		[InlineData(Deneb)]
		public void ThePciHeaderShowsTheIdsAndCapabilitiesTheDeviceHolds(int deviceId)
		{
			PecUserFormControl form = Open(deviceId, DeviceOperations.RegistersPciConfiguration);
			DataGridView grid = Grid(form);
			Assert.Equal("Vendor ID / Device ID", Cell(grid, 0, "Description"));
			// Row 0 puts the device ID in the upper 16 bits above a fixed lower half; for 0x8532
			// this gives 853210B5.
			Assert.Equal(((uint)deviceId << 16 | 0x10B5).ToString("X8"), Cell(grid, 0, "Value"));

			// the capabilities of port 5 (Deneb) or 3 (Vega): PCI Express and the extended AER
			uint port = (deviceId == Deneb) ? 5u : 3u;
			// Port registers sit at port * 0x1000 plus the offset: 0x5074 and 0x5100 for port 5,
			// or 0x3074 and 0x3100 for port 3.
			int pcie = RowAt(grid, port * 0x1000 + 0x74);
			int aer = RowAt(grid, port * 0x1000 + 0x100);
			Assert.Equal("Link Capabilities", Cell(grid, pcie, "Description"));
			// Link Capabilities is read straight from the device through the port's handle, so the
			// grid is compared with the device rather than with itself.
			uint linkCaps = form.DeviceProxy.ReadPortCfgRegisterDirect(form.DeviceProxy.PortInforMap[(int)port].PortDeviceHandle, 0x74, port);
			Assert.Equal(linkCaps.ToString("X8"), Cell(grid, pcie, "Value"));
			Assert.Equal("AER Capability Header", Cell(grid, aer, "Description"));
		}

		[Fact]
		public void FindNextSelectsEachMatchThenSaysItReachedTheEnd()
		{
			PecUserFormControl form = Open(Vega, DeviceOperations.RegistersMemoryMapped);
			DataGridView grid = Grid(form);
			// Reads the address of the first selected row, which findAction sets on each match.
			Func<string> selected = () => Cell(grid, grid.SelectedRows[0].Index, "AbsoluteAddress");

			// findAction continues from the previous match, so searching for the same address a
			// second time throws PecFindException once no further match is left.
			PecFormManager.Mgr.findAction(PecFormManager.SearchType.MemoryMappedAddress, "2038");
			Assert.Equal("00002038", selected());
			PecFindException end = Assert.Throws<PecFindException>(() => PecFormManager.Mgr.findAction(PecFormManager.SearchType.MemoryMappedAddress, "2038"));
			Assert.Equal("Reached end of find.", end.Message);

			// A search of another type starts its own sequence; EEPROM address 98 selects the row
			// at 00002060.
			PecFormManager.Mgr.findAction(PecFormManager.SearchType.EepromAddress, "98");
			Assert.Equal("00002060", selected());

			// The description matches one row for each of ports 0 to 3, in address order, before
			// the end is reached.
			foreach (string match in new string[] { "00000140", "00001140", "00002140", "00003140" })
			{
				PecFormManager.Mgr.findAction(PecFormManager.SearchType.Description, "serial number upper");
				Assert.Equal(match, selected());
			}
			end = Assert.Throws<PecFindException>(() => PecFormManager.Mgr.findAction(PecFormManager.SearchType.Description, "serial number upper"));
			Assert.Equal("Reached end of find.", end.Message);

			// An address that has no row gives a different message from running past the last
			// match.
			PecFindException none = Assert.Throws<PecFindException>(() => PecFormManager.Mgr.findAction(PecFormManager.SearchType.MemoryMappedAddress, "7038"));
			Assert.Equal("Cannot find the address you are searching for.", none.Message);
		}

		/// <summary>
		/// The item of the standard tool bar's port button with the text.
		/// </summary>
		private static ToolStripItem PortButton(Control control, string text)
		{
			// Searches each ToolStrip under the control, depth first, for an item whose text
			// matches exactly, including the spaces around it.
			ToolStrip strip = control as ToolStrip;
			if (strip != null)
			{
				foreach (ToolStripItem item in strip.Items)
				{
					if (item.Text == text)
						return item;
				}
			}
			foreach (Control child in control.Controls)
			{
				ToolStripItem item = PortButton(child, text);
				if (item != null)
					return item;
			}
			return null;
		}

		[Fact]
		public void APortButtonShowsOnlyThatPortsRegisters()
		{
			PecUserFormControl form = Open(Deneb, DeviceOperations.RegistersMemoryMapped);
			Form window = PecFormManager.Mgr.MainApplicationForm;
			DataGridView grid = Grid(form);
			try
			{
				// Port 6 filters the grid to rows of port 6 and sets PortMask to 6; All Ports in
				// finally sets it back to -1, so later tests see every row.
				PortButton(window, " Port: 6 ").PerformClick();
				Assert.Equal(6, form.PortMask);
				Assert.True(grid.Rows.Count > 0);
				foreach (DataGridViewRow row in grid.Rows)
					Assert.Equal("6", row.Cells[Column(grid, "Port")].Value);
			}
			finally
			{
				PortButton(window, " All Ports ").PerformClick();
			}
			Assert.Equal(-1, form.PortMask);
			// Collects distinct port values in first-seen order; the 8624 must show ports 0, 1, 5
			// and 6 in that order.
			List<object> ports = new List<object>();
			foreach (DataGridViewRow row in grid.Rows)
			{
				if (!ports.Contains(row.Cells[Column(grid, "Port")].Value))
					ports.Add(row.Cells[Column(grid, "Port")].Value);
			}
			Assert.Equal(new List<object> { "0", "1", "5", "6" }, ports);
		}

		[Theory]
		[InlineData(Vega, typeof(PecDeviceEditorForm), DeviceOperations.RegistersMemoryMapped)]
		[InlineData(Deneb, typeof(PecVarAddrMmapEditorForm), DeviceOperations.RegistersMemoryMapped)]
		[InlineData(Vega, typeof(PecDeviceEditorForm), DeviceOperations.RegistersPciConfiguration)]
		public void ATextDumpOpensOffLineWithTheRegistersSaved(int deviceId, Type editor, DeviceOperations saved)
		{
			PecUserFormControl live = Open(deviceId, saved);
			// Save must be enabled for the live screen before WriteDevice dumps it.
			Assert.True(PecBarCmdManager.Singleton.SaveEnabled);
			PdeDeviceKey liveKey = live.DeviceProxy.Key;
			DataGridView liveGrid = Grid(live);
			string file = Path.Combine(Path.GetTempPath(), "pde_register_dump_" + deviceId.ToString("X") + "_" + saved + ".txt");
			// The old file is deleted first, so the checks read the dump written by this run.
			File.Delete(file);
			PecFormManager.Mgr.WriteDevice(file, PdeDeviceAccessType.TXT);

			// File > Open File, *.txt; then the register screen of the file in the Off-Line Mode window
			PecDeviceSelector selector = (PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0];
			// Lists the dump in the Off-Line Mode window the way File > Open does for *.txt files.
			selector.OpenTxtFile(new PdeDeviceKey(65533, -1), file);
			// A copy of the live key pointed at the file, so the offline editor is of the same
			// class as the live one and reads selector.OfflineData; it is opened as memory-mapped
			// registers even when a PCI configuration dump was saved.
			PdeDeviceKey fileKey = new PdeDeviceKey(liveKey);
			fileKey.DeviceLoacation = file;
			PecFormManager.Mgr.DeviceOperationSelected(fileKey, DeviceOperations.RegistersMemoryMapped, "dump " + saved, PdeDeviceAccessMode.OFFLINE, selector.OfflineData);

			PecUserFormControl offline = PecFormManager.Mgr.CurrentControl;
			Assert.IsType(editor, offline);
			Assert.Equal(PdeDeviceAccessMode.OFFLINE, offline.DeviceAccessMode);
			DataGridView grid = Grid(offline);
			Assert.Equal(liveGrid.Rows.Count, grid.Rows.Count);
			int row = LastRow(grid, "Bus Numbers"), liveRow = LastRow(liveGrid, "Bus Numbers");   // of the last port
			Assert.Equal(Cell(liveGrid, liveRow, "AbsoluteAddress"), Cell(grid, row, "AbsoluteAddress"));
			Assert.Equal(Cell(liveGrid, liveRow, "Value"), Cell(grid, row, "Value"));

			// the 8624's EEPROM Editor shows a register dump
			if (deviceId == Deneb)
			{
				TreeView files = selector.Controls.OfType<TreeView>().First();
				TreeNode listed = files.Nodes[files.Nodes.Count - 1];
				// The file's second operation node must be the EEPROM Editor, and that screen must
				// show the same Bus Numbers value as the register view.
				Assert.Equal(DeviceOperations.EepromEditor, listed.Nodes[1].Tag);
				PecFormManager.Mgr.DeviceOperationSelected(fileKey, DeviceOperations.EepromEditor, "dump EEPROM", PdeDeviceAccessMode.OFFLINE, selector.OfflineData);
				DataGridView eeprom = Grid(Assert.IsType<PecVarAddrMmapEditorForm>(PecFormManager.Mgr.CurrentControl));
				Assert.Equal(Cell(grid, row, "Value"), Cell(eeprom, LastRow(eeprom, "Bus Numbers"), "Value"));
			}
		}

		[Fact]
		public void ARegistersDescriptionLinkShowsItsDocumentationPage()
		{
			PecUserFormControl form = Open(Vega, DeviceOperations.RegistersMemoryMapped);
			// The editor's first control is taken as the register details table, whose
			// RegisterTable is the grid.
			PecRegisterDetailsTable table = (PecRegisterDetailsTable)form.Controls[0];
			DataGridView grid = table.RegisterTable;
			int row = RowAt(grid, 0x2018);
			int column = Column(grid, "Description");
			// Making the Description cell of register 0x2018 current lets the test check that it
			// is a link cell before its click handler runs.
			grid.CurrentCell = grid[column, row];
			Assert.IsType<PecGridViewLinkCell>(grid.CurrentCell);

			// the click on the link
			typeof(PecRegisterDetailsTable).GetMethod("GridTable_CellContentClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(table, new object[] { grid, new DataGridViewCellEventArgs(column, row) });
			PecBrowserForm browser = table.BrowserInstance;
			try
			{
				Assert.Equal("Register 18h", browser.Text);
				string shown = browser.Controls[0].Text;	// the page docs/8532-BC/TMode/18.htm
				Assert.Contains("Bus Numbers", shown);
				Assert.Contains("Subordinate Bus Number", shown);
			}
			finally
			{
				// The browser is closed in finally so it does not stay open into the next tests.
				browser.Close();
			}
		}
	}
}
