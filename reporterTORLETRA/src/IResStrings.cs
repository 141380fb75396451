using System;

namespace reporterTORLETRA
{
	/// <summary>
	/// Summary description for IResStrings.
	/// </summary>
	public interface IResStrings
	{
		#region Methods
		/// <summary>
		/// Call this method to specify which strings module should be loaded.
		/// </summary>
		/// <param name="module" type="string">
		///     <para>
		///			<para>
		///			(ie, 
		///			 attachment, 
		///			 exception, 
		///			 messages) 
		///			File name without ".xml"
		///			</para>
		///     </para>
		/// </param>
		void SetModule( string module );

		/// <summary>
		/// Call this method to get the Resource String specified by the string ID.
		/// </summary>
		/// <param name="id" type="string">
		///     <para>
		///			String ID.
		///     </para>
		/// </param>
		string GetString( string id );
		#endregion
	}
}
