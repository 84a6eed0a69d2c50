/*
 * Routes an association or search request to a command chosen by the operationname input, runs it
 * synchronously with the payload, and writes its rows back to the response. Execute initializes
 * the writer first; DispatchAssociation then resolves the entity id into the payload, picks the
 * command, and sends the returned rows either through WriteEntries or through CopyAssociations,
 * which copies each row into the shared response context.
 */
using System;
using System.Text;

namespace ODataClient {
	/// <summary>
	/// Dispatches association and search operations
	///
	/// </summary>
	internal class AssociationOperation : ODataPayloadWriter, IOperation {
		public void Execute(OperationContext requestContext) {
			this.Initialize(requestContext);
			this.DispatchAssociation(requestContext);
		}

		/// <summary>
		/// Executes query, if query is an association make sure to set ids of objects correctly.
		/// </summary>
		///
		public void DispatchAssociation(OperationContext requestContext) {
			IOperation operation = null;
			string operationName = Context.GetString("operationname");

			// Names are compared exactly and case-sensitively, and a name matching none of the
			// four leaves operation null.
			if (operationName.Equals("odataCreateAssociation")) {
				operation = new CreateAssociationOperation();
			}else if (operationName.Equals("odataListAssociations")) {
				operation = new ListAssociationsCommand();
			}else if (operationName.Equals("odataRemoveAssociation")) {
				operation = new RemoveAssociationCommand();
			}else if (operationName.Equals("odataSearch")) {
				operation = new SearchEntityCommand();
			}

			// The id is resolved into the payload before the command runs, so the command receives
			// the resolved value.
			Payload.Set("id", ResolveIdUrl(null, "", GetODataVersionNumber(), false, Payload, ""));

			ParameterSet[] response = requestContext.ExecuteOperationSync(operation, Payload);
			// The create, list and remove names all contain "Association" and get row copying;
			// odataSearch, or any unmatched name, goes to WriteEntries.
			if (!operationName.Contains("Association")) {
				WriteEntries(response);
			}else {
				CopyAssociations(response);
			}
		}

		public void CopyAssociations(ParameterSet[] response) {
			for (int i = 0; i < response.Length; i++) {
				ParameterSet singleRow = response[i];
				// Each row must be an EntityAccessor or the cast throws. Its column names and
				// types are copied onto the response reader, and EndRow emits them as one output
				// row, so an empty response writes nothing.
				EntityReader singleRowResultSet = ((EntityAccessor)singleRow).GetReader();
				EntityReader resultsToReturn = ((EntityAccessor)Context.GetResponse()).GetReader();
				resultsToReturn.SetColumns(singleRowResultSet.GetColumns());
				resultsToReturn.SetColumnTypes(singleRowResultSet.GetColumnTypes());
				Context.EndRow();
			}
		}

		public string GetDescription() {
			InfoBuilder ret = new InfoBuilder();
			ret.Append("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
			ret.Append("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
			ret.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
			ret.Append("<output name='id'             desc='Id of the returned entity.' />");
			ret.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			ret.Append("</rsb:info>");
			return ret.ToString();
		}
	}
}
