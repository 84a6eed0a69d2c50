/*
 * SqlStatementFactory builds this statement for DESCRIBE, DESC and EXPLAIN. The constructor takes
 * tokens, keeps one token's text in ara and checks that text with ib.TO. Ae does nothing, and IP
 * clones the statement through IL.
 */
namespace syleto
{
	internal sealed class DescribeStatement : Gv
	{
		public DescribeStatement(QS tokens, Xu factory) : base(factory)
		{
			tokens.y();
			SQ.E(this, tokens);
			this.ara = tokens.y().Y;
			bool invalid = ib.TO(this.ara);
			if (invalid)
			{
				ResourceMessages.CreateError("sqlSyntaxException", "Syntax error.", new object[0]);
			}
		}

		private DescribeStatement() : base(null)
		{
		}

		public override void Ae(fT context)
		{
		}

		public override object IP()
		{
			DescribeStatement copy = new DescribeStatement();
			copy.IL(this);
			return copy;
		}

		protected override void IL(Gv source)
		{
			base.IL(source);
		}
	}
}
