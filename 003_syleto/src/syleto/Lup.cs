namespace syleto
{
	/// <summary>
	///     Writes the values of an outgoing packet.
	/// </summary>
	internal interface Lup {
		void sq(int value);
		void sr(int value);
		void sA(int value);
		void sI(long value);
		void sG(float value);
		void sD(double value);
		void ss(byte[] data);
	}
}
