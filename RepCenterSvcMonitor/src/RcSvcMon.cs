/*
 * Watches one Windows service's process and restarts the service when the process's working set
 * goes over a byte threshold, appending each step to a CSV log in a DebugLogs folder beside the
 * executable. Main takes a machine-wide named mutex so a second copy exits at once. The
 * constructor then prepares the log folder, finds the process and opens a service controller.
 * Start polls once a minute until the service stops. GetServiceProcess fills the process array
 * that Start reads, and it runs again after every restart or failed read.
 */
using System;
using System.ServiceProcess;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.IO;


namespace RepCenterSvcMonitor
{
	/// <summary>
	/// Summary description for RcSvcMon.
	/// </summary>
	public class RcSvcMon
	{
		private const string m_sServiceName = "LANDETRO_ReportCenter36";
		private const string m_sProcessName = "gfireporterservice";		
		private const string m_sLogFileName = "\\DebugLogs\\rcsvcmonlog.csv";
		/// <summary>
		/// 60000 ms, so the service is checked once a minute.
		/// </summary>
		private const int    m_iSleepMs		= 60000;

		private System.ServiceProcess.ServiceController m_svcController;

		private int			m_iWorkingSet;
		private Process[]	m_procList;

		private bool 		m_bWriteToLog = true;

		/// <summary>
		/// 150 × 1024 × 1024 bytes; a restart happens only when the working set is strictly above
		/// this.
		/// </summary>
		private int			m_iThresholdBytes = 157286400;		//150MB
		private string		m_sLogPath = "";
		

		public RcSvcMon()
		{
		  try
		  {
			// CodeBase is a file URI; its LocalPath is the local file path.
			m_sLogPath = System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
			Directory.CreateDirectory(m_sLogPath + "\\DebugLogs");

			WriteLog("========== Starting process ==========");

			// check if Service is running..
			if ( !GetServiceProcess() )
			  return;

			m_svcController = new System.ServiceProcess.ServiceController(m_sServiceName);		   
		  }
		  catch(Exception exp)
		  {
		    WriteLog("RcSvcMon():" + exp.Message);
		  }
		}  // RcSvcMon()


		public void Start()
		{
		  try
		  {
		    while (true) //Continuous loop.
		    {
		      m_svcController.Refresh();
		      if(	m_svcController.Status == ServiceControllerStatus.Stopped || 
				    m_svcController.Status == ServiceControllerStatus.StopPending)
			  {
		        WriteLog("Service is stopped. Program will quit.");
			    break;
			  }
		      // Refresh drops the cached process data; without it WorkingSet would keep returning
		      // the first value read.
		      m_procList[0].Refresh();

		      try
		      {
				m_iWorkingSet = m_procList[0].WorkingSet;					
			  }
			  catch (Exception exp)
			  {
				WriteLog("Start()[WorkingSet]:" + exp.Message);
				// Zero keeps the threshold test below from restarting the service on a failed
				// read.
				m_iWorkingSet = 0;
				
				m_procList[0].Close();
				m_procList = null;

				// get the process again
				if ( GetServiceProcess() ) 
				  WriteLog("Service process was re-obtained.");								
			  }
			  
			  if(m_iWorkingSet > m_iThresholdBytes) 
		      {
			    WriteLog("Stopping service...");
			    m_svcController.Stop();
			    // Blocks with no timeout until the service has fully stopped, so Start is never
			    // issued while a stop is pending.
			    m_svcController.WaitForStatus(ServiceControllerStatus.Stopped);
				
				try
				{
					WriteLog("Restarting service...");
					m_svcController.Start();
					m_svcController.WaitForStatus(ServiceControllerStatus.Running);
					WriteLog("Service restarted successfully.");
				}
				catch(InvalidOperationException exp)
				{
					WriteLog("Exception while restarting service:" + exp.Message);
					WriteLog("Service is stopped. Program will quit.");
					break;
				}
								
			    // The old Process object refers to the process that just exited, so it is closed
			    // and the new instance is looked up; if it cannot be found, monitoring ends.
			    m_procList[0].Close();
			    m_procList = null;			    			    
			    
				// get the process again..
			    if ( !GetServiceProcess() ) 
			      break;				
		      }
		      Thread.Sleep(m_iSleepMs);
	        }
	      }    
		  catch(Exception exp)
		  {
		    WriteLog("Start():" + exp.Message);
		  }
		}  // Start()


		bool GetServiceProcess()
		{					
		  try
		  {
		    m_procList = Process.GetProcessesByName(m_sProcessName);
			if(m_procList.Length == 0) 
			{
	          WriteLog("Service process not found in process list!");
	          return false;
	        }

			// Start reads only index 0, so only that entry is checked.
			if(m_procList[0].ProcessName != m_sProcessName) 
			{
	        WriteLog("Service process not found in 1st process list location!");
	        return false;
			}		   			
			return true;
		  }
		  
		  catch(Exception exp)
		  {
		    WriteLog("GetServiceProcess():" + exp.Message);
		    return false;
		  }
		}  // GetServiceProcess()


		void WriteLog(string sMessage)
		{	
		  if(m_bWriteToLog)
		  {
			try
			{
			  // Append mode, opened and closed per message, so each line is on disk before the
			  // next poll.
			  using(StreamWriter w = new StreamWriter(m_sLogPath + m_sLogFileName, true))
			  {
			    w.WriteLine("{0},{1},{2}", 
			               System.DateTime.Now.ToString(),
			               Process.GetCurrentProcess().Id,
			               sMessage);
			    w.Close();
		      }	
			}
			  
			catch // Can't write to log file - so ignore it.
			{
				;
			}
		  }		  
		} // WriteLog	


		[STAThread]
		static void Main(string[] args)
		{
		  try
		  {
		    // The Global prefix makes the mutex visible across all sessions; WaitOne(0) tries once
		    // without waiting, and the mutex stays held until Start returns.
		    using (Mutex OnlyInstanceMutex = new Mutex(false, "Global\\RcSvcMonMutex36"))
		    {
		      bool OnlyInstance = OnlyInstanceMutex.WaitOne(0,false);

		      if (!OnlyInstance)
		        return;

		      RcSvcMon rcSvcMonObj = new RcSvcMon();
		      rcSvcMonObj.Start();
		    }
		  }
		  catch(Exception exp)
		  {
		     Console.WriteLine(exp.Message);           
		  }
		}  // Main()


	}  // class RcSvcMon
}  // namespace RepCenterSvcMonitor
