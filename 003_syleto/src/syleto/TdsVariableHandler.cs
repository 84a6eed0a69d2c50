/*
 * Runs statements that work on session variables and options instead of tables. rj sends
 * declarations to the local scope context.t. Assignments go either to a variable or to an option
 * in context.dcf, depending on assignment.W(). Selects without a source become a one-row result
 * built from variable values, constants or evaluated expressions. FindVariable picks the scope by
 * name prefix, and failures surface as CodedReason errors.
 */
using SQLBroker;
namespace syleto {
    using System;

    internal sealed class TdsVariableHandler
            : LSX {

        private LCi context;

        public TdsVariableHandler(LCi sessionContext) {
            context = sessionContext;
        }

        public override void rj(LSE session, Qy query, object[] arguments) {
            Gv statement = query.E();
            LHO assignment;
            bool other = !(statement is LHu);
            if (!other) {
                DeclareVariable(session, (LHu) statement);
            } else {
                other = !(statement is LHO);
                if (!other) {
                    assignment = (LHO) statement;
                    // When W() is true the statement assigns a variable; otherwise it is handled
                    // as an option setting.
                    other = !assignment.W();
                    if (!other) {
                        this.AssignVariable(session, assignment);
                    } else {
                        SetOption(session, assignment);
                    }
                } else {
                    other = !(statement is Qb);
                    if (!other) {
                        this.SelectVariables(session, (Qb) statement);
                    } else {
                        // Any other statement type throws code 16 built from query.p().
                        throw new CodedReason(16, CommonResource.StatementNotSupported(query.p()));
                    }
                }
            }
        }

        /// <summary>
        /// The type comes from LSN.a of the declared type. A duplicate name in context.t throws
        /// from LCE.u.
        /// </summary>
        private void DeclareVariable(LSE session, LHu declaration) {
            LSN type = LSN.a(declaration.d);
            context.t.u(declaration.k, type);
        }

        /// <summary>
        /// The status returned by LCy.d goes into an LHC.b entry tagged with context.dce. That
        /// entry is sent at once through qe with type 4 and status 3.
        /// </summary>
        private void SetOption(LSE session, LHO assignment) {
            short status = context.dcf.d(assignment.V, assignment.R);
            LQd buffer = new LQd();
            LHC.b(buffer, context.dce, (short) 0, status, 0L);
            session.qe(4, buffer.y(), 3);
        }

        /// <summary>
        /// Evaluates the right-hand side by wrapping it in a select with no source and running it
        /// against the database named by context.s. Column 0 of the first row is stored in the
        /// variable named by Y, which must already be declared. Every failure becomes code 16.
        /// </summary>
        private void AssignVariable(LSE session, LHO assignment) {
            try {
                LvL database = session.sZ(context.s);
                GC<GO> columns = new GC<GO>();
                columns.Add((Hm) assignment.q);
                Qb select = new Qb((Xu) null);
                select.AZ(columns);
                Nv reader = database.qs(new Qy((Gv) select), new CQ(), 0);
                reader.rM();
                object value = reader.rY(0);
                context.t.C(assignment.Y, value);
            } catch (Exception ex) {
                throw new CodedReason(16, dHQ.R(ex));
            }
        }

        private void SelectVariables(LSE session, Qb select) {
            bool hasSource = !(select.It() == null);
            if (!hasSource) {
                // Each select column adds one column of metadata and one value in a single row, in
                // select order. A column that resolves to nothing throws VariableNotFound with
                // code 16.
                LSC[] columns = new LSC[select.Iv().d()];
                dmL rows = new dmL();
                dmL row = new dmL();
                int index = 0;
                dmv<GO> iterator = select.Iv().C();
                try {
                    while (iterator.MoveNext()) {
                        GO column = iterator.Current;
                        LCf variable = ResolveColumn(session, select, column);
                        if (variable != null) {
                            LSN type = variable.g();
                            columns[index++] = LCG.P(column.R(), type.daf, (int) type.e, type.U, type.i, false, false, false);
                            row.Add(variable.b());
                        } else {
                            throw new CodedReason(16, CommonResource.VariableNotFound(column.V()));
                        }
                    }
                } finally {
                    if (iterator != null) {
                        ((System.IDisposable) iterator).Dispose();
                    }
                }
                rows.Add((object) row);
                dmL metadata = LCG.V(columns, select);
                LSO resultSet = new LSO(metadata, rows);
                // The one-row result is written with code 193 through the inherited a.
                a(session, resultSet, 193, false);
            }
        }

        /// <summary>
        /// An expression is first tried as a direct variable name. Failing that, it is evaluated
        /// with every local variable in context.t bound by name to its value as an
        /// invariant-culture string. An int result is typed LSN.t and any other result LSN.hh.
        /// Evaluation failures become code 0.
        /// </summary>
        private LCf ResolveColumn(LSE session, Gv statement, GO column) {
            LCf variable;
            if (column is Hm) {
                Hm expression = (Hm) column;
                variable = FindVariable(column.V());
                if (variable != null) {
                    return variable;
                }
                try {
                    NZ evaluationContext = new yk(null);
                    Xy evaluator = Xy.P(evaluationContext, statement, expression, statement.O(), null, null);
                    duL values = mk.S();
                    diu<LCf> localVariables = context.t.W();
                    dmv<LCf> iterator = localVariables.x();
                    try {
                        while (iterator.MoveNext()) {
                            LCf local = iterator.Current;
                            values.Ar(local.W(), ib.p(Convert.ToString(local.b(), System.Globalization.CultureInfo.InvariantCulture), ""));
                        }
                    } finally {
                        if (iterator != null) {
                            ((System.IDisposable) iterator).Dispose();
                        }
                    }
                    object value = evaluator.Lo(values);
                    LSN type;
                    if (value is int) {
                        type = LSN.t;
                    } else {
                        type = LSN.hh;
                    }
                    variable = new LCf(expression.R(), type);
                    variable.H(value);
                } catch (Exception ex) {
                    throw new CodedReason(0, ib.jW(ex));
                }
                return variable;
            }
            // Integer constants are typed LSN.t, and a failure while reading one leaves the value
            // null. Other constants become LSN.hh values taken from E("").
            if (column is HA) {
                Sy constant = column.Yq().Ih();
                if (constant.b() == SE.Integer) {
                    variable = new LCf(column.R(), LSN.t);
                    try {
                        variable.H(constant.d(0));
                    } catch (Exception) {
                    }
                } else {
                    variable = new LCf(column.R(), LSN.hh);
                    variable.H(constant.E(""));
                }
                return variable;
            }
            // Other columns are looked up by name only.
            return FindVariable(column.V());
        }

        private LCf FindVariable(string name) {
            LCf variable;
            bool hasName = !(name == null);
            if (!hasName) {
                variable = null;
            } else {
                hasName = !name.StartsWith("@@");
                if (!hasName) {
                    variable = context.dcg.a(name);
                } else {
                    hasName = !name.StartsWith("@");
                    if (!hasName) {
                        variable = context.t.a(name);
                    } else {
                        variable = context.dcf.O(name);
                    }
                }
            }
            return variable;
        }
    }
}
