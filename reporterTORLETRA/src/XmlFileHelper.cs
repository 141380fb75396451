using System;
using System.Xml;
using GarreNo;
using System.IO;

namespace reporterTORLETRA
{
    /// <summary>
    /// XmlSettings.
    /// Summary: This class functions are in charge of loading and
    /// saving settings from the XML settings file.
    /// </summary>
    public class XmlFileHelper
    {
        #region Constructors and Private Variables
        /// <summary>
        /// The helper keeps a cursor over the element children of one parent node. SetParentNode
        /// must be called before any navigation or editing.
        /// </summary>
        public XmlFileHelper()
        {
            m_xmlDoc            = new XmlDocument();
            m_xmlDoc.XmlResolver = null;
            m_iChildNodesCount  = 0;
            m_iIndex            = 0;
        }
        #endregion

        #region Properties
        /// <summary>
        /// These getters only return fields and cannot throw, so -1 and null are never actually
        /// returned.
        /// </summary>
        public int ChildNodesCount
        {
            get
            {
                try
                {
                    return m_iChildNodesCount;
                }
                catch(Exception)
                {
                    return -1;
                }
            }
        }

        public int Index
        {
            get
            {
                try
                {
                    return m_iIndex;
                }
                catch(Exception)
                {
                    return -1;
                }
            }
        }

        public XmlNode  CurrentNode
        {
            get
            {
                try
                {
                    return m_currentNode;
                }
                catch(Exception)
                {
                    return null;
                }
            }
        }
        #endregion

        #region Private Variables
        private XmlDocument     m_xmlDoc;       //! XmlDocument object
        private string          m_sFileName;    //! Xml File name (full path)
        private string          m_sParentXPath; //! XPath for Parent Node
        private XmlNode         m_parentNode;   //! Parent Node
        private XmlNode         m_currentNode;  //! Current Node
        private XmlNode[]       m_nodes;        //! Child Nodes
        private int             m_iIndex;       //! Index to current child node
        private int             m_iChildNodesCount; //! Child nodes count
        #endregion

