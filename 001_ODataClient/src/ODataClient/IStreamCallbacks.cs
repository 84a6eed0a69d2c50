namespace ODataClient {
	/// <summary>
	/// Receives the sections of a multipart stream.
	/// </summary>
	internal interface IStreamCallbacks {
	}
}
