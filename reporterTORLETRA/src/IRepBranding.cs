using System;
using System.Runtime.InteropServices;

namespace reporterTORLETRA
{
	/// <summary>
	/// Summary description for IRepBranding.
	/// </summary>
	[Guid( "85D2941D-E812-435d-9788-0068EFBDD361" )]
	public interface IRepBranding
	{
		/// <summary>
		/// Returns the branding value stored under the given property name.
		/// </summary>
		string	GetProperty( string name );
	}
}
