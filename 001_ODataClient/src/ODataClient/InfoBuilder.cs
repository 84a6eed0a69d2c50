using System.Text;

namespace ODataClient {
	/// <summary>
	/// A string builder: rp / Append add text, j / Length / GetLength give the length, O / SetLength
	/// cut it, i / LastIndexOf find text from the end.
	/// </summary>
	internal class InfoBuilder {
		private StringBuilder text = new StringBuilder();

		public InfoBuilder rp(object value) {
			text.Append(value);
			return this;
		}

		public InfoBuilder Append(object value) {
			text.Append(value);
			return this;
		}

		public int j() {
			return text.Length;
		}

		public int GetLength() {
			return text.Length;
		}

		public int Length() {
			return text.Length;
		}

		public void SetLength(int length) {
			text.Length = length;
		}

		public void O(int length) {
			SetLength(length);
		}

		public InfoBuilder Insert(int index, string value) {
			text.Insert(index, value);
			return this;
		}

		public int LastIndexOf(string value) {
			return text.ToString().LastIndexOf(value, System.StringComparison.Ordinal);
		}

		public int i(string value) {
			return LastIndexOf(value);
		}

		public override string ToString() {
			return text.ToString();
		}
	}
}
