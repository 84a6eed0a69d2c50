using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// Splits a multipart/mixed $batch response into its parts: E sets the text, y splits it, c gives
	/// the number of parts and x a part (its headers, a blank line, its content); of a part that holds
	/// an HTTP response (application/http) x gives that response: status line, headers, blank line,
	/// body. A part that is itself multipart (a changeset) is split into its own parts.
	/// </summary>
	internal class MultipartReader {
		private string text = "";
		private List<string> parts = new List<string>();

		public void E(string response) {
			text = response ?? "";
		}

		public void y() {
			parts.Clear();
			Split(text);
		}

		public int c() {
			return parts.Count;
		}

		public object x(int index) {
			return parts[index];
		}

		private void Split(string body) {
			string trimmed = body.TrimStart('\r', '\n');
			if (!trimmed.StartsWith("--")) {
				return;
			}
			int lineEnd = trimmed.IndexOf("\r\n");
			string boundary = lineEnd < 0 ? trimmed : trimmed.Substring(0, lineEnd).Trim();
			foreach (string chunk in trimmed.Split(new string[] { boundary }, System.StringSplitOptions.None)) {
				string part = chunk.TrimStart('\r', '\n');
				if (part.Length == 0 || part.StartsWith("--")) {
					continue;
				}
				int headerEnd = part.IndexOf("\r\n\r\n");
				string headers = headerEnd < 0 ? part : part.Substring(0, headerEnd);
				if (headers.ToLowerInvariant().Contains("multipart/mixed") && headerEnd >= 0) {
					Split(part.Substring(headerEnd + 4));
				} else if (headers.ToLowerInvariant().Contains("application/http") && headerEnd >= 0) {
					parts.Add(part.Substring(headerEnd + 4));
				} else {
					parts.Add(part);
				}
			}
		}
	}
}
