using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Xml;


namespace reporterTORLETRA
{
	/// <summary>
	/// Use this class to manage the Reporter scheduled reports settings.
	/// </summary>
	public class ScheduleSettings
	{
		protected XmlDocument m_xmlDoc;
		protected XmlNode m_xmlRoot;
		/// <summary>
		/// Represents the current node in the Xml document that we are
		/// manipulating.
		/// </summary>
		protected XmlNode m_xmlCurrentNode;
		/// <summary>
		/// Represents the current node according the method "SetSpecificWorkingNode"
		/// </summary>
		protected XmlNode m_xmlCurrentSpecificNode;
		/// <summary>
		/// Represents the pointer to the current scheduled report node in the XmlDocument.
		/// </summary>
		protected XmlNode m_xmlCurrentScheduledReport;
		/// <summary>
		/// Used to filter only report nodes in an XML file, when it has other nodes
		/// like Query, Columns, and so on.
		/// </summary>
		protected XmlNodeList m_xmlNodesFilter;

		protected int		m_nCurrentReport;
		protected int		m_nIndex;
		protected int m_nIndexOfSubNode;
		protected XmlNodeList nodes;	// the list of all queries

		#region r_m3.5.7(I22330)
		//Crytography objects
		private RijndaelManaged m_Rijndael;
		private UnicodeEncoding m_UnicodeConverter;
		//Encryption Key
		private byte[] m_Key = new byte[32];

		//Encryption Vector
		private byte[] m_InitVector = new byte[16];
		#endregion

		#region Schueduled Report Constructor
		/// <summary>
		/// Creates an instance of the class.</summary>
		/// <param name="node">XML Node</param>
		/// <param name="doc">XML document </param>
		public ScheduleSettings( XmlNode node, XmlDocument doc )
		{
			m_xmlDoc = doc;
			m_xmlRoot = node;
			m_xmlCurrentScheduledReport = null;
			m_xmlCurrentNode=null;
			#region r_m3.5.7(I22330)
			//Create crytography objects
			m_Rijndael = new RijndaelManaged();
			m_UnicodeConverter = new UnicodeEncoding();
			#endregion
		}
		#endregion

		#region Node Navigation and Property Access

		/// <summary>
		/// Retrieves the number of report nodes.</summary> 
		public long ChildReportsCount
		{
			get
			{
				m_xmlNodesFilter = m_xmlRoot.SelectNodes("report");
				return m_xmlNodesFilter.Count;
			}
		}

		/// <summary>
		/// Retrieves the number of query nodes.</summary> 
		public int ChildQueriesCount
		{
			get 
			{
				nodes = m_xmlCurrentNode.SelectNodes( "queries/query" );
				return nodes.Count; 
			}
		}
		/// <summary>
		/// Retrieves the number of any given subnodes</summary> 
		/// <param name="NodePath">Node Path </param>
		public int ChildSubNodesCount(string NodePath)
		{
			nodes = m_xmlCurrentNode.SelectNodes( NodePath );
			return nodes.Count;
		}

		/// <summary>
		/// Moves to the specified node of the scheduled report.</summary> 
		/// <param name="p_strNode">Node </param>
		public void SetWorkingNode( string p_strNode )
		{
			m_xmlCurrentNode = m_xmlRoot.SelectSingleNode( p_strNode );
			if(m_xmlCurrentNode == null)
			{
				XmlNode newElem = m_xmlDoc.CreateNode( "element", p_strNode, "" );
				m_xmlCurrentNode = m_xmlRoot.AppendChild( newElem );
			}
		}

        /// <summary>
        /// Moves to the specified node according the search restrictions.</summary> 
        /// <param name="p_strNodes">Nodes</param>
        /// <param name="p_strIDAttributeName">Tag attribute</param>
        /// <param name="p_strIDValue">Value of the Tag attribute</param>
        /// <returns>Bool</returns>
		public bool SetSpecificWorkingNode( string p_strNodes, string p_strIDAttributeName, string p_strIDValue )
		{
			XmlNodeList listNodes = m_xmlRoot.SelectNodes( p_strNodes );
			bool bFound = false;
			foreach(XmlNode node in listNodes)
			{
				if(node.Attributes[p_strIDAttributeName] != null &&
					node.Attributes[p_strIDAttributeName].Value == p_strIDValue)
				{
					m_xmlCurrentSpecificNode = node;
					bFound = true;
					break;
				}
			}
			return bFound;
		}
		/// <summary>
		/// This method complements the method "SetSpecificWorkingNode", selecting subnodes of the selected node.</summary> 
		/// <param name="p_strNode">Nodes</param>
		public void SetSpecificSubWorkingNode( string p_strNode )
		{
			if(m_xmlCurrentSpecificNode != null)
			{
				m_xmlCurrentNode = m_xmlCurrentSpecificNode.SelectSingleNode( p_strNode );
			}
		}
		
