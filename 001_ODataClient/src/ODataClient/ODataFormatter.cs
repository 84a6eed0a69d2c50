/*
 * Turns column values into OData payload text and into URL literals. BuildEntryXml and
 * BuildJsonEntry walk a keyed map of ColumnDescriptor objects. They recurse into child columns
 * through _getEdmValueElement and _getEdmJsonValue, which hand leaf values to FormatXmlValue and
 * FormatJsonValue, and those send temporal types through FormatTemporal. FormatLiteral, reached
 * directly or through FormatValue and FormatDate, writes URL literals, and ParseLiteral strips the
 * same decorations. The version argument chooses between the 4.0 rules and the older ones, and
 * every temporal conversion uses one shared static DateTimeValue.
 */
using System;

namespace ODataClient
{
	class ODataFormatter
	{
		/// <summary>
		/// Shared by every temporal conversion in this class; each use begins with setText on the
		/// value being converted.
		/// </summary>
		static DateTimeValue _dateConverter = new DateTimeValue();

		/// <summary>
		/// Chooses the format by exact, case-sensitive Edm type name. Edm.DateTime and Edm.Date
		/// pass through toXmlDateTimeString before formatting with their own format.
		/// Edm.DateTimeOffset is formatted directly with the zone format. Any other type, such as
		/// Edm.Time or Edm.TimeOfDay, is formatted with an empty format string.
		/// </summary>
		public static string FormatTemporal(string text, string type, string date_fmt, string date_time_fmt, string date_time_zone_fmt)
		{
			string _ret;
			if (type.Equals("Edm.DateTime"))
			{
				_ret = _dateConverter.setText(text).toXmlDateTimeString().formatDateTime(date_time_fmt);
			}
			else if (type.Equals("Edm.DateTimeOffset"))
			{
				_ret = _dateConverter.setText(text).formatDateTime(date_time_zone_fmt);
			}
			else if (type.Equals("Edm.Date"))
			{
				_ret = _dateConverter.setText(text).toXmlDateTimeString().formatDateTime(date_fmt);
			}
			else
			{
				_ret = _dateConverter.setText(text).formatDateTime("");
			}
			return _ret;
		}

		/// <summary>
		/// Builds one Atom entry as text. Each column in null_cols becomes an element inside
		/// m:properties. The id element is left out when uri is empty, and links is inserted as
		/// given. prefix indents the outer lines. Below version 4.0 the dataservices namespace is
		/// used; from 4.0 the OASIS namespace is used and "/data" is added for the d prefix. For
		/// example, version 3.0 gives xmlns:d ending in dataservices and xmlns:m ending in
		/// dataservices/metadata.
		/// </summary>
		public static string BuildEntryXml(string uri, string links, string prefix, string dsNamespace,
			string typeName, KeyedTypeMap<string, ColumnDescriptor> null_cols, double version, string date_fmt, 
			string date_time_fmt, string date_time_zone_fmt)
		{
			InfoBuilder builder = new InfoBuilder();
			// The enumerator yields keys, and each descriptor is fetched again with Get.
			FieldEnumerator _null_col_iter = null_cols.GetEnumerator();
			while (_null_col_iter.MoveNext())
			{
				ColumnDescriptor _col = null_cols.Get((string)_null_col_iter.Current);
				// Property lines get a fixed six-space indent and do not follow prefix.
				builder.Append(_getEdmValueElement(_col, "      ", date_fmt, date_time_fmt, 
					date_time_zone_fmt, version));
			}

			string _namespace = "http://docs.oasis-open.org/odata/ns";
			if (version < 4.0)
			{
				_namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
			}
			// The category term is the namespace and type name joined by a dot and XML-escaped;
			// links is written unescaped on its own line.
			string _ret = prefix + "<entry xmlns:d=\"" + _namespace + (version >= 4.0 ? "/data" : "") + "\" xmlns:m=\"" + _namespace + "/metadata\"  xmlns=\"http://www.w3.org/2005/Atom\">\r\n"
				+ (StringUtil.IsNullOrEmpty(uri) ? "" : prefix + "  <id>" + uri + "</id>\r\n")
				+ prefix + "  <category scheme=\"" + _namespace + "/scheme\" term=\"" + StringUtil.XmlEscape(dsNamespace + "." + typeName) + "\" />\r\n"
				+ (StringUtil.IsNullOrEmpty(links) ? "" : links + "\r\n")
				+ prefix + "  <content type=\"application/xml\">\r\n"
				+ prefix + "    <m:properties>\r\n"
				+ builder.ToString()
				+ prefix + "    </m:properties>\r\n"
				+ prefix + "  </content>\r\n"
				+ prefix + "</entry>";
			return _ret;
		}

