/*
 * Rewrites a SQL syntax tree through SqlVisitor overrides. CONVERT calls become CAST calls with
 * explicit length and precision arguments, or are reduced to the value being converted. A MAX
 * third argument in a three-argument CAST becomes 4000. Column references and selects are rebuilt
 * to carry the table alias when one is given. Derived tables are handed to a second rewriter in
 * ReviseConvert mode, which drops the select attached to column references instead of re-aliasing
 * it. Nodes that match none of these cases fall through to the base visitor.
 */
using System.Collections.Generic;

namespace FileWriting
{
    class SqlTypeRewriter : SqlVisitor
    {
        /// <summary>
        /// Alias stamped onto rebuilt selects; when null, selects are reused or rebuilt with their
        /// own values.
        /// </summary>
        private string TableNameAlias;
        /// <summary>
        /// True only for the nested rewriter created for derived tables; the public constructor
        /// always passes false.
        /// </summary>
        private bool ReviseConvert;

        public SqlTypeRewriter(string TableNameAlias)
            : this(TableNameAlias, false)
        {
        }

        private SqlTypeRewriter(string TableNameAlias, bool ReviseConvert)
        {
            this.TableNameAlias = TableNameAlias;
            this.ReviseConvert = ReviseConvert;
        }

        protected override SqlNode Rewrite(SqlNode bucket)
        {
            if (bucket is SqlColumnReference)
            {
                // The inner expression is rewritten first. If it comes back as the same object and
                // no select is attached, the node is left to the base visitor.
                SqlExpression Replacement = this.Rewrite(bucket.IZ());
                if (bucket.Ie() != null)
                {

                    // In ReviseConvert mode the attached select is dropped. The reference keeps
                    // V(), R() when Yr() holds, and the rewritten expression.
                    if (ReviseConvert)
                    {
                        if (bucket.Yr())
                            return new SqlColumnReference(bucket.V(), bucket.R(), Replacement);
                        else
                            return new SqlColumnReference(bucket.V(), Replacement);
                    }

                    SqlSelect q = bucket.Ie();

                    SqlSelect newQ;
                    // With an alias, a new select is built from H() and l() under that alias;
                    // without one, the attached select is reused as is.
                    if (this.TableNameAlias != null)
                        newQ = new SqlSelect(null, this.TableNameAlias, q.H(), q.l());
                    else
                        newQ = q;

                    if (bucket.Yr())
                        return new SqlColumnReference(newQ, bucket.V(), bucket.R(), Replacement);
                    else
                        return new SqlColumnReference(newQ, bucket.V(), Replacement);
                }
                else if (!ReferenceEquals(Replacement, bucket.IZ()))
                {
                    if (bucket.Yr())
                        return new SqlColumnReference(bucket.V(), bucket.R(), Replacement);
                    else
                        return new SqlColumnReference(bucket.V(), Replacement);
                }
            }
            else if (bucket is SqlFunctionCall && ajc == l.IZ)
            {
                SqlFunctionCall funcCall = (SqlFunctionCall)bucket;
                // CONVERT(type, value, ...) becomes CAST(value, 'type', len, precision); any
                // arguments past the second are not carried over.
                if (MessageFormatter.dk(funcCall.V(), "CONVERT") && funcCall.d().d() >= 2)
                {
                    SqlExpressionList<SqlExpression> Parameters 
                        = funcCall.d();
                    SqlExpressionList<SqlExpression> Parameters2
                        = new SqlExpressionList<SqlExpression>();
                    string dataTp = ((SqlNode)Parameters.i(0)).V();
                    Parameters2.Add(Parameters.i(1));

                    Parameters2.Add(new SqlArgument(SqlTokenKind.char_string, dataTp));
                    // provide length
                    int len = -1;
                    SqlExpression param1 = Parameters.i(0);
                    if (param1 is SqlFunctionCall)
                    {
                        SqlExpressionList<SqlExpression> param1Parameters = (param1 as SqlFunctionCall).d();

                        if (param1Parameters.d() > 0)
                        {
                            SqlConstant param1Op = param1Parameters.i(0).Ih();
                            if (param1Op != null && SqlTokenKind.MULTIPLY != param1Op.b())
                            {
                                len = param1Op.d(0);
                            }
                        }
                    }

                    int precision = -1;
                    // For example, a float or real type with len 10 gets precision 7 and len 30
                    // gets 15; len 0 or -1 leaves precision at -1.
                    if (MessageFormatter.dk("float",dataTp) || MessageFormatter.dk("real",dataTp))
                    {
                        if (len >= 1 && len <= 24)
                            precision = 7;
                        else if (len >= 25)
                            precision = 15;
                    }

                    // Both values are written as number constants, so a missing length or
                    // precision appears as "-1".
                    Parameters2.Add(new SqlArgument(new SqlConstant(SqlTokenKind.Number, len + "")));
                    Parameters2.Add(new SqlArgument(new SqlConstant(SqlTokenKind.Number, precision + "")));
                    return new SqlFunctionCall("CAST", bucket.R(), Parameters2);
                }
                else if (MessageFormatter.dk(funcCall.V(), "CAST") && funcCall.d().d() == 3)
                {
                    SqlExpression param3 = funcCall.d().i(2);
                    if (param3 is SqlColumnReference)
                    {
                        SqlColumnReference param3Column = (SqlColumnReference)param3;
                        // The MAX argument is swapped for 4000 in place in the existing argument
                        // list. The same node is returned, so the base visitor does not visit its
                        // children.
                        if (MessageFormatter.dk("MAX", param3Column.V()))
                        {
                            funcCall.d().Remove(param3);
                            funcCall.d().Add(new SqlArgument(SqlTokenKind.Number, "4000"));
                            return funcCall;
                        }
                    }
                }
            }
            return base.Rewrite(bucket);
        }


