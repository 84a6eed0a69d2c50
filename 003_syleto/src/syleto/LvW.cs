using System;

namespace syleto
{
	/// <summary>
	/// Receives the events of a listening engine.
	/// </summary>
	internal interface LvW
	{
		// connected
		void qk(string sender, int statusCode, string description);

		// disconnected
		void qn(string sender, int statusCode, string description);

		// error
		void qB(string sender, int errorCode, string description);

		// log
		void A(string sender, byte[] data, string logType, string message, string logData, bool[] handled);

		// connection request
		void qh(string remoteAddress, int remotePort, bool[] accept);

		// received
		void IG(string sender, byte[] data);

		// sent
		void ID(string sender, byte[] data);
	}
}
