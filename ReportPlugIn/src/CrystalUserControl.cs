using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Windows.Forms;

using ADODB;
using CommInterface;
using CrystalDecisions.Shared;
using CrystalDecisions.Windows.Forms;
using GarreNo;
using ProgressDialog;
using reporterTORLETRA;

namespace ReportPlugIn
{
	/// <summary>
	/// Generates a report: opens the pack's database through ADODB, runs the report's SQL with its
	/// conditions bound to the query's parameters, puts the rows into the report document and
	/// shows it in the viewer (interactive) or exports it per the schedule (scheduled).
	/// </summary>
	public class CrystalUserControl : UserControl
	{
		private IPlugin m_owner;
		private CrystalReportViewer m_viewer = new CrystalReportViewer();
		private _CrystalReportDocument m_reportDocument;
		private string m_sSubReportSQL;

		public string LanguageId = "en";
		public ResStrings ResourceStrings;
		public IProgressCallback ProgressCallback;
		public int ConnectionTimeout = 15;
		public int CommandTimeout = 30;

		public bool EnableDrillDown
		{
			get { return m_viewer.EnableDrillDown; }
			set { m_viewer.EnableDrillDown = value; }
		}

		/// <summary>The viewer showing the generated report.</summary>
		public CrystalReportViewer Viewer { get { return m_viewer; } }

		public CrystalUserControl(IPlugin owner, IFramework fw)
		{
			m_owner = owner;
			m_viewer.Dock = DockStyle.Fill;
			Controls.Add(m_viewer);
		}

		/// <summary>
		/// Generates the report and shows it. Returns 1 when generated, 0 after showing the failure.
		/// </summary>
		public int LoadReport(string rptFile, string conn, string sql, string[] conds, IPlugin iPlg, string productId, string[,] nameValueParams)
		{
			string sError = Generate(rptFile, conn, sql, conds, iPlg, nameValueParams);
			if (sError.Length > 0)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "{0}: {1}", productId, sError);
				MessageBox.Show(sError, productId, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 0;
			}
			Step(90, null);
			if (IsHandleCreated && InvokeRequired)
				Invoke(new MethodInvoker(delegate { m_viewer.ReportSource = m_reportDocument; }));
			else
				m_viewer.ReportSource = m_reportDocument;
			Step(100, null);
			return 1;
		}

		/// <summary>
		/// Generates the report and exports it to the folder of the schedule's settings. Returns ""
		/// on success, else the error, which is also posted as a scheduling activity message.
		/// </summary>
		public string LoadScheduledReport(string rptFile, string conn, string sql, string[] conds, IPlugin iPlg, string[,] nameValueParams, string scheduleId, string scheduleXmlFile)
		{
			string sError = Generate(rptFile, conn, sql, conds, iPlg, nameValueParams);
			if (sError.Length == 0)
				sError = Export(scheduleId, scheduleXmlFile, iPlg);
			if (sError.Length > 0)
				iPlg.OnRequest(m_owner, "AddSchedulingActivityMessage", new string[] { "error", sError });
			return sError;
		}

		/// <summary>Called back through GetSQLForSubReport with the subreport's SQL.</summary>
		public void SetSQLString(string sql)
		{
			m_sSubReportSQL = sql;
		}

