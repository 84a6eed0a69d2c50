namespace EvdeFen.SQLBroker
{
    using syleto;
    using System;
    using System.ServiceProcess;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// The command line: --start-service NAME runs the broker service NAME (under a service host
    /// such as mono-service); --help prints the options; no option opens the admin window.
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
                return;
            }

            // --register-service installs the configured services that are not installed, and
            // sets the start type of the others; --service-starttype gives the start type in place
            // of each service's own
            string startType = options.Find(CommandOptions.service_starttype);
            if (options.Contains(CommandOptions.register_service) || startType != null)
            {
                iHT.V(new System.Diagnostics.ConsoleTraceListener());
                foreach (ServerEntry server in iQd.i().Read().Servers)
                {
                    int type = startType != null ? ServiceOperations.GetStartType(startType) : server.Mode;
                    if (options.Contains(CommandOptions.register_service) && !ServiceOperations.IsInstalled(ServiceOperations.GetWindowsServiceName(server.Name)))
                    {
                        ServiceOperations.InstallService(server.Name, ServiceOperations.GetStartTypeName(type));
                    }
                    else
                    {
                        ServiceOperations.SetWindowServiceStartType(server.Name, type);
                    }
                }
                return;
            }

            // --unregister-service [NAME]: that service, or without a name every broker service
            if (options.Contains(CommandOptions.unregister_service))
            {
                iHT.V(new System.Diagnostics.ConsoleTraceListener());
                string name = options.Find(CommandOptions.unregister_service);
                foreach (string winService in ServiceOperations.GetBrokerWinServices())
                {
                    if (name == null || ib.dk(ServiceOperations.GetWindowsServiceName(name), winService))
                    {
                        ServiceOperations.StopAndDeleteWindowService(winService);
                    }
                }
                return;
            }

            if (options.Contains(CommandOptions.import_setting))
            {
                iHT.V(new System.Diagnostics.ConsoleTraceListener());
                iQi.a(options.Find(CommandOptions.product_name), options.Find(CommandOptions.file_name));
                return;
            }

            // no option: the admin window, one at a time
            bool created;
            using (Mutex mutex = new Mutex(true, ServerConst.SERVER_METUX_NAME, out created))
            {
                if (created)
                {
                    iQN window = new iQN();
                    window.Q();
                    Application.Run(window);
                }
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
