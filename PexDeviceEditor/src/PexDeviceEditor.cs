/*
 * Main editor window. The constructor first lays out the form: a dock manager with two tool
 * windows (a device explorer and an offline device selector), a progress strip, and a bar manager
 * whose menu bar, standard toolbar and diff toolbar all reuse the same set of command objects.
 * PdeInitialize then registers cleanup for when the thread exits and hands these controls to the
 * form-manager and bar-command singletons. It also fills the selector from the database, binds the
 * explorer to the remote device keys, and asks the form manager to open a binary file for a
 * generic device key. That last request goes through PecFormManager.Mgr, so CreateSingleton must
 * run before it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.Drawing;
using ActiproSoftware.UIStudio.TabStrip;
using ActiproSoftware.UIStudio.Bar;
using PdeDeviceLib;
using EvriDex;
using PdeManager;
using System.Threading;
namespace PexDeviceEditor
{
    public class PexDeviceEditor : Form
    {
        #region public methods
        /// <summary>
        /// Dispose of all resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The factory's disposing flag is set only when managed disposal is requested and the
            // designer container exists. It is set before the container's components are disposed.
            if (disposing && (components != null))
            {
                PdeMgrFactory.GetFactory().IsDisposing = disposing;
                components.Dispose();
            }


            base.Dispose(disposing);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Each command object is created once and shown in several places through separate link
        /// objects. For example, fileSave is linked in both File menu lists and both standard
        /// toolbar lists. CommandLinks and DefaultCommandLinks are built as two parallel lists with
        /// the same content, so a new entry must be added to both.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ActiproSoftware.UIStudio.Dock.VisualStudio2005DockRenderer visualStudio2005DockRenderer1 = new ActiproSoftware.UIStudio.Dock.VisualStudio2005DockRenderer();
            ActiproSoftware.Drawing.MultiColorLinearGradient multiColorLinearGradient1 = new ActiproSoftware.Drawing.MultiColorLinearGradient();
            ActiproSoftware.Drawing.MultiColorLinearGradient multiColorLinearGradient2 = new ActiproSoftware.Drawing.MultiColorLinearGradient();
            ActiproSoftware.UIStudio.TabStrip.VisualStudio2005DocumentWindowTabStripRenderer visualStudio2005DocumentWindowTabStripRenderer1 = new ActiproSoftware.UIStudio.TabStrip.VisualStudio2005DocumentWindowTabStripRenderer();
            ActiproSoftware.Drawing.MultiColorLinearGradient multiColorLinearGradient3 = new ActiproSoftware.Drawing.MultiColorLinearGradient();
            ActiproSoftware.Drawing.MultiColorLinearGradient multiColorLinearGradient4 = new ActiproSoftware.Drawing.MultiColorLinearGradient();
            ActiproSoftware.UIStudio.TabStrip.VisualStudio2005ToolWindowTabStripRenderer visualStudio2005ToolWindowTabStripRenderer1 = new ActiproSoftware.UIStudio.TabStrip.VisualStudio2005ToolWindowTabStripRenderer();
            ActiproSoftware.Drawing.MultiColorLinearGradient multiColorLinearGradient5 = new ActiproSoftware.Drawing.MultiColorLinearGradient();
            ActiproSoftware.Drawing.MultiColorLinearGradient multiColorLinearGradient6 = new ActiproSoftware.Drawing.MultiColorLinearGradient();
            EvriDex.FileCloseCommand fileClose = new EvriDex.FileCloseCommand("File", "Close", "&Close", -1);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PexDeviceEditor));
            EvriDex.FileSaveCommand fileSave = new EvriDex.FileSaveCommand("File", "Save", "&Save", -1);
            EvriDex.FileSaveAsCommand fileSaveAs = new EvriDex.FileSaveAsCommand("File", "SaveAs", "Save &As...", -1);
            EvriDex.FileExitCommand fileExit = new EvriDex.FileExitCommand("File", "Exit", "E&xit", -1);
            ActiproSoftware.UIStudio.Bar.BarExpanderButtonCommand windowList = new ActiproSoftware.UIStudio.Bar.BarExpanderButtonCommand("Window", "WindowList", "Window List", -1);
            EvriDex.AboutPdeCommand aboutPde = new EvriDex.AboutPdeCommand("Help", "About", "&About PexDeviceEditor", -1);
            ActiproSoftware.UIStudio.Bar.BarPopupButtonCommand newMenu = new ActiproSoftware.UIStudio.Bar.BarPopupButtonCommand("New Menu", "New Menu", "New Menu", -1);
            EvriDex.ViewRemoteDeviceExplorer viewRemoteDeviceExplorer = new EvriDex.ViewRemoteDeviceExplorer("View", "DeviceExplorerRemoteMode", "Device Explorer &Remote Mode", -1);
            EvriDex.ViewOfflineDeviceExplorer viewOfflineDeviceExplorer = new EvriDex.ViewOfflineDeviceExplorer("View", "DeviceExplorerOfflineMode", "Device Explorer &Offline Mode", -1);
            EvriDex.ToolsFindRemoteDevices toolsFindRemoteDevices = new EvriDex.ToolsFindRemoteDevices("Tools", "FindRemoteDevices", "&Find (I2C) Devices...", -1);
            EvriDex.ToolsDeviceConsole toolsDeviceConsole = new EvriDex.ToolsDeviceConsole("Tools", "DeviceConsole", "&Device Console", -1);
            EvriDex.ViewPorpertiesCommand viewPorperties = new EvriDex.ViewPorpertiesCommand("View", "Porperties", "&Properties...", -1);
            EvriDex.FileOpenBinObjectCommand fileOpenBinFile = new EvriDex.FileOpenBinObjectCommand("File", "OpenBinFile", "&Open File", -1);
            EvriDex.ProgramEepromCommand toolsProgramEeprom = new EvriDex.ProgramEepromCommand("Tools", "ProgramEeprom", "&Program Eeprom", -1);
            EvriDex.ViewRefreshCommand viewRefresh = new EvriDex.ViewRefreshCommand("View", "Refresh", "&Refresh", -1);
            ActiproSoftware.UIStudio.Bar.BarLabelCommand spacer = new ActiproSoftware.UIStudio.Bar.BarLabelCommand("Tools", "Spacer", "", -1);
            EvriDex.ToolsDiffType diffType = new EvriDex.ToolsDiffType("Tools", "DiffType", "  DIFF Type  ", -1);
            EvriDex.ViewUserManualCommand viewUserManual = new EvriDex.ViewUserManualCommand("Help", "ViewUserManual", "View User Manual", -1);
            EvriDex.SetChipTypeCommand toolsSetChipType = new EvriDex.SetChipTypeCommand("Tools", "SetChipType", "Set Chip Type...", -1);
            EvriDex.ViewTreeCommand viewTreeView = new EvriDex.ViewTreeCommand("View", "TreeView", "System Tree View", -1);
            ActiproSoftware.UIStudio.Bar.BarPopupButtonCommand toolsErrorMonitor = new ActiproSoftware.UIStudio.Bar.BarPopupButtonCommand("Tools", "ErrorMonitor", "Error Monitor", -1);
            EvriDex.ViewErrorsBarButtonCommand toolsViewErrors = new EvriDex.ViewErrorsBarButtonCommand("Tools", "ViewErrors", "View Errors", -1);
            EvriDex.DiffToolBar diffToolBar = new EvriDex.DiffToolBar("DiffToolBar");
            ActiproSoftware.UIStudio.Bar.MenuBar menuBar = new ActiproSoftware.UIStudio.Bar.MenuBar("Main Menu");
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink barPopupButtonLink3 = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(newMenu);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink2 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(fileOpenBinFile);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink35 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(fileClose);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink36 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(fileSave);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink37 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(fileSaveAs);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink38 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(fileExit);
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink barPopupButtonLink4 = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(newMenu);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink29 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(viewRemoteDeviceExplorer);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink30 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(viewOfflineDeviceExplorer);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink31 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(viewRefresh);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink32 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(viewPorperties);
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink barPopupButtonLink5 = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(newMenu);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink11 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(toolsFindRemoteDevices);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink12 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(toolsProgramEeprom);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink28 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(toolsSetChipType);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink34 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(toolsDeviceConsole);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink313 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(toolsViewErrors);
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink barPopupButtonLink6 = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(newMenu);
            ActiproSoftware.UIStudio.Bar.BarExpanderButtonLink barExpanderButtonLink3 = new ActiproSoftware.UIStudio.Bar.BarExpanderButtonLink(windowList);
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink barPopupButtonLink7 = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(newMenu);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink39 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(viewUserManual);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink41 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(aboutPde);
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink barPopupButtonLink8 = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(newMenu);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink42 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(fileOpenBinFile);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink43 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(fileClose);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink44 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(fileSave);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink45 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(fileSaveAs);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink46 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(fileExit);
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink barPopupButtonLink9 = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(newMenu);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink47 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(viewRemoteDeviceExplorer);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink48 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(viewOfflineDeviceExplorer);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink49 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(viewRefresh);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink50 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(viewPorperties);
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink barPopupButtonLink10 = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(newMenu);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink51 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(toolsFindRemoteDevices);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink52 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(toolsProgramEeprom);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink53 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(toolsSetChipType);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink54 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(toolsDeviceConsole);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink55 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(toolsViewErrors);
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink barPopupButtonLink11 = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(newMenu);
            ActiproSoftware.UIStudio.Bar.BarExpanderButtonLink barExpanderButtonLink4 = new ActiproSoftware.UIStudio.Bar.BarExpanderButtonLink(windowList);
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink barPopupButtonLink12 = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(newMenu);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink56 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(viewUserManual);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink57 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(aboutPde);
            EvriDex.StandardToolBar standardToolBar = new EvriDex.StandardToolBar("Standard");
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink5 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(fileOpenBinFile);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink33 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(viewRefresh);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink40 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(fileSave);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink61 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(toolsFindRemoteDevices);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink62 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(toolsDeviceConsole);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink68 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(viewTreeView);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink58 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(fileOpenBinFile);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink59 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(viewRefresh);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink60 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(fileSave);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink63 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(toolsFindRemoteDevices);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink64 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(toolsDeviceConsole);
            ActiproSoftware.UIStudio.Bar.BarButtonLink barButtonLink69 = new ActiproSoftware.UIStudio.Bar.BarButtonLink(viewTreeView);
            this.DockManagerPexDeviceEditor = new ActiproSoftware.UIStudio.Dock.DockManager(this.components);
            this.ToolWindowDevicesFound = new ActiproSoftware.UIStudio.Dock.ToolWindow();
            this.deviceExplorer = new EvriDex.PecDeviceExplorer();
            this.ImageListDeviceExplorer = new System.Windows.Forms.ImageList(this.components);
            this.ToolWindowOfflineMode = new ActiproSoftware.UIStudio.Dock.ToolWindow();
            this.deviceSelectorOffline = new EvriDex.PecDeviceSelector();
            this.appProgressForm = new EvriDex.PecProgressForm();
            this.pdeBarManager = new ActiproSoftware.UIStudio.Bar.BarManager(this.components);
            this.barManagerImageList = new System.Windows.Forms.ImageList(this.components);
            this.barDockArea2 = new ActiproSoftware.UIStudio.Bar.BarDockArea();
            this.barDockArea3 = new ActiproSoftware.UIStudio.Bar.BarDockArea();
            this.barDockArea1 = new ActiproSoftware.UIStudio.Bar.BarDockArea();
            this.barDockArea4 = new ActiproSoftware.UIStudio.Bar.BarDockArea();
            this.toolWindowContainer1 = new ActiproSoftware.UIStudio.Dock.ToolWindowContainer();
            ((System.ComponentModel.ISupportInitialize)(this.DockManagerPexDeviceEditor)).BeginInit();
            this.ToolWindowDevicesFound.SuspendLayout();
            this.ToolWindowOfflineMode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pdeBarManager)).BeginInit();
            this.SuspendLayout();
            // 
            // DockManagerPexDeviceEditor
            // 
            this.DockManagerPexDeviceEditor.AutoHideHideSteps = 2;
            this.DockManagerPexDeviceEditor.AutoHideShowSteps = 2;
            multiColorLinearGradient1.Angle = 90F;
            multiColorLinearGradient1.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(203)))), ((int)(((byte)(136)))));
            multiColorLinearGradient1.IntermediateColors = new ActiproSoftware.Drawing.LinearGradientColorPosition[] {
            new ActiproSoftware.Drawing.LinearGradientColorPosition(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(225)))), ((int)(((byte)(172))))), 0.5F)};
            multiColorLinearGradient1.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(222)))));
            visualStudio2005DockRenderer1.DockContainerTitleBarButtonHotBackgroundFill = multiColorLinearGradient1;
            multiColorLinearGradient2.Angle = 90F;
            multiColorLinearGradient2.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(223)))), ((int)(((byte)(154)))));
            multiColorLinearGradient2.IntermediateColors = new ActiproSoftware.Drawing.LinearGradientColorPosition[] {
            new ActiproSoftware.Drawing.LinearGradientColorPosition(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(177)))), ((int)(((byte)(109))))), 0.5F)};
            multiColorLinearGradient2.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(128)))), ((int)(((byte)(62)))));
            visualStudio2005DockRenderer1.DockContainerTitleBarButtonHotPressedBackgroundFill = multiColorLinearGradient2;
            this.DockManagerPexDeviceEditor.DockRenderer = visualStudio2005DockRenderer1;
            this.DockManagerPexDeviceEditor.DocumentMdiStyle = ActiproSoftware.UIStudio.Dock.DocumentMdiStyle.TabbedMdi;
            this.DockManagerPexDeviceEditor.HostContainerControl = this;
            multiColorLinearGradient3.Angle = 90F;
            multiColorLinearGradient3.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(203)))), ((int)(((byte)(136)))));
            multiColorLinearGradient3.IntermediateColors = new ActiproSoftware.Drawing.LinearGradientColorPosition[] {
            new ActiproSoftware.Drawing.LinearGradientColorPosition(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(225)))), ((int)(((byte)(172))))), 0.5F)};
            multiColorLinearGradient3.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(222)))));
            visualStudio2005DocumentWindowTabStripRenderer1.TabStripButtonHotBackgroundFill = multiColorLinearGradient3;
            multiColorLinearGradient4.Angle = 90F;
            multiColorLinearGradient4.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(223)))), ((int)(((byte)(154)))));
            multiColorLinearGradient4.IntermediateColors = new ActiproSoftware.Drawing.LinearGradientColorPosition[] {
            new ActiproSoftware.Drawing.LinearGradientColorPosition(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(177)))), ((int)(((byte)(109))))), 0.5F)};
            multiColorLinearGradient4.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(128)))), ((int)(((byte)(62)))));
            visualStudio2005DocumentWindowTabStripRenderer1.TabStripButtonHotPressedBackgroundFill = multiColorLinearGradient4;
            this.DockManagerPexDeviceEditor.TabbedMdiContainerTabStripRenderer = visualStudio2005DocumentWindowTabStripRenderer1;
            multiColorLinearGradient5.Angle = 90F;
            multiColorLinearGradient5.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(203)))), ((int)(((byte)(136)))));
            multiColorLinearGradient5.IntermediateColors = new ActiproSoftware.Drawing.LinearGradientColorPosition[] {
            new ActiproSoftware.Drawing.LinearGradientColorPosition(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(225)))), ((int)(((byte)(172))))), 0.5F)};
            multiColorLinearGradient5.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(222)))));
            visualStudio2005ToolWindowTabStripRenderer1.TabStripButtonHotBackgroundFill = multiColorLinearGradient5;
            multiColorLinearGradient6.Angle = 90F;
            multiColorLinearGradient6.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(223)))), ((int)(((byte)(154)))));
            multiColorLinearGradient6.IntermediateColors = new ActiproSoftware.Drawing.LinearGradientColorPosition[] {
            new ActiproSoftware.Drawing.LinearGradientColorPosition(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(177)))), ((int)(((byte)(109))))), 0.5F)};
            multiColorLinearGradient6.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(128)))), ((int)(((byte)(62)))));
            visualStudio2005ToolWindowTabStripRenderer1.TabStripButtonHotPressedBackgroundFill = multiColorLinearGradient6;
            this.DockManagerPexDeviceEditor.ToolWindowContainerTabStripRenderer = visualStudio2005ToolWindowTabStripRenderer1;
            this.DockManagerPexDeviceEditor.ToolWindowsCanBecomeDocuments = false;
            this.DockManagerPexDeviceEditor.ToolWindowsCanClose = false;
            // 
            // ToolWindowDevicesFound
            // 
            this.ToolWindowDevicesFound.CanClose = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            this.ToolWindowDevicesFound.Controls.Add(this.deviceExplorer);
            this.ToolWindowDevicesFound.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ToolWindowDevicesFound.DockedSize = new System.Drawing.Size(299, 200);
            this.ToolWindowDevicesFound.DockManager = this.DockManagerPexDeviceEditor;
            this.ToolWindowDevicesFound.Location = new System.Drawing.Point(0, 0);
            this.ToolWindowDevicesFound.Margin = new System.Windows.Forms.Padding(2);
            this.ToolWindowDevicesFound.Name = "ToolWindowDevicesFound";
            this.ToolWindowDevicesFound.Size = new System.Drawing.Size(299, 638);
            this.ToolWindowDevicesFound.TabIndex = 0;
            this.ToolWindowDevicesFound.Text = "Devices Found";
            // 
            // deviceExplorer
            // 
            this.deviceExplorer.DeviceKeyList = null;
            this.deviceExplorer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceExplorer.Location = new System.Drawing.Point(0, 0);
            this.deviceExplorer.Margin = new System.Windows.Forms.Padding(0);
            this.deviceExplorer.Name = "deviceExplorer";
            this.deviceExplorer.ParentUserForm = null;
            this.deviceExplorer.Size = new System.Drawing.Size(299, 638);
            this.deviceExplorer.SupportedDeviceOperations = null;
            this.deviceExplorer.SupportedDeviceOperationsIcons = null;
            this.deviceExplorer.SupportedDeviceOperationsTypes = null;
            this.deviceExplorer.TabIndex = 0;
            // 
            // ImageListDeviceExplorer
            // 
            this.ImageListDeviceExplorer.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageListDeviceExplorer.ImageStream")));
            this.ImageListDeviceExplorer.TransparentColor = System.Drawing.Color.Transparent;
            this.ImageListDeviceExplorer.Images.SetKeyName(0, "folder.ico");
            this.ImageListDeviceExplorer.Images.SetKeyName(1, "settings.ico");
            this.ImageListDeviceExplorer.Images.SetKeyName(2, "config.ico");
            this.ImageListDeviceExplorer.Images.SetKeyName(3, "device.ico");
            this.ImageListDeviceExplorer.Images.SetKeyName(4, "documentation.ico");
            this.ImageListDeviceExplorer.Images.SetKeyName(5, "edit.ico");
            this.ImageListDeviceExplorer.Images.SetKeyName(6, "executer.ico");
            this.ImageListDeviceExplorer.Images.SetKeyName(7, "help.ico");
            this.ImageListDeviceExplorer.Images.SetKeyName(8, "remote.ico");
            this.ImageListDeviceExplorer.Images.SetKeyName(9, "Diff.bmp");
            // 
            // ToolWindowOfflineMode
            // 
            this.ToolWindowOfflineMode.Controls.Add(this.deviceSelectorOffline);
            this.ToolWindowOfflineMode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ToolWindowOfflineMode.DockedSize = new System.Drawing.Size(299, 200);
            this.ToolWindowOfflineMode.DockManager = this.DockManagerPexDeviceEditor;
            this.ToolWindowOfflineMode.Location = new System.Drawing.Point(0, 0);
            this.ToolWindowOfflineMode.Margin = new System.Windows.Forms.Padding(2);
            this.ToolWindowOfflineMode.Name = "ToolWindowOfflineMode";
            this.ToolWindowOfflineMode.Size = new System.Drawing.Size(299, 638);
            this.ToolWindowOfflineMode.TabIndex = 0;
            this.ToolWindowOfflineMode.Text = "Off-Line Mode";
            // 
            // deviceSelectorOffline
            // 
            this.deviceSelectorOffline.ActiveDeviceList = null;
            this.deviceSelectorOffline.ActiveRevisionList = null;
            this.deviceSelectorOffline.CurrentOperationNames = null;
            this.deviceSelectorOffline.CurrentOperations = null;
            this.deviceSelectorOffline.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceSelectorOffline.LabelFont = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deviceSelectorOffline.Location = new System.Drawing.Point(0, 0);
            this.deviceSelectorOffline.Margin = new System.Windows.Forms.Padding(2);
            this.deviceSelectorOffline.Name = "deviceSelectorOffline";
            this.deviceSelectorOffline.OperationIconKeys = null;
            this.deviceSelectorOffline.ParentUserForm = null;
            this.deviceSelectorOffline.Size = new System.Drawing.Size(299, 638);
            this.deviceSelectorOffline.TabIndex = 0;
            this.deviceSelectorOffline.TreeFont = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // appProgressForm
            // 
            this.appProgressForm.BackColor = System.Drawing.Color.White;
            this.appProgressForm.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.appProgressForm.GlobalErrorDetected = false;
            this.appProgressForm.Location = new System.Drawing.Point(0, 754);
            this.appProgressForm.Margin = new System.Windows.Forms.Padding(2);
            this.appProgressForm.Name = "appProgressForm";
            this.appProgressForm.Progress = 0;
            this.appProgressForm.ProgressVisible = false;
            this.appProgressForm.Size = new System.Drawing.Size(1068, 24);
            this.appProgressForm.State = "Ready";
            this.appProgressForm.StatusMessage = null;
            this.appProgressForm.TabIndex = 13;
            // 
            // pdeBarManager
            // 
            fileClose.Image = ((System.Drawing.Image)(resources.GetObject("fileCloseFileCloseCommand.Image")));
            fileClose.KeyboardShortcuts.AddRange(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut[] {
            new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)});
            fileClose.Text = "&Close";
            fileSave.Image = ((System.Drawing.Image)(resources.GetObject("fileSaveFileSaveCommand.Image")));
            fileSave.KeyboardShortcuts.AddRange(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut[] {
            new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)});
            fileSave.Text = "&Save";
            fileSaveAs.Text = "Save &As...";
            fileExit.Image = ((System.Drawing.Image)(resources.GetObject("fileExitFileExitCommand.Image")));
            fileExit.Text = "E&xit";
            windowList.PopulationStyle = ActiproSoftware.UIStudio.Bar.BarExpanderButtonCommandPopulationStyle.FromCustomEvent;
            windowList.Text = "Window List";
            aboutPde.Image = ((System.Drawing.Image)(resources.GetObject("helpAboutAboutPdeCommand.Image")));
            aboutPde.Text = "&About PexDeviceEditor";
            newMenu.Text = "New Menu";
            viewRemoteDeviceExplorer.Image = ((System.Drawing.Image)(resources.GetObject("viewDeviceExplorerRemoteModeViewRemoteDeviceExplorer.Image")));
            viewRemoteDeviceExplorer.Text = "Device Explorer &Remote Mode";
            viewOfflineDeviceExplorer.Image = ((System.Drawing.Image)(resources.GetObject("viewDeviceExplorerOfflineModeViewOfflineDeviceExplorer.Image")));
            viewOfflineDeviceExplorer.Text = "Device Explorer &Offline Mode";
            toolsFindRemoteDevices.Image = ((System.Drawing.Image)(resources.GetObject("toolsFindRemoteDevicesToolsFindRemoteDevices.Image")));
            toolsFindRemoteDevices.Text = "&Find (I2C) Devices...";
            toolsDeviceConsole.Enabled = false;
            toolsDeviceConsole.Image = ((System.Drawing.Image)(resources.GetObject("toolsDeviceConsoleToolsDeviceConsole.Image")));
            toolsDeviceConsole.Text = "&Device Console";
            viewPorperties.Enabled = false;
            viewPorperties.Image = ((System.Drawing.Image)(resources.GetObject("viewPorpertiesViewPorpertiesCommand.Image")));
            viewPorperties.Text = "&Properties...";
            fileOpenBinFile.Image = ((System.Drawing.Image)(resources.GetObject("fileOpenBinFileFileOpenBinObjectCommand.Image")));
            fileOpenBinFile.Text = "&Open File";
            toolsProgramEeprom.Image = ((System.Drawing.Image)(resources.GetObject("toolsProgramEepromProgramEepromCommand.Image")));
            toolsProgramEeprom.Text = "&Program Eeprom";
            viewRefresh.Image = ((System.Drawing.Image)(resources.GetObject("viewRefreshViewRefreshCommand.Image")));
            viewRefresh.Text = "&Refresh";
            spacer.Text = "";
            diffType.SelectedIndex = -1;
            diffType.Text = "  DIFF Type  ";
            viewUserManual.Text = "View User Manual";
            toolsSetChipType.Image = ((System.Drawing.Image)(resources.GetObject("toolsSetChipTypeSetChipTypeCommand.Image")));
            toolsSetChipType.Text = "Set Chip Type...";
            viewTreeView.Image = ((System.Drawing.Image)(resources.GetObject("viewTreeViewViewTreeCommand.Image")));
            viewTreeView.Text = "System Tree View";
            toolsErrorMonitor.Image = ((System.Drawing.Image)(resources.GetObject("toolsErrorMonitorBarPopupButtonCommand.Image")));
            toolsErrorMonitor.Text = "Error Monitor";
            toolsViewErrors.Image = ((System.Drawing.Image)(resources.GetObject("toolsViewErrorsViewErrorsBarButtonCommand.Image")));
            toolsViewErrors.Text = "View Errors";
            this.pdeBarManager.Commands.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommand[] {
            fileClose,
            fileSave,
            fileSaveAs,
            fileExit,
            windowList,
            aboutPde,
            newMenu,
            viewRemoteDeviceExplorer,
            viewOfflineDeviceExplorer,
            toolsFindRemoteDevices,
            toolsDeviceConsole,
            viewPorperties,
            fileOpenBinFile,
            toolsProgramEeprom,
            viewRefresh,
            spacer,
            diffType,
            viewUserManual,
            toolsSetChipType,
            viewTreeView,
            toolsErrorMonitor,
            toolsViewErrors});
            this.pdeBarManager.CustomizeEnabled = false;
            diffToolBar.Active = true;
            diffToolBar.BrowseComboWidth = 300;
            diffToolBar.CanClose = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            diffToolBar.CanDockHostBottom = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            diffToolBar.CanDockHostLeft = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            diffToolBar.CanDockHostRight = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            diffToolBar.CanDockHostTop = ActiproSoftware.ComponentModel.DefaultableBoolean.True;
            diffToolBar.CanDrag = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            diffToolBar.CanFloat = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            diffToolBar.DockedRow = 2;
            diffToolBar.ExpanderWidth = 100;
            diffToolBar.HasOptionsButton = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            diffToolBar.RequiresFullRow = true;
            menuBar.Active = true;
            barButtonLink36.BeginAGroup = true;
            barButtonLink38.BeginAGroup = true;
            barPopupButtonLink3.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
            barButtonLink2,
            barButtonLink35,
            barButtonLink36,
            barButtonLink37,
            barButtonLink38});
            barPopupButtonLink3.DefaultText = "&File";
            barPopupButtonLink3.Text = "&File";
            barButtonLink31.BeginAGroup = true;
            barButtonLink32.BeginAGroup = true;
            barPopupButtonLink4.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
            barButtonLink29,
            barButtonLink30,
            barButtonLink31,
            barButtonLink32});
            barPopupButtonLink4.DefaultText = "&View";
            barPopupButtonLink4.Text = "&View";
            barButtonLink11.DefaultImage = ((System.Drawing.Image)(resources.GetObject("toolsFindRemoteDevicesBarButtonLink.DefaultImage")));
            barButtonLink11.DisplayStyle = ActiproSoftware.UIStudio.Bar.BarCommandLinkDisplayStyle.Image;
            barButtonLink11.Image = ((System.Drawing.Image)(resources.GetObject("toolsFindRemoteDevicesBarButtonLink.Image")));
            barButtonLink12.BeginAGroup = true;
            barButtonLink28.BeginAGroup = true;
            barButtonLink313.BeginAGroup = true;
            barButtonLink313.DefaultText = "Run Error Monitor";
            barButtonLink313.Text = "Run Error Monitor";
            barPopupButtonLink5.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
            barButtonLink11,
            barButtonLink12,
            barButtonLink28,
            barButtonLink34,
            barButtonLink313});
            barPopupButtonLink5.DefaultText = "&Tools";
            barPopupButtonLink5.Text = "&Tools";
            barPopupButtonLink6.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
            barExpanderButtonLink3});
            barPopupButtonLink6.DefaultText = "&Window";
            barPopupButtonLink6.Text = "&Window";
            barButtonLink39.BeginAGroup = true;
            barPopupButtonLink7.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
            barButtonLink39,
            barButtonLink41});
            barPopupButtonLink7.DefaultText = "&Help";
            barPopupButtonLink7.Text = "&Help";
            menuBar.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
            barPopupButtonLink3,
            barPopupButtonLink4,
            barPopupButtonLink5,
            barPopupButtonLink6,
            barPopupButtonLink7});
            barButtonLink44.BeginAGroup = true;
            barButtonLink46.BeginAGroup = true;
            barPopupButtonLink8.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
            barButtonLink42,
            barButtonLink43,
            barButtonLink44,
            barButtonLink45,
            barButtonLink46});
            barPopupButtonLink8.DefaultText = "&File";
            barPopupButtonLink8.Text = "&File";
            barButtonLink49.BeginAGroup = true;
            barButtonLink50.BeginAGroup = true;
            barPopupButtonLink9.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
            barButtonLink47,
            barButtonLink48,
            barButtonLink49,
            barButtonLink50});
            barPopupButtonLink9.DefaultText = "&View";
            barPopupButtonLink9.Text = "&View";
            barButtonLink51.DefaultImage = ((System.Drawing.Image)(resources.GetObject("toolsFindRemoteDevicesBarButtonLink2.DefaultImage")));
            barButtonLink51.DisplayStyle = ActiproSoftware.UIStudio.Bar.BarCommandLinkDisplayStyle.Image;
            barButtonLink51.Image = ((System.Drawing.Image)(resources.GetObject("toolsFindRemoteDevicesBarButtonLink2.Image")));
            barButtonLink52.BeginAGroup = true;
            barButtonLink53.BeginAGroup = true;
            barButtonLink55.BeginAGroup = true;
            barButtonLink55.DefaultText = "Run Error Monitor";
            barButtonLink55.Text = "Run Error Monitor";
            barPopupButtonLink10.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
            barButtonLink51,
            barButtonLink52,
            barButtonLink53,
            barButtonLink54,
            barButtonLink55});
            barPopupButtonLink10.DefaultText = "&Tools";
            barPopupButtonLink10.Text = "&Tools";
            barPopupButtonLink11.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
            barExpanderButtonLink4});
            barPopupButtonLink11.DefaultText = "&Window";
            barPopupButtonLink11.Text = "&Window";
            barButtonLink56.BeginAGroup = true;
            barPopupButtonLink12.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
            barButtonLink56,
            barButtonLink57});
            barPopupButtonLink12.DefaultText = "&Help";
            barPopupButtonLink12.Text = "&Help";
            menuBar.DefaultCommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
            barPopupButtonLink8,
            barPopupButtonLink9,
            barPopupButtonLink10,
            barPopupButtonLink11,
            barPopupButtonLink12});
            standardToolBar.Active = true;
            standardToolBar.CanClose = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            standardToolBar.CanDrag = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            standardToolBar.CanFloat = ActiproSoftware.ComponentModel.DefaultableBoolean.True;
            barButtonLink61.BeginAGroup = true;
            barButtonLink61.DefaultImage = ((System.Drawing.Image)(resources.GetObject("toolsFindRemoteDevicesBarButtonLink3.DefaultImage")));
            barButtonLink61.Image = ((System.Drawing.Image)(resources.GetObject("toolsFindRemoteDevicesBarButtonLink3.Image")));
            barButtonLink62.BeginAGroup = true;
            standardToolBar.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
            barButtonLink5,
            barButtonLink33,
            barButtonLink40,
            barButtonLink61,
            barButtonLink62,
            barButtonLink68});
            barButtonLink63.BeginAGroup = true;
            barButtonLink63.DefaultImage = ((System.Drawing.Image)(resources.GetObject("toolsFindRemoteDevicesBarButtonLink4.DefaultImage")));
            barButtonLink63.Image = ((System.Drawing.Image)(resources.GetObject("toolsFindRemoteDevicesBarButtonLink4.Image")));
            barButtonLink64.BeginAGroup = true;
            standardToolBar.DefaultCommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
            barButtonLink58,
            barButtonLink59,
            barButtonLink60,
            barButtonLink63,
            barButtonLink64,
            barButtonLink69});
            standardToolBar.DockedRow = 1;
            standardToolBar.FloatingLocation = new System.Drawing.Point(291, 190);
            standardToolBar.HasOptionsButton = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            standardToolBar.RequiresFullRow = true;
            this.pdeBarManager.DockableToolBars.Add(diffToolBar);
            this.pdeBarManager.DockableToolBars.Add(menuBar);
            this.pdeBarManager.DockableToolBars.Add(standardToolBar);
            this.pdeBarManager.DockableToolBarsCanClose = false;
            this.pdeBarManager.HostContainerControl = this;
            this.pdeBarManager.ImageList = this.barManagerImageList;
            this.pdeBarManager.PopupAnimation = ActiproSoftware.UIStudio.Bar.BarPopupAnimation.None;
            ActiproSoftware.UIStudio.Bar.VisualStudio2002BarRenderer visualStudio2002BarRenderer1 = new ActiproSoftware.UIStudio.Bar.VisualStudio2002BarRenderer();
            ActiproSoftware.Drawing.MultiColorLinearGradient multiColorLinearGradient7 = new ActiproSoftware.Drawing.MultiColorLinearGradient();
            multiColorLinearGradient7.Angle = 90F;
            multiColorLinearGradient7.IntermediateColors = new ActiproSoftware.Drawing.LinearGradientColorPosition[] {
            new ActiproSoftware.Drawing.LinearGradientColorPosition(System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(176)))), ((int)(((byte)(163))))), 0.5F)};
            multiColorLinearGradient7.RotationType = ActiproSoftware.Drawing.BackgroundFillRotationType.AboutCenter;
            multiColorLinearGradient7.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(189)))), ((int)(((byte)(178)))));
            visualStudio2002BarRenderer1.ToolBarDefaultOptionsButtonBackgroundFill = multiColorLinearGradient7;
            this.pdeBarManager.Renderer = visualStudio2002BarRenderer1;
            // 
            // barManagerImageList
            // 
            this.barManagerImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("barManagerImageList.ImageStream")));
            this.barManagerImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.barManagerImageList.Images.SetKeyName(0, "Diff.bmp");
            // 
            // barDockArea2
            // 
            this.barDockArea2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.barDockArea2.BarManager = this.pdeBarManager;
            this.barDockArea2.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockArea2.Location = new System.Drawing.Point(0, 0);
            this.barDockArea2.Margin = new System.Windows.Forms.Padding(2);
            this.barDockArea2.Name = "barDockArea2";
            this.barDockArea2.Size = new System.Drawing.Size(1068, 74);
            this.barDockArea2.TabIndex = 16;
            this.barDockArea2.TabStop = false;
            this.barDockArea2.Text = "Main ";
            // 
            // barDockArea3
            // 
            this.barDockArea3.BarManager = this.pdeBarManager;
            this.barDockArea3.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockArea3.Location = new System.Drawing.Point(1068, 74);
            this.barDockArea3.Margin = new System.Windows.Forms.Padding(2);
            this.barDockArea3.Name = "barDockArea3";
            this.barDockArea3.Size = new System.Drawing.Size(0, 704);
            this.barDockArea3.TabIndex = 17;
            this.barDockArea3.TabStop = false;
            // 
            // barDockArea1
            // 
            this.barDockArea1.BarManager = this.pdeBarManager;
            this.barDockArea1.Cursor = System.Windows.Forms.Cursors.SizeAll;
            this.barDockArea1.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockArea1.Location = new System.Drawing.Point(0, 74);
            this.barDockArea1.Margin = new System.Windows.Forms.Padding(2);
            this.barDockArea1.Name = "barDockArea1";
            this.barDockArea1.Size = new System.Drawing.Size(0, 704);
            this.barDockArea1.TabIndex = 19;
            this.barDockArea1.TabStop = false;
            // 
            // barDockArea4
            // 
            this.barDockArea4.BarManager = this.pdeBarManager;
            this.barDockArea4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockArea4.Location = new System.Drawing.Point(0, 778);
            this.barDockArea4.Margin = new System.Windows.Forms.Padding(2);
            this.barDockArea4.Name = "barDockArea4";
            this.barDockArea4.Size = new System.Drawing.Size(1068, 0);
            this.barDockArea4.TabIndex = 20;
            this.barDockArea4.TabStop = false;
            // 
            // toolWindowContainer1
            // 
            this.toolWindowContainer1.Dock = System.Windows.Forms.DockStyle.Left;
            this.toolWindowContainer1.DockManager = this.DockManagerPexDeviceEditor;
            this.toolWindowContainer1.Location = new System.Drawing.Point(0, 74);
            this.toolWindowContainer1.Name = "toolWindowContainer1";
            this.toolWindowContainer1.Size = new System.Drawing.Size(303, 680);
            this.toolWindowContainer1.TabIndex = 31;
            this.toolWindowContainer1.Controls.Add(this.ToolWindowDevicesFound);
            this.toolWindowContainer1.Controls.Add(this.ToolWindowOfflineMode);
            // 
            // PexDeviceEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1068, 778);
            this.Controls.Add(this.toolWindowContainer1);
            this.Controls.Add(this.appProgressForm);
            this.Controls.Add(this.barDockArea3);
            this.Controls.Add(this.barDockArea1);
            this.Controls.Add(this.barDockArea4);
            this.Controls.Add(this.barDockArea2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "PexDeviceEditor";
            this.Text = "BRITETOR PEX Device Editor";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)(this.DockManagerPexDeviceEditor)).EndInit();
            this.ToolWindowDevicesFound.ResumeLayout(false);
            this.ToolWindowOfflineMode.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pdeBarManager)).EndInit();
            this.ResumeLayout(false);

            
        }

        /// <summary>
        /// constructor
        /// </summary>
        public PexDeviceEditor()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // This runs after InitializeComponent because the dock manager does not exist before
            // then.
            DockManagerPexDeviceEditor.TabbedMdiMaximumTabExtent = 250;
            PdeInitialize();
        }

        /// <summary>
        /// This function will initializate the controls and bar manager for the GUI as well
        /// as the PEX Device database.
        /// </summary>
        private void PdeInitialize()
        {
            // The handler calls PecFormManager.Mgr, so it depends on the CreateSingleton call that
            // follows having succeeded.
            Application.ThreadExit += new EventHandler(Application_ThreadExit);

            // This must come before the DeviceOperationSelected call below, which reaches the
            // instance through PecFormManager.Mgr.
            EvriDex.PecFormManager.CreateSingleton(this,
                                                       DockManagerPexDeviceEditor,
                                                       "some.db",
                                                       appProgressForm,
                                                       deviceSelectorOffline,
                                                       deviceExplorer);

            EvriDex.PecBarCmdManager.CreateSingleton(pdeBarManager,
                                                         DockManagerPexDeviceEditor,
                                                         toolWindowContainer1,
                                                         ToolWindowDevicesFound,
                                                         ToolWindowOfflineMode);
            // This runs only after both singletons have been created from the controls above.
            deviceSelectorOffline.InitControlPropertiesFromDb();
            deviceExplorer.DeviceKeyList = PdeMgrFactory.GetFactory().DeviceManager.RemoteDeviceKeys;


            // Open generic PEX switch/bridge binary file.
            //
            DeviceOperations dOp = DeviceOperations.OpenBinFile;
            // The key is built for the generic device type with -1 as its second argument. The
            // assignments that follow set the type, family and PCI device id on it explicitly.
            PdeDeviceKey pdk = new PdeDeviceKey((int)PdeDeviceTypes.PexGeneric,
                                                -1);

            pdk.PdeDevType = PdeDeviceTypes.PexGeneric;
            pdk.DeviceFamily = PdeDeviceFamily.GenericDeviceFamily;
            pdk.PciDeviceId = -1;

            // If opening the file throws, the exception is logged and dropped, so construction of
            // the form still completes.
            try
            {
                PecFormManager.Mgr.DeviceOperationSelected(pdk,
                                                           dOp,
                                                           DeviceOperationUtil.GetOperationString(dOp),
                                                           PdeDeviceAccessMode.REMOTE,
                                                           null);
            }
            catch (Exception e)
            {
                PdeUtilities.PdeLogHandler.logger.logError("Error Opening Device File", e);
            }
        }

        private void Application_ThreadExit(object sender, EventArgs e)
        {
            // The managers are destroyed first, and the progress bar is disposed after them.
            PdeMgrFactory.DestroyMangers();
            PecFormManager.Mgr.ProgressBar.DisposeT();
            
        }

        #endregion

        /// <summary>
        /// This is the designer container that owns the dock manager, the bar manager and both
        /// image lists. Dispose checks it for null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DockManager DockManagerPexDeviceEditor;
        private ToolWindow ToolWindowDevicesFound;
        private ToolWindow ToolWindowOfflineMode;
        private System.Windows.Forms.ImageList ImageListDeviceExplorer;
        private EvriDex.PecDeviceSelector deviceSelectorOffline;
        private EvriDex.PecDeviceExplorer deviceExplorer;
        private EvriDex.PecProgressForm appProgressForm;
        private ActiproSoftware.UIStudio.Bar.BarDockArea barDockArea3;
        private ActiproSoftware.UIStudio.Bar.BarManager pdeBarManager;
        private ActiproSoftware.UIStudio.Bar.BarDockArea barDockArea2;
        private ActiproSoftware.UIStudio.Bar.BarDockArea barDockArea1;
        private ActiproSoftware.UIStudio.Bar.BarDockArea barDockArea4;
        private ActiproSoftware.UIStudio.Dock.ToolWindowContainer toolWindowContainer1;


        /// <summary>
        /// The bar manager uses this as its ImageList. It holds one key, "Diff.bmp".
        /// </summary>
        private System.Windows.Forms.ImageList barManagerImageList;



    }
}
