namespace syleto
{
    /// <summary>
    /// Walks a catalog query (LU) to sort its parts into those the catalog connection reads itself
    /// and the restriction left to the engine. Aj visits the SELECT, Aq each condition of its
    /// WHERE (an AND is split into its sides, anything else goes to AA); Ar, AL and Aw take a
    /// table prefix, a table and a variable. A visitor returns true for a part it accepts.
    /// </summary>
    internal abstract class Xm
    {
        public XG LU(CT catalog)
        {
            Qy query = catalog.W();
            QE select = query == null ? null : query.d();
            if (select == null)
            {
                return null;
            }
            return this.Aj(select);
        }

        protected internal virtual XG Aj(QE expr)
        {
            HL condition = expr.Ik();
            if (condition != null)
            {
                this.Aq(condition);
            }
            return null;
        }

        protected internal virtual bool Aq(Gp expr)
        {
            Hi combination = expr as Hi;
            if (combination != null && combination.W() == (int)Hp.And)
            {
                bool left = this.Aq(combination.i());
                bool right = this.Aq(combination.E());
                return left && right;
            }
            return this.AA(expr);
        }

        protected internal virtual bool AA(Gp expr)
        {
            return true;
        }

        protected internal virtual bool Ar(HL prefix)
        {
            return true;
        }

        protected internal virtual bool AL(Qi tableAtom)
        {
            return true;
        }

        protected internal virtual bool Aw(HJ variable)
        {
            return true;
        }
    }
}
