using System;
using System.Xml;

namespace reporterTORLETRA
{
	/// <summary>
	/// Opens one configuration XML file and hands out its views. Each view is made once per
	/// loaded file, so callers that step through it on separate reads keep one cursor.
	/// </summary>
	public class Framework
	{
		private XmlDocument m_xmlDoc;
		private FxTool m_mainTool;
		private FxTool m_mainPlugin;
		private FxMenu m_mainMenu;
		private FilterFramework m_lnssData;
		private ScheduleSettings m_scheduleReports;
		private ScheduleSettings m_scheduleSettings;

		public Framework()
		{
		}

		public Framework(string p_strXmlFileName)
		{
			SetXMLFileName(p_strXmlFileName);
		}

		/// <summary>
		/// Loads the file and drops the views of the previous one.
		/// </summary>
		public void SetXMLFileName(string p_strXmlFileName)
		{
			m_xmlDoc = new XmlDocument();
			m_xmlDoc.Load(p_strXmlFileName);
			m_mainTool = m_mainPlugin = null;
			m_mainMenu = null;
			m_lnssData = null;
			m_scheduleReports = m_scheduleSettings = null;
		}

		private XmlNode Node(string p_strXPath)
		{
			return m_xmlDoc.SelectSingleNode(p_strXPath);
		}

		/// <summary>The tools list, Configuration/ToolsTree.</summary>
		public FxTool MainTool
		{
			get
			{
				if (m_mainTool == null && Node("Configuration/ToolsTree") != null)
					m_mainTool = new FxTool(Node("Configuration/ToolsTree"), m_xmlDoc);
				return m_mainTool;
			}
		}

		/// <summary>The first tool of Configuration/ToolsTree.</summary>
		public FxTool MainPlugin
		{
			get
			{
				if (m_mainPlugin == null && Node("Configuration/ToolsTree/tool") != null)
					m_mainPlugin = new FxTool(Node("Configuration/ToolsTree/tool"), m_xmlDoc);
				return m_mainPlugin;
			}
		}

		/// <summary>The menus, Configuration/Menus.</summary>
		public FxMenu MainMenu
		{
			get
			{
				if (m_mainMenu == null && Node("Configuration/Menus") != null)
					m_mainMenu = new FxMenu(Node("Configuration/Menus"), m_xmlDoc);
				return m_mainMenu;
			}
		}

		/// <summary>The tools' filters, Configuration/Tools.</summary>
		public FilterFramework LNSSData
		{
			get
			{
				if (m_lnssData == null && Node("Configuration/Tools") != null)
					m_lnssData = new FilterFramework(Node("Configuration/Tools"), m_xmlDoc);
				return m_lnssData;
			}
		}

		/// <summary>The scheduled reports, Configuration/Reports.</summary>
		public ScheduleSettings ScheduleReports
		{
			get
			{
				if (m_scheduleReports == null && Node("Configuration/Reports") != null)
					m_scheduleReports = new ScheduleSettings(Node("Configuration/Reports"), m_xmlDoc);
				return m_scheduleReports;
			}
		}

		/// <summary>The default e-mail and folder settings, Configuration/Settings/Default.</summary>
		public ScheduleSettings ScheduleSettings
		{
			get
			{
				if (m_scheduleSettings == null && Node("Configuration/Settings/Default") != null)
					m_scheduleSettings = new ScheduleSettings(Node("Configuration/Settings/Default"), m_xmlDoc);
				return m_scheduleSettings;
			}
		}
	}
}
