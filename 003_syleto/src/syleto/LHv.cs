namespace syleto {

    /// <summary>
    /// The statement factory of the TDS service (TdsServer.L): SET and DECLARE take their SQL Server
    /// forms (LHO, LHu), USE picks the database; every other statement is left to the common
    /// parser.
    /// </summary>
    internal sealed class LHv : Xu {

        public override Gv LM(QS a) {
            QQ token = a.V();
            if (token.Equals("SET")) {
                return new LHO(a, this);
            }
            if (token.Equals("DECLARE")) {
                return new LHu(a, this);
            }
            if (token.Equals("USE")) {
                return new UseStatement(a, this);
            }
            return null;
        }
    }
}
