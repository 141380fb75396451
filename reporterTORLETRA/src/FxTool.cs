using System;
using System.Xml;

namespace reporterTORLETRA {
	/// <summary>
	/// This class serves as a middle man to provide an interface to the tool
	/// configuration file...
	/// </summary>
	public class FxTool 
	{	
		/// <summary>
		/// Properties accessors
		/// </summary>
		protected XmlNode curNode;
		/// <summary>
		/// 
		/// </summary>
		protected XmlNodeList nodes;
		/// <summary>
		/// 
		/// </summary>
		protected int index;
		/// <summary>
		/// 
		/// </summary>
		private XmlDocument m_xmlDoc;
		
		/// <summary>
		/// 
		/// </summary>
		public long ChildToolsCount 
		{ 
			get
			{
				// Each read replaces the cached child list; GetNextChildTool reads the count
				// again, so the list it indexes is current.
				nodes = curNode.SelectNodes("tool");
				return nodes.Count;
			}
		}
		internal FxTool(XmlNode node, XmlDocument doc)
		{
			curNode = node;
			m_xmlDoc = doc;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public string GetProperty(string name)
		{
			// A missing attribute returns an empty string, so callers cannot tell an absent
			// attribute from an empty one.
			XmlNode xmlnode = curNode.Attributes[name];
			if(xmlnode == null)
			{
				return "";
			}
			else
			{
				return xmlnode.InnerText;
			}
		}
		/// <summary>
		/// changes value of the attribute if exists, adds the attribute to the node if not.
		/// </summary>
		/// <param name="name">name of the attribute</param>
		/// <param name="strValue">value</param>
		public void SetProperty(string name, string strValue)
		{
			XmlAttribute xmlnode = curNode.Attributes[name];
			if(xmlnode == null)
			{
				xmlnode = m_xmlDoc.CreateAttribute(name);
				curNode.Attributes.Append(xmlnode);
			}
			xmlnode.InnerText = strValue;
		}
		/// <summary>
		/// Implement GetFirstChildTool()
		/// This method returns tool object
		/// </summary>
		/// <returns>Tool</returns>
		public FxTool GetFirstChildTool()
		{
			// The cursor belongs to this object, and each FxTool returned is a new wrapper with
			// its own cursor over the same document.
			if (ChildToolsCount < 1)
			{
				return null;
			}
			index = 0;
			
			return new FxTool(nodes[0], m_xmlDoc);
		}
		/// <summary>
		/// Implement GetNextChildTool()
		/// This method returns tool object
		/// </summary>
		/// <returns>Tool</returns>
		public FxTool GetNextChildTool()
		{
			index++;
			if (index >= ChildToolsCount)
			{
				return null;
			}
			
			return new FxTool(nodes[index], m_xmlDoc);
		}

		/// <summary>
		/// Method to  search tool by tool id
		/// </summary>
		/// <param name="p_strToolID"></param>
		/// <returns></returns>
		public FxTool FindTool(string p_strToolID)
		{
			// Tools are matched on their "id" attribute, while FilterFramework matches on
			// "toolId"; a leading "fav" is stripped the same way.
			//remove "fav" from the report id to find a match
			if (p_strToolID.StartsWith("fav"))
				p_strToolID = p_strToolID.Remove(0, 3);

			if (ChildToolsCount < 1)
			{
				return null;
			}
			int nToolIndex = 0;
			for (; nToolIndex < ChildToolsCount; nToolIndex++)
			{
				// Every child tool needs an "id" attribute or this line throws.
				if (nodes[nToolIndex].Attributes["id"].InnerText == p_strToolID)
					break;
			}

			if (nToolIndex >= ChildToolsCount)
			{
				return null;
			}
			
			return new FxTool(nodes[nToolIndex], m_xmlDoc);
		}
        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_strXmlFileName"></param>
        public void SaveConfig(string p_strXmlFileName)
        {
            // Saves the whole shared document, not only this tool's subtree.
            m_xmlDoc.Save(p_strXmlFileName);
        }
	}
}
