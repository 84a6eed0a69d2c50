using System;
using System.Collections.Generic;
using System.IO;

namespace syleto {
	/// <summary>
	/// An INI file read into memory: [section] lines and key=value lines; ';' and '#' start
	/// comments. Section and key names ignore case.
	/// </summary>
	internal sealed class im {
		private Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
		private Dictionary<string, List<string>> keys = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

		// reads the file
		public static im u(string path) {
			im result = new im();
			string section = "";
			foreach (string raw in File.ReadAllLines(path)) {
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#")) {
					continue;
				}
				if (line.StartsWith("[") && line.EndsWith("]")) {
					section = line.Substring(1, line.Length - 2).Trim();
					result.Section(section);
					continue;
				}
				int index = line.IndexOf('=');
				string key = (index < 0 ? line : line.Substring(0, index)).Trim();
				string value = index < 0 ? "" : line.Substring(index + 1).Trim();
				if (!result.Section(section).ContainsKey(key)) {
					result.keys[section].Add(key);
				}
				result.Section(section)[key] = value;
			}
			return result;
		}

		// is there the section
		public bool V(string section) {
			return sections.ContainsKey(section);
		}

		// the keys of the section, in file order
		public string[] d(string section) {
			return keys.ContainsKey(section) ? keys[section].ToArray() : new string[0];
		}

		// the value, or null
		public string R(string section, string key) {
			Dictionary<string, string> values;
			string value;
			if (sections.TryGetValue(section, out values) && values.TryGetValue(key, out value)) {
				return value;
			}
			return null;
		}

		private Dictionary<string, string> Section(string name) {
			Dictionary<string, string> values;
			if (!sections.TryGetValue(name, out values)) {
				values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				sections[name] = values;
				keys[name] = new List<string>();
			}
			return values;
		}
	}
}
