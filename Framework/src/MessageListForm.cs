using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Framework
{
	/// <summary>
	/// A small dialog showing a message above a list of items (each by its text) and an OK
	/// button; the base of AutoCheckStartupForm and CompatibilityChecker.
	/// </summary>
	public class MessageListForm : Form
	{
		protected Label		m_label	= new Label();
		protected ListBox	m_list	= new ListBox();
		protected Button	m_ok	= new Button();

		public MessageListForm()
		{
			FormBorderStyle		= FormBorderStyle.FixedDialog;
			MaximizeBox			= false;
			MinimizeBox			= false;
			ShowInTaskbar		= false;
			StartPosition		= FormStartPosition.CenterParent;
			ClientSize			= new Size(400, 220);
			m_label.SetBounds(12, 12, 376, 32);
			m_list.SetBounds(12, 48, 376, 124);
			m_ok.SetBounds(313, 184, 75, 24);
			m_ok.DialogResult	= DialogResult.OK;
			AcceptButton		= m_ok;
			Controls.Add(m_label);
			Controls.Add(m_list);
			Controls.Add(m_ok);
		}

		protected void SetItems(ArrayList alItems)
		{
			m_list.Items.Clear();
			if (alItems != null)
				foreach (object item in alItems) m_list.Items.Add(item.ToString());
		}
	}
}
