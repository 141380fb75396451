using System;
using System.Xml;

namespace reporterTORLETRA
{
	/// <summary>
	/// A menu of the configuration file: FxTool's cursor over "menu" children.
	/// </summary>
	public class FxMenu : FxTool
	{
		internal FxMenu(XmlNode node, XmlDocument doc) : base(node, doc)
		{
			m_xmlDoc = doc;
		}

		private XmlDocument m_xmlDoc;

		public FxMenu GetFirstChildMenu()
		{
			index = 0;
			return ChildMenu();
		}

		public FxMenu GetNextChildMenu()
		{
			index++;
			return ChildMenu();
		}

		private FxMenu ChildMenu()
		{
			nodes = curNode.SelectNodes("menu");
			if (index >= nodes.Count)
				return null;
			return new FxMenu(nodes[index], m_xmlDoc);
		}
	}
}