		/// <summary>
		/// Handles three cases. A column with children becomes a wrapper element whose m:type gets
		/// a "#" from version 4.0, and its children recurse with two more spaces of indent,
		/// skipping empty results. A collection writes its SortOrder text as given. Any other
		/// column goes to FormatXmlValue, which does not depend on version.
		/// </summary>
		static string _getEdmValueElement(ColumnDescriptor _col, string prefix, string date_fmt, string date_time_fmt,
			string date_time_zone_fmt, double version)
		{
			InfoBuilder builder = new InfoBuilder();
			if (_col.Children.Count > 0)
			{
				builder.Append(prefix + "<d:" + _col.ColumnName + " m:type=\"" + (version >= 4.0 ? "#" : "") + _col.DataType + "\">\r\n");
				FieldEnumerator _col_iter = _col.Children.GetEnumerator();
				while (_col_iter.MoveNext())
				{
					string _element = _getEdmValueElement(_col.Children.Get((string)_col_iter.Current), prefix + "  ", date_fmt, date_time_fmt, date_time_zone_fmt, version);
					if (!StringUtil.IsNullOrEmpty(_element))
					{
						builder.Append(_element);
					}
				}
				builder.Append(prefix + "</d:" + _col.ColumnName + ">\r\n");
			}
			else if (_col.IsCollection || _col.DataType.StartsWith("#Collection("))
			{
				// The collection value is treated as already rendered, so no element, type
				// attribute or escaping is added.
				builder.Append(prefix + _col.SortOrder + "\r\n");
			}
			else
			{
				builder.Append(FormatXmlValue(_col, prefix, date_fmt, date_time_fmt, date_time_zone_fmt));
			}
			return builder.ToString();
		}

      public static string BuildJsonEntry(string uri, string links, string prefix, string dsNamespace, 
			string typeName, KeyedTypeMap<string, ColumnDescriptor> null_cols, double version, string date_fmt, 
			string date_time_fmt, string date_time_zone_fmt, bool omitType)
      {
         InfoBuilder builder = new InfoBuilder();
         string _metaColumn = "";
         if (!omitType)
         {
			   if (version >= 4.0)
			   {
               _metaColumn = prefix + "  \"@odata.type\": " + StringUtil.JsonQuote("#" + dsNamespace + "." + typeName);
			   }
			   else if (version >= 3.0)
			   {
				   _metaColumn = prefix + "  \"odata.type\": " + StringUtil.JsonQuote(dsNamespace + "." + typeName);
			   }
         }
			builder.Append(_metaColumn);
			if (!StringUtil.IsNullOrEmpty(uri))
			{
				// The "@odata.id" key is used for every version.
				builder.Append((builder.Length() > 0 ? "," : "") + "\r\n" + prefix + "  \"@odata.id\": " + StringUtil.JsonQuote(uri));
			}
			FieldEnumerator _null_col_iter = null_cols.GetEnumerator();
			while (_null_col_iter.MoveNext())
			{
				ColumnDescriptor _col = null_cols.Get((string)_null_col_iter.Current);
				builder.Append((builder.Length() > 0 ? "," : "") + "\r\n");
				builder.Append(_getEdmJsonValue(_col, prefix + "  ", date_fmt, date_time_fmt, date_time_zone_fmt));
			}
			// links is appended raw, after a comma only when other members were written.
			string _ret = "{\r\n" + builder.ToString() + (!StringUtil.IsNullOrEmpty(links) && builder.Length() > 0 ? ",\r\n" : "") + (StringUtil.IsNullOrEmpty(links) ? "" : links) + "\r\n}";
			return _ret;
		}