		/// <summary>
		/// Creates the Report Pack section in the reporter.ini file.</summary> 
		/// <param name="applicationID">Text</param>
		public void createRPSettingsNode( string applicationID )
		{
			XmlAttribute attr;

			XmlNode node = m_xmlDoc.CreateNode( "element", "ReportPack", "" );
			attr = m_xmlDoc.CreateAttribute( "id" );
			attr.Value = applicationID;
			node.Attributes.Append( attr );

			XmlNode subNode = m_xmlDoc.CreateNode( "element", "email", "" );
			attr = m_xmlDoc.CreateAttribute( "isUsed" );
			attr.Value = "1";
			subNode.Attributes.Append( attr );
			node.AppendChild( subNode );

			subNode = m_xmlDoc.CreateNode( "element", "folder", "" );
			subNode.Attributes.Append( (XmlAttribute)attr.Clone() );
			node.AppendChild( subNode );

			m_xmlRoot.AppendChild( node );
		}

		/// <summary>
		/// Retrieves the value of the given property.
		/// </summary> 
		/// <param name="p_strProperty">Property</param>
		public string GetProperty( string p_strProperty )
		{
			if(m_xmlCurrentNode == null)
				return null;
					
			XmlNode nodeTemp = m_xmlCurrentNode.Attributes[p_strProperty];
			if( nodeTemp != null && nodeTemp.InnerText.Equals("") )
			{
				return "";
			}

			return nodeTemp != null ? nodeTemp.InnerText : "";
		}

		/// <summary>
		/// Sets the value of the given property.
		/// </summary>
		/// <param name="p_strProperty">Property</param>
		/// <param name="p_strValue">Value</param> 

		public void SetProperty( string p_strProperty, string p_strValue )
		{
			if(m_xmlCurrentNode == null)
				return;
			
			XmlAttribute attr = m_xmlCurrentNode.Attributes[p_strProperty];
			if( attr == null )
			{
				attr = m_xmlDoc.CreateAttribute( p_strProperty );
				m_xmlCurrentNode.Attributes.Append( attr );
			}
			
			attr.Value = p_strValue; 
		}
		
		/// <summary>
		/// Saves the config file.</summary>
		/// <param name="p_strXMLFileName">File name</param> 
		public void SaveConfigFile( string p_strXMLFileName )
		{
			m_xmlDoc.Save( p_strXMLFileName );
		}

		#endregion

		#region Scheduled Report Management

		/// <summary>
		/// Moves to the scheduled report with the given identifier.</summary> 
		/// <param name="p_strSchedFilterId">Schedule filter id</param> 
		public bool MoveToReport( string p_strSchedFilterId )
		{
			if(m_xmlRoot == null)
				return false;
			
			if(p_strSchedFilterId == null || p_strSchedFilterId.Length <= 0)
				return false;
			
			//You can optimize it by doing it manually instead of using XPath expression
			string strXPathExpr = "report[@id='" + p_strSchedFilterId + "']";
			m_xmlCurrentScheduledReport = m_xmlRoot.SelectSingleNode( strXPathExpr );
			m_xmlCurrentNode = m_xmlCurrentScheduledReport;

			if(m_xmlCurrentNode == null)
				return false;

			return true;			
		}

		/// <summary>
		/// Moves to the specified node of the scheduled report.</summary> 
		/// <param name="p_strNode">Node </param>
		public void SetScheduledWorkingNode( string p_strNode )
		{
			m_xmlCurrentNode = m_xmlCurrentScheduledReport.SelectSingleNode( p_strNode );
			if(m_xmlCurrentNode == null)
			{
				XmlNode newElem = m_xmlDoc.CreateNode( "element", p_strNode, "" );
				m_xmlCurrentNode = m_xmlCurrentScheduledReport.AppendChild( newElem );
			}
		}

