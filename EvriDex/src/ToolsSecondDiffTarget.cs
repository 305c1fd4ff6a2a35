/*
 * A toolbar combo box that sets the singleton's second file-diff target flag according to whether
 * its text is empty. It adds each new non-blank value to the front of its item list, where it
 * becomes index 0 and is not duplicated.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.WinUICore;

namespace EvriDex
{
	/// <summary>
	/// Summary description for ToolsSecondDiffTarget.
	/// </summary>
	public class ToolsSecondDiffTarget : BarComboBoxCommand
	{
		public ToolsSecondDiffTarget(string category, string name, string text,
			int imageIndex) : base(category, name, text, imageIndex)
		{
            ControlValueChanged += new EventHandler(ToolsSecondDiffTarget_ControlValueChanged);
		}


        public void ToolsSecondDiffTarget_ControlValueChanged(Object sender, EventArgs e)
        {
	        if (PecBarCmdManager.Singleton != null)
	        {
		        // Unlike the first diff target, this handler updates only the files flag and
		        // leaves the EEPROM flags untouched.
		        if (ControlValue != "")
		        {
					PecBarCmdManager.Singleton.DiffFilesSecondTargetValild = true;
		        }
		        else
		        {
					PecBarCmdManager.Singleton.DiffFilesSecondTargetValild = false;
		        }
	        }
            BarComboBoxCommand command = (BarComboBoxCommand)sender;
            String target = command.ControlValue;
            if (!command.Items.Contains(target) && (target.Trim() != ""))
            {
                command.Items.Insert(0, target);
            }
        }

	}
}
