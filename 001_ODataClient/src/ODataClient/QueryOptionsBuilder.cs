/*
 * Translates a parsed query (selected items, a filter expression tree and sort items held by a
 * RequestContext2) into OData query option strings: an expand list, a $filter expression, an
 * $orderby list and, when a base path is set, a resource path carrying inline $select and $filter.
 * Callers configure the builder through the Set methods, above all SetEdmModel, whose column set
 * every step looks up, and then call Analyze, which runs count detection, expand, filter and
 * order-by building in turn and keeps the results for the Get methods. The filter step walks the
 * expression tree recursively and marks whatever it cannot express as NotFilterable, which also
 * clears the flag behind IsFilterSupported. queryParts is shared state: the expand and filter
 * steps feed it and toResourcePath reads it last.
 */
using System;
using ValueKind = ODataClient.ConnectionHelper.ValueKind;

namespace ODataClient
{
	/// <summary>
	/// Results of an Analyze call stay in fields until the next call; filterSupported is only ever
	/// set to false, so once a filter part could not be translated the flag stays false for the
	/// rest of this instance's life.
	/// </summary>
	internal class QueryOptionsBuilder
	{
		/// <summary>
		/// toResourcePath must run last because it reads queryParts, which BuildExpand and
		/// BuildFilter feed. BuildExpand always runs, even when its return value is discarded, so
		/// its effect on queryParts.SelectParts happens either way.
		/// </summary>
		public void Analyze(RequestContext2 a)
		{
			befigureIncludeCount(a);

			string v = BuildExpand(a);
			// A stored expand clause is kept unless StringUtil.UV holds for it; only then is the
			// freshly built one taken.
			if (StringUtil.UV(expandClause))
			{
				expandClause = v;
			}

			filterClause = BuildFilter(a);
			orderByClause = BuildOrderBy(a);

			resourcePath = toResourcePath();
		}

		public string GetExpandClause()
		{
			return expandClause;
		}

		public string GetOrderBy()
		{
			return orderByClause;
		}

		public string GetFilter()
		{
			return filterClause;
		}

		public string GetResourcePath()
		{
			return resourcePath;
		}

		/// <summary>
		/// Maps the mode set by befigureIncludeCount to its option name; it is "None" when no count
		/// call was selected.
		/// </summary>
		public string GetInlineCountOption()
		{
			if (inlineCountMode == InlineCountMode.InlineCount)
			{
				return "InlineCount";
			}
			else if (inlineCountMode == InlineCountMode.CountOnly)
			{
				return "CountOnly";
			}
			else
			{
				return "None";
			}
		}

		/// <summary>
		/// The result of StringUtil.N is kept as a double; the rest of the class compares it with 3
		/// and 4 to choose between v3 and v4 syntax, such as substringof versus contains.
		/// </summary>
		public void SetOdataVersion(string version)
		{
			odataVersion = StringUtil.N(version, odataVersion);
		}

		/// <summary>
		/// Must be called before Analyze: BuildExpand, BuildOrderBy and the filter step read
		/// protoEntityList directly.
		/// </summary>
		public void SetEdmModel(ColumnSet entityList)
		{
			protoEntityList = entityList;
		}

		public void SetDateTimeFormat(string df)
		{
			dateTimeFormat = df;
		}

		public void SetDateTimeOffsetFormat(string dtf)
		{
			dateTimeOffsetFormat = dtf;
		}

		public void SetDateFormat(string dof)
		{
			dateFormat = dof;
		}

		/// <summary>
		/// A value for which StringUtil.UV holds is ignored, so the default "any" stays; the
		/// keyword is used for lambdas over primitive collections in processCriteria.
		/// </summary>
		public void SetAnyKeyword(string s)
		{
			if (!StringUtil.UV(s))
			{
				anyKeyword = s;
			}
		}

		/// <summary>
		/// A null array is allowed, because IsExcludedProperty checks for null before looping.
		/// </summary>
		public void SetExcludedProperties(string[] s)
		{
			excludedProperties = s;
		}

		public void SetLowerCaseNames(bool v)
		{
			LowerCaseNames = v;
		}

		public void SetFlattenPaths(bool v)
		{
			FlattenPaths = v;
		}

		public void SetEscapeStrings(bool v)
		{
			EscapeStrings = v;
		}

		/// <summary>
		/// Only the value "navigation_set" changes behaviour: processCriteria then wraps each
		/// comparison in an any() over BasePath. It is read only when a base path is set and the
		/// filter pass is not the navigation pass.
		/// </summary>
		public void SetResourceKind(string tableType)
		{
			ResourceKind = tableType;
		}

		/// <summary>
		/// Whether StringUtil.UV holds for BasePath switches structure, processCriteria,
		/// BuildFilter and toResourcePath between plain and path-qualified output.
		/// </summary>
		public void SetBasePath(string p)
		{
			BasePath = p;
		}

		public bool IsFilterSupported()
		{
			return filterSupported;
		}

		/// <summary>
		/// Every selected item is classified: a FunctionCallNode whose name matches "count" under
		/// StringUtil.UK sets hasCount, and anything else sets hasOther. Selecting count alone
		/// gives CountOnly, count together with a column gives InlineCount, and no count call
		/// leaves inlineCountMode unchanged.
		/// </summary>
		private void befigureIncludeCount(RequestContext2 sel_alist)
		{
			bool hasCount = false;
			bool hasOther = false;

			using (NodeEnumerator<SyntaxNode> items = sel_alist.gp().H())
			{
				while (items.MoveNext())
				{
					SyntaxNode item = items.Current;
					if (item is FunctionCallNode && StringUtil.UK(item.R(), "count"))
					{
						hasCount = true;
					}
					else
					{
						hasOther = true;
					}
				}
			}

			if (hasCount && !hasOther)
			{
				inlineCountMode = InlineCountMode.CountOnly;
			}
			else if (hasCount)
			{
				inlineCountMode = InlineCountMode.InlineCount;
			}
		}

