using System;
using System.Reflection;
using System.Diagnostics;

namespace GarreNo
{
	/// <summary>
	/// Methods for managing logging to a text file.
	/// 
	/// Log filenames are named from executable's name, in the configured debug folder
	/// (falling back to a time-stamped file in DebugLogs when the configuration is unavailable).
	/// 
	/// If log size reaches 3 megabytes, the log is moved to a .bak file and a new one is started.
	/// </summary>
	/// 
    [SerializableAttribute()]
    public enum LANDETROLogType : int
	{
		gfilogError = 0, 
		gfilogWarning = 1,
		gfilogInformation = 2
		};


    public class LANDETROLog : TextWriterTraceListener
    {
        private static TraceSwitch traceSwitch;
        private static bool m_bInitialized = false;
        private const string LOG_FILE_TITLE = "Date,Time,Milliseconds,Log Level,Process ID,Thread ID,Event Type,Source,Description";


        private static string GetLogFileName()
        {
            try
            {
                string sModuleName = System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName;
                // Remove throws when the module name has no ".exe", since IndexOf returns -1; that
                // lands in the catch and picks the time-stamped fallback name.
                sModuleName = sModuleName.Remove(sModuleName.IndexOf(".exe"), 4);
                return reporterTORLETRA.Config.DebugFolder + "\\Log" + sModuleName + ".csv";
            }
            catch (Exception)
            {
                //If  FRSLib is not installed catch exception.
                DateTime curDate = DateTime.Now;
                // Parts are not zero-padded, so 2024-1-15 and 2024-11-5 both give "2024115"; names
                // from different days can collide.
                string shortDate = curDate.Year.ToString() + curDate.Month.ToString() + curDate.Day.ToString();
                string shortTime = curDate.Hour.ToString() + curDate.Minute.ToString() + curDate.Second.ToString();
                string sLogName = "DebugLogs\\Log_" + shortDate + "_" + shortTime + ".csv";
                // The fallback path is relative to the current working directory, so the file
                // lands wherever the process was started from.
                return sLogName.Replace(" ", "_");
            }
        }


        /// <summary>
        /// Determine the trace switch level (debugging & log) to be used, according 
        /// to the current configuration settings
        /// </summary>
        /// <returns></returns>
        private static TraceLevel GetTraceLevel()
        {
            try
            {
                // Debug on allows every level; off lets only errors through.
                if (reporterTORLETRA.Config.Debug)
                {
				    return TraceLevel.Verbose;
                }
                else
                {
				    return TraceLevel.Error;
                }

            }
            catch (Exception)
            {
                //If  FRSLib is not installed catch exception.
                return TraceLevel.Verbose;
            }

        }


        public LANDETROLog(string p_sFileName, string p_sModuleName)
        {

        }
        
        // One thread at a time, so two first entries do not both add a listener.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void InitializeLogging()
        {
            if (!m_bInitialized)
            {
                string sFileName = GetLogFileName();  

                #region Init Logging
                // This second check changes nothing with the outer one in place; the flag only
                // changes further down.
                if (m_bInitialized) return;

                try
                {
                    // A new file gets the CSV header row before the stream is opened, so it is
                    // always the first line.
                    if (!System.IO.File.Exists(sFileName))
                    {
                        System.IO.File.Create(sFileName).Close();
                        var stw = new System.IO.StreamWriter(sFileName);
                        stw.WriteLine(LOG_FILE_TITLE);
                        stw.Close();
                    }
                    else
                    {
                        var fi = new System.IO.FileInfo(sFileName);
                        // Same 3,000,000-byte limit as the roll in LogFileStream.Write; this one
                        // covers a file already oversized from an earlier run.
                        if (fi.Length  > 3000000)
                        {
                            if (System.IO.File.Exists(sFileName + ".bak"))
                                System.IO.File.Delete(sFileName + ".bak");
                            System.IO.File.Move(sFileName, sFileName + ".bak");
                            System.IO.File.Create(sFileName).Close();
                            var stw = new System.IO.StreamWriter(sFileName);
                            stw.WriteLine(LOG_FILE_TITLE);
                            stw.Close();
                        }
                    }

                    LogFileStream lfs = new LogFileStream(sFileName);
                    // Appends to the existing content instead of overwriting it from the start.
                    lfs.Position = lfs.Seek(0, System.IO.SeekOrigin.End);
                    TextWriterTraceListener logListener = new TextWriterTraceListener(lfs);
                    logListener.IndentLevel = 2;
                    Trace.Listeners.Add(logListener);

                    // Writes an empty line that marks where this run's entries begin.
                    Trace.WriteLine("");
			
			        //Autoflush: the trace buffer will flush after each write
			        Trace.AutoFlush = true;
                        
                    // The switch is created last, so it stays null if any earlier step throws;
                    // LogEntry then fails on traceSwitch and drops every entry in its catch.
                    traceSwitch = new TraceSwitch("framework", "framework switch");
                    traceSwitch.Level = GetTraceLevel();

                    //Mark components as initialized
                    m_bInitialized = true;

                }
                catch(Exception)
                {
                    //something happened while initializing...
                    m_bInitialized = false;
                }
                #endregion // Init Logging
            }
        }

