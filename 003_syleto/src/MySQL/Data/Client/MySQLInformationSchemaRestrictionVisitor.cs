using syleto;

namespace MySQL.Data.Client
{
	/// <summary>
	/// Collects the parts of a catalog query that must be handled locally into a restriction.
	/// </summary>
	internal sealed class MySQLInformationSchemaRestrictionVisitor : Xm
	{
		#region Protected
		protected internal override XG Aj(QE expr)
		{
			base.Aj(expr);
			return restriction;
		}
		/// <summary>
		/// A comparison on TABLE_SCHEMA or TABLE_NAME is accepted because InnerConnection.X reads
		/// those values from the WHERE expression. Any other comparison is added to the
		/// restriction.
		/// </summary>
		protected internal override bool Aq(Gp expr)
		{
			Hy nameExpr = expr as Hy;

			if (nameExpr != null)
			{
				if (nameExpr.i() is GO)
				{
					string sName = (nameExpr.i() as GO).V();
					if (ib.dk(sName, "TABLE_SCHEMA") || ib.dk(sName, "TABLE_NAME"))
						return true;  // Restriction required for these values
				}
				restriction.Av().Add(expr);

				return false;
			}

			return base.Aq(expr);
		}
		protected internal override bool AA(Gp expr)
		{
			restriction.Av().Add(expr);
			return false;
		}
		/// <summary>
		/// A null prefix means the query names no table, so it is accepted. Any other prefix is
		/// added to the restriction.
		/// </summary>
		protected internal override bool Ar(HL prefix)
		{
			// No table specified?
			if (null == prefix)
				return true;

			restriction.Av().Add(prefix);
			return false;
		}
		protected internal override bool AL(Qi tableAtom)
		{
			restriction.Av().Add(tableAtom);
			return false;
		}
		protected internal override bool Aw(HJ variable)
		{
			restriction.Av().Add(variable);
			return false;
		}
        #endregion Protected

		private LHd restriction = new LHd();

		public MySQLInformationSchemaRestrictionVisitor()
		{
		}
    }
}
