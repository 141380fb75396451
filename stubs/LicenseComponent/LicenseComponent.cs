// Stand-in for the licence component behind reporterTORLETRA.ILicenseKeyManager (the
// maker's key checker, which cannot be had here). It refuses every key: no key is valid,
// and no evaluation period is granted.
using System.Collections;

namespace LicenseComponent
{
	/// <summary>
	/// Always answers that the key is invalid.
	/// </summary>
	public class LicenseKeyChecker : reporterTORLETRA.ILicenseKeyManager
	{
		private const int INVALID_GIVEN_KEY = -25201;

		public bool Initialize(string sDllPath)
		{
			return true;
		}

		public string GetEncodedGUID(int iProductId, params object[] objGUIDInfo)
		{
			return null;
		}

		public int VerifyLicenseKey(string sLicenseKey, int iProductId, Hashtable hSettingsTable, object objKeyInfo, ref int iEvaluationDays, ref string sMessage)
		{
			iEvaluationDays = 0;
			sMessage = "The license key is invalid.";
			return INVALID_GIVEN_KEY;
		}
	}
}
