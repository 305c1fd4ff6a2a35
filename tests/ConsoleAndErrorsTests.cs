/*
 * Tests drive the editor's main window through PecFormManager.Mgr: each opens screens with
 * DeviceOperationSelected and then checks the current control, the DockManager's documents, the
 * menu or device registers. Helpers walk control trees, type into the console by raising its Enter
 * key press, and flatten a screen's first DataGridView into text rows. The main window, device
 * manager and dock manager are shared, so screens opened by one test stay open for later ones. The
 * error-bit test restores the register it changes in finally, so the device is left as it was
 * found.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Dock;
using EvriDex;
using PdeDeviceLib;
using PdeManager;
using Xunit;

namespace PexDeviceEditor.Tests
{
	/// <summary>
	/// The device console, the "Global Errors" screen and the window commands, in the main
	/// window with the remote host stand-in.
	/// </summary>
	[Collection("RemoteHost")]
	public class ConsoleAndErrorsTests
	{
		/// <summary>
		/// Asserting MainWindow makes every test fail at once when the host fixture has no main
		/// window.
		/// </summary>
		public ConsoleAndErrorsTests(RemoteHostFixture host)
		{
			Assert.NotNull(host.MainWindow);
		}

		/// <summary>
		/// Matches on PCI device id only; with no match it throws with the id in hex, e.g. "no
		/// device 8624".
		/// </summary>
		private static PdeDeviceKey RemoteKey(int deviceId)
		{
			foreach (PdeDeviceKey key in PdeMgrFactory.GetFactory().DeviceManager.RemoteDeviceKeys)
			{
				if (key.PciDeviceId == deviceId)
					return key;
			}
			throw new Exception("no device " + deviceId.ToString("X"));
		}

		/// <summary>
		/// Depth-first: a match's children are searched too, so nested controls of the same type
		/// are found, each parent before its descendants.
		/// </summary>
		private static List<T> Find<T>(Control control) where T : Control
		{
			List<T> found = new List<T>();
			foreach (Control child in control.Controls)
			{
				if (child is T)
					found.Add((T)child);
				found.AddRange(Find<T>(child));
			}
			return found;
		}

		/// <summary>
		/// Types a line into the console and presses Enter, as the user does.
		/// </summary>
		private static string Type(PecDeviceConsole console, string line)
		{
			// The console is expected to hold one read-only output box and one editable input box;
			// with more, the last of each wins.
			TextBox input = null, output = null;
			foreach (TextBox box in Find<TextBox>(console))
			{
				if (box.ReadOnly)
					output = box;
				else
					input = box;
			}
			// Only the text appended after this point is returned, so output from earlier commands
			// cannot satisfy a later assert.
			int start = output.Text.Length;
			input.Text = line;
			// OnKeyPress is protected, so reflection raises it directly, with '\r' standing for
			// the Enter key.
			typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(input, new object[] { new KeyPressEventArgs('\r') });
			return output.Text.Substring(start);
		}

		private static void OpenGlobalErrors()
		{
			PdeDeviceKey key = new PdeDeviceKey(65533, -1);
			key.PdeDevType = PdeDeviceTypes.PexGeneric;
			key.DeviceFamily = PdeDeviceFamily.GenericDeviceFamily;
			PecFormManager.Mgr.DeviceOperationSelected(key, DeviceOperations.GlobalErrorMon,
				DeviceOperationUtil.GetOperationString(DeviceOperations.GlobalErrorMon), PdeDeviceAccessMode.REMOTE, null);
		}

		private static List<string> GridText(Control screen)
		{
			List<string> rows = new List<string>();
			// Each cell value is followed by "|"; a null value adds just "|", so cells null, "2",
			// "X" give "|2|X|".
			foreach (DataGridViewRow row in Find<DataGridView>(screen)[0].Rows)
			{
				string text = "";
				foreach (DataGridViewCell cell in row.Cells)
					text += cell.Value + "|";
				rows.Add(text);
			}
			return rows;
		}

		[Fact]
		public void TheConsoleOpenedForADeviceListsTheDevicesAndReadsItsConfigSpace()
		{
			PdeDeviceKey deneb = RemoteKey(0x8624);
			PecFormManager.Mgr.DeviceOperationSelected(deneb, DeviceOperations.DeviceConsole,
				"Device Console {8624-BB}", PdeDeviceAccessMode.REMOTE, null);
			PecDeviceConsole console = Assert.IsType<PecDeviceConsole>(PecFormManager.Mgr.CurrentControl);

			string devices = Type(console, "dev");
			Assert.Contains("> dev", devices);
			Assert.Matches(@"\| \* \|  0\d \|  02 \|   00 \| 000000 \|  10B5 \|  8624 \|  BB \|", devices);
			Assert.Contains("|  8532 |  BC |", devices);

			// The asserts expect "pci" to dump words, "pci 2 16" to dump 16-bit values, and "pci
			// 2" alone to be rejected.
			Assert.Contains("0000 : 862410B5 ", Type(console, "pci"));
			Assert.Contains("0000 : 10B5 8624 ", Type(console, "pci 2 16"));
			Assert.Contains("Invalid command. Try \"help\"", Type(console, "pci 2"));
			Assert.Contains("Error: \"set\" expects valid integer device number!", Type(console, "set 9"));
		}

		[Fact]
		public void AnErrorBitSetInADeviceShowsOnTheGlobalErrorsScreenUntilItIsCleared()
		{
			PdeDeviceProxy vega = PdeMgrFactory.GetFactory().DeviceManager.GetDevice(RemoteKey(0x8532), PdeDeviceAccessMode.REMOTE);
			uint handle = vega.PortInforMap[2].PortDeviceHandle;
			// Read before the try so finally can restore it even when an assert fails; the restore
			// inside the try lets RefreshForm show the cleared state.
			uint saved = vega.ReadPortCfgRegisterDirect(handle, 0x104, 2);
			try
			{
				vega.WritePortCfgRegister(handle, 0x104, saved | 0x1000);    // Poisoned TLP
				OpenGlobalErrors();
				PecUserFormControl screen = PecFormManager.Mgr.CurrentControl;
				Assert.IsType<PecGlobalErrorsForm>(screen);
				Assert.Contains(GridText(screen), r => r.StartsWith("8532-BC") && r.Contains("1 uncorrectable"));
				Assert.Contains(GridText(screen), r => r.StartsWith("|2|Uncorrectable Error Status|Poisoned TLP|"));

				vega.WritePortCfgRegister(handle, 0x104, saved);
				screen.RefreshForm();
				Assert.DoesNotContain(GridText(screen), r => r.Contains("Poisoned TLP"));
			}
			finally
			{
				vega.WritePortCfgRegister(handle, 0x104, saved);
			}
		}

		private class ClosingScreen : PecUserFormControl
		{
			public int Closed;

			public override void FormClosingAction()
			{
				Closed++;
			}
		}

		[Fact]
		public void ClosingABackgroundTabRunsItsOwnClosingAction()
		{
			OpenGlobalErrors();
			DockManager dock = PecFormManager.Mgr.FormDockManager;
			TabbedMdiWindow selected = dock.SelectedDocument;
			ClosingScreen screen = new ClosingScreen();
			// Added without being selected and without raising an event, so the Global Errors tab
			// stays the selected document.
			DocumentWindow background = new DocumentWindow(dock, "background", "Background", 3, screen);

			// Closing a background window raises WindowClosing but not SelectedDocumentChanged;
			// the asserts expect this window's own closing action to run and the selection to
			// stay.
			background.Close();

			Assert.Equal(1, screen.Closed);
			Assert.Same(selected, dock.SelectedDocument);
			Assert.IsType<PecGlobalErrorsForm>(PecFormManager.Mgr.CurrentControl);
		}

		[Fact]
		public void TheWindowListListsTheOpenDocumentsAndActivatesOne()
		{
			OpenGlobalErrors();
			PecFormManager.Mgr.DeviceOperationSelected(RemoteKey(0x8532), DeviceOperations.DeviceConsole,
				"Device Console {8532-BC}", PdeDeviceAccessMode.REMOTE, null);

			ToolStripMenuItem windowMenu = null;
			foreach (MenuStrip menu in Find<MenuStrip>(PecFormManager.Mgr.MainApplicationForm))
				foreach (ToolStripMenuItem item in menu.Items)
					if (item.Text == "&Window")
						windowMenu = item;
			// The drop-down is opened before its items are read, and the window list is expected
			// as its first item.
			windowMenu.ShowDropDown();
			ToolStripMenuItem windowList = (ToolStripMenuItem)windowMenu.DropDownItems[0];
			List<string> titles = new List<string>();
			ToolStripItem errors = null;
			foreach (ToolStripItem item in windowList.DropDownItems)
			{
				titles.Add(item.Text);
				if (item.Text == "Global Errors")
					errors = item;
			}
			windowMenu.HideDropDown();

			// One list entry per open document window.
			Assert.Equal(PecFormManager.Mgr.FormDockManager.DocumentWindows.Count, titles.Count);
			Assert.Contains("Device Console {8532-BC}", titles);
			// The console opened above is current now; clicking the entry must bring Global Errors
			// back.
			errors.PerformClick();
			Assert.IsType<PecGlobalErrorsForm>(PecFormManager.Mgr.CurrentControl);
		}
	}
}
