/*
 * Exercises the schedule plug-in: its list of one pack's schedules, the context-menu actions that
 * rewrite the scheduled reports file, the default options page, and generating a due schedule as
 * the scheduling service does. Open writes the Schedules XML before the plug-in reads it, and
 * reflection through Field and Raise reaches private controls and handlers. Menu actions finish
 * asynchronously, so WaitIdle pumps messages until the view shows no open sub-menu and no held
 * mutex. Results are then read back from the file through a fresh Framework.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommInterface;
using Microsoft.Win32;
using reporterTORLETRA;
using ScheduleReport;
using Xunit;

namespace Tests
{
	public class ScheduleReportTests : IDisposable
	{
		/// <summary>
		/// Four schedules: sched1 is disabled, sched4 belongs to OtherPack, and date and
		/// lastgenerated hold OLE Automation numbers read with DateTime.FromOADate.
		/// </summary>
		const string Schedules = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Configuration version=""3.5.0""><Settings><Default>
<email isUsed=""0"" to="""" cc="""" from="""" server=""localhost"" port=""25"" isSMTP=""0"" username="""" password="""" format=""0"" />
<folder isUsed=""1"" folder=""SavedReports"" format=""0"" /></Default></Settings><Reports>
<report id=""sched0"" enabled=""True"" name=""Monthly"" reportname=""Orders"" date=""46391.5"" lastgenerated="""" description=""d0"" applicationid=""MainPluginSample"" parentID=""repPlugInOrders"" reportid=""repPlugInOrders"" categoryid=""appSampleReports"" />
<report id=""sched1"" enabled=""False"" name=""Daily"" reportname=""Customers"" date=""46357.25"" lastgenerated=""46356.25"" description=""d1"" applicationid=""MainPluginSample"" parentID=""repPlugInCustomers"" reportid=""repPlugInCustomers"" categoryid=""appSampleReports"" />
<report id=""sched3"" enabled=""True"" name=""Weekly"" reportname=""Customers"" date=""46363.5"" lastgenerated="""" description=""d3"" applicationid=""MainPluginSample"" parentID=""repPlugInCustomers"" reportid=""repPlugInCustomers"" categoryid=""appSampleReports"" />
<report id=""sched4"" enabled=""True"" name=""Other"" reportname=""X"" date=""46363.5"" applicationid=""OtherPack"" parentID=""repX"" reportid=""repX"" categoryid=""appX"" />
</Reports></Configuration>";

		/// <summary>
		/// xUnit builds a new instance for each test and calls Dispose after it, so each test gets
		/// its own Keep on the scheduled reports file.
		/// </summary>
		IDisposable m_keep = Home.Keep(Config.ScheduledReportsFile);

		public void Dispose()
		{
			m_keep.Dispose();
		}

		static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		static void Raise(Control c, string method, EventArgs e)
		{
			// Calls a protected handler such as OnColumnClick directly, found by the event-args
			// type, as if the control had raised the event.
			c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { e.GetType() }, null).Invoke(c, new object[] { e });
		}

		/// <summary>The plug-in as the host loads it over the test's schedules: framework set, control shown, pack selected.</summary>
		static ScheduleReportForm Open(Host host, out ListView list)
		{
			File.WriteAllText(Config.ScheduledReportsFile, Schedules);
			IPlugin plugin = new ScheduleReport.ScheduleReport();
			plugin.Framework = host;
			ScheduleReportForm view = (ScheduleReportForm)plugin.PluginControl;
			Form form = new Form();
			view.Dock = DockStyle.Fill;
			form.Controls.Add(view);
			form.Show();
			// Restricts the list to MainPluginSample's schedules, which leaves out sched4.
			plugin.OnRequest(null, "SetFilterProductId", "MainPluginSample");
			list = Field<ListView>(view, "listViewReports");
			return view;
		}

		static void Select(ListView list, params string[] ids)
		{
			foreach (ListViewItem item in list.Items)
				item.Selected = Array.IndexOf(ids, item.Tag.ToString()) >= 0;
		}

		static void WaitIdle(ScheduleReportForm view)
		{
			// Pumps at least once and waits up to 30 seconds for the menu and mutex to clear, then
			// returns even on timeout and lets the asserts fail.
			DateTime end = DateTime.Now.AddSeconds(30);
			do
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			while ((view.isSubMenuOpened() || view.isHavingMutex()) && DateTime.Now < end);
			Thread.Sleep(100);
		}

		static string Attr(string id, string name)
		{
			// A fresh Framework rereads the file, so the value is what was saved, not the
			// plug-in's memory; the delete test expects null once MoveToReport finds no such
			// schedule.
			ScheduleSettings settings = new reporterTORLETRA.Framework(Config.ScheduledReportsFile).ScheduleReports;
			settings.MoveToReport(id);
			return settings.GetProperty(name);
		}

		[Fact]
		public void ListsThePackSchedulesAndSortsDatesAsDates()
		{
			ListView list;
			ScheduleReportForm view = Open(new Host(), out list);
			// The other pack's schedule is left out.
			Assert.Equal(3, list.Items.Count);
			// Items keep file order sched0, sched1, sched3, so index 1 is the disabled Daily with
			// image 1, while enabled sched0 has image 0.
			ListViewItem daily = list.Items[1];
			Assert.Equal(1, daily.ImageIndex);
			Assert.Equal(0, list.Items[0].ImageIndex);
			// Columns are blank, name, report name, last generated, next date and description,
			// with both dates shown through DateTime.ToString.
			Assert.Equal(new[] { "", "Daily", "Customers", DateTime.FromOADate(46356.25).ToString(), DateTime.FromOADate(46357.25).ToString(), "d1" },
				new[] { daily.SubItems[0].Text, daily.SubItems[1].Text, daily.SubItems[2].Text, daily.SubItems[3].Text, daily.SubItems[4].Text, daily.SubItems[5].Text });

			// Column 4 sorts by date value: 46357.25 (sched1) < 46363.5 (sched3) < 46391.5
			// (sched0); a second click on the same column reverses the order.
			Raise(list, "OnColumnClick", new ColumnClickEventArgs(4));
			Assert.Equal("sched1 sched3 sched0", Order(list));
			Raise(list, "OnColumnClick", new ColumnClickEventArgs(4));
			Assert.Equal("sched0 sched3 sched1", Order(list));
		}

		static string Order(ListView list)
		{
			List<string> ids = new List<string>();
			foreach (ListViewItem item in list.Items)
				ids.Add(item.Tag.ToString());
			return string.Join(" ", ids);
		}

		[Fact]
		public void ActionsChangeTheFileUnderTheMutexAndRefreshTheList()
		{
			Host host = new Host();
			ListView list;
			ScheduleReportForm view = Open(host, out list);

			Select(list, "sched1");
			Field<MenuItem>(view, "menuItemEnable").PerformClick();
			WaitIdle(view);
			Assert.Equal("True", Attr("sched1", "enabled"));
			Assert.Equal(0, list.SelectedItems[0].ImageIndex);

			Select(list, "sched3");
			Field<MenuItem>(view, "menuItemDisable").PerformClick();
			WaitIdle(view);
			Assert.Equal("False", Attr("sched3", "enabled"));

			Select(list, "sched0");
			Field<MenuItem>(view, "menuItemGenerate").PerformClick();
			WaitIdle(view);
			// Generate moves the schedule's date to now; the saved value is parsed with en-US
			// formatting and must lie within the last minute.
			double due = Convert.ToDouble(Attr("sched0", "date"), System.Globalization.CultureInfo.GetCultureInfo("en-US"));
			Assert.InRange(DateTime.Now - DateTime.FromOADate(due), TimeSpan.Zero, TimeSpan.FromMinutes(1));
			Assert.Equal(DateTime.FromOADate(due).ToString(), list.SelectedItems[0].SubItems[4].Text);

			// Delete asks first; the answer Yes removes the schedule and its filter.
			Select(list, "sched1");
			// This WinForms timer ticks on the UI thread while the confirmation box is modal. It
			// finds the box by caption and sets DialogResult to Yes, which closes it, and it stops
			// after answering once.
			System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
			answer.Interval = 200;
			answer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
					if (f.Text == "Delete Report")
					{
						answer.Stop();
						f.DialogResult = DialogResult.Yes;
						break;
					}
			};
			answer.Start();
			Field<MenuItem>(view, "menuItemDelete").PerformClick();
			WaitIdle(view);
			Assert.Null(Attr("sched1", "id"));
			// Deleting also sends RemoveFilter to the report plug-in, with the report id and the
			// schedule id; the reloaded list then lacks sched1.
			Assert.Contains("appSampleReports RemoveFilter repPlugInCustomers,sched1", host.Lines);
			Assert.Equal("sched0 sched3", Order(list));
		}

		[Fact]
		public void ParentAndPropertiesGoToTheReportPlugIn()
		{
			Host host = new Host();
			ListView list;
			ScheduleReportForm view = Open(host, out list);
			Select(list, "sched1");
			Field<MenuItem>(view, "menuItemGoToParent").PerformClick();
			Field<MenuItem>(view, "menuItemProperties").PerformClick();
			// Go to parent tells MainApp to select the parent report and sends SetItemId to it;
			// Properties then asks that same plug-in to edit sched1's settings.
			Assert.Equal(new[] { "MainApp SelectScheduledParentReport repPlugInCustomers", "repPlugInCustomers SetItemId repPlugInCustomers",
				"repPlugInCustomers EditScheduledReportSettings sched1" }, host.Lines);
		}

		[Fact]
		public void UpdateScheduledFlagRefreshesTheListAndIsReset()
		{
			ListView list;
			ScheduleReportForm view = Open(new Host(), out list);
			// Generate with two rows selected does nothing and must not block later refreshes.
			Select(list, "sched0", "sched3");
			Field<MenuItem>(view, "menuItemGenerate").PerformClick();

			// the flag is polled on another thread: the list must be changed on its own
			Control.CheckForIllegalCrossThreadCalls = true;
			// Moving sched4 into the pack makes a refreshed list show 4 rows instead of 3.
			File.WriteAllText(Config.ScheduledReportsFile, Schedules.Replace("applicationid=\"OtherPack\"", "applicationid=\"MainPluginSample\""));
			Flag(1);
			// Views of earlier tests poll the same flag, so it is set again until this one has refreshed.
			DateTime end = DateTime.Now.AddSeconds(10);
			// Loops until this list shows 4 rows and the flag is back to 0, for at most 10
			// seconds.
			while ((list.Items.Count != 4 || Flag(-1) != 0) && DateTime.Now < end)
			{
				if (list.Items.Count != 4 && Flag(-1) == 0)
					Flag(1);
				Application.DoEvents();
				Thread.Sleep(50);
			}
			// The switch is static, so it is turned off again before other tests run.
			Control.CheckForIllegalCrossThreadCalls = false;
			Assert.Equal(0, Flag(-1));
			Assert.Equal(4, list.Items.Count);
		}

		/// <summary>Sets the UpdateScheduled flag (unless set is negative) and reads it.</summary>
		static int Flag(int set)
		{
			// Opens or creates the key under HKLM on each try, and retries an IOException after 10
			// ms while i is below 50, so the 51st failure propagates. A missing value reads as 0,
			// since Convert.ToInt32 turns null into 0.
			for (int i = 0; ; i++)
			{
				try
				{
					using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Config.RegistryConfig))
					{
						if (set >= 0)
							key.SetValue("UpdateScheduled", set);
						return Convert.ToInt32(key.GetValue("UpdateScheduled"));
					}
				}
				catch (IOException) when (i < 50)
				{
					// Mono's registry marks a key as deleted while another thread closes the same key
					Thread.Sleep(10);
				}
			}
		}

		[Fact]
		public void DefaultOptionsSaveTheEmailAndFolderSettings()
		{
			IPlugin plugin = new ScheduleReport.ScheduleReport();
			// Tools > Default scheduling options... sends "select" to the plug-in.
			PropertiesInfoTests.Drive(page =>
			{
				Field<CheckBox>(page, "checkEmail").Checked = true;
				Field<TextBox>(page, "textTo").Text = "boss@localhost; team@localhost";
				Field<TextBox>(page, "textFrom").Text = "rc@localhost";
				Field<TextBox>(page, "textServer").Text = "localhost";
				Field<TextBox>(page, "textPort").Text = "2526";
				Field<CheckBox>(page, "checkSMTP").Checked = true;
				Field<TextBox>(page, "textUsername").Text = "rc";
				Field<TextBox>(page, "textPassword").Text = "secret";
				Field<TextBox>(page, "textFolder").Text = "Out";
				Field<Button>(page, "buttonOK").PerformClick();
			}, () => plugin.OnRequest(null, "select", ""));

			// A fresh Framework rereads the saved file. The checked SMTP box is stored as 1, and
			// the password is stored encrypted, so only GetEncryptProperty gives back the typed
			// text.
			ScheduleSettings settings = new reporterTORLETRA.Framework(Config.ScheduledReportsFile).ScheduleSettings;
			settings.SetWorkingNode("email");
			Assert.Equal("boss@localhost; team@localhost|rc@localhost|2526|1|rc", string.Join("|", settings.GetProperty("to"), settings.GetProperty("from"), settings.GetProperty("port"), settings.GetProperty("isSMTP"), settings.GetProperty("username")));
			Assert.NotEqual("secret", settings.GetProperty("password"));
			Assert.Equal("secret", settings.GetEncryptProperty("password"));
			settings.SetWorkingNode("folder");
			Assert.Equal("Out", settings.GetProperty("folder"));
		}

		/// <summary>A plug-in made as the scheduling service makes it: no framework.</summary>
		static IPlugin Create(string dll, string id)
		{
			// No Framework is set; the first public, non-abstract IPlugin type gets its id and
			// Initialize, and null comes back when the assembly has none.
			foreach (Type type in Assembly.LoadFrom(dll).GetTypes())
			{
				if (type.IsPublic && !type.IsAbstract && typeof(IPlugin).IsAssignableFrom(type))
				{
					IPlugin plugin = (IPlugin)Activator.CreateInstance(type);
					plugin.PluginID = id;
					plugin.Initialize();
					return plugin;
				}
			}
			return null;
		}

		[Fact]
		public void ScheduledReportLandsAsAFileAndAMailAndFailuresBecomeActivityMessages()
		{
			// Binding to port 0 lets the system pick a free loopback port, which is read and
			// released for the sink to take.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			// Only the directory of the temp path is used, as the folder the sink writes its .eml
			// files to.
			string mail = Path.GetDirectoryName(Home.Temp("sink", ""));
			ProcessStartInfo start = new ProcessStartInfo("python3", Home.Path("../stubs/SmtpSink/smtp_sink.py") + " --port " + port + " --dir " + mail);
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			Process sink = Process.Start(start);
			// Blocks until the sink prints its first line, before any report is sent.
			sink.StandardOutput.ReadLine();
			try
			{
				// Points the kept file's SMTP port at the sink; the Replace changes nothing unless
				// the file has port="2525". The sched2 schedule comes from this file, not from
				// Schedules.
				File.WriteAllText(Config.ScheduledReportsFile, File.ReadAllText(Config.ScheduledReportsFile).Replace("port=\"2525\"", "port=\"" + port + "\""));
				// what the scheduling service does for a due schedule
				PluginConfig pack = new PluginConfig("MainPluginSample");
				IPlugin main = Create(Home.Path("PropertiesInfo.dll"), "MainPluginSample");
				IPlugin report = Create(Home.Path("ReportPacks/Sample/SampleReports.dll"), "appSampleReports");
				ResStrings strings = new ResStrings(Config.ModuleStringsFile);
				strings.SetModule("Scheduler");
				// Request order: schedule id, schedule file, an empty string, the main plug-in,
				// the Scheduler strings, then the pack's data and config files.
				object[] request = { "sched2", Config.ScheduledReportsFile, "", main, strings, pack.PluginDataFile, pack.PluginConfigFile };
				report.OnRequest(null, "SetItemId", "sched2");
				// 0 is the success result here; once the sink is killed below, the same request
				// gives -1 and an error message.
				Assert.Equal(0, report.OnRequest(null, "GenerateScheduledReport", request));
				PropertyInfo messages = report.GetType().GetProperty("SchedulingActivityMessages");
				// Activity messages are separated by ?; field 2 without its trailing + is the
				// saved file's path, so "?k?p+" gives "p".
				string file = messages.GetValue(report).ToString().Split('?')[2].TrimEnd('+');
				// the schedule's own filter: its title and minimum amount (100), not the report's
				Assert.Contains("ReportTitle: Monthly orders", File.ReadAllText(file));
				Assert.Contains("Bottom Dollar", File.ReadAllText(file));
				Assert.DoesNotContain("Alfreds", File.ReadAllText(file));
				File.Delete(file);
				// The first .eml in the sink folder is the mailed report, whose attachment name is
				// the saved file's name.
				string eml = File.ReadAllText(Directory.GetFiles(mail, "*.eml")[0]);
				Assert.Contains("To: reports@localhost", eml);
				Assert.Contains("Subject: Scheduled report: Monthly orders", eml);
				Assert.Contains("filename=\"" + Path.GetFileName(file) + "\"", eml);

				sink.Kill();
				sink.WaitForExit();
				Assert.Equal(-1, report.OnRequest(null, "GenerateScheduledReport", request));
				Assert.Contains("?error?There was a problem sending the report.", messages.GetValue(report).ToString());
				// Removes the copies saved under the schedule's name, including any written by the
				// failed run.
				foreach (string saved in Directory.GetFiles(Path.GetDirectoryName(file), "Monthly orders_*"))
					File.Delete(saved);
			}
			finally
			{
				if (!sink.HasExited)
					sink.Kill();
			}
		}
	}
}
