/*
 * Exposes settings from the static Config class and the last write times of a set of data files.
 * The constructor prefixes the file fields with Config.DataFolder, so the write-time properties
 * read files inside that folder. If that step throws, the error is logged and any field not yet
 * prefixed keeps its leading-backslash name, which Windows resolves from the root of the current
 * drive.
 */
using System;
using System.IO;
using System.Windows.Forms;

//Change of v.3.8
using GarreNo;

namespace reporterTORLETRA
{
	/// <summary>
	/// Summary description for GlobalConfig.
	/// </summary>
	public class GlobalConfig
	{
		/// <summary>
		/// Each name starts with a backslash so that plain concatenation with the data folder
		/// yields a full path; for example, a folder of C:\Data gives C:\Data\toolcfg_rules.xml.
		/// </summary>
		protected string rulesFile = "\\toolcfg_rules.xml";
		protected string foldersFile = "\\toolcfg_folders.xml";
		protected string alertingOptionsFile = "\\toolcfg_alertingoptions.xml";
		protected string defaultOptionsFile = "\\toolcfg_confdefaults.xml";
		protected string licensingFile = "\\toolcfg_licensing.xml";
		protected string loggingOptionsFile = "\\toolcfg_logging.xml";
		protected string monitoringOptionsFile = "\\toolcfg_monitoringoptions.xml";
		protected string storageFile = "\\nsm.dta";
		protected string usersGroupsFile = "\\toolcfg_usersandgroups.xml";
		protected string remoteMonitoringOptionsFile = "\\toolcfg_remotemonitoringoptions.xml";
		protected string schedulingFile = "\\toolcfg_scheduler.xml";	

        public bool Debug
        {
            get
            {
                // Pass-through to Config; nothing is cached here.
                return Config.Debug;
            }
        }

		public string HomeFolder
		{
			get
			{return Config.HomeFolder;}
		}

		public string DataFolder
		{
			get
			{return Config.DataFolder;}
		}

		public string DebugFolder
		{
			get
			{return Config.DebugFolder;}
		}

		public string GeneralFolder
		{
			get
			{return Config.GeneralFolder;}
		}

		/// <summary>
		/// Returns application's registry key.
		/// </summary>
		public string RegistryConfig	
		{
			get
			{
				return Config.RegistryConfig;
			}
		}	

		public long LastRulesWriteTime	
		{
			get
			{
				// Ticks turns the DateTime into a long that grows with later writes, so a caller
				// can compare two readings to see whether the file changed.
				return (File.GetLastWriteTime(rulesFile).Ticks);
			}
		}	

		public long LastFoldersWriteTime	
		{
			get
			{
				return (File.GetLastWriteTime(foldersFile).Ticks);
			}
		}	

		public long LastAlertingOptionsWriteTime	
		{
			get	
			{
                return (File.GetLastWriteTime(alertingOptionsFile).Ticks);
            }
		}	

		public long LastDefaultOptionsWriteTime	
		{
			get
			{
				return (File.GetLastWriteTime(defaultOptionsFile).Ticks);
			}
		}	

		public long LastUsersGroupsWriteTime	
		{
			get
			{
				return (File.GetLastWriteTime(usersGroupsFile).Ticks);
			}
		}	

		public long LastLicensingWriteTime	
		{
			get
			{
				return (File.GetLastWriteTime(licensingFile).Ticks);
			}
		}	

		public long LastLoggingOptionsWriteTime	
		{
			get
			{
				return (File.GetLastWriteTime(loggingOptionsFile).Ticks);
			}
		}	

		public long LastMonitoringOptionsWriteTime	
		{
			get
			{
				return (File.GetLastWriteTime(monitoringOptionsFile).Ticks);
			}
		}	

		public long LastRemoteMonitoringOptionsWriteTime	
		{
			get
			{
				return (File.GetLastWriteTime(remoteMonitoringOptionsFile).Ticks);
			}
		}	

		public long LastStorageWriteTime
		{
			get
			{
				return (File.GetLastWriteTime(storageFile).Ticks);
			}
		}

		public string BuildNumber
		{
			get
			{
				return Config.Build;
			}
		}

        public GlobalConfig()
        {

            try
            {
                //Revision: Code cleanUp - Removed cryptic "\\" characters
                rulesFile = Config.DataFolder + rulesFile;
                // Fields are prefixed one by one in this order, so an exception partway through
                // leaves the remaining ones unprefixed.
                foldersFile = Config.DataFolder + foldersFile;
                alertingOptionsFile = Config.DataFolder + alertingOptionsFile;
                defaultOptionsFile = Config.DataFolder + defaultOptionsFile;
                licensingFile = Config.DataFolder + licensingFile;
                loggingOptionsFile = Config.DataFolder + loggingOptionsFile;
                monitoringOptionsFile = Config.DataFolder + monitoringOptionsFile;
                storageFile = Config.DataFolder + storageFile;
                usersGroupsFile = Config.DataFolder + usersGroupsFile;
                remoteMonitoringOptionsFile = Config.DataFolder + remoteMonitoringOptionsFile;
            }
            catch (System.Exception e)
            {
                // The failure is logged and swallowed, so the object is still constructed.
                LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "GlobalConfig()...ctor: " + e.Message);
            }
		}
	}
}
