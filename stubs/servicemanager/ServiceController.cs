// Stand-in for System.ServiceProcess.ServiceController where the OS is not Windows: the members that
// ServiceOperations calls, over the service manager stand-in (ServiceDatabase.cs). It stands in the
// namespace of ServiceOperations, which therefore names it before the type of its using
// System.ServiceProcess.
namespace EvdeFen.SQLBroker
{
    using System;
    using System.ServiceProcess;
    using ServiceManager;

    public class ServiceController
    {
        private readonly string name;

        public ServiceController(string name)
        {
            this.name = name;
        }

        public string ServiceName
        {
            get { return Service()[ServiceDatabase.Name]; }
        }

        public ServiceControllerStatus Status
        {
            get { return ServiceDatabase.Status(Service()); }
        }

        public void Start()
        {
            ServiceDatabase.Start(Service());
        }

        public void Stop()
        {
            string[] service = Service();
            if (ServiceDatabase.Status(service) == ServiceControllerStatus.Stopped)
            {
                throw new InvalidOperationException("Cannot stop service " + name + ": it is not started.");
            }
            ServiceDatabase.Stop(service);
        }

        // as the service manager: a service that is not installed is an error
        private string[] Service()
        {
            string[] service = ServiceDatabase.Find(name);
            if (service == null)
            {
                throw new InvalidOperationException("Service " + name + " was not found on computer '.'.");
            }
            return service;
        }
    }
}
