/*
 * A toolbar combo box whose edits update the singleton's first-target flags for both the file diff
 * and the EEPROM diff. It also keeps each new non-blank value it receives as a list entry.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.WinUICore;

namespace EvriDex
{
	/// <summary>
	/// Summary description for ToolsFirstDiffTarget.
	/// </summary>
	public class ToolsFirstDiffTarget : BarComboBoxCommand
	{
		public ToolsFirstDiffTarget(string category, string name, string text,
			int imageIndex) : base(category, name, text, imageIndex)
		{
            ControlValueChanged += new EventHandler(ToolsFirstDiffTarget_ControlValueChanged);
		}
        public void ToolsFirstDiffTarget_ControlValueChanged(Object sender, EventArgs e)
        {
	        if (PecBarCmdManager.Singleton != null)
	        {
		        if (ControlValue != "")
		        {
					PecBarCmdManager.Singleton.DiffFilesFirstTargetValild = true;
					PecBarCmdManager.Singleton.DiffEepromFirstTargetValild = true;
		        }
		        else
		        {
					PecBarCmdManager.Singleton.DiffEepromFirstTargetValild = false;
					PecBarCmdManager.Singleton.DiffFilesFirstTargetValild = false;
		        }
	        }
            BarComboBoxCommand command = (BarComboBoxCommand)sender;
            String target = command.ControlValue;
            // New text goes to the front of the list, where it becomes index 0. Contains compares
            // the untrimmed text, so a value that is already listed is not added twice.
            if (!command.Items.Contains(target) && (target.Trim() != ""))
            {
                command.Items.Insert(0, target);
            }
        }
    }
}
