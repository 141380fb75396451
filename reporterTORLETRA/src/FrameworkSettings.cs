/*
 * Loads the framework settings XML file into one in-memory document and reads or writes a few
 * values in it. The parameterless constructor caches the dock-window and report-caching nodes, and
 * the typed properties convert their text on each read and write strings back. The section
 * constructor instead selects every node under a named section, which GetValue then reads by
 * position. Edits reach disk only through SaveSettings, and failures there and in loading are
 * logged rather than thrown.
 */
using System;
using System.Xml;
using GarreNo;

namespace reporterTORLETRA
{
    /// <summary>
    /// Framework settings
    /// </summary>
    public class FrameworkSettings
    {
        private const string m_xpathDWShow          = "Settings/DockWindow/Show";
        private const string m_xpathDWHeight        = "Settings/DockWindow/Height";
        private const string m_xpathDWWidth         = "Settings/DockWindow/Width";
        private const string m_xpathDWShowPanes     = "Settings/DockWindow/ShowPanes";
        private const string m_xpathRepsCaching     = "Settings/Reports/EnableCaching";
        private const string m_xpathSettings        = "Settings/";

        /// <summary>
        /// Set before either constructor body runs, so both constructors load this path and
        /// SaveSettings writes back to it.
        /// </summary>
        private string m_sFrameSettingsFile = Config.FrameSettingsFile;

        private XmlDocument m_xmlDoc;
        private XmlNode     m_xmlDWShow;
        private XmlNode     m_xmlDWHeight;
        private XmlNode     m_xmlDWWidth;
        private XmlNode     m_xmlDWShowPanes;
        private XmlNode     m_xmlRepsCaching;
        private XmlNodeList m_xmlList;

        #region Public Properties
        public bool DockWindowShow
        {
            // Convert.ToBoolean accepts "True" or "False" in any case, and the setter writes
            // "True" or "False", so written values read back unchanged.
            get{ return System.Convert.ToBoolean(m_xmlDWShow.InnerText);}
            set{ m_xmlDWShow.InnerText = value.ToString();}
        }
        public int  DockWindowHeight
        {
            // Text that is not an integer makes Convert.ToInt32 throw FormatException straight to
            // the caller, because the property has no try block.
            get{ return System.Convert.ToInt32(m_xmlDWHeight.InnerText);}
            set{ m_xmlDWHeight.InnerText = value.ToString();}
        }
        public int  DockWindowWidth
        {
            get{ return System.Convert.ToInt32(m_xmlDWWidth.InnerText);}
            set{ m_xmlDWWidth.InnerText = value.ToString();}
        }
        public int  DockWindowShowPanes
        {
            get{ return System.Convert.ToInt32(m_xmlDWShowPanes.InnerText);}
            set{ m_xmlDWShowPanes.InnerText = value.ToString();}
        }
        public bool EnableCaching
        {
            get{ return System.Convert.ToBoolean(m_xmlRepsCaching.InnerText);}
            set{ m_xmlRepsCaching.InnerText = value.ToString();}
        }
        #endregion

        #region Constructors
        public FrameworkSettings()
        {
            try
            {
                m_xmlDoc = new XmlDocument();
                // With no resolver, loading fetches no external resources, such as DTDs, that the
                // file refers to.
                m_xmlDoc.XmlResolver = null;
                m_xmlDoc.Load(m_sFrameSettingsFile);

                // SelectSingleNode returns null when a path is absent, and the matching property
                // then has no node behind it.
                m_xmlDWShow     = m_xmlDoc.SelectSingleNode(m_xpathDWShow); 
                m_xmlDWHeight   = m_xmlDoc.SelectSingleNode(m_xpathDWHeight); 
                m_xmlDWWidth    = m_xmlDoc.SelectSingleNode(m_xpathDWWidth); 
                m_xmlDWShowPanes= m_xmlDoc.SelectSingleNode(m_xpathDWShowPanes);
                m_xmlRepsCaching= m_xmlDoc.SelectSingleNode(m_xpathRepsCaching);
            }
            catch(Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
            }
        }

        public FrameworkSettings(string sSection)
        {
            try
            {
                m_xmlDoc = new XmlDocument();
                m_xmlDoc.XmlResolver = null;
                m_xmlDoc.Load(m_sFrameSettingsFile);

                // For example, "Reports/EnableCaching" becomes "Settings/Reports/EnableCaching",
                // and every match is kept in document order.
                m_xmlList = m_xmlDoc.SelectNodes(m_xpathSettings + sSection); 
            }
            catch(Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
            }        
        }
        #endregion


        #region Public Functions
        public string GetValue(int iIndex)
        {
            try
            {
                // With two matches, GetValue(1) returns the second node's text and GetValue(2)
                // returns null without logging.
                if (iIndex < m_xmlList.Count)
                    return m_xmlList[iIndex].InnerText;

                return null;
            }
            catch(Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
                return null;
            }
        }

        public void SaveSettings()
        {
            try
            {
                m_xmlDoc.Save(m_sFrameSettingsFile);
            }
            catch(Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
            }
        }
        #endregion

    }
}
