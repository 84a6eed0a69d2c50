/*
 * Updates an OData entity set from a parsed SQL statement taken from the context. DispatchQuery
 * either writes one update request through WriteSingleton or, when the statement has a SELECT
 * source, builds a multipart batch body with one changeset part per source row. The batch is sent
 * through ExecuteBatchCommand. Each outcome is then stored with its row's key values in a
 * LastResultInfo table on the service client, and the client is pointed back at the source query.
 * Initialize runs before DispatchQuery, and the UseETags and UseIdUrl flags shape the headers and
 * the result columns.
 */
using System;


namespace ODataClient {
	/// <summary>
	///Class that represents the Generic Update Operation for the OData
	/// </summary>
	internal class QueryOperation : ODataPayloadWriter, IOperation {

		/// <summary>
		/// The field set handed to WriteSingleton on the single-request path.
		/// </summary>
		internal KeyedTypeMap<string, ColumnInfo> RequestFields = new KeyedTypeMap<string, ColumnInfo>();
		/// <summary>
		/// Empty by default and passed unchanged to WriteSingleton.
		/// </summary>
		protected internal string ObjectType = "";
		protected internal string EntityName = "";

		public void Execute(OperationContext iContext) {
			
			Initialize(iContext);
			DispatchQuery(iContext);
		}

		public void DispatchQuery(OperationContext iContext) {
			SqlParser _query = (SqlParser)iContext.GetItem("query");
			// A source with a SELECT takes the batch path; without one the update is written as a
			// single request.
			bool _isBatch = _query.GetSource() != null && _query.GetSource().GetSelect() != null;
			if(!_isBatch){
				WriteSingleton(iContext, RequestFields, new UpdateEntityCommand(), EntityName, "", ObjectType, "update");
			}
			else{
				UpdateEntries(iContext);
			}
		}

