using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace syleto
{
	/// <summary>
	/// Starts and stops the broker services, in this process or as Windows services.
	/// </summary>
	internal interface iHC
	{
		// takes the settings and the trace listener
		void YZ(BrokerConfiguration settings, TraceListener listener);

		// is the service running (null: is any running)
		bool BI(string service);

		// starts the services; true when all started
		bool BY(IList<string> services);

		// stops the services
		bool Bc(IList<string> services);

		// the running services
		List<string> BY();
	}
}
