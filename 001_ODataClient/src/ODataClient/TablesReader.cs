/*
 * Reads an OData service document in XML or JSON and reports each resource it lists as a row of
 * href, name, kind and contenttype through the operation context. The parser callbacks build a
 * slash-joined element path in path, collect TableInfo records, and capture element text in
 * buffer. FlushEntries then sorts the records by name and emits them. When the root element is a
 * feed or entry instead, _restType and _restPath switch to keeping the raw text for GetPayload,
 * and ReadFeed records that resource as one table. Exceptions in callbacks are stored in fault and
 * rethrown by FlushEntries.
 */
using System;

namespace ODataClient
{
	class TablesReader : ODataService, IAtomHandler, IJsonHandler, IValueHandler
	{
		/// <summary>
		/// XML parser that reports to this object; OnStartElement reads attribute values from it.
		/// </summary>
		ConnectionStringBuilder atomReader = null;
      JsonFeedReader jsonReader = null;
		string path = "";
		/// <summary>
		/// Holds the first exception caught in a callback; most handlers stop working while it is
		/// set.
		/// </summary>
		System.Exception fault = null;
		ItemList<TableInfo> _tables = new ItemList<TableInfo>();
		/// <summary>
		/// Collects text for the current XML element or JSON value and is cleared when that element
		/// or value ends.
		/// </summary>
		string buffer = "";
		/// <summary>
		/// -1 until the root is seen, 0 once the root is a feed or entry and its text is being
		/// kept, and 1 after a feed or entry element has closed.
		/// </summary>
		int _restPath = -1;
		/// <summary>
		/// 0 for a service document, 1 for a root feed and 2 for a root entry.
		/// </summary>
		int _restType = 0;
		/// <summary>
		/// Table made by ReadFeed. It is dropped if the service document lists the same URL, and
		/// otherwise added in FlushEntries.
		/// </summary>
		TableInfo tableFilter = null;
      /// <summary>
      /// Raw XML kept while _restPath is 0; it is read by GetPayload and GetContent.
      /// </summary>
      InfoBuilder bufferBuilder = new InfoBuilder();
      bool emitEntries = true;

		/// <summary>
		/// The IAtomHandler members only forward to the public methods below.
		/// </summary>
		void IAtomHandler.JX(string charset) { SetCharset(charset); }
		void IAtomHandler.Jd(string contentType) { SetFormat2(contentType); }
		void IAtomHandler.Jp(string version) { SetContent(version); }
		void IAtomHandler.Je(string text) { AppendData(text); }
		bool IAtomHandler.mT() { return IsParsingEntry(); }
		void IAtomHandler.mq() { OnFinish(); }

		/// <summary>
		/// Both readers report back to this object with content caching off. Namespace awareness is
		/// off, so element names keep their prefixes, which StripPrefix removes.
		/// </summary>
		public TablesReader(OperationContext context)
		{
			base.Context = context;
			this.atomReader = new ConnectionStringBuilder();
			this.atomReader.XmlSetContentHandler(this);
         this.atomReader.SetSansStreaming(false);
         this.atomReader.SetNamespaceAware(false);
         this.atomReader.SetProperty("CacheContent=false");
         this.jsonReader = new JsonFeedReader();
         this.jsonReader.SetContentHandler(this);
         this.jsonReader.SetSansStreaming(false);
         this.jsonReader.SetProperty("CacheContent=false");
		}

      public void SetCharset(string encoding)
		{
         this.atomReader.SetProperty("Charset=" + encoding);
         this.jsonReader.SetProperty("Charset=" + encoding);
		}

      public void SetFormat2(string contentType)
      {
         // Any content type without "json" in it, in any letter case, counts as XML, including a
         // null or empty one.
         bool _isXml = StringUtil.IsNullOrEmpty(contentType) || !contentType.ToLower().Contains("json");

         if (_isXml)
         {
            base.PayloadFormat = "XML";
         }
         else
         {
            base.PayloadFormat = "JSON";
         }
      }

		/// <summary>
		/// Each chunk is parsed, and then the reader is closed or the document ended. In XML mode
		/// the text is also kept while _restPath is 0. While it is -1, the text is kept only if
		/// this chunk revealed a feed or entry root, so the chunk with the root tag is saved. Once
		/// _restPath is 1, later XML chunks are ignored.
		/// </summary>
		public void AppendData(string text)
		{
         if (base.PayloadFormat.Equals("JSON"))
         {
            this.jsonReader.Parse(text);
            this.jsonReader.Close();
         }
         else if (_restPath == 0)
         {
            this.bufferBuilder.Append(text);
            this.atomReader.Parse(text);
            this.atomReader.XmlEndDocument();
         }
         else if (_restPath == -1)
			{
            this.atomReader.Parse(text);
            this.atomReader.XmlEndDocument();
            if (_restPath != -1)
            {
               this.bufferBuilder.Append(text);
            }
         }
		}