		/// <summary>
		/// A column with children becomes a nested object with children recursed two spaces deeper.
		/// A collection writes its name followed by its raw SortOrder text. A leaf is formatted by
		/// FormatJsonValue with full set, so its name is included.
		/// </summary>
		static string _getEdmJsonValue(ColumnDescriptor _col, string prefix, string date_fmt, string date_time_fmt,
			string date_time_zone_fmt)
		{
			InfoBuilder builder = new InfoBuilder();
			if (_col.Children.Count > 0)
			{
				builder.Append(prefix + StringUtil.JsonQuote(_col.ColumnName) + ": {\r\n");
				FieldEnumerator _col_iter = _col.Children.GetEnumerator();
				// _j counts the children visited so that only the first one written goes without a
				// leading comma.
				int _j = 0;
				while (_col_iter.MoveNext())
				{
					string _element = _getEdmJsonValue(_col.Children.Get((string)_col_iter.Current), prefix + "  ", date_fmt, date_time_fmt, 
						date_time_zone_fmt);
					if (!StringUtil.IsNullOrEmpty(_element))
					{
						builder.Append((_j > 0 ? ",\r\n" : "") + _element);
					}
					_j++;
				}
				builder.Append("\r\n" + prefix + "}");
			}
			else if (_col.IsCollection || _col.DataType.StartsWith("#Collection("))
			{
				builder.Append(prefix + StringUtil.JsonQuote(_col.ColumnName) + ": ");
				builder.Append(_col.SortOrder);
			}
			else
			{
				string _element = FormatJsonValue(_col, prefix, date_fmt, date_time_fmt, date_time_zone_fmt, true);
				builder.Append(_element);
			}
			string _ret = builder.ToString();
			return _ret;
		}

