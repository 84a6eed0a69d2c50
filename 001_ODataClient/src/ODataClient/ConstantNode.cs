using System.Collections.Generic;
using ValueKind = ODataClient.ConnectionHelper.ValueKind;

namespace ODataClient {
	/// <summary>
	/// A constant: A its text (null for NULL), Kind whether it was written as a string or a number.
	/// The value list of an IN is one ConstantNode with several values. A parameter (@name, :name
	/// or ?) is a constant whose value the statement's caller sets before running it.
	/// </summary>
	internal class ConstantNode : ExpressionNode {
		protected internal ValueKind Kind;
		protected internal string Parameter = "";
		private List<string> values = new List<string>();

		public ConstantNode(ValueKind kind, string value) {
			Kind = kind;
			values.Add(value);
		}

		public ConstantNode(ValueKind kind, string value, string parameter) : this(kind, value) {
			Parameter = parameter;
		}

		public string A() {
			return values.Count > 0 ? values[0] : null;
		}

		public void SetValue(string value) {
			values.Clear();
			values.Add(value);
		}

		public void AddValue(string value) {
			values.Add(value);
		}

		public List<string> GetValues() {
			return values;
		}
	}
}
