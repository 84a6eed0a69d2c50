using System;

namespace syleto
{
	/// <summary>
	/// Creates the data source for a driver's settings and a connection string.
	/// </summary>
	internal interface Lvb
	{
		LvL qv(string driverSettings, string connectionString, string protocol);
	}
}
