namespace ODataClient {
	/// <summary>
	/// Builds the Authorization header: L takes the token from oauthaccesstoken when no token is
	/// given, F gives "Bearer token".
	/// </summary>
	internal class AuthHeaderBuilder {
		public static void L(ParameterSet parameters) {
			if (StringUtil.UV(parameters.Get("token")) && !StringUtil.UV(parameters.Get("oauthaccesstoken"))) {
				parameters.Set("token", parameters.Get("oauthaccesstoken"));
			}
		}

		public static string F(AuthProvider provider, string method, string url) {
			return "Bearer " + provider.Token;
		}
	}
}
