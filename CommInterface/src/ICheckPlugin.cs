using System.Windows.Forms;

namespace CommInterface
{
	/// <summary>
	/// Okruzenje gde ce se implementacija ovog interfejsa prikazati
	/// </summary>
	public enum CheckEnvironment{
		///<summary>
		/// Plugin se prikazuje u Property Page-u
		///</summary>
		PropertyPage,
		/// <summary>
		/// Plugin se prikazuje kao wizzard za unos potpuno novog checka.
		/// </summary>
		NewCheckWizzard
	}

	/// <summary>
	/// Definicija eventa kad je objekat izmenjen.
	/// </summary>
	public delegate void OnChangeEvent();

	/// <summary>
	/// Interface definicija plugina
	/// </summary>
	public interface ICheckPlugin
	{
		/// <summary>
		/// Pokazivac na konkretni komadi korisnickog interfejsa.
		/// </summary>
		UserControl PluginControl { get;}

		/// <summary>
		/// Setovanje inicijalnog stanja plugina pre prikazivanja.
		/// </summary>
		/// <param name="environment">Okruzenje gde se plugin instancira</param>
		/// <param name="checkType">Argument</param>
		/// <param name="checkId">Id checka ciji podaci se prikazuju.</param>
		void Initialize(CheckEnvironment environment, string checkType, long checkId);

		/// <summary>
		/// Metod za izbacivanje pluginova iz memorije.
		/// </summary>
		void Dispose();

		/// <summary>
		/// Metod koji se poziva pri pritisku na dugme SAVE.
		/// </summary>
		void Save();

		/// <summary>
		/// Metod koji se poziva pri pritisku na dugme SAVE.
		/// </summary>
		/// <returns>Niz dodatih ID-jeva</returns>
		long[] AddCheck(string[] computersNames, long[] foldersId);
		
		/// <summary>
		/// Metod koji se poziva pri pritisku na dugme CANCEL.
		/// </summary>
		void Cancel();

		/// <summary>
		/// Validacija unesenih podataka i prikaz poruke u slucaju greske.
		/// </summary>
		/// <param name="Silent">Da li da se without user intervecetion zavrsiti validacija podataka.</param>
		bool ValidateData(bool Silent);

		///<summary>
		/// Event koji se okida pri izmeni podataka u plugin-u.
		///</summary>
		event OnChangeEvent OnChange;
	}
}
