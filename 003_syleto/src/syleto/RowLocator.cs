/*
 * Abstract source of the condition that picks out one cached row.
 */
namespace syleto
{
    abstract class RowLocator
    {
        public abstract Gp GetCondition();
    }
}
