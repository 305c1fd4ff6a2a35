// Classes that the code of 001 and 007 uses but that are not written yet: each is declared
// with the members its callers use, so that the code compiles, and its constructor throws
// NotImplementedException. The issues that make their jobs work replace them with real ones.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using ActiproSoftware.UIStudio.Bar;

using PdeDeviceLib;
using PdeManager;
using PdeUtilities;

namespace EvriDex
{
    #region Screens
    /// <summary>
    /// Editor of the registers of a fixed-address device (memory mapped, EEPROM).
    /// </summary>
    public class PecDeviceEditorForm : PecUserFormControl
    {
        public PecDeviceEditorForm(PdeDeviceKey Key, PdeDeviceAccessMode devMode, PdeRegisterAccessMode regMode, bool continueWalkOnTimeout)
        {
            throw new NotImplementedException();
        }

        public PecDeviceEditorForm(PdeDeviceKey Key, PdeDeviceAccessMode devMode, PdeRegisterAccessMode regMode, object[,] data, string[] regNames)
        {
            throw new NotImplementedException();
        }

        public PdeDeviceKey ControlDeviceKey
        {
            get { throw new NotImplementedException(); }
        }

        public void InitializeTableInForm(DeviceOperations operation, HidableColumnTypeMask mask)
        {
            throw new NotImplementedException();
        }

        public List<PdeDevRegister> SaveRegisterList()
        {
            throw new NotImplementedException();
        }

        public void HandleWriteButtonClicked(DataGridViewCellEventArgs e)
        {
            throw new NotImplementedException();
        }

        public void HandleReadButtonClicked(DataGridViewCellEventArgs e)
        {
            throw new NotImplementedException();
        }

        public void HandleExpandCheckChange(DataGridViewCellEventArgs e)
        {
            throw new NotImplementedException();
        }

        public void HandleValueChange(DataGridViewCellEventArgs e)
        {
            throw new NotImplementedException();
        }

        public void HandleValueChangeRealTime(DataGridViewCellEventArgs e)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Diff of two fixed-address EEPROMs (files or device).
    /// </summary>
    public class PecDeviceDiffForm : PecUserFormControl
    {
        public PecDeviceDiffForm(PdeDeviceKey key0, PdeDeviceAccessMode mode0, PdeDeviceKey key1, PdeDeviceAccessMode mode1, object offlineData)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Diff of two variable-address EEPROMs (files or device).
    /// </summary>
    public class PecAltairEepromDiffForm : PecUserFormControl
    {
        public PecAltairEepromDiffForm(PdeDeviceKey key0, PdeDeviceAccessMode mode0, PdeDeviceKey key1, PdeDeviceAccessMode mode1, object offlineData)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Probe mode settings of a device.
    /// </summary>
    public class PecProbeModeSettings : PecUserFormControl
    {
        public PecProbeModeSettings(PdeDeviceKey deviceKey, PdeDeviceAccessMode mode)
        {
            throw new NotImplementedException();
        }

        public PecProbeModeSettings(PdeDeviceKey deviceKey, PdeDeviceAccessMode mode, Dictionary<string, object> settings)
        {
            throw new NotImplementedException();
        }

        public void FillForm()
        {
            throw new NotImplementedException();
        }

        public void SaveProbeConfig(string fileName)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// SerDes eye pattern of a device.
    /// </summary>
    public class PecSerDesEyePatternControl : PecUserFormControl
    {
        public PecSerDesEyePatternControl(PdeDeviceKey deviceKey, PdeDeviceAccessMode mode, List<object> eyeData)
        {
            throw new NotImplementedException();
        }

        public void OpenEyeDiagram()
        {
            throw new NotImplementedException();
        }

        public bool IsWaveDrawn()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// SerDes eye pattern of a Sirius device.
    /// </summary>
    public class PecSiriusSerDesEyePatternControl : PecUserFormControl
    {
        public PecSiriusSerDesEyePatternControl(PdeDeviceKey deviceKey, PdeDeviceAccessMode mode, List<object> eyeData)
        {
            throw new NotImplementedException();
        }

        public void OpenEyeDiagram()
        {
            throw new NotImplementedException();
        }

        public bool IsWaveDrawn()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// SerDes eye pattern of a Scout device.
    /// </summary>
    public class PecScoutSerdesEyeForm : PecUserFormControl
    {
        public PecScoutSerdesEyeForm(PdeDeviceKey deviceKey, PdeDeviceAccessMode mode, List<object> eyeData)
        {
            throw new NotImplementedException();
        }

