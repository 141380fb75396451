using System.Collections;
using reporterTORLETRA;

namespace Framework
{
	/// <summary>
	/// Shown at start when newer builds are available: lists the builds it is given (each entry
	/// by its text) under a message in the language set by LanguageId.
	/// </summary>
	public class AutoCheckStartupForm : MessageListForm
	{
		public AutoCheckStartupForm(ArrayList alBuilds, string sLanguageId)
		{
			SetItems(alBuilds);
			LanguageId			= sLanguageId;
		}

		/// <summary>The language of the texts: "En", "De", ...</summary>
		public string LanguageId
		{
			set
			{
				ResStrings res	= new ResStrings(true, value);
				res.SetModule("General");
				Text			= res.GetString("IDS_MsgBox_Title");
				m_label.Text	= res.GetString("IDS_NewBuildsAvailable");
				m_ok.Text		= res.GetString("IDS_OK");
			}
		}
	}
}
