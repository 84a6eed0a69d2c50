using System;

namespace ODataClient {
	/// <summary>
	/// Names this machine for the About page: its machine name.
	/// </summary>
	internal class MachineIdentity {
		public static string GetNodeId() {
			return Environment.MachineName;
		}
	}
}
