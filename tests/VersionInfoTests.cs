/*
 * Tests the VersionInfo plugin's update check against a local TCP listener that is set as the
 * default web proxy. For each request, the listener answers the build that follows the requested
 * product code in its argument list. Load attaches the plugin to a test Host. The tests then run
 * "CheckOnStartup" and read the reply the host received, read the option page's labels, call the
 * HTTP check directly, or open the main form and wait for its startup dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CommInterface;
using versionInfo;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The update check. Its requests go through a local proxy that answers the latest build per
	/// product.
	/// </summary>
	public class VersionInfoTests
	{
		/// <summary>
		/// With the pack answered at 130 against installed 100, exactly one build is newer; the
		/// framework answer of 120 equals its installed build. Answered at 100, nothing is newer,
		/// so the count is 0 and the list is empty.
		/// </summary>
		[Fact]
		public void StartUpCheckReportsOnlyNewerBuildsToTheHost()
		{
			Host host = new Host();
			IPlugin plugin = Load(host);
			using (new Proxy("RC35", "120", "RCSAMPLE", "130"))
			{
				Assert.Equal(1, plugin.OnRequest(null, "CheckOnStartup", new string[] { "MainPluginSample" }));
				plugin.OnRequest(null, "RequestBuildsAvailable");
				Assert.Equal("Sample Report Pack: build 130 is available (installed: 100)", Assert.Single(Builds(host)));
			}
			using (new Proxy("RC35", "120", "RCSAMPLE", "100"))
			{
				Assert.Equal(0, plugin.OnRequest(null, "CheckOnStartup", new string[] { "MainPluginSample" }));
				plugin.OnRequest(null, "RequestBuildsAvailable");
				Assert.Empty(Builds(host));
			}
		}

		[Fact]
		public void OptionsPageShowsThePacksBuildAndTheNewestFound()
		{
			IPlugin plugin = Load(new Host());
			using (new Proxy("RC35", "120", "RCSAMPLE", "130"))
				plugin.OnRequest(null, "CheckOnStartup", new string[] { "MainPluginSample" });
			// The check above stored the builds, so the page can show the newest build found, 130.
			plugin.OnRequest(null, "IPlugin", "MainPluginSample");
			string text = "";
			// The labels come in the order the control adds them: product, installed build, newest
			// build.
			foreach (Control label in plugin.PluginControl.Controls)
				text += label.Text + "\n";
			Assert.Equal("Sample Report Pack\nInstalled build: 100\nNewest build found: 130\n", text);
		}

		[Fact]
		public void HttpCheckSendsTheBuildAndReportsAnUnreachableServerAsNoUpdate()
		{
			List<uint[]> data = new List<uint[]>();
			CheckUpdateThreadHTTP check = new CheckUpdateThreadHTTP();
			check.Branding = new reporterTORLETRA.RepBranding();
			check.IsFramework = true;
			check.IsEvaluation = true;
			// Each result is recorded as old build, new build, error.
			check.OnData += delegate(uint oldBuild, uint newBuild, uint error) { data.Add(new uint[] { oldBuild, newBuild, error }); };
			using (Proxy proxy = new Proxy("RC35", "130"))
			{
				check.CheckUpdate();
				// The trailing space marks the end of the query in the request line. No
				// BuildNumber was set, yet 120 is sent, and eval=1 comes from IsEvaluation.
				Assert.Contains("?prodcode=RC35&langid=" + CultureInfo.CurrentUICulture.LCID + "&CurrentBuild=120&eval=1 ", proxy.Requests[0]);
			}
			using (Proxy proxy = new Proxy())
			{
				// With the listener stopped the request can't connect, and the second result still
				// arrives, with new build 0 and error 0.
				proxy.Listener.Stop();
				check.CheckUpdate();
			}
			Assert.Equal(new uint[] { 120, 130, 0 }, data[0]);
			Assert.Equal(new uint[] { 120, 0, 0 }, data[1]);
		}

		[Fact]
		public void StartUpDialogOfNewerBuildsIsShownOnTheWindowsThread()
		{
			// Restores the two settings files around the run of the main form.
			using (Home.Keep(Home.Path("Data/frameSettings.xml")))
			using (Home.Keep(Home.Path("ReportPacks/Sample/Data/pluginFramework.xml")))
			using (new Proxy("RC35", "120", "RCSAMPLE", "130"))
			{
				Thread ui = Thread.CurrentThread;
				bool? onUi = null;
				new Thread(() =>
				{
					Form dialog;
					while ((dialog = Application.OpenForms.OfType<Framework.AutoCheckStartupForm>().FirstOrDefault()) == null) Thread.Sleep(50);
					Thread.Sleep(300);
					dialog.Invoke((MethodInvoker)delegate { onUi = Thread.CurrentThread == ui; dialog.DialogResult = DialogResult.OK; });
				}) { IsBackground = true }.Start();
				// The constructor is non-public, so it is called by reflection with a single null
				// argument.
				Form form = (Form)Activator.CreateInstance(typeof(Framework.MainForm), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { null }, null);
				form.Show();
				// Pumps messages for at most 300 × 50 ms; if no dialog appears, onUi stays null
				// and Assert.True fails.
				for (int i = 0; i < 300 && onUi == null; i++) { Application.DoEvents(); Thread.Sleep(50); }
				form.Close();
				Assert.True(onUi);
			}
		}

		static ArrayList Builds(Host host)
		{
			// Argument 3 of the reply is the params array, and its first element is the ArrayList
			// of lines.
			return (ArrayList)((object[])host.Last("ReplyBuildsAvailable")[3])[0];
		}

		static IPlugin Load(IFramework host)
		{
			IPlugin plugin = new VersionInfo();
			plugin.Framework = host;
			plugin.PluginID = "VersionInfo";
			plugin.Initialize();
			plugin.OnRequest(null, "SetLanguageId", "En");
			return plugin;
		}

		/// <summary>The web proxy while it lives: answers each product's latest build and keeps the request lines.</summary>
		class Proxy : IDisposable
		{
			/// <summary>
			/// Port 0 lets the system pick a free port, which is read back for the proxy address.
			/// </summary>
			public TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
			public List<string> Requests = new List<string>();
			/// <summary>
			/// Captured at construction so that Dispose can put it back.
			/// </summary>
			IWebProxy m_old = WebRequest.DefaultWebProxy;

			public Proxy(params string[] builds)
			{
				Listener.Start();
				WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)Listener.LocalEndpoint).Port);
				new Thread(() =>
				{
					// Stopping the listener makes AcceptTcpClient throw, and the catch ends the
					// thread.
					try
					{
						while (true)
							using (TcpClient client = Listener.AcceptTcpClient())
							{
								StreamReader reader = new StreamReader(client.GetStream());
								string request = reader.ReadLine();
								// Skips the headers up to the blank line; only the request line is
								// kept.
								while (reader.ReadLine() != "") { }
								Requests.Add(request);
								string product = Regex.Match(request, "prodcode=([^&]*)").Groups[1].Value;
								// The build follows its product: with
								// ("RC35","120","RCSAMPLE","130"), RCSAMPLE is at index 2, so the
								// answer is builds[3], "130".
								string build = builds[Array.IndexOf(builds, product) + 1];
								byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + build.Length + "\r\n\r\n" + build);
								client.GetStream().Write(answer, 0, answer.Length);
							}
					}
					catch (Exception) { }
				}) { IsBackground = true }.Start();
			}

			public void Dispose()
			{
				Listener.Stop();
				WebRequest.DefaultWebProxy = m_old;
			}
		}
	}
}
