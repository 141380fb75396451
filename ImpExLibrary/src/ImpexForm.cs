/*
 * Collects an import or export request in a modal dialog and passes the chosen file on to an
 * ImpexTool. The constructor sets the starting choice and which parts may be included. OnOK checks
 * the selection and has the tool split the path with GetPathAndFile. Only after every check passes
 * does it store the folder and file on the tool and close with OK. The caller reads getIAction and
 * GetProcessItems after that; both stay 0 until an OK succeeds. ShowSynchrDialog is a separate
 * entry point that the worker thread calls during the run.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using reporterTORLETRA;
using ProgressDialog;

namespace ImpExLibrary
{
	/// <summary>
	/// Asks for import or export, what to include and the file. On OK the file is checked as
	/// ImpexConsole does and its folder and name are set on the tool. Process items: 1 RC only,
	/// 2 report packs only, 3 both.
	/// </summary>
	public class ImpexForm : Form
	{
		private ImpexTool m_Tool;
		private ResStrings m_resStrings;
		private RadioButton m_rbImport = new RadioButton();
		private RadioButton m_rbExport = new RadioButton();
		private CheckBox m_chkRC = new CheckBox();
		private CheckBox m_chkRP = new CheckBox();
		private TextBox m_txtFile = new TextBox();
		private Button m_btnBrowse = new Button();
		private Button m_btnOK = new Button();
		private Button m_btnCancel = new Button();
		/// <summary>
		/// 1 import, 2 export; set only by a successful OnOK.
		/// </summary>
		private int m_iAction;
		/// <summary>
		/// 1, 2 or 3 as in the summary; 0 until OK.
		/// </summary>
		private int m_iProcessItems;

		public ImpexForm(ImpexTool tool, bool bIncludeRC, int iAction, ResStrings resStrings, string sReportPackIds)
		{
			m_Tool = tool;
			m_resStrings = resStrings;
			m_resStrings.SetModule("impex");

			Text = m_resStrings.GetString("IDS_Form_Title");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(460, 210);

			m_rbImport.Text = m_resStrings.GetString("IDS_Form_Import");
			m_rbExport.Text = m_resStrings.GetString("IDS_Form_Export");
			m_chkRC.Text = m_resStrings.GetString("IDS_Form_IncludeRC");
			m_chkRP.Text = m_resStrings.GetString("IDS_Form_IncludeRP");
			m_btnBrowse.Text = m_resStrings.GetString("IDS_Form_Browse");
			m_btnOK.Text = m_resStrings.GetString("IDS_Form_OK");
			m_btnCancel.Text = m_resStrings.GetString("IDS_Form_Cancel");
			Label lblFile = new Label();
			lblFile.Text = m_resStrings.GetString("IDS_Form_File");

			m_rbImport.SetBounds(12, 10, 436, 22);
			m_rbExport.SetBounds(12, 34, 436, 22);
			m_chkRC.SetBounds(30, 66, 418, 22);
			m_chkRP.SetBounds(30, 90, 418, 22);
			lblFile.SetBounds(12, 128, 50, 20);
			m_txtFile.SetBounds(62, 126, 290, 22);
			m_btnBrowse.SetBounds(358, 124, 90, 26);
			m_btnOK.SetBounds(262, 170, 90, 28);
			m_btnCancel.SetBounds(358, 170, 90, 28);

			m_rbImport.Name = "rbImport";
			m_rbExport.Name = "rbExport";
			m_chkRC.Name = "chkRC";
			m_chkRP.Name = "chkRP";
			m_txtFile.Name = "txtFile";
			m_btnOK.Name = "btnOK";

			// A pack's own Import/Export page leaves the RC settings out.
			m_rbImport.Checked = iAction == 1;
			// Any iAction other than 1 starts on Export.
			m_rbExport.Checked = iAction != 1;
			// A part that is left out is also disabled, so the user cannot tick it back on.
			m_chkRC.Checked = m_chkRC.Enabled = bIncludeRC;
			// Report packs can only be included when at least one pack id was passed in; null or
			// "" leaves them out.
			m_chkRP.Checked = m_chkRP.Enabled = sReportPackIds != null && sReportPackIds.Length > 0;

			m_btnBrowse.Click += OnBrowse;
			m_btnOK.Click += OnOK;
			m_btnCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = m_btnOK;
			CancelButton = m_btnCancel;
			Controls.AddRange(new Control[] { m_rbImport, m_rbExport, m_chkRC, m_chkRP, lblFile, m_txtFile, m_btnBrowse, m_btnOK, m_btnCancel });
		}

		/// <summary>
		/// Returns 0 when the dialog was cancelled or never confirmed.
		/// </summary>
		public int getIAction()
		{
			return m_iAction;
		}

		public int GetProcessItems
		{
			get
			{
				return m_iProcessItems;
			}
		}

		/// <summary>
		/// Called from the worker thread: shows the synchronisation dialog there until the
		/// tool's sync thread closes it. isDialogShown lets that thread go on.
		/// </summary>
		public void ShowSynchrDialog(LoadReportDialog dialog)
		{
			// Set before ShowDialog, because ShowDialog blocks this thread until the dialog is
			// closed.
			m_Tool.isDialogShown = true;
			dialog.ShowDialog();
		}

		private void OnBrowse(object sender, EventArgs e)
		{
			// Import picks an existing file and export picks a target, so the dialog type follows
			// the radio button at click time.
			FileDialog dialog = m_rbImport.Checked ? (FileDialog)new OpenFileDialog() : new SaveFileDialog();
			dialog.Filter = "XML (*.xml)|*.xml";
			dialog.FileName = m_txtFile.Text;
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				m_txtFile.Text = dialog.FileName;
			}
		}

		private void OnOK(object sender, EventArgs e)
		{
			// Returning without setting DialogResult keeps the form open for a correction.
			if (!m_chkRC.Checked && !m_chkRP.Checked)
			{
				MessageBox.Show(this, m_resStrings.GetString("IDS_Form_NoItems"), Text);
				return;
			}
			m_iAction = m_rbImport.Checked ? 1 : 2;
			// Example: RC ticked and packs unticked gives 1; both ticked give 3; only packs give
			// 2.
			m_iProcessItems = m_chkRC.Checked ? (m_chkRP.Checked ? 3 : 1) : 2;

			string sPath = "";
			string sFile = "";
			// Any result other than 1 is a failure, and sPath then holds the message to show.
			if (m_Tool.GetPathAndFile(m_txtFile.Text, ref sPath, ref sFile) != 1)
			{
				MessageBox.Show(this, sPath, Text);
				return;
			}
			// The folder must exist for either action; only an import also requires the file to be
			// a readable export file.
			if (!Directory.Exists(sPath) || (m_iAction == 1 && !IsExportFile(m_txtFile.Text)))
			{
				MessageBox.Show(this, m_resStrings.GetFormatedString("IDS_Form_BadFile", m_txtFile.Text), Text);
				return;
			}
			// Stored only after all checks, so a failed OK leaves the tool unchanged.
			m_Tool.SetIntermediaryPath = sPath;
			m_Tool.SetIntermediaryFile = sFile;
			DialogResult = DialogResult.OK;
		}

		/// <summary>The import file must exist and hold ExportFile/Export/Product.</summary>
		private bool IsExportFile(string sFile)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(sFile);
				return doc.SelectSingleNode("ExportFile/Export/Product") != null;
			}
			catch (Exception)
			{
				// A missing or malformed file counts as not an export file and is not an error.
				return false;
			}
		}
	}
}
