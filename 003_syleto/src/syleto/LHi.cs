using System;
using System.Collections.Generic;
using dnZ;

namespace syleto
{
	/// <summary>
	///     Keeps the system variables of a MySQL listener (global) or session, and the user variables
	///     a session sets.
	/// </summary>
	/// <remarks>
	///     Names are matched ignoring case. Every change is reported to the listener.
	/// </remarks>
	internal sealed class LHi {
		// names of the variables the sessions read
		public static readonly string c = "character_set_client";
		public static readonly string X = "character_set_connection";
		public static readonly string E = "character_set_results";
		public static readonly string i = "max_allowed_packet";
		public static readonly string s = "version";
		// attributes
		private Lmm listener;
		private Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		// constructors
		public LHi(Lmm handler) {
			listener = handler;
			values["autocommit"] = "1";
			values["auto_increment_increment"] = "1";
			values[c] = "utf8";
			values[X] = "utf8";
			values["character_set_database"] = "utf8";
			values[E] = "utf8";
			values["character_set_server"] = "utf8";
			values["character_set_system"] = "utf8";
			values["collation_connection"] = "utf8_general_ci";
			values["collation_database"] = "utf8_general_ci";
			values["collation_server"] = "utf8_general_ci";
			values["init_connect"] = "";
			values["interactive_timeout"] = "28800";
			values["last_insert_id"] = "0";
			values["lower_case_table_names"] = "0";
			values[i] = "4194304";
			values["net_buffer_length"] = "16384";
			values["net_write_timeout"] = "60";
			values["protocol_version"] = String.Concat(LvC.a);
			values["query_cache_size"] = "0";
			values["query_cache_type"] = "OFF";
			values["sql_auto_is_null"] = "0";
			values["sql_mode"] = "";
			values["time_zone"] = "SYSTEM";
			values["transaction_isolation"] = "REPEATABLE-READ";
			values["transaction_read_only"] = "0";
			values["tx_isolation"] = "REPEATABLE-READ";
			values["tx_read_only"] = "0";
			values[s] = LvC.C;
			values["version_comment"] = LvC.T;
			values["wait_timeout"] = "28800";
		}
		// public: whether the variable is known
		public bool d(string name) {
			return name != null && values.ContainsKey(name);
		}
		// public: the names of all variables, sorted
		public string[] d() {
			string[] names = new string[values.Count];
			values.Keys.CopyTo(names, 0);
			Array.Sort(names, StringComparer.OrdinalIgnoreCase);
			return names;
		}
		// public: set a variable (a new name is added)
		public void T(string name, string value) {
			values[name] = value;
			if (listener != null) {
				listener.Is(name, value);
			}
		}
		// public: get a variable; null if unknown
		public string O(string name) {
			string value;
			if (name != null && values.TryGetValue(name, out value)) {
				return value;
			}
			return null;
		}
		// public: get a numeric variable
		public long f(string name, long defaultValue) {
			long value;
			if (long.TryParse(O(name), out value)) {
				return value;
			}
			return defaultValue;
		}
		// public: take the values of another store
		public void K(LHi source) {
			foreach (KeyValuePair<string, string> item in source.values) {
				values[item.Key] = item.Value;
			}
		}
		// public: a copy with the same listener
		public LHi Q() {
			LHi copy = new LHi(listener);
			copy.K(this);
			return copy;
		}
	}
}
