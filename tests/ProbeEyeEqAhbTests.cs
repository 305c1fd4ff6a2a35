/*
 * Drives the probe mode, probe trace, SerDes eye, EQ status and AHB write screens of the PEX 8624
 * the way a user would, then checks the device registers or the grids. Live screens open through
 * PecFormManager with Open. Files are saved with WriteDevice, added to the Off-Line Mode selector
 * and reopened with OpenListedFile, which takes the last listed file, so each reopen must come
 * right after its file is added. Tests that change a device register read it first and write it
 * back in finally, because the device is shared across the RemoteHost collection. Protected
 * WinForms handlers are called by reflection because the main window is not shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EvriDex;
using PdeDeviceLib;
using PdeManager;
using Xunit;

namespace PexDeviceEditor.Tests
{
	/// <summary>
	/// Probe mode, probe trace, SerDes eye pattern, EQ status and AHB write screens, opened as
	/// the explorer and File > Open open them, on the PEX 8624 (Deneb) of the device stand-in.
	/// </summary>
	[Collection("RemoteHost")]
	public class ProbeEyeEqAhbTests
	{
		private readonly PdeDeviceKey deneb;

		public ProbeEyeEqAhbTests(RemoteHostFixture host)
		{
			Assert.NotNull(host.MainWindow);
			// Picks the explorer's key with device ID 0x8624; Array.Find returns null when there
			// is none, which would only show up later when a screen is opened.
			deneb = Array.Find(PecFormManager.Mgr.DeviceExplorer.DeviceKeyList, k => k.PciDeviceId == 0x8624);
			// PdeProbeModeCfgMgr reads Db/ of the current directory: the program's folder
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
		}

		private PecUserFormControl Open(DeviceOperations op)
		{
			// Opens the operation for the 8624 in remote mode, titled with the operation's own
			// name, and returns whatever control the manager made current.
			PecFormManager.Mgr.DeviceOperationSelected(deneb, op, DeviceOperationUtil.GetOperationString(op), PdeDeviceAccessMode.REMOTE, null);
			return PecFormManager.Mgr.CurrentControl;
		}

		private static PdeDeviceProxy Device(PdeDeviceKey key)
		{
			// Loads the device object in remote mode so the tests can read and restore registers
			// behind the screens.
			return PdeMgrFactory.GetFactory().DeviceManager.LoadDeviceObject(key, PdeDeviceAccessMode.REMOTE);
		}

		/// <summary>
		/// Opens the operation of the file last listed in the "Off-Line Mode" window, as a
		/// double-click on it does.
		/// </summary>
		private static PecUserFormControl OpenListedFile()
		{
			PecDeviceSelector selector = (PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0];
			TreeView tree = Find<TreeView>(selector)[0];
			// Takes the first child of the last top-level node, which is the most recently added
			// file and its first operation.
			TreeNode op = tree.Nodes[tree.Nodes.Count - 1].Nodes[0];
			// OnNodeMouseDoubleClick is protected, so it is invoked by reflection with a
			// left-button event of two clicks on the node, raising the same NodeMouseDoubleClick
			// event a real double-click would.
			typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(op, MouseButtons.Left, 2, 0, 0) });
			return PecFormManager.Mgr.CurrentControl;
		}

		/// <summary>
		/// Collects every control of type T under the parent, depth first in control order, so
		/// indexes such as [5] further down depend on the screen's layout.
		/// </summary>
		private static List<T> Find<T>(Control parent) where T : Control
		{
			List<T> found = new List<T>();
			foreach (Control child in parent.Controls)
			{
				if (child is T)
					found.Add((T)child);
				found.AddRange(Find<T>(child));
			}
			return found;
		}

		private static Button ButtonOf(Control parent, string text)
		{
			// Returns the first button whose text matches exactly, or null when there is none.
			return Find<Button>(parent).Find(b => b.Text == text);
		}

		/// <summary>
		/// A click on a button (PerformClick does nothing while the main window is not shown).
		/// </summary>
		private static void Click(Button button)
		{
			// Invokes the protected OnClick, which raises the Click event directly without
			// checking whether the button can be seen.
			typeof(Button).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(button, new object[] { EventArgs.Empty });
		}

		private static string TempFile(string name)
		{
			// Each test uses a fixed name in the temp folder, so the same path is used on every
			// run.
			return Path.Combine(Path.GetTempPath(), "pde_test_" + name);
		}

		[Fact]
		public void AProbeSettingAppliedAndSavedToPrbOpensAgainFromTheFile()
		{
			PdeDeviceProxy device = Device(deneb);
			// Keeps the register value so the finally block can write it back whatever the test
			// changed.
			uint saved = device.ReadMmapRegisterDirect(0x3E4);
			try
			{
				PecProbeModeSettings live = Assert.IsType<PecProbeModeSettings>(Open(DeviceOperations.ConfigureProbeMode));
				Assert.Contains("Probe A Port\tPort 1", live.DumpData());     // the stand-in's value

				// The sixth combo box of the screen is taken as the Probe A port selector; a
				// layout change would move this index.
				ComboBox probeAPort = Find<ComboBox>(live)[5];
				probeAPort.SelectedIndex = probeAPort.Items.IndexOf("Port 6");
				Click(ButtonOf(live, "Apply"));
				// After Apply, the register at 0x3E4 must hold the value this screen writes for
				// Port 6.
				Assert.Equal(0x00150006u, device.ReadMmapRegisterDirect(0x3E4));

				string prb = TempFile("probe.prb");
				// Saves the current screen's probe settings as a .prb file, then lists that file
				// in the Off-Line Mode window as a probe mode file.
				PecFormManager.Mgr.WriteDevice(prb, PdeDeviceAccessType.CFG_PROBE_MODE);
				PecDeviceSelector selector = (PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0];
				selector.OpenOfflineFile(DeviceOperations.ConfigureProbeMode, prb);

				PecProbeModeSettings offline = Assert.IsType<PecProbeModeSettings>(OpenListedFile());
				Assert.NotSame(live, offline);
				Assert.Equal(live.DumpData(), offline.DumpData());
				// The screen opened from the file shows the same dump, but its Apply button is
				// disabled because there is no device to apply to.
				Assert.False(ButtonOf(offline, "Apply").Enabled);
			}
			finally
			{
				device.WriteMmapRegister(0x3E4, saved);
			}
		}

		[Fact]
		public void AProbeTraceTxtShowsItsRowsAndItsColumnMenuHidesAndShowsColumns()
		{
			string txt = TempFile("trace.txt");
			// Writes a probe trace text with two iterations: two data lines in the first and one
			// in the second.
			File.WriteAllText(txt, "***Probe Mode Trace\nDevice : 8624\n" +
				"Addr RawA OutA A_LTSSM A_Rx A_Pwr Addr RawB OutB B_LTSSM B_Rx B_Pwr Cycles Unit\nIteration 1\n" +
				"0 00000003 03 L0 Rx_L0 P0 0 00000004 04 Recovery Rx_L0 P0 0 2\n" +
				"1 00000004 04 Recovery Rx_L0s P0s 1 00000003 03 L0 Rx_L0s P0s 120 2\nIteration 2\n" +
				"0 00000001 01 Polling Rx_Off P1 0 00000001 01 Polling Rx_Off P1 0 2\n");
			// The file is listed under a generic-family key rather than under the 8624's key.
			PdeDeviceKey generic = new PdeDeviceKey(65533, -1);
			generic.DeviceFamily = PdeDeviceFamily.GenericDeviceFamily;
			PecDeviceSelector selector = (PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0];
			selector.OpenTxtFile(generic, txt);

			PecProbeRamOutput trace = Assert.IsType<PecProbeRamOutput>(OpenListedFile());
			DataGridView grid = Find<DataGridView>(trace)[0];
			// Rows 0 and 1 come from the first iteration, row 2 is the separator, and row 3 holds
			// the line of the second iteration.
			Assert.Equal(4, grid.Rows.Count);                  // a blank row before the second iteration
			// In row 1, cell 2 holds the port A LTSSM state and cell 10 the cycle count 120 of the
			// second trace line; in row 3, cell 7 holds the port B LTSSM state.
			Assert.Equal("Recovery", grid.Rows[1].Cells[2].Value);
			Assert.Equal("120", grid.Rows[1].Cells[10].Value);
			Assert.Null(grid.Rows[2].Cells[0].Value);
			Assert.Equal("Polling", grid.Rows[3].Cells[7].Value);

			// Item 0 of the grid's context menu is a submenu with one entry per column; item 1
			// restores the default set of columns.
			ToolStripMenuItem show = (ToolStripMenuItem)grid.ContextMenuStrip.Items[0];
			show.DropDownItems[0].PerformClick();              // Prb A Rx State Name
			Assert.False(grid.Columns[3].Visible);
			grid.ContextMenuStrip.Items[1].PerformClick();     // Default View
			Assert.True(grid.Columns[3].Visible);
		}

		[Fact]
		public void AnEyeCapturedFromTheDeviceIsSavedAsEyeAndDrawnAgainFromTheFile()
		{
			PecSerDesEyePatternControl live = Assert.IsType<PecSerDesEyePatternControl>(Open(DeviceOperations.SerdesEyeWidth));
			// A live eye screen that has just opened has nothing drawn until CaptureEye runs.
			Assert.False(live.IsWaveDrawn());
			// The lane combo box is found by name, so this step does not depend on the order of
			// the controls.
			Find<ComboBox>(live).Find(c => c.Name == "laneCombo").SelectedIndex = 3;     // lane 3 of station 0
			live.CaptureEye();
			List<object> eye = live.DumpData();
			// The fifth element of the dump is the per-step opening array, with 32 entries and
			// index 16 at the middle.
			int[] opening = (int[])eye[4];
			Assert.Equal(32, opening.Length);
			Assert.Equal(91, opening[16]);                     // the stand-in's lane 3: height 91, 21 steps open
			Assert.Equal(21, Array.FindAll(opening, o => o > 0).Length);

			string file = TempFile("lane3.eye");
			// The .eye file holds the dump of the current screen; reopened offline, it must redraw
			// the eye and give back an equal dump.
			PecFormManager.Mgr.WriteDevice(file, PdeDeviceAccessType.EYE_DIAGRAM);
			PecDeviceSelector selector = (PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0];
			selector.OpenOfflineFile(DeviceOperations.SerdesEyeWidth, file);

			PecSerDesEyePatternControl offline = Assert.IsType<PecSerDesEyePatternControl>(OpenListedFile());
			Assert.True(offline.IsWaveDrawn());
			Assert.Equal(eye, offline.DumpData());
		}

		[Fact]
		public void TheAltairFactoryMakesTheSiriusAndScoutEyeScreensForTheirFamilies()
		{
			// The eye dump is supplied directly in the same shape the live screen produces: five
			// items with the opening array last.
			List<object> eye = new List<object> { 0x8619, 0xBA, 1, 5, new int[] { 0, 40, 80, 40, 0 } };
			PdeDeviceKey sirius = new PdeDeviceKey(0x8619, 0xBA);
			sirius.DeviceFamily = PdeDeviceFamily.SiriusDeviceFamily;
			PdeDeviceKey cygnus = new PdeDeviceKey(0x8748, 0xCA);
			cygnus.DeviceFamily = PdeDeviceFamily.CygnusDeviceFamily;

			// The same factory, operation and dump yield a different screen class for each device
			// family.
			PecUserFormControl s = AltairFormFactory.SingletonInstance.CreateOperationControl(sirius, DeviceOperations.SerdesEyeWidth, PdeDeviceAccessMode.OFFLINE, "s", eye);
			PecUserFormControl c = AltairFormFactory.SingletonInstance.CreateOperationControl(cygnus, DeviceOperations.SerdesEyeWidth, PdeDeviceAccessMode.OFFLINE, "c", eye);

			Assert.IsType<PecSiriusSerDesEyePatternControl>(s);
			Assert.IsType<PecScoutSerdesEyeForm>(c);
		}

		[Fact]
		public void TheEqStatusShowsThePerLaneValuesOfTheDevice()
		{
			PdeDeviceProxy device = Device(deneb);
			// Register 0x350 is kept and written back in finally so later tests see the same
			// value.
			uint saved = device.ReadMmapRegisterDirect(0x350);
			try
			{
				PecEqDataMainTab eq = Assert.IsType<PecEqDataMainTab>(Open(DeviceOperations.EqStatus));
				DataGridView rx = Find<DataGridView>(Find<PecRxEqStatusForm>(eq)[0])[0];
				DataGridView tx = Find<DataGridView>(Find<PecTxEqDataForm>(eq)[0])[0];
				Assert.Equal(32, rx.Rows.Count);                   // 2 stations of 16 lanes
				// lane 27: station 1, quad 2, lane 3 of the quad (stubs/pde_cam_mgr build_ahb)
				Assert.Equal(new object[] { "27", "1", "2", "07h", "2Bh", "0Bh" }, Cells(rx.Rows[27]));
				// Row 27 of the Tx table carries the same lane, station and quad as the Rx row,
				// but its own three values.
				Assert.Equal(new object[] { "27", "1", "2", "02h", "2Eh", "09h" }, Cells(tx.Rows[27]));
			}
			finally
			{
				device.WriteMmapRegister(0x350, saved);
			}
		}

		/// <summary>
		/// Copies each cell value as it is, without converting it to text, so whole rows can be
		/// compared to object arrays.
		/// </summary>
		private static object[] Cells(DataGridViewRow row)
		{
			object[] cells = new object[row.Cells.Count];
			for (int i = 0; i < cells.Length; i++)
				cells[i] = row.Cells[i].Value;
			return cells;
		}

		[Fact]
		public void AnAhbWriteReachesTheAhbRegisterOfTheStation()
		{
			PdeDeviceProxy device = Device(deneb);
			PecAHBMmapWriteForm form = Assert.IsType<PecAHBMmapWriteForm>(Open(DeviceOperations.AHBMemoryMappedInterface));
			DataGridView table = Find<DataGridView>(form)[0];
			// station 1 (8000h): write quad 0, module 1 (lane 0), register 60h := 77h
			table.Rows.Add("8BFC", "00826077");
			try
			{
				// Write sends the table row to the device. The first check reads the AHB register
				// through station 1's base 0x8000, and the second reads it through station 0's
				// base 0.
				Click(ButtonOf(form, "Write"));
				Assert.Equal(0x77u, device.AHBReadMmapRegister(0, 1, 0x60, 0x8000));
				Assert.Equal(0x04u, device.AHBReadMmapRegister(0, 1, 0x60, 0x0000));   // station 0 untouched
			}
			finally
			{
				// Writes a fixed value back to 0x8BFC and clears the table, so a later Write on
				// this screen does not send the row again.
				device.WriteMmapRegister(0x8BFC, 0x00826004);
				table.Rows.Clear();
			}
		}
	}
}
