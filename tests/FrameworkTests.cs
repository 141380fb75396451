/*
 * Drives the host's main window end to end by reading its private fields and calling its private
 * handlers through reflection, then checking trees, toolbar, menus, the product list, the status
 * bar and the files it writes. FakePackPlugin is the pack plug-in that the host loads from
 * Tests.dll, and its Requests list is what most assertions inspect. Each test first wraps its work
 * in an Installed scope, which adds a "FakePack" report pack to Config.xml and restores the kept
 * installed files on dispose. Open builds the window through its non-public constructor and pumps
 * pending messages before any assertion runs.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using CommInterface;
using Framework;
using TD.SandBar;
using ToolBar = TD.SandBar.ToolBar;
using ToolBarItemEventArgs = TD.SandBar.ToolBarItemEventArgs;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A report pack main plug-in for the host tests, loaded by the host from Tests.dll: it records
	/// the requests it gets and answers RequestBrowserPage with its page.
	/// </summary>
	public class FakePackPlugin : IPlugin
	{
		/// <summary>
		/// Each entry is "method:firstArgument" from OnRequest, or "run:", "open:" or "remove:"
		/// from the action delegates, so tests can check both membership and order.
		/// </summary>
		public System.Collections.Generic.List<string> Requests = new System.Collections.Generic.List<string>();
		public UserControl Control = new UserControl();
		public UserControl Page = new UserControl();
		public ActionsCollection Toolbar = new ActionsCollection();
		public ActionsCollection Context = new ActionsCollection();
		public int Initialized;
		public bool Disposed;
		/// <summary>
		/// The field initializer runs in the constructor, so this records the thread that created
		/// the plug-in; one test compares it with the test's own thread.
		/// </summary>
		public Thread MadeOn = Thread.CurrentThread;

		public FakePackPlugin()
		{
			// The selection test clicks the toolbar's last item and expects "run:", so this action
			// ends up last among the five items.
			Toolbar.Add("run", "Run", false, delegate { Requests.Add("run:"); });
			Context.Add("open", "Open", false, delegate { Requests.Add("open:"); });
			Context.Add("remove", "Remove", true, delegate { Requests.Add("remove:"); });
		}

		public UserControl PluginControl { get { return Control; } }
		public IFramework Framework { get; set; }
		public string PluginID { get; set; }
		/// <summary>
		/// A fresh 16x16 bitmap is returned only when Parameters is "icon"; the subnodes test sets
		/// parameters='icon' in pluginFramework.xml to reach this branch.
		/// </summary>
		public Bitmap Icon { get { return Parameters == "icon" ? new Bitmap(16, 16) : null; } }
		public string Parameters { get; set; }
		public ActionsCollection ToolbarActions { get { return Toolbar; } }
		public ActionsCollection ContextMenuActions { get { return Context; } }
		public void Initialize() { Initialized++; }
		public void Dispose() { Disposed = true; }

		/// <summary>
		/// Logs the method and its first argument, or an empty string when there is none, and
		/// always returns 5, which SendRequest passes back to its caller.
		/// </summary>
		public int OnRequest(IPlugin sender, string method, params object[] list)
		{
			Requests.Add(method + ":" + (list != null && list.Length > 0 ? list[0] : ""));
			// Replies to a page request by sending Page to "MainApp"; the tests then find Page as
			// the first control of panelPlugin.
			if (method == "RequestBrowserPage")
				Framework.SendRequest(this, "MainApp", "ReplyBrowserPage", false, Page);
			return 5;
		}
	}

	public class FrameworkTests
	{
		/// <summary>
		/// Covers instance, static, public and non-public members, so Get and Call reach the
		/// window's private fields and event handlers.
		/// </summary>
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		static object Get(object o, string field)
		{
			// GetField returns null for an unknown name, so a misspelled field shows up as a
			// NullReferenceException here.
			return o.GetType().GetField(field, Any).GetValue(o);
		}

		static object Call(object o, string method, params object[] args)
		{
			// Exceptions thrown inside the invoked method arrive wrapped in
			// TargetInvocationException.
			return o.GetType().GetMethod(method, Any).Invoke(o, args);
		}

		/// <summary>
		/// Keeps the installed files the window writes, and installs a second pack "FakePack" in
		/// the given language whose main plug-in is Tests.dll, with the given pack menus.
		/// </summary>
		sealed class Installed : IDisposable
		{
			/// <summary>
			/// Restore handles for the three installed files the window can change; each one writes
			/// its saved bytes back when disposed.
			/// </summary>
			IDisposable[] m_keep;
			public string Folder;

			public Installed(string language, string menus)
			{
				// Keep copies the current bytes, so it has to run before Config.xml is edited
				// below; the exit test checks frameSettings.xml, which the window writes when it
				// closes.
				m_keep = new[] { Home.Keep(Home.Path("Config.xml")), Home.Keep(Home.Path("Data/frameSettings.xml")),
					Home.Keep(Home.Path("ReportPacks/Sample/Data/pluginFramework.xml")) };
				// Home.Temp creates a new uniquely named directory holding readme.txt, and that
				// directory becomes the pack folder; Dispose leaves it in place.
				Folder = Path.GetDirectoryName(Home.Temp("readme.txt", "FakePack"));
				Directory.CreateDirectory(Path.Combine(Folder, "Data"));
				File.WriteAllText(Path.Combine(Folder, "Data", "pluginSettings.xml"), "<PluginConfiguration><Configuration Section='Branding'>"
					+ "<ProductNameLong>Fake Pack</ProductNameLong></Configuration></PluginConfiguration>");
				// Nesting the FakePack tool under MainPlugin with dll='Tests.dll' makes the host
				// load FakePackPlugin; the exit test later expects this expanded='1' to be saved
				// as "0".
				File.WriteAllText(Path.Combine(Folder, "Data", "pluginFramework.xml"), "<Configuration><Menus>" + menus + "</Menus><ToolsTree><tool id='MainPlugin'>"
					+ "<tool id='FakePack' dll='Tests.dll' expanded='1'/></tool></ToolsTree></Configuration>");
				XmlDocument doc = new XmlDocument();
				doc.Load(Home.Path("Config.xml"));
				XmlElement pack = doc.CreateElement("ReportPack");
				pack.SetAttribute("id", "FakePack");
				pack.SetAttribute("folder", Folder);
				pack.SetAttribute("language", language);
				// Home.Save writes to a ".new" file and swaps it in with File.Replace, so the file
				// is never left half written.
				doc.SelectSingleNode("Config/ReportPacks").AppendChild(pack);
				Home.Save(doc, Home.Path("Config.xml"));
			}

			public void Dispose()
			{
				foreach (IDisposable keep in m_keep) keep.Dispose();
			}
		}

		/// <summary>
		/// A null packId opens the window on its default pack; DoEvents runs the messages queued by
		/// Show so that loading has finished before the caller asserts.
		/// </summary>
		static MainForm Open(string packId)
		{
			MainForm form = (MainForm)Activator.CreateInstance(typeof(MainForm), Any, null, new object[] { packId }, null);
			form.Show();
			Application.DoEvents();
			return form;
		}

		static FakePackPlugin Fake(MainForm form, string id)
		{
			// Returns null when no plug-in has that id or when its instance is not a
			// FakePackPlugin, as with the Sample pack's plug-ins.
			foreach (Framework.FrameworkPlugin plugin in ((FrameworkComm)Get(form, "frameworkComm")).Plugins)
				if (plugin.PluginID == id && plugin.Instance is FakePackPlugin) return (FakePackPlugin)plugin.Instance;
			return null;
		}

		/// <summary>
		/// Once the window shows a context menu, clicks its item with that caption and closes the
		/// menu (Mono's ContextMenu.Show returns when its tracker is deactivated).
		/// </summary>
		static void ClickContextItem(MainForm form, string caption)
		{
			// The table is cleared so the waiter reacts only to the next menu shown; call this
			// before the handler that shows the menu, because that handler blocks until the menu
			// closes.
			Hashtable shown = (Hashtable)Get(form, "m_contextMenuTable");
			shown.Clear();
			// Polls every 50 ms until a menu is recorded, waits 200 ms more, then works on the UI
			// thread through BeginInvoke; First throws when no item has the caption.
			Thread waiter = new Thread(() =>
			{
				while (shown.Count == 0) Thread.Sleep(50);
				Thread.Sleep(200);
				form.BeginInvoke((MethodInvoker)delegate
				{
					MenuItem item = shown.Keys.Cast<MenuItem>().First(i => i.Text == caption);
					item.PerformClick();
					// Reads the menu's private tracker field and deactivates it, which ends the
					// blocking Show call.
					object tracker = typeof(Menu).GetField("tracker", Any).GetValue(item.Parent);
					tracker.GetType().GetMethod("Deactivate", Any).Invoke(tracker, null);
				});
			});
			// As a background thread, the waiter cannot keep the process alive if no menu ever
			// appears.
			waiter.IsBackground = true;
			waiter.Start();
		}

		/// <summary>
		/// Setting SelectedPane is enough to load that pane; the tests rely on this to trigger page
		/// requests.
		/// </summary>
		static void ShowPane(MainForm form, string pane)
		{
			((TD.Eyefinder.NavigationBar)Get(form, "barReports")).SelectedPane = (TD.Eyefinder.NavigationPane)Get(form, pane);
		}

		static TreeView Tree(MainForm form, string name)
		{
			return (TreeView)Get(form, name);
		}

		[Fact]
		public void SelectingNodesLoadsPluginsPagesAndContextActions()
		{
			using (new Installed("En", ""))
			{
				MainForm form = Open("FakePack");
				FakePackPlugin fake = Fake(form, "FakePack");
				ToolBar toolbar = (ToolBar)Get(form, "toolBarMain");
				TreeView tree = Tree(form, "toolsTreeDefault");
				// The root node's text comes from ProductNameLong in the pack's
				// pluginSettings.xml.
				Assert.Equal("Fake Pack", tree.SelectedNode.Text);
				Assert.Contains("SetItemId:FakePack", fake.Requests);
				Assert.Same(fake.Control, form.panelPlugin.Controls[0]);
				Assert.Equal(5, toolbar.Items.Count);
				Call(form, "toolBarMain_ButtonClick", toolbar, new ToolBarItemEventArgs(toolbar.Items.Cast<ToolbarItemBase>().Last()));
				Assert.Contains("run:", fake.Requests);

				// A right-click and the context key show the node's context actions.
				Rectangle bounds = tree.SelectedNode.Bounds;
				// Each ClickContextItem is queued before the call that shows the menu. The
				// right-click lands 4 pixels inside the selected node, and Keys.Apps is the
				// context-menu key.
				ClickContextItem(form, "Open");
				Call(form, "currentTreeView_MouseUp", tree, new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 4, bounds.Y + 4, 0));
				ClickContextItem(form, "Remove");
				Call(form, "currentTreeView_KeyDown", tree, new KeyEventArgs(Keys.Apps));
				Assert.Equal(new[] { "open:", "remove:" }, fake.Requests.Where(r => r == "open:" || r == "remove:"));

				// An options node asks the pack's main plug-in for its page.
				TreeView options = Tree(form, "toolsTreeOptions");
				// Showing the options pane asks for the main page; the child's Tag is then
				// "packId:pageId".
				ShowPane(form, "paneOptions");
				Assert.Contains("RequestBrowserPage:TREE_OPTIONS_MAIN", fake.Requests);
				options.SelectedNode = options.Nodes[0].Nodes[0];
				Assert.Equal("FakePack:TREE_OPTIONS_DBSOURCE", options.SelectedNode.Tag);
				Assert.Contains("RequestBrowserPage:TREE_OPTIONS_DBSOURCE", fake.Requests);
				Assert.Same(fake.Page, form.panelPlugin.Controls[0]);
				form.Close();
			}
		}

		[Fact]
		public void StandardToolbarWalksHistoryUpAndTogglesTheToolsPane()
		{
			using (new Installed("En", ""))
			{
				MainForm form = Open(null);
				TreeView options = Tree(form, "toolsTreeOptions");
				ShowPane(form, "paneOptions");
				TreeNode root = options.Nodes[0], dbsource = root.Nodes[0], licensing = root.Nodes[3];
				options.SelectedNode = dbsource;
				options.SelectedNode = licensing;
				// Back returns to the previous selection, Forward replays it, and Up moves to the
				// parent of the focused tree's selection.
				Call(form, "tbtnBack_Activate", null, EventArgs.Empty);
				Assert.Same(dbsource, options.SelectedNode);
				Call(form, "tbtnForward_Activate", null, EventArgs.Empty);
				Assert.Same(licensing, options.SelectedNode);
				options.Focus();
				Call(form, "tbtnUp_Activate", null, EventArgs.Empty);
				Assert.Same(root, options.SelectedNode);

				// The history keeps the last 30 steps.
				for (int i = 0; i < 40; i++) options.SelectedNode = root.Nodes[i % 2];
				Assert.Equal(30, ((ArrayList)Get(form, "_History")).Count);

				TD.SandDock.DockableWindow tools = (TD.SandDock.DockableWindow)Get(form, "dockableWindow");
				// The first toolbar click closes the docked tools window and the second opens it
				// again.
				Call(form, "tbtnToolsTree_Activate", null, EventArgs.Empty);
				Assert.False(tools.IsOpen);
				Call(form, "tbtnToolsTree_Activate", null, EventArgs.Empty);
				Assert.True(tools.IsOpen);
				form.Close();
			}
		}

		[Fact]
		public void StartHoldsOneInstanceAndSelectPicksThePack()
		{
			using (new Installed("En", ""))
			{
				MethodInfo main = typeof(MainForm).GetMethod("Main", Any);
				ManualResetEvent held = new ManualResetEvent(false), done = new ManualResetEvent(false);
				Thread other = new Thread(() =>
				{
					// The mutex can only be released by the thread that owns it, so a separate
					// thread takes it, signals held, and waits for done before releasing it.
					using (Mutex mutex = new Mutex(true, @"Global\ReportCenterMutex.36")) { held.Set(); done.WaitOne(); mutex.ReleaseMutex(); }
				});
				other.Start();
				held.WaitOne();
				// With the mutex held, this Main call has to return within 10 s rather than show a
				// window.
				Thread second = new Thread(() => main.Invoke(null, new object[] { new[] { "/select:FakePack" } }));
				second.Start();
				Assert.True(second.Join(10000));
				done.Set();
				other.Join();

				string shown = null;
				System.Windows.Forms.Timer look = new System.Windows.Forms.Timer();
				look.Interval = 500;
				// Main runs a message loop and does not return until its window closes, so the
				// timer is started first. It ticks inside that loop, records the visibility and
				// the selected product, then closes the window.
				look.Tick += delegate
				{
					look.Stop();
					MainForm form = Application.OpenForms.OfType<MainForm>().Last();
					shown = form.Visible + " " + ((ComboBox)Get(form, "cmbProductSelection")).SelectedItem;
					form.Close();
				};
				look.Start();
				// The mixed case and the spaces around the pack id show that the switch is matched
				// loosely; "/other" is passed alongside it.
				main.Invoke(null, new object[] { new[] { "/other", "/SELECT: FakePack " } });
				Assert.Equal("True Fake Pack", shown);
			}
		}

		[Fact]
		public void MenusComeFromTheConfigurationAndTheirActionsRun()
		{
			string marker = Home.Temp("ran.txt", "");
			// Deleting the marker first means only the script can make it exist again; chmod makes
			// the script executable, and WaitForExit ensures that finishes before the script is
			// run.
			File.Delete(marker);
			string script = Home.Temp("run.sh", "#!/bin/sh\necho ran > '" + marker + "'\n");
			Process.Start("chmod", "+x " + script).WaitForExit();
			// The "&amp;" entity yields the caption "&Report Packs". Tools holds a select action
			// with parameter 7 and an execute action that runs the script.
			using (new Installed("En", "<menu caption='&amp;Report Packs'><menu caption='Fake Pack' action='show_rp' toolId='FakePack'/></menu>"
				+ "<menu caption='Tools'><menu caption='Fake select' action='select' toolId='FakePack' parameters='7'/>"
				+ "<menu caption='Fake run' action='execute' parameters='" + script + "'/></menu>"))
			{
				MainForm form = Open(null);
				MenuBarItem[] menus = ((MenuBar)Get(form, "menuBar")).Items.Cast<MenuBarItem>().ToArray();
				Assert.Equal(new[] { "&File", "&Tools", "&Report Packs", "&Help" }, menus.Select(m => m.Text));
				// Single throws unless exactly one item in menu m has that caption.
				Func<int, string, MenuButtonItem> item = (m, text) => menus[m].Items.Cast<MenuButtonItem>().Single(i => i.Text == text);
				// The expected captions show the configured Report Packs entries listed after the
				// window's own Sample Report Pack item.
				Assert.Equal(new[] { "Sample Report Pack", "Fake Pack" }, menus[2].Items.Cast<MenuButtonItem>().Select(i => i.Text));

				// show_rp switches the product selection and moves the check mark to that pack's
				// item.
				Call(form, "OnMenuAction", item(2, "Fake Pack"), EventArgs.Empty);
				Assert.Equal("Fake Pack", ((ComboBox)Get(form, "cmbProductSelection")).SelectedItem);
				Assert.True(item(2, "Fake Pack").Checked);
				Assert.False(item(2, "Sample Report Pack").Checked);

				Call(form, "OnMenuAction", item(1, "Fake select"), EventArgs.Empty);
				Assert.Contains("select:7", Fake(form, "FakePack").Requests);

				Call(form, "OnMenuAction", item(1, "Fake run"), EventArgs.Empty);
				// The script runs without being awaited, so the test polls up to 100 times at 50
				// ms, about 5 s.
				for (int i = 0; i < 100 && !File.Exists(marker); i++) Thread.Sleep(50);
				Assert.True(File.Exists(marker));

				Call(form, "OnMenuAction", item(0, "E&xit"), EventArgs.Empty);
				Assert.True(form.IsDisposed);
			}
		}

		[Fact]
		public void PackLoadsIntoTheSixPanesAndTheProductListSwitchesPacks()
		{
			using (Installed installed = new Installed("En", ""))
			{
				MainForm form = Open(null);
				// Joins the texts of the first root's children with "|".
				Func<string, string> texts = name => string.Join("|", Tree(form, name).Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Equal("Sample Report Pack", Tree(form, "toolsTreeDefault").Nodes[0].Text);
				Assert.Equal("Sample Reports", texts("toolsTreeDefault"));
				Assert.NotEmpty(Tree(form, "toolsTreeDefault").Nodes[0].Nodes[0].Nodes);
				Assert.NotEmpty(Tree(form, "toolsTreeFavorite").Nodes[0].Nodes[0].Nodes);
				Assert.Equal("Sample Report Pack", Tree(form, "toolsTreeCustom").Nodes[0].Text);
				Assert.Equal("Default reports|Custom reports", texts("toolsTreeFavorite"));
				Assert.Equal("Scheduled reports|Scheduling activity", texts("toolsTreeScheduled"));
				Assert.Equal("Database source|Import/Export|Default scheduling options|Version information|Licensing", texts("toolsTreeOptions"));
				Assert.Equal("Quick reference guide", texts("toolsTreeHelp"));
				// The image names parallel imageListMain: the counts must match, and a node's
				// ImageIndex indexes this list.
				ArrayList images = (ArrayList)Get(form, "m_alImageNames");
				Assert.Equal(images.Count, ((ImageList)Get(form, "imageListMain")).Images.Count);
				Assert.EndsWith("main.ico", (string)images[Tree(form, "toolsTreeDefault").Nodes[0].ImageIndex]);

				ComboBox products = (ComboBox)Get(form, "cmbProductSelection");
				// Packs appear in Config order, followed by "All products"; choosing that entry
				// shows each pack as a root of the help tree.
				Assert.Equal(new[] { "Sample Report Pack", "Fake Pack", "All products" }, products.Items.Cast<string>());
				products.SelectedIndex = 1;
				Assert.Equal("Fake Pack", Tree(form, "toolsTreeOptions").Nodes[0].Text);
				Assert.Contains("SetLanguageId:En", Fake(form, "FakePack").Requests);
				Assert.Same(Thread.CurrentThread, Fake(form, "FakePack").MadeOn);
				products.SelectedIndex = 2;
				Assert.Equal("Sample Report Pack|Fake Pack", string.Join("|", Tree(form, "toolsTreeHelp").Nodes.Cast<TreeNode>().Select(n => n.Text)));
				form.Close();

				// Packs of different languages are not offered together.
				XmlDocument config = new XmlDocument();
				config.Load(Home.Path("Config.xml"));
				((XmlElement)config.SelectSingleNode("Config/ReportPacks/ReportPack[@id='FakePack']")).SetAttribute("language", "De");
				Home.Save(config, Home.Path("Config.xml"));
				form = Open(null);
				products = (ComboBox)Get(form, "cmbProductSelection");
				// With languages that differ, the list holds just the two packs, since index 1
				// still selects Fake Pack and "All products" is gone.
				Assert.Equal(2, products.Items.Count);
				products.SelectedIndex = 1;
				Assert.Equal("Fake Pack", Tree(form, "toolsTreeDefault").Nodes[0].Text);
				Assert.Contains("SetLanguageId:De", Fake(form, "FakePack").Requests);
				TreeView options = Tree(form, "toolsTreeOptions");
				ShowPane(form, "paneOptions");
				// Showing the pane a second time keeps the child selected here instead of
				// resetting it.
				options.SelectedNode = options.Nodes[0].Nodes[1];
				ShowPane(form, "paneOptions");
				Assert.Same(options.Nodes[0].Nodes[1], options.SelectedNode);
				form.Close();

				// A pack language that names no culture is shown in English.
				((XmlElement)config.SelectSingleNode("Config/ReportPacks/ReportPack[@id='FakePack']")).SetAttribute("language", "Jp");
				Home.Save(config, Home.Path("Config.xml"));
				form = Open("FakePack");
				products = (ComboBox)Get(form, "cmbProductSelection");
				Assert.Equal("Fake Pack", Tree(form, "toolsTreeDefault").Nodes[0].Text);
				// Switching away and back again must reload the pack under the same name.
				products.SelectedIndex = 0;
				products.SelectedIndex = 1;
				Assert.Equal("Fake Pack", Tree(form, "toolsTreeDefault").Nodes[0].Text);
				form.Close();
			}
		}

		[Fact]
		public void APackWhoseConfigurationFailsToReadEndsItsLoadingDialog()
		{
			using (Installed installed = new Installed("En", ""))
			{
				MainForm form = Open(null);
				// Removing the pack's configuration after the window opens makes reading it fail
				// when the pack is selected.
				File.Delete(Path.Combine(installed.Folder, "Data", "pluginFramework.xml"));
				bool forced = false;
				System.Windows.Forms.Timer guard = new System.Windows.Forms.Timer();
				guard.Interval = 5000;
				// Selecting the pack blocks while the loading dialog runs, and this timer still
				// ticks inside that dialog; forced becomes true only if some dialog is still open
				// after 5 s.
				guard.Tick += delegate
				{
					foreach (Form dialog in Application.OpenForms.OfType<LoadReportPackForm>().ToArray()) { forced = true; dialog.Close(); }
				};
				guard.Start();
				((ComboBox)Get(form, "cmbProductSelection")).SelectedIndex = 1;
				guard.Stop();
				Assert.False(forced);
				form.Close();
			}
		}

		[Fact]
		public void ExitClosesPluginsAndSavesExpandedStateAndDockSettings()
		{
			using (Installed installed = new Installed("En", ""))
			{
				MainForm form = Open("FakePack");
				FakePackPlugin fake = Fake(form, "FakePack");
				// Collapsing the root and closing the tools window gives closing the window state
				// to save: expanded "0" in the pack's pluginFramework.xml and Show "False" in
				// frameSettings.xml.
				Tree(form, "toolsTreeDefault").Nodes[0].Collapse();
				Call(form, "tbtnToolsTree_Activate", null, EventArgs.Empty);
				form.Close();
				Assert.True(fake.Disposed);
				XmlDocument saved = new XmlDocument();
				saved.Load(Path.Combine(installed.Folder, "Data", "pluginFramework.xml"));
				Assert.Equal("0", saved.SelectSingleNode("//tool[@id='FakePack']/@expanded").Value);
				saved.Load(Home.Path("Data/frameSettings.xml"));
				Assert.Equal("False", saved.SelectSingleNode("Settings/DockWindow/Show").InnerText);
			}
		}

		[Fact]
		public void FrameworkCommLoadsPluginsAndRoutesRequests()
		{
			using (new Installed("En", ""))
			{
				MainForm form = Open("FakePack");
				FrameworkComm comm = (FrameworkComm)Get(form, "frameworkComm");
				// A missing dll gives null. Tests.dll yields a plug-in initialized once, given
				// comm as its framework, and given its id and parameter string.
				Assert.Null(comm.AddPlugin("Missing", "missing.dll", ""));
				Assert.NotNull(comm.AddPlugin("Extra", "Tests.dll", "p=1"));
				FakePackPlugin extra = Fake(form, "Extra");
				Assert.Equal(new object[] { 1, comm, "Extra", "p=1" }, new object[] { extra.Initialized, extra.Framework, extra.PluginID, extra.Parameters });

				// The test expects the recipient's return value of 5, then 1 for method "IPlugin",
				// 0 for an unknown recipient, and -1 for AddFavoriteReport with only one argument.
				Assert.Equal(5, comm.SendRequest(null, "Extra", "Ping", false, "x"));
				Assert.Contains("Ping:x", extra.Requests);
				Assert.Equal(1, comm.SendRequest(null, "Extra", "IPlugin", false));
				Assert.Equal(0, comm.SendRequest(null, "Nobody", "Ping", false));
				Assert.Equal(-1, comm.SendRequest(null, "MainApp", "AddFavoriteReport", false, "too short"));

				comm.SetStatuBarText(extra, 1, "Ready");
				// A call with panel index 2 must not throw, and panel 1 must keep "Ready".
				comm.SetStatuBarText(extra, 2, "ignored");
				Assert.Equal("Ready", ((StatusBar)Get(form, "statusBarMain")).Panels[1].Text);
				form.Close();
			}
		}

		[Fact]
		public void AnImportAddsEachPlugInsNodesAgainOnce()
		{
			using (new Installed("En", ""))
			using (Home.Keep(Home.Path("ReportPacks/Sample/Data/pluginData.xml")))
			{
				MainForm form = Open("MainPluginSample");
				Func<string, string> texts = name => string.Join("|", Tree(form, name).Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text + "(" + string.Join(",", n.Nodes.Cast<TreeNode>().Select(c => c.Text)) + ")"));
				string data = Home.Path("ReportPacks/Sample/Data/pluginData.xml");
				// Replacing with count 1 inserts a visible customers filter into only the first
				// Filters element.
				File.WriteAllText(data, new System.Text.RegularExpressions.Regex("<Filters>").Replace(File.ReadAllText(data), "<Filters><filter id='filterPlugInrepPlugInCustomersAll' name='All customers' visible='1'/>", 1));
				((FrameworkComm)Get(form, "frameworkComm")).SendRequest(null, "MainApp", "RefreshImportedNodes", false);
				Application.DoEvents();
				Assert.Equal("Sample Reports(Customers,Orders)", texts("toolsTreeDefault"));
				Assert.Equal("All customers()|Big orders()", texts("toolsTreeCustom"));
				Assert.Equal("Default reports(Orders)|Custom reports()", texts("toolsTreeFavorite"));
				form.Close();
			}
		}

		[Fact]
		public void APageLinkShowsItsNodesPaneAndSelectsIt()
		{
			using (new Installed("En", ""))
			{
				MainForm form = Open("MainPluginSample");
				FrameworkComm comm = (FrameworkComm)Get(form, "frameworkComm");
				ShowPane(form, "paneCustomReports");
				Tree(form, "toolsTreeCustom").SelectedNode = comm.Plugins.Find("filterPlugInrepPlugInOrdersBig").TreeNode;
				// The custom report's page, its "Based on" link clicked.
				Call(form.panelPlugin.Controls[0], "webBrowser_Navigating", null, new WebBrowserNavigatingEventArgs(new Uri("http://link_id_repPlugInOrders/"), ""));
				Assert.Same(Get(form, "paneDefaultReports"), ((TD.Eyefinder.NavigationBar)Get(form, "barReports")).SelectedPane);
				Assert.Equal("Orders", Tree(form, "toolsTreeDefault").SelectedNode.Text);
				// The template for the selected report is rewritten, so its heading names Orders.
				Assert.Contains("<h1>Orders</h1>", File.ReadAllText(Home.Path("ReportPacks/Sample/Templates/ReportInfo.html")));
				form.Close();
			}
		}

		[Fact]
		public void SubnodesFavouritesAndDeleteKeepTreesAndIdsInStep()
		{
			using (Installed installed = new Installed("En", ""))
			{
				// The pack's plug-in has an icon of its own.
				string file = Path.Combine(installed.Folder, "Data", "pluginFramework.xml");
				File.WriteAllText(file, File.ReadAllText(file).Replace("expanded='1'", "expanded='1' parameters='icon'"));
				MainForm form = Open("FakePack");
				FrameworkComm comm = (FrameworkComm)Get(form, "frameworkComm");
				FakePackPlugin fake = Fake(form, "FakePack");
				string icon = Path.Combine(Path.GetDirectoryName(Home.Temp("readme.txt", "")), "new.ico");
				// The icon file lives in a fresh scratch directory, so the copy cannot collide
				// with an existing file.
				File.Copy(Home.Path("General/empty.ico"), icon);
				TreeNode root = Tree(form, "toolsTreeDefault").Nodes[0], custom = Tree(form, "toolsTreeCustom").Nodes[0];
				TreeNode favReports = Tree(form, "toolsTreeFavorite").Nodes[0].Nodes[0], favCustom = Tree(form, "toolsTreeFavorite").Nodes[0].Nodes[1];

				// The first call, a favourite and default report under the pack, lands in the
				// default tree and the first favourites folder. The second, not default and under
				// repOrders, lands in the custom tree and the second folder.
				comm.AddSubnodes(fake, "FakePack", "FakePack", "Orders", "repOrders", icon, icon, true, true);
				comm.AddSubnodes(fake, "repOrders", "FakePack", "Mine", "filterPlugInrepOrdersMine", icon, icon, true, false);
				Assert.Equal("Orders", root.LastNode.Text);
				Assert.True(root.LastNode.ImageIndex >= 0);
				// A new node's image is appended to imageListMain, so its index is the last one.
				Assert.Equal(((ImageList)Get(form, "imageListMain")).Images.Count - 1, root.LastNode.ImageIndex);
				Assert.Equal("Mine", custom.LastNode.Text);
				Assert.Equal("Orders", favReports.LastNode.Text);
				Assert.Equal("Mine", favCustom.LastNode.Text);

				// Favourite ids are "fav" plus the plug-in id; this request selects the report's
				// node in the default tree.
				comm.SendRequest(null, "MainApp", "SelectScheduledParentReport", false, "favrepOrders");
				Assert.Same(root.LastNode, Tree(form, "toolsTreeDefault").SelectedNode);
				// Sending a request to a node plug-in with bringToFront set makes its node the
				// selection of the current tree.
				comm.SendRequest(null, "repOrders", "Ping", true);
				Assert.Same(root.LastNode, Tree(form, "currentTreeView").SelectedNode);

				// Favourites are removed from the folder they were added to.
				comm.SendRequest(null, "MainApp", "RemoveFavoriteReport", false, "favrepOrders", "FakePack");
				Assert.Equal(0, favReports.Nodes.Count);
				comm.SendRequest(null, "MainApp", "RemoveFavoriteReport", false, "favfilterPlugInrepOrdersMine", "FakePack");
				Assert.Equal(0, favCustom.Nodes.Count);

				// Deleting removes the node from its tree and its entry from Plugins.
				comm.DeleteNode("filterPlugInrepOrdersMine");
				Assert.Equal(0, custom.Nodes.Count);
				Assert.Null(comm.Plugins.Find("filterPlugInrepOrdersMine"));
				form.Close();
			}
		}
	}
}
