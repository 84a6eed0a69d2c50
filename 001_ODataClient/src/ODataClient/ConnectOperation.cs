namespace ODataClient {
	/// <summary>
	/// Clears what is kept for the connection's service between operations: its cached metadata.
	/// </summary>
	internal class ConnectOperation : IOperation {
		public void Execute(OperationContext context) {
			if (!StringUtil.UV(context.TU("url"))) {
				EdmxMetadataReader.RemoveCachedService(context.TU("url"));
			}
		}
	}
}
