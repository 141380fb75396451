using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using reporterTORLETRA;

namespace Framework
{
	/// <summary>
	/// Lists the report packs built for an older runtime. ShowWarning tells that no installed
	/// pack is compatible.
	/// </summary>
	public class CompatibilityChecker : Form
	{
		private Label	m_label	= new Label();
		private ListBox	m_list	= new ListBox();
		private Button	m_ok	= new Button();

		public bool			ShowWarning;
		public ArrayList	RpIdList;

		public CompatibilityChecker()
		{
			FormBorderStyle		= FormBorderStyle.FixedDialog;
			MaximizeBox			= false;
			MinimizeBox			= false;
			StartPosition		= FormStartPosition.CenterScreen;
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

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			ResStrings res	= new ResStrings();
			res.SetModule("General");
			Text			= res.GetString("IDS_MsgBox_Title");
			m_label.Text	= res.GetString(ShowWarning ? "IDS_NoCompatibleRPs" : "IDS_IncompatibleRPs");
			m_ok.Text		= res.GetString("IDS_OK");
			if (RpIdList != null)
				foreach (object id in RpIdList) m_list.Items.Add(id.ToString());
		}
	}
}
