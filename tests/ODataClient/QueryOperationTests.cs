using System.Collections.Generic;
using System.Linq;
using ODataClient;
using Tests.ODataStub;
using Xunit;

namespace Tests.ODataClient
{
    // The statement operations (OperationRegistry: EXECUTESEARCH, EXECUTEINSERT, EXECUTEUPDATE,
    // EXECUTEDELETE) run as the engine runs them: a context holding the connection and the parsed
    // statement ("query"), the statement's values as inputs, against the OData stand-in.
    public class QueryOperationTests : IClassFixture<ODataStubServer>
    {
        readonly ODataStubServer server;
        readonly ConnectionCore connection = new ConnectionCore();

        public QueryOperationTests(ODataStubServer server)
        {
            this.server = server;
            connection.Set("Url", server.BaseUrl);
        }

        ParameterSet[] Run(string key, string sql, ParameterSet inputs)
        {
            var items = new KeyedTypeMap<string, object>();
            items.u("connection", connection);
            items.u("query", SqlParser.Parse(sql));
            return new OperationContext(new ParameterSet(), items).ExecuteOperation(OperationTests.Operation("MELMETRO.APISERVERADOOPS." + key), inputs ?? new ParameterSet());
        }

        // Runs a SELECT page by page as the engine does: each next call carries the rows@next of
        // the last row.
        List<ParameterSet> Select(string sql)
        {
            var rows = new List<ParameterSet>();
            var inputs = new ParameterSet();
            while (true)
            {
                var page = Run("EXECUTESEARCH", sql, inputs);
                rows.AddRange(page);
                if (page.Length == 0 || page.Last().Get("rows@next") == "")
                    return rows;
                inputs = new ParameterSet();
                inputs.Set("rows@next", page.Last().Get("rows@next"));
            }
        }

        static ParameterSet Values(params string[] nameValues)
        {
            var set = new ParameterSet();
            for (int i = 0; i < nameValues.Length; i += 2)
                set.Set(nameValues[i], nameValues[i + 1]);
            return set;
        }

        // A column of an output row; rows read from a feed hold their columns as a table.
        static string Cell(ParameterSet row, string name)
        {
            return row.JI().ContainsKey(name) ? "" + row.Jv().Get((int)row.JI().Get(name)) : row.Get(name);
        }

        [Fact]
        public void SelectWithWhereOrderByAndLimitFollowsTheNextPageLink()
        {
            // Pages hold 2 rows, so the third row comes from the page the first page's link names.
            var rows = Select("SELECT Id, Item FROM Orders WHERE Quantity > 1 ORDER BY Quantity DESC LIMIT 3");
            Assert.Equal(new[] { "1", "2", "4" }, rows.Select(r => Cell(r, "Id")));
            Assert.Contains("$skiptoken=", rows[1].Get("rows@next"));
        }

        [Fact]
        public void AWhereTheServerCannotFilterIsLeftToTheCallerWithItsLimit()
        {
            // LIKE with a pattern is not sent as a filter; the service then gets no $top either, so
            // the caller can still find the matching row among all of them.
            var names = Select("SELECT Id, Name FROM Customers WHERE Name LIKE 'B%' LIMIT 1").Select(r => Cell(r, "Name")).ToList();
            Assert.Contains("Alfa Trading", names);
            Assert.Contains("Berg Tools", names);
        }

        [Fact]
        public void AnOrWithAPartTheServerCannotFilterIsNotSentInPart()
        {
            // The inner OR holds a LIKE that stays local; sending "Id eq 3" alone would lose rows 1 and 2.
            var ids = Select("SELECT Id FROM Customers WHERE (Name LIKE 'B%' OR Id = 1) OR Id = 3").Select(r => Cell(r, "Id")).ToList();
            Assert.Contains("1", ids);
            Assert.Contains("2", ids);
        }

        [Fact]
        public void AStringKeyWithAnApostropheParsesBackToItsText()
        {
            string literal = ODataFormatter.FormatLiteral("Edm.String", "O'Brien", 4.0, "", false, "", "", "", true, false);
            Assert.Equal("O'Brien", ODataFormatter.ParseLiteral("Edm.String", literal, 4.0, ""));
        }

        [Fact]
        public void ACollectionColumnInAnXmlEntryHoldsItsElementsAlone()
        {
            var column = new ColumnDescriptor { DataType = "Collection(Edm.String)", ColumnName = "Tags", SortOrder = "a,b" };
            var properties = System.Xml.Linq.XElement.Parse("<m:properties xmlns:d=\"d\" xmlns:m=\"m\">" + ODataFormatter.FormatXmlValue(column, "", "", "", "") + "</m:properties>");
            Assert.Equal(new[] { "a", "b" }, properties.Nodes().Select(node => node is System.Xml.Linq.XElement ? ((System.Xml.Linq.XElement)node).Value : node.ToString()));
        }

