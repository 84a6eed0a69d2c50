/*
 * Runs a delete with entity tags and id URLs both switched off, then hands the payload to the
 * shared delete logic in DeleteEntityBase.
 */
namespace ODataClient { 
    internal class DeleteEntity : DeleteEntityBase, IOperation {

        public void Execute(OperationContext context) {
            Initialize(context);
            // These settings are changed after Initialize, so its values for them do not apply,
            // and before ExecuteRequest, which reads both.
            UseETags = false;
            UseIdUrl = false;
            ContextInitializer.H(context, Payload);

            ExecuteRequest(context);
        }
        public string GetDescription() {
            InfoBuilder info = new InfoBuilder();info.rp("<rsb:info                     desc='Deleted an entity in API Server given an object id.'>");
            info.rp("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.rp("<output name='id'             desc='Id of the returned entity.' />");
            info.rp("<output name='*'              desc='Entities may be returned with many values.' />");info.rp("</rsb:info>");
            string text = info.ToString();
            return text;
        }
    }
}
