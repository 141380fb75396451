/*
 * Exercises the import/export tool end to end in three ways: through the console program run as a
 * child process, through ImpexTool called in process, and through the host's main window. Each
 * test that touches settings runs inside Installed(), which snapshots the scheduled-reports file
 * and the pack's three data files into a Restore, overwrites them with known content, and rolls
 * them back when the using block ends. Console runs collect the output and exit code after stdin
 * is closed. The GUI test answers forms from a WinForms timer inside RunGui, which reads the
 * target file from the static s_guiFile, so s_guiFile must be set before RunGui starts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Framework;
using TD.SandBar;
using ImpExLibrary;
using reporterTORLETRA;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Tests
{
	public class ImpExTests
	{
		/// <summary>
		/// Application id of the sample report pack; it locates the pack's Data folder and is the
		/// id the GUI request passes.
		/// </summary>
		const string Pack = "MainPluginSample";
		static readonly string Sched = Config.ScheduledReportsFile;
		static readonly string Data = Path.Combine(Config.GetReportPackPath(Pack), "Data");
		static readonly string PlugData = Path.Combine(Data, "pluginData.xml");
		static readonly string PlugConfig = Path.Combine(Data, "pluginConfig.xml");
		/// <summary>
		/// Path of the pack's data.dta; its text is what the export puts into the ConnectionString
		/// category and the import writes back.
		/// </summary>
		static readonly string ConnStr = Path.Combine(Data, "data.dta");

		/// <summary>Writes the test's own settings into the installed files; Dispose puts back what was there.</summary>
		static IDisposable Installed()
		{
			// The snapshot is taken before any write, so Dispose can return every file to its
			// prior bytes and delete the ones that did not exist.
			Restore keep = new Restore(Sched, PlugData, PlugConfig, ConnStr);
			// Scheduled report sched1 hangs under filterPlugInBig and the default folder is
			// SavedReports; the export test reads both back.
			File.WriteAllText(Sched, "<Configuration><Settings><Default><folder isUsed=\"1\" folder=\"SavedReports\" /></Default></Settings><Reports>"
				+ "<report id=\"sched1\" parentID=\"filterPlugInBig\" name=\"Daily big\" applicationid=\"MainPluginSample\" /></Reports></Configuration>");
			// repPlugInOrders holds two filters and repPlugInCustomers none; the clash test relies
			// on the ids filterPlugInBig and filterPlugInAll and the names Big orders and All
			// orders already being taken.
			File.WriteAllText(PlugData, "<Configuration><Tools><tool toolId=\"repPlugInCustomers\"><Filters /></tool><tool toolId=\"repPlugInOrders\"><Filters>"
				+ "<filter id=\"filterPlugInBig\" name=\"Big orders\"><tabGeneral minAmount=\"100\" /></filter><filter id=\"filterPlugInAll\" name=\"All orders\" /></Filters></tool></Tools></Configuration>");
			// Only repPlugInOrders is marked favorite, so the exported FavoriteDefaultReports
			// category holds exactly that id.
			File.WriteAllText(PlugConfig, "<Configuration><ToolsTree><tool id=\"repPlugInCustomers\" name=\"Customers\" favorite=\"0\" parentId=\"appSampleReports\" visible=\"1\" />"
				+ "<tool id=\"repPlugInOrders\" name=\"Orders\" favorite=\"1\" parentId=\"appSampleReports\" visible=\"1\" /></ToolsTree></Configuration>");
			File.WriteAllText(ConnStr, "Q29ubg==\n");
			return keep;
		}

		/// <summary>
		/// Holds each file's bytes as they were at construction, with null for a file that did not
		/// exist then.
		/// </summary>
		class Restore : IDisposable
		{
			Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();
			public Restore(params string[] files) { foreach (string f in files) m_files[f] = File.Exists(f) ? File.ReadAllBytes(f) : null; }
			public void Dispose()
			{
				foreach (KeyValuePair<string, byte[]> f in m_files)
				{
					// A file that was absent before the test is deleted rather than left with test
					// content; File.Delete does nothing for a missing file.
					if (f.Value == null) File.Delete(f.Key); else File.WriteAllBytes(f.Key, f.Value);
					// Any .bak file beside each path is deleted as well, so one test's backups
					// cannot satisfy or break another test's .bak checks.
					File.Delete(f.Key + ".bak");
				}
			}
		}

		/// <summary>Runs the console program from bin/ as its users do, feeding stdin.</summary>
		static int RunConsole(string args, out string output)
		{
			// xvfb-run -a gives the mono process a virtual X display on a free server number; the
			// working folder is the home folder, so relative /path values resolve there.
			ProcessStartInfo psi = new ProcessStartInfo("xvfb-run", "-a mono RCImpExConsole.exe " + args);
			psi.WorkingDirectory = Config.HomeFolder;
			psi.UseShellExecute = false;
			psi.RedirectStandardInput = psi.RedirectStandardOutput = true;
			// MONO_IOMAP=all lets Mono resolve paths case-insensitively and with backslash
			// separators.
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process p = Process.Start(psi))
			{
				// One empty line is sent and stdin is closed before reading, so any read of stdin
				// gets a line and then end of input instead of blocking. Reading stdout to the end
				// before WaitForExit keeps a full pipe from stalling the child.
				p.StandardInput.WriteLine();
				p.StandardInput.Close();
				output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return p.ExitCode;
			}
		}

		/// <summary>
		/// Removes every date attribute, so two exports taken at different times compare equal as
		/// text.
		/// </summary>
		static string Settings(string exportFile)
		{
			// For example, <Product name="RC35" date="x" build="1"> becomes <Product name="RC35"
			// build="1">, because the leading space is removed along with the attribute.
			return Regex.Replace(File.ReadAllText(exportFile), " date=\"[^\"]*\"", "");
		}

		/// <summary>
		/// Calls SetProcess in process with items passed through unchanged, and returns its result
		/// code, which is 0 for the successful runs in these tests.
		/// </summary>
		static int Import(string file, int items)
		{
			return new ImpexTool().SetProcess(true, 1, file, items, null);
		}

		/// <summary>
		/// Wraps body in an ExportFile root of version 1.0.0, stores it through Home.Temp under
		/// imp.xml, and returns the path the tests pass on.
		/// </summary>
		static string Xml(string body)
		{
			return Home.Temp("imp.xml", "<ExportFile version=\"1.0.0\">" + body + "</ExportFile>");
		}

		[Fact]
		public void ConsoleExportWritesRcAndPackSettings()
		{
			string output;
			using (Installed())
			{
				string file = Home.Path("impex1.xml");
				// With /processitems:3 both the RC35_EXPORT and MainPluginSample_EXPORT sections
				// are written; the asserts below read each category back against what Installed
				// wrote.
				Assert.Equal(0, RunConsole("/operation:2 /path:impex1.xml /processitems:3 /silent:1", out output));
				XmlDocument doc = new XmlDocument();
				doc.Load(file);
				// The RC section carries the running build in its Product build attribute.
				Assert.Equal(Config.Build, doc.SelectSingleNode("ExportFile/Export[@name='RC35_EXPORT']/Product[@name='RC35']/@build").Value);
				XmlNode rp = doc.SelectSingleNode("ExportFile/Export[@name='MainPluginSample_EXPORT']/Product");
				Assert.Equal("SavedReports", doc.SelectSingleNode("//Category[@name='DefaultSchedulingOptions']/folder/@folder").Value);
				// The exported filter gains a toolId attribute naming the tool whose Filters held
				// it; the pack data records that only as the parent element.
				Assert.Equal("repPlugInOrders", rp.SelectSingleNode("Category[@name='CustomReports']/filter[@id='filterPlugInBig']/@toolId").Value);
				Assert.NotNull(rp.SelectSingleNode("Category[@name='ScheduledReports']/report[@id='sched1']"));
				Assert.Equal("repPlugInOrders", rp.SelectSingleNode("Category[@name='FavoriteDefaultReports']/DefaultReport/@id").Value);
				// The category text matches the file's content without the newline Installed wrote
				// after it.
				Assert.Equal("Q29ubg==", rp.SelectSingleNode("Category[@name='ConnectionString']").InnerText);

				// Shown on the console: the result line, exit code 0; RC only with /processitems:1; /backup in the fifth slot.
				Assert.Equal(0, RunConsole("/operation:2 /path:impex1.xml /processitems:1 /backup:0", out output));
				Assert.Contains("Export finished", output);
				doc.Load(file);
				// With only RC processed, the existing file is rewritten with a single Export
				// section rather than appended to.
				Assert.Equal(1, doc.SelectNodes("ExportFile/Export").Count);
				// A pack whose add-in throws while exporting or importing fails the run.
				using (Home.Keep(Home.Path("ReportPacks/Sample/Data/pluginFramework.xml")))
				{
					// Points impExpDll, which is empty in the installed file, at this test
					// assembly, whose IImpExp implementation is ThrowingAddIn.
					string fw = Home.Path("ReportPacks/Sample/Data/pluginFramework.xml");
					File.WriteAllText(fw, File.ReadAllText(fw).Replace("impExpDll=\"\"", "impExpDll=\"../../Tests.dll\""));
					Assert.Equal(-30, new ImpexTool().SetProcess(true, 2, file, 2, null));
					Assert.Equal(-30, Import(Xml("<Export name=\"MainPluginSample_EXPORT\"><Product name=\"MainPluginSample\" build=\"100\" /></Export>"), 2));
				}
				// Restore does not track the export file, so it is removed here.
				File.Delete(file);

				// A missing folder is a failure, not "Export finished".
				Assert.Equal(226, RunConsole("/operation:2 /path:nodir/impex1.xml /processitems:3 /silent:1", out output));
			}
		}

		[Fact]
		public void ConsoleImportBringsTheExportedSettingsBack()
		{
			string output;
			using (Installed())
			{
				// The first export records the installed settings as text, without dates.
				Assert.Equal(0, RunConsole("/operation:2 /path:impex2.xml /processitems:3 /silent:1", out output));
				string exported = Settings(Home.Path("impex2.xml"));
				// Each source is overwritten with different values: another folder, no scheduled
				// reports, no filters, no favourite and other connection text. Only the import can
				// bring the originals back.
				File.WriteAllText(Sched, "<Configuration><Settings><Default><folder isUsed=\"0\" folder=\"Elsewhere\" /></Default></Settings><Reports /></Configuration>");
				File.WriteAllText(PlugData, "<Configuration><Tools><tool toolId=\"repPlugInCustomers\"><Filters /></tool><tool toolId=\"repPlugInOrders\"><Filters /></tool></Tools></Configuration>");
				File.WriteAllText(PlugConfig, File.ReadAllText(PlugConfig).Replace("favorite=\"1\"", "favorite=\"0\""));
				File.WriteAllText(ConnStr, "other\n");

				Assert.Equal(0, RunConsole("/operation:1 /path:impex2.xml /processitems:3", out output));
				Assert.Contains("Import finished", output);
				// A successful import must leave no .bak copy of the pack data or of the
				// scheduled-reports file.
				Assert.False(File.Exists(PlugData + ".bak") || File.Exists(Sched + ".bak"));
				Assert.Equal(0, RunConsole("/operation:2 /path:impex3.xml /processitems:3 /silent:1", out output));
				// A second export after the import must match the first export apart from dates,
				// which shows every category came back.
				Assert.Equal(exported, Settings(Home.Path("impex3.xml")));
				File.Delete(Home.Path("impex2.xml"));
				File.Delete(Home.Path("impex3.xml"));
			}
		}

		[Fact]
		public void ImportRenamesClashingIdsAndNamesAndSkipsDuplicates()
		{
			// Each filter hits one rule: an exact copy of an existing filter, a new id with a
			// taken name, a free id whose name only ends like a taken one, a taken id, and a tool
			// the pack lacks. The reports repeat the pattern for ids and names.
			string file = Xml("<Export name=\"MainPluginSample_EXPORT\"><Product name=\"MainPluginSample\" build=\"100\">"
				+ "<Category name=\"CustomReports\">"
				+ "<filter toolId=\"repPlugInOrders\" id=\"filterPlugInBig\" name=\"Big orders\" />"
				+ "<filter toolId=\"repPlugInOrders\" id=\"filterPlugInNew\" name=\"Big orders\" />"
				+ "<filter toolId=\"repPlugInOrders\" id=\"filterPlugInAll0\" name=\"orders\" />"
				+ "<filter toolId=\"repPlugInOrders\" id=\"filterPlugInAll\" name=\"Small orders\" />"
				+ "<filter toolId=\"repMissing\" id=\"filterPlugInX\" name=\"X\" /></Category>"
				+ "<Category name=\"ScheduledReports\">"
				+ "<report id=\"sched1\" parentID=\"filterPlugInBig\" name=\"Daily big\" applicationid=\"MainPluginSample\" />"
				+ "<report id=\"sched0\" parentID=\"repPlugInCustomers\" name=\"Monthly\" applicationid=\"MainPluginSample\" />"
				+ "<report id=\"sched1\" parentID=\"filterPlugInAll\" name=\"Weekly\" applicationid=\"MainPluginSample\" />"
				+ "<report id=\"sched9\" parentID=\"repPlugInCustomers\" name=\"Daily big\" applicationid=\"MainPluginSample\" /></Category>"
				+ "<Category name=\"FavoriteDefaultReports\"><DefaultReport id=\"repPlugInCustomers\" name=\"Customers\" /><DefaultReport id=\"repMissing\" name=\"M\" /></Category>"
				+ "<Category name=\"ConnectionString\"><![CDATA[bmV3]]></Category></Product></Export>");
			using (Installed())
			{
				Assert.Equal(0, Import(file, 2));
				XmlDocument data = new XmlDocument(), sched = new XmlDocument(), cfg = new XmlDocument();
				data.Load(PlugData);
				sched.Load(Sched);
				cfg.Load(PlugConfig);
				// Trace: filterPlugInBig with the same name is dropped as already present.
				// filterPlugInNew keeps its id, but its name becomes Big orders0. filterPlugInAll0
				// and orders are both free. filterPlugInAll is taken and filterPlugInAll0 was just
				// added, so it becomes filterPlugInAll1.
				string[] filters = data.SelectNodes("//tool[@toolId='repPlugInOrders']/Filters/filter").Cast<XmlNode>()
					.Select(n => n.Attributes["id"].Value + "=" + n.Attributes["name"].Value).ToArray();
				// Ids and names taken earlier in the same import count as taken; "orders" is not "All orders".
				Assert.Equal(new[] { "filterPlugInBig=Big orders", "filterPlugInAll=All orders", "filterPlugInNew=Big orders0", "filterPlugInAll0=orders", "filterPlugInAll1=Small orders" }, filters);
				// A filter whose toolId names no tool in the pack data is not imported.
				Assert.Null(data.SelectSingleNode("//filter[@id='filterPlugInX']"));
				string[] reports = sched.SelectNodes("//report").Cast<XmlNode>()
					.Select(n => n.Attributes["id"].Value + ":" + n.Attributes["parentID"].Value + ":" + n.Attributes["name"].Value).ToArray();
				// The first sched1 matches the installed one and is dropped. The second sched1
				// becomes sched2, and its parentID follows its filter to the new id
				// filterPlugInAll1. sched9 keeps its id, but its taken name gains (1), whereas
				// filter names gain a bare digit.
				Assert.Equal(new[] { "sched1:filterPlugInBig:Daily big", "sched0:repPlugInCustomers:Monthly", "sched2:filterPlugInAll1:Weekly", "sched9:repPlugInCustomers:Daily big(1)" }, reports);
				// The re-pointed report also gains a reportname attribute holding the name of the
				// filter it now points to.
				Assert.Equal("Small orders", sched.SelectSingleNode("//report[@id='sched2']/@reportname").Value);
				// repPlugInCustomers becomes a favourite, and the unknown repMissing entry does
				// not make the import fail.
				Assert.Equal("1", cfg.SelectSingleNode("//tool[@id='repPlugInCustomers']/@favorite").Value);
				// The CDATA text replaces the whole connection file, with no newline added.
				Assert.Equal("bmV3", File.ReadAllText(ConnStr));
			}
		}

		[Fact]
		public void FailedImportStepsReturnTheirCodeAndRestoreTheFiles()
		{
			// The scheduled report lacks a name attribute while the filter before it is valid, so
			// unchanged files afterwards show that a failing step leaves none of the file's other
			// parts behind.
			string noName = Xml("<Export name=\"MainPluginSample_EXPORT\"><Product name=\"MainPluginSample\" build=\"100\">"
				+ "<Category name=\"CustomReports\"><filter toolId=\"repPlugInOrders\" id=\"filterPlugInNew\" name=\"New\" /></Category>"
				+ "<Category name=\"ScheduledReports\"><report id=\"sched5\" parentID=\"repPlugInOrders\" applicationid=\"MainPluginSample\" /></Category>"
				+ "<Category name=\"FavoriteDefaultReports\"><DefaultReport id=\"repPlugInCustomers\" name=\"Customers\" /></Category></Product></Export>");
			// A build far above the running one; the test expects -6 for the RC section and -7 for
			// the pack section.
			string newerRc = Xml("<Export name=\"RC35_EXPORT\"><Product name=\"RC35\" build=\"999999\"><Category name=\"DefaultSchedulingOptions\" /></Product></Export>");
			string newerRp = Xml("<Export name=\"MainPluginSample_EXPORT\"><Product name=\"MainPluginSample\" build=\"999\" /></Export>");
			using (Installed())
			{
				string[] files = { Sched, PlugData, PlugConfig, ConnStr };
				// The text of all four files is recorded so it can be compared after the failing
				// imports.
				string[] before = files.Select(File.ReadAllText).ToArray();
				Assert.Equal(-15, Import(noName, 2));
				Assert.Equal(-6, Import(newerRc, 3));
				Assert.Equal(before, files.Select(File.ReadAllText).ToArray());
				Assert.Equal(-7, Import(newerRp, 2));
				// A path in a folder that does not exist ends with -30, the same code as the
				// throwing add-in.
				Assert.Equal(-30, Import(Path.Combine(Path.GetTempPath(), "nodir", "x.xml"), 3));
				Assert.Equal(before, files.Select(File.ReadAllText).ToArray());
				Assert.False(File.Exists(PlugData + ".bak"));
				// Without a ConnectionString category the rest is imported and the current one kept.
				Assert.Equal(0, Import(Xml("<Export name=\"MainPluginSample_EXPORT\"><Product name=\"MainPluginSample\" build=\"100\"><Category name=\"CustomReports\">"
					+ "<filter toolId=\"repPlugInOrders\" id=\"filterPlugInNew\" name=\"New\" /></Category></Product></Export>"), 2));
				Assert.Contains("filterPlugInNew", File.ReadAllText(PlugData));
				Assert.Equal(before[3], File.ReadAllText(ConnStr));
			}
		}

		[Fact]
		public void ConsolePrintsHelpOrTheBadSwitchAndUsage()
		{
			string output;
			// With no arguments the program prints its help and exits with 0.
			Assert.Equal(0, RunConsole("", out output));
			Assert.Contains("RCImpExConsole command line options.", output);
			Assert.Contains("/backup:0 | /backup:1", output);
			// An operation outside the accepted values prints the error and the usage, yet the
			// exit code stays 0.
			Assert.Equal(0, RunConsole("/operation:5 /path:x.xml /processitems:1", out output));
			Assert.Contains("Error: Operation type can only be", output);
			Assert.Contains("Usage: RCImpExConsole /operation:<id>", output);
			Assert.Equal(0, RunConsole("/operation:1 /path:x.xml /bad:1", out output));
			Assert.StartsWith("Usage:", output.Trim());
			// The same unknown switch with /silent:1 prints nothing and exits with 255 instead of
			// 0.
			Assert.Equal(255, RunConsole("/operation:1 /path:x.xml /bad:1 /silent:1", out output));
			Assert.Equal("", output.Trim());
		}

		static T Find<T>(Form form, string name) where T : Control
		{
			// Searches the whole control tree by name and casts the first match; no match throws
			// IndexOutOfRangeException, and a wrong type throws InvalidCastException.
			return (T)form.Controls.Find(name, true)[0];
		}

		static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
		{
			// Flattens the tree depth first, with each node before its children, so the order
			// follows the tree as displayed.
			return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));
		}

		/// <summary>
		/// The plug-in's GUI flow with its forms driven as a user would: ImpexForm gets the file and
		/// OK, ProcessForm is read and closed once finished, the result message box is closed.
		/// </summary>
		static List<string> RunGui(MethodInvoker start)
		{
			List<string> seen = new List<string>();
			// A WinForms timer ticks on the UI thread inside whatever message loop start runs,
			// such as a modal dialog's. Without it, the first dialog would wait for a user.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				// Application.OpenForms is copied first because closing a form changes the
				// collection during the loop.
				foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
				{
					// DialogResult None means OK has not been pressed yet, so each ImpexForm is
					// answered once although the timer fires every 50 ms.
					if (f is ImpexForm && f.Visible && f.DialogResult == DialogResult.None)
					{
						// Records which boxes came up checked, for example "RC RP" for the menu
						// export and "RP" for the pack request.
						seen.Add((Find<CheckBox>(f, "chkRC").Checked ? "RC " : "") + (Find<CheckBox>(f, "chkRP").Checked ? "RP" : ""));
						Find<TextBox>(f, "txtFile").Text = s_guiFile;
						Find<Button>(f, "btnOK").PerformClick();
					}
					else if (f is ProcessForm && f.Visible && Find<Button>(f, "btnClose").Enabled)
					{
						// The form is read only once btnClose is enabled; each step is then kept
						// as its image index and text, for example "1 Importing favorite reports -
						// Success".
						seen.Add(Find<Label>(f, "lblMain").Text);
						seen.AddRange(All(Find<TreeView>(f, "tvSteps").Nodes).Select(n => n.ImageIndex + " " + n.Text));
						f.Close();
					}
					else if (f.GetType().Name == "MessageBoxForm")
					{
						// Message boxes are matched by type name and recorded only as a marker.
						seen.Add("box");
						f.Close();
					}
				}
			};
			timer.Start();
			start();
			timer.Stop();
			return seen;
		}

		/// <summary>
		/// Read by the timer handler; it is set before each RunGui call.
		/// </summary>
		static string s_guiFile;

		[Fact]
		public void MainWindowRunsImpexFormThenProcessForm()
		{
			// These flags reach MainForm's non-public constructor, fields and OnMenuAction.
			const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
			using (Installed())
			using (Home.Keep(Home.Path("Data/frameSettings.xml")))
			using (Home.Keep(Home.Path("ReportPacks/Sample/Data/pluginFramework.xml")))
			{
				s_guiFile = Home.Temp("gui.xml", "");
				MainForm form = (MainForm)Activator.CreateInstance(typeof(MainForm), any, null, new object[] { null }, null);
				form.Show();
				Application.DoEvents();
				FrameworkComm comm = (FrameworkComm)typeof(MainForm).GetField("frameworkComm", any).GetValue(form);
				ImpexTool tool = (ImpexTool)comm.Plugins.Find("ImportExport").Instance;

				// Tools > Export settings... ("select" 2): RC and packs.
				MenuBar bar = (MenuBar)typeof(MainForm).GetField("menuBar", any).GetValue(form);
				// The item is found by its text, ampersand included, across every menu of the bar;
				// Single throws if it is missing or appears twice.
				MenuButtonItem export = bar.Items.Cast<MenuBarItem>().SelectMany(m => m.Items.Cast<MenuButtonItem>()).Single(i => i.Text == "&Export settings...");
				// Invoking the menu handler with that item does what a click would do, and RunGui
				// answers the forms it opens.
				List<string> seen = RunGui(() => typeof(MainForm).GetMethod("OnMenuAction", any).Invoke(form, new object[] { export, EventArgs.Empty }));
				Assert.Equal("RC RP", seen[0]);
				Assert.Equal("Export finished.", seen[1]);
				Assert.Contains("1 Exporting the Sample Report Pack settings", seen);
				Assert.Contains("1 Sample Report Pack settings exported - Success", seen);
				XmlDocument doc = new XmlDocument();
				doc.Load(s_guiFile);
				// Both RC and the pack were ticked, so the file holds two Export sections.
				Assert.Equal(2, doc.SelectNodes("ExportFile/Export").Count);

				// The pack's Options > Import/Export page sends ReportPackSelect: the pack alone.
				TreeNode favourite = comm.Plugins.Find("favrepPlugInOrders").TreeNode;
				// Clearing the flag lets the import show that it sets the flag back from gui.xml.
				File.WriteAllText(PlugConfig, File.ReadAllText(PlugConfig).Replace("favorite=\"1\"", "favorite=\"0\""));
				seen = RunGui(() => Assert.Equal(1, comm.SendRequest(null, "ImportExport", "ReportPackSelect", false, 1, Pack)));
				Assert.Equal("RP", seen[0]);
				Assert.Equal("Import finished.", seen[1]);
				Assert.Contains("1 Importing favorite reports - Success", seen);
				Assert.Equal("box", seen.Last());
				Assert.Equal(0, tool.getCurrentErrorCode());
				Assert.Contains("favorite=\"1\"", File.ReadAllText(PlugConfig));
				// The host rebuilds the pack's nodes from the imported files: one favourite, a new node.
				Application.DoEvents();
				TreeNode rebuilt = comm.Plugins.Find("favrepPlugInOrders").TreeNode;
				Assert.NotSame(favourite, rebuilt);
				// The old node has left its TreeView, and exactly one sibling carries the rebuilt
				// node's text, so the rebuild added no second copy.
				Assert.Null(favourite.TreeView);
				Assert.Single(rebuilt.Parent.Nodes.Cast<TreeNode>().Where(n => n.Text == rebuilt.Text));
				form.Close();
			}
		}
	}

	/// <summary>A pack's import/export add-in whose export and additional import throw.</summary>
	public class ThrowingAddIn : IImpExp
	{
		/// <summary>
		/// The three standard import steps report success, so only the additional-settings calls
		/// fail.
		/// </summary>
		public bool ImportCustomReports(ImpexTool t, PluginConfig p, XmlNode n, string sep) { return true; }
		public bool ImportScheduledReports(ImpexTool t, PluginConfig p, XmlNode n) { return true; }
		public bool ImportFavoriteDefaultReports(ImpexTool t, PluginConfig p, XmlNode n) { return true; }
		/// <summary>
		/// Throws IOException; the tests expect the tool to end this run with -30.
		/// </summary>
		public bool ImportAdditionalSettings(ImpexTool t, PluginConfig p, XmlNode n, string id, object[] x) { throw new IOException("add-in failed"); }
		public bool ExportAdditionalSettings(XmlDocument d, ImpexTool t, PluginConfig p, XmlNode n, string id, object[] x) { throw new IOException("add-in failed"); }
		public int GetError(ref string info) { return 0; }
		public bool WasSkippedNode() { return false; }
	}
}
