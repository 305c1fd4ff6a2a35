/*
 * Keeps one shared instance that links the bar manager and dock manager to the device tool
 * windows, and keeps menu and toolbar commands in step with a set of flags. CreateSingleton must
 * run before Singleton returns anything but null. The constructor adds a lane-status tool window
 * to the device container, sets the starting command states through the property setters, and
 * prepares the bar commands once. Each setter stores its flag, then looks up its command by full
 * name and writes Enabled. Each diff command is enabled only while both of its target flags are
 * true, and UpdateToolBarsForActiveDocument rebuilds the Standard toolbar for the active document.
 */
using System;
using ActiproSoftware.ComponentModel;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
	/// <summary>
	/// Singleton pattern class
	/// </summary>
	public class PecBarCmdManager
	{
		/// <summary>
		/// Set only by CreateSingleton, so Singleton returns null until that has run; a second call
		/// replaces the instance.
		/// </summary>
		private static PecBarCmdManager	singletonManager;

		private ToolWindow				laneStatusWindow;
		private ToolWindowContainer		deviceWindowContainer;
		private ToolWindow				decicesFoundToolWindow;
		private ToolWindow				offlineDevicesToolWindow;

		private DockManager				dockManager;
		private BarManager				barMgr;

		/// <summary>
		/// Each flag mirrors the Enabled state its setter writes to one or two bar commands; the
		/// diff flags pair up per command.
		/// </summary>
		private bool findDevicesEnabled;
		private bool saveEnabled;
		private bool closeEnabled;
		private bool refreshEnabled;
		bool	diffEepromFirstTargetValild;
		bool	diffEepromSecondTargetValild;
		bool	diffFilesFirstTargetValild;
		bool	diffFilesSecondTargetValild;

		/// <summary>
		/// Public Singleton Instance
		/// </summary>
		public static PecBarCmdManager Singleton
		{
			get
			{
				return singletonManager;
			}
		}

		/// <summary>
		/// PecFormManager.Mgr and its DeviceExplorer must already exist, because the constructor
		/// reads RemoteDeviceList through them.
		/// </summary>
		public static void CreateSingleton ( BarManager barMgr, DockManager dockMgr, ToolWindowContainer toolWindowContainer, ToolWindow onlineDecices, ToolWindow offlineDevices )
		{
			singletonManager = new PecBarCmdManager( barMgr, dockMgr, toolWindowContainer, onlineDecices, offlineDevices );
		}

		protected PecBarCmdManager( BarManager mgr, DockManager dockMgr, ToolWindowContainer toolContainer, ToolWindow onlineDecices, ToolWindow offlineDevices )
		{
			this.barMgr					= mgr;
			this.dockManager			= dockMgr;
			this.decicesFoundToolWindow = onlineDecices;
			this.offlineDevicesToolWindow	= offlineDevices;
			this.deviceWindowContainer	= toolContainer;
			//
			// Lane status of the selected document's device, beside the device lists;
			// PecFormManager gives it the device.
			//
			this.laneStatusWindow		= new ToolWindow();
			this.laneStatusWindow.Text	= "Lane Status";
			this.laneStatusWindow.Controls.Add(new PecLaneStatusForm());
			this.deviceWindowContainer.Controls.Add(this.laneStatusWindow);

			// Setting through the properties rather than the fields pushes each state to its
			// commands: Save, Close and Refresh start disabled, and finding remote devices starts
			// enabled.
			this.SaveEnabled			= false;
			this.CloseEnabled			= false;
			this.RefreshEnabled			= false;
			this.FindDeviceEnabled		= true;
			this.UpdateBarCommands();

			PecRemoteDeviceList	remDevMgr;

			remDevMgr = PecFormManager.Mgr.DeviceExplorer.RemoteDeviceList;

			// These run after the bar commands are prepared; with every flag false, Tools.Diff and
			// Tools.DiffEepromVsFile start disabled.
			this.DiffFilesFirstTargetValild = false;
			this.DiffFilesSecondTargetValild = false;
			this.DiffEepromFirstTargetValild = false;
			this.DiffEepromSecondTargetValild = false;
		}

		/// <summary>
		/// Public Properities of the Bar Command Access Singleton
		/// </summary>
		public ToolWindow LaneStatusToolWindow
		{
			get
			{
				return this.laneStatusWindow;
			}
			set
			{
				this.laneStatusWindow = value;
			}
		}

		public ToolWindowContainer DeviceWindowContainer
		{
			get
			{
				return this.deviceWindowContainer;
			}
		}

		public ToolWindow DecicesFoundToolWindow
		{
			get
			{
				return this.decicesFoundToolWindow;
			}
		}

		public ToolWindow OfflineDevicesToolWindow
		{
			get
			{
				return this.offlineDevicesToolWindow;
			}
		}

		public DockManager PdeDockManager
		{
			get
			{
				return this.dockManager;
			}
		}

		public BarManager BarMgr
		{
			get
			{
				return this.barMgr;
			}
		}

		public PdeDeviceLib.PdeDeviceAccessMode Mode 
		{
			get
			{
				// Turns the bar manager's SelectedMode text into the access-mode enum by member
				// name; Enum.Parse throws ArgumentException for text that matches no member.
				return (PdeDeviceLib.PdeDeviceAccessMode)Enum.Parse(typeof(PdeDeviceLib.PdeDeviceAccessMode), this.barMgr.SelectedMode);
			}
		}

		public bool FindDeviceEnabled
		{
			get
			{
				return ( this.findDevicesEnabled );
			}
			set
			{
				this.findDevicesEnabled = value;
				// The command is found by full name on every set, so this text must match the name
				// defined in the bar manager.
				int toolIndex = this.barMgr.Commands.IndexOf( "Tools.FindRemoteDevices" );
				this.barMgr.Commands[ toolIndex ].Enabled = this.findDevicesEnabled;
			}
		}

		public bool SaveEnabled
		{
			get
			{
				return ( this.saveEnabled );
			}
			set
			{
				this.saveEnabled = value;
				// One flag drives both Save and Save As.
				int toolIndex = this.barMgr.Commands.IndexOf( "File.Save" );
				this.barMgr.Commands[ toolIndex ].Enabled = this.saveEnabled;
				toolIndex = this.barMgr.Commands.IndexOf( "File.SaveAs" );
				this.barMgr.Commands[ toolIndex ].Enabled = this.saveEnabled;
			}
		}

		public bool CloseEnabled
		{
			get
			{
				return ( this.closeEnabled );
			}
			set
			{
				this.closeEnabled = value;
				int toolIndex = this.barMgr.Commands.IndexOf( "File.Close" );
				this.barMgr.Commands[ toolIndex ].Enabled = this.closeEnabled;
			}
		}

		public bool RefreshEnabled
		{
			get
			{
				return ( this.refreshEnabled );
			}
			set
			{
				this.refreshEnabled = value;
				int toolIndex = this.barMgr.Commands.IndexOf( "View.Refresh" );
				this.barMgr.Commands[ toolIndex ].Enabled = this.refreshEnabled;
			}
		}

		public bool ShowBarFileToEeprom
		{
			set
			{
				// Shows or hides the toolbar with this key; there is no getter, so the state is
				// not stored here.
				int index = this.barMgr.DockableToolBars.IndexOf( "DIFF ToolBar File-To-Eeprom" );
				this.barMgr.DockableToolBars[ index ].Active = value;
			}
		}

		public bool DiffEepromFirstTargetValild
		{
			set
			{
				this.diffEepromFirstTargetValild = value;
				int index = this.barMgr.Commands.IndexOf( "Tools.DiffEepromVsFile" ); 
				// Recomputed from both stored flags: if the second target is already valid,
				// setting the first to true enables the command, and setting either to false
				// disables it.
				this.barMgr.Commands[ index ].Enabled = this.diffEepromSecondTargetValild && this.diffEepromFirstTargetValild;
			}
		}
		public bool DiffEepromSecondTargetValild
		{
			set
			{
				this.diffEepromSecondTargetValild = value;
				int index = this.barMgr.Commands.IndexOf( "Tools.DiffEepromVsFile" ); 
				this.barMgr.Commands[ index ].Enabled = this.diffEepromSecondTargetValild && this.diffEepromFirstTargetValild;
			}
		}

		public bool ShowBarFileToFile
		{
			set
			{
				int index = this.barMgr.DockableToolBars.IndexOf( "DIFF ToolBar File-To-File" );
				this.barMgr.DockableToolBars[ index ].Active = value;
			}
		}

		public bool DiffFilesFirstTargetValild
		{
			set
			{
				this.diffFilesFirstTargetValild = value;
				int index = this.barMgr.Commands.IndexOf( "Tools.Diff" ); 
				// Same pairing as the EEPROM diff, for the file-to-file Tools.Diff command.
				this.barMgr.Commands[ index ].Enabled = this.diffFilesSecondTargetValild && this.diffFilesFirstTargetValild;
			}
		}
		public bool DiffFilesSecondTargetValild
		{
			set
			{
				this.diffFilesSecondTargetValild = value;
				int index = this.barMgr.Commands.IndexOf( "Tools.Diff" ); 
				this.barMgr.Commands[ index ].Enabled = this.diffFilesSecondTargetValild && this.diffFilesFirstTargetValild;
			}
		}

		/// <summary>
		/// This is used only on initial setup.  Otherwise the BarCommands will be dynamically updated
		/// </summary>
		public void UpdateBarCommands()
		{
			// Walks every command once: Tools.SearchType builds its child items, and
			// Window.WindowList gets its CustomPopulate handler. Each call subscribes again, so
			// this is meant to run once, as the constructor does.
			foreach( BarCommand thisBarCmnd in this.barMgr.Commands )
			{
				switch( thisBarCmnd.FullName )
				{
					case "Tools.SearchType":
						ToolsSearchType searchType = ( ToolsSearchType ) thisBarCmnd;
						searchType.CreateChildren();
						break;

					case "Window.WindowList":
						( ( BarExpanderButtonCommand ) thisBarCmnd ).CustomPopulate += new EventHandler( this.WindowList_CustomPopulate );
						break;

					default:
						continue;
				}
			}

			// Each top-level menu link must have one of these five texts, or an exception stops
			// setup; only Window is enabled here, and the others keep their state.
			foreach( BarCommandLink commandLink in ( ( DockableToolBar ) this.barMgr.MenuBar ).CommandLinks )
			{
				switch ( commandLink.Text )
				{
					case "&File":
						break;

					case "&View":
						break;

					case "&Tools":
						break;

					case "&Help":
						break;

					case "&Window":
						commandLink.Enabled = DefaultableBoolean.True;
						break;

					default:
						throw new Exception( "Unknown CommandLink in Menu Bar: " + commandLink.Text );
				}
			}

			// Any toolbar other than Main Menu, Standard and DiffToolBar throws; the diff toolbar
			// builds its members against this bar manager.
			foreach( DockableToolBar thisToolBar in this.barMgr.DockableToolBars )
			{
				switch ( thisToolBar.Key )
				{
					case "Main Menu":
						break;

					case "Standard":
						break;

					case "DiffToolBar":
						DiffToolBar diffTb = (DiffToolBar) thisToolBar;
						diffTb.CreateMembers( this.BarMgr );
						break;

					default:
						throw new Exception( "Unknown ToolBar: " + thisToolBar.Key );
				}
			}
		}

		/// <summary>
		/// Fills Window > Window List with the open document windows, the selected one checked;
		/// a click on one activates it.
		/// </summary>
		private void WindowList_CustomPopulate( object sender, EventArgs e )
		{
			BarExpanderButtonCommand windowList = ( BarExpanderButtonCommand ) sender;
			// Cleared first, so each time the list opens it shows the current document windows
			// only once.
			windowList.CommandLinks.Clear();
			foreach( DocumentWindow window in this.dockManager.DocumentWindows )
			{
				windowList.CommandLinks.Add( new BarButtonLink( new WindowListCommand( window, window == this.dockManager.SelectedDocument ) ) );
			}
		}

		/// <summary>
		/// Only the Standard toolbar reacts: a null doc removes its search elements, and otherwise
		/// they are rebuilt for doc and operation. Any toolbar key not listed throws.
		/// </summary>
		public void UpdateToolBarsForActiveDocument( DocumentWindow doc, DeviceOperations operation )
		{
			StandardToolBar toolBar;

			foreach( DockableToolBar thisToolBar in this.barMgr.DockableToolBars )
			{
				switch ( thisToolBar.Key )
				{
					case "Main Menu":
						break;

					case "DiffToolBar":
						break;

					case "Device Editor Browser Toolbar":
						break;

					case "Standard":
						toolBar = ( StandardToolBar ) thisToolBar;
						
						if ( doc == null )
						{
							toolBar.RemoveSearchElements();
						}
						else
						{
							toolBar.CreateChildrenCustom( doc, operation );
						}
						break;

					default:
						throw new Exception( "Unknown ToolBar: " + thisToolBar.Key );
				}
			}
		}
	}
}
