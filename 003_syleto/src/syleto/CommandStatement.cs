/*
 * Holds the text of a command token, which SqlStatementFactory passes in for tokens whose kind is
 * SW.Symbol and whose text starts with "!". Ae does nothing, and IP clones the statement through
 * IL.
 */
namespace syleto
{
	internal sealed class CommandStatement : Gv
	{
		public CommandStatement(string command) : base(null)
		{
			this.command = command;
		}

		private CommandStatement() : base(null)
		{
		}

		public override void Ae(fT context)
		{
		}

		public override object IP()
		{
			CommandStatement copy = new CommandStatement();
			copy.IL(this);
			return copy;
		}

		protected override void IL(Gv source)
		{
			base.IL(source);
			CommandStatement other = (CommandStatement)source;
			this.command = other.command;
		}

		private string command;
	}
}
