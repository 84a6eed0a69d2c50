namespace syleto
{
	/// <summary>
	///     Decribes a reference instance value.
	/// </summary>
	/// <remarks>
	///     This structure has two fields, callee id and reference instance id.
	/// </remarks>
	internal sealed class Lmp {
		// constructors
		public Lmp(int callee, int instance) {
			// Both ids are set only in the constructor, so the pair never changes.
			this.calleeId = callee;
			instanceId = instance;
		}
		// properties
		public int b() {
			return this.calleeId;
		}
		public int N() {
			return instanceId;
		}
		// attributes
		private int calleeId, instanceId;
	}
}
