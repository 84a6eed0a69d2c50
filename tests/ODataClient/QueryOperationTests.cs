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

        [Fact]
        public void Explore()
        {
            var rows = Select("SELECT Id, Item FROM Orders WHERE Quantity > 1 ORDER BY Quantity DESC LIMIT 3");
            foreach (var r in rows)
                { var idx = r.JI(); var names = new List<string>(); var e = idx.W(); while (e.JS()) names.Add((string)e.JK()); System.Console.WriteLine(string.Join(";", names.Select(n => n + "=" + r.Jv().Get((int)idx.Get(n))))); }
        }
    }
}
