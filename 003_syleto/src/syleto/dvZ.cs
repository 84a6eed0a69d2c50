using System;

namespace syleto
{
	/// <summary>
	/// Clock and byte-array helpers.
	/// </summary>
	internal static class dvZ
	{
		// the current time in milliseconds
		public static long a()
		{
			return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
		}

		public static void o(Array source, int sourceIndex, Array target, int targetIndex, int length)
		{
			Array.Copy(source, sourceIndex, target, targetIndex, length);
		}
	}
}
