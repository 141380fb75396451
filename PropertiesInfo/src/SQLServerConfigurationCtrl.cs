/*
 * Provides a user control for entering a SQL Server connection: server, authentication choice,
 * user, password and, optionally, database name. When it loads, it lists servers on a background
 * thread. Entering the database box starts a background database listing, but only when server,
 * user or password differ from the last listing. Results are marshalled back to the UI thread with
 * BeginInvoke. Every edit raises OnChange, and an initial password set by the host is used instead
 * of the password box until the user types in it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using GarreNo;

namespace PropertiesInfo
{
	/// <summary>
	/// Summary description for SQLServerConfigurationCtrl.
	/// </summary>
	public class SQLServerConfigurationCtrl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Holds the server, user and password of the latest database listing, plus any initial
		/// password; it is replaced by a new instance whenever a listing starts.
		/// </summary>
		private SQLInfoEnumerator		m_sqlInfoEnum = new SQLInfoEnumerator();
		private string					languageId = "en";

		private OnChangeDelegate		m_OnChangeEvent;
		public event OnChangeDelegate OnChange
		{
			// A synchronized accessor locks on the instance, which is the same lock that
			// EnumerateDatabasesThread takes.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				m_OnChangeEvent += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				m_OnChangeEvent -= value;
			}
		}

		public string LanguageId
		{
			get { return languageId; }
			set { languageId = value; }
		}

		protected internal System.Windows.Forms.ComboBox	cbServer;
		protected internal System.Windows.Forms.TextBox	edUser;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblUser;
		protected internal System.Windows.Forms.CheckBox	chkAuthentication;
		protected internal System.Windows.Forms.TextBox	edPassword;
		protected internal System.Windows.Forms.ComboBox cbDbname;
		private System.Windows.Forms.Label lblDbname;
		private System.Windows.Forms.Label lblServer;

		/// <summary>
		/// True from SetInitialPassword until the password box is edited; while it is true, the
		/// stored password is used in place of the box's text.
		/// </summary>
		private bool					m_bInitPwdUnchanged = false;
		private System.Windows.Forms.Label lblDescription;
		private System.ComponentModel.Container components = null;

		public SQLServerConfigurationCtrl(bool bEditDatabaseName)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			if(!bEditDatabaseName)
			{
				lblDbname.Visible = false;
				cbDbname.Visible = false;
			}
		}

		internal string GetInitialPassword()
		{
			if(m_bInitPwdUnchanged)
				return m_sqlInfoEnum.Password;

			return edPassword.Text;
		}

		public void SetInitialPassword(string sPassword)
		{
			m_sqlInfoEnum.Password = sPassword;
			m_bInitPwdUnchanged = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{ 
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SQLServerConfigurationCtrl));
			this.lblServer = new System.Windows.Forms.Label();
			this.cbServer = new System.Windows.Forms.ComboBox();
			this.edUser = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblUser = new System.Windows.Forms.Label();
			this.chkAuthentication = new System.Windows.Forms.CheckBox();
			this.edPassword = new System.Windows.Forms.TextBox();
			this.lblDbname = new System.Windows.Forms.Label();
			this.cbDbname = new System.Windows.Forms.ComboBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblServer
			// 
			this.lblServer.AccessibleDescription = null;
			this.lblServer.AccessibleName = null;
			resources.ApplyResources(this.lblServer, "lblServer");
			this.lblServer.Font = null;
			this.lblServer.Name = "lblServer";
			// 
			// cbServer
			// 
			this.cbServer.AccessibleDescription = null;
			this.cbServer.AccessibleName = null;
			resources.ApplyResources(this.cbServer, "cbServer");
			this.cbServer.BackgroundImage = null;
			this.cbServer.Font = null;
			this.cbServer.Name = "cbServer";
			this.cbServer.TextChanged += new System.EventHandler(this.cbServer_TextChanged);
			// 
			// edUser
			// 
			this.edUser.AccessibleDescription = null;
			this.edUser.AccessibleName = null;
			resources.ApplyResources(this.edUser, "edUser");
			this.edUser.BackgroundImage = null;
			this.edUser.Font = null;
			this.edUser.Name = "edUser";
			this.edUser.TextChanged += new System.EventHandler(this.edUser_TextChanged);
			// 
			// lblPassword
			// 
			this.lblPassword.AccessibleDescription = null;
			this.lblPassword.AccessibleName = null;
			resources.ApplyResources(this.lblPassword, "lblPassword");
			this.lblPassword.Font = null;
			this.lblPassword.Name = "lblPassword";
			// 
			// lblUser
			// 
			this.lblUser.AccessibleDescription = null;
			this.lblUser.AccessibleName = null;
			resources.ApplyResources(this.lblUser, "lblUser");
			this.lblUser.Font = null;
			this.lblUser.Name = "lblUser";
			// 
			// chkAuthentication
			// 
			this.chkAuthentication.AccessibleDescription = null;
			this.chkAuthentication.AccessibleName = null;
			resources.ApplyResources(this.chkAuthentication, "chkAuthentication");
			this.chkAuthentication.BackgroundImage = null;
			this.chkAuthentication.Font = null;
			this.chkAuthentication.Name = "chkAuthentication";
			this.chkAuthentication.CheckedChanged += new System.EventHandler(this.chkAuthentication_CheckedChanged);
			// 
			// edPassword
			// 
			this.edPassword.AccessibleDescription = null;
			this.edPassword.AccessibleName = null;
			resources.ApplyResources(this.edPassword, "edPassword");
			this.edPassword.BackgroundImage = null;
			this.edPassword.Font = null;
			this.edPassword.Name = "edPassword";
			this.edPassword.TextChanged += new System.EventHandler(this.edPassword_TextChanged);
			// 
			// lblDbname
			// 
			this.lblDbname.AccessibleDescription = null;
			this.lblDbname.AccessibleName = null;
			resources.ApplyResources(this.lblDbname, "lblDbname");
			this.lblDbname.Font = null;
			this.lblDbname.Name = "lblDbname";
			// 
			// cbDbname
			// 
			this.cbDbname.AccessibleDescription = null;
			this.cbDbname.AccessibleName = null;
			resources.ApplyResources(this.cbDbname, "cbDbname");
			this.cbDbname.BackgroundImage = null;
			this.cbDbname.Font = null;
			this.cbDbname.Name = "cbDbname";
			this.cbDbname.SelectedIndexChanged += new System.EventHandler(this.cbDbname_TextChanged);
			this.cbDbname.Enter += new System.EventHandler(this.cbDbname_Enter);
			this.cbDbname.TextChanged += new System.EventHandler(this.cbDbname_TextChanged);
			// 
			// lblDescription
			// 
			this.lblDescription.AccessibleDescription = null;
			this.lblDescription.AccessibleName = null;
			resources.ApplyResources(this.lblDescription, "lblDescription");
			this.lblDescription.Font = null;
			this.lblDescription.Name = "lblDescription";
			// 
			// SQLServerConfigurationCtrl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.Transparent;
			this.BackgroundImage = null;
			this.Controls.Add(this.cbDbname);
			this.Controls.Add(this.lblDbname);
			this.Controls.Add(this.edPassword);
			this.Controls.Add(this.edUser);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.lblUser);
			this.Controls.Add(this.chkAuthentication);
			this.Controls.Add(this.cbServer);
			this.Controls.Add(this.lblServer);
			this.Controls.Add(this.lblDescription);
			this.Font = null;
			this.Name = "SQLServerConfigurationCtrl";
			this.Load += new System.EventHandler(this.SQLServerConfigurationCtrl_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void chkAuthentication_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateControl();

			if(m_OnChangeEvent != null)
				m_OnChangeEvent();
		}

		private void UpdateControl()
		{
			// The user and password fields are usable only while the checkbox is checked.
			edUser.Enabled = chkAuthentication.Checked;
			edPassword.Enabled = chkAuthentication.Checked;
			lblUser.Enabled = chkAuthentication.Checked;
			lblPassword.Enabled = chkAuthentication.Checked;
		}

		private void SQLServerConfigurationCtrl_Load(object sender, System.EventArgs e)
		{
			// Run on load so that the field states match the checkbox before the user changes it.
			UpdateControl();
			cbServer.Items.Clear();
									  
			try
			{
				Thread thr = new Thread(new ThreadStart(EnumerateSQLServers));
				// The thread's UI culture follows languageId; an unknown culture name throws, and
				// the empty catch then leaves the server list empty.
				thr.CurrentUICulture = new System.Globalization.CultureInfo(languageId);
				thr.Name = "EnumSQLServersThread";
				thr.IsBackground = true;
				thr.Start();
			}
			catch{}
		}

		private void EnumerateSQLServers()
		{
			try
			{
				string[] arrServers = m_sqlInfoEnum.EnumerateSQLServers();
				// The list belongs to the control's thread.
				BeginInvoke(new MethodInvoker(delegate { cbServer.Items.AddRange(arrServers); }));
			}
			catch(Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}

		private void cbDbname_Enter(object sender, System.EventArgs e)
		{
			try
			{
				// The listing is skipped only when server and user match the last listing and the
				// password is either the untouched initial one or equal to the box's text;
				// changing the server from A to B always starts a new listing.
				if(m_sqlInfoEnum.SQLServer == cbServer.Text && 
					m_sqlInfoEnum.Username == edUser.Text)
				{
					if(m_bInitPwdUnchanged)
						return;
					else
						if(m_sqlInfoEnum.Password == edPassword.Text)
							return;
						else
							EnumerateDatabasesThread();
				}
				else
					EnumerateDatabasesThread();
			}
			catch(Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}	
		
		private void EnumerateDatabasesThread()
		{
			lock(this)
			{
				try
				{
					// Each listing gets its own enumerator, so one still running keeps the values
					// it started with.
					SQLInfoEnumerator sqlInfoEnum = new SQLInfoEnumerator();
					// The previous password is carried over so that an untouched initial password
					// is still used by the new listing.
					sqlInfoEnum.Password = m_sqlInfoEnum.Password;
					m_sqlInfoEnum = sqlInfoEnum;
					m_sqlInfoEnum.SQLServer = cbServer.Text;
					m_sqlInfoEnum.Username = edUser.Text;
					if(!m_bInitPwdUnchanged)
						m_sqlInfoEnum.Password = edPassword.Text;
					// The list is cleared on the UI thread before the new listing starts, so stale
					// names disappear even if that listing fails.
					cbDbname.Items.Clear();

					// The thread captures this instance, which lets the result be matched against
					// m_sqlInfoEnum when it arrives.
					Thread thr = new Thread(delegate() { EnumerateSQLServersDatabases(sqlInfoEnum); });
					thr.Name = "EnumDatabasesThread";
					thr.IsBackground = true;
					thr.Start();
					
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Enumerating databases...");
				}
				catch(Exception ex)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
				}
			}
		}

		/// <summary>
		/// A null result is taken as failed SQL authentication and only logged; the database list
		/// stays empty. A listing that a later one replaced adds nothing.
		/// </summary>
		private void EnumerateSQLServersDatabases(SQLInfoEnumerator sqlInfoEnum)
		{
			try
			{
				string[] arrDbname = sqlInfoEnum.EnumerateSQLServersDatabases();
				if(arrDbname != null)
				{
					// The list belongs to the control's thread.
					BeginInvoke(new MethodInvoker(delegate { if(sqlInfoEnum == m_sqlInfoEnum) cbDbname.Items.AddRange(arrDbname); }));
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Db names obtained.");
				}
				else
					LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "Invalid SQL authentication for getting db names.");
			}
			catch(Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}

		private void cbServer_TextChanged(object sender, System.EventArgs e)
		{
			if(m_OnChangeEvent != null)
				m_OnChangeEvent();
		}

		private void edUser_TextChanged(object sender, System.EventArgs e)
		{
			if(m_OnChangeEvent != null)
				m_OnChangeEvent();
		}

		private void edPassword_TextChanged(object sender, System.EventArgs e)
		{
			// Any edit here switches GetInitialPassword and later listings to the box's text.
			m_bInitPwdUnchanged = false;

			if(m_OnChangeEvent != null)
				m_OnChangeEvent();
		}

		/// <summary>
		/// This handler is wired to both SelectedIndexChanged and TextChanged, so one selection can
		/// raise OnChange twice.
		/// </summary>
		private void cbDbname_TextChanged(object sender, System.EventArgs e)
		{
			if(m_OnChangeEvent != null)
				m_OnChangeEvent();
		}

	}
}
