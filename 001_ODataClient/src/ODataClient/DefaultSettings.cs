namespace ODataClient {
	/// <summary>
	/// The defaults the provider declares (FeatureId.Defaults): none beyond the other options.
	/// </summary>
	internal class DefaultSettings {
	}
}
