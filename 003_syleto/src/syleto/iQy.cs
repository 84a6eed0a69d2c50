/*
 * Holds three public string fields with fixed text values.
 */
namespace syleto
{
    internal class iQy
    {
        public string k = "EvdeFen Software, Inc.";
        public string d = "www.evdefen.example";
        public string L = "SQL Broker";
    }
}
