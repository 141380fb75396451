using System.Drawing;

namespace CommInterface
{
	/// <summary>
	/// Definicija stavke menija.
	/// </summary>
	public class ActionItem
	{
		/// <summary>
		/// Ime akcije u sklopu plug-inu. 
		/// </summary>
		public string Name 
		{ 
			// Name, Caption and Hint start as empty strings, never null, until a caller assigns
			// null.
			get { return strName; }
			set { strName = value; } 
		}

		/// <summary>
		/// Ispisano ime akcije.
		/// </summary>
		public string Caption
		{
			get { return strCaption; }
			set { strCaption = value; }
		}
		/// <summary>
		/// Tooltip akcije.
		/// </summary>
		public string Hint
		{
			get { return strHint; }
			set { strHint = value; }
		}

		/// <summary>
		/// Odredjuje da li je akcija omogucena. Koristi se pri izgradnji menija/toolbara
		/// </summary>
		public bool Enabled
		{
			// Defaults to true, so a new action is enabled unless a caller turns it off.
			get { return bEnabled; }
			set {bEnabled=value;}
		}

		/// <summary>
		/// Indikacija da li akcija zapocinje novu grupu u menijima
		/// </summary>
		public bool StartsGroup
		{
			// StartsGroup, Default and Checked all default to false.
			get { return bStartsGroup; }
			set { bStartsGroup = value; }
		}

		/// <summary>
		/// Ikonica akcije.
		/// </summary>
		public Image ItemImage
		{
			get { return imgIcon; }
			set 
			{ 
				// Only the reference is stored, so changes to the image object show up wherever
				// this action is drawn.
				imgIcon = value; 
			}
		}

		/// <summary>
		/// Akcije u sklopu trenutne
		/// </summary>
		public ActionsCollection SubActions
		{
			// Read-only: each action creates its own empty collection, so this is never null.
			// Submenu entries are added through the returned collection.
			get { return actionsSubmenus; }
		}

		/// <summary>
		/// Indikacija da li je akcija default selektovana u menijima.
		/// </summary>
		public bool Default
		{
			get { return bDefault; }
			set {bDefault = value;}
		}

		/// <summary>
		/// Indikacija da li je akcija cekirana u menijima.
		/// </summary>
		public bool Checked
		{
			get { return bChecked; }
			set {bChecked = value;}
		}
		
		/// <summary>
		/// Event koji se okida pri izvrsenju akcije.
		/// </summary>
		public event EventOnAction OnAction;

		/// <summary>
		/// Metod koji izvrsava akciju. Okida event OnAction.
		/// </summary>
		public void DoAction()
		{
			// Passes this action as the sender, so one handler can serve several actions and tell
			// them apart. An action without a handler does nothing.
			if (OnAction != null)
				OnAction(this);
		}

		#region private members

		///<summary>
		///Ime akcije u sklopu plug-inu.
		///</summary>
		private string strName = "";

		///<summary>
		///Ispisano ime akcije.
		///</summary>
		private string strCaption = "";
		
		///<summary>
		///Tooltip akcije.
		///</summary>
		private string strHint = "";

		///<summary>
		///Odredjuje da li je akcija omogucena. Koristi se pri izgradnji menija/toolbara
		///</summary>
		private bool bEnabled = true;

		///<summary>
		///Indikacija da li akcija zapocinje novu grupu u menijima
		///</summary>
		private bool bStartsGroup;
		
		///<summary>
		///Indikacija da li je akcija default selektovana u menijima.
		///</summary>
		private bool bDefault;

		///<summary>
		///Indikacija da li je akcija cekirana u menijima.
		///</summary>
		private bool bChecked;

		///<summary>
		///Ikonica akcije.
		///</summary>
		private Image imgIcon;

		///<summary>
		///Akcije u sklopu trenutne
		///</summary>
		private ActionsCollection actionsSubmenus = new ActionsCollection();

		#endregion

	}


}