        /// <summary>
        /// Method that writes to the log file
        /// The information is formatted according to a format understandable
        /// by Excel 7. (i.e. a viewable .csv file)
        /// </summary>
        /// <param name="logType">LANDETROLogType enumeration (error, warning or informational) </param>
        /// <param name="message">Message to log</param>
        /// <param name="param">An array of Objects to format</param>

        public static void LogEntry(LANDETROLogType logType, string message, params object[] param)
        {
            int logLevel = (int)LANDETROLogType.gfilogError;
            string logTypeStr = "";

            // A failed initialization leaves the flag false, so each call tries again.
            if (!m_bInitialized) InitializeLogging();
            try
            {
                #region Print Info
                string strOut = null;

                //consider log level...
                switch (logType)
                {
                    // Each case returns before formatting when the switch level hides that type,
                    // which keeps skipped entries cheap.
                    case LANDETROLogType.gfilogError:
                        logLevel = (int)LANDETROLogType.gfilogError;
                        if (!traceSwitch.TraceError) return;
                        logTypeStr = "error";
                        break;
                    case LANDETROLogType.gfilogInformation:
                        logLevel = (int)LANDETROLogType.gfilogInformation;
                        if (!traceSwitch.TraceInfo) return;
                        logTypeStr = "info";
                        break;
                    case LANDETROLogType.gfilogWarning:
                        logLevel = (int)LANDETROLogType.gfilogWarning;
                        if (!traceSwitch.TraceWarning) return;
                        logTypeStr = "warning";
                        break;
                } // LogType Final Switch

                DateTime currentTime = System.DateTime.Now;
                // Example: 2024-03-05 14:07:09.042 at level 1 gives "2024-03-05,14:07:09,042,1,",
                // which fills the Date, Time, Milliseconds and Log Level columns.
                strOut = String.Format("{0:yyyy-MM-dd,HH:mm:ss},{1:000},{2},", currentTime, currentTime.Millisecond, logLevel);
                // IDs are 8-digit hex with a leading "#", and the type is padded to 7 characters.
                strOut += String.Format("\"#{0:X8}\",\"#{1:X8}\",\"{2,-7}\",", System.Diagnostics.Process.GetCurrentProcess().Id, AppDomain.GetCurrentThreadId(),logTypeStr);
                // Recorded as the assembly that called LogEntry, which fills the Source column.
                strOut = strOut + "\"" + Assembly.GetCallingAssembly().GetName().Name + "\"" + ",\"";
                // Frame 1 is LogEntry's direct caller; a caller that wraps LogEntry shows up as
                // the wrapper.
                StackTrace st   = new StackTrace();
                string sClass   = "";
                if (st.GetFrame(1).GetMethod().ReflectedType != null)
                    sClass = st.GetFrame(1).GetMethod().ReflectedType.Name;
                string sMethod  = st.GetFrame(1).GetMethod().Name;
                // Quotes in the message are not escaped, so a '"' in the text breaks the CSV
                // field. A bad format string or a missing argument throws, and the entry is
                // dropped in the catch.
                strOut = strOut + sClass + "." + sMethod + ":" + String.Format(message,param) + "\"";
                Trace.WriteLine(strOut);        // log it !!!!
                #endregion

            }
            catch (Exception)
            {

            }

		}
	}
}
