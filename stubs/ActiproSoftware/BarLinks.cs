// Stand-in for ActiproSoftware UIStudio: the command links of the bars (ActiproSoftware.UIStudio.Bar).
// A link is one place where a command shows: it makes one ToolStripItem (a menu item inside a
// menu, a button or drop-down button on a toolbar, a combo box for combo commands), keeps it in
// step with the command, and a click on it runs the command with the link in the event args.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.ComponentModel;

namespace ActiproSoftware.UIStudio.Bar
{
	public enum BarCommandLinkDisplayStyle
	{
		Image,
		TextAndSmallImage,
		ImageAndTextOnPopup
	}

	public class BarCommandLinkEventArgs : EventArgs
	{
		private BarCommandLink commandLink;
		private BarCommand command;

		internal BarCommandLinkEventArgs(BarCommandLink commandLink, BarCommand command)
		{
			this.commandLink = commandLink;
			this.command = command;
		}

		/// <summary>
		/// The link that was clicked.
		/// </summary>
		public BarCommandLink CommandLink
		{
			get { return this.commandLink; }
		}

		public BarCommand Command
		{
			get { return this.command; }
		}
	}

	/// <summary>
	/// An ordered list of links; its owner rebuilds what it shows on every change.
	/// </summary>
	public class BarCommandLinkCollection : IEnumerable
	{
		private List<BarCommandLink> list = new List<BarCommandLink>();
		private EventHandler changed;

		internal BarCommandLinkCollection(EventHandler changed)
		{
			this.changed = changed;
		}

		public int Count
		{
			get { return this.list.Count; }
		}

		public void Add(BarCommandLink link)
		{
			this.list.Add(link);
			this.OnChanged();
		}

		public void AddRange(BarCommandLink[] links)
		{
			this.list.AddRange(links);
			this.OnChanged();
		}

		public void Clear()
		{
			this.list.Clear();
			this.OnChanged();
		}

		public BarCommandLink[] ToArray()
		{
			return this.list.ToArray();
		}