		/// <summary>
		/// Builds the expand list in oCI. iDt first gets the true names of all model columns,
		/// without EvdeFen. names or duplicates. Each selected Invocation or FunctionCallNode then
		/// goes to protoPath, which removes the names it uses from iDt and adds path names through
		/// structure. The argument order matters: this method's expandPaths fills protoPath's iDt
		/// parameter, and this method's iDt fills its enclDt parameter.
		/// </summary>
		private string BuildExpand(RequestContext2 sel_alist)
		{
			EntryCollection<string> expandPaths = new EntryCollection<string>();
			EntryCollection<string> iDt = new EntryCollection<string>();
			InfoBuilder oCI = new InfoBuilder();

			for (int i = 0; i < protoEntityList.L(); i++)
			{
				string sel_CItem = colTrueName(protoEntityList.M(i));
				if (!(IsPseudoColumn(sel_CItem) || iDt.Contains(sel_CItem)))
				{
					iDt.Add(sel_CItem);
				}
			}

			bool includeAll = false;

			using (NodeEnumerator<SyntaxNode> items = sel_alist.gp().H())
			{
				while (items.MoveNext())
				{
					SyntaxNode sel_item = items.Current;
					// A NullLiteralNode among the selected items applies oCI.O(0), sets includeAll
					// and ends the scan, so items after it are not looked at.
					if (sel_item is NullLiteralNode)
					{
						oCI.O(0);
						includeAll = true;
						break;
					}
					else if (sel_item is Invocation)
					{
						protoPath(sel_alist, (Invocation)sel_item, expandPaths, iDt, oCI);
					}
					else if (sel_item is FunctionCallNode)
					{
						this.protoPath(sel_alist, (FunctionCallNode)sel_item, expandPaths, iDt, oCI);
					}
				}
			}

			// Outside "ExpandAll" mode, when iDt.N() returns zero after the removals in protoPath,
			// O(0) is applied to both oCI and the shared SelectParts.
			if (!expandMode.Equals("ExpandAll") && iDt.N() == 0)
			{
				oCI.O(0);
				queryParts.SelectParts.O(0);
			}
			else if (includeAll && expandMode.Equals("ExpandAll"))
			{
				// With "ExpandAll" and a NullLiteralNode selected, iDt is rebuilt from the
				// ColumnInfo entries, and every new name goes to structure. A name whose first dot
				// is past position 0 is first passed through StringSlicer.A with that dot's index;
				// a name starting with a dot is kept whole.
				iDt.Clear();

				for (int i = 0; i < protoEntityList.L(); i++)
				{
					ColumnInfo myProject = protoEntityList.c(i);
					string columnName = colTrueName(myProject.D());
					if (!(IsPseudoColumn(columnName) || iDt.Contains(columnName)))
					{
						iDt.Add(columnName);

						columnName = (columnName.IndexOf('.') > 0 ? StringSlicer.A(columnName, 0, columnName.IndexOf('.')) : columnName);
						structure(myProject, columnName, oCI, expandPaths);
					}
				}
			}

			return oCI.ToString();
		}


		/// <summary>
		/// Handles one selected column. Excluded properties are skipped. So is an item whose
		/// context from sel_alist.Yo has a y() other than the request's j(); that check casts the
		/// request to EntityType only when a context was found, and throws InvalidCastException if
		/// the request is not one. EvdeFen. pseudo columns are skipped too. The name is then
		/// removed from enclDt, the caller's set of model columns, cut at its first dot and passed
		/// to structure.
		/// </summary>
		private void protoPath(RequestContext2 sel_alist, Invocation sel_item, EntryCollection<string> iDt, EntryCollection<string> enclDt, InfoBuilder sel_cString)
		{
			Context lC = sel_alist.Yo(sel_item.k());

			if (this.IsExcludedProperty(sel_item.R()) || (lC != null && !lC.y().Equals(((EntityType)sel_alist).j())))
			{
				return;
			}

			string sel_cItem = colTrueName(sel_item.R());
			if (IsPseudoColumn(sel_cItem))
			{
				return;
			}

			if (enclDt.Contains(sel_cItem))
			{
				enclDt.Remove(sel_cItem);
			}
			sel_cItem = (sel_cItem.IndexOf('.') > 0 ? StringSlicer.A(sel_cItem, 0, sel_cItem.IndexOf('.')) : sel_cItem);
			ColumnInfo proto_entity = ConnectionHelper.V(sel_item.R(), protoEntityList);
			structure(proto_entity, sel_cItem, sel_cString, iDt);
		}

		/// <summary>
		/// Walks a function call's arguments. Nested calls recurse and column references go to the
		/// Invocation overload, so columns used inside expressions are expanded too. Null literals
		/// and every other argument kind add nothing.
		/// </summary>
		private void protoPath(RequestContext2 sel_alist, FunctionCallNode sel_fitem, EntryCollection<string> iDt, EntryCollection<string> enclDt, InfoBuilder sel_cString)
		{
			using (NodeEnumerator<ExpressionNode> items = sel_fitem.wT().H())
			{
				while (items.MoveNext())
				{
					ExpressionNode item = items.Current;
					if (item is FunctionCallNode)
					{
						this.protoPath(sel_alist, (FunctionCallNode)item, iDt, enclDt, sel_cString);
						continue;
					}
					else if (item is NullLiteralNode)
					{
						continue;
					}
					else if (item is Invocation)
					{
						protoPath(sel_alist, (Invocation)item, iDt, enclDt, sel_cString);
					}
				}
			}
		}

		/// <summary>
		/// Decides where a path name goes. Without FlattenPaths it always goes to the expand
		/// builder. With FlattenPaths and a base path, a direct property goes to expand as is; any
		/// other property goes to expand as BasePath/name before OData 4, and from OData 4 on to
		/// queryParts.SelectParts, which appears inline in the resource path. With FlattenPaths and
		/// no base path, direct properties are dropped and all others go to expand. For example,
		/// BasePath "Orders" with a non-direct column "Customer" under OData 3 gives
		/// "Orders/Customer".
		/// </summary>
		private void structure(ColumnInfo proto_entity, string columnName, InfoBuilder sel_cString, EntryCollection<string> dtString)
		{
			if (FlattenPaths)
			{
				if (!StringUtil.UV(BasePath))
				{
					if (ODataPayloadWriter.IsDirectProperty(proto_entity))
					{
						ODataPayloadWriter.AppendUniqueValue(columnName, sel_cString, dtString);
					}
					else if (odataVersion < 4)
					{
						ODataPayloadWriter.AppendUniqueValue(BasePath + "/" + columnName, sel_cString, dtString);
					}
					else
					{
						ODataPayloadWriter.AppendUniqueValue(columnName, queryParts.SelectParts, dtString);
					}
				}
				else
				{
					if (ODataPayloadWriter.IsDirectProperty(proto_entity))
					{
						return;
					}

					ODataPayloadWriter.AppendUniqueValue(columnName, sel_cString, dtString);
				}
			}
			else
			{
				ODataPayloadWriter.AppendUniqueValue(columnName, sel_cString, dtString);
			}
		}

