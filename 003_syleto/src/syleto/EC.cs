/*
 * Holds three public string fields, U, i and c, without behavior.
 */
namespace syleto
{
	internal class EC
	{
		public string U;
		public string i;
		public string c;
	}
}
