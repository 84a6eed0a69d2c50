/*
 * Holds one scope of named variables as LCf entries that callers can declare, assign and look up.
 * Declaring and assigning both use the same linear name search in a, so a name matches whatever
 * LCf.p accepts.
 */
using SQLBroker;
namespace syleto {

    internal class LCE {

        private diu<LCf> variables;

        public LCE() {
            variables = new diu<LCf>();
        }

        /// <summary>
        /// Declaring a name that a already finds throws code 15, so a scope never holds two
        /// matching entries. The new variable starts with no value.
        /// </summary>
        public void u(string name, LSN type) {
            LCf variable = a(name);
            bool isNew = variable == null;
            if (!isNew) {
                throw new CodedReason(15, CommonResource.VariableAlreadyDeclared(name));
            }
            variable = new LCf(name, type);
            variables.Add(variable);
        }

        /// <summary>
        /// Assigning to an undeclared name throws code 15 instead of creating the variable.
        /// </summary>
        public void C(string name, object value) {
            LCf variable = a(name);
            bool exists = !(variable == null);
            if (!exists) {
                throw new CodedReason(15, CommonResource.VariableNotFound(name));
            }
            variable.H(value);
        }

        /// <summary>
        /// Returns the first entry whose p accepts the name, or null once the whole list has been
        /// walked.
        /// </summary>
        public LCf a(string name) {
            dmv<LCf> iterator = variables.x();
            try {
                while (iterator.MoveNext()) {
                    LCf variable = iterator.Current;
                    if (variable.p(name)) {
                        return variable;
                    }
                }
            } finally {
                if (iterator != null) {
                    ((System.IDisposable) iterator).Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the field itself, so callers see later additions made through u.
        /// </summary>
        public diu<LCf> W() {
            diu<LCf> result = variables;
            return result;
        }
    }
}
