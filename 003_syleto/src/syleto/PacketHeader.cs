/*
 * Plain mutable header record in which every field starts at zero until a caller sets it.
 */
using System;

namespace syleto
{
	internal class PacketHeader
	{
		public short Type = 0;

		public short Status = 0;

		public int Length = 0;

		public int ProcessId = 0;

		public short PacketId = 0;

		public byte Window = 0;
	}
}