        [Fact]
        public void ACustomHeaderWithoutAValueIsSent()
        {
            connection.Set("CustomHeader", "X-Note");
            Assert.Equal(new[] { "3" }, Select("SELECT Id FROM Customers WHERE Id = 3").Select(r => Cell(r, "Id")));
        }

        [Fact]
        public void ACountAloneAsksTheServiceForTheCount()
        {
            // SELECT COUNT(*) alone reads {set}/$count; the number comes back under the item's name.
            Assert.Equal("3", Run("EXECUTESEARCH", "SELECT COUNT(*) AS n FROM Orders WHERE Quantity > 10", null).Single().Get("n"));
        }

        [Fact]
        public void QueryOptionsGoIntoTheRequestWhole()
        {
            // Of the QueryOptions input only a leading '&' is dropped.
            Assert.Equal(new[] { "3" }, Run("EXECUTESEARCH", "SELECT Id FROM Customers", Values("QueryOptions", "&$filter=Id%20eq%203")).Select(r => Cell(r, "Id")));
        }

        [Fact]
        public void InsertCreatesTheEntityAndReturnsItsKey()
        {
            var row = Run("EXECUTEINSERT", "INSERT INTO Customers (Name, Balance) VALUES (@name, @balance)", Values("Name", "Delta Mills", "Balance", "10.5")).Single();
            var found = Select("SELECT Id, Name, Balance FROM Customers WHERE Id = " + Cell(row, "Id")).Single();
            Assert.Equal("Delta Mills", Cell(found, "Name"));
            Assert.Equal("10.5", Cell(found, "Balance"));
        }

        [Fact]
        public void UpdateAndDeleteChangeAndRemoveTheEntity()
        {
            string id = Cell(Run("EXECUTEINSERT", "INSERT INTO Customers (Name) VALUES (@name)", Values("Name", "Echo")).Single(), "Id");
            Run("EXECUTEUPDATE", "UPDATE Customers SET Name = @name WHERE Id = @id", Values("Id", id, "Name", "Echo Works"));
            Assert.Equal("Echo Works", Cell(Select("SELECT Name FROM Customers WHERE Id = " + id).Single(), "Name"));
            Run("EXECUTEDELETE", "DELETE FROM Customers WHERE Id = @id", Values("Id", id));
            Assert.Empty(Select("SELECT Name FROM Customers WHERE Id = " + id));
        }

        [Fact]
        public void AnInsertOfSeveralRowsGoesAsOneBatch()
        {
            // The rows come from a table of the connection; each row's outcome goes to LastResultInfo.
            var client = connection.GetServiceClient();
            client.Use("Orders#TEMP");
            client.CreateTable(new ColumnInfo[0]);
            client.Insert("Orders#TEMP", Values("CustomerId", "2", "Item", "Saw", "Quantity", "1", "OrderedAt", "2020-01-01T00:00:00Z"));
            client.Insert("Orders#TEMP", Values("CustomerId", "3", "Item", "Salt", "Quantity", "3", "OrderedAt", "2020-01-01T00:00:00Z"));
            Run("EXECUTEINSERT", "INSERT INTO Orders (CustomerId, Item, Quantity, OrderedAt) SELECT CustomerId, Item, Quantity, OrderedAt FROM [Orders#TEMP]", null);
            Assert.Equal(new[] { "True", "True" }, client.Query("SELECT Success FROM LastResultInfo").Select(r => r.Get("Success")));
            Assert.Equal(new[] { "2" }, Select("SELECT CustomerId FROM Orders WHERE Item = 'Saw'").Select(r => Cell(r, "CustomerId")));
        }

        [Fact]
        public void AnUnknownColumnGivesTheServiceError()
        {
            var error = Assert.Throws<ProviderException>(() => Select("SELECT Id, Nome FROM Customers"));
            Assert.Contains("Could not find a property named 'Nome'", error.Message);
        }

        [Fact]
        public void ColumnLookupsOfTwoThreadsBothFinish()
        {
            // The metadata cache is locked per lookup; a lock that is never released stops the
            // second thread.
            Select("SELECT Id FROM Orders WHERE Id = 1");
            var other = new System.Threading.Thread(() => Select("SELECT Id FROM Orders WHERE Id = 1"));
            other.Start();
            Assert.True(other.Join(30000));
        }
    }
}
