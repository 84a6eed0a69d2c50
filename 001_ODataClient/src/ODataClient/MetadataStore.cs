/*
 * Groups six keyed maps and lists of definitions with a namespace and a container name, as public
 * fields that start out empty so callers can add to them at once.
 */
namespace ODataClient
{
	class MetadataStore
	{
		public KeyedTypeMap<string, EntityTypeDefinition> EntityTypes = new KeyedTypeMap<string, EntityTypeDefinition>();
		public KeyedTypeMap<string, EntityNameComparer> ComplexTypes = new KeyedTypeMap<string, EntityNameComparer>();
		public KeyedTypeMap<string, TypeDefinition> FunctionImports = new KeyedTypeMap<string, TypeDefinition>();
		public ItemList<FunctionImportDefinition> Associations = new ItemList<FunctionImportDefinition>();
		public KeyedTypeMap<string, EntityDefinition> Enumerations = new KeyedTypeMap<string, EntityDefinition>();
		public ItemList<EntityNameComparer> EntitySetList = new ItemList<EntityNameComparer>();
      /// <summary>
      /// Namespace and ContainerName start as empty strings rather than null.
      /// </summary>
      public string Namespace = "";
      public string ContainerName = "";
	}
}
