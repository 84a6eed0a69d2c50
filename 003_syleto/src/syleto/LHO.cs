/*
 * Parses a SET statement into an option name V and a value R. If the token after SET passes
 * token.R(), it instead fills a target name, kept in both V and Y, and an expression q built by
 * SQ.W after an "=". Names listed in MultiWordOptions may span several tokens, and other names
 * keep taking tokens until the last one. IP and IL together make a copy whose q comes from q's own
 * IP rather than being shared by assignment.
 */
using SQLBroker;
namespace syleto {
    internal class LHO : Gv {
        public string V;
        public string R;
        public string Y;
        public GO q;

        public LHO(Xu owner) : base(owner) {
        }

        public LHO(QS parser, Xu owner) : base(owner) {
            parser.C("SET");
            QQ token = parser.y();
            if (token.Y == null) {
                throw new CodedReason(16, CommonResource.SqlSyntaxError(parser.K()));
            }
            if (token.R()) {
                V = token.Y;
                Y = token.Y;
                parser.E("=");
                q = (GO)SQ.W(parser, this);
            } else {
                V = token.Y;
                // Example: for tokens STATISTICS, IO, ON, V grows to "STATISTICS IO", which
                // matches the list and ends the name, so R becomes "ON". When parser.i() turns
                // true right after a token, that final token goes to R instead of V.
                bool readingName = true;
                while (!parser.i()) {
                    token = parser.y();
                    if (parser.i()) {
                        readingName = false;
                    }
                    if (readingName) {
                        if (!string.IsNullOrEmpty(token.Y)) {
                            V = V + " " + token.Y;
                        }
                        if (IsMultiWordOption(V)) {
                            readingName = false;
                        }
                    } else if (!string.IsNullOrEmpty(token.Y)) {
                        if (R == null) {
                            R = token.Y;
                        } else {
                            R = R + " " + token.Y;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when V begins with "@", the T-SQL variable prefix, and false when V is null.
        /// </summary>
        public bool W() {
            return V != null && V.StartsWith("@");
        }

        private static bool IsMultiWordOption(string name) {
            foreach (string option in MultiWordOptions) {
                if (dmr.u(option, name)) {
                    return true;
                }
            }
            return false;
        }

        public override void Ae(fT visitor) {
        }

        public override object IP() {
            LHO copy = new LHO(null);
            copy.IL(this);
            return copy;
        }

        protected override void IL(Gv source) {
            base.IL(source);
            LHO other = (LHO)source;
            V = other.V;
            R = other.R;
            Y = other.Y;
            q = other.q == null ? null : (GO)other.q.IP();
        }

        private static string[] MultiWordOptions = new string[]{"SHOWPLAN_ALL", "SHOWPLAN_TEXT", "SHOWPLAN_XML", "STATISTICS IO", "STATISTICS XML", "STATISTICS PROFILE", "STATISTICS TIME", "TRANSACTION ISOLATION LEVEL"};
    }
}
