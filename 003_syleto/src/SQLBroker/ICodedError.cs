namespace SQLBroker {
    /// <summary>
    /// An error that carries a code beside its message; BrokerException takes both from it.
    /// </summary>
    internal interface ICodedError {
        string GetMessage();
        int GetCode();
    }
}
