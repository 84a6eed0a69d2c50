using System.Text;

namespace ODataClient {
	/// <summary>
	/// The licence object the connection's licence provider gives: the key text it was made from
	/// (up to its closing '\0'), empty when made from null. (A class cannot declare a member
	/// named as itself, so License.LicenseKey is given by LicenseBase.)
	/// </summary>
	internal class LicenseKey : LicenseBase {
		public LicenseKey(byte[] key) : base(ReadKey(key)) {
		}

		private static string ReadKey(byte[] key) {
			string text = key == null ? "" : Encoding.Default.GetString(key);
			int end = text.IndexOf('\0');
			return end >= 0 ? text.Substring(0, end) : text;
		}
	}
}
