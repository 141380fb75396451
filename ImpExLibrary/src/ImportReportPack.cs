/*
 * Imports one report pack's settings from an export file, either quietly or with progress shown on
 * a ProcessForm. The pack's import/export plugin is loaded first; a built-in generic importer is
 * used when the pack names no DLL. The pack's product node is then looked up. Config, data and
 * connection-string files are copied to .bak, and so is the scheduled reports file when it
 * applies. Next come custom, scheduled, favourite/default reports, the connection string and
 * additional settings, in that order. A finally block restores the backups unless every step
 * succeeded, and otherwise deletes them.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Xml;
using System.Reflection;
using reporterTORLETRA;
using GarreNo;

namespace ImpExLibrary
{
	public class ImportReportPack
	{

		#region Member variables = Private
		/// <summary>
		/// This is handed to the plugin's ImportCustomReports as its separator. Its meaning is
		/// defined by the plugin.
		/// </summary>
		private const string c_CustomSep = ";SEP;";

		private ImpexTool m_Tool;
		private PluginConfig m_plugin;
		private string m_sRPId;
		private XmlNode m_nodeProduct;
		private XmlDocument m_impdoc;
		private ProcessForm m_ProcessForm;
		private ArrayList m_alChangedCustomReps = new ArrayList();
		private ResStrings m_resStrings;

		/// <summary>
		/// This is the inverse of bIncludeRC. It decides whether the shared scheduled reports file
		/// is backed up and restored by this instance.
		/// </summary>
		private bool m_bBackupSchedulerFile;
		/// <summary>
		/// Once set, later calls to BackupOriginalFiles on the same instance do not copy the
		/// scheduled reports file again.
		/// </summary>
		private bool schedFileBackedUp;
		/// <summary>
		/// LoadRpDLL sets this only when an IImpExp type was instantiated, and the fallback sets it
		/// as well. The import methods skip the pack while it is false.
		/// </summary>
		private bool m_bIsPluginLoaded;

		// Third-party DLL file
		private IImpExp m_impExp; 
		#endregion

		#region Accessors
		internal string ReportPackId
		{
			// Setting the id also builds m_plugin, and every import path reads m_plugin. This
			// setter must therefore run before StartImporting_Console or StartImporting_GUI.
			set
			{
				m_sRPId = value;
				m_plugin = new PluginConfig( value );
			}
		}

		internal XmlDocument XmlDocImport
		{
			set
			{
				m_impdoc = value;
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// This constructor leaves m_ProcessForm null, so only the console import path may be used
		/// with it.
		/// </summary>
		public ImportReportPack(ImpexTool tool, bool bIncludeRC, ResStrings resStrings)
		{
			m_Tool = tool;
			m_bBackupSchedulerFile = !bIncludeRC;
			m_resStrings = resStrings;
			
		}

		public ImportReportPack(ImpexTool tool, bool bIncludeRC, ResStrings resStrings, ProcessForm processForm)
		{
			m_Tool = tool;
			m_ProcessForm = processForm;
			m_bBackupSchedulerFile = !bIncludeRC;
			m_resStrings = resStrings;
		}
		#endregion

        public bool allRPsImported = true;
        /// <summary>
        /// Holds the last exception message from DLL loading, backup or connection-string import.
        /// The GUI path shows it as the detail of its failure messages.
        /// </summary>
        private string currentError = "";

		#region Methods-Public
		/// <summary>
		/// Common functions to load third-party DLL and initialize member DLL functions for function call.
		/// </summary>
		private bool LoadRpDLL( bool bIsConsole )
		{
			// Retrieve RP-related informations and assign value to respective variables
			m_bIsPluginLoaded = false;

			// Returns false only when the plugin names no DLL, which makes callers use
			// ImportGenericRP. Both success and exceptions return true, leaving m_bIsPluginLoaded
			// to decide whether the pack is skipped.
			try
			{				
				Framework fxRP = new Framework();
				fxRP.SetXMLFileName( m_plugin.PluginFramework );
				// The DLL name comes from the impExpDll property of the first child tool in the
				// plugin's framework XML. It is resolved relative to PluginFolder.
				FxTool fxTool = fxRP.MainPlugin.GetFirstChildTool();

				// Load DLL
				string sPosImpExpDll = fxTool.GetProperty( "impExpDll" );
				if((sPosImpExpDll == null) || (sPosImpExpDll == ""))
				{
					return false;
				}

				string sDLLPath = m_plugin.PluginFolder + @"\" + sPosImpExpDll;
				Assembly impExpDll = Assembly.LoadFrom( sDLLPath );

				// Create member DLL 
				foreach(Type ptype in impExpDll.GetTypes())
				{
					// Every public concrete type implementing ImpExLibrary.IImpExp (name matched
					// ignoring case) is instantiated. When there are several, the last one found
					// stays in m_impExp.
					if((ptype.IsPublic) && (!ptype.IsAbstract))
					{
						Type type = ptype.GetInterface( "ImpExLibrary.IImpExp", true );
						if(type != null)
						{
							// Activator.CreateInstance needs a public parameterless constructor.
							// Without one it throws, and the catch below handles it.
							m_impExp = (IImpExp)Activator.CreateInstance(impExpDll.GetType(ptype.ToString()));
							m_bIsPluginLoaded = true;
						}

						type = null;
					}
				}
				
				LANDETROLog.LogEntry( LANDETROLogType.gfilogInformation, "RP-specific import/export DLL was loaded successfully." );
				// Also reached when no type matched. In that case m_bIsPluginLoaded stays false
				// and the caller skips the pack.
				return true;
			}
			catch( Exception ex )
			{
				LANDETROLog.LogEntry( LANDETROLogType.gfilogError, "Error occurred when trying to load RP-specific DLL: " + ex.Message );
				m_Tool.SetError(-29, ex.Message);
                currentError = ex.Message;

				if ( !bIsConsole )
				{
					m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgLoadDll, ImpExLibrary.Properties.Resources.failedStr, currentError);
				}
				// Returning true here stops the generic fallback, so a DLL that fails to load
				// leads to the pack being skipped.
				return true;
			}
		}

		public bool isDllLoaded()
		{
			return this.m_bIsPluginLoaded;
		}

		/// <summary>
		/// Import export file and trigger all functions in sequence required to import RC settings.
		/// </summary>
		public void StartImporting_Console()
		{
			try
			{
				if ( !LoadRpDLL(true) )
				{
					m_impExp = new ImportGenericRP();
					this.m_bIsPluginLoaded = true;
				}

				// This is true only when LoadRpDLL returned true without finding a usable type, or
				// threw before one was instantiated.
				if(!m_bIsPluginLoaded)
				{
					LANDETROLog.LogEntry( LANDETROLogType.gfilogInformation, "Unable to load RP-specific DLL for "+m_plugin.ProductName+". This Report Pack " +
						"will be skipped during the importation process." );
					m_Tool.wasSkippedNode = true;
					return;
				}

				// Look one element of the export node tree
				m_nodeProduct = m_Tool.GetExportProductNode(m_sRPId + "_EXPORT", m_sRPId);
				if (m_nodeProduct == null)
				{
					LANDETROLog.LogEntry( LANDETROLogType.gfilogError, "No "+m_sRPId+"_EXPORT node was found for importing!" );
					m_Tool.wasSkippedNode = true;
					return;
				}

				// Backups are made before any plugin step changes files, so the finally block
				// below has something to restore.
				if( !BackupOriginalFiles() )
				{
					return;
				}

				// This stays true on every early return and exception inside the try, so the
				// finally block restores the backups. It turns false only after the last step
				// succeeds.
				bool bRevert = true;

				try
				{
					string str;
					int nError;

					// Each plugin step reports failure by returning false. The plugin's own error
					// code and text are then copied into the tool before returning.
					if (!m_impExp.ImportCustomReports(m_Tool, m_plugin, m_nodeProduct, c_CustomSep))
					{
						str = "";
						nError = m_impExp.GetError(ref str);
						m_Tool.SetError(nError, str);
						return;
					}

					if (!m_impExp.ImportScheduledReports(m_Tool, m_plugin, m_nodeProduct))
					{
						str = "";
						nError = m_impExp.GetError(ref str);
						m_Tool.SetError(nError, str);
						return;
					}

					if (!m_impExp.ImportFavoriteDefaultReports(m_Tool, m_plugin, m_nodeProduct))
					{
						str = "";
						nError = m_impExp.GetError(ref str);
						m_Tool.SetError(nError, str);
						return;
					}

					bool bEmptyConnStr = false;
					// A missing or empty connection string sets bEmptyConnStr and is tolerated.
					// Only an exception while writing the file stops the import.
					if (!ImportConnectionString(ref bEmptyConnStr) && !bEmptyConnStr)
					{
						return;
					}

					if( !m_impExp.ImportAdditionalSettings( m_Tool, m_plugin, m_nodeProduct, m_sRPId, null ))
					{
						string strAdditional = "";
						int ErrorAdditional = m_impExp.GetError(ref strAdditional);
						m_Tool.SetError( ErrorAdditional, strAdditional );
						return ;
					}

					bRevert = false;

					m_Tool.isAnySuccess = true;
				}
				finally
				{
					// This runs on returns and on exceptions. A plugin exception is rethrown after
					// the revert and caught below as error -30.
					ProcessOriginalFiles( true, bRevert );
				}
			}
			catch(Exception ex)
			{
				LANDETROLog.LogEntry( LANDETROLogType.gfilogError, ex.Message );
				m_Tool.SetError(-30, ex.Message);
			}
		}

		/// <summary>
		/// Import export file and trigger all functions in sequence required to import RC settings.
		/// </summary>
		public void StartImporting_GUI()
		{
			// This method has no outer catch. Exceptions thrown before the inner try reach the
			// caller directly, and later ones do so after the finally block has reverted the
			// files.
			m_ProcessForm.setMessage(0, m_resStrings.GetFormatedString("IDS_Import_RP", m_plugin.ProductName));

			if ( !LoadRpDLL(false) )
			{
				m_impExp = new ImportGenericRP();
				this.m_bIsPluginLoaded = true;
			}

			if(!m_bIsPluginLoaded)
			{
				LANDETROLog.LogEntry( LANDETROLogType.gfilogInformation, "Unable to load RP-specific DLL for "+m_plugin.ProductName+". This Report Pack " +
					"will be skipped during the importation process." );
				m_ProcessForm.setMessage(1, m_resStrings.GetFormatedString("IDS_Error_RP_Dll", m_plugin.ProductName));
				// The generic failure line is added only when the tool holds no error code. An
				// exception in LoadRpDLL has already set -29 and added its own message.
				if(m_Tool.getCurrentErrorCode() == 0)
				{
					m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.loadRPDLL, ImpExLibrary.Properties.Resources.failedStr, "" );
				}
				m_ProcessForm.setLastTreeNode(1, 2);
				m_ProcessForm.setLastTreeNode(0, 3);
				m_ProcessForm.setWarningMsg();
				m_Tool.wasSkippedNode = true;
				return;
			}

			m_ProcessForm.setLastTreeNode(0, 1);
			// This always holds here, because the false case returned above.
			if ( this.m_bIsPluginLoaded )
			{
				m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.loadRPDLL, ImpExLibrary.Properties.Resources.successStr, "" );
			}

			// Look one element of the export node tree
			m_nodeProduct = m_Tool.GetExportProductNode(m_sRPId + "_EXPORT", m_sRPId);
			if (m_nodeProduct == null)
			{
				LANDETROLog.LogEntry( LANDETROLogType.gfilogError, "No "+m_sRPId+"_EXPORT node was found for importing!" );
				m_ProcessForm.setMessage(1, m_resStrings.GetFormatedString("IDS_Error_ExportNode", m_plugin.ProductName));
				m_ProcessForm.addDebugMessage( 1, string.Format(ImpExLibrary.Properties.Resources.msgFindExpNode, m_plugin.ProductName), ImpExLibrary.Properties.Resources.failedStr, "" );
				m_ProcessForm.setLastTreeNode(1, 2);
				m_ProcessForm.setLastTreeNode(0, 3);
				m_ProcessForm.setWarningMsg();
				m_Tool.wasSkippedNode = true;
				return;
			}

			if( !BackupOriginalFiles() )
			{
				m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.msgBackupFiles, ImpExLibrary.Properties.Resources.failedStr, currentError );
				return ;
			}
			m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.msgBackingOriginal, ImpExLibrary.Properties.Resources.successStr, "" );

			bool bRevert = true;

			try
			{
				m_ProcessForm.setMessage(1, m_resStrings.GetString("IDS_Import_Custom"));

				string str;
				int nError;
				if (!m_impExp.ImportCustomReports(m_Tool, m_plugin, m_nodeProduct, c_CustomSep))
				{
					str = "";
					nError = m_impExp.GetError(ref str);
					m_Tool.SetError(nError, str);
					m_ProcessForm.setLastTreeNode(1, 3);
					m_ProcessForm.setLastTreeNode(0, 3);
					m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.msgImpCustomR, ImpExLibrary.Properties.Resources.failedStr, str );
					return;
				}
				else if ( m_impExp.WasSkippedNode() )
				{
					m_ProcessForm.setLastTreeNode(0,2);
					m_ProcessForm.setLastTreeNode(1, 2);
					m_ProcessForm.setWarningMsg();
				}
				else
				{
					m_ProcessForm.setLastTreeNode(1, 1);
				}
				m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.msgImpCustomR, ImpExLibrary.Properties.Resources.successStr, "" );

				m_ProcessForm.setMessage(1, m_resStrings.GetString("IDS_Import_Scheduled"));

				if (!m_impExp.ImportScheduledReports(m_Tool, m_plugin, m_nodeProduct))
				{
					str = "";
					nError = m_impExp.GetError(ref str);
					m_Tool.SetError(nError, str);
					m_ProcessForm.setLastTreeNode(0, 3);
					m_ProcessForm.setLastTreeNode(1, 3);
					m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.msgImpSchedR, ImpExLibrary.Properties.Resources.failedStr, str );
					return;
				}
				else if ( m_impExp.WasSkippedNode() )
				{
					m_ProcessForm.setLastTreeNode(0, 2);
					m_ProcessForm.setLastTreeNode(1, 2);
					m_ProcessForm.setWarningMsg();
				}
				else
				{
					m_ProcessForm.setLastTreeNode(1, 1);
				}
				m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.msgImpSchedR, ImpExLibrary.Properties.Resources.successStr, "" );

				m_ProcessForm.setMessage(1, m_resStrings.GetString("IDS_Import_Favorite"));

				if (!m_impExp.ImportFavoriteDefaultReports(m_Tool, m_plugin, m_nodeProduct))
				{
					str = "";
					nError = m_impExp.GetError(ref str);
					m_Tool.SetError(nError, str);
					m_ProcessForm.setLastTreeNode(0, 3);
					m_ProcessForm.setLastTreeNode(1, 3);
					m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.msgImpFavR, ImpExLibrary.Properties.Resources.failedStr, str );
					return;
				}
				else if ( m_impExp.WasSkippedNode() )
				{
					m_ProcessForm.setLastTreeNode(0, 2);
					m_ProcessForm.setLastTreeNode(1, 2);
					m_ProcessForm.setWarningMsg();
				}
				else
				{
					m_ProcessForm.setLastTreeNode(1, 1);
				}
				m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.msgImpFavR, ImpExLibrary.Properties.Resources.successStr, "" );

				m_ProcessForm.setMessage(1, m_resStrings.GetString("IDS_Import_ConnString"));
				bool bEmptyConnStr = false;
				// There are three outcomes. A written string is marked successful. A missing
				// string gets a warning with an explanatory note and the import continues. An
				// exception marks failure and returns, and the backups are reverted.
				if (!ImportConnectionString(ref bEmptyConnStr))
				{
					if( !bEmptyConnStr )
					{
						m_ProcessForm.setLastTreeNode(0, 3);
						m_ProcessForm.setLastTreeNode(1, 3);
						m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.msgImpConnectionString, ImpExLibrary.Properties.Resources.failedStr, currentError );
						return;
					}
					else
					{
						m_ProcessForm.setLastTreeNode(1, 2);
						m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.msgImpConnectionString, ImpExLibrary.Properties.Resources.failedStr, "Connection string not found. The database might not have been set up for the Report Pack on which the export was made." );
					}
				}
				else
				{
					m_ProcessForm.setLastTreeNode(1, 1);
				}

				// When the string was missing, only the failed-with-note line above is added, not
				// a success line.
				if(!bEmptyConnStr)
				{
					m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.msgImpConnectionString, ImpExLibrary.Properties.Resources.successStr, "" );
				}

				// Unlike the earlier steps, a failure here updates no tree markers or debug
				// messages. It only records the plugin's error, and the backups are reverted.
				if ( !m_impExp.ImportAdditionalSettings( m_Tool, m_plugin, m_nodeProduct, m_sRPId, null ))
				{
					str = "";
					nError = m_impExp.GetError(ref str);
					m_Tool.SetError(nError, str);
					return ;
				}

				bRevert = false;

				m_Tool.isAnySuccess = true;
			}
			finally
			{
				ProcessOriginalFiles( false, bRevert );
			}
		}
		#endregion

		#region Methods-Private
		private bool BackupOriginalFiles()
		{
			try
			{
				// The scheduled reports file is copied only when this instance owns it and has not
				// copied it yet. The plugin files are copied on every call, overwriting any older
				// .bak.
				if ( !schedFileBackedUp && m_bBackupSchedulerFile ) // No need to backup the scheduled reports file several times
				{
					File.Copy( Config.ScheduledReportsFile, Config.ScheduledReportsFile+".bak", true );
					schedFileBackedUp = true;
				}

				File.Copy( m_plugin.PluginConfigFile, m_plugin.PluginConfigFile+".bak", true );
				File.Copy( m_plugin.PluginDataFile, m_plugin.PluginDataFile+".bak", true );
				File.Copy( m_plugin.ConnectionStringFile, m_plugin.ConnectionStringFile+".bak", true );

				LANDETROLog.LogEntry( LANDETROLogType.gfilogInformation, "Backup of original files performed successfully." );
				return true;
			}
			catch( Exception ex )
			{
				LANDETROLog.LogEntry( LANDETROLogType.gfilogError, ex.Message );
				// A missing source file makes File.Copy throw, giving error -28. No backup means
				// the import stops before any plugin step runs.
				m_Tool.SetError(-28, ex.Message);
                currentError = ex.Message;
				return false;
			}
		}

		private bool ProcessOriginalFiles( bool bIsConsole, bool bRevert )
		{
			try
			{
				// Reverting copies each .bak back over the original and then deletes it. The
				// scheduled reports file is restored only when this instance backs it up.
				if( bRevert )
				{
					if( this.m_bBackupSchedulerFile )
					{
						File.Copy( Config.ScheduledReportsFile+".bak", Config.ScheduledReportsFile, true );
						File.Delete( Config.ScheduledReportsFile+".bak" );
					}

					File.Copy( m_plugin.PluginConfigFile+".bak", m_plugin.PluginConfigFile, true );
					File.Delete( m_plugin.PluginConfigFile+".bak" );
					File.Copy( m_plugin.PluginDataFile+".bak", m_plugin.PluginDataFile, true );
					File.Delete( m_plugin.PluginDataFile+".bak" );
					File.Copy( m_plugin.ConnectionStringFile+".bak", m_plugin.ConnectionStringFile, true );
					File.Delete( m_plugin.ConnectionStringFile+".bak" );

					LANDETROLog.LogEntry( LANDETROLogType.gfilogInformation, "Reverting of original files performed successfully." );
				}
				else
				{
					// On success only the three plugin backups are deleted. The scheduled reports
					// .bak is left in place.
					File.Delete( m_plugin.PluginConfigFile+".bak" );
					File.Delete( m_plugin.PluginDataFile+".bak" );
					File.Delete( m_plugin.ConnectionStringFile+".bak" );
				}
				return true;
			}
			catch( Exception ex )
			{
				LANDETROLog.LogEntry( LANDETROLogType.gfilogError, ex.Message );
				m_Tool.SetError(-29, ex.Message);
				if ( !bIsConsole )
				{
					m_ProcessForm.addDebugMessage(1, ImpExLibrary.Properties.Resources.msgRestoreFiles, ImpExLibrary.Properties.Resources.failedStr, ex.Message);
					// A failed restore or cleanup is only reported. The return value is not read
					// by either import method.
					m_ProcessForm.setLastTreeNode(0, 2);
				}
				return false;
			}
		}

		private bool ImportConnectionString( ref bool emptyConnStr )
		{
			try
			{
				LANDETROLog.LogEntry( LANDETROLogType.gfilogInformation, "Importing connection string..." );
				XmlNode nodeConnStr = m_nodeProduct.SelectSingleNode("Category[@name='ConnectionString']");
				// A missing category, or empty or missing text, leaves the current file untouched.
				// emptyConnStr tells the caller this is not an error.
				if ( nodeConnStr != null && nodeConnStr.FirstChild != null && nodeConnStr.FirstChild.InnerText != null && nodeConnStr.FirstChild.InnerText != "" ) // Conn String is empty, don't do anything, keep current setting
				{
					// Passing false to StreamWriter overwrites the whole connection-string file
					// with the node's first child text.
					using (StreamWriter sw = new StreamWriter( m_plugin.ConnectionStringFile, false ))
					{
						sw.Write( nodeConnStr.FirstChild.InnerText ); 
						sw.Close();
					}
					LANDETROLog.LogEntry( LANDETROLogType.gfilogInformation, "Connection string imported successfully." );
					return true;
				}
				LANDETROLog.LogEntry( LANDETROLogType.gfilogInformation, "Connection string not found, will not be imported!" );
				emptyConnStr = true;
				return false;
			}
			catch( Exception ex )
			{
				LANDETROLog.LogEntry( LANDETROLogType.gfilogError, ex.Message );
				// After an exception emptyConnStr is still false, so both callers treat this as a
				// real failure and revert.
				m_Tool.SetError(-18, ex.Message);
                currentError = ex.Message;
				return false;
			}
		}
		#endregion

	}
}
