/*
 * Runs a query with entity tags and id URLs switched off, so the context id is never used as the
 * request URL and rows are addressed through key predicates or the table href.
 */
namespace ODataClient { 
    internal class QueryEntitiesFromApiServer : QueryEntitiesBase, IOperation {
        public void Execute(OperationContext context) {
            Initialize(context);
            // Set after Initialize and before ExecuteQuery, which reads UseIdUrl.
            UseETags = false;
            UseIdUrl = false;
            ContextInitializer.H(context, Payload);
            this.ExecuteQuery(context);
        }
        public string GetDescription() {
            InfoBuilder info = new InfoBuilder();info.rp("<rsb:info                     desc='Searches for an entity in API Server given an object type and entity name.'>");
            info.rp("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.rp("<output name='id'             desc='Id of the returned entity.' />");
            info.rp("<output name='*'              desc='Entities may be returned with many values.' />");info.rp("</rsb:info>");
            string text = info.ToString();
            return text;
        }
    }
}
