using System;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using GarreNo;
using System.Windows.Forms;
using AutoCheck2;

using reporterTORLETRA;

/*======================================================================================
 * MODULE     : plversioninfo\CheckUpdateThread.cs
 * DESCRIPTION: This module contains the delegate used by the check update.
 *======================================================================================*/

namespace versionInfo
{
    /// <summary>
    /// Handlers receive the installed build, the available build and the error code, in that order.
    /// </summary>
    public delegate void OnDataDelegate(uint p_nOldBuildNo, uint p_nBuildNo, uint p_lastError);
    
    /// <summary>
    /// Class used to check for updates in HTTP
    /// </summary>
    public class CheckUpdateThreadHTTP
    {
        /// <summary>
        /// OnDataDelegate to check update.
        /// </summary>
        private OnDataDelegate m_onData;

        /// <summary>
        /// The branding
        /// </summary>
        private RepBranding m_branding;

        /// <summary>
        /// The build number
        /// </summary>
        private string m_sBuildNumber;

        /// <summary>
        /// IsEvaluation
        /// </summary>
        private bool m_bIsEvaluation;

        /// <summary>
        /// IsFramework
        /// </summary>
        private bool m_bIsFramework;

        #region public member events
        public event OnDataDelegate OnData
        {
            // Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
            // can't lose a handler.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                m_onData += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                m_onData -= value;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Sets our branding.
        /// </summary>
        public RepBranding Branding
        {
            set
            {
                m_branding = value;
            }
        }

        /// <summary>
        /// The BuildNumber
        /// </summary>
        public string BuildNumber
        {
            set
            {
                m_sBuildNumber = value;
            }
        }

        /// <summary>
        /// The IsEvaluation
        /// </summary>
        public bool IsEvaluation
        {
            set
            {
                m_bIsEvaluation = value;
            }
        }

        /// <summary>
        /// The IsFramework
        /// </summary>
        public bool IsFramework
        {
            set
            {
                m_bIsFramework = value;
            }
        }

        #endregion

        #region Check Update Methods
        /// <summary>
        /// Checks the update using AutoCheckEx.
        /// </summary>
        public void CheckUpdate()
        {
            try
            {
                uint nLastError = 0;
                string sProduct;
                string sProductSignature = "";
                // LCID as a decimal string, for example "1033" for en-US.
                string sCurrLocaleID = Thread.CurrentThread.CurrentUICulture.LCID.ToString();
                uint nBuildNo;
                // Framework mode takes the product-level signature and the build from
                // Config.Build; otherwise the plug-in signature and the BuildNumber string are
                // used.
                if (m_bIsFramework == false)
                {
                    sProductSignature = m_branding.GetPluginProperty("ProductSignature");
                    // Throws on a non-numeric or negative build string; the outer catch then logs
                    // it and no event is raised. A null string converts to 0.
                    nBuildNo = Convert.ToUInt32(m_sBuildNumber);
                }
                else
                {
                    sProductSignature = m_branding.GetProperty("ProductSignature");
                    nBuildNo = Convert.ToUInt32(reporterTORLETRA.Config.Build);
                }

                // Copy taken before nBuildNo is reused for the service reply, so listeners can
                // compare old and new.
                uint nOldBuildNo = nBuildNo;

                //Retrieve the product build currently on the AutoCheck page
                sProduct = AutoCheck2.AutoCheck2.AutoCheckEx(sProductSignature, sCurrLocaleID, nOldBuildNo.ToString(), m_bIsEvaluation,"");

                try
                {
                    // A reply that isn't a valid UInt32 (text, empty, negative or too large) is
                    // logged and reported as build 0, while the error code stays 0.
                    nBuildNo = Convert.ToUInt32(sProduct);
                }
                catch
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "CheckUpdate system returned <{0}>", sProduct);
                    nBuildNo = 0;
                }

                // On this path the error code is always 0, so listeners can only tell a failed
                // lookup by a new build of 0.
                OnDataGenerator(nOldBuildNo, nBuildNo, nLastError);
            }
            catch (Exception e)
            {
                // Every failure, including a bad installed build or a missing branding, ends here;
                // no event is raised for it.
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
            }
        }

