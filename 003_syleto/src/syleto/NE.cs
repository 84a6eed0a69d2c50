/*
 * Wraps a tabular result in a forward-only cursor: rows live in a DataTable, loaded from a reader
 * or given directly. T steps through the rows, and the getters read the current row by column
 * name, falling back to a default. Column names are cached once, and every getter resolves its
 * argument against that cache first, so a name that resolves to nothing yields the default.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Data.Common;
namespace syleto
{
    class NE
    {
        private DataTable table = null;

 
        /// <summary>
        /// Filled once by LoadColumnNames and searched by ResolveColumnName.
        /// </summary>
        private diu<string> columnNames = null;

        /// <summary>
        /// Starts before the first row, so T must return true before any getter reads.
        /// </summary>
        private int rowIndex = -1;

        /// <summary>
        /// Takes ownership of the reader: its rows are copied into a new DataTable, then it is
        /// closed and disposed.
        /// </summary>
        public NE(DbDataReader reader) {
            table = new DataTable();
            table.Load(reader);
            this.LoadColumnNames();
            reader.Close();
            reader.Dispose();
        }

        public NE(DataTable source) {
            table = source;
            this.LoadColumnNames();
        }
        private void LoadColumnNames() {
            columnNames = new diu<string>();
            foreach (DataColumn column in table.Columns) {
                columnNames.Add(column.ColumnName);
            }
        }

        /// <summary>
        /// Advances first, then tests. For a table with 2 rows, calls return true, true, false as
        /// rowIndex goes 0, 1, 2.
        /// </summary>
        public bool T()
        {
            rowIndex++;
            bool hasRow = rowIndex < table.Rows.Count;
            return hasRow;
        }
        public void b()
        {
        }

        public string i(string column) {
            string value = u(column, null);
            return value;
        }

        public string u(string column, string defaultValue) {
            column = this.ResolveColumnName(column);
            string value;
            bool found = !ib.TO(column);
            if (!found) {
                value = defaultValue;
            } else {
                value = iJ.cL(table.Rows[rowIndex][column], defaultValue);
            }
            return value;
        }

        public bool C(string column) {
            bool value = C(column, false);
            return value;
        }

        public bool C(string column, bool defaultValue) {
            column = this.ResolveColumnName(column);
            bool value;
            bool found = !ib.TO(column);
            if (!found) {
                value = defaultValue;
            } else {
                value = iJ.z(table.Rows[rowIndex][column], defaultValue);
            }
            return value;
        }

        /// <summary>
        /// Returns -1 when the column does not resolve.
        /// </summary>
        public int E(string column)
        {
            int value = d(column, -1);
            return value;
        }

        public int d(string column, int defaultValue)
        {
            column = this.ResolveColumnName(column);
            int value;
            bool found = !ib.TO(column);
            if (!found) {
                value = defaultValue;
            } else {
                value = iJ.V(table.Rows[rowIndex][column], defaultValue);
            }
            return value;
        }
        /// <summary>
        /// Returns the input unchanged when it is in the cache. Otherwise scans the cache in order
        /// and returns the first name for which ib.dd holds. Returns null when nothing matches,
        /// when there is no cache, or when ib.TO holds for the input.
        /// </summary>
        private string ResolveColumnName(string column) {
            int index;
            string result;
            bool valid = columnNames != null && !ib.TO(column);
            if (!valid) {
                result = null;
            } else {
                valid = !columnNames.Contains(column);
                if (!valid) {
                    result = column;
                } else {
                    result = null;
                    index = 0;
                    while (index < columnNames.m())
                    {
                        if (ib.dd(columnNames.Yr(index), column))
                        {
                            result = columnNames.Yr(index);
                            break;
                        }
                        index++;
                    }
                }
            }
            return result;
        }
    }
}
