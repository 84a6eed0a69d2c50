/*
 * Recognises a fixed set of function names by comparing the upper-cased name against the public
 * static name fields. FindSpecialFunction applies this test to the Hm items of a Qb statement and
 * returns the first matching name as the item gives it, or null.
 */
using System;

namespace syleto
{
	internal sealed class SqlFunctionDetector
	{
		public static string FindSpecialFunction(Gv statement)
		{
			bool matches = statement is Qb;
			if (matches)
			{
				GC<GO> items = statement.Iv();
				dmv<GO> iterator = items.C();
				try
				{
					// Items are checked in the order the enumerator yields them and the first
					// match wins. The finally block disposes the enumerator even on an early
					// return.
					while (iterator.MoveNext())
					{
						GO item = iterator.Current;
						matches = item is Hm;
						if (matches)
						{
							matches = SqlFunctionDetector.IsSpecialFunction(item.V());
							if (matches)
							{
								return item.V();
							}
						}
					}
				}
				finally
				{
					matches = (iterator != null);
					if (matches)
					{
						((IDisposable)iterator).Dispose();
					}
				}
			}
			return null;
		}

		public static bool IsSpecialFunction(string name)
		{
			// A null name becomes the empty string, which equals none of the fields, so the result
			// is false.
			name = ((name == null) ? "" : name.ToUpper());
			return name.Equals(SqlFunctionDetector.ConnectionIdFunction) || name.Equals(SqlFunctionDetector.CurrentUserFunction) || name.Equals(SqlFunctionDetector.DatabaseFunction) || name.Equals(SqlFunctionDetector.TimeDiffFunction) || name.Equals(SqlFunctionDetector.VersionFunction) || name.Equals(SqlFunctionDetector.ScopeIdentityFunction) || name.Equals(SqlFunctionDetector.LastInsertIdFunction) || name.Equals(SqlFunctionDetector.UserFunction);
		}

		public SqlFunctionDetector()
		{
		}

		/// <summary>
		/// These fields are public and not readonly, and IsSpecialFunction reads them on every
		/// call, so assigning one changes what is matched.
		/// </summary>
		public static string ConnectionIdFunction = "CONNECTION_ID";

		public static string CurrentUserFunction = "CURRENT_USER";

		public static string TimeDiffFunction = "TIMEDIFF";

		public static string DatabaseFunction = "DATABASE";

		public static string VersionFunction = "VERSION";

		public static string ScopeIdentityFunction = "SCOPE_IDENTITY";

		public static string LastInsertIdFunction = "LAST_INSERT_ID";

		public static string UserFunction = "USER";
	}
}