        /// <summary>
        /// Raises the OnData event.
        /// </summary>
        /// <param name="p_nOldBuildNo">The old build number.</param>
        /// <param name="p_nBuildNo">The build number.</param>
        /// <param name="p_lastError">The last error.</param>
        public void OnDataGenerator(uint p_nOldBuildNo, uint p_nBuildNo, uint p_lastError)
        {
            // A throwing listener is logged here and stops any later handlers in the invocation
            // list, but never reaches the caller.
            try
            {
                if (m_onData != null)
                {
                    m_onData(p_nOldBuildNo, p_nBuildNo, p_lastError);
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
            }
        }

        #endregion
    }
    
    /// <summary>
    /// Class used to check for updates in FTP
    /// </summary>
    public class CheckUpdateThreadFTP
    {
        /// <summary>
        /// AUTCHK_FTPMODE_PASSIVE
        /// </summary>
        private const int AUTCHK_FTPMODE_PASSIVE = 1;

        /// <summary>
        /// OnDataDelegate to check update.
        /// </summary>
        private OnDataDelegate m_onData;
                
        /// <summary>
        /// The branding
        /// </summary>
        private RepBranding m_branding;

        /// <summary>
        /// The build number
        /// </summary>
        private string m_sBuildNumber;

        #region Pinvoke

        [DllImport("\\autocheck.dll", EntryPoint = "AUTOCHECKGetProductBuild")]
        static extern Int64 AUTOCHECKGetProductBuild(UInt32 dwFTPMode ,
                                                    [MarshalAs(UnmanagedType.LPStr)] String lpszProduct , 
                                                    ref UInt32 lpdwBuild , 
                                                    out UInt32 lpdwLastError) ;

        #endregion

        #region member events
        public event OnDataDelegate OnData
        {
            // Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
            // can't lose a handler.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                m_onData += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                m_onData -= value;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Sets our branding.
        /// </summary>
        public RepBranding Branding
        {
            set
            {
                m_branding = value;
            }
        }

        /// <summary>
        /// The BuildNumber
        /// </summary>
        public string BuildNumber
        {
            set
            {
                m_sBuildNumber = value;
            }
        }

        #endregion

        #region Check Update Methods
        /// <summary>
        /// Checks the update using the AUTOCHECKGetProductBuild command.
        /// </summary>
        public void CheckUpdate()
        {
            try
            {
                uint nLastError = 0;
                string sProduct = "";

                uint nBuildNo;
                // With no branding set, the signature and build come from a fresh RepBranding and
                // GlobalConfig instead of the plug-in properties.
                if (m_branding != null)
                {
                    sProduct = m_branding.GetPluginProperty("ProductSignature");
                    nBuildNo = Convert.ToUInt32(m_sBuildNumber);
                }
                else
                {
                    RepBranding branding = new RepBranding();
                    sProduct = branding.GetProperty("ProductSignature");
                    GlobalConfig gc = new GlobalConfig();
                    nBuildNo = Convert.ToUInt32(gc.BuildNumber);
                }

                // Copy taken before the native call, because that call may overwrite nBuildNo.
                uint nOldBuildNo = nBuildNo;

                //Retrieve the product build currently on the AutoCheck page
                AUTOCHECKGetProductBuild(AUTCHK_FTPMODE_PASSIVE, sProduct, ref nBuildNo, out nLastError);

                OnDataGenerator(nOldBuildNo, nBuildNo, nLastError);

            }
            catch (Exception ex)
            {
                LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
            }
        }


        /// <summary>
        /// Raises the OnData event.
        /// </summary>
        /// <param name="p_nOldBuildNo">The old build number.</param>
        /// <param name="p_nBuildNo">The build number.</param>
        /// <param name="p_lastError">The last error.</param>
        public void OnDataGenerator(uint p_nOldBuildNo, uint p_nBuildNo, uint p_lastError)
        {
            // Exceptions from listeners propagate to CheckUpdate, whose catch logs them.
            if (m_onData != null)
            {
                m_onData(p_nOldBuildNo, p_nBuildNo, p_lastError);
            }
        }

        #endregion
    }
}
