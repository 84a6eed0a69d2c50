using ZenraRa;
using Xunit;

namespace Tests.ODataClient
{
    // The provider as ADO.NET uses it: builder, connection, schema, command, factory.
    public class AdoNetTests
    {
        [Fact]
        public void TheBuilderParsesAndWritesBackTheConnectionString()
        {
            var builder = new APIServerConnectionStringBuilder("Url=http://127.0.0.1:1/api.rsc/;user = ann ;Password=\"a;b\"\"c\";Readonly=true");
            Assert.Equal("http://127.0.0.1:1/api.rsc/", builder.Url);
            Assert.Equal("ann", builder.User);
            Assert.Equal("a;b\"c", builder.Password);
            Assert.True(builder.Readonly);
            Assert.Equal("password=\"a;b\"\"c\";readonly=True;url=http://127.0.0.1:1/api.rsc/;user=ann", builder.ConnectionString);
        }
    }
}
