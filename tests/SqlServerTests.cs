/*
 * Drives a plugin's database-source dialog and checks what it lists, which failures it reports and
 * which connection string it saves, then runs a report on a saved SQL Server connection string.
 * The dialog handler fills the dialog's fields by control name. It waits on WaitFor while the
 * dialog's threads fill the server and database lists, then presses OK three times. Message boxes
 * are dismissed and their texts collected in order. The second test writes the connection string
 * directly and reads the report's grid.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using CommInterface;
using reporterTORLETRA;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The SQL Server database source, against the PostgreSQL server that .ci/run starts on this
	/// machine with the role below and the sample database "Sample".
	/// </summary>
	public class SqlServerTests
	{
		/// <summary>
		/// The same credentials are typed into the dialog and expected back inside the saved
		/// connection string.
		/// </summary>
		const string User = "reporter", Password = "Rep0rter";
		/// <summary>
		/// Both tests read and write the connection string in this data file through
		/// PluginSettings.
		/// </summary>
		static string Dta { get { return Home.Path("ReportPacks/Sample/Data/data.dta"); } }

		static T Find<T>(Control parent, string name) where T : Control
		{
			// The true argument searches nested children too; a name with no match throws on the
			// [0] index.
			return (T)parent.Controls.Find(name, true)[0];
		}

		/// <summary>Lets the dialog's threads fill its lists.</summary>
		static void WaitFor(Func<bool> done)
		{
			// Polls at most 150 times at 100 ms, about 15 seconds, then returns even if the list
			// is still empty.
			for (int i = 0; i < 150 && !done(); i++)
			{
				// Runs queued messages so that list updates posted to this thread by the dialog's
				// threads take effect.
				Application.DoEvents();
				Thread.Sleep(100);
			}
		}

		[Fact]
		public void DatabaseSourceDialogListsServerAndDatabasesAndSavesOnlyTheSampleDatabase()
		{
			using (Home.Keep(Dta))
			{
				IPlugin plugin = PropertiesInfoTests.Start(new Host());
				List<string> messages = new List<string>();
				string[] servers = null, databases = null;
				// the lists and the check run on threads: what they change must be on the dialog's thread
				Control.CheckForIllegalCrossThreadCalls = true;
				PropertiesInfoTests.Drive(form =>
				{
					if (form is PropertiesInfo.DatabaseSourceDlg)
					{
						// Index 1 is the type that the options page later reports as Microsoft SQL
						// Server.
						Find<ComboBox>(form, "cbType").SelectedIndex = 1;
						ComboBox server = Find<ComboBox>(form, "cbServer"), dbname = Find<ComboBox>(form, "cbDbname");
						// the user opens the server list while it is filled
						server.DroppedDown = true;
						WaitFor(() => server.Items.Count > 0);
						server.DroppedDown = false;
						servers = new string[server.Items.Count];
						server.Items.CopyTo(servers, 0);
						// The first listed server, asserted below to be the only one, localhost.
						server.Text = servers[0];
						Find<CheckBox>(form, "chkAuthentication").Checked = true;
						Find<TextBox>(form, "edUser").Text = User;
						TextBox password = Find<TextBox>(form, "edPassword");
						password.Text = Password;
						form.ActiveControl = dbname;
						WaitFor(() => dbname.Items.Count > 0);
						databases = new string[dbname.Items.Count];
						dbname.Items.CopyTo(databases, 0);
						// Each attempt sets a password and a database, then presses OK: the wrong
						// password fails the login, postgres lacks the pack's tables, and only the
						// third attempt saves, so exactly two messages are expected, in this
						// order.
						foreach (string[] attempt in new[] { new[] { "wrong", "Sample" }, new[] { Password, "postgres" }, new[] { Password, "Sample" } })
						{
							password.Text = attempt[0];
							dbname.Text = attempt[1];
							Find<Button>(form, "btnOK").PerformClick();
						}
					}
					else if (form.GetType().Name == "MessageBoxForm")
						PropertiesInfoTests.Dismiss(form, messages);
				}, () => plugin.OnRequest(null, "TREE_OPTIONS_DBSOURCE"));
				// Restores the default so later tests in the process don't run with the check on.
				Control.CheckForIllegalCrossThreadCalls = false;
				Assert.Equal(new[] { "localhost" }, servers);
				Assert.Contains("Sample", databases);
				Assert.Contains("postgres", databases);
				Assert.Equal(new[] { "Login to the SQL Server failed.", "The database does not hold the tables this report pack needs." }, messages);
				Assert.Equal("Provider=SQLOLEDB.1;Password=" + Password + ";Persist Security Info=True;User ID=" + User + ";Initial Catalog=Sample;Data Source=localhost;",
					new PluginSettings(null, Dta).ConnectionString);
				string page = PropertiesInfoTests.Page(plugin, "TREE_OPTIONS_DBSOURCE");
				Assert.Contains("Database type: Microsoft SQL Server", page);
				Assert.Contains("Database location: localhost<", page);
			}
		}

		[Fact]
		public void AReportWithTheSqlServerSourceShowsThePostgreSQLRows()
		{
			using (Home.Keep(Dta))
			{
				PluginSettings settings = new PluginSettings(null, Dta);
				settings.ConnectionString = "Provider=SQLOLEDB.1;Password=" + Password + ";Persist Security Info=True;User ID=" + User + ";Initial Catalog=Sample;Data Source=localhost;";
				settings.SaveConnectionString();
				DataGridView rows = ReportsTests.Rows(new ReportsTests().Generate("filterPlugInrepPlugInOrdersBig"));
				// PostgreSQL folds the query's column names to lower case and gives int4 ids.
				Assert.Equal("orderid", rows.Columns[0].HeaderText);
				// The grid indexer takes the column first, so these are column 0 of rows 0 and 1,
				// compared as boxed ints.
				Assert.Equal(new object[] { 11, 12 }, new[] { rows[0, 0].Value, rows[0, 1].Value });
				Assert.Equal("Bottom Dollar", rows[1, 0].Value);
			}
		}
	}
}
