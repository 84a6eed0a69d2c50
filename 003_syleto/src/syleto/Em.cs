/*
 * Passes the W() target of the B.iY() statement to vH.J with false unless ib.TO rejects it, then
 * returns mH(0).
 */
namespace syleto
{
	internal sealed class Em : fv
	{
		protected internal override void Lo()
		{
		}
		protected internal Nv rP(Nv value)
		{
			Nv result = value;
			return result;
		}
		protected internal override Nv LP()
		{
			Hr statement = B.iY();
			string target = statement.W();
			bool flag = !ib.TO(target);
			if (flag)
			{
				vH.J(target, false);
			}
			Nv result = new mH(0);
			return result;
		}
	}
}
