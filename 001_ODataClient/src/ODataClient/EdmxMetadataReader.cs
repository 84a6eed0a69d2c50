/*
 * Builds an in-memory model of an OData $metadata (EDMX/CSDL) document as a stream of element
 * start and end callbacks arrives, and shares that model between readers through a static per-URL
 * cache. The constructor gets or creates the cached ActionDefinition for the URL and prepares
 * connectionBuilder. OnStartElement and OnEndElement keep a slash-separated path of unprefixed
 * element names, and each start element adds schemas, entity types, entity sets, functions,
 * associations and complex or enum types to the current MetadataStore. Any exception raised in a
 * callback is stored in parseError rather than thrown. ResolveSchemas must run after the document
 * has been read: it rethrows that error, and otherwise links the cross-references once per cached
 * service.
 */
namespace ODataClient
{
  /// <summary>
  /// The explicit IAtomHandler members only forward to the public methods below, so callers through
  /// either the interface or the class reach the same code.
  /// </summary>
  internal class EdmxMetadataReader : ODataService, IAtomHandler, IJsonHandler
  {
    /// <summary>
    /// JX reaches SetCharset, which appends a "Charset=" entry to connectionBuilder; Jd reaches
    /// OnSortColumns, which ignores its argument.
    /// </summary>
    void IAtomHandler.JX(string charset) { SetCharset(charset); }
    void IAtomHandler.Jd(string contentType) { OnSortColumns(contentType); }
    /// <summary>
    /// Jp passes its text through LoadMetadataFrom to the base SetVersion; Je hands its text to
    /// ApplyUrl.
    /// </summary>
    void IAtomHandler.Jp(string version) { LoadMetadataFrom(version); }
    void IAtomHandler.Je(string text) { ApplyUrl(text); }
    /// <summary>
    /// mT answers through SupportsTransactions, which returns false in every case; mq reaches
    /// OnDocumentEnd, which does nothing.
    /// </summary>
    bool IAtomHandler.mT() { return SupportsTransactions(); }
    void IAtomHandler.mq() { OnDocumentEnd(); }
    /// <summary>
    /// Runs three steps in this order: pick the cache key, fill the shared attribute-name list if
    /// it is empty, then get or create the ActionDefinition for the key and build
    /// connectionBuilder. The cache step has to finish before any parsing, because every callback
    /// writes into cachedService.Fields.
    /// </summary>
    public EdmxMetadataReader(OperationContext context)
    {
      Context = context;
      // url, taken from context.TU with "url", is the key under which this reader's
      // ActionDefinition is stored in serviceCache and shared with other readers.
      string connectionId = context.TU("connectionid"), url = context.TU("url");
      bool lockTaken;
      // proceed is true only when UV returns false for context.TU(""). In that case url is
      // replaced with context.TU("") before it is used as the cache key.
      bool flag = StringUtil.UV(context.TU("")), proceed = !flag;
      if (proceed)
      {
        url = context.TU("");
      }
      // Double-checked fill: the first count test avoids taking the lock once the list holds
      // entries, and the second test inside the lock stops two constructors that both saw zero
      // from adding the names twice.
      flag = propertyAttributeNames.t() == 0;
      proceed = flag;
      if (proceed)
      {
        lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter((ItemList<string>)propertyAttributeNames, ref lockTaken);
          flag = propertyAttributeNames.t() == 0;
          proceed = flag;
          if (proceed)
          {
            // The five lowercase names are matched against each Property attribute name after it
            // is lowercased in OnStartElement. Attributes with these names go into dedicated
            // PropertyDef fields, and every other attribute is collected into the comma-joined X
            // and e strings.
            propertyAttributeNames.Add("name");
            propertyAttributeNames.Add("type");
            propertyAttributeNames.Add("nullable");
            propertyAttributeNames.Add("unicode");
            propertyAttributeNames.Add("maxlength");
          }
        }
        finally
        {
          // Monitor.Exit runs only when Enter really took the lock, so an exception thrown before
          // or during Enter does not release a lock this thread does not hold.
          flag = lockTaken;
          proceed = flag;
          if (proceed)
          {
            System.Threading.Monitor.Exit((ItemList<string>)propertyAttributeNames);
          }
        }
      }
      // Holding the serviceCache lock makes the lookup and the insert one step, so concurrent
      // readers for the same url end up sharing a single ActionDefinition. That sharing is why
      // ResolveSchemas tests IsVisible before doing its linking work.
      bool cacheLockTaken = false;
      try
      {
        System.Threading.Monitor.Enter((KeyedTypeMap<string, ActionDefinition>)serviceCache, ref cacheLockTaken);
        flag = serviceCache.ContainsKey(url);
        proceed = !flag;
        if (proceed)
        {
          // A first reader for this url creates the entry and names it after the url. Later
          // readers reuse it through the else branch.
          cachedService = new ActionDefinition();
          cachedService.Name = url;
          serviceCache.u(url, cachedService);
        }
        else
        {
          cachedService = serviceCache.c(url);
        }
      }
      finally
      {
        flag = cacheLockTaken;
        proceed = flag;
        if (proceed)
        {
          System.Threading.Monitor.Exit((KeyedTypeMap<string, ActionDefinition>)serviceCache);
        }
      }
      // connectionBuilder is given this reader through W and receives a "CacheContent=false" entry
      // through c. SetCharset and ApplyUrl add to the same builder later.
      connectionBuilder = new ConnectionStringBuilder();
      connectionBuilder.W(this);
      connectionBuilder.s(false);
      connectionBuilder.E(false);
      connectionBuilder.c("CacheContent=false");
    }
    /// <summary>
    /// batchMode controls whether OnStartElement records keys, properties, annotations, navigation
    /// properties, referential constraints, complex types and enum types. It also controls whether
    /// ResolveSchemas processes pendingTypes. With it off, only schemas, entity types, sets,
    /// singletons, bindings, functions and associations are kept.
    /// </summary>
    public void SetBatchMode(bool enabled)
    {
      batchMode = enabled;
    }
    /// <summary>
    /// Each call appends another "Charset=" entry. Nothing here removes an earlier one.
    /// </summary>
    public void SetCharset(string charset)
    {
      connectionBuilder.c("Charset=" + charset);
    }
    public void OnSortColumns(string value)
    {
    }
    /// <summary>
    /// Forwards the text unchanged to the base SetVersion; the Jp interface member reaches the base
    /// class through this method.
    /// </summary>
    public void LoadMetadataFrom(string value)
    {
      SetVersion(value);
    }
    public bool SupportsTransactions()
    {
      bool supported = false;
      return supported;
    }
    /// <summary>
    /// A read-only lookup: it returns the cached ActionDefinition for url, or null when no reader
    /// has created one yet. Unlike the constructor, it never inserts an entry.
    /// </summary>
    public static ActionDefinition SetFormat(string url)
    {
      ActionDefinition service;
      bool found = serviceCache.ContainsKey(url);
      if (!found)
      {
        service = null;
      }
      else
      {
        service = serviceCache.c(url);
      }
      return service;
    }
    /// <summary>
    /// Takes the same serviceCache lock as the constructor. Removing a url that is not cached does
    /// nothing, and the next constructor for a removed url starts a fresh ActionDefinition.
    /// </summary>
    public static void RemoveCachedService(string url)
    {
      bool lockTaken = false;
      try
      {
        System.Threading.Monitor.Enter((KeyedTypeMap<string, ActionDefinition>)serviceCache, ref lockTaken);
        bool found = serviceCache.ContainsKey(url);
        if (found)
        {
          serviceCache.F(url);
        }
      }
      finally
      {
        bool notTaken = !lockTaken;
        if (!notTaken)
        {
          System.Threading.Monitor.Exit((KeyedTypeMap<string, ActionDefinition>)serviceCache);
        }
      }
    }
    /// <summary>
    /// H is called first with the url and then with no arguments; this order is kept on
    /// connectionBuilder.
    /// </summary>
    public void ApplyUrl(string url)
    {
      connectionBuilder.H(url);
      connectionBuilder.H();
    }
    /// <summary>
    /// Call only after the whole document has been read. A stored parse error is thrown first, and
    /// the linking passes run only while cachedService.IsVisible is false, so a service shared by
    /// several readers is linked only once. An exception in the passes leaves IsVisible false, so
    /// the next call runs them again.
    /// </summary>
    public void ResolveSchemas()
    {
      bool flag = parseError == null;
      if (!flag)
      {
        // An ODataException captured during parsing is rethrown as it is. Any other exception is
        // wrapped in a new ODataException that carries "xml" and the text bf produces from the
        // error.
        bool notODataError = !(parseError is ODataException);
        if (!notODataError)
        {
          throw (ODataException)parseError;
        }
        throw new ODataException("xml", StringUtil.bf(parseError));
      }
      flag = cachedService.IsVisible;
      if (!flag)
      {
        // Priority keeps the ODataVersion that OnStartElement detected from the Edmx and
        // DataServices elements.
        cachedService.Priority = base.ODataVersion;
        // sortColumns, taken from the "sortcolumns" setting through UC, decides whether members
        // and navigations are sorted further down.
        bool sortColumns = StringUtil.UC(Context.TU("sortcolumns"), true);
        // Pending type references exist only in batch mode, because properties are recorded only
        // then. Each one is looked up by its alias-resolved name in every schema's
        // FunctionImports, which holds complex and enum types keyed as Namespace.Name. There is no
        // break, so when several schemas hold the key, the last one applied wins.
        flag = batchMode;
        if (flag)
        {
          for (int index = 0; index < pendingTypes.u(); index++)
          {
            PendingTypeReference pending = (PendingTypeReference)pendingTypes.E(index);
            PropertyDef property = pending.targetProperty;
            System.Collections.IEnumerator pendingSchemas = cachedService.Fields.GetEnumerator();
            try
            {
              while (pendingSchemas.MoveNext())
              {
                MetadataStore pendingSchema = (MetadataStore)pendingSchemas.Current;
                flag = pendingSchema.FunctionImports.ContainsKey(pending.typeName);
                if (flag)
                {
                  ApplyComplexType(pendingSchema.FunctionImports.c(pending.typeName), property, pending.ownerType);
                }
              }
            }
            finally
            {
              System.IDisposable pendingDisposable = pendingSchemas as System.IDisposable;
              flag = pendingDisposable != null;
              if (flag)
              {
                pendingDisposable.Dispose();
              }
            }
          }
        }
        System.Collections.IEnumerator schemas = cachedService.Fields.GetEnumerator();
        try
        {
          while (schemas.MoveNext())
          {
            MetadataStore schema = (MetadataStore)schemas.Current;
            // EntityNameComparer is both the element type of EntitySetList and the comparer used
            // to sort it.
            schema.EntitySetList.Sort(new EntityNameComparer());
            FieldEnumerator typeNames = schema.EntityTypes.s();
            while (typeNames.JS())
            {
              string typeKey = (string)typeNames.JK();
              EntityTypeDefinition entityType = schema.EntityTypes.c(typeKey);
              System.Collections.IEnumerator members = entityType.Members.GetEnumerator();
              try
              {
                while (members.MoveNext())
                {
                  PropertyDef member = (PropertyDef)members.Current;
                  // Keys stores namespace-qualified names such as "My.Ns.Id", so a member matches
                  // by its bare name or by Namespace plus "." plus the name. For a member named
                  // "Id" in schema "My.Ns", the second test matches "My.Ns.Id" and sets l.
                  flag = entityType.Keys.Contains(member.i) || entityType.Keys.Contains(schema.Namespace + "." + member.i);
                  if (flag)
                  {
                    member.l = true;
                  }
                }
              }
              finally
              {
                System.IDisposable membersDisposable = members as System.IDisposable;
                flag = membersDisposable != null;
                if (flag)
                {
                  membersDisposable.Dispose();
                }
              }
              // Navigation targets are resolved for each entity type right after its key flags are
              // set, while the outer loop is still on the same schema.
              ResolveNavigationProperties(entityType);
            }
            flag = sortColumns;
            if (flag)
            {
              typeNames = schema.EntityTypes.s();
              while (typeNames.JS())
              {
                string sortKey = (string)typeNames.JK();
                EntityTypeDefinition sortedType = schema.EntityTypes.c(sortKey);
                // New PropertyDef and AssociationDefinition instances are passed to Sort, so the
                // sort order comes from those classes.
                sortedType.Members.Sort(new PropertyDef());
                sortedType.Associations.Sort(new AssociationDefinition());
                System.Collections.IEnumerator navigations = sortedType.Associations.GetEnumerator();
                try
                {
                  while (navigations.MoveNext())
                  {
                    AssociationDefinition navigation = (AssociationDefinition)navigations.Current;
                    // Only navigations whose Key is non-empty by UV and that have no Members yet
                    // get a constraint here. Key is set only from the Relationship attribute below
                    // 4.0, so in practice OData 4 navigations skip this step.
                    flag = StringUtil.UV(navigation.Key) || navigation.Members.t() != 0;
                    if (!flag)
                    {
                      System.Collections.IEnumerator associationSchemas = cachedService.Fields.GetEnumerator();
                      try
                      {
                        while (associationSchemas.MoveNext())
                        {
                          MetadataStore associationSchema = (MetadataStore)associationSchemas.Current;
                          // The association is looked up first with the schema namespace added in
                          // front of Key and then with Key as it is, because Enumerations is keyed
                          // Namespace.Name. The first schema that matches adds the association's
                          // Metadata, which holds the ReferentialConstraint roles and property
                          // refs, and the break stops the search.
                          flag = associationSchema.Enumerations.ContainsKey(associationSchema.Namespace + "." + navigation.Key);
                          if (flag)
                          {
                            navigation.Members.Add(associationSchema.Enumerations.c(associationSchema.Namespace + "." + navigation.Key).Metadata);
                            break;
                          }
                          flag = associationSchema.Enumerations.ContainsKey(navigation.Key);
                          if (flag)
                          {
                            navigation.Members.Add(associationSchema.Enumerations.c(navigation.Key).Metadata);
                            break;
                          }
                        }
                      }
                      finally
                      {
                        System.IDisposable associationDisposable = associationSchemas as System.IDisposable;
                        flag = associationDisposable != null;
                        if (flag)
                        {
                          associationDisposable.Dispose();
                        }
                      }
                    }
                  }
                }
                finally
                {
                  System.IDisposable navigationsDisposable = navigations as System.IDisposable;
                  flag = navigationsDisposable != null;
                  if (flag)
                  {
                    navigationsDisposable.Dispose();
                  }
                }
              }
            }
            // Each entity set that has no Type yet is bound to an entity type. The lookup tries
            // the schema namespace plus Label first, then Label as it is. Label holds the
            // EntityType attribute, usually already qualified: for "My.Ns.Customer" the first try
            // looks for "My.Ns.My.Ns.Customer" and misses, and the second finds the key
            // "My.Ns.Customer".
            System.Collections.IEnumerator entitySets = schema.EntitySetList.GetEnumerator();
            try
            {
              while (entitySets.MoveNext())
              {
                EntityNameComparer entitySet = (EntityNameComparer) entitySets.Current;
                flag = entitySet.Type != null;
                if (!flag)
                {
                  System.Collections.IEnumerator typeSchemas = cachedService.Fields.GetEnumerator();
                  try
                  {
                    while (typeSchemas.MoveNext())
                    {
                      MetadataStore typeSchema = (MetadataStore)typeSchemas.Current;
                      EntityTypeDefinition setType = null;
                      flag = typeSchema.EntityTypes.ContainsKey(typeSchema.Namespace + "." + entitySet.Label);
                      if (flag)
                      {
                        setType = typeSchema.EntityTypes.c(typeSchema.Namespace + "." + entitySet.Label);
                      }
                      else
                      {
                        flag = typeSchema.EntityTypes.ContainsKey(entitySet.Label);
                        if (flag)
                        {
                          setType = typeSchema.EntityTypes.c(entitySet.Label);
                        }
                      }
                      flag = setType != null;
                      if (flag)
                      {
                        entitySet.Type = setType;
                        break;
                      }
                    }
                  }
                  finally
                  {
                    System.IDisposable typeSchemasDisposable = typeSchemas as System.IDisposable;
                    flag = typeSchemasDisposable != null;
                    if (flag)
                    {
                      typeSchemasDisposable.Dispose();
                    }
                  }
                }
              }
            }
            finally
            {
              System.IDisposable entitySetsDisposable = entitySets as System.IDisposable;
              flag = entitySetsDisposable != null;
              if (flag)
              {
                entitySetsDisposable.Dispose();
              }
            }
          }
        }
        finally
        {
          System.IDisposable schemasDisposable = schemas as System.IDisposable;
          flag = schemasDisposable != null;
          if (flag)
          {
            schemasDisposable.Dispose();
          }
        }
      }
      // Set at the end whether or not the passes ran, so later readers that share cachedService
      // skip the linking.
      cachedService.IsVisible = true;
    }
    /// <summary>
    /// Fills Value and IsUnique for each navigation of one entity type. From OData 4.0 on, the type
    /// is already in Value and only a Collection(...) wrapper needs handling. Below 4.0, the target
    /// and cardinality come from the association end whose Role equals the navigation's ToRole.
    /// </summary>
    private void ResolveNavigationProperties(EntityTypeDefinition entityType)
    {
      System.Collections.IEnumerator navigations = entityType.Associations.GetEnumerator();
      bool flag;
      try
      {
        while (navigations.MoveNext())
        {
          AssociationDefinition navigation = (AssociationDefinition) navigations.Current;
          flag = base.ODataVersion >= 4.0;
          if (flag)
          {
            string typeName = navigation.Value;
            flag = typeName.StartsWith("Collection(");
            if (flag)
            {
              // 11 is the length of "Collection(" and Length - 1 is the position of the closing
              // parenthesis, so only the inner type name is kept. A collection-valued navigation
              // gets IsUnique true.
              navigation.Value = StringSlicer.A(typeName, 11, typeName.Length - 1);
              navigation.IsUnique = true;
            }
          }
          else
          {
            System.Collections.IEnumerator schemas = cachedService.Fields.GetEnumerator();
            try
            {
              while (schemas.MoveNext())
              {
                MetadataStore schema = (MetadataStore)schemas.Current;
                // Below 4.0, Key holds the Relationship attribute and is looked up exactly as
                // given, with no namespace added. The break after this block means only the first
                // schema that holds the association is used.
                flag = navigation.Key != null && schema.Enumerations.ContainsKey(navigation.Key);
                if (flag)
                {
                  EntityDefinition association = schema.Enumerations.c(navigation.Key);
                  System.Collections.IEnumerator ends = association.Properties.GetEnumerator();
                  try
                  {
                    while (ends.MoveNext())
                    {
                      ParameterDefinition end = (ParameterDefinition) ends.Current;
                      // DefaultValue on an end holds its Role, and Description on a navigation
                      // holds its ToRole, so this finds the end the navigation points to.
                      flag = end.DefaultValue.Equals(navigation.Description);
                      if (flag)
                      {
                        System.Collections.IEnumerator targetSchemas = cachedService.Fields.GetEnumerator();
                        try
                        {
                          while (targetSchemas.MoveNext())
                          {
                            MetadataStore targetSchema = (MetadataStore)targetSchemas.Current;
                            // end.Name was alias-resolved when it was parsed, so it usually
                            // matches an EntityTypes key directly. The namespace-prefixed lookup
                            // is the fallback, and in both cases Value receives the entity type's
                            // bare Name.
                            flag = targetSchema.EntityTypes.ContainsKey(end.Name);
                            if (flag)
                            {
                              navigation.Value = targetSchema.EntityTypes.c(end.Name).Name;
                              break;
                            }
                            flag = targetSchema.EntityTypes.ContainsKey(targetSchema.Namespace + "." + end.Name);
                            if (flag)
                            {
                              navigation.Value = targetSchema.EntityTypes.c(targetSchema.Namespace + "." + end.Name).Name;
                              break;
                            }
                          }
                        }
                        finally
                        {
                          System.IDisposable targetDisposable = targetSchemas as System.IDisposable;
                          flag = targetDisposable != null;
                          if (flag)
                          {
                            targetDisposable.Dispose();
                          }
                        }
                        // Multiplicity "0..1" or "1" marks a single-valued navigation (IsUnique
                        // false). Any other value, such as "*", sets IsUnique true.
                        flag = end.Type.Equals("0..1") || end.Type.Equals("1");
                        if (flag)
                        {
                          navigation.IsUnique = false;
                        }
                        else
                        {
                          navigation.IsUnique = true;
                        }
                        // Only the first end with a matching role is used.
                        break;
                      }
                    }
                  }
                  finally
                  {
                    System.IDisposable endsDisposable = ends as System.IDisposable;
                    flag = endsDisposable != null;
                    if (flag)
                    {
                      endsDisposable.Dispose();
                    }
                  }
                  break;
                }
              }
            }
            finally
            {
              System.IDisposable schemasDisposable = schemas as System.IDisposable;
              flag = schemasDisposable != null;
              if (flag)
              {
                schemasDisposable.Dispose();
              }
            }
          }
        }
      }
      finally
      {
        System.IDisposable navigationsDisposable = navigations as System.IDisposable;
        flag = navigationsDisposable != null;
        if (flag)
        {
          navigationsDisposable.Dispose();
        }
      }
    }
    /// <summary>
    /// Needs currentSchema to be set, which means a Schema element has already been seen. When
    /// typeName begins with the schema Alias, stored in ContainerName, plus a dot, F is given the
    /// offset just past that prefix (5 for "Self.") and the result is placed after the schema
    /// Namespace and a dot. Otherwise typeName is returned unchanged.
    /// </summary>
    private string ResolveAlias(string typeName)
    {
      string original, result;
      bool unchanged = StringUtil.UV(typeName) || StringUtil.UV(currentSchema.Namespace) || StringUtil.UV(currentSchema.ContainerName) || !typeName.StartsWith(currentSchema.ContainerName + ".");
      if (!unchanged)
      {
        original = typeName;
        typeName = currentSchema.Namespace + "." + StringSlicer.F(original, currentSchema.ContainerName.Length + 1);
      }
      result = typeName;
      return result;
    }
    /// <summary>
    /// Keeps only the most recent text, replacing what was there before. OnEndElement reads it when
    /// an annotation EnumMember closes.
    /// </summary>
    public void AppendText(string text)
    {
      pendingText = text;
    }
    /// <summary>
    /// This and the following empty callbacks ignore their input. Only element starts, element ends
    /// and the text stored by AppendText affect the model.
    /// </summary>
    public void OnRawText(string text)
    {
    }
    public void OnWhitespace(string text)
    {
    }
    public void OnIndexedValue(int index, string value)
    {
    }
    public void OnAttributeList(string name, string[] values)
    {
    }
    public void OnEndDocument(string value)
    {
    }
    public void OnFieldReference(string value)
    {
    }
    public void OnFieldValue(string value)
    {
    }
    public void OnNamedValue(string name, string value)
    {
    }
    public void OnPairValue(string name, string value)
    {
    }
    /// <summary>
    /// Does nothing once parseError is set, and in that case does not even extend currentPath.
    /// Otherwise it appends the unprefixed element name to currentPath and runs the first branch of
    /// the chain whose element name or path test matches. Element names are compared
    /// case-sensitively, while most full-path tests compare the lowercased path.
    /// </summary>
    public void OnStartElement(string namespaceUri, string localName, string elementName, bool isEmpty)
    {
      try
      {
        string version;
        bool flag = parseError == null;
        if (flag)
        {
          // For "edmx:Edmx" at the root, StripPrefix gives "Edmx" and currentPath becomes "/Edmx",
          // which matches "/edmx" once lowercased.
          currentPath = currentPath + "/" + StripPrefix(elementName);
          flag = !currentPath.ToLower().Equals("/edmx");
          if (!flag)
          {
            version = connectionBuilder.P("Version");
            // Only a Version value exactly equal to "4.0" switches ODataVersion to 4.0. Any other
            // value leaves the version as it is.
            flag = StringUtil.UV(version) || !version.Equals("4.0");
            if (!flag)
            {
              base.ODataVersion = 4.0;
              Log(8, "Set detected ODataVersion based on $metadata to: " + base.ODataVersion);
            }
          }
          else
          {
            flag = !currentPath.ToLower().Equals("/edmx/dataservices");
            if (!flag)
            {
              // The -1.0 starting values stay when an attribute is empty by UV, so a missing
              // attribute cannot raise a non-negative ODataVersion. If g yields 2.0 and 3.0 while
              // ODataVersion is 1.0, the two comparisons end at 3.0, the highest of the three.
              double dataServiceVersion = -1.0, maxDataServiceVersion = -1.0;
              string dataServiceVersionText = connectionBuilder.P("DataServiceVersion");
              string maxDataServiceVersionText = connectionBuilder.P("MaxDataServiceVersion");
              flag = StringUtil.UV(dataServiceVersionText);
              if (!flag)
              {
                dataServiceVersion = StringUtil.g(dataServiceVersionText, dataServiceVersion, System.Globalization.CultureInfo.InvariantCulture);
              }
              flag = StringUtil.UV(maxDataServiceVersionText);
              if (!flag)
              {
                maxDataServiceVersion = StringUtil.g(maxDataServiceVersionText, maxDataServiceVersion, System.Globalization.CultureInfo.InvariantCulture);
              }
              flag = dataServiceVersion > base.ODataVersion;
              if (flag)
              {
                base.ODataVersion = dataServiceVersion;
              }
              flag = maxDataServiceVersion > base.ODataVersion;
              if (flag)
              {
                base.ODataVersion = maxDataServiceVersion;
              }
              Log(8, "Set detected ODataVersion based on $metadata to: " + base.ODataVersion);
            }
            else
            {
              flag = !elementName.Equals("Schema");
              if (!flag)
              {
                // The Schema becomes currentSchema, and every later branch writes into it. Alias
                // is stored in ContainerName, where ResolveAlias reads it.
                MetadataStore schema = new MetadataStore();
                schema.Namespace = connectionBuilder.P("Namespace");
                schema.ContainerName = connectionBuilder.P("Alias");
                currentSchema = schema;
                cachedService.Fields.Add(schema);
              }
              else
              {
                flag = !elementName.Equals("EntityType");
                if (!flag)
                {
                  EntityTypeDefinition entityType = new EntityTypeDefinition();
                  entityType.Description = connectionBuilder.P("BaseType");
                  entityType.Name = connectionBuilder.P("Name");
                  entityType.Namespace = currentSchema.Namespace;
                  currentEntityType = entityType;
                  // Entity types are keyed Namespace.Name. BaseType goes into Description, and
                  // this type becomes currentEntityType for the keys, properties and navigations
                  // that follow.
                  currentSchema.EntityTypes.u(currentSchema.Namespace + "." + entityType.Name, entityType);
                }
                else
                {
                  flag = !elementName.Equals("EntitySet");
                  if (!flag)
                  {
                    EntityNameComparer entitySet = new EntityNameComparer();
                    entitySet.Label = connectionBuilder.P("EntityType");
                    entitySet.Name = connectionBuilder.P("Name");
                    currentSchema.EntitySetList.Add(entitySet);
                    // An entity set is added to both the ordered EntitySetList and ComplexTypes,
                    // which is keyed by its EntityType label.
                    currentSchema.ComplexTypes.u(entitySet.Label, entitySet);
                  }
                  else
                  {
                    flag = !elementName.Equals("Singleton");
                    if (!flag)
                    {
                      EntityNameComparer singleton = new EntityNameComparer();
                      singleton.Label = connectionBuilder.P("Type");
                      singleton.Name = connectionBuilder.P("Name");
                      // Singletons share EntitySetList with entity sets and are marked by
                      // IsNullable. They are not added to ComplexTypes.
                      singleton.IsNullable = true;
                      currentSchema.EntitySetList.Add(singleton);
                    }
                    else
                    {
                      flag = !elementName.Equals("NavigationPropertyBinding");
                      if (!flag)
                      {
                        // A binding is attached to the last entry in EntitySetList, which is the
                        // set or singleton that encloses it, and maps its Path to its Target. If
                        // no set or singleton has been added yet, the resulting exception becomes
                        // parseError.
                        EntityNameComparer lastEntitySet = currentSchema.EntitySetList.D((currentSchema.EntitySetList.t()) - 1);
                        lastEntitySet.Annotations.u(connectionBuilder.P("Path"), connectionBuilder.P("Target"));
                      }
                      else
                      {
                        flag = !elementName.Equals("Function") && !elementName.Equals("Action");
                        if (!flag)
                        {
                          // Functions and actions go into the schema's Associations list.
                          // IsReadOnly marks an Action, and IsAction is set from IsBound through
                          // UC. The ReturnType and Parameter children that follow attach to the
                          // last entry of this list.
                          FunctionImportDefinition function = new FunctionImportDefinition();
                          function.Name = connectionBuilder.P("Name");
                          function.Url = connectionBuilder.P("EntitySetPath");
                          function.Name = connectionBuilder.P("Name");
                          function.IsReadOnly = elementName.Equals("Action");
                          string isBound = connectionBuilder.P("IsBound");
                          flag = StringUtil.UV(isBound);
                          if (!flag)
                          {
                            function.IsAction = StringUtil.UC(isBound, function.IsBound);
                          }
                          currentSchema.Associations.Add(function);
                        }
                        else
                        {
                          flag = !elementName.Equals("FunctionImport") && !elementName.Equals("ActionImport");
                          if (!flag)
                          {
                            // An import reuses an existing entry with the same Name and IsAction
                            // false, and otherwise creates a new one. Either way it is marked
                            // IsDefault and receives ReturnType, EntitySet, EntitySetPath and the
                            // older IsBindable, IsComposable and IsSideEffecting attributes.
                            // HttpMethod is stored in the ReturnType field.
                            FunctionImportDefinition functionImport = null;
                            string importName = connectionBuilder.P("Name");
                            System.Collections.IEnumerator functions = currentSchema.Associations.GetEnumerator();
                            try
                            {
                              while (functions.MoveNext())
                              {
                                FunctionImportDefinition candidate = (FunctionImportDefinition)functions.Current;
                                flag = candidate.Name.Equals(importName) && !candidate.IsAction;
                                if (flag)
                                {
                                  functionImport = candidate;
                                  break;
                                }
                              }
                            }
                            finally
                            {
                              System.IDisposable functionsDisposable = functions as System.IDisposable;
                              flag = functionsDisposable != null;
                              if (flag)
                              {
                                functionsDisposable.Dispose();
                              }
                            }
                            flag = functionImport == null;
                            if (flag)
                            {
                              functionImport = new FunctionImportDefinition();
                              functionImport.Name = connectionBuilder.P("Name");
                              currentSchema.Associations.Add(functionImport);
                            }
                            functionImport.IsDefault = true;
                            functionImport.Target = connectionBuilder.P("ReturnType");
                            functionImport.Description = connectionBuilder.P("EntitySet");
                            functionImport.Url = connectionBuilder.P("EntitySetPath");
                            string isBindable = connectionBuilder.P("IsBindable");
                            string isComposable = connectionBuilder.P("IsComposable");
                            string isSideEffecting = connectionBuilder.P("IsSideEffecting");
                            flag = StringUtil.UV(isBindable);
                            if (!flag)
                            {
                              functionImport.IsBound = StringUtil.UC(isBindable, functionImport.IsBound);
                            }
                            flag = StringUtil.UV(isComposable);
                            if (!flag)
                            {
                              functionImport.IsCollection = StringUtil.UC(isComposable, functionImport.IsCollection);
                            }
                            flag = StringUtil.UV(isSideEffecting);
                            if (!flag)
                            {
                              functionImport.IsReadOnly = StringUtil.UC(isSideEffecting, functionImport.IsReadOnly);
                            }
                            functionImport.ReturnType = connectionBuilder.P("HttpMethod");
                          }
                          else
                          {
                            // A ReturnType child under a function, action or import updates the
                            // last FunctionImportDefinition in Associations. Its alias-resolved
                            // Type becomes Target, EntitySet becomes Description and EntitySetPath
                            // becomes Url.
                            flag = !elementName.Equals("ReturnType") || !currentPath.EndsWith("FunctionImport/ReturnType") && !currentPath.EndsWith("ActionImport/ReturnType") && !currentPath.EndsWith("Function/ReturnType") && !currentPath.EndsWith("Action/ReturnType");
                            if (!flag)
                            {
                              ReturnTypeInfo returnType = new ReturnTypeInfo();
                              returnType.I = connectionBuilder.P("EntitySet");
                              returnType.F = connectionBuilder.P("EntitySetPath");
                              returnType.p = ResolveAlias(connectionBuilder.P("Type"));
                              FunctionImportDefinition lastFunction = currentSchema.Associations.A();
                              lastFunction.Target = returnType.p;
                              lastFunction.Description = returnType.I;
                              lastFunction.Url = returnType.F;
                            }
                            else
                            {
                              flag = (!elementName.Equals("Parameter") || !currentPath.EndsWith("FunctionImport/Parameter")) && (!currentPath.EndsWith("ActionImport/ReturnType") && !currentPath.EndsWith("Function/Parameter")) && !currentPath.EndsWith("Action/Parameter");
                              if (!flag)
                              {
                                // The facets land in differently named fields: MaxLength goes to
                                // MinLength, Precision to MaxLength, Scale to Precision and SRID
                                // to Scale. Nullable is kept in IsRequired and Mode in Value. The
                                // parameter is added to the last function in Associations.
                                FacetDefinition parameter = new FacetDefinition();
                                parameter.Kind = connectionBuilder.P("Type");
                                string maxLength = connectionBuilder.P("MaxLength");
                                string nullable = connectionBuilder.P("Nullable");
                                string precision = connectionBuilder.P("Precision");
                                string scale = connectionBuilder.P("Scale");
                                string srid = connectionBuilder.P("SRID");
                                flag = StringUtil.UV(maxLength);
                                if (!flag)
                                {
                                  parameter.MinLength = StringUtil.Uw(maxLength);
                                }
                                flag = StringUtil.UV(nullable);
                                if (!flag)
                                {
                                  parameter.IsRequired = StringUtil.UC(nullable, parameter.IsRequired);
                                }
                                // Precision and Scale are stored only when bg accepts the text as
                                // well as UV finding it non-empty.
                                flag = StringUtil.UV(precision) || !StringUtil.bg(precision);
                                if (!flag)
                                {
                                  parameter.MaxLength = StringUtil.Uw(precision);
                                }
                                flag = StringUtil.UV(scale) || !StringUtil.bg(scale);
                                if (!flag)
                                {
                                  parameter.Precision = StringUtil.Uw(scale);
                                }
                                flag = StringUtil.UV(srid);
                                if (!flag)
                                {
                                  parameter.Scale = StringUtil.Uw(srid);
                                }
                                parameter.Value = connectionBuilder.P("Mode");
                                parameter.Name = connectionBuilder.P("Name");
                                FunctionImportDefinition parameterOwner = currentSchema.Associations.A();
                                parameterOwner.Parameters.Add(parameter);
                              }
                              else
                              {
                                flag = !elementName.Equals("Association");
                                if (!flag)
                                {
                                  // Associations (below OData 4) are keyed Namespace.Name in
                                  // Enumerations. They become currentAssociation for the End and
                                  // ReferentialConstraint children that follow.
                                  EntityDefinition association = new EntityDefinition();
                                  association.Name = connectionBuilder.P("Name");
                                  currentAssociation = association;
                                  currentSchema.Enumerations.u(currentSchema.Namespace + "." + association.Name, association);
                                }
                                else
                                {
                                  flag = !currentPath.EndsWith("Association/End");
                                  if (!flag)
                                  {
                                    // An End is recorded only once the schema holds at least one
                                    // association. Multiplicity goes to Type, Role to DefaultValue
                                    // and the alias-resolved Type to Name, the three fields
                                    // ResolveNavigationProperties reads.
                                    flag = currentSchema.Enumerations.y() <= 0;
                                    if (!flag)
                                    {
                                      ParameterDefinition end = new ParameterDefinition();
                                      end.Type = connectionBuilder.P("Multiplicity");
                                      end.DefaultValue = connectionBuilder.P("Role");
                                      end.Name = ResolveAlias(connectionBuilder.P("Type"));
                                      currentAssociation.Properties.Add(end);
                                    }
                                  }
                                  else
                                  {
                                    flag = !currentPath.EndsWith("Association/ReferentialConstraint/Principal");
                                    if (!flag)
                                    {
                                      // The Principal and Dependent roles and their PropertyRef
                                      // names fill X, M, k and f on the association's Metadata.
                                      // ResolveSchemas copies that Metadata onto matching
                                      // navigations.
                                      currentAssociation.Metadata.X = connectionBuilder.P("Role");
                                    }
                                    else
                                    {
                                      flag = !currentPath.EndsWith("Association/ReferentialConstraint/Dependent");
                                      if (!flag)
                                      {
                                        currentAssociation.Metadata.M = connectionBuilder.P("Role");
                                      }
                                      else
                                      {
                                        flag = !currentPath.EndsWith("Association/ReferentialConstraint/Principal/PropertyRef");
                                        if (!flag)
                                        {
                                          currentAssociation.Metadata.k = connectionBuilder.P("Name");
                                        }
                                        else
                                        {
                                          flag = !currentPath.EndsWith("Association/ReferentialConstraint/Dependent/PropertyRef");
                                          if (!flag)
                                          {
                                            currentAssociation.Metadata.f = connectionBuilder.P("Name");
                                          }
                                          else
                                          {
                                            // Every branch from here on runs only in batch mode.
                                            // Outside it, these elements only extend currentPath.
                                            flag = !batchMode;
                                            if (!flag)
                                            {
                                              flag = !elementName.Equals("PropertyRef") || !currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/key/propertyref");
                                              if (!flag)
                                              {
                                                // Key property names are stored qualified with the
                                                // schema namespace, which is why the key tests in
                                                // this method and in ResolveSchemas add the same
                                                // prefix.
                                                currentEntityType.Keys.Add(currentSchema.Namespace + "." + connectionBuilder.P("Name"));
                                              }
                                              else
                                              {
                                                flag = !elementName.Equals("Property") || !currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/property");
                                                if (!flag)
                                                {
                                                  // Name, Type, Nullable, Unicode and MaxLength fill
                                                  // fixed fields. Any attribute whose lowercased Q
                                                  // name is not in propertyAttributeNames is appended
                                                  // to X, with its V value appended to e. With extras
                                                  // Precision=10 and Scale=2, X becomes
                                                  // "Precision,Scale" and e becomes "10,2" once the
                                                  // trailing commas are removed.
                                                  PropertyDef property = new PropertyDef();
                                                  property.i = connectionBuilder.P("Name");
                                                  property.w = connectionBuilder.P("Type");
                                                  property.N = connectionBuilder.P("Nullable");
                                                  property.U = connectionBuilder.P("Unicode");
                                                  property.h = connectionBuilder.P("MaxLength");
                                                  for (int attributeIndex = 0; attributeIndex < connectionBuilder.O(); attributeIndex++)
                                                  {
                                                    flag = propertyAttributeNames.IndexOf(connectionBuilder.Q(attributeIndex).ToLower()) != -1;
                                                    if (!flag)
                                                    {
                                                      property.X = property.X + connectionBuilder.Q(attributeIndex) + ",";
                                                      property.e = property.e + connectionBuilder.V(attributeIndex) + ",";
                                                    }
                                                  }
                                                  flag = StringUtil.UV(property.X);
                                                  if (!flag)
                                                  {
                                                    property.X = property.X.Substring(0, property.X.LastIndexOf(','));
                                                    property.e = property.e.Substring(0, property.e.LastIndexOf(','));
                                                  }
                                                  // v reflects only the key refs already read before
                                                  // this Property. ResolveSchemas later sets l against
                                                  // the complete key list.
                                                  flag = !currentEntityType.Keys.Contains(currentSchema.Namespace + "." + property.i);
                                                  if (!flag)
                                                  {
                                                    property.v = "true";
                                                  }
                                                  else
                                                  {
                                                    property.v = "false";
                                                  }
                                                  currentEntityType.Members.Add(property);
                                                  currentEntityType.MembersByName.u(property.i, property);
                                                  string propertyType = property.w;
                                                  // A type such as "Collection(Edm.String)" is reduced
                                                  // to the inner name and p is set, so
                                                  // ResolvePropertyType and later lookups work with
                                                  // the element type.
                                                  flag = !(property.w.IndexOf("Collection(") == 0);
                                                  if (!flag)
                                                  {
                                                    propertyType = StringSlicer.A(propertyType, 11, propertyType.Length - 1);
                                                    property.w = propertyType;
                                                    property.p = true;
                                                  }
                                                  ResolvePropertyType(property, propertyType);
                                                }
                                                else
                                                {
                                                  flag = !elementName.Equals("Annotation") || !currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/property/annotation");
                                                  if (!flag)
                                                  {
                                                    // The annotation is attached to the most recent
                                                    // property of currentEntityType, with every
                                                    // attribute copied into Options. OnEndElement later
                                                    // adds EnumMember text to it.
                                                    PropertyDef annotatedProperty = currentEntityType.Members.A();
                                                    MetadataSchema annotation = new MetadataSchema();
                                                    for (int annotationIndex = 0; annotationIndex < connectionBuilder.O(); annotationIndex++)
                                                    {
                                                      annotation.Options.u(connectionBuilder.Q(annotationIndex), connectionBuilder.V(annotationIndex));
                                                    }
                                                    annotatedProperty.bym.Add(annotation);
                                                  }
                                                  else
                                                  {
                                                    flag = !elementName.Equals("NavigationProperty");
                                                    if (!flag)
                                                    {
                                                      // From OData 4.0 on, ContainsTarget goes to
                                                      // IsNullable, Partner to Source, Type to Value and
                                                      // Nullable to Target. Below 4.0, ToRole, FromRole
                                                      // and Relationship go to Description, Alias and Key,
                                                      // which ResolveNavigationProperties and
                                                      // ResolveSchemas use to find the association.
                                                      AssociationDefinition navigation = new AssociationDefinition();
                                                      navigation.Name = connectionBuilder.P("Name");
                                                      flag = !(base.ODataVersion >= 4.0);
                                                      if (!flag)
                                                      {
                                                        flag = StringUtil.UV(connectionBuilder.P("containstarget"));
                                                        if (!flag)
                                                        {
                                                          navigation.IsNullable = StringUtil.UC(connectionBuilder.P("containstarget"), false);
                                                        }
                                                        navigation.Source = connectionBuilder.P("Partner");
                                                        navigation.Value = connectionBuilder.P("Type");
                                                        navigation.Target = connectionBuilder.P("Nullable");
                                                      }
                                                      else
                                                      {
                                                        navigation.Description = connectionBuilder.P("ToRole");
                                                        navigation.Alias = connectionBuilder.P("FromRole");
                                                        navigation.Key = connectionBuilder.P("Relationship");
                                                      }
                                                      currentEntityType.Associations.Add(navigation);
                                                    }
                                                    else
                                                    {
                                                      // From OData 4.0 on, a constraint is attached to the
                                                      // latest navigation of currentEntityType. If the
                                                      // dependent property it names has already been read,
                                                      // that property's H is pointed back at the
                                                      // navigation.
                                                      flag = !elementName.Equals("ReferentialConstraint");
                                                      if (!flag)
                                                      {
                                                        flag = !(base.ODataVersion >= 4.0);
                                                        if (!flag)
                                                        {
                                                          flag = currentEntityType.Associations.t() <= 0;
                                                          if (!flag)
                                                          {
                                                            AssociationDefinition lastNavigation = currentEntityType.Associations.A();
                                                            ReferentialConstraintDef constraint = new ReferentialConstraintDef();
                                                            constraint.S = connectionBuilder.P("Property");
                                                            constraint.o = connectionBuilder.P("ReferencedProperty");
                                                            lastNavigation.Members.Add(constraint);
                                                            flag = !currentEntityType.MembersByName.ContainsKey(constraint.S);
                                                            if (!flag)
                                                            {
                                                              currentEntityType.MembersByName.c(constraint.S).H = lastNavigation;
                                                            }
                                                          }
                                                        }
                                                      }
                                                      else
                                                      {
                                                        flag = !elementName.Equals("ComplexType");
                                                        if (!flag)
                                                        {
                                                          // The complex type's Name is kept in Namespace, its
                                                          // BaseType in Description and the schema namespace
                                                          // in BaseType, so the FunctionImports key is
                                                          // namespace plus "." plus name, such as
                                                          // "My.Ns.Address". ApplyComplexType follows
                                                          // Description to find base types.
                                                          TypeDefinition complexType = new TypeDefinition();
                                                          complexType.Namespace = connectionBuilder.P("Name");
                                                          complexType.Description = connectionBuilder.P("BaseType");
                                                          complexType.BaseType = currentSchema.Namespace;
                                                          currentComplexType = complexType;
                                                          currentSchema.FunctionImports.u((complexType.BaseType + "." + complexType.Namespace), currentComplexType);
                                                        }
                                                        else
                                                        {
                                                          flag = !elementName.Equals("EnumType");
                                                          if (!flag)
                                                          {
                                                            // Enum types share FunctionImports and
                                                            // currentComplexType with complex types. IsFlags is
                                                            // kept in IsNullable and UnderlyingType in TypeName,
                                                            // and ResolvePropertyType tells enums apart by their
                                                            // PrimitiveTypeDefinition class.
                                                            PrimitiveTypeDefinition enumType = new PrimitiveTypeDefinition();
                                                            enumType.Namespace = connectionBuilder.P("Name");
                                                            string isFlags = connectionBuilder.P("IsFlags");
                                                            string underlyingType = connectionBuilder.P("UnderlyingType");
                                                            flag = StringUtil.UV(isFlags);
                                                            if (!flag)
                                                            {
                                                              enumType.IsNullable = StringUtil.UC(isFlags, false);
                                                            }
                                                            flag = StringUtil.UV(underlyingType);
                                                            if (!flag)
                                                            {
                                                              enumType.TypeName = underlyingType;
                                                            }
                                                            enumType.BaseType = currentSchema.Namespace;
                                                            currentComplexType = enumType;
                                                            currentSchema.FunctionImports.u((enumType.BaseType + "." + enumType.Namespace), currentComplexType);
                                                          }
                                                          else
                                                          {
                                                            // Complex type properties are always marked v
                                                            // "false". Their type is resolved before they are
                                                            // added to the last complex or enum type started.
                                                            flag = !elementName.Equals("Property") || !currentPath.ToLower().Equals("/edmx/dataservices/schema/complextype/property");
                                                            if (!flag)
                                                            {
                                                              PropertyDef complexProperty = new PropertyDef();
                                                              complexProperty.i = connectionBuilder.P("Name");
                                                              complexProperty.w = connectionBuilder.P("Type");
                                                              complexProperty.N = connectionBuilder.P("Nullable");
                                                              complexProperty.U = connectionBuilder.P("Unicode");
                                                              complexProperty.h = connectionBuilder.P("MaxLength");
                                                              complexProperty.v = "false";
                                                              ResolvePropertyType(complexProperty, complexProperty.w);
                                                              currentComplexType.Members.Add(complexProperty);
                                                            }
                                                            else
                                                            {
                                                              flag = !elementName.Equals("Member") || !currentPath.ToLower().Equals("/edmx/dataservices/schema/enumtype/member");
                                                              if (!flag)
                                                              {
                                                                // The enumtype/member path check means the latest
                                                                // type started is the enclosing EnumType, which
                                                                // makes the cast hold. Each member's Name and Value
                                                                // go into Facets.
                                                                PrimitiveTypeDefinition enumOwner = (PrimitiveTypeDefinition)currentComplexType;
                                                                enumOwner.Facets.u((connectionBuilder.P("Name")), connectionBuilder.P("Value"));
                                                              }
                                                            }
                                                          }
                                                        }
                                                      }
                                                    }
                                                  }
                                                }
                                              }
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch( System.Exception exception)
      {
        // The error is kept instead of thrown, so one failure stops path tracking for later starts
        // and is reported by the next ResolveSchemas call.
        parseError = exception;
      }
    }
    /// <summary>
    /// Closes an element in two steps: it first adds pendingText to the Names of the last
    /// annotation on the last property when an annotation EnumMember ends, then, if no error is
    /// stored, removes the segment that OnStartElement added.
    /// </summary>
    public void OnEndElement(string namespaceUri, string localName, string elementName, bool isEmpty)
    {
      try
      {
        elementName = StripPrefix(elementName);
        bool flag = !elementName.Equals("EnumMember") || StringUtil.UV(pendingText) || !currentPath.ToLower().Equals("/edmx/dataservices/schema/entitytype/property/annotation/enummember");
        if (!flag)
        {
          currentEntityType.Members.A().bym.A().Names.Add((string)pendingText);
        }
        bool noError = parseError == null;
        if (noError)
        {
          // LastIndexOf('/') marks where the latest segment starts, so currentPath stays in step
          // with the appends in OnStartElement, for example "/Edmx/DataServices/Schema" going back
          // toward "/Edmx/DataServices".
          currentPath = StringSlicer.A(currentPath, 0, currentPath.LastIndexOf('/'));
        }
      }
      catch(System.Exception exception)
      {
        parseError = exception;
      }
    }
    /// <summary>
    /// Types starting with "Edm." need no lookup. Any other type is applied at once if
    /// currentSchema already holds it under the exact name in w. Otherwise it is queued in
    /// pendingTypes under its alias-resolved name, for ResolveSchemas to look up across all
    /// schemas.
    /// </summary>
    private void ResolvePropertyType(PropertyDef property, string typeName)
    {
      bool flag = property.w.StartsWith("Edm.");
      if (!flag)
      {
        string typeNamespace = StringSlicer.A(typeName, 0, property.w.LastIndexOf('.'));
        string shortName = StringSlicer.F(typeName, property.i.LastIndexOf('.') + 1);
        bool unknown = !currentSchema.FunctionImports.ContainsKey(property.w);
        if (!unknown)
        {
          ApplyComplexType(currentSchema.FunctionImports.c(property.w), property, currentEntityType);
          // When the applied type is an enum, ".Edm.String" is appended, so "My.Ns.Color" becomes
          // "My.Ns.Color.Edm.String".
          unknown = !(property.j is PrimitiveTypeDefinition);
          if (!unknown)
          {
            property.w += ".Edm.String";
          }
        }
        else
        {
          PendingTypeReference pending = new PendingTypeReference();
          pending.ownerType = currentEntityType;
          pending.targetProperty = property;
          pending.typeName = ResolveAlias(property.w);
          pendingTypes.Add(pending);
        }
      }
    }
    /// <summary>
    /// Sets j to the given type and then follows Description, the base type name, through the
    /// schemas, calling itself for each base it finds. Each level overwrites j, so a Derived to
    /// Base chain leaves j on Base, the last base found. The first schema holding a name wins.
    /// </summary>
    private void ApplyComplexType(TypeDefinition type, PropertyDef property, EntityTypeDefinition owner)
    {
      property.j = type;
      bool flag = StringUtil.UV(type.Description);
      if (!flag)
      {
        TypeDefinition baseType = null;
        System.Collections.IEnumerator schemas = cachedService.Fields.GetEnumerator();
        try
        {
          while (schemas.MoveNext())
          {
            MetadataStore schema = (MetadataStore) schemas.Current;
            flag = schema.FunctionImports.ContainsKey(type.Description);
            if (flag)
            {
              baseType = schema.FunctionImports.c(type.Description);
              break;
            }
          }
        }
        finally
        {
          System.IDisposable schemasDisposable = schemas as System.IDisposable;
          flag = schemasDisposable != null;
          if (flag)
          {
            schemasDisposable.Dispose();
          }
        }
        flag = baseType != null;
        if (flag)
        {
          ApplyComplexType(baseType, property, owner);
        }
      }
    }
    /// <summary>
    /// The offset passed to F is just past the first colon, 5 for "edmx:Edmx". A name without a
    /// colon is returned as it is.
    /// </summary>
    private string StripPrefix(string name)
    {
      string result;
      bool unprefixed = name.IndexOf(':') == -1;
      if (!unprefixed)
      {
        result = StringSlicer.F(name, name.IndexOf(':') + 1);
      }
      else
      {
        result = name;
      }
      return result;
    }
    public void OnUnknownElement(string name)
    {
    }
    public void OnDocumentEnd()
    {
    }
    /// <summary>
    /// connectionBuilder is internal and set once in the constructor. The current* fields point at
    /// the schema, entity type, association and complex type being read, so children are attached
    /// to the last parent that was started.
    /// </summary>
    internal ConnectionStringBuilder connectionBuilder = null;
    private bool batchMode;
    private string currentPath = "", pendingText = "";
    private EntityDefinition currentAssociation = null;
    /// <summary>
    /// pendingTypes holds PendingTypeReference items that ResolveSchemas casts back. parseError
    /// holds the first exception raised in a callback.
    /// </summary>
    private ObjectList pendingTypes = new ObjectList();
    private System.Exception parseError = null;
    private EntityTypeDefinition currentEntityType = null;
    private TypeDefinition currentComplexType = null;
    private MetadataStore currentSchema = null;
    private ActionDefinition cachedService = null;
    /// <summary>
    /// Both static collections are shared by every reader and are locked on themselves when
    /// written: the attribute list while it is filled, and the cache on insert and removal.
    /// </summary>
    private static ItemList<string> propertyAttributeNames = new ItemList<string>();
    private static KeyedTypeMap<string, ActionDefinition> serviceCache = new KeyedTypeMap<string, ActionDefinition>();
  }
  /// <summary>
  /// Records a property whose non-Edm type was not in the current schema when it was read. typeName
  /// is already alias-resolved, and ResolveSchemas passes ownerType and targetProperty to
  /// ApplyComplexType once a schema with that key is found.
  /// </summary>
  internal sealed class PendingTypeReference
  {
    public PendingTypeReference()
    {
    }
    public EntityTypeDefinition ownerType = null;
    public PropertyDef targetProperty = null;
    public string typeName = "";
  }
}
