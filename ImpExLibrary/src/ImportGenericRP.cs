/*
 * Imports report pack settings from an export XML into local configuration files: custom report
 * filters go into the plugin data file, favorite flags into the plugin config file, and scheduled
 * reports into the scheduled reports file. Each import method loads its target document and walks
 * the matching Category children of the product node. It skips entries whose parent is missing or
 * whose identity clashes, and saves the document once at the end. Custom report import records
 * every filter id it changes in m_alChangedCustomReps, and scheduled report import reads that list
 * through CheckReportId to re-point parent ids, so custom reports must be imported first on the
 * same instance. Failures are caught inside each method, stored through SetError and read back
 * with GetError, and skipped entries are flagged both on this object and on the ImpexTool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using reporterTORLETRA;
using GarreNo;

namespace ImpExLibrary
{
    /// <summary>
    /// import functions used for all report packages
    /// </summary>
    public class ImportGenericRP : IImpExp
    {
        /// <summary>
        /// Text of the last error, stored by SetError together with m_iErrorCode and handed out by
        /// GetError.
        /// </summary>
        private string m_sExtendedInfo = "";
        /// <summary>
        /// Semicolon-terminated list of custom filter ids, such as "filter1;filter2;". It holds the
        /// ids already in the plugin data file plus every id kept or assigned during the current
        /// import, so two imported reports cannot end up with the same id.
        /// </summary>
        private string m_sCustomIds;
        /// <summary>
        /// Semicolon-terminated list of the toolId values of the tools in the plugin data file. It
        /// is rebuilt on each custom report import and split to check that an imported filter's
        /// tool exists.
        /// </summary>
        private string m_sDefIds;
        /// <summary>
        /// Holds one string per filter id changed by GetNewFilterId, built as old id + c_CustomSep
        /// + numeric suffix. CheckReportId reads it to map a scheduled report's parent to the new
        /// filter id. The custom report imports clear it, so only the latest custom import is
        /// mapped.
        /// </summary>
        private ArrayList m_alChangedCustomReps = new ArrayList();
        /// <summary>
        /// Semicolon-terminated list of the scheduled report ids in the scheduled reports file.
        /// GetScheduleId adds to it as it hands out ids, so ids given out in one run stay unique.
        /// </summary>
        private string m_sSchedIds = "";
        /// <summary>
        /// Last error code stored by SetError. Successful calls do not reset it, so GetError can
        /// return an error left by an earlier call.
        /// </summary>
        private int m_iErrorCode;
        /// <summary>
        /// Separator passed in by the caller of a custom report import. It is used only to build
        /// and parse the m_alChangedCustomReps entries.
        /// </summary>
        private string c_CustomSep;
        /// <summary>
        /// Each import method resets this to false and sets it when an entry is skipped, so
        /// WasSkippedNode describes only the most recent import call.
        /// </summary>
        private bool m_wasNodeSkipped;
        /// <summary>
        /// import custom reports
        /// </summary>
        /// <param name="impExT">ImpexTool object</param>
        /// <param name="m_plugin">PluginConfig object</param>
        /// <param name="m_nodeProduct">product node of xml import file</param>
        /// <param name="customSep">custom char separator to rename the repeated custom reports</param>
        public bool ImportCustomReports(ImpexTool impExT, PluginConfig m_plugin, XmlNode m_nodeProduct, string customSep)
        {
            LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Importing custom reports...");
           
            // Must be stored before GetNewFilterId runs, because each changed-id entry it records
            // embeds this separator.
            c_CustomSep = customSep;
            m_wasNodeSkipped = false;

            // Any exception inside the block is logged and stored as -17. Because the plugin data
            // file is saved only after the loop, a failure leaves the file on disk unchanged.
            try
            {
                //Check build of RP
                if (!CheckRPBuild(m_nodeProduct))
                {
                    // CheckRPBuild has already stored the error code (-7 for a newer build, -17
                    // for a parse failure), so nothing is loaded or written.
                    return false;
                }

                // Relative XPath from the product node. If the import has no custom reports, the
                // loop does nothing and the plugin data file is re-saved unchanged.
                XmlNodeList nodesCustomReports = m_nodeProduct.SelectNodes("Category[@name='CustomReports']/filter");
                XmlElement nodeNewReport;

                //load the plugin data file
                XmlDocument xmlDocPluginData = new XmlDocument();
                // The file is read fresh on every call, so changes saved by an earlier call are
                // seen here.
                xmlDocPluginData.Load(m_plugin.PluginDataFile);

                // Collects the filters under every tool, so id and name clashes are checked across
                // all tools, not only within the target tool.
                XmlNodeList nodeFiltersExistCustom = xmlDocPluginData.SelectNodes("Configuration/Tools/tool/Filters/filter");
                // The name list also starts with ';', so that a name is looked up whole as ";value;".
                string sListOfDefExistFilters = ";";
                // Both lists are rebuilt from the file, and the changed-id list is cleared, so
                // entries from a previous import cannot remap parents in this one.
                m_sCustomIds = "";
                m_alChangedCustomReps.Clear();
                //Create list with custom reports currently in the plugindata file
                foreach (XmlNode nodeFilter in nodeFiltersExistCustom)
                {
                    // A filter with no id or name attribute makes the indexer return null, and
                    // reading .Value then throws, which ends the import with -17.
                    m_sCustomIds += nodeFilter.Attributes["id"].Value + ";";
                    sListOfDefExistFilters += nodeFilter.Attributes["name"].Value + ";";
                }

                XmlNodeList nodeDefReports = xmlDocPluginData.SelectNodes("Configuration/Tools/tool");
                m_sDefIds = "";
                //Create list with standard reports currently in the plugindata file
                foreach (XmlNode nodeDefReport in nodeDefReports)
                {
                    m_sDefIds += nodeDefReport.Attributes["toolId"].Value + ";";
                }

                string filterXMLnote = "Configuration/Tools/tool[@toolId='{0}']/Filters";

                // Because the list ends with ';', Split also yields a trailing empty element.
                string[] arrayToolIds = m_sDefIds.Split(";".ToCharArray());

                //Iterate trough all the custom reports in the xml to be imported
                foreach (XmlNode nodeCustomReport in nodesCustomReports)
                {
                    //get the report id and name
                    string sRepId = nodeCustomReport.Attributes.GetNamedItem("id").Value;
                    string sRepName = nodeCustomReport.Attributes.GetNamedItem("name").Value;

                    bool bIDChanged = false;
                    bool bNameChanged = false;

                    // The id is already taken, so further down the report receives a new id from
                    // GetNewFilterId instead of reusing the existing one.
                    if (m_sCustomIds.IndexOf(sRepId + ";") > -1)
                    {
                        bIDChanged = true;
                    }
                    if (sListOfDefExistFilters.IndexOf(";" + sRepName + ";") > -1)
                    {
                        // When both the id and the name already exist, the report is treated as
                        // already present and nothing is written for it.
                        if (bIDChanged)
                        {
                            LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Custom report <" + sRepId + "> will be not imported due to identical attribute values.");
                            m_wasNodeSkipped = true;
                            impExT.wasSkippedNode = true;
                            impExT.addDebugMessage(2, string.Format(Properties.Resources.errorCustomRpImport, sRepId), "", "");
                            continue;
                        }
                        else
                        {
                            bNameChanged = true;
                            // Example: with the list ";Sales;Sales0;", the name "Sales" becomes
                            // "Sales1", because the numeric suffix starts at 0.
                            sRepName = GetNewFilterName(sListOfDefExistFilters, sRepName);
                            LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Custom report name changed to <" + sRepName + ">");
                        }
                    }

                    //Checks if the Tool to which the custom report belongs exists on the machine into which the import is done
                    bool bParentReportFound = false;
                    // The loop does not break, so every tool id is compared; the result only tells
                    // whether at least one tool id matched.
                    foreach (string strToolId in arrayToolIds)
                    {
                        if (strToolId == nodeCustomReport.Attributes.GetNamedItem("toolId").Value)
                        {
                            bParentReportFound = true;
                        }
                    }
                    // A report whose tool is absent is skipped, but the loop goes on with the
                    // remaining reports, and the method can still return true.
                    if (!bParentReportFound)//If the parent report was not found -> quit importing this report
                    {
                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Custom report <" + sRepId + ">'s parent <" + nodeCustomReport.Attributes["toolId"].Value + "> has not been found. Report will be not imported.");
                        m_wasNodeSkipped = true;
                        impExT.wasSkippedNode = true;
                        impExT.addDebugMessage(2, string.Format(Properties.Resources.errorImportCustomReport, nodeCustomReport.Attributes["name"].Value), "", "");
                        continue;
                    }
                    else
                    {
                        XmlElement nodeTools;
                        // Selects the Filters child of the matching tool. If that tool has no
                        // Filters element, the result is null and AppendChild below throws, which
                        // ends the whole import with -17 and no save.
                        nodeTools = (XmlElement)xmlDocPluginData.SelectSingleNode(String.Format(filterXMLnote, nodeCustomReport.Attributes.GetNamedItem("toolId").Value));
                        // The element is created by the plugin data document so that it can be
                        // appended into that document.
                        nodeNewReport = xmlDocPluginData.CreateElement("filter");

                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Custom report <" + sRepId + ">");

                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Gathering the exported custom report's attributes...");

                        // Copies every attribute exactly as exported, including id, name and
                        // toolId; the id and name are overwritten below only if they were changed.
                        System.Collections.IEnumerator enumAttributes = nodeCustomReport.Attributes.GetEnumerator();
                        while (enumAttributes.MoveNext())
                        {
                            XmlAttribute attributeValue = (XmlAttribute)enumAttributes.Current;
                            nodeNewReport.SetAttribute(attributeValue.Name, attributeValue.Value);
                        }

                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Removing the toolId attribute...");
                        // The new filter is placed under its tool's Filters element below, so the
                        // toolId copied from the import is dropped from it.
                        nodeNewReport.Attributes.RemoveNamedItem("toolId");

                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Update the custom report's <name> if it was modified...");
                        if (bNameChanged)
                        {
                            nodeNewReport.SetAttribute("name", sRepName);
                        }
                        // Records the final name, whether renamed or not, so later reports in the
                        // same import file are checked against it too.
                        sListOfDefExistFilters += sRepName + ";";

                        string sSuffix = "";
                        string sNewRepId;
                        // Only an id that is already taken goes through GetNewFilterId; that call
                        // both records the new id and logs the change in m_alChangedCustomReps.
                        if (bIDChanged)
                        {
                            LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Obtaining new filter Id...");
                            sNewRepId = GetNewFilterId(sRepId, ref sSuffix);
                        }
                        else
                        {
                            sNewRepId = sRepId;
                            // Keeps the exported id and records it, so a later report in the same
                            // file with the same id is given a new one.
                            m_sCustomIds += sRepId + ";";
                        }

                        // The id is empty only when GetNewFilterId caught an exception and stored
                        // -16. Returning here skips the save, so no filter from this call reaches
                        // the file.
                        if (sNewRepId.Length == 0)
                        {
                            return false;
                        }

                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "No errors after obtaining new filter Id...");

                        // The id differs only when bIDChanged was set, because the other path
                        // copies sRepId unchanged.
                        if (sNewRepId != sRepId)
                        {
                            nodeNewReport.SetAttribute("id", sNewRepId);
                            LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "FilterId changed to <" + sNewRepId + ">");
                        }


                        // The child content is copied as XML text after the attributes are set;
                        // setting InnerXml replaces the children but not the attributes.
                        nodeNewReport.InnerXml = nodeCustomReport.InnerXml;

                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Filling in new custom report's inner tabs...");

                        //Insert report filter to plugindata.xml
                        nodeTools.AppendChild(nodeNewReport);

                        // The success message uses the name from the import file, even when the
                        // stored filter was renamed.
                        impExT.addDebugMessage(2, string.Format(Properties.Resources.successImportCustomReports, nodeCustomReport.Attributes["name"].Value), Properties.Resources.successStr, "");
                    }
                }

                // A single save writes all appended filters at once, after the loop over the
                // custom reports is done.
                xmlDocPluginData.Save(m_plugin.PluginDataFile);

                if (m_wasNodeSkipped)
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Custom reports imported successfully, but some reports were skipped.");
                }
                else
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Custom reports imported successfully.");
                }

                // Returns true even when reports were skipped; callers use WasSkippedNode or the
                // ImpexTool flag to tell the difference.
                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
                SetError(-17, ex.Message);
                return false;
            }
        }

       
        /// <summary>
        /// Differs from ImportCustomReports: it checks the build inline (reporting -17 with
        /// errorImport), never compares names, and sends every report through GetNewFilterId. Every
        /// imported filter therefore gets a numeric suffix even when its id is free; for example,
        /// "filter3" becomes "filter30" when that id is unused.
        /// </summary>
        public bool Original_ImportCustomReports(ImpexTool impExT,PluginConfig m_plugin, XmlNode m_nodeProduct, string customSep)
        {
            LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Importing custom reports...");
            
            c_CustomSep = customSep;
            m_wasNodeSkipped = false;
            
            try
            {
                //Check build of RP
                string sExpRPBuild = m_nodeProduct.Attributes["build"].Value;
                // The report pack code is the parent node's name with "_EXPORT" removed; for
                // example, "ABC_EXPORT" gives "ABC".
                string rpCode = m_nodeProduct.ParentNode.Attributes["name"].Value.Replace("_EXPORT", "");
                // Both builds are parsed as int; a missing or non-numeric value throws and is
                // reported as -17 with the exception text.
                if (int.Parse(Config.GetReportPackBuild(rpCode)) < int.Parse(sExpRPBuild))
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "The Report Pack nodes in the xml file to be imported were created with a newer RP build then the currently installed one. Settings for this RP will not be imported.");
                    SetError(-17, Properties.Resources.errorImport);
                    return false;
                }

                XmlNodeList nodesCustomReports = m_nodeProduct.SelectNodes("Category[@name='CustomReports']/filter");
                XmlElement nodeNewReport;

                //load the plugin data file
                XmlDocument xmlDocPluginData = new XmlDocument();
                xmlDocPluginData.Load(m_plugin.PluginDataFile);

                XmlNodeList nodeFiltersExistCustom = xmlDocPluginData.SelectNodes("Configuration/Tools/tool/Filters/filter");

                // Rebuilt from the file, and the changed-id list is cleared, as in
                // ImportCustomReports.
                m_sCustomIds = "";

                m_alChangedCustomReps.Clear();

                //Create list with custom reports currently in the plugindata file
                foreach (XmlNode nodeFilter in nodeFiltersExistCustom)
                {
                    m_sCustomIds += nodeFilter.Attributes["id"].Value + ";";
                }

                XmlNodeList nodeDefReports = xmlDocPluginData.SelectNodes("Configuration/Tools/tool");

                m_sDefIds = "";

                //Create list with standard reports currently in the plugindata file
                foreach (XmlNode nodeDefReport in nodeDefReports)
                {
                    m_sDefIds += nodeDefReport.Attributes["toolId"].Value + ";";
                }


                string filterXMLnote = "Configuration/Tools/tool[@toolId='{0}']/Filters";

                // Splitting the ';'-terminated list leaves a trailing empty entry.
                string[] arrayToolIds = m_sDefIds.Split(";".ToCharArray());

                //Iterate trough all the custom reports in the xml to be imported
                foreach (XmlNode nodeCustomReport in nodesCustomReports)
                {
                    //get the report id and name
                    string sRepId = nodeCustomReport.Attributes.GetNamedItem("id").Value;
                    string sRepName = nodeCustomReport.Attributes.GetNamedItem("name").Value;

                    //Checks if the Tool to which the custom report belongs exists on the machine into which the import is done
                    bool bParentReportFound = false;
                    foreach (string strToolId in arrayToolIds)
                    {
                        if (strToolId == nodeCustomReport.Attributes.GetNamedItem("toolId").Value)
                        {
                            bParentReportFound = true;
                        }
                    }
                    if (!bParentReportFound)//If the parent report was not found -> quit importing this report
                    {
                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Custom report <" + sRepId + ">'s parent <" + nodeCustomReport.Attributes["toolId"].Value + "> has not been found. Report will be not imported.");
                        m_wasNodeSkipped = true;
                        impExT.wasSkippedNode = true;
                        impExT.addDebugMessage(2, string.Format(Properties.Resources.errorReportSkipped, nodeCustomReport.Attributes["name"].Value), "", "");
                        continue;
                    }
                    else
                    {
                        XmlElement nodeTools;
                        // As in ImportCustomReports, a tool without a Filters element gives null
                        // here, and the append below then throws.
                        nodeTools = (XmlElement)xmlDocPluginData.SelectSingleNode(String.Format(filterXMLnote, nodeCustomReport.Attributes.GetNamedItem("toolId").Value));
                        nodeNewReport = xmlDocPluginData.CreateElement("filter");

                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Custom report <" + sRepId + ">");

                        System.Collections.IEnumerator enumAttributes = nodeCustomReport.Attributes.GetEnumerator();
                        while (enumAttributes.MoveNext())
                        {
                            XmlAttribute attributeValue = (XmlAttribute)enumAttributes.Current;
                            nodeNewReport.SetAttribute(attributeValue.Name, attributeValue.Value);
                        }

                        nodeNewReport.Attributes.RemoveNamedItem("toolId");

                        string sSuffix = "";

                        // Runs for every report, so every imported id is extended with digits and
                        // logged in m_alChangedCustomReps for CheckReportId.
                        string sNewRepId = GetNewFilterId(sRepId, ref sSuffix);

                        if (sNewRepId.Length == 0)
                        {
                            return false;
                        }

                        // GetNewFilterId always appends at least one digit, so a non-empty result
                        // never equals sRepId and this branch runs for every imported report.
                        if (sNewRepId != sRepId)
                        {
                            nodeNewReport.SetAttribute("id", sNewRepId);
                            LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "FilterId changed to <" + sNewRepId + ">");
                            // The name gets "_" plus the same suffix as the id; for example,
                            // "Weekly" with suffix 0 becomes "Weekly_0".
                            sRepName = sRepName + "_" + sSuffix;
                            nodeNewReport.SetAttribute("name", sRepName);
                            LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Name changed to <" + sRepName + ">");

                        }
                        nodeNewReport.InnerXml = nodeCustomReport.InnerXml;

                        //Insert report filter to plugindata.xml
                        nodeTools.AppendChild(nodeNewReport);

                        // The success message shows the exported name, not the suffixed one.
                        impExT.addDebugMessage(2, string.Format(Properties.Resources.successImportCustomReports, nodeCustomReport.Attributes["name"].Value), Properties.Resources.successStr, "");
                    }
                }

                // Saved once after all reports; the early return on an empty id skips this save.
                xmlDocPluginData.Save(m_plugin.PluginDataFile);

                if (m_wasNodeSkipped)
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Custom reports imported successfully, but a some reports were skipped.");
                }
                else
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Custom reports imported successfully.");
                }

                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
                SetError(-17, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// import favorite default reports
        /// </summary>
        /// <param name="impExT">ImpexTool object</param>
        /// <param name="m_plugin">PluginConfig object</param>
        /// <param name="m_nodeProduct">product node of import xml file</param>
        public bool ImportFavoriteDefaultReports(ImpexTool impExT, PluginConfig m_plugin, XmlNode m_nodeProduct)
        {
            // Favorite import only changes the plugin config file; it never reads or writes the
            // plugin data file.
            m_wasNodeSkipped = false;

            try
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Importing favorite default reports...");

                // Each DefaultReport element names a tool by its id and name attributes; both are
                // read below.
                XmlNodeList nodesFavReports = m_nodeProduct.SelectNodes("Category[@name='FavoriteDefaultReports']/DefaultReport");
                XmlAttributeCollection nodeAttribCollection;

                XmlDocument xmlDocPluginConfig = new XmlDocument(); //load the plugin config file
                // Note that this is the plugin config file, not the plugin data file used by the
                // other import methods.
                xmlDocPluginConfig.Load(m_plugin.PluginConfigFile);

                // Tools are looked up by their id attribute under ToolsTree; the exported id is
                // placed inside the quoted predicate as is.
                string filterXMLnote = "Configuration/ToolsTree/tool[@id='{0}']";

                //Iterate trough all the favorite reports in the xml to be imported
                foreach (XmlNode nodeFavReport in nodesFavReports)
                {
                    nodeAttribCollection = nodeFavReport.Attributes;

                    // A DefaultReport without an id attribute makes GetNamedItem return null, and
                    // the exception ends the import with -19.
                    XmlNode nodePluginReport = xmlDocPluginConfig.SelectSingleNode(string.Format(filterXMLnote, nodeAttribCollection.GetNamedItem("id").Value));

                    // A favorite whose tool is not installed is skipped and the loop continues, so
                    // the method can still return true.
                    if (nodePluginReport == null)
                    {
                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Favorite default report <" + nodeAttribCollection.GetNamedItem("id").Value + "> was not found!");
                        m_wasNodeSkipped = true;
                        impExT.wasSkippedNode = true;
                        impExT.addDebugMessage(2, string.Format(Properties.Resources.errorImportFavReport, nodeAttribCollection.GetNamedItem("name").Value), "", "");
                    }
                    else
                    {
                        /*Update the Favorites attributes*/

                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Favorite default report <" + nodeAttribCollection.GetNamedItem("id").Value + ">");

                        XmlAttributeCollection nodePluginReportAttList = nodePluginReport.Attributes;

                        // Creates the favorite attribute if it is absent and otherwise overwrites
                        // it. Either way the tool ends up with favorite="1". Tools not named in
                        // the import keep their current value, so this import only ever adds
                        // favorites.
                        if (nodePluginReportAttList.GetNamedItem("favorite") == null)
                        {
                            XmlAttribute nodeAttributes = xmlDocPluginConfig.CreateAttribute("favorite");
                            nodeAttributes.Value = "1";
                            nodePluginReportAttList.Append(nodeAttributes);
                        }
                        else
                        {
                            nodePluginReportAttList.GetNamedItem("favorite").Value = "1";
                        }

                        impExT.addDebugMessage(2, string.Format(Properties.Resources.importFavReport, nodeAttribCollection.GetNamedItem("name").Value), Properties.Resources.successStr, "");
                    }
                }

                // Saved once after the loop; an exception before this point leaves the file on
                // disk unchanged.
                xmlDocPluginConfig.Save(m_plugin.PluginConfigFile);

                if (m_wasNodeSkipped)
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Favorite default reports imported successfully, but some favorite reports were skipped.");
                }
                else
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Favorite default reports imported successfully.");
                }

                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
                SetError(-19, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// import scheduled reports
        /// </summary>
        /// <param name="impExT">ImpexTool object</param>
        /// <param name="m_plugin">PluginConfig object</param>
        /// <param name="m_nodeProduct">product node of import xml file</param>
        public bool ImportScheduledReports(ImpexTool impExT, PluginConfig m_plugin, XmlNode m_nodeProduct)
        {
            // Reads the plugin data file from disk, so filters saved by an earlier
            // ImportCustomReports are visible, and remaps parent ids through
            // m_alChangedCustomReps.
            m_wasNodeSkipped = false;

            try
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Importing scheduled reports...");

                // Each exported scheduled report carries id, parentID and name attributes; a
                // missing one throws and ends the import with -15.
                XmlNodeList nodesSchedReports = m_nodeProduct.SelectNodes("Category[@name='ScheduledReports']/report");
                XmlDocument xmlDocPluginData = new XmlDocument();

                //load the plugin data file
                xmlDocPluginData.Load(m_plugin.PluginDataFile);
                // These two lists come from the plugin data file and serve only to confirm that a
                // scheduled report's parent filter or tool exists.
                XmlNodeList nodesFilter = xmlDocPluginData.SelectNodes("Configuration/Tools/tool/Filters/filter");
                XmlNodeList nodesTool = xmlDocPluginData.SelectNodes("Configuration/Tools/tool");

                XmlDocument xmlDocSchedReports = new XmlDocument(); //load the scheduled reports file
                xmlDocSchedReports.Load(Config.ScheduledReportsFile);
                // Root that new reports are appended to. If it is missing, the first AppendChild
                // throws and the import ends with -15.
                XmlNode rootSchedReports = xmlDocSchedReports.SelectSingleNode("Configuration/Reports");

                m_sSchedIds = "";

                //create arrays for reports with common parentid (only scheduled reports with different parents can be imported - 20051019)
                XmlNodeList nodesExistSchRep = xmlDocSchedReports.SelectNodes("Configuration/Reports/report");

                // Has one row per existing scheduled report: column 0 holds its parentID and
                // column 1 its name. It covers only reports present before this import started.
                string[,] arrSchedReps = new string[nodesExistSchRep.Count, 2];

                for (int i = 0; i < nodesExistSchRep.Count; i++)
                {
                    XmlAttributeCollection nodeAttribCollection = nodesExistSchRep[i].Attributes;

                    // Fills the id list that GetScheduleId uses; an existing report without id,
                    // parentID or name throws here.
                    m_sSchedIds += nodeAttribCollection.GetNamedItem("id").Value + ";";
                    //both parent report id and report name have to be unique for import
                    arrSchedReps[i, 0] = nodeAttribCollection.GetNamedItem("parentID").Value;
                    arrSchedReps[i, 1] = nodeAttribCollection.GetNamedItem("name").Value;
                }

                foreach (XmlNode nodeSchedReport in nodesSchedReports)
                {
                    string sRepId = nodeSchedReport.Attributes.GetNamedItem("id").Value;
                    string sPrntId = nodeSchedReport.Attributes.GetNamedItem("parentID").Value;
                    string sRepName = nodeSchedReport.Attributes.GetNamedItem("name").Value;

                    //because two sched reports may not have the same parentID and name
                    bool bIsNameParentIDDuplicated = false;

                    // A report is skipped only when both its parent, as mapped through this run's
                    // filter id changes, and its name match an existing report. A matching name
                    // under a different parent continues and is renamed further down.
                    for (int i = 0; i < arrSchedReps.GetLength(0); i++)
                    {
                        // CheckReportId runs for every row. If it fails it returns "", which
                        // matches no parentID, so the duplicate check passes and the later call at
                        // sParentId stops the import.
                        if (CheckReportId(sPrntId) == arrSchedReps[i, 0] &&
                            sRepName == arrSchedReps[i, 1])
                        {
                            bIsNameParentIDDuplicated = true;
                            break;
                        }
                    }

                    // The skip message is built from the importScheduledReport resource with the
                    // report id.
                    if (bIsNameParentIDDuplicated)
                    {
                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Scheduled report <" + sRepId + "> will NOT be imported due to duplicate parentID and name.");
                        m_wasNodeSkipped = true;
                        impExT.wasSkippedNode = true;
                        impExT.addDebugMessage(2, string.Format(Properties.Resources.importScheduledReport, sRepId), "", "");
                        continue;
                    }

                    XmlElement nodeReport;
                    // Created by the scheduled reports document so that it can be appended to
                    // rootSchedReports.
                    nodeReport = xmlDocSchedReports.CreateElement("report");

                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Scheduled report <" + sRepId + ">");

                    // Copies every exported attribute first; id, parentID, reportname and name may
                    // then be overwritten below.
                    System.Collections.IEnumerator enumAttributes = nodeSchedReport.Attributes.GetEnumerator();
                    while (enumAttributes.MoveNext())
                    {
                        XmlAttribute attributeValue = (XmlAttribute)enumAttributes.Current;
                        nodeReport.SetAttribute(attributeValue.Name, attributeValue.Value);
                    }

                    // Example: with "sched0;sched1;" already present, an incoming "sched0" is
                    // given "sched2", while an unused id is kept.
                    string sSchedId = GetScheduleId(sRepId);

                    // An empty id means GetScheduleId caught an exception and stored -13.
                    // Returning here skips the save, so no report from this call is written.
                    if (sSchedId.Length == 0) return false;

                    if (sSchedId != sRepId)
                    {
                        nodeReport.SetAttribute("id", sSchedId);
                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "SchedId changed to <" + sSchedId + ">");
                    }

                    // Example: if the custom import changed "filter5" to "filter51", a parentID of
                    // "filter5" becomes "filter51"; an id with no recorded change is returned
                    // unchanged.
                    string sParentId = CheckReportId(sPrntId);

                    // Empty only when CheckReportId caught an exception and stored -14; the method
                    // returns without saving.
                    if (sParentId.Length == 0) return false;

                    // The parent changes only when the custom import renamed the parent filter's
                    // id. The reportname attribute is then refreshed from that filter, which may
                    // also carry a renamed name.
                    if (sParentId != sPrntId)
                    {
                        nodeReport.SetAttribute("parentID", sParentId);
                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "ParentId changed to <" + sParentId + ">");

                        // The remapped filter is expected to exist in the plugin data file saved
                        // by the custom import. If it is not found, nfilter is null, the next line
                        // throws, and the import ends with -15.
                        XmlNode nfilter = xmlDocPluginData.SelectSingleNode("Configuration/Tools/tool/Filters/filter[@id='" + sParentId + "']");
                        string sFilterName = nfilter.Attributes["name"].Value;
                        nodeReport.SetAttribute("reportname", sFilterName);
                    }

                    //Check for any filter/report with the parent report id
                    bool bParentReportFound = false;

                    // The id prefix picks the list: ids starting with "filter" are looked up among
                    // filter ids, and all other ids among tool toolIds.
                    if (sParentId.StartsWith("filter")) //search nodesFilter
                    {
                        foreach (XmlNode nFilter in nodesFilter)
                        {
                            if (nFilter.Attributes["id"].Value == sParentId)
                            {
                                bParentReportFound = true;
                                break;
                            }
                        }
                    }
                    else //search nodesTool
                    {
                        foreach (XmlNode nTool in nodesTool)
                        {
                            if (nTool.Attributes["toolId"].Value == sParentId)
                            {
                                bParentReportFound = true;
                                break;
                            }
                        }
                    }

                    if (!bParentReportFound) //If the parent report was not found -> quit importing this report
                    {
                        // A report whose parent is missing is skipped and the loop continues.
                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "A scheduled report's parent report with id <" + sParentId + "> could not be found. Scheduled report will be not imported.");
                        m_wasNodeSkipped = true;
                        impExT.wasSkippedNode = true;
                        impExT.addDebugMessage(2, string.Format(Properties.Resources.errorImportScheduleRep, sParentId), "", "");
                        continue;
                    }
                    else
                    {
                        // Renames on a name clash with any existing scheduled report, whatever its
                        // parent. Example: with "Daily" and "Daily(1)" present, the first pass
                        // turns "Daily" into "Daily(1)" and then into "Daily(2)". The second pass
                        // finds no match, so "Daily(2)" is used. The suffix always counts from the
                        // bare name.
                        string sCurrReportName = nodeReport.Attributes["name"].Value;
                        bool bFoundDuplicate = true;
                        int iNameSuffix = 1;
                        string sReportNameTemp = sCurrReportName;
                        while (bFoundDuplicate)
                        {
                            bFoundDuplicate = false;
                            foreach (XmlNode nodesExistSRep in nodesExistSchRep)
                            {
                                if (nodesExistSRep.Attributes["name"].Value == sCurrReportName)
                                {
                                    sCurrReportName = sReportNameTemp + "(" + iNameSuffix + ")";
                                    bFoundDuplicate = true;
                                    iNameSuffix = iNameSuffix + 1;
                                }
                            }
                        }
                        // Written back onto the new element after the loop ends with a name that
                        // no longer matches any existing report.
                        nodeReport.Attributes["name"].Value = sCurrReportName;

                        // Copies the schedule's child content as XML text; the attributes set
                        // above stay in place.
                        nodeReport.InnerXml = nodeSchedReport.InnerXml;

                        //Insert scheduled report into the scheduled reports file
                        rootSchedReports.AppendChild(nodeReport);
                        // The success message shows the final, possibly suffixed name.
                        impExT.addDebugMessage(2, string.Format(Properties.Resources.importingSchedRep, nodeReport.Attributes["name"].Value), Properties.Resources.successStr, "");
                    }
                }

                // Saved once after the loop; reports skipped above are absent from the file.
                xmlDocSchedReports.Save(Config.ScheduledReportsFile);

                if (m_wasNodeSkipped)
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Scheduled reports imported successfully, but some scheduled reports were skipped.");
                }
                else
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Scheduled reports imported successfully.");
                }

                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
                SetError(-15, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Same flow as ImportScheduledReports but without the parentID-and-name duplicate check,
        /// so every report whose parent exists is imported and is only renamed on a name clash.
        /// </summary>
        public bool Original_ImportScheduledReports(ImpexTool impExT, PluginConfig m_plugin, XmlNode m_nodeProduct)
        {
            m_wasNodeSkipped = false;

            try
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Importing scheduled reports...");

                XmlNodeList nodesSchedReports = m_nodeProduct.SelectNodes("Category[@name='ScheduledReports']/report");
                XmlDocument xmlDocPluginData = new XmlDocument();

                //load the plugin data file
                xmlDocPluginData.Load(m_plugin.PluginDataFile);
                XmlNodeList nodesFilter = xmlDocPluginData.SelectNodes("Configuration/Tools/tool/Filters/filter");
                XmlNodeList nodesTool = xmlDocPluginData.SelectNodes("Configuration/Tools/tool");

                XmlDocument xmlDocSchedReports = new XmlDocument(); //load the scheduled reports file
                xmlDocSchedReports.Load(Config.ScheduledReportsFile);
                XmlNode rootSchedReports = xmlDocSchedReports.SelectSingleNode("Configuration/Reports");

                m_sSchedIds = "";

                //collect the ids of the scheduled reports already present
                XmlNodeList nodesExistSchRep = xmlDocSchedReports.SelectNodes("Configuration/Reports/report");
                // Only the ids are collected here, for GetScheduleId; no parent/name table is
                // built.
                foreach (XmlNode nodeExistSchRep in nodesExistSchRep)
                {
                    m_sSchedIds += nodeExistSchRep.Attributes.GetNamedItem("id").Value + ";";
                }

                foreach (XmlNode nodeSchedReport in nodesSchedReports)
                {
                    string sRepId = nodeSchedReport.Attributes.GetNamedItem("id").Value;
                    string sParentId = nodeSchedReport.Attributes.GetNamedItem("parentID").Value;

                    XmlElement nodeReport;
                    nodeReport = xmlDocSchedReports.CreateElement("report");

                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Scheduled report <" + sRepId + ">");

                    System.Collections.IEnumerator enumAttributes = nodeSchedReport.Attributes.GetEnumerator();
                    while (enumAttributes.MoveNext())
                    {
                        XmlAttribute attributeValue = (XmlAttribute)enumAttributes.Current;
                        nodeReport.SetAttribute(attributeValue.Name, attributeValue.Value);
                    }

                    string sSchedId = GetScheduleId(sRepId);

                    if (sSchedId.Length == 0) return false;

                    if (sSchedId != sRepId)
                    {
                        nodeReport.SetAttribute("id", sSchedId);
                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "SchedId changed to <" + sSchedId + ">");
                    }

                    // Maps the parent through the ids changed by the most recent custom report
                    // import on this instance.
                    string sNewParentId = CheckReportId(sParentId);

                    if (sNewParentId.Length == 0) return false;

                    if (sNewParentId != sParentId)
                    {
                        nodeReport.SetAttribute("parentID", sNewParentId);
                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "ParentId changed to <" + sNewParentId + ">");

                        // Throws if the remapped filter is missing from the plugin data file,
                        // which ends the import with -15.
                        XmlNode nfilter = xmlDocPluginData.SelectSingleNode("Configuration/Tools/tool/Filters/filter[@id='" + sNewParentId + "']");
                        string sFilterName = nfilter.Attributes["name"].Value;
                        nodeReport.SetAttribute("reportname", sFilterName);
                    }

                    //Check for any filter/report with the parent report id
                    bool bParentReportFound = false;

                    // Filter ids are recognized by their "filter" prefix; any other id is treated
                    // as a tool id.
                    if (sNewParentId.StartsWith("filter")) //search nodesFilter
                    {
                        foreach (XmlNode nFilter in nodesFilter)
                        {
                            if (nFilter.Attributes["id"].Value == sNewParentId)
                            {
                                bParentReportFound = true;
                                break;
                            }
                        }
                    }
                    else //search nodesTool
                    {
                        foreach (XmlNode nTool in nodesTool)
                        {
                            if (nTool.Attributes["toolId"].Value == sNewParentId)
                            {
                                bParentReportFound = true;
                                break;
                            }
                        }
                    }

                    if (!bParentReportFound) //If the parent report was not found -> quit importing this report
                    {
                        LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "A scheduled report's parent report with id <" + sNewParentId + "> could not be found. Scheduled report will be not imported.");
                        m_wasNodeSkipped = true;
                        impExT.wasSkippedNode = true;
                        impExT.addDebugMessage(2, string.Format(Properties.Resources.errorImportScheduleRep, sNewParentId), "", "");
                        continue;
                    }
                    else
                    {
                        // Same numeric-suffix renaming as ImportScheduledReports, checked against
                        // the existing reports only.
                        string sCurrReportName = nodeReport.Attributes["name"].Value;
                        bool bFoundDuplicate = true;
                        int iNameSuffix = 1;
                        string sReportNameTemp = sCurrReportName;
                        while (bFoundDuplicate)
                        {
                            bFoundDuplicate = false;
                            foreach (XmlNode nodesExistSRep in nodesExistSchRep)
                            {
                                if (nodesExistSRep.Attributes["name"].Value == sCurrReportName)
                                {
                                    sCurrReportName = sReportNameTemp + "(" + iNameSuffix + ")";
                                    bFoundDuplicate = true;
                                    iNameSuffix = iNameSuffix + 1;
                                }
                            }
                        }
                        nodeReport.Attributes["name"].Value = sCurrReportName;

                        nodeReport.InnerXml = nodeSchedReport.InnerXml;

                        //Insert scheduled report into the scheduled reports file
                        rootSchedReports.AppendChild(nodeReport);
                        impExT.addDebugMessage(2, string.Format(Properties.Resources.importingSchedRep, nodeReport.Attributes["name"].Value), Properties.Resources.successStr, "");
                    }
                }

                // One save writes all appended scheduled reports at once.
                xmlDocSchedReports.Save(Config.ScheduledReportsFile);

                if (m_wasNodeSkipped)
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Scheduled reports imported successfully, but some scheduled reports were skipped.");
                }
                else
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Scheduled reports imported successfully.");
                }

                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
                SetError(-15, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// import additional report pack specific settings
        /// </summary>
        /// <param name="impExT">ImpexTool object</param>
        /// <param name="m_plugin">PluginConfig object</param>
        /// <param name="m_nodeProduct">product node of import xml file</param>
        /// <param name="m_sRPId">Id of report pack</param>
        /// <param name="extraParams">additional parameters</param>
        public bool ImportAdditionalSettings(ImpexTool impExT, PluginConfig m_plugin, XmlNode m_nodeProduct, string m_sRPId, params object[] extraParams)
        {
            //nothing to do here
            return true;
        }

        /// <summary>
        /// indicates if any node was skipped during import
        /// </summary>
        public bool WasSkippedNode()
        {
            // Reflects only the most recent import call on this instance, since each one resets
            // the flag. The ImpexTool flag, by contrast, is only ever set to true here.
            return m_wasNodeSkipped;
        }

        /// <summary>
        /// export report pack specific settings
        /// </summary>
        /// <param name="m_expdoc">export xml file object</param>
        /// <param name="impExT">ImpexTool object</param>
        /// <param name="m_plugin">PluginConfig object</param>
        /// <param name="m_nodeProduct">product node of import xml file</param>
        /// <param name="m_sRPId">Id of report pack</param>
        /// <param name="extraParams">additional parameters</param>
        public bool ExportAdditionalSettings(XmlDocument m_expdoc, ImpexTool impExT, PluginConfig m_plugin, XmlNode m_nodeProduct, string m_sRPId, params object[] extraParams)
        {
            //nothing to do here
            return true;
        }

        /// <summary>
        /// gets object's last error code and description
        /// </summary>
        /// <param name="sExtendedInfo">last error description</param>
        /// <returns>last error code</returns>
        public int GetError(ref string sExtendedInfo)
        {
            // Both values are whatever the last SetError call stored, from any method of this
            // object. Nothing here clears them.
            sExtendedInfo = m_sExtendedInfo;
            return m_iErrorCode;
        }

        /// <summary>
        /// Returns false, with the error already stored, when the export was made with a higher
        /// build number than the installed report pack. An equal or lower build passes.
        /// </summary>
        private bool CheckRPBuild(XmlNode m_nodeProduct)
        {
            try
            {
                //Check build of RP
                string sExpRPBuild = m_nodeProduct.Attributes["build"].Value;
                // The report pack code is the parent element's name with "_EXPORT" removed, and it
                // is what Config.GetReportPackBuild is asked about.
                string rpCode = m_nodeProduct.ParentNode.Attributes["name"].Value.Replace("_EXPORT", "");
                // A build value that is missing or not numeric throws an exception. That case is
                // reported with -17 and the errorCheckRp text rather than -7.
                if (int.Parse(Config.GetReportPackBuild(rpCode)) < int.Parse(sExpRPBuild))
                {
                    // Example: an installed build of 120 and an exported build of 125 give 120 <
                    // 125, so the settings are refused.
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "The Report Pack nodes in the xml file to be imported were created with a newer RP build then the currently installed one. Settings for this RP will not be imported.");
                    // For this error the extended info holds the report pack code, not a message.
                    SetError(-7, rpCode);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
                // The exception text is wrapped in the errorCheckRp resource string.
                SetError(-17, string.Format(Properties.Resources.errorCheckRp, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Maps a filter id to the id GetNewFilterId gave it during the last custom import, or
        /// returns it unchanged if it was not changed. Example with separator "|": the entry
        /// "filter5|1" matches "filter5", and removing "|" gives "filter51". Returns "" and stores
        /// -14 on an exception.
        /// </summary>
        private string CheckReportId(string sCurrReportId)
        {
            try
            {
                foreach (string sRepIdWIncrem in m_alChangedCustomReps)
                {
                    // Matching on the id followed by the separator keeps "filter1" from matching
                    // an entry that starts with "filter10".
                    if (sRepIdWIncrem.StartsWith(sCurrReportId + c_CustomSep))
                    {
                        // Removing every separator joins the old id and the suffix, which rebuilds
                        // exactly the id produced by GetNewFilterId.
                        return sRepIdWIncrem.Replace(c_CustomSep, "");
                    }
                }
                //if the report was not changed suffix-wise return its real id!
                return sCurrReportId;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
                // The empty return tells callers to abort the import.
                SetError(-14, ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Returns a scheduled report id not yet in m_sSchedIds, and records it. A taken id is
        /// replaced by the first free "sched" + number, counting from 0. Returns "" and stores -13
        /// on an exception.
        /// </summary>
        private string GetScheduleId(string sSchedId)
        {
            try
            {
                // A free id is kept, and like a new one it is added to the list so that later
                // reports in the same run cannot receive it again.
                if (m_sSchedIds.Length == 0)
                {
                    m_sSchedIds += sSchedId + ";";
                    return sSchedId;
                }
                if (m_sSchedIds.IndexOf(sSchedId + ";") == -1)
                {
                    m_sSchedIds += sSchedId + ";";
                    return sSchedId;
                }
                // Example: with "sched0;sched1;" in the list, i tries 0, then 1, and stops at
                // "sched2".
                int i = -1;
                do
                {
                    i += 1;

                    sSchedId = "sched" + i.ToString();
                }
                while (m_sSchedIds.IndexOf(sSchedId + ";") > -1);
                // Recording the generated id means the next taken id in the same run moves on past
                // it.
                m_sSchedIds += sSchedId + ";";
                return sSchedId;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
                SetError(-13, ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Overwrites both the code and the text. Because it is internal, other code in the
        /// assembly can also set them.
        /// </summary>
        internal void SetError(int iErrorCode, string sExtendedInfo)
        {
            m_iErrorCode = iErrorCode;
            m_sExtendedInfo = sExtendedInfo;
        }

        /// <summary>
        /// Returns the original name plus the first number, counting from 0, that makes
        /// ";name&lt;n&gt;;" absent from the list. The result is not added to the list here;
        /// ImportCustomReports appends the final name itself. Returns "" and stores -16 on an
        /// exception.
        /// </summary>
        private string GetNewFilterName(string sListOfFilterNames, string sFilterName)
        {
            try
            {
                int i = -1;

                string sOrgFilterName = sFilterName;

                do
                {
                    i += 1;

                    // Example: the list ";Sales;Sales0;" rejects "Sales0", so the loop stops at
                    // "Sales1".
                    sFilterName = sOrgFilterName + i.ToString();
                }
                while (sListOfFilterNames.IndexOf(";" + sFilterName + ";") > -1);
       

                return sFilterName;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
                SetError(-16, ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Always appends a number, even if the id is free: it returns the first id + n, counting
        /// from 0, not in m_sCustomIds. The new id is recorded in m_sCustomIds and
        /// m_alChangedCustomReps, and sSuffix is set to n. Returns "" and stores -16 on an
        /// exception.
        /// </summary>
        private string GetNewFilterId(string sFilterId, ref string sSuffix)
        {
            try
            {
                int i = -1;

                string sOrgFilterId = sFilterId;

                 do
                {
                    i += 1;

                    // Example: with "filter5;filter50;" in the list, "filter50" is taken, so
                    // "filter51" is returned and sSuffix becomes "1".
                    sFilterId = sOrgFilterId + i.ToString();
                }
                while (m_sCustomIds.IndexOf( sFilterId + ";") > -1);
                // Recording the new id keeps a later clash in the same run from receiving it
                // again.
                m_sCustomIds += sFilterId + ";";
                // Stores the old id, separator and suffix in the form that CheckReportId searches
                // for and joins back into the new id.
                m_alChangedCustomReps.Add(sOrgFilterId + c_CustomSep + i.ToString());
                sSuffix = i.ToString();

                return sFilterId;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
                SetError(-16, ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Like GetNewFilterId, but returns a free id unchanged, and it does not add the id it
        /// returns to m_sCustomIds; only a changed id is logged in m_alChangedCustomReps.
        /// </summary>
        private string GetFilterId(string sFilterId, ref string sSuffix)
        {
            try
            {
                // An empty list means no id can clash, so the id is kept.
                if (m_sCustomIds.Length == 0)
                {
                    return sFilterId;
                }
                if (m_sCustomIds.IndexOf(sFilterId + ";") == -1)
                {
                    return sFilterId;
                }
                int i = -1;

                string sOrgFilterId = sFilterId;

                do
                {
                    i += 1;

                    sFilterId = sOrgFilterId + i.ToString();
                }
                while (m_sCustomIds.IndexOf(sFilterId + ";") > -1);
                // Logs the change in the same old-id + separator + suffix form that CheckReportId
                // parses.
                m_alChangedCustomReps.Add(sOrgFilterId + c_CustomSep + i.ToString());
                sSuffix = i.ToString();

                return sFilterId;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
                SetError(-16, ex.Message);
                return "";
            }
        }
    }
}
