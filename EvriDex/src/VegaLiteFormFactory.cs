using System;
using PdeDeviceLib;
using PdeManager;
using System.Windows.Forms;


namespace EvriDex
{
    /// <summary>
    /// A concrete form factory for the VegaLite device
    /// </summary>
    public class VegaLiteFormFactory : PecFormFactory
    {
        // singleton of the VegaLite form factory
        public static VegaLiteFormFactory SingletonInstance = new VegaLiteFormFactory();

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
            PecUserFormControl formControl = null;
            switch (operation)
            {
                case DeviceOperations.EepromEditor:
                {
                    if (mode == PdeDeviceAccessMode.OFFLINE)
                    {
                        // Row 12 of the offline table is read as each column's register name. Too
                        // few rows or a non-string cell throws.
                        object[,] dataForm = ((PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0]).OfflineData;

                        string[] regNames = new string[dataForm.GetLength(1)];
                        for (int i = 0; i < regNames.Length; i++)
                        {
                            regNames[i] = (string)dataForm[12,i];
                        }
                        formControl = new PecDeviceEditorForm(deviceKey, mode, PdeRegisterAccessMode.EEPROM, dataForm, regNames);
                    }
                    else
                    {
                        formControl = new PecDeviceEditorForm(deviceKey, mode, PdeRegisterAccessMode.EEPROM, true);
                    }
                    ((PecDeviceEditorForm)formControl).InitializeTableInForm(operation, HidableColumnTypeMask.Invalid);
                    break;
                }
                // Both register views share one form. The operation selects CONFIGURATION or
                // MEMORY_MAP access.
                case DeviceOperations.RegistersPciConfiguration:
                case DeviceOperations.RegistersMemoryMapped:
                {
                    if (mode == PdeDeviceAccessMode.OFFLINE)
                    {
                        object[,] dataForm = ((PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0]).OfflineData;

                        string[] regNames = new string[dataForm.GetLength(1)];
                        for (int i = 0; i < regNames.Length; i++)
                        {
                            regNames[i] = (string)dataForm[12, i];
                        }
                        formControl = new PecDeviceEditorForm(deviceKey, mode, (operation == DeviceOperations.RegistersPciConfiguration ? PdeRegisterAccessMode.CONFIGURATION : PdeRegisterAccessMode.MEMORY_MAP), dataForm, regNames);
                    }
                    else
                    {
                        formControl = new PecDeviceEditorForm(deviceKey, mode, (operation == DeviceOperations.RegistersPciConfiguration ? PdeRegisterAccessMode.CONFIGURATION : PdeRegisterAccessMode.MEMORY_MAP), false);
                    }
                    ((PecDeviceEditorForm)formControl).InitializeTableInForm(operation, HidableColumnTypeMask.Invalid);
                    break;
                }
                case DeviceOperations.EepromConfiguration:
                {                   
                    // EEPROM configuration uses the same editor form as the register views, with
                    // EEPROM access.
                    formControl = new PecDeviceEditorForm(deviceKey, mode, PdeRegisterAccessMode.EEPROM, false);
                    ((PecDeviceEditorForm)formControl).InitializeTableInForm(operation, HidableColumnTypeMask.Invalid);
                    break;
                }
                // Operations not listed are rejected, so FormKey is never set on a null form.
                default:
                    throw new System.Exception("Device operation is not implemented.");
            }
            formControl.FormKey = formKey;
            return formControl;
        }
    }
}
