/*
 * Produces an empty row set on every Pr call; PL has nothing to clear.
 */
namespace syleto
{
	internal sealed class LJA:LJd
	{
		public LJA(LvL owner, CA[] columns) : base(owner, columns)
		{
		}

		public override Nv Pr()
		{
			return new LJC(this.ddg, new diu<duL>(), Ai.q);
		}

		public override void PL()
		{
		}
	}
}
