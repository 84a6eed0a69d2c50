namespace EvdeFen.SQLBroker
{
    using syleto;
    using System;
    using System.ServiceProcess;

    /// <summary>
    /// The command line: --start-service NAME runs the broker service NAME (under a service host
    /// such as mono-service); --help prints the options.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            iQW options;
            try
            {
                options = CommandOptions.Parse(args);
            }
            catch (LC e)
            {
                Console.Error.WriteLine(e.Message);
                PrintUsage();
                return;
            }

            if (options.Contains(CommandOptions.help))
            {
                PrintUsage();
                return;
            }

            string serviceName = options.Find(CommandOptions.is_start_service);
            if (serviceName != null)
            {
                SQLBrokerService service = new SQLBrokerService();
                service.SetServiceName(serviceName);
                ServiceBase.Run(service);
            }
        }

        private static void PrintUsage()
        {
            Console.WriteLine("Usage: SQLBroker.exe [options]");
            foreach (iQQ option in CommandOptions.GetOptions().a())
            {
                string name = (option.y() != null ? "-" + option.y() + ", " : "") + "--" + option.f();
                if (option.W())
                {
                    name += option.H() ? " [" + option.i() + "]" : " <" + option.i() + ">";
                }
                Console.WriteLine("  " + name.PadRight(40) + option.N());
            }
        }
    }
}
