using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace Tests.Tds
{
    // The catalog procedures ODBC and OLE DB clients call by RPC (CatalogProcedures, reached from TdsSession).
    public class TdsCatalogTests : IClassFixture<TdsService>
    {
        private readonly TdsService service;

        public TdsCatalogTests(TdsService service)
        {
            this.service = service;
        }

        static List<string> Column(SqlCommand command, string name)
        {
            List<string> values = new List<string>();
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    values.Add(reader[name].ToString());
                }
            }
            return values;
        }

        [Fact]
        public void CatalogProceduresListTheTableAndItsColumns()
        {
            using (SqlConnection connection = service.Open("s3cret"))
            {
                SqlCommand tables = new SqlCommand("sp_tables_rowset", connection) { CommandType = CommandType.StoredProcedure };
                tables.Parameters.AddWithValue("@table_name", "items");
                Assert.Equal(new[] { "items" }, Column(tables, "TABLE_NAME"));

                SqlCommand columns = new SqlCommand("sp_columns_100_rowset", connection) { CommandType = CommandType.StoredProcedure };
                columns.Parameters.AddWithValue("@table_name", "items");
                Assert.Equal(new[] { "id", "name", "price" }, Column(columns, "COLUMN_NAME"));
            }
        }

        [Fact]
        public void UnknownProcedureIsRefused()
        {
            using (SqlConnection connection = service.Open("s3cret"))
            {
                SqlCommand command = new SqlCommand("sp_no_such_rowset", connection) { CommandType = CommandType.StoredProcedure };
                Assert.Throws<SqlException>(() => command.ExecuteNonQuery());
            }
        }
    }
}
