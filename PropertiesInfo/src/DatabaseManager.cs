using System;
using GarreNo;
using reporterTORLETRA;


namespace PropertiesInfo
{
    /// <summary>
    /// Summary description for DatabaseManager.
    /// </summary>
    public class DatabaseManager
    {

        // Database type Ids
        private const string _MsAccessId      = "DB_MSACCESS";
        private const string _MsSQLServerId   = "DB_MSSQLSERVER";

        // Connection string templates
        private const string _SQLServerConnectionTmpl = "Provider=SQLOLEDB.1;Integrated Security=SSPI;" + "Persist Security Info=False;Initial Catalog={0};Data Source={1};";
        /// <summary>
        /// Placeholders: {0} database name, {1} server, {2} user ID, {3} password.
        /// BuildConnectionString passes its arguments in that order.
        /// </summary>
        private const string _SQLServerConnectionPassTmpl = "Provider=SQLOLEDB.1;" + "Password={3};" + "Persist Security Info=True;User ID={2};" + "Initial Catalog={0};Data Source={1};";
        private const string _AccessConnectionTmpl    = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                                                        "Data Source={0};Persist Security Info=False";

        // Constructed connection string properties
        private string      m_sDatabaseName = "";
        private string      m_sDatabaseType = "";
        private string[]    m_saDbSupport; // array with databuilders supported
        private string      m_sAccessDbPath;
        private string      m_sSqlServerName;
        private bool        m_bSqlAuthentication;
        private string      m_sUsername;
        private string      m_sPassword;
        private PluginConfig m_pluginConfig;

        // Returns the product specific database structure (file)
        public string DbStructureFile
        {
            get { return m_pluginConfig.DBStructureFile; }
        }

        private bool m_bEditDatabaseName = false;

        /// <summary>
        /// Get/Set dabase name
        /// </summary>
        public string DatabaseName 
        {
            get {return m_sDatabaseName;}
            set {m_sDatabaseName = value;}
        }

        /// <summary>
        /// Get/Set Database type (access or MS SQL Server)
        /// </summary>
        public string DatabaseType
        {
            get {return m_sDatabaseType;}
            set {m_sDatabaseType = value;}
        }
        
        /// <summary>
        /// Returns the datasources supported by the system.
        /// </summary>
        public string[] DatabaseSourcesSupport
        {
            get {return m_saDbSupport;}
        }

        /// <summary>
        /// Returns the product name of the system.
        /// </summary>
        public string ProductName
        {
            get {return m_pluginConfig.ProductName;}
        }

        /// <summary>
        /// Returns true if the database name for the datasource should be editable (set by user).
        /// </summary>
        public bool EditDatabaseName
        {
            get {return m_bEditDatabaseName;}
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pc"></param>
        public DatabaseManager(PluginConfig pc)
        {
            // Any failure is logged and skips the remaining steps. Fields not yet set keep their
            // defaults: a null support list, a false edit flag and an empty name.
            try 
            {
                m_pluginConfig = pc;

                // Read supported database types from settings.xml ($Var=...)
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.Load(m_pluginConfig.SettingsXMLFile);
            
                System.Xml.XmlNodeList xnlDatabases = xmlDoc.SelectNodes("PluginConfiguration/Configuration[@Section='DatabaseSupport']/DatabaseType");
                // If no DatabaseType nodes match, m_saDbSupport becomes a zero-length array rather
                // than null.
                if (xnlDatabases == null)
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unspecified database support for <{0}> reportpack!", pc.ProductName);
                }
                else
                {
                    m_saDbSupport = new string[xnlDatabases.Count];
                    int i = 0;
                    foreach(System.Xml.XmlNode xnDatabase in xnlDatabases) 
                    {
                        m_saDbSupport[i++] = xnDatabase.InnerText;
                    }
                }

                // Read global settings file (only EditDatabaseName attribute fetched).
                PluginSettings pluginSettings = new PluginSettings(m_pluginConfig.SettingsDTAFile, null);
                // Only the value 1 makes the name editable; any other value leaves it read-only.
                if (pluginSettings.EditDatabaseName == 1)
                {
                    m_bEditDatabaseName = true;
                }
                else
                {
                    m_bEditDatabaseName = false;
                }

                // Set current database name (fetched from report structure file)
                xmlDoc.Load(m_pluginConfig.DBStructureFile);
                System.Xml.XmlNode xnTables = xmlDoc.SelectSingleNode("tables");
                // If the "tables" element or its "dbname" attribute is missing, this throws, the
                // catch logs it and DatabaseName stays "".
                m_sDatabaseName = xnTables.Attributes["dbname"].Value;
            }
            catch (Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
            }
        }

