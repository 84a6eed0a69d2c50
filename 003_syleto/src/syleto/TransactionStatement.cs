/*
 * Accepts a statement only when the token from tokens.g() equals LOCK, COMMIT, ROLLBACK or UNLOCK.
 * Otherwise it throws an unrecognized-keyword error carrying the token text, and
 * SqlStatementFactory turns that throw into a null result.
 */
using System;

namespace syleto
{
	internal sealed class TransactionStatement : Gv
	{
		public TransactionStatement(QS tokens, Xu factory) : base(factory)
		{
			QQ token = tokens.g();
			bool matches = token.Equals("LOCK");
			if (!matches)
			{
				matches = token.Equals("COMMIT");
				if (!matches)
				{
					matches = token.Equals("ROLLBACK");
					if (!matches)
					{
						matches = token.Equals("UNLOCK");
						if (!matches)
						{
							throw ResourceMessages.CreateError("Macro", "Unrecognized keyword: '{0}'.", new object[]
							{
								token.Y
							});
						}
					}
				}
			}
		}

		private TransactionStatement() : base(null)
		{
		}

		public override object IP()
		{
			TransactionStatement copy = new TransactionStatement();
			copy.IL(this);
			return copy;
		}

		protected override void IL(Gv source)
		{
			base.IL(source);
			TransactionStatement other = (TransactionStatement)source;
			// The clone shares the source's targets array rather than getting its own copy.
			this.target = other.target;
			this.targets = other.targets;
		}

		public override void Ae(fT context)
		{
		}

		private string target;

		private string[] targets;
	}
}
