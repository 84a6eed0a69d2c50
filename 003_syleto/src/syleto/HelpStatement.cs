/*
 * SqlStatementFactory builds this statement for HELP. The constructor calls tokens.y() until
 * tokens.i() is true and keeps nothing from the tokens. Ae does nothing, and IP clones the
 * statement through IL.
 */
namespace syleto
{
	internal sealed class HelpStatement : Gv
	{
		public HelpStatement(QS tokens, Xu factory) : base(factory)
		{
			while (!tokens.i())
			{
				tokens.y();
			}
		}

		private HelpStatement() : base(null)
		{
		}

		public override void Ae(fT context)
		{
		}

		public override object IP()
		{
			HelpStatement copy = new HelpStatement();
			copy.IL(this);
			return copy;
		}

		protected override void IL(Gv source)
		{
			base.IL(source);
		}
	}
}
