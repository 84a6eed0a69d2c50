using System.Collections.Generic;

namespace ODataClient {
	/// <summary>
	/// Writes the rows a payload reader read to its context as tabular rows sharing one column index,
	/// with the values read outside any row on each of them, and ends each row through the sink.
	/// </summary>
	internal class PayloadRows {
		public static void Write(OperationContext context, IResultSink sink, List<KeyedTypeMap<string, object>> rows, KeyedTypeMap<string, object> shared) {
			NameValueList index = new NameValueList();
			foreach (KeyedTypeMap<string, object> row in rows) {
				FieldEnumerator names = shared.s();
				while (names.JS()) {
					row.u((string)names.JK(), shared.c((string)names.JK()));
				}
				names = row.s();
				while (names.JS()) {
					if (!index.ContainsKey((string)names.JK())) {
						index.E((string)names.JK(), index.E());
					}
				}
			}
			foreach (KeyedTypeMap<string, object> row in rows) {
				ObjectList values = new ObjectList();
				FieldEnumerator names = index.W();
				while (names.JS()) {
					values.Add(row.c((string)names.JK()));
				}
				context.Output().SetTabular(true);
				context.Output().SetColumnIndex(index);
				context.Output().SetRowValues(values);
				if (sink != null) {
					sink.WriteHeaders(context);
				} else {
					context.EndRow();
				}
			}
		}
	}
}
