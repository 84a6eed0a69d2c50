/*
 * Checks that the service answers a ListEntitySetsCommand query with at least one table.
 * HandleNextPage throws if the first row has no href, and otherwise marks success. If no row
 * arrives at all, TestConnection throws after the query returns.
 */
using System.Linq;

namespace ODataClient {
    internal class TestConnectionCommand : ODataPayloadWriter, IOperation, IQueryCallback {
        
        public void Execute(OperationContext context) {
            Initialize(context);
            TestConnection(context);
        }

        public void TestConnection(OperationContext context) {
            bool allowResourceUrl = Connection.GetBool("AllowResourceUrl", false);
            Payload.Set("allowresourceurl", "" + allowResourceUrl);
            
            context.Query(new ListEntitySetsCommand(), Payload, this);
            if (!successful) {
                throw ResourceStrings.CreateError("Test Connection", "Unrecognized response from the server.", new object[0]);
            }   
            
        }
        
        public string GetHelpText() {
            var d = new InfoBuilder();
            d.Append("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks.'>");
            d.Append("<input name='*'               desc='All inputs are available.' />");
            d.Append("<output name='success'        desc='Whether the test was successful or not.' />");
            d.Append("</rsb:info>");
            return d.ToString();

        }
        
        /// <summary>
        /// Only the first row is checked; once successful is set, later rows without an href pass.
        /// </summary>
        public void HandleNextPage(ParameterSet row) {
            if (row.GetValueCount("href") == 0 && !successful) {
                throw ResourceStrings.CreateError("Test Connection", "The server did not return any tables.", new object[0]);
            }
            successful = true;
        }
        
        private bool successful = false;
    }
}
