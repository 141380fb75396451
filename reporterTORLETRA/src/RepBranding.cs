/*
 * Reads and writes branding values kept as child elements of a Branding configuration section in
 * an XML file loaded at construction. The parameterless constructor uses the reporter's branding
 * file and the other uses a plugin's settings file, each resolving the section under a different
 * root element. SetProperty rewrites the value and saves the file at once.
 */
using System;
using System.Xml;

//Change of v.3.8
using GarreNo;

namespace reporterTORLETRA
{
    #region ReporterBranding
    [System.Runtime.InteropServices.Guid("689A7C30-54A3-4be1-BF68-45EC754E8995")]
    public class RepBranding : IRepBranding
    {
        //Revision: Code cleanUp - Made minor and major changes to make plugin code F-X compliant (v.3.7)
        protected string m_sBrandingFile;
        protected XmlNode m_nodeMain;
        protected XmlDocument m_xmlDoc;

        public RepBranding()
        {
			m_sBrandingFile = Config.BrandingFile;
			m_xmlDoc = new XmlDocument();
			m_xmlDoc.Load(m_sBrandingFile);
			// m_nodeMain stays null when the section is absent, and the getters then return empty
			// strings.
			m_nodeMain = m_xmlDoc.SelectSingleNode("ReporterConfiguration/Configuration[@Section=\"Branding\"]");
		}

		public RepBranding(string sPluginId)
		{
			// The settings file path comes from the plugin's configuration for sPluginId.
			PluginConfig pPluginConfig = new PluginConfig(sPluginId);
			m_sBrandingFile = pPluginConfig.SettingsXMLFile;
			m_xmlDoc =  new XmlDocument();
			m_xmlDoc.Load(m_sBrandingFile);
            m_nodeMain = m_xmlDoc.SelectSingleNode("PluginConfiguration/Configuration[@Section=\"Branding\"]");
        }

        public string GetProperty(string name)
        {
            // Registry is answered from Config and never read from the file.
            if (name.Equals("Registry"))
                return Config.RegistryFramework;

            if (m_nodeMain == null)
            {
                return "";
            }

            XmlNode nodeChild = m_nodeMain.SelectSingleNode(name);
            if (nodeChild == null)
            {
                return "";
            }
            return nodeChild.InnerText;
        }

        /// <summary>
        /// Same lookup as GetProperty, without the Registry shortcut.
        /// </summary>
        public string GetPluginProperty(string name)
        {
            if (m_nodeMain == null)
            {
                return "";
            }

            XmlNode nodeChild = m_nodeMain.SelectSingleNode(name);
            if (nodeChild == null)
            {
                return "";
            }
            return nodeChild.InnerText;
        }

        public void SetProperty(string sName, string sValue)
        {
            {
                // Expects the Branding section to exist, since m_nodeMain is used without a check.
                XmlNode nodeChild = m_nodeMain.SelectSingleNode(sName);

                if (nodeChild == null)
                {
                    nodeChild = m_xmlDoc.CreateNode(XmlNodeType.Element, sName, "");
                }
                // The value is stored as a single CDATA section, replacing earlier content and any
                // attributes.
                nodeChild.RemoveAll();

                XmlNode nodeData = m_xmlDoc.CreateCDataSection(sValue);
                nodeChild.AppendChild(nodeData);
                // For an existing child, AppendChild moves it to the end of the section; a new
                // child is attached here.
                m_nodeMain.AppendChild(nodeChild);
                // Each call saves the whole file immediately.
                m_xmlDoc.Save(m_sBrandingFile);
            }
        }
    }
    #endregion
}
