using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace syleto
{
	/// <summary>
	/// Starts and stops the broker services, in this process or as Windows services.
	/// </summary>
	internal interface IServiceController
	{
		// takes the settings and the trace listener
		void Initialize(BrokerConfiguration settings, TraceListener listener);

		// is the service running (null: is any running)
		bool Has(string service);

		// starts the services; true when all started
		bool Start(IList<string> services);

		// stops the services
		bool Stop(IList<string> services);

		// the running services
		List<string> Running();
	}
}
