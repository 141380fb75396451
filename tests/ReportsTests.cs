/*
 * Loads the sample pack's report plug-in by reflection next to the main plug-in and drives it as
 * the host does. Requests go through one shared test Host, and actions come from the plug-in's
 * toolbar and context menu. The Host records nodes and request lines, which the tests then assert
 * on. The constructor keeps an order: each plug-in gets Framework and PluginID before Initialize,
 * and the main plug-in is registered before the report plug-in is created. A background thread
 * closes any message boxes and hands back their texts.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommInterface;
using reporterTORLETRA;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The sample pack's report plug-in (bin/ReportPacks/Sample/SampleReports.dll) loaded as the
	/// host loads it, over AppPlugin and ReportPlugIn, with the pack's main plug-in PropertiesInfo
	/// and a small host double of the tests' own.
	/// </summary>
	public class ReportsTests
	{
		Host m_host = new Host();
		IPlugin m_main = new PropertiesInfo.PropertiesInfoPlugin();
		IPlugin m_reports;

		public ReportsTests()
		{
			m_main.Framework = m_host;
			m_main.PluginID = "MainPluginSample";
			m_main.Initialize();
			m_host.Plugins["MainPluginSample"] = m_main;
			Assembly pack = Assembly.LoadFrom(Home.Path("ReportPacks/Sample/SampleReports.dll"));
			// Keeps the last public, non-abstract type implementing CommInterface.IPlugin, matched
			// case-insensitively; if there is none, m_reports stays null and the next line throws.
			foreach (Type type in pack.GetTypes())
				if (type.IsPublic && !type.IsAbstract && type.GetInterface("CommInterface.IPlugin", true) != null)
					m_reports = (IPlugin)Activator.CreateInstance(type);
			m_reports.Framework = m_host;
			m_reports.PluginID = "appSampleReports";
			m_reports.Initialize();
			m_host.Plugins["appSampleReports"] = m_reports;
		}

		/// <summary>Runs the action and closes each message box it shows, returning their texts.</summary>
		static List<string> CloseMessageBoxes(Action action)
		{
			List<string> texts = new List<string>();
			bool done = false;
			// Every 100 ms, each open form whose type name contains MessageBox is recorded as its
			// caption, a colon and its private msgbox_text (empty if that field is absent). It is
			// then closed through BeginInvoke on its own thread, which frees the action blocked in
			// the modal box.
			Thread closer = new Thread(() =>
			{
				while (!done)
				{
					Thread.Sleep(100);
					foreach (Form f in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
					{
						if (f.GetType().Name.Contains("MessageBox") && f.IsHandleCreated)
						{
							FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
							lock (texts) texts.Add(f.Text + ": " + (text == null ? "" : text.GetValue(f)));
							f.BeginInvoke(new MethodInvoker(f.Close));
						}
					}
				}
			});
			closer.IsBackground = true;
			closer.Start();
			// Setting done in finally stops the poller even if the action throws, and Join lets
			// its last pass finish before texts is returned.
			try { action(); } finally { done = true; closer.Join(); }
			return texts;
		}

		/// <summary>Selects a node and fires the pack's Generate action, as the host's toolbar does.</summary>
		internal UserControl Generate(string id)
		{
			// PluginControl is whatever the plug-in shows after generating; Rows casts it and
			// throws InvalidCastException when no report is shown.
			m_host.SendRequest(null, "appSampleReports", "SetItemId", false, id);
			m_reports.ToolbarActions.Find("Generate").DoAction();
			return m_reports.PluginControl;
		}

		internal static DataGridView Rows(UserControl report)
		{
			return ((ReportPlugIn.CrystalUserControl)report).Viewer.Grid;
		}

		[Fact]
		public void AddSubNodesListsReportsCustomReportsAndFavourites()
		{
			m_host.SendRequest(null, "appSampleReports", "addSubNodes", false, "MainPluginSample", "ReportPacks\\Sample\\Templates\\Images\\");
			Assert.Equal(new[] {
				"appSampleReports/repPlugInCustomers:Customers default",
				"appSampleReports/repPlugInOrders:Orders fav",
				"repPlugInOrders/filterPlugInrepPlugInOrdersBig:Big orders" }, m_host.Nodes);
			Assert.Equal(new[] { "MainApp BeginUpdateDefault ", "MainApp EndUpdateDefault " }, m_host.Lines.FindAll(l => l.StartsWith("MainApp")));
		}
		[Fact]
		public void GenerateShowsTheReportsRowsAndTheCustomReportsWithItsFilter()
		{
			DataGridView rows = Rows(Generate("favrepPlugInOrders"));
			Assert.Equal(4, rows.RowCount);
			Assert.Equal("Bottom Dollar", rows[1, 1].Value);
			Assert.NotNull(m_host.Last("RefreshNode"));

			rows = Rows(Generate("filterPlugInrepPlugInOrdersBig"));
			Assert.Equal(2, rows.RowCount);
			// The DataGridView indexer is [column, row], so these are column 0 of the first two
			// rows.
			Assert.Equal(new object[] { 11L, 12L }, new[] { rows[0, 0].Value, rows[0, 1].Value });
			Assert.Contains("ReportTitle: Big orders", ((ReportPlugIn.CrystalUserControl)m_reports.PluginControl).Viewer.HeaderText);
		}
		[Fact]
		public void CachingKeepsGeneratedReportsAndOffKeepsOnlyTheLast()
		{
			// With caching on, selecting the favourite of the already generated orders report
			// shows the same grid object again, with no new Generate.
			m_host.Caching = true;
			DataGridView orders = Rows(Generate("repPlugInOrders"));
			Generate("repPlugInCustomers");
			m_host.SendRequest(null, "appSampleReports", "SetItemId", false, "favrepPlugInOrders");
			Assert.Same(orders, ((ReportPlugIn.CrystalUserControl)m_reports.PluginControl).Viewer.Grid);

			// With caching off, only the last generated report is kept, so returning to orders
			// shows no report.
			m_host.Caching = false;
			Generate("repPlugInOrders");
			DataGridView customers = Rows(Generate("repPlugInCustomers"));
			Assert.Equal(3, customers.RowCount);
			m_host.SendRequest(null, "appSampleReports", "SetItemId", false, "repPlugInOrders");
			Assert.IsNotType<ReportPlugIn.CrystalUserControl>(m_reports.PluginControl);
		}

		[Fact]
		public void AnEmptyOrFailingConnectionStringShowsItsMessageAndNoReport()
		{
			string dta = Home.Path("ReportPacks/Sample/Data/data.dta");
			using (Home.Keep(dta))
			{
				// Without data.dta the pack has no connection string, so only the configuration
				// message appears.
				System.IO.File.Delete(dta);
				List<string> shown = CloseMessageBoxes(() => Generate("repPlugInOrders"));
				Assert.Equal(new[] { "Report Center: No database connection is configured for this report pack. Set the database source in the pack's options." }, shown);

				// The file is gone, so a connection string naming a database file that does not
				// exist is written through the CCSF-prefixed path.
				PluginSettings settings = new PluginSettings(null, "CCSF|" + dta);
				settings.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=ReportPacks\\Sample\\Data\\Missing.mdb";
				settings.SaveConnectionString();
				m_host.Caching = true;
				shown = CloseMessageBoxes(() => Generate("repPlugInOrders"));
				Assert.Single(shown);
				Assert.Contains("Could not connect to the database. Could not find file 'ReportPacks\\Sample\\Data\\Missing.mdb'.", shown[0]);
				Assert.IsNotType<ReportPlugIn.CrystalUserControl>(m_reports.PluginControl);
			}
		}

		[Fact]
		public void RenameAsksForTheLicenceWhichRefusesSoNothingIsRenamed()
		{
			// Read before the rename, so the last assert can prove the refused rename left the
			// file's text unchanged.
			string config = System.IO.File.ReadAllText(Home.Path("ReportPacks/Sample/Data/pluginConfig.xml"));
			m_host.SendRequest(null, "appSampleReports", "SetItemId", false, "repPlugInOrders");
			List<string> shown = CloseMessageBoxes(() => m_reports.ContextMenuActions.Find("Rename").DoAction());
			Assert.Equal(new[] { "Invalid licence key: Sample Report Pack is not licensed. Enter a valid licence key to use this feature." }, shown);
			Assert.Null(m_host.Last("RenameNode"));
			Assert.Equal(config, System.IO.File.ReadAllText(Home.Path("ReportPacks/Sample/Data/pluginConfig.xml")));
		}
	}
}
