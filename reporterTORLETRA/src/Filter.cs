/*
 * Wraps one filter element of an XML configuration document and edits it in place. SelectTab picks
 * or creates a tab child, and the query and sub-node methods walk or add children beneath that
 * tab. The index fields act as cursors. The shared nodes list is reloaded by every count call, so
 * the Set and Get calls index into whichever list was counted last. A usual order is SelectTab,
 * then RemoveAllQueries or RemoveSubNodes, then AddQuery or AddSubNode followed by the matching
 * Set call, and SaveFilters last to write the document.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace reporterTORLETRA {
    /// <summary>
    /// This class serves as a middle man to provide an interface to the filter
    /// configuration file...
    /// </summary>
    public class Filter {
        /// <summary>
        /// Document that owns curNode; every new element or attribute is created from it, because
        /// the DOM only accepts nodes owned by the document they are inserted into.
        /// </summary>
        protected XmlDocument m_xmlDoc;
        /// <summary>
        /// The filter element this object edits; it is set once by the constructor and never
        /// replaced.
        /// </summary>
        protected XmlNode curNode;
        /// <summary>
        /// Tab element under curNode chosen by SelectTab; it is null until then, and every query or
        /// sub-node method dereferences it, so SelectTab must come first.
        /// </summary>
        protected XmlNode curTab;

        /// <summary>
        /// 
        /// </summary>
        protected XmlNodeList nodes;
        /// <summary>
        /// 
        /// </summary>
        protected int m_nIndex;
        /// <summary>
        /// 
        /// </summary>
        protected int m_nIndexOfSubNode;
        /// <summary>
        /// 
        /// </summary>
        public int ChildQueriesCount {

            // Re-selects queries/query under the tab on every read and stores the list in nodes,
            // which the query setters and getters index into afterwards; with two queries this
            // returns 2 and nodes[1] is the last one.
            get {
                nodes = curTab.SelectNodes("queries/query");
                return nodes.Count;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="node"></param>
        public Filter(XmlNode node, XmlDocument doc) {
            // doc should be the document that contains node, since new children are created from
            // doc and appended under node; m_nIndexOfSubNode keeps its default of 0.
            m_xmlDoc = doc;
            curNode = node;
            curTab = null;
            m_nIndex = 0;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="NodePath"></param>
        /// <returns></returns>
        public int ChildSubNodesCount(string NodePath) {
            // NodePath is an XPath relative to the tab, such as a parent path plus an element
            // name; like ChildQueriesCount, it overwrites the shared nodes list.
            nodes = curTab.SelectNodes(NodePath);
            return nodes.Count;
        }
        /// <summary>
        /// Writes the entire document passed to the constructor, including every other filter in
        /// it.
        /// </summary>
        public void SaveFilters(string p_strXMLFileName) {
            m_xmlDoc.Save(p_strXMLFileName);
        }

        public void RemoveAllQueries() {
            // Creates the queries element when it is missing, so that AddQuery, which appends to
            // it without a check, has a parent afterwards.
            XmlNode querys = curTab.SelectSingleNode("queries");
            if (querys == null) {
                XmlNode newNode = m_xmlDoc.CreateNode("element", "queries", "");
                querys = curTab.AppendChild(newNode);
            }
            // XmlNode.RemoveAll drops attributes as well as child nodes, leaving an empty queries
            // element.
            querys.RemoveAll();
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public string GetLabelPropertyFilter() {
            // Two layouts are handled: a filter inside a filters list takes its labels from the
            // tool's own default filter, while any other filter reads its own tabgeneral.
            XmlNode nodeFilters = curNode.ParentNode;
            if (nodeFilters != null) {
                // Names here are compared lower-cased, so Filters and filters both match, but the
                // default-filter lookup below requires exactly filter.
                if (nodeFilters.Name.ToLower() == "filters") {
                    //Tool node
                    XmlNode nodeTool = nodeFilters.ParentNode;
                    if (nodeTool != null) {
                        if (nodeTool.Name.ToLower() == "tool") {

                            // Scans the tool's direct children for the first one named filter; a
                            // tool without one yields an empty string.
                            XmlNode nodeDefaultFilter = nodeTool.FirstChild;
                            while (nodeDefaultFilter != null) {
                                if (nodeDefaultFilter.Name == "filter")
                                    break;
                                nodeDefaultFilter = nodeDefaultFilter.NextSibling;
                            }
                            if (nodeDefaultFilter != null) {

                                // Finds the first tabgeneral child of that default filter, in any
                                // letter case.
                                XmlNode nodeTab = nodeDefaultFilter.FirstChild;
                                while (nodeTab != null) {
                                    if (nodeTab.Name.ToLower() == "tabgeneral")
                                        break;
                                    nodeTab = nodeTab.NextSibling;
                                }
                                if (nodeTab != null) {
                                    // A missing labels attribute, like any missing node along the
                                    // way, gives an empty string rather than null.
                                    XmlAttribute attrLabel = nodeTab.Attributes["labels"];
                                    if (attrLabel != null)
                                        return (attrLabel.InnerText);
                                    return ("");
                                }
                                return ("");
                            }
                            return ("");
                        }
                        return (""); // No tool
                    }
                    return ("");	// No tool
                }
            }
            //Existing filter
            XmlNode nodeE = curNode.FirstChild;
            // Reached when curNode has no parent or its parent is not a filters element; the
            // filter's own tabgeneral child then supplies the labels.
            while (nodeE != null) {
                if (nodeE.Name.ToLower() == "tabgeneral")
                    break;
                nodeE = nodeE.NextSibling;
            }
            if (nodeE != null) {

                XmlAttribute attrLabel = nodeE.Attributes["labels"];
                if (attrLabel != null)
                    return (attrLabel.InnerText);
                return ("");
            }
            return ("");
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="SubNodeName"></param>
        public void RemoveSubNodes(string SubNodeName) {
            // Same find-or-create step as RemoveAllQueries for any path; SubNodeName doubles as
            // the new element's name, so it must be a plain element name when the node does not
            // exist yet.
            XmlNode query = curTab.SelectSingleNode(SubNodeName);
            if (query == null) {
                XmlNode newNode = m_xmlDoc.CreateNode("element", SubNodeName, "");
                query = curTab.AppendChild(newNode);
            }
            query.RemoveAll();
        }
        /// <summary>
        /// 
        /// </summary>
        public void AddQuery() {
            //Select Query ParentNode...
            XmlNode parentNode = curTab.SelectSingleNode("queries");
            // Expects a queries element under the tab, such as one ensured by RemoveAllQueries;
            // without it parentNode is null and AppendChild throws.
            XmlNode newNode = m_xmlDoc.CreateNode("element", "query", "");
            parentNode.AppendChild(newNode);
            // Recounting reloads nodes with the new query included and points the cursor at it;
            // for example, a third query gives count 3 and index 2, so SetQueryProperty next fills
            // the new element.
            m_nIndex = ChildQueriesCount - 1;
        }
        public void AddSubNode(string ParentNode, string NewNodeName) {
            //Select Tab ParentNode...
            XmlNode parentNode = curTab.SelectSingleNode(ParentNode);
            XmlNode newNode = m_xmlDoc.CreateNode("element", NewNodeName, "");
            parentNode.AppendChild(newNode);
            // Counts ParentNode/NewNodeName to aim m_nIndexOfSubNode at the appended element and
            // load nodes for SetSubNodeProperty; only siblings with that same name are counted.
            m_nIndexOfSubNode = ChildSubNodesCount(ParentNode + "/" + NewNodeName) - 1;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="strValue"></param>
        public void SetQueryProperty(string name, string strValue) {
            // A null name writes the element's text content, replacing any children; otherwise the
            // value goes into an attribute that is created on demand.
            if (name == null) {
                nodes[m_nIndex].InnerText = strValue;
                return;
            }

            // nodes must still hold the query list here, as left by AddQuery, MoveToQuery or the
            // query Move methods; any sub-node call in between reloads nodes with another list.
            XmlAttribute xmlnode = nodes[m_nIndex].Attributes[name];
            if (xmlnode == null) {
                xmlnode = m_xmlDoc.CreateAttribute(name);
                nodes[m_nIndex].Attributes.Append(xmlnode);
            }
            xmlnode.Value = strValue;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="strValue"></param>
        public void SetSubNodeProperty(string name, string strValue) {
            // Same scheme for sub-nodes, relying on nodes as left by AddSubNode, MoveToSubNode or
            // the sub-node Move methods.
            if (name == null) {
                nodes[m_nIndexOfSubNode].InnerText = strValue;
                return;
            }

            XmlAttribute xmlnode = nodes[m_nIndexOfSubNode].Attributes[name];
            if (xmlnode == null) {
                xmlnode = m_xmlDoc.CreateAttribute(name);
                nodes[m_nIndexOfSubNode].Attributes.Append(xmlnode);
            }
            xmlnode.Value = strValue;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetQueryProperty(string name) {
            // The count call both bounds the cursor and reloads nodes, so a cursor past the end,
            // as after MoveNextQuery returned false, yields an empty string instead of an index
            // error.
            if (m_nIndex >= ChildQueriesCount) {
                return "";
            }

            XmlNode xmlnode;
            if (name == null) {
                xmlnode = nodes[m_nIndex];
            }
            else {
                xmlnode = nodes[m_nIndex].Attributes[name];
            }
            if (xmlnode == null) {
                return "";
            }
            else {
                return xmlnode.InnerText;
            }
        }

        public string GetSubNodeProperty(string name, string ParentPath) {
            // ParentPath must be the same full path used for the sub-node moves, because it
            // decides which list nodes holds.
            if (m_nIndexOfSubNode >= ChildSubNodesCount(ParentPath)) {
                return "";
            }

            XmlNode xmlnode;
            if (name == null) {
                xmlnode = nodes[m_nIndexOfSubNode];
            }
            else {
                xmlnode = nodes[m_nIndexOfSubNode].Attributes[name];
            }
            if (xmlnode == null) {
                return "";
            }
            return xmlnode.InnerText;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetProperty(string name, bool bTab) {
            XmlNode node;
            // bTab picks the current tab element, otherwise the filter element itself; a missing
            // attribute reads as an empty string.
            if (bTab)
                node = curTab;
            else
                node = curNode;

            XmlNode xmlnode = node.Attributes[name];
            if (xmlnode == null) {
                return "";
            }
            else {
                return xmlnode.InnerText;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetParentProperty(string name) {
            // Reads an attribute of the element that contains the filter, which for a listed
            // filter is the list element; with no parent it returns an empty string.
            if (curNode.ParentNode != null) {

                XmlNode node = curNode.ParentNode;
                XmlNode xmlnode = node.Attributes[name];
                if (xmlnode == null) {
                    return "";
                }
                else {
                    return xmlnode.InnerText;
                }
            }
            return "";
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public void SetParentProperty(string name, string strValue) {
            // Does nothing when the filter has no parent.
            if (curNode.ParentNode != null) {
                XmlNode nodePar = curNode.ParentNode;
                XmlAttribute xmlnode = nodePar.Attributes[name];
                if (xmlnode == null) {
                    xmlnode = m_xmlDoc.CreateAttribute(name);
                    nodePar.Attributes.Append(xmlnode);
                }
                xmlnode.InnerText = strValue;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="strValue"></param>
        public void SetProperty(string name, bool bTab, string strValue) {
            XmlNode node;
            if (bTab) {
                node = curTab;
            }
            else {
                node = curNode;
            }

            // Updates an existing attribute or appends a new one, so repeated calls never
            // duplicate it.
            XmlAttribute xmlnode = node.Attributes[name];
            if (xmlnode == null) {
                xmlnode = m_xmlDoc.CreateAttribute(name);
                node.Attributes.Append(xmlnode);
            }
            xmlnode.InnerText = strValue;
        }

        public void SelectTab(string p_strTab) {
            // p_strTab is evaluated as an XPath relative to the filter and, when nothing matches,
            // reused as the new element's name; for example, SelectTab("tabgeneral") finds or
            // creates that child.
            curTab = curNode.SelectSingleNode(p_strTab);
            if (curTab == null) //is there are no keywords in the tab, then create a new node
            {
                XmlNode newNode = m_xmlDoc.CreateNode("element", p_strTab, "");
                curTab = curNode.AppendChild(newNode);
            }
        }
        /// <summary>
        /// Returns the Current Tab node
        /// </summary>
        /// <returns></returns>
        public XmlNode returnCurrentTabNode() {
            return curTab;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool MoveFirstQuery() {
            // Also reloads nodes; with no queries the cursor keeps its old value and false is
            // returned.
            if (ChildQueriesCount < 1) {
                return (false);
            }
            m_nIndex = 0;
            return (true);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool MoveFirstSubNode(string ParentPath) {
            if (ChildSubNodesCount(ParentPath) < 1) {
                return (false);
            }
            m_nIndexOfSubNode = 0;
            return (true);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool MoveNextQuery() {
            // Increments before checking, so after the last query the cursor sits one past the end
            // and the getters return empty strings.
            m_nIndex++;
            if (m_nIndex >= ChildQueriesCount) {
                return (false);
            }
            return (true);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool MoveNextSubNode(string ParentPath) {
            m_nIndexOfSubNode++;
            if (m_nIndexOfSubNode >= ChildSubNodesCount(ParentPath)) {
                return (false);
            }

            return (true);
        }
        /// <summary>
        /// Method to set the current query to specified query
        /// </summary>
        /// <param name="p_nQueryIndex"></param>
        /// <returns></returns>
        public bool MoveToQuery(int p_nQueryIndex) {
            // Only the upper bound is checked; the count call also reloads nodes.
            if (p_nQueryIndex < ChildQueriesCount) {
                m_nIndex = p_nQueryIndex;
                return (true);
            }
            return (false);
        }

        public bool MoveToSubNode(int p_nSubNodeIndex, string ParentPath) {
            if (p_nSubNodeIndex < ChildSubNodesCount(ParentPath)) {
                m_nIndexOfSubNode = p_nSubNodeIndex;
                return (true);
            }
            return (false);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_strAttribute"></param>
        /// <param name="p_strValue"></param>
        /// <returns></returns>
        public bool QueryExist(string p_strAttribute, string p_strValue) {
            //query existence
            bool blnExistence = false;
            // Walks the queries from the first and stops on the first one whose attribute (or
            // text, when p_strAttribute is null) equals p_strValue exactly; the cursor is left on
            // that match, or past the end when none matches.
            for (bool blnContinue = MoveFirstQuery(); blnContinue; blnContinue = MoveNextQuery()) {
                string strValue = GetQueryProperty(p_strAttribute);
                if (strValue != null && strValue.Equals(p_strValue)) {
                    blnExistence = true;
                    break;
                }
            }
            return blnExistence;
        }

        public bool SubNodeExist(string p_strAttribute, string p_strValue, string ParentPath) {
            //query existence
            bool blnExistence = false;
            // Same search over the sub-nodes at ParentPath, leaving m_nIndexOfSubNode on the
            // match.
            for (bool blnContinue = MoveFirstSubNode(ParentPath); blnContinue; blnContinue = MoveNextSubNode(ParentPath)) {
                string strValue = GetSubNodeProperty(p_strAttribute, ParentPath);
                if (strValue != null && strValue.Equals(p_strValue)) {
                    blnExistence = true;
                    break;
                }
            }
            return blnExistence;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="node"></param>
        public void CreateTab(XmlNode node) {
            if (node != null) {
                // ImportNode makes a deep copy owned by m_xmlDoc, so a tab taken from another
                // document can be appended; curTab is left unchanged.
                XmlNode importnodeTab = m_xmlDoc.ImportNode(node, true);
                curNode.AppendChild(importnodeTab);
            }
        }
    }
}
