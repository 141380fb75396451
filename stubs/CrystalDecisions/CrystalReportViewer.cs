// Stand-in for the report viewer control (CrystalDecisions.Windows.Forms): not a report renderer.
// It shows the report source's title and parameter values above a read-only grid of its rows.
using System;
using System.Drawing;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;

namespace CrystalDecisions.Windows.Forms
{
	public class CrystalReportViewer : UserControl
	{
		private Label m_header = new Label();
		private DataGridView m_grid = new DataGridView();
		private object m_source;

		public bool EnableDrillDown = true;

		public CrystalReportViewer()
		{
			m_header.Dock = DockStyle.Top;
			m_header.Height = 48;
			m_header.Font = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Bold);
			m_grid.Dock = DockStyle.Fill;
			m_grid.ReadOnly = true;
			m_grid.AllowUserToAddRows = false;
			m_grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
			Controls.Add(m_grid);
			Controls.Add(m_header);
		}

		public object ReportSource
		{
			get { return m_source; }
			set { m_source = value; RefreshReport(); }
		}

		/// <summary>The rows shown, for a reader of the viewer.</summary>
		public DataGridView Grid { get { return m_grid; } }

		public string HeaderText { get { return m_header.Text; } }

		public void RefreshReport()
		{
			ReportDocument doc = m_source as ReportDocument;
			if (doc == null)
			{
				m_header.Text = "";
				m_grid.DataSource = null;
				return;
			}
			string sText = doc.SummaryInfo.ReportTitle;
			foreach (string sName in doc.m_paramNames)
				sText += "\n" + sName + ": " + (doc.m_paramValues.ContainsKey(sName) ? doc.m_paramValues[sName] : "");
			m_header.Text = sText;
			m_grid.DataSource = doc.m_data;
		}
	}
}
