/*
 * Parses USE followed by one database name, which GetDatabaseName exposes. IP clones the statement
 * through IL.
 */
namespace syleto
{
	internal sealed class UseStatement : Gv
	{
		public UseStatement(QS tokens, Xu factory) : base(factory)
		{
			tokens.C("USE");
			SQ.E(this, tokens);
			this.databaseName = tokens.y().Y;
			// After the name is taken, the name must be non-null and tokens.i() must already be
			// true. Otherwise a syntax error is thrown.
			bool invalid = !tokens.i() || this.databaseName == null;
			if (invalid)
			{
				throw ResourceMessages.CreateError("sqlSyntaxException", "Syntax error.", new object[0]);
			}
		}

		private UseStatement() : base(null)
		{
		}

		public string GetDatabaseName()
		{
			return this.databaseName;
		}

		public override void Ae(fT context)
		{
		}

		public override object IP()
		{
			UseStatement copy = new UseStatement();
			copy.IL(this);
			return copy;
		}

		protected override void IL(Gv source)
		{
			base.IL(source);
			UseStatement other = (UseStatement)source;
			this.databaseName = other.databaseName;
		}

		private string databaseName;
	}
}
