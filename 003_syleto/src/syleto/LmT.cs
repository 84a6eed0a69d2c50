namespace syleto
{
	/// <summary>
	///     Represents a user-defined variable through the remote procedure call.
	/// </summary>
	/// <remarks>
	///     This class keeps a user-defined variable for a query in connection between a client and the broker server. 
	/// </remarks>
	internal sealed class LmT {
		// attributes
		private int kind, dataType, size;
		private string value;
		// constructors
		/// <summary>
		///     Instantiates a new variable.
		/// </summary>
		public LmT() {
			// A default variable has all numbers set to 0 and an empty value rather than null.
			kind = 0;
			this.dataType = 0;
			size = 0;
			value = "";
		}
		/// <summary>
		///     Instantiates a new variable with paramters.
		/// </summary>
		public LmT(int variableKind, int variableType, int variableSize, string variableValue) {
			kind = variableKind;
			this.dataType = variableType;
			size = variableSize;
			value = variableValue;
		}
		// properties
		public int i() {
			return kind;
		}
		public int V() {
			return this.dataType;
		}
		public int y() {
			return size;
		}
		public string Q() {
			return value;
		}
	}
}
