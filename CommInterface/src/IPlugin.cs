using System.Drawing;
using System.Windows.Forms;

namespace CommInterface
{
	/// <summary>
	/// Definicija sucelja za plugin
	/// </summary>
	public interface IPlugin
	{

		/// <summary>
		/// Pokazivac na konkretni komadi korisnickog interfejsa.
		/// </summary>
		UserControl PluginControl { get;}

		/// <summary>
		/// Pokazivac na sucelje za razmenu poruka
		/// </summary>
		IFramework Framework { set; get; }

		/// <summary>
		/// Id plugina koji se proslednjuje prilikom insert-ovanja.
		/// </summary>
		string PluginID { set; get; }

		/// <summary>
		/// Ikonica plugina za prikazivanje u Tree-u ili MainMenu-u.
		/// </summary>
		Bitmap Icon { get; }

		/// <summary>
		/// Parametri plugina za prikazivanje u Tree-u ili MainMenu-u.
		/// </summary>
		string Parameters{ set; get;}



		/// <summary>
		/// Kolekcija akcija za toolbar.
		/// </summary>
		ActionsCollection ToolbarActions{ get;}

		/// <summary>
		/// Kolekcija akcija za context menu.
		/// </summary>
		ActionsCollection ContextMenuActions { get;}


		/// <summary>
		/// Zadavanje inicijalnog stanja plugina pre nego sto se pojavi u aplikaciji-hosteru.
		/// </summary>
		void Initialize();

		/// <summary>
		/// Trebalo bi odkaciti sve referenci ovog plugina da bi mogao da se izbrise. 
		/// </summary>
		void Dispose();

		/// <summary>
		/// Metod koji host aplikacija poziva da bi komunicirala sa ovim plugin-om.
		/// </summary>
		/// <param name="sender">Od koga je poruka stigla</param>
		/// <param name="method">Ime metoda koji zove. Npr: SetName</param>
		/// <param name="list">Parametri metoda koji autor plugina moze da dizajnira po svojoj zelji.</param>
		/// <returns>Status izvrsenja</returns>
		int OnRequest(IPlugin sender, string method, params object[] list);
	}

}
