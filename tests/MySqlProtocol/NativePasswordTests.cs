using Xunit;

namespace Tests.MySqlProtocol
{
    // The stored form of a password must be MySQL's (PASSWORD()): clients answer the scramble from it.
    public class NativePasswordTests
    {
        [Fact]
        public void StoredHashIsMySqlNativePasswordForm()
        {
            Assert.Equal("*2470C0C06DEE42FD1618BB99005ADCA2EC9D1E19", syleto.LHL.i("password"));
            Assert.Equal("", syleto.LHL.i(""));
        }
    }
}
