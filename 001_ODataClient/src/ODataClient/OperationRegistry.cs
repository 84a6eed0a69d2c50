/*
 * Holds the static configuration the framework reads: converter options such as ISO dates, case
 * insensitivity, paging and server-side filtering, plus the map from operation names to the types
 * that handle them. The static constructor fills both once, before any static member is first
 * used. BuildPipeline assembles the chain of response readers.
 */
using System;
namespace ODataClient {
	/// <summary>
	/// Register the API Server table operations with this component. Basically, this is how we tell
	/// RSB (the framework) how to process our component.
	/// 
	/// </summary>
	internal class OperationRegistry {
		// maps operation names to operation types
		public static KeyedTypeMap<string, Type> OperationTypes = new KeyedTypeMap<string, Type>();

		public static KeyedTypeMap<string, Type> FallbackOperationType = null;

		public static OptionSet ConverterOptions = new OptionSet();

		/// <summary>
		/// Builds the chain from the inside out: BufferReader, buffering, optional decoding,
		/// paging, then records. Only Encoded requests add the DecodingStream between buffering and
		/// paging, and the caller gets the outermost RecordStream.
		/// </summary>
		public static DataStream BuildPipeline(RequestKind kind) {
			DataStream reader, buffered, decoded, paged, records;
			if (kind == RequestKind.Encoded) {
				reader = new BufferReader(null);
				buffered = new BufferedStream(reader);
				decoded = new DecodingStream(buffered);
				paged = new PagingStream(decoded);
				records = new RecordStream(paged);
			} else {
				reader = new BufferReader(null);
				buffered = new BufferedStream(reader);
				paged = new PagingStream(buffered);
				records = new RecordStream(paged);
			}
			return records;
		}

		// static constructor, initializes the OR mapping schema.
		//
		static OperationRegistry() {
			ConverterOptions.Set(FeatureId.DateFormat, DateFormats.Iso);
			// Date-times are formatted to whole seconds with a literal T and no offset or
			// fractional part.
			ConverterOptions.Set(FeatureId.DateTimeFormats, new string[] { "yyyy-MM-dd'T'HH:mm:ss" });
			ConverterOptions.Set(FeatureId.OperatorPrecedence, "WithoutPrecedence");
			ConverterOptions.Set(FeatureId.CaseSensitive, false);
			ConverterOptions.Set(FeatureId.SelectAll, "*");
			ConverterOptions.Set(FeatureId.SupportsPaging, true);
			ConverterOptions.Set(FeatureId.DefaultConnection, ConnectionDefaults.Standard);
			ConverterOptions.Set(FeatureId.Defaults, new DefaultSettings());
			ConverterOptions.Set(FeatureId.BinaryEncoding, "BASE64");
			ConverterOptions.Set(FeatureId.SupportsServerFilter, true);

			// Each key is an upper-case operation name mapped to the type that runs it; the
			// disconnect entry sits under a different prefix from the rest.
			OperationRegistry.OperationTypes.Add("MELMETRO.APISERVERADOOPS.TESTCONNECTION", typeof(TestConnectionOperation)); // TestConnection
			OperationRegistry.OperationTypes.Add("MELMETRO.APISERVERADOOPS.EXECUTESEARCH", typeof(QueryEntitiesFromApiServer)); // ExecuteSearch
			OperationRegistry.OperationTypes.Add("MELMETRO.APISERVERADOOPS.EXECUTEUPDATE", typeof(ApiServerQueryOperation)); // ExecuteUpdate
			OperationRegistry.OperationTypes.Add("MELMETRO.APISERVERADOOPS.EXECUTEINSERT", typeof(InsertEntity)); // ExecuteInsert
			OperationRegistry.OperationTypes.Add("MELMETRO.APISERVERADOOPS.EXECUTEDELETE", typeof(DeleteEntity)); // ExecuteDelete
			OperationRegistry.OperationTypes.Add("MELMETRO.APISERVERADOOPS.LISTCOLUMNS", typeof(ColumnsCommand)); // ListColumns
			OperationRegistry.OperationTypes.Add("MELMETRO.APISERVERADOOPS.LISTTABLES", typeof(ApiServerTablesCommand)); // ListTables
			OperationRegistry.OperationTypes.Add("MELMETRO.ODATAADOOPS.DISCONNECT", typeof(DisconnectOperation)); // Disconnect
		}
	}
}
