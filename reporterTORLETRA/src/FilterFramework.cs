/*
 * Navigates the tool elements under a root node and their filter lists, handing out Filter objects
 * over single filter elements. Two cursors, m_nIndexTools and m_nIndexFilters, track the position.
 * The count properties reload the cached node lists on every read, so indexing depends on which
 * count ran last. MoveToTool, MoveFirstTool or MoveNextTool sets the current tool, which
 * FindFilter, the child-filter iteration, AddFilter and RemoveFilter then work within. Every
 * Filter shares this object's XmlDocument, so edits made through them are written out by
 * SaveFilters.
 */
using System;
using System.Xml;

//Change of v.3.8
using GarreNo;

namespace reporterTORLETRA {
    #region FilterFramework
    /// <summary>
    /// This class interfaces to the filters.xml file...
    /// This class serves as a middle man to provide an interface to the filter
    /// configuration file...
    /// </summary>
    public class FilterFramework
    {
        /// <summary>
        /// Document shared with every Filter handed out, so their edits are saved together.
        /// </summary>
        protected XmlDocument m_xmlDoc;
        /// <summary>
        /// Element whose tool children and SqlQuery children are searched.
        /// </summary>
        protected XmlNode m_xmlToolsRoot;
        /// <summary>
        /// Tool that filter lookups work within; it is null before any move, after a failed
        /// MoveToTool, and after stepping past the last tool.
        /// </summary>
        protected XmlNode m_xmlCurrentTool;
        /// <summary>
        /// Cache of tool elements refreshed by ChildToolsCount; GetSqlQuery fills it with SqlQuery
        /// elements instead.
        /// </summary>
        protected XmlNodeList m_xmlNodesTool;
        protected XmlNodeList m_xmlNodesFilters;
        /// <summary>
        /// Cursor into m_xmlNodesTool, shared by the move methods, GetProperty and GetParentID.
        /// </summary>
        protected int m_nIndexTools;
        /// <summary>
        /// Cursor into the filter list, set by FindFilter, the child-filter iteration and
        /// AddFilter, and read by RemoveFilter.
        /// </summary>
        protected int m_nIndexFilters;


