/*
 * Compares a file on disk with a live device. The first path comes from the Tools.FirstDiffTarget
 * combo and is checked the same way as for a file-to-file diff. The second side is the device key
 * cached by the ToolsSecondEepromTarget command. The file is opened offline and the device
 * remotely, and both are then passed to an EEPROM diff document.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using System.Collections;
using System.IO;
using PdeUtilities;
using PdeManager;
using PdeDeviceLib;

namespace EvriDex
{
	/// <summary>
	/// Summary description for ToolsDiffEepromVsFile.
	/// </summary>
	public class ToolsDiffEepromVsFile : DiffButton
	{
		public ToolsDiffEepromVsFile(string category, string name, string text,
			int imageIndex) : base(category, name, text, imageIndex)
		{
		}

		protected override void OnClick(BarCommandLinkEventArgs e)
		{
			BarManager barmgr = PecBarCmdManager.Singleton.BarMgr;

			int firstDiffIndex = barmgr.Commands.IndexOf("Tools.FirstDiffTarget");
			BarCommand firstDiffCommand = barmgr.Commands[firstDiffIndex];
			BarComboBoxCommand firstDiffCombo = (BarComboBoxCommand)firstDiffCommand;

			PecBarCmdManager.Singleton.DeviceWindowContainer.SelectedToolWindow =
				PecBarCmdManager.Singleton.OfflineDevicesToolWindow;

			String firstFile = "";
			FileInfo temp = null;
			if ((firstDiffCombo.SelectedIndex != -1) && 
                (firstDiffCombo.SelectedIndex < firstDiffCombo.Items.Count))
			{
                firstFile = (string)((ArrayList)firstDiffCombo.Items)[firstDiffCombo.SelectedIndex];
                firstFile = firstFile.Trim();
			}
			// Only ArgumentException is caught here; it is raised for an empty or malformed path,
			// such as when nothing is selected.
			try
			{
				temp = new FileInfo(firstFile);
				if (!temp.Exists)
				{
                    PdeLogHandler.logger.logError("DIFF ERROR", "Cannot find file " + firstFile +
                        ". Please specify the complete path to the file.");
					return;
				}
			}
			catch (ArgumentException)
			{
                PdeLogHandler.logger.logError("DIFF ERROR", "Cannot find file. " +
					". Please specify the complete path to the file.");
				return;
			}
            int secondEepromIndex = barmgr.Commands.IndexOf("Tools.SecondEepromTarget");
			ToolsSecondEepromTarget secondEepromCommand =
				(ToolsSecondEepromTarget) barmgr.Commands[secondEepromIndex];

			PdeDeviceAccessType type1 = GetAccesTypeFromName(firstFile);

			PecProgressForm progress = PecFormManager.Mgr.ProgressBar;
			try
			{
				progress.State = "Opening Device...";
				progress.StatusMessage = firstFile;
				PdeDeviceKey key = null;
				try
				{
					key = PecFormManager.Mgr.OpenDevice(firstFile, type1);
				}
				catch (PdeDevAddressException ex)
				{
					PdeLogHandler.logger.FileLogger.logError(ex);
					PdeLogHandler.logger.logError("Failed to open device " +
						Path.GetFileName(firstFile) +
						". Please verify the target device type you selected.");
					return;
				}
				// A null key is turned into an exception so that the outer catch logs it and the
				// finally block still resets the progress form.
				if (key == null)
				{
                    String errStr = String.Format("Device Not Found for file. {0}", firstFile);
					throw new Exception(errStr);
				}

				// The key is whatever the second EEPROM combo last resolved; if it is null,
				// reading FullUserName throws and the outer catch logs the error.
				PdeDeviceKey secondDevice = secondEepromCommand.DeviceKey;
				progress.StatusMessage = secondDevice.FullUserName;
				PecFormManager.Mgr.CreateDeviceDiffDocument(key, PdeDeviceAccessMode.OFFLINE, secondDevice,
                    PdeDeviceAccessMode.REMOTE, "Diff File-To-Eeprom", DeviceOperations.EepromDiff,
					null);
			}
			catch (Exception ex)
			{
				PdeLogHandler.logger.logError("Error Opening Device File", ex);
			}
			finally
			{
				progress.Reset();
			}
		}
	}
}