		/// <summary>
		/// SortOrder carries the value text, and full decides whether the quoted column name and a
		/// colon come first. A null or empty value always gives null, and this check runs before
		/// the type is looked at.
		/// </summary>
		public static string FormatJsonValue(ColumnDescriptor _col, string prefix, string date_fmt, string date_time_fmt,
				string date_time_zone_fmt, bool full)
		{
			InfoBuilder builder = new InfoBuilder();
			if (_col.SortOrder == null || _col.SortOrder.Equals(""))
			{
				builder.Append(prefix + StringUtil.JsonQuote(_col.ColumnName) + ": null");
			}
			else if (_col.DataType.StartsWith("Collection(") || _col.DataType.StartsWith("#Collection("))
			{
				string _type = _col.DataType;
				// The element type is the text between the first "(" and the first ")". For
				// example "Collection(Edm.Int32)" gives "Edm.Int32".
				_type = StringSlicer.substring(_type, _type.IndexOf('(') + 1, _type.IndexOf(')'));
				// One scratch descriptor is reused for every element, with only its SortOrder
				// changed on each pass.
				ColumnDescriptor _colType = new ColumnDescriptor();
				_colType.DataType = _type;
				string[] _elements = StringUtil.Split(_col.SortOrder, true, ',');
				InfoBuilder arrayBuilder = new InfoBuilder();
				foreach (string _element in _elements)
				{
					_colType.SortOrder = _element;
					arrayBuilder.Append((arrayBuilder.Length() > 0 ? "," : "") + FormatJsonValue(_colType, prefix, date_fmt, date_time_fmt, date_time_zone_fmt, false));
				}
				builder.Append(full ? prefix + StringUtil.JsonQuote(_col.ColumnName) + ": " : "");
				// When no element is produced, the result is null rather than an empty array.
				builder.Append(arrayBuilder.Length() == 0 ? "null" : "[" + arrayBuilder.ToString() + "]");
			}
			else
			{
				// SortOrder is not empty at this point, so _special is true only for types
				// starting with "Edm." that are not in the listed string, binary, duration, guid
				// and numeric group. Types without the "Edm." prefix, such as enum or custom
				// names, land in the plain branch. For example Edm.Boolean is special, while a
				// type such as Edm.GeographyPoint falls through to the error below.
				bool _special = (StringUtil.IsNullOrEmpty(_col.SortOrder) || _col.DataType.StartsWith("Edm.")) 
					&& !_col.DataType.Equals("Edm.String")
					&& !_col.DataType.Equals("Edm.Binary") && !_col.DataType.Equals("Edm.Duration")
               && !_col.DataType.Equals("") && !_col.DataType.Equals("Edm.Decimal") && !_col.DataType.Equals("Edm.Double") && !_col.DataType.Equals("Edm.Single")
					&& !_col.DataType.Equals("Edm.Guid") && !_col.DataType.Equals("Edm.Int16")
               && !_col.DataType.Equals("Edm.Int32") && !_col.DataType.Equals("Edm.Int64") && !_col.DataType.Equals("Edm.SByte") && !_col.DataType.Equals("Edm.Byte");
				if (!_special)
				{
					// Because && binds tighter than ||, this is true for every type outside the
					// eight numeric ones, and also for the values NaN, INF and -INF of any type.
					// These values are handed to ToJsonLiteral as non-numeric.
					bool _nonNumeric = !_col.DataType.Equals("Edm.Byte") && !_col.DataType.Equals("Edm.SByte") && !_col.DataType.Equals("Edm.Int16")
					&& !_col.DataType.Equals("Edm.Int32") && !_col.DataType.Equals("Edm.Int64") && !_col.DataType.Equals("Edm.Single")
					&& !_col.DataType.Equals("Edm.Double") && !_col.DataType.Equals("Edm.Decimal") || _col.SortOrder.Equals("NaN")
					|| _col.SortOrder.Equals("INF") || _col.SortOrder.Equals("-INF");
					if (!_nonNumeric && StringUtil.IsNullOrEmpty(_col.SortOrder))
					{
						_col.SortOrder = "null";
					}
         			builder.Append((full ? prefix + StringUtil.JsonQuote(_col.ColumnName) + ": " : "") + StringUtil.ToJsonLiteral(_col.SortOrder, _nonNumeric));
				}
				else if (_col.DataType.Equals("Edm.Boolean"))
				{
         			// The value is lower-cased first, so "True" becomes "true".
         			builder.Append((full ? prefix + StringUtil.JsonQuote(_col.ColumnName) + ": " : "") + StringUtil.ToJsonLiteral(_col.SortOrder.ToLower(), true));
				}
				else if (_col.DataType.Equals("Edm.Date") || _col.DataType.Equals("Edm.DateTime") || _col.DataType.Equals("Edm.DateTimeOffset") || _col.DataType.Equals("Edm.Time") || _col.DataType.Equals("Edm.TimeOfDay"))
				{
       				// Temporal values are formatted by FormatTemporal and then JSON-quoted.
       				builder.Append((full ? prefix + StringUtil.JsonQuote(_col.ColumnName) + ": " : "") + StringUtil.JsonQuote(FormatTemporal(_col.SortOrder, _col.DataType, date_fmt, date_time_fmt, date_time_zone_fmt)));
				}
				else
				{
					// Any other special Edm type, for example Edm.Geography types, raises an error
					// naming the type.
					throw ResourceStrings.CreateError("ADO Core", 
               "The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", 
						new object[] { _col.DataType });
				}
			}
			return builder.ToString();
		}



