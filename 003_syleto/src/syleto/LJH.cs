/*
 * Abstract base that keeps LJd providers by name in T. J calls PL on every stored provider and
 * then empties the map, so later lookups start from nothing.
 */
namespace syleto
{
	internal abstract class LJH
	{
		protected readonly dNk<string, LJd> T;

		protected readonly string j;

		protected readonly string placeholderUnused;

		protected readonly LvL R;

		public abstract LJd Mq(string name);

		protected LJH(string name, LvL owner)
		{
			this.T = new dNk<string, LJd>();
			this.j = name;
			this.R = owner;
		}

		public void J()
		{
			dmf enumerator = this.T.C();
			while (enumerator.Uo())
			{
				object key = enumerator.UU();
				LJd provider = this.T.W((string)key);
				provider.PL();
			}
			this.T.Clear();
		}
	}
}
