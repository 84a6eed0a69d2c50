namespace syleto {

    /// <summary>
    /// Evaluates a function call of a statement with the functions registered in XX. Lo gives its
    /// value; values holds the variables visible to the call.
    /// </summary>
    internal sealed class Xy {

        private NZ context;

        private Gv statement;

        private Hm call;

        private string source;

        private Xy(NZ evaluationContext, Gv owner, Hm expression, string text) {
            context = evaluationContext;
            statement = owner;
            call = expression;
            source = text;
        }

        public static Xy P(NZ evaluationContext, Gv owner, Hm expression, string text, object first, object second) {
            return new Xy(evaluationContext, owner, expression, text);
        }

        /// <summary>
        /// Calls the registered function with the call as its first argument; an unknown function
        /// is an error.
        /// </summary>
        public object Lo(duL values) {
            yb function = XX.C(call.V()) as yb;
            if (function == null) {
                throw new SQLBroker.CodedReason(16, CommonResource.FunctionNotSupported(call.V()));
            }
            return function.rG(new object[] { call, values });
        }
    }
}
