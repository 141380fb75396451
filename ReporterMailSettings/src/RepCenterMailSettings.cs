using System;
using System.Windows.Forms;
using reporterTORLETRA;

namespace ReporterMailSettings
{
	//This file hold all main functionality to update the config file from input arguments
	internal class RepCenterMailSettings
	{
		private Framework m_Framework = null;
		private ScheduleSettings m_Settings = null;

		// read config file from the hart of the same SCHEDULE REPORTS to target the same physical config file!.
		private String m_sConfigFile = Config.ScheduledReportsFile; 

		public RepCenterMailSettings(string[] args)
		{
			try
			{
				m_Framework = new Framework();
				// Uses the same file as the scheduler so that both read and write one physical
				// config.
				m_Framework.SetXMLFileName(m_sConfigFile);

				m_Settings = m_Framework.ScheduleSettings;

				//activate e-mail plugin
				m_Settings.SetWorkingNode("email");
				// Marks e-mail as used before any argument is read.
				m_Settings.SetProperty("isUsed", "1");

				//extract and save arguments to configuration element.
				ExtractArguments(args);
			}
			catch(Exception e)
			{				
				MessageBox.Show(e.Message, "RepMailSettings - Constructor");
			}
		}

		[STAThread]
		static void Main(string[] args)
		{
			try
			{
				new RepCenterMailSettings(args);
			}
			catch(Exception e)
			{				
				MessageBox.Show(e.Message, "RepMailSettings - Main()");
			}
		}

		//Parse values after colon, and return value as string
		private string ParseValueAfterColon(string sArg)
		{
			try
			{
				// Without a colon, IndexOf gives -1, so pos is 0 and the whole argument is
				// returned trimmed.
				int pos = sArg.IndexOf(':') + 1;
				return sArg.Substring(pos, sArg.Length-pos).Trim();
			}
			catch
			{
				//just silently return an empty value
				return "";
			}
		}

		//Get arguments and save them
		private bool ExtractArguments(string[] args)
		{
			try
			{
				string sData = "";
				string sAuthUserName = "";
				string sAuthPassword = "";
				string sAppID = "";
				string sNewKey = "";
				string sFolderName = "";

				bool isSMTP = false;
				bool isSaveLicense = false;
				bool isSaveFolder = false;

				bool isUserAndPassOnly = false;

				if(args != null)
				{
					// Two arguments are assumed to be the username and password pair, and this
					// decides whether isSMTP is reset below.
					if(args.Length == 2)
						isUserAndPassOnly = true;

					for(int i = 0; i < args.Length; i++)
					{
						if(args[i].ToLower().StartsWith("/to:"))
						{
							sData = ParseValueAfterColon(args[i]);
							m_Settings.SetProperty("to", sData);
						}
						else if(args[i].ToLower().StartsWith("/cc:"))
						{
							sData = ParseValueAfterColon(args[i]);
							m_Settings.SetProperty("cc", sData);
						}
						else if(args[i].ToLower().StartsWith("/from:"))
						{
							sData = ParseValueAfterColon(args[i]);
							m_Settings.SetProperty("from", sData);
						}
						else if(args[i].ToLower().StartsWith("/server:"))
						{
							sData = ParseValueAfterColon(args[i]);
							m_Settings.SetProperty("server", sData);
						}
						else if(args[i].ToLower().StartsWith("/port:"))
						{
							sData = ParseValueAfterColon(args[i]);
							m_Settings.SetProperty("port", sData);
						}
						else if(args[i].ToLower().StartsWith("/authsmtp"))
						{
							isSMTP = true;
						}
						else if(args[i].ToLower().StartsWith("/username:"))
						{
							sAuthUserName = ParseValueAfterColon(args[i]);
						}
						else if(args[i].ToLower().StartsWith("/password:"))
						{
							sAuthPassword = ParseValueAfterColon(args[i]);
						}
						else if(args[i].ToLower().StartsWith("/format:"))
						{
							sData = ParseValueAfterColon(args[i]);
							m_Settings.SetProperty("format", sData);
						}
						else if(args[i].ToLower().StartsWith("/applicationid:"))
						{
							isSaveLicense = true;
							sAppID = ParseValueAfterColon(args[i]);
						}
						else if(args[i].ToLower().StartsWith("/key:"))
						{
							isSaveLicense = true;
							sNewKey = ParseValueAfterColon(args[i]);
						}
						else if(args[i].ToLower().StartsWith("/folder:"))
						{
							isSaveFolder = true;
							sFolderName = ParseValueAfterColon(args[i]);
						}
					}

					//was license key parameters sent?
					if(isSaveLicense)
					{
						PluginConfig pConfig = new PluginConfig(sAppID);
						Licensing lic = new Licensing(pConfig.LicensingFile);
						
						// An empty /key, or one never given, stores an empty licence key.
						lic.LicenseKey = sNewKey.Trim();	
						lic.SaveUpdates();
					}

					// The login is saved with /authsmtp (anywhere among the arguments), or when the two
					// arguments are the username and the password, in either order.
					bool isLogin = isUserAndPassOnly && (args[0].ToLower().StartsWith("/username:") && args[1].ToLower().StartsWith("/password:")
						|| args[0].ToLower().StartsWith("/password:") && args[1].ToLower().StartsWith("/username:"));
					if(isSMTP || isLogin)
					{
						if(isSMTP)
							m_Settings.SetProperty("isSMTP", "1");
						m_Settings.SetProperty("username", sAuthUserName);
						// The password is written through the encrypting setter, never as plain
						// text.
						m_Settings.SetEncryptProperty("password", sAuthPassword);
					}
					else if(isUserAndPassOnly == false) //dont set isSMTP to false if only username and password are sent!
					{
						m_Settings.SetProperty("isSMTP", "0");
					}

					if(isSaveFolder)
					{
						// This switches the working node, so all e-mail properties must already be
						// set above this step.
						m_Settings.SetWorkingNode("folder");
						m_Settings.SetProperty("isUsed", "1");
						m_Settings.SetProperty("folder", sFolderName);
					}


					//save this to file
					m_Settings.SaveConfigFile(m_sConfigFile);

					//if we come this far, then it has worked
					return true;
				}
				
				return false;
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message, "RepMailSettings - ExtractArguments()");
				return false;
			}
		}
	}
}
