/*
 * Clears the static ff.akp and gives the cache a new fA when statement.W() is true, then returns
 * mH(0).
 */
namespace syleto
{
	internal sealed class EG : fv
	{
		protected internal override Nv LP()
		{
			QX statement = B.ip();
			ff cache = this.i.kR();
			bool flag = statement.W();
			if (flag)
			{
				ff.akp.Clear();
				cache.a = new fA();
			}
			Nv result = new mH(0);
			return result;
		}
	}
}
