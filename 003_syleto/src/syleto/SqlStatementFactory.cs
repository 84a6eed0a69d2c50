/*
 * Picks the statement class for a token stream from its first token and hands out one shared
 * factory through GetInstance. LM tests, in this order: an @-prefix, SHOW, DESCRIBE/DESC/EXPLAIN,
 * SET, USE, HELP and "!"-prefixed symbol tokens, then falls back to TransactionStatement.
 */
using System;

namespace syleto
{
	internal class SqlStatementFactory : Xu
	{
		public static Xu GetInstance()
		{
			// The instance is created on the first call and returned unchanged on every later
			// call.
			bool missing = SqlStatementFactory.instance == null;
			Xu result;
			if (missing)
			{
				SqlStatementFactory.instance = new SqlStatementFactory();
			}
			result = SqlStatementFactory.instance;
			return result;
		}

		public override Gv LM(QS a)
		{
			Gv statement = null;
			QQ token = a.V();
			bool matches = token.Y.StartsWith("@");
			if (matches)
			{
				statement = new LGW(a, this);
			}
			else
			{
				matches = token.Equals("SHOW");
				if (matches)
				{
					statement = new LGb(a, this);
				}
				else
				{
					matches = (token.Equals("DESCRIBE") || token.Equals("DESC") || token.Equals("EXPLAIN"));
					if (matches)
					{
						statement = new DescribeStatement(a, this);
					}
					else
					{
						matches = token.Equals("SET");
						if (matches)
						{
							statement = new SetStatement(a, this);
						}
						else
						{
							matches = token.Equals("USE");
							if (matches)
							{
								statement = new UseStatement(a, this);
							}
							else
							{
								matches = token.Equals("HELP");
								if (matches)
								{
									statement = new HelpStatement(a, this);
								}
								else
								{
									matches = this.IsCommand(token);
									if (matches)
									{
										// Only the token's text is kept; the token stream is not
										// passed on.
										statement = new CommandStatement(token.Y);
									}
									else
									{
										// Only this branch catches exceptions.
										// TransactionStatement throws for any keyword other than
										// LOCK, COMMIT, ROLLBACK or UNLOCK, so input that matches
										// nothing makes LM return null. Exceptions from the other
										// constructors, such as UseStatement's syntax error, reach
										// the caller.
										try
										{
											statement = new TransactionStatement(a, this);
										}
										catch (Exception)
										{
											Gv result = null;
											return result;
										}
									}
								}
							}
						}
					}
				}
			}

			return statement;
		}

		private bool IsCommand(QQ token)
		{
			return token.a == SW.Symbol && token.Y.StartsWith("!");
		}

		public SqlStatementFactory()
		{
		}

		private static SqlStatementFactory instance = null;
	}
}
