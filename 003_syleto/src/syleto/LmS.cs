/*
 * Stores string values in a list per lower-cased key and serves as a row whose cells are read by
 * column name. Writes go through Ar and wk, which lower-case the key and create its list on first
 * use. Reads through FX and Aq lower-case the key the same way, so lookups ignore case. FG
 * replaces all contents with lists rebuilt from another instance, and Fo empties the map. The
 * index-based accessors and the hashtable and list views throw LC.
 */
using System;
using System.Collections;

namespace syleto
{
	/// <summary>
	///     Represents a data item (query) model for response (serialization) mode.
	/// </summary>
	/// <remarks>
	///     This class keeps a list of values per lower-cased key. 
	/// </remarks>
	/// <seealso cref="syleto.LmC"/>
	internal sealed class LmS : duL {
		// member: string list per key
		private dNk<string, dmi<string>> tableFiles = new dNk<string, dmi<string>>();
		public string Fc(string name) {
			return null;
		}
		public void Aw(string name, string value) {
			throw new LC("MySqlDataItem", "Not supported.");
		}
		// internal: get the first value by the specified key
		public string FX(string name) {
			return Aq(name, 0);
		}
		public string Aq(string name, int index) {
			// Lower-casing here matches how wk stores keys, so "Name" and "name" reach the same
			// list.
			name = name.ToLower();
			if (tableFiles.ContainsKey(name)) {
				dmi<string> values = tableFiles.W(name);
				if (values != null && values.u() > 0) {
					return values.a(index);
				}
			}
			// An absent key or an empty list yields an empty string rather than null.
			return "";
		}
		// internal: get the number of keys
		public int FF(string name) {
			// Returns the count of keys regardless of the name passed.
			return tableFiles.u();
		}
		// internal: get the array of keys
		public string[] FB() {
			return FU("");
		}
		// internal: get the array of keys
		public string[] FU(string name) {
			dmi<string> names = new dmi<string>();
			// Collects the keys as stored, already lower-cased; the name argument plays no part.
			dmf enumerator = tableFiles.C();
			while (enumerator.Uo()) {
				names.Add((string)enumerator.UU());
			}
			return (string[])names.ToArray(typeof(string));
		}
		public void Ar(string name, string value) {
			wk(name, value, 0);
		}
		public void AL(string name, string value) {
			throw new LC("MySqlDataItem", "Not supported.");
		}
		public void wk(string name, string value, int index) {
			name = name.ToLower();
			dmi<string> values = null;
			if (tableFiles.ContainsKey(name)) {
				values = tableFiles.W(name);
			}
			if (values == null) {
				values = new dmi<string>();
				tableFiles.d(name, values);
			}
			// An index inside the current list overwrites that slot; any other index appends.
			// Example: with values [a, b], index 1 replaces b, while index -1 or 5 adds a third
			// entry.
			if (index > -1 && index < values.u()) {
				values[index] = value;
			} else {
				values.Add(value);
			}
		}
		public void Ar(int index, string value) {
			throw new LC("MySqlDataItem", "Not supported.");
		}
		public void wk(int index, string value, int position) {
			throw new LC("MySqlDataItem", "Not supported.");
		}
		// internal: reset
		public void Fo(string name) {
			// Removes every key whatever name is passed.
			tableFiles.Clear();
		}
		public void FG(duL source) {
			// Clears first so that keys missing from the source do not survive the copy.
			Fo("");
			// The cast requires an LmS source; a null source leaves this instance empty.
			LmS other = (LmS)source;
			if (other != null) {
				dmf enumerator = other.tableFiles.C();
				while (enumerator.Uo()) {
					string name = (string)enumerator.UU();
					dmi<string> values = other.tableFiles.W(name);
					// Each source key gets a new list built from the source's values rather than
					// the source's own list object.
					tableFiles.d(name, new dmi<string>((ICollection)values));
				}
			}
		}
		public void FD(bool value) {
		}
		public bool Fh() {
			return false;
		}
		public Hashtable Fe() {
			throw new LC("MySqlDataItem", "Not supported.");
		}
		public void Fs(Hashtable value) {
			throw new LC("MySqlDataItem", "Not supported.");
		}
		public ArrayList FZ() {
			throw new LC("MySqlDataItem", "Not supported.");
		}
		public void FM(ArrayList value) {
			throw new LC("MySqlDataItem", "Not supported.");
		}
		public void AA(string name, ArrayList values) {
			throw new LC("MySqlDataItem", "Not supported.");
		}
		public int FP(string name) {
			throw new LC("MySqlDataItem", "Not supported.");
		}
		public string FX(int index) {
			throw new LC("MySqlDataItem", "Not supported.");
		}
		public string Aq(int index, int position) {
			throw new LC("MySqlDataItem", "Not supported.");
		}
		public int FF(int index) {
			throw new LC("MySqlDataItem", "Not supported.");
		}
	}
}
