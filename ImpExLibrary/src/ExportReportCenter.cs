/*
 * Exports the default scheduling options into the export document as the RC35 product. Both
 * constructors do all the work: they create the RC35_EXPORT product node, copy the Default
 * settings from the scheduled reports file under it as a category, and save only if the copy
 * succeeded. The constructor that takes a ProcessForm also reports progress to it. The other
 * constructor passes true to ExportDefaultSchedulingOptions so that the form field, which stays
 * null, is never touched.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using reporterTORLETRA;
using GarreNo;

namespace ImpExLibrary
{
	public class ExportReportCenter
	{
		#region Member Variables - Private
		private ImpexTool m_Tool;
		private XmlNode m_nodeProduct;
		private XmlDocument m_expdoc;
		private ProcessForm m_ProcessForm;
		#endregion

		#region Constructor
		public ExportReportCenter(ImpexTool tool, XmlDocument docExport, ResStrings resStrings, ProcessForm processForm)
		{
			try
			{
				m_Tool = tool;
				m_expdoc = docExport;
				m_ProcessForm = processForm;

				m_ProcessForm.setMessage(0, resStrings.GetString("IDS_Export_RC"));
				m_ProcessForm.addDebugMessage( 0, ImpExLibrary.Properties.Resources.msgRCSettings, "", "" );
				// A null node means nothing can be appended, so the constructor records -26 and
				// returns before anything is exported or saved.
				m_nodeProduct = m_Tool.CreateExportProductNode( "RC35_EXPORT", "RC35", Config.Build );

				if (m_nodeProduct == null)
				{
					LANDETROLog.LogEntry( LANDETROLogType.gfilogError, "Failed to create RC35_EXPORT node." );
					m_Tool.SetError(-26, "");
					m_ProcessForm.setLastTreeNode(0, 3);
					m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.msgCreateNode, ImpExLibrary.Properties.Resources.failedStr, "" );
					return;
				}

				m_ProcessForm.addDebugMessage( 1, string.Format(ImpExLibrary.Properties.Resources.msgCreateExpNode, "RC35"), ImpExLibrary.Properties.Resources.successStr, "" );

				// If the copy fails, its own catch has already set -27, and only the tree marker
				// is updated here.
				if (!ExportDefaultSchedulingOptions(false))
				{
					m_ProcessForm.setLastTreeNode(0, 3);
					return;
				}
				m_ProcessForm.setLastTreeNode(0, 1);

				// This is reached only when both the node and the category were built, so a failed
				// export is never saved.
				m_Tool.SaveChanges("RC35_EXPORT");

				m_ProcessForm.addDebugMessage( 0, ImpExLibrary.Properties.Resources.msgExpSchedSettings, ImpExLibrary.Properties.Resources.successStr, null );
			}
			catch(Exception ex)
			{
				LANDETROLog.LogEntry( LANDETROLogType.gfilogError, ex.Message );
				// Any exception not handled further down, for example from the ProcessForm calls,
				// ends up here as error -30.
				m_Tool.SetError(-30, ex.Message);
			}
		}

		/// <summary>
		/// This is the console variant. m_ProcessForm is left null, which is why it must pass true
		/// below.
		/// </summary>
		public ExportReportCenter(ImpexTool tool, XmlDocument docExport, ResStrings resStrings)
		{
			try
			{
				m_Tool = tool;
				m_expdoc = docExport;
				m_nodeProduct = m_Tool.CreateExportProductNode( "RC35_EXPORT", "RC35", Config.Build );

				if (m_nodeProduct == null)
				{
					LANDETROLog.LogEntry( LANDETROLogType.gfilogError, "Failed to create RC35_EXPORT node." );
					m_Tool.SetError(-26, "");
					return;
				}

				if (!ExportDefaultSchedulingOptions(true))
				{
					return;
				}

				m_Tool.SaveChanges("RC35_EXPORT");
			}
			catch(Exception ex)
			{
				LANDETROLog.LogEntry( LANDETROLogType.gfilogError, ex.Message );
				m_Tool.SetError(-30, ex.Message);
			}
		}
		#endregion

		#region Methods - Private
		/// <summary>
		/// Export default scheduling options
		/// </summary>
		/// <returns>
		/// bool
		/// </returns>
		private bool ExportDefaultSchedulingOptions( bool bIsConsole )
		{
			try
			{
				LANDETROLog.LogEntry( LANDETROLogType.gfilogInformation, "Exporting default scheduling options..." );
				// The element is created by m_expdoc. XmlNode.AppendChild throws if m_nodeProduct
				// belongs to a different document.
				XmlElement root = m_expdoc.CreateElement("Category");
				root.SetAttribute("name", "DefaultSchedulingOptions");

				XmlDocument xmlConfig = new XmlDocument();
				xmlConfig.Load( Config.ScheduledReportsFile );

				// If there is no Configuration/Settings/Default node, this returns null and the
				// next line throws. The catch turns that into error -27 and returns false.
				XmlNode nodeDefaultSchedOpt = xmlConfig.SelectSingleNode( "Configuration/Settings/Default" );

				root.InnerXml = nodeDefaultSchedOpt.InnerXml;

				m_nodeProduct.AppendChild(root);

				LANDETROLog.LogEntry( LANDETROLogType.gfilogInformation, "Default scheduling options were exported and saved successfully." );

				// In console mode m_ProcessForm is null, so the form may only be used when
				// bIsConsole is false.
				if ( !bIsConsole )
				{
					m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.msgExpDefSched, ImpExLibrary.Properties.Resources.successStr, "" );
				}

				return true;
			}
			catch(Exception ex)
			{
				LANDETROLog.LogEntry( LANDETROLogType.gfilogError, ex.Message );
				m_Tool.SetError(-27, ex.Message);
				if ( !bIsConsole )
				{
					m_ProcessForm.addDebugMessage( 1, ImpExLibrary.Properties.Resources.msgExpDefSched, ImpExLibrary.Properties.Resources.failedStr, ex.Message );
				}
				return false;
			}
		}
		#endregion
	}
}