        #region Public Functions
        /// <summary>
        /// This function Loads/Reloads the Xml settings file. 
        /// </summary>
        /// <param name="sFileName">Full path to Xml file</param>
        /// <returns>true if file was loaded succesfuly</returns>
        public bool LoadFile(string sFileName)
        {
            try
            {
                if (File.Exists(sFileName) == false)
                    return false;

                // If this load throws, the document may be left partly loaded, and the earlier
                // file name is kept.
                m_xmlDoc.Load(sFileName);

                m_sFileName = sFileName;
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the current node as the parent node
        /// </summary>
        /// <returns>True if it worked</returns>
        public bool SetCurrentNodeAsParent()
        {
            try
            {
                string sXPath = m_sParentXPath;

                // This builds the new path from the parent path and the current node's name, with
                // its position among the siblings that share that name, so it selects the current
                // node itself.
                int iPosition = m_currentNode.SelectNodes("preceding-sibling::" + m_currentNode.Name).Count + 1;
                if (SetParentNode(sXPath + "/" + m_currentNode.Name + "[" + iPosition + "]") == true)
                {
                    m_iIndex = 0;
                    return true;
                }
                return false;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the parent Node using XPath
        /// </summary>
        /// <param name="sXPath">XPath (i.e."report/header")</param>
        /// <returns>true if xpath direction is correct.</returns>
        public bool SetParentNode(string sXPath)
        {
            try
            {
                // SelectSingleNode returns null for an unmatched path. The next line then throws,
                // and the method returns false, but the path on this line has already been stored.
                m_parentNode    = m_xmlDoc.SelectSingleNode(sXPath);
                m_sParentXPath  = sXPath;

                XmlNodeList childs = m_parentNode.ChildNodes;

                m_iChildNodesCount = 0;
                // The array is sized for every child, so only the first m_iChildNodesCount slots
                // are valid.
                m_nodes = new XmlNode[childs.Count];
                foreach (XmlNode child in childs)
                {
                    // Let's ignore comments
                    if (child.OuterXml.StartsWith("<!") == false)
                        m_nodes[m_iChildNodesCount++] = child;
                }
                    
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Resets the index for child nodes to zero
        /// </summary>
        public void ResetIndex()
        {
            m_iIndex = 0;
        }

        /// <summary>
        /// MoveNextChildNode leaves the index one past the current node, so stepping back by 2
        /// lands on the previous node. For example, after reading nodes 0 and 1 the index is 2, and
        /// going back gives node 0 and leaves the index at 1, one past it again.
        /// </summary>
        public bool MovePreviousChildNode()
        {
            try
            {
                if (m_iIndex-2 < 0) return false;

                m_iIndex -= 2;
                m_currentNode   = m_nodes[m_iIndex++];
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        public bool MoveNextChildNode()
        {
            try
            {
                // The index then points just after the node returned, so the first call after a
                // reset yields node 0.
                if (m_iIndex >= m_iChildNodesCount) return false;

                m_currentNode   = m_nodes[m_iIndex++];
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        public string GetAttribute(string sAttribute)
        {
            try
            {
                // An empty string means the attribute is absent, while null means the lookup
                // itself failed, for example when there is no current node.
                XmlNode att  = m_currentNode.Attributes[sAttribute];
                if (att != null)
                    return att.InnerText;

                return "";
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This function sets the value of an attribute of the current node
        /// </summary>
        /// <param name="sAttribute">Attribute name</param>
        /// <param name="sValue">Attribute value</param>
        /// <returns>True if it worked</returns>
        public bool SetAttribute(string sAttribute, string sValue)
        {
            try
            {
                // This changes only an existing attribute. A missing one throws, and the method
                // returns false.
                m_currentNode.Attributes[sAttribute].Value = sValue;
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        public XmlNode GetNodeWithAttribute(string sAttribute, string sValue)
        {
            try
            {
                for (int i = 0; i < m_iChildNodesCount; i++)
                {
                    // A child without this attribute is passed over.
                    if (m_nodes[i].Attributes[sAttribute] != null && m_nodes[i].Attributes[sAttribute].Value == sValue)
                        return m_nodes[i];
                }
                return null; // not found
            }
            catch(Exception)
            {
                return null;
            }
        }

        public bool FindNodeWithAttribute(string sAttribute, string sValue)
        {
            try
            {
                for (int i = 0; i < m_iChildNodesCount; i++)
                {
                    if (m_nodes[i].Attributes[sAttribute] != null && m_nodes[i].Attributes[sAttribute].Value == sValue)
                    {
                        m_currentNode   = m_nodes[i];
                        // As MoveNextChildNode does, this leaves the index one past the found node.
                        m_iIndex        = i + 1;
                        return true; 
                    }
                }
                return false; // not found
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// This function creates an empty node of nodetype=element.
        /// </summary>
        /// <param name="sNodeName">Node name, i.e.  <xx></xx></param>
        /// <returns>The XmlNode created</returns>
        public XmlNode CreateNode(string sNodeName)
        {
            try
            {
                return m_xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, sNodeName, "");
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This function cretes an attribute node 
        /// </summary>
        /// <param name="sAttributeName">Attribute Name</param>
        /// <param name="sValue">Attribute Value</param>
        /// <returns>XmlNode created</returns>
        public XmlNode CreateAttribute(string sAttributeName, string sValue)
        {
            try
            {
                XmlNode attNode;
                // Create new attribute for new node
                attNode = m_xmlDoc.CreateNode(System.Xml.XmlNodeType.Attribute,	sAttributeName, "");
                attNode.Value = sValue;
                return attNode;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This function sets the inner text of an specific node
        /// </summary>
        /// <param name="sNode">Node (i.e. "language" (would look for //data/node string)</param>
        /// <param name="sInnerText">Node string, i.e. english</param>
        /// <returns>True if it worked</returns>
        public bool SetInnerTextNode(string sNode, string sInnerText)
        {
            try
            {
                XmlNode langNode;

                // The path is relative to the current node, and a node that is not found causes a
                // false return.
                langNode = m_currentNode.SelectSingleNode(sNode);
                langNode.InnerText = sInnerText;
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// This function appends a new node to parent node
        /// </summary>
        /// <param name="newNode">New Node</param>
        /// <returns>True if it worked</returns>
        public bool AppendNode(XmlNode newNode)
        {
            try
            {
                // The parent stays the same, so further nodes are appended beside this one.
                m_parentNode.AppendChild(newNode);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        public bool DeleteNode()
        {
            try
            {
                // The parent stays the same, so later appends or deletes still act on it.
                m_parentNode.RemoveChild(m_currentNode);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// This function replaces the selected node by a new node
        /// </summary>
        /// <param name="newNode">New Node</param>
        /// <returns>True if it worked</returns>
        public bool ReplaceNode(XmlNode newNode)
        {
            try
            {
                m_parentNode.ReplaceChild(newNode, m_currentNode);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// It saves the current data to the settings file
        /// </summary>
        public bool SaveFile()
        {
            try
            {
                // The file is saved only if it still exists. The helper never creates a new file.
                if (File.Exists(m_sFileName) == false) return false;

                m_xmlDoc.Save(m_sFileName);
                // Reselecting the parent rebuilds the child list, so deletes and appends show up
                // in the cursor.
                if (SetParentNode(m_sParentXPath) == false) return false;

                // The index stays one past the current node. After deleting the last child, it is
                // pulled back to the new last node. An index of 0 (no child read yet, or none left)
                // leaves the current node as it was.
                if (m_iIndex > m_iChildNodesCount)
                    m_iIndex--;
                if (m_iIndex > 0)
                    m_currentNode = m_nodes[m_iIndex - 1];

                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }
        #endregion

    }
}
