// Stand-in for ActiproSoftware UIStudio: the docking part (ActiproSoftware.UIStudio.Dock).
// The DockManager shows document windows as the pages of a TabControl that fills the host
// form's client area; a ToolWindowContainer is a TabControl whose pages are the ToolWindows.

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.ComponentModel;
using ActiproSoftware.Drawing;
using ActiproSoftware.UIStudio.TabStrip;

namespace ActiproSoftware.UIStudio.Dock
{
	public enum DocumentMdiStyle
	{
		TabbedMdi
	}

	public delegate void TabbedMdiWindowEventHandler(object sender, TabbedMdiWindowEventArgs e);

	public delegate void TabbedMdiWindowClosingEventHandler(object sender, TabbedMdiWindowClosingEventArgs e);

	public class TabbedMdiWindowEventArgs : EventArgs
	{
		private TabbedMdiWindow window;

		internal TabbedMdiWindowEventArgs(TabbedMdiWindow window)
		{
			this.window = window;
		}

		/// <summary>
		/// The window concerned; null when no document is left.
		/// </summary>
		public TabbedMdiWindow TabbedMdiWindow
		{
			get { return this.window; }
		}
	}

	public class TabbedMdiWindowClosingEventArgs : EventArgs
	{
		private TabbedMdiWindow window;

		internal TabbedMdiWindowClosingEventArgs(TabbedMdiWindow window)
		{
			this.window = window;
		}

		public TabbedMdiWindow TabbedMdiWindow
		{
			get { return this.window; }
		}
	}

	/// <summary>
	/// The open document windows of a DockManager, in the order of their tabs.
	/// </summary>
	public class DockWindowCollection : IEnumerable
	{
		private IList list;

		internal DockWindowCollection(IList list)
		{
			this.list = list;
		}

		public int Count
		{
			get { return this.list.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return this.list.GetEnumerator();
		}
	}

	public class VisualStudio2005DockRenderer
	{
		public MultiColorLinearGradient DockContainerTitleBarButtonHotBackgroundFill { get; set; }
		public MultiColorLinearGradient DockContainerTitleBarButtonHotPressedBackgroundFill { get; set; }
	}

	/// <summary>
	/// Owns the document windows of the host form and tells when the selected one changes
	/// or one closes.
	/// </summary>
	public class DockManager : Component, ISupportInitialize
	{
		private List<TabbedMdiWindow> windows = new List<TabbedMdiWindow>();
		private DockWindowCollection documentWindows;
		private TabbedMdiWindow selected;
		private TabControl tabs;
		private Control host;
		private bool changingTabs;

		public event TabbedMdiWindowClosingEventHandler WindowClosing;
		public event TabbedMdiWindowEventHandler SelectedDocumentChanged;

		public DockManager(IContainer container)
		{
			if (container != null)
			{
				container.Add(this);
			}
			this.documentWindows = new DockWindowCollection(this.windows);
			this.tabs = new TabControl();
			this.tabs.Dock = DockStyle.Fill;
			this.tabs.SelectedIndexChanged += new EventHandler(this.Tabs_SelectedIndexChanged);
		}

		public int AutoHideHideSteps { get; set; }
		public int AutoHideShowSteps { get; set; }
		public VisualStudio2005DockRenderer DockRenderer { get; set; }
		public DocumentMdiStyle DocumentMdiStyle { get; set; }
		public VisualStudio2005DocumentWindowTabStripRenderer TabbedMdiContainerTabStripRenderer { get; set; }
		public VisualStudio2005ToolWindowTabStripRenderer ToolWindowContainerTabStripRenderer { get; set; }
		public bool ToolWindowsCanBecomeDocuments { get; set; }
		public bool ToolWindowsCanClose { get; set; }
		public int TabbedMdiMaximumTabExtent { get; set; }

		/// <summary>
		/// The control whose client area shows the document tabs.
		/// </summary>
		public Control HostContainerControl
		{
			get { return this.host; }
			set
			{
				this.host = value;
				if (value != null)
				{
					value.Controls.Add(this.tabs);
					this.tabs.BringToFront();
				}
			}
		}

		public TabbedMdiWindow SelectedDocument
		{
			get { return this.selected; }
		}

		public DockWindowCollection DocumentWindows
		{
			get { return this.documentWindows; }
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
			// The document area fills what the docked controls added since leave free.
			this.tabs.BringToFront();
		}

