using System.Windows.Forms;

namespace Framework
{
	/// <summary>
	/// One step of the Back/Forward history: combo index, pane index, node and its pack's index.
	/// </summary>
	public class HistoryEntry
	{
		public int		ProductSelection;
		public int		PaneIndex;
		public TreeNode	Node;
		public int		TreeIndex;
	}
}
