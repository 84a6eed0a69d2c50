/*
 * Remembers an unfinished result so its rows can be written later. J writes more rows of the saved
 * set, Q adds to the row count, and d closes the result through the handler's wL with code 193.
 */
namespace syleto {

    internal class LCW {

        private LSX handler;

        private LSA resultSet;

        private int rowCount;

        private LQd buffer;

        public LCW(LSX owner, LSA results, int count) {
            rowCount = count;
            resultSet = results;
            handler = owner;
            buffer = new LQd();
        }

        public void d(LSE session) {
            handler.wL(session, buffer, 193, rowCount);
        }

        public void Q(int count) {
            rowCount += count;
        }

        public void J(LSE session) {
            handler.W(session, resultSet, buffer, true);
        }
    }
}
