/*
 * Stores two integers and a continuation in shared queue state, passing to overflow handling once
 * the count reaches 100.
 */
namespace ODataClient {
    internal partial class Handlers {
        private static void Enqueue(Handlers.QueueState state, int first, int second, Handlers.Continuation continuation) {
            Handlers.QueueEntry entry = new Handlers.QueueEntry();
            // Count is raised before storing, so the first entry goes at index 1 and the call that
            // makes Count 100 overflows.
            state.Count++;
            bool hasRoom = state.Count < 100;
            if (!hasRoom) {
                HandleOverflow(state, continuation);
            } else {
                state.Entries[state.Count] = entry;
                entry.First = first;
                entry.Second = second;
                entry.Callback = continuation;
            }
        }
    }
}
