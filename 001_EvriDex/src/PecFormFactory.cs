namespace EvriDex
{
    using System;
    using System.Windows.Forms;

    using ActiproSoftware.UIStudio;
    using ActiproSoftware.UIStudio.Dock;
    using ActiproSoftware.UIStudio.Bar;
    using ActiproSoftware.UIStudio.Bar.Serialization;

    using PdeDeviceLib;
    using PdeDevice;
    using PdeManager;
    using PdeUtilities;
    using SerDesDll;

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
            PecUserFormControl opControl = null;

            switch (operation)
            {
                case DeviceOperations.PDE_CONSOLE:
                    opControl = new PecDeviceConsole();
                    break;
                case DeviceOperations.PDE_REMOTE:
                    opControl = new PecRemoteSearchForm();
                    break;
                case DeviceOperations.PDE_PROGRAM:
                    opControl = new PecProgramEeprom();
                    break;
                case DeviceOperations.PDE_OPENBIN:
                    opControl = new PecOpenBinForm();
                    break;
                case DeviceOperations.PDE_SETCHIPTYPE:
                    opControl = new PecSetChipTypeForm();
                    break;
                case DeviceOperations.PDE_TREEVIEW:
                    opControl = new PecTreeViewForm();
                    break;
                case DeviceOperations.PDE_GLOBAL_ERRORS:
                    opControl = new PecGlobalErrorsForm();
                    break;
                case DeviceOperations.PDE_PROBE_MODE:
                    opControl = new PecProbeModeSettings(deviceKey, mode);
                    break;
                case DeviceOperations.PDE_SERDESEYE:
                    if (deviceKey.DeviceFamily == PdeDeviceFamily.PDE_SCOUT ||
                        deviceKey.DeviceFamily == PdeDeviceFamily.PDE_VEGA2)
                    {
                        opControl = new PecScoutSerdesEyeForm(deviceKey, mode, null);
                    }
                    else if (deviceKey.DeviceFamily == PdeDeviceFamily.PDE_SIRIUS)
                    {
                        opControl = new PecSiriusSerDesEyePatternControl(deviceKey, mode, null);
                    }
                    else
                    {
                        opControl = new PecSerDesEyePatternControl(deviceKey, mode, null);
                    }
                    break;
                case DeviceOperations.PDE_ROW_OUTPUT:
                    opControl = new PecProbeRamOutput(offlineData);
                    break;
                default:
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
                case DeviceOperations.PDE_CSR_REGISTER:
                    if (mode == PdeDeviceAccessMode.PDE_DEVICE_MODE_OFFLINE)
                    {
                        PecDeviceSelector selector = (PecDeviceSelector)((Control)PecBarCmdManager.Singleton.OfflineDevicesToolWindow).Controls[0];
                        object[,] DevData = selector.OfflineData;
                        string[] devKeys = new string[DevData.GetLength(1)];
                        for (int i = 0; i < devKeys.Length; i++)
                            devKeys[i] = (string)DevData[12, i];
                        
                        opControl = new PecDeviceEditorForm(deviceKey, mode, PdeRegisterAccessMode.PDE_CSR_ACCESS, DevData, devKeys);
                    }
                    else
                    {
                      opControl = new PecDeviceEditorForm(deviceKey, mode, PdeRegisterAccessMode.PDE_CSR_ACCESS, true);
                    }
                    ((PecDeviceEditorForm)opControl).InitializeTableInForm(operation, HidableColumnTypeMask.Invalid);
                    break;

                case DeviceOperations.PDE_EEPROM:
                    if (mode == PdeDeviceAccessMode.PDE_DEVICE_MODE_OFFLINE)
                    {
                        PecDeviceSelector selector = (PecDeviceSelector)((Control)PecBarCmdManager.Singleton.OfflineDevicesToolWindow).Controls[0];
                        object[,] DevData = selector.OfflineData;
                        string[] devKeys = new string[DevData.GetLength(1)];
                        for (int i = 0; i < devKeys.Length; i++)
                            devKeys[i] = (string)DevData[12, i];

                        opControl = new PecDeviceEditorForm(deviceKey, mode, PdeRegisterAccessMode.PDE_EEPROM_ACCESS, DevData, devKeys);
                    }
                    else
                    {
                        opControl = new PecDeviceEditorForm(deviceKey, mode, PdeRegisterAccessMode.PDE_EEPROM_ACCESS, false);
            
                    }
                    ((PecDeviceEditorForm)opControl).InitializeTableInForm(operation, HidableColumnTypeMask.Invalid);
                    break;

                case DeviceOperations.PDE_FILE_APPEND:
                    opControl = new PecDeviceEditorForm(deviceKey, mode, PdeRegisterAccessMode.PDE_REGISTER_READ_ONLY, false);
                    ((PecDeviceEditorForm)opControl).InitializeTableInForm(operation, HidableColumnTypeMask.Invalid);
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
                case PdeDeviceFamily.PDE_ATHENA:
                case PdeDeviceFamily.PDE_DAPHNE:
                case PdeDeviceFamily.PDE_ARTEMIS:
                case PdeDeviceFamily.PDE_SIRIUS:
                case PdeDeviceFamily.PDE_ARTEMISLITE:
                case PdeDeviceFamily.PDE_SCOUT:
                case PdeDeviceFamily.PDE_SCOUT_BEAST2:
                case PdeDeviceFamily.PDE_VEGA2:
                pecFormFactory = AltairFormFactory.SingletonInstance;
                break;

                case PdeDeviceFamily.PDE_PEX:
                pecFormFactory = PexGenericFormFactory.SingletonInstance;
                break;

                case PdeDeviceFamily.PDE_VEGA3:
                pecFormFactory=VegaFormFactory.SingletonInstance;
                break;

                case PdeDeviceFamily.PDE_VEGA3LITE:
                pecFormFactory = VegaLiteFormFactory.SingletonInstance;
                break;

                case PdeDeviceFamily.PDE_PBRIDGE:
                pecFormFactory = PbridgeFormFactory.SingletonInstance;
                break;

                case PdeDeviceFamily.PDE_PEX8111:
                pecFormFactory = Pex8111FormFactory.SingletonInstance;
                break;

                case PdeDeviceFamily.PDE_NON_BRITETOR_PCIE_PBRIDGE:
                case PdeDeviceFamily.PDE_NON_BRITETOR_PCIE_SWITCH:
                pecFormFactory = PciNonBritetorFormFactory.SingletonInstance;
                break;

                default:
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
