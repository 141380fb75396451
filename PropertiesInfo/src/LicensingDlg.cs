/*
 * A key-entry dialog. It opens showing the key manager's current key, and on OK it stores the
 * trimmed entry, saves it and verifies it. Whatever happens, including a caught exception, it then
 * sets an OK dialog result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GarreNo;

namespace PropertiesInfo
{
	/// <summary>
	/// Enters the report pack's licence key: the key is saved in the pack's licensing file and
	/// then checked by the licence component; a refused key is reported to the user.
	/// </summary>
	public class LicensingDlg : System.Windows.Forms.Form
	{
		private LicenseKeyManager	m_keyManager;

		private System.Windows.Forms.PictureBox	pictureBox1;
		private System.Windows.Forms.Label		lblKey;
		protected internal System.Windows.Forms.TextBox edKey;
		private System.Windows.Forms.Button		btnOK;
		private System.Windows.Forms.Button		btnCancel;

		public LicensingDlg(LicenseKeyManager keyManager, string sLanguageId)
		{
			m_keyManager = keyManager;
			// This must run before the next line, because edKey only exists once
			// InitializeComponent has created it.
			InitializeComponent();
			edKey.Text = m_keyManager.LicensingClass.LicenseKey;
		}

		private void InitializeComponent()
		{
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblKey = new System.Windows.Forms.Label();
			this.edKey = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.pictureBox1.Image = Properties.Resources.licenseKey;
			this.pictureBox1.Location = new System.Drawing.Point(12, 12);
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.lblKey.Text = "License key:";
			this.lblKey.Location = new System.Drawing.Point(56, 12);
			this.lblKey.Size = new System.Drawing.Size(300, 16);
			this.edKey.Name = "edKey";
			this.edKey.Location = new System.Drawing.Point(56, 32);
			this.edKey.Size = new System.Drawing.Size(300, 20);
			this.btnOK.Name = "btnOK";
			this.btnOK.Text = "OK";
			this.btnOK.Location = new System.Drawing.Point(200, 68);
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(281, 68);
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(370, 104);
			this.Controls.AddRange(new Control[] { this.pictureBox1, this.lblKey, this.edKey, this.btnOK, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Licensing";
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				m_keyManager.LicensingClass.LicenseKey = edKey.Text.Trim();
				// The key is saved before verification, so a refused key also stays stored.
				m_keyManager.LicensingClass.SaveUpdates();
				if(!m_keyManager.VerifyLicenseKey())
				{
					string sMessage = (m_keyManager.LicenseKeyStatus == LicenseKeyManager.KeyStatus.Expired) ? Properties.Resources.msgEvalExp : Properties.Resources.msgInvalidKey;
					MessageBox.Show(this, sMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
			catch(Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
				MessageBox.Show(this, Properties.Resources.msgErrorOcc, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// This runs after success, after a refusal and after a logged error alike, so the
			// dialog result alone does not tell whether the key was accepted.
			this.DialogResult = DialogResult.OK;
		}
	}
}
