namespace ODataClient {
	internal class EtagOptions {
		/// <summary>
		/// Whether the useetags setting turns ETags on; anything not read as false does.
		/// </summary>
		public static bool j(string value) {
			return StringUtil.UC(value, true);
		}
	}
}
