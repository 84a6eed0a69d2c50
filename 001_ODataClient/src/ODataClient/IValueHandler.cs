namespace ODataClient {
	/// <summary>
	/// Receives the values JsonFeedReader reads: OnJsonStartObject and OnJsonValueEnd around each
	/// value with its name ("" for an array item, "json" for the root), AppendText with the text of a
	/// plain value as written in the JSON (strings keep their quotes).
	/// </summary>
	internal interface IValueHandler {
		void OnJsonStartObject(string name);
		void OnJsonValueEnd(string name);
		void AppendText(string text);
	}
}
