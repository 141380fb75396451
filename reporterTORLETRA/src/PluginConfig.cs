/*
 * Finds a report pack's folder from its plugin id, builds the paths of the pack's data and
 * template files from that folder, and reads the long product name from the settings XML once,
 * during construction. Every path property joins the folder with a fixed relative suffix. So when
 * the id is null or empty, or resolves to an empty path, the folder stays empty and the properties
 * return bare relative paths such as "\Data\settings.dta". Failures are logged rather than thrown,
 * and the error text from reading the product name is kept for GetLastExceptionMessage.
 */
using System;
using System.Xml;


namespace reporterTORLETRA
{
	/// <summary>
	/// Summary description for PluginConfig.
	/// </summary>
	public class PluginConfig
	{
		/// <summary>
		/// Each relative path starts with a backslash because the properties append it straight
		/// onto the folder with no separator.
		/// </summary>
		private string m_sFrameworkFile = @"\Data\pluginFramework.xml";
		private string m_sConnectionStringFile = @"\Data\data.dta";
		private string m_sSettingsDTAFile = @"\Data\settings.dta";
		private string m_sConfigFile = @"\Data\pluginConfig.xml";
		private string m_sDataFile = @"\Data\pluginData.xml";
		private string m_sQueriesFile = @"\Data\pluginQueries.xml";
		private string m_sFiltersFile = @"\Data\queries.xml";
		private string m_sDBStructureFile = @"\Data\pluginDBStruct.xml";
		private string m_sLicensingFile = @"\Data\pluginLicensing.xml";
		private string m_sSettingsXMLFile = @"\Data\pluginSettings.xml";
		private string m_sModuleStringsFile = @"\Data\pluginStrings.xml";

		/// <summary>
		/// Stays empty unless the constructor resolves a non-empty path, and every path property is
		/// built from it.
		/// </summary>
		private string m_sPluginFolder = "";
		private string m_sProductName = "";
		/// <summary>
		/// Set only when reading the product name throws, prefixed with "GetProductName(): ";
		/// otherwise it stays empty.
		/// </summary>
		private string m_sExceptionMessage = "";

		public PluginConfig( string sPluginId )
		{
			if( null == sPluginId )
			{
				GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogWarning, "Unspecified reportpack's pluginId." );
				return;
			}

			if( 0 == sPluginId.Length )
			{
				GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogWarning, "ReportPack's pluginId is empty!" );
				return;
			}

			// The product name is read only once a non-empty folder is found; in every other case
			// ProductName stays empty.
			m_sPluginFolder = Config.GetReportPackPath( sPluginId );
			if( m_sPluginFolder.Length > 0 )
			{
				// Try to retrieve the product name from the pluginSettings.xml file.
				GetProductName( );
				return;
			}

			GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogWarning, "<{0}> reportpack's path was not found!", sPluginId );
		}

		#region Properties
		public string PluginFolder
		{
			get
			{
				return m_sPluginFolder;
			}
		}

		public string TemplatesFolder
		{
			get
			{
				return m_sPluginFolder + @"\Templates";
			}
		}

		public string ImagesFolder
		{
			get
			{
				return m_sPluginFolder + @"\Templates\Images";
			}
		}	

		public string ReportsFolder
		{
			get
			{
				return m_sPluginFolder + @"\Reports";
			}
		}

		public string ConnectionStringFile
		{
			get
			{
				return m_sPluginFolder + m_sConnectionStringFile;
			}
		}

		public string SettingsDTAFile
		{
			get
			{
				return m_sPluginFolder + m_sSettingsDTAFile;
			}
		}
		
		public string SettingsXMLFile
		{
			get
			{
				return m_sPluginFolder + m_sSettingsXMLFile;
			}
		}

		public string PluginFramework
		{
			get
			{
				return m_sPluginFolder + m_sFrameworkFile;
			}
		}

		public string PluginConfigFile
		{
			get
			{
				return m_sPluginFolder + m_sConfigFile;
			}
		}

		public string PluginDataFile
		{
			get
			{
				return m_sPluginFolder + m_sDataFile;
			}
		}

		public string PluginQueriesFile
		{
			get
			{
				return m_sPluginFolder + m_sQueriesFile;
			}
		}

		public string FilterQueriesFile
		{
			get
			{
				return m_sPluginFolder + m_sFiltersFile;
			}
		}

		public string DBStructureFile
		{
			get
			{
				return m_sPluginFolder + m_sDBStructureFile;
			}
		}

		public string LicensingFile
		{
			get
			{
				return m_sPluginFolder + m_sLicensingFile;
			}
		}

		public string ModuleStringsFile
		{
			get
			{
				return m_sPluginFolder + m_sModuleStringsFile;
			}
		}

		public string ProductName
		{
			get
			{
				return m_sProductName;
			}
		}

		public string GetLastExceptionMessage
		{
			get
			{
				return m_sExceptionMessage;
			}
		}
		#endregion

		private void GetProductName()
		{
			try
			{
				string sXPath = @"PluginConfiguration/Configuration[@Section='Branding']/ProductNameLong";

				XmlDocument xmlDocument = new XmlDocument();
				// Loads through SettingsXMLFile, so this must run after m_sPluginFolder is
				// assigned; a missing file or malformed XML ends up in the catch block.
				xmlDocument.Load( SettingsXMLFile );
				
				// If the node is missing, the product name stays empty and no error message is
				// recorded.
				XmlNode xmlProductNode = xmlDocument.SelectSingleNode( sXPath );
				if( null != xmlProductNode )
					m_sProductName = xmlProductNode.InnerText;
			}
			catch( Exception e )
			{
				GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogError, e.Message );
				m_sExceptionMessage = "GetProductName(): " + e.Message;
			}
		}
	}
}
