using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProgressDialog
{
	/// <summary>
	/// Modal progress dialog driven by a worker thread through IProgressCallback. Calls may come
	/// from any thread, before the window exists, and End may come before the dialog is shown.
	/// </summary>
	public class LoadReportDialog : Form, IProgressCallback
	{
		private Label m_lblText = new Label();
		private ProgressBar m_progressBar = new ProgressBar();
		private volatile bool m_bEnded;
		private bool m_bShown;

		public LoadReportDialog(bool bShowProgress)
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ControlBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(360, 76);
			m_lblText.SetBounds(12, 12, 336, 20);
			m_progressBar.SetBounds(12, 40, 336, 20);
			m_progressBar.Visible = bShowProgress;
			Controls.Add(m_lblText);
			Controls.Add(m_progressBar);
		}

		/// <summary>Runs on the window's thread once it exists, at once before that.</summary>
		private void Run(MethodInvoker action)
		{
			if (IsHandleCreated && InvokeRequired)
				BeginInvoke(action);
			else
				action();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			m_bShown = true;
			if (m_bEnded)
				Close();
		}

		public void Begin(int minimum, int maximum)
		{
			Run(delegate { m_progressBar.Minimum = minimum; m_progressBar.Maximum = maximum; m_progressBar.Value = minimum; });
		}

		public void setWindowText(string text)
		{
			Run(delegate { Text = text; });
		}

		public void SetText(string text)
		{
			Run(delegate { m_lblText.Text = text; });
		}

		public void StepTo(int value)
		{
			Run(delegate { m_progressBar.Value = Math.Max(m_progressBar.Minimum, Math.Min(m_progressBar.Maximum, value)); });
		}

		public void Increment(int value)
		{
			Run(delegate { StepTo(m_progressBar.Value + value); });
		}

		public void End()
		{
			if (m_bEnded)
				return;
			m_bEnded = true;
			// Closing while the window is still being mapped would leave ShowDialog waiting; OnShown closes it then.
			Run(delegate { if (m_bShown) Close(); });
		}
	}
}
