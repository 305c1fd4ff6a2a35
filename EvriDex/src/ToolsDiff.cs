/*
 * Two toolbar buttons compare the files chosen in the Tools.FirstDiffTarget and
 * Tools.SecondDiffTarget combo boxes. Both read each combo's selected item and trim it. Each then
 * checks that the file exists, logging a DIFF ERROR and stopping at the first path that fails.
 * ToolsDiff opens both files as offline devices, using an access type derived from each file name,
 * and builds an EEPROM diff document while the shared progress form shows which file is loading.
 * ToolsDiffTxt instead passes the two paths to the external ExamDiff.exe.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.WinUICore;
using System.Collections;
using System.IO;
using System.Diagnostics;
using PdeUtilities;
using PdeManager;
using PdeDeviceLib;

namespace EvriDex
{
	/// <summary>
	/// Summary description for ToolsDiff.
	/// </summary>
	public class ToolsDiff : DiffButton
	{
		public ToolsDiff(string category, string name, string text,
			int imageIndex) : base(category, name, text, imageIndex)
		{
		}

		/// <summary>
		/// Switches the device window to the offline devices tool window first, so that window is
		/// shown even when a path check below fails and returns.
		/// </summary>
		protected override void OnClick(BarCommandLinkEventArgs e)
		{
			BarManager barmgr = PecBarCmdManager.Singleton.BarMgr;

			PecBarCmdManager.Singleton.DeviceWindowContainer.SelectedToolWindow = PecBarCmdManager.Singleton.OfflineDevicesToolWindow;

			// The combo is looked up by its command name in the shared bar manager and then cast,
			// so the command registered under that name must be a BarComboBoxCommand.
			int firstDiffIndex = barmgr.Commands.IndexOf("Tools.FirstDiffTarget");
			BarCommand firstDiffCommand = barmgr.Commands[firstDiffIndex];
			BarComboBoxCommand firstDiffCombo = (BarComboBoxCommand) firstDiffCommand;

			String firstFile = "";
			String secondFile = "";
			FileInfo temp = null;
			// Only a selected entry that lies inside the item list is used; with no selection
			// (index -1) the path stays empty.
			if ((firstDiffCombo.SelectedIndex != -1) && 
                (firstDiffCombo.SelectedIndex < firstDiffCombo.Items.Count))
			{
                firstFile =(string)((ArrayList)firstDiffCombo.Items)[firstDiffCombo.SelectedIndex];
                firstFile = firstFile.Trim();
			}
			// An empty or malformed path makes the FileInfo constructor throw ArgumentException,
			// which is how a missing selection ends up in the first catch; other path errors are
			// logged with the file0 label.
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
			catch (Exception ex)
			{
                PdeLogHandler.logger.logError("DIFF ERROR", "Error with path for file0- "
						+ ex.Message);
				return;
			}

			// The same variables are reused for the second combo; its checks mirror the first but
			// log with the file1 label.
			int secondDiffIndex = barmgr.Commands.IndexOf("Tools.SecondDiffTarget");
			firstDiffCommand = barmgr.Commands[secondDiffIndex];
			firstDiffCombo = (BarComboBoxCommand) firstDiffCommand;
			if ((firstDiffCombo.SelectedIndex != -1) && 
                (firstDiffCombo.SelectedIndex < firstDiffCombo.Items.Count))
			{
                secondFile = (string)((ArrayList)firstDiffCombo.Items)[firstDiffCombo.SelectedIndex];
                secondFile = secondFile.Trim();
			}
			try
			{
				temp = new FileInfo(secondFile);
				if (!temp.Exists)
				{
                    PdeLogHandler.logger.logError("DIFF ERROR", "Cannot find file " + secondFile +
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
			catch (Exception ex)
			{
                PdeLogHandler.logger.logError("DIFF ERROR", "Error with path for file1- "
						+ ex.Message);
				return;
			}
			
			// GetAccesTypeFromName comes from DiffButton; each file gets its own access type, so
			// the two inputs may be of different kinds.
			PdeDeviceAccessType type1 = GetAccesTypeFromName(firstFile);
			PdeDeviceAccessType type2 = GetAccesTypeFromName(secondFile);

			PecProgressForm progress = PecFormManager.Mgr.ProgressBar;
			// Every return inside this try still runs the finally block, so the progress form is
			// reset on success, on a failed open and on any other exception.
			try
			{
				progress.State = "Opening Device...";
				progress.StatusMessage = firstFile;
				PdeDeviceKey key = null;
				PdeDeviceKey key2 = null;
				try
				{
					// A PdeDevAddressException is written to the file logger and reported with
					// only the file name, pointing the user at the selected device type; no diff
					// document is created.
					key = PecFormManager.Mgr.OpenDevice(firstFile, type1);
				}
				catch (PdeDevAddressException eex)
				{
					PdeLogHandler.logger.FileLogger.logError(eex);
					PdeLogHandler.logger.logError("Failed to open device " +
						Path.GetFileName(firstFile) +
						". Please verify the target device type you selected.");
					return;
				}
				progress.StatusMessage = secondFile;
				try
				{
					key2 = PecFormManager.Mgr.OpenDevice(secondFile, type2);
				}
				catch (PdeDevAddressException eex)
				{
					PdeLogHandler.logger.FileLogger.logError(eex);
					PdeLogHandler.logger.logError("Failed to open device " +
						Path.GetFileName(secondFile) +
						". Please verify the target device type you selected.");
					return;
				}
				// Both devices are compared offline with the EepromDiff operation; other
				// exceptions from opening or from building the document fall to the outer catch.
				PecFormManager.Mgr.CreateDeviceDiffDocument(key, PdeDeviceAccessMode.OFFLINE,
					key2, PdeDeviceAccessMode.OFFLINE, "Diff File-To-File", DeviceOperations.EepromDiff,
					null);
			}
			catch (Exception ex)
			{
				PdeLogHandler.logger.logError("Error opening device file", ex);
			}
			finally
			{
				progress.Reset();
			}
		}
	}

	public class ToolsDiffTxt : DiffButton
	{
		public ToolsDiffTxt(string category, string name, string text,
			int imageIndex) : base(category, name, text, imageIndex)
		{
		}

		/// <summary>
		/// Runs the same two path checks as ToolsDiff but opens no devices and shows no progress;
		/// the comparison is done by an external process.
		/// </summary>
		protected override void OnClick(BarCommandLinkEventArgs e)
		{
            BarManager barmgr = PecBarCmdManager.Singleton.BarMgr;

            int firstDiffIndex = barmgr.Commands.IndexOf("Tools.FirstDiffTarget");
            BarCommand firstDiffCommand = barmgr.Commands[firstDiffIndex];
            BarComboBoxCommand firstDiffCombo = (BarComboBoxCommand)firstDiffCommand;

            String firstFile = "";
            String secondFile = "";
            FileInfo temp = null;
            if ((firstDiffCombo.SelectedIndex != -1) &&
                (firstDiffCombo.SelectedIndex < firstDiffCombo.Items.Count))
            {
                firstFile = (string)((ArrayList)firstDiffCombo.Items)[firstDiffCombo.SelectedIndex];
                firstFile = firstFile.Trim();
            }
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
            catch (Exception ex)
            {
                PdeLogHandler.logger.logError("DIFF ERROR", "Error with path for file0- "
                        + ex.Message);
                return;
            }

            int secondDiffIndex = barmgr.Commands.IndexOf("Tools.SecondDiffTarget");
            firstDiffCommand = barmgr.Commands[secondDiffIndex];
            firstDiffCombo = (BarComboBoxCommand)firstDiffCommand;
            if ((firstDiffCombo.SelectedIndex != -1) &&
                (firstDiffCombo.SelectedIndex < firstDiffCombo.Items.Count))
            {
                secondFile = (string)((ArrayList)firstDiffCombo.Items)[firstDiffCombo.SelectedIndex];
                secondFile = secondFile.Trim();
            }
            try
            {
                temp = new FileInfo(secondFile);
                if (!temp.Exists)
                {
                    PdeLogHandler.logger.logError("DIFF ERROR", "Cannot find file " + secondFile +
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
            catch (Exception ex)
            {
                PdeLogHandler.logger.logError("DIFF ERROR", "Error with path for file1- "
                        + ex.Message);
                return;
            }

            // The executable name is appended directly to the factory Path, so that path must end
            // with a directory separator.
            String cmdLineApps = PdeMgrFactory.GetFactory().Path + "ExamDiff.exe";

            String diffPath = cmdLineApps;

            // Each path is wrapped in double quotes so that paths containing spaces reach the tool
            // as exactly two arguments.
            System.Diagnostics.Process.Start( diffPath, "\""+firstFile + "\" \"" + secondFile +"\"" );
        }
    }
}
