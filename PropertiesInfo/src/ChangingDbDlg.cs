/*
 * Shows a small modal dialog that checks a database's table structure against a structure file
 * through a native library, then closes itself with DialogResult OK if the check passes and Cancel
 * if it does not. The caller builds it with the structure file, resource strings and connection
 * string, picks the backend with SetAccess or SetSQLServer, and then shows it. Loading the form
 * starts a short worker thread whose only job is to post CheckDatabaseThread back onto the
 * dialog's thread. That method runs CheckDatabaseStructure, which sets the status label, calls the
 * native check, logs the raw code and turns failures into message boxes. The m_bDbChecksReady flag
 * ties the check to the Closing handler, which refuses to close until the check has finished.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using reporterTORLETRA;
using System.Runtime.InteropServices;
using System.Threading;
using System.Globalization;

namespace PropertiesInfo
{
	public class ChangingDbDlg : System.Windows.Forms.Form
	{
		#region Constructor

		/// <summary>
		/// Only stores the arguments. Without a later SetAccess call the check takes the SQL Server
		/// branch, because m_bCheckAccess defaults to false.
		/// </summary>
		public ChangingDbDlg(string sDbStructureFile,ResStrings resStrings,string sConnString)
		{
			InitializeComponent();

			m_sDbStructureFile = sDbStructureFile;
			m_resStrings = resStrings;
			m_sConnectionString = sConnString;
		}
		#endregion


		#region Dispose

		/// <summary>
		/// The designer container is released only when disposing is true, not when called from the
		/// finalizer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion


		#region DLLImports

		/// <summary>
		/// Both native checks are imported from this library, and each returns an integer that
		/// CheckDatabaseStructure casts to ReturnValues.
		/// </summary>
		const string DbStructureDLL = "dbstruct.dll";

		[DllImport(DbStructureDLL,EntryPoint="CheckDbStructureSQLServer")]
		private static extern int CheckDbStructureSQLServer(
			string p_strServer,
			string p_strUser,
			string p_strPassword,
			string p_strTablesXML,
			string p_strDbName);

		[DllImport(DbStructureDLL,EntryPoint="CheckDbStructureAccess")]
		private static extern int CheckDbStructureAccess(
			string p_strConnStr,
			string p_strTablesXML);
		#endregion


		#region Other enums
		/// <summary>
		/// These are the codes returned by the native checks. The cast keeps any other integer,
		/// such as 4 or 5, which then reaches the switch default and fails with no message.
		/// </summary>
		enum ReturnValues
		{
			INSTSQL_SUCCESS = 0,
			INSTSQL_FAIL_CONNECT = 1,
			INSTSQL_DB_IN_USE = 2,
			INSTSQL_FAIL_CREATE = 3,
			INSTSQL_ADO_ERROR = 6,
			INSTSQL_UNEXPECTED = 7,
			INSTSQL_TABLES_EXIST_CORRECT = 8,
			INSTSQL_TABLES_EXIST_INCORRECT = 9,
			INSTSQL_DB_DOES_NOT_EXIST = 10,
			INSTSQL_FAILED_TO_READ_XML = 11,
			INSTSQL_LOGIN_FAILED = 12
		};
		#endregion
		
		
		#region Private Members

		private System.Threading.Thread m_CheckDbThread;
		private bool m_bDbChecksReady;
		private string m_sDbStructureFile;

		/// <summary>
		/// Selects the branch in CheckDatabaseStructure. SetAccess and SetSQLServer each overwrite
		/// it, so the last call made wins.
		/// </summary>
		private bool m_bCheckAccess;

		//needed for Access
		private string m_sAccessDbPath;

		//needed SQL Server
		private string m_sSQLServerName;
		private string m_sSQLUserName;
		private string m_sSQLPassword;
		private string m_sDatabaseName;

		private ResStrings m_resStrings;
		private string m_sConnectionString;
		 
		#endregion


		#region Language

		/// <summary>
		/// Names the culture given to the worker thread in ChangingDbDlg_Load. An unknown name
		/// makes the CultureInfo constructor throw there.
		/// </summary>
		private string languageId = "en";

		public string LanguageId
		{
			get{ return languageId; }
			set{ languageId = value; }
		}
		#endregion


		#region Functions

		#region SetAccess

		public void SetAccess(string sAccessDbPath)
		{
			m_bCheckAccess = true;
			m_sAccessDbPath = sAccessDbPath;
		}
		#endregion


		#region SetSQLServer

		public void SetSQLServer(string sSQLServerName,
								 bool bSQLAuthentication,
								 string sSQLUserName,
								 string sSQLPassword,
								 string sDatabaseName)
		{
			m_bCheckAccess = false;
			m_sSQLServerName = sSQLServerName;

			// A null database name is passed to the native SQL check as an empty string.
			if (sDatabaseName == null)
				m_sDatabaseName = "";
			else
				m_sDatabaseName = sDatabaseName;

			// When bSQLAuthentication is false, the given credentials are dropped and empty
			// strings are passed to CheckDbStructureSQLServer.
			if (bSQLAuthentication) 
			{
				m_sSQLUserName = sSQLUserName;
				m_sSQLPassword = sSQLPassword;
			}
			else
			{
				m_sSQLUserName = string.Empty;
				m_sSQLPassword = string.Empty;
			}

		}
		#endregion


		#region Load/Close events

		private void ChangingDbDlg_Load(object sender, System.EventArgs e)
		{
			// The check ends in message boxes, DialogResult and Close, which belong to the
			// dialog's own thread, so the worker hands the check over to it (BeginInvoke: Mono's
			// Invoke runs it on the worker while it still reports InvokeRequired false just
			// after the handle exists).
			m_CheckDbThread = new System.Threading.Thread(
				new ThreadStart(delegate { this.BeginInvoke(new ThreadStart(CheckDatabaseThread)); }));

			m_CheckDbThread.CurrentUICulture = new 
				System.Globalization.CultureInfo(languageId);

			// Start returns at once. The posted check runs on a later pass of the dialog's message
			// loop, after this handler returns.
			m_CheckDbThread.Start();
		}

		private void ChangingDbDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// the dialog cannot be closed while the check is still running
			if (!m_bDbChecksReady)
				e.Cancel = true;
		}

		#endregion


		#region CheckDatabaseThread

		private void CheckDatabaseThread()
		{
			// Stays false while the check runs, so any close attempted meanwhile is vetoed by the
			// Closing handler.
			m_bDbChecksReady = false;

			bool bPassed = CheckDatabaseStructure();

			// The flag must be set before DialogResult and Close(), which both raise Closing.
			// Otherwise the Closing handler cancels the close and the dialog stays open.
			m_bDbChecksReady = true;
			// OK is set only for success or for existing tables with the correct structure. Every
			// other outcome gives Cancel.
			if (bPassed)
				this.DialogResult = DialogResult.OK;
			else
			{
				this.DialogResult = DialogResult.Cancel;
			}

			this.Close();
		}
		#endregion


		#region CheckDatabaseStructure

		private bool CheckDatabaseStructure()
		{
			ReturnValues retVal;

			try
			{

				// The Access branch passes the constructor's connection string, and the SQL Server
				// branch the fields stored by SetSQLServer. Both pass the structure file path as
				// the tables XML argument.
				if (m_bCheckAccess)
				{
					// Invoke runs SetStatusText on the dialog's thread and returns after it, so
					// the label text is set before the native call starts.
					this.Invoke(new SetStatusTextDelegate(this.SetStatusText),new object[]{"IDS_CHECKING_ACCESS"});
					retVal = (ReturnValues)CheckDbStructureAccess(
						m_sConnectionString,
						m_sDbStructureFile);
				}
				else
				{
					this.Invoke(new SetStatusTextDelegate(this.SetStatusText),new object[]{"IDS_CHECKING_SQL"});
					retVal = (ReturnValues)CheckDbStructureSQLServer(m_sSQLServerName,
																	 m_sSQLUserName,
																	 m_sSQLPassword,
																	 m_sDbStructureFile,
																	 m_sDatabaseName); 
				}
				// The code is logged by enum name, or as its plain number when it matches no
				// member, before any message box appears.
				GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation,"Result " + retVal.ToString());

				// For example, a native return of 9 casts to INSTSQL_TABLES_EXIST_INCORRECT, shows
				// the incorrect-structure message, breaks, and returns false.
				switch(retVal)
				{
					case ReturnValues.INSTSQL_SUCCESS:
					case ReturnValues.INSTSQL_TABLES_EXIST_CORRECT:
						return (true);
						
					case ReturnValues.INSTSQL_FAIL_CONNECT:
						MessageBox.Show(this,m_resStrings.GetString
							("IDS_FAILED_TO_CONNECT_SQL_SERVER"),
							m_resStrings.GetString("IDS_MsgBox_Title"),
							MessageBoxButtons.OK,
							MessageBoxIcon.Exclamation);
						break;

					case ReturnValues.INSTSQL_LOGIN_FAILED:
						MessageBox.Show(this,
										m_resStrings.GetString("IDS_LOGIN_FAILED_SQL_SERVER"),
										m_resStrings.GetString("IDS_MsgBox_Title"),
										MessageBoxButtons.OK,
										MessageBoxIcon.Exclamation);
						break;						

					case ReturnValues.INSTSQL_TABLES_EXIST_INCORRECT:
						MessageBox.Show(this,
										m_resStrings.GetString("IDS_INCORRECT_DB_STRUCTURE"),
										m_resStrings.GetString("IDS_MsgBox_Title"),
										MessageBoxButtons.OK,
										MessageBoxIcon.Exclamation);
						break;
											
					// Creation, ADO and unexpected failures share one generic message.
					case ReturnValues.INSTSQL_FAIL_CREATE:
					case ReturnValues.INSTSQL_ADO_ERROR:
					case ReturnValues.INSTSQL_UNEXPECTED:
						MessageBox.Show(this,
										m_resStrings.GetString("IDS_UNEXPECTED_ERR_CREATE"),
										m_resStrings.GetString("IDS_MsgBox_Title"),
										MessageBoxButtons.OK,
										MessageBoxIcon.Exclamation);
						break;					

					case ReturnValues.INSTSQL_FAILED_TO_READ_XML:
						MessageBox.Show(this,
										m_resStrings.GetString("IDS_DB_STRUCTURE_FILE_FAILED"),
										m_resStrings.GetString("IDS_MsgBox_Title"),
										MessageBoxButtons.OK,
										MessageBoxIcon.Exclamation);
						break;

					case ReturnValues.INSTSQL_DB_IN_USE:
						MessageBox.Show(this,
										m_resStrings.GetString("IDS_FAIL_DELETE"),
										m_resStrings.GetString("IDS_MsgBox_Title"),
										MessageBoxButtons.OK,
										MessageBoxIcon.Exclamation); 
						break;

					case ReturnValues.INSTSQL_DB_DOES_NOT_EXIST:
						MessageBox.Show(this,
										m_resStrings.GetString("IDS_DB_DOES_NOT_EXIST"),
										m_resStrings.GetString("IDS_MsgBox_Title"),
										MessageBoxButtons.OK,
										MessageBoxIcon.Exclamation); 
						break;

					default:
						break;
				}
				return(false);
			}		
			catch(Exception e)
			{
				// Any exception, including one from loading the native library, is logged by its
				// message only and reported as a failed check with no message box.
				GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError,"Exception: " + e.Message);
				return(false);
			}
		}
		#endregion


		#region SetStatusText

		/// <summary>
		/// Looks up the label text in the resource strings by ID. It is reached through
		/// SetStatusTextDelegate with Invoke.
		/// </summary>
		private void SetStatusText(string messageId)
		{
			lblProgress.Text = m_resStrings.GetString(messageId);
		}
		#endregion


		#region Delegates

		private delegate void SetStatusTextDelegate(string messageId);
		#endregion
		#endregion


		#region Controls

		/// <summary>
		/// Layout and other properties of these controls come from the form's resources via
		/// ApplyResources.
		/// </summary>
		private System.Windows.Forms.Label lblProgress;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Besides building the controls, this wires the Load and Closing handlers that start the
		/// check and hold the dialog open, and it hides the control box.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ChangingDbDlg));
			this.lblProgress = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// lblProgress
			// 
			this.lblProgress.AccessibleDescription = null;
			this.lblProgress.AccessibleName = null;
			resources.ApplyResources(this.lblProgress, "lblProgress");
			this.lblProgress.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblProgress.Font = null;
			this.lblProgress.Name = "lblProgress";
			// 
			// pictureBox1
			// 
			this.pictureBox1.AccessibleDescription = null;
			this.pictureBox1.AccessibleName = null;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BackColor = System.Drawing.SystemColors.Control;
			this.pictureBox1.BackgroundImage = null;
			this.pictureBox1.Font = null;
			this.pictureBox1.ImageLocation = null;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// ChangingDbDlg
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.ControlBox = false;
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.lblProgress);
			this.Font = null;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChangingDbDlg";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.ChangingDbDlg_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ChangingDbDlg_Closing);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
