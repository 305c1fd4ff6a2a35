namespace EvriDex
{
    using System;
    using System.Windows.Forms;

    using ActiproSoftware.UIStudio;
    using ActiproSoftware.UIStudio.Dock;
    using ActiproSoftware.UIStudio.Bar;
    using ActiproSoftware.UIStudio.Bar.Serialization;

    using PdeDeviceLib;
    using PdeManager;
    using PdeUtilities;

    // Generic device block
    public class PexGenericFormFactory : PecFormFactory
    {    
        /// <summary>
        /// Singleton instance of this class.
        /// </summary>
        public static PexGenericFormFactory SingletonInstance = new PexGenericFormFactory();

        /// <summary>
        /// Creates the control for the given generic device operation.
        /// </summary>
        public override PecUserFormControl CreateOperationControl(PdeDeviceKey deviceKey, 
                                                                  DeviceOperations operation, 
                                                                  PdeDeviceAccessMode mode,
                                                                  string formKey,
                                                                  object offlineData)
        {
            // Every case either assigns opControl or throws, so it is never null when FormKey is
            // set below.
            PecUserFormControl opControl = null;

            switch (operation)
            {
                case DeviceOperations.DeviceConsole:
                    opControl = new PecDeviceConsole(PdeMgrFactory.GetFactory().DeviceManager.GetDevice(deviceKey, mode));
                    break;
                case DeviceOperations.SearchRemoteDevices:
                    opControl = new PecRemoteSearchForm();
                    break;
                case DeviceOperations.ProgramEeprom:
                    opControl = new PecProgramEeprom();
                    break;
                case DeviceOperations.OpenBinFile:
                    opControl = new PecOpenBinForm();
                    break;
                case DeviceOperations.SetChipType:
                    opControl = new PecSetChipTypeForm();
                    break;
                case DeviceOperations.TreeView:
                    opControl = new PecTreeViewForm();
                    break;
                case DeviceOperations.GlobalErrorMon:
                    opControl = new PecGlobalErrorsForm();
                    break;
                case DeviceOperations.ConfigureProbeMode:
                    // a probe configuration file (.prb) opened off-line
                    if (offlineData != null)
                    {
                        // Off-line data for probe mode must be a Dictionary<string, object>; any
                        // other type throws InvalidCastException. The form is filled from that
                        // data only on this path.
                        opControl = new PecProbeModeSettings(deviceKey, mode, (System.Collections.Generic.Dictionary<string, object>)offlineData);
                        ((PecProbeModeSettings)opControl).FillForm();
                    }
                    else
                    {
                        opControl = new PecProbeModeSettings(deviceKey, mode);
                    }
                    break;
                case DeviceOperations.SerdesEyeWidth:
                    // offlineData: an eye diagram file (.eye) opened off-line, drawn by the screen
                    if (deviceKey.DeviceFamily == PdeDeviceFamily.CygnusDeviceFamily ||
                        deviceKey.DeviceFamily == PdeDeviceFamily.Draco2DeviceFamily)
                    {
                        // A null offlineData casts to a null list, so the same call serves on-line
                        // use. A non-null value of another type throws InvalidCastException.
                        opControl = new PecScoutSerdesEyeForm(deviceKey, mode, (System.Collections.Generic.List<object>)offlineData);
                    }
                    else if (deviceKey.DeviceFamily == PdeDeviceFamily.SiriusDeviceFamily)
                    {
                        opControl = new PecSiriusSerDesEyePatternControl(deviceKey, mode, (System.Collections.Generic.List<object>)offlineData);
                    }
                    else
                    {
                        opControl = new PecSerDesEyePatternControl(deviceKey, mode, (System.Collections.Generic.List<object>)offlineData);
                    }
                    break;
                case DeviceOperations.ProbeOutputTrace:
                    // Passed through without a cast; the trace form interprets it.
                    opControl = new PecProbeRamOutput(offlineData);
                    break;
                default:
                    // Operations not listed here are refused, so a new generic operation needs a
                    // case here.
                    throw new Exception("Device operation is not implemented.");
            }

            // Update the form key.
            opControl.FormKey = formKey;

            return opControl;
        } // CreateOperationControl
    } // end of class (class hierarchy) PexGenericFormFactory

    // Vega Device block
    public class VegaFormFactory : PecFormFactory
    {
        /// <summary>
        /// Singleton instance of this class.
        /// </summary>
        public static VegaFormFactory SingletonInstance = new VegaFormFactory();

        /// <summary>
        /// In this particular implementation, the factory returns
        /// PecDeviceEditorForm for every supported operation
        /// </summary>
        public override PecUserFormControl CreateOperationControl(PdeDeviceKey deviceKey,
                                                                  DeviceOperations operation,
                                                                  PdeDeviceAccessMode mode,
                                                                  string formKey,
                                                                  object offlineData)

        {
            PecUserFormControl opControl = null;

            switch (operation)
            {
                case DeviceOperations.RegistersPciConfiguration:
                case DeviceOperations.RegistersMemoryMapped:
                    if (mode == PdeDeviceAccessMode.OFFLINE)
                    {
                        // The off-line tool window's first child must be the PecDeviceSelector;
                        // otherwise the cast throws.
                        PecDeviceSelector selector = (PecDeviceSelector)((Control)PecBarCmdManager.Singleton.OfflineDevicesToolWindow).Controls[0];
                        object[,] DevData = selector.OfflineData;
                        string[] devKeys = new string[DevData.GetLength(1)];
                        // Each column of OfflineData is one device, and row 12 of that column is
                        // read as its key string. A non-string in row 12 throws
                        // InvalidCastException.
                        for (int i = 0; i < devKeys.Length; i++)
                            devKeys[i] = (string)DevData[12, i];
                        
                        // The same editor serves both operations; only the register access mode
                        // differs.
                        opControl = new PecDeviceEditorForm(deviceKey, mode, (operation == DeviceOperations.RegistersPciConfiguration ? PdeRegisterAccessMode.CONFIGURATION : PdeRegisterAccessMode.MEMORY_MAP), DevData, devKeys);
                    }
                    else
                    {
                      opControl = new PecDeviceEditorForm(deviceKey, mode, (operation == DeviceOperations.RegistersPciConfiguration ? PdeRegisterAccessMode.CONFIGURATION : PdeRegisterAccessMode.MEMORY_MAP), true);
                    }
                    ((PecDeviceEditorForm)opControl).InitializeTableInForm(operation, HidableColumnTypeMask.Invalid);
                    break;

                case DeviceOperations.EepromEditor:
                    // off-line from a register dump (.txt); an EEPROM image (.bin) is read into the device
                    if (mode == PdeDeviceAccessMode.OFFLINE &&
                        ((PecDeviceSelector)((Control)PecBarCmdManager.Singleton.OfflineDevicesToolWindow).Controls[0]).OfflineData != null)
                    {
                        PecDeviceSelector selector = (PecDeviceSelector)((Control)PecBarCmdManager.Singleton.OfflineDevicesToolWindow).Controls[0];
                        object[,] DevData = selector.OfflineData;
                        string[] devKeys = new string[DevData.GetLength(1)];
                        for (int i = 0; i < devKeys.Length; i++)
                            devKeys[i] = (string)DevData[12, i];

                        opControl = new PecDeviceEditorForm(deviceKey, mode, PdeRegisterAccessMode.EEPROM, DevData, devKeys);
                    }
                    else
                    {
                        // Also reached off-line when the selector holds no data, so the editor
                        // then opens without a register table from a file.
                        opControl = new PecDeviceEditorForm(deviceKey, mode, PdeRegisterAccessMode.EEPROM, false);
            
                    }
                    ((PecDeviceEditorForm)opControl).InitializeTableInForm(operation, HidableColumnTypeMask.Invalid);
                    break;

                case DeviceOperations.EepromConfiguration:
                    // off-line: the registers of the image (.bin), which the EEPROM walker reads
                    opControl = new PecDeviceEditorForm(deviceKey, mode, (mode == PdeDeviceAccessMode.OFFLINE ? PdeRegisterAccessMode.EEPROM : PdeRegisterAccessMode.MEMORY_MAP), false);
                    ((PecDeviceEditorForm)opControl).InitializeTableInForm(operation, HidableColumnTypeMask.Invalid);
                    break;

                // offered by the system tree view for this family
                case DeviceOperations.AHBMemoryMappedInterface:
                    opControl = new PecAHBMmapWriteForm(deviceKey);
                    break;

                default:
                    throw new Exception("Device operation is not implemented.");
            }

            // Update the form key.
            opControl.FormKey = formKey;

            return opControl;
        } // CreateOperationControl
    } // class VegaFormFactory


    /// <summary>
    /// Factory of forms. It provides a clean way for the form manager to instanciate 
    /// the correct form for a device type/device operation without embedding any 
    /// device knowledge.
    /// </summary>
    public abstract class PecFormFactory
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        protected PecFormFactory()
        {
            //! nop
        }

        /// <summary>
        /// Return a FormFactory depending on the target device family.
        /// Device managers are created for a specific family of PCIeSW.
        /// </summary>
        /// <param name="deviceKey">Key representing the target device.</param>
        /// <returns>A device manager for the given device.</returns>
        public static PecFormFactory GetFormFactory(PdeDeviceKey deviceKey)
        {
            PecFormFactory pecFormFactory = null;
            PdeDeviceFamily Device_Family = deviceKey.DeviceFamily;
            switch (Device_Family)
            {
                // These eight families all share the Altair factory; a family with no case here
                // throws below.
                case PdeDeviceFamily.AltairDeviceFamily:
                case PdeDeviceFamily.AltairXLDeviceFamily:
                case PdeDeviceFamily.DenebDeviceFamily:
                case PdeDeviceFamily.SiriusDeviceFamily:
                case PdeDeviceFamily.MiraDeviceFamily:
                case PdeDeviceFamily.CygnusDeviceFamily:
                case PdeDeviceFamily.DracoDeviceFamily:
                case PdeDeviceFamily.Draco2DeviceFamily:
                // Factories are shared singletons, so every call for a family returns the same
                // instance.
                pecFormFactory = AltairFormFactory.SingletonInstance;
                break;

                case PdeDeviceFamily.GenericDeviceFamily:
                pecFormFactory = PexGenericFormFactory.SingletonInstance;
                break;

                case PdeDeviceFamily.VegaDeviceFamily:
                pecFormFactory=VegaFormFactory.SingletonInstance;
                break;

                case PdeDeviceFamily.VegaLiteDeviceFamily:
                pecFormFactory = VegaLiteFormFactory.SingletonInstance;
                break;

                case PdeDeviceFamily.PbridgeDeviceFamily:
                pecFormFactory = PbridgeFormFactory.SingletonInstance;
                break;

                case PdeDeviceFamily.SlcBridgeDeviceFamily:
                pecFormFactory = Pex8111FormFactory.SingletonInstance;
                break;

                // PCI type 0 and type 1 devices share one factory.
                case PdeDeviceFamily.PciType1DeviceFamily:
                case PdeDeviceFamily.PciType0DeviceFamily:
                pecFormFactory = PciNonBritetorFormFactory.SingletonInstance;
                break;

                default:
                // The message reports the PCI device ID in hex, not the family that was rejected.
                throw new PdeUnknownDeviceException("Invalid device type: " + deviceKey.PciDeviceId.ToString("X"));
            }

            return pecFormFactory;
        }

        /// <summary>
        /// Creates and returns a control used to present the UI related to rendering the given operation.
        /// </summary>
        /// <param name="deviceKey">Key representing the target device.</param>
        /// <param name="operation">Operation to create form control for.</param>
        /// <param name="mode">Device Access Mode (PDE_DEVICE_MODE_ONLINE/OFFLINE).</param>
        /// <returns>A control integrating all the UI wrapping the given operation.</returns>
        public abstract PecUserFormControl CreateOperationControl(PdeDeviceKey deviceKey, 
                                                                   DeviceOperations operation, 
                                                                   PdeDeviceAccessMode mode,
                                                                   string formKey,
                                                                   object offlineData);
    } // end of class PecFormFactory

 
}
