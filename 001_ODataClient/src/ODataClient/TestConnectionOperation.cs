/*
 * Runs a connection test with ETags and id URLs turned off, after copying the connection id from
 * the request into the payload.
 */
using System.Web;
using System.Linq;
namespace ODataClient {
	/// <summary>
	/// Tests the connection.
	/// 
	/// </summary>
	internal class TestConnectionOperation : TestConnectionCommand, IOperation {

		public void Execute(OperationContext requestContext) {
			this.Initialize(requestContext);
			UseETags = false;
			UseIdUrl = false;
			ContextInitializer.CopyConnectionId(requestContext, Payload);
			TestConnection(requestContext);
		}

		/// <summary>
		/// Returns rsb:info markup that accepts any input and reports a success output.
		/// </summary>
		public string GetHelpText() {
			InfoBuilder ret = new InfoBuilder();
			ret.Append("<rsb:info                     desc='Test the connection to see if we can communicate with the API Server.'>");
			ret.Append("<input name='*'               desc='All inputs are available.' />");
			ret.Append("<output name='success'        desc='Whether the test was successful or not.' />");
			ret.Append("</rsb:info>");
			return ret.ToString();
		}
	}
}
