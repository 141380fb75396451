/*
 * Tests the shared libraries class by class. It covers Config's report-pack lookups, the
 * Framework's tool, menu, filter and schedule walkers, PluginSettings' encrypted files and
 * XmlFileHelper's cursor. It also covers ResStrings, PluginImages, the log writer with its file
 * rollover, and an action with no handler. Most tests write a temp XML file with Home.Temp, change
 * it through one object, then reopen it with a fresh one, so the asserts check what was saved
 * rather than in-memory state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using GarreNo;
using reporterTORLETRA;
using Xunit;

namespace Tests
{
	public class SharedLibrariesTests
	{
		[Fact]
		public void ConfigHasNoPackIdsWhenNoneIsInstalled()
		{
			string settings = Home.Path("Config.xml");
			using (Home.Keep(settings))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(settings);
				XmlNode packs = doc.SelectSingleNode("Config/ReportPacks");
				// With ReportPacks emptied and saved, ReportPackIds is null rather than empty, and
				// a pack's path is an empty string.
				packs.RemoveAll();
				Home.Save(doc, settings);
				Assert.Null(Config.ReportPackIds);
				Assert.Equal("", Config.GetReportPackPath("MainPluginSample"));
			}
		}

		/// <summary>
		/// Help has no sub-menus, and File has no action attribute, which reads as an empty string.
		/// </summary>
		const string ToolsXml = "<Configuration><Menus><menu caption='File'><menu caption='Open' action='show_rp'/><menu caption='Exit' action='actexit'/></menu><menu caption='Help'/></Menus>"
			+ "<ToolsTree><tool id='Main'><tool id='VersionInfo' dll='versionInfo.dll'/><tool id='rep1' name='Report 1'/></tool></ToolsTree></Configuration>";

		[Fact]
		public void FrameworkWalksToolsAndMenusAndFindsTools()
		{
			reporterTORLETRA.Framework fwk = new reporterTORLETRA.Framework(Home.Temp("tools.xml", ToolsXml));
			// MainPlugin is the Main tool and MainTool the ToolsTree above it; GetFirstChildTool
			// starts a cursor that GetNextChildTool advances, giving null after the last child.
			Assert.Equal("Main", fwk.MainPlugin.GetProperty("id"));
			Assert.Equal("VersionInfo", fwk.MainPlugin.GetFirstChildTool().GetProperty("id"));
			Assert.Equal("rep1", fwk.MainPlugin.GetNextChildTool().GetProperty("id"));
			Assert.Null(fwk.MainPlugin.GetNextChildTool());
			// FindTool reaches rep1 through the fav-prefixed id; an unknown id gives null.
			Assert.Equal("Report 1", fwk.MainPlugin.FindTool("favrep1").GetProperty("name"));
			Assert.Null(fwk.MainPlugin.FindTool("none"));
			Assert.Equal("Main", fwk.MainTool.GetFirstChildTool().GetProperty("id"));

			// File's children are walked after MainMenu's cursor has run past the end, so each
			// FxMenu keeps a separate cursor.
			FxMenu file = fwk.MainMenu.GetFirstChildMenu();
			Assert.Equal("File", file.GetProperty("caption"));
			Assert.Equal("Help", fwk.MainMenu.GetNextChildMenu().GetProperty("caption"));
			Assert.Null(fwk.MainMenu.GetNextChildMenu());
			Assert.Equal("show_rp", file.GetFirstChildMenu().GetProperty("action"));
			Assert.Equal("actexit", file.GetNextChildMenu().GetProperty("action"));
			Assert.Equal("", file.GetProperty("action"));
		}

		/// <summary>
		/// rep1 has a default filter and one saved filter, filter1; rep2 has a default filter and
		/// no saved ones.
		/// </summary>
		const string DataXml = "<Configuration><Tools>"
			+ "<tool toolId='rep1'><filter><tabGeneral reportTitle='Report 1'/></filter><Filters><filter id='filter1' name='Mine'/></Filters></tool>"
			+ "<tool toolId='rep2'><filter><tabGeneral reportTitle='Report 2'/></filter><Filters/></tool>"
			+ "</Tools></Configuration>";

		[Fact]
		public void FilterFrameworkMovesToToolsAndAddsFindsAndRemovesFilters()
		{
			string file = Home.Temp("data.xml", DataXml);
			FilterFramework data = new reporterTORLETRA.Framework(file).LNSSData;
			// The fav prefix with a filter id moves to the tool that holds that filter, so the
			// parent is rep1.
			data.MoveToTool("favfilter1");
			Assert.Equal("rep1", data.GetParentID());
			Filter defaultFilter = data.GetDefaultFilter();
			defaultFilter.SelectTab("tabGeneral");
			Assert.Equal("Report 1", defaultFilter.GetProperty("reportTitle", true));
			Assert.Equal("Mine", data.FindFilter("filter1").GetProperty("name", false));

			data.MoveToTool("rep2");
			// The new filter gets id filter2 and is saved under rep2; a fresh load finds it by
			// that id and shows rep2 as its parent.
			data.AddFilter("Added").SetProperty("id", false, "filter2");
			data.SaveFilters(file);
			data.MoveToTool("rep1");
			data.RemoveFilter("filter1");
			data.SaveFilters(file);

			FilterFramework again = new reporterTORLETRA.Framework(file).LNSSData;
			again.MoveToTool("filter2");
			Assert.Equal("rep2", again.GetParentID());
			again.MoveToTool("rep1");
			Assert.Null(again.FindFilter("filter1"));
		}

		[Fact]
		public void ScheduleSettingsCreatesMovesEncryptsAndSaves()
		{
			string file = Home.Temp("sched.xml", "<Configuration><Settings><Default><email/></Default></Settings><Reports><report id='sched0' name='A'/></Reports></Configuration>");
			reporterTORLETRA.Framework fwk = new reporterTORLETRA.Framework(file);
			ScheduleSettings reports = fwk.ScheduleReports;
			// The new report is given id sched1, the next one after sched0, as the reload shows.
			reports.CreateScheduledReportNode();
			reports.SetProperty("name", "B");
			reports.SetEncryptProperty("password", "secret");
			Assert.NotEqual("secret", reports.GetProperty("password"));
			// A new ReportPack node gets email and folder children, both marked isUsed="1".
			reports.createRPSettingsNode("pack1");
			reports.SaveConfigFile(file);
			XmlDocument saved = new XmlDocument();
			saved.Load(file);
			Assert.Equal("<email isUsed=\"1\" /><folder isUsed=\"1\" />", saved.SelectSingleNode("//ReportPack[@id='pack1']").InnerXml);

			reports = new reporterTORLETRA.Framework(file).ScheduleReports;
			// MoveFirstReport and MoveNextReport walk the reports in file order and return false
			// after the last.
			Assert.True(reports.MoveFirstReport());
			Assert.Equal("A", reports.GetProperty("name"));
			Assert.True(reports.MoveNextReport());
			Assert.Equal("sched1", reports.GetProperty("id"));
			Assert.Equal("secret", reports.GetEncryptProperty("password"));
			Assert.False(reports.MoveNextReport());
			Assert.True(reports.MoveToReport("sched0"));
			reports.RemoveReport("sched0");
			Assert.False(reports.MoveToReport("sched0"));
		}

		[Fact]
		public void PluginSettingsReadsTheConnectionStringItEncrypted()
		{
			// The second argument is the connection string file; the string is saved encrypted, so
			// the provider text is absent from the file, and reading it back decrypts it.
			string file = Home.Temp("data.dta", "");
			PluginSettings writer = new PluginSettings(null, file);
			writer.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=x.mdb";
			writer.SaveConnectionString();
			Assert.DoesNotContain("Jet", File.ReadAllText(file));
			Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=x.mdb", new PluginSettings(null, file).ConnectionString);

			// The create prefixes encrypt a plain file in place.
			string plain = Home.Temp("plain.dta", "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=y.mdb");
			Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=y.mdb", new PluginSettings(null, "CCSF|" + plain).ConnectionString);
			Assert.DoesNotContain("Jet", File.ReadAllText(plain));
			Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=y.mdb", new PluginSettings(null, plain).ConnectionString);
			// The first argument is the settings file, read with or without the CSDF prefix:
			// param1 gives ProductId 7 and param4 gives EditDatabaseName 1.
			string settings = Home.Temp("settings.dta", "<ReportPackConfiguration><Settings><param1>7</param1><param4>1</param4></Settings></ReportPackConfiguration>");
			Assert.Equal(7, new PluginSettings("CSDF|" + settings, null).ProductId);
			Assert.Equal(1, new PluginSettings(settings, null).EditDatabaseName);
		}

		/// <summary>
		/// The first tool has no toolId, and rep2's filter holds tabGeneral then tabOther.
		/// </summary>
		const string HelperXml = "<Configuration><Tools><tool /><tool toolId='rep1' /><tool toolId='rep2'><filter><tabGeneral reportTitle='Report 2' /><tabOther /></filter></tool></Tools></Configuration>";

		[Fact]
		public void XmlFileHelperKeepsItsCursorOnTheNodeItFindsMovesToEditsAndSaves()
		{
			string file = Home.Temp("data.xml", HelperXml);
			XmlFileHelper helper = new XmlFileHelper();
			Assert.True(helper.LoadFile(file) && helper.SetParentNode("Configuration/Tools"));
			// The first tool has no toolId; the finds pass over it and leave the index one past the node found.
			Assert.NotNull(helper.GetNodeWithAttribute("toolId", "rep2"));
			Assert.True(helper.FindNodeWithAttribute("toolId", "rep1") && helper.MoveNextChildNode());
			Assert.Equal("rep2", helper.GetAttribute("toolId"));
			// Two steps back reach the tool without toolId, and one step forward returns to rep1.
			Assert.True(helper.MovePreviousChildNode() && helper.MovePreviousChildNode() && helper.MoveNextChildNode());
			Assert.Equal("rep1", helper.GetAttribute("toolId"));

			// As the rename does: the second same-named tool, its first child, and its tabGeneral, still current after saving.
			Assert.True(helper.MoveNextChildNode() && helper.SetCurrentNodeAsParent());
			Assert.True(helper.MoveNextChildNode() && helper.SetCurrentNodeAsParent());
			Assert.True(helper.MoveNextChildNode() && helper.SetAttribute("reportTitle", "Renamed") && helper.SaveFile());
			Assert.Equal("tabGeneral", helper.CurrentNode.Name);

			// Deletes, appends and replaces all act on that same parent.
			Assert.True(helper.MoveNextChildNode() && helper.DeleteNode());
			// The expected file shows that ReplaceNode replaced tabA, the first appended node,
			// while tabB stays and tabC goes last.
			Assert.True(helper.AppendNode(helper.CreateNode("tabA")) && helper.AppendNode(helper.CreateNode("tabB")) && helper.SaveFile());
			Assert.True(helper.ReplaceNode(helper.CreateNode("tabR")) && helper.AppendNode(helper.CreateNode("tabC")) && helper.SaveFile());
			XmlDocument saved = new XmlDocument();
			saved.Load(file);
			// The expectation is HelperXml with double quotes and the edits applied, compared as
			// exact OuterXml text.
			Assert.Equal(HelperXml.Replace("'", "\"").Replace("Report 2", "Renamed").Replace("<tabOther />", "<tabR /><tabB /><tabC />"), saved.OuterXml);
		}

		[Fact]
		public void ResStringsGivesModuleStringsForALanguage()
		{
			string file = Home.Temp("strings.xml", "<modulestrings><module id='General'><string id='IDS_A'>Pack {0}</string></module></modulestrings>");
			ResStrings strings = new ResStrings(file);
			strings.SetModule("General");
			Assert.Equal("Pack {0}", strings.GetString("IDS_A"));
			Assert.Equal("Pack X", strings.GetFormatedString("IDS_A", "X"));
			// An unknown string id gives an empty string, not an error.
			Assert.Equal("", strings.GetString("IDS_None"));

			// This constructor takes built-in strings for a language code; an unknown code such as
			// Xx leaves the lookup empty.
			ResStrings english = new ResStrings(true, "En");
			english.SetModule("General");
			Assert.Equal("Report Center", english.GetString("IDS_MsgBox_Title"));
			ResStrings missing = new ResStrings(true, "Xx");
			missing.SetModule("General");
			Assert.Equal("", missing.GetString("IDS_MsgBox_Title"));
		}

		[Fact]
		public void PluginImagesResolvesAnImageOrFallsBackToTheEmptyImage()
		{
			string settings = Home.Temp("pluginSettings.xml", "<PluginConfiguration><Configuration Section='Images'><image id='A'>a.ico</image><image id='B'>missing.ico</image></Configuration></PluginConfiguration>");
			string folder = Path.GetDirectoryName(settings);
			File.WriteAllText(Path.Combine(folder, "a.ico"), "");
			PluginImages images = new PluginImages(settings, folder);
			// The path is the folder joined with a backslash; an image whose file is missing and
			// an unknown id both give Config.EmptyImagePath.
			Assert.Equal(folder + "\\a.ico", images.GetImageFile("A"));
			Assert.Equal(Config.EmptyImagePath, images.GetImageFile("B"));
			Assert.Equal(Config.EmptyImagePath, images.GetImageFile("C"));
		}

		[Fact]
		public void LoggingWritesOnlyTheLevelsItsSwitchLetsThrough()
		{
			LANDETROLog.InitializeLogging();
			// The log is Log plus the process module name without .exe, as a .csv in
			// Config.DebugFolder; the random mark singles out this test's lines.
			string log = Path.Combine(Config.DebugFolder, "Log" + Process.GetCurrentProcess().MainModule.ModuleName.Replace(".exe", "") + ".csv");
			string mark = Guid.NewGuid().ToString("N");
			// The private static switch is read by reflection and restored in finally, so later
			// logging keeps its level.
			TraceSwitch sw = (TraceSwitch)typeof(LANDETROLog).GetField("traceSwitch", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			TraceLevel level = sw.Level;
			try
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "info {0} {1}", mark, 1);
				// At Error level the second info and the warning are dropped, so of the four
				// entries only the first info and the error are written.
				sw.Level = TraceLevel.Error;
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "info {0} {1}", mark, 2);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "warning {0}", mark);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "error {0}", mark);
			}
			finally { sw.Level = level; }
			// Lines containing the mark are kept in the order they were written.
			string[] lines = Array.FindAll(ReadShared(log).Split('\n'), l => l.Contains(mark));
			Assert.Equal(2, lines.Length);
			Assert.Contains("\"info   \",\"Tests\",\"SharedLibrariesTests.LoggingWritesOnlyTheLevelsItsSwitchLetsThrough:info " + mark + " 1\"", lines[0]);
			Assert.Contains(",0,\"#", lines[1]);
			Assert.Contains("error " + mark, lines[1]);
		}

		[Fact]
		public void LogPast3MBGoesToItsBakFileAndStartsAgainWithTheHeader()
		{
			string file = Home.Temp("Log.csv", "");
			// One byte more than 3000000 is written; the whole write ends up in the .bak file, and
			// the log restarts with only its header line.
			using (LogFileStream log = new LogFileStream(file))
				log.Write(new byte[3000001], 0, 3000001);
			Assert.Equal(3000001, new FileInfo(file + ".bak").Length);
			Assert.Equal("Date,Time,Milliseconds,Log Level,Process ID,Thread ID,Event Type,Source,Description\r\n", File.ReadAllText(file));
		}

		[Fact]
		public void AnActionWithoutAHandlerDoesNothing()
		{
			// Passes as long as DoAction on an action with no handler does not throw.
			new CommInterface.ActionsCollection().Add("open", "Open", false).DoAction();
		}

		static string ReadShared(string file)
		{
			// FileShare.ReadWrite lets the file be read while the logger still has it open.
			using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				return new StreamReader(fs).ReadToEnd();
		}
	}
}
