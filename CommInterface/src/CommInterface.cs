using System.Resources;
using System.Windows.Forms;

namespace CommInterface
{
	/// <summary>
	/// Event koji se okida pri izvrsenju akcije.
	/// </summary>
	public delegate void EventOnAction(object sender);
	/// <summary>
	/// Event koji se okida pri izvrsenju akcije.
	/// </summary>
	public delegate void EventOnUpdate(object sender);
}