		public string GetPayload()
		{
			string _bufferXML = "";
         // Cuts the buffer just after the last "</entry>", whose length is 8, dropping anything
         // after it.
         if (this.bufferBuilder.LastIndexOf("</entry>") != -1 && this.bufferBuilder.Length() > this.bufferBuilder.LastIndexOf("</entry>") + 8)
			{
            this.bufferBuilder.SetLength(this.bufferBuilder.LastIndexOf("</entry>") + 8);
			}
         // Adds a feed wrapper when no "<feed" tag is present. For example "<entry>…</entry>"
         // becomes "<feed><entry>…</entry></feed>".
         if (this.bufferBuilder.LastIndexOf("<feed") == -1)
			{
            _bufferXML = "<feed>" + this.bufferBuilder + "</feed>";
			}
			else
			{
            _bufferXML = this.bufferBuilder.ToString();
			}
			return _bufferXML;
		}

      /// <summary>
      /// Returns the kept text as it is, without the trimming or wrapping GetPayload applies.
      /// </summary>
      public string GetContent()
		{
         string _bufferXML = this.bufferBuilder.ToString();
			return _bufferXML;
		}

      public void SetContent(string text)
      {
         SetVersion(text);
      }

      public void SetEmitEntries(bool _return)
      {
         this.emitEntries = _return;
      }

      public bool IsParsingEntry()
      {
         bool _ret = (_restPath == 1);
         return _ret;
      }
		
		/// <summary>
		/// Returns the parse state and both readers to their start; bufferBuilder, emitEntries and
		/// the payload format keep their values.
		/// </summary>
		public void Reset()
		{
			_restPath = -1;
			_restType = 0;
			this.fault = null;
			this.path = "";
			this.buffer = "";
         this._tables.Clear();
			this.tableFilter = null;
         this.atomReader.Reset();
         this.jsonReader.Reset();
		}

		/// <summary>
		/// Rethrows a stored fault, wrapping anything that is not an ODataException. It then adds
		/// the ReadFeed table if it is still pending, and when emitEntries is set writes one row
		/// per table in name order. Failures while writing rows are stored in fault rather than
		/// thrown.
		/// </summary>
		public void FlushEntries()
		{
			if (this.fault != null)
			{
				if (this.fault is ODataException)
				{
					throw (ODataException)this.fault;
				}
				else
				{
            throw new ODataException("TablesReader", StringUtil.GetMessage(this.fault));
				}
			}
			if (this.tableFilter != null)
			{
				this._tables.Add(this.tableFilter);
			}

         if (this.emitEntries)
         {
            _tables = SortTables(_tables); // sort the table list
            for (int i = 0; i < this._tables.Count; i++)
            {
               PutValue("href", this._tables.getRow(i).Url);
               PutValue("name", this._tables.getRow(i).Name);
               PutValue("kind", this._tables.getRow(i).Kind);
               // Every row reports the payload format decided for the whole response.
               PutValue("contenttype", base.PayloadFormat);
               EndEntry();
            }
         }
		}

		public bool IsFeed()
		{
			bool _ret = _restType != 0;
			return _ret;
		}

      /// <summary>
      /// Reads an Atom feed into one pending table; a JSON content type throws. The feed title,
      /// mapped to "name", gives the table name. When no row comes back, the last segment of
      /// BaseUrl is used instead, so a BaseUrl ending in "/People" gives People.
      /// </summary>
      public void ReadFeed(string content, string contentType)
      {
         EntryCollection<ParameterSet> _rootCheck;
         if (StringUtil.IsNullOrEmpty(contentType) || !contentType.ToLower().Contains("json"))
         {
            base.PayloadFormat = "ATOM";
         }
         else
         {
            base.PayloadFormat = "JSON";
         }
         if (base.PayloadFormat.Equals("ATOM"))
         {
            AtomFeedWriter OdataFeedReader = new AtomFeedWriter(base.Context);
            NameValueList _parserMap = new NameValueList();
            _parserMap.Put("/feed/title", "name");
            OdataFeedReader.RegisterParserMap(_parserMap, "/feed", false);
            OdataFeedReader.WriteString(content);
            _rootCheck = OdataFeedReader.RowsReturned();
         }
         else
         {
            throw new ODataException("OdataTablesReader", "JSON format is not supported for reading table data from feed.");
         }

         this.tableFilter = new TableInfo();
         this.tableFilter.Name = (_rootCheck.Count() == 0 ? StringSlicer.right(base.BaseUrl, base.BaseUrl.LastIndexOf('/') + 1) : _rootCheck.getRow(0).getCell("name"));
         // One trailing slash is removed from the URL.
         this.tableFilter.Url = (base.BaseUrl.EndsWith("/") ? StringSlicer.substring(base.BaseUrl, 0, base.BaseUrl.Length - 1) : base.BaseUrl);
         // A root entry counts as a Singleton and anything else as an EntitySet.
         this.tableFilter.Kind = (this._restType == 2 ? "Singleton" : "EntitySet");
      }

