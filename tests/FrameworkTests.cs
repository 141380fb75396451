using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using CommInterface;
using Framework;
using ToolBar = TD.SandBar.ToolBar;
using ToolBarItemEventArgs = TD.SandBar.ToolBarItemEventArgs;
using Xunit;

// The window tests change installed files (Config.xml, the pack's framework file, frame settings)
// for their run; tests of other classes must not read them meanwhile.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// A report pack main plug-in for the host tests, loaded by the host from Tests.dll: it records
	/// the requests it gets and answers RequestBrowserPage with its page.
	/// </summary>
	public class FakePackPlugin : IPlugin
	{
		public System.Collections.Generic.List<string> Requests = new System.Collections.Generic.List<string>();
		public UserControl Control = new UserControl();
		public UserControl Page = new UserControl();
		public ActionsCollection Toolbar = new ActionsCollection();
		public ActionsCollection Context = new ActionsCollection();
		public int Initialized;
		public bool Disposed;

		public FakePackPlugin()
		{
			Toolbar.Add("run", "Run", false, delegate { Requests.Add("run:"); });
			Context.Add("open", "Open", false, delegate { Requests.Add("open:"); });
			Context.Add("remove", "Remove", true, delegate { Requests.Add("remove:"); });
		}

		public UserControl PluginControl { get { return Control; } }
		public IFramework Framework { get; set; }
		public string PluginID { get; set; }
		public Bitmap Icon { get { return null; } }
		public string Parameters { get; set; }
		public ActionsCollection ToolbarActions { get { return Toolbar; } }
		public ActionsCollection ContextMenuActions { get { return Context; } }
		public void Initialize() { Initialized++; }
		public void Dispose() { Disposed = true; }

		public int OnRequest(IPlugin sender, string method, params object[] list)
		{
			Requests.Add(method + ":" + (list != null && list.Length > 0 ? list[0] : ""));
			if (method == "RequestBrowserPage")
				Framework.SendRequest(this, "MainApp", "ReplyBrowserPage", false, Page);
			return 5;
		}
	}

	public class FrameworkTests
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		static object Get(object o, string field)
		{
			return o.GetType().GetField(field, Any).GetValue(o);
		}

		static object Call(object o, string method, params object[] args)
		{
			return o.GetType().GetMethod(method, Any).Invoke(o, args);
		}

		/// <summary>
		/// Keeps the installed files the window writes, and installs a second pack "FakePack" in
		/// the given language whose main plug-in is Tests.dll, with the given pack menus.
		/// </summary>
		sealed class Installed : IDisposable
		{
			IDisposable[] m_keep;
			public string Folder;

			public Installed(string language, string menus)
			{
				m_keep = new[] { Home.Keep(Home.Path("Config.xml")), Home.Keep(Home.Path("Data/frameSettings.xml")),
					Home.Keep(Home.Path("ReportPacks/Sample/Data/pluginFramework.xml")) };
				Folder = Path.GetDirectoryName(Home.Temp("readme.txt", "FakePack"));
				Directory.CreateDirectory(Path.Combine(Folder, "Data"));
				File.WriteAllText(Path.Combine(Folder, "Data", "pluginSettings.xml"), "<PluginConfiguration><Configuration Section='Branding'>"
					+ "<ProductNameLong>Fake Pack</ProductNameLong></Configuration></PluginConfiguration>");
				File.WriteAllText(Path.Combine(Folder, "Data", "pluginFramework.xml"), "<Configuration><Menus>" + menus + "</Menus><ToolsTree><tool id='MainPlugin'>"
					+ "<tool id='FakePack' dll='Tests.dll' expanded='1'/></tool></ToolsTree></Configuration>");
				XmlDocument doc = new XmlDocument();
				doc.Load(Home.Path("Config.xml"));
				XmlElement pack = doc.CreateElement("ReportPack");
				pack.SetAttribute("id", "FakePack");
				pack.SetAttribute("folder", Folder);
				pack.SetAttribute("language", language);
				doc.SelectSingleNode("Config/ReportPacks").AppendChild(pack);
				doc.Save(Home.Path("Config.xml"));
			}

			public void Dispose()
			{
				foreach (IDisposable keep in m_keep) keep.Dispose();
			}
		}

		static MainForm Open(string packId)
		{
			MainForm form = (MainForm)Activator.CreateInstance(typeof(MainForm), Any, null, new object[] { packId }, null);
			form.Show();
			Application.DoEvents();
			return form;
		}

		static FakePackPlugin Fake(MainForm form, string id)
		{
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
			Hashtable shown = (Hashtable)Get(form, "m_contextMenuTable");
			shown.Clear();
			Thread waiter = new Thread(() =>
			{
				while (shown.Count == 0) Thread.Sleep(50);
				Thread.Sleep(200);
				form.BeginInvoke((MethodInvoker)delegate
				{
					MenuItem item = shown.Keys.Cast<MenuItem>().First(i => i.Text == caption);
					item.PerformClick();
					object tracker = typeof(Menu).GetField("tracker", Any).GetValue(item.Parent);
					tracker.GetType().GetMethod("Deactivate", Any).Invoke(tracker, null);
				});
			});
			waiter.IsBackground = true;
			waiter.Start();
		}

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
				Assert.Equal("Fake Pack", tree.SelectedNode.Text);
				Assert.Contains("SetItemId:FakePack", fake.Requests);
				Assert.Same(fake.Control, form.panelPlugin.Controls[0]);
				Assert.Equal(5, toolbar.Items.Count);
				Call(form, "toolBarMain_ButtonClick", toolbar, new ToolBarItemEventArgs(toolbar.Items[4]));
				Assert.Contains("run:", fake.Requests);

				// A right-click and the context key show the node's context actions.
				Rectangle bounds = tree.SelectedNode.Bounds;
				ClickContextItem(form, "Open");
				Call(form, "currentTreeView_MouseUp", tree, new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 4, bounds.Y + 4, 0));
				ClickContextItem(form, "Remove");
				Call(form, "currentTreeView_KeyDown", tree, new KeyEventArgs(Keys.Apps));
				Assert.Equal(new[] { "open:", "remove:" }, fake.Requests.Where(r => r == "open:" || r == "remove:"));

				// An options node asks the pack's main plug-in for its page.
				TreeView options = Tree(form, "toolsTreeOptions");
				ShowPane(form, "paneOptions");
				Assert.Contains("RequestBrowserPage:TREE_OPTIONS_MAIN", fake.Requests);
				options.SelectedNode = options.Nodes[0].Nodes[0];
				Assert.Equal("FakePack:TREE_OPTIONS_DBSOURCE", options.SelectedNode.Tag);
				Assert.Contains("RequestBrowserPage:TREE_OPTIONS_DBSOURCE", fake.Requests);
				Assert.Same(fake.Page, form.panelPlugin.Controls[0]);
				form.Close();
			}
		}
	}
}
