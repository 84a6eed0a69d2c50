/*
 * Runs the shared query and update flow with ETag checks and Id-URL addressing switched off, after
 * applying context settings to the payload.
 */
namespace ODataClient {
	/// <summary>
	///Class that represents the Generic Update Operation for the OData
	/// </summary>
	internal class ApiServerQueryOperation : QueryOperation, IOperation {

		/// <summary>
		/// Because this class lists IOperation again, calls made through that interface reach this
		/// method rather than the base Execute.
		/// </summary>
		public new void Execute(OperationContext iContext) {
			
			Initialize(iContext);
			// The batch path then writes no If-Match headers and records key columns instead of an
			// Id for each row.
			UseETags = false;
			UseIdUrl = false;
			ContextInitializer.Apply(iContext, Payload);
			DispatchQuery(iContext);
		}

		public new string GetInfoXml() {
			InfoBuilder _info = new InfoBuilder();
			_info.Append("<rsb:info                     desc='Searches for an entity in API Server given an object type and entity name.'>");
			_info.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
			_info.Append("<output name='id'             desc='Id of the returned entity.' />");
			_info.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			_info.Append("</rsb:info>");
			return _info.ToString();
		}
	}
}
