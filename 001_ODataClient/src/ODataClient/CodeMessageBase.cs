namespace ODataClient {
	internal class CodeMessageBase {
	}
}
