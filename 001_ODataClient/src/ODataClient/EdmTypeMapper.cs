/*
 * Converts between integer type codes and OData Edm type names. One method maps a code to an Edm
 * name, one maps a code to a plain data type name, and one parses an Edm name back to a code;
 * unknown input falls back to string types.
 */
using System;

namespace ODataClient {
	internal class EdmTypeMapper {

		/// <summary>
		/// Codes 5 and 6 both give Edm.DateTime, so "Edm.Date" parsed to 5 comes back as
		/// "Edm.DateTime". Any other unlisted code, including 16, gives Edm.String.
		/// </summary>
		public static string GetEdmTypeName(int adoType) {
			string typeStr = "Edm.String";
			if (adoType == 8)
				typeStr = "Edm.Double";
			else if (adoType == 7)
				typeStr = "Edm.Decimal";
			else if (adoType == 3)
				typeStr = "Edm.Boolean";
			else if (adoType == 17) //dayTime
				typeStr = "Edm.Time";
			else if (adoType == 5 || adoType == 6)
				typeStr = "Edm.DateTime";
			else if (adoType == 11)
				typeStr = "Edm.Int32";
			else if (adoType == 12)
				typeStr = "Edm.Int64";
			else if (adoType == 1)
				typeStr = "Edm.Binary";
			return typeStr;
		}

		/// <summary>
		/// Unlike GetEdmTypeName, this keeps code 5 as "date" and code 6 as "datetime".
		/// </summary>
		public static string GetDataTypeName(int adoType) {
			string typeStr = "string";
			if (adoType == 8)
				typeStr = "double";
			else if (adoType == 7)
				typeStr = "decimal";
			else if (adoType == 3)
				typeStr = "boolean";
			else if (adoType == 17) //dayTime
				typeStr = "time";
			else if (adoType == 5)
				typeStr = "date";
			else if (adoType == 6)
				typeStr = "datetime";
			else if (adoType == 11)
				typeStr = "integer";
			else if (adoType == 12)
				typeStr = "long";
			else if (adoType == 1)
				typeStr = "binary";
			return typeStr;
		}

		/// <summary>
		/// Matching is by suffix, except Edm.Time, which must match exactly. Single maps to 8, and
		/// Byte, SByte and Int16 map to 11, so they come back as Double and Int32. Unmatched names
		/// such as Edm.Guid give 16.
		/// </summary>
		public static int GetEdmTypeCode(string typeStr) {
			int adoType = 16; //widestring
			if (typeStr.EndsWith("Edm.Boolean"))
				adoType = 3; //adBoolean='System.Boolean'
			else if (typeStr.EndsWith("Edm.Date"))
				adoType = 5; //adDBDate=='DateTime'
			else if (typeStr.EndsWith("Edm.DateTime") || typeStr.EndsWith("Edm.DateTimeOffset"))
				adoType = 6; //adDate=='DateTime'
			else if (typeStr.Equals("Edm.Time") || typeStr.EndsWith("Edm.TimeOfDay"))
				adoType = 17; //adDBTime=='TimeSpan' "dayTime" no date
			else if (typeStr.EndsWith("Edm.Double") || typeStr.EndsWith("Edm.Single"))
				adoType = 8; //adDouble=='Double'
			else if (typeStr.EndsWith("Edm.Decimal"))
				adoType = 7;
			else if (typeStr.EndsWith("Edm.Byte") || typeStr.EndsWith("Edm.SByte") || typeStr.EndsWith("Edm.Int16") || typeStr.EndsWith("Edm.Int32"))
				adoType = 11; //adInteger
			else if (typeStr.EndsWith("Edm.Int64"))
				adoType = 12; //adBigInt
			else if (typeStr.EndsWith("Edm.Binary"))
				adoType = 1; //adArray is 8192
			return adoType;
		}
	}

}
