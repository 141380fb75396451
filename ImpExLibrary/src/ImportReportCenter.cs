using System;
using System.IO;
using System.Xml;								//needed for loading XML

using GarreNo;								//needed for logger
using reporterTORLETRA;								//needed for the configuration namespace
using ImpExLibrary;
using ImpExLibrary.Properties;


namespace ImpExLibrary
{
	/// <summary>
	/// This class is used to import the configuration of LANDETRO ReportCenter
	/// </summary>
	public class ImportReportCenter
	{
		private ImpexTool m_Tool;
		private XmlNode m_nodeProduct;
		private ProcessForm m_ProcessForm;
        string currentError;

		/// <summary>
		/// Constructor that initiates the importing of RC configuration. 
		/// It initiates the settings import before the operation progress form is displayed
		/// </summary>
		/// <param name="tool">the reporter tool that holds the xml import file</param>
		/// <param name="resStrings">resource file</param>
		/// <param name="processForm">progress dialog to be used when importing reports and favorites</param>
		public ImportReportCenter(ImpexTool tool, ResStrings resStrings, ProcessForm processForm)
		{
			m_Tool = tool;
			m_ProcessForm = processForm;

			m_ProcessForm.setMessage(0, resStrings.GetString("IDS_Import_RC"));
			m_ProcessForm.addDebugMessage(0, Resources.importRCConfig, "", "");

			//Get node with RC settings
			m_nodeProduct = m_Tool.GetExportProductNode("RC35_EXPORT", "RC35");
			// Without the product node nothing is imported and no backup is made, so there is
			// nothing to revert.
			if (m_nodeProduct == null)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "No RC35_EXPORT node was found for importing!");
				m_Tool.SetError(-10, "LANDETRO ReportCenter");
				// Marks the tree node with state 3 on every failure path; success uses 1.
				m_ProcessForm.setLastTreeNode(0, 3);
				m_ProcessForm.addDebugMessage(1, Resources.errorFindRcNode, Resources.failedStr, "");
				return;
			}

			m_ProcessForm.addDebugMessage(1, Resources.errorFindRcNode, Resources.successStr, "");

