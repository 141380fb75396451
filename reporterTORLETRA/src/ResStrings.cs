/*
 * Loads an XML file of strings grouped by module and looks them up by module id and string id.
 * Each constructor chooses the file differently: the configured pattern with no suffix, the
 * pattern with "_" plus a language code, or a path the caller supplies. SetModule must run before
 * GetString or GetFormatedString, because both search only inside the module node it stores.
 * Missing files, bad ids and lookup errors are logged, and lookups then return an empty string
 * instead of throwing.
 */
using System;
using System.Xml;
using GarreNo;
using System.IO;

namespace reporterTORLETRA
{
    /// <summary>
    /// ResStrings
    /// Summary: This class functions are in charge of loading and
    /// obtaining strings from XML file containing all modules strings.
    /// </summary>
    public class ResStrings : IResStrings
    {
        #region Constructors and Private Variables
        public ResStrings()
        {
            try
            {
                // Config.ModuleStringsFile is a format pattern, and an empty suffix selects the
                // default-language file.
                string sModuleStringsFile = string.Format(Config.ModuleStringsFile, "");

                // Check Object State
                if (File.Exists(sModuleStringsFile) == false)
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "File not founds: <{0}>", sModuleStringsFile);
                else
                {

                    doc = new XmlDocument();
                    doc.XmlResolver = null;
                    // When the file is missing, doc stays null; SetModule then throws on it, logs
                    // the error and leaves the module unset.
                    doc.Load(sModuleStringsFile);
                }
            }
            catch(Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "ResStrings()" + e.Message);
            }
        }

        /// <summary>
        /// ResStrings(bool, string) constructor
        /// </summary>
        /// <param name="localizable">Means if it's user language independent</param>
        /// <param name="languageId">Language ISO code</param>
        public ResStrings(bool localizable, string languageId)
        {
            try
            {
                // Build file name
                string sModuleStringsFile = "";

                // The lower-cased compare sends "EN" to the default file too, while "fr" fills the
                // pattern's placeholder with "_fr". A null languageId throws here, is logged, and
                // leaves doc null.
                if (languageId.ToLower() == "en") // Default language
                    sModuleStringsFile = string.Format(Config.ModuleStringsFile, "");
                else                             // Localized
                    sModuleStringsFile = string.Format(Config.ModuleStringsFile, "_"+languageId);

                // Stored before the file check, so the language code is kept even when its file
                // does not exist.
                LanguageId = languageId;

                // Check Object State
                if (File.Exists(sModuleStringsFile) == false)
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "File not found: <{0}>", sModuleStringsFile);
                else
                {
                    doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(sModuleStringsFile);
                }
            }
            catch(Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "ResStrings(true," + languageId + ")" + e.Message);
            }
        }

        /// <summary>
        /// ResStrings(string) Constructor
        /// </summary>
        /// <param name="sModuleStringsFile">File to load strings from</param>
        public ResStrings(string sModuleStringsFile)
        {
            try
            {
                // Formatting lets the caller pass either a pattern with a {0} placeholder or a
                // plain path, which comes through unchanged.
                sModuleStringsFile = string.Format(sModuleStringsFile, "");

                // Check Object State
                if (File.Exists(sModuleStringsFile) == false)
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "File not found: <{0}>", sModuleStringsFile);
                else
                {
                    doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(sModuleStringsFile);
                }
            }
            catch(Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
            }
        }

        /// <summary>
        /// Only the language constructor sets this field, so for the other constructors LanguageId
        /// returns "".
        /// </summary>
        private string languageId = "";

        public string LanguageId
        {
            get { return languageId; }
            set { this.languageId = value; }
        }

        #endregion

        #region Private Variables
        /// <summary>
        /// SetModule writes module and moduleNode together, and GetString reads both, so a lookup
        /// always searches the module that was last set successfully.
        /// </summary>
        protected string        module;
        protected XmlDocument   doc;
        protected XmlNode  moduleNode;
        #endregion
       
        #region Public Functions
        /// <summary>
        /// It sets the current language module
        /// </summary>
        /// <param name="module">Module ID</param>
        public void SetModule(string module)
        {
            try
            {
                if (module == null)
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "ModuleId to set is NULL!");
                    return;
                }

                if (module.Length == 0)
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "ModuleId to set is EMPTY!");
                    return;
                }
                
                string sXPath;
                // For module "main", the query is modulestrings/module[@id="main"].
                sXPath          = "modulestrings/module[@id=" + XPathLiteral(module) + "]";
                moduleNode   = doc.SelectSingleNode(sXPath);
                // Assigned only after the query runs without throwing. If no module matches,
                // moduleNode is null, and GetString's search then throws, is logged, and returns
                // "".
                this.module     = module;
            }
            catch(Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Trying to set ModuleId <{0}>: {1}", module, e.Message);
            }
        }

        /// <summary>
        /// This function returns a combination of strings from
        /// specified language. It returns a formated string.
        /// </summary>
        /// <param name="id">What string(s) to return</param>
        /// <param name="args">Arguments</param>
        /// <returns>The formated String</returns>
        public string GetFormatedString(string id, params object[] args)
        {
            try
            {
                string sValue;
                sValue = GetString(id);

                // Missing or empty strings come back as "" from GetString, so this returns ""
                // without formatting them.
                if (sValue.Length <= 0) return "";

                // If the text uses a placeholder such as {1} but only one argument is passed,
                // Format throws; the catch logs it and returns "".
                return string.Format(sValue, args);
            }
            catch(Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Trying to get StringId <{0}>: {1}", id, e.Message);
                return "";
            }
        }

        /// <summary>
        /// Returns String specified by id
        /// </summary>
        /// <param name="id">String to retrieve</param>
        /// <returns></returns>
        public string GetString(string id)
        {
            try
            {
                // Null checks come first so the Length tests below cannot throw. When both values
                // are null, only the module message is logged.
                if ((module == null) || (id == null))
                {
                    if (module == null) LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "ModuleId is set to NULL!");
                    else                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "The StringId to obtain is NULL!");
                    return "";
                }
                if ((id.Length == 0) || (module.Length == 0))
                {
                    if (module.Length == 0) LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "ModuleId is set to EMPTY!");
                    else                    LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "The StringId to obtain is EMPTY!");
                    return "";
                }

                string sXPath;
                sXPath = "string[@id=" + XPathLiteral(id) + "]";
                // The relative path searches only the current module's children, so the same
                // string id can exist in several modules.
                XmlNode  node     = moduleNode.SelectSingleNode(sXPath);
                if (node == null)
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "StringId <{0}> was not found in ModuleId <{1}>!", id, module);
                    return "";
                }
                
                return node.InnerText;
            }
            catch(Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Trying to get StringId <{0}> from ModuleId <{1}>: {2}", id, module, e.Message);
                return "";
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Builds a quoted XPath string literal for the given value
        /// </summary>
        private static string XPathLiteral(string value)
        {
            // An XPath 1.0 literal cannot escape its own quote character, so the value is wrapped
            // in whichever quote it lacks.
            if (value.IndexOf('"') < 0)
                return "\"" + value + "\"";
            if (value.IndexOf('\'') < 0)
                return "'" + value + "'";
            // When both quote kinds appear, the value is split at each double quote. For example,
            // a"b'c becomes concat("a", '"', "b'c").
            return "concat(\"" + value.Replace("\"", "\", '\"', \"") + "\")";
        }
        #endregion
    }
}
