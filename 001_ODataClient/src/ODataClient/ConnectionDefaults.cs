namespace ODataClient {
	/// <summary>
	/// The default connection the provider declares (FeatureId.DefaultConnection).
	/// </summary>
	internal enum ConnectionDefaults {
		Standard
	}
}
