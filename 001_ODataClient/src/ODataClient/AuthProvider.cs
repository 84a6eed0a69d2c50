namespace ODataClient {
	/// <summary>
	/// The OAuth access token a request is signed with: vQ takes it from the parameters, vE from the
	/// inputs of a context when they carry one.
	/// </summary>
	internal class AuthProvider {
		internal string Token = "";

		public static AuthProvider vQ(ParameterSet parameters) {
			AuthProvider provider = new AuthProvider();
			provider.Token = parameters.Get("token");
			return provider;
		}

		public void vE(OperationContext context) {
			if (!StringUtil.UV(context.TU("token"))) {
				Token = context.TU("token");
			}
		}
	}
}
