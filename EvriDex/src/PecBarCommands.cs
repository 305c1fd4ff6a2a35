/*
 * Defines the main window's toolbar and menu commands, and the custom links that draw them. Each
 * command subclass overrides OnClick and forwards the click to shared singletons:
 * PecFormManager.Mgr for documents, devices and writes, and PecBarCmdManager.Singleton for the bar
 * manager, tool windows and diff bar flags. The open and save commands build file dialog filters.
 * They map the one-based filter index the user leaves selected back to an operation or an access
 * type. The browse button fills a diff combo box with a file path or a device name, and DiffButton
 * derives an access type from a name's extension.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using ActiproSoftware.WinUICore;
using ActiproSoftware.WinUICore.Commands;
using ActiproSoftware.UIStudio;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;

using PdeDeviceLib;
using PdeManager;
using PdeUtilities;


namespace EvriDex
{
	// Custom Bar Commands
	public class FileCloseCommand : BarButtonCommand
	{
		public FileCloseCommand(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
		{
		}
		/// <summary>
		/// Closes whichever document the shared form manager reports as active when the click
		/// happens; the command itself holds no reference to a document.
		/// </summary>
		protected override void OnClick(BarCommandLinkEventArgs e) 
		{
            PecFormManager.Mgr.CloseActiveDocument();
		}

	}

	public class FileExitCommand : BarButtonCommand
	{
		public FileExitCommand(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
		{
		}
		protected override void OnClick(BarCommandLinkEventArgs e) 
		{
            // Application.Exit closes the application's forms and ends its message loops; this
            // command raises no save prompt of its own.
            Application.Exit();
		}
	}

	public class FileOpenDeviceObjectCommand : BarButtonCommand
	{
		public FileOpenDeviceObjectCommand(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
		{
		}
		protected override void OnClick(BarCommandLinkEventArgs e) 
		{
			// The dialog accepts only existing .db files. The form manager then opens the chosen
			// file with BIN access, whatever its extension.
			OpenFileDialog openFileDlg = new OpenFileDialog();
			openFileDlg.Filter = "device database files (*.db)|*.db";
			openFileDlg.FilterIndex = 0;
			openFileDlg.CheckFileExists = true;
			openFileDlg.CheckPathExists = true;
			openFileDlg.Title = "Open Device Object";
			openFileDlg.RestoreDirectory = true; 
			if(openFileDlg.ShowDialog() == DialogResult.OK)
			{
				string fileName = openFileDlg.FileName;
				int fileIndex = openFileDlg.FilterIndex;
				PdeDeviceAccessType deviceFileType = PdeDeviceAccessType.BIN;
				try
				{
                    PecFormManager.Mgr.OpenDevice(fileName, deviceFileType);
                }
				catch(Exception exp)
				{
					throw (exp);
				}

			}
		}

	}

	public class FileOpenBinObjectCommand : BarButtonCommand
	{
		public FileOpenBinObjectCommand(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
		{
		}
		protected override void OnClick(BarCommandLinkEventArgs e) 
		{
			OpenFileDialog openFileDlg = new OpenFileDialog();
			string filter = "Bin file (*.bin)|*.bin|";
			filter += "Probe mode config file (*.prb)|*.prb|";
            filter += "Eye width file (*.eye)|*.eye|";
            filter += "Txt file (*.txt)|*.txt|";


			// Each filter entry ends with a pipe, and Trim removes the trailing one so the string
			// forms four description/pattern pairs. Their one-based positions 1 to 4 (bin, prb,
			// eye, txt) are the FilterIndex values the switch below handles.
			openFileDlg.Filter = filter.Trim(new char[]{'|'});
			openFileDlg.FilterIndex = 0;
			openFileDlg.CheckFileExists = true;
			openFileDlg.CheckPathExists = true;
			openFileDlg.Title = "   File";
			openFileDlg.RestoreDirectory = true; 
			if(openFileDlg.ShowDialog() == DialogResult.OK)
			{
				try
				{
					string fileName;
					fileName = Path.GetFileName(openFileDlg.FileName);
					int fileIndex = openFileDlg.FilterIndex;

					// FilterIndex reports the filter the user left selected, not the extension of
					// the chosen file. So a file picked while the bin filter is active goes down
					// case 1.
					switch(fileIndex)
					{
						case 1 :
							// For a .bin file the user first picks a target device in an EEPROM
							// browse dialog that also lists offline devices. Only after OK is the
							// offline tool window brought forward and the file loaded against the
							// chosen key.
							PecEepromBrowseDialog eepromDialog = new PecEepromBrowseDialog();
							eepromDialog.Title = "Select Target Device for File : " + fileName;
							eepromDialog.ShowOfflineDevices = true;

							DialogResult result = eepromDialog.ShowEepromDailog();
							if(result == DialogResult.OK) 
							{
								PdeDeviceKey deviceKey = eepromDialog.SelectedDevice;
								PecBarCmdManager.Singleton.DeviceWindowContainer.SelectedToolWindow = PecBarCmdManager.Singleton.OfflineDevicesToolWindow;
								// The first control of the offline tool window is cast to
								// PecDeviceSelector; if it is anything else the cast throws and
								// the outer catch logs it.
								PecDeviceSelector devSelector = (PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0];
								devSelector.OpenBinFile(deviceKey, openFileDlg.FileName);
							}
							break;
						case 2 :
                            // Besides the dialog's CheckFileExists, the trimmed path is checked
                            // again here; a missing file gives a message box instead of an
                            // exception, while the untrimmed name is what gets passed on.
                            if (File.Exists(openFileDlg.FileName.Trim()))
                            {
                                PecDeviceSelector fileSelector = (PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0];
                                fileSelector.OpenOfflineFile(PdeManager.DeviceOperations.ConfigureProbeMode, openFileDlg.FileName);
                            }
                            else
                            {
                                MessageBox.Show("The specified file not found on the system. Please verify that the file exists.");
                            }
							break;
						case 3 :
                            // Same pattern as the probe mode case, but the offline file is opened
                            // for the SerdesEyeWidth operation.
                            if (File.Exists(openFileDlg.FileName.Trim()))
                            {
                                PecDeviceSelector fileSelector = (PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0];
                                fileSelector.OpenOfflineFile(PdeManager.DeviceOperations.SerdesEyeWidth, openFileDlg.FileName);
                            }
                            else
                            {
                                MessageBox.Show("The specified file not found on the system. Please verify that the file exists.");
                            }
							break;
                        case 4:
                            // Txt Files
                            if (File.Exists(openFileDlg.FileName.Trim()))
                            {
                                // Text files need no device choice. A fixed key is built from
                                // 65533 (the same value as the 0xFFFD key in the Tools commands
                                // below) and -1, and marked as generic family before the selector
                                // opens the file.
                                PdeDeviceKey deviceKey = new PdeDeviceKey(65533, -1);
                                deviceKey.DeviceFamily = PdeDeviceFamily.GenericDeviceFamily;

                                PecDeviceSelector deviceSelector = (PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0];
                                deviceSelector.OpenTxtFile(deviceKey, openFileDlg.FileName);
                            }
                            else
                            {
                                MessageBox.Show("The specified file not found on the system. Please verify that the file exists.");
                            }
                            break;
					}
				}
				catch(Exception exp) 
				{
                    // Any failure in the branches above, including a failed cast, lands here. A
                    // visible status box is hidden first so it is not left on screen, then the
                    // exception is logged rather than rethrown.
                    if (PecFormManager.Mgr.StatusMessageBox.Visible)
                    {
                        PecFormManager.Mgr.HideStatusBox();
                    }
					PdeLogHandler.logger.logError("Error opening device file.", exp);
				}

			}
		}
	}

	public class FileSaveCommand : BarButtonCommand
	{
		public FileSaveCommand(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
		{
		}
		protected override void OnClick(BarCommandLinkEventArgs e) 
		{
			try
			{
				// The outer try also covers a null CurrentControl, since touching its members
				// throws and the outer catch logs it.
				PecUserFormControl currentControl = PecFormManager.Mgr.CurrentControl;
				if (currentControl is PecSerDesEyePatternControl ||
                    currentControl is PecSiriusSerDesEyePatternControl ||
                    currentControl is PecScoutSerdesEyeForm)
                {
					//If offline , Return
					//  Eye data has no values when offline.
					if(currentControl .DeviceAccessMode == PdeDeviceAccessMode.OFFLINE)
					{
						PdeLogHandler.logger.logInfo("Cannot save file","Please make sure this file is not in offline mode.");
						return;
					}
				}

				SaveFileDialog saveFileDlg = new SaveFileDialog();
				string filter = "";
				// accessTypes records, in filter order, the access type behind each offered filter
				// entry, so the one-based FilterIndex chosen later maps back through fileIndex-1.
				// It has room for five entries.
				PdeDeviceAccessType[] accessTypes = new PdeDeviceAccessType[5];

				int accessTypeCt = 0;
				// Worked example: a device editor in EEPROM mode whose AccessTypeList is BIN, TXT
				// yields only the bin entry, because TXT needs MEMORY_MAP or CONFIGURATION mode.
				// So accessTypes[0] is BIN and FilterIndex 1 selects it.
				foreach(PdeDeviceAccessType accessType in currentControl.AccessTypeList)
				{
					switch(accessType) 
					{
						case PdeDeviceAccessType.BIN :
							// BIN is offered only for a PecDeviceEditorForm in EEPROM register
							// mode or for a PecVarAddrEepromEditor. Any other control reaches
							// continue, which skips to the next access type without adding an
							// entry.
							if(currentControl is PecDeviceEditorForm)
							{
								if(currentControl.RegisterAccessMode != PdeRegisterAccessMode.EEPROM) continue;
							}
							else if(currentControl is PecVarAddrEepromEditor)
							{
								// The comparison is between the same constant, so for
								// PecVarAddrEepromEditor the continue is never taken and BIN is
								// always offered.
								if(PdeRegisterAccessMode.EEPROM != PdeRegisterAccessMode.EEPROM) continue;
							}
							else continue;
							filter += "bin files (*.bin)|*.bin|";
							accessTypes[accessTypeCt++] = accessType;
							break;
						case PdeDeviceAccessType.CFG_PROBE_MODE :
							filter += "Probe mode config files (*.prb)|*.prb|";
							accessTypes[accessTypeCt++] = accessType;
							break;
                        case PdeDeviceAccessType.EYE_DIAGRAM:
                            filter += "Eye Diagram (*.eye)|*.eye|";
                            accessTypes[accessTypeCt++] = accessType;
                            break;

						case PdeDeviceAccessType.TXT :
                            // TXT is offered for device editors and memory-map editors only in
                            // MEMORY_MAP or CONFIGURATION register mode. It is offered
                            // unconditionally for the two diff forms and for probe mode settings.
                            if (currentControl is PecDeviceEditorForm || currentControl is PecVarAddrMmapEditorForm)
							{
								// Only show Text files for these modules
                                if (currentControl.RegisterAccessMode == PdeRegisterAccessMode.MEMORY_MAP || currentControl.RegisterAccessMode == PdeRegisterAccessMode.CONFIGURATION)
								{
									filter += "txt file (*.txt)|*.txt|";
									accessTypes[accessTypeCt++] = accessType;
								}
							}
							else if(currentControl is PecDeviceDiffForm || currentControl is PecAltairEepromDiffForm || currentControl is PecProbeModeSettings)
							{
								filter += "txt file (*.txt)|*.txt|";
								accessTypes[accessTypeCt++] = accessType;
							}
							break;
						// Unhandled access types add neither a filter entry nor an accessTypes
						// slot, which keeps the two lists in step.
						default :
							break;
					}
				}
				// Trimming the trailing pipe leaves well-formed description/pattern pairs; if no
				// access type qualified, the filter is an empty string.
				saveFileDlg.Filter = filter.Trim(new char[]{'|'});
				saveFileDlg.FilterIndex = 0;
				saveFileDlg.CheckPathExists = true;

				saveFileDlg.RestoreDirectory = true; 
				if(saveFileDlg.ShowDialog() == DialogResult.OK)
                {
					string fileName = saveFileDlg.FileName;
					int fileIndex = saveFileDlg.FilterIndex;
					// FilterIndex is one-based, so filter entry 1 maps to accessTypes[0], entry 2
					// to accessTypes[1], and so on.
					PdeDeviceAccessType accessType = accessTypes[fileIndex-1];
					try
					{
						// Pending operations on the control are applied before WriteDevice runs,
						// so whatever they change is in place when the manager writes the file.
						currentControl.ApplyPendingOperations();
						PecFormManager.Mgr.WriteDevice(fileName, accessType);

					}
					catch(Exception exp) 
					{
						// A failed write is logged and the handler returns; the outer catch only
						// sees failures raised outside this inner try.
						PdeLogHandler.logger.logError("Unable to Save file", exp);
						return;
					}

				}
			}
			catch (Exception exp)
			{
				PdeLogHandler.logger.logError("Unable to Save file", exp);
			}
		}
	}

    public class ViewRefreshCommand : BarButtonCommand
	{
		public ViewRefreshCommand(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
		{
		}
		protected override void OnClick(BarCommandLinkEventArgs e) 
		{
			try
			{
				// A DeviceProxyException from the refresh is swallowed with no log entry; any
				// other exception is logged with its message only.
				PecUserFormControl currentControl = PecFormManager.Mgr.CurrentControl;
                currentControl.RefreshForm();
            }
            catch (DeviceProxyException)
            {
            }
            catch (Exception exp)
			{
				PdeLogHandler.logger.logError("Refresh Operation Failed", exp.Message);
			}

		}
	}

	/// <summary>
	/// Same flow as FileSaveCommand, with two differences. TXT is not offered for
	/// PecProbeModeSettings, and there is no outer try, so an exception raised before the dialog,
	/// for example from a null CurrentControl, propagates to the caller.
	/// </summary>
	public class FileSaveAsCommand : BarButtonCommand
	{
		public FileSaveAsCommand(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
		{
		}
		protected override void OnClick(BarCommandLinkEventArgs e) 
		{
			PecUserFormControl currentControl = PecFormManager.Mgr.CurrentControl;
			if (currentControl is PecSerDesEyePatternControl || 
                currentControl is PecSiriusSerDesEyePatternControl||
                currentControl is PecScoutSerdesEyeForm)
				{
					//If offline , Return
					//  Eye data has no values when offline.
					if(currentControl .DeviceAccessMode == PdeDeviceAccessMode.OFFLINE)
					{
						PdeLogHandler.logger.logInfo("Cannot save file","Please make sure this file is not in offline mode.");
						return;
					}
				}

			SaveFileDialog saveFileDlg = new SaveFileDialog();
			string filter = "";
			PdeDeviceAccessType[] accessTypes = new PdeDeviceAccessType[5];

			int accessTypeCt = 0;
			foreach(PdeDeviceAccessType accessType in currentControl.AccessTypeList)
			{
				switch(accessType) 
				{
					case PdeDeviceAccessType.BIN :
						if(currentControl is PecDeviceEditorForm)
						{
							if(currentControl.RegisterAccessMode != PdeRegisterAccessMode.EEPROM) continue;
						}
						else if(currentControl is PecVarAddrEepromEditor)
						{
							if(PdeRegisterAccessMode.EEPROM != PdeRegisterAccessMode.EEPROM) continue;
						}
						else continue;
						filter += "bin files (*.bin)|*.bin|";
						accessTypes[accessTypeCt++] = accessType;
						break;
					case PdeDeviceAccessType.CFG_PROBE_MODE :
						filter += "Probe mode config files (*.prb)|*.prb|";
						accessTypes[accessTypeCt++] = accessType;
						break;
					case PdeDeviceAccessType.EYE_DIAGRAM :
						filter += "Eye Diagram (*.eye)|*.eye|";
						accessTypes[accessTypeCt++] = accessType;
						break;

					case PdeDeviceAccessType.TXT :
						if(currentControl is PecDeviceEditorForm || currentControl is PecVarAddrMmapEditorForm)
						{
							// Only show Text files for these modules
                            if (currentControl.RegisterAccessMode == PdeRegisterAccessMode.MEMORY_MAP || currentControl.RegisterAccessMode == PdeRegisterAccessMode.CONFIGURATION)
							{
								filter += "txt file (*.txt)|*.txt|";
								accessTypes[accessTypeCt++] = accessType;
							}
						}
						else if(currentControl is PecDeviceDiffForm || currentControl is PecAltairEepromDiffForm )
						{
							filter += "txt file (*.txt)|*.txt|";
							accessTypes[accessTypeCt++] = accessType;
						}
						break;
					default :
						break;
				}
			}
			saveFileDlg.Filter = filter.Trim(new char[]{'|'});
			saveFileDlg.FilterIndex = 0;
			saveFileDlg.CheckPathExists = true;

			saveFileDlg.RestoreDirectory = true; 
			if(saveFileDlg.ShowDialog() == DialogResult.OK)
			{	
				string fileName = saveFileDlg.FileName;
				int fileIndex = saveFileDlg.FilterIndex;
				// Same one-based mapping from filter entry to accessTypes slot as in
				// FileSaveCommand; a failed apply or write is logged, not rethrown.
				PdeDeviceAccessType accessType = accessTypes[fileIndex-1];
				try
				{
					currentControl.ApplyPendingOperations();
					PecFormManager.Mgr.WriteDevice(fileName, accessType);
				}
				catch(Exception exp) 
				{
					PdeLogHandler.logger.logError("Unable to Save file", exp);
				}

			}
		}

	}

    public class ViewPorpertiesCommand : BarButtonCommand
    {
        public ViewPorpertiesCommand(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
        {
        }
        protected override void OnClick(BarCommandLinkEventArgs e) 
        {
        }

    }
	

	/// <summary>
	/// An entry of Window > Window List: activates its document window.
	/// </summary>
	public class WindowListCommand : BarButtonCommand
	{
		/// <summary>
		/// The document window this Window List entry stands for, kept so that a click can activate
		/// it.
		/// </summary>
		private DocumentWindow window;

		/// <summary>
		/// The entry's caption is the window's Text at construction time, with image index -1. The
		/// selected flag sets Checked, marking the entry that matches the current window.
		/// </summary>
		public WindowListCommand(DocumentWindow window, bool selected) : base("Window", "WindowListItem", window.Text, -1)
		{
			this.window = window;
			this.Checked = selected;
		}
		protected override void OnClick(BarCommandLinkEventArgs e) 
		{
			this.window.Activate();
		}
	}

	public class ViewRemoteDeviceExplorer : BarButtonCommand
	{
		public ViewRemoteDeviceExplorer(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
		{
                        
		}
        protected override void OnClick(BarCommandLinkEventArgs e) 
        {
            // Only switches which tool window the device container shows; no device search is
            // started here.
            PecBarCmdManager.Singleton.DeviceWindowContainer.SelectedToolWindow = PecBarCmdManager.Singleton.DecicesFoundToolWindow;
        }

    }

	public class ViewOfflineDeviceExplorer : BarButtonCommand
	{
		public ViewOfflineDeviceExplorer(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
		{
                        
		}
        protected override void OnClick(BarCommandLinkEventArgs e) 
        {
            // Brings the offline devices tool window forward in the same container the remote
            // explorer command uses.
            PecBarCmdManager.Singleton.DeviceWindowContainer.SelectedToolWindow = PecBarCmdManager.Singleton.OfflineDevicesToolWindow;
        }
    }
	public class ToolsFindRemoteDevices : BarButtonCommand
	{
		public ToolsFindRemoteDevices(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
		{
                        
		}
        protected override void OnClick(BarCommandLinkEventArgs e) 
        {
            DeviceOperations deviceOperation = DeviceOperations.SearchRemoteDevices;
                                                                                            
            // The key is a generic placeholder: 0xFFFD with -1, generic PEX type and family, and
            // PCI device id -1. It goes to DeviceOperationSelected with the operation, its display
            // string from GetOperationString, REMOTE access mode and a null last argument.
            PdeDeviceKey deviceKey = new PdeDeviceKey(0xFFFD, -1);
            deviceKey.PdeDevType = PdeDeviceTypes.PexGeneric;
            deviceKey.DeviceFamily = PdeDeviceFamily.GenericDeviceFamily;
            deviceKey.PciDeviceId = -1;
            try
            {
                PecFormManager.Mgr.DeviceOperationSelected(deviceKey, deviceOperation,PdeManager.DeviceOperationUtil.GetOperationString(deviceOperation), PdeDeviceAccessMode.REMOTE, null);
            }
            catch(Exception exp) 
            {
                // Exceptions from starting the operation are logged rather than propagated to the
                // bar.
                PdeLogHandler.logger.logError("Error opening device file", exp);
            }

        }
    }

	public class ToolsDeviceConsole : BarButtonCommand
	{
		public ToolsDeviceConsole(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
		{
                        
		}
        protected override void OnClick(BarCommandLinkEventArgs e) 
        {
			DeviceOperations deviceOperation = DeviceOperations.DeviceConsole;
                                                     
            // Same placeholder key and call as ToolsFindRemoteDevices; only the requested
            // operation differs.
            PdeDeviceKey deviceKey = new PdeDeviceKey(0xFFFD, -1);
            deviceKey.PdeDevType = PdeDeviceTypes.PexGeneric;
            deviceKey.DeviceFamily = PdeDeviceFamily.GenericDeviceFamily;
            deviceKey.PciDeviceId = -1;
            try
            {
                PecFormManager.Mgr.DeviceOperationSelected(deviceKey, deviceOperation, PdeManager.DeviceOperationUtil.GetOperationString(deviceOperation), PdeDeviceAccessMode.REMOTE, null);

            }
            catch(Exception exp) 
            {
                PdeLogHandler.logger.logError("Error Opening Device File", exp);
            }
        }


    }

    public class ToolsDiffFileToEeprom : BarButtonCommand
    {
        public ToolsDiffFileToEeprom(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
        {
                        
        }
        protected override void OnClick(BarCommandLinkEventArgs e) 
        {
            // Copies the command's Checked state into the manager's ShowBarFileToEeprom flag, so
            // the flag follows the check mark on each click.
            PecBarCmdManager.Singleton.ShowBarFileToEeprom = this.Checked;
        }

    }

	public class ToolsDiffFileToFile : BarButtonCommand
	{
		public ToolsDiffFileToFile(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
		{
		}
        protected override void OnClick(BarCommandLinkEventArgs e) 
        {
            // Copies the command's Checked state into ShowBarFileToFile, in the same way the
            // file-to-EEPROM command sets its own flag.
            PecBarCmdManager.Singleton.ShowBarFileToFile = this.Checked;
        }

    }

    /// <summary>
    /// The three link classes below share one rendering rule. While the pointer is outside the
    /// link, a light steel blue outline is drawn after the base rendering; while it hovers, only
    /// the base look shows.
    /// </summary>
    public class PecBarComboBoxLink : BarComboBoxLink
    {
        /// <summary>
        /// Set by MouseEnter and cleared by MouseLeave; OnRender reads it each time the link is
        /// drawn.
        /// </summary>
        protected bool mouseHover = false;
        public PecBarComboBoxLink(BarComboBoxCommand cmd) : base(cmd) 
        {
            this.MouseEnter += new System.Windows.Forms.MouseEventHandler(this.PecButtonLink_MouseEnter);
            this.MouseLeave += new System.Windows.Forms.MouseEventHandler(this.PecButtonLink_MouseLeave);
        }

        private void PecButtonLink_MouseLeave(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            mouseHover = false;
        }

        private void PecButtonLink_MouseEnter(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            mouseHover = true;
        }

        protected override void OnRender(PaintEventArgs e)
        {
            base.OnRender(e);
            if (!this.mouseHover)
            {
                Graphics g = e.Graphics;
                Rectangle r = this.Bounds;
                // DrawRectangle with a pen covers x through x+width, so shrinking both sizes by
                // one keeps the outline inside Bounds. For a 100 by 20 link the outline spans 100
                // pixels across (offsets 0 to 99) and 20 down.
                r.Height -= 1;
                r.Width -= 1;
                g.DrawRectangle(Pens.LightSteelBlue , r);
            }
        }

    }

    public class PecBarExpanderButtonLink : BarExpanderButtonLink
    {
        /// <summary>
        /// Same hover flag and outline rule as PecBarComboBoxLink, applied to an expander button.
        /// </summary>
        protected bool mouseHover = false;
        public PecBarExpanderButtonLink(BarExpanderButtonCommand cmd)
            : base(cmd)
        {
            this.MouseEnter += new System.Windows.Forms.MouseEventHandler(this.PecButtonLink_MouseEnter);
            this.MouseLeave += new System.Windows.Forms.MouseEventHandler(this.PecButtonLink_MouseLeave);
        }

        private void PecButtonLink_MouseLeave(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            mouseHover = false;
        }

        private void PecButtonLink_MouseEnter(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            mouseHover = true;
        }

        protected override void OnRender(PaintEventArgs e)
        {
            base.OnRender(e);
            if (!this.mouseHover)
            {
                Graphics g = e.Graphics;
                Rectangle r = this.Bounds;
                r.Height -= 1;
                r.Width -= 1;
                g.DrawRectangle(Pens.LightSteelBlue, r);
            }
        }

    }

    public class PecButtonLink : BarButtonLink
    {
        /// <summary>
        /// Same hover flag and outline rule as the other two links, applied to a plain button link.
        /// </summary>
        protected bool mouseHover = false;
        public PecButtonLink(BarButtonCommand cmd)
            : base(cmd)
        {
            this.MouseEnter += new System.Windows.Forms.MouseEventHandler(this.PecButtonLink_MouseEnter);
            this.MouseLeave += new System.Windows.Forms.MouseEventHandler(this.PecButtonLink_MouseLeave);
        }

        private void PecButtonLink_MouseLeave(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            mouseHover = false;
        }

        private void PecButtonLink_MouseEnter(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            mouseHover = true;
        }

        protected override void OnRender(PaintEventArgs e)
        {
            base.OnRender(e);
            if (!this.mouseHover)
            {
                Graphics g = e.Graphics;
                Rectangle r = this.Bounds;
                r.Height -= 1;
                r.Width -= 1;
                g.DrawRectangle(Pens.LightSteelBlue, r);
            }
        }
    }
	/// <summary>
	/// Four browse buttons share this class and are told apart by command name. ComboBox must be
	/// set to the combo box the button fills before any click, since every branch writes into it.
	/// </summary>
	public class BrowseButton : BarButtonCommand
	{
		public BrowseButton(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
		{
		}
        private BarComboBoxCommand comboBox = null;

        public BarComboBoxCommand ComboBox
        {
            get { return comboBox; }
            set { comboBox = value; }
        }
        protected override void OnClick(BarCommandLinkEventArgs e) 
        {
			// e.Command is the clicked command; a name matching none of the four below leaves the
			// click without effect.
			BarButtonCommand cmd = (BarButtonCommand)e.Command;
                        
			BarManager barMgr = PecBarCmdManager.Singleton.BarMgr;
			
			if(cmd.Name == "BrowseFileToFileTarget0") 
			{
				int index = barMgr.Commands.IndexOf("Tools.FirstDiffTarget");
				OpenFileDialog(comboBox);
				return;
			}
			if(cmd.Name == "BrowseFileToFileTarget1") 
			{
				int index = barMgr.Commands.IndexOf("Tools.SecondDiffTarget");
				OpenFileDialog(comboBox);
				return;
			}
			if(cmd.Name == "BrowseFileToEepromTarget0") 
			{
				int index = barMgr.Commands.IndexOf("Tools.FirstEepromTarget");

				OpenFileDialog(comboBox);
				return;
			}
			if(cmd.Name == "BrowseFileToEepromTarget1") 
			{
				// The second EEPROM target is a device rather than a file, so it goes through the
				// device browse dialog instead of a file dialog.
				BrowseDevices();
				return;
			}
		}

		private void BrowseDevices()
		{
			BarManager barMgr = PecBarCmdManager.Singleton.BarMgr;
						
			int index = barMgr.Commands.IndexOf("Tools.SecondEepromTarget");
				
			// This cast requires this button's ComboBox to be a ToolsSecondEepromTarget; any other
			// combo type throws InvalidCastException here.
			ToolsSecondEepromTarget writeTargetCombo = (ToolsSecondEepromTarget)comboBox;

            PecEepromBrowseDialog eepromDialog = new PecEepromBrowseDialog();
            // Variable-addressing EEPROMs are explicitly kept in the list for this target.
            eepromDialog.HideEepromsWithVariableAddressing = false;
			DialogResult result = eepromDialog.ShowEepromDailog();
			if(result == DialogResult.OK) 
			{
				// The combo keeps the selected device's key as well as its display text;
				// ControlValue and Text both get the device's full user name.
				writeTargetCombo .DeviceKey = eepromDialog.SelectedDevice;
				string controlText = eepromDialog.SelectedDevice.FullUserName;
				writeTargetCombo .ControlValue = controlText;
				writeTargetCombo.Text = controlText ;

				// A name not yet in the list is inserted at the top and selected; one already
				// present is selected where it is, so this path never adds a duplicate.
				if(!writeTargetCombo.Items.Contains(controlText ))
				{
					writeTargetCombo.Items.Insert(0, eepromDialog.SelectedDevice.FullUserName);
					writeTargetCombo.SelectedIndex = 0;
				}
				else
				{
					writeTargetCombo .SelectedIndex = writeTargetCombo.Items.IndexOf(controlText );
				}
			}
		}

		/// <summary>
		/// Lets the user pick any existing file, since no filter is set. The trimmed path is
		/// written into the given combo box the same way BrowseDevices writes a device name.
		/// </summary>
		private void OpenFileDialog(BarComboBoxCommand comboBox)
		{
			OpenFileDialog openFileDlg = new OpenFileDialog();
			openFileDlg.Title = "Browse File";
			openFileDlg.CheckPathExists = true;
			openFileDlg.CheckFileExists = true;
			openFileDlg.RestoreDirectory = true;

			DialogResult result = openFileDlg.ShowDialog();
			if(result == DialogResult.OK) 
			{
				string controlText = openFileDlg.FileName.Trim();
				comboBox.ControlValue = controlText;
				comboBox.Text = controlText;

				// Example: with items a.bin and b.bin, choosing b.bin selects index 1 without
				// inserting; choosing c.bin inserts it at index 0 and selects it.
				if(!comboBox.Items.Contains(controlText))
				{
					comboBox.Items.Insert(0, controlText);
					comboBox.SelectedIndex = 0;
				}
				else
				{
					comboBox.SelectedIndex = comboBox.Items.IndexOf(controlText);
				}
			}
		}
	}

	public class DiffButton : BarButtonCommand
	{
		public DiffButton(string category, string name, string text, int imageIndex) : base(category, name, text, imageIndex)
		{
		}

		/// <summary>
		/// Derives an access type from the text after the last dot of name. The token is uppercased
		/// because Enum.IsDefined with a string matches member names exactly, so "bin" and "Bin"
		/// both become BIN.
		/// </summary>
		protected PdeDeviceAccessType GetAccesTypeFromName(string name)
		{
			string[] toks = name.Split(new char []{'.'});
			bool hasError = false;
			PdeDeviceAccessType accessType = PdeDeviceAccessType.BIN;
			// A name with no dot splits into a single token; it is logged as an error and BIN is
			// returned.
			if(toks.Length == 1)
			{
				hasError = true;
			}
			else
			{
				string sName = toks[toks.Length-1].ToUpper();
				// Traces: "a.bin" returns BIN with no log entry. "a.txt" parses to TXT, is logged
				// as an error and returns TXT. "a.xyz" names no member, so BIN is returned without
				// any log entry.
				if(Enum.IsDefined(typeof(PdeDeviceAccessType), sName)==true) 
				{
					accessType = (PdeDeviceAccessType)Enum.Parse(typeof(PdeDeviceAccessType), sName);
					switch(accessType)
					{
						case PdeDeviceAccessType.BIN :
							break;
						default :
							hasError = true;
							break;
					}
				}
			}
			if(hasError)
			{
				PdeLogHandler.logger.logError("File has an unknown extension; it will be treated as a .BIN file.");
			}
			return accessType;
		}

	}

}