        /// <summary>
        /// Constructs an Access connection string.
        /// </summary>
        /// <param name="sDatabasePath">Full path to Access database.</param>
        /// <returns></returns>
        public string SetAccess(string sDatabasePath)
        {
            m_sDatabaseType     = _MsAccessId;
            m_sAccessDbPath     = sDatabasePath;
            return BuildConnectionString();
        }

        /// <summary>
        /// Constructs an SQL Server connection string.
        /// </summary>
        /// <param name="sSqlServerName">Name of SQL Server.</param>
        /// <param name="bSqlAuthentication">Set to true if Sql Object Level Authentication (versus Trusted connection)</param>
        /// <param name="sUsername">Name of Sql Server Login account.</param>
        /// <param name="sPassword">Name of Sql Server password.</param>
        /// <returns></returns>
        public string SetSQLServer(string sSqlServerName, bool bSqlAuthentication, string sUsername, string sPassword, string sDatabaseName)
        {
            m_sDatabaseType             = _MsSQLServerId;
            m_sSqlServerName            = sSqlServerName;
            m_bSqlAuthentication        = bSqlAuthentication;
            m_sUsername                 = sUsername;
            m_sPassword                 = sPassword;

            // A null or empty name keeps the name read from the structure file or set by an
            // earlier call.
            if (sDatabaseName != null && sDatabaseName.Length > 0)
            {
                m_sDatabaseName = sDatabaseName;
            }

            return BuildConnectionString();
        }

        public string LoadConnectionString()
        {
            try 
            {
                PluginSettings pluginSettings = new PluginSettings(null, m_pluginConfig.ConnectionStringFile);
                string sConnectionString = pluginSettings.ConnectionString;
                // The check is case-insensitive. Only the Jet provider marks Access; any other
                // string, including an empty one, is treated as SQL Server.
                if (sConnectionString.ToLower().IndexOf("provider=microsoft.jet.oledb.4.0") >= 0)
                {
                    m_sDatabaseType = _MsAccessId;
                }
                else
                {
                    m_sDatabaseType = _MsSQLServerId;
                }

                return sConnectionString;
            }
            catch (Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns false only if writing the settings throws; the error is logged.
        /// </summary>
        public bool SaveConnectionString()
        {
            string sConnectionString = BuildConnectionString();
            try
            {
                PluginSettings pluginSettings = new PluginSettings(null, m_pluginConfig.ConnectionStringFile);
                pluginSettings.ConnectionString   = sConnectionString;
                pluginSettings.SaveConnectionString();
            }
            catch(Exception e) 
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the type id and writes the Data Source value into sDbPath: the file path for
        /// Access, the server name for SQL Server. On failure it returns "" and leaves sDbPath
        /// unchanged.
        /// </summary>
        public string GetDatabaseTypeAndPath(ref String sDbPath)
        {
            string sConnectionString = LoadConnectionString();
            try
            {

                // Guarantees a terminator when Data Source is the last pair. For example,
                // "...;Data Source=srv1" yields "srv1" instead of failing to find ";".
                sConnectionString += ";";
                // Without a Data Source (no connection string saved yet) there is no path.
                if (sConnectionString.ToLower().IndexOf("data source=") < 0)
                {
                    sDbPath = "";
                    return m_sDatabaseType;
                }
                // The position comes from a lowercased copy so any casing of the key matches. The
                // substring is then taken from the original string, so the path keeps its case.
                int nStartIndex     = sConnectionString.ToLower().IndexOf("data source=") + "data source=".Length;
                int nEndIndex       = sConnectionString.IndexOf(";", nStartIndex);
                sDbPath             = sConnectionString.Substring(nStartIndex, nEndIndex - nStartIndex);

                return m_sDatabaseType;
            }
            catch (Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
                return "";
            }
        }

        private string BuildConnectionString()
        {
            // Any type other than the Access id, including the empty default, builds a SQL Server
            // string.
            if (m_sDatabaseType == _MsAccessId)
            {
                return string.Format(_AccessConnectionTmpl, m_sAccessDbPath);
            }
            else
            {
                // SQL authentication puts the user and password in the string; otherwise
                // integrated Windows security (SSPI) is used.
                if (true == m_bSqlAuthentication)
                {
                    return string.Format(_SQLServerConnectionPassTmpl, m_sDatabaseName, m_sSqlServerName, m_sUsername, m_sPassword);
                }
                else
                {
                    return string.Format(_SQLServerConnectionTmpl, m_sDatabaseName, m_sSqlServerName);
                }
            }
        }

    }
}
