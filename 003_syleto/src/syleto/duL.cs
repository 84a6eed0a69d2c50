namespace syleto
{
	/// <summary>
	///     Represents a data item (row) of a result that is answered to a client.
	/// </summary>
	/// <remarks>
	///     Values are set and read by column name.
	/// </remarks>
	internal interface duL {
		void Ar(string name, string value);
		string FX(string name);
	}
}
