namespace ODataClient {
	/// <summary>
	/// Base of the OData commands: bxj is the service a command runs on; c hands it the version and
	/// format the caller asks for. s, q and x are the help-text parts the commands share.
	/// </summary>
	internal class CommandBase {
		protected internal ODataService bxj;

		public static string s = "<input name='odataversion'   desc='The OData version of the service, or auto.' /><input name='format'         desc='The format of the payload: JSON or ATOM.' />";

		public static string q = "<output name='*'              desc='The entities and their columns.' />";

		public static string x(string contentType) {
			string input = "<input name='contenttype'    desc='The content type of the request.' default='" + contentType + "' />";
			return input;
		}

		protected internal void c(OperationContext context) {
			bxj.SetVersion(context.TU("odataversion"));
			if (!StringUtil.UV(context.TU("format"))) {
				bxj.SetFormat(context.TU("format"));
			}
		}
	}
}
