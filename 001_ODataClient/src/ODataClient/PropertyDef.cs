using System.Collections;

namespace ODataClient {
	/// <summary>
	/// A property of an entity or complex type read from $metadata. The reader fills the short names
	/// (i name, w type name, j resolved type, N nullable, U unicode, h max length, l key, v key as
	/// text, p collection, X / e the other attributes, such as precision and scale, and their
	/// values, bym annotations, H the navigation a referential constraint ties it to); the column
	/// listing reads the same fields by their long names. As a comparer it orders properties by
	/// name, ignoring case.
	/// </summary>
	internal class PropertyDef : IComparer {
		public string i = "";
		public string w = "";
		public TypeDefinition j = null;
		public string N = "";
		public string U = "";
		public string h = "";
		public bool l = false;
		public string v = "false";
		public bool p = false;
		public string X = "";
		public string e = "";
		public ItemList<MetadataSchema> bym = new ItemList<MetadataSchema>();
		public AssociationDefinition H = null;

		public string Name { get { return i; } set { i = value; } }
		public string TypeName { get { return w; } set { w = value; } }
		public TypeDefinition Type { get { return j; } set { j = value; } }
		public string Nullable { get { return N; } set { N = value; } }
		public string MaxLength { get { return h; } set { h = value; } }
		public bool IsKey { get { return l; } set { l = value; } }
		public string Required { get { return v; } set { v = value; } }
		public bool IsCollection { get { return p; } set { p = value; } }
		public ItemList<MetadataSchema> Columns { get { return bym; } set { bym = value; } }

		public int Compare(object x, object y) {
			return string.Compare(((PropertyDef)x).i, ((PropertyDef)y).i, System.StringComparison.OrdinalIgnoreCase);
		}
	}
}
