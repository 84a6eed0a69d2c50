namespace ODataClient {
	using System.Security;

	internal sealed class NodeRewriter : NodeVisitor {
		private Context context;
		protected internal NodeRewriter(Context context) {
			this.context = context;
		}

		/// <summary>
		/// Returns the invocation unchanged when wI() yields null; otherwise builds a new
		/// Invocation around a fresh Context made from context.R(), or a null Context when the
		/// rewriter has none.
		/// </summary>
		protected internal override SyntaxNode RewriteInvocation(Invocation invocation) {
			SyntaxNode result = invocation;
			var s = invocation.wI();
			if (s != null) {
				Context schema = null;
				if (context != null) {
					schema = new Context(context.R());
				}
				// When wg() is true, D() is passed as a third constructor argument; otherwise only
				// R() is passed.
				if (invocation.wg()) {
					result = new Invocation(schema, invocation.R(), invocation.D());
				} else {
					result = new Invocation(schema, invocation.R());
				}
			}
			return result;
		}
	}
}
