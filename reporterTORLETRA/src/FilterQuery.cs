/*
 * Reads a query list and each query's choices from an XML node using two cursors: m_nIndexQuery
 * picks a Query child and m_nIndexConditons picks a Choices/Choice beneath it. MoveToQuery and
 * MoveToCondition scan by name and leave the cursors on the match, after which the Get property
 * methods read attributes. The count properties reload the node lists, so a query must be selected
 * before its conditions are read.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace reporterTORLETRA {
	/// <summary>
	/// This class serves as a middle man to provide an interface to the filter
	/// configuration file...
	/// </summary>
	public class FilterQuery 
	{
		//FilterQuery attributes...
		protected XmlNode curNode;
		/// <summary>
		/// 
		/// </summary>
		protected XmlNodeList nodesQuery;
		/// <summary>
		/// 
		/// </summary>
		protected XmlNodeList nodesConditions;
		/// <summary>
		/// 
		/// </summary>
		protected int m_nIndexQuery;
		/// <summary>
		/// 
		/// </summary>
		protected int m_nIndexConditons;
		
		/// <summary>
		/// 
		/// </summary>
		public long ChildQueriesCount 
		{ 
			get
			{
				nodesQuery = curNode.SelectNodes("Query");
				return nodesQuery.Count;
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public long ChildConditionsCount 
		{ 
			get
			{
				if(m_nIndexQuery < ChildQueriesCount)
				{
					// Conditions come from the query under the cursor; an out-of-range cursor
					// counts as no conditions.
					nodesConditions = nodesQuery[m_nIndexQuery].SelectNodes("Choices/Choice");
					return nodesConditions.Count;
				}
				else
					return 0;
			}
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="node"></param>
		public FilterQuery(XmlNode node)
		{
			curNode = node;
			m_nIndexConditons = 0;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public string GetConditionProperty(string name)
		{
			// nodesConditions holds whatever the last ChildConditionsCount read loaded, so
			// GetFirstCondition or MoveToCondition must run first.
			XmlNode xmlnode = nodesConditions[m_nIndexConditons].Attributes[name];
			if(xmlnode == null)
			{
				return "";
			}
			return xmlnode.InnerText;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public string GetQueryProperty(string name)
		{
			XmlNode xmlnode = nodesQuery[m_nIndexQuery].Attributes[name];
			if(xmlnode == null)
			{
				return "";
			}
			return xmlnode.InnerText;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public string GetFirstCondition()
		{
			if (ChildConditionsCount < 1)
			{
				return null;
			}
			m_nIndexConditons = 0;
			return GetConditionProperty("Condition");
		}
		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public string GetNextCondition()
		{
			// Checks before incrementing, so the cursor stays on the last condition; with three
			// conditions, index 2 meets 3 - 1 and null is returned.
			if (m_nIndexConditons >= ChildConditionsCount - 1)
			{
				return null;
			}
			m_nIndexConditons++;
			return GetConditionProperty("Condition");
		}
		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public string GetFirstQuery()
		{
			if (ChildQueriesCount < 1)
			{
				return null;
			}
			m_nIndexQuery = 0;
			return GetQueryProperty("Name");
		}
		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public string GetNextQuery()
		{
			if (m_nIndexQuery >= ChildQueriesCount - 1)
			{
				return null;
			}
			m_nIndexQuery++;
			return GetQueryProperty("Name");
		}

		public bool MoveToQuery(string p_strQuery)
		{
			string strQuery = GetFirstQuery();
			// Compares the Name attribute exactly; a missing Name reads as an empty string and can
			// only match an empty target.
			while(strQuery != null && !strQuery.Equals(p_strQuery))
			{
				strQuery = GetNextQuery();
			}
			if (strQuery != null)
				return true;
			else
				return false;
		}

		public bool MoveToCondition(string p_strCondition)
		{
			string strCondition = GetFirstCondition();
			while(strCondition != null && !strCondition.Equals(p_strCondition))
			{
				strCondition = GetNextCondition();
			}
			if (strCondition != null)
				return true;
			else
				return false;
		}
	}
}
