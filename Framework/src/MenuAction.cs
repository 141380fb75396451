namespace Framework
{
	/// <summary>
	/// What a main menu item does, read from its configuration: action, parameters, tool id and
	/// translation id.
	/// </summary>
	public class MenuAction
	{
		public string Action		= "";
		public string Parameters	= "";
		public string ToolId		= "";
		public string TranslationId	= "";
	}
}
