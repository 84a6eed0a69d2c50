/*
 * Supplies a parameterless helper that returns false on every call.
 */
namespace ODataClient
{
    internal static class BoolHelpers
    {
        public static bool AlwaysFalse() { return false; }
    }
}