		/// <summary>
		/// Only sort items whose expression is an Invocation are used. When sel_alist.k finds a
		/// node for the name, that node's R() replaces the name. Collection columns and EvdeFen.
		/// names are left out, because they cannot be sorted on the server.
		/// </summary>
		private string BuildOrderBy(RequestContext2 sel_alist)
		{
			InfoBuilder prototypeSK_A = new InfoBuilder();

			using (NodeEnumerator<SortItemNode> items = sel_alist.wT().H())
			{
				while (items.MoveNext())
				{
					SortItemNode sel_item = items.Current;
					if (sel_item.G() is Invocation)
					{
						Invocation sel_trip = (Invocation)sel_item.G();
						string columnName = sel_trip.R();

						SyntaxNode m_Column = sel_alist.k("", sel_trip.R());
						if (m_Column != null)
						{
							columnName = m_Column.R();
						}

						ColumnInfo myProject = ConnectionHelper.V(columnName, protoEntityList);
						if (StringUtil.UC(myProject.k("other:iscollection"), false))
						{
							continue;
						}

						string nm = ODataPayloadWriter.GetColumnName(myProject);
						if (nm.StartsWith("EvdeFen."))
						{
							continue;
						}
						// Dots become OData path slashes: "Customer.Name" sorted descending gives
						// "Customer/Name desc".
						nm = (nm.IndexOf('.') > 0 ? nm.Replace('.', '/') : nm);

						ODataPayloadWriter.AppendUniqueValue(nm + (sel_item.O() == SortDirection.Descending ? " desc" : ""), prototypeSK_A, null);
					}
				}
			}

			return prototypeSK_A.ToString();
		}

		/// <summary>
		/// Returns an empty string when there is no base path. Otherwise it gives BasePath
		/// followed, in parentheses, by "$select=" and "$filter=" parts joined with ";", each part
		/// present only when its j() check passes. For example, BasePath "Lines" with both parts
		/// gives Lines($select=…;$filter=…).
		/// </summary>
		private string toResourcePath()
		{
			string fStr = "";
			if (!StringUtil.UV(BasePath))
			{
				InfoBuilder localString = new InfoBuilder();
				if (queryParts.SelectParts.j() > 0)
				{
					localString.rp("$select=" + queryParts.SelectParts);
				}
				if (queryParts.FilterParts.j() > 0)
				{
					localString.rp((localString.j() > 0 ? ";" : "") + "$filter=" + queryParts.FilterParts);
				}

				fStr = BasePath + (localString.j() > 0 ? "(" + localString.ToString() + ")" : "");
			}

			return fStr;
		}

		/// <summary>
		/// Under OData 4 with a base path, a first pass with isNavigationFilter set writes the
		/// filter for the navigation target into queryParts.FilterParts, which goes inline into the
		/// resource path. That pass gets no procData builder, and the only branch that writes to it
		/// is skipped for navigation filters. The second pass builds the main filter.
		/// </summary>
		public string BuildFilter(RequestContext2 a)
		{
			InfoBuilder criteria = new InfoBuilder();
			InfoBuilder procData = new InfoBuilder();

			if (a.gf() != null)
			{
				if (odataVersion >= 4 && !StringUtil.UV(BasePath))
				{
					processCriteria(a, queryParts.FilterParts, null, a.gf(), true);
				}
				processCriteria(a, criteria, procData, a.gf(), false);
			}

			// procData is filled only by an equality between a pseudo column matching "filter" and
			// a string literal; when it holds anything, that raw string is returned instead of the
			// translated criteria.
			if (procData.j() > 0)
			{
				return procData.ToString();
			}
			else
			{
				return criteria.ToString();
			}
		}