		/// <summary>
		/// Create a clone node and instert into a given report node.</summary> 
		/// <param name="node">XML node</param>
		public void CreateTab( XmlNode node )
		{
			if( node != null )
			{

				m_xmlCurrentNode = m_xmlCurrentScheduledReport.AppendChild( m_xmlDoc.ImportNode( node, true ) );
			}
		}

		/// <summary>
		/// Removes all child queries.
		/// </summary>
		public void RemoveAllQueries()
		{
			// check whether <queries> exists
			XmlNode queriesNode = m_xmlCurrentNode.SelectSingleNode("queries");
			if (queriesNode == null)
			{
				// <queries> not found, so create it
				XmlNode newElem = m_xmlDoc.CreateNode("element", "queries", "");
				queriesNode = m_xmlCurrentNode.AppendChild(newElem);
			}

			// delete all child queries
			queriesNode.RemoveAll();
		}

		/// <summary>
		/// Removes all subnodes.
		/// </summary>
		public void RemoveSubNodes( string p_strNode )
		{
			// check whether <queries> exists
			XmlNode queriesNode = m_xmlCurrentNode.SelectSingleNode( p_strNode );
			if ( queriesNode == null )
			{
				// <queries> not found, so create it
				XmlNode newElem = m_xmlDoc.CreateNode( "element", p_strNode, "" );
				queriesNode = m_xmlCurrentNode.AppendChild(newElem);
			}

			// delete all child queries
			queriesNode.RemoveAll();
		}
		#endregion

		#region Queries Properties Management

		/// <summary>
		/// Adds a new query.</summary>
		public void AddQuery()
		{
			XmlNode queriesNode = m_xmlCurrentNode.SelectSingleNode("queries");
			XmlNode newElem = m_xmlDoc.CreateNode( "element", "query", "" );
			queriesNode.AppendChild(newElem);
			m_nIndex = ChildQueriesCount - 1;		
		}

		public void AddSubNode( string ParentNode, string NewNodeName )
		{
			XmlNode mainNode = m_xmlCurrentNode.SelectSingleNode( ParentNode );
			XmlNode newElem = m_xmlDoc.CreateNode( "element", NewNodeName, "" );
			mainNode.AppendChild( newElem );
			m_nIndexOfSubNode = ChildSubNodesCount( ParentNode + "/" + NewNodeName ) - 1;
		}

		/// <summary>
		/// Sets the value of a specific query property.</summary>
		/// <param name="name">Name</param>
		/// <param name="strValue">Value</param>
		public void SetQueryProperty( string name, string strValue )
		{
			if( name == null )
			{
				nodes[ m_nIndex ].InnerText = strValue;
				return;
			}
			XmlAttribute nodeQueryAttr = nodes[ m_nIndex ].Attributes[ name ];
			if(nodeQueryAttr == null)
			{
				// create the attribute and append it to the node
				nodeQueryAttr = m_xmlDoc.CreateAttribute( name );
				nodes[ m_nIndex ].Attributes.Append( nodeQueryAttr );
			}
			
			// finally set the attribute value
			nodeQueryAttr.Value = strValue;
		}
		/// <summary>
		/// Sets the value of a specific query property.</summary>
		/// <param name="name">Name </param>
		/// <param name="strValue">Value</param>
		public void SetSubNodeProperty( string name, string strValue )
		{
			if( name == null )
			{
				nodes[ m_nIndexOfSubNode ].InnerText = strValue;
				return;
			}
			XmlAttribute nodeQueryAttr = nodes[ m_nIndexOfSubNode ].Attributes[ name ];
			if(nodeQueryAttr == null)
			{
				// create the attribute and append it to the node
				nodeQueryAttr = m_xmlDoc.CreateAttribute( name );
				nodes[ m_nIndexOfSubNode ].Attributes.Append( nodeQueryAttr );
			}
			
			// finally set the attribute value
			nodeQueryAttr.Value = strValue;
		}

		/// <summary>
		/// Retrieves the value of a specific query property.</summary>
		/// <param name="name">Name</param>
		/// <returns>The Querys' property value</returns>
		public string GetQueryProperty( string name )
		{
			if( m_nIndex >= ChildQueriesCount )
			{
				return "";
			}
			XmlNode Node;
			if( name == null )
			{
				Node = nodes[ m_nIndex ];
			}
			else
			{
				Node = nodes[ m_nIndex ].Attributes[ name ];
			}
			if(Node != null && Node.InnerText.Equals(""))
			{
				return "";
			}
			return Node != null ? Node.InnerText : "";
		}