		/// <summary>
		/// Writes one d: element per value. An empty value gives an element with m:null="true". For
		/// a collection, each comma-separated element becomes its own element under the same column
		/// name, with no wrapper. For example "Collection(Edm.String)" with "a,b" gives two d
		/// elements typed Edm.String. The other cases follow the same special-type split as
		/// FormatJsonValue.
		/// </summary>
		public static string FormatXmlValue(ColumnDescriptor _col, string prefix, 
			string date_fmt, string date_time_fmt, string date_time_zone_fmt)
		{
			string _ret = "";
			if (_col.SortOrder.Equals(""))
			{
				_ret = prefix + "<d:" + _col.ColumnName + " m:null=\"true\"/>\r\n";
			}
			else if (_col.DataType.StartsWith("Collection(") || _col.DataType.StartsWith("#Collection("))
			{
				string _type = _col.DataType;
				_type = StringSlicer.substring(_type, _type.IndexOf('(') + 1, _type.IndexOf(')'));
				ColumnDescriptor _colType = new ColumnDescriptor();
				_colType.DataType = _type;
				// The element name is copied so that every item of the collection is written under
				// the column's own name.
				_colType.ColumnName = _col.ColumnName;
				string[] _elements = StringUtil.Split(_col.SortOrder, true, ',');
				InfoBuilder builder = new InfoBuilder();
				foreach (string _element in _elements)
				{
					_colType.SortOrder = _element;
					builder.Append(FormatXmlValue(_colType, prefix, date_fmt, date_time_fmt, date_time_zone_fmt));
				}
				_ret = builder.ToString();
			}
			else
			{
				bool _special = (StringUtil.IsNullOrEmpty(_col.SortOrder) || _col.DataType.StartsWith("Edm.")) 
					&& !_col.DataType.Equals("Edm.String") && !_col.DataType.Equals("") && !_col.DataType.Equals("Edm.Binary") && !_col.DataType.Equals("Edm.Duration") && !_col.DataType.Equals("") && !_col.DataType.Equals("Edm.Decimal")
					&& !_col.DataType.Equals("Edm.Double") && !_col.DataType.Equals("Edm.Single") && !_col.DataType.Equals("Edm.Guid") && !_col.DataType.Equals("Edm.Int16")
					&& !_col.DataType.Equals("Edm.Int32") && !_col.DataType.Equals("Edm.Int64") && !_col.DataType.Equals("Edm.SByte") && !_col.DataType.Equals("Edm.Byte");
				if (!_special)
				{
					// A "#" is put before m:type only when the type does not start with "Edm", and
					// the value is XML-escaped.
					_ret = prefix + "<d:" + _col.ColumnName + " m:type=\"" + (_col.DataType.StartsWith("Edm") ? "" : "#") + _col.DataType + "\">" + StringUtil.XmlEscape(_col.SortOrder) + "</d:" + _col.ColumnName + ">\r\n";
				} 
				else if (_col.DataType.Equals("Edm.Boolean"))
				{
					_ret = prefix + "<d:" + _col.ColumnName + " m:type=\"Edm.Boolean\">" + StringUtil.XmlEscape(_col.SortOrder.ToLower()) + "</d:" + _col.ColumnName + ">\r\n";
				}
				else if (_col.DataType.Equals("Edm.Date") || _col.DataType.Equals("Edm.DateTime") || _col.DataType.Equals("Edm.DateTimeOffset") || _col.DataType.Equals("Edm.Time") || _col.DataType.Equals("Edm.TimeOfDay"))
				{
					// Temporal values keep their Edm type in m:type; the text comes from
					// FormatTemporal and is then escaped.
					_ret = prefix + "<d:" + _col.ColumnName + " m:type=\"" + _col.DataType + "\">" + StringUtil.XmlEscape(FormatTemporal(_col.SortOrder, _col.DataType, date_fmt, date_time_fmt, date_time_zone_fmt)) + "</d:" + _col.ColumnName + ">\r\n";
				}
				else
				{
					throw ResourceStrings.CreateError("ADO Core", 
						"The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", 
						new object[] { _col.DataType });
				}
			}
			return _ret;
		}

		/// <summary>
		/// Calls FormatValue with fixed ISO-style date, date-time and offset formats, and with URL
		/// encoding on.
		/// </summary>
		public static string FormatDate(string type, string text, double version, string value_fmt, bool true_value)
		{
         return FormatValue(type, text, version, value_fmt, true_value, "yyyy-MM-dd", "yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss.fffzzz", true);
		}

      /// <summary>
      /// Calls FormatLiteral with dateAsDateTime off; FormatLiteral may still turn it on for short
      /// date-only text.
      /// </summary>
      public static string FormatValue(string type, string text, double version, string value_fmt, bool true_value, string dt_fmt,
         string dttm_fmt, string dttmz_fmt, bool encode)
      {
         return FormatLiteral(type, text, version, value_fmt, true_value, dt_fmt, dttm_fmt, dttmz_fmt, encode, false);
      }

