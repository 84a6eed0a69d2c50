/*
 * Holds one QE in a Gp subclass, answers false from IB and Sy.l() from Ih, and copies itself by
 * copying that QE.
 */
namespace syleto
{
	internal sealed class Qm : Gp
	{
		private readonly QE referenced;

		public Qm(QE reference)
		{
			referenced = reference;
		}

		public QE a()
		{
			QE result = referenced;
			return result;
		}

		public override bool IB()
		{
			bool result = false;
			return result;
		}

		public override Sy Ih()
		{
			Sy result = Sy.l();
			return result;
		}

		public override object IP()
		{
			// The cast throws if the QE's IP returns anything else.
			object result = new Qm((QE)this.referenced.IP());
			return result;
		}

		protected override void IA(Gp other)
		{
		}
	}
}
