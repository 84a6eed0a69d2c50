/*
 * Resolves the statement's database name through the session and fails with code 20 when no such
 * database is found. Otherwise it builds a result set with b and writes it with a.
 */
using SQLBroker;
namespace syleto {
    using System;

    internal sealed class LCu
            : LSX {

        public LCu() {
        }

        public override void rj(LSE session, Qy statement, object[] arguments) {
            try {
                LSp resultSet = null;
                string databaseName = session.IM(statement, false);
                LvL database = session.sZ(databaseName);
                bool exists = !(database == null);
                if (!exists) {
                    int errorCode = 20;
                    string format = "The database '{0}' doesn't exist.";
                    object[] formatArguments = new object[1];
                    formatArguments[0] = databaseName;
                    throw new CodedReason(errorCode, ib.dr(format, formatArguments));
                }
                resultSet = this.b(session, statement, 0, database, null);
                a(session, resultSet, 0, true);
            } catch (System.Exception ex) {
                throw new CodedReason(20, dHQ.R(ex));
            }
        }
    }
}
