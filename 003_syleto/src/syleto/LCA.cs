/*
 * Builds a connection message for a user, host and port by passing a fixed template and three
 * arguments to ib.dr, with the port turned into a string first.
 */
namespace syleto {

    internal sealed class LCA {

        public static string C(string user, string host, int port) {
            string format = "User {0} connected from {1}:{2}.";
            string message;
            object[] arguments = new object[3];
            arguments[0] = user;
            arguments[1] = host;
            arguments[2] = string.Concat((object) port);
            message = ib.dr(format, arguments);
            return message;
        }
    }
}
