using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using ValueKind = ODataClient.ConnectionHelper.ValueKind;

namespace ODataClient {
	/// <summary>
	/// One execution of a command's SQL on a connection: the parsed statement, its parameters
	/// bound into it, run as the registered operation of its kind (SELECT: EXECUTESEARCH, INSERT:
	/// EXECUTEINSERT, UPDATE: EXECUTEUPDATE, DELETE: EXECUTEDELETE) with the connection's
	/// settings. The values an INSERT or UPDATE sets, and the column = value conditions of an
	/// UPDATE or DELETE (which name the entity), are the operation's inputs by column name. A
	/// SELECT gives its rows, page after page, with the columns it names (all the table's for *),
	/// typed by the column listing (LISTCOLUMNS); the other statements give the number of entities
	/// written. The command type does not change how the text is read: it is parsed as SQL.
	/// </summary>
	internal class CommandStatement {
		private ProviderConnectionBase connection;
		private int behavior = 0;
		private SqlParser query;
		private ColumnInfo[] tableColumns = null;

		public CommandStatement(ProviderConnectionBase connection, int commandType, string text) {
			this.connection = connection;
			query = SqlParser.Parse(text);
		}

		/// <summary>
		/// The CommandBehavior flags of the execution; SchemaOnly gives the columns without
		/// running the statement.
		/// </summary>
		public void SetBehavior(int behavior) {
			this.behavior = behavior;
		}

		/// <summary>
		/// The table a SELECT reads; null for the other statements.
		/// </summary>
		public EntityType GetMetadata() {
			return query.GetSelect();
		}

		public ResultSet Execute(ParameterList parameters) {
			Bind(parameters);
			string kind = query.GetKind();
			ParameterSet inputs = new ParameterSet();
			if (kind == "SELECT") {
				ResultSet result = new ResultSet(-1);
				AddResultColumns(result);
				// Each row of a page names the next page in rows@next ("rows so far|link"); the
				// search is run again from there until a page names none.
				string next = "";
				while ((behavior & (int)CommandBehavior.SchemaOnly) == 0) {
					ParameterSet[] rows = connection.RunOperation("MELMETRO.APISERVERADOOPS.EXECUTESEARCH", inputs, query);
					foreach (ParameterSet row in rows) {
						result.AddRow(row);
					}
					if (rows.Length == 0 || StringUtil.UV(rows[rows.Length - 1].Get("rows@next")) || rows[rows.Length - 1].Get("rows@next") == next) {
						break;
					}
					next = rows[rows.Length - 1].Get("rows@next");
					inputs.Set("rows@next", next);
				}
				return result;
			}
			string[] columns = query.GetColumns();
			ExpressionNode[] values = query.GetValues();
			for (int i = 0; i < columns.Length && i < values.Length; i++) {
				inputs.Set(columns[i], GetText(values[i]));
			}
			AddConditions(query.GetWhere(), inputs);
			string operation = kind == "INSERT" ? "EXECUTEINSERT" : kind == "UPDATE" ? "EXECUTEUPDATE" : "EXECUTEDELETE";
			return new ResultSet(connection.RunOperation("MELMETRO.APISERVERADOOPS." + operation, inputs, query).Length);
		}

		public void Close() {
			tableColumns = null;
		}