		public IEnumerator GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		private void OnChanged()
		{
			if (this.changed != null)
			{
				this.changed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Fills a menu or toolbar with the items of the links, a separator before each link
		/// that begins a group.
		/// </summary>
		internal void Fill(ToolStripItemCollection items, bool inMenu)
		{
			items.Clear();
			foreach (BarCommandLink link in this.list)
			{
				if (link.BeginAGroup && items.Count > 0)
				{
					items.Add(link.Separator);
				}
				items.Add(link.GetItem(inMenu));
			}
		}
	}

	/// <summary>
	/// One place where a command shows, with its own overrides of text and enabled state.
	/// </summary>
	public abstract class BarCommandLink
	{
		private BarCommand command;
		private string text;
		private DefaultableBoolean? enabled;
		private ToolStripSeparator separator;
		internal ToolStripItem item;
		private bool itemInMenu;

		public event MouseEventHandler MouseEnter;
		public event MouseEventHandler MouseLeave;

		protected BarCommandLink(BarCommand command)
		{
			this.command = command;
			command.links.Add(this);
		}

		public BarCommand Command
		{
			get { return this.command; }
		}

		/// <summary>
		/// The link's own text when set, else the command's current text.
		/// </summary>
		public string Text
		{
			get { return (this.text != null) ? this.text : this.command.Text; }
			set
			{
				this.text = value;
				this.UpdateItem();
			}
		}

		public string DefaultText { get; set; }

		/// <summary>
		/// False disables this link even when the command is enabled.
		/// </summary>
		public DefaultableBoolean Enabled
		{
			get { return this.IsEnabled ? DefaultableBoolean.True : DefaultableBoolean.False; }
			set
			{
				this.enabled = value;
				this.UpdateItem();
			}
		}

		public bool BeginAGroup { get; set; }

		public BarCommandLinkDisplayStyle DisplayStyle { get; set; }

		/// <summary>
		/// The link's rectangle in the coordinates OnRender draws in.
		/// </summary>
		public Rectangle Bounds
		{
			get { return (this.item != null) ? new Rectangle(Point.Empty, this.item.Size) : Rectangle.Empty; }
		}

		/// <summary>
		/// Called after the item has painted itself; e.Graphics has the item's origin.
		/// </summary>
		protected virtual void OnRender(PaintEventArgs e)
		{
		}

		internal bool IsEnabled
		{
			get { return this.command.Enabled && this.enabled != DefaultableBoolean.False; }
		}

		internal ToolStripSeparator Separator
		{
			get
			{
				if (this.separator == null)
				{
					this.separator = new ToolStripSeparator();
				}
				return this.separator;
			}
		}

		/// <summary>
		/// The item showing this link, made anew when it moves between a menu and a toolbar.
		/// </summary>
		internal ToolStripItem GetItem(bool inMenu)
		{
			if (this.item == null || this.itemInMenu != inMenu)
			{
				if (this.item != null)
				{
					this.item.Dispose();
				}
				this.item = this.CreateItem(inMenu);
				this.itemInMenu = inMenu;
				this.item.Click += new EventHandler(this.Item_Click);
				this.item.Paint += new PaintEventHandler(this.Item_Paint);
				this.item.MouseEnter += new EventHandler(this.Item_MouseEnter);
				this.item.MouseLeave += new EventHandler(this.Item_MouseLeave);
				if (this.item is ToolStripDropDownItem)
				{
					((ToolStripDropDownItem)this.item).DropDownOpening += new EventHandler(this.Item_DropDownOpening);
				}
				this.BuildDropDown();
			}
			this.UpdateItem();
			return this.item;
		}

		internal virtual ToolStripItem CreateItem(bool inMenu)
		{
			if (inMenu)
			{
				return new ToolStripMenuItem();
			}
			return new ToolStripButton();
		}

		/// <summary>
		/// Shows the command's current state on the item.
		/// </summary>
		internal virtual void UpdateItem()
		{
			if (this.item == null)
			{
				return;
			}
			this.item.Text = this.Text;
			this.item.Enabled = this.IsEnabled;
			ToolStripButton button = this.item as ToolStripButton;
			if (button != null)
			{
				button.Checked = this.command.Checked;
			}
			ToolStripMenuItem menuItem = this.item as ToolStripMenuItem;
			if (menuItem != null)
			{
				menuItem.Checked = this.command.Checked;
				BarButtonCommand buttonCommand = this.command as BarButtonCommand;
				if (buttonCommand != null)
				{
					menuItem.ShortcutKeys = buttonCommand.KeyboardShortcuts.FirstKeys;
				}
			}
		}

		/// <summary>
		/// The links shown in this link's drop-down, if it has one.
		/// </summary>
		internal virtual BarCommandLinkCollection ChildLinks
		{
			get { return null; }
		}

		internal void BuildDropDown()
		{
			ToolStripDropDownItem dropDownItem = this.item as ToolStripDropDownItem;
			if (dropDownItem != null && this.ChildLinks != null)
			{
				this.ChildLinks.Fill(dropDownItem.DropDownItems, true);
			}
		}

		private void Item_Click(object sender, EventArgs e)
		{
			if (this.IsEnabled)
			{
				this.command.Click(this);
			}
		}

		/// <summary>
		/// Before a list shows, the expander commands in it and of this link fill their lists.
		/// </summary>
		private void Item_DropDownOpening(object sender, EventArgs e)
		{
			if (this.command is BarExpanderButtonCommand)
			{
				((BarExpanderButtonCommand)this.command).Populate();
			}
			if (this.ChildLinks == null)
			{
				return;
			}
			foreach (BarCommandLink link in this.ChildLinks.ToArray())
			{
				if (link.Command is BarExpanderButtonCommand)
				{
					((BarExpanderButtonCommand)link.Command).Populate();
				}
			}
		}

		private void Item_Paint(object sender, PaintEventArgs e)
		{
			this.OnRender(e);
		}

		private void Item_MouseEnter(object sender, EventArgs e)
		{
			if (this.MouseEnter != null)
			{
				this.MouseEnter(this, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
			}
		}

		private void Item_MouseLeave(object sender, EventArgs e)
		{
			if (this.MouseLeave != null)
			{
				this.MouseLeave(this, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
			}
		}
	}

	public class BarButtonLink : BarCommandLink
	{
		public BarButtonLink(BarButtonCommand command)
			: base(command)
		{
		}

		public Image Image { get; set; }
		public Image DefaultImage { get; set; }
	}

	/// <summary>
	/// A menu header (in a menu) or drop-down button (on a toolbar) holding its own links.
	/// </summary>
	public class BarPopupButtonLink : BarCommandLink
	{
		private BarCommandLinkCollection commandLinks;

		public BarPopupButtonLink(BarPopupButtonCommand command)
			: base(command)
		{
			this.commandLinks = new BarCommandLinkCollection(new EventHandler(this.CommandLinks_Changed));
		}

		public BarCommandLinkCollection CommandLinks
		{
			get { return this.commandLinks; }
		}

		internal override BarCommandLinkCollection ChildLinks
		{
			get { return this.commandLinks; }
		}

		internal override ToolStripItem CreateItem(bool inMenu)
		{
			if (inMenu)
			{
				return new ToolStripMenuItem();
			}
			return new ToolStripDropDownButton();
		}

		private void CommandLinks_Changed(object sender, EventArgs e)
		{
			this.BuildDropDown();
		}
	}

	/// <summary>
	/// Shows the links of its BarExpanderButtonCommand as a drop-down.
	/// </summary>
	public class BarExpanderButtonLink : BarCommandLink
	{
		public BarExpanderButtonLink(BarExpanderButtonCommand command)
			: base(command)
		{
		}

		internal override BarCommandLinkCollection ChildLinks
		{
			get { return ((BarExpanderButtonCommand)this.Command).CommandLinks; }
		}

		internal override ToolStripItem CreateItem(bool inMenu)
		{
			if (inMenu)
			{
				return new ToolStripMenuItem();
			}
			return new ToolStripDropDownButton();
		}
	}

	/// <summary>
	/// Shows its BarComboBoxCommand as an editable combo box.
	/// </summary>
	public class BarComboBoxLink : BarCommandLink
	{
		private LinkComboBox box;
		private bool updating;

		public BarComboBoxLink(BarComboBoxCommand command)
			: base(command)
		{
		}

		/// <summary>
		/// Sees each key pressed in the box first; True means handled, so the box ignores it.
		/// </summary>
		protected virtual DefaultableBoolean ProcessKeyDown(Keys key)
		{
			return DefaultableBoolean.False;
		}

		internal override ToolStripItem CreateItem(bool inMenu)
		{
			this.box = new LinkComboBox(this);
			this.box.DropDownStyle = ComboBoxStyle.DropDown;
			this.box.TextChanged += new EventHandler(this.Box_TextChanged);
			this.box.SelectedIndexChanged += new EventHandler(this.Box_SelectedIndexChanged);
			this.box.Leave += new EventHandler(this.Box_Leave);
			this.box.DropDown += new EventHandler(this.Box_DropDown);
			return new ToolStripControlHost(this.box);
		}

		internal override void UpdateItem()
		{
			if (this.item == null)
			{
				return;
			}
			BarComboBoxCommand command = this.ComboCommand;
			this.updating = true;
			if (!SameItems(this.box.Items, command.Items))
			{
				this.box.Items.Clear();
				this.box.Items.AddRange(command.Items.ToArray());
			}
			if (this.box.Text != command.ControlValue)
			{
				this.box.Text = command.ControlValue;
			}
			this.item.Enabled = this.IsEnabled;
			if (command.Width > 0)
			{
				this.item.Width = command.Width;
			}
			this.updating = false;
		}

		private static bool SameItems(ComboBox.ObjectCollection shown, ArrayList items)
		{
			if (shown.Count != items.Count)
			{
				return false;
			}
			for (int i = 0; i < items.Count; i++)
			{
				if (!object.Equals(shown[i], items[i]))
				{
					return false;
				}
			}
			return true;
		}

		private BarComboBoxCommand ComboCommand
		{
			get { return (BarComboBoxCommand)this.Command; }
		}

		/// <summary>
		/// A key pressed in the box, before the box itself sees it: true when it is used up.
		/// Enter commits the edit.
		/// </summary>
		private bool HandleKey(Keys key)
		{
			bool handled = (this.ProcessKeyDown(key) == DefaultableBoolean.True);
			if (key == Keys.Enter)
			{
				this.ComboCommand.SetValue(this.box.Text, true);
				handled = true;
			}
			return handled;
		}

		private void Box_TextChanged(object sender, EventArgs e)
		{
			if (!this.updating)
			{
				this.ComboCommand.SetValue(this.box.Text, false);
			}
		}

		private void Box_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!this.updating && this.box.SelectedItem != null)
			{
				this.ComboCommand.SetValue(Convert.ToString(this.box.SelectedItem), true);
			}
		}

		private void Box_Leave(object sender, EventArgs e)
		{
			if (!this.updating)
			{
				this.ComboCommand.SetValue(this.box.Text, true);
			}
		}

		private void Box_DropDown(object sender, EventArgs e)
		{
			this.UpdateItem();
		}

		/// <summary>
		/// Hands its keys to the link before its own key handling (which under Mono ignores
		/// KeyEventArgs.Handled).
		/// </summary>
		private class LinkComboBox : ComboBox
		{
			private BarComboBoxLink link;

			public LinkComboBox(BarComboBoxLink link)
			{
				this.link = link;
			}

			protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
			{
				if (this.link.HandleKey(keyData & Keys.KeyCode))
				{
					return true;
				}
				return base.ProcessCmdKey(ref msg, keyData);
			}
		}
	}
}
