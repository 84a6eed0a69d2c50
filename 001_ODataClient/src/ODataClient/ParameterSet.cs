using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ODataClient {
	/// <summary>
	/// Named values, names compared ignoring case and kept in the order first set; a name can carry
	/// several values (GetAt / Ie by index). An output row can also be tabular: a column index
	/// (name to position) and the row values.
	/// </summary>
	internal class ParameterSet {
		private Dictionary<string, List<object>> values = new Dictionary<string, List<object>>(StringComparer.OrdinalIgnoreCase);
		private List<string> names = new List<string>();
		private bool tabular = false;
		private NameValueList columnIndex = null;
		private ObjectList rowValues = null;

		/// <summary>
		/// Sets the value of a name; a name ending in '#' ("propertyname#") adds one more value to
		/// the name without it.
		/// </summary>
		public void Yv(string name, object value) {
			bool append = name.EndsWith("#");
			if (append) {
				name = name.Substring(0, name.Length - 1);
			}
			List<object> list;
			if (!values.TryGetValue(name, out list)) {
				list = new List<object>();
				values[name] = list;
				names.Add(name);
			}
			if (!append) {
				list.Clear();
			}
			list.Add(value);
		}

		public void Set(string name, object value) {
			Yv(name, value);
		}

		public void SetValue(string name, object value) {
			Yv(name, value);
		}

		/// <summary>
		/// Sets the value at an index of the name, growing the list with empty values as needed.
		/// </summary>
		public void Ie(string name, object value, int index) {
			List<object> list;
			if (!values.TryGetValue(name, out list)) {
				list = new List<object>();
				values[name] = list;
				names.Add(name);
			}
			while (list.Count <= index) {
				list.Add("");
			}
			list[index] = value;
		}

		/// <summary>
		/// The first value as text; "" when the name has no value.
		/// </summary>
		public string rY(string name) {
			return GetAt(name, 0);
		}

		public string Get(string name) {
			return rY(name);
		}

		public string getCell(string name) {
			return rY(name);
		}

		public string GetString(string name) {
			return rY(name);
		}

		public string GetValue(string name) {
			return rY(name);
		}

		public string GetAt(string name, int index) {
			List<object> list;
			if (name == null || !values.TryGetValue(name, out list) || index >= list.Count || list[index] == null) {
				return "";
			}
			return list[index].ToString();
		}

		public int rg(string name) {
			List<object> list;
			return values.TryGetValue(name, out list) ? list.Count : 0;
		}

		public int Count(string name) {
			return rg(name);
		}

		public int GetValueCount(string name) {
			return rg(name);
		}

		public void Remove(string name) {
			if (values.Remove(name)) {
				names.RemoveAll(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
			}
		}

		public string[] rZ() {
			return names.ToArray();
		}

		public string[] GetAllNames() {
			return rZ();
		}

		/// <summary>
		/// The names matching a pattern where * stands for any text, for example "parentid:*".
		/// </summary>
		public string[] rw(string pattern) {
			Regex match = new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);
			return names.FindAll(n => match.IsMatch(n)).ToArray();
		}

		public string[] GetNames(string pattern) {
			return rw(pattern);
		}

		/// <summary>
		/// Copies all values of another set into this one, replacing names present in both.
		/// </summary>
		public void rT(ParameterSet other) {
			StringUtil.B(other, this, true);
		}

		public void SetTabular(bool value) {
			tabular = value;
		}

		public bool Ja() {
			return tabular;
		}

		public bool HasTable() {
			return tabular;
		}

		public void SetColumnIndex(NameValueList index) {
			columnIndex = index;
		}

		public NameValueList JI() {
			if (columnIndex == null) {
				columnIndex = new NameValueList();
			}
			return columnIndex;
		}

		public NameValueList GetColumnIndex() {
			return JI();
		}

		public void SetRowValues(ObjectList row) {
			rowValues = row;
		}

		public ObjectList Jv() {
			if (rowValues == null) {
				rowValues = new ObjectList();
			}
			return rowValues;
		}

		public ObjectList GetRowValues() {
			return Jv();
		}
	}
}
