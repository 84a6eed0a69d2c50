/*
 * Holds the metadata for one result column: its name, label, their original forms, size,
 * precision, type code, scale and flags. The constructors set these fields and nothing else
 * changes them afterwards.
 */
namespace syleto
{
	/// <summary>
	///     Represents a column information that composes a (remote) result set.
	/// </summary>
	/// <remarks>
	///     This class has serveral member fields that describes the data type of the column 
	///     that a remote result set provides.
	/// </remarks>
	internal sealed class LmZ {
		// constructors
		public LmZ(string label, string name, int columnSize, int columnPrecision, int columnType, int columnScale, int columnFlags) : this(label, name, columnSize, columnPrecision, columnType, columnScale, columnFlags, false) {
		}
		/// <summary>
		/// With keepOriginal false, the original label and name become empty strings. fieldName
		/// always starts equal to name.
		/// </summary>
		public LmZ(string label, string name, int columnSize, int columnPrecision, int columnType, int columnScale, int columnFlags, bool keepOriginal) {
			this.name = name;
			this.label = label;
			originalLabel = keepOriginal ? label : "";
			fieldName = name;
			originalName = keepOriginal ? name : "";
			this.size = columnSize;
			precision = columnPrecision;
			dataType = columnType;
			this.scale = columnScale;
			flags = columnFlags;
		}
		/// <summary>
		/// Takes name before label, the reverse of the other constructors, and sets each text value
		/// explicitly.
		/// </summary>
		public LmZ(string name, string label, string origLabel, string field, string origName, int columnSize, int columnPrecision, int columnType, int columnScale, int columnFlags) {
			this.name = name;
			this.label = label;
			originalLabel = origLabel;
			fieldName = field;
			originalName = origName;
			this.size = columnSize;
			precision = columnPrecision;
			dataType = columnType;
			this.scale = columnScale;
			flags = columnFlags;
		}
		// properties
		public string g() {
			// LmC uses this name as the key when it reads a cell from a row.
			return name;
		}
		public string C() {
			return label;
		}
		public string T() {
			return originalLabel;
		}
		public string K() {
			return fieldName;
		}
		public string m() {
			return originalName;
		}
		public int u() {
			return this.size;
		}
		public int H() {
			return precision;
		}
		/// <summary>
		/// LmC formats columns with type codes 7, 10, 11 and 12 as dates and passes the rest to
		/// SqlTypeConverter.
		/// </summary>
		public int y() {
			return dataType;
		}
		public int Q() {
			return this.scale;
		}
		public int l() {
			return flags;
		}
		// attributes
		private string name, label, originalLabel, fieldName, originalName;
		private int size, precision, dataType, scale, flags;
	}
}
