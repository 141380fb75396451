/*
 * Declares the plugin contract: an implementer supplies a Windows Forms control, loads, validates
 * and saves its data through a reporterTORLETRA.Filter, and builds parameter arrays from either a
 * filter or schedule settings.
 */
using System.ServiceProcess;

using System.Windows.Forms;
using System.Drawing.Printing;

namespace AppPlugin
{
    public interface IEntityPlugin
    {
        System.Windows.Forms.UserControl PluginControl
        {
            get;
        }
        void SaveData(reporterTORLETRA.Filter p_filter);
        bool ValidateData(bool Silent);
        void LoadData(AppPlugIn p_appPlugIn, reporterTORLETRA.Filter p_filter);
        string GetLabel();
        string[,] GetParametersValues(reporterTORLETRA.Filter p_filter, string sRunCondition);
        string[,] GetParametersValues(reporterTORLETRA.ScheduleSettings schedSettings, string sRunCondition, reporterTORLETRA.Filter filter);
        string[] GetDataParam(AppPlugIn p_appPlugIn, reporterTORLETRA.Filter p_filter);
        /// <summary>
        /// Scheduled overload; unlike the filter-only version, it is handed the connection string
        /// and database type directly.
        /// </summary>
        string[] GetDataParam(AppPlugIn p_appPlugIn, reporterTORLETRA.ScheduleSettings p_schedSettings, string p_sConnectionString, string p_sDatabaseType, reporterTORLETRA.Filter filter);
        void ProcessMessage(string p_strMessage, params object[] list);
    }
    public interface ICustomPlugin
    {
        IEntityPlugin PluginControl { get; }
    }
}
