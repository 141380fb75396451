using System.Drawing;
using System.Windows.Forms;

namespace CommInterface
{
	/// <summary>
	/// Predstavlja apstraktnu klasu za plugin koji ne mora da implementira sve metode iz IPlugin-a
	/// </summary>
	public abstract class FrameworkPlugin : IPlugin
	{
		/// <summary>
		/// Plugin nece da dodaje custom user control
		/// </summary>
		UserControl IPlugin.PluginControl
		{
			// These members are explicit IPlugin implementations, so they can only be reached
			// through an IPlugin reference, not through a FrameworkPlugin variable. This plugin
			// never supplies a control or an icon.
			get { return null; }
		}

		/// <summary>
		/// Referenca na Framework.
		/// </summary>
		protected IFramework _Framework;

		/// <summary>
		/// Referenca na Framework.
		/// </summary>
		IFramework IPlugin.Framework
		{
			get { return _Framework; }
			set { _Framework = value; }
		}

		/// <summary>
		/// Ime plugina koje je generata framework.
		/// </summary>
		string IPlugin.PluginID
		{
			get { return _PluginId; }
			set { _PluginId = value; }
		}
		/// <summary>
		/// Ikonica plugina za prikazivanje u Tree-u ili MainMenu-u.
		/// </summary>
		Bitmap IPlugin.Icon
		{
			get { return null; }
		}

		/// <summary>
		/// Parametri plugina
		/// </summary>
		string IPlugin.Parameters
		{
			// Starts as an empty string. The host may overwrite it through IPlugin.
			get { return _Parameters; }
			set { _Parameters = value; }
		}

		/// <summary>
		/// Kolekcija akcija za toolbar.
		/// </summary>
		ActionsCollection IPlugin.ToolbarActions
		{
			// Both action collections stay null until a subclass assigns them. The getters hand
			// back whatever is in the field, including null.
			get { return _ToolbarActions; }
		}

		/// <summary>
		/// Kolekcija akcija za context menu.
		/// </summary>
		ActionsCollection IPlugin.ContextMenuActions
		{
			get { return _ContextMenuActions; }
		}

		/// <summary>
		/// Zadavanje inicijalnog stanja plugina pre nego sto se pojavi u aplikaciji-hosteru.
		/// </summary>
		void IPlugin.Initialize()
		{ }

		/// <summary>
		/// Trebalo bi odkaciti sve referenci ovog plugina da bi mogao da se izbrise. 
		/// </summary>
		void IPlugin.Dispose()
		{}

		/// <summary>
		/// Metod koji host aplikacija poziva da bi komunicirala sa ovim plugin-om.
		/// </summary>
		/// <param name="sender">Od koga je poruka stigla</param>
		/// <param name="method">Ime metoda koji zove. Npr: SetName</param>
		/// <param name="list">Parametri metoda koji autor plugina moze da dizajnira po svojoj zelji.</param>
		/// <returns>Status izvrsenja</returns>
		int IPlugin.OnRequest(IPlugin sender, string method, params object[] list)
		{ return 0; }

		/// <summary>
		/// Ime plugina
		/// </summary>
		protected string _PluginId = "";

		/// <summary>
		/// Parametri plugina
		/// </summary>
		protected string _Parameters = "";

		/// <summary>
		/// Kolekcija akcija za context menu.
		/// </summary>
		public ActionsCollection _ContextMenuActions;

		/// <summary>
		/// Kolekcija akcija za toolbar.
		/// </summary>
		public ActionsCollection _ToolbarActions;


	}
}