		/// <summary>
		/// Each parameter of the statement gets the value of the parameter of its name (without
		/// its '@' or ':'); a '?' takes the parameters in order.
		/// </summary>
		private void Bind(ParameterList parameters) {
			List<ConstantNode> constants = new List<ConstantNode>();
			FindParameters(query, constants);
			int position = 0;
			foreach (ConstantNode constant in constants) {
				ParameterInfo parameter = null;
				if (constant.Parameter == "?") {
					parameter = position < parameters.Count ? parameters.Get(position++) : null;
				} else {
					for (int i = 0; i < parameters.Count && parameter == null; i++) {
						if (StringUtil.UK(parameters.Get(i).GetName(), constant.Parameter.Substring(1))) {
							parameter = parameters.Get(i);
						}
					}
				}
				if (parameter == null) {
					throw ProviderErrors.CreateApiException(500, MessageFormatter.Format("Invalid parameters.", new object[0]));
				}
				object value = parameter.GetValue();
				constant.Kind = GetKind(value);
				constant.SetValue(value == null ? null : value is bool ? value.ToString().ToLower() : Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}

		private static ValueKind GetKind(object value) {
			if (value is int || value is long || value is short || value is byte || value is sbyte || value is ushort || value is uint) {
				return ValueKind.Integer;
			}
			if (value is double || value is float) {
				return ValueKind.Double;
			}
			if (value is decimal) {
				return ValueKind.Decimal;
			}
			if (value is DateTimeValue) {
				return ValueKind.DateTime;
			}
			return ValueKind.String;
		}

		private static void FindParameters(SqlParser statement, List<ConstantNode> constants) {
			if (statement == null) {
				return;
			}
			RequestContext2 select = statement.GetSelect();
			if (select != null) {
				for (int i = 0; i < select.gp().F(); i++) {
					FindParameters(select.gp().s(i), constants);
				}
			}
			foreach (ExpressionNode value in statement.GetValues()) {
				FindParameters(value, constants);
			}
			FindParameters(statement.GetWhere(), constants);
			FindParameters(statement.GetSource(), constants);
		}

		private static void FindParameters(SyntaxNode node, List<ConstantNode> constants) {
			if (node is ConstantNode && !StringUtil.UV(((ConstantNode)node).Parameter)) {
				constants.Add((ConstantNode)node);
			} else if (node is BinaryOperatorNode) {
				FindParameters(((BinaryOperatorNode)node).V(), constants);
				FindParameters(((BinaryOperatorNode)node).N(), constants);
			} else if (node is LogicalNode) {
				FindParameters(((LogicalNode)node).B(), constants);
				FindParameters(((LogicalNode)node).H(), constants);
			} else if (node is NotNode) {
				FindParameters(((NotNode)node).B(), constants);
			} else if (node is FunctionCallNode) {
				for (int i = 0; i < ((FunctionCallNode)node).wT().F(); i++) {
					FindParameters(((FunctionCallNode)node).wT().s(i), constants);
				}
			}
		}

		/// <summary>
		/// The text of a value: a constant's, or the name of CURRENT_DATE / CURRENT_TIMESTAMP
		/// evaluated now.
		/// </summary>
		private static string GetText(ExpressionNode value) {
			if (value is ConstantNode) {
				return ((ConstantNode)value).A();
			}
			if (value is ConstantFunctionNode) {
				return StringUtil.UK(value.R(), "CURRENT_DATE") ? DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
			}
			throw ProviderErrors.CreateApiException(500, MessageFormatter.Format("Invalid parameters.", new object[0]));
		}

		/// <summary>
		/// The column = value conditions joined by AND, as inputs.
		/// </summary>
		private static void AddConditions(ExpressionNode condition, ParameterSet inputs) {
			if (condition is LogicalNode && ((LogicalNode)condition).G() == LogicalOperator.And) {
				AddConditions(((LogicalNode)condition).B(), inputs);
				AddConditions(((LogicalNode)condition).H(), inputs);
			} else if (condition is BinaryOperatorNode && ((BinaryOperatorNode)condition).c() == FilterOperator.Eq) {
				BinaryOperatorNode comparison = (BinaryOperatorNode)condition;
				if (comparison.V() is Invocation && !(comparison.N() is Invocation)) {
					inputs.Set(comparison.V().R(), GetText(comparison.N()));
				} else if (comparison.N() is Invocation && !(comparison.V() is Invocation)) {
					inputs.Set(comparison.N().R(), GetText(comparison.V()));
				}
			}
		}

		/// <summary>
		/// The columns of a SELECT: for * those of the table, for a column the table's column
		/// (under its alias when it has one), for anything else a text column named by its alias
		/// or its name.
		/// </summary>
		private void AddResultColumns(ResultSet result) {
			RequestContext2 select = query.GetSelect();
			for (int i = 0; i < select.gp().F(); i++) {
				SyntaxNode item = select.gp().s(i);
				string name = StringUtil.UV(item.Alias) ? item.R() : item.Alias;
				ColumnInfo column = item is Invocation ? FindColumn(select, item.R()) : null;
				if (item is NullLiteralNode) {
					foreach (ColumnInfo tableColumn in GetTableColumns(select)) {
						result.AddColumn(tableColumn);
					}
				} else if (column != null && StringUtil.UK(name, column.GetName())) {
					result.AddColumn(column);
				} else {
					result.AddColumn(new ColumnInfo(name, column == null ? 16 : column.GetDataType(), column == null ? 0 : column.B()), item.R());
				}
			}
		}

		private ColumnInfo FindColumn(RequestContext2 select, string name) {
			foreach (ColumnInfo column in GetTableColumns(select)) {
				if (StringUtil.UK(column.GetName(), name)) {
					return column;
				}
			}
			return null;
		}

		private ColumnInfo[] GetTableColumns(RequestContext2 select) {
			if (tableColumns == null) {
				ParameterSet inputs = new ParameterSet();
				inputs.Set("tablename", select.j());
				List<ColumnInfo> columns = new List<ColumnInfo>();
				foreach (ParameterSet row in connection.RunOperation("MELMETRO.APISERVERADOOPS.LISTCOLUMNS", inputs, null)) {
					if (StringUtil.UK(row.Get("TableName"), select.j())) {
						columns.Add(new ColumnInfo(row));
					}
				}
				tableColumns = columns.ToArray();
			}
			return tableColumns;
		}
	}
}
