using System.Windows.Forms;

using AppPlugin;
using CommInterface;
using reporterTORLETRA;

namespace SampleReports
{
	/// <summary>
	/// The sample pack's report plug-in. It lists IPlugin again so the host's requests reach
	/// AppPlugIn.OnRequest, names the pack's files, and supplies the filter values and the SQL.
	/// </summary>
	public class SampleReportsPlugIn : AppPlugIn, IPlugin
	{
		private SampleEntity m_entity = new SampleEntity();

		public SampleReportsPlugIn()
		{
			m_sMainPluginId = "MainPluginSample";
			m_plugin = new PluginConfig(m_sMainPluginId);
			m_sConfigFile = m_plugin.PluginConfigFile;
			m_sDataFile = m_plugin.PluginDataFile;
			CreateBrowserPlugin();

			_ToolbarActions = new ActionsCollection();
			_ToolbarActions.Add("Generate", "Generate report", false, new EventOnAction(OnGenerate));
			_ContextMenuActions = new ActionsCollection();
			_ContextMenuActions.Add("Generate", "Generate report", false, new EventOnAction(OnGenerate));
			_ContextMenuActions.Add("Rename", "Rename", true, new EventOnAction(EventOnAction_Rename));
		}

		/// <summary>The generated report when there is one for the item, else its info page.</summary>
		public UserControl PluginControl
		{
			get { return GetPluginControl(); }
		}

		/// <summary>
		/// The strings are asked for once the host has set the framework; this also sets the
		/// pack-language strings that LoadReport uses, even when the main plug-in's reply is lost.
		/// </summary>
		public void Initialize()
		{
			ResStrings res = Strings;
		}

		public override IEntityPlugin GetReportParams()
		{
			return m_entity;
		}

		/// <summary>The query's SQL from pluginQueries.xml; the conditions are bound to its parameters.</summary>
		public override string GetSqlString(string p_sQueryId, string[] p_strConditions)
		{
			Framework fwk = new Framework(m_plugin.PluginQueriesFile);
			return fwk.LNSSData.GetSqlQuery(p_sQueryId, m_sDatabaseType == null ? "DB_MSACCESS" : m_sDatabaseType);
		}

		/// <summary>Generates the selected report or custom report, then shows it.</summary>
		public void OnGenerate(object sender)
		{
			if (m_strItemId == null || !(m_strItemId.Replace("fav", "").StartsWith("rep") || m_strItemId.Replace("fav", "").StartsWith("filter")))
				return;
			LoadReport(m_strItemId.StartsWith("fav") ? m_strItemId.Substring(3) : m_strItemId, null);
			_Framework.SendRequest(this, "MainApp", "RefreshNode");
		}
	}

	/// <summary>The report values a sample filter holds in its tabGeneral element.</summary>
	public class SampleEntity : IEntityPlugin
	{
		public UserControl PluginControl
		{
			get { return null; }
		}

		public void SaveData(Filter p_filter)
		{
		}

		public bool ValidateData(bool Silent)
		{
			return true;
		}

		public void LoadData(AppPlugIn p_appPlugIn, Filter p_filter)
		{
		}

		public string GetLabel()
		{
			return "Minimum amount";
		}

		/// <summary>The report's title parameter.</summary>
		public string[,] GetParametersValues(Filter p_filter, string sRunCondition)
		{
			p_filter.SelectTab("tabGeneral");
			return new string[,] { { "ReportTitle", p_filter.GetProperty("reportTitle", true) } };
		}

		public string[,] GetParametersValues(ScheduleSettings schedSettings, string sRunCondition, Filter filter)
		{
			return GetParametersValues(ScheduleFilter(schedSettings, filter), sRunCondition);
		}

		/// <summary>The query's condition: the minimum order amount.</summary>
		public string[] GetDataParam(AppPlugIn p_appPlugIn, Filter p_filter)
		{
			p_filter.SelectTab("tabGeneral");
			return new string[] { p_filter.GetProperty("minAmount", true) };
		}

		public string[] GetDataParam(AppPlugIn p_appPlugIn, ScheduleSettings p_schedSettings, string p_sConnectionString, string p_sDatabaseType, Filter filter)
		{
			return GetDataParam(p_appPlugIn, ScheduleFilter(p_schedSettings, filter));
		}

		/// <summary>The schedule's own filter (filterPlugIn + report id + schedule id) when the pack's data has one, else the given one.</summary>
		private Filter ScheduleFilter(ScheduleSettings schedSettings, Filter filter)
		{
			string sFilterId = "filterPlugIn" + schedSettings.GetProperty("reportid") + schedSettings.GetProperty("id");
			FilterFramework data = new Framework(new PluginConfig("MainPluginSample").PluginDataFile).LNSSData;
			data.MoveToTool(sFilterId);
			Filter own = data.FindFilter(sFilterId);
			return own != null ? own : filter;
		}

		public void ProcessMessage(string p_strMessage, params object[] list)
		{
		}
	}
}
