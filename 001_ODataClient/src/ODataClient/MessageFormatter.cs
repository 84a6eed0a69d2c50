namespace ODataClient {
	internal class MessageFormatter {
	}
}
