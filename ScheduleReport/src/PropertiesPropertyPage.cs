/*
 * Builds a fixed dialog in code by stacking rows down a shared vertical cursor, then fills it from
 * the email and folder nodes of the scheduled reports file. OK checks the e-mail fields only when
 * sending is ticked, and shows the first problem it finds. Otherwise it writes both nodes back,
 * encrypting the password, saves the file and sets an OK result. Load and save errors are logged.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using reporterTORLETRA;
using GarreNo;

namespace ScheduleReport
{
	/// <summary>
	/// The default scheduling options: the e-mail and folder settings under
	/// Configuration/Settings/Default of the scheduled reports file, the same ones
	/// ReporterMailSettings.exe writes. A schedule is mailed and saved with these.
	/// </summary>
	public class PropertiesPropertyPage : Form
	{
		private string m_strConfigFile = Config.ScheduledReportsFile;
		private CheckBox checkEmail = new CheckBox();
		private TextBox textTo = new TextBox();
		private TextBox textCC = new TextBox();
		private TextBox textFrom = new TextBox();
		private TextBox textServer = new TextBox();
		private TextBox textPort = new TextBox();
		private CheckBox checkSMTP = new CheckBox();
		private TextBox textUsername = new TextBox();
		private TextBox textPassword = new TextBox();
		private NumericUpDown numEmailFormat = new NumericUpDown();
		private CheckBox checkFolder = new CheckBox();
		private TextBox textFolder = new TextBox();
		private Button buttonOK = new Button();
		private Button buttonCancel = new Button();
		/// <summary>
		/// This is the vertical layout cursor: each AddRow places its row at this y and then moves
		/// it 28 pixels down.
		/// </summary>
		private int m_nTop;

		public PropertiesPropertyPage(string languageId)
		{
			// The texts come in the language the host set for the plug-in.
			Properties.Resources.Culture = new CultureInfo(languageId);
			Text = Properties.Resources.landetroConfigurationTitle;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 400);

			PictureBox pictureEmail = new PictureBox();
			pictureEmail.Image = Properties.Resources.AlertingOptions32;
			pictureEmail.Bounds = new Rectangle(10, 10, 32, 32);
			Controls.Add(pictureEmail);
			// A start of 14 puts the first row beside the 32-pixel icon at y 10, and the ten
			// e-mail rows end at 14 + 10 × 28 = 294.
			m_nTop = 14;
			AddRow(null, checkEmail, "checkEmail", "Send the reports by e-mail");
			AddRow("To:", textTo, "textTo", null);
			AddRow("CC:", textCC, "textCC", null);
			AddRow("From:", textFrom, "textFrom", null);
			AddRow("Server:", textServer, "textServer", null);
			AddRow("Port:", textPort, "textPort", null);
			AddRow(null, checkSMTP, "checkSMTP", "The server requires authentication");
			AddRow("Username:", textUsername, "textUsername", null);
			AddRow("Password:", textPassword, "textPassword", null);
			AddRow("Format:", numEmailFormat, "numEmailFormat", null);
			textPassword.PasswordChar = '*';

			PictureBox pictureFolder = new PictureBox();
			pictureFolder.Image = Properties.Resources.folder;
			pictureFolder.Bounds = new Rectangle(10, m_nTop + 10, 16, 16);
			Controls.Add(pictureFolder);
			// The gap makes room for the folder icon at 304. Its two rows end at 360, so the
			// buttons sit at 370 and reach 393, inside the 400-pixel client height.
			m_nTop += 10;
			AddRow(null, checkFolder, "checkFolder", "Save the reports in a folder");
			AddRow("Folder:", textFolder, "textFolder", null);

			buttonOK.Text = "OK";
			buttonOK.Name = "buttonOK";
			buttonOK.Bounds = new Rectangle(250, m_nTop + 10, 75, 23);
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Text = "Cancel";
			buttonCancel.Bounds = new Rectangle(335, m_nTop + 10, 75, 23);
			buttonCancel.DialogResult = DialogResult.Cancel;
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;

			LoadSettings();
		}

		private void AddRow(string label, Control control, string name, string text)
		{
			if (label != null)
			{
				Label l = new Label();
				l.Text = label;
				l.Bounds = new Rectangle(50, m_nTop + 3, 80, 20);
				Controls.Add(l);
			}
			control.Name = name;
			if (text != null)
				control.Text = text;
			// Labelled rows put the control at x 135, beside an 80-pixel label at x 50. Unlabelled
			// check boxes span from x 50 instead, and both kinds end at x 405.
			control.Bounds = label != null ? new Rectangle(135, m_nTop, 270, 20) : new Rectangle(50, m_nTop, 355, 20);
			Controls.Add(control);
			m_nTop += 28;
		}

		private void LoadSettings()
		{
			try
			{
				Framework fw = new Framework();
				fw.SetXMLFileName(m_strConfigFile);
				ScheduleSettings settings = fw.ScheduleSettings;
				settings.SetWorkingNode("email");
				// Flags are stored as "1" or "0", and any other value leaves the box unticked.
				checkEmail.Checked = settings.GetProperty("isUsed") == "1";
				textTo.Text = settings.GetProperty("to");
				textCC.Text = settings.GetProperty("cc");
				textFrom.Text = settings.GetProperty("from");
				textServer.Text = settings.GetProperty("server");
				textPort.Text = settings.GetProperty("port");
				checkSMTP.Checked = settings.GetProperty("isSMTP") == "1";
				textUsername.Text = settings.GetProperty("username");
				textPassword.Text = settings.GetEncryptProperty("password");
				// A stored format outside the control's range (0 to 100 unless changed) throws
				// here, and the catch then skips the folder fields.
				numEmailFormat.Value = ToFormat(settings.GetProperty("format"));
				// The working node decides which element GetProperty reads, so isUsed below is the
				// folder's flag, not the e-mail's.
				settings.SetWorkingNode("folder");
				checkFolder.Checked = settings.GetProperty("isUsed") == "1";
				textFolder.Text = settings.GetProperty("folder");
			}
			catch (Exception ex)
			{
				// A failed load is only logged: fields read before the failure keep their values,
				// and the rest stay empty.
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}

		private static int ToFormat(string value)
		{
			int n;
			// Empty or non-numeric text gives 0; for example "3" gives 3 and "" gives 0.
			return int.TryParse(value, out n) ? n : 0;
		}

		// Returns the message for the first invalid field, or null when all are valid.
		private string ValidateSettings()
		{
			// With e-mail off nothing is checked, so OK saves the e-mail fields exactly as typed.
			if (!checkEmail.Checked)
				return null;
			if (textTo.Text.Trim().Length == 0)
				return Properties.Resources.messageToEmpty;
			if (!ValidAddresses(textTo.Text))
				return Properties.Resources.messageToInvalid;
			if (textCC.Text.Trim().Length > 0 && !ValidAddresses(textCC.Text))
				return Properties.Resources.messageCCInvalid;
			if (textFrom.Text.Trim().Length == 0)
				return Properties.Resources.messageFromEmpty;
			// A blank server, or one with an inner space such as "smtp host", is refused.
			if (textServer.Text.Trim().Length == 0 || textServer.Text.Trim().IndexOf(' ') >= 0)
				return Properties.Resources.messageInvalidServer;
			int nPort;
			// After trimming, the port must parse to a number from 1 to 65535: " 25 " passes,
			// while "0" and "70000" fail. The report control's Mail converts this value to an int.
			if (!int.TryParse(textPort.Text.Trim(), out nPort) || nPort < 1 || nPort > 65535)
				return Properties.Resources.messageInvalidPort;
			// A username is required only when authentication is ticked, and the password is never
			// checked.
			if (checkSMTP.Checked && textUsername.Text.Trim().Length == 0)
				return Properties.Resources.messageInvalidUsername;
			return null;
		}

		private static bool ValidAddresses(string addresses)
		{
			foreach (string address in addresses.Split(';', ','))
			{
				if (address.Trim().Length == 0)
					continue;
				try
				{
					new System.Net.Mail.MailAddress(address.Trim());
				}
				catch (FormatException)
				{
					return false;
				}
			}
			return true;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			string strError = ValidateSettings();
			if (strError != null)
			{
				MessageBox.Show(this, strError, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// Returning without setting DialogResult keeps the dialog open for correction.
				return;
			}
			try
			{
				Framework fw = new Framework();
				fw.SetXMLFileName(m_strConfigFile);
				ScheduleSettings settings = fw.ScheduleSettings;
				settings.SetWorkingNode("email");
				settings.SetProperty("isUsed", checkEmail.Checked ? "1" : "0");
				settings.SetProperty("to", textTo.Text.Trim());
				settings.SetProperty("cc", textCC.Text.Trim());
				settings.SetProperty("from", textFrom.Text.Trim());
				settings.SetProperty("server", textServer.Text.Trim());
				settings.SetProperty("port", textPort.Text.Trim());
				settings.SetProperty("isSMTP", checkSMTP.Checked ? "1" : "0");
				settings.SetProperty("username", textUsername.Text.Trim());
				// Text values are stored trimmed, matching what validation checked, while the
				// password is kept untrimmed and encrypted.
				settings.SetEncryptProperty("password", textPassword.Text);
				settings.SetProperty("format", numEmailFormat.Value.ToString());
				settings.SetWorkingNode("folder");
				settings.SetProperty("isUsed", checkFolder.Checked ? "1" : "0");
				settings.SetProperty("folder", textFolder.Text.Trim());
				settings.SaveConfigFile(m_strConfigFile);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Default scheduling options saved to " + m_strConfigFile);
				// The result is set only after the save succeeds, so a failed save leaves the
				// dialog open with the error shown.
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
				MessageBox.Show(this, ex.Message, Text);
			}
		}
	}
}
