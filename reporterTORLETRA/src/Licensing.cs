using System;
using System.IO;
using System.Xml;

namespace reporterTORLETRA
{
	/// <summary>
	/// The licence key of a report pack, kept in its licensing file
	/// (&lt;Licensing&gt;&lt;LicenseKey&gt;key&lt;/LicenseKey&gt;&lt;/Licensing&gt;). It stores the key it is
	/// given; checking the key is the licence component's work.
	/// </summary>
	public class Licensing
	{
		private string m_sFileName;
		private XmlDocument m_xmlDoc = new XmlDocument();

		public Licensing(string sFileName)
		{
			m_sFileName = sFileName;
			if (File.Exists(sFileName))
				m_xmlDoc.Load(sFileName);
			else
				m_xmlDoc.LoadXml("<Licensing><LicenseKey/></Licensing>");
		}

		public string LicenseKey
		{
			get { return m_xmlDoc.SelectSingleNode("Licensing/LicenseKey").InnerText; }
			set { m_xmlDoc.SelectSingleNode("Licensing/LicenseKey").InnerText = value; }
		}

		public void SaveUpdates()
		{
			m_xmlDoc.Save(m_sFileName);
		}
	}
}
