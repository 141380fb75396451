using System.Collections;

namespace Framework
{
	/// <summary>
	/// The plug-ins the host has loaded, in the order they were added.
	/// </summary>
	public class FrameworkPlugins : CollectionBase
	{
		public int Add(FrameworkPlugin plugin)
		{
			return List.Add(plugin);
		}

		public void Remove(FrameworkPlugin plugin)
		{
			List.Remove(plugin);
		}

		/// <summary>The first entry with that plug-in id, or null. Case is ignored: ids come back
		/// lower-cased from the links of the plug-ins' pages (http://link_id_&lt;id&gt;).</summary>
		public FrameworkPlugin Find(string sPluginId)
		{
			foreach (FrameworkPlugin plugin in List)
				if (string.Equals(plugin.PluginID, sPluginId, System.StringComparison.OrdinalIgnoreCase)) return plugin;
			return null;
		}
	}
}
