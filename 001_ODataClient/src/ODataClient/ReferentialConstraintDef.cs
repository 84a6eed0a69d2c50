namespace ODataClient {
	/// <summary>
	/// A referential constraint from $metadata. Version 2/3 associations fill the roles and property
	/// refs (X principal role, M dependent role, k principal property, f dependent property);
	/// version 4 navigation properties fill S (Property, the referencing property) and o
	/// (ReferencedProperty, the property it points at).
	/// </summary>
	internal class ReferentialConstraintDef {
		public string X = "";
		public string M = "";
		public string k = "";
		public string f = "";
		public string S = "";
		public string o = "";

		public string PrincipalName { get { return X; } }
		public string PrincipalProperty { get { return k; } }
		public string DependentProperty { get { return f; } }
		public string ReferencedProperty { get { return S; } }
		public string SourceProperty { get { return o; } }
	}
}
