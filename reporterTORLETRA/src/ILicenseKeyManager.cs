using System.Collections;

namespace reporterTORLETRA
{
	/// <summary>
	/// Summary description for ILicenseKeyManager.
	/// </summary>
	public interface ILicenseKeyManager
	{
		#region Methods
		/// <summary>
		/// Initialize and loads settings for the class.
		/// </summary>
		/// <param name="sDllPath" type="string">
		///     <para>
		///			The DLL's path
		///     </para>
		/// </param>
		/// <returns>
		///		True if the class successfully intializes.
		/// </returns>
		bool Initialize( string sDllPath );

		/// <summary>
		/// Call this method to get the info to lock the key.
		/// </summary>
		/// <param name="iProductId" type="int">
		///     <para>
		///			The CRM product id.
		///     </para>
		/// </param>
		/// <param name="objGUIDInfo" type="object">
		///     <para>
		///			An array of parameters to specify in which data the digst is generated.
		///     </para>
		/// </param>
		/// <returns>
		///		The encoded GUID. Returns null if there is an error.
		/// </returns>
		string GetEncodedGUID( int iProductId, params object[] objGUIDInfo );

		/// <summary>
		/// Call this method to fuillfill the License Key check request.
		/// </summary>
		/// <param name="sLicenseKey" type="string">
		///     <para>
		///			The license key that needs to be verified.
		///     </para>
		/// </param>
		/// <param name="iProductId" type="int">
		///     <para>
		///			Contains the CRM product id.
		///     </para>
		/// </param>
		/// <param name="hSettingsTable" type="Hashtable">
		///     <para>
		///			Hashtable with current settings.
		///     </para>
		/// </param>
		/// <param name="objKeyInfo" type="object">
		///     <para>
		///			An array of parameters to specify in which data the digst is generated.
		///     </para>
		/// </param>
		/// <param name="iEvaluationDays" type="int">
		///     <para>
		///			Outputs the number of days to evaluate the product.
		///     </para>
		/// </param>
		/// <param name="sMessage" type="string">
		///     <para>
		///			The custom error message.
		///     </para>
		/// </param>
		/// <returns>
		///		The license check result:
		///		> 0			Could not determine how many more days of evaluation the product has.
		///		> 1			Evaluation.
		///		> 2			Full.
		///		> 0			Evaluation is expired.
		///		> > -25200	The license key (license code saved in settings) is invalid.  
		///		> > -25201	The license key (given license code) is invalid.  
		///		> > -25202	License key has expired.
		///		> > -25203	There was a problem determining the expiration date.
		/// </returns>
		int VerifyLicenseKey( string sLicenseKey, int iProductId, Hashtable hSettingsTable, object objKeyInfo, ref int iEvaluationDays, ref string sMessage );
		#endregion
	}
}
