namespace syleto {

    /// <summary>
    /// The context an expression is evaluated in (Xy.P), and the connection factory of the
    /// catalog engine (MySQLInformationSchemaConnection.ConnectionFactory): its name, re() the
    /// description and rh() a new connection of the kind it makes.
    /// </summary>
    internal abstract class NZ : Nb {

        private readonly string name;

        protected NZ() {
        }

        protected NZ(string name) {
            this.name = name;
        }

        public string J() {
            return name;
        }

        // the description of the connections this factory makes
        public virtual yO re() {
            return new yZ();
        }

        // a new connection; a context that is no factory makes none
        public virtual iC rh() {
            return null;
        }
    }
}
