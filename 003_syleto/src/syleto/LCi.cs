/*
 * Per-session public state with no logic. t, dcg and dcf are the scopes FindVariable searches for
 * '@' names, '@@' names and other names.
 */
namespace syleto {
    using System;

    internal class LCi {

        public LSQ[] u;

        public short L;

        public int V;

        public string q;

        public long dce;

        public LQN I;

        public LQT J;

        public string A;

        public string s;

        public long C;

        public string W;

        public LCy dcf;

        public LCE dcg;

        public DateTime dch;

        public LCE t;
    }
}
