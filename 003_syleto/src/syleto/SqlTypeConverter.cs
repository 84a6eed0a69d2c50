/*
 * Maps between integer type codes, SQL column type text, .NET type names, strings and a binary
 * form written through Lup and read through Lur. GetColumnDefinition and GetColumnType turn a code
 * into column text, and GetColumnType also fills a two-slot precision array. GetFieldType turns a
 * type name into a code. ParseValue turns a string into a typed object using the Parse helpers,
 * and WriteValue and ReadValue move such objects to and from the binary form.
 */
using System;

namespace syleto
{
	internal sealed class SqlTypeConverter
	{
		/// <summary>
		/// Type 16 is the only case that depends on length: with allowText set, a length above 512
		/// gives "TEXT"; otherwise (16, 100, true), for example, gives "varchar(100)". Any code
		/// without a branch also gives "TEXT".
		/// </summary>
		public static string GetColumnDefinition(int type, int length, bool allowText)
		{
			string format;
			bool matches = (type == 16);
			if (matches)
			{
				matches = (allowText && length > 512);
				if (matches)
				{
					return "TEXT";
				}
				format = "varchar({0})";
				return string.Format(format, length);
			}
			else
			{
				matches = (type == 8);
				if (matches)
				{
					return "double(10, 5)";
				}
				else
				{
					matches = (type == 7);
					if (matches)
					{
						return "decimal(10,5)";
					}
					else
					{
						matches = (type == 11);
						if (matches)
						{
							return "int(11)";
						}
						else
						{
							matches = (type == 12);
							if (matches)
							{
								return "int(11)";
							}
							else
							{
								matches = (type == 10);
								if (matches)
								{
									return "int(11)";
								}
								else
								{
									matches = (type == 5);
									if (matches)
									{
										return "date";
									}
									else
									{
										matches = (type == 6);
										if (matches)
										{
											return "datetime";
										}
										else
										{
											matches = (type == 3);
											if (matches)
											{
												return "TINYINT(1)";
											}
											else
											{
												return "TEXT";
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// precision must have at least two slots. Every listed code sets both slots, using -1
		/// where a part does not apply, but an unlisted code returns "TEXT" and leaves both slots
		/// untouched.
		/// </summary>
		public static string GetColumnType(int type, int[] precision)
		{
			bool matches = (type == 16);
			string result;
			if (matches)
			{
				precision[0] = -1;
				precision[1] = -1;
				result = "varchar";
			}
			else
			{
				matches = (type == 8);
				if (matches)
				{
					precision[0] = 10;
					precision[1] = 5;
					result = "double";
				}
				else
				{
					matches = (type == 7);
					if (matches)
					{
						precision[0] = 10;
						precision[1] = 5;
						result = "decimal";
					}
					else
					{
						matches = (type == 11);
						if (matches)
						{
							precision[0] = 10;
							precision[1] = 0;
							result = "int";
						}
						else
						{
							matches = (type == 10);
							if (matches)
							{
								precision[0] = 10;
								precision[1] = 0;
								result = "int";
							}
							else
							{
								matches = (type == 12);
								if (matches)
								{
									precision[0] = 10;
									precision[1] = 0;
									result = "int";
								}
								else
								{
									matches = (type == 5);
									if (matches)
									{
										precision[0] = -1;
										precision[1] = -1;
										result = "date";
									}
									else
									{
										matches = (type == 6);
										if (matches)
										{
											precision[0] = -1;
											precision[1] = -1;
											result = "datetime";
										}
										else
										{
											matches = (type == 3);
											if (matches)
											{
												precision[0] = 1;
												precision[1] = -1;
												result = "TINYINT";
											}
											else
											{
												result = "TEXT";
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Matching ignores case and an optional "System." prefix; the 7 passed to dmr.p is the
		/// length of that prefix. For example, "int32" upper-cases to "INT32" and returns 3, and
		/// any unlisted name returns 253, the same as STRING. A null typeName throws from ToUpper.
		/// </summary>
		public static int GetFieldType(string typeName)
		{
			string text = typeName.ToUpper();
			bool matches = text.StartsWith("SYSTEM.");
			if (matches)
			{
				text = dmr.p(text, 7);
			}
			matches = text.Equals("STRING");
			if (matches)
			{
				return 253;
			}
			matches = text.Equals("DOUBLE");
			if (matches)
			{
				return 5;
			}
			matches = (text.Equals("INT") || text.Equals("INT32") || text.Equals("INTEGER"));
			if (matches)
			{
				return 3;
			}
			matches = text.Equals("LONG");
			if (matches)
			{
				return 8;
			}
			matches = text.Equals("DATE");
			if (matches)
			{
				return 10;
			}
			matches = text.Equals("DATETIME");
			if (matches)
			{
				return 12;
			}
			matches = (text.Equals("BOOLEAN") || text.Equals("BIT"));
			if (matches)
			{
				return 1;
			}
			return 253;
		}

		/// <summary>
		/// Any exception inside is caught and discarded, so the method never reports a failure.
		/// Code 6 and codes without a case write nothing.
		/// </summary>
		public static void WriteValue(int type, Lup writer, System.Text.Encoding encoding, string value)
		{
			try
			{
				object parsed = SqlTypeConverter.ParseValue(type, value);
				switch (type)
				{
				case 1:
					writer.sq((byte)parsed);
					break;
				case 2:
					writer.sr((short)parsed);
					break;
				case 4:
					writer.sG((float)parsed);
					break;
				case 5:
					writer.sD((double)parsed);
					break;
				case 6:
					break;
				case 3:
					writer.sA((int)parsed);
					break;
				case 8:
					writer.sI((long)parsed);
					break;
				case 10:
				{
					// These calls pair with ReadValue's case 10: a leading byte, then the three
					// values that ReadValue reads as year, month and day.
					LvJ date = (LvJ)parsed;
					writer.sq(4);
					writer.sr(date.u());
					writer.sq(date.O());
					writer.sq(date.V());
					break;
				}
				case 11:
				{
					LvJ date = (LvJ)parsed;
					// Code 11 writes the byte 12, then five zero bytes, three date values and one
					// int. ReadValue's case 11 reads the same shape and rebuilds the value on
					// 1970-01-01, keeping only the hour, minute and second.
					writer.sq(12);
					writer.ss(new byte[5]);
					writer.sq(date.x());
					writer.sq(date.d());
					writer.sq(date.p());
					writer.sA(date.J());
					break;
				}
				case 7:
				case 12:
				{
					LvJ date = (LvJ)parsed;
					// Codes 7 and 12 share one layout: the byte 11, then the code-10 date values,
					// followed by the code-11 time values and the int.
					writer.sq(11);
					writer.sr(date.u());
					writer.sq(date.O());
					writer.sq(date.V());
					writer.sq(date.x());
					writer.sq(date.d());
					writer.sq(date.p());
					writer.sA(date.J());
					break;
				}
				case 15:
				case 253:
				case 254:
					LGu.K(writer, (string)parsed, encoding);
					break;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns null for code 6, for codes without a case, and whenever a read throws, because
		/// the catch swallows the exception. The string codes cast the reader to LuJ, so a Lur that
		/// is not an LuJ also ends in that catch.
		/// </summary>
		public static object ReadValue(int type, Lur reader, System.Text.Encoding encoding)
		{
			try
			{
				switch (type)
				{
				case 1:
					return reader.sv();
				case 2:
					return reader.sk();
				case 4:
					return LuJ.W(reader.DZ(4));
				case 5:
					return LuJ.g(reader.DZ(8));
				case 6:
					return null;
				case 3:
					return reader.sB();
				case 8:
					return reader.sh();
				case 10:
				{
					reader.sv();
					int year = reader.sk();
					int month = reader.sv();
					int day = reader.sv();
					return new LvJ(year, month, day);
				}
				case 11:
				{
					reader.sv();
					reader.DZ(5);
					int hour = reader.sv();
					int minute = reader.sv();
					int second = reader.sv();
					reader.sB();
					return new LvJ(1970, 1, 1, hour, minute, second);
				}
				case 7:
				case 12:
				{
					reader.sv();
					int year = reader.sk();
					int month = reader.sv();
					int day = reader.sv();
					int hour = reader.sv();
					int minute = reader.sv();
					int second = reader.sv();
					reader.sB();
					return new LvJ(year, month, day, hour, minute, second);
				}
				case 15:
				case 249:
				case 250:
				case 251:
				case 252:
				case 253:
				case 254:
					return LGu.R((LuJ)reader, encoding);
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// Null stays null. An empty string becomes null unless the code is 254, 253 or 15, which
		/// keep it as "". For code 16, a dmr.u match with "true" or "1" gives "1" and anything else
		/// gives "0". Code 1 turns "true" or "false" into "1" or "0" and passes other text through
		/// unchanged.
		/// </summary>
		public static string NormalizeValue(int type, string value)
		{
			bool matches = value == null;
			string result;
			if (matches)
			{
				result = null;
			}
			else
			{
				matches = (value.Length > 0 || type == 254 || type == 253 || type == 15);
				if (matches)
				{
					switch (type)
					{
					case 16:
						matches = (dmr.u(value, "true") || dmr.u(value, "1"));
						if (matches)
						{
							result = "1";
							return result;
						}
						result = "0";
						return result;
					case 1:
						matches = (dmr.u(value, "true") || dmr.u(value, "false"));
						if (matches)
						{
							result = (dmr.u(value, "true") ? "1" : "0");
							return result;
						}
						result = value;
						return result;
					case 10:
						// An unparsable date is replaced by DefaultDate, so that value is
						// formatted in place of the input and no error is raised.
						result = SqlTypeConverter.ParseDate(value, null, SqlTypeConverter.DefaultDate).a();
						return result;
					case 12:
						result = SqlTypeConverter.ParseDate(value, null, SqlTypeConverter.DefaultDate).C();
						return result;
					default:
						result = value;
						return result;
					}
				}
				else
				{
					result = null;
				}
			}
			return result;
		}

		/// <summary>
		/// The numeric and date cases never throw, because their helpers catch failures and return
		/// the fallback given here: 0 for numbers and DefaultDate for dates. The string codes 15,
		/// 253 and 254 return the input unchanged, while code 6 and unknown codes give null.
		/// </summary>
		public static object ParseValue(int type, string value)
		{
			object result;
			switch (type)
			{
			case 1:
				result = SqlTypeConverter.ParseByte(value, 0);
				break;
			case 2:
				result = SqlTypeConverter.ParseShort(value, 0);
				break;
			case 3:
				result = SqlTypeConverter.ParseInt(value, 0);
				break;
			case 4:
				result = SqlTypeConverter.ParseFloat(value, 0f);
				break;
			case 5:
				result = SqlTypeConverter.ParseDouble(value, 0.0);
				break;
			case 6:
				result = null;
				break;
			case 7:
				result = SqlTypeConverter.ParseDate(value, null, SqlTypeConverter.DefaultDate);
				break;
			case 8:
				result = SqlTypeConverter.ParseLong(value, 0L);
				break;
			case 10:
				result = SqlTypeConverter.ParseDate(value, null, SqlTypeConverter.DefaultDate);
				break;
			case 11:
				result = SqlTypeConverter.ParseDate(value, null, SqlTypeConverter.DefaultDate);
				break;
			case 12:
				result = SqlTypeConverter.ParseDate(value, null, SqlTypeConverter.DefaultDate);
				break;
			case 15:
				result = value;
				break;
			case 253:
				result = value;
				break;
			case 254:
				result = value;
				break;
			default:
				result = null;
				break;
			}
			return result;
		}

		/// <summary>
		/// Tries byte.Parse first, so "255" gives 255. For "256", "-1", null or non-numeric text,
		/// byte.Parse throws; a dmr.u match with "true" or "false" then gives 1 or 0, and anything
		/// else returns defaultValue.
		/// </summary>
		public static byte ParseByte(string text, byte defaultValue)
		{
			try
			{
				return byte.Parse(text);
			}
			catch (Exception)
			{
				bool matches = dmr.u(text, "true");
				if (matches)
				{
					return 1;
				}
				matches = dmr.u(text, "false");
				if (matches)
				{
					return 0;
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// As in the other numeric helpers, any exception from the framework parse, including an
		/// overflow such as "40000" for a short, yields defaultValue.
		/// </summary>
		public static short ParseShort(string text, short defaultValue)
		{
			short result;
			try
			{
				result = short.Parse(text);
			}
			catch (Exception)
			{
				result = defaultValue;
			}
			return result;
		}

		/// <summary>
		/// double.Parse and float.Parse use the current culture's number format, so the decimal
		/// separator they accept follows the thread culture.
		/// </summary>
		public static double ParseDouble(string text, double defaultValue)
		{
			double result;
			try
			{
				result = double.Parse(text);
			}
			catch (Exception)
			{
				result = defaultValue;
			}
			return result;
		}

		public static float ParseFloat(string text, float defaultValue)
		{
			float result;
			try
			{
				result = float.Parse(text);
			}
			catch (Exception)
			{
				result = defaultValue;
			}
			return result;
		}

		public static int ParseInt(string text, int defaultValue)
		{
			int result;
			try
			{
				result = int.Parse(text);
			}
			catch (Exception)
			{
				result = defaultValue;
			}
			return result;
		}

		public static long ParseLong(string text, long defaultValue)
		{
			long result;
			try
			{
				result = long.Parse(text);
			}
			catch (Exception)
			{
				result = defaultValue;
			}
			return result;
		}

		/// <summary>
		/// A non-empty format selects LvJ.W(text, format); otherwise LvJ.m(text) is used. Any
		/// exception from either call returns defaultValue, which ParseValue and NormalizeValue
		/// always pass as the DefaultDate field.
		/// </summary>
		public static LvJ ParseDate(string text, string format, LvJ defaultValue)
		{
			LvJ result;
			try
			{
				bool hasFormat = format != null && format.Length > 0;
				if (hasFormat)
				{
					result = LvJ.W(text, format);
				}
				else
				{
					result = LvJ.m(text);
				}
			}
			catch (Exception)
			{
				result = defaultValue;
			}
			return result;
		}

		public SqlTypeConverter()
		{
		}

		public static LvJ DefaultDate = new LvJ(1970, 1, 1, 0, 0, 0);
	}
}
