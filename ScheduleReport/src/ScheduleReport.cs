using reporterTORLETRA;
using CommInterface;
using System.Windows.Forms;
using System;
using Microsoft.Win32;
using GarreNo;
using System.Threading;


namespace ScheduleReport
{
    /// <summary>
    /// Plugin entry point for the scheduled reports view. The view is created lazily, replaced on
    /// Initialize and on "ResetLanguageId", and polled by a timer for update flags.
    /// </summary>
    public class ScheduleReport : FrameworkPlugin, IPlugin
    {
        #region Necessary information for the operation of the machine


        // The object that represents your plugin control on the user interface.
        private ScheduleReportForm _PluginControl = null;
        public object[] m_communicationList;

        #endregion

        #region Necessary implementation of the IPlugin interface

        // The object that represents your plugin control on the user interface.
        UserControl IPlugin.PluginControl
        {
            get
            {
                if (_PluginControl == null)
                {
                    // Created on first access only; later reads return the same view until
                    // Initialize or "ResetLanguageId" replaces it.
                    _PluginControl = new ScheduleReportForm(this);
                    _PluginControl.SetFramework(_Framework);
                    _PluginControl.LanguageId = languageId;
                }
                return _PluginControl;
            }
        }

        // The actions that will appear on the Plugin's toolbar
        ActionsCollection IPlugin.ToolbarActions
        {
            get
            {
                ActionsCollection actions = new ActionsCollection();
                return actions;
            }
        }

        // The actions that will appear on the Plugin's context menu (normally on right
        //  right click item action.)
        ActionsCollection IPlugin.ContextMenuActions
        {
            get
            {
                ActionsCollection actions = new ActionsCollection();
                actions.Add("Properties", "Properties", true, new EventOnAction(EventOnAction_ScheduledReportProperties));
                return actions;
            }
        }

        private string languageId = "en";
        public ScheduleReport()
        {
            AutoResetEvent autoEvent = new AutoResetEvent(false);

            TimerCallback tcb = this.CheckStatus;

            // first tick one second after the launching of the plugin
            TimeSpan ts = new TimeSpan(0, 0, 1);
            // then tick every 250ms
            TimeSpan tsWait = new TimeSpan(0, 0, 0, 0, 250);
            // The timer starts as soon as the plugin is constructed, before any view exists;
            // CheckStatus returns early until the view is assigned.
            m_stateTimer = new System.Threading.Timer(tcb, autoEvent, ts, tsWait);
            LANDETROLog.InitializeLogging();
           
        }

        /// <summary>
        /// The finalizer is the only place the timer is disposed, so it keeps ticking until this
        /// object is collected.
        /// </summary>
        ~ScheduleReport()
        {
            if (m_stateTimer != null)
                m_stateTimer.Dispose();
        }

        void IPlugin.Initialize()
        {
            _PluginControl = new ScheduleReportForm(this);
            _PluginControl.SetFramework(_Framework);
            _PluginControl.LanguageId = languageId;
        }

        #endregion

        #region timer
        private System.Threading.Timer m_stateTimer;

        /// <summary>
        /// Runs on a thread-pool thread every 250ms. Any exception, including a missing registry
        /// key or no write access to the machine hive, is logged at debug level and the tick is
        /// skipped.
        /// </summary>
        public void CheckStatus(Object stateInfo)
        {
            try
            {
                if (null == _PluginControl)
                    return;

                // Closed also when the refresh or the reset throws.
                using (RegistryKey rkPluginInfo = Registry.LocalMachine.OpenSubKey(Config.RegistryConfig, true))
                {
                    if (null != rkPluginInfo)
                    {
                        // A missing value converts to 0, so the refresh only happens when the flag is
                        // exactly 1.
                        if (1 == Convert.ToInt32(rkPluginInfo.GetValue("UpdateScheduled")))
                        {
                            // The refresh is put off while a menu is open or the view holds its mutex.
                            // The flag stays at 1, so a later tick retries.
                            if (!this._PluginControl.isContextMenuOpened() && !this._PluginControl.isSubMenuOpened() && !this._PluginControl.isHavingMutex())
                            {
                                // The list belongs to the view's thread once its window exists.
                                if (this._PluginControl.IsHandleCreated)
                                    this._PluginControl.BeginInvoke(new MethodInvoker(this._PluginControl.RefreshInfo));
                                else
                                    this._PluginControl.RefreshInfo();
                                // The flag is cleared only after the refresh is done or handed to the
                                // view's thread; if that throws, the flag stays set and the refresh is
                                // tried again.
                                rkPluginInfo.SetValue("UpdateScheduled", 0);
                            }
                        }
                    }
                }

            }
            catch (Exception err)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, err.Message);
            }            
        }
        #endregion 

        #region Event Handlers

        
        #region Context menu methods
       
        public void EventOnAction_ScheduledReportProperties(Object sender)
        {
            PropertiesPropertyPage prpProperties = new PropertiesPropertyPage(this.languageId);
            prpProperties.ShowDialog();
            prpProperties.Dispose();
        }

        #endregion

        #endregion Event Handlers    
    
        /// <summary>
        /// The framework will pass the request to the message subscribers using this method.
        /// </summary>
        /// <param name="sender">The object that is sending the message</param>
        /// <param name="method">The method on the object to invoke</param>
        /// <param name="list">A collection of object parameters associated with the request</param> 
        /// <returns>Always 0</returns> 
        public int OnRequest(IPlugin sender, string method, params object[] list)
        {
            // This rebuilds the view from scratch, so any state in the old view is dropped.
            if ("ResetLanguageId" == method && 0 < list.Length)
            {
                this.languageId = ((string)list[0]);
                _PluginControl = new ScheduleReportForm(this);
                _PluginControl.SetFramework(_Framework);
                _PluginControl.LanguageId = languageId;

            }
            if("SetLanguageId" == method && 0 < list.Length)
            {
                this.languageId = ((string)list[0]);
                // A view that exists takes the language now; a later view gets it from this field
                // when it is made.
                if (null != _PluginControl)
                {
                    _PluginControl.LanguageId = languageId;
                }
            }
            if ("setConfigFile" == method)
            {
                m_communicationList = list;
            }

            if ("AddNewScheduledReport" == method)
            {
                this._PluginControl.AddNewScheduledReport();
            }

            // Both requests need at least one argument; an empty list throws here.
            if ("RefreshScheduledList" == method || "SetFilterProductId" == method)
            {
                this._PluginControl.LoadScheduledReports(list[0].ToString(), false, false);
            }

            if ("ShowDefaultOptions" == method || "select" == method)
            {
                PropertiesPropertyPage prpProperties = new PropertiesPropertyPage(this.languageId);
                prpProperties.ShowDialog();
                prpProperties.Dispose();
            }
            return 0;
        }


        public string GetReportEnabled()
        {
            return this._PluginControl.GetReportEnabled();
        }
    }
}