      /// <summary>
      /// Builds a URL literal from a type name and value text. Checks run in order: null text
      /// becomes the word null, then a non-empty value_fmt wraps the text, then the version rules
      /// apply. Types with no matching rule, for example numbers and guids from 4.0 or edm.date
      /// below 4.0, are returned unchanged.
      /// </summary>
      public static string FormatLiteral(string type, string text, double version, string value_fmt, bool true_value, string dt_fmt,
         string dttm_fmt, string dttmz_fmt, bool encode, bool dateAsDateTime)
		{
			type = type.ToLower();

			// Text before an inner "edm." is dropped, so "x.edm.string" becomes "edm.string". A
			// name that starts with "edm." is kept as it is.
			if (type.IndexOf("edm.") > 0)
			{
				type = StringSlicer.right(type, type.IndexOf("edm."));
			}
			// Date-typed text of at most 10 characters with no colon, such as the yyyy-MM-dd form,
			// is treated as a date without a time when converted.
			if ((type.Equals("edm.datetime") || type.Equals("edm.date") || type.Equals("edm.datetimeoffset")) 
				&& !StringUtil.IsNullOrEmpty(text) && text.Length <= 10 && text.IndexOf(':') == -1)
			{
				dateAsDateTime = true;
			}

			if (text == null)
			{
				text = "null";
			}
			else if (!StringUtil.IsNullOrEmpty(value_fmt))
			{
				// value_fmt takes priority over every type rule. For example "X" and "abc" give
				// X'abc', with no escaping or encoding.
				text = value_fmt + "'" + text + "'";
			}
			else if (version >= 4.0)
			{
				if (type.Equals("edm.date"))
				{
					if (!StringUtil.IsNullOrEmpty(text))
					{
                  // From 4.0, dates and offsets are written bare, with no type prefix or quotes.
                  text = _dateConverter.setText(text, dateAsDateTime).toXmlDateTimeString().formatDateTime(dt_fmt, true_value);
					}
				}
				else if (type.Equals("edm.datetimeoffset"))
				{
					if (!StringUtil.IsNullOrEmpty(text))
					{
						text = _dateConverter.setText(text, dateAsDateTime).formatDateTime(dttmz_fmt, true_value);
					}
				}
				else if (type.Equals("edm.timeofday"))
				{
					if (!StringUtil.IsNullOrEmpty(text))
					{
						text = _dateConverter.setText(text).formatDateTime("");
					}
				}
				else if (type.Equals("edm.binary"))
				{
					text = "binary'" + text + "'";
				}
				else if (type.Equals("edm.duration"))
				{
					text = "duration'" + text + "'";
				}
				else if (type.EndsWith("edm.boolean"))
				{
					text = text.ToLower();
				}
				else if (type.Equals("edm.string"))
				{
					// Single quotes are doubled before URL encoding, so it's becomes 'it''s'
					// before encoding. ParseLiteral undoes these steps in the reverse order.
					text = text.Replace("'", "''");
					text = "'" + (encode ? StringUtil.UrlEncode(text) : text) + "'";
				}
			}
			else
			{
				if (type.Equals("edm.datetime"))
				{
					if (!StringUtil.IsNullOrEmpty(text))
					{
						text = "datetime'" + _dateConverter.setText(text, dateAsDateTime).toXmlDateTimeString().formatDateTime(dttm_fmt, true_value) + "'";
					}
				}
				else if (type.Equals("edm.datetimeoffset"))
				{
					if (!StringUtil.IsNullOrEmpty(text))
					{
						text = "datetimeoffset'" + _dateConverter.setText(text, dateAsDateTime).formatDateTime(dttmz_fmt, true_value) + "'";
					}
				}
				else if (type.Equals("edm.time"))
				{
					if (!StringUtil.IsNullOrEmpty(text))
					{
						text = "time'" + _dateConverter.setText(text).formatDateTime("") + "'";
					}
				}
				else if (type.Equals("edm.guid"))
				{
					text = "guid'" + text + "'";
				}
				else if (type.Equals("edm.int64"))
				{
					// Below 4.0, numbers get a type suffix: 42 as edm.int64 becomes 42l, and the
					// decimal, double and single types get m, d and f.
					text += "l";
				}
				else if (type.Equals("edm.decimal"))
				{
					text += "m";
				}
				else if (type.Equals("edm.double"))
				{
					text += "d";
				}
				else if (type.Equals("edm.single") || type.Equals("edm.float"))
				{
					text += "f";
				}
				else if (type.Equals("edm.binary"))
				{
					text = "binary'" + (encode ? StringUtil.UrlEncode(text) : text) + "'";
				}
				else if (type.EndsWith("edm.boolean"))
				{
					text = text.ToLower();
				}
				else if (type.StartsWith("edm.geography"))
				{
					text = "geography'" + (encode ? StringUtil.UrlEncode(text) : text) + "'";
				}
				else if (type.Equals("edm.string"))
				{
					text = text.Replace("'", "''");
					text = "'" + (encode ? StringUtil.UrlEncode(text) : text) + "'";
				}
			}
			return text;
		}

