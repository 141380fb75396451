using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Reflection;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

// CommInterface is needed for communication between different applications 
using CommInterface;
using reporterTORLETRA;
using GarreNo;
using ProgressDialog;

namespace ImpExLibrary
{
	/// <summary>
	/// COM identity for the plugin. Changing the GUID or ProgId breaks registered callers.
	/// </summary>
	[Guid("22AA9CE5-94AD-4496-B3D8-6D7CAE9EBFC2"), ClassInterface(ClassInterfaceType.None), ProgId("ImpExLibrary.ImpexTool")]
	public class ImpexTool : FrameworkPlugin, IPlugin, IImpexTool
	{
        /// <summary>
        /// Defines the file format, e.g. "1.0.0"
        /// </summary>
        private const string c_ExportFileVersion = "1.0.0";

		/// <summary>
		/// The directory of the plugin
		/// </summary>
		private string m_sToolPath;

		/// <summary>
		/// Error code for errors
		/// </summary>
		private int m_iErrorCode;

		/// <summary>
		/// The action for the Import / Export ;
		/// 1 - Import; 2 - Export
		/// </summary>
		private int m_iAction;

		/// <summary>
		/// Defines if the ReportCenter settings are imported
		/// </summary>
		private bool m_bIncludeRC;

		private string m_sIntFile		= @"\rcexp.xml";
	
		private string m_sIntPath		= @"\Exports";

		private string m_sExtendedInfo	= "";

		/// <summary>
		/// The Export root element
		/// </summary>
		private XmlElement m_elemExport;

		/// <summary>
		/// The Pack Report machaniz for IMPORTING
		/// </summary>
		private ImportReportPack m_ImportRP;

		/// <summary>
		/// The Pack Report machaniz for EXPORTING
		/// </summary>
		private ExportReportPack m_ExportRP;

		/// <summary>
		/// The Report pack id.s to be exported
		/// </summary>
		private string m_sReportPackIds;

		/// <summary>
		/// The XML document object 
		/// </summary>
		private XmlDocument m_expdoc = new XmlDocument() { XmlResolver = null };

        public ProcessForm m_ProcessForm;

		/// <summary>
		/// Nodes that contain info that is not allowed to be imported
		/// </summary>
		private bool nodesSkipped = false;

		/// <summary>
		/// reporterTORLETRA.ResStrings
		/// </summary>
		private ResStrings resStrings;

      	/// <summary>
      	/// One lock object serves all runs. SynchThread acquires it and the import or export
      	/// routine releases it.
      	/// </summary>
      	private MutexClass m_Mutex = new MutexClass();
		private bool m_bIsConsole;
		/// <summary>
		/// Used to trim trailing ';' from the intermediary path.
		/// </summary>
		private char[] m_chrDelimiter = new char [1] {';'};

		private int m_iProcessItems;
		private string m_sFile = "";

		private string m_sMsg = "";
        private bool m_isAnySuccess = false;
        private bool synchResult = true;

        private string languageId = "en";
        private ProgressDialog.LoadReportDialog m_LoadReportDialog;
		public bool isDialogShown = false;
        private System.Windows.Forms.UserControl ctrl;
        private ImpexForm impexForm;

        /// <summary>
        /// Set the message for the level and message type that is selected
        /// </summary>
        /// <param name="level">Level</param>
        /// <param name="message">Message string</param>
        public void pForm_setMessage(int level, string message)
        {
            // will not change the log form for Console
            if (!m_bIsConsole)
            {
                m_ProcessForm.setMessage(level, message);
            }
        }

        /// <summary>
        /// Reports a test message
        /// </summary>
        /// <param name="tabCount">Tab Counter</param>
        /// <param name="message">The first column messge</param>
        /// <param name="result">The second column message</param>
        /// <param name="errorDetails">The result, it can be success / success</param>
        public void addDebugMessage(int tabCount, string message, string result, string errorDetails)
        {
            // will not change the log form for Console
            if (!m_bIsConsole)
            {
                m_ProcessForm.addDebugMessage(tabCount, message, result, errorDetails);
            }
        }

        /// <summary>
        /// set the log warrning message
        /// </summary>
        public void setWarningMsg()
        {
            // will not change the log form for Console
            if (!m_bIsConsole)
            {
                m_ProcessForm.setWarningMsg();
            }
        }

        /// <summary>
        /// Set the Main label to success or fail
        /// </summary>
        /// <param name="success">if true it sets the label to success, otherwise to error</param>
        public void setMainLabel(bool success)
        {
            // will not change the log form for Console
            if (!m_bIsConsole)
            {
                m_ProcessForm.setMainLabel(success);
            }
        }

        /// <summary>
        /// Change the image of the last added node.
        /// </summary>
        /// <param name="level">The level of the tree node</param>
        /// <param name="imageIdx">The image index in the image list of the node</param>
        public void setLastTreeNode(int level, int imageIdx)
        {
            if (!m_bIsConsole)
            {
                m_ProcessForm.setLastTreeNode(level, imageIdx);
            }
        }
		
	
		
		/// <summary>
		/// Set the action for the process
		/// 1- IMPORT / 2 - Export
		/// </summary>
		public byte SetAction
		{
			// 1 is import and 2 is export. Any other value is stored but only logged, and
			// StartProcess then does nothing.
			set
			{
				
				m_iAction = value;
				if (m_iAction == 1)
				{
					// LOG <--
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Action set to <IMPORT>");
				}
				else if (m_iAction == 2)
				{
					// LOG <--
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Action set to <EXPORT>");
				}
				else
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Action NOT set.");
				}
			}
		}
		
		/// <summary>
		/// Sets the intermediary file that is going to be written or read
		/// </summary>
		public string SetIntermediaryFile
		{
			set
			{
				try
				{
					m_sIntFile = value;
					if (m_sIntFile == null)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unspecified intermediary file!");
					}
					else if (m_sIntFile.Length == 0)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unspecified intermediary file!");
					}
					// Keeps the leading backslash that every "path + file" join in this class
					// relies on. For example, "rcexp.xml" becomes "\rcexp.xml".
					if (!m_sIntFile.StartsWith(@"\"))
					{
						m_sIntFile = @"\" + m_sIntFile;
					
					}

					// LOG <--
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Intermediary file set to <" + m_sIntFile + ">");
				}
				catch(Exception exc)
				{
					SetError(-30, exc.Message);
					// LOG <--
					LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Exception while setting intermediary file: " + exc.Message);
				}
			}
		}

