using System;

namespace syleto
{
	/// <summary>
	/// A logger: lines and byte dumps at a level (0 error to 3 debug), with the sender.
	/// </summary>
	internal interface LvE
	{
		void Write(int level, string sender, string text);

		void WriteBytes(int level, string sender, string text, byte[] data);
	}
}
