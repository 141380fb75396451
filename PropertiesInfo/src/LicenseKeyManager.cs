using System;
using System.IO;
using System.Reflection;
using GarreNo;
using reporterTORLETRA;

namespace PropertiesInfo
{
	/// <summary>
	/// Checks the report pack's licence key. The key is kept in the pack's licensing file
	/// (Licensing); the licence component (the ILicenseKeyManager in LicenseComponent.dll in the
	/// home folder) decides its status from the key and the pack's settings.
	/// </summary>
	public class LicenseKeyManager
	{
		public enum KeyStatus
		{
			Invalid,
			Evaluation,
			Licensed,
			Expired,
			Freeware
		}

		private const string _LicenseComponentFile = "LicenseComponent.dll";

		private PluginConfig		m_pluginConfig;
		private Licensing			m_licensing;
		private ILicenseKeyManager	m_licenseComponent;
		private KeyStatus			m_keyStatus = KeyStatus.Invalid;
		private int					m_iEvaluationDays = 0;
		private int					m_iDaysPassed = 0;

		/// <summary>
		/// With bVerify the key is checked at once, so LicenseKeyStatus is known from the start.
		/// </summary>
		public LicenseKeyManager(PluginConfig pc, bool bVerify)
		{
			m_pluginConfig = pc;
			m_licensing = new Licensing(pc.LicensingFile);
			if(bVerify)
				VerifyLicenseKey();
		}

		public Licensing LicensingClass
		{
			get { return m_licensing; }
		}

		public KeyStatus LicenseKeyStatus
		{
			get { return m_keyStatus; }
		}

		/// <summary>
		/// The evaluation period the licence component gives, in days.
		/// </summary>
		public int EvaluationDays
		{
			get { return m_iEvaluationDays; }
		}

		/// <summary>
		/// The licence component reports no days passed, so this stays 0.
		/// </summary>
		public int DaysPassed
		{
			get { return m_iDaysPassed; }
		}

		/// <summary>
		/// Asks the licence component about the saved key; list[0], when given, is the key
		/// information of the asking report plug-in. Returns true for a licensed or evaluation
		/// key. Any failure leaves the status Invalid.
		/// </summary>
		public bool VerifyLicenseKey(params object[] list)
		{
			int iEvaluationDays = 0;
			string sMessage = "";
			m_keyStatus = KeyStatus.Invalid;
			try
			{
				if(m_licenseComponent == null)
					m_licenseComponent = LoadLicenseComponent();

				PluginSettings pluginSettings = new PluginSettings(m_pluginConfig.SettingsDTAFile, null);
				object objKeyInfo = (list != null && list.Length > 0) ? list[0] : null;
				switch(m_licenseComponent.VerifyLicenseKey(m_licensing.LicenseKey, pluginSettings.ProductId, pluginSettings.SettingsTable, objKeyInfo, ref iEvaluationDays, ref sMessage))
				{
					case 2:
						m_keyStatus = KeyStatus.Licensed;
						break;
					case 1:
						m_keyStatus = KeyStatus.Evaluation;
						break;
					case 0:
					case -25202:
						m_keyStatus = KeyStatus.Expired;
						break;
					default:
						LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "License key refused: {0}", sMessage);
						break;
				}
			}
			catch(Exception e)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
			}
			m_iEvaluationDays = iEvaluationDays;
			return m_keyStatus == KeyStatus.Licensed || m_keyStatus == KeyStatus.Evaluation;
		}

		private ILicenseKeyManager LoadLicenseComponent()
		{
			Assembly assembly = Assembly.LoadFrom(Path.Combine(Config.HomeFolder, _LicenseComponentFile));
			foreach(Type type in assembly.GetTypes())
			{
				if(!type.IsAbstract && typeof(ILicenseKeyManager).IsAssignableFrom(type))
				{
					ILicenseKeyManager component = (ILicenseKeyManager)Activator.CreateInstance(type);
					if(component.Initialize(typeof(LicenseKeyManager).Assembly.Location))
						return component;
				}
			}
			throw new Exception("No licence component in " + _LicenseComponentFile);
		}
	}
}
