namespace ODataClient {
	/// <summary>
	/// Puts the caller's own inputs back over the payload after the connection settings were mapped
	/// into it, and hands on the connection id.
	/// </summary>
	internal class ContextInitializer {
		public static void H(OperationContext context, ParameterSet payload) {
			StringUtil.B(context.GetInputs(), payload, true);
		}

		public static void Apply(OperationContext context, ParameterSet payload) {
			H(context, payload);
		}

		public static void CopyConnectionId(OperationContext context, ParameterSet payload) {
			if (!StringUtil.UV(context.TU("connectionid"))) {
				payload.Set("connectionid", context.TU("connectionid"));
			}
		}
	}
}
