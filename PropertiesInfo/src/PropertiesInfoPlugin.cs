/*
 * Exposes a reporting plugin to a host framework: Initialize builds the configuration, database
 * manager and license key manager, then loads the General section of the settings XML into a
 * string table. The host then drives the plugin through OnRequest, which dispatches on a method
 * name. Most requests answer the sender with connection, licensing, schedule or naming data,
 * either through the framework or by calling the sender's OnRequest directly. Other requests open
 * modal dialogs, or build an options page through a helper browser plugin that is created once and
 * reused. PluginControl and every request handler read state set in Initialize, so Initialize has
 * to run first.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Collections;

namespace PropertiesInfo
{
	/// <summary>
	/// PropertiesInfoPlugin implements those needed for plugin on generating properties report.
	/// Particularly, this contains implementation of functions dealing with the following:
	/// database connection string processing
	/// Databasetype checking
	/// Licencing checking
	/// Config file parser
	/// </summary>
	public class PropertiesInfoPlugin: CommInterface.FrameworkPlugin, CommInterface.IPlugin
	{	
		private GeneralInfo.GeneralInfoPluginControl _PluginControl = null;
		private reporterTORLETRA.PluginConfig		m_pluginConfig;
		private DatabaseManager					m_databaseManager;
		private LicenseKeyManager				m_licenseKeyManager;
		private string							m_strItemId;
		private reporterTORLETRA.ResStrings			m_resStrings;
		/// <summary>
		/// General-section settings keyed by each element's id attribute, with its text as the
		/// value; values stay strings, so a CommandTimeout element containing 30 is stored as "30".
		/// </summary>
		private Hashtable						m_hRPOptions;

		/// <summary>
		/// Created on the first RequestBrowserPage and reused afterwards; m_browserIPlugin is the
		/// same object seen through IPlugin, through which its PluginControl and Framework are
		/// reached here.
		/// </summary>
		private GeneralInfo.GeneralInfoPlugin	m_browserPlugin;
		private CommInterface.IPlugin			m_browserIPlugin;

		private string							languageId = "en";

		System.Windows.Forms.UserControl CommInterface.IPlugin.PluginControl
		{
			get 
			{ 
				// Built on first access and then reused; the constructor reads m_pluginConfig, so
				// this getter throws if Initialize has not run.
				if(_PluginControl == null)
				{
					_PluginControl = new GeneralInfo.GeneralInfoPluginControl(this, m_pluginConfig.TemplatesFolder);
					_PluginControl.Dock = System.Windows.Forms.DockStyle.Fill;
					_PluginControl.GenerateReportsPage(_PluginId, null, null, m_pluginConfig.PluginFramework);
				}
				return _PluginControl;
			}
		}

		public LicenseKeyManager KeyManager
		{
			get { return m_licenseKeyManager; }
		}

		/// <summary>
		/// Initialize method for PropertiesInfoPlugin.
		/// </summary>
		void CommInterface.IPlugin.Initialize()
		{
			try
			{
				// Built first because the database manager, the license key manager and the
				// settings file path all come from it.
				m_pluginConfig = new reporterTORLETRA.PluginConfig(_PluginId);
				m_databaseManager = new DatabaseManager(m_pluginConfig);
				m_hRPOptions = new Hashtable();

				if(_Framework == null)	// frameworkless, init licensekeymanager
				{
					GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "LicenseKeyManager invoked for scheduling.");
					m_licenseKeyManager = new LicenseKeyManager(m_pluginConfig, true);
				}
				else
				{
					GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "LicenseKeyManager invoked from framework.");
					m_licenseKeyManager = new LicenseKeyManager(m_pluginConfig, true);
					// Resource strings are loaded only when a framework is present; without one
					// m_resStrings stays null, and RequestStrings then sends null.
					m_resStrings = new reporterTORLETRA.ResStrings(m_pluginConfig.ModuleStringsFile);
				}

				string			setting;
				bool			bRead = false;

				XmlTextReader xmlRd = new XmlTextReader(m_pluginConfig.SettingsXMLFile);
				// With no resolver, external references such as a DTD named in the settings file
				// are not fetched.
				xmlRd.XmlResolver = null;

				try
				{
					while(xmlRd.Read())
					{
						// Once the General Configuration element has been seen, every later
						// element in the file is taken as a setting, so given <Setting
						// id="CommandTimeout">30</Setting> the id is read here and the value comes
						// from the following node.
						if(bRead && xmlRd.NodeType == XmlNodeType.Element)
						{
							setting = xmlRd.GetAttribute("id");
							// This moves to the element's content, whose Value is the setting
							// text; Hashtable.Add throws on a repeated id, which ends the loop and
							// leaves any later settings unloaded.
							xmlRd.Read();
							m_hRPOptions.Add(setting, xmlRd.Value);
						}
						else
						{
							// A Configuration element without a Section attribute makes
							// GetAttribute return null, so Equals throws and the load stops with
							// the error logged below.
							if(xmlRd.NodeType == XmlNodeType.Element && 
								xmlRd.Name == "Configuration" && 
								xmlRd.GetAttribute("Section").Equals("General"))
							{
								bRead = true;
							}
						}
					}
				}
				finally
				{
					// closed also when a setting fails to read, so the file is not left open
					xmlRd.Close();
				}

			}
			catch(System.Exception ex)
			{
				// Failures are only logged: Initialize returns normally, keeping whatever fields
				// and settings were set before the exception.
				GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, ex.Message);
			}
		}

		/// <summary>
		/// Unlike indexing m_hRPOptions directly, which yields null silently for a missing key,
		/// this logs a warning before returning null.
		/// </summary>
		private object GetSetting(string sSettingName)
		{
			try
			{
				if(m_hRPOptions.Contains(sSettingName))
					return m_hRPOptions[sSettingName];
				else
				{
					GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogWarning, "Setting <{0}> is not defined!", sSettingName);
					return null;
				}
			}
			catch(Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, "Exception on getting setting <{0}>: {1}", sSettingName, ex.Message);
				return null;
			}			
		}

		
		#region implement callbackable methods for dispatching
		/// <summary>
		/// OnRequest routine for PropertiesInfoPlugin, used for message passing
		/// </summary>
		int CommInterface.IPlugin.OnRequest(CommInterface.IPlugin sender, string method, params object[] list)
		{
			// Unknown method names fall through without effect, every path returns 0, and any
			// exception from a handler is shown in a message box instead of reaching the caller.
			try
			{
				switch(method)
				{
					case "SetItemId":
					{
						if(list.Length > 0)
							m_strItemId = list[0].ToString();
						break;
					}
					case "SetLanguageId":
					{
						if(list.Length > 0)
							languageId = (string)list[0];
						break;
					}
					case "TREE_OPTIONS_DBSOURCE":
					{
						DatabaseSourceDlg dlgRPDatabase = new DatabaseSourceDlg(m_databaseManager, languageId);
						dlgRPDatabase.LanguageId = languageId;
						// A form shown with ShowDialog is not disposed when it closes, so it is
						// disposed here.
						dlgRPDatabase.ShowDialog();
						dlgRPDatabase.Dispose();
						break;
					}
					case "TREE_OPTIONS_DEFSCHED":
					{
						// These requests go through _Framework; when it is null, the exception
						// lands in the catch at the end.
						_Framework.SendRequest(this, "ScheduledReport", "ShowDefaultOptions", false, _PluginId);
						break;
					}
					case "TREE_OPTIONS_LICENSING":
					{
						LicensingDlg dlgLicense = new LicensingDlg(m_licenseKeyManager, languageId);
						dlgLicense.ShowDialog();
						dlgLicense.Dispose();
						break;
					}
					case "TREE_OPTIONS_IMPEX":
					{
						_Framework.SendRequest(this, "ImportExport", "ReportPackSelect", false, 1, _PluginId);
						break;
					}
					case "RequestConnectionString":
					{
						// The reply layout is fixed by position: connection string, database type,
						// then the three settings; a setting missing from the table is sent as
						// null.
						object[] arrParams = new object[5];
						arrParams[0] = m_databaseManager.LoadConnectionString();
						arrParams[1] = m_databaseManager.DatabaseType;
						arrParams[2] = m_hRPOptions["EnableDrillDown"];
						arrParams[3] = m_hRPOptions["ConnectionTimeout"];
						arrParams[4] = m_hRPOptions["CommandTimeout"];
						_Framework.SendRequest(this, sender.PluginID, "ReplyConnectionString", false, arrParams);
						break;
					}
					case "RequestDatabaseType":
					{
						m_databaseManager.LoadConnectionString();	//make sure we have loaded
						_Framework.SendRequest(this, sender.PluginID, "ReplyDatabaseType", false, m_databaseManager.DatabaseType);
						break;
					}
					case "RequestSchedulingInformation":
					{
						object[] arrParams = new object[4];
						arrParams[0] = m_databaseManager.LoadConnectionString();
						arrParams[1] = m_databaseManager.DatabaseType;
						arrParams[2] = m_hRPOptions["ConnectionTimeout"];
						arrParams[3] = m_hRPOptions["CommandTimeout"];
						// This reply goes straight to the sender's OnRequest, not through the
						// framework.
						sender.OnRequest(this, "ReplySchedulingInformation", arrParams);
						break;
					}
					case "RequestValidLicenseKey":
					{
						object[] arrParams = new object[2];
						// The full request argument list is handed to VerifyLicenseKey, and the
						// reply pairs its result with the current key status.
						arrParams[0] = m_licenseKeyManager.VerifyLicenseKey(list);
						arrParams[1] = m_licenseKeyManager.LicenseKeyStatus;
						_Framework.SendRequest(this, sender.PluginID, "ReplyValidLicenseKey", false, arrParams);
						break;
					}
					case "RequestIsEvaluation":
					{
						sender.OnRequest(this, "ReplyIsEvaluation", m_licenseKeyManager.LicenseKeyStatus);
						break;
					}
					case "RequestScheduleFileName":
					{
						object[] arrParams = new object[1];
						arrParams[0] = reporterTORLETRA.Config.ScheduledReportsFile;
						_Framework.SendRequest(this, sender.PluginID, "ReplyScheduleFileName", false, arrParams);
						break;
					}
					case "RequestPluginName":
					{
						object[] arrParams = new object[1];
						arrParams[0] = m_pluginConfig.ProductName;
						_Framework.SendRequest(this, sender.PluginID, "ReplyPluginName", false, arrParams);
						break;
					}
					case "RequestStrings":
					{
						_Framework.SendRequest(this, sender.PluginID, "ReplyStrings", false, m_resStrings);
						break;
					}
				}
				// Checked separately after the switch, since the switch has no case for it; it
				// needs the page id in list[0], and an empty list throws into the catch below.
				if(method == "RequestBrowserPage")
				{
					string strID = list[0].ToString();
					if(m_browserPlugin == null)
					{
						m_browserPlugin = new GeneralInfo.GeneralInfoPlugin(m_pluginConfig.TemplatesFolder);
						m_browserIPlugin = m_browserPlugin;
						m_browserIPlugin.PluginControl.Dock = DockStyle.Fill;
						// The helper plugin gets this plugin's framework so that it can send
						// requests of its own.
						m_browserIPlugin.Framework = ((CommInterface.IPlugin)this).Framework;
					}

					// An id not listed here generates no page, but the control is still sent to
					// MainApp below.
					switch(strID)
					{
						case "TREE_FAVORITE_MAIN":
						case "TREE_FAVORITE_CUSTOM":
						case "TREE_FAVORITE_DEFAULT":
						case "TREE_CUSTOM_MAIN":
						{
							m_browserPlugin.GenerateGenericPage(strID);
							break;
						}
						case "TREE_OPTIONS_DBSOURCE":
						{
							string strDbPath = "";
							string strDbType = m_databaseManager.GetDatabaseTypeAndPath(ref strDbPath);
							m_browserPlugin.GenerateOptionsPage(_PluginId, strID, strDbType, strDbPath);
							break;
						}
						case "TREE_OPTIONS_LICENSING":
						{
							string strLicenseKey = m_licenseKeyManager.LicensingClass.LicenseKey;
							string strKeyStatus = "";
							string strEvaluationPeriod = "";
							string strDaysPassed = "";
							// Maps the key status to a status code; only Evaluation and Expired
							// also supply the evaluation length and days passed, while other
							// statuses leave them as empty strings.
							switch(m_licenseKeyManager.LicenseKeyStatus)
							{
								case LicenseKeyManager.KeyStatus.Licensed:
								{
									strKeyStatus = "KEYSTAT_LICENSED";
									break;
								}
								case LicenseKeyManager.KeyStatus.Evaluation:
								{
									strKeyStatus = "KEYSTAT_EVAL";
									strEvaluationPeriod = m_licenseKeyManager.EvaluationDays.ToString();
									strDaysPassed = m_licenseKeyManager.DaysPassed.ToString();
									break;
								}
								case LicenseKeyManager.KeyStatus.Freeware:
								{				
									strKeyStatus = "KEYSTAT_FREEWARE";
									break;
								}
								case LicenseKeyManager.KeyStatus.Expired:
								{
									strKeyStatus = "KEYSTAT_EVALEXPIRED";
									strEvaluationPeriod = m_licenseKeyManager.EvaluationDays.ToString();
									strDaysPassed = m_licenseKeyManager.DaysPassed.ToString();
									break;
								}
								default:
								{
									strKeyStatus = "KEYSTAT_INVALID";
									break;
								}
							}
							m_browserPlugin.GenerateOptionsPage(_PluginId, strID, strLicenseKey, strKeyStatus, strEvaluationPeriod, strDaysPassed);
							break;
						}
						case "TREE_OPTIONS_MAIN":
						case "TREE_OPTIONS_DEFSCHED":
						case "TREE_OPTIONS_IMPEX":
						{
							m_browserPlugin.GenerateOptionsPage(_PluginId, strID);
							break;
						}
						case "TREE_SCHEDULED_MAIN":
						case "TREE_HELP_MAIN":
						case "TREE_HELP_QUICKREF":
						{
							m_browserPlugin.GenerateScheduledHelpPage(strID);
							break;
						}
					}
					// The reply carries the reused browser control, so each page request refreshes
					// the same control rather than making a new one.
					_Framework.SendRequest(this, "MainApp", "ReplyBrowserPage", false, m_browserIPlugin.PluginControl);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}	
			return 0;
		}
		#endregion

	}
}