        public void OpenEyeDiagram()
        {
            throw new NotImplementedException();
        }

        public bool IsWaveDrawn()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Search of remote hosts and I2C ports for devices.
    /// </summary>
    public class PecRemoteSearchForm : PecUserFormControl
    {
        public PecRemoteSearchForm()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Programming of a device's EEPROM from a file.
    /// </summary>
    public class PecProgramEeprom : PecUserFormControl
    {
        public PecProgramEeprom()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The errors found by the global error monitor.
    /// </summary>
    public class PecGlobalErrorsForm : PecUserFormControl
    {
        public PecGlobalErrorsForm()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Screens of PCI devices that are not BRITETOR devices.
    /// </summary>
    public class PciNonBritetorFormFactory : PecFormFactory
    {
        public static PciNonBritetorFormFactory SingletonInstance
        {
            get { throw new NotImplementedException(); }
        }

        public PciNonBritetorFormFactory()
        {
            throw new NotImplementedException();
        }

        public override PecUserFormControl CreateOperationControl(PdeDeviceKey deviceKey, DeviceOperations operation,
            PdeDeviceAccessMode mode, string formKey, object offlineData)
        {
            throw new NotImplementedException();
        }
    }
    #endregion Screens

    #region Dialogs and helper windows
    /// <summary>
    /// Choice of a device type or device found, e.g. the target device of an EEPROM image.
    /// </summary>
    public class PecEepromBrowseDialog : Form
    {
        public PecEepromBrowseDialog()
        {
            throw new NotImplementedException();
        }

        public string Title { get; set; }
        public bool ShowOfflineDevices { get; set; }
        public PdeDeviceAccessType DevAccessType { get; set; }
        public bool HideEepromsWithVariableAddressing { get; set; }

        public PdeDeviceKey SelectedDevice
        {
            get { throw new NotImplementedException(); }
        }

        public DialogResult ShowEepromDailog()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Viewer of a register's documentation page and of the user manual.
    /// </summary>
    public class PecBrowserForm : Form
    {
        public PecBrowserForm()
        {
            throw new NotImplementedException();
        }

        public void DisplayDoc(string title, string url)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Hover window of the system tree view with the details of a device.
    /// </summary>
    public class PdeTreePopup
    {
        public PdeTreePopup()
        {
            throw new NotImplementedException();
        }

        public int PopupWidth { get; set; }
        public int PopupHeight { get; set; }

        public void ShowPopup(string title, PdeNameValuePair[] info, int x, int y)
        {
            throw new NotImplementedException();
        }

        public void HidePopup()
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// The About box.
    /// </summary>
    public class PecAboutBox : Form
    {
        public PecAboutBox()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Strings shown by the tool bars.
    /// </summary>
    public static class PdeResources
    {
        public static string NtPortSet
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// Asks the user for one value.
    /// </summary>
    public class PecInputDialog : Form
    {
        public PecInputDialog()
        {
            throw new NotImplementedException();
        }

        public string Title { get; set; }
        public string Prompt { get; set; }
        public bool DialogCancelled { get; set; }
        public string ReturnValue { get; set; }
    }

    /// <summary>
    /// Entry of the AHB registers to add to the EEPROM register list.
    /// </summary>
    public class PecProgramAHBInterfacePopup : Form
    {
        public PecProgramAHBInterfacePopup(PecRegSelectorList regSelectorList, PdeDeviceProxy device)
        {
            throw new NotImplementedException();
        }
    }
    #endregion Dialogs and helper windows

    #region Parts of screens
    /// <summary>
    /// Table of device keys.
    /// </summary>
    public class PecDeviceKeyTable : UserControl
    {
        public enum ColumnType
        {
            ExpandButton,
            DeviceId,
            VendorId,
            Revision,
            Bus,
            Function,
            Slot,
            BritetorChipType,
            Mode,
            Invalid
        }

        public PecDeviceKeyTable()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Button cell of the register tables, drawn like PecButton.
    /// </summary>
    public class PecGridViewButtonCell : DataGridViewButtonCell
    {
        public delegate void InvalidateButtonArea();

        public event InvalidateButtonArea ButtonInvalidate
        {
            add { throw new NotImplementedException(); }
            remove { throw new NotImplementedException(); }
        }

