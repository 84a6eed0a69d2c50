namespace ODataClient {
	/// <summary>
	/// A reader that sets itself up from the inputs of its context.
	/// </summary>
	internal interface IConfigurable {
	}
}
