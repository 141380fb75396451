namespace Framework
{
	/// <summary>
	/// The pack id and node key of the options node last loaded, used by its context menu.
	/// </summary>
	public class OptionsNodeDetails
	{
		public string PluginId	= "";
		public string NodeTag	= "";
	}
}
