namespace syleto {

    /// <summary>
    /// Makes the rows of named string values the broker fills itself (catalog rows, the variables
    /// an expression sees).
    /// </summary>
    internal sealed class mk {

        public static duL S() {
            return new LHW();
        }
    }
}