		/// <summary>
		/// Undoes FormatLiteral. It strips a value_fmt wrapper first. Otherwise, from 4.0 it strips
		/// binary, duration and string quotes; below 4.0 it strips the type prefixes and quotes or
		/// the l, m, d and f suffixes. It then always URL-decodes the text. Null text is returned
		/// as the word null.
		/// </summary>
		public static string ParseLiteral(string type, string text, double version, string value_fmt)
		{
			type = type.ToLower();
			if (type.IndexOf("edm.") > 0)
			{
				type = StringSlicer.right(type, type.IndexOf("edm."));
			}
			if (text == null)
			{
				text = "null";
			}
			// This is tested before any stripping, so only strings that arrived quoted have their
			// doubled quotes collapsed at the end.
			bool quotedString = type.Equals("edm.string") && text.IndexOf("'") == 0;
			if (!StringUtil.IsNullOrEmpty(value_fmt) && text.StartsWith(value_fmt + "'"))
			{
				// Keeps the text after value_fmt and its opening quote and drops the last
				// character, the closing quote. For example "X" and X'abc' give abc.
				text = StringSlicer.substring(text, text.IndexOf(value_fmt) + value_fmt.Length + 1, text.Length - 1);
			}
			else if (version >= 4.0)
			{
				if ((type.Equals("edm.binary") && text.IndexOf("binary'") == 0)
					|| (type.Equals("edm.duration") && text.IndexOf("duration'") == 0)
					|| (type.Equals("edm.string") && text.IndexOf("'") == 0))
				{
					text = StringSlicer.substring(text, text.IndexOf("'") + 1, text.Length - 1);
				}
			}
			else
			{
				if ((type.Equals("edm.datetime") && text.IndexOf("datetime'") == 0)
					|| (type.Equals("edm.datetimeoffset") && text.IndexOf("datetimeoffset'") == 0)
					|| (type.Equals("edm.time") && text.IndexOf("time'") == 0)
					|| (type.Equals("edm.guid") && text.IndexOf("guid'") == 0)
					|| (type.Equals("edm.binary") && text.IndexOf("binary'") == 0)
					|| (type.Equals("edm.geography") && text.IndexOf("geography'") == 0)
					|| (type.Equals("edm.string") && text.IndexOf("'") == 0))
				{
					text = StringSlicer.substring(text, text.IndexOf("'") + 1, text.Length - 1);
				}
				else if ((type.Equals("edm.int64") && text.EndsWith("l"))
					|| (type.Equals("edm.decimal") && text.EndsWith("m"))
					|| (type.Equals("edm.double") && text.EndsWith("d"))
					|| (type.Equals("edm.single") && text.EndsWith("f"))
					|| (type.Equals("edm.float") && text.EndsWith("f")))
				{
					// Drops the one-letter suffix, so 42l becomes 42.
					text = StringSlicer.substring(text, 0, text.Length - 1);
				}
			}
			// Decoding comes before the quote collapse, mirroring FormatLiteral, which doubles
			// quotes and then encodes.
			text = StringUtil.UrlDecode(text);
			if (quotedString)
			{
				text = text.Replace("''", "'");
			}
			return text;
		}
	}
}
