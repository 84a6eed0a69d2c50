namespace ODataClient {
	/// <summary>
	/// A command parameter as the statement takes it: its name, its type (a DbType code), its
	/// direction (0 input, 1 output, 2 both) and value, and the converters its value is formatted
	/// with.
	/// </summary>
	internal class ParameterInfo {
		private string name;
		private int dataType;
		private int direction;
		private object value;
		private string[] format = new string[0];

		public ParameterInfo(string name, int dataType, int direction, object value) {
			this.name = name;
			this.dataType = dataType;
			this.direction = direction;
			this.value = value;
		}

		public void SetFormat(string[] converters) {
			format = converters ?? new string[0];
		}

		public string GetName() {
			return name;
		}

		public int GetDirection() {
			return direction;
		}

		public object GetValue() {
			return value;
		}
	}
}
