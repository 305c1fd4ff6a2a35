/*
 * A toolbar combo box that resolves its trimmed text to a remote device through the device manager
 * and caches that device's key. ToolsDiffEepromVsFile reads this key as the second side of a
 * file-to-EEPROM diff. The combo also sets the singleton's second EEPROM target flag according to
 * whether the text is empty.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.WinUICore;
using PdeDeviceLib;
using PdeManager;

namespace EvriDex
{
	/// <summary>
	/// Summary description for ToolsSecondEepromTarget.
	/// </summary>
	public class ToolsSecondEepromTarget : BarComboBoxCommand
	{
		private PdeDeviceKey deviceKey;
        public ToolsSecondEepromTarget(string category, string name, string text,
			int imageIndex) : base(category, name, text, imageIndex)
		{
            ControlValueChanged += new EventHandler(ToolsSecondEepromTarget_ControlValueChanged);
		}
		public void ToolsSecondEepromTarget_ControlValueChanged(Object sender, EventArgs e)
		{
			if (PecBarCmdManager.Singleton != null)
			{
				if (ControlValue != "")
				{
					PecBarCmdManager.Singleton.DiffEepromSecondTargetValild = true;
				}
				else
				{
					PecBarCmdManager.Singleton.DiffEepromSecondTargetValild = false;
				}
			}
			//
			// The device is the one the text names (browsed, typed or picked from the list).
			//
			PdeDeviceProxy device = PdeMgrFactory.GetFactory().DeviceManager.GetRemoteDevice(ControlValue.Trim());
			if (device != null)
			{
				deviceKey = device.Key;
			}
			else if (deviceKey != null && deviceKey.FullUserName != ControlValue.Trim())
			{
				deviceKey = null;
			}
		}

		public PdeDeviceKey DeviceKey
		{
			get { return deviceKey; }
			set { deviceKey = value; }
		}

	}
}
