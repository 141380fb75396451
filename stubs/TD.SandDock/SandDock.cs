// Stand-in for the third-party TD.SandDock docking windows (not available here): a small
// working WinForms replacement with only the members that Framework.exe calls. A dock
// container shows one dockable window below a caption strip; the window can be closed and
// opened again.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandDock
{
	public enum WindowOpenMethod
	{
		OnScreenActivate
	}

	/// <summary>Owns the dock containers of a form; here it only keeps the settings the host gives it.</summary>
	public class SandDockManager : Component
	{
		public Control DockSystemContainer { get; set; }

		public Form OwnerForm { get; set; }
	}

	/// <summary>Describes how a container splits its windows; the stand-in shows one window filling it.</summary>
	public abstract class LayoutSystemBase
	{
	}

	public class SplitLayoutSystem : LayoutSystemBase
	{
		public SplitLayoutSystem(SizeF workingSize, Orientation splitMode, LayoutSystemBase[] layoutSystems)
		{
		}
	}

	public class ControlLayoutSystem : LayoutSystemBase
	{
		public ControlLayoutSystem(SizeF workingSize, DockControl[] windows, DockControl selectedControl)
		{
		}
	}

	/// <summary>
	/// A docked area holding dockable windows. Its windows fill it below a 12 pixel caption,
	/// inside a 2 pixel border: a window is 4 pixels narrower and 16 pixels lower than it.
	/// </summary>
	public class DockContainer : Panel
	{
		public DockContainer()
		{
			Padding = new Padding(2, 14, 2, 2);
		}

		/// <summary>Width of the docked content.</summary>
		public int ContentSize { get; set; }

		public LayoutSystemBase LayoutSystem { get; set; }

		public SandDockManager Manager { get; set; }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			foreach (Control c in Controls)
			{
				if (c.Visible)
				{
					TextRenderer.DrawText(e.Graphics, c.Text, Font, new Rectangle(2, 0, Width - 4, 14), ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
					break;
				}
			}
		}
	}

	/// <summary>Base of the dockable windows.</summary>
	public class DockControl : Panel
	{
		private bool m_open = true;

		public DockControl()
		{
			Dock = DockStyle.Fill;
		}

		public bool AllowClose { get; set; }

		public new Rendering.BorderStyle BorderStyle { get; set; }

		public Guid Guid { get; set; }

		public bool ShowOptions { get; set; }

		public bool IsOpen
		{
			get { return m_open; }
		}

		/// <summary>Shows the window and its container and gives it the focus.</summary>
		public void Open(WindowOpenMethod method)
		{
			m_open = true;
			Visible = true;
			if (Parent is DockContainer) Parent.Visible = true;
			Focus();
		}

		/// <summary>Hides the window, and its container when no other window there is open.</summary>
		public void Close()
		{
			m_open = false;
			Visible = false;
			if (Parent is DockContainer)
			{
				bool bAnyOpen = false;
				foreach (Control c in Parent.Controls)
					if (c is DockControl && ((DockControl)c).IsOpen) bAnyOpen = true;
				Parent.Visible = bAnyOpen;
			}
		}
	}

	public class DockableWindow : DockControl
	{
	}
}

namespace TD.SandDock.Rendering
{
	public enum BorderStyle
	{
		FlatThin
	}
}