		/// <summary>Closes the document; the viewer's controls are left alone (this also runs on the finaliser thread).</summary>
		public void CloseReportDocument()
		{
			if (m_reportDocument == null)
				return;
			try
			{
				m_reportDocument.Dispose();
			}
			catch (Exception e)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
			}
			m_reportDocument = null;
		}

		private void Step(int nValue, string sText)
		{
			if (ProgressCallback == null)
				return;
			if (sText != null)
				ProgressCallback.SetText(sText);
			ProgressCallback.StepTo(nValue);
		}

		/// <summary>Builds m_reportDocument; returns "" or the error text.</summary>
		private string Generate(string rptFile, string conn, string sql, string[] conds, IPlugin iPlg, string[,] nameValueParams)
		{
			CloseReportDocument();
			Step(40, Properties.Resources.msgPleaseWait);
			_CrystalReportDocument doc = new _CrystalReportDocument();
			try
			{
				doc.Load(rptFile);
			}
			catch (Exception e)
			{
				return Properties.Resources.msgLoadFailed + " " + e.Message;
			}

			Connection cn = new Connection();
			cn.ConnectionTimeout = ConnectionTimeout;
			cn.CommandTimeout = CommandTimeout;
			try
			{
				cn.Open(conn, "", "", -1);
			}
			catch (Exception e)
			{
				return Properties.Resources.msgDbConFailed + " " + e.Message;
			}
			try
			{
				Step(60, null);
				doc.SetDataSource(Query(cn, sql, conds));
				// each subreport's SQL comes from the report plug-in, through SetSQLString
				foreach (CrystalDecisions.CrystalReports.Engine.ReportDocument sub in doc.Subreports)
				{
					m_sSubReportSQL = null;
					iPlg.OnRequest(m_owner, "GetSQLForSubReport", sub.Name, conds, m_owner);
					if (m_sSubReportSQL != null)
						sub.SetDataSource(Query(cn, m_sSubReportSQL, conds));
				}
				if (nameValueParams != null)
				{
					for (int i = 0; i < nameValueParams.GetLength(0); i++)
						doc.SetParameterValue(nameValueParams[i, 0], nameValueParams[i, 1]);
				}
			}
			catch (Exception e)
			{
				return Properties.Resources.msgRecordsetFailed + " " + e.Message;
			}
			finally
			{
				cn.Close();
			}
			m_reportDocument = doc;
			return "";
		}

		/// <summary>Runs the SQL with the conditions as its positional parameters.</summary>
		private DataTable Query(Connection cn, string sql, string[] conds)
		{
			Command cmd = new Command();
			cmd.ActiveConnection = cn;
			cmd.CommandText = sql;
			cmd.CommandTimeout = CommandTimeout;
			if (conds != null)
			{
				foreach (string sCond in conds)
					cmd.Parameters.Append(cmd.CreateParameter("", DataTypeEnum.adVarWChar, ParameterDirectionEnum.adParamInput, sCond == null ? 0 : sCond.Length, sCond));
			}
			Recordset rs = new Recordset();
			rs.Open(cmd, Type.Missing, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, -1);
			DataTable table = new DataTable();
			for (int i = 0; i < rs.Fields.Count; i++)
				table.Columns.Add(rs.Fields[i].Name, typeof(object));
			for (; !rs.EOF; rs.MoveNext())
			{
				object[] row = new object[rs.Fields.Count];
				for (int i = 0; i < row.Length; i++)
					row[i] = rs.Fields[i].Value;
				table.Rows.Add(row);
			}
			rs.Close();
			return table;
		}

		/// <summary>Saves the report into the schedule settings' folder when that output is used.</summary>
		private string Export(string scheduleId, string scheduleXmlFile, IPlugin iPlg)
		{
			try
			{
				Framework fwk = new Framework(scheduleXmlFile);
				ScheduleSettings report = fwk.ScheduleReports;
				if (report == null || !report.MoveToReport(scheduleId))
					return Properties.Resources.msgInternalError + " " + scheduleId;
				string sName = report.GetProperty("name");
				ScheduleSettings settings = fwk.ScheduleSettings;
				settings.SetWorkingNode("folder");
				// with no folder output the report is exported to the temp folder, for the e-mail
				bool bFolder = settings.GetProperty("isUsed") == "1";
				string sFolder = (bFolder ? settings.GetProperty("folder") : Config.TempFolder).Replace('\\', Path.DirectorySeparatorChar);
				if (!Path.IsPathRooted(sFolder))
					sFolder = Path.Combine(Config.HomeFolder, sFolder);
				Directory.CreateDirectory(sFolder);
				string sFile = Path.Combine(sFolder, sName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt");
				m_reportDocument.ExportToDisk(ExportFormatType.NoFormat, sFile);
				if (bFolder)
					iPlg.OnRequest(m_owner, "AddSchedulingActivityMessage", new string[] { "information", sFile });
				settings.SetWorkingNode("email");
				return settings.GetProperty("isUsed") == "1" ? Mail(settings, sName, sFile) : "";
			}
			catch (Exception e)
			{
				return Properties.Resources.msgPrbExport + " " + e.Message;
			}
		}

		/// <summary>Mails the exported report through the default e-mail settings; returns "" or the error.</summary>
		private string Mail(ScheduleSettings email, string sName, string sFile)
		{
			try
			{
				using (MailMessage mail = new MailMessage())
				{
					mail.From = new MailAddress(email.GetProperty("from"));
					foreach (string sTo in email.GetProperty("to").Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
						mail.To.Add(sTo.Trim());
					foreach (string sCC in email.GetProperty("cc").Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
						mail.CC.Add(sCC.Trim());
					mail.Subject = Properties.Resources.strSubject + ": " + sName;
					mail.Body = sName;
					mail.Attachments.Add(new Attachment(sFile));
					SmtpClient smtp = new SmtpClient(email.GetProperty("server"), Convert.ToInt32(email.GetProperty("port")));
					if (email.GetProperty("isSMTP") == "1")
						smtp.Credentials = new NetworkCredential(email.GetProperty("username"), email.GetEncryptProperty("password"));
					smtp.Send(mail);
				}
				return "";
			}
			catch (Exception e)
			{
				return Properties.Resources.msgPrbSend + " " + e.Message;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				CloseReportDocument();
			base.Dispose(disposing);
		}
	}
}