		private void UpdateEntries(OperationContext iContext) {
			// Stored as the text "True" or "False", from bool.ToString.
			Payload.SetValue("useidurl", UseIdUrl.ToString());
			SqlParser _query = (SqlParser)iContext.GetItem("query");
			// When HTTPTestFile is set, both boundaries use the fixed text "guid" instead of new
			// GUIDs, so the same input produces the same body.
			bool _isTest = !StringUtil.IsNullOrEmpty(Connection.GetProperty("HTTPTestFile"));
			string _batchId = _isTest ? "guid" : Guid.NewGuid().ToString();
			InfoBuilder _body = new InfoBuilder();
			_body.Append("--batch_" + _batchId + "\r\n");
			string _changesetId = _isTest ? "guid" : Guid.NewGuid().ToString();
			_body.Append("Content-Type: multipart/mixed; boundary=changeset_" + _changesetId + "\r\n\r\n");
			EntityRecord _entity = ConnectionHelper.GetEntity(iContext, _query.GetTable().GetName(), true);
			string _sourceSql = _query.GetSource().GetSelect().GetStatement().ToSql();
			string _entitySetName = _entity.GetName();
			string _tableHref = _entity.GetAttribute("other:TableHref");
			string _host = StringSlicer.Substring(_tableHref, _tableHref.IndexOf("://") + 3);
			if(_host.IndexOf("/") > -1)
				_host = StringSlicer.Substring(_host, 0, _host.IndexOf("/"));

			double _version = GetODataVersionNumber();
			string _contentType = GetContentType(_entity);
			KeyedTypeMap<string, ColumnDescriptor> _columns = new KeyedTypeMap<string, ColumnDescriptor>();
			KeyedTypeMap<string, string> _keys = new KeyedTypeMap<string, string>();
			ContextState _state = new ContextState();
			// Fills the column descriptors, the key map (key name to column name) and the state
			// that BuildKeyPredicate and WriteEntry read for each row.
			LoadEntitySet(_entitySetName, iContext, _columns, _keys, _state);
			IServiceClient _client = Connection.GetServiceClient();
			ParameterSet[] _rows;
			try{
				// Runs the source SELECT through the service client, and any failure is rethrown
				// as a ProviderException carrying the original message.
				_rows = StringUtil.IsNullOrEmpty(_sourceSql) ? null : _client.Query(_sourceSql);
			}
			catch(Exception ex){
				throw new ProviderException(ExceptionHelper.GetMessage(ex));
			}

			ObjectList _keyValues = new ObjectList();
			if(_rows.Length > 0){
				// Field names come from the first row and are reused when serializing every row.
				string[] _fieldNames = _rows[0].GetNames("*");
				for(int _rowIndex = 0; _rowIndex < _rows.Length; _rowIndex++){
					ParameterSet _row = _rows[_rowIndex];
					string _eTag = _row.GetValue("etag");
					string _keyPredicate = BuildKeyPredicate(_columns, _entity, GetODataVersionNumber(), false, _row, "");
					_body.Append("--changeset_" + _changesetId + "\r\n");
					_body.Append("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
					// OData 3 or later sends PATCH and earlier versions send PUT. Content-ID
					// numbers the requests from 1 in row order.
					_body.Append((GetODataVersionNumber() >= 3d ? "PATCH " : "PUT ") + _keyPredicate
						+ " HTTP/1.1\r\nHost: " + _host
						+ "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: " + _contentType
						+ "\r\nContent-ID: " + (_rowIndex + 1) + "\r\n");
					if(_contentType.Equals("application/atom+xml"))
						_body.Append("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
					else
						_body.Append("accept: application/json\r\n");
					// A row without an etag gets If-Match: *, which matches any version of the
					// entity.
					if(UseETags)
						_body.Append(!StringUtil.IsNullOrEmpty(_eTag) ? "If-Match: " + _eTag + "\r\n" : "If-Match: *\r\n");
					_body.Append("\r\n");

					// One key record is added per row, so _keyValues[i] lines up with the i-th
					// batch request and later with the i-th result.
					NameValueList _keyValue = new NameValueList();
					if(UseIdUrl){
						_keyValue.Set("Id", _keyPredicate);
					}
					else{
						FieldEnumerator _keyNames = _keys.GetKeyEnumerator();
						while(_keyNames.MoveNext()){
							string _keyName = (string)_keyNames.Current;
							string _columnName = _keys.Get(_keyName);
							_keyValue.Set(_columnName, _row.GetValue(_columnName));
						}
					}
					_keyValues.Add(_keyValue);

					// XML entries get an XML declaration in front, and JSON entries are appended
					// as they are.
					string _entry = WriteEntry(_row, _contentType, _version, _state, _columns, _keys, _fieldNames, "", "update");
					if(!StringUtil.IsNullOrEmpty(_entry) && _contentType.Contains("xml"))
						_entry = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + _entry;
					_body.Append(_entry + "\r\n\r\n");
				}
			}
			// With zero rows, the body holds only the opening batch and changeset headers and
			// these closing boundaries.
			_body.Append("--changeset_" + _changesetId + "--\r\n\r\n");
			_body.Append("--batch_" + _batchId + "--\r\n");
			Payload.SetValue("batchid", _batchId);
			Payload.SetValue("postdata", _body.ToString());
			Payload.SetValue("continueonerror", Connection.GetProperty("ContinueOnError"));
			WriteODataVersion(Payload);
			Payload.SetValue("parentType", "Singleton");
			// Results are read by position and matched to _keyValues by the same index.
			ParameterSet[] _results = iContext.ExecuteOperation(new ExecuteBatchCommand(), Payload);

			ColumnInfo[] _resultColumns;
			string[] _resultKeys;
			// In Id mode there is a single column of size 2000 under the key "id". Otherwise there
			// is one 255-sized column per key column, named after that column.
			if(UseIdUrl){
				_resultColumns = new ColumnInfo[1];
				_resultKeys = new string[1];
				_resultColumns[0] = new ColumnInfo("Id", 16, 2000);
				_resultKeys[0] = "id";
			}
			else{
				_resultColumns = new ColumnInfo[_keys.Count];
				_resultKeys = new string[_keys.Count];
				FieldEnumerator _keyNames = _keys.GetKeyEnumerator();
				int _columnIndex = 0;
				while(_keyNames.MoveNext()){
					string _keyName = (string)_keyNames.Current;
					_resultKeys[_columnIndex] = _keys.Get(_keyName);
					_resultColumns[_columnIndex++] = new ColumnInfo(_keys.Get(_keyName), 16, 255);
				}
			}
			try{
				// Selects LastResultInfo and creates its columns before any result rows are
				// inserted.
				_client.Use("LastResultInfo");
				_client.CreateTable(_resultColumns);
			}
			catch(Exception ex){
				throw new ProviderException(ExceptionHelper.GetMessage(ex));
			}

			for(int _resultIndex = 0; _resultIndex < _results.Length; _resultIndex++){
				NameValueList _keyValue = (NameValueList)_keyValues.Get(_resultIndex);
				ParameterSet _resultRow = Context.CreateParameterSet();
				string _errorMessage = _results[_resultIndex].GetValue("error_message");
				_resultRow.SetValue("ErrorMessage", _errorMessage);
				// Success is "True" exactly when the batch reported no error_message for that
				// request.
				_resultRow.SetValue("Success", StringUtil.IsNullOrEmpty(_errorMessage) ? "True" : "False");
				for(int _keyIndex = 0; _keyIndex < _resultKeys.Length; _keyIndex++){
					if(!StringUtil.IsNullOrEmpty(_resultKeys[_keyIndex]))
						_resultRow.SetValue(_resultKeys[_keyIndex], (string)_keyValue.Get(_resultKeys[_keyIndex]));
				}
				try{
					_client.Insert("LastResultInfo", _resultRow);
				}
				catch(Exception ex){
					throw new ODataException("", ExceptionHelper.GetMessage(ex));
				}
			}
			try{
				// Points the client back at the source query once all results are stored.
				_client.Use(_sourceSql);
			}
			catch(Exception ex){
				throw new ODataException("", ExceptionHelper.GetMessage(ex));
			}
		}

		/// <summary>
		/// Describes this operation's inputs and outputs as an rsb:info block.
		/// </summary>
		public string GetInfoXml() {
			InfoBuilder _info = new InfoBuilder();
			_info.Append("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
			_info.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
			_info.Append("<output name='id'             desc='Id of the returned entity.' />");
			_info.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			_info.Append("</rsb:info>");
			return _info.ToString();
		}
	}
}
