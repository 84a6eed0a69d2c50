/*
 * Runs the broker as a Windows service. SetServiceName sets the name. OnStart then reads the
 * stored configuration, passes it to an in-process controller and starts the named service. OnStop
 * stops that same name. If the start reports failure, the service stops itself at once, and
 * unhandled exceptions in the process are reported through iHT.H.
 */
namespace EvdeFen.SQLBroker
{
    using syleto;
    using System;
    using System.ServiceProcess;

    public class SQLBrokerService : ServiceBase
    {
        private IServiceController _serviceWorker;
        private BrokerConfiguration _settings;
        /// <summary>
        /// Stays null until SetServiceName runs, and OnStart and OnStop pass it to the worker as it
        /// is.
        /// </summary>
        private string _serviceName;

        public SQLBrokerService()
        {
            InitializeComponent();
        }

        public void SetServiceName(string serviceName)
        {
            this._serviceName = serviceName;
            // The worker gets the plain name, while ServiceBase gets the Windows service name
            // derived from it.
            base.ServiceName = ServiceOperations.GetWindowsServiceName(serviceName);
        }

        protected override void OnStart(string[] args)
        {
            base.OnStart(args);
            _serviceWorker = new InProcessServiceController();
            // Subscribed before the configuration is read, so exceptions thrown during the rest of
            // the start-up are reported too.
            AppDomain.CurrentDomain.UnhandledException += UnhandledException;
            _settings = iQd.i().Read();
            _serviceWorker.Initialize(_settings, iHT.E(ServiceOperations.GetWindowsServiceName(_serviceName)));
            iHT.b(iQd.i());
            bool started = _serviceWorker.Start(new string[] { _serviceName });
            // A false result from Start calls Stop, so the service does not stay running with
            // nothing started.
            if (!started)
            {
                Stop();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Null when OnStart never reached the point where the worker is created.
            if (_serviceWorker != null)
            {
                _serviceWorker.Stop(new string[] { _serviceName });
            }
        }

        private void InitializeComponent()
        {
            base.ServiceName = ServiceOperations.GetWindowsServiceName("default");
            base.CanStop = true;
            base.CanPauseAndContinue = false;
            base.AutoLog = true;
            base.CanShutdown = true;
        }

        private void UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            // The text becomes NULL when the event carries no exception object.
            string details = args.ExceptionObject != null ? args.ExceptionObject.ToString() : "NULL";
            iHT.H(ResourceMessages.Format("Error: {0}", new object[] { details }));
        }
    }
}
