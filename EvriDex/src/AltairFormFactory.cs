/*
 * Builds the editor or viewer control for one operation on an Altair-family device and returns it
 * as a PecUserFormControl. The switch picks the control type from the operation, and the access
 * mode decides where data comes from. In OFFLINE mode, register editors read the table held by the
 * offline device selector window, and probe-mode and SerDes forms are filled from the caller's
 * offlineData. Online forms get no preloaded data. The form key is stamped on the result just
 * before it is returned.
 */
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
            // Only the EepromConfiguration case uses the walker; every other case leaves it null.
            PdeDevRegiseterWalker deviceListWalker = null;

            // Every listed case assigns formControl, so it is non-null once the switch completes;
            // any other operation throws.
            switch (operation)
            {
                case DeviceOperations.EepromEditor:
                    {
                        if (mode == PdeDeviceAccessMode.OFFLINE)
                        {
                            // Precondition: the first control of the offline devices tool window
                            // must be a PecDeviceSelector, or the cast throws
                            // InvalidCastException.
                            object[,] dataForm = ((PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0]).OfflineData;

                            // One name per column of the offline table, so regNames.Length equals
                            // dataForm.GetLength(1).
                            string[] regNames = new string[dataForm.GetLength(1)];
                            for (int i = 0; i < regNames.Length; i++)
                            {
                                // Row 12 supplies the names. For example, a table with 5 columns
                                // gives names from dataForm[12,0] through dataForm[12,4]. A
                                // non-string cell throws InvalidCastException, while a null cell
                                // stays null.
                                regNames[i] = (string)dataForm[12, i];
                            }
                            formControl = new PecVarAddrMmapEditorForm(deviceKey,
                                                                       mode,
                                                                       PdeRegisterAccessMode.EEPROM,
                                                                       dataForm,
                                                                       regNames);
                        }
                        else
                        {
                            // Online EEPROM editors pass true as the last constructor argument,
                            // where the register editors pass false.
                            formControl = new PecVarAddrMmapEditorForm(deviceKey,
                                                                       mode,
                                                                       PdeRegisterAccessMode.EEPROM,
                                                                       true);
                        }
                        ((PecVarAddrMmapEditorForm)formControl).InitializeTableInForm(operation);
                        // The table is initialised after construction in both modes, so the
                        // offline and online paths finish the same way.
                        break;
                    }
                // PCI configuration and memory-mapped registers share one path. Only the register
                // access mode differs: CONFIGURATION for PCI, MEMORY_MAP otherwise.
                case DeviceOperations.RegistersPciConfiguration:
                case DeviceOperations.RegistersMemoryMapped:
                    {
                        if (mode == PdeDeviceAccessMode.OFFLINE)
                        {
                            // This is the same offline source and row-12 name extraction as the
                            // EEPROM editor case, with the same cast preconditions.
                            object[,] dataForm = ((PecDeviceSelector)PecBarCmdManager.Singleton.OfflineDevicesToolWindow.Controls[0]).OfflineData;

                            string[] regNames = new string[dataForm.GetLength(1)];
                            for (int i = 0; i < regNames.Length; i++)
                            {
                                regNames[i] = (string)dataForm[12, i];
                            }
                            formControl = new PecVarAddrMmapEditorForm(deviceKey,
                                                                       mode,
                                                                       (operation == DeviceOperations.RegistersPciConfiguration ? PdeRegisterAccessMode.CONFIGURATION : PdeRegisterAccessMode.MEMORY_MAP),
                                                                       dataForm,
                                                                       regNames);
                        }
                        else
                        {
                            formControl = new PecVarAddrMmapEditorForm(deviceKey,
                                                                       mode,
                                                                       (operation == DeviceOperations.RegistersPciConfiguration ? PdeRegisterAccessMode.CONFIGURATION : PdeRegisterAccessMode.MEMORY_MAP),
                                                                       false);
                        }
                        ((PecVarAddrMmapEditorForm)formControl).InitializeTableInForm(operation);
                        break;
                    }
                case DeviceOperations.EepromConfiguration:
                    {
                        // The walker is handed to InitializeForm first, and only afterwards is its
                        // register list taken from the editor. The walker is therefore filled from
                        // the editor's own EEPROM register list once the editor has been set up.
                        deviceListWalker = new PdeEepromRegisterListWalker();
                        PecVarAddrEepromEditor eepromEditor = new PecVarAddrEepromEditor();
                        eepromEditor.InitializeForm(deviceKey, mode, PdeRegisterAccessMode.EEPROM, deviceListWalker);
                        deviceListWalker.PdeDevRegisterList = eepromEditor.GetEepromRegisterList();
                        formControl = eepromEditor;
                        break;
                    }
                case DeviceOperations.ConfigureProbeMode:
                    {
                        if (mode == PdeDeviceAccessMode.OFFLINE)
                        {
                            // offlineData must be null or a Dictionary<string,object>; any other
                            // type throws InvalidCastException here.
                            formControl = new PecProbeModeSettings(deviceKey, mode, (Dictionary<string,object>)offlineData);
                            // With no offline dictionary, the form is built but left unfilled.
                            if (offlineData != null)
                            {
                                ((PecProbeModeSettings)formControl).FillForm();
                            }
                        }
                        else
                        {
                            // Online probe-mode settings take no preloaded data.
                            formControl = new PecProbeModeSettings(deviceKey, mode);
                        }
                        break;
                    }
                case DeviceOperations.SerdesEyeWidth:
                    {
                        if (mode == PdeDeviceAccessMode.OFFLINE)
                        {
                            // Cygnus and Draco2 use the Scout eye form, Sirius uses its own
                            // control, and every other family falls back to the generic SerDes eye
                            // control.
                            if (deviceKey.DeviceFamily == PdeDeviceFamily.CygnusDeviceFamily || deviceKey.DeviceFamily == PdeDeviceFamily.Draco2DeviceFamily)
                            {
                                // offlineData must be null or a List<object>, or the cast throws.
                                formControl = new PecScoutSerdesEyeForm(deviceKey, mode, (List<object>)offlineData);
                                // The eye diagram opens only when there is at least one offline
                                // entry; a null or empty list leaves the control blank.
                                if (offlineData != null && ((List<object>)offlineData).Count > 0)
                                {
                                    ((PecScoutSerdesEyeForm)formControl).OpenEyeDiagram();
                                }
                            }
                            else if (deviceKey.DeviceFamily == PdeDeviceFamily.SiriusDeviceFamily)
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
                            // The online branch tests Sirius before Cygnus/Draco2, but the
                            // families are distinct values, so each family gets the same control
                            // type as in the offline branch.
                            if (deviceKey.DeviceFamily == PdeDeviceFamily.SiriusDeviceFamily)
                            {
                                // Passing null means online eye controls start without data.
                                formControl = new PecSiriusSerDesEyePatternControl(deviceKey, mode, null);
                            }
                            else if (deviceKey.DeviceFamily == PdeDeviceFamily.CygnusDeviceFamily || deviceKey.DeviceFamily == PdeDeviceFamily.Draco2DeviceFamily)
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
                case DeviceOperations.EqStatus:
                    {
                        // This constructor and the one for the AHB form below take only the device
                        // key, so mode and offlineData have no effect for these operations.
                        formControl = new PecEqDataMainTab(deviceKey);
                        break;
                    }
                case DeviceOperations.AHBMemoryMappedInterface:
                    {
                        formControl = new PecAHBMmapWriteForm(deviceKey);
                        break;
                    }
                default:
                    // Callers get an exception, not a null control, for operations this device
                    // does not support.
                    throw new System.Exception("Device operation is not implemented.");
            }
            // The form key maps the control to its node in the device tree, so it is set on
            // whichever control the switch produced.
            formControl.FormKey = formKey;
            return formControl;
        }
    }
}
