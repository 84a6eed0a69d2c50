namespace ODataClient {
	/// <summary>
	/// The options of an OptionSet.
	/// </summary>
	internal enum FeatureId {
		SupportsTransactions,
		DateFormat,
		DateTimeFormats,
		OperatorPrecedence,
		CaseSensitive,
		SelectAll,
		SupportsPaging,
		DefaultConnection,
		Defaults,
		BinaryEncoding,
		SupportsServerFilter,
		ParameterConverters,
		IdentifierQuoteOpen,
		IdentifierQuoteClose
	}
}
