/*
 * Parses a SET statement into three parallel arrays of scope, name and value, with one entry per
 * comma-separated assignment, read back through GetCount and the indexed getters. The constructor
 * requires the SET keyword, then ParseAssignments walks the tokens once. It first checks for scope
 * keywords, @@ and @ prefixes and the CHARACTER SET, NAMES and TRANSACTION forms, and only then
 * falls back to the generic name = value form. Entries are gathered in dmL lists and copied into
 * arrays at the end.
 */
using System;

namespace syleto
{
	internal sealed class SetStatement : Gv
	{
		public SetStatement(QS tokens, Xu factory) : base(factory)
		{
			this.count = 0;
			tokens.C("SET");
			tokens.y();
			this.ParseAssignments(tokens);
			bool empty = this.count == 0;
			if (empty)
			{
				ResourceMessages.CreateError("sqlSyntaxException", "Syntax error.", new object[0]);
			}
		}

		private SetStatement() : base(null)
		{
		}

		/// <summary>
		/// Every pass of the loop that reaches the Add calls adds one item to each of the three
		/// lists, so index j in scopes, names and values always describes the same assignment.
		/// </summary>
		private void ParseAssignments(QS tokens)
		{
			string token = tokens.g().Y;
			bool matches = dmr.u(token, "OPTION");
			if (matches)
			{
				token = tokens.y().Y;
			}
			dmL scopeList = new dmL();
			dmL nameList = new dmL();
			dmL valueList = new dmL();
			while (!tokens.i())
			{
				string scope = null;
				string name = null;
				string value = null;
				int i = 0;
				// Each keyword is tested once, in array order, against the current token. A match
				// replaces the token with the next one, so a later keyword in the array can still
				// match that new token, but an earlier one cannot.
				while (i < SetStatement.ScopeKeywords.Length)
				{
					matches = dmr.u(token, SetStatement.ScopeKeywords[i]);
					if (matches)
					{
						token = tokens.y().Y;
						scope = SetStatement.ScopeKeywords[i].ToUpper();
					}
					i++;
				}
				bool isSpecial = false;
				// A bare "@@" fails the length test here but passes the single-@ test below, so it
				// ends up with scope "@".
				matches = (token.StartsWith("@@") && token.Length > 2);
				if (matches)
				{
					token = dmr.p(token, 2);
					matches = token.Contains(".");
					if (matches)
					{
						// When dmr.W returns exactly two parts, the first part, upper-cased,
						// overrides any keyword scope and the second part becomes the name. Any
						// other part count keeps only the first part as the name and leaves the
						// scope as it was.
						string[] parts = dmr.W(token, ".");
						matches = (parts.Length == 2);
						if (matches)
						{
							scope = parts[0].ToUpper();
							name = parts[1];
						}
						else
						{
							name = parts[0];
						}
					}
					else
					{
						name = token;
					}
				}
				else
				{
					matches = (token.StartsWith("@") && token.Length > 1);
					if (matches)
					{
						scope = "@";
						name = dmr.p(token, 1);
					}
					else
					{
						matches = dmr.u(token, "CHARACTER");
						if (matches)
						{
							token = tokens.y().Y;
							matches = dmr.u(token, "SET");
							if (matches)
							{
								// CHARACTER SET and NAMES set isSpecial because their value is
								// read directly without an "=", which makes the generic "="
								// handling below skip them.
								isSpecial = true;
								name = "CHARACTER SET";
								SQ.E(this, tokens);
								value = tokens.y().Y;
							}
						}
						else
						{
							matches = dmr.u(token, "NAMES");
							if (matches)
							{
								isSpecial = true;
								name = "NAMES";
								SQ.E(this, tokens);
								// Example: "NAMES utf8 COLLATE utf8_bin" gives value
								// "utf8.utf8_bin". The token after the charset is consumed only
								// when it is COLLATE.
								string charset = tokens.y().Y;
								matches = !tokens.i() && dmr.u(tokens.V().Y, "COLLATE");
								if (matches)
								{
									tokens.y();
									SQ.E(this, tokens);
									string collation = tokens.y().Y;
									value = charset + "." + collation;
								}
								else
								{
									value = charset;
								}
							}
							else
							{
								matches = dmr.u(token, "TRANSACTION");
								if (matches)
								{
									// TRANSACTION consumes every remaining token and stores an
									// empty value, so the tokens.i() check after the Add calls
									// then leaves the loop.
									isSpecial = true;
									name = "TRANSACTION";
									value = "";
									while (!tokens.i())
									{
										tokens.y();
									}
								}
								else
								{
									matches = dmr.u(token, "ONE_SHOT");
									if (matches)
									{
										isSpecial = true;
									}
									else
									{
										name = token;
									}
								}
							}
						}
					}
				}
				// In the generic form, a token equal to "=" must follow the name, and the token
				// after it becomes the value exactly as written.
				bool check = !isSpecial;
				if (check)
				{
					SQ.E(this, tokens);
					string assignment = tokens.y().Y;
					check = (assignment == null);
					if (check)
					{
						ResourceMessages.CreateError("sqlSyntaxException", "Syntax error.", new object[0]);
					}
					check = !assignment.Equals("=");
					if (check)
					{
						ResourceMessages.CreateError("sqlSyntaxException", "Syntax error.", new object[0]);
					}
					SQ.E(this, tokens);
					value = tokens.y().Y;
				}
				check = (name == null || value == null);
				if (check)
				{
					ResourceMessages.CreateError("sqlSyntaxException", "Syntax error.", new object[0]);
				}
				scopeList.Add(scope);
				nameList.Add(name);
				valueList.Add(value);
				// Parsing stops when tokens.i() is true, or when tokens.V() gives any text other
				// than ",". Only a "," leads to the y() calls that move on to the next assignment.
				check = tokens.i();
				if (check)
				{
					break;
				}
				SQ.E(this, tokens);
				string separator = tokens.V().Y;
				check = !separator.Equals(",");
				if (check)
				{
					break;
				}
				tokens.y();
				SQ.E(this, tokens);
				token = tokens.y().Y;
			}
			this.count = nameList.V();
			this.scopes = new string[this.count];
			this.names = new string[this.count];
			this.values = new string[this.count];
			for (int j = 0; j < this.count; j++)
			{
				this.scopes[j] = (string)scopeList.W(j);
				this.names[j] = (string)nameList.W(j);
				this.values[j] = (string)valueList.W(j);
			}
		}

