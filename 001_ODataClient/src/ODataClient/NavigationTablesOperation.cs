using System;
using System.Text;

namespace ODataClient {
	/// <summary>
	/// Lists the navigation properties of each entity as tables
	///
	/// </summary>
	internal class NavigationTablesOperation : ODataPayloadWriter, IOperation {
		protected internal bool UseSimpleNames = false;
		protected internal bool ShowNavigationEntities = false;
		protected internal bool NavigationPropertiesAsViews = true;
		internal string ResourcePath = "";

		public void Execute(OperationContext requestContext) {
			this.Initialize(requestContext);
			this.LoadMetadata(requestContext);
		}

		public void LoadMetadata(OperationContext requestContext) {
			
			NavigationPropertiesAsViews = Connection.GetBool("NavigationPropertiesAsViews", NavigationPropertiesAsViews);
			if (!NavigationPropertiesAsViews) {
				NavigationPropertiesAsViews = Connection.GetBool("NavigationProperitesAsViews", false);
			}
			if (NavigationPropertiesAsViews) {
				UseSimpleNames = Connection.GetBool("UseSimpleNames", false);
				requestContext.ExecuteOperation(new DescribeEntityCommand(), Payload);
			}

			string url = Payload.GetString("url");
			if (!StringUtil.IsBlank(Connection.GetString("HTTPTestFile"))) {
				url = Connection.GetString("HTTPTestFile");
			}
			ActionDefinition metadata = EdmxMetadataReader.SetFormat(url);
			if (NavigationPropertiesAsViews) {
				this.metadataPath(metadata, requestContext);
			}
		}

		/// <summary>
		///  Using navigation properties for column names
		///  
		/// We need to process all METADATA and determine the navigation properties of each table and list them as different tables themselves
		///
		/// </summary>
		///
		private void metadataPath(ActionDefinition metadata, OperationContext context) {
			foreach (MetadataStore container in metadata.Fields) {
				foreach (EntityNameComparer table in container.EntitySetList) {

					// for each tables navigation properties, list them as a table
					foreach (AssociationDefinition navigationProperty in table.Type.Associations) {

						string navPropName = table.Name + "_" + navigationProperty.Name;
						Context.Set("TableName", TruncateForUrl(UseSimpleNames ? StringUtil.SimpleTableName(navPropName) : navPropName));
						Context.Set("other:ParentIsSingle", "" + table.IsNullable);
						Context.Set("other:TableRealName", navPropName);
						Context.Set("other:TableHref", ServiceUrl + table.Name + "/" + navigationProperty.Name);
						Context.Set("other:TableKind", navigationProperty.IsUnique ? "navigation_set" : "navigation_single");
						Context.Set("other:IsResourceURL", "false");
						Context.EndRow();
					}
				}
			}
		}

		public string GetDescription() {
			string info = "";
			return info;
		}
	}
}
