// Stand-in for ActiproSoftware UIStudio: the bar manager, toolbars and menu bar
// (ActiproSoftware.UIStudio.Bar). Each toolbar is a ToolStrip (the menu bar a MenuStrip) built
// from its links; the BarManager stacks the active ones, one row each, in the form's top
// BarDockArea: the menu bar first, then by DockedRow.

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.ComponentModel;
using ActiproSoftware.Drawing;

namespace ActiproSoftware.UIStudio.Bar
{
	public enum BarPopupAnimation
	{
		None
	}

	public class VisualStudio2002BarRenderer
	{
		public MultiColorLinearGradient ToolBarDefaultOptionsButtonBackgroundFill { get; set; }
	}

	/// <summary>
	/// Holds all commands and toolbars and shows the toolbars in its BarDockAreas.
	/// </summary>
	public class BarManager : Component, ISupportInitialize
	{
		private BarCommandCollection commands = new BarCommandCollection();
		private DockableToolBarCollection dockableToolBars;
		internal List<BarDockArea> dockAreas = new List<BarDockArea>();
		private bool initializing;

		public BarManager(IContainer container)
		{
			if (container != null)
			{
				container.Add(this);
			}
			this.dockableToolBars = new DockableToolBarCollection(this);
		}

		public BarCommandCollection Commands
		{
			get { return this.commands; }
		}

		public DockableToolBarCollection DockableToolBars
		{
			get { return this.dockableToolBars; }
		}

