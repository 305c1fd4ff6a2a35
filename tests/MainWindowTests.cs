/*
 * Checks the main window taken from the shared RemoteHost fixture: the top-level menu texts, the
 * two devices in the device explorer with the operations each one offers, and that selecting an
 * operation puts its screen in front. Both tests read the singleton PecFormManager.Mgr, so they
 * rely on the window the fixture built and share its state with the other classes of the
 * RemoteHost collection.
 */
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
	/// The main window as Program.Main creates it, with the remote host stand-in.
	/// </summary>
	[Collection("RemoteHost")]
	public class MainWindowTests
	{
		private readonly global::PexDeviceEditor.PexDeviceEditor window;

		public MainWindowTests(RemoteHostFixture host)
		{
			window = host.MainWindow;
		}

		/// <summary>
		/// Walks the control tree depth first and collects the text of each top-level item of every
		/// MenuStrip found, in control order; drop-down items are not visited.
		/// </summary>
		private static List<string> MenuTexts(Control control)
		{
			List<string> texts = new List<string>();
			if (control is MenuStrip)
			{
				foreach (ToolStripItem item in ((MenuStrip)control).Items)
					texts.Add(item.Text);
			}
			foreach (Control child in control.Controls)
				texts.AddRange(MenuTexts(child));
			return texts;
		}

		[Fact]
		public void TheMainWindowHasItsMenusAndListsTheDevicesFound()
		{
			Assert.Equal(new List<string> { "&File", "&View", "&Tools", "&Window", "&Help" }, MenuTexts(window));
			Assert.Equal(2, PecFormManager.Mgr.DeviceExplorer.DeviceKeyList.Length);

			// the EEPROM Editor walks fixed EEPROM addresses: the 8624's variable-address EEPROM
			// is offered as EEPROM Config. alone
			foreach (TreeNode device in ((TreeView)PecFormManager.Mgr.DeviceExplorer.Controls[0]).Nodes)
			{
				List<object> ops = new List<object>();
				foreach (TreeNode op in device.Nodes)
					ops.Add(op.Tag);
				Assert.Contains(DeviceOperations.EepromConfiguration, ops);
				// Every device node must offer EEPROM Configuration, and the EEPROM Editor appears
				// exactly when the node's key has PCI device ID 0x8532.
				Assert.Equal(((PdeDeviceKey)device.Tag).PciDeviceId == 0x8532, ops.Contains(DeviceOperations.EepromEditor));
			}
		}

		[Fact]
		public void AnOperationReachesTheScreenOfItsFactory()
		{
			// The key is built here rather than taken from the explorer, with the generic type and
			// family, so the screen comes from whichever factory serves the generic family.
			PdeDeviceKey key = new PdeDeviceKey((int)PdeDeviceTypes.PexGeneric, -1);
			key.PdeDevType = PdeDeviceTypes.PexGeneric;
			key.DeviceFamily = PdeDeviceFamily.GenericDeviceFamily;
			PecFormManager.Mgr.DeviceOperationSelected(key, DeviceOperations.OpenBinFile,
				DeviceOperationUtil.GetOperationString(DeviceOperations.OpenBinFile), PdeDeviceAccessMode.REMOTE, null);

			Assert.IsType<PecOpenBinForm>(PecFormManager.Mgr.CurrentControl);
			Assert.Equal("Open BIN", PecFormManager.Mgr.SelectedDocument.Text);
		}
	}
}
