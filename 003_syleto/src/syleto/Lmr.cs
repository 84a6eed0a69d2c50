namespace syleto
{
	/// <summary>
	///     Represents a callback information for a stored procedure.
	/// </summary>
	/// <remarks>
	///     This class holds a parameter set available for a user-defined stored procedure.
	/// </remarks>
	internal sealed class Lmr {
		// attributes
		private LmZ[] inputParameters, outputParameters;
		private int returnValue;
		// constructors
		/// <summary>
		///     Instantiates with the specified return value and parameter information.
		/// </summary>
		public Lmr(int result, LmZ[] inputs, LmZ[] outputs) {
			// The arrays are kept as given. If either is null, its count and index methods throw
			// NullReferenceException.
			inputParameters = inputs;
			this.outputParameters = outputs;
			this.returnValue = result;
		}
		// public
		/// <summary>
		///     Retrieves the return value available for a user-defined stored procedure.
		/// </summary>
		public int C() {
			return this.returnValue;
		}
		/// <summary>
		///     Retrieves the number of output parameters available for a user-defined stored procedure.
		/// </summary>
		public int b() {
			return this.outputParameters.Length;
		}
		/// <summary>
		///     Retrieves the number of input parameters available for a user-defined stored procedure.
		/// </summary>
		public int H() {
			return inputParameters.Length;
		}
		/// <summary>
		///     Retrieves the output parameter information
		/// </summary>
		/// <param name="index">A specified index of output parameters</param>
		/// <returns>A parameter information with a specified index</returns>
		public LmZ a(int index) {
			if (index <= -1 || index >= this.b()) {
				throw new LmA(3, ResourceMessages.Format("The index '{0}' is out of range.", new object[] { index }));
			}
			return this.outputParameters[index];
		}
		/// <summary>
		///     Retrieves the input parameter information
		/// </summary>
		/// <param name="index">A specified index of input parameters</param>
		/// <returns>A parameter information with a specified index</returns>
		public LmZ x(int index) {
			if (index <= -1 || index >= this.H()) {
				throw new LmA(3, ResourceMessages.Format("The index '{0}' is out of range.", new object[] { index }));
			}
			return inputParameters[index];
		}
	}
}
