// Stand-in for the third-party TD.Eyefinder navigation bar (not available here): a small
// working WinForms replacement with only the members that Framework.exe calls. The bar shows
// the selected pane's title at the top, the pane below it and one button a pane at the bottom
// (the first ShowPanes panes as wide buttons, the rest as small icons); clicking a button
// selects its pane.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace TD.Eyefinder
{
	/// <summary>One pane of a navigation bar; its first control is its content.</summary>
	public class NavigationPane : Panel
	{
		public Image LargeImage { get; set; }

		public Image SmallImage { get; set; }
	}

	public class NavigationBar : Control
	{
		private const int c_ButtonHeight = 28;
		private const int c_IconWidth = 24;
		private NavigationPane m_selectedPane;
		private int m_showPanes = 6;

		public event EventHandler SelectedPaneChanged;

		public NavigationBar()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			HeaderFont = Font;
			PaneFont = Font;
		}

		public bool DrawActionsButton { get; set; }

		public Font HeaderFont { get; set; }

		public Font PaneFont { get; set; }

		/// <summary>Number of panes shown as wide buttons.</summary>
		public int ShowPanes
		{
			get { return m_showPanes; }
			set { m_showPanes = value; PerformLayout(); Invalidate(); }
		}

		/// <summary>
		/// The pane shown. Every assignment raises SelectedPaneChanged, also of the pane already
		/// shown: the host restores the pane's node in that handler (Back and Forward rely on it).
		/// </summary>
		public NavigationPane SelectedPane
		{
			get { return m_selectedPane; }
			set
			{
				m_selectedPane = value;
				PerformLayout();
				Invalidate();
				if (SelectedPaneChanged != null) SelectedPaneChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>The panes in display order: the last one added comes first.</summary>
		private ArrayList Panes
		{
			get
			{
				ArrayList panes = new ArrayList();
				for (int i = Controls.Count - 1; i >= 0; i--)
					if (Controls[i] is NavigationPane) panes.Add(Controls[i]);
				return panes;
			}
		}

		private int HeaderHeight
		{
			get { return HeaderFont.Height + 8; }
		}

		private int WideButtons
		{
			get { return Math.Max(0, Math.Min(m_showPanes, Panes.Count)); }
		}

		private int ButtonsTop
		{
			get { return Height - (WideButtons + (Panes.Count > WideButtons ? 1 : 0)) * c_ButtonHeight; }
		}

		private Rectangle ButtonBounds(int index)
		{
			if (index < WideButtons)
				return new Rectangle(0, ButtonsTop + index * c_ButtonHeight, Width, c_ButtonHeight);
			return new Rectangle((index - WideButtons) * c_IconWidth, Height - c_ButtonHeight, c_IconWidth, c_ButtonHeight);
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			foreach (NavigationPane pane in Panes)
			{
				pane.Visible = pane == m_selectedPane;
				if (pane.Visible) pane.SetBounds(0, HeaderHeight, Width, Math.Max(0, ButtonsTop - HeaderHeight));
			}
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			if (m_selectedPane == null && e.Control is NavigationPane) m_selectedPane = (NavigationPane)e.Control;
			PerformLayout();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle header = new Rectangle(0, 0, Width, HeaderHeight);
			g.FillRectangle(SystemBrushes.ActiveCaption, header);
			if (m_selectedPane != null)
				TextRenderer.DrawText(g, m_selectedPane.Text, HeaderFont, header, SystemColors.ActiveCaptionText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			ArrayList panes = Panes;
			for (int i = 0; i < panes.Count; i++)
			{
				NavigationPane pane = (NavigationPane)panes[i];
				Rectangle r = ButtonBounds(i);
				g.FillRectangle(pane == m_selectedPane ? SystemBrushes.ControlLight : SystemBrushes.Control, r);
				g.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
				Image image = i < WideButtons ? (pane.LargeImage != null ? pane.LargeImage : pane.SmallImage) : pane.SmallImage;
				if (image != null) g.DrawImage(image, r.X + 4, r.Y + (r.Height - 16) / 2, 16, 16);
				if (i < WideButtons)
					TextRenderer.DrawText(g, pane.Text, PaneFont, new Rectangle(r.X + 24, r.Y, r.Width - 24, r.Height), ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			ArrayList panes = Panes;
			for (int i = 0; i < panes.Count; i++)
				if (ButtonBounds(i).Contains(e.Location)) SelectedPane = (NavigationPane)panes[i];
		}
	}
}