		/// <summary>
		/// Appends the translation of pItem to prot_SK and returns its status. AND and OR recurse
		/// into both sides, NOT adds a prefix, function calls and comparisons are rendered, and any
		/// other node kind is NotFilterable.
		/// </summary>
		private FilterResult processCriteria(RequestContext2 req, InfoBuilder prot_SK, InfoBuilder _in, ExpressionNode pItem, bool isNavigationFilter)
		{
			FilterResult fState = FilterResult.Success;

			if (pItem is LogicalNode)
			{
				LogicalNode opItem = (LogicalNode)pItem;
				InfoBuilder leftCriteria = new InfoBuilder();
				// The left side is built first because the connector depends on leftCriteria.j()
				// being above 1; when it is not, the connector stays empty.
				FilterResult lStat = this.processCriteria(req, leftCriteria, _in, opItem.B(), isNavigationFilter);

				LogicalOperator op = opItem.G();
				string fopt = "";
				if (op == LogicalOperator.And && leftCriteria.j() > 1)
				{
					fopt = " and ";
				}
				else if (op == LogicalOperator.Or && leftCriteria.j() > 1)
				{
					fopt = " or ";
				}

				InfoBuilder rightCriteria = new InfoBuilder();
				FilterResult rstat = this.processCriteria(req, rightCriteria, _in, opItem.H(), isNavigationFilter);

				InfoBuilder prot_Str = new InfoBuilder();
				if (lStat != FilterResult.NotFilterable && leftCriteria.j() > 0)
				{
					prot_Str.rp(leftCriteria);
				}
				if (rstat != FilterResult.NotFilterable && rightCriteria.j() > 0)
				{
					if (prot_Str.j() > 0)
					{
						prot_Str.rp(fopt);
					}
					prot_Str.rp(rightCriteria);
				}

				// Example: (A or B) where B is NotFilterable gives nothing for the whole OR, so
				// the caller evaluates it locally.
				if ((lStat == FilterResult.NotFilterable || rstat == FilterResult.NotFilterable) && op == LogicalOperator.Or)
				{
					prot_Str.O(0);
				}
				// The AND case is handled only when prot_SK.i("not ") equals prot_SK.j() minus 4,
				// four being the length of "not ", which ties it to a NotNode parent that has just
				// written that prefix.
				if ((lStat == FilterResult.NotFilterable || rstat == FilterResult.NotFilterable) && op == LogicalOperator.And && prot_SK.i("not ") == prot_SK.j() - 4)
				{
					prot_Str.O(prot_SK.j() - 4);
				}

				if (prot_Str.j() > 0)
				{
					prot_SK.rp("(" + prot_Str.ToString() + ")");
				}
				else
				{
					// Nothing could be built for this AND/OR, so the caller has to evaluate it
					// locally, and a parent OR must not send its other branch alone.
					fState = FilterResult.NotFilterable;
				}
			}
			else if (pItem is NotNode)
			{
				// The child is written into the same builder right after "not ", and its status is
				// not returned, so this branch reports Success even if the child failed; a failing
				// child still clears filterSupported.
				prot_SK.rp("not ");
				processCriteria(req, prot_SK, _in, ((NotNode)pItem).B(), isNavigationFilter);
			}
			else if (pItem is FunctionCallNode)
			{
				// Errors thrown while rendering the function, such as an unknown name or too many
				// inputs, are not caught in this branch.
				Operand FPar = this.valuationOperator((FunctionCallNode)pItem);
				if (!StringUtil.UV(FPar.j))
				{
					prot_SK.rp(FPar.j);
				}
			}
			else if (pItem is BinaryOperatorNode)
			{
				BinaryOperatorNode fCri = (BinaryOperatorNode)pItem;
				Operand lItem = new Operand(), rItem = new Operand();
				// Errors whose E() is "SQL Exception", the code CreateError gets from
				// correctTypeChk and inWhereFunction, turn this comparison into NotFilterable;
				// every other ODataException is rethrown.
				try
				{
					if (fCri.V() is Invocation)
					{
						lItem = processTripletOperand((Invocation)fCri.V());
					}
					else if (fCri.V() is ConstantNode)
					{
						lItem = (Operand)ConnectionHelper.E((ConstantNode)fCri.V(), new Operand());
					}
					else if (fCri.V() is FunctionCallNode)
					{
						lItem = this.valuationOperator((FunctionCallNode)fCri.V());
					}

					if (fCri.N() is Invocation)
					{
						rItem = processTripletOperand((Invocation)fCri.N());
					}
					else if (fCri.N() is ConstantNode)
					{
						rItem = (Operand)ConnectionHelper.E((ConstantNode)fCri.N(), new Operand());
					}
					else if (fCri.N() is FunctionCallNode)
					{
						rItem = this.valuationOperator((FunctionCallNode)fCri.N());
					}
					else if (fCri.N() is ConstantFunctionNode)
					{
						rItem = (Operand)ConnectionHelper.z((ConstantFunctionNode)fCri.N(), new Operand());
					}
				}
				catch (ODataException e)
				{
					if (e.E().Equals("SQL Exception"))
					{
						fState = FilterResult.NotFilterable;
					}
					else
					{
						throw;
					}

				}

				// IN and NOT IN need a list in rItem.B for which B.N() is not zero; a list on any
				// other operator cannot be sent.
				if (fCri.c() == FilterOperator.In || fCri.c() == FilterOperator.NotIn)
				{
					if (rItem.B == null || rItem.B.N() == 0)
					{
						fState = FilterResult.NotFilterable;
					}
				}
				else if (rItem.B != null && rItem.B.N() > 0)
				{
					fState = FilterResult.NotFilterable;
				}
				else if (!isNavigationFilter && fCri.c() == FilterOperator.Eq && ((lItem.h == ValueKind.Pseudo && StringUtil.UK("filter", lItem.j) && rItem.h == ValueKind.String) || (rItem.h == ValueKind.Pseudo && StringUtil.UK("filter", rItem.j) && lItem.h == ValueKind.String)))
				{
					string stg = "", stg2 = "";
					if (lItem.h == ValueKind.Pseudo)
					{
						stg = lItem.j;
						stg2 = rItem.j;
					}
					else
					{
						stg = rItem.j;
						stg2 = lItem.j;
					}
					if (StringSlicer.Q(stg, "filter"))
					{
						_in.O(0);
						_in.rp(stg2);
					}
				}
				else if (lItem.h == ValueKind.Pseudo || rItem.h == ValueKind.Pseudo)
				{
					fState = FilterResult.Skipped;
				}
				// "skipcriteria" from sfilteroperator means the operator has no OData form. When
				// unfilterableColumns is set, a column operand whose lower-cased name it contains
				// also makes the comparison NotFilterable.
				string fOp = "eq";
				fOp = sfilteroperator(fCri, rItem.j);
				if (fOp.Equals("skipcriteria"))
				{
					fState = FilterResult.NotFilterable;
				}
				else
				{
					if (unfilterableColumns != null && ((fCri.V() is Invocation && unfilterableColumns.Contains(((Invocation)fCri.V()).R().ToLower())) || (fCri.N() is Invocation && unfilterableColumns.Contains(((Invocation)fCri.N()).R().ToLower()))))
					{
						fState = FilterResult.NotFilterable;
					}
				}

				// With FlattenPaths, a column that is not a direct property is prefixed with
				// BasePath outside the navigation pass and marked isPath. For example, BasePath
				// "Lines" and column "Qty" give "Lines/Qty". A direct property with no base path
				// is Skipped.
				bool hasBasePath = !StringUtil.UV(BasePath);
				bool isPath = false;
				if (FlattenPaths)
				{
					if (lItem.h == ValueKind.Column)
					{
						ColumnInfo Item = protoEntityList.F(((Invocation)fCri.V()).R());
						if (!ODataPayloadWriter.IsDirectProperty(Item) && hasBasePath)
						{
							isPath = true;
							if (!isNavigationFilter)
							{
								lItem.j = BasePath + "/" + lItem.j;
							}
						}
						else if (ODataPayloadWriter.IsDirectProperty(Item) && !hasBasePath)
						{
							fState = FilterResult.Skipped;
						}
					}
					if (rItem.h == ValueKind.Column)
					{
						ColumnInfo Item = protoEntityList.F(((Invocation)fCri.N()).R());
						if (!ODataPayloadWriter.IsDirectProperty(Item) && hasBasePath)
						{
							isPath = true;
							if (!isNavigationFilter)
							{
								rItem.j = BasePath + "/" + rItem.j;
							}
						}
						else if (ODataPayloadWriter.IsDirectProperty(Item) && !hasBasePath)
						{
							fState = FilterResult.Skipped;
						}
					}
				}
				// The navigation pass keeps only comparisons on path properties; direct properties
				// stay for the main filter.
				if (isNavigationFilter && !isPath)
				{
					fState = FilterResult.Skipped;
				}

				if (fState == FilterResult.Success)
				{
					// arSysValue picks the Edm type used to format the literals.
					string fIntName = arSysValue(lItem, rItem);
					string fEType = "";
					// For a column carrying "other:values" metadata whose internal type contains
					// ".Edm.", fEType starts as that type name, goes through StringSlicer.F after
					// its last '|' and through StringSlicer.A up to ".Edm.". It is passed to
					// colCheck only for string literals.
					if (lItem.h == ValueKind.Column && lItem.K != null && !StringUtil.UV(lItem.K.k("other:values")) && lItem.TypeName.IndexOf(".Edm.") > -1)
					{
						fEType = lItem.TypeName;
						if (fEType.IndexOf('|') > -1)
						{
							fEType = StringSlicer.F(fEType, fEType.LastIndexOf('|') + 1);
						}
						fEType = StringSlicer.A(fEType, 0, fEType.IndexOf(".Edm."));
					}
					else if (rItem.h == ValueKind.Column && rItem.K != null && !StringUtil.UV(rItem.K.k("other:values")) && rItem.TypeName.IndexOf(".Edm.") > -1)
					{
						fEType = rItem.TypeName;
						if (fEType.IndexOf('|') > -1)
						{
							fEType = StringSlicer.F(fEType, fEType.LastIndexOf('|') + 1);
						}
						fEType = StringSlicer.A(fEType, 0, fEType.IndexOf(".Edm."));
					}

					string fValue = "";
					// When either column operand has an empty name, fValue stays empty and an
					// empty string is written.
					if (!((lItem.h == ValueKind.Column && lItem.j.Equals("")) || (rItem.h == ValueKind.Column && rItem.j.Equals(""))))
					{
						// An IN list becomes a chain of equalities, such as "Status eq a or Status
						// eq b" with each value formatted by colCheck; NOT IN wraps the chain in
						// not(...).
						if (rItem.B != null && rItem.B.N() > 0)
						{
							InfoBuilder nSK_A = new InfoBuilder();

							if (lItem.h == ValueKind.String || lItem.h == ValueKind.Decimal || lItem.h == ValueKind.Double || lItem.h == ValueKind.DateTime || lItem.h == ValueKind.Integer)
							{
								lItem.j = colCheck(lItem.j, fIntName, lItem.h == ValueKind.String ? fEType : "");
							}

							using (ColumnEnumerator<string> values = rItem.B.Q())
							{
								while (values.MoveNext())
								{
									string tmpValue = colCheck(values.Current, fIntName, rItem.h == ValueKind.String ? fEType : "");
									nSK_A.rp((nSK_A.j() > 0 ? " or " : "") + lItem.j + " eq " + tmpValue);
								}
							}
							if (nSK_A.j() > 0 && fCri.c() == FilterOperator.NotIn)
							{
								fValue = "not(" + nSK_A.ToString() + ")";
							}
							else
							{
								fValue = nSK_A.ToString();
							}
						}
						else if (lItem.IsCollection || rItem.IsCollection)
						{
							// A collection whose type has no "Edm." and no fEType holds complex
							// values and cannot be filtered. With SupportsComplexCollections set
							// this throws, and otherwise it is only marked NotFilterable.
							if (fIntName.IndexOf("Edm.") == -1 && StringUtil.UV(fEType))
							{
								fState = FilterResult.NotFilterable;
								if (SupportsComplexCollections)
								{
									throw new ODataException("500", "Unable to support filtering on collections of complex types.");
								}
							}
							else
							{
								// The column is moved to the left, and the comparison is mirrored
								// to match: "5 lt Tags" becomes Tags gt 5 and is rendered as
								// "Tags/any(x: x gt 5)".
								if (lItem.h != ValueKind.Column)
								{
									Operand tmp = rItem;
									rItem = lItem;
									lItem = tmp;

									if (fOp.Equals("gt"))
									{
										fOp = "lt";
									}
									else if (fOp.Equals("ge"))
									{
										fOp = "le";
									}
									else if (fOp.Equals("lt"))
									{
										fOp = "gt";
									}
									else if (fOp.Equals("le"))
									{
										fOp = "ge";
									}
								}

								// Over a collection, a LIKE is sent as eq, after the '%' checks at
								// index 0 and at the last index decide which StringSlicer call
								// runs on the pattern.
								if (fOp.Equals("like"))
								{
									fOp = "eq";

									if (rItem.h == ValueKind.String)
									{
										string sValue = rItem.j;
										if (sValue.IndexOf('%') == 0)
										{
											sValue = StringSlicer.F(sValue, 1);
										}
										if (sValue.IndexOf('%') == sValue.Length - 1)
										{
											sValue = StringSlicer.A(sValue, 0, sValue.Length - 1);
										}
										rItem.j = sValue;
									}
								}

								fValue = lItem.j + "/" + anyKeyword + "(x: x " + fOp + " " + colCheck(rItem.j, fIntName, rItem.h == ValueKind.String ? fEType : "") + ")";
							}
						}
						else
						{
							if (fOp.Equals("like"))
							{
								if (lItem.h == ValueKind.String || lItem.h == ValueKind.Decimal || lItem.h == ValueKind.Double || lItem.h == ValueKind.DateTime || lItem.h == ValueKind.Integer)
								{
									lItem.j = colCheck(lItem.j, fIntName, lItem.h == ValueKind.String ? fEType : "");
								}

								fValue = generatoForLikeKeyword(lItem.j, rItem.j);
							}
							else if (fOp.Equals("booleanformula"))
							{
								if (rItem.j.Equals(""))
								{
									fValue = lItem.j;
								}
								else
								{
									if (rItem.h == ValueKind.String || rItem.h == ValueKind.Decimal || rItem.h == ValueKind.Double || rItem.h == ValueKind.DateTime || rItem.h == ValueKind.Integer)
									{
										rItem.j = colCheck(rItem.j, fIntName, rItem.h == ValueKind.String ? fEType : "");
									}
									fValue = lItem.j + " eq " + rItem.j;
								}
							}
							else
							{
								if (lItem.h == ValueKind.String || lItem.h == ValueKind.Decimal || lItem.h == ValueKind.Double || lItem.h == ValueKind.DateTime || lItem.h == ValueKind.Integer)
								{
									lItem.j = colCheck(lItem.j, fIntName, lItem.h == ValueKind.String ? fEType : "");
								}
								if (rItem.h == ValueKind.String || rItem.h == ValueKind.Decimal || rItem.h == ValueKind.Double || rItem.h == ValueKind.DateTime || rItem.h == ValueKind.Integer)
								{
									rItem.j = colCheck(rItem.j, fIntName, rItem.h == ValueKind.String ? fEType : "");
								}
								fValue = lItem.j + " " + fOp + " " + rItem.j;
							}
						}
					}

					// A navigation set is filtered through any(): with BasePath "Lines" and
					// FlattenPaths, "Lines/Qty gt 5" becomes "Lines/any(Lines: Lines/Qty gt 5)".
					if (hasBasePath && !isNavigationFilter && ResourceKind.Equals("navigation_set"))
					{
						fValue = BasePath + "/any(" + BasePath + ": " + fValue + ")";
					}

					prot_SK.rp(fValue);
				}
			}
			else
			{
				fState = FilterResult.NotFilterable;
			}
			// Any NotFilterable at any depth clears filterSupported for the whole instance.
			if (fState == FilterResult.NotFilterable)
			{
				filterSupported = false;
			}

			return fState;
		}

