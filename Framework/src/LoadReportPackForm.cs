using System;
using System.Drawing;
using System.Windows.Forms;
using reporterTORLETRA;

namespace Framework
{
	/// <summary>
	/// The modal "loading report pack" window. It is shown on the UI thread while a worker thread
	/// loads the pack; the worker calls Close when done, which may come before or after ShowDialog.
	/// </summary>
	public class LoadReportPackForm : Form
	{
		private PictureBox	m_picture	= new PictureBox();
		private Label		m_label		= new Label();
		private Timer		m_timer		= new Timer();
		private volatile bool m_bDone	= false;

		public LoadReportPackForm()
		{
			FormBorderStyle		= FormBorderStyle.FixedDialog;
			ControlBox			= false;
			ShowInTaskbar		= false;
			StartPosition		= FormStartPosition.CenterScreen;
			ClientSize			= new Size(360, 64);
			m_picture.SetBounds(12, 16, 32, 32);
			m_picture.SizeMode	= PictureBoxSizeMode.CenterImage;
			m_label.SetBounds(52, 12, 296, 40);
			m_label.TextAlign	= ContentAlignment.MiddleLeft;
			Controls.Add(m_picture);
			Controls.Add(m_label);
			// The worker's Close only sets a flag; the UI thread polls it and closes the window.
			m_timer.Interval	= 100;
			m_timer.Tick		+= new EventHandler(Timer_Tick);
		}

		/// <summary>Shows the pack's main image (TREE_MAIN) and the message.</summary>
		public void SetImageAndMessage(string sPackId, string sMessage)
		{
			Text			= sMessage;
			m_label.Text	= sMessage;
			try
			{
				PluginConfig pc	= new PluginConfig(sPackId.TrimStart(':'));
				string sImage	= new PluginImages(pc.SettingsXMLFile, pc.ImagesFolder).GetImageFile("TREE_MAIN");
				m_picture.Image	= Image.FromFile(sImage.Replace('\\', System.IO.Path.DirectorySeparatorChar));
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogWarning, ex.Message);
			}
		}

		/// <summary>Ends the window; may be called from any thread, also before ShowDialog.</summary>
		public new void Close()
		{
			m_bDone = true;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			m_timer.Start();
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			if (!m_bDone) return;
			m_timer.Stop();
			base.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) m_timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
