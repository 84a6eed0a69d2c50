using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// The settings of the connections opened, by connection key. Clearing a pool runs the
	/// registered DISCONNECT for each of its connections, which drops what is kept for their
	/// service (its cached metadata).
	/// </summary>
	internal class ConnectionPool {
		private static Dictionary<string, List<ConnectionCore>> pools = new Dictionary<string, List<ConnectionCore>>();

		public static void Add(string key, ConnectionCore connection) {
			lock (pools) {
				List<ConnectionCore> pool;
				if (!pools.TryGetValue(key, out pool)) {
					pool = new List<ConnectionCore>();
					pools[key] = pool;
				}
				if (!pool.Contains(connection)) {
					pool.Add(connection);
				}
			}
		}

		public static void ClearPool(string key) {
			List<ConnectionCore> pool;
			lock (pools) {
				if (!pools.TryGetValue(key, out pool)) {
					return;
				}
				pools.Remove(key);
			}
			foreach (ConnectionCore connection in pool) {
				Disconnect(connection);
			}
		}

		public static void ClearAllPools() {
			List<string> keys;
			lock (pools) {
				keys = new List<string>(pools.Keys);
			}
			foreach (string key in keys) {
				ClearPool(key);
			}
		}

		private static void Disconnect(ConnectionCore connection) {
			KeyedTypeMap<string, object> items = new KeyedTypeMap<string, object>();
			items.u("connection", connection);
			IOperation operation = (IOperation)System.Activator.CreateInstance(OperationRegistry.OperationTypes.Get("MELMETRO.ODATAADOOPS.DISCONNECT"));
			new OperationContext(new ParameterSet(), items).ExecuteOperation(operation, new ParameterSet());
		}
	}
}
