using System.ComponentModel;

namespace ODataClient {
	/// <summary>
	/// A licence that holds its key text.
	/// </summary>
	internal abstract class LicenseBase : License {
		private string key;

		protected LicenseBase(string key) {
			this.key = key;
		}

		public override string LicenseKey {
			get { return key; }
		}

		public override void Dispose() {
		}
	}
}
