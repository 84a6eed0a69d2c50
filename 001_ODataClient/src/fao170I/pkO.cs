/*
 * Wraps one child node, set through gY, and forwards most queries and visits to it, while the
 * results of tF and tc pass through the abstract Ec and Ei hooks that subclasses define.
 */
namespace fao170I
{
	internal abstract class pkO : pqh
	{
		private pqv inner;

		private pqX<pqv> children;

		protected abstract pqE Ec(pqE value);
		protected abstract pqE Ei(pqE value);

		protected pkO(string name, pqa kind) : base(name, kind)
		{
		}

		public override void gY(pqv previous, pqv node)
		{
			this.inner = node;
			// Clearing the cache makes the next EW call rebuild it around the new node.
			this.children = null;
		}

		public override pqX<pqv> EW()
		{
			pqX<pqv> result;
			bool flag = this.children == null;
			if (flag)
			{
				// With no inner node nothing is cached, so EW returns null and checks again next
				// call.
				flag = this.inner != null;
				if (flag)
				{
					this.children = new pqX<pqv>();
					this.children.Add(this.inner);
				}
				result = this.children;
			}
			else
			{
				result = this.children;
			}
			return result;
		}

		public override bool EA()
		{
			// Assumes gY has already set inner.
			bool result = this.inner.EA();
			return result;
		}

		public override string Lb()
		{
			string result = this.inner.Lb();
			return result;
		}

		public override void tj(pkl visitor)
		{
			this.inner.tj(visitor);
		}

		public override pqE tF(pqJ context)
		{
			pqE result = this.Ec(this.inner.tF(context));
			return result;
		}

		public override pqE tc(pqJ context)
		{
			pqE result = this.Ei(this.inner.tc(context));
			return result;
		}
	}
}
