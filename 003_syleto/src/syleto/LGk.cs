namespace syleto
{
	/// <summary>
	///     Represents a MySQL (driver) controller.
	/// </summary>
	/// <remarks>
  	///     This class derives a base class and defines a profile for a MySQL process 
	///     in the remote execution environment.
  	/// </remarks>
	/// <seealso cref="syleto.Nv"/>
	internal sealed class LGk : LvL {
		private NZ connection;
		// constructors
		/// <summary>
		///     Instantiates a driver controller with the specified connection and settings.
		/// </summary>
		public LGk(NZ owner, string server, string connectionString) : base(server, connectionString) {
			this.connection = owner;
		}
		public override void Mo() {
			this.connection.J();
		}
		public override void MG() {
			this.connection.R();
		}
		public override void MD() {
			this.connection.y();
		}
		public override string[] Ms() {
			return this.connection.Q();
		}
		public override CC[] sM(string schema) {
			return this.connection.J(schema);
		}
		public override Cp[] Ir(string schema, string table) {
			return this.connection.wF(schema, table);
		}
		public override Cp[] IL(string schema, string table) {
			return this.connection.wU(schema, table);
		}
		public override CA[] qG(string schema, string table, string column) {
			return this.connection.D(schema, table, column);
		}
		public override Cr[] qD(string schema, string table, string column) {
			return this.connection.s(schema, table, column);
		}
		/// <summary>
		/// This method always returns an empty array.
		/// </summary>
		public override CJ[] IA(string schema, string table) {
			return new CJ[0];
		}
		// public: query returning a result reader
		public override Nv qs(Qy query, CQ context, int options) {
			fv command = new yZ().V(this.connection, query);
			return command.rM(context);
		}
		/// <summary>
		/// Runs the query through a reader and returns rk() of that result.
		/// </summary>
		public override int II(Qy query, CQ context) {
			fv command = new yZ().V(this.connection, query);
			Nv result = command.rM(context);
			return result.rk();
		}
		// public: query returning a streamed result
		public override Nv IY(Qy query, CQ context) {
			yO factory = this.connection.re();
			fv command = factory.M(this.connection, 4, query.p());
			return command.rM(context);
		}
		/// <summary>
		/// The query is returned unchanged.
		/// </summary>
		public override Qy Ic(Qy query, CQ context) {
			return query;
		}
		public override Xb MM() {
			return null;
		}
	}
}
