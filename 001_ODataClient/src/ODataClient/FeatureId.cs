namespace ODataClient {
	internal class FeatureId {
	}
}
