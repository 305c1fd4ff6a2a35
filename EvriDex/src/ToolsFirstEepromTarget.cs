/*
 * A toolbar combo box that marks the first EEPROM diff target as valid whenever its text is not
 * empty, and adds each new non-blank value to the front of its item list.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.WinUICore;

namespace EvriDex
{
	/// <summary>
	/// Summary description for ToolsFirstEepromTarget.
	/// </summary>
	public class ToolsFirstEepromTarget : BarComboBoxCommand
	{
		public ToolsFirstEepromTarget(string category, string name, string text,
			int imageIndex) : base(category, name, text, imageIndex)
		{
            ControlValueChanged += new EventHandler(ToolsFirstEepromTarget_ControlValueChanged);
		}

        public void ToolsFirstEepromTarget_ControlValueChanged(Object sender, EventArgs e)
        {
			if (PecBarCmdManager.Singleton != null)
            {
				// Only an exactly empty string clears the flag; text made only of spaces sets it,
				// even though such text is never added to the list below.
				if (ControlValue != "")
				{
					PecBarCmdManager.Singleton.DiffEepromFirstTargetValild = true;
				}
				else
				{
					PecBarCmdManager.Singleton.DiffEepromFirstTargetValild = false;
				}
			}
            BarComboBoxCommand command = (BarComboBoxCommand) sender;
            String target = command.ControlValue;
            if (!command.Items.Contains(target) && (target.Trim() != ""))
            {
                command.Items.Insert(0, target);
            }
        }
    }
}
