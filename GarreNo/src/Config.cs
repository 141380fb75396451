using System;
using System.IO;
using System.Xml;

namespace reporterTORLETRA
{
	/// <summary>
	/// Report Center configuration, read from Config.xml in the home folder (the folder of this
	/// assembly). Paths in the file are relative to the home folder. It sits in GarreNo.dll
	/// because the logging reads it and reporterTORLETRA.dll logs through GarreNo.
	/// </summary>
	public static class Config
	{
		public static string HomeFolder
		{
			get { return Path.GetDirectoryName(typeof(Config).Assembly.Location); }
		}

		private static XmlDocument Load()
		{
			XmlDocument doc = new XmlDocument();
			// Read by every process and thread of the program at once, while a setup may rewrite it.
			using (FileStream fs = new FileStream(Path.Combine(HomeFolder, "Config.xml"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
				doc.Load(fs);
			return doc;
		}

		private static string Value(string name)
		{
			XmlNode node = Load().SelectSingleNode("Config/" + name);
			return node == null ? "" : node.InnerText;
		}

		private static string HomePath(string relative)
		{
			return Path.Combine(HomeFolder, relative.Replace('\\', Path.DirectorySeparatorChar));
		}

		public static string DataFolder { get { return HomePath(Value("DataFolder")); } }
		public static string GeneralFolder { get { return HomePath(Value("GeneralFolder")); } }
		public static string TempFolder { get { return Directory.CreateDirectory(HomePath(Value("TempFolder"))).FullName; } }
		public static string SavedReportsFolder { get { return HomePath(Value("SavedReportsFolder")); } }

		public static string DebugFolder
		{
			get { return Directory.CreateDirectory(HomePath(Value("DebugFolder"))).FullName; }
		}

		public static bool Debug { get { return Value("Debug") == "1"; } }
		public static string Build { get { return Value("Build"); } }

		public static string FrameConfigFile { get { return HomePath(Value("FrameConfigFile")); } }
		public static string FrameSettingsFile { get { return HomePath(Value("FrameSettingsFile")); } }
		public static string BrandingFile { get { return HomePath(Value("BrandingFile")); } }
		public static string ScheduledReportsFile { get { return HomePath(Value("ScheduledReportsFile")); } }
		/// <summary>Holds "{0}", which becomes "" or "_" plus the language.</summary>
		public static string ModuleStringsFile { get { return HomePath(Value("ModuleStringsFile")); } }
		public static string EmptyImagePath { get { return HomePath(Value("EmptyImagePath")); } }

		public static string RegistryConfig { get { return Value("RegistryConfig"); } }
		public static string RegistryFramework { get { return Value("RegistryFramework"); } }

		/// <summary>Null when no report pack is installed.</summary>
		public static string[] ReportPackIds
		{
			get
			{
				XmlNodeList packs = Load().SelectNodes("Config/ReportPacks/ReportPack");
				if (packs.Count == 0)
					return null;
				string[] ids = new string[packs.Count];
				for (int i = 0; i < packs.Count; i++)
					ids[i] = packs[i].Attributes["id"].Value;
				return ids;
			}
		}

		private static string PackValue(string sPackId, string name)
		{
			XmlNode attribute = Load().SelectSingleNode("Config/ReportPacks/ReportPack[@id='" + sPackId + "']/@" + name);
			return attribute == null ? "" : attribute.Value;
		}

		/// <summary>"" when the pack is not installed.</summary>
		public static string GetReportPackPath(string sPackId)
		{
			string folder = PackValue(sPackId, "folder");
			return folder.Length == 0 ? "" : HomePath(folder);
		}

		public static string GetReportPackLanguage(string sPackId)
		{
			string language = PackValue(sPackId, "language");
			return language.Length == 0 ? "En" : language;
		}

		public static string GetReportPackBuild(string sPackId)
		{
			return PackValue(sPackId, "build");
		}

		public static bool IsSupportedRuntimeInstalled()
		{
			return true;
		}
	}
}
