using System;
using System.Collections.Generic;
using PdeDeviceLib;
using PdeManager;
using System.Windows.Forms;

namespace EvriDex
{
    /// <summary>
    /// The form factory of the Altair device
    /// </summary>
    public class AltairFormFactory : PecFormFactory
    {
        // singleton of the Altair form factory
        public static AltairFormFactory SingletonInstance = new AltairFormFactory();

        /// <summary>
        /// Create a concrete form control for the given operation
        /// </summary>
        /// <param name="deviceKey">Device to which the form is associated</param>
        /// <param name="operation">Device operartion to create a form for</param>
        /// <param name="mode">Access mode of the device</param>
        /// <param name="formKey">Key to map a form to a tree node in the device tree</param>
        /// <param name="offlineData">Data while the form is offline</param>
        /// <returns>The created form control</returns>
        public override PecUserFormControl CreateOperationControl(PdeDeviceKey deviceKey,
                                                                  DeviceOperations operation,
                                                                  PdeDeviceAccessMode mode,
                                                                  string formKey,
                                                                  object offlineData)
        {
            PecUserFormControl formControl = null;
            PdeDevRegiseterWalker deviceListWalker = null;

            switch (operation)
            {
                case DeviceOperations.PdeButReadEeprom:
                    {
                        if (mode == PdeDeviceAccessMode.PdaOffline)
                        {
                            object[,] dataForm = ((PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0]).OfflineData;

                            string[] regNames = new string[dataForm.GetLength(1)];
                            for (int i = 0; i < regNames.Length; i++)
                            {
                                regNames[i] = (string)dataForm[12, i];
                            }
                            formControl = new PecVarAddrMmapEditorForm(deviceKey,
                                                                       mode,
                                                                       PdeRegisterAccessMode.PraEepromRead,
                                                                       dataForm,
                                                                       regNames);
                        }
                        else
                        {
                            formControl = new PecVarAddrMmapEditorForm(deviceKey,
                                                                       mode,
                                                                       PdeRegisterAccessMode.PraEepromRead,
                                                                       true);
                        }
                        ((PecVarAddrMmapEditorForm)formControl).InitializeTableInForm(operation);
                        break;
                    }
                case DeviceOperations.PdeButReadCommandBar:
                    {
                        if (mode == PdeDeviceAccessMode.PdaOffline)
                        {
                            object[,] dataForm = ((PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0]).OfflineData;

                            string[] regNames = new string[dataForm.GetLength(1)];
                            for (int i = 0; i < regNames.Length; i++)
                            {
                                regNames[i] = (string)dataForm[12, i];
                            }
                            formControl = new PecVarAddrMmapEditorForm(deviceKey,
                                                                       mode,
                                                                       PdeRegisterAccessMode.PraCommandBarRead,
                                                                       dataForm,
                                                                       regNames);
                        }
                        else
                        {
                            formControl = new PecVarAddrMmapEditorForm(deviceKey,
                                                                       mode,
                                                                       PdeRegisterAccessMode.PraCommandBarRead,
                                                                       false);
                        }
                        ((PecVarAddrMmapEditorForm)formControl).InitializeTableInForm(operation);
                        break;
                    }
                case DeviceOperations.PdeButViewRegisters:
                    {
                        deviceListWalker = new PdeEepromRegisterListWalker();
                        PecVarAddrEepromEditor eepromEditor = new PecVarAddrEepromEditor();
                        eepromEditor.InitializeForm(deviceKey, mode, PdeRegisterAccessMode.PraShadow, deviceListWalker);
                        deviceListWalker.PdeDevRegisterList = eepromEditor.GetEepromRegisterList();
                        formControl = eepromEditor;
                        break;
                    }
                case DeviceOperations.PdeButDeviceProbeModeSettings:
                    {
                        if (mode == PdeDeviceAccessMode.PdaOffline)
                        {
                            formControl = new PecProbeModeSettings(deviceKey, mode, (Dictionary<string,object>)offlineData);
                            if (offlineData != null)
                            {
                                ((PecProbeModeSettings)formControl).FillForm();
                            }
                        }
                        else
                        {
                            formControl = new PecProbeModeSettings(deviceKey, mode);
                        }
                        break;
                    }
                case DeviceOperations.PdeButSerdesEye:
                    {
                        if (mode == PdeDeviceAccessMode.PdaOffline)
                        {
                            if (deviceKey.DeviceFamily == PdeDeviceFamily.PdfScorpio || deviceKey.DeviceFamily == PdeDeviceFamily.PdfManhattan)
                            {
                                formControl = new PecScoutSerdesEyeForm(deviceKey, mode, (List<object>)offlineData);
                                if (offlineData != null && ((List<object>)offlineData).Count > 0)
                                {
                                    ((PecScoutSerdesEyeForm)formControl).OpenEyeDiagram();
                                }
                            }
                            else if (deviceKey.DeviceFamily == PdeDeviceFamily.PdfSirius)
                            {
                                formControl = new PecSiriusSerDesEyePatternControl(deviceKey, mode, (List<object>)offlineData);
                                if (offlineData != null && ((List<object>)offlineData).Count > 0)
                                {
                                    ((PecSiriusSerDesEyePatternControl)formControl).OpenEyeDiagram();
                                }
                            }
                            else
                            {
                                formControl = new PecSerDesEyePatternControl(deviceKey, mode, (List<object>)offlineData);
                                if (offlineData != null && ((List<object>)offlineData).Count > 0)
                                {
                                    ((PecSerDesEyePatternControl)formControl).OpenEyeDiagram();
                                }
                            }

                        }
                        else
                        {
                            if (deviceKey.DeviceFamily == PdeDeviceFamily.PdfSirius)
                            {
                                formControl = new PecSiriusSerDesEyePatternControl(deviceKey, mode, null);
                            }
                            else if (deviceKey.DeviceFamily == PdeDeviceFamily.PdfScorpio || deviceKey.DeviceFamily == PdeDeviceFamily.PdfManhattan)
                            {
                                formControl = new PecScoutSerdesEyeForm(deviceKey, mode, null);
                            }
                            else
                            {
                                formControl = new PecSerDesEyePatternControl(deviceKey, mode, null);
                            }
                        }

                        break;
                    }
                case DeviceOperations.PdeButEqData:
                    {
                        formControl = new PecEqDataMainTab(deviceKey);
                        break;
                    }
                case DeviceOperations.PdeButAHBMmapWrite:
                    {
                        formControl = new PecAHBMmapWriteForm(deviceKey);
                        break;
                    }
                default:
                    throw new System.Exception("Device operation is not implemented.");
            }
            formControl.FormKey = formKey;
            return formControl;
        }
    }
}
