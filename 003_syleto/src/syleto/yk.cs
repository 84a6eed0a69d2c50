namespace syleto {

    /// <summary>
    /// The context of an expression evaluated on its own, outside any query, optionally over a
    /// parent context.
    /// </summary>
    internal sealed class yk : NZ {

        private NZ parent;

        public yk(NZ outer) {
            parent = outer;
        }
    }
}
