namespace nsoftware.Sys.Internal.Public
{
    using System.ComponentModel;

    /// <summary>
    /// A Windows FILETIME (100 ns ticks since 1601, in two halves), as CERT_INFO holds its dates.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal struct MYFILETIME
    {
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }
}