		/// <summary>
		/// Single quotes are doubled before the '%' checks, so O'Brien% gives startswith(Name,
		/// 'O''Brien'). A value with '%' at both ends becomes contains(...) from OData 4 on and
		/// substringof(...) before it. A value with '%' only at the end becomes startswith, one
		/// with '%' only at the start becomes endswith, and any other value becomes an eq
		/// comparison. The column text lString goes in unchanged.
		/// </summary>
		private string generatoForLikeKeyword(string lString, string Item)
		{
			string fStr = "";
			string fValue = Item.Replace("'", "''");

			if (fValue.StartsWith("%") && StringSlicer.F(fValue, 1).EndsWith("%"))
			{
				fValue = StringSlicer.A(fValue, 1, fValue.Length - 1);
				if (odataVersion > 3)
				{
					fStr = "contains(" + lString + ",'" + fValue + "')";
				}
				else
				{
					fStr = "substringof('" + fValue + "'," + lString + ")";
				}
			}
			else if (fValue.EndsWith("%"))
			{
				fValue = StringSlicer.A(fValue, 0, fValue.Length - 1);
				fStr = "startswith(" + lString + ", '" + fValue + "')";
			}
			else if (fValue.StartsWith("%"))
			{
				fValue = StringSlicer.F(fValue, 1);
				fStr = "endswith(" + lString + ", '" + fValue + "')";
			}
			else
			{
				fStr = lString + " eq '" + fValue + "'";
			}

			return fStr;
		}

