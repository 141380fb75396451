/*
 * Acts as the host-side plugin for a report pack: it builds tree nodes from XML configuration,
 * shows report pages, generates reports interactively or on a schedule, and answers framework
 * messages. Values such as the connection string, database type, license flag and resource strings
 * are obtained by sending a request through _Framework and then reading the field that the
 * matching "Reply..." case in OnRequest fills. Interactive generation runs LoadReport on the UI
 * thread, which starts LoadReportThread and blocks in a progress dialog until that worker
 * finishes. Generated ReportPlugInClass instances are kept in m_hGeneratedReportPlugins, keyed by
 * report id, with reportGenIds holding their insertion order. Scheduled generation goes through
 * LoadScheduledReport, which serialises access to the schedule file with a named mutex.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing;
using System.Reflection;
using System.Threading;

using System.ServiceProcess;

using CommInterface;
using GeneralInfo;
using ProgressDialog;
using ReportPlugIn;
using reporterTORLETRA;

using GarreNo;

namespace AppPlugin
{
	public class AppPlugIn : FrameworkPlugin
	{
		/// <summary>
		/// Compared with the database type received from the framework: only this value selects the
		/// "reportFile" attribute, and every other type prefers "reportFileSQL".
		/// </summary>
		private const string _MsAccessId = "DB_MSACCESS";
		private const string _MsSQLServerId = "DB_MSSQLSERVER";
    
		//class attributes
	public string m_sMainPluginId;
		/// <summary>
		/// Supplies ReportsFolder, TemplatesFolder and ProductName; it must be set before reports
		/// are generated or the browser plugin is created.
		/// </summary>
		public PluginConfig m_plugin;

		public string m_sConfigFile;
		public string m_sDataFile;

		public string m_sDatabaseType;
		public string m_sConnectionString;
		/// <summary>
		/// Three viewer options from "ReplyConnectionString" or two from
		/// "ReplySchedulingInformation"; passed on to ReportPlugInClass when configuring the
		/// viewer.
		/// </summary>
		object[] m_objRPOptions;
	
		public string m_strItemId;
		public bool m_bLoading;

		
		//temporary storage of generated plugins
		protected System.Collections.Hashtable m_hGeneratedReportPlugins;

		//browser plugin
		GeneralInfoPlugin m_browserPlugin;

		//license key support
		bool m_bValidLicenseKey = false; //true only if license key is valid
    
		//resource strings
		private ResStrings m_resStrings;
		ResStrings m_frameStrings;
	
		//service controller
		System.ServiceProcess.ServiceController m_schedulingService;
		
		//XML file name for scheduled reports
		public string m_sScheduleFileName;

		/// <summary>
		/// Arguments of the current LoadReport call, stored in fields so the parameterless
		/// LoadReportThread worker can read them.
		/// </summary>
		string t_sReportID;
		string t_sRunCondition; 
		string[] t_listparam;
    
		/// <summary>
		/// MsgThread is attached to m_msgDelegate in the constructor, and the worker thread calls
		/// AppCtrl.Invoke on it so the message box is shown through the control.
		/// </summary>
		private delegate void ShowMessageBoxDelegate();
		private ShowMessageBoxDelegate m_msgDelegate;
		/// <summary>
		/// The accessors lock on this instance, so subscribing and unsubscribing from several
		/// threads does not lose updates to the multicast delegate.
		/// </summary>
		private event ShowMessageBoxDelegate OnDelegateShowMessageBox {
			add {
				Monitor.Enter(this);
				try {
					m_msgDelegate += value;
				} finally {
					Monitor.Exit(this);
				}
			}
			remove {
				Monitor.Enter(this);
				try {
					m_msgDelegate -= value;
				} finally {
					Monitor.Exit(this);
				}
			}
		}
		/// <summary>
		/// Selects the text MsgThread shows: 1 means no connection string was obtained, and any
		/// other value shows the generic error.
		/// </summary>
		private int MsgId = -1;
 		//the progress dialogue to be displayed for long operations
		private LoadReportDialog m_LoadReportDialog;
		private string languageId = "en";

		/// <summary>
		/// Static, so it is shared by every instance; LoadReportThread assigns it and GetParamList
		/// passes it to GetInstantParamList.
		/// </summary>
		public static System.Windows.Forms.UserControl AppCtrl;

		//scheduling activity messages
		private string m_sSchedulingActivityMsgs;
		
		/// <summary>
		/// Connects a ServiceController to the service whose name RepBranding returns for
		/// "ReporterServiceName"; IsSchedulingServiceRunning later queries it.
		/// </summary>
		public AppPlugIn()
		{
			m_bLoading = false;
			m_hGeneratedReportPlugins = new System.Collections.Hashtable(10);
			//create a local controller instance
			RepBranding rb = new RepBranding();
			m_schedulingService = new ServiceController(rb.GetProperty("ReporterServiceName"));
			// Attached directly to the backing delegate, without going through the locked event
			// accessor.
			m_msgDelegate += new ShowMessageBoxDelegate(this.MsgThread);
		}

		public enum MenuType 
		{
			ContextMenu = 0,
			Toolbar     = 1
		}
		

		public string LanguageId
		{
			get
			{
				return languageId;
			}
			set
			{
				languageId = value;
			}
		}
		
		/// <summary>
		/// Returns 0 here; a derived class may override it and the other virtual members below to
		/// supply real pages, icons, SQL and parameters.
		/// </summary>
		public virtual int TabPagesCount
		{
			get
			{
				return 0;
			}
		}

		public string SchedulingActivityMessages
		{
			get
			{
				return m_sSchedulingActivityMsgs;
			}
		}

		/// <summary>
		/// m_frameStrings is assigned only in this getter, so it must be read once before
		/// GetValidLicenseKey, IsSchedulingServiceRunning, LoadReport or MsgThread use
		/// m_frameStrings.
		/// </summary>
		public ResStrings Strings
		{
			get
			{
				try
				{
					// Lazy initialisation: with no framework, a default ResStrings is created;
					// otherwise m_resStrings relies on the "ReplyStrings" case of OnRequest having
					// set it by the time SendRequest returns.
					if (m_resStrings == null)
					{
						if (_Framework == null)
						{
							m_resStrings = new ResStrings();
						}
						else
						{
							_Framework.SendRequest(this, m_sMainPluginId, "RequestStrings", false);
							languageId = reporterTORLETRA.Config.GetReportPackLanguage(m_sMainPluginId);
							m_frameStrings = new ResStrings(true, languageId);
						}
					}
					return m_resStrings;
				}
				catch (Exception e)
				{
					// Any failure is logged and null is returned, so callers must handle a null
					// ResStrings.
					LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
					return null;
				}
			}
		}
		
		public virtual Bitmap GetIcon(string p_strImageIndex)
		{
			return null;
		}

		public virtual string GetPropertyPageTitle( bool bAddFilter )
		{
			return "General Property Page" ;
		}

		public virtual IEntityPlugin GetReportParams()
		{
			return null;
		}
    
		//methods
		public virtual int EditScheduledDefaultReportSettings( string sScheduleId )
		{
			return 0;
		}

		public virtual int EditScheduledCustomReportSettings( string sScheduleId )
		{
			return 0;
		}

		/// <summary>
		/// Wraps the templates folder in a GeneralInfoPlugin; GetPluginControl depends on
		/// m_browserPlugin, so this has to run before a page is shown.
		/// </summary>
		protected void CreateBrowserPlugin()
		{
      try {
				m_browserPlugin = new GeneralInfoPlugin(m_plugin.TemplatesFolder);
			} catch (Exception e) {
            LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
      }
		}

		/// <summary>
		/// Maps the selected tree item to a control: a cached report plugin's control if one
		/// exists, otherwise a freshly generated browser page; null on no selection or on error.
		/// </summary>
		protected UserControl GetPluginControl()
		{
      try {
            if(m_strItemId == null)
            {
                return null;
            }

            string sSelectedPluginId = "";
            // Favourite items share the id of the item they point to after the three-character
            // "fav" prefix, e.g. "favrep1" becomes "rep1".
            if (m_strItemId.StartsWith("fav"))
            {
                sSelectedPluginId = m_strItemId.Remove(0, 3);
            }
            else
            {
                sSelectedPluginId = m_strItemId;
            }

            UserControl UserCtrl;

            //check if plugin was already cached. if so, show it.
            if (m_hGeneratedReportPlugins.Contains(sSelectedPluginId))
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Getting " + sSelectedPluginId + " report from cache...");

                UserCtrl = new UserControl();
              
                // If reading the cached control fails, the error is logged and the empty
                // UserControl created above is returned instead of null.
                try
                {
                    UserCtrl = ((IPlugin)m_hGeneratedReportPlugins[sSelectedPluginId]).PluginControl;
                }
                catch (System.Exception e)
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
                }

                return UserCtrl;
             }//if (m_hGeneratedReportPlugins.Contains(sSelectedPluginId))


            //browser plugin was not cached. generate new instance.
            LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Generating " + sSelectedPluginId + " browser plugin...");

            ((IPlugin)m_browserPlugin).Framework = _Framework;

            // The prefix selects which files the page receives: "rep"/"app" ids get only the
            // config file, "filter" ids get both config and data file, and anything else gets
            // neither.
            if (sSelectedPluginId.StartsWith("rep") || sSelectedPluginId.StartsWith("app") )
                m_browserPlugin.GenerateReportsPage(sSelectedPluginId, this.m_sConfigFile, null, m_sMainPluginId);
            else if (sSelectedPluginId.StartsWith("filter"))
                m_browserPlugin.GenerateReportsPage(sSelectedPluginId, this.m_sConfigFile, this.m_sDataFile, m_sMainPluginId);
            else
                m_browserPlugin.GenerateReportsPage(sSelectedPluginId, null, null, m_sMainPluginId);

            return ((IPlugin)m_browserPlugin).PluginControl;
      }
      catch (Exception e) {
         LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
         return null;
      }
		}
		
		/// <summary>
		/// Calls ClearResouces on every cached report plugin except the one whose id matches,
		/// comparing case-insensitively; entries that are not ReportPlugInClass are skipped.
		/// </summary>
		private void ClearRPPluginsResources(string sSelectedPluginId)
		{
			// go through all report plugins in the temporary storage and clear their resources. the current one is not cleared
			ReportPlugInClass rpPlugin;
			foreach(string sID in m_hGeneratedReportPlugins.Keys)
			{
				if(String.Compare(sID, sSelectedPluginId, true)!=0)
				{
					try
					{
						rpPlugin = (ReportPlugInClass)m_hGeneratedReportPlugins[sID];
					}
					catch (System.Exception) { rpPlugin = null; }

					if(rpPlugin != null)
					{
						rpPlugin.ClearResouces();
					}
				}
			}
		}//ClearRPPluginsResources


		/// <summary>
		/// Resets the field so a missing reply leaves an empty string instead of a stale value;
		/// with no framework the previously stored string is returned unchanged.
		/// </summary>
		public string GetConnectionString()
		{
			if (null != _Framework)
			{
				// clear string first
				this.m_sConnectionString = "";

				// get connection string from parent report plug in
				this._Framework.SendRequest( this, m_sMainPluginId, "RequestConnectionString");
			}
			return m_sConnectionString;
		}//GetconnectionString


		/// <summary>
		/// Same request as the overload above, but also hands back the database type and viewer
		/// options that the reply may have stored alongside the string.
		/// </summary>
		public string GetConnectionString(ref string sDatabaseType, ref object[] objRPOptions)
		{
			if(null != _Framework)
			{
				//clear string first
				m_sConnectionString = "";
				//get conenctionstring from parent report plugin
				_Framework.SendRequest(this, m_sMainPluginId, "RequestConnectionString");
			}
			
			sDatabaseType = m_sDatabaseType;
			objRPOptions = m_objRPOptions;

			return m_sConnectionString;
		}//GetconnectionString

		/// <summary>
		/// Without a framework this returns whatever type was last stored, which may be null.
		/// </summary>
		public string GetDatabaseType()
		{
			if (this._Framework != null)
			{
				_Framework.SendRequest( this, m_sMainPluginId, "RequestDatabaseType");
			}
			return  m_sDatabaseType;
		}//GetDatabaseType

		/// <summary>
		/// Asks the main plugin for the license state, which the "ReplyValidLicenseKey" case
		/// stores; an invalid key shows a warning naming the product, and any exception (including
		/// a null _Framework) is shown and yields false.
		/// </summary>
		public bool GetValidLicenseKey ()
		{
			try
			{
				_Framework.SendRequest(this, m_sMainPluginId, "RequestValidLicenseKey");
				if (!m_bValidLicenseKey)
				{
					m_frameStrings.SetModule("MessageBoxes");
					MessageBox.Show(null, m_frameStrings.GetFormatedString("IDS_InvalidKeyMessage", m_plugin.ProductName), m_frameStrings.GetString("IDS_InvalidKey"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				return m_bValidLicenseKey;
			}
			catch (System.Exception e)
			{
				MessageBox.Show(e.Message);
				return false;
			}
		}//GetValidLicenseKey

		/// <summary>
		/// Same check, passing objKeyInfo along with the request.
		/// </summary>
		public bool GetValidLicenseKey (object objKeyInfo)
		{
			try
			{
				_Framework.SendRequest(this, m_sMainPluginId, "RequestValidLicenseKey", false, objKeyInfo);
				if (!m_bValidLicenseKey)
				{
					m_frameStrings.SetModule("MessageBoxes");
					MessageBox.Show(null, m_frameStrings.GetFormatedString("IDS_InvalidKeyMessage", m_plugin.ProductName), m_frameStrings.GetString("IDS_InvalidKey"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				return m_bValidLicenseKey;
			}
			catch (System.Exception e)
			{
				MessageBox.Show(e.Message);
				return false;
			}
		}//GetValidLicenseKey


		/// <summary>
		/// Refresh is required because ServiceController caches Status; a stopped or paused service
		/// shows a warning, and both that and an exception return false.
		/// </summary>
		public bool IsSchedulingServiceRunning()
		{
			try
			{
				//check service status
				m_schedulingService.Refresh();
				if (m_schedulingService.Status == ServiceControllerStatus.Running)
				{
					return true;
				}
				else//not running; notify user
				{
					m_frameStrings.SetModule("MessageBoxes");
					MessageBox.Show(null, m_frameStrings.GetString("IDS_ServiceNotRunning"), m_frameStrings.GetString("IDS_SvcNotRunning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch (Exception exc)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
			}
			return false;
		}

		public virtual string GetSQLForSubReport(string p_sSubreport, string[] p_saConditions)
		{
			return null;
		}

		public virtual string GetSqlString(string p_sQueryId, string[] p_strConditions)
		{
			return null;
		}

		/// <summary>
		/// Collects name/value pairs from the report plugin and, optionally, from a custom plugin
		/// assembly, then concatenates them into one string[n,2] array; returns null when none are
		/// supplied or on error.
		/// </summary>
		private string[,] GetParametersArray()
		{
			object[] objParams = new object[2];

      try {
         // Items whose id begins with "sched" skip all lookups, so both slots stay null and the
         // method returns null.
         if(!m_strItemId.StartsWith("sched"))
         {
            Framework fwk = new Framework();
            fwk.SetXMLFileName(m_sDataFile);
            FilterFramework data = fwk.LNSSData;
            data.MoveToTool(m_strItemId);

            Filter selectedFilter = null;

            //find the default filter
            if (m_strItemId.StartsWith("rep") || m_strItemId.StartsWith("favrep")) 
            {
               selectedFilter = data.GetDefaultFilter();
            }
            else
            {
               selectedFilter = data.FindFilter(m_strItemId);
            }

            if (selectedFilter == null)
            {
               return null;
            }

            IEntityPlugin reportParams = this.GetReportParams();
            objParams[0] = reportParams.GetParametersValues(selectedFilter, t_sRunCondition);

            // Lets Check the Custom Filters for any Parameters from Plugin Control.
            fwk.SetXMLFileName(m_sConfigFile);
            FxTool configTool = null;

            // If its a ChildFilter, we need to check the parents dll. otherwise.
            // the item itself.
            if(m_strItemId.StartsWith("filter") || m_strItemId.StartsWith("favfilter"))
               configTool = fwk.MainTool.FindTool(data.GetParentID());
            else
               configTool = fwk.MainTool.FindTool(m_strItemId);

            string pluginPath = configTool.GetProperty("dll");
            if (pluginPath != null && pluginPath.Length > 0)
            {
               Assembly customPluginAssembly = Assembly.LoadFrom(pluginPath);

               bool pluginFound = false;
               // Every public, non-abstract type implementing an interface named
               // AppPlugin.ICustomPlugin (name matched case-insensitively) is instantiated; with
               // several matches the last one's values are kept in slot 1.
               foreach (Type TestForInterfaceType in customPluginAssembly.GetTypes() )
               {
                  if( TestForInterfaceType.IsPublic && !TestForInterfaceType.IsAbstract)
                  {
                     Type TheInterface = TestForInterfaceType.GetInterface("AppPlugin.ICustomPlugin", true);
                     if (TheInterface != null)
                     {
                        ICustomPlugin obj = (ICustomPlugin) Activator.CreateInstance( customPluginAssembly.GetType(TestForInterfaceType.ToString()) );
                        objParams[1] = obj.PluginControl.GetParametersValues(selectedFilter, t_sRunCondition);

                        pluginFound = true;
                     }

                     TheInterface = null;
                  }
               }
               customPluginAssembly = null;

               if (!pluginFound)
               {
                  LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Failed to load the pluginPath {0}" , pluginPath);
               }
            }
         }

		      //get the number of sql params that have been given by the user
		      int nSQLParams = 0;
		      bool bContainsSQLParams = false;
		      // Each slot holds a string[rows,2], so Length/2 is its row count; e.g. slots of 3
		      // and 2 rows give a 5-row result, with rows 0-2 from slot 0 and rows 3-4 from slot
		      // 1.
		      for(int i = 0; i< 2; i++)
		      {
			      if(objParams[i] != null)
			      {
				      bContainsSQLParams = true;
				      nSQLParams +=  ( ((string[,])objParams[i]).Length / 2 );
			      }
		      }

		      if (!bContainsSQLParams) return null; //no sql params provided
		      string[,] globalParamArray = new string[nSQLParams,2];

		      //copy from different arrays onto the global array
		      int t = 0;
		      for (int x=0;x<2; x++)
		      {
			      if (objParams[x] != null)
			      {
				      for (int j = 0; j < ((string[,])objParams[x]).Length/2; j++)
				      {
					      globalParamArray[t,0] = ((string[,])objParams[x])[j,0];
					      globalParamArray[t++,1] = ((string[,])objParams[x])[j,1];
				      }
			      }
		      }

		      return  globalParamArray;
         }
         catch( System.Exception exc )
         {
            LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "AppPlugin.GetParametersArray - An exception has occured: {0}", exc.Message);
            return null;
         }
		}

		/// <summary>
		/// Same merging as GetParametersArray, but values come from the scheduled report entry plus
		/// the supplied filter, and slot 1 is never filled.
		/// </summary>
		private string[,] GetScheduledParametersArray(Filter filter)
		{
			object[] objParams = new object[2];

  		try {
				Framework fwk = new Framework();
				fwk.SetXMLFileName (reporterTORLETRA.Config.ScheduledReportsFile); //access scheduled report file
				ScheduleSettings scheduleData = fwk.ScheduleReports;

				// Positions the schedule data on the current item; an unknown id is logged and
				// yields null.
				if (!scheduleData.MoveToReport(m_strItemId))
				{
               LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to find scheduled report {0}.", m_strItemId);
					return null;
				}

				IEntityPlugin reportParams = this.GetReportParams();
				objParams[0] = reportParams.GetParametersValues(scheduleData, t_sRunCondition, filter);

             	//get the number of sql params that have been given by the user
		      int nSQLParams = 0;
		      bool bContainsSQLParams = false;
		      for(int i = 0; i< 2; i++)
		      {
			      if(objParams[i] != null)
			      {
				      bContainsSQLParams = true;
				      nSQLParams +=  ( ((string[,])objParams[i]).Length / 2 );
			      }
		      }

		      if (!bContainsSQLParams) return null; //no sql params provided
		      string[,] globalParamArray = new string[nSQLParams,2];

		      //copy from different arrays onto the global array
		      int t = 0;
		      for (int x=0;x<2; x++)
		      {
			      if (objParams[x] != null)
			      {
				      for (int j = 0; j < ((string[,])objParams[x]).Length/2; j++)
				      {
					      globalParamArray[t,0] = ((string[,])objParams[x])[j,0];
					      globalParamArray[t++,1] = ((string[,])objParams[x])[j,1];
				      }
			      }
		      }

		      return  globalParamArray;
         }
         catch( System.Exception exc )
         {
            LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "AppPlugin.GetParametersArray - An exception has occured: {0}", exc.Message);
            return null;
         }

		}

		/// <summary>
		/// Returns the query parameters used to build the SQL string: an explicit run condition
		/// other than "Custom" goes to GetInstantParamList, otherwise they are read from the
		/// selected filter.
		/// </summary>
		public string[] GetParamList(string sRunCondition, string sConnectionString, string sDatabaseType)
		{
			try
			{
				if (sRunCondition != null && sRunCondition != "Custom") {
					return this.GetInstantParamList(sRunCondition, sConnectionString, sDatabaseType, AppCtrl);
				}
				else
				{
               string[] dataParams = null;

					// For "sched" ids no filter is read and dataParams stays null, which is what
					// gets returned.
					if(!m_strItemId.StartsWith("sched"))
					{
						//Get the filter
						Framework fwk = new Framework();
						fwk.SetXMLFileName(m_sDataFile);
						FilterFramework data = fwk.LNSSData;
						data.MoveToTool(m_strItemId);

                  Filter filter = null;
                  filter = m_strItemId.StartsWith("rep") || m_strItemId.StartsWith("favrep") ? data.GetDefaultFilter() : data.FindFilter(m_strItemId);

						if (filter == null)
						{
							return null; //no filters selected
						}

						//Get parameters from reports plugin
						IEntityPlugin reportParams = this.GetReportParams();
						dataParams = reportParams.GetDataParam (this, filter);

						//Get parameters from custom plugin (Optional)
						fwk.SetXMLFileName(m_sConfigFile);
						FxTool ConfigTool = null;
               
						if(m_strItemId.StartsWith("filter") || m_strItemId.StartsWith("favfilter"))
							ConfigTool = fwk.MainTool.FindTool(data.GetParentID());
						else
							ConfigTool = fwk.MainTool.FindTool(m_strItemId);

						string pluginPath = ConfigTool.GetProperty("dll");

						//Load the assembly
						if (pluginPath != null && pluginPath.Length > 0)
						{
							Assembly customPluginAssembly = Assembly.LoadFrom(pluginPath);

							//Search for valid plugin abstract class
							bool pluginFound = false;
							foreach (Type TestForInterfaceType in customPluginAssembly.GetTypes() )
							{
								if( TestForInterfaceType.IsPublic && !TestForInterfaceType.IsAbstract)
								{
									Type TheInterface = TestForInterfaceType.GetInterface("AppPlugin.ICustomPlugin", true);
									if (TheInterface != null)
									{
										ICustomPlugin obj = (ICustomPlugin) Activator.CreateInstance( customPluginAssembly.GetType(TestForInterfaceType.ToString()) );
										// Only element 1 of the report plugin's list is replaced,
										// taking element 1 of the custom plugin's own result;
										// element 0 stays as the report plugin produced it.
										dataParams.SetValue(obj.PluginControl.GetDataParam(this, filter)[1], 1);
										pluginFound = true;
									}
									TheInterface = null;
								}
							}
							customPluginAssembly = null;

							if (!pluginFound)
							{
								LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Failed to load the pluginPath {0}" , pluginPath);
							}
						}
					}
					return dataParams;
				}
			}
			catch(System.Exception exc)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "AppPlugin.GetParamList - An exception has occured: {0}", exc.Message);
				return null;
			}
		}//getparamlist

		/// <summary>
		/// Reads parameters for a scheduled entry; the connection string passed on is the
		/// m_sConnectionString field, not the sConnectionString argument.
		/// </summary>
		public string[] GetScheduledParamList(string sRunCondition, string sConnectionString, string sDatabaseType, Filter filter)
		{
			try
			{
                    string[] dataParams;

					//Get the data
					Framework fwk = new Framework();

					fwk.SetXMLFileName (reporterTORLETRA.Config.ScheduledReportsFile);//access scheduled report file
					ScheduleSettings scheduleData = fwk.ScheduleReports;

					if (!scheduleData.MoveToReport(m_strItemId))
					{
						return null;
					}

					//Get parameters from reports plugin
					IEntityPlugin reportParams = this.GetReportParams();
					dataParams = reportParams.GetDataParam (this, scheduleData, this.m_sConnectionString, sDatabaseType, filter);

					return dataParams;
			}
			catch(System.Exception e)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "AppPlugin.GetParamList - An exception has occured: {0}", e.Message);
				return null;
			}
		}//getparamlist

		/// <summary>
		/// Returns null here; GetParamList forwards non-Custom run conditions to it.
		/// </summary>
		public virtual string[] GetInstantParamList( string sRunCondition, string sConnectionString, string sDatabaseType, System.Windows.Forms.UserControl AppCtrl )
		{
			return null;
		}//GetInstantParamList

		public CommInterface.IFramework GetFramework() 
		{
			return this._Framework;
		}
		
		// loads the sub nodes for all report packs
		public void LoadSubNodes(string p_strXMLFileName, string sMainPluginId, string sImagesFolder)
		{
			LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "PlugInClass.LoadSubNodes >>");

			string sImagePath;

			Framework fwk = new Framework();
			fwk.SetXMLFileName (p_strXMLFileName);

			try
			{
				_Framework.SendRequest(this, "MainApp", "BeginUpdateDefault");

				// get the first tool
				FxTool tool = fwk.MainTool.GetFirstChildTool();
				while (tool!=null)
				{
					// A tool becomes a node only when it has a name and id, its parentId equals
					// this plugin's id, and visible is "1".
					if (tool.GetProperty("name")!="" && tool.GetProperty("id")!=""  && tool.GetProperty("parentId")==this._PluginId && tool.GetProperty("visible")=="1")
					{
						sImagePath = sImagesFolder + tool.GetProperty("imageIndex");
						// check this is a favorite node
						bool bFavorite = false;
						if (tool.GetProperty("favorite")!=null && tool.GetProperty("favorite")=="1")
						{
							bFavorite= true;
						}

						bool bDefault = false;
						if (tool.GetProperty("default")!=null && tool.GetProperty("default")=="1")
						{
							bDefault= true;
						}

						// Tools are added under this plugin's node; the same image path serves as
						// both images.
						_Framework. AddSubnodes (this, this._PluginId, sMainPluginId, tool.GetProperty("name"), tool.GetProperty("id"), sImagePath, sImagePath, bFavorite, bDefault);

						// find the child filters for this report and add them as subnodes
						Framework fwksub = new Framework();
						fwksub.SetXMLFileName(m_sDataFile);
						FilterFramework data = fwksub.LNSSData;
						// Child filters are read from the data file rather than the config file
						// and are attached under the tool's id, never as default nodes.
						data.MoveToTool(tool.GetProperty("id"));

						if (data.ChildFiltersCount > 0)
						{
							Filter filter = data.GetFirstChildFilter();
							while (filter!=null)
							{
								string visible = filter.GetProperty("visible", false);
								if (visible != null && visible.Equals("1"))
								{
									// check this is a favorite node
									if (filter.GetProperty("favorite", false)!=null && filter.GetProperty("favorite",false)=="1")
									{
										bFavorite= true;
									}
									else
									{
										bFavorite=false;
									}

									_Framework. AddSubnodes (this, tool.GetProperty("id"), sMainPluginId, filter.GetProperty ("name", false), filter.GetProperty ("id", false), sImagePath, sImagePath, bFavorite, false);
								}
								filter = data.GetNextChildFilter();
							}
						}
					}
					tool = fwk.MainTool.GetNextChildTool();
				}
			}
			finally
			{
				_Framework.SendRequest(this, "MainApp", "EndUpdateDefault");
			}

			LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "PlugInClass.LoadSubNodes <<");
		}


		/// <summary>
		/// Runs on the UI thread: ShowDialog blocks while the worker runs, and the worker calls
		/// progress.End in its finally block; Join then waits for the worker to exit completely.
		/// </summary>
		public void LoadReport(string sReportID, string sRunCondition, params string[] listparam )
		{
			try
			{
				t_sReportID = sReportID;
				t_sRunCondition = sRunCondition;

				t_listparam = listparam;

					// set the restings for LoadReport module
					m_frameStrings.SetModule("LoadReport");
					
					m_LoadReportDialog = new LoadReportDialog(true);
					
					//create a thread for loadReport process ( LoadReportThread method )
					Thread loadThread = new Thread ( new ThreadStart (this.LoadReportThread));
					// The worker's UI culture follows the report pack language, so strings it
					// formats match the pack.
					loadThread.CurrentUICulture = new CultureInfo( reporterTORLETRA.Config.GetReportPackLanguage(this.m_sMainPluginId ) );
					loadThread.Name = "LoadReportThread"; 
					// A foreground thread keeps the process alive until report generation has
					// finished.
					loadThread.IsBackground = false;
					loadThread.Start();
					
					//open the progress dialog with the flow of the LoadReport   
					m_LoadReportDialog.ShowDialog();
					
					//wait until the thread is done 
					loadThread.Join();
			} 
			catch (System.Exception exc)
			{
				MessageBox.Show(exc.Message, "LoadReport");
			}
		}//end LoadReport


		/// <summary>
		/// Worker body: obtains the control, connection string, report file, SQL string and
		/// parameters, generates the report through a new ReportPlugInClass and updates the cache,
		/// reporting progress from 0 to 100 along the way.
		/// </summary>
		private void LoadReportThread()
		{
			IProgressCallback progress = m_LoadReportDialog;
			try
			{
				AppCtrl = this.GetPluginControl();
                AppCtrl.CreateControl();

				// initialize progress dialog
				progress.Begin(0, 100);
				progress.setWindowText(m_frameStrings.GetString("IDS_DialogTitle"));
				progress.SetText(m_frameStrings.GetString("IDS_GetDBInfo"));

				//get the connection string from the AppCtrl, and extract the database type
				string sDatabaseType = "";
				object[] objRPOptions = null;
				string sConnectionStr = GetConnectionString(ref sDatabaseType, ref objRPOptions);
                // An empty connection string sets MsgId to 1 and shows its message through
                // AppCtrl.Invoke, then returns; the finally block still ends the progress dialog.
                if (sConnectionStr.Length == 0)
                {
                    MsgId = 1;
                    object[] tmpObjList = {  };
                    AppCtrl.Invoke(this.m_msgDelegate , tmpObjList);
                    return;
                }

				progress.StepTo(10);
				progress.SetText(m_frameStrings.GetString("IDS_GetRepData"));

				//get the data file, and access the filter of this report using the command line argument
				string sQueryId;
				string sFile = null;

				Framework fwk = new Framework();

				// Filters keep report information as filter properties in the data file; other ids
				// read it from their tool entry in the config file.
				if (t_sReportID.StartsWith("filter") || t_sReportID.StartsWith("favfilter"))
				{
					fwk.SetXMLFileName (m_sDataFile);
					FilterFramework data = fwk.LNSSData;
					data.MoveToTool(m_strItemId);
					Filter filter = data.FindFilter(t_sReportID);

					//get the report info
					sQueryId = filter.GetProperty("queryId", false);
					if (sDatabaseType == _MsAccessId)
					{
						sFile = filter.GetProperty("reportFile", false);
					}
					else
					{
						sFile = filter.GetProperty("reportFileSQL", false);
						// Non-matching database types prefer "reportFileSQL" and fall back to
						// "reportFile" when it is missing or whitespace only.
						if (sFile == null || sFile.Trim().Length == 0)
						{
							sFile = filter.GetProperty("reportFile", false);
						}
					}
				}
				else
				{
					fwk.SetXMLFileName (this.m_sConfigFile);
					FxTool configTool = fwk.MainTool.FindTool(t_sReportID);

					//get the report info
					sQueryId = configTool.GetProperty("queryId");
					if (sDatabaseType.Equals(_MsAccessId))
					{
						sFile = configTool.GetProperty("reportFile");
					}
					else
					{
						sFile = configTool.GetProperty("reportFileSQL");
						if (sFile == null || sFile.Trim().Length == 0)
						{
							sFile = configTool.GetProperty("reportFile");
						}
					}
				}

				progress.StepTo(20);
				progress.SetText(m_frameStrings.GetString("IDS_BuildQuery"));


				// With no report file name nothing is generated and the worker just ends the
				// dialog.
				if(sFile != null && sFile.Length > 0)
				{
					string sReportFile = m_plugin.ReportsFolder + "\\" + sFile;

					//get the parameters to execute the query
					string[] saParams = null;

					saParams = GetParamList(t_sRunCondition, sConnectionStr, sDatabaseType);
					if (saParams == null)
					{
						return;
					}
					progress.StepTo(30);

					// A null first parameter is replaced with an empty string before the list
					// reaches GetSqlString.
					if (saParams[0] == null)
					{
						saParams[0] = "";
					}                    
					string sQueryString = GetSqlString(sQueryId, saParams);
					progress.StepTo(30);

					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "SQL string =" + sQueryString);

					//get report parameters
					string[,] fxParams = GetParametersArray();

					ReportPlugInClass rpPlugIn = new ReportPlugInClass();
					((IPlugin)rpPlugIn).PluginControl.Dock = DockStyle.Fill;
					((IPlugin)rpPlugIn).Initialize();
					rpPlugIn.LanguageId = LanguageId;

					//set the language resource strings
					rpPlugIn.ConfigureViewer(m_frameStrings, progress, objRPOptions);


					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Generating report <" + t_sReportID + ">...");
					// The return value is 1 when the report was generated; both cache paths below
					// keep the plugin only in that case.
					int nReportGenerated = rpPlugIn.LoadReport(sReportFile, sConnectionStr, sQueryString, saParams, this, m_sMainPluginId, fxParams);

					// determine whether caching facility has been turned on. default value in config settings is false
					bool bEnableCaching = Convert.ToBoolean(_Framework.Repository("EnableCaching"));

					if (bEnableCaching)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Adding generated report <" + t_sReportID + "> to report cache...");
						this.AddPluginCache(t_sReportID, rpPlugIn, nReportGenerated);
					}
					else
					{
						// clear memory actions required
						foreach (String sID in m_hGeneratedReportPlugins.Keys)
						{
							ReportPlugInClass cachedPlugin = (ReportPlugInClass)m_hGeneratedReportPlugins[sID];
							cachedPlugin.ClearResouces(); //clear the non-managed resources
							cachedPlugin = null;
						}

						// clear cache
						m_hGeneratedReportPlugins.Clear();

						// add new report plugin
						if (nReportGenerated == 1)
						{
							m_hGeneratedReportPlugins.Add(t_sReportID, rpPlugIn);
						}
					}
				}
				return;
			}
			catch (ThreadAbortException abortException) 
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, abortException.Message);
			}//catch
			catch(ThreadInterruptedException interruptException)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, interruptException.Message);
			}
			catch(Exception e)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
			}
			finally
			{
				if (progress != null)
				{
					progress.End();	
				}
			}
		}//LoadReportThread

		/// <summary>
		/// Appends one record in the form timestamp?type?text+, with the text built by
		/// String.Format; e.g. type "error" and text "x {0}" with "a" at T seconds append
		/// "T?error?x a+".
		/// </summary>
		public void AddSchedMessage( string sLogType, string sMessage, params object[] param )
		{
			//get the current UTC timestamp
			TimeSpan unixTimespan =  DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
			// Seconds since the Unix epoch in UTC, truncated to int.
			int unixTimestamp = (int)unixTimespan.TotalSeconds;
			m_sSchedulingActivityMsgs =  m_sSchedulingActivityMsgs + unixTimestamp + "?" + sLogType + "?" + String.Format(sMessage, param) + "+";
		}

		/// <summary>
		/// Keeps a first-in, first-out cache: reportGenIds records insertion order and
		/// m_hGeneratedReportPlugins holds the plugins, with capacity read from the "CacheSize"
		/// setting.
		/// </summary>
		private void AddPluginCache(string id, ReportPlugInClass rpPlugin, int iReportGenerated)
		{
			string sReportCount = "";
			int iReportCount = 1;
			try  //get cache size valus
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Getting the cache size");
				FrameworkSettings settings = new reporterTORLETRA.FrameworkSettings("CacheSize");
				sReportCount = settings.GetValue(0);

				// A setting that cannot be read or parsed falls back to a capacity of 10.
				iReportCount = int.Parse(sReportCount);
			}
			catch(System.Exception) 
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "Could not convert value to string");
				// default to 10 if we can't get the value
				iReportCount = 10;
			}

			// initialize the report ids
			if ( reportGenIds == null )
			{
				// Created on first use; its initial capacity is only a hint, and the limit is
				// enforced by the count check below.
				reportGenIds = new System.Collections.ArrayList(iReportCount);
			}

			LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "Start adding report to cache");
			// remove one if the limit has been reached
			if (reportGenIds.Count == iReportCount && !this.m_hGeneratedReportPlugins.Contains(id))
			{
				try
				{
					// clear the report cache
					ReportPlugInClass cachedPlugin = (ReportPlugInClass)m_hGeneratedReportPlugins[reportGenIds[0]];
					cachedPlugin.ClearResouces(); //clear the non-managed resources
					cachedPlugin = null;

					m_hGeneratedReportPlugins.Remove(reportGenIds[0]);
					reportGenIds.RemoveAt(0);
				}
				catch (Exception e)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "1 "+e.Message);
				}
			}

			// add new item
			if (this.m_hGeneratedReportPlugins.Contains(id))
			{
				// A successful regeneration replaces the old plugin under the same key after
				// freeing it, keeping the id's position in the order list.
				if (iReportGenerated == 1)
				{
					// clear the report cache
					try
					{
						ReportPlugInClass cachedPlugin = (ReportPlugInClass)m_hGeneratedReportPlugins[id];
						cachedPlugin.ClearResouces(); //clear the non-managed resources
						cachedPlugin = null;

						m_hGeneratedReportPlugins[id] = rpPlugin;
					}
					catch (Exception e)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "2 "+e.Message);
					}
				}
				else
				{
					// remove report from cache when report failed to generate
					try
					{
						// clear the report cache
						m_hGeneratedReportPlugins.Remove(id);
						// A failed regeneration drops the id from both collections.
						reportGenIds.Remove(id);
					}
					catch (Exception e)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "3 "+e.Message);
					}
				}
			}
			else if (iReportGenerated == 1) // add new entry; a failed report is not kept
			{
				try
				{
					reportGenIds.Add(id);
					m_hGeneratedReportPlugins.Add (id, rpPlugin);
				}
				catch (Exception e)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "4 "+e.Message);
				}
			}
		}//AddPluginCache

		/// <summary>
		/// Insertion order of cached report ids, oldest at index 0; only AddPluginCache maintains
		/// it.
		/// </summary>
		private System.Collections.ArrayList reportGenIds;

		//scheduling
		public string LoadScheduledReport(string sReportID, string m_strScheduleID, string m_strScheduleFile, ResStrings res, string m_strFilterFile, string m_strConfigFile)
		{
			// Tracks whether this call currently holds the mutex, so the early release below and
			// the finally block each release it at most once.
			bool bMutexLocked = false; //whether we need to unlock the mutex later. this avoids calling exceptions from releaseMutex
			MutexClass mutex = null;
			try
			{
				m_sSchedulingActivityMsgs = "";

				//get the scheduled report data
				Framework fwk = new Framework();
				fwk.SetXMLFileName(m_strFilterFile);
				FilterFramework data = fwk.LNSSData;

				Framework configFwk = new Framework();
				configFwk.SetXMLFileName (m_strConfigFile);
				FxTool configTool = null;
            
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation,"Using scheduler xml file name: " + reporterTORLETRA.Config.ScheduledReportsFile + ", filter xml file name: " + m_strFilterFile + ", config xml file name:" + m_strConfigFile);

				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Attempting to create mutex.");

				//wait until the global mutex is not locked by other threads
				mutex = new MutexClass();
				FrameworkSettings lockMutexSetting = new FrameworkSettings("GlobalMutex");
				// The mutex name comes from the "GlobalMutex" setting, so every process reading
				// that setting locks the same object.
				string sLockMutex= lockMutexSetting.GetValue(0); //takes quite a bit of time

				

				// Any result other than 1 from createMutex stops the run with an error string.
				if (mutex.createMutex(false, sLockMutex) != 1) //mutex does not exist
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Error or locked mutex");
					return "Error or locked mutex";
				}

				// Waits up to 60000 ms (60 seconds); if the wait fails, the run is abandoned.
				if (mutex.waitMutex(60000, false)) //wait until we get control of mutex
					bMutexLocked = true;

				if (!bMutexLocked)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Aborting synchronization process ...");
					return "Aborting synchronization process ...";
				}

				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Having mutex.");

				Framework fwkScheduling = new Framework(); //main framework for access to the scheduling xml file
				fwkScheduling.SetXMLFileName (reporterTORLETRA.Config.ScheduledReportsFile);//"ReporterScheduling.xml"
				ScheduleSettings scheduleData = fwkScheduling.ScheduleReports;

				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Default ReportID=" + sReportID);

				string sQueryId = "";
				
				//gets ID of the current scheduled report
				if (scheduleData.MoveToReport(sReportID))
				{
					//check 'parentId' node for
					string sParentID = scheduleData.GetProperty ("parentID");
					
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Parent report ID=" + sParentID);

					// The mutex guards only access to the schedule file: once the entry has been
					// found, it is released before the slower report generation.
					if (bMutexLocked) //let others share access of the lock while we get hold of data
					{
						mutex.releaseMutex();
						bMutexLocked = false;
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Released the mutex.");
					}

					Filter defaultFilter = null;

					// A "repPlugIn" parent is a report tool, using its config entry and default
					// filter; any other parent id is a child filter looked up by its own id.
					if (sParentID.StartsWith("repPlugIn"))
					{
						configTool = configFwk.MainTool.FindTool(sParentID);
						//get the default filter
						data.MoveToTool(sParentID);
						defaultFilter = data.GetDefaultFilter();

						if ((configTool == null) || (defaultFilter == null))
						{
							LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Failed to focus on parent report");
							AddSchedMessage("error", res.GetFormatedString("IDS_InternalProblem", sReportID));
							return "Parent report could not be found";
						}
						else
						{
							LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Parent report found");
						}
					}
					else //look for the child filter
					{
						data.MoveToTool(sParentID);
						defaultFilter = data.FindFilter(sParentID);
						if (defaultFilter == null)
						{
							LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Failed to focus on parent report");
							AddSchedMessage("error", res.GetFormatedString("IDS_InternalProblem", sReportID));
							return "Parent report could not be found";
						}
						else
						{
							LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Parent report found");
						}
					}

					if (sParentID.StartsWith("repPlugIn"))
					{
						sQueryId = configTool.GetProperty("queryId");
					}
					else
					{
						sQueryId = defaultFilter.GetProperty ("queryId", false);
					}

					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Retreived query id: " + sQueryId);

					string sReportFile;
					// Same file choice as the interactive path, keyed on the m_sDatabaseType field
					// set by the scheduling reply.
					if (m_sDatabaseType.Equals(_MsAccessId))
					{
						if (sParentID.StartsWith("repPlugIn"))
						{
							sReportFile = configTool.GetProperty("reportFile");
						}
						else
						{
							sReportFile = defaultFilter.GetProperty ("reportFile", false);
						}
					}	
					else
					{
						if (sParentID.StartsWith("repPlugIn"))
						{
							sReportFile = configTool.GetProperty("reportFileSQL");
							if (sReportFile == null || sReportFile.Trim().Length == 0)
							{
								sReportFile = configTool.GetProperty("reportFile");
							}
						}
						else
						{
							sReportFile = defaultFilter.GetProperty ("reportFileSQL", false);
							if (sReportFile == null || sReportFile.Trim().Length == 0)
							{
								sReportFile = defaultFilter.GetProperty ("reportFile", false);
							}
						}
					}

					if(sReportFile != null && sReportFile.Length > 0)
					{
						string sReportFilePath = m_plugin.ReportsFolder + "\\" + sReportFile;
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Report File=" + sReportFilePath);

						string[] saParams = null;
						saParams = GetScheduledParamList(null, m_sConnectionString, m_sDatabaseType, defaultFilter);
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "The SQl query parameter list was obtained.");

						// Mirrors the interactive path: a null first parameter becomes an empty
						// string before SQL construction.
						if (saParams[0] == null)
						{
							saParams[0] = "";
						}                        
						
						string sQueryString = GetSqlString(sQueryId, saParams);
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "The complete SQL query was obtained.");

						string[,] rpParameters = GetScheduledParametersArray(defaultFilter);

						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "The parameters array was obtained.");

						ReportPlugInClass rpPlugin = new ReportPlugInClass();
						rpPlugin.LanguageId = reporterTORLETRA.Config.GetReportPackLanguage(this.m_sMainPluginId );
						
						rpPlugin.ConfigureViewerForScheduling(res, m_objRPOptions);//set the language resource strings

						//scheduleID is the shedule_tool_id, and schedulefile is the whole path of the ReporterScheduling.xml file
						//the order of parameters is reportPlugIn, sFile, queryString, saParams, this, rpParameters
						string rpReturnVal = rpPlugin.LoadScheduledReport(sReportFilePath, m_sConnectionString, sQueryString, saParams, this, rpParameters, m_strScheduleID, m_strScheduleFile);
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Loadreport done, returnval = " + rpReturnVal);
						return rpReturnVal;
					}
				}

				// Reached when the scheduled entry is missing or no report file is configured;
				// both cases log, record a scheduling message and return "Problem".
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "DefaultID {0} could not be found in {1} file.", sReportID, m_sConfigFile);
				AddSchedMessage("error", res.GetFormatedString("IDS_InternalProblem", sReportID));
				return "Problem";
			}
			catch (Exception e)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
				AddSchedMessage("error", res.GetFormatedString("IDS_InternalProblem", sReportID));
				return e.Message;
			}
			finally
			{
				if (bMutexLocked)
				{
					mutex.releaseMutex();
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Released the mutex.");
				}
			}
		}//LoadScheduledReport






		/// <summary>
		/// Single entry point for framework messages: "Reply..." cases store values that the Get*
		/// methods read after sending their requests, and the other cases perform actions; returns
		/// 0 unless a case returns its own code.
		/// </summary>
		public int OnRequest(CommInterface.IPlugin sender, string method, params object[] list)
		{
			switch (method)
			{
             
				case "SetItemId":
					if (list.Length > 0)
					{
						this.m_strItemId = list[0].ToString();
					}
					break;

				case "addSubNodes":
				case "LoadCustomReports":
					// Expects the main plugin id in list[0] and the images folder in list[1].
					LoadSubNodes(this.m_sConfigFile, list[0].ToString(), list[1].ToString());
					break;

				case "getConfigFile":
					_Framework.SendRequest(this, sender.PluginID, "setConfigFile", false, this.m_sConfigFile);
					break;

				case "RemoveFilter":
               // The filter id is rebuilt from two arguments, e.g. "5" and "2" give
               // "filterPlugIn52"; that filter is removed and the data file is saved immediately.
               m_strItemId = "filterPlugIn" + list[0].ToString() + list[1].ToString();

               Framework fwk = new Framework();
               fwk.SetXMLFileName (m_sDataFile);
               FilterFramework data = fwk.LNSSData;
               data.MoveToTool(m_strItemId);
               data.RemoveFilter( m_strItemId );
               data.SaveFilters(m_sDataFile);

					break;
				case "GenerateScheduledReport":
					// Argument layout: list[0] schedule id, list[1] schedule file, list[3]
					// scheduling plugin, list[4] strings, list[5] filter file, list[6] config
					// file.
					IPlugin schedulingPlugin = (IPlugin)list[3];
					ResStrings schedStrings = (ResStrings)list[4];
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Entering generate scheduled report 2...");
					// The scheduling plugin is expected to answer with
					// "ReplySchedulingInformation", which fills the connection string checked
					// next.
					schedulingPlugin.OnRequest(this, "RequestSchedulingInformation");
					if (m_sConnectionString == null || m_sConnectionString == "")
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to get the connection string.");
						return -1;
					}
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "The connection string was obtained.");
					string sResult = LoadScheduledReport(m_strItemId, list[0].ToString(), list[1].ToString(), schedStrings, list[5].ToString(), list[6].ToString());
					// 0 only when LoadScheduledReport returned an empty string; every error text
					// maps to -1.
					if (sResult.Equals(""))
					{
						return 0;
					}
					return -1;
                case "GetSQLForSubReport":
                    ReportPlugInClass rpPlugIn = (ReportPlugInClass)(list[2]);
                    rpPlugIn.SetSQLString(this.GetSQLForSubReport(list[0].ToString(), (string[])list[1]));
					break;
				case "ReplyConnectionString":

					if (list[0] == null)
					{
						this.m_sConnectionString = "";
					}
					else
					{
						this.m_sConnectionString			= list[0].ToString();
						// A reply with more than one item must carry five: string, database type
						// and three viewer options.
						if (list.Length>1)
						{
							this.m_sDatabaseType				= list[1].ToString();
							this.m_objRPOptions = new Object [ ] { list[2], list[3], list[4] };
						}
					}
					break;
						
				case "ReplyDatabaseType":
					this.m_sDatabaseType = list[0].ToString();
					break;

				case "ReplySchedulingInformation":
							
					if (list[0] != null)
					{
						this.m_sConnectionString = list[0].ToString();
						this.m_sDatabaseType = list[1].ToString();
						// The scheduling reply carries two viewer options instead of three.
						this.m_objRPOptions = new Object [ ] { list[2], list[3] };
					}
					break;

				case "ReplyValidLicenseKey":
					this.m_bValidLicenseKey = (bool)list[0];
					break;

				case "ReplyStrings":
					this.m_resStrings = (ResStrings)(list[0]);
					break;

				case "RequestStrings":
					break;
					
				//scheduling stufff
				case "AddSchedulingActivityMessage":
					// The cast succeeds only when the caller passed a string[] as the argument
					// array; a literal "null" text is ignored.
					string[] msg = (string[])list;
					if (msg[1] != "null")
					{
						AddSchedMessage(msg[0], msg[1]);
					}
					break;

				case "EditScheduledReportSettings":
					return this.EditScheduledDefaultReportSettings(list[0].ToString());

				case "SaveRename":
					SaveRenameInXml(list);
					break;
				default:
					break;
			}

			return 0;
    	}//OnRequestd

		public void EventOnAction_Rename(object sender)
		{
			if(!this.GetValidLicenseKey())
				return;
			this._Framework.SendRequest (this, "MainApp", "RenameNode");
		}

		public void RenameNodeOnly(string sNewNodeName)
		{
			if(!this.GetValidLicenseKey())
				return;

			object[] objNewNodeName = new object[1];
			objNewNodeName[0] = sNewNodeName;
			this._Framework.SendRequest (null, "MainApp", "RenameNodeOnly", false, objNewNodeName);
		}

		/// <summary>
		/// Writes the new name from list[0] into three places: tool name and description in the
		/// config file and reportTitle in the data file; e.g. "Sales" gives name "Sales",
		/// description "Sales report" and reportTitle "Sales".
		/// </summary>
		public void SaveRenameInXml(params object[] list)
		{
			reporterTORLETRA.XmlFileHelper helper = new reporterTORLETRA.XmlFileHelper();
			if (helper.LoadFile(this.m_sConfigFile))
			{
				if ( helper.SetParentNode("Configuration/ToolsTree") )
				{
					bool bFound = false;

					helper.ResetIndex();
					while (helper.MoveNextChildNode())
					{
						if (helper.GetAttribute("id")!=null &&  helper.GetAttribute("id").Equals(m_strItemId))
						{
							bFound = true;
							break;
						}
					}

					if (bFound)
						{
							helper.SetAttribute ("name", (list[0]).ToString());
							helper.SetAttribute ("description", (list[0]).ToString() + " report");
						}
					// The config file is saved whether or not the item was found.
					helper.SaveFile();

					if (helper.LoadFile(this.m_sDataFile) )
					{
						if ( helper.SetParentNode("Configuration/Tools") )
						{
							bFound = false;

							helper.ResetIndex();
							while (helper.MoveNextChildNode())
							{
								if ( helper.GetAttribute("toolId") != null && helper.GetAttribute("toolId").Equals(this.m_strItemId) )
								{
									bFound = true;
									break;
								}
							}

							if (bFound)
							{
								helper.SetCurrentNodeAsParent();
								helper.ResetIndex();
	
								bool bTabGeneral=false;

								// Within the tool entry, the first child whose id attribute is
								// empty is treated as the parameters node, and its "tabGeneral"
								// child receives the title; the loop stops after that node.
								while (helper.MoveNextChildNode() && !bTabGeneral)
								{
									//CurrentChild is the 'Parameters' node
									if ( helper.GetAttribute("id").Equals("") )
									{
										helper.SetCurrentNodeAsParent();
										helper.ResetIndex();
										while (helper.MoveNextChildNode())
										{
											//check if it's the tabGeneral node (each report preferences page is considered a 'tab'
											if (helper.CurrentNode.Name.Equals("tabGeneral"))
											{
												helper.SetAttribute ("reportTitle", (list[0]).ToString());
												break;
											}
										}
										bTabGeneral = true;
									}
								}
								helper.SaveFile();
							}
						}
					}
				}
			}
		}
		

		#region langue_messege
		/// <summary>
		/// Runs through AppCtrl.Invoke from the worker; MsgId 1 shows the missing-connection
		/// message with an exclamation icon, and anything else shows the generic error.
		/// </summary>
		private void MsgThread()
		{
			if (MsgId == 1)
			{
				MessageBox.Show(m_frameStrings.GetString("IDS_MSGTHREAD_MSGID_1"), m_frameStrings.GetString("IDS_RepCenter"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			else
			{
				MessageBox.Show(m_frameStrings.GetString("IDS_ErrorOccured"), m_frameStrings.GetString("IDS_RepCenter"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}//MsgThread
		#endregion
	}//end class PlugInClass
}//end namespace
