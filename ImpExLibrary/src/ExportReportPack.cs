/*
 * Exports one report pack's settings into an XML document through an ImpexTool. A product node is
 * created first. Custom reports, scheduled reports, favorite default reports and the connection
 * string are then each read from their own file and appended to it as "Category" children. A DLL
 * named in the pack's framework file may add further data, and the node is saved at the end.
 * ReportPackId and XmlDocExport must be set before either StartExporting method runs, since every
 * step reads m_plugin, m_sRPId and m_expdoc. The console and GUI entry points run the same steps
 * in the same order, and the GUI one also reports each step to the ProcessForm.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Text;
using System.Reflection;
using reporterTORLETRA;

namespace ImpExLibrary
{
    public class ExportReportPack
    {
        /// <summary>
        /// Creates and saves the product node and receives the error code of whichever step fails.
        /// </summary>
        private ImpexTool m_Tool;
        private PluginConfig m_plugin;
        private string m_sRPId;
        private string m_sRPBuild;
        private XmlNode m_nodeProduct;
        private XmlDocument m_expdoc;
        /// <summary>
        /// Instance created from the pack's DLL; it is used only while IsPluginLoaded is true.
        /// </summary>
        private IImpExp impExp;        
        private ProcessForm m_ProcessForm;
        private ResStrings m_resStrings;
        /// <summary>
        /// Reset at the start of every LoadRpDLL call and set only when a matching type was
        /// instantiated.
        /// </summary>
        private bool IsPluginLoaded = false;
        /// <summary>
        /// Message of the last failed step, shown by the GUI path in its failure message; only
        /// failures write it, so it is never cleared between steps.
        /// </summary>
        private string currentError = "";
        /// <summary>
        /// Setting the id also builds the PluginConfig and reads the build string, so it must be
        /// set before any export; there is no getter.
        /// </summary>
        internal string ReportPackId
        {
            set
            {
                m_sRPId = value;
                m_plugin = new PluginConfig(m_sRPId);
                m_sRPBuild = Config.GetReportPackBuild(m_sRPId);
            }
        }

        /// <summary>
        /// Every exported element is created in this document, so it has to be the document that
        /// owns the product node, because XmlNode.AppendChild rejects nodes created by another
        /// document.
        /// </summary>
        internal XmlDocument XmlDocExport
        {
            set
            {
                m_expdoc = value;
            }
        }

        /// <summary>
        /// Only the GUI paths touch processForm; the console run passes true to every step, so it
        /// never uses it.
        /// </summary>
        public ExportReportPack(ImpexTool tool, ProcessForm processForm, ResStrings resStrings)
        {
            m_Tool = tool;
            m_ProcessForm = processForm;
            m_resStrings = resStrings;
        }

        /// <summary>
        /// Runs the export steps in a fixed order and stops at the first failing step; the product
        /// node is saved only if every step gets through. Any exception is logged and set as error -30,
        /// so callers learn of failure only through the error code on m_Tool.
        /// </summary>
        public void StartExporting_Console()
        {
            try
            {
                // A load failure is not fatal here; the export goes on without the DLL's extra
                // data.
                LoadRpDLL(true);
      
                if (!IsPluginLoaded)
                {
                    GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogWarning, "Unable to load RP-specific DLL for {0}. RP will be still exported.", m_plugin.ProductName);
                }
                else
                {
                    GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "The RP-specific DLL for {0} was loaded successfully.", m_plugin.ProductName);
                }
                // The node is named by the pack id plus "_EXPORT", so id "X" gives "X_EXPORT", the
                // same name later passed to SaveChanges.
                m_nodeProduct = m_Tool.CreateExportProductNode(m_sRPId + "_EXPORT", m_sRPId, m_sRPBuild);
                if (m_nodeProduct == null)
                {
                    GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, "Failed to create {0}_EXPORT node.", m_sRPId);
                    m_Tool.SetError(-20, "");
                    return;
                }
                if (!ExportCustomReports(true))
                {
                    return;
                }
                if (!ExportScheduledReports(true))
                {
                    return;
                }
                if (!ExportFavoriteDefaultReports(true))
                {
                    return;
                }
                // A false result with emptyDbSettings set means the file exists but its first line
                // is blank, which is only a warning, so the run goes on; a missing file or an
                // exception leaves the flag false and ends the run.
                bool emptyDbSettings = false;
                if (!ExportConnectionString(true, ref emptyDbSettings) && !emptyDbSettings)
                {
                    return;
                }
                // The DLL receives m_nodeProduct after the four categories are appended; on
                // failure the code and text from its GetError become the tool's error.
                if (IsPluginLoaded)
                {
                    GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Exporting additional RP data...");
                    if (!impExp.ExportAdditionalSettings(m_expdoc, m_Tool, m_plugin, m_nodeProduct, m_sRPId, null))
                    {
                        string sExtendedInfo = "";
                        int iError = impExp.GetError(ref sExtendedInfo);
                        m_Tool.SetError(iError, sExtendedInfo);
                        GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, "Failed to export additional RP data.");
                        return;
                    }
                    GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Additional RP data was successfully exported.");
                }
                
                // Reached only when every step passed, or when the connection string alone was
                // blank.
                m_Tool.SaveChanges(m_sRPId + "_EXPORT");
            }
            catch(Exception ex)
            {
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, ex.Message);
                m_Tool.SetError(-30, ex.Message);
            }
        }

        /// <summary>
        /// Same steps in the same order as the console run, with each step's status sent to the
        /// ProcessForm; every failing step is marked with setLastTreeNode(1, 3) and every finished
        /// one with setLastTreeNode(1, 1).
        /// </summary>
        public void StartExporting_GUI()
        {
            m_ProcessForm.setMessage(0, string.Format(m_resStrings.GetFormatedString("IDS_Export_RP", m_plugin.ProductName)));
            LoadRpDLL(false);
            if (!IsPluginLoaded)
            {
                // When LoadRpDLL threw, it already set -29 and posted its own failure message; a
                // zero code means it set no error, for example because no impExpDll property
                // exists, so the failure message is added here instead.
                if (m_Tool.getCurrentErrorCode() == 0)
                {
                    m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.loadRPDLL, ImpExLibrary.Properties.Resources.failedStr, "");
                }
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Unable to load RP-specific DLL for " + m_plugin.ProductName + ". The Report Pack will be still exported.");
                m_ProcessForm.setMessage(1, string.Format(m_resStrings.GetString("IDS_Error_RP_Dll"), m_plugin.ProductName));
                m_ProcessForm.setLastTreeNode(1, 2);
            }
            m_ProcessForm.setLastTreeNode(0, 1);
            if (IsPluginLoaded)
            {
                m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgLoadDll, "success");
            }
            m_nodeProduct = m_Tool.CreateExportProductNode(m_sRPId + "_EXPORT", m_sRPId, m_sRPBuild);
            if (m_nodeProduct == null)
            {
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, "Failed to create {0}_EXPORT node.", m_sRPId);
                m_Tool.SetError(-20, "");
                m_ProcessForm.setLastTreeNode(0, 3);
                m_ProcessForm.addDebugMessage(1, string.Format(ImpExLibrary.Properties.Resources.msgCreateExpNode, m_plugin.ProductName), "");
                return;
            }
            m_ProcessForm.setMessage(1, m_resStrings.GetString("IDS_Export_Custom"));
            m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgExpCustomReports, "");
            if (!ExportCustomReports(false))
            {
                m_ProcessForm.setLastTreeNode(1, 3);
                m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgExpCustomReports, ImpExLibrary.Properties.Resources.failedStr, currentError);
                return;
            }
            m_ProcessForm.setLastTreeNode(1, 1);
            m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgExpCustomReportsFinished, ImpExLibrary.Properties.Resources.successStr);
            m_ProcessForm.setMessage(1, m_resStrings.GetString("IDS_Export_Scheduled"));
            if (!ExportScheduledReports(false))
            {
                m_ProcessForm.setLastTreeNode(1, 3);
                m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgExpSchedSettings, ImpExLibrary.Properties.Resources.failedStr, currentError);
                return;
            }
            m_ProcessForm.setLastTreeNode(1, 1);
            m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgExpSchedReports, ImpExLibrary.Properties.Resources.successStr, "");
            m_ProcessForm.setMessage(1, m_resStrings.GetString("IDS_Export_Favorite"));
            if (!ExportFavoriteDefaultReports(false))
            {
                m_ProcessForm.setLastTreeNode(1, 3);
                m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgExpFavReports, ImpExLibrary.Properties.Resources.failedStr, currentError);
                return;
            }
            m_ProcessForm.setLastTreeNode(1, 1);
            m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgExpFavReports, ImpExLibrary.Properties.Resources.successStr);
            m_ProcessForm.setMessage(1, m_resStrings.GetString("IDS_Export_ConnString"));
            bool emptyDbSettings = false;
            // Unlike the console run, this failure is always shown, but only a blank first line
            // lets the run continue.
            if (!ExportConnectionString(false, ref emptyDbSettings))
            {
                m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgExpConString, ImpExLibrary.Properties.Resources.failedStr, currentError);
                m_ProcessForm.setLastTreeNode(1, 3);
                if (!emptyDbSettings)
                {
                    return;
                }
            }
            else
            {
                m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgExpConString, ImpExLibrary.Properties.Resources.successStr);
                m_ProcessForm.setLastTreeNode(1, 1);
            }
            if (IsPluginLoaded)
            {
                m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgExpRPData, "");
                if (!impExp.ExportAdditionalSettings(m_expdoc, m_Tool, m_plugin, m_nodeProduct, m_sRPId, null))
                {
                    string sExtendedInfo = "";
                    int iError = impExp.GetError(ref sExtendedInfo);
                    m_Tool.SetError(iError, sExtendedInfo);
                    m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgExpRPData, ImpExLibrary.Properties.Resources.failedStr, sExtendedInfo);
                    return;
                }
                m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgExpRPData, ImpExLibrary.Properties.Resources.successStr);
            }
            m_Tool.SaveChanges(m_sRPId + "_EXPORT");
        }
        /// <summary>
        /// Reads the framework XML named by the plugin config and takes the impExpDll property of
        /// the main plugin's first child tool. It loads that file from the plugin folder and
        /// instantiates every public, non-abstract type that implements ImpExLibrary.IImpExp; if
        /// several do, the last one in GetTypes order is kept. For example, folder "dir" and
        /// property "x.dll" give the path "dir\x.dll". An empty or missing property returns with
        /// IsPluginLoaded false and no error set.
        /// </summary>
        private void LoadRpDLL(bool bIsConsole)
        {
            // Cleared first so that a failure here, or a DLL with no matching type, never leaves
            // an earlier load's flag set.
            IsPluginLoaded = false;
            try
            {
                // Load the plugin's specific import/export DLL
                Framework framework = new Framework();
                framework.SetXMLFileName(m_plugin.PluginFramework);
                FxTool mainTool = framework.MainPlugin.GetFirstChildTool();
                string szImpExDll = mainTool.GetProperty("impExpDll");
                if (szImpExDll == null || szImpExDll == "")
                {
                    return;
                }
                string sPath = m_plugin.PluginFolder + "\\" + szImpExDll;
                System.Reflection.Assembly dllImpExp = System.Reflection.Assembly.LoadFrom(sPath);
                // Initialize IImpExp interface
                foreach (Type dllType in dllImpExp.GetTypes())
                {
                    if (dllType.IsPublic && !dllType.IsAbstract)
                    {
                        // The interface name is matched ignoring case. CreateInstance needs a
                        // public parameterless constructor, and any exception it throws lands in
                        // the catch as error -29.
                        Type typeInterface = dllType.GetInterface("ImpExLibrary.IImpExp", true);
                        if (typeInterface != null)
                        {
                            impExp = (IImpExp) Activator.CreateInstance(dllImpExp.GetType(dllType.ToString()));
                            IsPluginLoaded = true;
                        }
                        typeInterface = null;
                    }
                }
            }
            catch(Exception ex)
            {
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, "Error occurred when trying to load RP-specific DLL: " + ex.Message);
                // This catch is the only place in the loader that sets an error code, which is
                // what the GUI caller checks for.
                m_Tool.SetError(-29, ex.Message);
                if (!bIsConsole)
                {
                    m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgLoadDll, ImpExLibrary.Properties.Resources.failedStr, ex.Message);
                }
                currentError = ex.Message;
            }
        }

        /// <summary>
        /// Copies every report in the shared scheduled-reports file whose applicationid equals the
        /// pack id, with all its attributes and inner XML, into a ScheduledReports category. The
        /// category is appended only after the loop, so an exception partway adds nothing from this
        /// step and returns false with error -21. If no report matches, an empty category is still
        /// appended.
        /// </summary>
        private bool ExportScheduledReports(bool bIsConsole)
        {
            XmlElement expnodeschedreports;
            XmlDocument doc;
            try
            {
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Exporting scheduled reports...");
                
                expnodeschedreports = m_expdoc.CreateElement("Category");
                expnodeschedreports.SetAttribute("name", "ScheduledReports");

                doc = new XmlDocument();
                doc.Load(Config.ScheduledReportsFile);
                XmlNodeList oNodeList;
                oNodeList = doc.SelectNodes("Configuration/Reports/report");
                foreach (XmlNode oNode in oNodeList)
                {
                    // The comparison is exact and case-sensitive; applicationid and id must exist
                    // on every report, or the lookup throws and the step fails with -21.
                    if (oNode.Attributes["applicationid"].Value == m_sRPId)
                    {
                        XmlElement exp_node = m_expdoc.CreateElement("report");
                        GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Scheduled report <" + oNode.Attributes["id"].Value + ">");
                        var enumAttributes = oNode.Attributes.GetEnumerator();

                        while (enumAttributes.MoveNext())
                        {
                            XmlAttribute attr = (XmlAttribute)enumAttributes.Current;
                            exp_node.SetAttribute(attr.Name, attr.Value);
                        }

                        // Setting InnerXml re-parses the child markup inside m_expdoc, which
                        // brings the loaded file's child content across documents.
                        exp_node.InnerXml = oNode.InnerXml;
                        expnodeschedreports.AppendChild(exp_node);
                        if (!bIsConsole)
                        {
                            m_ProcessForm.addDebugMessage(2, ImpExLibrary.Properties.Resources.msgExpSchReport + oNode.Attributes["name"].Value + ">.", ImpExLibrary.Properties.Resources.successStr);
                        }
                    }
                }
                m_nodeProduct.AppendChild(expnodeschedreports);
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Scheduled reports were exported and saved successfully.");
                return true;
            }
            catch (Exception ex)
            {
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, ex.Message);
                m_Tool.SetError(-21, ex.Message);
                currentError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Walks every tool in the pack's data file and copies each of its filters into a
        /// CustomReports category as a filter element that also carries the parent tool's toolId.
        /// The category is appended only after all tools are done; any exception returns false with
        /// error -22.
        /// </summary>
        private bool ExportCustomReports(bool bIsConsole)
        {
            XmlElement expnodecustreports;
            XmlDocument doc;
            XmlNodeList oToolsList;
            try
            {
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Exporting custom reports...");
                
                expnodecustreports = m_expdoc.CreateElement("Category");
                expnodecustreports.SetAttribute("name", "CustomReports");

                doc = new XmlDocument();
                doc.Load(m_plugin.PluginDataFile);
                
                oToolsList = doc.SelectNodes("Configuration/Tools/tool");
                foreach (XmlNode oToolsNode in oToolsList)
                {
                    XmlNodeList oNodeList;

                    oNodeList = oToolsNode.SelectNodes("Filters/filter");
                    foreach (XmlNode oNode in oNodeList)
                    {
                        XmlElement exp_node = m_expdoc.CreateElement("filter");
                        GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Custom report <" + oNode.Attributes["id"].Value + ">");

                        // toolId is set before the filter's own attributes are copied, so a filter
                        // with its own toolId replaces the parent's value: tool "A" with filter
                        // toolId "B" exports "B".
                        exp_node.SetAttribute("toolId", oToolsNode.Attributes["toolId"].Value);
                        var enumAttributes = oNode.Attributes.GetEnumerator();
                        while (enumAttributes.MoveNext())
                        {
                            XmlAttribute attr = (XmlAttribute)enumAttributes.Current;
                            exp_node.SetAttribute(attr.Name, attr.Value);
                        }

                        exp_node.InnerXml = oNode.InnerXml;
                        expnodecustreports.AppendChild(exp_node);
                        if (!bIsConsole)
                        {
                            m_ProcessForm.addDebugMessage(2, ImpExLibrary.Properties.Resources.msgExpCustomReport + oNode.Attributes["name"].Value + ">.", ImpExLibrary.Properties.Resources.successStr);
                        }
                    }
                }
                m_nodeProduct.AppendChild(expnodecustreports);
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Custom reports were exported and saved successfully.");
                return true;
            }
            catch (Exception ex)
            {
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, ex.Message);
                m_Tool.SetError(-22, ex.Message);
                currentError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Exports only the id and name of tools in the pack config's ToolsTree whose favorite
        /// attribute is exactly "1"; "0", "true" or a missing attribute are skipped. Any exception
        /// returns false with error -23.
        /// </summary>
        private bool ExportFavoriteDefaultReports(bool bIsConsole)
        {
            XmlElement exp_xmlDefaultReports;
            XmlDocument doc;
            try
            {
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Exporting favorite default reports...");
              
                exp_xmlDefaultReports = m_expdoc.CreateElement("Category");
                exp_xmlDefaultReports.SetAttribute("name", "FavoriteDefaultReports");

                doc = new XmlDocument();
                doc.Load(m_plugin.PluginConfigFile);

                XmlNodeList oNodeList;
                oNodeList = doc.SelectNodes("Configuration/ToolsTree/tool");
                foreach (XmlNode oNode in oNodeList)
                {
                    XmlAttributeCollection oAttributes;
                    oAttributes = oNode.Attributes;

                    // The null check lets tools without a favorite attribute pass; id and name are
                    // read only from favorites, and a favorite lacking either one fails the step.
                    if(oAttributes.GetNamedItem("favorite") != null && (oAttributes.GetNamedItem("favorite").Value == "1"))
                    {
                        XmlElement exp_node = m_expdoc.CreateElement("DefaultReport");
                        exp_node.SetAttribute("id", oAttributes.GetNamedItem("id").Value);
                        exp_node.SetAttribute("name", oAttributes.GetNamedItem("name").Value);

                        GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Favorite default report <" + oAttributes.GetNamedItem("id").Value + ">");

                        exp_xmlDefaultReports.AppendChild(exp_node);
                        if (!bIsConsole)
                        {
                            m_ProcessForm.addDebugMessage(2, string.Format(ImpExLibrary.Properties.Resources.msgExpFavRp, oAttributes.GetNamedItem("name").Value), ImpExLibrary.Properties.Resources.successStr);
                        }
                    }
                }
                m_nodeProduct.AppendChild(exp_xmlDefaultReports);

                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Favorite default reports were exported and saved successfully.");
                return true;
            }
            catch (Exception ex)
            {
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, ex.Message);
                m_Tool.SetError(-23, ex.Message);
                currentError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads only the first line of the connection-string file and stores it as CDATA in a
        /// ConnectionString category. A non-empty line returns true. An empty file or blank line
        /// appends an empty category, sets emptyDbSettings and returns false with no error code. A
        /// missing file sets -24 and an exception sets -25, and both leave the flag untouched.
        /// </summary>
        private bool ExportConnectionString(bool bIsConsole, ref bool emptyDbSettings)
        {
            try
            {
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Exporting connection string...");

                if (File.Exists(m_plugin.ConnectionStringFile))
                {
                    string sLine = null;
                    XmlElement exp_xmlConnectionString = m_expdoc.CreateElement("Category");
                    exp_xmlConnectionString.SetAttribute("name", "ConnectionString");

                    StreamReader sr = new StreamReader(m_plugin.ConnectionStringFile);
                    sLine = sr.ReadLine();
                    if (sLine != null && sLine != "")
                    {
                        // Trailing NUL characters are stripped, so "abc\0\0" becomes "abc", and a
                        // line of only NULs becomes empty and takes the blank branch below.
                        sLine = sLine.TrimEnd(new char[] { '\0' });
                    }
                    sr.Close();
                    if (sLine != null && sLine != "")
                    {
                        // As CDATA, characters such as & or < in the string are written literally
                        // rather than escaped.
                        exp_xmlConnectionString.AppendChild(m_expdoc.CreateCDataSection(sLine));
                        m_nodeProduct.AppendChild(exp_xmlConnectionString);
                    }
                    else
                    {
                        GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Warning: Database connection was not set up for this RP!");
                        if (!bIsConsole)
                        {
                            m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgDBSettings, "", "");
                        }
                        emptyDbSettings = true;
                        // The empty category is still appended, so the exported product carries a
                        // ConnectionString category with no content.
                        m_nodeProduct.AppendChild(exp_xmlConnectionString);
                        return false;
                    }
                    GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "Connection string exported successfully.");
                    return true;
                }
                
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, "Connection string file not found: " + m_plugin.ConnectionStringFile);
                m_Tool.SetError(-24, "");
                currentError = "Connection string file not found.";
                return false;
            }
            catch (Exception ex)
            {
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, ex.Message);
                m_Tool.SetError(-25, ex.Message);
                currentError = ex.Message;
                return false;
            }
        }
    }
}