		/// <summary>
		/// Every literal goes through ODataFormatter.FormatLiteral with the stored version, the
		/// date formats and the LowerCaseNames and EscapeStrings flags; _fIntN is the type prefix
		/// taken from fEType.
		/// </summary>
		private string colCheck(string lString, string fIntType, string _fIntN)
		{
			string fValue = ODataFormatter.FormatLiteral(fIntType, lString, odataVersion, _fIntN, LowerCaseNames, dateFormat, dateTimeFormat, dateTimeOffsetFormat, false, EscapeStrings);
			return fValue;
		}

		/// <summary>
		/// The left operand's TypeName wins, then the right's. When both are unset,
		/// ODataPayloadWriter.GetEdmTypeName is given 8 if either side is Decimal, and 16
		/// otherwise.
		/// </summary>
		private string arSysValue(Operand lItem, Operand rItem)
		{
			string fIntN = lItem.TypeName;
			if (StringUtil.UV(fIntN))
			{
				fIntN = rItem.TypeName;
			}

			if (StringUtil.UV(fIntN))
			{
				fIntN = rItem.TypeName;
			}

			if (StringUtil.UV(fIntN))
			{
				if (rItem.h == ValueKind.Decimal || lItem.h == ValueKind.Decimal)
				{
					fIntN = ODataPayloadWriter.GetEdmTypeName(8);
				}
				else
				{
					fIntN = ODataPayloadWriter.GetEdmTypeName(16);
				}
			}

			return fIntN;
		}

		/// <summary>
		/// Maps the parsed operator to an OData keyword or an internal marker. LIKE works only
		/// against a null right value, giving eq, or "TRUE", giving booleanformula; any other LIKE,
		/// a NOT LIKE with a value, and any unknown operator give "skipcriteria". Pattern matching
		/// comes only from SimilarTo, which gives "like". IN gives "in", but the IN list branch
		/// writes eq terms instead of this keyword.
		/// </summary>
		private string sfilteroperator(BinaryOperatorNode Field, string Item)
		{
			string fStr = "";

			if (Field.c() == FilterOperator.Eq)
			{
				fStr = "eq";
			}
			else if (Field.c() == FilterOperator.NotEq)
			{
				fStr = "ne";
			}
			else if (Field.c() == FilterOperator.More)
			{
				fStr = "gt";
			}
			else if (Field.c() == FilterOperator.MoreEq)
			{
				fStr = "ge";
			}
			else if (Field.c() == FilterOperator.Less)
			{
				fStr = "lt";
			}
			else if (Field.c() == FilterOperator.LessEq)
			{
				fStr = "le";
			}
			else if (Field.c() == FilterOperator.Like)
			{
				if (Item == null)
				{
					fStr = "eq";
				}
				else if (Item.Equals("TRUE"))
				{
					fStr = "booleanformula";
				}
				else
				{
					fStr = "skipcriteria";
				}
			}
			else if (Field.c() == FilterOperator.NotLike)
			{
				if (Item != null)
				{
					fStr = "skipcriteria";
				}
				else
				{
					fStr = "ne";
				}
			}
			else if (Field.c() == FilterOperator.SimilarTo)
			{
				fStr = "like";
			}
			else if (Field.c() == FilterOperator.IsTrue)
			{
				fStr = "booleanformula";
			}
			else if (Field.c() == FilterOperator.In || Field.c() == FilterOperator.NotIn)
			{
				fStr = "in";
			}
			else
			{
				fStr = "skipcriteria";
			}

			return fStr;
		}

		/// <summary>
		/// Builds a column operand from the model. It reads the collection flag and internal type,
		/// and takes "other:internalcolumnname" unless StringUtil.UV holds for it, falling back to
		/// D(). EvdeFen. names and columns with "ispseudocolumn" become Pseudo. Any other name has
		/// its dots turned into slashes, so "Customer.Name" becomes "Customer/Name". An excluded
		/// property gets a name here only when it matches "filter", and then it becomes Pseudo.
		/// </summary>
		private Operand processTripletOperand(Invocation trip)
		{
			Operand proto_Unit = new Operand();
			proto_Unit.h = ValueKind.Column;

			if (!this.IsExcludedProperty(trip.R()))
			{
				ColumnInfo proto_entity = ConnectionHelper.V(trip.R(), protoEntityList);
				proto_Unit.K = proto_entity;
				proto_Unit.IsCollection = StringUtil.UC(proto_entity.k("other:iscollection"), proto_Unit.IsCollection);
				proto_Unit.TypeName = proto_entity.k("other:internaldatatype");

				string ColumnNm = proto_entity.k("other:internalcolumnname");
				if (StringUtil.UV(ColumnNm))
				{
					ColumnNm = proto_entity.D();
				}

				if (ColumnNm.StartsWith("EvdeFen."))
				{
					proto_Unit.h = ValueKind.Pseudo;
				}
				else if (ColumnNm.IndexOf('.') > -1)
				{
					ColumnNm = ColumnNm.Replace('.', '/');
				}
				proto_Unit.j = ColumnNm;

				if (StringUtil.UC(proto_entity.k("ispseudocolumn"), false))
				{
					proto_Unit.h = ValueKind.Pseudo;
				}
			}
			else
			{
				if (StringUtil.UK(trip.R(), "filter"))
				{
					proto_Unit.j = trip.R();
					proto_Unit.h = ValueKind.Pseudo;
				}
			}

			return proto_Unit;
		}

		/// <summary>
		/// A function operand carries its rendered call text and the return type from
		/// inAssertDataType, which arSysValue can then use to format the literal compared with it.
		/// </summary>
		private Operand valuationOperator(FunctionCallNode func)
		{
			Operand filt = new Operand();
			filt.h = ValueKind.Function;
			filt.j = inWhereFunction(func);
			filt.TypeName = inAssertDataType(func);
			return filt;
		}

		private string inWhereFunction(FunctionCallNode func)
		{
			return inWhereFunction(new InfoBuilder(), func);
		}

