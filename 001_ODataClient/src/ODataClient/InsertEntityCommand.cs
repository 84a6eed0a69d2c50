namespace ODataClient {
	/// <summary>
	/// Inserts one entity (POST to the entity set), the odata.cs command that InsertEntityBase runs
	/// for a single-row INSERT.
	/// </summary>
	internal class InsertEntityCommand : CommandBase, IOperation {
		public void Execute(OperationContext context) {
			bxj = new ODataService(context);
			this.c(context);
			bxj.Insert(context.TU(""));
		}

		public string GetDescription() {
			InfoBuilder builder = new InfoBuilder();
			builder.rp("<rsb:info                    desc='Inserts a given entity.'>");
			builder.rp(CommandBase.s);
			builder.rp("<input name='entityname'          desc='The name of the entity being used.' required='true' />");
			builder.rp("<input name='schemanamespace'     desc='The namespace of the schema being used.' required='true' />");
			builder.rp("<input name='propertyname#'  desc='The name of a property to insert.' />");
			builder.rp("<input name='propertyvalue#' desc='The value of the property to insert. Use the index# to match the name and data.' />");
			builder.rp("<input name='propertytype#'  desc='The type of property you are inserting. For example, Edm.String.' />");
			builder.rp(CommandBase.q);
			builder.rp("<output name='id'            desc='Id of the entity.' />");
			builder.rp("</rsb:info>");
			return builder.ToString();
		}
	}
}
