using System;
using System.Diagnostics;

namespace syleto
{
	/// <summary>
	/// The process-wide trace: the listeners added here get the broker's own error and
	/// information lines.
	/// </summary>
	internal static class iHT
	{
		private static TraceSource source = new TraceSource(EvdeFen.SQLBroker.ServerConst.SERVER_NAME, SourceLevels.All);

		static iHT()
		{
			source.Listeners.Clear();
		}

		// adds a listener
		public static void V(TraceListener listener)
		{
			lock (source)
			{
				source.Listeners.Add(listener);
			}
		}

		// the listener of a service process, named after the service: it writes to the process's
		// standard output (which a service host may discard) and is added here as well
		public static TraceListener E(string serviceName)
		{
			TraceListener listener = new TextWriterTraceListener(Console.Out, serviceName);
			V(listener);
			return listener;
		}

		// an error line
		public static void H(string message)
		{
			source.TraceEvent(TraceEventType.Error, 0, message);
			source.Flush();
		}

		// an information line
		public static void x(string message)
		{
			source.TraceEvent(TraceEventType.Information, 0, message);
			source.Flush();
		}

		// logs the errors that the store met while reading or writing
		public static void b(ConfigurationStoreBase store)
		{
			for (int i = 0; i < store.ErrorCount(); i++)
			{
				H(ResourceMessages.Format("Error: {0}", ib.jW(store.GetErrorException(i))));
			}
		}
	}
}
