// Stand-in for the third-party TD.Eyefinder header control (not available here): a panel that
// draws its Text as a header line at the top in HeaderFont and lays its controls out below it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TD.Eyefinder
{
	public class HeaderControl : Panel
	{
		private Font m_headerFont;

		public HeaderControl()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			HeaderFont = Font;
		}

		/// <summary>The header's font; the header is as high as one line of it.</summary>
		public Font HeaderFont
		{
			get { return m_headerFont; }
			set
			{
				m_headerFont = value;
				Padding = new Padding(0, value.Height + 8, 0, 0);
				Invalidate();
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle header = new Rectangle(0, 0, Width, Padding.Top);
			e.Graphics.FillRectangle(SystemBrushes.ActiveCaption, header);
			header.X += 4;
			TextRenderer.DrawText(e.Graphics, Text, HeaderFont, header, SystemColors.ActiveCaptionText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
		}
	}
}
