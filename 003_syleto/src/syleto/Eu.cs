/*
 * Lo does nothing, rP returns its argument unchanged, and LP returns mH(0).
 */
namespace syleto
{
	internal sealed class Eu : fv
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
			Nv result = new mH(0);
			return result;
		}
	}
}
