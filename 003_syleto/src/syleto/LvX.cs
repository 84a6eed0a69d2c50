using System;

namespace syleto
{
	/// <summary>
	/// A listening engine (MySQL or TDS) as the remoting server sets it up, starts and stops it.
	/// </summary>
	internal interface LvX
	{
		// the events receiver
		void sP(LvW events);

		// the logger
		void se(LvE logger);

		// the host to listen on
		void sv(string host);

		// sets a named option
		void IF(string name, object value);

		// registers a driver factory under a name
		void IU(string name, Lvb driver);

		// registers a database
		void qP(string name, string connectionString, string driver);

		// registers a user
		void IX(string userName, string password);

		// grants privileges on a database
		void qt(string databaseName, string grantee, int privileges);

		// the certificate
		void oA(object certificate);

		// starts listening
		void Mt();

		// serves: accepts the waiting connections
		void Mv();

		// stops
		void ov();
	}
}
