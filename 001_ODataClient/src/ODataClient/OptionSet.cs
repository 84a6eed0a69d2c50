using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// The options the provider declares for its SQL handling (OperationRegistry.ConverterOptions),
	/// each under a FeatureId; a getter gives the default for an option not set.
	/// </summary>
	internal class OptionSet {
		private Dictionary<FeatureId, object> options = new Dictionary<FeatureId, object>();

		public void Set(FeatureId id, object value) {
			options[id] = value;
		}

		public T Get<T>(FeatureId id, T defaultValue) {
			object value;
			return options.TryGetValue(id, out value) && value is T ? (T)value : defaultValue;
		}

		public bool GetFlag(FeatureId id, bool defaultValue) {
			return Get(id, defaultValue);
		}

		public string GetString(FeatureId id, string defaultValue) {
			return Get(id, defaultValue);
		}
	}
}