        protected override SqlSelect Rewrite(SqlSelect select)
        {
            // With no T() clause, an aliased select is rebuilt with the alias and a null in the
            // clause position.
            if (select.T() == null)
            {
                if (this.TableNameAlias == null)
                    return base.Rewrite(select);
                else
                    return new SqlSelect(null, this.TableNameAlias,
                        select.H(), select.l(), select.p(), select.d(), null, select.W());
            }
            SqlClause clause = select.T();

            // A derived table that SqlUtil.H rejects is walked by a nested ReviseConvert rewriter
            // through a temporary SqlTableSource. tableSource.d() then fills the clause position
            // of the rebuilt select, named by the alias or else by select.b().
            if (clause is SqlDerivedTable && !SqlUtil.H((SqlDerivedTable)clause))
            {
                SqlTypeRewriter rewriter = new SqlTypeRewriter(this.TableNameAlias, true);
                SqlTableSource tableSource = new SqlTableSource(null, (SqlSourceItem)clause, SqlSourceKind.Derived);
                rewriter.W(tableSource);
                if (this.TableNameAlias != null)
                    return new SqlSelect(null, this.TableNameAlias, select.H(), select.l(), select.p(), select.d(), tableSource.d(), select.W());
                else
                    return new SqlSelect(null, select.b(), select.H(), select.l(), select.p(), select.d(), tableSource.d(), select.W());
            }

            return base.Rewrite(select);
        }


        protected override SqlExpression Rewrite(SqlExpression expression)
        {
            if (expression is SqlFunctionCall)
            {
                SqlFunctionCall funcCall = (SqlFunctionCall)expression;
                // In this overload, CONVERT with at least two arguments is replaced by its second
                // argument alone, dropping the conversion. That argument is returned without
                // passing through base.Rewrite.
                if (MessageFormatter.dk(funcCall.V(), "CONVERT") && funcCall.d().d() >= 2)
                {
                    SqlExpression param1 = funcCall.d().i(1);
                    return param1;
                }
            }
            return base.Rewrite(expression);
        }

    }
}