		public override object IP()
		{
			SetStatement copy = new SetStatement();
			copy.IL(this);
			return copy;
		}

		protected override void IL(Gv source)
		{
			base.IL(source);
			SetStatement other = (SetStatement)source;
			// Only the array references are copied, so the clone and the source share the same
			// scopes, names and values arrays.
			this.scopes = other.scopes;
			this.names = other.names;
			this.values = other.values;
			this.count = other.count;
		}

		public int GetCount()
		{
			return this.count;
		}

		/// <summary>
		/// Valid indexes run from 0 to GetCount() - 1. Any other index throws
		/// IndexOutOfRangeException from the array access.
		/// </summary>
		public string GetScope(int index)
		{
			return this.scopes[index];
		}

		public string GetName(int index)
		{
			return this.names[index];
		}

		public string GetValue(int index)
		{
			return this.values[index];
		}

		public override void Ae(fT context)
		{
		}

		/// <summary>
		/// An entry is null when no scope was given, "@" for a single-@ name, or otherwise an
		/// upper-cased keyword or @@ prefix.
		/// </summary>
		private string[] scopes;

		private string[] names;

		private string[] values;

		private int count;

		private static string[] ScopeKeywords = new string[]
		{
			"GLOBAL",
			"SESSION",
			"LOCAL"
		};
	}
}
