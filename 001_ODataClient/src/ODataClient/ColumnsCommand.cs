/*
 * Column listing variant. Execute turns off ETag and Id URL columns and applies ContextInitializer
 * to Payload before the inherited LoadColumns runs, so no Id or Etag columns are emitted and real
 * entity keys are reported as IsKey. GetHelpText describes the inputs and outputs.
 */
using System;
using System.Linq;

namespace ODataClient {
    internal class ColumnsCommand : ColumnMetadataCommand, IOperation {

        /// <summary>
        /// Declared with new, but the class lists IOperation again, so calls through IOperation
        /// reach this method; calls through a ColumnMetadataCommand reference still reach the base
        /// Execute.
        /// </summary>
        public new void Execute(OperationContext context) {
            Initialize(context);
            // Both flags are set before LoadColumns, which reads them when adding Id and Etag
            // columns and when deciding each column's IsKey.
            UseETags = false;
            UseIdUrl = false;
            ContextInitializer.Apply(context, Payload);
            LoadColumns(context);
        }
        
        public new string GetHelpText() {
            var d = new InfoBuilder();
            d.Append("<rsb:info                     desc='Returns the columns for a specified table.'>");
            d.Append("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
            d.Append("<input name='*'               desc='Various connection string properties, which may change.' />");
            d.Append("<output name='EntityName'                 desc='The underlying entity name.' />");
            d.Append("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
            d.Append("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
            d.Append("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
            d.Append("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
            d.Append("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
            d.Append("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
            d.Append("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
            d.Append("<output name='Description'                desc='The description of the column.' />");
            d.Append("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");
            d.Append("</rsb:info>");
            return d.ToString();
                
        }
        
    }
    
}