		/// <summary>
		/// Retrieves the value of a specific subnode property.</summary>
		/// <param name="name">Name</param>
		/// <returns>The property value</returns>
		public string GetSubNodeProperty( string name, string ParentPath )
		{
			if( m_nIndexOfSubNode >= ChildSubNodesCount( ParentPath ) )
			{
				return "";
			}
			XmlNode Node;
			if( name == null )
			{
				Node = nodes[ m_nIndexOfSubNode ];
			}
			else
			{
				Node = nodes[ m_nIndexOfSubNode ].Attributes[ name ];
			}
			if(Node != null && Node.InnerText.Equals(""))
			{
				return "";
			}
			return Node != null ? Node.InnerText : "";
		}
		/// <summary>
		/// Moves to the first query.</summary>
		/// <returns>Bool</returns>
		public bool MoveFirstQuery()
		{
			if(ChildQueriesCount < 1)
				return false;
					
			m_nIndex = 0;
				
			return true;
		}

		/// <summary>
		/// Moves to the first subnode.</summary>
		/// <returns>Bool</returns>
		public bool MoveFirstSubNode( string ParentPath )
		{
			if(ChildSubNodesCount( ParentPath ) < 1)
				return false;
					
			m_nIndexOfSubNode = 0;
				
			return true;
		}

