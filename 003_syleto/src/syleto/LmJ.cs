namespace syleto
{
	/// <summary>
	///     Represents a column information that composes a (remote) result set.
	/// </summary>
	/// <remarks>
	///     This class has serveral member fields that describes the data type of the column 
	///     that a remote result set provides.
	/// </remarks>
	internal sealed class LmJ {
		private LmZ[] columns;
		public LmJ(LmZ[] fields) {
			this.columns = fields;
		}
		public int x() {
			return this.columns.Length;
		}
		/// <summary>
		/// Valid indexes run from 0 to x() - 1. An index outside that range throws LmA with code 3
		/// instead of IndexOutOfRangeException.
		/// </summary>
		public LmZ u(int index) {
			if (index <= -1 || index >= x()) {
				throw new LmA(3, ResourceMessages.Format("The index '{0}' is out of range.", new object[] { index }));
			}
			return this.columns[index];
		}
	}
}
