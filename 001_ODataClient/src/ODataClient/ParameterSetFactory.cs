namespace ODataClient {
	internal class ParameterSetFactory {
		public static ParameterSet Create() {
			return new ParameterSet();
		}
	}
}
