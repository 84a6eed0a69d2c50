namespace syleto {

    /// <summary>
    /// DECLARE @name type: the variable's name (k) and its type as written (d), e.g. "int" or
    /// "nvarchar(20)".
    /// </summary>
    internal class LHu : Gv {

        public string k;

        public string d;

        public LHu(QS parser, Xu owner) : base(owner) {
            parser.C("DECLARE");
            QQ token = parser.y();
            if (token.Y == null || !token.Y.StartsWith("@")) {
                throw new SQLBroker.CodedReason(16, CommonResource.SqlSyntaxError(parser.K()));
            }
            k = token.Y;
            string type = "";
            while (!parser.i()) {
                token = parser.y();
                if (token.Y != null && !token.Equals("AS")) {
                    type = type + token.Y;
                }
            }
            d = type;
        }

        private LHu(Xu owner) : base(owner) {
        }

        public override void Ae(fT visitor) {
        }

        public override object IP() {
            LHu copy = new LHu((Xu) null);
            copy.IL(this);
            return copy;
        }

        protected override void IL(Gv source) {
            base.IL(source);
            LHu other = (LHu) source;
            k = other.k;
            d = other.d;
        }
    }
}