        /// <summary>Number of child filters</summary>
        public int ChildFiltersCount
        {
            get
            {
                if (m_xmlCurrentTool != null)
                {
                    // Filters sit in a Filters element under the tool; each read reloads
                    // m_xmlNodesFilters.
                    m_xmlNodesFilters = m_xmlCurrentTool.SelectNodes("Filters/filter");
                    return m_xmlNodesFilters.Count;
                }
                else
                    return 0;
            }
        }
        /// <summary>Number of child Tools</summary>
        public long ChildToolsCount
        {
            get
            {
                m_xmlNodesTool = m_xmlToolsRoot.SelectNodes("tool");
                return m_xmlNodesTool.Count;
            }
        }
        /// <summary>
        /// Method to check if a  node name exists in current tool
        /// </summary>
        /// <param name="p_strNodeName"></param>
        /// <param name="p_strNodeId"></param>
        /// <param name="p_strReportId"></param>
        /// <returns></returns>
        public bool NodeExists(string p_strNodeName, string p_strNodeId, string p_strReportId)
        {
            bool blnExistence = false;
            // Moves the tool cursor as a side effect, so a caller iterating over tools loses its
            // place.
            MoveToTool(p_strReportId);
            if (m_xmlCurrentTool != null)
            {
                for (Filter filterObj = GetFirstChildFilter(); filterObj != null && !blnExistence; filterObj = GetNextChildFilter())
                {
                    // Two filters clash when their names match ignoring case and surrounding
                    // spaces but their ids differ, so the filter being named, with its own id, is
                    // not reported against itself; for example, name "Daily" with id 5 clashes
                    // with "daily " with id 7.
                    if (p_strNodeName.Trim().ToLower().Equals(filterObj.GetProperty("name", false).Trim().ToLower()))
                    {
                        if (!p_strNodeId.Trim().ToLower().Equals(filterObj.GetProperty("id", false).Trim().ToLower()))
                            blnExistence = true;
                    }
                }
            }
            return blnExistence;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_xmlNode">Tools Root Node</param>
        /// <param name="p_xmlDoc"></param>
        public FilterFramework(XmlNode p_xmlNode, XmlDocument p_xmlDoc)
        {
            m_xmlToolsRoot = p_xmlNode;
            m_xmlDoc = p_xmlDoc;
        }
        /// <summary>
        /// Method to get Parent Id
        /// </summary>
        /// <returns></returns>
        public string GetParentID()
        {
            // Uses the tool cursor left by the last move; the count call first reloads the tool
            // list, so the index refers to tool elements.
            if (m_nIndexTools < ChildToolsCount)
                return m_xmlNodesTool[m_nIndexTools].Attributes["toolId"].InnerText;
            LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "ParentID NOT found!");
            return "";
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public Filter GetDefaultFilter()
        {
            // The default filter is a filter element directly under the tool, unlike the listed
            // ones under Filters; m_xmlCurrentTool must be set.
            return (new Filter(m_xmlCurrentTool.SelectSingleNode("filter"), m_xmlDoc));
        }
        /// <summary>
        /// Method to return tool property value
        /// </summary>
        /// <param name="p_strProperty"></param>
        /// <returns></returns>
        public string GetProperty(string p_strProperty)
        {
            // Unlike the Filter getters, this returns null rather than an empty string for a
            // missing attribute or an out-of-range cursor.
            if (m_nIndexTools < ChildToolsCount)
            {
                XmlNode node = m_xmlNodesTool[m_nIndexTools].Attributes[p_strProperty];
                if (node == null)
                {
                    return null;
                }
                return node.InnerText;
            }
            return null;
        }

        public void MoveToTool(string p_strToolId)
        {
            //remove fav from the report id
            if (p_strToolId.StartsWith("fav"))
                p_strToolId = p_strToolId.Remove(0, 3);

            // Visits tools in order and stops on a tool whose toolId matches or one of whose
            // listed filters has that id, so a filter id also resolves to the tool that contains
            // it.
            for (m_nIndexTools = 0; m_nIndexTools < ChildToolsCount; m_nIndexTools++)
            {
                if (m_xmlNodesTool[m_nIndexTools].Attributes["toolId"].InnerText == p_strToolId)
                {
                    m_xmlCurrentTool = m_xmlNodesTool[m_nIndexTools];
                    break;
                }
                // FindFilter searches m_xmlCurrentTool, so the candidate must be made current
                // before the call.
                m_xmlCurrentTool = m_xmlNodesTool[m_nIndexTools];
                if (FindFilter(p_strToolId) != null)
                {
                    break;
                }
            }
            // When nothing matched, the loop ends with the cursor equal to the count, which is the
            // case logged below.
            if (m_nIndexTools < ChildToolsCount)
                m_xmlCurrentTool = m_xmlNodesTool[m_nIndexTools];
            else
            {
                m_xmlCurrentTool = null;
                LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "Tool {0} NOT found.", p_strToolId);
            }

        }


