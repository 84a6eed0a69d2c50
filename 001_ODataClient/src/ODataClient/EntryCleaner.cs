/*
 * Holds its own EntryStore, created with each instance, and exposes one method that clears it.
 */
namespace ODataClient
{
    internal sealed class EntryCleaner
    {
        // Constructor
        public EntryCleaner()
        {
        }

        // Fields
        private EntryStore store = new EntryStore();

        // Methods
        public void ClearEntries()
        {
            // The store is private and created per instance, so only this cleaner's store is
            // cleared.
            store.Clear();
        }
    }
}
