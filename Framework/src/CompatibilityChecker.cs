using System.Collections;
using System.Windows.Forms;
using reporterTORLETRA;

namespace Framework
{
	/// <summary>
	/// Lists the report packs built for an older runtime. ShowWarning tells that no installed
	/// pack is compatible.
	/// </summary>
	public class CompatibilityChecker : MessageListForm
	{
		public bool			ShowWarning;
		public ArrayList	RpIdList;

		public CompatibilityChecker()
		{
			StartPosition	= FormStartPosition.CenterScreen;
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			ResStrings res	= new ResStrings();
			res.SetModule("General");
			Text			= res.GetString("IDS_MsgBox_Title");
			m_label.Text	= res.GetString(ShowWarning ? "IDS_NoCompatibleRPs" : "IDS_IncompatibleRPs");
			m_ok.Text		= res.GetString("IDS_OK");
			SetItems(RpIdList);
		}
	}
}
