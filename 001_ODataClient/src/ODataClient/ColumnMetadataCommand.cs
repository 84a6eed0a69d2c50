/*
 * Builds column metadata rows for one table from the service's EDMX metadata. LoadColumns reads
 * the requested table name and runs DescribeEntityCommand with Payload. It then loads the schema
 * from the resulting URL and takes one of three paths: every entity set, one named entity type, or
 * navigation tables built from associations. Each path turns properties into ColumnDescriptor
 * objects, flattening complex properties into prefixed columns, and passes them to
 * WriteColumnMetadata, which emits one row and records the lowercase name in pseudoColumnHash
 * under the row's Note. MakeUniqueColumnName and AddServerPseudocolumns read that map, so names
 * written earlier decide the suffixes and skips of later ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ODataClient {
    internal class ColumnMetadataCommand : ODataPayloadWriter, IOperation {

        /// <summary>
        /// Runs Initialize on the context before LoadColumns; ColumnsCommand keeps the same order
        /// with its own settings applied in between.
        /// </summary>
        public void Execute(OperationContext context) {
            Initialize(context);
            LoadColumns(context);
        }

        public void LoadColumns(OperationContext context) {
            // EntitySetName falls back to the requested table name when unset, so the entityset
            // key below is only sent when an explicit entity set differs from the table name.
            TableName = context.GetInput("tablename");
            if (EntitySetName.Equals("")) {
                EntitySetName = TableName;
            }
            Results.Clear();

            bool allowResourceUrl = Connection.GetBool("AllowResourceUrl", false);
            // The flag goes to the describe step as the string form of a C# bool, "True" or
            // "False".
            Payload.Set("allowresourceurl", allowResourceUrl + "");

            EntityRecord table = null;
            // Two key spellings are read: the first uses the field's current value as its default,
            // and only when that yields false is the second spelling consulted, defaulting to
            // false.
            NavigationAsViews = Connection.GetBool("NavigationPropertiesAsViews", NavigationAsViews);
            if (!NavigationAsViews) {
                NavigationAsViews = Connection.GetBool("NavigationProperitesAsViews", false);
            }
            // The catalog row is looked up only when one of these two features needs its TableKind
            // or IsResourceURL values; otherwise table stays null and the plain path is taken.
            if (NavigationAsViews || allowResourceUrl) {
                table = ConnectionHelper.FindTable(context, context.GetInput("tablename"), true);
            }

            bool isNavigation = false;
            // A table of kind navigation_set or navigation_single, compared ignoring case,
            // switches to the navigation path, and Payload goes to the describe step without the
            // entityset or service URL keys.
            if (table != null && (StringUtil.EqualsIgnoreCase(table.GetValue("other:TableKind"), "navigation_set") || StringUtil.EqualsIgnoreCase(table.GetValue("other:TableKind"), "navigation_single"))) {
                isNavigation = true;
                context.Process(new DescribeEntityCommand(), Payload);
            } else {
                if (!TableName.Equals(EntitySetName)) {
                    Payload.Set("entityset", EntitySetName);
                }
                // With resource URLs on, the service URL is copied from the connection; the table
                // feed data is sent only for the resource URL table and removed otherwise, so
                // Payload never carries it for other tables.
                if (allowResourceUrl) {
                    Payload.Set("_odataserviceurl", Connection.GetString("_odataserviceurl"));
                    isResourceUrl = StringUtil.ToBool(table.GetValue("other:IsResourceURL"), false);
                    if (isResourceUrl) {
                        Payload.Set("_odatatablefeeddata", Connection.GetString("_odatatablefeeddata"));
                    } else {
                        Payload.Remove("_odatatablefeeddata");
                    }
                }
                context.Process(new DescribeEntityCommand(), Payload);
            }

            // The url is read from Payload after the describe step; a non-empty HTTPTestFile
            // setting replaces it as the metadata source.
            var tableHref = Payload.Get("url");
            if (!StringUtil.IsNullOrEmpty(Connection.GetString("HTTPTestFile"))) {
                tableHref = Connection.GetString("HTTPTestFile");
            }
            // Size settings are cached in fields before any column is built, because CreateColumn
            // passes them to GetColumnSize.
            columnSize = Connection.GetString("ColumnSize");
            defaultColumnSize = Connection.GetString("DefaultColumnSize");

            ActionDefinition schema = EdmxMetadataReader.SetFormat(tableHref);

            // Branch choice: not navigation and no RootEntitySet gives columns for every entity
            // set. Not navigation with both RootEntitySet and EntityName gives only that type,
            // with RootEntitySet used as the type name and EntityName as the set name. Anything
            // else, including a RootEntitySet without EntityName, takes the navigation path.
            if (!isNavigation && StringUtil.IsNullOrEmpty(RootEntitySet)) {
                AddActualColumns(schema, context);
            } else if (!isNavigation && !StringUtil.IsNullOrEmpty(RootEntitySet) && !StringUtil.IsNullOrEmpty(EntityName)) {
                AddSingleEntityColumns(schema, context, RootEntitySet, EntityName, null);
            } else {
                AddNavigationColumns(schema, context);
            }

            // The version is stored from schema.Priority only when the connection has none yet, so
            // later loads keep the first value.
            if (StringUtil.IsNullOrEmpty(Connection.GetString("_DetectedODataVersion"))) {
                Connection.Set("_DetectedODataVersion", schema.Priority + "");
            }
        }

        /// <summary>
        /// For each entity set, enabled Id and Etag columns are written at once, so they come
        /// before that set's property columns; a null schema yields no rows.
        /// </summary>
        private void AddActualColumns(ActionDefinition schema, OperationContext context) {
            if (schema == null) {
                return;
            }
            foreach (MetadataStore setstruct in schema.Fields) {
                foreach (EntityNameComparer entitySet in setstruct.EntitySetList) {
                    if (UseIdUrl) {
                        AddIdColumn(entitySet.Type.Name, entitySet.Name, entitySet.Type.Namespace);
                    }
                    if (UseETags) {
                        AddEtagColumn(entitySet.Type.Name, entitySet.Name, entitySet.Type.Namespace);
                    }
                    AddEntityTypeColumns(schema, context, entitySet.Name, entitySet.Type, setstruct, entitySet);
                }
            }
        }

        /// <summary>
        /// Looks up typeName as given, then qualified with each schema's namespace, and builds
        /// columns only for the first schema that has it; if no schema has it, nothing is written.
        /// A null entitySet only skips the annotation lookup in AddDynamicColumn.
        /// </summary>
        private void AddSingleEntityColumns(ActionDefinition schema, OperationContext context, string typeName, string entitySetName, EntityNameComparer entitySet) {
            if (schema == null) {
                return;
            }
            foreach (MetadataStore setstruct in schema.Fields) {
                EntityTypeDefinition entityType = null;
                if (setstruct.EntityTypes.ContainsKey(typeName)) {
                    entityType = setstruct.EntityTypes.Get(typeName);
                } else if (setstruct.EntityTypes.ContainsKey(setstruct.Namespace + "." + typeName)) {
                    entityType = setstruct.EntityTypes.Get(setstruct.Namespace + "." + typeName);
                }
                if (entityType != null) {
                    if (UseIdUrl) {
                        AddIdColumn(typeName, entitySetName, entityType.Namespace);
                    }
                    if (UseETags) {
                        AddEtagColumn(typeName, entitySetName, entityType.Namespace);
                    }
                    AddEntityTypeColumns(schema, context, entitySetName, entityType, setstruct, entitySet);
                    break;
                }
            }
        }

        /// <summary>
        /// A non-empty Description is treated as the key of another entity type. The first schema
        /// holding that type is recursed into first, so inherited columns are written before this
        /// type's own. Each level collects its property and navigation columns into one list before
        /// writing, then adds pseudo-columns at its end. Names written by a deeper level are
        /// already in pseudoColumnHash when this level runs.
        /// </summary>
        private void AddEntityTypeColumns(ActionDefinition schema, OperationContext context, string entitySetName, EntityTypeDefinition entityType, MetadataStore setstruct, EntityNameComparer entitySet) {
            if (!StringUtil.IsNullOrEmpty(entityType.Description)) {
                foreach (MetadataStore baseStruct in schema.Fields) {
                    if (baseStruct.EntityTypes.ContainsKey(entityType.Description)) {
                        AddEntityTypeColumns(schema, context, entitySetName, baseStruct.EntityTypes.Get(entityType.Description), setstruct, entitySet);
                        break;
                    }
                }
            }

            EntryCollection<ColumnDescriptor> columns = new EntryCollection<ColumnDescriptor>();
            foreach (PropertyDef property in entityType.Members) {
                // The truncated entity set name is both the uniqueness scope for names and the
                // TableName written for each column.
                AddColumnEntries(columns, schema, entitySetName, entityType, property, "", "", true, TruncateForUrl(entitySetName));
            }
            foreach (AssociationDefinition association in entityType.Associations) {
                AddDynamicColumn(columns, schema, association, entitySetName, entityType, entitySet);
            }
            foreach (ColumnDescriptor column in columns) {
                WriteColumnMetadata(column);
            }

            // Pseudo-columns are checked against names recorded under the untruncated
            // entitySetName, the Note used for this set's columns. A property that is itself named
            // Filter therefore suppresses the Filter pseudo-column.
            AddServerPseudocolumns(StripSchema(RootEntitySet), setstruct.Namespace, entitySetName);
        }

        /// <summary>
        /// Each association of each entity set becomes its own table named Set_Association. For
        /// example, set Customers with association Orders gives Customers_Orders, passed through
        /// ToSimpleName when UseSimpleNames is on and then truncated. Its columns are the linked
        /// type's properties plus the parent's key properties, added as hidden back-references.
        /// </summary>
        private void AddNavigationColumns(ActionDefinition schema, OperationContext context) {
            bool useSimpleNames = Connection.GetBool("UseSimpleNames", false);

            foreach (MetadataStore setstruct in schema.Fields) {
                foreach (EntityNameComparer entitySet in setstruct.EntitySetList) {
                    foreach (AssociationDefinition association in entitySet.Type.Associations) {
                        string table = entitySet.Name + "_" + association.Name;
                        table = TruncateForUrl(useSimpleNames ? StringUtil.ToSimpleName(table) : table);

                        EntryCollection<ColumnDescriptor> columns = new EntryCollection<ColumnDescriptor>();
                        // The linked type is looked up from the link's Value. A link whose type
                        // cannot be found is skipped.
                        EntityTypeDefinition linkedType = FindEntityType(schema, association, entitySet.Type.Namespace);
                        if (linkedType == null) {
                            continue;
                        }
                        // Linked properties are flattened like ordinary columns, but their Note
                        // stays the parent set name.
                        foreach (PropertyDef property in linkedType.Members) {
                            AddColumnEntries(columns, schema, entitySet.Name, linkedType, property, "", "", true, table);
                        }
                        // Every parent property goes through CreateColumn, but only keys are kept.
                        // Key ID on Customers becomes column Customers_ID, suffixed if that name
                        // is taken, with References Customers.ID, marked hidden and expanded and
                        // tagged with the parent set.
                        foreach (PropertyDef property in entitySet.Type.Members) {
                            ColumnDescriptor column = CreateColumn(schema, entitySet.Name, linkedType, property, "", "", table);
                            if (column.IsInternalKey) {
                                column.IsHidden = true;
                                column.ParentEntitySet = entitySet.Name;
                                column.IsExpanded = true;
                                column.Name = MakeUniqueColumnName(table, entitySet.Name + "_" + column.ColumnName);
                                column.Facets = entitySet.Name + "." + column.ColumnName;
                                // AddToColumns places these hidden keys at the front of the list.
                                AddToColumns(column, columns);
                            }
                        }
                        foreach (ColumnDescriptor column in columns) {
                            WriteColumnMetadata(column);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A property whose Type is set, not primitive and not a collection is a complex value. Its
        /// members are recursed into with both prefixes extended, e.g. Address gives name prefix
        /// Address. and type prefix NS.Address|, so CreateColumn yields column Address_Country for
        /// member Country. Primitive, collection and untyped properties become one column each, and
        /// with expand false a complex property yields no column.
        /// </summary>
        public void AddColumnEntries(EntryCollection<ColumnDescriptor> columns, ActionDefinition schema, string entitySetName, EntityTypeDefinition entityType, PropertyDef property, string prefix, string typePrefix, bool expand, string table) {
            if (property.Type != null && !property.IsCollection && !(property.Type is PrimitiveTypeDefinition)) {
                if (expand) {
                    foreach (PropertyDef member in property.Type.Members) {
                        AddColumnEntries(columns, schema, entitySetName, entityType, member, prefix + property.Name + ".", typePrefix + property.TypeName + "|", expand, table);
                    }
                }
            } else {
                ColumnDescriptor column = CreateColumn(schema, entitySetName, entityType, property, prefix, typePrefix, table);
                AddToColumns(column, columns);
            }
        }

        /// <summary>
        /// Hidden columns go to the front, so each one precedes the visible columns; because each
        /// is inserted at index 0, later hidden columns end up before earlier ones. An empty list
        /// takes a plain Add, which has the same effect.
        /// </summary>
        private void AddToColumns(ColumnDescriptor column, EntryCollection<ColumnDescriptor> columns) {
            if (column.IsHidden && columns.Count() > 0) {
                columns.Insert(0, column);
            } else {
                columns.Add(column);
            }
        }

        /// <summary>
        /// The descriptor fields carry other meanings, as WriteColumnMetadata shows. Constraints
        /// becomes TableName, Note is the key the name is recorded under, TypeName becomes
        /// IsNullable (from property.Nullable), Label becomes ColumnSize, Facets becomes References
        /// and ExtraInfo becomes navproperty. IsHidden is written as IsKey, so keys are reported as
        /// keys only when Id URLs are off; IsInternalKey keeps the real key flag either way.
        /// </summary>
        protected internal virtual ColumnDescriptor CreateColumn(ActionDefinition schema, string entitySetName, EntityTypeDefinition entityType, PropertyDef property, string prefix, string typePrefix, string table) {
            ColumnDescriptor column = new ColumnDescriptor();
            column.ColumnName = prefix + property.Name;
            column.Name = MakeUniqueColumnName(table, TruncateForUrl(prefix.Replace(".", "_") + property.Name));
            column.Constraints = table;
            column.IsHidden = !UseIdUrl && property.IsKey;
            column.IsInternalKey = property.IsKey;
            column.TypeName = property.Nullable;
            column.Note = entitySetName;
            column.IsCollection = property.IsCollection;
            column.DataType = typePrefix + property.TypeName;
            // A primitive type name without Edm. gets .Edm.String appended. For example, type
            // prefix NS.Address| with type MyEnum gives NS.Address|MyEnum.Edm.String, while
            // Edm.String gives NS.Address|Edm.String.
            if (property.Type != null && property.Type is PrimitiveTypeDefinition) {
                column.DataType = typePrefix + property.TypeName + (property.TypeName.IndexOf("Edm.") == -1 ? ".Edm.String" : "");
            }
            column.Ordinal = EdmTypeMapper.GetEdmTypeCode(property.TypeName);
            column.IsNavigation = false;
            column.Description = "This field is dynamic and maps to the OData column with the same name.";
            column.Label = GetColumnSize(column.DataType, columnSize, defaultColumnSize, property.MaxLength);
            column.IsRequired = StringUtil.ToBool(property.Required, false);
            column.EntityName = StripSchema(entityType.Name);
            column.SchemaNamespace = entityType.Namespace;
            column.Columns = property.Columns;
            // Only primitive types supply facets, joined into Values.
            if (property.Type != null && property.Type is PrimitiveTypeDefinition) {
                column.Values = JoinFacets((PrimitiveTypeDefinition)property.Type);
            }

            // References are looked up only for top-level properties, since flattened columns have
            // a prefix. A matching DependentProperty gives Principal.PrincipalProperty, and a
            // matching ReferencedProperty gives TargetSet.SourceProperty when the target set
            // resolves. Each break leaves only the constraint loop, so a later association that
            // also matches replaces the earlier values.
            if (StringUtil.IsNullOrEmpty(prefix)) {
                foreach (AssociationDefinition association in entityType.Associations) {
                    foreach (ReferentialConstraintDef constraint in association.Members) {
                        string dependentProperty = constraint.DependentProperty;
                        if (!StringUtil.IsNullOrEmpty(dependentProperty) && dependentProperty.Equals(column.ColumnName)) {
                            column.Facets = constraint.PrincipalName + "." + constraint.PrincipalProperty;
                            column.ExtraInfo = association.Name;
                            break;
                        }
                        if (!StringUtil.IsNullOrEmpty(constraint.ReferencedProperty) && column.ColumnName.Equals(constraint.ReferencedProperty)) {
                            EntityNameComparer target = FindTargetEntitySet(schema, association, entityType.Namespace);
                            if (target != null) {
                                column.Facets = target.Name + "." + constraint.SourceProperty;
                                column.ExtraInfo = association.Name;
                                break;
                            }
                        }
                    }
                }
            }
            return column;
        }

        /// <summary>
        /// Emits one navigation column named LinkPrefix plus the association name, e.g.
        /// LinkedOrders, made unique within the entity set. TypeName receives association.Target,
        /// so that value is written as IsNullable. The target set comes from
        /// association.Description, then the entity set's annotation keyed by the association name,
        /// then FindTargetEntitySet, and may stay empty.
        /// </summary>
        public void AddDynamicColumn(EntryCollection<ColumnDescriptor> columns, ActionDefinition schema, AssociationDefinition association, string entitySetName, EntityTypeDefinition entityType, EntityNameComparer entitySet) {
            ColumnDescriptor column = new ColumnDescriptor();
            column.ColumnName = association.Name;
            column.Name = MakeUniqueColumnName(entitySetName, TruncateForUrl(LinkPrefix + association.Name));
            column.Constraints = TruncateForUrl(entitySetName);
            column.IsHidden = false;
            column.TypeName = association.Target;
            column.Note = entitySetName;
            column.IsNavigation = true;
            // IsUnique feeds both the collection flag and its string form written as
            // naviscollection.
            column.NavigationIsCollection = association.IsUnique + "";
            column.DataType = association.Value;
            column.Ordinal = 16;
            column.Description = "This field is dynamic and maps to the OData column with the same name.";
            column.Label = "10000";
            column.NavigationEntitySet = association.Description;
            if (StringUtil.IsNullOrEmpty(column.NavigationEntitySet) && entitySet != null && entitySet.Annotations.ContainsKey(association.Name)) {
                column.NavigationEntitySet = entitySet.Annotations.Get(association.Name);
            }
            column.EntityName = StripSchema(entityType.Name);
            column.SchemaNamespace = entityType.Namespace;
            column.IsCollection = association.IsUnique;
            if (StringUtil.IsNullOrEmpty(column.NavigationEntitySet)) {
                EntityNameComparer target = FindTargetEntitySet(schema, association, column.SchemaNamespace);
                if (target != null) {
                    column.NavigationEntitySet = target.Name;
                }
            }
            columns.Add(column);
        }

        /// <summary>
        /// Joins facet values with commas and no trailing separator, e.g. facets a, b and c give
        /// a,b,c; a type with no facets gives an empty string.
        /// </summary>
        private string JoinFacets(PrimitiveTypeDefinition type) {
            InfoBuilder d = new InfoBuilder();
            FieldEnumerator facets = type.Facets.GetFieldEnumerator();
            while (facets.MoveNext()) {
                d.Append((d.GetLength() > 0 ? "," : "") + (string)facets.GetCurrent());
            }
            return d.ToString();
        }

        /// <summary>
        /// A Value with a dot after its first character is split at its last dot, e.g. NS.Sub.Order
        /// gives schema NS.Sub and type Order; otherwise the caller's schema name is kept. Schemas
        /// whose Namespace or ContainerName equals it try the bare, namespace-qualified and
        /// container-qualified keys in ComplexTypes, and other schemas try the schema-qualified
        /// key. The first hit wins, and an empty Value returns null.
        /// </summary>
        private EntityNameComparer FindTargetEntitySet(ActionDefinition schema, AssociationDefinition association, string schemaName) {
            EntityNameComparer found = null;
            if (!StringUtil.IsNullOrEmpty(association.Value)) {
                string typeName = association.Value;
                if (association.Value.IndexOf('.') > 0) {
                    schemaName = StringSlicer.Substring(typeName, 0, typeName.LastIndexOf('.'));
                    typeName = StringSlicer.Substring(typeName, typeName.LastIndexOf('.') + 1);
                }
                foreach (MetadataStore setstruct in schema.Fields) {
                    if (setstruct.Namespace.Equals(schemaName) || setstruct.ContainerName.Equals(schemaName)) {
                        if (setstruct.ComplexTypes.ContainsKey(typeName)) {
                            found = setstruct.ComplexTypes.Get(typeName);
                        } else if (setstruct.ComplexTypes.ContainsKey(setstruct.Namespace + "." + typeName)) {
                            found = setstruct.ComplexTypes.Get(setstruct.Namespace + "." + typeName);
                        } else if (setstruct.ComplexTypes.ContainsKey(setstruct.ContainerName + "." + typeName)) {
                            found = setstruct.ComplexTypes.Get(setstruct.ContainerName + "." + typeName);
                        }
                    } else if (setstruct.ComplexTypes.ContainsKey(schemaName + "." + typeName)) {
                        found = setstruct.ComplexTypes.Get(schemaName + "." + typeName);
                    }
                    if (found != null) {
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Only the schema name is split off, and the keys tried are the full Value and then schema
        /// plus Value. For example, NS.Order tries NS.Order and then NS.NS.Order, while Order with
        /// caller namespace NS tries Order and then NS.Order. Only schemas whose Namespace or
        /// ContainerName equals the schema name are searched; the first hit wins, else null.
        /// </summary>
        private EntityTypeDefinition FindEntityType(ActionDefinition schema, AssociationDefinition association, string schemaName) {
            EntityTypeDefinition found = null;
            if (!StringUtil.IsNullOrEmpty(association.Value)) {
                string typeName = association.Value;
                if (association.Value.IndexOf('.') > 0) {
                    schemaName = StringSlicer.Substring(typeName, 0, typeName.LastIndexOf('.'));
                }
                foreach (MetadataStore setstruct in schema.Fields) {
                    if (setstruct.Namespace.Equals(schemaName) || setstruct.ContainerName.Equals(schemaName)) {
                        if (setstruct.EntityTypes.ContainsKey(association.Value)) {
                            found = setstruct.EntityTypes.Get(association.Value);
                            break;
                        }
                        if (setstruct.EntityTypes.ContainsKey(schemaName + "." + association.Value)) {
                            found = setstruct.EntityTypes.Get(schemaName + "." + association.Value);
                            break;
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Drops everything through the first dot, e.g. NS.Sub.Customer gives Sub.Customer; a name
        /// without a dot, or starting with one, is returned unchanged.
        /// </summary>
        private string StripSchema(string name) {
            if (name.IndexOf('.') > 0) {
                return StringSlicer.Substring(name, name.IndexOf('.') + 1);
            }
            return name;
        }

        protected internal virtual void OnPrepareRows(EntryCollection<ParameterSet> rows, string name) {
        }

        /// <summary>
        /// Written at once rather than collected. Through WriteColumnMetadata's mapping it reports
        /// IsKey true (IsHidden), IsNullable false (TypeName), IsReadOnly true (IsNullable) and an
        /// empty column size.
        /// </summary>
        private void AddIdColumn(string entityType, string entitySetName, string schemaNamespace) {
            ColumnDescriptor column = new ColumnDescriptor();
            column.ColumnName = "EvdeFen.Id";
            column.TypeName = "false";
            column.Name = "Id";
            column.IsHidden = true;
            column.Ordinal = 16;
            column.DataType = "Edm.String";
            column.IsNullable = true;
            column.Description = "The Id of the Entity.";
            column.EntityName = StripSchema(entityType);
            column.Constraints = column.Note = entitySetName;
            column.SchemaNamespace = schemaNamespace;
            WriteColumnMetadata(column);
        }

        /// <summary>
        /// Unlike the Id column it is not hidden, so IsKey is false, and with no TypeName the
        /// IsNullable output is left out.
        /// </summary>
        private void AddEtagColumn(string entityType, string entitySetName, string schemaNamespace) {
            ColumnDescriptor column = new ColumnDescriptor();
            column.ColumnName = "EvdeFen.Etag";
            column.Name = "Etag";
            column.Ordinal = 16;
            column.DataType = "Edm.String";
            column.IsNullable = true;
            column.Description = "The Etag of the Entity.";
            column.EntityName = StripSchema(entityType);
            column.Constraints = column.Note = entitySetName;
            column.SchemaNamespace = schemaNamespace;
            WriteColumnMetadata(column);
        }

        /// <summary>
        /// Precedence runs from the configured ColumnSize, to a numeric MaxLength, to 60 for
        /// Edm.Time or Edm.TimeOfDay and 36 for Edm.Guid, to DefaultColumnSize, and finally to
        /// empty. For example, an Edm.Guid column with no ColumnSize and no MaxLength gives 36 even
        /// when DefaultColumnSize is set, MaxLength 50 gives 50, and ColumnSize 255 beats both.
        /// </summary>
        private string GetColumnSize(string dataType, string configuredSize, string defaultSize, string maxLength) {
            string size = StringUtil.IsNullOrEmpty(defaultSize) ? "" : defaultSize;
            if (!StringUtil.IsNullOrEmpty(configuredSize)) {
                size = configuredSize;
            } else if (!StringUtil.IsNullOrEmpty(maxLength) && StringUtil.IsNumeric(maxLength)) {
                size = maxLength;
            } else if (dataType.EndsWith("Edm.Time") || dataType.EndsWith("Edm.TimeOfDay")) {
                size = "60";
            } else if (dataType.EndsWith("Edm.Guid")) {
                size = "36";
            }
            return size;
        }

        /// <summary>
        /// The pseudocolumns setting either contains * for the four built-in pseudo-columns or
        /// lists names separated by commas. Each one is skipped when its lowercase name was already
        /// written under this table, which covers real columns of the same name and a repeat call
        /// for the same table from a base-type level.
        /// </summary>
        private void AddServerPseudocolumns(string entityName, string schemaNamespace, string table) {
            var sv = Connection.GetString("pseudocolumns");
            if (!StringUtil.IsNullOrEmpty(sv)) {
                EntryCollection<string> psuedoColumnHelp = pseudoColumnHash.Get(table);

                if (sv.Contains("*")) {
                    if (!psuedoColumnHelp.Contains("filter")) {
                        var col = CreatePseudoColumn("Filter", entityName, schemaNamespace);
                        col.Description = "An optional custom filter that can be used instead of the one generated from the Query. Only used when selecting data.";
                        col.IsPseudoColumn = true;
                        col.Constraints = col.Note = table;
                        WriteColumnMetadata(col);
                    }
                    if (!psuedoColumnHelp.Contains("directurl")) {
                        var col = CreatePseudoColumn("DirectURL", entityName, schemaNamespace);
                        col.Description = "A direct URL to get data from. Overrides all other inputs other than InlineData and gets data from this URL during a SELECT.";
                        col.IsPseudoColumn = true;
                        col.Constraints = col.Note = table;
                        WriteColumnMetadata(col);
                    }
                    if (!psuedoColumnHelp.Contains("httpmethod")) {
                        var col = CreatePseudoColumn("HTTPMethod", entityName, schemaNamespace);
                        col.Description = "The http method to use when executing this request. It is an override for unique circumstances and should not normally need to be set.";
                        col.IsPseudoColumn = true;
                        col.Constraints = col.Note = table;
                        WriteColumnMetadata(col);
                    }
                    if (!psuedoColumnHelp.Contains("urltype")) {
                        var col = CreatePseudoColumn("URLType", entityName, schemaNamespace);
                        col.Description = "The type of url being submitted when specifying the directurl. In general this should never be specified.";
                        col.IsPseudoColumn = true;
                        col.Constraints = col.Note = table;
                        WriteColumnMetadata(col);
                    }
                }
                else {
                    // Each listed name becomes a column named as listed, with its lowercase form
                    // checked against the names already written.
                    var values = StringUtil.Split(sv, ",");
                    for (int   i = 0; i < values.Length;i++) {
                        if (psuedoColumnHelp.Contains(values[i].ToLower())) {
                            continue;
                        } else {
                            var col = CreatePseudoColumn( values[i], entityName, schemaNamespace);
                            col.Description = "The pseudo-column " + values[i] +" available for inputs only.";
                            col.IsPseudoColumn = true;
                            col.Constraints = col.Note = table;
                            WriteColumnMetadata(col);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Consults only names already written under type, which WriteColumnMetadata records, and
        /// creates an empty set for a new type; n itself is not recorded here. On a
        /// case-insensitive clash it appends the first free number from 2 upward, keeping n's
        /// casing: with name and name2 written, Name becomes Name3.
        /// </summary>
        protected internal string MakeUniqueColumnName(string type, string n) {
            EntryCollection<string> s = null;
            if(pseudoColumnHash.ContainsKey(type)) {
                s = pseudoColumnHash.Get(type);
            } else {
                s = new EntryCollection<string>();
                pseudoColumnHash.Set(type, s);
            }

            if (s.Contains(n.ToLower())) {
                var i = 2;
                while (true) {
                    if (!s.Contains(n.ToLower() + i)) {
                        n = n + i;
                        break;
                    }
                    i++;
                }
            }
            return n;
        }

        /// <summary>
        /// The internal name gets the EvdeFen. prefix like the Id and Etag columns; the data type
        /// is String rather than an Edm name, and the size is empty.
        /// </summary>
        private ColumnDescriptor CreatePseudoColumn(String col, string entityName, string schemaNamespace) {
            ColumnDescriptor ret = new ColumnDescriptor();
            ret.ColumnName = "EvdeFen." + col;
            ret.Name = col;
            ret.DataType = "String";
            ret.Ordinal = 16;
            ret.IsNullable = true;
            ret.EntityName = entityName;
            ret.SchemaNamespace = schemaNamespace;
            ret.Label = "";
            return ret;
        }

        /// <summary>
        /// Writes every field as one output row and flushes it, then records the lowercase Name
        /// under Note in pseudoColumnHash, where later uniqueness checks and pseudo-column skips
        /// read it.
        /// </summary>
        protected internal virtual void WriteColumnMetadata(ColumnDescriptor col) {
            Context.Write("ColumnName", TruncateForUrl(col.Name));
            Context.Write("IsKey", col.IsHidden + "");
            if (!StringUtil.IsNullOrEmpty(col.TypeName)) {
                Context.Write("IsNullable", col.TypeName);
            }
            Context.Write("SystemDataType", GetEdmTypeAlias(col.Ordinal));
            Context.Write("IsReadOnly", col.IsNullable + "");
            Context.Write("ColumnSize", col.Label ?? "");
            Context.Write("Description", col.Description);
            Context.Write("References", col.Facets ?? "");
            Context.Write("TableName", TruncateForUrl(col.Constraints));

            Context.Write("other:internalcolumnname", col.ColumnName);
            Context.Write("other:internaldatatype", col.DataType);
            Context.Write("other:internalkey", col.IsInternalKey + "");
            Context.Write("other:isnavigation", col.IsNavigation + "");
            Context.Write("other:navigationentityset", col.NavigationEntitySet ?? "");
            Context.Write("required", col.IsRequired + "");
            Context.Write("other:entityname", col.EntityName);
            Context.Write("other:schemanamespace", col.SchemaNamespace);
            Context.Write("other:naviscollection", col.NavigationIsCollection);
            Context.Write("other:values", col.Values);
            Context.Write("other:iscollection", col.IsCollection + "");
            Context.Write("ispseudocolumn", col.IsPseudoColumn + "");
            Context.Write("other:reflectvalue", col.IsExpanded + "");
            Context.Write("other:parententityset", col.ParentEntitySet ?? "");
            Context.Write("other:navproperty", col.ExtraInfo ?? "");
            // Level and Alias are paired comma lists written as x: outputs, e.g. Level a,b with
            // Alias 1,2 writes x:a as 1 and x:b as 2.
            if (!StringUtil.IsNullOrEmpty(col.Level)) {
                var auxs = StringUtil.Split(col.Level, ',');
                var auxs_values = StringUtil.Split(col.Alias, ',');

                for (int i = 0; i < auxs.Length; i++) {
                    Context.Write("x:"+auxs[i], auxs_values[i]);
                }
            }

            Context.Flush();

            EntryCollection<string> cols = null;
            if (pseudoColumnHash.ContainsKey(col.Note)) {
                cols = pseudoColumnHash.Get(col.Note);
            } else {
                cols = new EntryCollection<string>();
                pseudoColumnHash.Set(col.Note, cols);
            }
            cols.Add(col.Name.ToLower());
        }

        public string GetHelpText() {
            return "";
        }

        /// <summary>
        /// Prefix for navigation column names, giving e.g. LinkedOrders.
        /// </summary>
        protected internal string LinkPrefix = "Linked";
        protected internal string TableName = "";
        protected internal string EntitySetName = "";
        protected internal string EntityName = "";
        protected internal string RootEntitySet = "";
        protected internal EntryCollection<ParameterSet> Results = new EntryCollection<ParameterSet>();
        /// <summary>
        /// Maps a table or entity set name to the lowercase column names already written for it;
        /// LoadColumns does not clear it.
        /// </summary>
        protected internal KeyedTypeMap<string, EntryCollection<string>> pseudoColumnHash = new KeyedTypeMap<string, EntryCollection<string>>();
        /// <summary>
        /// Serves only as the default; LoadColumns replaces it from the connection settings.
        /// </summary>
        protected internal bool NavigationAsViews = true;
        /// <summary>
        /// Both sizes are filled in LoadColumns from ColumnSize and DefaultColumnSize before any
        /// column is built.
        /// </summary>
        private string columnSize = "";
        private string defaultColumnSize = "";
        private bool isResourceUrl = false;
    }
}
