/*
 * Declares delegate types nested in Handlers for callbacks that act on, test, score, compare,
 * hash, measure or build requests, sources, records and objects.
 */
namespace ODataClient
{
    internal partial class Handlers
    {
        public delegate void RequestAction(Request request);

        public delegate bool RequestPredicate(Request request);

        public delegate int CountProvider();

        public delegate int RequestScorer(Request request);

        public delegate bool RequestFilter(Request request);

        public delegate int SourceComparer(Source source, Options options);

        /// <summary>
        /// The record is passed by reference, so an assignment inside the callback replaces the
        /// caller's variable.
        /// </summary>
        public delegate void RecordUpdater(ref Record record);

        public delegate int ObjectHasher(object value);

        public delegate int RecordMeasure(Record record);

        public delegate Record RecordFactory(int value, bool flag);
    }
}
