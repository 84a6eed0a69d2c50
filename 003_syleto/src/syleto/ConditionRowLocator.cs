/*
 * Wraps a condition fixed at construction and returns that same instance from every GetCondition
 * call.
 */
namespace syleto
{
    sealed class ConditionRowLocator : RowLocator
    {
        private readonly Gp condition;
        public ConditionRowLocator(Gp rowCondition)
        {
            condition = rowCondition;
        }
        public override Gp GetCondition()
        {
            Gp result = condition;
            return result;
        }
    }
}
