namespace syleto {

    /// <summary>
    /// A SQL function computed in the broker: its group, how many parameters it has and how many
    /// are required; rG computes it from its arguments (the call itself comes first).
    /// </summary>
    internal abstract class yb : yf {

        protected int groupId;

        protected int parameterCount;

        protected int requiredParameters;

        protected yb(string name, int group, int parameters, int required) : base(name) {
            groupId = group;
            parameterCount = parameters;
            requiredParameters = required;
        }

        public abstract object rG(object[] args);
    }
}
