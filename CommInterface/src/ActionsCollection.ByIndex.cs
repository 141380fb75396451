using System;
using System.Collections;

namespace CommInterface
{
	/// <summary>
	/// Summary description for ActionCollection.
	/// </summary>
	public partial class ActionsCollection : CollectionBase
	{
		/// <summary>
		/// Insert-ovanje akcije u kolekciju
		/// </summary>
		/// <param name="aIndex">Indeks u koji insert-ujemo</param>
		/// <param name="actionNew">Referenca novog clana kolekcije</param>
		public virtual void Insert(int aIndex, ActionItem actionNew )
		{
			// An index equal to Count appends. Any index outside 0..Count makes the inner list
			// throw.
			InnerList.Insert(aIndex, actionNew);
		}

		/// <summary>
		/// Remove-ovanje akcije sa indeksom aIndex
		/// </summary>
		/// <param name="aIndex"></param>
		public virtual void Remove(int aIndex )
		{
			// An index outside 0..Count-1 is ignored, and nothing is removed.
			try
			{
				// Proveri index da li pripada ArrayList-i
				if (aIndex > Count - 1 || aIndex < 0)
				{   }
				else
				{
					InnerList.RemoveAt(aIndex);
				}
			}
			catch(Exception e)
			{
				System.Diagnostics.Debug.WriteLine( "{0} Exception caught.", e );
			}
		}

		/// <summary>
		/// Indexer za pristup clanovima kolekcije.
		/// </summary>
		public ActionItem this[int index] 
		{
			get 
			{ 
				// Read-only indexer. An index outside 0..Count-1 throws from the inner list.
				return (ActionItem)(InnerList[index]); 
			}
		}
	}
}
