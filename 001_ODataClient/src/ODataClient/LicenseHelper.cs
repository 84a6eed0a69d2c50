using System;

namespace ODataClient {
	/// <summary>
	/// Looks up the licence installed for a product. No licence is installed with this build, so
	/// there is no key and no serial number to give: both lookups give null and leave the state
	/// and the days left as they were.
	/// </summary>
	internal class LicenseHelper {
		public static string GetLicenseKey(int productCode, Type type, ref int daysLeft) {
			return null;
		}

		public static string GetLicenseInfo(int productCode, string product, ref int licenseState, ref string serialNumber, bool verbose) {
			return null;
		}
	}
}
