namespace syleto
{
	/// <summary>
	///     Represents a master class for listener settings.
	/// </summary>
	/// <remarks>
	///     This class keeps the listener settings that are handed to each new session.
	/// </remarks>
	internal sealed class LmG {
		// attributes
		public bool M, P, o, d;
		public LHi I, t;
		public diu<LmQ> cxl;
		public diu<LHL> C;
		/// <summary>
		/// Only a scope equal to "GLOBAL" under dmr.u returns I. A null scope or any other scope
		/// returns t.
		/// </summary>
		public LHi W(string scope) {
			if (scope != null && dmr.u(scope, "GLOBAL")) {
				return I;
			}
			return t;
		}
	}
}
