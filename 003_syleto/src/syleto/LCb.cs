/*
 * Keeps a list of TdsServerCursor objects. It can find one by the value of its d() and can call
 * i() on every one of them.
 */
namespace syleto {

    internal sealed class LCb {

        private dmi<TdsServerCursor> items;

        public LCb() {
            items = new dmi<TdsServerCursor>();
        }

        public void O(TdsServerCursor item) {
            items.Add((object) item);
        }

        /// <summary>
        /// Linear search that returns the first cursor whose d() equals id, so with duplicate ids
        /// the earliest added wins. Returns null when none match.
        /// </summary>
        public TdsServerCursor d(int id) {
            System.Collections.IEnumerator iterator = items.GetEnumerator();
            try {
                while (iterator.MoveNext()) {
                    TdsServerCursor item = (TdsServerCursor) iterator.Current;
                    if (item.d() == id) {
                        return item;
                    }
                }
            } finally {
                System.IDisposable disposable = iterator as System.IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// Calls i() on each stored cursor in insertion order and leaves the list unchanged.
        /// </summary>
        public void d() {
            System.Collections.IEnumerator iterator = items.GetEnumerator();
            try {
                while (iterator.MoveNext()) {
                    TdsServerCursor item = (TdsServerCursor) iterator.Current;
                    item.i();
                }
            } finally {
                System.IDisposable disposable = iterator as System.IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
        }
    }
}
