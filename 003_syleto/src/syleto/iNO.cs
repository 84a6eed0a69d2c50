namespace syleto
{
	/// <summary>
	/// The three kind values a subclass fixes in its static constructor (ColumnKindValues: 0, 1, 2).
	/// </summary>
	internal abstract class iNO
	{
		internal static int I;
		internal static int t;
		internal static int B;
	}
}
