namespace syleto
{
    /// <summary>
    /// Conditions to add to a query (Qy.Q), each one as SQL text; W gives none for no text.
    /// </summary>
    internal sealed class GE
    {
        private readonly string[] conditions;

        private GE(string[] conditions)
        {
            this.conditions = conditions;
        }

        public static GE W(string[] conditions)
        {
            if (conditions == null || conditions.Length == 0)
            {
                return null;
            }
            return new GE(conditions);
        }

        public string[] V()
        {
            return this.conditions;
        }
    }
}
