/*
 * Runs the mail-settings and service-monitor programs as separate mono processes, then checks what
 * they left in the scheduled-reports file, the pack's licensing file or the monitor's log. The
 * mail tests keep the scheduled-reports file in Home.Keep. After each run, ReadSettings loads the
 * file afresh and selects one settings node, so every read sees what the last process wrote.
 */
using System;
using System.Diagnostics;
using System.IO;
using reporterTORLETRA;
using Xunit;

namespace Tests
{
	public class MailSettingsAndMonitorTests
	{
		/// <summary>Runs a program of bin/ as its users do and waits for it to end (a message box would keep it open).</summary>
		static void Run(string exe, params string[] args)
		{
			// The exe path is quoted, but arguments are joined with single spaces, so no argument
			// may contain a space.
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Home.Path(exe) + "\" " + string.Join(" ", args));
			info.WorkingDirectory = Config.HomeFolder;
			info.UseShellExecute = false;
			using (Process p = Process.Start(info))
			{
				// Waits up to 60 s; a process still open, for example behind a message box, is
				// killed before the assert so it cannot outlive the test.
				bool ended = p.WaitForExit(60000);
				if (!ended)
					p.Kill();
				Assert.True(ended, exe + " did not end");
			}
		}

		static ScheduleSettings ReadSettings(string node)
		{
			// A new Framework is built over the file on each call, so nothing read before the last
			// run is reused.
			ScheduleSettings settings = new reporterTORLETRA.Framework(Config.ScheduledReportsFile).ScheduleSettings;
			settings.SetWorkingNode(node);
			return settings;
		}

		[Fact]
		public void MailSettingsWritesEmailAndFolderSettingsWithTheEncryptedPassword()
		{
			using (Home.Keep(Config.ScheduledReportsFile))
			{
				Run("ReporterMailSettings.exe", "/to:boss@example.org", "/cc:team@example.org", "/from:rc@example.org", "/server:localhost",
					"/port:2525", "/format:1", "/authsmtp", "/username:mailer", "/password:s3cret", "/folder:Out");

				ScheduleSettings email = ReadSettings("email");
				Assert.Equal("boss@example.org", email.GetProperty("to"));
				Assert.Equal("team@example.org", email.GetProperty("cc"));
				Assert.Equal("rc@example.org", email.GetProperty("from"));
				Assert.Equal("localhost", email.GetProperty("server"));
				Assert.Equal("2525", email.GetProperty("port"));
				Assert.Equal("1", email.GetProperty("format"));
				Assert.Equal("1", email.GetProperty("isUsed"));
				Assert.Equal("1", email.GetProperty("isSMTP"));
				Assert.Equal("mailer", email.GetProperty("username"));
				// The stored password differs from the plain text; only GetEncryptProperty returns
				// it as given.
				Assert.NotEqual("s3cret", email.GetProperty("password"));
				Assert.Equal("s3cret", email.GetEncryptProperty("password"));
				ScheduleSettings folder = ReadSettings("folder");
				Assert.Equal("1", folder.GetProperty("isUsed"));
				Assert.Equal("Out", folder.GetProperty("folder"));
			}
		}

		[Fact]
		public void MailSettingsIgnoresTheLoginWithoutAuthSmtp()
		{
			using (Home.Keep(Config.ScheduledReportsFile))
			{
				// Login switches without /authsmtp leave isSMTP at 0 and the stored login empty.
				Run("ReporterMailSettings.exe", "/to:boss@example.org", "/username:mailer", "/password:s3cret");

				ScheduleSettings email = ReadSettings("email");
				Assert.Equal("boss@example.org", email.GetProperty("to"));
				Assert.Equal("0", email.GetProperty("isSMTP"));
				Assert.Equal("", email.GetProperty("username"));
				Assert.Equal("", email.GetProperty("password"));
			}
		}

		[Fact]
		public void MailSettingsSavesTheLoginGivenAloneOrBeforeAuthSmtp()
		{
			using (Home.Keep(Config.ScheduledReportsFile))
			{
				// A login given before /authsmtp still counts.
				Run("ReporterMailSettings.exe", "/username:mailer", "/password:s3cret", "/authsmtp");
				ScheduleSettings email = ReadSettings("email");
				Assert.Equal("1", email.GetProperty("isSMTP"));
				Assert.Equal("mailer", email.GetProperty("username"));
				Assert.Equal("s3cret", email.GetEncryptProperty("password"));

				// With SMTP login already on, a new login without /authsmtp replaces the saved one
				// and leaves isSMTP at 1.
				Run("ReporterMailSettings.exe", "/password:n3w", "/username:other");
				email = ReadSettings("email");
				Assert.Equal("1", email.GetProperty("isSMTP"));
				Assert.Equal("other", email.GetProperty("username"));
				Assert.Equal("n3w", email.GetEncryptProperty("password"));

				// Two other switches are no login: the saved one stays.
				Run("ReporterMailSettings.exe", "/to:boss@example.org", "/port:2525");
				email = ReadSettings("email");
				Assert.Equal("1", email.GetProperty("isSMTP"));
				Assert.Equal("other", email.GetProperty("username"));
				Assert.Equal("n3w", email.GetEncryptProperty("password"));
			}
		}

		[Fact]
		public void MailSettingsStoresThePacksLicenceKeyAsGiven()
		{
			// The licensing file may not exist yet; it is kept only when present and deleted
			// afterwards when it was not.
			string file = new PluginConfig("MainPluginSample").LicensingFile;
			bool existed = File.Exists(file);
			using (Home.Keep(Config.ScheduledReportsFile))
			using (existed ? Home.Keep(file) : null)
			{
				try
				{
					Run("ReporterMailSettings.exe", "/applicationid:MainPluginSample", "/key:ABCD-1234");
					// The key is read back unchanged.
					Assert.Equal("ABCD-1234", new Licensing(file).LicenseKey);
				}
				finally
				{
					if (!existed)
						File.Delete(file);
				}
			}
		}

		[Fact]
		public void MonitorLogsAndEndsWhenTheServiceProcessIsMissing()
		{
			string log = Home.Path(Path.Combine("DebugLogs", "rcsvcmonlog.csv"));
			// Any old log is removed so the asserts can match only lines written by this run.
			if (File.Exists(log))
				File.Delete(log);
			// Run returns only after the monitor ends; the test expects it to end on its own when
			// no service process exists.
			Run("RepCenterSvcMonitor.exe");

			string text = File.ReadAllText(log);
			Assert.Contains("========== Starting process ==========", text);
			Assert.Contains("Service process not found", text);
		}
	}
}
