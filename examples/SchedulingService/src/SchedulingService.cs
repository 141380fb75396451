using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using CommInterface;
using reporterTORLETRA;

namespace SchedulingService
{
	/// <summary>
	/// Example: the report scheduling service's part, which is a Windows service these machines
	/// lack. For one report pack, each enabled schedule whose date has come is run once through
	/// its report plug-in's GenerateScheduledReport, with the pack's main plug-in answering the
	/// scheduling information; the result and the scheduling activity messages are printed.
	///     mono SchedulingService.exe [packId]
	/// </summary>
	class SchedulingService
	{
		static int Main(string[] args)
		{
			string sPackId = args.Length > 0 ? args[0] : "MainPluginSample";
			PluginConfig pack = new PluginConfig(sPackId);
			// the pack's tool (under MainPlugin) names the main plug-in's dll, its children the report plug-ins'
			FxTool tools = new Framework(pack.PluginFramework).MainPlugin.FindTool(sPackId);
			IPlugin mainPlugin = Create(Path.Combine(Config.HomeFolder, tools.GetProperty("dll")), sPackId);
			ResStrings strings = new ResStrings(Config.ModuleStringsFile);
			strings.SetModule("Scheduler");

			// the due schedules are listed first, since each generation reads the file again
			ArrayList due = new ArrayList();
			ScheduleSettings schedules = new Framework(Config.ScheduledReportsFile).ScheduleReports;
			for (bool bNext = schedules.MoveFirstReport(); bNext; bNext = schedules.MoveNextReport())
			{
				string sDate = schedules.GetProperty("date");
				if (schedules.GetProperty("applicationid") == sPackId && schedules.GetProperty("enabled") == "True" && sDate.Length > 0
					&& DateTime.FromOADate(Convert.ToDouble(sDate, new CultureInfo("en-US"))) <= DateTime.Now)
					due.Add(new string[] { schedules.GetProperty("id"), schedules.GetProperty("categoryid") });
			}

			int nFailed = 0;
			foreach (string[] schedule in due)
			{
				IPlugin report = Create(Path.Combine(pack.PluginFolder, tools.FindTool(schedule[1]).GetProperty("dll")), schedule[1]);
				report.OnRequest(null, "SetItemId", schedule[0]);
				int nResult = report.OnRequest(null, "GenerateScheduledReport", schedule[0], Config.ScheduledReportsFile, "",
					mainPlugin, strings, pack.PluginDataFile, pack.PluginConfigFile);
				Console.WriteLine("{0}: {1} {2}", schedule[0], nResult == 0 ? "generated" : "failed", ((AppPlugin.AppPlugIn)report).SchedulingActivityMessages);
				if (nResult != 0)
					nFailed++;
			}
			return nFailed;
		}

		/// <summary>The plug-in of a dll, made and initialized as the host does, but with no framework.</summary>
		static IPlugin Create(string sDll, string sId)
		{
			foreach (Type type in Assembly.LoadFrom(sDll.Replace('\\', Path.DirectorySeparatorChar)).GetTypes())
			{
				if (type.IsPublic && !type.IsAbstract && typeof(IPlugin).IsAssignableFrom(type))
				{
					IPlugin plugin = (IPlugin)Activator.CreateInstance(type);
					plugin.PluginID = sId;
					plugin.Initialize();
					return plugin;
				}
			}
			throw new ArgumentException("No plug-in in " + sDll);
		}
	}
}
