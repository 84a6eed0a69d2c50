namespace ODataClient {
	/// <summary>
	/// SharePoint Online sign-in. The sign-in service is not reachable from here, so no cookie is
	/// got and the connection goes on without one.
	/// </summary>
	internal class SharePointAuth {
		public static string GetAuthCookie(string user, string password, string url, ParameterSet connection) {
			return "";
		}
	}
}
