// Stand-in for the third-party TD.Eyefinder header control (not available here): a panel that
// draws its Text as a caption strip in HeaderFont and places its child controls below it.
using System.Drawing;
using System.Windows.Forms;

namespace TD.Eyefinder
{
	public class HeaderControl : Panel
	{
		private Font m_headerFont;

		public HeaderControl()
		{
			HeaderFont = Font;
		}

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

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle header = new Rectangle(0, 0, Width, Padding.Top);
			e.Graphics.FillRectangle(SystemBrushes.ActiveCaption, header);
			TextRenderer.DrawText(e.Graphics, Text, HeaderFont, header, SystemColors.ActiveCaptionText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
		}
	}
}
