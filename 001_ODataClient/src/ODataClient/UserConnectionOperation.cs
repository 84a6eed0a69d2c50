/*
 * Reconnects using the connection id stored under _userconnection in the request's connection
 * settings.
 */
using System.Text;

namespace ODataClient {
	/// <summary>
	/// Connects using the connection id stored on the user connection.
	///
	/// </summary>
	internal class UserConnectionOperation : ODataPayloadWriter, IOperation {
		public string GetDescription() {
			InfoBuilder ret = new InfoBuilder();
			ret.Append("<rsb:info>");
			ret.Append("</rsb:info>");
			return ret.ToString();
		}

		/// <summary>
		/// The context's "connection" value must be a ConnectionCore or the cast throws. The new
		/// input carries only connectionid, so nothing else reaches ConnectOperation.
		/// </summary>
		public void Execute(OperationContext requestContext) {
			ConnectionCore connection = (ConnectionCore)requestContext.GetValue("connection");
			ParameterSet input = ParameterSetFactory.Create();
			input.Set("connectionid", connection.GetString("_userconnection"));
			requestContext.ExecuteOperation(new ConnectOperation(), input);
		}
	}
}