		/// <summary>
		/// The MenuBar among the DockableToolBars.
		/// </summary>
		public MenuBar MenuBar
		{
			get
			{
				foreach (DockableToolBar toolBar in this.dockableToolBars)
				{
					if (toolBar is MenuBar)
					{
						return (MenuBar)toolBar;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// No mode is ever selected here (the only reader is never called).
		/// </summary>
		public string SelectedMode
		{
			get { return null; }
		}

		public Control HostContainerControl { get; set; }
		public ImageList ImageList { get; set; }
		public bool CustomizeEnabled { get; set; }
		public bool DockableToolBarsCanClose { get; set; }
		public BarPopupAnimation PopupAnimation { get; set; }
		public VisualStudio2002BarRenderer Renderer { get; set; }

		void ISupportInitialize.BeginInit()
		{
			this.initializing = true;
		}

		void ISupportInitialize.EndInit()
		{
			this.initializing = false;
			this.PlaceToolBars();
		}

		/// <summary>
		/// Puts the active toolbars into the top dock area, one row each.
		/// </summary>
		internal void PlaceToolBars()
		{
			BarDockArea area = null;
			foreach (BarDockArea dockArea in this.dockAreas)
			{
				if (dockArea.Dock == DockStyle.Top)
				{
					area = dockArea;
				}
			}
			if (this.initializing || area == null)
			{
				return;
			}
			List<DockableToolBar> rows = new List<DockableToolBar>();
			foreach (DockableToolBar toolBar in this.dockableToolBars)
			{
				if (toolBar.Active)
				{
					int i = rows.Count;
					while (i > 0 && RowOf(rows[i - 1]) > RowOf(toolBar))
					{
						i--;
					}
					rows.Insert(i, toolBar);
				}
			}
			area.SuspendLayout();
			area.Controls.Clear();
			// Controls docked Top stack from the last one added: add the bottom row first.
			for (int i = rows.Count - 1; i >= 0; i--)
			{
				area.Controls.Add(rows[i].Strip);
			}
			area.ResumeLayout(true);
		}

		private static int RowOf(DockableToolBar toolBar)
		{
			return (toolBar is MenuBar) ? -1 : toolBar.DockedRow;
		}
	}

	public class BarCommandCollection : IEnumerable
	{
		private List<BarCommand> list = new List<BarCommand>();

		internal BarCommandCollection()
		{
		}

		public BarCommand this[int index]
		{
			get { return this.list[index]; }
		}

		public void AddRange(BarCommand[] commands)
		{
			this.list.AddRange(commands);
		}

		/// <summary>
		/// The index of the command whose FullName is fullName, or -1.
		/// </summary>
		public int IndexOf(string fullName)
		{
			for (int i = 0; i < this.list.Count; i++)
			{
				if (this.list[i].FullName == fullName)
				{
					return i;
				}
			}
			return -1;
		}

		public IEnumerator GetEnumerator()
		{
			return this.list.GetEnumerator();
		}
	}

	public class DockableToolBarCollection : IEnumerable
	{
		private BarManager manager;
		private List<DockableToolBar> list = new List<DockableToolBar>();

		internal DockableToolBarCollection(BarManager manager)
		{
			this.manager = manager;
		}

		public DockableToolBar this[int index]
		{
			get { return this.list[index]; }
		}

		public void Add(DockableToolBar toolBar)
		{
			this.list.Add(toolBar);
			toolBar.manager = this.manager;
			this.manager.PlaceToolBars();
		}

		/// <summary>
		/// The index of the toolbar whose Key is key, or -1.
		/// </summary>
		public int IndexOf(string key)
		{
			for (int i = 0; i < this.list.Count; i++)
			{
				if (this.list[i].Key == key)
				{
					return i;
				}
			}
			return -1;
		}

		public IEnumerator GetEnumerator()
		{
			return this.list.GetEnumerator();
		}
	}

	/// <summary>
	/// A toolbar: the links shown now and the default links that Reset brings back.
	/// </summary>
	public class DockableToolBar
	{
		private string key;
		private bool active;
		private BarCommandLinkCollection commandLinks;
		private BarCommandLinkCollection defaultCommandLinks;
		private ToolStrip strip;
		internal BarManager manager;

		public DockableToolBar(string key)
		{
			this.key = key;
			this.commandLinks = new BarCommandLinkCollection(new EventHandler(this.CommandLinks_Changed));
			this.defaultCommandLinks = new BarCommandLinkCollection(null);
		}

		public string Key
		{
			get { return this.key; }
		}

		/// <summary>
		/// Shows or hides the toolbar.
		/// </summary>
		public bool Active
		{
			get { return this.active; }
			set
			{
				this.active = value;
				if (this.manager != null)
				{
					this.manager.PlaceToolBars();
				}
			}
		}

		public BarCommandLinkCollection CommandLinks
		{
			get { return this.commandLinks; }
		}

		public BarCommandLinkCollection DefaultCommandLinks
		{
			get { return this.defaultCommandLinks; }
		}

		/// <summary>
		/// Makes CommandLinks the DefaultCommandLinks again, in their order.
		/// </summary>
		public void Reset()
		{
			this.commandLinks.Clear();
			this.commandLinks.AddRange(this.defaultCommandLinks.ToArray());
		}

		/// <summary>
		/// Always false: links that do not fit go to the ToolStrip's overflow menu, where a
		/// click still reaches the command with the very link.
		/// </summary>
		public bool HasOverflowedCommandLinks
		{
			get { return false; }
		}

		public void Invalidate()
		{
			if (this.strip != null)
			{
				this.strip.Invalidate();
			}
		}

		public DefaultableBoolean CanClose { get; set; }
		public DefaultableBoolean CanDockHostBottom { get; set; }
		public DefaultableBoolean CanDockHostLeft { get; set; }
		public DefaultableBoolean CanDockHostRight { get; set; }
		public DefaultableBoolean CanDockHostTop { get; set; }
		public DefaultableBoolean CanDrag { get; set; }
		public DefaultableBoolean CanFloat { get; set; }
		public DefaultableBoolean HasOptionsButton { get; set; }
		public int DockedRow { get; set; }
		public bool RequiresFullRow { get; set; }
		public Point FloatingLocation { get; set; }

		/// <summary>
		/// The strip showing the links, made when first placed.
		/// </summary>
		internal ToolStrip Strip
		{
			get
			{
				if (this.strip == null)
				{
					this.strip = (this is MenuBar) ? new MenuStrip() : new ToolStrip();
					this.strip.Dock = DockStyle.Top;
					this.strip.GripStyle = ToolStripGripStyle.Hidden;
					this.strip.Text = this.key;
					this.Fill();
				}
				return this.strip;
			}
		}

		private void CommandLinks_Changed(object sender, EventArgs e)
		{
			if (this.strip != null)
			{
				this.Fill();
			}
		}

		private void Fill()
		{
			this.strip.SuspendLayout();
			this.commandLinks.Fill(this.strip.Items, this is MenuBar);
			this.strip.ResumeLayout(true);
		}
	}

	/// <summary>
	/// The main menu bar: its links show as menu headers.
	/// </summary>
	public class MenuBar : DockableToolBar
	{
		public MenuBar(string key)
			: base(key)
		{
		}
	}

	/// <summary>
	/// A strip of the form's edge where the BarManager puts its toolbars. A top or bottom area
	/// is as high as the toolbars in it.
	/// </summary>
	public class BarDockArea : Control
	{
		private BarManager barManager;

		public BarManager BarManager
		{
			get { return this.barManager; }
			set
			{
				this.barManager = value;
				if (value != null && !value.dockAreas.Contains(this))
				{
					value.dockAreas.Add(this);
					value.PlaceToolBars();
				}
			}
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (this.Dock == DockStyle.Top || this.Dock == DockStyle.Bottom)
			{
				int height = 0;
				foreach (Control control in this.Controls)
				{
					height += control.Height;
				}
				if (this.Height != height)
				{
					this.Height = height;
				}
			}
		}
	}
}
