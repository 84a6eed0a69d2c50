using System;
using System.Security.Cryptography;
using System.Text;

namespace syleto
{
	/// <summary>
	///     Represents a MySQL account: host, user name and the stored password hash.
	/// </summary>
	/// <remarks>
	///     The hash has the mysql_native_password form: "*" and the hex digits of SHA1(SHA1(password)),
	///     or an empty string for an empty password.
	/// </remarks>
	internal sealed class LHL {
		// attributes
		public readonly string U, cyh, c;
		// constructors
		public LHL(string host, string user, string hash) {
			U = host;
			cyh = user;
			c = hash;
		}
		// internal: copy operation
		public LHL J() {
			return new LHL(U, cyh, c);
		}
		/// <summary>
		///     Gets the stored hash of a password.
		/// </summary>
		public static string i(string password) {
			if (password == null || password.Length == 0) {
				return "";
			}
			using (SHA1 sha = SHA1.Create()) {
				byte[] hash = sha.ComputeHash(sha.ComputeHash(Encoding.UTF8.GetBytes(password)));
				return "*" + BitConverter.ToString(hash).Replace("-", "");
			}
		}
		/// <summary>
		///     Gets the bytes of SHA1(SHA1(password)) from a stored hash; null for an empty one.
		/// </summary>
		public static byte[] W(string hash) {
			if (hash == null || hash.Length == 0) {
				return null;
			}
			if (hash.StartsWith("*")) {
				hash = hash.Substring(1);
			}
			byte[] result = new byte[hash.Length / 2];
			for (int index = 0; index < result.Length; index++) {
				result[index] = Convert.ToByte(hash.Substring(index * 2, 2), 16);
			}
			return result;
		}
	}
}
