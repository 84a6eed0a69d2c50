/*
 * Holds one service resource's name, URL and kind, which defaults to EntitySet.
 */
namespace ODataClient
{
	sealed class TableInfo
	{
		public string Kind = "EntitySet";
		public string Url = "";
		public string Name = "";
	}
}
