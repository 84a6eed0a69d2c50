namespace ODataClient {
	/// <summary>
	/// A node of a parsed SQL statement (SqlParser). R gives its name: the column of a column
	/// reference, the function of a call. A select item keeps the name given to it with AS.
	/// </summary>
	internal abstract class SyntaxNode {
		protected internal string Alias = "";

		public virtual string R() {
			return "";
		}
	}
}
