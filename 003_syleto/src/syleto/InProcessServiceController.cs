using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace syleto
{
	/// <summary>
	/// Runs the broker services in this process over a RemotingServer, and keeps which ones it
	/// started.
	/// </summary>
	internal sealed class InProcessServiceController : IServiceController
	{
		private RemotingServer server = new RemotingServer();
		private List<string> started = new List<string>();
		private object syncRoot = new object();

		public void Initialize(BrokerConfiguration settings, TraceListener listener)
		{
			lock (syncRoot)
			{
				// Configure stops the servers it held, so none is left running.
				server.Configure(settings, listener);
				started.Clear();
			}
		}

		public bool Has(string service)
		{
			lock (syncRoot)
			{
				if (service == null)
				{
					return started.Count > 0;
				}
				foreach (string name in started)
				{
					if (ib.dk(name, service))
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool Start(IList<string> services)
		{
			lock (syncRoot)
			{
				bool result = true;
				foreach (string service in services)
				{
					if (server.StartService(service))
					{
						if (!started.Contains(service))
						{
							started.Add(service);
						}
					}
					else
					{
						result = false;
					}
				}
				return result;
			}
		}

		public bool Stop(IList<string> services)
		{
			lock (syncRoot)
			{
				bool result = true;
				foreach (string service in services)
				{
					if (!server.StopService(service))
					{
						result = false;
					}
					started.Remove(service);
				}
				return result;
			}
		}

		public List<string> Running()
		{
			lock (syncRoot)
			{
				return new List<string>(started);
			}
		}
	}
}