		/// <summary>
		/// Element text is ignored once the root is a feed or entry, and it is not collected while
		/// a fault is stored.
		/// </summary>
		public void AppendText(string text)
		{
			try
			{
				if (this._restType != 0)
				{
					return;
				}
				if (this.fault == null)
				{
					this.buffer = this.buffer + text;
				}
			}
			catch (System.Exception ex)
			{
				this.buffer = "";
				this.fault = ex;
			}
		}
      
		/// <summary>
		/// This handler and the other empty ones below take no part in reading the service
		/// document.
		/// </summary>
		public void OnComment(string text)
		{
		}
		
		public void OnWhitespace(string text)
		{
		}
		
		public void OnEntityReference(int length, string text)
		{
		}
		
		public void OnProcessingInstruction(string target, string[] text)
		{
		}
		
		public void OnEvdefen(string text)
		{
		}
		
		public void OnDocType(string text)
		{
		}
		
		public void OnXmlDeclaration(string text)
		{
		}
		
		public void OnAttributeStart(string s, string s1)
		{
		}

		public void OnAttributeEnd(string s, string s1)
		{
		}
		
		/// <summary>
		/// Once a feed or entry has closed, start tags are ignored. A feed or entry as the very
		/// first element switches to payload mode, and after that no path is tracked. In a service
		/// document, each collection, singleton or function-import element under service/workspace
		/// becomes a TableInfo.
		/// </summary>
		public void OnStartElement(string uri, string localName, string name, bool isEmpty)
		{
			try
			{
				if (this.fault == null)
				{
					if (this._restPath == 1)
					{
						return;
					}
					name = this.StripPrefix(name);
               if (_restPath == -1 && this.path.Equals("") && (name.Equals("feed") || name.Equals("entry")))
               {
                  if (name.Equals("feed"))
                  {
                     this._restType = 1;
                  }
                  else
                  {
                     this._restType = 2;
                  }
                  this._restPath = 0;
               }
					if (this._restType != 0)
					{
						return;
					}
					this.path = this.path + "/" + name;
					// Paths are compared in lower case, so tag case does not matter.
					string key = this.path.ToLower();
               if (key.Equals("/service/workspace/collection") || key.Equals("/service/workspace/singleton") 
                  || key.Equals("/service/workspace/function-import"))
					{
						string url = this.atomReader.XmlGetValue("href");
						// A relative href is put after BaseUrl, so "People" under a BaseUrl ending
						// in "/svc/" gives ".../svc/People".
						if (!url.StartsWith("http"))
						{
							url = base.BaseUrl + url;
						}
						TableInfo _table = new TableInfo();
						_table.Url = url;
						if (name.ToLower().Equals("collection"))
						{
							_table.Kind = "EntitySet";
						}
						else if (name.ToLower().Equals("singleton"))
						{
							_table.Kind = "Singleton";
						}
						else if (name.ToLower().Equals("function-import"))
						{
							_table.Kind = "FunctionImport";
						}
						this._tables.Add(_table);
						if (this.tableFilter != null)
						{
							// The service document already lists the ReadFeed table, so the
							// pending copy is dropped to avoid a duplicate row.
							if (this.tableFilter.Url.Equals(_table.Url))
							{
								this.tableFilter = null;
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				this.fault = ex;
			}
		}

		
		/// <summary>
		/// In payload mode a closing feed or entry tag only sets _restPath to 1. Otherwise a
		/// closing title under a listed resource names the most recently added table. The last path
		/// segment is removed only when no fault is stored, and buffer is always cleared.
		/// </summary>
		public void OnEndElement(string uri, string localName, string name, bool isEmpty)
		{
			try
			{
				if (this._restType != 0)
				{
               if (this._restPath != 1 && (name.Equals("feed") || name.Equals("entry")))
               {
                  this._restPath = 1;
               }
               return;
				}
				string key = this.path.ToLower();
				if (key.Equals("/service/workspace/collection/title") || 
               key.Equals("/service/workspace/singleton/title") || key.Equals("/service/workspace/function-import/title"))
				{
					TableInfo _schema = this._tables.getRow(this._tables.Count - 1);
					_schema.Name = this.buffer;
				}
				if (this.fault == null)
				{
					this.path = StringSlicer.substring(this.path, 0, this.path.LastIndexOf('/'));
				}
			}
			catch (System.Exception exception)
			{
				this.fault = exception;
			}
			this.buffer = "";
		}
		
		/// <summary>
		/// A named object adds a path segment. An unnamed object at /json/value or
		/// /json/d/EntitySets starts a new TableInfo for the values that follow.
		/// </summary>
		public void OnJsonStartObject(string data)
		{
			try
			{
				if (this.fault == null)
				{
					if (!data.Equals(""))
					{
						this.path = this.path + "/" + data;
               }
					if ((this.path.ToLower().Equals("/json/value")
                  || this.path.ToLower().Equals("/json/d/entitysets")) && data.Equals(""))
					{
						TableInfo _table = new TableInfo();
						this._tables.Add(_table);
					}
				}
			}
			catch (System.Exception exception)
			{
				this.fault = exception;
			}
		}

		/// <summary>
		/// Values under /json/value set the name (from name or tablename), the kind or the url of
		/// the last table, and a relative url is put after BaseUrl. At /json/d/EntitySets an
		/// unnamed value is the set name itself, and the URL becomes BaseUrl plus that name. Only
		/// named values remove a path segment.
		/// </summary>
		public void OnJsonValueEnd(string data)
		{
			try
			{
				if (this.path.ToLower().StartsWith("/json/value/"))
				{
					TableInfo _table = this._tables.getRow(this._tables.Count - 1);
					if (this.path.ToLower().Equals("/json/value/name") || this.path.ToLower().Equals("/json/value/tablename"))
					{
						_table.Name = StringUtil.JsonUnquote(this.buffer, true);
					}
					else if (this.path.ToLower().Equals("/json/value/kind"))
					{
						_table.Kind = StringUtil.JsonUnquote(this.buffer, true);
					}
					else if (this.path.ToLower().Equals("/json/value/url"))
					{
						string _url = StringUtil.JsonUnquote(this.buffer, true);
						if (!_url.StartsWith("http"))
						{
							_url = base.BaseUrl + _url;
						}
						_table.Url = StringUtil.JsonUnquote(_url, true);
					}
				}
				else if (this.path.ToLower().Equals("/json/d/entitysets") && data.Equals(""))
				{
					TableInfo _table = this._tables.getRow(this._tables.Count - 1);
					_table.Name = StringUtil.JsonUnquote(this.buffer, true);
					_table.Url = base.BaseUrl + _table.Name;
				}
				if (this.fault == null && !data.Equals(""))
				{
					this.path = StringSlicer.substring(this.path, 0, this.path.LastIndexOf('/'));
				}
			}
			catch (System.Exception exception)
			{
				this.fault = exception;
			}
			this.buffer = "";
		}

		/// <summary>
		/// Values are normalized before being stored. An error is kept in fault and stops later
		/// values and rows.
		/// </summary>
		void PutValue(string name, string value)
		{
			try
			{
				if (this.fault == null)
				{
					value = StringUtil.Normalize(value);
					base.Context.SetValue(name, value);
				}
			}
			catch (System.Exception exception)
			{
				this.fault = exception;
			}
		}

		void EndEntry()
		{
			try
			{
				if (this.fault == null)
				{
					base.Context.EndRow();
				}
			}
			catch (System.Exception exception)
			{
				this.fault = exception;
			}
		}

		/// <summary>
		/// Insertion sort by CompareTo, which is culture-sensitive. A table goes before the first
		/// one with a strictly greater name, so equal names keep their input order. For example B1,
		/// A, B2 (both named B) become A, B1, B2.
		/// </summary>
		ItemList<TableInfo> SortTables(ItemList<TableInfo> _tables)
		{
			ItemList<TableInfo> _sortedTables = new ItemList<TableInfo>();

			// insert each table before the first one with a greater name
			for (int i = 0; i < _tables.Count; i++)
			{
				TableInfo _table = _tables.getRow(i);
				string _tableName = _table.Name;
				bool _swapped = false;
				// compare
				for (int j = 0; j < _sortedTables.Count; j++)
				{
					TableInfo _sortedTable = _sortedTables.getRow(j);
					if (_tableName.CompareTo(_sortedTable.Name) < 0)
					{
						_sortedTables.Insert(_table, j);
						_swapped = true;
						break;
					}
				}
				if (!_swapped)
				{
					_sortedTables.Add(_table);
				}
			}
			return _sortedTables;
		}
		
		/// <summary>
		/// Keeps the text after the first colon, so "d:entry" becomes "entry"; a name with no colon
		/// is returned as it is.
		/// </summary>
		string StripPrefix(string s)
		{
			string _ret;
			if (s.IndexOf(':') != -1)
				_ret = StringSlicer.right(s, s.IndexOf(':') + 1);
			else
				_ret = s;
			return _ret;
		}
	
		public void OnText(string text)
		{
		}
		
		public void OnEntityDeclaration(string s)
		{
		}
		
		/// <summary>
		/// IAtomHandler.mq forwards here, and the end of parsing needs no action.
		/// </summary>
		public void OnFinish()
		{
		}

	}
}
