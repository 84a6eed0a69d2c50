namespace ODataClient {
	/// <summary>
	/// The date format the provider declares (FeatureId.DateFormat).
	/// </summary>
	internal enum DateFormats {
		Iso
	}
}
