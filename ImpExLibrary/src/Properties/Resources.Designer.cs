using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;


namespace ImpExLibrary.Properties
{
	/// <summary>
	/// Strongly-typed resource class for looking up localized strings
	/// </summary>
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[DebuggerNonUserCode]
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal Resources()
		{
		}

		/// <summary>
		/// Returns the cached ResourceManager instance used by this class
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (ReferenceEquals(resourceMan, null))
				{
					resourceMan = new System.Resources.ResourceManager("ImpExLibrary.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		/// <summary>
		/// Overrides the current thread's UI culture for lookups through this class
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		private static string Get(string name)
		{
			return ResourceManager.GetString(name, resourceCulture);
		}

		internal static string errorCheckRp { get { return Get("errorCheckRp"); } }
		internal static string errorCustomRpImport { get { return Get("errorCustomRpImport"); } }
		internal static string errorFileCreatedNewerBuild { get { return Get("errorFileCreatedNewerBuild"); } }
		internal static string errorFindRcNode { get { return Get("errorFindRcNode"); } }
		internal static string errorImport { get { return Get("errorImport"); } }
		internal static string errorImportCustomReport { get { return Get("errorImportCustomReport"); } }
		internal static string errorImportFavReport { get { return Get("errorImportFavReport"); } }
		internal static string errorImportScheduleRep { get { return Get("errorImportScheduleRep"); } }
		internal static string errorReportSkipped { get { return Get("errorReportSkipped"); } }
		internal static string failedStr { get { return Get("failedStr"); } }
		internal static string importFavReport { get { return Get("importFavReport"); } }
		internal static string importingSchedRep { get { return Get("importingSchedRep"); } }
		internal static string importRCConfig { get { return Get("importRCConfig"); } }
		internal static string importScheduledReport { get { return Get("importScheduledReport"); } }
		internal static string loadRPDLL { get { return Get("loadRPDLL"); } }
		internal static string msgBackingOriginal { get { return Get("msgBackingOriginal"); } }
		internal static string msgBackupFiles { get { return Get("msgBackupFiles"); } }
		internal static string msgCreateExpNode { get { return Get("msgCreateExpNode"); } }
		internal static string msgCreateNode { get { return Get("msgCreateNode"); } }
		internal static string msgCreatingNode { get { return Get("msgCreatingNode"); } }
		internal static string msgDBSettings { get { return Get("msgDBSettings"); } }
		internal static string msgExpConString { get { return Get("msgExpConString"); } }
		internal static string msgExpCustomReport { get { return Get("msgExpCustomReport"); } }
		internal static string msgExpCustomReports { get { return Get("msgExpCustomReports"); } }
		internal static string msgExpCustomReportsFinished { get { return Get("msgExpCustomReportsFinished"); } }
		internal static string msgExpDefSched { get { return Get("msgExpDefSched"); } }
		internal static string msgExpFavReports { get { return Get("msgExpFavReports"); } }
		internal static string msgExpFavRp { get { return Get("msgExpFavRp"); } }
		internal static string msgExportingSet { get { return Get("msgExportingSet"); } }
		internal static string msgExpRPData { get { return Get("msgExpRPData"); } }
		internal static string msgExpSchedReports { get { return Get("msgExpSchedReports"); } }
		internal static string msgExpSchedSettings { get { return Get("msgExpSchedSettings"); } }
		internal static string msgExpSchReport { get { return Get("msgExpSchReport"); } }
		internal static string msgExpSetings { get { return Get("msgExpSetings"); } }
		internal static string msgFailedObtMutex { get { return Get("msgFailedObtMutex"); } }
		internal static string msgFindExpNode { get { return Get("msgFindExpNode"); } }
		internal static string msgImpConnectionString { get { return Get("msgImpConnectionString"); } }
		internal static string msgImpCustomR { get { return Get("msgImpCustomR"); } }
		internal static string msgImpdefScheduling { get { return Get("msgImpdefScheduling"); } }
		internal static string msgImpDefSettings { get { return Get("msgImpDefSettings"); } }
		internal static string msgImpFavR { get { return Get("msgImpFavR"); } }
		internal static string msgImportedSettings { get { return Get("msgImportedSettings"); } }
		internal static string msgImpSchedR { get { return Get("msgImpSchedR"); } }
		internal static string msgImpSettings { get { return Get("msgImpSettings"); } }
		internal static string msgLoadDll { get { return Get("msgLoadDll"); } }
		internal static string msgRCSettings { get { return Get("msgRCSettings"); } }
		internal static string msgRestoreFiles { get { return Get("msgRestoreFiles"); } }
		internal static string msgSettingsErr { get { return Get("msgSettingsErr"); } }
		internal static string msgSyncScheduler { get { return Get("msgSyncScheduler"); } }
		internal static string msgUnableToSynchronize { get { return Get("msgUnableToSynchronize"); } }
		internal static string msgUnspecFileName { get { return Get("msgUnspecFileName"); } }
		internal static string successImportCustomReports { get { return Get("successImportCustomReports"); } }
		internal static string successStr { get { return Get("successStr"); } }
		internal static string syncError { get { return Get("syncError"); } }
		internal static string syncMessage { get { return Get("syncMessage"); } }
		internal static string syncMutexError { get { return Get("syncMutexError"); } }
		internal static string syncTitleString { get { return Get("syncTitleString"); } }
		internal static string titleSaveLog { get { return Get("titleSaveLog"); } }
	}
}
