// Stand-in for the report engine (CrystalDecisions.CrystalReports.Engine): not a report renderer.
// A report template here is a plain text file of "Title=", "Parameter=" and "Subreport=" lines
// ('#' starts a comment). The document takes its rows from a DataTable, keeps the parameter
// values, and exports title, parameters and rows to a plain tab-separated text file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
	public class SummaryInfo
	{
		public string ReportTitle = "";
	}

	public class Subreports : IEnumerable
	{
		internal List<ReportDocument> m_list = new List<ReportDocument>();
		public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }
	}

	public class ReportDocument : Component
	{
		private SummaryInfo m_summary = new SummaryInfo();
		private Subreports m_subreports = new Subreports();
		internal DataTable m_data;
		// parameter names in template order, with their values (null until set)
		internal List<string> m_paramNames = new List<string>();
		internal Dictionary<string, object> m_paramValues = new Dictionary<string, object>();

		public string Name { get; internal set; }
		public SummaryInfo SummaryInfo { get { return m_summary; } }
		public Subreports Subreports { get { return m_subreports; } }

		public virtual void Load(string filename)
		{
			string sFile = filename.Replace('\\', Path.DirectorySeparatorChar);
			if (!File.Exists(sFile))
				throw new LoadSaveReportException("Load report failed: " + filename);
			Close();
			foreach (string sLine in File.ReadAllLines(sFile))
			{
				int i = sLine.IndexOf('=');
				if (sLine.StartsWith("#") || i < 0)
					continue;
				string sKey = sLine.Substring(0, i).Trim(), sValue = sLine.Substring(i + 1).Trim();
				if (sKey == "Title")
					m_summary.ReportTitle = sValue;
				else if (sKey == "Parameter")
					m_paramNames.Add(sValue);
				else if (sKey == "Subreport")
				{
					ReportDocument sub = new ReportDocument();
					sub.Name = sValue;
					sub.m_summary.ReportTitle = sValue;
					m_subreports.m_list.Add(sub);
				}
			}
			Name = Path.GetFileNameWithoutExtension(sFile);
		}

		public virtual void SetDataSource(DataTable dataTable)
		{
			m_data = dataTable;
		}

		public virtual void SetParameterValue(string name, object val)
		{
			if (!m_paramNames.Contains(name))
				throw new ArgumentException("Invalid parameter field name: " + name);
			m_paramValues[name] = val;
		}

		/// <summary>
		/// formatType is ignored in this stub, which always writes the plain tab-separated text
		/// that Write produces, unlike the real ReportDocument, which exports in the format that
		/// was asked for, such as PDF or Excel.
		/// </summary>
		public virtual void ExportToDisk(ExportFormatType formatType, string fileName)
		{
			using (StreamWriter w = new StreamWriter(fileName))
				Write(w);
		}

		private void Write(TextWriter w)
		{
			w.WriteLine(m_summary.ReportTitle);
			foreach (string sName in m_paramNames)
				w.WriteLine(sName + ": " + (m_paramValues.ContainsKey(sName) ? m_paramValues[sName] : ""));
			if (m_data != null)
			{
				string[] row = new string[m_data.Columns.Count];
				for (int i = 0; i < row.Length; i++)
					row[i] = m_data.Columns[i].ColumnName;
				w.WriteLine(string.Join("\t", row));
				foreach (DataRow r in m_data.Rows)
				{
					for (int i = 0; i < row.Length; i++)
						row[i] = Convert.ToString(r[i]);
					w.WriteLine(string.Join("\t", row));
				}
			}
			foreach (ReportDocument sub in m_subreports)
			{
				w.WriteLine();
				sub.Write(w);
			}
		}

		public virtual void Close()
		{
			m_data = null;
			m_paramNames.Clear();
			m_paramValues.Clear();
			m_subreports.m_list.Clear();
		}
	}

	public class LoadSaveReportException : Exception
	{
		public LoadSaveReportException(string message) : base(message) { }
	}
}

namespace CrystalDecisions.Shared
{
	public enum ExportFormatType { NoFormat = 0 }
}
