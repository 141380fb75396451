/*
 * Exposes a Crystal report viewer as a plug-in by holding one CrystalUserControl that every method
 * forwards to. The control is created lazily, either by the IPlugin.PluginControl getter with the
 * framework or by ConfigureViewerForScheduling with a null framework. LoadReport,
 * LoadScheduledReport and ClearResouces use the control without a null check, so one of those two
 * must run first. SetSQLString, ConfigureViewer and the finalizer skip their work when no control
 * exists. ClearResouces closes and disposes the control and clears the field, so the next
 * PluginControl read builds a fresh one.
 */
using System;
using System.Windows.Forms;

using CommInterface;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using reporterTORLETRA;
using GarreNo;
using ADODB;
using ProgressDialog;

namespace ReportPlugIn
{
	public class ReportPlugInClass : FrameworkPlugin, IPlugin
	{
        private CrystalUserControl _PluginControl;
	    /// <summary>
	    /// Defaults to "en" and is copied into the control only at creation and in the two
	    /// configure methods, so a later change does not reach an existing control until one of
	    /// those runs.
	    /// </summary>
	    private string languageId = "en";
        public string LanguageId 
        {
            set{ languageId = value; }
            get{ return(languageId); }
        }


		public ReportPlugInClass()
		{
		}
		/// <summary>
		/// At finalization this closes the control's report document if a control exists; the
		/// control itself is not disposed here.
		/// </summary>
		~ReportPlugInClass()
		{
            if(_PluginControl!=null)
            {
                _PluginControl.CloseReportDocument();
            }
		}

        /// <summary>
        /// Throws if no control has been created yet; otherwise it returns the integer from the
        /// control's own LoadReport.
        /// </summary>
        public int LoadReport(string p_strFileName, string p_strConnectionString, string strSQL,string[] saConditions, IPlugin iPlg,string productID,string[,] paramArray)
		{
            return _PluginControl.LoadReport(p_strFileName,p_strConnectionString,strSQL,saConditions,iPlg,productID,paramArray);            
		}

        System.Windows.Forms.UserControl IPlugin.PluginControl
        {
            get
            {
                // The control is built once and reused, and later reads return the same instance
                // until ClearResouces clears the field.
                if (_PluginControl == null)
                {
                    _PluginControl = new CrystalUserControl(this, _Framework);
                    _PluginControl.LanguageId = LanguageId;
                }
                return _PluginControl;
            }
        }

        public string LoadScheduledReport(string p_strFileName, string p_strConnectionString, string strSQL,
                                           string[] saConditions, IPlugin iPlg, string[,] paramArray,
                                           string scheduledReportId, string ScheduleXmlFile)
        {
            return _PluginControl.LoadScheduledReport(p_strFileName, p_strConnectionString, strSQL, saConditions, iPlg,
                                                   paramArray, scheduledReportId, ScheduleXmlFile);
        }
        /// <summary>
        /// The report document is closed before the control is disposed, and the field is cleared
        /// last so that the getter recreates the control; calling this with no control throws.
        /// </summary>
        public void ClearResouces()
        {
            _PluginControl.CloseReportDocument();
            _PluginControl.Dispose();
            _PluginControl = null;
        }
        public void SetSQLString(string p_strSQL)
        {
            if(_PluginControl != null)
            {
                _PluginControl.SetSQLString(p_strSQL);
            }
        }
        /// <summary>
        /// Passing Report Printer Options for plugin.
        /// 
        /// objRPOptions[0] : Drill down Allowed or not.
        /// objRPOptions[1] : Connection timeout in Seconds.
        /// objRPOptions[2] : Command Timeout in Seconds.
        /// 
        /// </summary>
        /// <param name="res"></param>
        /// <param name="callback"></param>
        /// <param name="objRPOptions"></param>
        public void ConfigureViewer(ResStrings res,IProgressCallback callback,object[] objRPOptions)
        {
            try
            {
                if(_PluginControl != null)
                {
                    _PluginControl.LanguageId = LanguageId;
                    _PluginControl.ResourceStrings = res;                   
                    _PluginControl.ProgressCallback = callback;
                    // Each option is applied only when it is non-null, so a caller can change one
                    // setting alone; for example, {null, 30, null} sets only the connection
                    // timeout, to 30 seconds. The array must hold at least three entries.
                    if (objRPOptions[0] != null)
                    {
                        _PluginControl.EnableDrillDown = Convert.ToBoolean(objRPOptions[0]);
                    }
                    if (objRPOptions[1] != null)
                    {
                        _PluginControl.ConnectionTimeout = Convert.ToInt32(objRPOptions[1]);
                    }
                    if (objRPOptions[2] != null)
                    {
                        _PluginControl.CommandTimeout = Convert.ToInt32(objRPOptions[2]);
                    }
           
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a short array or a value that Convert cannot parse, is
                // logged by its message and swallowed, and settings assigned before the failure
                // stay in place.
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
            }
        }
        /// <summary>
        /// Passing Report Printer Options for plugin.
        /// 
        /// objRPOptions[0] : Connection timeout in Seconds.
        /// objRPOptions[1] : Command Timeout in Seconds.
        /// 
        /// </summary>
        /// <param name="res"></param>
        /// <param name="objRPOptions"></param>
        public void ConfigureViewerForScheduling(ResStrings res, object[] objRPOptions)
        {
            try
            {
                // Unlike the PluginControl getter, this creates the control with a null framework
                // reference.
                if (_PluginControl == null)
                {
                    _PluginControl = new CrystalUserControl(this, null);
                }
                    _PluginControl.LanguageId = LanguageId;

                    _PluginControl.ResourceStrings = res; 
                 

                    // The indices differ from ConfigureViewer: there is no drill-down entry, so
                    // [0] is the connection timeout and [1] the command timeout, and no progress
                    // callback is set.
                    if (objRPOptions[0] != null)
                    {
                        _PluginControl.ConnectionTimeout = Convert.ToInt32(objRPOptions[0]);
                    }
                    if (objRPOptions[1] != null)
                    {
                        _PluginControl.CommandTimeout = Convert.ToInt32(objRPOptions[1]);
                    }
        
            }catch(Exception ex)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
            }

        }
    }
}
