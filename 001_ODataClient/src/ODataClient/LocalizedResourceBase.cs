namespace ODataClient {
	/// <summary>
	/// A message table: gives the text of a message in a language, or the message itself.
	/// </summary>
	internal abstract class LocalizedResourceBase {
		public abstract string Localize(string language, string text);
	}
}
