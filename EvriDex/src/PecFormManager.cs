using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.UIStudio.NavigationBar;

using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
	/// <summary>
	/// This global singleton class manages all Pc application forms and documents
	/// </summary>
	public class PecFormManager
	{
		#region Static Members
		/// <summary>
		/// The singleton form manager
		/// </summary>
		private static PecFormManager SingletonFormManager;

		public enum FindStatus
		{
			SUCCESS = 0,
			FAILURE = 1
		};

		public enum SearchType
		{
			MemoryMappedAddress,
			EepromAddress,
			Description,
			PortAddress,
			Invalid,
		};

		public delegate void FindRegisterAction(object searchKey);
		#endregion Static Members

		#region Members
		/// <summary>
		/// A map of open docks to their control.
		/// </summary>
		private Dictionary<string, UserControl> deviceOpterationControlMap;

		/// <summary>
		/// A map of open docks to their operation type.
		/// </summary>
		private Dictionary<string, DeviceOperations> deviceOpterationTypeMap;

		/// <summary>
		/// A map of open docks to their document window.
		/// </summary>
		private Dictionary<string, ActiproSoftware.UIStudio.Dock.DocumentWindow> deviceOpterationDocumentMap;

		/// <summary>
		/// The loaded .db file
		/// </summary>
		private string DbFileName;

		/// <summary>
		/// The main appliction form.
		/// </summary>
		private Form ParentApplication;

		/// <summary>
		/// The progress bar control.
		/// </summary>
		private PecProgressForm progressBar;

		/// <summary>
		/// The 'Device in File' window.
		/// </summary>
		PecDeviceSelector deviceSelectorOffline;

		/// <summary>
		/// The 'Device found' window.
		/// </summary>
		private PecDeviceExplorer deviceExplorer;

		/// <summary>
		/// The 'Busy' message form.
		/// </summary>
		private PecBusyMessagePanel statusMessageBox;

		/// <summary>
		/// The dock manager.
		/// </summary>
		private DockManager formDockMgr;

		/// <summary>
		/// Counter to permit mulitple views of same device operation.
		/// </summary>
		private static uint Dupilcate_Count = 0;

		#endregion Members

		#region Singleton Methonds
		/// <summary>
		///  Creates the application form manager.
		/// </summary>
		public static void CreateSingleton(Form Application, DockManager Mgr, string FileName,
			PecProgressForm progressForm, PecDeviceSelector devSelector, PecDeviceExplorer devExplorer)
		{
			// Replaces any earlier instance. Mgr returns null until this has run.
			SingletonFormManager =
				new PecFormManager(Application, Mgr, FileName, progressForm, devSelector, devExplorer);
		}

		/// <summary>
		/// Gets a reference to the singleton device manager
		/// </summary>
		public static PecFormManager Mgr
		{
			get { return SingletonFormManager; }
		}

		/// <summary>
		/// Gets a reference to the parent application form.
		/// </summary>
		public Form MainApplicationForm
		{
			get { return ParentApplication; }
		}

		/// <summary>
		/// Protected constructor 
		/// </summary>
		protected PecFormManager(Form Application, DockManager Mgr, string FileName, PecProgressForm progressForm,
			PecDeviceSelector devSelector, PecDeviceExplorer devExplorer)
		{
			// The maps below are all keyed by the document window key and must be updated
			// together; every lookup by key assumes all three hold it.
			deviceOpterationControlMap = new Dictionary<string, UserControl>();
			deviceOpterationDocumentMap = new Dictionary<string, DocumentWindow>();
			deviceOpterationTypeMap = new Dictionary<string, DeviceOperations>();
			//
			// Set dock mgr events.
			//
			formDockMgr = Mgr;
			formDockMgr.WindowClosing += new TabbedMdiWindowClosingEventHandler(formDockMgr_WindowClosing);
			formDockMgr.SelectedDocumentChanged += new TabbedMdiWindowEventHandler(formDockMgr_SelectedDocumentChanged);
			//
			// Save app info.
			//
			DbFileName = FileName;
			ParentApplication = Application;
			//
			// Save controls
			//
			progressBar = progressForm;
			deviceSelectorOffline = devSelector;
			deviceExplorer = devExplorer;
			//
			// Set up message handlers.
			//
			((PdeDbMgrBase)PdeMgrFactory.GetFactory().DeviceManager).MessagePercentChanged +=
				new PdeDbMgrBase.StatusPercenUpdate(SetProgressPercent);
			((PdeDbMgrBase)PdeMgrFactory.GetFactory().DeviceManager).MessageStatusChanged +=
				new PdeDbMgrBase.StatusMessageUpdate(SetProgressMessage);
			((PdeDbMgrBase)PdeMgrFactory.GetFactory().DeviceManager).MessageProcessingFinished +=
				new PdeDbMgrBase.StatusProvessingFininshed(ResetProgress);
		}

		/// <summary>
		/// Updates the progress bar message
		/// </summary>
		public void SetProgressMessage(string state, string msg)
		{
			// Goes through the singleton rather than this instance, so device manager events
			// update the progress bar of the current manager.
			Mgr.ProgressBar.State = state;
			Mgr.ProgressBar.StatusMessage = msg;
		}

		/// <summary>
		/// Updates the progress bar percent
		/// </summary>
		public void SetProgressPercent(Int32 percent)
		{
			Mgr.ProgressBar.ProgressVisible = true;
			Mgr.ProgressBar.Progress = percent;
		}

		/// <summary>
		/// Resets the progress bar message and percent.
		/// </summary>
		public void ResetProgress()
		{
			SetProgressMessage("Ready", "");
			Mgr.ProgressBar.ProgressVisible = false;
			Mgr.ProgressBar.Progress = 0;
		}
		#endregion Singleton Methonds

		#region Event Handlers
		/// <summary>
		/// Upates the display for the new selected document.
		/// </summary>
		private void formDockMgr_SelectedDocumentChanged(object sender, TabbedMdiWindowEventArgs e)
		{
			TabbedMdiWindow dockWin = e.TabbedMdiWindow;
			if (dockWin != null)
			{
				// The key must be in the operation maps, otherwise the lookup throws
				// KeyNotFoundException. Menus are updated before the lane status.
				UpdateMenuCommandsForActiveDocument(dockWin.Key);
				DockManager mgr = sender as DockManager;
				// Assumes the selected document's first control is a PecUserFormControl.
				PecUserFormControl devControl =
					(PecUserFormControl)mgr.SelectedDocument.Controls[0];
				ShowLaneStatus(devControl);
			}
		}

		/// <summary>
		/// Shows the lane status of the device of the selected document (one on a host) in
		/// the lane status tool window.
		/// </summary>
		private void ShowLaneStatus(PecUserFormControl devControl)
		{
			PecLaneStatusForm laneStatus =
				(PecLaneStatusForm)PecBarCmdManager.Singleton.LaneStatusToolWindow.Controls[0];
			// Lanes are shown only for devices reached on a host (REMOTE). For off-line screens or
			// screens without a device, polling is stopped first so the grid does not refresh
			// behind the message.
			if (devControl.DeviceProxy == null || devControl.DeviceProxy.AccessMode != PdeDeviceAccessMode.REMOTE)
			{
				laneStatus.FormClosingAction();		// stops its polling
				laneStatus.ShowDeadGrid("No lane status: the screen shows no device on a host.");
				return;
			}
			try
			{
				// The key is set before ShowGrid. A failure in either leaves the message in the
				// grid instead of reaching the dock manager.
				laneStatus.DeviceKey = devControl.DeviceProxy.Key;
				laneStatus.ShowGrid(false);
			}
			catch (Exception ex)
			{
				laneStatus.ShowDeadGrid(ex.Message);
			}
		}

		/// <summary>
		/// Handles the dock window closing event.
		/// </summary>
		private void formDockMgr_WindowClosing(object sender, TabbedMdiWindowClosingEventArgs e)
		{
			DockManager formDockManager = sender as DockManager;
			if (formDockManager.SelectedDocument == null) return;

			//
			// Handle resister closing.
			//
			PecUserFormControl devControl =
				(PecUserFormControl)e.TabbedMdiWindow.Controls[0];
			// The control gets its closing action before its map entries are dropped.
			devControl.FormClosingAction();
			//
			// Remove form from open lists.
			//
			string key = e.TabbedMdiWindow.Key;
			if (key != null)
			{
				deviceOpterationControlMap.Remove(key);
				deviceOpterationDocumentMap.Remove(key);
				deviceOpterationTypeMap.Remove(key);
				DockWindowCollection windowCollection =
					formDockMgr.DocumentWindows;
				// The window being closed still counts in DocumentWindows during this event, so a
				// count of 1 means no document will remain.
				if (windowCollection.Count == 1)
				{
					//
					// This is last window we are currently closing.
					// Disable tool bar menu options.
					//
					PecBarCmdManager barMgr = PecBarCmdManager.Singleton;
					barMgr.SaveEnabled = false;
					barMgr.CloseEnabled = false;
					barMgr.RefreshEnabled = false;
					// A null window with OpenBinFile puts the tool bars in their no-document
					// state.
					barMgr.UpdateToolBarsForActiveDocument(null, DeviceOperations.OpenBinFile);
				}
			}
		}
		#endregion Event Handlers

		#region Properties
		/// <summary>
		/// Dock manager
		/// </summary>
		public DockManager FormDockManager
		{
			get { return formDockMgr; }
		}

		/// <summary>
		/// The progress form.
		/// </summary>
		public PecProgressForm ProgressBar
		{
			get { return progressBar; }
		}

		/// <summary>
		/// The busy bar.
		/// </summary>
		public PecBusyMessagePanel StatusMessageBox
		{
			get
			{
				// Created lazily. HideStatusBox disposes it and sets the field to null, so the
				// next read builds a new panel.
				if (statusMessageBox == null)
				{
					statusMessageBox = new PecBusyMessagePanel();
				}
				return statusMessageBox;
			}
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// Closes the active document window.
		/// </summary>
		public void CloseActiveDocument()
		{
			// Throws NullReferenceException when no document is open.
			formDockMgr.SelectedDocument.Close();
		}

		/// <summary>
		/// Hides the busy message box.
		/// </summary>
		public void HideStatusBox()
		{
			if (statusMessageBox != null)
			{
				//
				// The hide method does not REALLY close a dock windows
				// so, just destroy the complete thing so it is recreated fresh
				// when needed again.
				//
				statusMessageBox.Dispose();
				statusMessageBox = null;
			}
		}

		/// <summary>
		/// Writes the device...
		/// </summary>
		public void WriteDevice(string fileName, PdeDeviceAccessType accessType)
		{
			PecUserFormControl devControl = CurrentControl;
			IDeviceWriter devWriter = null;
			PdeDeviceFamily family = PdeDeviceFamily.InvalidDeviceFamily;
			//
			// Get the writer
			//
			if (devControl.DeviceProxy != null)
			{
				 // When there is no proxy the family stays InvalidDeviceFamily. That suits the
				 // text writer, but a BIN writer for it would throw PdeUnknownDeviceException.
				 family =
					devControl.DeviceProxy.Key.DeviceFamily;
				devWriter = GetDeviceWriter(family, fileName, accessType);
			}
			else
			{
				// Diff forms have no device proxy but still write their result to a text file.
				if ( (devControl is PecDeviceDiffForm)
					||  (devControl is PecAltairEepromDiffForm))
				{
					//
					// Diff writes to text file not a device.
					//
					devWriter = GetDeviceWriter(family, fileName, accessType);
				}
				else
				{
					//
					// Nothing to write to.
					//
					return;
				}
			}
			//
			// Prepare and write.
			//
			List<Object> dataList = new List<Object>();
			switch(accessType)
			{
				case PdeDeviceAccessType.TXT:
					//
					// Save text file
					//
					if (devControl is PecDeviceEditorForm)
					{
						PecDeviceEditorForm devEditor = (PecDeviceEditorForm)devControl;
						// Register editors are dumped to text only in memory-map or configuration
						// mode; in EEPROM mode nothing is written.
						if ( (devEditor.RegisterAccessMode ==  PdeDeviceLib.PdeRegisterAccessMode.MEMORY_MAP)
							|| (devEditor.RegisterAccessMode ==  PdeDeviceLib.PdeRegisterAccessMode.CONFIGURATION) )
						{
							dataList = devEditor.DumpData();
						}
						else
						{
							// No Op, single value.
							return;
						}
					}
					else
					{
						dataList = devControl.DumpData();
					}
					PdeDeviceAccessStatus stat1;
					// CloseDevice runs only after a successful open.
					stat1 = devWriter.OpenDevice(null, dataList);
					if (stat1 == PdeDeviceAccessStatus.SUCESS)
					{
						devWriter.CloseDevice();
					}
					break;
				case PdeDeviceAccessType.EYE_DIAGRAM:
					if (devControl is PecSerDesEyePatternControl)
					{
						PecSerDesEyePatternControl tmp6G =
							(PecSerDesEyePatternControl)devControl;
						if (tmp6G.IsWaveDrawn() == false)
						{
							PdeLogHandler.logger.logInfo("Save", "There is no waveform available to save.");
							return;
						}
						dataList = tmp6G.DumpData();
					}
					else if (devControl is PecSiriusSerDesEyePatternControl)
					{
						PecSiriusSerDesEyePatternControl tmpSirius =
							(PecSiriusSerDesEyePatternControl)devControl;
						if (tmpSirius.IsWaveDrawn() == false)
						{
							PdeLogHandler.logger.logInfo("Save", "There is no waveform available to save.");
							return;
						}
						dataList = tmpSirius.DumpData();
					}
					else
					{
						// Any control that is neither of the two eye pattern types is cast to the
						// Scout form, and throws InvalidCastException if it is not one.
						PecScoutSerdesEyeForm tmpScout=
							(PecScoutSerdesEyeForm)devControl;
						if (tmpScout.IsWaveDrawn() == false)
						{
							PdeLogHandler.logger.logInfo("Save", "There is no waveform available to save.");
							return;
						}
						dataList = tmpScout.DumpData();
					}


					PdeDeviceAccessStatus stat2;
					stat2 = devWriter.OpenDevice(devControl.DeviceProxy.Device, dataList);
					if (stat2 == PdeDeviceAccessStatus.SUCESS)
					{
						devWriter.CloseDevice();
					}
					break;
				case PdeDeviceAccessType.CFG_PROBE_MODE:
					// The probe control writes its own file; GetDeviceWriter returns no writer for
					// this access type.
					PecProbeModeSettings ctl = (PecProbeModeSettings)devControl;
					ctl.SaveProbeConfig(fileName);
					break;
				default:
					// This default case covers the access types not handled above, including BIN
					// and DB. The write path is chosen by the device family taken from the proxy.
					List<PdeDevRegister> writeList =
						devControl.RegWalkerList;
					byte[] header = null;
					PdeDeviceAccessStatus accessStatus2 = PdeDeviceAccessStatus.INVALID;
					switch (family)
					{
						case PdeDeviceFamily.MiraDeviceFamily:
						case PdeDeviceFamily.CygnusDeviceFamily:
						case PdeDeviceFamily.DracoDeviceFamily:
						case PdeDeviceFamily.Draco2DeviceFamily:
							PecVarAddrEepromEditor tmp =
								(PecVarAddrEepromEditor)devControl;
							header = tmp.Header;
							if (tmp.SaveRegisterList() == false)
							{
								return;
							}
							// Read again after SaveRegisterList, which returns false to abort the
							// write with nothing written.
							writeList = devControl.RegWalkerList;
							if (devControl.DeviceProxy.Key == null)
							{
								return;
							}
							// This writer receives a list in this order: header, register list, NT
							// port, NT P2P flag.
							List<Object> dataList2 = new List<Object>();
							dataList2.Add(header);
							dataList2.Add(writeList);
							dataList2.Add(devControl.DeviceProxy.NTPort);
							dataList2.Add(devControl.DeviceProxy.NTP2PEnabled);
							accessStatus2 = devWriter.OpenDevice(dataList2, header);
							break;
						case PdeDeviceFamily.DenebDeviceFamily:
						case PdeDeviceFamily.AltairXLDeviceFamily:
						case PdeDeviceFamily.SlcBridgeDeviceFamily:
						case PdeDeviceFamily.AltairDeviceFamily:
						case PdeDeviceFamily.SiriusDeviceFamily:
							PecVarAddrEepromEditor scout =
								(PecVarAddrEepromEditor)devControl;
							header = scout.Header;
							if (scout.SaveRegisterList() == false)
							{
								return;
							}
							writeList = devControl.RegWalkerList;
							if (devControl.DeviceProxy.Key == null)
							{
								return;
							}
								// Families with a fixed EEPROM layout pass the family and NT port
								// directly.
								accessStatus2 =  devWriter.OpenDevice(devControl.DeviceProxy.Key.DeviceFamily,
									writeList, header, devControl.DeviceProxy.NTPort);
							break;
						default:
							PecDeviceEditorForm tmp2 =
								(PecDeviceEditorForm)devControl;
							// Families not listed above must be shown in a PecDeviceEditorForm;
							// its SaveRegisterList returns the list to write.
							writeList = tmp2.SaveRegisterList();
							if (devControl.DeviceProxy.Device == null)
							{
								return;
							}
							accessStatus2 = devWriter.OpenDevice(devControl.DeviceProxy.Device,
								writeList, null);
							break;
					}
					// CloseDevice runs only after a successful open.
					if (accessStatus2 == PdeDeviceAccessStatus.SUCESS)
					{
						devWriter.CloseDevice();
					}
					break;
			} // switch
		}

		/// <summary>
		/// Opens a device from a file.
		/// </summary>
		/// <param name="fileName"> The device file .bin, .db, .txt</param>
		/// <throws> PdeDeviceException
		/// <throws> PdeNoDeviceException
		/// </throws>
		public PdeDeviceKey OpenDevice(string fileName, PdeDeviceAccessType accessType)
		{
			IDeviceReader deviceReader = null;
			bool UseFileHeader = false;
			PdeDeviceKey key = null;
			//
			// Give the user the ability to select a PCI ID for the binary file.
			//
			UseFileHeader = true;

			// The device key always comes from this dialog; a cancelled dialog throws before the
			// file is read.
			PecEepromBrowseDialog fileDialog =
				new PecEepromBrowseDialog();
			fileDialog.Title = "Select Target Device for File : " + Path.GetFileName(fileName);
			fileDialog.DevAccessType = PdeDeviceAccessType.BIN;
			fileDialog.ShowOfflineDevices = true;
			DialogResult result = fileDialog.ShowEepromDailog();
			if (result == DialogResult.OK)
			{
				key = fileDialog.SelectedDevice;
			}
			else
			{
				throw new Exception("Unable to open device, operation canceled.");
			}
			//
			// Read in and open the device from the file
			//
			deviceReader = PdeIDeviceAccessFactory.GetBinDeviceReader(fileName, key, -1);
			PdeDeviceKey returnKey = null;
			try
			{
				// For access types other than BIN nothing is opened and null is returned.
				if (accessType == PdeDeviceAccessType.BIN)
				{
					if (UseFileHeader == false)
					{
						key = deviceReader.GetDeviceKey();
					}
					returnKey = OpenDevice(deviceReader, key);
				}
			}
			catch(Exception e)
			{
				throw e;
			}
			return returnKey;
		}

		/// <summary>
		/// Opens the devices found by the passed in IDeviceReader.
		/// </summary>
		/// <returns>
		/// The PdeDeviceKey loaded.
		/// </returns>
		public PdeDeviceKey OpenDevice(IDeviceReader devReader, PdeDeviceKey key)
		{
			PdeDevice dev = null;
			try
			{
				PdeDeviceProxy devProxy =
					PdeMgrFactory.GetFactory().DeviceManager.LoadDeviceObject(key, PdeDeviceAccessMode.OFFLINE);
				// The hex parses below throw FormatException for a name or revision that is not
				// hex. They run before the key is replaced or the device is added, so a failure
				// leaves the manager's lists unchanged.
				dev = devProxy.Device;
				// Test parse to ser proper eeprom driver settings below.
				int temp = Int32.Parse(dev.Name, System.Globalization.NumberStyles.HexNumber);
				temp = Int32.Parse(dev.Revision, System.Globalization.NumberStyles.HexNumber);
				//
				// Display the device in the tab.
				//
				key = new PdeDeviceKey(dev.Key); // Create a shallow copy.
				key.DeviceLoacation = devReader.GetDeviceFileName();
				key.DdbFileName = dev.Key.DdbFileName;
				// The copied key now carries the file location, and the device uses it from here
				// on.
				dev.Key = key;
				devProxy.Device = dev;
				//
				// Read the device from the file.
				//
				devProxy.Device =
					PdeMgrFactory.GetFactory().DeviceManager.LoadOfflineDevice(key, devProxy, -1);
				//
				// Add it to our list
				//
				PdeMgrFactory.GetFactory().DeviceManager.AddOfflineDevice(key, devProxy, false, true);
				// The selector is updated only after the manager has registered the off-line
				// device.
				deviceSelectorOffline.AddNewBin(key);
				deviceSelectorOffline.SelectFileName = devReader.GetDeviceFileName();
			}
			catch (Exception e)
			{
				throw e;
			}
			return key;
		}

		public TabbedMdiWindow SelectedDocument
		{
			get { return (TabbedMdiWindow)formDockMgr.SelectedDocument; }
		}

		/// <summary>
		/// The current form shown in the user area of the main application.
		/// </summary>
		public PecUserFormControl CurrentControl
		{
			// Throws NullReferenceException when no document is open.
			get { return (PecUserFormControl)formDockMgr.SelectedDocument.Controls[0]; }
		}

		/// <summary>
		/// Key list of devices in the system.
		/// </summary>
		public PdeDeviceKey[] RemoteDeviceList
		{
			get { return (PdeDeviceKey[])deviceExplorer.DeviceKeyList; }
			set { deviceExplorer.DeviceKeyList = value; }
		}

		public PecDeviceExplorer DeviceExplorer
		{
			get { return deviceExplorer; }
		}

		/// <summary>
		/// Processses device operation menu selections and enables menu items.
		/// </summary>
		public void DeviceOperationSelected(PdeDeviceKey deviceKey, DeviceOperations operation,
			string operationText, PdeDeviceAccessMode mode, Object offlineData)
		{
			string formKey = null;
			PdeDeviceTypes type = deviceKey.PdeDevType;
			// Generic devices use the menu text as the window key, so two generic operations with
			// the same text share one window.
			if (type == PdeDeviceTypes.PexGeneric)
			{
				formKey = operationText;
			}
			else
			{
				switch (operation)
				{
					// An operation missing here throws. A new operation also needs a case in
					// UpdateMenuCommandsForOperation, or selecting its window throws there.
					case PdeManager.DeviceOperations.EepromConfiguration:
					case PdeManager.DeviceOperations.RegistersMemoryMapped:
					case PdeManager.DeviceOperations.RegistersPciConfiguration:
					case PdeManager.DeviceOperations.Documentation:
					case PdeManager.DeviceOperations.None:
					case PdeManager.DeviceOperations.EepromEditor:
					case PdeManager.DeviceOperations.GlobalErrorMon:
					case PdeManager.DeviceOperations.DeviceConsole:
					case PdeManager.DeviceOperations.ConfigureProbeMode:
					case PdeManager.DeviceOperations.SearchRemoteDevices:
					case PdeManager.DeviceOperations.SerdesEyeWidth:
					case PdeManager.DeviceOperations.EqStatus:
					case PdeManager.DeviceOperations.AHBMemoryMappedInterface:

						formKey = GetFormKey(deviceKey, operation, mode);
						break;
					default:
						//
						// Internal error, mis-match be LocalIdentifiers.resx and
						// DeviceExplorerForm.cs
						//
						throw new Exception("Device operation is not implemented, PecFormManager.DeviceOperationSelected().");
				}
			}
			CreateOperationDocumentWindow(deviceKey, operation,
				operationText, formKey, mode, offlineData);
		}

		/// <summary>
		/// Only diffs may be performed on offline file EEPROMs
		/// </summary>
		/// <param name="key0"></param>
		/// <param name="mode0"></param>
		/// <param name="key1"></param>
		/// <param name="mode1"></param>
		/// <param name="operationText"></param>
		/// <param name="operation"></param>
		/// <param name="offlineData"></param>
		/// <throws>
		/// ArgumentException
		/// </throws>
		public void CreateDeviceDiffDocument(PdeDeviceKey key0, PdeDeviceAccessMode mode0,
			PdeDeviceKey key1, PdeDeviceAccessMode mode1, string operationText,
			PdeManager.DeviceOperations operation, Object offlineData)
		{
			DocumentWindow docWin = null;
			PecUserFormControl devControl = null;
			// The key depends on the order of the two devices, so diffing A against B and B
			// against A opens two separate windows.
			string formKey = GetCompoundFormKey(key0, mode0, key1, mode1, operation);
			if (deviceOpterationControlMap.ContainsKey(formKey))
			{
				//
				// Already have a Compoud device messages.
				//
				devControl = (PecUserFormControl)deviceOpterationControlMap[formKey];
				devControl.RefreshForm();
				docWin = (DocumentWindow)deviceOpterationDocumentMap[formKey];
			}
			else
			{
				PdeDeviceFamily type0 = key0.DeviceFamily;
				//
				// Not likely to have mis-match, but would just produce
				// strange write-downs with different eeprom image types.
				//
				if (PdeDeviceUtil.EepromForTargetHasVariableSize(key0) !=
					PdeDeviceUtil.EepromForTargetHasVariableSize(key1))
				{
					// Thrown before any form or window is created. The second device is named by
					// FullName when it is remote, otherwise by UserName.
					throw new PdeEepromTypeMismatchException(
						key0.UserName, mode1==PdeDeviceAccessMode.REMOTE ? key1.FullName : key1.UserName,
						"Cannot diff fixed size versus variable size EEPROMs.");
				}
				switch (type0)
				{
					case PdeDeviceFamily.DracoDeviceFamily:
					case PdeDeviceFamily.AltairDeviceFamily:
					case PdeDeviceFamily.CygnusDeviceFamily:
					case PdeDeviceFamily.AltairXLDeviceFamily:
					case PdeDeviceFamily.SlcBridgeDeviceFamily:
					case PdeDeviceFamily.SiriusDeviceFamily:
					case PdeDeviceFamily.DenebDeviceFamily:
					case PdeDeviceFamily.Draco2DeviceFamily:
					case PdeDeviceFamily.MiraDeviceFamily:
						PecAltairEepromDiffForm pdf =
							new PecAltairEepromDiffForm(key0, mode0, key1, mode1, offlineData);
						devControl = pdf;
						break;
					case PdeDeviceFamily.VegaDeviceFamily:
					case PdeDeviceFamily.VegaLiteDeviceFamily:
					case PdeDeviceFamily.PbridgeDeviceFamily:
						PecDeviceDiffForm dForm =
							new PecDeviceDiffForm(key0, mode0, key1, mode1, offlineData);
						devControl = dForm;
						break;
					default:
						throw new PdeUnknownDeviceException("Invalid device type: " + key0.PciDeviceId.ToString("X"));
				}
				docWin = new DocumentWindow(formDockMgr,
					formKey, operationText, 3, devControl);

				// Keeps the control's scroll area at least as large as the window's client area.
				docWin.Resize +=  new EventHandler(this.DocWindow_Resize);
				deviceOpterationControlMap[formKey] = devControl;
				deviceOpterationDocumentMap[formKey] = docWin;
				deviceOpterationTypeMap[formKey] = operation;
			}
			docWin.Activate();
			SetProgressMessage("Ready ", devControl.Status);
		}

		public void DocumentWindowUpdateKey(PdeDeviceAccessMode mode)
		{
			// All three entries are read before removal, since they are re-added under the new
			// key.
			DocumentWindow currentDocument = deviceOpterationDocumentMap[formDockMgr.SelectedDocument.Key];
			DeviceOperations currentOp = deviceOpterationTypeMap[formDockMgr.SelectedDocument.Key];
			PecUserFormControl currentControl = (PecUserFormControl)deviceOpterationControlMap[formDockMgr.SelectedDocument.Key];
			deviceOpterationDocumentMap.Remove(formDockMgr.SelectedDocument.Key);
			deviceOpterationTypeMap.Remove(formDockMgr.SelectedDocument.Key);
			deviceOpterationControlMap.Remove(formDockMgr.SelectedDocument.Key);
			//
			// Add the form again, this time around with the right access mode.
			//
			// Duplicate key has to be created again since the user is switching
			// from Backup devices from file to ETAD access.
			//
			string formKey = GetDuplicateFormKey(currentControl.DeviceProxy.Key, currentOp,
				mode);
			// The window's own key is changed too, so closing and selection look it up under the
			// new key.
			formDockMgr.SelectedDocument.Key = formKey;
			deviceOpterationControlMap[formKey] = currentControl;
			deviceOpterationDocumentMap[formKey] = currentDocument;
			deviceOpterationTypeMap[formKey] = currentOp;
		}

		private DocumentWindow CreateOperationDocumentWindow(PdeDeviceKey deviceKey, DeviceOperations operation,
			string operationText, string formKey, PdeDeviceAccessMode mode, Object offlineData)
		{
			DocumentWindow docWin = null;
			//
			// Look for form to add the control first.
			//
			PecUserFormControl usrControl = null;
			// An open window with the same key is refreshed and brought forward instead of being
			// created again.
			if (deviceOpterationDocumentMap.ContainsKey(formKey))
			{
				docWin = (DocumentWindow)deviceOpterationDocumentMap[formKey];
				if (docWin.Controls.Count > 0)
				{
					usrControl = (PecUserFormControl)docWin.Controls[0];
					usrControl.RefreshForm();
				}
				docWin.Activate();
			}
			else
			{
				//
				// No control for form - so create one and create a new
				// window with it.
				//
				// The device console is a generic screen, also when opened for a device.
				PecFormFactory factory = (operation == DeviceOperations.DeviceConsole) ?
					PexGenericFormFactory.SingletonInstance : PecFormFactory.GetFormFactory(deviceKey);
				usrControl = factory.CreateOperationControl(
				deviceKey, operation, mode, formKey, offlineData);
				//
				// Create a window to display the control in.
				//
				docWin = new DocumentWindow(formDockMgr,
					formKey, operationText, 3, usrControl);
				docWin.Resize +=  new EventHandler(this.DocWindow_Resize);
				deviceOpterationControlMap[formKey] = usrControl;
				deviceOpterationDocumentMap[formKey] = docWin;
				deviceOpterationTypeMap[formKey] = operation;
				//
				// Display the control window.
				//
				docWin.Activate();
				SetProgressMessage("Ready ", usrControl.Status);
			}
			return docWin;
		}

		private void DocWindow_Resize(object sender, System.EventArgs e)
		{
			DocumentWindow win =
				(DocumentWindow)sender;
			UserControl ctl =
				(UserControl)win.Controls[0];
			// The control scrolls only when its content exceeds the window's current client size.
			ctl.AutoScrollMinSize = win.ClientSize;
		}

		/// <summary>
		/// The user may combine multiple device operations for the same device.
		/// </summary>
		private string GetDuplicateFormKey(PdeDeviceKey deviceKey, DeviceOperations Op,
			PdeDeviceAccessMode mode)
		{
			PdeDeviceTypes type = deviceKey.PdeDevType;
			// Static and never reset, so every call gives a new key. Example: the fourth call for
			// a remote device gives "3:REMOTE:" + FullUserName + operation name.
			string formKey = (Dupilcate_Count++).ToString() + ":" +
				mode.ToString() + ":";
			if (type == PdeDeviceTypes.PexGeneric)
			{
				formKey += System.Enum.GetName(Op.GetType(), Op);
				formKey = formKey + ":" + deviceKey.PciBus + ":" + deviceKey.DeviceLoacation + ":" + deviceKey.Direction;
			}
			else
			{
				//
				// Setting specific Device may require interface for access.
				//
				formKey = formKey + deviceKey.FullUserName
					+ System.Enum.GetName(Op.GetType(), Op);
			}
			return formKey;
		}

		/// <summary>
		/// Gets the unique dock key for the selected operation for the passed in device key and operation.
		/// </summary>
		/// <param name="deviceKey">Device key of selected operaton.</param>
		/// <param name="Op">the device operation</param>
		/// <param name="mode">the device access mode</param>
		/// <returns>A unique key for the dock document</returns>
		private string GetFormKey(PdeDeviceKey deviceKey, DeviceOperations Op,
			PdeDeviceAccessMode mode)
		{
			PdeDeviceTypes type = deviceKey.PdeDevType;
			// Examples: "OFFLINE:" + FullUserName + "EepromEditor" (no separator before the
			// operation name), or for a generic device "REMOTE:DeviceConsole:" + bus + ":" +
			// location + ":" + direction.
			string formKey = mode.ToString() + ":";
			if (type == PdeDeviceTypes.PexGeneric)
			{
				formKey += System.Enum.GetName(Op.GetType(), Op);
				formKey = formKey + ":" + deviceKey.PciBus + ":" + deviceKey.DeviceLoacation + ":" + deviceKey.Direction;
			}
			else
			{
				//
				// Setting specific Device may require interface for access.
				//
				formKey = formKey + deviceKey.FullUserName
					+ System.Enum.GetName(Op.GetType(), Op);
			}
		   return formKey;
		}

		private string GetCompoundFormKey(PdeDeviceKey key0, PdeDeviceAccessMode mode0,
			PdeDeviceKey key1, PdeDeviceAccessMode mode1,
			DeviceOperations Op)
		{
			string formKey = GetFormKey(key0, Op, mode0);
			// Two plain keys joined without a separator.
			formKey += GetFormKey(key1, Op, mode1);
			return formKey;
		}

		/// <summary>
		/// Enables the toolbar menu items for the current document
		/// </summary>
		private void UpdateMenuCommandsForActiveDocument(string formKey)
		{
			DeviceOperations deviceOperation =
				deviceOpterationTypeMap[formKey];
			UpdateMenuCommandsForOperation(deviceOperation);
			PecUserFormControl uControl =
				(PecUserFormControl)deviceOpterationControlMap[formKey];
			SetProgressMessage("Ready ", uControl.Status);
			PecBarCmdManager barMgr = PecBarCmdManager.Singleton;
			barMgr.UpdateToolBarsForActiveDocument(deviceOpterationDocumentMap[formKey],
				deviceOperation);
			if (uControl.DeviceProxy != null)
			{
				if (uControl.DeviceProxy.AccessMode == PdeDeviceAccessMode.REMOTE)
				{
					// Remote devices bring the found-devices window forward; all other modes bring
					// the off-line window forward.
					barMgr.DeviceWindowContainer.SelectedToolWindow = barMgr.DecicesFoundToolWindow;
				}
				else
				{
					barMgr.DeviceWindowContainer.SelectedToolWindow = barMgr.OfflineDevicesToolWindow;
				}
			}
		}

		/// <summary>
		/// Enables menu items for the current document operation.
		/// </summary>
		/// <param name="operation"></param>
		private void UpdateMenuCommandsForOperation(DeviceOperations operation)
		{
			PecBarCmdManager barMgr = PecBarCmdManager.Singleton;
			// Every operation that can own a window needs a case here; an unlisted one throws when
			// its window is selected.
			switch (operation)
			{
				case PdeManager.DeviceOperations.EepromConfiguration:
				case PdeManager.DeviceOperations.EepromEditor:	// saved as .bin (WriteDevice)
				case PdeManager.DeviceOperations.RegistersMemoryMapped:
				case PdeManager.DeviceOperations.RegistersPciConfiguration:	// saved as .txt (WriteDevice)
				case PdeManager.DeviceOperations.GlobalErrorMon:
					barMgr.SaveEnabled = true;
					barMgr.CloseEnabled = true;
					barMgr.RefreshEnabled = true;
					break;
				case PdeManager.DeviceOperations.SerdesEyeWidth:
				case PdeManager.DeviceOperations.EepromDiff:	// saved as .txt (WriteDevice)
					barMgr.SaveEnabled = true;
					barMgr.CloseEnabled = true;
					barMgr.RefreshEnabled = false;
					break;
				case PdeManager.DeviceOperations.ConfigureProbeMode:
					// saved as .prb (WriteDevice), read again from the device by Refresh
					barMgr.SaveEnabled = true;
					barMgr.CloseEnabled = true;
					barMgr.RefreshEnabled = true;
					break;
				case PdeManager.DeviceOperations.None:
				case PdeManager.DeviceOperations.ProgramEeprom:
				case PdeManager.DeviceOperations.SearchRemoteDevices:
				case PdeManager.DeviceOperations.DeviceConsole:
				case PdeManager.DeviceOperations.OpenBinFile:
				case PdeManager.DeviceOperations.ProbeOutputTrace:
				case PdeManager.DeviceOperations.EqStatus:
				case PdeManager.DeviceOperations.AHBMemoryMappedInterface:
					barMgr.SaveEnabled = false;
					barMgr.CloseEnabled = true;
					barMgr.RefreshEnabled = false;
					break;
			  	case PdeManager.DeviceOperations.Documentation:
				case PdeManager.DeviceOperations.SetChipType:
				case PdeManager.DeviceOperations.TreeView:
					barMgr.SaveEnabled = false;
					barMgr.CloseEnabled = true;
					barMgr.RefreshEnabled = true;
					break;
				default:
					//
					// Internal error mis-match between LocalIdentifers.restx and
					// DeviceExplorerForm.cs
					//
					throw new Exception("Device operation is not implemented, PecFormManager.UpdateMenuCommandsForOperation().");
			}
		}

	   /// <summary>
		/// Gets the device writer for the given device type.
		/// </summary>
		/// <returns>
		/// The device writer for the device.
		/// </returns>
		private IDeviceWriter GetDeviceWriter(PdeDeviceFamily family, string fileName,
			PdeDeviceAccessType accessType)
		{
			// Stays null for CFG_PROBE_MODE, so callers must not use the writer in that case.
			IDeviceWriter writer = null;
			switch (accessType)
		   {
			   case PdeDeviceAccessType.BIN:
				// Only BIN depends on the family; a family without a case, such as
				// InvalidDeviceFamily, throws.
				switch (family)
				{
					case PdeDeviceFamily.AltairXLDeviceFamily:
					case PdeDeviceFamily.AltairDeviceFamily:
					case PdeDeviceFamily.SiriusDeviceFamily:
					case PdeDeviceFamily.DenebDeviceFamily:
						writer = new PdeAltairEepromBinImageWriter(fileName);
						break;
					case PdeDeviceFamily.DracoDeviceFamily:
					case PdeDeviceFamily.MiraDeviceFamily:
					case PdeDeviceFamily.CygnusDeviceFamily:
					case PdeDeviceFamily.Draco2DeviceFamily:
						writer = new PdeCygnusEepromBinImageWriter(fileName, family);
						break;
					case PdeDeviceFamily.VegaDeviceFamily:
					case PdeDeviceFamily.VegaLiteDeviceFamily:
					case PdeDeviceFamily.PbridgeDeviceFamily:
						writer = new PdeEepromBinImageWriter(fileName);
						break;
					case PdeDeviceFamily.SlcBridgeDeviceFamily:
						writer = new Pde8111EepromBinImageWriter(fileName);
						break;
					default:
						throw new PdeUnknownDeviceException("Invalid device type.");
				}
				break;
			case PdeDeviceAccessType.TXT:
				writer = new PdeTextImageWriter(fileName);
				break;
			case PdeDeviceAccessType.EYE_DIAGRAM:
				writer = new PdeEyeDiagramWriter(fileName);
				break;
			case PdeDeviceAccessType.DB:
				writer = new PdeDbImageWriter(fileName);
				break;
			case PdeDeviceAccessType.CFG_PROBE_MODE:
				//
				// Probe settings are saved by the control itself.
				//
				break;
			default:
				throw new Exception("Unknow device access type.");
		   } // switch
			return writer;
		}

		/// <summary>
		/// Gets the device reader for the given device type.
		/// </summary>
		/// <returns>
		/// The device reader for the device.
		/// </returns>
		private IDeviceReader GetDeviceReader(string fileName, PdeDeviceAccessType accessType)
		{
			IDeviceReader reader = null;
			switch (accessType)
			{
				case PdeDeviceAccessType.BIN:
					reader = new PdeEepromBinImageReader(fileName);
					break;
				case PdeDeviceAccessType.DB:
					reader = new PdeDbImageReader(fileName);
					break;
				case PdeDeviceAccessType.TXT:
					reader = new PdeTxtImageReader(fileName);
					break;
				default:
					throw new Exception("Unknow device access type.");
			}
			return reader;
		}

		/// <summary>
		/// Find the user^ selected memory mapped address from the Memory map window
		/// </summary>
		/// <param name="searchKey"></param>
		public void findMemoryMappedAddress(object searchKey)
		{
			PecUserFormControl uControl =
				(PecUserFormControl)deviceOpterationDocumentMap[formDockMgr.SelectedDocument.Key].Controls[0];
			int searchKeyInt;
			try
			{
				// HexNumber accepts bare hex digits only, so a "0x" prefix throws FormatException.
				// "FFFFFFFF" parses to -1 and becomes 0xFFFFFFFF after the cast. More than eight
				// digits throws OverflowException, which is not wrapped here.
				searchKeyInt = Int32.Parse((string)searchKey, System.Globalization.NumberStyles.HexNumber);
			}
			catch (FormatException Fe)
			{
				throw new Exception("Could not find the Memory Mapped Address. " + Fe.Message);
			}
			//
			// Select the register w/ the given mm address.
			//
			uControl.selectRegisterInGrid((uint)searchKeyInt, (uint)PecRegisterTableColumnType.AbsoluteAddress);
		}

		/// <summary>
		/// Find the user^ selected eeprom address from the Memory map window
		/// </summary>
		/// <param name="searchKey"></param>
		public void findEepromAddress(object searchKey)
		{
			PecUserFormControl uControl =
				(PecUserFormControl)deviceOpterationDocumentMap[formDockMgr.SelectedDocument.Key].Controls[0];
			int searchKeyInt;
			try
			{
				searchKeyInt = Int32.Parse((string)searchKey, System.Globalization.NumberStyles.HexNumber);
			}
			catch (FormatException Fe)
			{
				throw new Exception("Could not find the EEPROM Address. " + Fe.Message);
			}
			//
			// Select the register w/ the given eeprom address.
			//
			uControl.selectRegisterInGrid((uint)searchKeyInt, (uint)PecRegisterTableColumnType.EepromAddress);
		}

		/// <summary>
		/// Find the user^ selected description from the Memory map window
		/// </summary>
		/// <param name="searchKey"></param>
		public void findDescription(object searchKey)
		{
			PecUserFormControl uControl =
				(PecUserFormControl)deviceOpterationDocumentMap[formDockMgr.SelectedDocument.Key].Controls[0];
			//
			// Select the register w/ the given name.
			//
			uControl.selectRegisterInGrid((string)searchKey);
	   }

	/// <summary>
	/// Finds the register using the user^ selected search option.
	/// </summary>
	/// <param name="searchType"></param>
	/// <param name="searchKey"></param>
	public void findAction(object searchType, object searchKey)
	{
		// PortAddress has no case and is rejected in the same way as Invalid.
		SearchType searchCriteria = (SearchType)searchType;
		FindRegisterAction tempFindRegisterAction;
		switch (searchCriteria)
		{
			case SearchType.EepromAddress:
				tempFindRegisterAction = new FindRegisterAction(findEepromAddress);
				break;
			case SearchType.MemoryMappedAddress:
				tempFindRegisterAction = new FindRegisterAction(findMemoryMappedAddress);
				break;
			case SearchType.Description:
				tempFindRegisterAction = new FindRegisterAction(findDescription);
				break;
			case SearchType.Invalid:
			default:
				throw new Exception("Please select a valid search option.");
		}
		//
		// Use a pointer to function to decide what action to take
		//
		tempFindRegisterAction(searchKey);
	}
		#endregion Methods
	}
}
