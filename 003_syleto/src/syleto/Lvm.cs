namespace syleto
{
    /// <summary>
    /// Values a DSN keeps in hidden form ("_persist_" entries and passwords). The broker holds no
    /// way to read them: they are handed on as they stand.
    /// </summary>
    internal sealed class Lvm
    {
        // whether the value could be decoded; it cannot, so decoded is null
        public static bool i(string value, out string decoded)
        {
            decoded = null;
            return false;
        }

        // the value to use for a secret entry: the one stored
        public static string f(string value)
        {
            return value;
        }
    }
}