		/// <summary>
		/// Sets the intermediary path that is going to be used
		/// </summary>
		public string SetIntermediaryPath
		{
			set
			{
				try
				{
					m_sIntPath = value;
					if (m_sIntPath == null)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unspecified intermediary path!");
					}
					else if (m_sIntPath.Length == 0)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unspecified intermediary path!");
					}
					else
					{
						// Strips trailing ';' characters, so a path passed as "C:\Exports;"
						// becomes "C:\Exports" before it is checked or created.
						m_sIntPath = m_sIntPath.TrimEnd(m_chrDelimiter);
						if (!Directory.Exists(m_sIntPath))
						{
							// The directory is created here, in the setter, so later saves can
							// assume it exists.
							Directory.CreateDirectory(m_sIntPath);
						}
						// LOG <--
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Intermediary path set to <" + m_sIntPath + ">");
					}
				}
				catch(Exception exc)
				{
					SetError(-30, exc.Message);
					// LOG <--
					LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
				}
			}
		}

		/// <summary>
		/// Includes the RC in the process, default true
		/// </summary>
		public bool IncludeRC
		{
			set
			{
				m_bIncludeRC = value;
			}
		}

		/// <summary>
		/// Get the Exe path of the Plugin
		/// </summary>
		public string ToolPath
		{
			get
			{
				return m_sToolPath;
			}
		}

		/// <summary>
		/// Set the Report Pack Ids that would be imported / exported 
		/// Warning: splited by ';'
		/// </summary>
		public string ReportPackIds
		{
			set
			{
				m_sReportPackIds = value;
			}
		}

		/// <summary>
		/// Represent whatever some of the nodes in the imported file
		/// is outdated or this package has nodes that are not allowed to be imported
		/// </summary>
		public bool wasSkippedNode
		{
			get
			{
				return nodesSkipped;
			}
			set
			{
				nodesSkipped = value;
			}
		}
		/// <summary>
		/// Return if the Process is in Console / GUI mode
		/// </summary>
		public bool isConsole
		{
			get
			{
				return m_bIsConsole;
			}
			set
			{
				m_bIsConsole=value;
			}
		}	

        public string getFileName
        {
            get
            {
                return m_sFile;
            }
        }

        public string getResultMessage
        {
            get
            {
                return m_sMsg;
            }
        }

        /// <summary>
        /// Event to indicate that at least one setting is success
        /// </summary>
        public bool isAnySuccess
        {
            get
            {
                return m_isAnySuccess;
            }
            set
            {
                m_isAnySuccess = value;
            }
        }

        /// <summary>
        /// Sets the main user control
        /// </summary>
        public System.Windows.Forms.UserControl userCtrl
        {
            get
            {
                return ctrl;
            }
            set
            {
                ctrl = value;
            }
        }

		/// <summary>
		/// Constructor of the class
		/// </summary>
		public ImpexTool()
		{
			try
			{
				m_sToolPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(6);
			}
			catch(Exception exc)
			{
				SetError(-30, exc.Message);
				// LOG <--
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
			}
		}

		/// <summary>
		/// Sets the current Error code and the extended info
		/// </summary>
		/// <param name="iErrorCode">The error code, should <0</param>
		/// <param name="sExtendedInfo">Custom information for the error</param>
		public void SetError(int iErrorCode, string sExtendedInfo)
		{
			m_iErrorCode = iErrorCode;
			m_sExtendedInfo = sExtendedInfo;
		}

		/// <summary>
		/// Gets the current extended info if any
		/// </summary>
		/// <returns>Custom message</returns>
		public string getErrorExtInfo()
		{
			return m_sExtendedInfo;
		}

		/// <summary>
		/// Gets the current error code since the last call of StartProcess
		/// </summary>
		/// <returns>Integer value, code</returns>
		public int getCurrentErrorCode()
		{
			return m_iErrorCode;
		}

		/// <summary>
		/// Starts the Import / Export process
		/// </summary>
		public void StartProcess()
		{
		    // Errors are checked as "m_iErrorCode < 0" after each step, so any code left from a
		    // previous run must be cleared first.
		    SetError(0, ""); // Reset all errors registered earlier
			LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "isConsole={0},IncludeRC={1}", m_bIsConsole, m_bIncludeRC);
			// Nothing is imported or exported unless the file can be opened or created. A failure
			// here leaves the outcome to the error code.
			if (OpenIntermediaryFile())
			{
				switch (m_iAction)
				{
					case 1:
						if (m_bIsConsole)
						{
							StartImportProcess_Console();
						}
						else
						{
							StartImportProcess_GUI();
						}
						break;
					case 2:
						if (m_bIsConsole)
						{
							StartExportProcess_Console();
						}
						else
						{
							StartExportProcess_GUI();
						}
						break;
					default:
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Action NOT set.");
						break;
				}
			}
		}

		/// <summary>
		/// Start Import process in console mode
		/// </summary>
		private void StartImportProcess_Console()
		{
			bool haveMutex = false;

			try
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<< Starting the import process >>");

				// The shared lock must be held before the file or settings are touched. Every exit
				// after this point goes through the finally block that releases it.
				haveMutex = GetFileMutex();
				if (!haveMutex)
				{
					SetError(-30, "Unable to synchronize with the scheduler...");
					return;
				}
				// RC SETTINGS
				if (m_bIncludeRC)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Importing <RC35> settings...");
					// The object does its work in its constructor and reports through SetError on
					// this instance, which is why m_iErrorCode is read right after.
					new ImportReportCenter(this, resStrings);
					
					if (m_iErrorCode < 0)
					{
						return;
					}
				}
				
				// RP SETTINGS
				// import only
				if (m_sReportPackIds.Length > 0)
				{
					m_ImportRP = new ImportReportPack(this, m_bIncludeRC, resStrings);
					string[] arrids = m_sReportPackIds.Split(";".ToCharArray());
					foreach (string s in arrids)
					{
						// Empty entries come from the trailing ';' in lists such as "a;b;", and
						// from doubled separators.
						if (s.Length == 0) 
						{
							continue;
						}
						PluginConfig cfg = new PluginConfig(s);
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Importing <" + s + "> settings...");
						bool b_ReportPackInstalled = false;
						// ARE WE SURE s is installed?
						foreach (string t in Config.ReportPackIds)
						{
							if (t == s)
							{
								b_ReportPackInstalled = true;
								break;
							}
						}
						if (b_ReportPackInstalled == false)
						{
							LANDETROLog.LogEntry (LANDETROLogType.gfilogInformation, "Report Pack <" + s 
								+ "> is not installed on the current machine. Importing of the nodes" 
								+ " for this Report Pack will be aborted.");
							nodesSkipped = true;
						}
						else
						{
							m_ImportRP.ReportPackId = s;
							m_ImportRP.XmlDocImport = m_expdoc;
							m_ImportRP.StartImporting_Console();
                            // The first pack that sets a negative error code stops the whole
                            // import. Packs after it are not attempted.
                            if (m_iErrorCode < 0)
                            {

                                return;
                            }
							else
							{
								// A pack whose DLL did not load is only logged and does not stop
								// the loop.
								if (!m_ImportRP.isDllLoaded())
								{
									LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Failed to load RP-specific DLL for " + cfg.ProductName);
								}
                                
							}
						}
					}
				}
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<<  Import process is ready.   >>");
			}
			catch(Exception exc)
			{
				SetError(-30, exc.Message);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
			}
			finally
			{
				if (haveMutex)
				{
					try
					{
						m_Mutex.releaseMutex();
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Released the mutex.");
					}
					catch(Exception ex)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to release mutex: " + ex.Message);
					}
				}
				else
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Not having the mutex.");
				}
			}
		}

		/// <summary>
		/// Start Import process in GUI mode
		/// </summary>
		private void StartImportProcess_GUI()
		{
			bool haveMutex = false;
			try
			{
                LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<< Starting the import process >>");

				haveMutex = GetFileMutex();
				if (!haveMutex)
				{
					SetError(-30, ImpExLibrary.Properties.Resources.msgUnableToSynchronize);

                    // The worker thread calls the form directly here. m_ProcessForm was created
                    // before this thread started and is shown modally meanwhile.
                    m_ProcessForm.setMainLabel(false);
                    m_ProcessForm.addDebugMessage(0, ImpExLibrary.Properties.Resources.msgSyncScheduler, ImpExLibrary.Properties.Resources.failedStr, "Failed to obtain mutex.");
					return;
				}
				// RC SETTINGS
				if (m_bIncludeRC)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Importing <RC35> settings...");
					new ImportReportCenter(this, resStrings, m_ProcessForm);
					
					if ( m_iErrorCode < 0)
					{
						m_ProcessForm.setMainLabel(false);
						return;
					}
				}
				
				// RP SETTINGS
				// import only
				if (m_sReportPackIds.Length > 0)
				{
					m_ImportRP = new ImportReportPack(this, m_bIncludeRC, resStrings, m_ProcessForm);
					string[] arrids = m_sReportPackIds.Split(";".ToCharArray());
					foreach (string s in arrids)
					{
						if (s.Length == 0) 
						{
							continue;
						}
						PluginConfig cfg = new PluginConfig(s);
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Importing <" + s + "> settings...");
						m_ProcessForm.addDebugMessage(0, string.Format(ImpExLibrary.Properties.Resources.msgImpSettings, cfg.ProductName), null, null);
						
						
						bool b_ReportPackInstalled = false;
						// ARE WE SURE s is installed?
						foreach (string t in Config.ReportPackIds)
						{
							if (t == s)
							{
								b_ReportPackInstalled = true;
								break;
							}
						}
						if (b_ReportPackInstalled == false)
						{
							LANDETROLog.LogEntry (LANDETROLogType.gfilogInformation, "Report Pack <" + s 
								+ "> is not installed on the current machine. Importing of the nodes" 
								+ " for this Report Pack will be aborted.");
							m_ProcessForm.setWarningMsg();
							m_ProcessForm.addDebugMessage(0, string.Format(ImpExLibrary.Properties.Resources.msgImportedSettings, cfg.ProductName), ImpExLibrary.Properties.Resources.failedStr, null);
							nodesSkipped = true;
						}
						else
						{
							m_ImportRP.ReportPackId = s;
							m_ImportRP.XmlDocImport = m_expdoc;
							m_ImportRP.StartImporting_GUI();
                            if (m_iErrorCode < 0)
                            {
                                m_ProcessForm.addDebugMessage(0, string.Format(ImpExLibrary.Properties.Resources.msgImportedSettings, cfg.ProductName), ImpExLibrary.Properties.Resources.failedStr, m_sExtendedInfo);	
                                
                                m_ProcessForm.setMainLabel(false);
                                return;
                            }
							else
							{
								if (!m_ImportRP.isDllLoaded())
								{
									m_ProcessForm.addDebugMessage(0, string.Format(ImpExLibrary.Properties.Resources.msgImportedSettings, cfg.ProductName), ImpExLibrary.Properties.Resources.failedStr, null);
								}
								else
								{
                                    m_ProcessForm.addDebugMessage(0, string.Format(ImpExLibrary.Properties.Resources.msgImportedSettings, cfg.ProductName), ImpExLibrary.Properties.Resources.successStr, null);	
								}                                
							}
						}

					}
				}

                // isAnySuccess is set from outside this class while the settings are applied, so
                // the label reports whether at least one setting went through.
                if (isAnySuccess)
                {
                    m_ProcessForm.setMainLabel(true);
                }
				
                else
                {
                    m_ProcessForm.setMainLabel(false);
                }
				// update the nodes dictionary
				_Framework.SendRequest(null, "MainApp", "RefreshImportedNodes", false);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<<  Import process is ready.   >>");
			}
			catch(Exception exc)
			{
				SetError(-30, exc.Message);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
				m_ProcessForm.setMainLabel(false);
			}
			finally
			{
				if (haveMutex)
				{
					try
					{
						m_Mutex.releaseMutex();
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Released the mutex.");
					}
					catch(Exception ex)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to release mutex: " + ex.Message);
					}
				}
				else
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Not having the mutex.");
				}
			}
		}

        /// <summary>
        /// Gets the path and file name from a full path string
        /// </summary>
        /// <param name="sFullPath">Full path string</param>
        /// <param name="sPath">Reference output String for Path</param>
        /// <param name="ssFile">Reference output string for file name</param>
        /// <returns>Integer value, 1 on success</returns>
		public int GetPathAndFile(string sFullPath, ref string sPath, ref string ssFile)
		{
			try
			{
				// GUI paths come from file dialogs and are always full, so FileInfo splits them.
				// The file part keeps its leading backslash: "C:\a\b.xml" gives "C:\a" and
				// "\b.xml".
				if (!this.isConsole)
				{
					FileInfo fi = new FileInfo(sFullPath);
					sPath = fi.DirectoryName;
					ssFile = sFullPath.Replace(fi.DirectoryName, "");
				}
				else
				{
					sFullPath = sFullPath.Replace('/', '\\');
					// A console name with no backslash is taken as relative to the current
					// directory. For example, "b.xml" gives the current directory and "b.xml".
					if (sFullPath.IndexOf(@"\") == -1)
					{
						sPath = Environment.CurrentDirectory;
						ssFile = sFullPath;
					}
					else
					{
						sPath = sFullPath.Substring(0, sFullPath.LastIndexOf(@"\"));
						// For "C:\a\b.xml" this gives "C:\a" and "b.xml". Unlike the GUI branch,
						// there is no leading backslash here; the SetIntermediaryFile setter adds
						// it.
						ssFile = sFullPath.Replace(sPath + @"\", "");
					}
				}
				if (ssFile.Length > 0)
				{
                    // set to success only when pssFile has a value, otherwise
                    // return that filename is not set.
					return 1;
				}
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unspecified Intermediary file name to import from!");
				// On failure sPath holds a user message instead of a path, so callers must check
				// the return value before using it.
				sPath = ImpExLibrary.Properties.Resources.msgUnspecFileName;
				return -2;
			}
			catch(Exception exc)
			{
				// just log the error as debug info
				// LOG <--
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "On parsing FullPath=<{0}>: {1}", sFullPath, exc.Message);
				SetError(-30, exc.Message);
				// sPath again carries the error text instead of a path.
				sPath = string.Format(exc.Message);
				return -1;
			}

		}

		/// <summary>
		/// Sets the process parameters and call ConfigureProcess()
		/// </summary>
		/// <param name="bIsConsole">Console or GUI mode</param>
		/// <param name="iAction">The process action: 1 - Import; 2 - Export</param>
		/// <param name="sFilePath">The Intermediary file path, in GUI mode ommited</param>
		/// <param name="iProcessItems">The process action: 1 - RC and RPs; 2 - RP; 3 - RC. Defaults to 1</param>
		/// <param name="sReportPackIds">[RP]The report pack ids to process</param>
		/// <returns>The result of ConfigureProcess()</returns>
		public int SetProcess(bool bIsConsole, int iAction, string sFilePath, int iProcessItems, string sReportPackIds)
		{
			isConsole = bIsConsole;
			m_iAction = iAction;
			// The file, the item choice and the pack list are taken only in console mode. In GUI
			// mode they are chosen on the form.
			if (isConsole && (sFilePath != null))
			{
				m_sFile = sFilePath;
			}
			// Only 1 to 3 are accepted. Any other value leaves the previous m_iProcessItems.
			if (isConsole && iProcessItems > 0 && iProcessItems < 4)
			{
				m_iProcessItems = iProcessItems;
			}
			if (isConsole && (sReportPackIds != null))
			{
				m_sReportPackIds = sReportPackIds;
			}
			m_bIncludeRC = true;
			// In GUI mode, or when no list was given, every installed pack is listed, each
			// followed by ';'. For example, packs "a" and "b" give "a;b;".
			if (!isConsole || sReportPackIds == null)
			{
				m_sReportPackIds = "";
				foreach (string s in Config.ReportPackIds)
				{
					m_sReportPackIds = m_sReportPackIds + s + ";";
				}
			}
			
			return ConfigureProcess();
		}

		/// <summary>
		/// Callback function for COM
		/// </summary>
		/// <param name="sender">The caller..., not in use</param>
		/// <param name="method">The method to be called: SetLanguageId, select or ReportPackSelect</param>
		/// <param name="list">Optional parameters for method:
		/// select:
		/// First param: Integer: pAction
		/// Second param: Intermediary file (if console)
		/// Third param: ProcessItems (if console)
		/// Fourth param *optional*: [RP] semicolo -;- separated report pack id.s
		/// SetLanguageId:
		/// First param: String: pSetLanguageId (sets the Locality, that is base for setting the language)
		/// ReportPackSelect:
		/// OnRequest("ReportPackSelect", 2, RPselectedIDs);  //opens report pack export selection form
		/// arrange string as RPselectedIDs, it is a ';' delimited string: RPselectedIDs=aaa;bbb;ccc;
		/// </param>
		/// <returns>Integer value, 0 = nothing done; -1 = Error; otherwise the result of ConfigureProcess()</returns>
		public int OnRequest(IPlugin sender, string method, params object[] list)
		{
			try
			{
				switch (method)
				{
					case "SetLanguageId":
						if (list.Length>0)
						{
							languageId = (string)list[0];
							resStrings = new ResStrings(true,(string)list[0]);
						}
						break;
					case "select":
						// list[0] is the action. list[1] and list[2] are read in console mode, and
						// a shorter array there throws and returns -1.
						m_iAction = Convert.ToInt32(list[0]);
						if (isConsole && (list[1] != null))
						{
							m_sFile = list[1].ToString();
						}
						if (isConsole && (list[2] != null))
						{
							m_iProcessItems = int.Parse(list[2].ToString());
						}
						if (isConsole && list.Length > 3 && (list[3] != null))
						{
							m_sReportPackIds = list[3].ToString();
						}
						m_bIncludeRC = true;
						// Same rule as SetProcess: without a fourth argument in console mode, all
						// installed packs are used.
						if (!isConsole || list.Length < 4 || list[3] == null)
						{
							m_sReportPackIds = "";
							foreach (string s in Config.ReportPackIds)
							{
								m_sReportPackIds = m_sReportPackIds + s + ";";
							}
						}
				
						return ConfigureProcess();
					case "ReportPackSelect":
						m_iAction = Convert.ToInt32(list[0]);
						m_sReportPackIds = list[1].ToString();
						// A pack selection covers only the given packs and never the RC settings.
						m_bIncludeRC = false;
				
						return ConfigureProcess();
					default:
						break;
				}
				// An unknown method, or "SetLanguageId", returns 0.
				return 0;		
			}
			catch (Exception exc)
			{
				SetError(-30, exc.Message);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
				return -1;
			}
		}

		/// <summary>
		/// Saves the export file
		/// </summary>
		/// <param name="sExportName">The name of the export</param>
		/// <returns>true on success</returns>
		internal bool SaveChanges(string sExportName)
		{
			try
			{
				// Each export name has at most one Export element. An existing one is replaced,
				// not duplicated.
				string szXPath = String.Format("ExportFile/Export[@name='{0}']", sExportName);

				XmlNode xnNew = m_expdoc.SelectSingleNode(szXPath);	// Get the old Export node (for the sExportName)
	
				XmlElement rootNode = m_expdoc.DocumentElement;
		
				if (xnNew == null)
				{										// add node
					// m_elemExport must already have been built by CreateExportProductNode for
					// this export name, or a stale or null element is written.
					rootNode.AppendChild(m_elemExport);
				}
				else
				{											// update node
					rootNode.ReplaceChild(m_elemExport, xnNew);
				}

				// Every save rewrites the whole document to the same file, so earlier exports stay
				// only if they were loaded into m_expdoc.
				m_expdoc.Save(m_sIntPath + m_sIntFile);
				return true;
			}
			catch(Exception exc)
			{
				SetError(-30, exc.Message);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
				return false;
			}
		}
		
		internal XmlNode CreateExportProductNode(string sExportName, string sProductName, string sProductBuild)
		{
			try
			{
			// adding export name in root node
			m_elemExport = m_expdoc.CreateElement("Export");
			m_elemExport.SetAttribute("name", sExportName);
			m_elemExport.SetAttribute("date", DateTime.Now.ToString());
			XmlElement elemProduct = m_expdoc.CreateElement("Product");
            elemProduct.SetAttribute("name", sProductName);
			elemProduct.SetAttribute("build", sProductBuild);
						
			m_elemExport.AppendChild(elemProduct);				

			return elemProduct;
			}
			catch(Exception exc)
			{
				SetError(-30, exc.Message);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
				return null;
			}
		}
		
		internal XmlNode GetExportProductNode(string sExportName, string sProductName)
    {
			try
			{
				string szSelector = String.Format("ExportFile/Export[@name='{0}']/Product[@name='{1}']"
					, sExportName, sProductName);
				
				// Returns null when no matching Export/Product pair exists. A null result can also
				// mean an exception, which is told apart by the error code.
				return m_expdoc.SelectSingleNode(szSelector);
			}
			catch(Exception exc)
			{
				SetError(-30, exc.Message);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
				return null;
			}
    }
		
		/// <summary>
		/// Starts a spinning thread and displays a dialog to indicate that the system is being
		/// synchronized until a mutex can be created and waited on.  If anything fails returns false
		/// and the dialog goes away.
		/// </summary>
		/// <returns></returns>
		private bool GetFileMutex()
		{
			LANDETROLog.LogEntry (LANDETROLogType.gfilogInformation, "GetFileMutex");
			
			// The wait for the shared lock runs on its own thread. This thread keeps pumping
			// messages so the dialog, and the rest of the window, stay responsive meanwhile.
			Thread newThread = new Thread(new ThreadStart(SynchThread));
		    // Gives the thread the chosen language, so any resources it loads match the rest of
		    // the process.
		    newThread.CurrentUICulture = new CultureInfo(this.languageId);
			newThread.Start();

			if (!isConsole)
			{
				m_LoadReportDialog = new LoadReportDialog(true);
				m_LoadReportDialog.StartPosition = FormStartPosition.CenterScreen;
                // In GUI mode the sync thread spins until isDialogShown becomes true.
                // ShowSynchrDialog must therefore lead to that flag being set, or the thread never
                // leaves its first loop.
                impexForm.ShowSynchrDialog(m_LoadReportDialog);
			}
			
			// Polls with a 1 ms sleep and DoEvents instead of blocking on Join, so the calling
			// thread keeps handling UI messages while the sync thread works.
			while (newThread.IsAlive)
			{				
				Thread.Sleep(1);
				Application.DoEvents();
			}	

			// The thread has already stopped by now, so Join only confirms the end before
			// synchResult is read.
			newThread.Join();	//make sure that the thread has ended..

			// synchResult is written only by SynchThread, and its last value decides whether the
			// caller may proceed.
			return synchResult;
		}
				
		// This thread just waits until a mutex is created or dies if one can't be created
		// and an error is registered.  This should always work if on the same machine.
		// From outside we're waiting for the dialog to close or or the synchResult value to
		// be True indicating the mutex is created.  While this thread is running the process
		// is locked and no outside processing can occur. False starts don't matter because 
		// we return instantly when we find a running version but we need to wait until
		// this runs through it's loop before we outprocess.  After each cycle we
		// render all pending UI events so that the application, including this dialog,
		// are responsive.
		private void SynchThread()
		{

			LANDETROLog.LogEntry (LANDETROLogType.gfilogInformation, "SyncThead Starts");
			
			IProgressCallback iProgress = null;
			
			if (!m_bIsConsole)
			{
				//--Since the modal dialog get's displayed later we'll
				// spin until it's created so we can get it's callback interface.
				while (!this.isDialogShown)
				{
					Application.DoEvents();
				}

				// A fallback for when no dialog was made by GetFileMutex. The callback interface
				// below needs an instance either way.
				if (m_LoadReportDialog==null)
				{
					m_LoadReportDialog = new LoadReportDialog(true);
				}

				iProgress = m_LoadReportDialog;

				// Progress calls need a window handle, so the thread waits until the dialog's
				// handle exists.
				while (!m_LoadReportDialog.IsHandleCreated)
				{
					Application.DoEvents();
				}
			}

			bool haveMutex = false;

			try
			{
				// we need to wait until we have the mutex indicating that the
				// other incarnation of ReportCenter is finished with it's work or
				// if the other copy of ReportCenter goes away before we get the mutex.
				LANDETROLog.LogEntry (LANDETROLogType.gfilogInformation, "Attempting to create mutex.");

				if (!m_bIsConsole)
				{
					iProgress.setWindowText(ImpExLibrary.Properties.Resources.syncTitleString); 
					iProgress.SetText(ImpExLibrary.Properties.Resources.syncMessage);
				}

				// The lock name comes from the "GlobalMutex" setting, so every process that reads
				// the same setting contends for the same lock.
				FrameworkSettings mutexSettings = new FrameworkSettings("GlobalMutex");
				string gMutex = mutexSettings.GetValue(0);

				// Any return other than 1 counts as failure. The process aborts at once rather
				// than entering the wait loop.
				if (m_Mutex.createMutex(false, gMutex) != 1)
				{
					LANDETROLog.LogEntry (LANDETROLogType.gfilogInformation, "Error or locked mutex");

                    SetError(-30, ImpExLibrary.Properties.Resources.syncMutexError);

					synchResult = false;
					if (!m_bIsConsole)
					{
						if (iProgress != null)
						{
							iProgress.End();
						}

						m_LoadReportDialog.Close();
					}
					// Clearing the flag resets it for the next run; the spin at the top of this
					// thread waits on it.
					isDialogShown = false;	//thread end loop
					return;
				}

				//Loop increment the progress bar until we get the mutex!
				for (int i=0; i < 20; ++i)
				{
					if (!m_bIsConsole)
					{
						iProgress.Increment(5);
					}
					// Acquisition happens only here. The lock is released in the finally blocks of
					// the import and export routines, not by this thread.
					if (m_Mutex.waitMutex(500, false))
					{
						// We got it
						haveMutex = true;
						LANDETROLog.LogEntry (LANDETROLogType.gfilogInformation, "Having mutex.");
						synchResult = true;
						if (!m_bIsConsole)
						{
							if (iProgress != null)
							{
								iProgress.End();
							}
							m_LoadReportDialog.Close();
						}
						isDialogShown = false;	//thread end loop
						break;
					}
				}
				// All 20 waits timed out. The caller sees synchResult false and stops before
				// touching the file.
				if (!haveMutex)
				{
					LANDETROLog.LogEntry (LANDETROLogType.gfilogInformation, "Aborting synchronization process ...");

                    SetError(-30, ImpExLibrary.Properties.Resources.syncError);
					
					synchResult = false;
					if (!m_bIsConsole)
					{
						if (iProgress != null)
						{
							iProgress.End();
						}
						m_LoadReportDialog.Close();
					}

					isDialogShown = false;	//thread end loop
					return;
				}
			}
			catch(Exception exc)
			{
				SetError(-30, exc.Message);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
				synchResult = false;
				if (!m_bIsConsole)
				{
					if (iProgress != null)
					{
						iProgress.End();
					}
					m_LoadReportDialog.Close();
				}
				
				isDialogShown = false;	//thread end loop
			}
		}

        /// <summary>
        /// Calls the right Report Center dialog sequence
        /// </summary>
        /// <returns>Integer value, 1 = Success (GUI), <0 = Error code, console: the current error code</returns>
		private int ConfigureProcess()
		{
			ImpexConsole iConsole;
			try
			{
				// Resources are rebuilt on each configuration so that a language set later through
				// "SetLanguageId" takes effect.
				resStrings = new ResStrings(true, languageId);
			    impexForm = null;
				iConsole = null;

				if (!isConsole)
				{
					impexForm = new ImpexForm(this, this.m_bIncludeRC, this.m_iAction, resStrings, this.m_sReportPackIds);
				}
				else
				{
					iConsole = new ImpexConsole(this, this.m_bIncludeRC, this.m_iAction, resStrings, this.m_sReportPackIds);
				}
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Action={0},isConsole={1}", m_iAction, isConsole);
					
				if (!isConsole)
				{
					// disable the log for the ProgressBar
					if (m_ProcessForm != null)
					{                        
						// A ProcessForm left from an earlier run has its hover handlers turned off
						// before a new one replaces it.
						m_ProcessForm.disableMouse_HoverLabel_Events();
					}

					if (impexForm.ShowDialog() == DialogResult.OK) 
					{
                        #region Main process action
						m_iAction = impexForm.getIAction();
						// 1 includes RC and empties the pack list. 2 drops RC and keeps the packs.
						// Any other value leaves both as configured.
						switch (impexForm.GetProcessItems)
						{
							case 1:
								m_bIncludeRC = true;
								m_sReportPackIds = "";
								break;
							case 2:
								m_bIncludeRC = false;
								break;
						}

						// The form must exist before the worker starts, because the GUI import and
						// export routines write to it.
						m_ProcessForm = new ProcessForm(this.m_iAction, resStrings, this);

						Thread newThread;
						// this will start Import/Export Thread
						newThread = new Thread(new ThreadStart(StartProcess));
						newThread.Name = "ImpexThread";
					    newThread.CurrentUICulture = new CultureInfo(languageId);
						// As a background thread, the worker cannot keep the process alive once
						// the UI closes.
						newThread.IsBackground = true;
						newThread.Start();
						// Blocks the UI thread modally while the worker runs StartProcess.
						m_ProcessForm.ShowDialog();

                        #endregion
					
						// In GUI mode this method returns 1 whatever the result. Errors are
						// reported through the message and getCurrentErrorCode.
						ShowErrorMessage(resStrings);
					}
				}
				else 
				{
					if (iConsole.ok())
					{
						#region Main process action

						// 1 - RC only; 2 - RPs only; 3 - RC and RPs
						{
							switch (m_iProcessItems)
							{
								case 1:
									m_bIncludeRC = true;
									m_sReportPackIds = "";
									break;
								case 2:
									m_bIncludeRC = false;
									break;
							}
						}
						Thread newThread;
						// this will start Import/Export Thread
						newThread = new Thread(new ThreadStart(StartProcess));
						newThread.Name = "ImpexThread";
					    newThread.CurrentUICulture = new CultureInfo(languageId);
						newThread.IsBackground = true;
						newThread.Start();
						// Console mode runs the same worker but waits for it, so the error code
						// returned below is final.
						newThread.Join();

						#endregion
					}
					else if (m_iErrorCode == 0)
					{
						SetError(-30, m_sFile);
					}
					ShowErrorMessage(resStrings);

					// Console mode returns the error code (0 on success) instead of 1.
					return m_iErrorCode;
				}
				return 1;
			}
			catch(Exception exc)
			{
				SetError(-30, exc.Message);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
				// -3 marks a failure in this method itself; the stored code is -30.
				return -3;
			}
		}

		/// <summary>
		/// Calls a Message box with the desired Error / Success message
		/// </summary>
		/// <param name="resStrings">The current resource object</param>
		private void ShowErrorMessage(ResStrings resStrings)
		{
			try
			{
				string sKeyword="";
				string sRestart = "";
				MessageBoxIcon icon = MessageBoxIcon.Error;
              
				// Only import adds the restart hint to the message.
				if (m_iAction == 1)
				{
					sKeyword = resStrings.GetString("IDS_Prefix_Import");
					sRestart="\r\n" + resStrings.GetString("IDS_Restart");
				}
				else
				{
					sKeyword = resStrings.GetString("IDS_Prefix_Export");
				}
				switch (m_iErrorCode)
				{
					case 0: // SUCCESS
						// Skipped packs leave the error code at 0, so they are reported through
						// their own message. Without any success, that is reported as a settings
						// error.
						if (nodesSkipped == true)
						{
							if (this.isAnySuccess == true)
							{
								m_sMsg = string.Format(resStrings.GetString("IDS_Ready_Skipped"), sKeyword, m_sIntPath, m_sIntFile, sRestart );
							}
							else
							{
								m_sMsg = ImpExLibrary.Properties.Resources.msgSettingsErr;
							}
						}
						else if(this.isAnySuccess == true || m_iAction == 2)
						{
							m_sMsg = string.Format(resStrings.GetString("IDS_Ready"), sKeyword, m_sIntPath, m_sIntFile, sRestart);
						}
						else
						{
							m_sMsg = ImpExLibrary.Properties.Resources.msgSettingsErr;
						}
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "sKeyword " + sKeyword + " m_sIntPath " + m_sIntPath + " sRestart" + sRestart);
						icon = MessageBoxIcon.Information;
						break;
					case -6: // Newer report center
						m_sMsg = string.Format(resStrings.GetString("IDS_Error_NewerRC"));
						break;
					case -7: //Newer report pack
						m_sMsg = string.Format(resStrings.GetString("IDS_Error_NewerRP"), m_sExtendedInfo);
						break;
					case -10:
					case -12:
						m_sMsg = string.Format(resStrings.GetString("IDS_Error_NoImportNode"), m_sExtendedInfo);
						break;
					case -9:
					case -11:
					case -8:
					case -13:
					case -14:
					case -15:
					case -16:
					case -17:
					case -18:
					case -19:
						m_sMsg = resStrings.GetString("IDS_Error_Internal") + m_iErrorCode;
						break;
					case -20:
					case -21:
					case -22:
					case -23:
					case -24:
					case -25:
					case -26:
					case -27:
					case -28:
					case -29:
						m_sMsg = resStrings.GetString("IDS_Error_Internal") + m_iErrorCode;
						break;
					default:
						// Unlisted codes, including -30 used throughout this class, append the
						// extended info to the message.
						m_sMsg = resStrings.GetString("IDS_Error_Internal") + m_iErrorCode + " " + m_sExtendedInfo;
						break;
				}
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, m_sMsg);
				// A message box appears only after a successful GUI import. Other results are left
				// in m_sMsg for getResultMessage.
				if (m_iErrorCode == 0 && m_iAction == 1 && !isConsole)
				{
					MessageBox.Show(m_sMsg, @"Northwind ReportCenter", MessageBoxButtons.OK, icon);
				}
			}
			catch(Exception exc)
			{
				SetError(-30, exc.Message);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
			}
		}

		/// <summary>
		/// Opens the saved XML file and fill in the XML document member
		/// </summary>
		/// <returns>true when the file is ready to be used</returns>
		private bool OpenIntermediaryFile()
		{
			try
			{
				// The path and file are joined with no separator because m_sIntFile always carries
				// its own leading backslash. For example, "C:\Exports" + "\rcexp.xml" gives
				// "C:\Exports\rcexp.xml".
				m_sFile = m_sIntPath + m_sIntFile;
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Opening intermediary file <" + m_sFile + ">");
				// Export never reuses an existing file: both export branches rebuild it from
				// scratch. Only import (action 1) loads an existing file, and import with no file
				// fails here with error -30.
				if (!File.Exists(m_sFile))
				{
					if (m_iAction == 2)
					{
						if (!CreateIntermediaryFile()) return false;
					}
					else
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Intermediary file does not exist: " + m_sFile);
						SetError(-30, m_sFile);
						return false;
					}
				}
				else if (m_iAction == 1)
				{
					m_expdoc.Load(m_sFile);
				}
			    else
				{
					// The file exists but the action is not import, so it is overwritten with a
					// fresh root, which discards earlier exports in it.
					if (!CreateIntermediaryFile()) return false;
				}
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Intermediary file opened successfully.");
				return true;
			}
			catch (Exception exc)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
				SetError(-30, exc.Message);
				return false;
			}
		}

		/// <summary>
		/// Creates the intermediary file with the export root node
		/// </summary>
		/// <returns>true on success</returns>
		private bool CreateIntermediaryFile()
		{
			try
			{
				// Create export file

				// add Export Root Node
				string sFile = m_sIntPath + m_sIntFile;
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Creating intermediary file <" + sFile + ">");

				// Writes only the declaration and the root. Close ends the open ExportFile
				// element, so the file is valid XML.
				XmlTextWriter xw = new XmlTextWriter(sFile, Encoding.UTF8);
				xw.Formatting = Formatting.Indented;
				xw.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
				xw.WriteStartElement("ExportFile");
				xw.Close();

				// The file is reloaded so that m_expdoc starts from the new root before the
				// version attribute is added.
				m_expdoc.Load(sFile);
				XmlElement elemRoot = m_expdoc.DocumentElement;
                // The version is stamped on the root, which identifies the format of this file.
                elemRoot.SetAttribute("version", c_ExportFileVersion);

				m_expdoc.Save(sFile);

				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Intermediary file created successfully.");
				return true;
			}
			catch (Exception exc)
			{
				SetError(-30, exc.Message);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
				return false;
			}
		}
		#region Export Process member routines
        private void StartExportProcess_Console()
		{
			bool haveMutex = false;

			try
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<< Starting the export process >>");

				haveMutex = GetFileMutex();
				if (!haveMutex)
				{
					SetError(-30, "Unable to synchronize with the scheduler...");
					return;
				}
				// RC SETTINGS;////////////////////
				if(m_bIncludeRC)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Exporting <RC35> settings...");
					new ExportReportCenter(this, m_expdoc, resStrings);
					if ( m_iErrorCode < 0)
					{
						// A failed RC export deletes the file and stops, so no partial export is
						// left on disk.
						System.IO.File.Delete(m_sIntPath + m_sIntFile);
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Intermediary file deleted.");
						return;
					}
				}
				// RP SETTINGS;///////////////////
				if( m_sReportPackIds.Length > 0)
				{
					m_ExportRP = new ExportReportPack(this, null, resStrings);
					string[] arrids = m_sReportPackIds.Split(";".ToCharArray());
					foreach (string s in arrids)
					{
						if (s.Length == 0) 
						{
							continue;
						}
						PluginConfig cfg = new PluginConfig(s);
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Exporting <" + s + "> settings...");
						m_ExportRP.ReportPackId = s;
						m_ExportRP.XmlDocExport = m_expdoc;
						m_ExportRP.StartExporting_Console();
						// After a pack fails, the file is deleted but the loop goes on. Later
						// packs are exported into m_expdoc, and SaveChanges may write the file
						// again.
						if ( m_iErrorCode < 0)
						{
							System.IO.File.Delete(m_sIntPath + m_sIntFile);
							LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Intermediary file deleted.");
						}
					}
				}
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<<  Export process is ready.   >>");
			}
			catch(Exception exc)
			{
				SetError(-30, exc.Message);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
			}
			finally
			{
				if (haveMutex)
				{
					try
					{
						m_Mutex.releaseMutex();
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Released the mutex.");
					}
					catch(Exception ex)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to release mutex: " + ex.Message);
					}
				}
				else
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Not having the mutex.");
				}
			}
		}

		private void StartExportProcess_GUI()
		{
			bool haveMutex = false;

			try
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<< 1. Starting the export process >>");

				haveMutex = GetFileMutex();
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<< End get file mutex >>");

				if (!haveMutex)
				{
					SetError(-30, ImpExLibrary.Properties.Resources.msgUnableToSynchronize);

					m_ProcessForm.setMainLabel(false);
					m_ProcessForm.addDebugMessage(0, ImpExLibrary.Properties.Resources.msgSyncScheduler, ImpExLibrary.Properties.Resources.failedStr, ImpExLibrary.Properties.Resources.msgFailedObtMutex);
					return;
				}
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<< Check if RC settings are enabled >>");
				// RC SETTINGS;////////////////////
				if(m_bIncludeRC)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Exporting <RC35> settings...");
					new ExportReportCenter(this, m_expdoc, resStrings, m_ProcessForm);
					if ( m_iErrorCode < 0)
					{
						System.IO.File.Delete(m_sIntPath + m_sIntFile);
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Intermediary file deleted.");
						m_ProcessForm.setMainLabel(false);
						return;
					}
				}
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<< Check if RP settings are enabled >>");
				// RP SETTINGS;///////////////////
				if( m_sReportPackIds.Length >0 )
				{
					m_ExportRP = new ExportReportPack(this, m_ProcessForm, resStrings);
					string[] arrids = m_sReportPackIds.Split(";".ToCharArray());
					foreach (string s in arrids)
					{
						if (s.Length == 0) 
						{
							continue;
						}
						PluginConfig cfg = new PluginConfig(s);
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Exporting <" + s + "> settings...");

						m_ProcessForm.addDebugMessage(0, string.Format(ImpExLibrary.Properties.Resources.msgExportingSet, cfg.ProductName), null, null);
						
						m_ExportRP.ReportPackId = s;
						m_ExportRP.XmlDocExport = m_expdoc;
						m_ExportRP.StartExporting_GUI();
						if ( m_iErrorCode < 0)
						{
							System.IO.File.Delete(m_sIntPath + m_sIntFile);
							LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Intermediary file deleted.");
							m_ProcessForm.addDebugMessage(0, string.Format(ImpExLibrary.Properties.Resources.msgExpSetings, cfg.ProductName), ImpExLibrary.Properties.Resources.failedStr, null);
						}
                        // The success line is added only if the error code is still non-negative
                        // after this pack. Once any pack fails, every later pack also shows as
                        // failed.
                        if (m_iErrorCode >= 0)
                        {
                            m_ProcessForm.addDebugMessage(0, string.Format(ImpExLibrary.Properties.Resources.msgExpSetings, cfg.ProductName), ImpExLibrary.Properties.Resources.successStr, null);
                        }
					}
				}
				
				// The final label reflects the error code only, and the first failure stays set.
				if (m_iErrorCode < 0)
				{
					m_ProcessForm.setMainLabel(false);
				}
				else
				{
					m_ProcessForm.setMainLabel(true);
				}
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<<  Export process is ready.   >>");
			}
			catch(Exception exc)
			{
				SetError(-30, exc.Message);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, exc.Message);
			}
			finally
			{
				if (haveMutex)
				{
					try
					{
						m_Mutex.releaseMutex();
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Released the mutex.");
					}
					catch(Exception ex)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to release mutex: " + ex.Message);
					}
				}
				else
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Not having the mutex.");
				}
			}
		}
		#endregion
	}
}
