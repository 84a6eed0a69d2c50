using System;
using System.Data.Common;

namespace syleto
{
	/// <summary>
	/// Connection-string and SQL parameter helpers.
	/// </summary>
	internal static class fk
	{
		// the "key=value;..." pairs of a connection string, keys in lower case
		public static dmW C(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			dmW result = new dmW();
			foreach (string key in builder.Keys)
			{
				result.H(key.ToLowerInvariant(), Convert.ToString(builder[key]));
			}
			return result;
		}
	}
}
