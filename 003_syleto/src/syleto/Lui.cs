namespace syleto
{
    /// <summary>
    /// Names of the ADO.NET schema collections for routines.
    /// </summary>
    internal sealed class Lui
    {
        public static readonly string B = "ProcedureParameters";

        public static readonly string e = "Procedures";
    }
}