		/// <summary>
		/// The name is normalized for the OData version, and each argument is formatted with the
		/// expected type from storeInValue; an error is raised when func.wT().F() exceeds the
		/// number of expected types.
		/// </summary>
		private string inWhereFunction(InfoBuilder sStr, FunctionCallNode func)
		{
			string fName = correctTypeChk(func.R());
			string[] fArNs = storeInValue(fName);
			if (fArNs.Length < func.wT().F())
			{
				throw ResourceStrings.CreateError("SQL Exception", "The function {0} has too many inputs. Input a maximum of {1} inputs.", new object[] { func.R(), fArNs.Length });
			}

			sStr.rp(fName + "(");

			// contains and substringof take their arguments in opposite order, so converting one
			// into the other swaps them: substringof('ab', Name) under OData 4 becomes
			// contains(Name, 'ab').
			if (func.wT().F() == 2 && ((fName.Equals("contains") && StringUtil.UK("substringof", func.R())) || (fName.Equals("substringof") && StringUtil.UK("contains", func.R()))))
			{
				this.inputFunctionParama(func.wT().s(1), fArNs[1], sStr);
				sStr.rp(", ");
				this.inputFunctionParama(func.wT().s(0), fArNs[0], sStr);
			}
			else
			{
				for (int i = 0; i < func.wT().F(); i++)
				{
					if (i > 0)
					{
						sStr.rp(", ");
					}
					this.inputFunctionParama(func.wT().s(i), fArNs[i], sStr);
				}
			}

			sStr.rp(")");

			return sStr.ToString();
		}

		/// <summary>
		/// Nested calls are rendered with a fresh builder. Columns are resolved to their true name
		/// with dots turned into slashes, and constants are formatted as getTypeUrl. Other argument
		/// kinds add nothing.
		/// </summary>
		private void inputFunctionParama(ExpressionNode opr, string getTypeUrl, InfoBuilder soString)
		{
			if (opr is FunctionCallNode)
			{
				soString.rp(inWhereFunction((FunctionCallNode)opr));
			}
			else if (opr is Invocation)
			{
				soString.rp(colTrueName(((Invocation)opr).R()).Replace(".", "/"));
			}
			else if (opr is ConstantNode)
			{
				soString.rp(colCheck(((ConstantNode)opr).A(), getTypeUrl, ""));
			}
		}

		/// <summary>
		/// Names are lower-cased and checked against the supported OData functions, and unknown
		/// names raise "SQL Exception". Under OData 4 substringof becomes contains, and below 4
		/// contains becomes substringof.
		/// </summary>
		private string correctTypeChk(string fName)
		{
			fName = fName.ToLower();

			if (!(fName.Equals("substring") || fName.Equals("endswith") || fName.Equals("startswith") || fName.Equals("isof")
				    || fName.Equals("length") || fName.Equals("indexof") || fName.Equals("day") || fName.Equals("hour")
				    || fName.Equals("minute") || fName.Equals("month") || fName.Equals("second") || fName.Equals("year")
				    || fName.Equals("replace") || fName.Equals("substringof") || fName.Equals("tolower") || fName.Equals("toupper")
				    || fName.Equals("trim") || fName.Equals("concat") || fName.Equals("round") || fName.Equals("floor")
				    || fName.Equals("ceiling") || fName.Equals("fractionalseconds") || fName.Equals("totaloffsetminutes") || fName.Equals("date")
				    || fName.Equals("now") || fName.Equals("mindatetime") || fName.Equals("maxdatetime") || fName.Equals("cast")
				    || fName.Equals("geo.distance") || fName.Equals("geo.length") || fName.Equals("geo.intersects") || fName.Equals("totalseconds")
				    || fName.Equals("time") || fName.Equals("contains")))
			{
				throw ResourceStrings.CreateError("SQL Exception", "The function {0} is not a recognized OData function.", new object[] { fName });
			}

			if (odataVersion < 4)
			{
				if (fName.Equals("contains"))
				{
					fName = "substringof";
				}
			}
			else
			{
				if (fName.Equals("substringof"))
				{
					fName = "contains";
				}
			}

			return fName;
		}

		/// <summary>
		/// Gives the expected argument types in order. now, maxdatetime and mindatetime take none,
		/// so any argument passed to them triggers the too-many-inputs error. The date-part
		/// functions expect edm.datetimeoffset from OData 4 on and edm.datetime before it.
		/// </summary>
		private string[] storeInValue(string fName)
		{
			string[] fArList = new string[0];

			fName = fName.ToLower();

			if (fName.Equals("now") || fName.Equals("maxdatetime") || fName.Equals("mindatetime"))
			{
				return fArList;
			}

			if (fName.Equals("length") || fName.Equals("tolower") || fName.Equals("toupper") || fName.Equals("trim"))
			{
				fArList = new string[] {"edm.string"};
			}
			else if (fName.Equals("substringof") || fName.Equals("startswith") || fName.Equals("indexof") || fName.Equals("endswith") || fName.Equals("contains") || fName.Equals("concat"))
			{
				fArList = new string[] {"edm.string", "edm.string"};
			}
			else if (fName.Equals("replace"))
			{
				fArList = new string[] {"edm.string", "edm.string", "edm.string"};
			}
			else if (fName.Equals("substring"))
			{
				fArList = new string[] {"edm.string", "edm.int", "edm.int"};
			}
			else if (fName.Equals("day") || fName.Equals("hour") || fName.Equals("minute") || fName.Equals("month") || fName.Equals("second") || fName.Equals("year") || fName.Equals("fractionalseconds") || fName.Equals("totaloffsetminutes") || fName.Equals("date") || fName.Equals("time"))
			{
				if (odataVersion >= 4)
				{
					fArList = new string[] {"edm.datetimeoffset"};
				}
				else
				{
					fArList = new string[] {"edm.datetime"};
				}
			}
			else if (fName.Equals("round") || fName.Equals("floor") || fName.Equals("ceiling"))
			{
				fArList = new string[] {"edm.double"};
			}
			else if (fName.Equals("isof") || fName.Equals("cast"))
			{
				fArList = new string[] {"expression", "edm.string"};
			}
			else if (fName.Equals("totalseconds"))
			{
				fArList = new string[] {"edm.duration"};
			}
			else if (fName.Equals("geo.distance") || fName.Equals("geo.intersects"))
			{
				fArList = new string[] {"edm.geometrypoint", "edm.geometrypoint"};
			}
			else if (fName.Equals("geo.length"))
			{
				fArList = new string[] {"edm.geometrylinestring"};
			}

			return fArList;
		}

