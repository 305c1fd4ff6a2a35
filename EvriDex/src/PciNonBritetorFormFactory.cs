using System;
using PdeDeviceLib;
using PdeManager;
using System.Windows.Forms;


namespace EvriDex
{
    /// <summary>
    /// A concrete form factory for the PCI devices that are not BRITETOR devices (PCI type 0
    /// and type 1 headers): they offer their PCI configuration registers only, on
    /// PecDeviceEditorForm with the non-BRITETOR configuration walker and no EEPROM column.
    /// </summary>
    public class PciNonBritetorFormFactory : PecFormFactory
    {
        // singleton of the non-BRITETOR form factory
        public static PciNonBritetorFormFactory SingletonInstance = new PciNonBritetorFormFactory();

        /// <summary>
        /// (Required method) Each deive form factory must implement a function to create a form class for the given device operation
        /// </summary>
        /// <param name="deviceKey">Device key to relate the form to a device</param>
        /// <param name="operation">The device operation for the form</param>
        /// <param name="mode">The device access mode: online or offline</param>
        /// <param name="formKey">The key to identify the form</param>
        /// <param name="offlineData">Data to fill the form if it is offline</param>
        /// <returns>The created form control for the given device operation</returns>
        public override PecUserFormControl CreateOperationControl(PdeDeviceKey deviceKey,
                                                                   DeviceOperations operation,
                                                                   PdeDeviceAccessMode mode,
                                                                   string formKey,
                                                                   object offlineData)
        {
            // Only one case assigns formControl and every other case throws, so setting FormKey
            // never sees null.
            PecUserFormControl formControl = null;
            switch (operation)
            {
                case DeviceOperations.RegistersPciConfiguration:
                {
                    // Both branches build a PecDeviceEditorForm with CONFIGURATION access. The
                    // table is then set up with HidableColumnTypeMask.EepromAddress.
                    if (mode == PdeDeviceAccessMode.OFFLINE)
                    {
                        // If the offline window's first control is not a PecDeviceSelector, the
                        // cast throws InvalidCastException.
                        object[,] dataForm = ((PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0]).OfflineData;

                        string[] regNames = new string[dataForm.GetLength(1)];
                        for (int i = 0; i < regNames.Length; i++)
                        {
                            // Entry 12 along the first dimension is cast to string. A value of
                            // another type throws InvalidCastException.
                            regNames[i] = (string)dataForm[12, i];
                        }
                        formControl = new PecDeviceEditorForm(deviceKey, mode, PdeRegisterAccessMode.CONFIGURATION, dataForm, regNames);
                    }
                    else
                    {
                        formControl = new PecDeviceEditorForm(deviceKey, mode, PdeRegisterAccessMode.CONFIGURATION, false);
                    }
                    ((PecDeviceEditorForm)formControl).InitializeTableInForm(operation, HidableColumnTypeMask.EepromAddress);
                    break;
                }
                // Memory mapped registers and every EEPROM operation also end here and throw.
                default:
                    throw new System.Exception("Device operation is not implemented.");
            }
            formControl.FormKey = formKey;
            return formControl;
        }
    }
}
