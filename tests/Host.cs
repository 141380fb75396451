using System.Collections.Generic;
using CommInterface;

namespace Tests
{
	/// <summary>
	/// The host as the plug-ins see it: keeps each request and node they send, hands requests on to
	/// the plug-ins it holds, and answers "EnableCaching".
	/// </summary>
	class Host : IFramework
	{
		public Dictionary<string, IPlugin> Plugins = new Dictionary<string, IPlugin>();
		/// <summary>Each request as { recipient, method, bringToFront, list }.</summary>
		public List<object[]> Sent = new List<object[]>();
		public List<string> Nodes = new List<string>();
		public bool Caching;

		public object[] Last(string method) { return Sent.FindLast(s => (string)s[1] == method); }

		/// <summary>Each request as "recipient method arg,arg" (a single string[] argument spread).</summary>
		public List<string> Lines
		{
			get
			{
				return Sent.ConvertAll(s =>
				{
					object[] list = (object[])s[3];
					return s[0] + " " + s[1] + " " + string.Join(",", list.Length == 1 && list[0] is string[] ? (object[])list[0] : list);
				});
			}
		}

		public int SendRequest(IPlugin sender, string recipient, string method, bool bringToFront = false, params object[] list)
		{
			Sent.Add(new object[] { recipient, method, bringToFront, list });
			return Plugins.ContainsKey(recipient) ? Plugins[recipient].OnRequest(sender, method, list) : 0;
		}
		public void SetStatuBarText(IPlugin sender, int nPanelIndex, string status) { }
		public void AddSubnodes(IPlugin sender, string parentId, string mainPluginId, string pluginName, string pluginId, string iconPath, string selectedIconPath, bool IsFavorite, bool IsDefault)
		{
			Nodes.Add(parentId + "/" + pluginId + ":" + pluginName + (IsFavorite ? " fav" : "") + (IsDefault ? " default" : ""));
		}
		public void RenameNode(string pluginId, string newName) { }
		public void DeleteNode(string pluginId) { }
		public object Repository(string sObjectId) { return sObjectId == "EnableCaching" ? (object)Caching : null; }
	}
}