		/// <summary>
		/// Gives a function's return type, with edm.string as the default for names not listed,
		/// such as cast. round, floor and ceiling take the type of their first argument, whether a
		/// column or a nested call. The result is lower-cased and is kept only if it is edm.double
		/// or edm.decimal; otherwise edm.double is used. A column whose internal type is
		/// "Edm.Decimal" therefore gives "edm.decimal".
		/// </summary>
		private string inAssertDataType(FunctionCallNode fun)
		{
			string curFunc = fun.R();
			curFunc = curFunc.ToLower();

			string getVType = "edm.string";
			if (curFunc.Equals("substringof") || curFunc.Equals("endswith") || curFunc.Equals("startswith") || curFunc.Equals("isof")
				    || curFunc.Equals("contains") || curFunc.Equals("geo.intersects"))
			{
				getVType = "edm.boolean";
			}
			else if (curFunc.Equals("length") || curFunc.Equals("indexof") || curFunc.Equals("day") || curFunc.Equals("hour")
				         || curFunc.Equals("minute") || curFunc.Equals("month") || curFunc.Equals("second") || curFunc.Equals("year")
				         || curFunc.Equals("totaloffsetminutes"))
			{
				getVType = "edm.int";
			}
			else if (curFunc.Equals("replace") || curFunc.Equals("substring") || curFunc.Equals("tolower") || curFunc.Equals("toupper")
				         || curFunc.Equals("trim") || curFunc.Equals("concat"))
			{
				getVType = "edm.string";
			}
			else if (curFunc.Equals("totalseconds") || curFunc.Equals("fractionalseconds"))
			{
				getVType = "edm.decimal";
			}
			else if (curFunc.Equals("geo.distance") || curFunc.Equals("geo.length"))
			{
				getVType = "edm.double";
			}
			else if (curFunc.Equals("date"))
			{
				getVType = "edm.date";
			}
			else if (curFunc.Equals("now") || curFunc.Equals("maxdatetime") || curFunc.Equals("mindatetime"))
			{
				getVType = "edm.datetimeoffset";
			}
			else if (curFunc.Equals("time"))
			{
				getVType = "edm.timeofday";
			}
			else if (curFunc.Equals("round") || curFunc.Equals("floor") || curFunc.Equals("ceiling"))
			{
				if (fun.wT().F() > 0 && fun.wT().s(0) is Invocation)
				{
					getVType = this.infoColumnDataType(((Invocation)fun.wT().s(0)).R());
				}
				else if (fun.wT().F() > 0 && fun.wT().s(0) is FunctionCallNode)
				{
					getVType = inAssertDataType((FunctionCallNode)fun.wT().s(0));
				}

				getVType = getVType.ToLower();
				if (!(getVType.Equals("edm.double") || getVType.Equals("edm.decimal")))
				{
					getVType = "edm.double";
				}
			}

			return getVType;
		}

		private bool IsExcludedProperty(string columnName)
		{
			bool isSysCol = false;

			// The default list holds one empty string, so StringUtil.UK decides whether that entry
			// matches.
			for (int i = 0; excludedProperties != null && i < excludedProperties.Length; i++)
			{
				if (StringUtil.UK(columnName, excludedProperties[i]))
				{
					isSysCol = true;
					break;
				}
			}

			return isSysCol;
		}

		private bool IsPseudoColumn(string column)
		{
			bool fExclude = false;

			// The prefix check is case-sensitive.
			if (column.StartsWith("EvdeFen."))
			{
				fExclude = true;
			}

			return fExclude;
		}

		private string infoColumnDataType(string columnName)
		{
			string datatype = "";
			ColumnInfo proto_entity = ConnectionHelper.V(columnName, protoEntityList);
			// When ConnectionHelper.V returns null the type is empty, and the rounding branch of
			// inAssertDataType then falls back to edm.double.
			if (proto_entity != null)
			{
				datatype = infoEndPointInternalDataType(proto_entity);
			}

			return datatype;
		}

		private string infoEndPointInternalDataType(ColumnInfo a)
		{
			string datatype = "";
			if (a != null)
			{
				datatype = a.k("other:internaldatatype");
			}

			return datatype;
		}

		private string colTrueName(string column)
		{
			string alCol = column;
			ColumnInfo proto_entity = ConnectionHelper.V(column, protoEntityList);
			// Names not found in the model are returned unchanged.
			if (proto_entity != null)
			{
				alCol = ODataPayloadWriter.GetColumnName(proto_entity);
			}

			return alCol;
		}

		/// <summary>
		/// Values below 4 select OData v3 syntax.
		/// </summary>
		private double odataVersion = 3;
		private string anyKeyword = "any";

		/// <summary>
		/// Passed to ODataFormatter.FormatLiteral by colCheck.
		/// </summary>
		private string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss";
		private string dateTimeOffsetFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
		private string dateFormat = "yyyy-MM-dd";
		private string timeFormat = "HH:mm:ss";
		/// <summary>
		/// Compared with "ExpandAll" in BuildExpand.
		/// </summary>
		private string expandMode = "";
		private DateTimeValue dateValue = new DateTimeValue();
		private string expandClause = "";
		private string filterClause = "";
		private string orderByClause = "";
		private string resourcePath = "";
		/// <summary>
		/// Holds the inline $select and $filter parts that toResourcePath puts after BasePath.
		/// </summary>
		private QueryParts queryParts = new QueryParts();
		private string[] excludedProperties = new string[] {""};
		private InlineCountMode inlineCountMode = InlineCountMode.None;
		private ColumnSet protoEntityList = null;
		/// <summary>
		/// Lower-cased column names; when set, a comparison on any of them is NotFilterable.
		/// </summary>
		private EntryCollection<string> unfilterableColumns = null;
		private bool filterSupported = true;
		protected internal string BasePath = "";
		protected internal string ResourceKind = "";
		protected internal bool LowerCaseNames = false;
		protected internal bool FlattenPaths = false;
		protected internal bool EscapeStrings = false;
		/// <summary>
		/// When true, filters on collections of complex values throw instead of only being marked
		/// NotFilterable.
		/// </summary>
		protected internal bool SupportsComplexCollections = false;

		internal enum InlineCountMode
		{
			None = 0,
			CountOnly = 1,
			InlineCount = 2
		}

		/// <summary>
		/// Skipped writes nothing and leaves a parent OR intact; NotFilterable makes a parent OR
		/// drop both sides and clears filterSupported.
		/// </summary>
		internal enum FilterResult
		{
			Skipped = 0,
			Success = 1,
			NotFilterable = 2
		}

		internal sealed class Operand : BaseOperand
		{
			/// <summary>
			/// Holds the internal data type of a column or the return type of a function;
			/// arSysValue reads it.
			/// </summary>
			public string TypeName = "";
			public bool IsCollection = false;
		}

		/// <summary>
		/// SelectParts is fed by structure from OData 4 on, and FilterParts by the navigation pass
		/// of BuildFilter.
		/// </summary>
		internal sealed class QueryParts
		{
			public InfoBuilder SelectParts = new InfoBuilder();
			public InfoBuilder FilterParts = new InfoBuilder();
		}
	}
}