			//Compare build of xml file to current RC build
			string nodeBuild = m_nodeProduct.Attributes["build"].Value;
			// Both values are parsed as integers, so a non-numeric build throws FormatException,
			// and a missing "build" attribute throws NullReferenceException. Equal builds pass;
			// only a strictly newer file is refused.
			if (int.Parse(nodeBuild) > int.Parse(Config.Build))
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "The xml file to be imported was created by a newer RC build then the current build. Importing will be aborted.");
				m_Tool.SetError(-6, "LANDETRO ReportCenter");
				m_ProcessForm.setLastTreeNode(0, 3);
				m_ProcessForm.addDebugMessage(1, Resources.errorFileCreatedNewerBuild, Resources.failedStr, "");
				return;
			}

			// The backup must exist before anything is written, because the revert path copies
			// filename + ".bak" back and would throw if it were absent.
			if (!BackupOriginalFiles())
			{
				m_ProcessForm.setLastTreeNode(0, 3);
				m_ProcessForm.addDebugMessage(1, Resources.msgBackingOriginal, Resources.failedStr, currentError);
				return; //no need to generate error message since ERROR_EC_8 is already error generated inside BackupOriginalFiles()
			}
			m_ProcessForm.addDebugMessage(1, Resources.msgBackingOriginal, Resources.successStr, "");

			bool revert = true; //By default we will revert to the original files. If all operations are successful the value is set to false

			try
			{
				//Construct new schedule.config file with the saved settings and import it
				m_ProcessForm.addDebugMessage(1, Resources.msgImpdefScheduling, "", "");
				// The import writes the schedule file in place, so a failure here relies on the
				// finally block copying the backup back over it.
				if (!ImportDefaultSchedulingOptions())
				{
					m_ProcessForm.setLastTreeNode(0, 3);
					m_ProcessForm.addDebugMessage(1, Resources.msgImpdefScheduling, Resources.failedStr, currentError);
					return;
				}
				m_ProcessForm.addDebugMessage(1, Resources.msgImpdefScheduling, Resources.successStr, "");

				//operations are successful, don't revert
				revert = false;
				m_ProcessForm.setLastTreeNode(0, 1);
				tool.isAnySuccess=true;
			}
			finally
			{
				// Runs on every exit from the try, including the early return when the import
				// fails, so the schedule file is either restored from the .bak copy or the copy is
				// deleted. Its result is not checked here; on failure it logs and calls
				// SetError(-9).
				ProcessOriginalFiles(false, revert);
			}
		}

		/// <summary>
		/// Constructor that initiates the importing of RC configuration. This constructor should be used for the RC Console. 
		/// </summary>
		/// <param name="tool">the reporter tool that holds the xml import file</param>
		/// <param name="resStrings">resource file</param>
		public ImportReportCenter(ImpexTool tool, ResStrings resStrings)
		{
			try
			{
				m_Tool = tool;

				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Importing RC configuration from console...");

				//Get node with RC settings
				m_nodeProduct = m_Tool.GetExportProductNode("RC35_EXPORT", "RC35");
				if (m_nodeProduct == null)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "No RC35_EXPORT node was found for importing!");
					m_Tool.SetError(-10, "LANDETRO ReportCenter");
					return;
				}
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Finding RC35_EXPORT node.");

				//Compare build of xml file to current RC build
				string nodeBuild = m_nodeProduct.Attributes["build"].Value;
				if (int.Parse(nodeBuild) > int.Parse(Config.Build))
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "The xml file to be imported was created by a newer RC build then the current build. Importing will be aborted.");
					m_Tool.SetError(-6, "LANDETRO ReportCenter");
					return;
				}
				if (!BackupOriginalFiles())
				{
					return; //no need to generate error message since ERROR_EC_8 is already error generated inside BackupOriginalFiles()
				}
				
				bool revert = true; //By default we will revert to the original files. If all operations are successful the value is set to false
				
				try
				{
					if (!ImportDefaultSchedulingOptions())
					{
						return;
					}

					//operations are successful, don't revert
					revert = false;
                    tool.isAnySuccess=true;
				}
				finally 
				{
					// Passes true so no progress dialog is touched; this constructor never sets
					// m_ProcessForm.
					ProcessOriginalFiles(true, revert);
				}
			}
			catch (Exception e)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,e.Message);
				m_Tool.SetError(-30, e.Message);
			}
		}

		/// <summary>
		/// This method backs up original RC files
		/// </summary>
		/// <returns>True if successful</returns>
		private bool BackupOriginalFiles()
		{
			string filename = "";
			try
			{
				//Make a backup for the schedule.config file
				filename = Config.ScheduledReportsFile;
				// Overwrites any .bak left from an earlier run, so the backup always reflects the
				// file as it is right now.
				File.Copy(filename, filename + ".bak", true);

				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Backup of original files performed successfully.");
				return true;
			}
			catch(Exception e)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,e.Message);
				m_Tool.SetError(-8, e.Message);
                currentError = e.Message;
				return false;
			}
		}
		
		/// <summary>
		/// This method restores/reverts to the original files found before importing the new configuration. Depending on the arguments the backup files
		/// are also deleted.
		/// </summary>
		/// <param name="bIsConsole">true if we are at the RC command line console and no progress messages should be displayed</param>
		/// <param name="bRevert">if true original files are restored into their places</param>
		/// <returns>true if successful</returns>
		private bool ProcessOriginalFiles(bool bIsConsole, bool bRevert)
		{
			try
			{
				string filename;

				//Restore the schedule.config file
				if (bRevert)
				{
					filename = Config.ScheduledReportsFile;
					// The backup is copied back over the file before it is deleted; if the copy
					// throws, the .bak is kept and the catch records error -9.
					File.Copy(filename+".bak", filename, true);
					File.Delete(filename+".bak");
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Reverting of original files performed successfully.");
					if (!bIsConsole)
					{
						m_ProcessForm.addDebugMessage(1, Resources.msgRestoreFiles, Resources.successStr, "");
					}
				}
				else //otherwise delete 'possible' backup files
				{
					filename = Config.ScheduledReportsFile;
					// File.Delete does not throw when the file is missing, so this is harmless if
					// no backup was made.
					File.Delete(filename+".bak");
				}
				
				return true;
			}
			catch (Exception e)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,e.Message);
				m_Tool.SetError(-9, e.Message);
                currentError = e.Message;
				if (!bIsConsole)
				{
					m_ProcessForm.addDebugMessage(1, Resources.msgRestoreFiles, Resources.failedStr, currentError);
				}
				return false;
			}
		}

		/// <summary>
		/// This method imports the scheduled report defaults into the schedule.config file.
		/// </summary>
		/// <returns>true if successfull</returns>
		private bool ImportDefaultSchedulingOptions()
		{
			try
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Importing default scheduling options...");
	
				XmlDocument schedReportDoc = new XmlDocument();
				schedReportDoc.Load(Config.ScheduledReportsFile);
				// If either node is missing, SelectSingleNode returns null and the next line
				// throws; the catch turns that into error -11 and false.
				XmlNode ndSchedReportList = schedReportDoc.SelectSingleNode("Configuration/Settings/Default");
				XmlNode nodeSaved = m_nodeProduct.SelectSingleNode("Category[@name='DefaultSchedulingOptions']");
				// Replaces all children of Default with the saved category's children, so defaults
				// absent from the export are removed rather than merged.
				ndSchedReportList.InnerXml = nodeSaved.InnerXml;
				// Saving to the same path the backup was made from is what makes the later restore
				// meaningful.
				schedReportDoc.Save(Config.ScheduledReportsFile);
				
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Default scheduling options imported successfully.");
				return true;
			}
			catch (Exception e)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,e.Message);
				m_Tool.SetError(-11, e.Message);
				currentError = e.Message;
				return false;
			}
		}
	}
}
