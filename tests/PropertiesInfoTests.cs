/*
 * Tests the pack's PropertiesInfo main plug-in by starting it against a Host, sending requests as
 * the host or as Asker would, and reading back the replies Host records, the pages written into
 * the Templates folder or the dialogs it opens. Start sets Framework and PluginID before
 * Initialize. Dialog tests run the request inside Drive, whose timer hands each newly visible form
 * to a callback on the UI thread. Dismiss records a message box's text from its private field
 * before closing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CommInterface;
using Mono.Data.Sqlite;
using reporterTORLETRA;
using Xunit;

namespace Tests
{
	/// <summary>The pack's main plug-in as the host joins it: IPlugin calls, replies through IFramework.</summary>
	public class PropertiesInfoTests
	{
		const string Pack = "MainPluginSample";

		/// <summary>A report plug-in asking the main plug-in; direct replies land here.</summary>
		class Asker : FrameworkPlugin, IPlugin
		{
			/// <summary>
			/// Record the last request addressed directly to this plug-in, so a test can tell
			/// direct replies from those sent through Host.
			/// </summary>
			public string Method; public object[] List;
			/// <summary>
			/// Replies sent through the host name this id as their target.
			/// </summary>
			public Asker() { _PluginId = "appSampleReports"; }
			int IPlugin.OnRequest(IPlugin sender, string method, params object[] list) { Method = method; List = list; return 0; }
		}

		internal static IPlugin Start(Host host)
		{
			IPlugin plugin = new PropertiesInfo.PropertiesInfoPlugin();
			plugin.Framework = host;
			plugin.PluginID = Pack;
			plugin.Initialize();
			return plugin;
		}

		static string Templates(string file) { return Home.Path("ReportPacks/Sample/Templates/" + file); }
		static string PackData(string file) { return Home.Path("ReportPacks/Sample/Data/" + file); }

		internal static string Page(IPlugin plugin, string key)
		{
			// The page file is deleted first so the read cannot return a page left by an earlier
			// request; if no page is written, ReadAllText throws.
			File.Delete(Templates("OptionsInfo.html"));
			plugin.OnRequest(null, "RequestBrowserPage", key);
			return File.ReadAllText(Templates("OptionsInfo.html"));
		}

		static string SqliteFile(string sql)
		{
			// Home.Temp supplies the path, and SQLite then creates the tables in that file.
			string file = Home.Temp("db.mdb", "");
			using (SqliteConnection con = new SqliteConnection("Data Source=" + file))
			{
				con.Open();
				new SqliteCommand(sql, con).ExecuteNonQuery();
			}
			return file;
		}

		/// <summary>Runs act on each window opened, until the request returns; after 20 s all are closed.</summary>
		internal static void Drive(Action<Form> act, Action request)
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			List<Form> seen = new List<Form>();
			int ticks = 0;
			timer.Tick += delegate
			{
				// After 200 ticks of 100 ms, that is 20 s, every open form is closed so a stuck
				// dialog cannot hang the test.
				if (++ticks > 200)
					OpenForms().ForEach(form => form.Close());
				// seen makes each form handled once; BeginInvoke runs act after the tick returns,
				// so a modal dialog that act opens does not block the timer.
				foreach (Form form in OpenForms())
					if (form.Visible && !seen.Contains(form)) { seen.Add(form); form.BeginInvoke((MethodInvoker)delegate { act(form); }); }
			};
			timer.Start();
			// The timer is stopped even if the request throws.
			try { request(); }
			finally { timer.Stop(); }
		}

		[Fact]
		public void PagesAreWrittenFromTheirTemplatesWithTheRightValues()
		{
			Host host = new Host();
			IPlugin plugin = Start(host);
			Assert.NotNull(plugin.PluginControl);

			string page = Page(plugin, "TREE_OPTIONS_DBSOURCE");
			Assert.Contains("Database Source", page);
			Assert.Contains("Sample Report Pack", page);
			Assert.Contains("Database type: Microsoft Access", page);
			// The trailing < makes the check cover the whole location text, backslashes included.
			Assert.Contains(@"Database location: ReportPacks\Sample\Data\Sample.mdb<", page);
			// The fourth element of the recorded reply holds its arguments, and the first argument
			// is the page control.
			Assert.IsAssignableFrom<UserControl>(((object[])host.Last("ReplyBrowserPage")[3])[0]);
			Assert.Contains("Product status: Invalid license key", Page(plugin, "TREE_OPTIONS_LICENSING"));
			Assert.Contains("Default Scheduling Options", Page(plugin, "TREE_OPTIONS_DEFSCHED"));
			Assert.Contains("Import/Export", Page(plugin, "TREE_OPTIONS_IMPEX"));

			string config = Home.Temp("pluginConfig.xml", "<Configuration><ToolsTree>"
				+ "<tool id='repPlugInOrders' parentId='appSampleReports' name='Orders' description='All orders' />"
				+ "<tool id='repPlugInCustomers' parentId='appSampleReports' name='Customers' description='All customers' /></ToolsTree></Configuration>");
			string data = Home.Temp("pluginData.xml", "<Configuration><Tools><tool toolId='repPlugInOrders'><Filters>"
				+ "<filter id='filterPlugInrepPlugInOrdersBig' name='Big orders' description='Over 100' /></Filters></tool></Tools></Configuration>");
			File.Delete(Templates("ReportInfo.html"));
			File.Delete(Templates("DefaultCategory.html"));
			GeneralInfo.GeneralInfoPlugin pages = new GeneralInfo.GeneralInfoPlugin(new PluginConfig(Pack).TemplatesFolder);
			// A tool id with no data file yields a page built from its pluginConfig description.
			pages.GenerateReportsPage("repPlugInOrders", config, null, Pack);
			Assert.Contains("All orders", File.ReadAllText(Templates("ReportInfo.html")));
			// A filter id is looked up in pluginData, and its page links to the tool that owns it.
			pages.GenerateReportsPage("filterPlugInrepPlugInOrdersBig", config, data, Pack);
			string custom = File.ReadAllText(Templates("ReportInfo.html"));
			Assert.Contains("Big orders", custom);
			Assert.Contains("http://link_id_repPlugInOrders", custom);
			string framework = PackData("pluginFramework.xml");
			using (Home.Keep(framework))
			{
				// A child tool is inserted under the node whose expanded attribute precedes empty
				// parameters, so the category page must list it beside the two configured tools.
				File.WriteAllText(framework, File.ReadAllText(framework).Replace("expanded=\"1\" parameters=\"\" />", "expanded=\"1\"><tool id=\"appSampleMore\" name=\"More\" /></tool>"));
				pages.GenerateReportsPage("appSampleReports", config, null, Pack);
			}
			string category = File.ReadAllText(Templates("DefaultCategory.html"));
			Assert.Contains("http://link_id_appSampleMore", category);
			Assert.Contains("http://link_id_repPlugInCustomers", category);
			Assert.Contains("http://link_id_repPlugInOrders", category);
		}

		[Fact]
		public void ServicesAnswerTheReportPlugins()
		{
			Host host = new Host();
			IPlugin plugin = Start(host);
			Asker asker = new Asker();
			plugin.OnRequest(asker, "RequestDatabaseType");
			// The reply goes through the host, addressed to the asker's id, with false and the
			// database type as arguments.
			Assert.Equal(new object[] { "appSampleReports", "ReplyDatabaseType", false, new object[] { "DB_MSACCESS" } }, host.Sent[0]);
			plugin.OnRequest(asker, "RequestValidLicenseKey");
			Assert.Equal(new object[] { false, PropertiesInfo.LicenseKeyManager.KeyStatus.Invalid }, (object[])host.Last("ReplyValidLicenseKey")[3]);
			plugin.OnRequest(asker, "RequestIsEvaluation");
			// ReplyIsEvaluation reaches the asker directly rather than through the host.
			Assert.Equal("ReplyIsEvaluation", asker.Method);
			Assert.Equal(PropertiesInfo.LicenseKeyManager.KeyStatus.Invalid, asker.List[0]);
		}

		[Fact]
		public void GeneralSettingsBecomeTheReportPluginsConnectionOptions()
		{
			string settings = PackData("pluginSettings.xml");
			using (Home.Keep(settings))
			{
				// The settings >15< and >True< become 45 and False, and the connection reply must
				// then carry these values.
				File.WriteAllText(settings, File.ReadAllText(settings).Replace(">15<", ">45<").Replace(">True<", ">False<"));
				Host host = new Host();
				IPlugin plugin = Start(host);
				Asker asker = new Asker();
				plugin.OnRequest(asker, "RequestConnectionString");
				Assert.Equal(new object[] { @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=ReportPacks\Sample\Data\Sample.mdb;Persist Security Info=False", "DB_MSACCESS", "False", "45", "30" },
					(object[])host.Last("ReplyConnectionString")[3]);
				plugin.OnRequest(asker, "RequestSchedulingInformation");
				Assert.Equal("ReplySchedulingInformation", asker.Method);
				// The scheduling reply carries the same type and numbers; 30 is untouched by the
				// edit.
				Assert.Equal(new object[] { "DB_MSACCESS", "45", "30" }, new object[] { asker.List[1], asker.List[2], asker.List[3] });
			}
		}

		[Fact]
		public void DatabaseSourceDialogRefusesAFileWithoutThePacksTablesAndSavesOneWithThem()
		{
			string lacking = SqliteFile("CREATE TABLE Customers (Id INTEGER)");
			string good = SqliteFile("CREATE TABLE Customers (Id INTEGER); CREATE TABLE Orders (Id INTEGER)");
			using (Home.Keep(PackData("data.dta")))
			{
				IPlugin plugin = Start(new Host());
				List<string> messages = new List<string>();
				Drive(form =>
				{
					if (form is PropertiesInfo.DatabaseSourceDlg)
						foreach (string file in new[] { lacking, good })
						{
							form.Controls.Find("edDbPath", true)[0].Text = file;
							((Button)form.Controls.Find("btnOK", true)[0]).PerformClick();
						}
					else if (form.GetType().Name == "MessageBoxForm")
						Dismiss(form, messages);
				}, () => plugin.OnRequest(null, "TREE_OPTIONS_DBSOURCE"));
				// Only the refusal produces a message box.
				Assert.Single(messages);
				Assert.Contains("does not hold the tables", messages[0]);
				Assert.Contains("Database location: " + good + "<", Page(plugin, "TREE_OPTIONS_DBSOURCE"));
			}
		}

		static List<Form> OpenForms()
		{
			List<Form> list = new List<Form>();
			// Copied so forms can be closed while the list is iterated.
			foreach (Form form in Application.OpenForms) list.Add(form);
			return list;
		}

		/// <summary>Closes a message box and keeps its text.</summary>
		internal static void Dismiss(Form box, List<string> messages)
		{
			// If the box has no msgbox_text field, GetField returns null and the call throws.
			messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
			box.Close();
		}

		[Fact]
		public void ImportExportAndDefaultSchedulingAreForwardedToTheirPlugins()
		{
			Host host = new Host();
			IPlugin plugin = Start(host);
			plugin.OnRequest(null, "TREE_OPTIONS_IMPEX", null);
			plugin.OnRequest(null, "TREE_OPTIONS_DEFSCHED", null);
			// The IMPEX page forwards 1 and the pack id to ImportExport, the same request the GUI
			// import test sends; the DEFSCHED page forwards the pack id to ScheduledReport.
			Assert.Equal(new object[] { "ImportExport", "ReportPackSelect", false, new object[] { 1, Pack } }, host.Sent[0]);
			Assert.Equal(new object[] { "ScheduledReport", "ShowDefaultOptions", false, new object[] { Pack } }, host.Sent[1]);
		}

		[Fact]
		public void LicensingDialogSavesTheKeyAndThePageShowsTheComponentsRefusal()
		{
			string licensing = PackData("pluginLicensing.xml");
			try
			{
				IPlugin plugin = Start(new Host());
				List<string> messages = new List<string>();
				Drive(form =>
				{
					if (form is PropertiesInfo.LicensingDlg)
					{
						form.Controls.Find("edKey", true)[0].Text = "ABCD-1234";
						((Button)form.Controls.Find("btnOK", true)[0]).PerformClick();
					}
					else
						Dismiss(form, messages);
				}, () => plugin.OnRequest(null, "TREE_OPTIONS_LICENSING"));
				// OK saves the key to the licensing file even though a message box then reports it
				// invalid.
				Assert.Contains("ABCD-1234", File.ReadAllText(licensing));
				Assert.Contains("The license key is invalid.", string.Join("|", messages));
				string page = Page(plugin, "TREE_OPTIONS_LICENSING");
				Assert.Contains("Product status: Invalid license key", page);
				Assert.Contains("License key: ABCD-1234", page);
			}
			finally { File.Delete(licensing); }
		}
	}
}