        public PecGridViewButtonCell()
        {
            throw new NotImplementedException();
        }

        public Color ButtonBackColor { get; set; }
        public Color BorderColor { get; set; }
        public Color ButtonHoverBackColor { get; set; }
        public Color TextColor { get; set; }
        public string ButtonText { get; set; }
        public bool DummyButton { get; set; }
    }

    /// <summary>
    /// Link cell of the register tables (the register's documentation).
    /// </summary>
    public class PecGridViewLinkCell : DataGridViewLinkCell
    {
        public PecGridViewLinkCell(string text)
        {
            throw new NotImplementedException();
        }

        public Font CellFont { get; set; }
    }

    /// <summary>
    /// Button cell with an up arrow.
    /// </summary>
    public class DataGridViewImageButtonUpCell : DataGridViewImageButtonCell
    {
        public DataGridViewImageButtonUpCell()
            : base(false)
        {
            throw new NotImplementedException();
        }

        public DataGridViewImageButtonUpCell(bool isDummyButton)
            : base(isDummyButton)
        {
            throw new NotImplementedException();
        }

        public override void LoadImages()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Button cell with a down arrow.
    /// </summary>
    public class DataGridViewImageButtonDownCell : DataGridViewImageButtonCell
    {
        public DataGridViewImageButtonDownCell()
            : base(false)
        {
            throw new NotImplementedException();
        }

        public DataGridViewImageButtonDownCell(bool isDummyButton)
            : base(isDummyButton)
        {
            throw new NotImplementedException();
        }

        public override void LoadImages()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// List of the devices found to pick a target device from.
    /// </summary>
    public class PecRemoteDeviceList : UserControl
    {
        public enum SelectedPciDeviceType
        {
            AllPciDevices,
            AllBritetorDevices
        }

        public PecRemoteDeviceList()
        {
            throw new NotImplementedException();
        }

        public PdeDeviceKey[] DeviceKeyList { get; set; }
        public SelectedPciDeviceType SelectedDeviceType { get; set; }
        public bool CheckForEeprom { get; set; }
        public bool DisableForVariableAddressing { get; set; }
        public bool EnableDevSelector { get; set; }
        public Font ItemFont { get; set; }
        public Font SelectedItemFont { get; set; }

        public PdeDeviceKey SelectedDeviceKey
        {
            get { throw new NotImplementedException(); }
        }

        public void SelectDeviceType(SelectedPciDeviceType type)
        {
            throw new NotImplementedException();
        }

        public void SelectItem(PdeDeviceKey key)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Editor of the header of a variable-address EEPROM.
    /// </summary>
    public class PecEepromHeader : PecUserControlBase
    {
        public delegate void HeaderValueChanged();

        public event HeaderValueChanged HeaderChanged
        {
            add { throw new NotImplementedException(); }
            remove { throw new NotImplementedException(); }
        }

        public PecEepromHeader()
        {
            throw new NotImplementedException();
        }

        public byte[] HeaderData { get; set; }
        public bool FormatByteEnabled { get; set; }
        public byte EepromFormat { get; set; }
        public PdeDeviceFamily DevFamily { get; set; }
    }

    /// <summary>
    /// Row of the register list of the EEPROM editor.
    /// </summary>
    public class PecRegSelectorRow : DataGridViewRow
    {
        public PecRegSelectorRow(PdeDevRegister register, bool docEnabled)
        {
            throw new NotImplementedException();
        }

        public PdeDevRegister RowRegister { get; set; }
        public PecRegSelectorRow ParentRegisterRow { get; set; }
        public bool IsRegisterRow { get; set; }
        public bool IsStationRegister { get; set; }
        public uint AbsoluteAddress { get; set; }
        public int Port { get; set; }

        public void CreateRegisterRow(uint address)
        {
            throw new NotImplementedException();
        }

        public void ExpandTable(object caller, int Column, int Row)
        {
            throw new NotImplementedException();
        }

        public void CollapseTable(object caller, int Column, int Row)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Row of PecRegisterDetailsTable.
    /// </summary>
    public class PecDeviceEditorRow : DataGridViewRow
    {
        public PecDeviceEditorRow()
        {
            throw new NotImplementedException();
        }

        public PdeDevRegister Register { get; set; }
        public PecDeviceEditorRow ParentRegisterRow { get; set; }
        public bool IsRegisterRow { get; set; }
        public bool Dirty { get; set; }
        public bool Modified { get; set; }

