using System;
using System.Collections;
using System.Windows.Forms;

using CommInterface;
using GarreNo;
using reporterTORLETRA;

/*======================================================================================
 * MODULE     : versionInfo\VersionInfo.cs
 * DESCRIPTION: The common plug-in "VersionInfo": checks for newer builds of the framework
 *              and of each report pack, and shows a pack's builds under Options.
 *======================================================================================*/

namespace versionInfo
{
    /// <summary>
    /// The host calls "CheckOnStartup" with the pack ids on its update thread, then
    /// "RequestBuildsAvailable", and shows the control for the node "plugin:VersionInfo:&lt;pack&gt;".
    /// </summary>
    public class VersionInfo : FrameworkPlugin, IPlugin
    {
        /// <summary>
        /// The control shown under Options.
        /// </summary>
        private VersionInfoControl _PluginControl = null;

        /// <summary>
        /// The language of the strings.
        /// </summary>
        private string languageId = "en";

        /// <summary>
        /// Set by the pack's "ReplyIsEvaluation".
        /// </summary>
        private bool m_bIsEvaluation;

        /// <summary>
        /// Per checked id ("" for the framework, else the pack id): product name, installed
        /// build, newest build found (0 when none was found).
        /// </summary>
        private SortedList m_slBuilds = SortedList.Synchronized(new SortedList());

        UserControl IPlugin.PluginControl
        {
            get
            {
                if (_PluginControl == null)
                    _PluginControl = new VersionInfoControl();
                return _PluginControl;
            }
        }

        /// <summary>
        /// The framework will pass the request to the message subscribers using this method.
        /// </summary>
        /// <param name="sender">The object that is sending the message</param>
        /// <param name="method">The method on the object to invoke</param>
        /// <param name="list">A collection of object parameters associated with the request</param>
        /// <returns>For "CheckOnStartup" the number of newer builds found, else 0</returns>
        public int OnRequest(IPlugin sender, string method, params object[] list)
        {
            try
            {
                switch (method)
                {
                    case "SetLanguageId":
                        languageId = (string)list[0];
                        break;
                    case "CheckOnStartup":
                        // The host passes the string[] of pack ids as the list itself.
                        return CheckOnStartup(list);
                    case "RequestBuildsAvailable":
                        _Framework.SendRequest(this, "MainApp", "ReplyBuildsAvailable", false, GetBuildsAvailable());
                        break;
                    case "ReplyIsEvaluation":
                        m_bIsEvaluation = list[0].ToString() == "Evaluation";
                        break;
                    case "IPlugin":
                        ShowBuilds(list[0].ToString());
                        break;
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
            }
            return 0;
        }

        /// <summary>
        /// Runs the HTTP check for the framework and for each pack.
        /// </summary>
        /// <returns>The number of newer builds found</returns>
        private int CheckOnStartup(object[] packIds)
        {
            int nNewer = 0;
            m_slBuilds.Clear();
            if (CheckBuild("", null))
                nNewer++;
            foreach (object packId in packIds)
            {
                m_bIsEvaluation = false;
                _Framework.SendRequest(this, packId.ToString(), "RequestIsEvaluation", false);
                if (CheckBuild(packId.ToString(), Config.GetReportPackBuild(packId.ToString())))
                    nNewer++;
            }
            return nNewer;
        }

        /// <summary>
        /// Asks the update server for the newest build of the framework (empty id) or of a pack.
        /// </summary>
        /// <returns>True when the newest build found is newer than the installed one</returns>
        private bool CheckBuild(string sId, string sBuildNumber)
        {
            try
            {
                RepBranding branding = sId.Length == 0 ? new RepBranding() : new RepBranding(sId);
                string sName = branding.GetPluginProperty("ProductNameLong");
                CheckUpdateThreadHTTP checkHTTP = new CheckUpdateThreadHTTP();
                checkHTTP.Branding = branding;
                checkHTTP.BuildNumber = sBuildNumber;
                checkHTTP.IsFramework = sId.Length == 0;
                checkHTTP.IsEvaluation = m_bIsEvaluation;
                checkHTTP.OnData += delegate(uint nOldBuildNo, uint nBuildNo, uint lastError)
                {
                    m_slBuilds[sId] = new object[] { sName, nOldBuildNo, nBuildNo };
                };
                checkHTTP.CheckUpdate();
                object[] builds = (object[])m_slBuilds[sId];
                return builds != null && (uint)builds[2] > (uint)builds[1];
            }
            catch (Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Checking <{0}>: {1}", sId, e.Message);
                return false;
            }
        }

        /// <summary>
        /// One line per newer build found, the framework first.
        /// </summary>
        private ArrayList GetBuildsAvailable()
        {
            ArrayList alBuilds = new ArrayList();
            ResStrings res = new ResStrings(true, languageId);
            res.SetModule("VersionInfo");
            foreach (object[] builds in m_slBuilds.Values)
            {
                if ((uint)builds[2] > (uint)builds[1])
                    alBuilds.Add(res.GetFormatedString("IDS_VI_NEWBUILD", builds[0], builds[2], builds[1]));
            }
            return alBuilds;
        }

        /// <summary>
        /// Shows the pack's installed build and the newest build found.
        /// </summary>
        private void ShowBuilds(string sPackId)
        {
            ResStrings res = new ResStrings(true, languageId);
            res.SetModule("VersionInfo");
            object[] builds = (object[])m_slBuilds[sPackId];
            string sNewest = (builds == null || (uint)builds[2] == 0) ? res.GetString("IDS_VI_NONE") : res.GetFormatedString("IDS_VI_NEWEST", builds[2]);
            ((VersionInfoControl)((IPlugin)this).PluginControl).SetText(new PluginConfig(sPackId).ProductName,
                res.GetFormatedString("IDS_VI_INSTALLED", Config.GetReportPackBuild(sPackId)), sNewest);
        }
    }
}
