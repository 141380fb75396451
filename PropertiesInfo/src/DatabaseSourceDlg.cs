/*
 * Edits the report pack's database source through a DatabaseManager. The constructor reads the
 * current type and location and the saved connection string into the two configuration controls.
 * It then fills the type combo from DatabaseSourcesSupport. Selecting a type swaps the matching
 * control into the panel and updates whether OK is allowed. OK passes the entered values to the
 * manager (SetAccess or SetSQLServer), lets ChangingDbDlg check the result, and closes only after
 * SaveConnectionString succeeds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using reporterTORLETRA;

namespace PropertiesInfo
{
	/// <summary>
	/// Chooses the report pack's database: Access (a file) or SQL Server, each edited in its
	/// configuration control. OK checks the database structure through ChangingDbDlg and only
	/// a database that passes is saved as the pack's connection string.
	/// </summary>
	public class DatabaseSourceDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Compared with the type from GetDatabaseTypeAndPath and with the entries of m_saDbTypes.
		/// </summary>
		private const string _MsAccessId = "DB_MSACCESS";

		private DatabaseManager				m_databaseManager;
		private ResStrings					m_resStrings;
		private string						languageId;
		/// <summary>
		/// Runs parallel to cbType's items: combo index i stands for m_saDbTypes[i].
		/// </summary>
		private string[]					m_saDbTypes;

		private System.Windows.Forms.PictureBox	pictureBox1;
		private System.Windows.Forms.Label		lblType;
		protected internal System.Windows.Forms.ComboBox cbType;
		private System.Windows.Forms.Panel		pnlSettings;
		private System.Windows.Forms.Button		btnOK;
		private System.Windows.Forms.Button		btnCancel;
		protected internal MSAccessConfigurationCtrl	accessCtrl;
		protected internal SQLServerConfigurationCtrl	sqlCtrl;

		public string LanguageId
		{
			get { return languageId; }
			set
			{
				languageId = value;
				// Both controls get the language, including the one not shown at the moment.
				accessCtrl.LanguageId = value;
				sqlCtrl.LanguageId = value;
			}
		}

		public DatabaseSourceDlg(DatabaseManager databaseManager, string sLanguageId)
		{
			m_databaseManager = databaseManager;
			m_resStrings = new ResStrings(true, sLanguageId);
			m_resStrings.SetModule("database");
			// Must come after m_databaseManager and m_resStrings are set, since
			// InitializeComponent reads both.
			InitializeComponent();
			LanguageId = sLanguageId;

			// The current source is shown first: its path for Access, its server for SQL Server.
			string sDbPath = "";
			string sDbType = m_databaseManager.GetDatabaseTypeAndPath(ref sDbPath);
			if(sDbType == _MsAccessId)
				accessCtrl.edDbPath.Text = sDbPath;
			else
			{
				// The saved login and database too, so OK without an edit keeps them.
				System.Data.Common.DbConnectionStringBuilder cs = new System.Data.Common.DbConnectionStringBuilder();
				// A null string becomes "", so the builder is empty and none of the keys below are
				// found.
				cs.ConnectionString = m_databaseManager.LoadConnectionString() ?? "";
				sqlCtrl.cbServer.Text = sDbPath;
				// Ticked exactly when the saved string has a User ID.
				sqlCtrl.chkAuthentication.Checked = cs.ContainsKey("User ID");
				if(cs.ContainsKey("User ID"))
				{
					sqlCtrl.edUser.Text = cs["User ID"].ToString();
					sqlCtrl.SetInitialPassword(cs.ContainsKey("Password") ? cs["Password"].ToString() : "");
				}
				if(cs.ContainsKey("Initial Catalog"))
					sqlCtrl.cbDbname.Text = cs["Initial Catalog"].ToString();
			}

			m_saDbTypes = m_databaseManager.DatabaseSourcesSupport ?? new string[0];
			foreach(string sType in m_saDbTypes)
				cbType.Items.Add(m_resStrings.GetString("IDS_" + sType));
			// A saved type missing from the list gives IndexOf -1, which becomes 0. Setting the
			// index fires SelectedIndexChanged, which fills the panel and sets OK.
			cbType.SelectedIndex = Math.Max(0, Array.IndexOf(m_saDbTypes, sDbType));
		}

		private bool IsAccess
		{
			// With nothing selected this is false, so the SQL Server control is used.
			get { return cbType.SelectedIndex >= 0 && m_saDbTypes[cbType.SelectedIndex] == _MsAccessId; }
		}

		private void InitializeComponent()
		{
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblType = new System.Windows.Forms.Label();
			this.cbType = new System.Windows.Forms.ComboBox();
			this.pnlSettings = new System.Windows.Forms.Panel();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.accessCtrl = new MSAccessConfigurationCtrl();
			this.sqlCtrl = new SQLServerConfigurationCtrl(m_databaseManager.EditDatabaseName);
			this.pictureBox1.Image = Properties.Resources.db32;
			this.pictureBox1.Location = new System.Drawing.Point(12, 12);
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.lblType.Text = m_resStrings.GetString("IDS_DbType");
			this.lblType.Location = new System.Drawing.Point(56, 15);
			this.lblType.Size = new System.Drawing.Size(100, 16);
			this.cbType.Name = "cbType";
			this.cbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbType.Location = new System.Drawing.Point(160, 12);
			this.cbType.Size = new System.Drawing.Size(220, 21);
			this.cbType.SelectedIndexChanged += new System.EventHandler(this.cbType_SelectedIndexChanged);
			this.pnlSettings.Location = new System.Drawing.Point(12, 48);
			this.pnlSettings.Size = new System.Drawing.Size(380, 190);
			this.accessCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.accessCtrl.OnChange += new OnChangeDelegate(this.Settings_OnChange);
			this.sqlCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sqlCtrl.OnChange += new OnChangeDelegate(this.Settings_OnChange);
			this.btnOK.Name = "btnOK";
			this.btnOK.Text = "OK";
			this.btnOK.Location = new System.Drawing.Point(236, 248);
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(317, 248);
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(404, 284);
			this.Controls.AddRange(new Control[] { this.pictureBox1, this.lblType, this.cbType, this.pnlSettings, this.btnOK, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = m_resStrings.GetString("IDS_DbSourceSelection");
		}

		/// <summary>
		/// Shows the configuration control of the chosen type.
		/// </summary>
		private void cbType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Clear does not dispose; both controls live in fields and are reused on every switch.
			pnlSettings.Controls.Clear();
			pnlSettings.Controls.Add(IsAccess ? (Control)accessCtrl : sqlCtrl);
			Settings_OnChange();
		}

		/// <summary>
		/// OK is possible once the chosen source names a file or a server.
		/// </summary>
		private void Settings_OnChange()
		{
			// Example: a server name of "  " trims to length 0, so OK stays disabled.
			btnOK.Enabled = (IsAccess ? accessCtrl.edDbPath.Text : sqlCtrl.cbServer.Text).Trim().Length > 0;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			ChangingDbDlg dlgCheck;
			if(IsAccess)
			{
				string sDbPath = accessCtrl.edDbPath.Text.Trim();
				dlgCheck = new ChangingDbDlg(m_databaseManager.DbStructureFile, m_resStrings, m_databaseManager.SetAccess(sDbPath));
				dlgCheck.SetAccess(sDbPath);
			}
			else
			{
				string sPassword = sqlCtrl.GetInitialPassword();
				// The manager is configured before the check, and the connection string it returns
				// is the one ChangingDbDlg tests.
				string sConnectionString = m_databaseManager.SetSQLServer(sqlCtrl.cbServer.Text, sqlCtrl.chkAuthentication.Checked, sqlCtrl.edUser.Text, sPassword, sqlCtrl.cbDbname.Text);
				dlgCheck = new ChangingDbDlg(m_databaseManager.DbStructureFile, m_resStrings, sConnectionString);
				// The database name comes from the manager and is read after SetSQLServer, not
				// from the combo text.
				dlgCheck.SetSQLServer(sqlCtrl.cbServer.Text, sqlCtrl.chkAuthentication.Checked, sqlCtrl.edUser.Text, sPassword, m_databaseManager.DatabaseName);
			}
			// If the check passes but SaveConnectionString returns false, DialogResult stays unset
			// and the dialog also stays open.
			dlgCheck.LanguageId = languageId;

			// A database that fails the check keeps this dialog open; ChangingDbDlg has told why.
			if(dlgCheck.ShowDialog(this) == DialogResult.OK && m_databaseManager.SaveConnectionString())
				this.DialogResult = DialogResult.OK;
		}
	}
}
