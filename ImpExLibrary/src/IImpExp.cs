/*
 * Contract for a report pack's own import/export DLL, which LoadRpDLL finds by interface name and
 * instantiates. The export uses only ExportAdditionalSettings and GetError: a false return means
 * failure, and GetError supplies the code and text passed to the tool.
 */
using System.Xml;
using reporterTORLETRA;

namespace ImpExLibrary
{
	public interface IImpExp
	{
        bool ImportCustomReports(ImpexTool tool, PluginConfig m_plugin, XmlNode m_nodeProduct, string c_CustomSep);
        bool ImportScheduledReports(ImpexTool tool, PluginConfig m_plugin, XmlNode m_nodeProduct);
        bool ImportFavoriteDefaultReports(ImpexTool tool, PluginConfig m_plugin, XmlNode m_nodeProduct);
        bool ImportAdditionalSettings(ImpexTool tool, PluginConfig m_plugin, XmlNode m_nodeProduct, string m_sRPId, object[] extraParams);
        bool ExportAdditionalSettings(XmlDocument m_expdoc, ImpexTool tool, PluginConfig m_plugin, XmlNode m_nodeProduct, string m_sRPId, object[] extraParams);


        int GetError(ref string sExtendedInfo);
        bool WasSkippedNode();
    }
}