        public int tempMoveToTool(string p_strToolId)
        {
            int retValFlag = 0;
            //remove fav from the report id
            if (p_strToolId.StartsWith("fav"))
                p_strToolId = p_strToolId.Remove(0, 3);

            for (m_nIndexTools = 0; m_nIndexTools < ChildToolsCount; m_nIndexTools++)
            {
                if (m_xmlNodesTool[m_nIndexTools].Attributes["toolId"].InnerText == p_strToolId)
                {
                    m_xmlCurrentTool = m_xmlNodesTool[m_nIndexTools];
                    break;
                }
                m_xmlCurrentTool = m_xmlNodesTool[m_nIndexTools];
                if (FindFilter(p_strToolId) != null)
                {
                    break;
                }
                retValFlag = 1;
            }
            if (m_nIndexTools < ChildToolsCount)
            {
                m_xmlCurrentTool = m_xmlNodesTool[m_nIndexTools];
                retValFlag = 3;
            }
            else
            {
                m_xmlCurrentTool = null;
                LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "Tool {0} NOT found.", p_strToolId);
                retValFlag = 3;
            }
            return retValFlag;
        }
        /// <summary>
        /// Method to return the SQL query of give id
        /// </summary>
        /// <param name="p_sQueryId"></param>
        /// <param name="sDatabaseType"></param>
        /// <returns></returns>
        public string GetSqlQuery(string p_sQueryId, string sDatabaseType) //Change for MsAccess Filters
        {
            string sqlString;

            try
            {
                sqlString = null;
                // Reuses the tool list and cursor for SqlQuery elements; afterwards m_nIndexTools
                // no longer points at the current tool, while m_xmlCurrentTool is untouched, so
                // move to a tool again before calling GetProperty or GetParentID.
                m_xmlNodesTool = m_xmlToolsRoot.SelectNodes("SqlQuery");
                LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Count = {0}", m_xmlNodesTool.Count);

                //remove fav from the query id
                if (p_sQueryId.StartsWith("fav"))
                    p_sQueryId = p_sQueryId.Remove(0, 3);

                for (m_nIndexTools = 0; m_nIndexTools < m_xmlNodesTool.Count; m_nIndexTools++)
                {
                    if (m_xmlNodesTool[m_nIndexTools].Attributes["id"].InnerText == p_sQueryId)
                        break;
                }

                // For DB_MSACCESS the accessstring attribute is used; any other type prefers
                // sqlstring and falls back to accessstring when sqlstring is absent.
                if (m_nIndexTools < m_xmlNodesTool.Count)
                {
                    //Change for MsAccess Filters
                    if (!sDatabaseType.Equals("DB_MSACCESS"))
                    {
                        XmlAttribute attrSql = m_xmlNodesTool[m_nIndexTools].Attributes["sqlstring"];
                        if (attrSql != null)
                            sqlString = attrSql.Value;
                        else
                            sqlString = m_xmlNodesTool[m_nIndexTools].Attributes["accessstring"].Value;
                    }
                    else
                        sqlString = m_xmlNodesTool[m_nIndexTools].Attributes["accessstring"].Value;
                }
                else
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "Query {0} not found.", p_sQueryId);
            }
            catch (System.Exception e)
            {
                // Any exception, such as a SqlQuery element lacking the attribute being read, is
                // logged and reported as null, the same result as an unknown id.
                LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, e.Message);  
                return null;
            }
            return (sqlString);
        }
        /// <summary>
        /// 
        /// </summary>
        public void MoveFirstTool()
        {
            // Resets the cursor even when there are no tools, in which case no tool is current.
            m_nIndexTools = 0;
            if (ChildToolsCount > 0)
                m_xmlCurrentTool = m_xmlNodesTool[m_nIndexTools];
            else m_xmlCurrentTool = null;
        }
        /// <summary>
        /// 
        /// </summary>
        public void MoveNextTool()
        {
            // Past the last tool the current tool becomes null, which callers can use to end a
            // loop.
            m_nIndexTools++;
            if (m_nIndexTools >= ChildToolsCount)
            {
                m_xmlCurrentTool = null;
            }
            else
                m_xmlCurrentTool = m_xmlNodesTool[m_nIndexTools];
        }
        /// <summary>
        /// Method to get filter by id
        /// </summary>
        /// <param name="p_strFilterId"></param>
        /// <returns></returns>
        public Filter FindFilter(string p_strFilterId)
        {
            Filter filterObj = null;

            //remove fav from the filter id
            if (p_strFilterId.StartsWith("fav"))
                p_strFilterId = p_strFilterId.Remove(0, 3);
            // The leading fav is dropped before comparing, so favX and X find the same filter; ids
            // are compared exactly, case included.
            for (int nFilterIndex = 0; nFilterIndex < ChildFiltersCount; nFilterIndex++)
            {
                string strFilterId = m_xmlNodesFilters[nFilterIndex].Attributes["id"].InnerText;
                if (strFilterId.Equals(p_strFilterId))
                {
                    // Records the position so RemoveFilter can delete the element just found.
                    m_nIndexFilters = nFilterIndex;
                    filterObj = new Filter(m_xmlNodesFilters[nFilterIndex], m_xmlDoc);
                    break;
                }
            }
            return (filterObj);
        }
        /// <summary>
        /// Implement GetFirstChildFilter()
        /// This method returns filter object
        /// </summary>
        /// <returns>Filter</returns>
        public Filter GetFirstChildFilter()
        {
            // Returns null when there is no current tool, since the count is then 0.
            if (ChildFiltersCount < 1)
            {
                return null;
            }
            m_nIndexFilters = 0;

            return new Filter(m_xmlNodesFilters[0], m_xmlDoc);
        }
        /// <summary>
        /// Implement GetNextChildFilter()
        /// This method returns filter object
        /// </summary>
        /// <returns>Filter</returns>
        public Filter GetNextChildFilter()
        {
            // Each call reloads the list, so filters added or removed in the meantime change where
            // the iteration goes next.
            m_nIndexFilters++;
            if (m_nIndexFilters >= ChildFiltersCount)
            {
                return null;
            }

            return new Filter(m_xmlNodesFilters[m_nIndexFilters], m_xmlDoc);
        }
        /// <summary>
        /// Method to return the filter node in the Tool
        /// </summary>
        /// <returns></returns>
        public Filter GetToolFilter()
        {
            // Wraps the first filter in the Filters list, not the default filter returned by
            // GetDefaultFilter.
            return (new Filter(m_xmlCurrentTool.SelectSingleNode("Filters/filter"), m_xmlDoc));
        }
        /// <summary>
        /// Method to add new filter
        /// </summary>
        /// <param name="p_strFilterName"></param>
        public Filter AddFilter(string p_strFilterName)
        {
            XmlNode xmlNewFilterNode = m_xmlDoc.CreateNode(XmlNodeType.Element, "filter", "");
            // Expects the current tool to have a Filters element; the new filter is appended last.
            m_xmlCurrentTool.SelectSingleNode("Filters").AppendChild(xmlNewFilterNode);
            // Counting after the append reloads the list, so the last index is the new element;
            // with two existing filters it lands at index 2.
            m_nIndexFilters = ChildFiltersCount - 1;
            Filter filterObj = new Filter(m_xmlNodesFilters[m_nIndexFilters], m_xmlDoc);
            filterObj.SetProperty("name", false, p_strFilterName);
            return filterObj;
        }
        /// <summary>
        /// Method to save filters
        /// </summary>
        /// <param name="p_strXMlFileName"></param>
        public void SaveFilters(string p_strXMlFileName)
        {
            m_xmlDoc.Save(p_strXMlFileName);
        }
        /// <summary>
        /// Method to remove filter
        /// </summary>
        /// <param name="p_strFilterId"></param>
        public void RemoveFilter(string p_strFilterId)
        {
            if (FindFilter(p_strFilterId) != null && m_nIndexFilters < ChildFiltersCount)
            {
                // FindFilter left both m_nIndexFilters and the reloaded list on the match, so this
                // removes exactly that element.
                m_xmlCurrentTool.SelectSingleNode("Filters").RemoveChild(m_xmlNodesFilters[m_nIndexFilters]);
                // Resets the cursor, because the removed position no longer exists.
                m_nIndexFilters = 0;
            }
        }
    }
    #endregion
}
