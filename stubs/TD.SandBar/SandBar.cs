// Stand-in for the third-party TD.SandBar menu bar and toolbar controls (not available here):
// a small working replacement on WinForms' MenuStrip and ToolStrip with only the members that
// Framework.exe calls.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandBar
{
	/// <summary>Owns the bars of a form; here it only keeps the settings the host gives it.</summary>
	public class SandBarManager : Component
	{
		public SandBarManager(IContainer container)
		{
			if (container != null) container.Add(this);
		}

		public Form OwnerForm { get; set; }

		public bool EnableContextMenu { get; set; }
	}

	/// <summary>A dock edge of the form holding bars, stacked by their DockLine.</summary>
	public class ToolBarContainer : Panel
	{
		public Guid Guid { get; set; }

		public SandBarManager Manager { get; set; }

		protected override void OnLayout(LayoutEventArgs levent)
		{
			ArrayList bars = new ArrayList();
			foreach (Control c in Controls) if (c.Visible) bars.Add(c);
			bars.Sort(new DockLineOrder());
			int top = 0;
			foreach (Control c in bars)
			{
				// The strip's own preferred height grows with its current height under Mono: the
				// tallest item and the strip's padding give it.
				ToolStrip strip = (ToolStrip)c;
				int height = 0;
				foreach (ToolStripItem item in strip.Items)
					height = Math.Max(height, item.GetPreferredSize(Size.Empty).Height + item.Margin.Vertical);
				height += strip.Padding.Vertical;
				c.SetBounds(0, top, Width, height);
				top += height;
			}
			if (Dock == DockStyle.Top || Dock == DockStyle.Bottom) Height = top;
		}

		class DockLineOrder : IComparer
		{
			public int Compare(object x, object y)
			{
				return Line(x).CompareTo(Line(y));
			}

			static int Line(object c)
			{
				ToolBar bar = c as ToolBar;
				return bar == null ? 0 : bar.DockLine;
			}
		}
	}

	/// <summary>Base of the menu items: text, tag and child items, shown by a ToolStripMenuItem.</summary>
	public abstract class MenuItemBase
	{
		internal readonly ToolStripMenuItem Strip = new ToolStripMenuItem();
		private readonly MenuItemCollection m_items;

		protected MenuItemBase()
		{
			m_items = new MenuItemCollection(Strip.DropDownItems);
		}

		public string Text
		{
			get { return Strip.Text; }
			set { Strip.Text = value; }
		}

		public object Tag { get; set; }

		public MenuItemCollection Items
		{
			get { return m_items; }
		}

		/// <summary>Child items; adding one shows it in the owner's strip.</summary>
		public class MenuItemCollection : IEnumerable
		{
			private readonly ArrayList m_list = new ArrayList();
			private readonly ToolStripItemCollection m_strip;

			internal MenuItemCollection(ToolStripItemCollection strip)
			{
				m_strip = strip;
			}

			public int Count
			{
				get { return m_list.Count; }
			}

			public MenuItemBase this[int index]
			{
				get { return (MenuItemBase)m_list[index]; }
			}

			public int Add(MenuItemBase item)
			{
				MenuButtonItem button = item as MenuButtonItem;
				if (button != null && button.BeginGroup && m_list.Count > 0)
					m_strip.Add(new ToolStripSeparator());
				m_strip.Add(item.Strip);
				return m_list.Add(item);
			}

			public IEnumerator GetEnumerator()
			{
				return m_list.GetEnumerator();
			}
		}
	}

	/// <summary>A top-level menu of the menu bar.</summary>
	public class MenuBarItem : MenuItemBase
	{
	}

	/// <summary>A menu command; clicking it raises Activate.</summary>
	public class MenuButtonItem : MenuItemBase
	{
		public event EventHandler Activate;

		public MenuButtonItem()
		{
			Strip.Click += delegate { if (Activate != null) Activate(this, EventArgs.Empty); };
		}

		public int ImageIndex
		{
			get { return Strip.ImageIndex; }
			set { Strip.ImageIndex = value; }
		}

		public Shortcut Shortcut
		{
			get { return (Shortcut)Strip.ShortcutKeys; }
			set { Strip.ShortcutKeys = (Keys)value; }
		}

		/// <summary>Puts a separator before the item when it is added after others.</summary>
		public bool BeginGroup { get; set; }

		public bool Checked
		{
			get { return Strip.Checked; }
			set { Strip.Checked = value; }
		}

		public bool HasChildren
		{
			get { return Items.Count > 0; }
		}
	}

	/// <summary>The form's menu bar.</summary>
	public class MenuBar : MenuStrip
	{
		private readonly MenuItemBase.MenuItemCollection m_items;

		public MenuBar()
		{
			m_items = new MenuItemBase.MenuItemCollection(base.Items);
			Dock = DockStyle.None;
		}

		public Guid Guid { get; set; }

		public bool Movable { get; set; }

		public Form OwnerForm { get; set; }

		public bool ShowMdiSystemMenu { get; set; }

		public new MenuItemBase.MenuItemCollection Items
		{
			get { return m_items; }
		}
	}

	/// <summary>Base of the toolbar items, shown by a ToolStripButton.</summary>
	public abstract class ToolbarItemBase
	{
		internal readonly ToolStripButton Strip = new ToolStripButton();

		public object Tag { get; set; }

		public string ToolTipText
		{
			get { return Strip.ToolTipText; }
			set { Strip.ToolTipText = value; }
		}
	}

	/// <summary>A toolbar button; clicking it raises Activate and the toolbar's ButtonClick.</summary>
	public class ButtonItem : ToolbarItemBase
	{
		private Icon m_icon;

		public event EventHandler Activate;

		public ButtonItem()
		{
			Strip.DisplayStyle = ToolStripItemDisplayStyle.Image;
			Strip.Click += delegate
			{
				if (Activate != null) Activate(this, EventArgs.Empty);
				ToolBar bar = Strip.Owner as ToolBar;
				if (bar != null) bar.RaiseButtonClick(this);
			};
		}

		public Icon Icon
		{
			get { return m_icon; }
			set
			{
				m_icon = value;
				Strip.Image = value == null ? null : value.ToBitmap();
			}
		}

		public bool Enabled
		{
			get { return Strip.Enabled; }
			set { Strip.Enabled = value; }
		}

		public bool Checked
		{
			get { return Strip.Checked; }
			set { Strip.Checked = value; }
		}

		public int ImageIndex
		{
			get { return Strip.ImageIndex; }
			set { Strip.ImageIndex = value; }
		}

		/// <summary>Puts a separator before the button.</summary>
		public bool BeginGroup { get; set; }
	}

	public class ToolBarItemEventArgs : EventArgs
	{
		public ToolBarItemEventArgs(ToolbarItemBase item)
		{
			Item = item;
		}

		public ToolbarItemBase Item { get; private set; }
	}

	/// <summary>A toolbar of buttons.</summary>
	public class ToolBar : ToolStrip
	{
		public delegate void ButtonClickEventHandler(object sender, ToolBarItemEventArgs e);

		public event ButtonClickEventHandler ButtonClick;

		private readonly ToolbarItemCollection m_items;

		public ToolBar()
		{
			m_items = new ToolbarItemCollection(base.Items);
			Dock = DockStyle.None;
			GripStyle = ToolStripGripStyle.Hidden;
		}

		public bool AddRemoveButtonsVisible { get; set; }

		/// <summary>Row of the bar in its container; lower rows come first.</summary>
		public int DockLine { get; set; }

		public Guid Guid { get; set; }

		public bool Movable { get; set; }

		public new ToolbarItemCollection Items
		{
			get { return m_items; }
		}

		internal void RaiseButtonClick(ToolbarItemBase item)
		{
			if (ButtonClick != null) ButtonClick(this, new ToolBarItemEventArgs(item));
		}

		/// <summary>The buttons; a button that begins a group brings its separator along.</summary>
		public class ToolbarItemCollection : IEnumerable
		{
			private readonly ArrayList m_list = new ArrayList();
			private readonly ArrayList m_separators = new ArrayList();
			private readonly ToolStripItemCollection m_strip;

			internal ToolbarItemCollection(ToolStripItemCollection strip)
			{
				m_strip = strip;
			}

			public int Count
			{
				get { return m_list.Count; }
			}

			public int Add(ToolbarItemBase item)
			{
				ToolStripSeparator separator = null;
				ButtonItem button = item as ButtonItem;
				if (button != null && button.BeginGroup)
				{
					separator = new ToolStripSeparator();
					m_strip.Add(separator);
				}
				m_strip.Add(item.Strip);
				m_separators.Add(separator);
				return m_list.Add(item);
			}

			public void AddRange(ToolbarItemBase[] items)
			{
				foreach (ToolbarItemBase item in items) Add(item);
			}

			public void RemoveAt(int index)
			{
				m_strip.Remove(((ToolbarItemBase)m_list[index]).Strip);
				if (m_separators[index] != null) m_strip.Remove((ToolStripItem)m_separators[index]);
				m_list.RemoveAt(index);
				m_separators.RemoveAt(index);
			}

			public IEnumerator GetEnumerator()
			{
				return m_list.GetEnumerator();
			}
		}
	}
}