		/// <summary>
		/// Adds a window's tab without selecting it and without raising any event.
		/// </summary>
		internal void AddWindow(TabbedMdiWindow window)
		{
			this.windows.Add(window);
			this.changingTabs = true;
			this.tabs.TabPages.Add(window);
			if (this.selected != null)
			{
				this.tabs.SelectedTab = this.selected;
			}
			this.changingTabs = false;
		}

		internal void Activate(TabbedMdiWindow window)
		{
			if (this.windows.Contains(window))
			{
				this.Select(window);
			}
		}

		/// <summary>
		/// Closing: WindowClosing is raised while the window is still counted (and, if it is
		/// the selected one, still selected; a background window stays in the background);
		/// then it is removed. If it was selected, the next window is selected and
		/// SelectedDocumentChanged is raised with it (null when none is left).
		/// </summary>
		internal void Close(TabbedMdiWindow window)
		{
			if (!this.windows.Contains(window))
			{
				return;
			}
			if (this.WindowClosing != null)
			{
				this.WindowClosing(this, new TabbedMdiWindowClosingEventArgs(window));
			}
			int index = this.windows.IndexOf(window);
			this.windows.Remove(window);
			TabbedMdiWindow next = this.selected;
			if (window == this.selected)
			{
				next = (this.windows.Count > 0) ? this.windows[Math.Min(index, this.windows.Count - 1)] : null;
			}
			// The next tab is shown before the page goes (Mono leaves the page area blank if
			// the selected page is removed first).
			this.changingTabs = true;
			if (next != null)
			{
				this.tabs.SelectedTab = next;
			}
			this.tabs.TabPages.Remove(window);
			this.changingTabs = false;
			if (window == this.selected)
			{
				this.selected = next;
				if (this.SelectedDocumentChanged != null)
				{
					this.SelectedDocumentChanged(this, new TabbedMdiWindowEventArgs(next));
				}
			}
			window.Dispose();
		}

		private void Select(TabbedMdiWindow window)
		{
			this.changingTabs = true;
			this.tabs.SelectedTab = window;
			this.changingTabs = false;
			if (window == this.selected)
			{
				return;
			}
			this.selected = window;
			if (this.SelectedDocumentChanged != null)
			{
				this.SelectedDocumentChanged(this, new TabbedMdiWindowEventArgs(window));
			}
		}

		private void Tabs_SelectedIndexChanged(object sender, EventArgs e)
		{
			TabbedMdiWindow window = this.tabs.SelectedTab as TabbedMdiWindow;
			if (!this.changingTabs && window != null)
			{
				this.Select(window);
			}
		}
	}

	/// <summary>
	/// A tab of the document area.
	/// </summary>
	public abstract class TabbedMdiWindow : TabPage
	{
		internal DockManager manager;

		internal TabbedMdiWindow()
		{
		}

		public string Key { get; set; }

		public void Close()
		{
			if (this.manager != null)
			{
				this.manager.Close(this);
			}
		}
	}

	/// <summary>
	/// A document tab holding one control, which is its Controls[0].
	/// </summary>
	public class DocumentWindow : TabbedMdiWindow
	{
		public DocumentWindow(DockManager dockManager, string key, string text, int imageIndex, Control control)
		{
			this.Key = key;
			this.Text = text;
			control.Dock = DockStyle.Fill;
			this.Controls.Add(control);
			this.manager = dockManager;
			dockManager.AddWindow(this);
		}

		/// <summary>
		/// Selects this window's tab; raises SelectedDocumentChanged when the selection changes.
		/// </summary>
		public void Activate()
		{
			this.manager.Activate(this);
		}
	}

	/// <summary>
	/// A side panel page holding the controls added to it.
	/// </summary>
	public class ToolWindow : TabPage
	{
		public DefaultableBoolean CanClose { get; set; }
		public Size DockedSize { get; set; }
		public DockManager DockManager { get; set; }
	}

	/// <summary>
	/// The side panel: its pages are the ToolWindows added to its Controls.
	/// </summary>
	public class ToolWindowContainer : TabControl
	{
		public DockManager DockManager { get; set; }

		/// <summary>
		/// Brings the given tool window to the front.
		/// </summary>
		public ToolWindow SelectedToolWindow
		{
			get { return this.SelectedTab as ToolWindow; }
			set { this.SelectedTab = value; }
		}
	}
}
