using System;
using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// The custom functions registered in the process (APIServerConnection.RegisterFunction), by
	/// name ignoring case; a later registration under a name replaces the earlier one.
	/// </summary>
	internal class FunctionRegistry {
		private static Dictionary<string, CustomFunction> functions = new Dictionary<string, CustomFunction>(StringComparer.OrdinalIgnoreCase);

		public static void Register(CustomFunction function) {
			lock (functions) {
				functions[function.GetName()] = function;
			}
		}
	}
}
