using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using GarreNo;
using reporterTORLETRA;

namespace ImpExLibrary
{
	/// <summary>
	/// Checks the console arguments and the chosen file before an export or import runs.
	/// </summary>
	public class ImpexConsole
	{		
		// Script inputs
		private int m_iAction;

		// Variables
		ResStrings strings;
		ImpexTool m_Tool;
		private int m_iProcessItems;

		internal int GetProcessItems
		{
			get
			{
				return m_iProcessItems;
			}
		}

		public ImpexConsole( ImpexTool tool, bool bIncludeRC, int iAction, ResStrings resStrings, string sReportPackId )
		{
			m_Tool = tool;
			m_iAction = iAction;
			this.strings = resStrings;
			resStrings.SetModule("impex");
		}

		/// <summary>
		/// All checkup of option selection and other validations.
		/// </summary>
		/// <returns> true - if action is chosen and values assigned for export file</returns>
		/// <returns> false - if otherwise </returns>
		public bool ok()
		{
			if( ValidateData() )
			{
				string sPath = "";
				string sFilename = "";
				// Only a result of 1 counts as a valid split of the file name into path and name.
				int iSuccess = m_Tool.GetPathAndFile( m_Tool.getFileName, ref sPath, ref sFilename );
				if( iSuccess == 1 )
				{
					bool bNopathXmlFile = false;
					if( !Directory.Exists( sPath ) )
						bNopathXmlFile = true;
					// Action 1 is import. The file must already exist and hold
					// ExportFile/Export/Product. For other actions, only the folder has to exist.
					if( ( m_iAction == 1 ) && !File.Exists( m_Tool.getFileName ) )
						bNopathXmlFile = true;
					if ( (m_iAction == 1) && !ValidateXml() )
						bNopathXmlFile = true;

					if( !bNopathXmlFile )
					{
						m_Tool.SetIntermediaryPath = sPath;
						m_Tool.SetIntermediaryFile = sFilename;
						return true;
					}
				} // if success
				else
				{
					return false;
				}
			}
			return false;
		}

		public int getIAction()
		{
			return m_iAction;
		}

		private bool ValidateData()
		{
			return true;
		}

		/// <summary>
		/// Checks file for some aspects:
		///		1. File exists
		///		2. File starts with ExportFile/Export/Product
		/// </summary>
		private bool ValidateXml()
		{
			try
			{
				XmlDocument docImport = new XmlDocument(); 
				docImport.Load( m_Tool.getFileName ); 

				/*
				 * Check for the following nodes :
				 *		1. ExportFile/Export/Product
				 */
				XmlNode nodeProd = docImport.SelectSingleNode("ExportFile/Export/Product");
				if( nodeProd == null )
				{
					return false;
				}
			}
			catch( Exception ex )
			{
				m_Tool.SetError(-30, ex.Message);
				LANDETROLog.LogEntry( LANDETROLogType.gfilogError, "Error occurred while verifying xml file:"+ex.ToString() );
				return false;
			}

			return true;
		}
	}
}
