using System;
using PdeDeviceLib;
using PdeManager;
using System.Windows.Forms;

namespace EvriDex
{
    /// <summary>
    /// A concrete form factory for the PEX 8111 device
    /// </summary>
    public class Pex8111FormFactory : PecFormFactory
    {
        // singleton of the PEX 8111 form factory
        public static Pex8111FormFactory SingletonInstance = new Pex8111FormFactory();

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
            // formControl is assigned by every case that does not throw, so it is never null by
            // the time FormKey is set below.
            PecUserFormControl formControl = null;
            PdeDevRegiseterWalker deviceListWalker = null;
            switch (operation)
            {
                case DeviceOperations.EepromEditor:
                {
                    if (mode == PdeDeviceAccessMode.OFFLINE)
                    {
                        // Offline data comes from the first control of the offline devices tool
                        // window, which must be a PecDeviceSelector or the cast throws. The
                        // offlineData parameter is not read here.
                        object[,] dataForm = ((PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0]).OfflineData;

                        // Each column of the offline table holds one register, so there is one
                        // name per column.
                        string[] regNames = new string[dataForm.GetLength(1)];
                        for (int i = 0; i < regNames.Length; i++)
                        {
                            // Row 12 is read as the register's name. A table with fewer than 13
                            // rows throws IndexOutOfRangeException, and a non-string cell throws
                            // InvalidCastException.
                            regNames[i] = (string)dataForm[12,i];
                        }
                        formControl = new PecDeviceEditorForm(deviceKey, mode, PdeRegisterAccessMode.EEPROM, dataForm, regNames);
                    }
                    else
                    {
                        formControl = new PecDeviceEditorForm(deviceKey, mode, PdeRegisterAccessMode.EEPROM, true);
                    }
                    ((PecDeviceEditorForm)formControl).InitializeTableInForm(operation, HidableColumnTypeMask.EepromAddress);
                    break;
                }
                // Both register views share one form. The operation picks CONFIGURATION or
                // MEMORY_MAP as the access mode.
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
                    ((PecDeviceEditorForm)formControl).InitializeTableInForm(operation, HidableColumnTypeMask.EepromAddress);
                    break;
                }
                case DeviceOperations.EepromConfiguration:
                {
                    // The walker goes to the editor before it has a list. Its list is filled from
                    // the editor only after InitializeForm.
                    deviceListWalker = new PdeEepromRegisterListWalker();
                    PecVarAddrEepromEditor eepromEditor = new PecVarAddrEepromEditor();
                    eepromEditor.InitializeForm(deviceKey, mode, PdeRegisterAccessMode.EEPROM, deviceListWalker);
                    deviceListWalker.PdeDevRegisterList = eepromEditor.GetEepromRegisterList();
                    formControl = eepromEditor;
                    // The refresh comes last, after the walker's register list is set.
                    formControl.RefreshForm();                    
                    break;
                }
                // Any operation not listed is rejected, so this factory never returns a null form.
                default:
                    throw new System.Exception("Device operation is not implemented.");
            }
            formControl.FormKey = formKey;
            return formControl;
        }
    }
}
