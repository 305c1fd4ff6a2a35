/*
 * A button link that remembers the ToolsSearchType it belongs to and its own position within it;
 * ToolsSearchTypeButton reads both on click to pick the search option.
 */
using ActiproSoftware.UIStudio.WinUICore;
using ActiproSoftware.UIStudio.Bar;

namespace EvriDex
{
	/// <summary>
	/// Summary description for ToolsSearchTypeLink.
	/// </summary>
	public class ToolsSearchTypeLink : BarButtonLink
	{
		private ToolsSearchType parentExpander;
		/// <summary>
		/// Stays 0 until the owner sets LinkIndex.
		/// </summary>
		private int linkIndex;

		/// <summary>
		/// Constructor for ToolsSearchTypeLink
		/// </summary>
		public ToolsSearchTypeLink(ToolsSearchTypeButton button, ToolsSearchType parent) :
			base(button)
		{
			this.parentExpander = parent;
			DisplayStyle = BarCommandLinkDisplayStyle.TextAndSmallImage;
		}
		public ToolsSearchType ParentExpander
		{
			get {return parentExpander;}
		}
		public int LinkIndex
		{
			get {return linkIndex;}
			set {linkIndex = value;}
		}

	}
}
