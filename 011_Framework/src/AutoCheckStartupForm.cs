using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using reporterTORLETRA;

namespace Framework
{
	/// <summary>
	/// Shown at start when newer builds are available: lists the builds it is given (each entry
	/// by its text) under a message in the language set by LanguageId.
	/// </summary>
	public class AutoCheckStartupForm : Form
	{
		private Label	m_label		= new Label();
		private ListBox	m_list		= new ListBox();
		private Button	m_ok		= new Button();
		private string	m_languageId;

		public AutoCheckStartupForm(ArrayList alBuilds, string sLanguageId)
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
			if (alBuilds != null)
				foreach (object build in alBuilds) m_list.Items.Add(build.ToString());
			LanguageId			= sLanguageId;
		}

		/// <summary>The language of the texts: "En", "De", ...</summary>
		public string LanguageId
		{
			get { return m_languageId; }
			set
			{
				m_languageId	= value;
				ResStrings res	= new ResStrings(true, value);
				res.SetModule("General");
				Text			= res.GetString("IDS_MsgBox_Title");
				m_label.Text	= res.GetString("IDS_NewBuildsAvailable");
				m_ok.Text		= res.GetString("IDS_OK");
			}
		}
	}
}
