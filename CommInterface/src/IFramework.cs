namespace CommInterface
{
	/// <summary>
	/// Interface za komunikaciju izmedju host aplikacije i plugin-a
	/// </summary>
	public interface IFramework
	{

		/// <summary>
		/// Metod za slanje poruka, opstij nego standardni AppServices metodi
		/// </summary>
		/// <param name="sender">Referenca na pozivaoca</param>
		/// <param name="recipient">Primalac poruke. Ako je null, primalac je host aplikacija.</param>
		/// <param name="method">Ime metode. Zasilno case-sensitive</param>
		/// <param name="bringToFront">Da li je control koji je poziv inicirao da dodje u prvi plan. Obavezno setuje na FALSE ako je primalac host application.</param>
		/// <param name="list">Parametri metode</param>
		/// <returns>Status izvrsenja</returns>
		int SendRequest(IPlugin sender, string recipient, string method, bool bringToFront = false, params object[] list);

		/// <summary>
		/// Metod za podesavanje teksta u status baru.
		/// </summary>
		/// <param name="nPanelIndex">Indeks panela u status baru</param>
		/// <param name="status">Tekst</param>
		void SetStatuBarText(IPlugin sender, int nPanelIndex, string status);

		/// <summary>
		/// Metod za dodavanje/insert-ovanje novog childa u tree node 
		/// </summary>
		/// <param name="parentId">Id node-a u koji treba da se doda dete.</param>
		/// <param name="mainPluginId">Id glavnog plugina, u sklopu koga se poziva ovaj metod.</param>
		/// <param name="pluginName">Ime plugina koji ce biti insertovan.</param>
		/// <param name="pluginId">ID plugina koji ce biti insertovan.</param>
		/// <param name="iconPath">Putanja do ikonice plugina.</param>
		/// <param name="selectedIconPath">Putanja do ikonice plugina koji je selektovan..</param>
		/// <param name="IsFavorite">Da li je node fav ili ne</param>
		/// <param name="IsDefault">Ako bi nesto default</param>
		void AddSubnodes(IPlugin sender, string parentId, string mainPluginId, string pluginName, string pluginId, string iconPath, string selectedIconPath, bool IsFavorite, bool IsDefault);

		/// <summary>
		/// Metod za preimenovanje tree node-a.
		/// </summary>
		/// <param name="pluginId">ID node-a koji se preimenuje.</param>
		/// <param name="newName">Novo ime node-a.</param>
		void RenameNode(string pluginId, string newName);

		/// <summary>
		/// Metod za brisanje node-a.
		/// </summary>
		/// <param name="pluginId">ID node-a koji se brise.</param>
		void DeleteNode(string pluginId);

		/// <summary>
		/// Looks up an object by its string id. The result is untyped, so callers must cast it to
		/// the type they expect.
		/// </summary>
		object Repository(string sObjectId);

	}
}
