namespace syleto
{
    /// <summary>
    /// The state of a broker service as the admin window shows it.
    /// </summary>
    internal enum iQf
    {
        Starting,
        Stopping,
        Started,
        Stopped,
        Failed
    }
}
