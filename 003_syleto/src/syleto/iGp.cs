namespace syleto
{
    /// <summary>
    /// Checks a query before a data source runs it: only SELECT, INSERT, UPDATE, DELETE, CALL and
    /// stored procedures named alone are forwarded.
    /// </summary>
    internal class iGp
    {
        public void W(Qy query)
        {
            Gv statement = query.E();
            bool forwarded = statement == null ? query.J() == Sb.G
                : (statement is Qb || statement is HC || statement is QJ || statement is Hb || statement is GQ);
            if (!forwarded)
            {
                throw ResourceMessages.CreateError("sqlSyntaxException", "The SQL statement '{0}' is not supported.", query.p());
            }
        }
    }
}
