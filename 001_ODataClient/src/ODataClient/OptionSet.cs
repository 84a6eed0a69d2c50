namespace ODataClient {
	internal class OptionSet {
	}
}
