namespace syleto
{
    /// <summary>
    /// An UPDATE of a table; it needs the update permission (2).
    /// </summary>
    internal sealed class QJ : Gv
    {
        public QJ(QS tokens, Xu factory) : base(factory)
        {
            tokens.C("UPDATE");
            while (tokens.V().Equals("LOW_PRIORITY") || tokens.V().Equals("IGNORE"))
            {
                tokens.y();
            }
            this.ReadTable(tokens);
        }

        // the WHERE of an UPDATE built in code
        private HL condition;

        private QJ() : base(null)
        {
        }

        // an UPDATE built in code: its columns with their values (HH, AZ), its table (Ir) and its
        // condition (Ij)
        public QJ(Xu factory) : base(factory)
        {
        }

        public void Ij(HL where)
        {
            this.condition = where;
            this.Write();
        }

        public override HL Ik()
        {
            return this.condition;
        }

        // the text of a statement built in code
        protected override void Write()
        {
            if (this.table == null)
            {
                return;
            }
            System.Collections.Generic.List<string> assignments = new System.Collections.Generic.List<string>();
            foreach (GO item in this.items)
            {
                assignments.Add(item.V() + " = " + ((Sf)((HH)item).Value()).R());
            }
            this.Text = "UPDATE " + this.table.H() + " SET " + string.Join(", ", assignments) + (this.condition == null ? "" : " WHERE " + Condition(this.condition));
        }

        private static string Condition(Gp condition)
        {
            Hi combination = condition as Hi;
            if (combination != null)
            {
                return "(" + Condition(combination.i()) + (combination.W() == (int)Hp.And ? " AND " : " OR ") + Condition(combination.E()) + ")";
            }
            Hy comparison = (Hy)condition;
            string[] operators = { "", "=", "LIKE", "<>", ">", ">=", "<", "<=" };
            return comparison.W() + " " + operators[comparison.d()] + " " + ((Sf)comparison.E()).R();
        }

        public override void Ae(fT context)
        {
        }

        public override object IP()
        {
            QJ copy = new QJ();
            copy.IL(this);
            return copy;
        }

        protected override void IL(Gv source)
        {
            base.IL(source);
            this.condition = ((QJ)source).condition;
        }
    }
}
