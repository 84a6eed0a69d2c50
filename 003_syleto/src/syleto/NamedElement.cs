/*
 * Wraps a single name, passing it to the base constructor twice and keeping it for IP, which
 * builds a fresh instance and then calls IA on it.
 */
using syleto;

namespace syleto
{
	internal class NamedElement : GO, GN
	{
		private readonly string name;

		public NamedElement(string name) : base(name, name)
		{
			this.name = name;
		}

		public override object IP()
		{
			NamedElement copy = new NamedElement(this.name);
			copy.IA(this);
			return copy;
		}

		public override bool Equals(string other)
		{
			return !ib.TO(other) && dmr.u(other, this.V());
		}

		public override bool IB()
		{
			return false;
		}

		public override Sy Ih()
		{
			return null;
		}
	}
}
