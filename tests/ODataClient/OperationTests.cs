using System.Linq;
using ODataClient;
using Tests.ODataStub;
using Xunit;

namespace Tests.ODataClient
{
    // The registered operations (OperationRegistry: TESTCONNECTION, LISTTABLES, LISTCOLUMNS) run as the
    // engine runs them: a context holding the connection, against the OData stand-in.
    public class OperationTests : IClassFixture<ODataStubServer>
    {
        readonly ODataStubServer server;

        public OperationTests(ODataStubServer server)
        {
            this.server = server;
        }

        // The operation registered under a key, made as the engine makes it.
        internal static IOperation Operation(string key)
        {
            return (IOperation)System.Activator.CreateInstance(OperationRegistry.OperationTypes.c(key));
        }

        static ParameterSet[] Run(string url, IOperation operation, ParameterSet inputs, string pseudocolumns = "")
        {
            var connection = new ConnectionCore();
            connection.Set("Url", url);
            connection.Set("pseudocolumns", pseudocolumns);
            var items = new KeyedTypeMap<string, object>();
            items.u("connection", connection);
            return new OperationContext(new ParameterSet(), items).ExecuteOperation(operation, inputs);
        }

        [Fact]
        public void TestConnectionSucceedsAgainstTheService()
        {
            Run(server.BaseUrl, Operation("MELMETRO.APISERVERADOOPS.TESTCONNECTION"), new ParameterSet());
        }

        [Fact]
        public void TestConnectionFailsOnAUrlThatAnswersNoOData()
        {
            var error = Assert.Throws<ProviderException>(() => Run(server.BaseUrl.Replace("api.rsc", "nothing"), Operation("MELMETRO.APISERVERADOOPS.TESTCONNECTION"), new ParameterSet()));
            Assert.Contains("404", error.Message);
        }

        [Fact]
        public void AFailedRequestCarriesTheMessageOfTheODataErrorBody()
        {
            var error = Assert.Throws<ProviderException>(() => Run(server.BaseUrl + "Customers?$top=x", Operation("MELMETRO.APISERVERADOOPS.TESTCONNECTION"), new ParameterSet()));
            Assert.Contains("Invalid value 'x' for $top query option found.", error.Message);
        }

        [Fact]
        public void TablesListsTheEntitySets()
        {
            var rows = Run(server.BaseUrl, Operation("MELMETRO.APISERVERADOOPS.LISTTABLES"), new ParameterSet());
            Assert.Equal(new[] { "Customers", "Orders" }, rows.Select(r => r.Get("TableName")));
            Assert.Equal(server.BaseUrl + "Orders", rows[1].Get("other:TableHref"));
            Assert.Equal("EntitySet", rows[1].Get("other:TableKind"));
        }

        [Fact]
        public void ColumnsGivesTypesAndKeysFromMetadata()
        {
            var inputs = new ParameterSet();
            inputs.Set("tablename", "Orders");
            // The listing writes the columns of every entity set, each row with its TableName.
            var rows = Run(server.BaseUrl, Operation("MELMETRO.APISERVERADOOPS.LISTCOLUMNS"), inputs).Where(r => r.Get("TableName") == "Orders");
            Assert.Equal(new[] { "Id:integer:True", "CustomerId:integer:False", "Item:string:False", "OrderedAt:datetime:False", "Quantity:double:False", "LinkedCustomer:string:False" },
                rows.Select(r => r.Get("ColumnName") + ":" + r.Get("SystemDataType") + ":" + r.Get("IsKey")));
        }

        [Fact]
        public void PseudoColumnsNamedInTheSettingFollowTheColumnsOfEachTable()
        {
            var inputs = new ParameterSet();
            inputs.Set("tablename", "Orders");
            var rows = Run(server.BaseUrl, Operation("MELMETRO.APISERVERADOOPS.LISTCOLUMNS"), inputs, "Tag").Where(r => r.Get("ColumnName") == "Tag");
            Assert.Equal(new[] { "Customers:True", "Orders:True" }, rows.Select(r => r.Get("TableName") + ":" + r.Get("ispseudocolumn")));
        }
    }
}
