/*
 * A checkable toolbar button. When it is clicked through a ToolsSearchTypeLink, it checks itself
 * and lets the link's parent expander check that link's index. It then stores the same index as
 * the find option of the current control.
 */
using ActiproSoftware.UIStudio.WinUICore;
using ActiproSoftware.UIStudio.Bar;

namespace EvriDex
{
	/// <summary>
	/// Summary description for ToolsSearchTypeButton.
	/// </summary>
	public class ToolsSearchTypeButton : BarButtonCommand
	{
		/// <summary>
		/// Constructor to create the ToolsSearchTypeButton
		/// </summary>
		public ToolsSearchTypeButton(string category, string name, string text,
			int imageIndex) : base(category, name, text, imageIndex)
		{
			this.Checkable = true;
		}
		protected override void OnClick(BarCommandLinkEventArgs e)
		{
			// The cast requires that the clicked link be a ToolsSearchTypeLink.
			ToolsSearchTypeLink link = (ToolsSearchTypeLink) e.CommandLink;
			this.Checked = true;
			link.ParentExpander.SetCheck(link.LinkIndex);
            PecFormManager.Mgr.CurrentControl.FindOptionSelected = link.LinkIndex;
		}
	}
}
