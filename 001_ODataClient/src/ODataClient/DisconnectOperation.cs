using System.Text;

namespace ODataClient {
	/// <summary>
	/// All logic and functionality for clearing the in-memory OData data source
	/// Supported parameters:
	///    HTTPTestFile - a file containing a fake response. Its cached service is removed.
	///
	/// </summary>
	internal class DisconnectOperation : ODataPayloadWriter, IOperation
	{
		public void Execute(OperationContext requestContext) {
			this.Initialize(requestContext);
			requestContext.ExecuteOperation(new ConnectOperation(), Payload);
			if (!StringUtil.IsBlank(Connection.GetString("HTTPTestFile"))) {
				string testFile = Connection.GetString("HTTPTestFile");
				EdmxMetadataReader.RemoveCachedService(testFile);
			}
		}

		public string GetDescription() {
			string info = "";
			return info;
		}
	}
}