        public void CollapseTable(object caller, int Column, int Row)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Label with a gradient background.
    /// </summary>
    public class PecGradientLabel : Label
    {
        public PecGradientLabel()
        {
            throw new NotImplementedException();
        }

        public Color GradientColorTwo { get; set; }
        public LinearGradientMode GradientMode { get; set; }
        public new Border3DStyle BorderStyle { get; set; }
    }

    /// <summary>
    /// Grid of the lane status screen.
    /// </summary>
    public class PecLaneStatusGrid : UserControl
    {
        public PecLaneStatusGrid()
        {
            throw new NotImplementedException();
        }

        public DataGridView StatusGridView
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// Receiver equalisation status tab of the Eq status screen.
    /// </summary>
    public class PecRxEqStatusForm : PecUserControlBase
    {
        public PecRxEqStatusForm()
        {
            throw new NotImplementedException();
        }

        public void InitializeForm(PdeDeviceProxy device)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Transmitter equalisation data tab of the Eq status screen.
    /// </summary>
    public class PecTxEqDataForm : PecUserControlBase
    {
        public PecTxEqDataForm()
        {
            throw new NotImplementedException();
        }

        public void InitializeForm(PdeDeviceProxy device)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Entry of AHB memory-mapped writes.
    /// </summary>
    public class PecAHBProgramInterface : UserControl
    {
        public PecAHBProgramInterface()
        {
            throw new NotImplementedException();
        }

        public void InitializeForm(PecUserFormControl parentForm, DeviceOperations operation, PdeDeviceProxy device)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Timer shown by PecTimerWidgetControl.
    /// </summary>
    public class PecTimerWidget : Control
    {
        public PecTimerWidget()
        {
            throw new NotImplementedException();
        }

        public void StartTimer()
        {
            throw new NotImplementedException();
        }
    }
    #endregion Parts of screens

    #region Tool bar
    /// <summary>
    /// Raised by a port button of the standard tool bar when it is clicked.
    /// </summary>
    public delegate void LinkIndexChanged(BarButtonLink link);

    /// <summary>
    /// A port button of the standard tool bar.
    /// </summary>
    public class CheckablePortButton : BarButtonCommand
    {
        public event LinkIndexChanged IndexChanged
        {
            add { throw new NotImplementedException(); }
            remove { throw new NotImplementedException(); }
        }

        public CheckablePortButton(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
            throw new NotImplementedException();
        }
    }
    #endregion Tool bar

    #region Device access
    /// <summary>
    /// Runs the commands typed into the device console.
    /// </summary>
    public class PdeDeviceConsoleMgr
    {
        public PdeDeviceConsoleMgr(PdeDeviceAccessMode mode, bool echo, bool prompt, object device)
        {
            throw new NotImplementedException();
        }

        public string OutputData
        {
            get { throw new NotImplementedException(); }
        }

        public void RunCommand(string command)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Reads and writes one setting of a device.
    /// </summary>
    public abstract class PecDeviceOperator
    {
        /// <summary>
        /// Where the setting stands in the device.
        /// </summary>
        protected struct OperatorRegParams
        {
            public uint regAddr;
        }

        protected OperatorRegParams RegParams;

        /// <summary>
        /// Port whose register the next GetOperatorValue / SetOperatorValue reaches.
        /// </summary>
        protected int Port;

        protected PecDeviceOperator(PecOperatorType type)
        {
            throw new NotImplementedException();
        }

        protected uint GetOperatorValue(PdeDeviceProxy device)
        {
            throw new NotImplementedException();
        }

        protected void SetOperatorValue(PdeDeviceProxy device, uint value)
        {
            throw new NotImplementedException();
        }

        public abstract void Apply(PdeDeviceProxy device, object value);

        public abstract object Reflect(PdeDeviceProxy device);
    }
    /// <summary>
    /// Watches the devices for errors in the background (global error monitoring).
    /// </summary>
    public class GlobalErrorMonitorThread
    {
        public GlobalErrorMonitorThread()
        {
            throw new NotImplementedException();
        }

        public static GlobalErrorMonitorThread GetInstance()
        {
            throw new NotImplementedException();
        }

        public void Start()
        {
            throw new NotImplementedException();
        }

        public void Stop()
        {
            throw new NotImplementedException();
        }
    }
    #endregion Device access
}
