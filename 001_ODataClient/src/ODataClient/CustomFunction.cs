namespace ODataClient {
	/// <summary>
	/// A scalar function that SQL given to the provider may call by its name; Execute gives its
	/// value for the arguments.
	/// </summary>
	public abstract class CustomFunction {
		private string name;

		protected CustomFunction(string name) {
			this.name = name;
		}

		public string GetName() {
			return name;
		}

		public abstract object Execute(object[] arguments);
	}
}
