namespace EvdeFen.SQLBroker
{
    /// <summary>
    /// Constants used by the SQL Broker.
    /// </summary>
    public class ServerConst
    {
        public const string EVDEFEN_COMPANY = "EvdeFen Software, Inc.";
        public const string EVDEFEN_PREFIX = "EvdeFen";

        // The sevice name.
        public const string SERVER_NAME = EVDEFEN_PREFIX + " " + "SQL Broker";

        // Metux keyword to synchronize resource accessing between processes
        public const string SERVER_METUX_NAME = @"Global\SQLBroker8958CDD3-FFC1-4BDB-A623-090B280777BC";

    }

}
