// Stand-in for ActiproSoftware UIStudio: the commands of the bars (ActiproSoftware.UIStudio.Bar).
// A command holds the state that all its links show (Text, Enabled, Checked, combo value and
// items); changing it updates every link's item on screen.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.UIStudio.Bar
{
	public enum BarExpanderButtonCommandPopulationStyle
	{
		FromCustomEvent
	}

	/// <summary>
	/// A named, categorised action shared by any number of links.
	/// </summary>
	public abstract class BarCommand
	{
		private string category;
		private string name;
		private string text;
		private bool enabled = true;
		private bool isChecked;
		internal List<BarCommandLink> links = new List<BarCommandLink>();

		protected BarCommand(string category, string name, string text, int imageIndex)
		{
			this.category = category;
			this.name = name;
			this.text = text;
		}

		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// "Category.Name", the key of BarManager.Commands.IndexOf.
		/// </summary>
		public string FullName
		{
			get { return this.category + "." + this.name; }
		}

		public string Text
		{
			get { return this.text; }
			set
			{
				this.text = value;
				this.UpdateLinks();
			}
		}

		public bool Enabled
		{
			get { return this.enabled; }
			set
			{
				this.enabled = value;
				this.UpdateLinks();
			}
		}

		public bool Checked
		{
			get { return this.isChecked; }
			set
			{
				this.isChecked = value;
				this.UpdateLinks();
			}
		}

		public Image Image { get; set; }

		internal void UpdateLinks()
		{
			foreach (BarCommandLink link in this.links)
			{
				link.UpdateItem();
			}
		}

		/// <summary>
		/// Runs when an enabled link of this command is clicked.
		/// </summary>
		internal virtual void Click(BarCommandLink link)
		{
		}
	}

	/// <summary>
	/// A button or menu item; OnClick runs when any of its links is clicked.
	/// </summary>
	public class BarButtonCommand : BarCommand
	{
		private BarKeyboardShortcutCollection keyboardShortcuts;

		protected BarButtonCommand(string category, string name, string text, int imageIndex)
			: base(category, name, text, imageIndex)
		{
			this.keyboardShortcuts = new BarKeyboardShortcutCollection(this);
		}

		/// <summary>
		/// A click toggles Checked before OnClick runs.
		/// </summary>
		public bool Checkable { get; set; }

		public BarKeyboardShortcutCollection KeyboardShortcuts
		{
			get { return this.keyboardShortcuts; }
		}

		protected virtual void OnClick(BarCommandLinkEventArgs e)
		{
		}

		internal override void Click(BarCommandLink link)
		{
			if (this.Checkable)
			{
				this.Checked = !this.Checked;
			}
			this.OnClick(new BarCommandLinkEventArgs(link, this));
		}
	}

	/// <summary>
	/// An editable combo box: its value and its history list.
	/// </summary>
	public class BarComboBoxCommand : BarCommand
	{
		private string controlValue = "";
		private string reportedValue = "";
		private int selectedIndex = -1;
		private ArrayList items = new ArrayList();

		/// <summary>
		/// Raised when an edit is committed (Enter, leaving the box, a pick from the list) or
		/// the value is set in code, and the value differs from the one last reported.
		/// </summary>
		public event EventHandler ControlValueChanged;

		protected BarComboBoxCommand(string category, string name, string text, int imageIndex)
			: base(category, name, text, imageIndex)
		{
		}

		public string ControlValue
		{
			get { return this.controlValue; }
			set { this.SetValue(value, true); }
		}

		public ArrayList Items
		{
			get { return this.items; }
		}

		/// <summary>
		/// Setting an index of Items makes that item the value; -1 means none.
		/// </summary>
		public int SelectedIndex
		{
			get { return this.selectedIndex; }
			set
			{
				this.selectedIndex = value;
				if (value >= 0 && value < this.items.Count)
				{
					this.SetValue(Convert.ToString(this.items[value]), true);
				}
			}
		}

		public int Width { get; set; }

		/// <summary>
		/// Takes a new value; a commit reports it through ControlValueChanged and shows it.
		/// SelectedIndex then points at the value in Items (-1 if absent).
		/// </summary>
		internal void SetValue(string value, bool commit)
		{
			this.controlValue = (value == null) ? "" : value;
			if (commit && this.controlValue != this.reportedValue)
			{
				this.reportedValue = this.controlValue;
				if (this.ControlValueChanged != null)
				{
					this.ControlValueChanged(this, EventArgs.Empty);
				}
			}
			this.selectedIndex = this.items.IndexOf(this.controlValue);
			if (commit)
			{
				this.UpdateLinks();
			}
		}
	}

	/// <summary>
	/// A command whose own links are shown as a drop-down list under each of its links.
	/// </summary>
	public class BarExpanderButtonCommand : BarCommand
	{
		private BarCommandLinkCollection commandLinks;

		public BarExpanderButtonCommand(string category, string name, string text, int imageIndex)
			: base(category, name, text, imageIndex)
		{
			this.commandLinks = new BarCommandLinkCollection(new EventHandler(this.CommandLinks_Changed));
		}

		public BarCommandLinkCollection CommandLinks
		{
			get { return this.commandLinks; }
		}

		public BarExpanderButtonCommandPopulationStyle PopulationStyle { get; set; }

		/// <summary>
		/// With PopulationStyle FromCustomEvent: raised before the list of a link of this
		/// command shows (when the menu holding the link or the link's own list opens), for
		/// the handler to fill CommandLinks.
		/// </summary>
		public event EventHandler CustomPopulate;

		internal void Populate()
		{
			if (this.PopulationStyle == BarExpanderButtonCommandPopulationStyle.FromCustomEvent && this.CustomPopulate != null)
			{
				this.CustomPopulate(this, EventArgs.Empty);
			}
		}

		private void CommandLinks_Changed(object sender, EventArgs e)
		{
			foreach (BarCommandLink link in this.links)
			{
				link.BuildDropDown();
			}
		}
	}

	/// <summary>
	/// The command of menu headers; each BarPopupButtonLink holds its own child links.
	/// </summary>
	public class BarPopupButtonCommand : BarCommand
	{
		public BarPopupButtonCommand(string category, string name, string text, int imageIndex)
			: base(category, name, text, imageIndex)
		{
		}
	}

	public class BarLabelCommand : BarCommand
	{
		public BarLabelCommand(string category, string name, string text, int imageIndex)
			: base(category, name, text, imageIndex)
		{
		}
	}

	/// <summary>
	/// A keyboard accelerator; shown on and handled by the command's menu items.
	/// </summary>
	public class BarKeyboardShortcut
	{
		private Keys keys;

		public BarKeyboardShortcut(object owner, Keys prefix, Keys keys)
		{
			this.keys = keys;
		}

		internal Keys Keys
		{
			get { return this.keys; }
		}
	}

	public class BarKeyboardShortcutCollection
	{
		private BarButtonCommand command;
		private List<BarKeyboardShortcut> list = new List<BarKeyboardShortcut>();

		internal BarKeyboardShortcutCollection(BarButtonCommand command)
		{
			this.command = command;
		}

		public void AddRange(BarKeyboardShortcut[] shortcuts)
		{
			this.list.AddRange(shortcuts);
			this.command.UpdateLinks();
		}

		/// <summary>
		/// The keys of the first shortcut, or None.
		/// </summary>
		internal Keys FirstKeys
		{
			get { return (this.list.Count > 0) ? this.list[0].Keys : Keys.None; }
		}
	}
}
