using System;
using System.Text;

namespace dnZ
{
	/// <summary>
	///     Represents a MySQL collation and its character set.
	/// </summary>
	/// <remarks>
	///     The table holds the collations a client can name in its handshake (by id) or in SET NAMES and
	///     SET CHARACTER SET (by character set name), with the .NET encoding that reads and writes
	///     their text.
	/// </remarks>
	internal sealed class LvH {
		// the encoding used when no collation is known
		public static readonly Encoding E = new UTF8Encoding(false);
		private static readonly Encoding latin1 = Encoding.GetEncoding(28591);
		private static readonly Encoding ucs2 = new UnicodeEncoding(true, false);
		// all known collations
		private static readonly LvH[] all = new LvH[] {
			new LvH(8, "latin1_swedish_ci", "latin1", "cp1252 West European", 1, 1, true, 1, latin1),
			new LvH(47, "latin1_bin", "latin1", "cp1252 West European", 1, 1, false, 1, latin1),
			new LvH(11, "ascii_general_ci", "ascii", "US ASCII", 1, 1, true, 1, latin1),
			new LvH(65, "ascii_bin", "ascii", "US ASCII", 1, 1, false, 1, latin1),
			new LvH(33, "utf8_general_ci", "utf8", "UTF-8 Unicode", 3, 1, true, 1, E),
			new LvH(83, "utf8_bin", "utf8", "UTF-8 Unicode", 3, 1, false, 1, E),
			new LvH(192, "utf8_unicode_ci", "utf8", "UTF-8 Unicode", 3, 1, false, 8, E),
			new LvH(45, "utf8mb4_general_ci", "utf8mb4", "UTF-8 Unicode", 4, 1, true, 1, E),
			new LvH(46, "utf8mb4_bin", "utf8mb4", "UTF-8 Unicode", 4, 1, false, 1, E),
			new LvH(224, "utf8mb4_unicode_ci", "utf8mb4", "UTF-8 Unicode", 4, 1, false, 8, E),
			new LvH(255, "utf8mb4_0900_ai_ci", "utf8mb4", "UTF-8 Unicode", 4, 1, false, 0, E),
			new LvH(35, "ucs2_general_ci", "ucs2", "UCS-2 Unicode", 2, 2, true, 1, ucs2),
			new LvH(63, "binary", "binary", "Binary pseudo charset", 1, 1, true, 1, latin1)
		};
		// the character sets, each by its default collation
		public static readonly LvH[] I = Array.FindAll(all, item => item.isDefault);
		// attributes
		private int id;
		private string collation, charset, description;
		private int maxLength, minLength, sortLength;
		private bool isDefault;
		private Encoding encoding;
		// constructors
		private LvH(int collationId, string collationName, string charsetName, string text, int maxLen, int minLen, bool defaultCollation, int sortLen, Encoding charsetEncoding) {
			id = collationId;
			collation = collationName;
			charset = charsetName;
			description = text;
			maxLength = maxLen;
			minLength = minLen;
			isDefault = defaultCollation;
			sortLength = sortLen;
			encoding = charsetEncoding;
		}
		/// <summary>
		///     Gets the default collation of a character set name; null if unknown.
		/// </summary>
		public static LvH T(string charsetName) {
			foreach (LvH item in I) {
				if (item.isDefault && string.Equals(item.charset, charsetName, StringComparison.OrdinalIgnoreCase)) {
					return item;
				}
			}
			return null;
		}
		/// <summary>
		///     Gets a collation by its name; null if unknown.
		/// </summary>
		public static LvH W(string collationName) {
			foreach (LvH item in all) {
				if (string.Equals(item.collation, collationName, StringComparison.OrdinalIgnoreCase)) {
					return item;
				}
			}
			return null;
		}
		/// <summary>
		///     Gets a collation by its id; null if unknown.
		/// </summary>
		public static LvH J(int collationId) {
			foreach (LvH item in all) {
				if (item.id == collationId) {
					return item;
				}
			}
			return null;
		}
		/// <summary>
		///     Decodes bytes sent in the character set of the specified collation id.
		/// </summary>
		public static string a(byte[] bytes, int collationId) {
			LvH item = J(collationId);
			return (item == null ? E : item.encoding).GetString(bytes);
		}
		// properties
		public int C() {
			return id;
		}
		public string p() {
			return collation;
		}
		public string R() {
			return charset;
		}
		public string H() {
			return description;
		}
		public int S() {
			return maxLength;
		}
		// bytes of the smallest character, so of a NUL terminator
		public int f() {
			return minLength;
		}
		public bool l() {
			return isDefault;
		}
		public bool b() {
			return true;
		}
		public int T() {
			return sortLength;
		}
		public Encoding Q() {
			return encoding;
		}
	}
}
