using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using reporterTORLETRA;

namespace ImpExLibrary
{
	/// <summary>
	/// Progress and result form of one import or export run. The worker thread writes to it,
	/// also before its window exists: such calls are kept and run on the form's thread once the
	/// window is there. Each step is a tree line with its result (image 1 ok, 2 warning,
	/// 3 failed); setMainLabel ends the run and enables Close.
	/// </summary>
	public class ProcessForm : Form
	{
		private Label m_lblMessage = new Label();
		private Label m_lblSubMessage = new Label();
		private TreeView m_tvSteps = new TreeView();
		private Label m_lblDetails = new Label();
		private Label m_lblWarning = new Label();
		private Label m_lblMain = new Label();
		private Button m_btnClose = new Button();
		private TreeNode[] m_lastNodes = new TreeNode[3];
		private List<MethodInvoker> m_pending = new List<MethodInvoker>();
		private bool m_bReady;
		private ResStrings m_resStrings;
		private string m_sKeyword;

		public ProcessForm(int action, ResStrings resStrings, ImpexTool tool)
		{
			m_resStrings = resStrings;
			m_resStrings.SetModule("impex");
			m_sKeyword = m_resStrings.GetString(action == 1 ? "IDS_Prefix_Import" : "IDS_Prefix_Export");

			Text = m_sKeyword;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(520, 420);

			ImageList images = new ImageList();
			foreach (Color color in new Color[] { Color.LightGray, Color.Green, Color.Orange, Color.Red })
			{
				Bitmap bmp = new Bitmap(16, 16);
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.FillEllipse(new SolidBrush(color), 3, 3, 10, 10);
				}
				images.Images.Add(bmp);
			}
			m_tvSteps.ImageList = images;
			m_tvSteps.ShowNodeToolTips = true;
			m_tvSteps.NodeMouseHover += OnNodeMouseHover;

			m_lblMessage.SetBounds(12, 10, 496, 20);
			m_lblSubMessage.SetBounds(24, 32, 484, 20);
			m_tvSteps.SetBounds(12, 56, 496, 250);
			m_lblDetails.SetBounds(12, 310, 496, 34);
			m_lblWarning.SetBounds(12, 346, 496, 20);
			m_lblWarning.ForeColor = Color.DarkOrange;
			m_lblMain.SetBounds(12, 372, 390, 36);
			m_lblMain.Font = new Font(Font, FontStyle.Bold);
			m_btnClose.SetBounds(418, 380, 90, 28);
			m_btnClose.Text = m_resStrings.GetString("IDS_Process_Close");
			m_btnClose.Enabled = false;
			m_btnClose.Click += delegate { Close(); };
			m_lblMessage.Name = "lblMessage";
			m_tvSteps.Name = "tvSteps";
			m_lblWarning.Name = "lblWarning";
			m_lblMain.Name = "lblMain";
			m_btnClose.Name = "btnClose";
			Controls.AddRange(new Control[] { m_lblMessage, m_lblSubMessage, m_tvSteps, m_lblDetails, m_lblWarning, m_lblMain, m_btnClose });
		}

		// the thread that made the form, which shows it
		private System.Threading.Thread m_owner = System.Threading.Thread.CurrentThread;

		/// <summary>Runs on the form's thread; kept until the window exists.</summary>
		private void Run(MethodInvoker action)
		{
			lock (m_pending)
			{
				if (!m_bReady)
				{
					m_pending.Add(action);
					return;
				}
			}
			// Mono reports InvokeRequired false for a moment after the handle exists
			if (System.Threading.Thread.CurrentThread != m_owner)
				BeginInvoke(action);
			else
				action();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			lock (m_pending)
			{
				foreach (MethodInvoker action in m_pending)
					action();
				m_pending.Clear();
				m_bReady = true;
			}
		}

		/// <summary>Level 0 is the current part (RC or a pack), level 1 its current step.</summary>
		public void setMessage(int level, string message)
		{
			Run(delegate { (level == 0 ? m_lblMessage : m_lblSubMessage).Text = message; });
		}

		public void addDebugMessage(int tabCount, string message, string result)
		{
			addDebugMessage(tabCount, message, result, null);
		}

		/// <summary>
		/// Adds a step line under the last line of the level above; its details show on hover.
		/// </summary>
		public void addDebugMessage(int tabCount, string message, string result, string errorDetails)
		{
			Run(delegate
			{
				int level = Math.Max(0, Math.Min(tabCount, m_lastNodes.Length - 1));
				TreeNode node = new TreeNode(string.IsNullOrEmpty(result) ? message : message + " - " + result);
				node.ImageIndex = result == ImpExLibrary.Properties.Resources.successStr ? 1 : result == ImpExLibrary.Properties.Resources.failedStr ? 3 : 0;
				node.SelectedImageIndex = node.ImageIndex;
				node.ToolTipText = errorDetails ?? "";
				if (level == 0 || m_lastNodes[level - 1] == null)
					m_tvSteps.Nodes.Add(node);
				else
					m_lastNodes[level - 1].Nodes.Add(node);
				node.EnsureVisible();
				m_lastNodes[level] = node;
			});
		}

		public void setWarningMsg()
		{
			Run(delegate { m_lblWarning.Text = m_resStrings.GetString("IDS_Process_Warning"); });
		}

		/// <summary>The run has ended: shows its result and lets the user close the form.</summary>
		public void setMainLabel(bool success)
		{
			Run(delegate
			{
				m_lblMain.Text = string.Format(m_resStrings.GetString(success ? "IDS_Process_Done" : "IDS_Process_Failed"), m_sKeyword);
				m_lblMain.ForeColor = success ? Color.Green : Color.Red;
				m_btnClose.Enabled = true;
			});
		}

		public void setLastTreeNode(int level, int imageIdx)
		{
			Run(delegate
			{
				TreeNode node = m_lastNodes[Math.Max(0, Math.Min(level, m_lastNodes.Length - 1))];
				if (node != null)
				{
					node.ImageIndex = imageIdx;
					node.SelectedImageIndex = imageIdx;
				}
			});
		}

		public void disableMouse_HoverLabel_Events()
		{
			m_tvSteps.NodeMouseHover -= OnNodeMouseHover;
		}

		private void OnNodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e)
		{
			m_lblDetails.Text = e.Node.ToolTipText;
		}
	}
}
