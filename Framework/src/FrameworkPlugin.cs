using System.Windows.Forms;

namespace Framework
{
	/// <summary>
	/// The host's record of a loaded plug-in instance and the tree node that shows it.
	/// </summary>
	public class FrameworkPlugin
	{
		public CommInterface.IPlugin	Instance;
		public bool						Initialized;
		public TreeNode					TreeNode;
		public string					PluginID;
		public string					PluginFileName;
		public bool						HasMultipleInstances;
	}
}