		/// <summary>
		/// Moves to the next query.
		/// </summary> 
		public bool MoveNextQuery()
		{
			if( (++m_nIndex) >= ChildQueriesCount )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Moves to the next subnode.
		/// </summary> 
		public bool MoveNextSubNode( string ParentPath )
		{
			if( (++m_nIndexOfSubNode) >= ChildSubNodesCount( ParentPath ) )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Moves to the specified query according to the index.</summary>
		/// <param name="p_nQueryIndex">Index</param>
		/// <returns>Bool</returns>
		public bool MoveToQuery( int p_nQueryIndex )
		{
			if(p_nQueryIndex < ChildQueriesCount)
			{
				m_nIndex = p_nQueryIndex;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves to the specified query according to the index.</summary>
		/// <param name="p_nSubNodeIndex">Index</param>
		/// <param name="ParentPath">Parent path</param>
		/// <returns>Bool</returns>
		public bool MoveToSubNode( int p_nSubNodeIndex, string ParentPath )
		{
			if(p_nSubNodeIndex < ChildSubNodesCount( ParentPath ) )
			{
				m_nIndexOfSubNode = p_nSubNodeIndex;
				return true;
			}
			return false;
		}

		public bool QueryExist( string p_strAttribute, string p_strValue )
		{
			bool blnExists = false;
			bool blnContinue;
			for (blnContinue = MoveFirstQuery(); blnContinue; blnContinue = MoveNextQuery())
			{
				string strValue = GetQueryProperty( p_strAttribute );
				if(strValue != null && strValue.Equals(p_strValue))
				{
					blnExists = true;
					break;
				}
			}
			return blnExists;
		}

		public bool SubNodeExist( string p_strAttribute, string p_strValue, string ParentPath )
		{
			bool blnExists = false;
			bool blnContinue;
			for (blnContinue = MoveFirstSubNode( ParentPath ); blnContinue; blnContinue = MoveNextSubNode( ParentPath ))
			{
				string strValue = GetSubNodeProperty(p_strAttribute, ParentPath);
				if(strValue != null && strValue.Equals(p_strValue))
				{
					blnExists = true;
					break;
				}
			}
			return blnExists;
		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// Creates a scheduled report node</summary>
		public void CreateScheduledReportNode()
		{
			// start from sched0
			int i = 0;
			while( MoveToReport( "sched" + i.ToString() ) )
			{
				i++;
			}
			
			// create the node
			XmlNode reportNode = m_xmlDoc.CreateNode( "element", "report", "" );
			// create the ID attribute
			XmlAttribute reportIDAttr = m_xmlDoc.CreateAttribute( "id" );
			// append the ID attribute to our node
			reportNode.Attributes.Append( reportIDAttr );
			// set the ID value
			reportIDAttr.Value = "sched" + i.ToString();
			
			// append our node to the reports node
			m_xmlCurrentScheduledReport = m_xmlRoot.AppendChild( reportNode );
			m_xmlCurrentNode = m_xmlCurrentScheduledReport;
		}

		#endregion
		#region Scheduled Report Navigation
		/// <summary>
		/// Moves to the first report.
		/// </summary> 
		public bool MoveFirstReport()
		{
			if(ChildReportsCount <= 0)
				return false;
					
			if(m_xmlNodesFilter == null)
				return false;
					
			m_nCurrentReport = 0;
			m_xmlCurrentScheduledReport = m_xmlNodesFilter[m_nCurrentReport];
			m_xmlCurrentNode = m_xmlCurrentScheduledReport;

			if(m_xmlCurrentScheduledReport != null)
				return true;

			return false;
		}

		/// <summary>
		/// Moves to the next report.
		/// </summary>
		public bool MoveNextReport()
		{
			m_nCurrentReport++;

			if(m_nCurrentReport >= ChildReportsCount)
				return false;
			
			if(m_xmlNodesFilter == null)
				return false;

			m_xmlCurrentScheduledReport = m_xmlNodesFilter[m_nCurrentReport];
			m_xmlCurrentNode = m_xmlCurrentScheduledReport;

			if(m_xmlCurrentScheduledReport != null)
				return true;

			return false;
		}

		/// <summary>
		/// Moves to the last report.
		/// </summary> 
		public bool MoveLastReport()
		{
			m_nCurrentReport = (int)ChildReportsCount-1;

			if( m_xmlNodesFilter == null || m_nCurrentReport < 0 )
				return false;

			m_xmlCurrentScheduledReport = m_xmlNodesFilter[m_nCurrentReport];
			m_xmlCurrentNode = m_xmlCurrentScheduledReport;

			if(m_xmlCurrentScheduledReport != null)
				return true;

			return false;
		}

		/// <summary>
		/// Deletes the scheduled report with the specified identifier.</summary> 
		/// <param name="p_strReportId">Report id</param>
		public void RemoveReport(string p_strReportId)
		{
			if(MoveToReport(p_strReportId))
				m_xmlRoot.RemoveChild(m_xmlCurrentScheduledReport);
		}

		#endregion
		#region r_m3.5.7(I22330)
		#region Crypto Methods

		public string GetEncryptProperty( string p_strProperty )
		{
			try
			{
				if(m_xmlCurrentNode == null)
					return null;
					
				XmlNode nodeTemp = m_xmlCurrentNode.Attributes[p_strProperty];
				if( nodeTemp == null || nodeTemp.InnerText.Trim() == "" )
				{
					return "";
				}
				return this.Decrypt( nodeTemp.InnerText );
			}
			catch ( Exception e )
			{
				GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogError,
					e.Message );
				return "";
			}
		}

		public void SetEncryptProperty( string p_strProperty, string p_strValue )
		{
			try
			{
				if(m_xmlCurrentNode == null)
					return;
			
				XmlAttribute attr = m_xmlCurrentNode.Attributes[p_strProperty];
				if( attr == null )
				{
					attr = m_xmlDoc.CreateAttribute( p_strProperty );
					m_xmlCurrentNode.Attributes.Append( attr );
				}
				attr.Value = this.Encrypt( p_strValue );
			}
			catch ( Exception e )
			{
				GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogError,
					e.Message );
			}
		}

		public bool GetCurrentReport()
		{
			if(m_nCurrentReport >= ChildReportsCount)
				return false;
			
			if(m_xmlNodesFilter == null)
				return false;

			m_xmlCurrentScheduledReport = m_xmlNodesFilter[m_nCurrentReport];
			m_xmlCurrentNode = m_xmlCurrentScheduledReport;

			if(m_xmlCurrentScheduledReport != null)
				return true;

			return false;
		}

		private string Decrypt( string p_strValue )
		{
			try
			{
			    byte[] plainDataBuffer, chipherDataBuffer;
			  
				//This object will perform the decryption
				ICryptoTransform objDecryptorTransformation =
					m_Rijndael.CreateDecryptor(m_Key,m_InitVector);

				//cipherDataStream holds data to be decrypted
				chipherDataBuffer = Convert.FromBase64String( p_strValue );
				MemoryStream cipherDataStream = new MemoryStream(chipherDataBuffer);
			
				//Decrypt data from chipherDataStream
				CryptoStream objCryptoStream =
					new CryptoStream(cipherDataStream,objDecryptorTransformation,CryptoStreamMode.Read);

				//Hold decrypted data
				plainDataBuffer = new byte[chipherDataBuffer.Length];
				objCryptoStream.Read(plainDataBuffer,0,chipherDataBuffer.Length);
				objCryptoStream.Close();
				//Convert data to string
				return m_UnicodeConverter.GetString(plainDataBuffer).TrimEnd('\0');
			}
			catch ( Exception e )
			{
				GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogError,
					e.Message );
				return "";
			}
		}

		public string Encrypt( string p_strValue )
		{
			try
			{
				byte[] cipherDataBuf, plainDataBuf;

				ICryptoTransform objCryptoTransform = 
					m_Rijndael.CreateEncryptor(m_Key, m_InitVector);
				MemoryStream objMemoryStream = new MemoryStream();
				CryptoStream objCryptoStream = new CryptoStream(objMemoryStream, 
					objCryptoTransform, CryptoStreamMode.Write);
				plainDataBuf = m_UnicodeConverter.GetBytes(p_strValue);
				objCryptoStream.Write(plainDataBuf, 0, plainDataBuf.Length);
				objCryptoStream.Close();
				cipherDataBuf = objMemoryStream.ToArray(); //Returns encrypted data
				return Convert.ToBase64String(cipherDataBuf);
			}
			catch ( Exception e )
			{
				GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogError,
					e.Message );
				return "";
			}
		}
		#endregion

		#endregion
		#region FILE OPERATIONS

		public static void CreateScheduledReportsFile()
		{
			XmlTextWriter xmlWriter = null;
			try
			{
				GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogInformation,
					"Creating scheduled reports file..." );

				xmlWriter = new XmlTextWriter( Config.ScheduledReportsFile, null );
				xmlWriter.Formatting = Formatting.Indented;
				xmlWriter.Indentation = 6;
				xmlWriter.Namespaces = false;
				xmlWriter.WriteStartDocument();
				xmlWriter.WriteStartElement( "Configuration" );
				xmlWriter.WriteAttributeString( "version", "3.5.0" );
				xmlWriter.WriteStartElement( "Settings" );
				xmlWriter.WriteStartElement( "Default" );
				//Default E-mail Settings
				xmlWriter.WriteStartElement( "email" );
				xmlWriter.WriteAttributeString( "isUsed", "1" ); //For V.3.5.0 onwards.
				xmlWriter.WriteAttributeString( "to", "" );
				xmlWriter.WriteAttributeString( "cc", "" );
				xmlWriter.WriteAttributeString( "from", "" );
				xmlWriter.WriteAttributeString( "server", "127.0.0.1" );
				xmlWriter.WriteAttributeString( "port", "25" );
				xmlWriter.WriteAttributeString( "isSMTP", "0" );//With the new Security Levels option introduced in V.3.5.0, this attribute is obsolete.
				xmlWriter.WriteAttributeString( "username", "" );//blank for SMTP AUTH LOGIN.
				xmlWriter.WriteAttributeString( "password", "" );//blank for SMTP AUTH LOGIN.
				xmlWriter.WriteAttributeString( "format", "0" );//For V.3.5.0 onwards.
				xmlWriter.WriteEndElement();
				//Default folder Settings
				xmlWriter.WriteStartElement( "folder" );
				xmlWriter.WriteAttributeString( "isUsed", "1" );//For V.3.5.0 onwards.
				xmlWriter.WriteAttributeString( "folder", Config.SavedReportsFolder );
				xmlWriter.WriteAttributeString( "format", "0" );
				xmlWriter.WriteEndElement();
				//End of Default folder Settings.
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndElement();
				//Scheduled Reports
				xmlWriter.WriteStartElement( "Reports" );

				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndElement();
			}
			catch ( Exception e )
			{
				GarreNo.LANDETROLog.LogEntry( GarreNo.LANDETROLogType.gfilogError,
					e.Message );
			}
			finally
			{
				if ( xmlWriter != null )
				{
					xmlWriter.Close();
				}
			}
		}

		#endregion
	}
}
