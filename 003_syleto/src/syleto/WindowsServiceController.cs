namespace syleto
{
    using System;
    using System.Collections.Generic;
    using System.ServiceProcess;
    using System.Threading;
    using System.Diagnostics;

    // This is used for windows service control operations.
    internal sealed class WindowsServiceController : IServiceController
    {
        // default constructor.
        public WindowsServiceController()
        {
            // Auto reset returns the event to unsignalled after each wait, so one event serves
            // every Start and Stop call.
            this.mre = new AutoResetEvent(false);
        }

        // we cache all the configured service names on initialization.
        public void Initialize(BrokerConfiguration settings, TraceListener log)
        {
            this.setting = settings;
            this.cacheStatuses = new List<string>();
            // Only the service names are cached; Running checks these names and never looks up the
            // settings again.
            dmv<ServerEntry> endpoints = settings.Servers.x();
            try
            {
                while (endpoints.MoveNext())
                {
                    this.cacheStatuses.Add(endpoints.Current.Name);
                }
            }
            finally
            {
                if (endpoints != null)
                {
                    ((IDisposable)endpoints).Dispose();
                }
            }
        }

        // retrieve the current status of a service.
        public bool Has(string service)
        {
            return EvdeFen.SQLBroker.ServiceOperations.GetServiceStatus(EvdeFen.SQLBroker.ServiceOperations.GetWindowsServiceName(service)) == ServiceControllerStatus.Running;
        }

        // start a service.
        public bool Start(IList<string> services)
        {
            lock (syncLock)
            {
                try
                {
                    status = ServiceControllerStatus.Running;
                    foreach (string service in services)
                    {
                        iHT.x(ResourceMessages.Format("Starting the SQL Broker:{0} Win32 Service...", service));
                        this.InitializeService(service);
                        // The status before the start is kept; the timer callback replaces it as
                        // services reach the target.
                        this.lastStatus = EvdeFen.SQLBroker.ServiceOperations.GetServiceStatus(EvdeFen.SQLBroker.ServiceOperations.GetWindowsServiceName(service));

                        EvdeFen.SQLBroker.ServiceOperations.StartService(EvdeFen.SQLBroker.ServiceOperations.GetWindowsServiceName(service));
                    }

                    // The reset must happen before the timer is created, or a callback could read
                    // the result of an earlier call.
                    this.handled = 0;
                    this.serviceList = new List<string>(services);
                    this.stopwatchTime = DateTime.Now;

                    // The first poll runs after 1 s and then every 250 ms on a pool thread, while
                    // this thread blocks until the callback signals.
                    this.timer = new Timer(new TimerCallback(this.OnTimerLocked), mre, 1000, 250);
                    this.mre.WaitOne();

                    // 1 means every service reached the target; 2 means the 7 s limit passed.
                    return this.handled == 1;
                }
                catch (Exception e)
                {
                    iHT.H(ResourceMessages.Format("Failed to start the SQL Broker Win32 Service. {0}.", e.Message));
                    return false;
                }
                finally { if (this.timer != null) { this.timer.Dispose(); this.timer = null; } }
            }
        }

        // stop a service.
        public bool Stop(IList<string> services)
        {
            lock (syncLock)
            {
                try
                {
                    this.status = ServiceControllerStatus.Stopped;
                    // The clock starts before the stop requests go out, so slow stop calls use up
                    // part of the 7 s limit.
                    this.stopwatchTime = DateTime.Now;

                    foreach (string service in services)
                    {
                        EvdeFen.SQLBroker.ServiceOperations.StopService(EvdeFen.SQLBroker.ServiceOperations.GetWindowsServiceName(service));
                    }

                    this.handled = 0;
                    this.serviceList = new List<string>(services);

                    this.timer = new Timer(new TimerCallback(this.OnTimerLocked), mre, 1000, 250);
                    this.mre.WaitOne();

                    return this.handled == 1;
                }
                catch (Exception e)
                {
                    iHT.H(ResourceMessages.Format("Failed to start the SQL Broker Win32 Service. {0}.", e.Message));
                    return false;
                }
                finally { if (this.timer != null) { this.timer.Dispose(); this.timer = null; } }
            }
        }

        // get all the running services.
        public List<string> Running()
        {
            List<string> result = new List<string>();
            foreach (string service in this.cacheStatuses)
            {
                if (EvdeFen.SQLBroker.ServiceOperations.GetServiceStatus(EvdeFen.SQLBroker.ServiceOperations.GetWindowsServiceName(service)) == ServiceControllerStatus.Running)
                {
                    result.Add(service);
                }
            }

            return result;
        }

        // runs one timer tick at a time so overlapping ticks do not share the list.
        private void OnTimerLocked(object state)
        {
            lock (this.timerLock)
            {
                this.OnTimerDelegate(state);
            }
        }

        // called by the timer to determine when every service has reached the expected status,
        // or when the 7 second interval has expired.
        private void OnTimerDelegate(object state)
        {
            AutoResetEvent evt = (AutoResetEvent)state;
            ServiceControllerStatus scEndStatus = ServiceControllerStatus.Stopped;

            // The loop runs backwards so RemoveAt does not skip the next entry.
            for (int i = this.serviceList.Count - 1; i >= 0; i--)
            {
                string service = this.serviceList[i];
                scEndStatus = EvdeFen.SQLBroker.ServiceOperations.GetServiceStatus(EvdeFen.SQLBroker.ServiceOperations.GetWindowsServiceName(service));
                if (scEndStatus == this.status)
                {
                    this.lastStatus = scEndStatus;
                    this.serviceList.RemoveAt(i);
                    if (this.lastStatus == ServiceControllerStatus.Running)
                    {
                        iHT.x(ResourceMessages.Format("{0} Win32 Service started.", service));
                    }
                    else if (this.lastStatus == ServiceControllerStatus.Stopped)
                    {
                        iHT.x(ResourceMessages.Format("{0} Win32 Service stopped.", service));
                    }
                }
            }

            // A later tick after the result is set only polls and must not signal the event again.
            if (this.handled == 1 || this.handled == 2)
            {
                return;
            }

            if (this.serviceList.Count == 0)
            {
                this.handled = 1;
                evt.Set();
                this.serviceList.Clear();
                return;
            }

            // Example: the clock was set at 0 and the first poll is at 1 s, so with 250 ms ticks
            // the timeout fires on about the 25th tick, a little after 7 s.
            if ((DateTime.Now - this.stopwatchTime).TotalMilliseconds > 7000)
            {
                this.handled = 2;
                evt.Set();
                iHT.H(ResourceMessages.Format("Win32 status did not change within the expected time interval"));
                foreach (string service in this.serviceList)
                {
                    scEndStatus = EvdeFen.SQLBroker.ServiceOperations.GetServiceStatus(EvdeFen.SQLBroker.ServiceOperations.GetWindowsServiceName(service));
                    iHT.H(ResourceMessages.Format("The expected status was {0}, but the actual status is {1}.", this.status.ToString(), scEndStatus));
                }

                return;
            }
        }

        // initialize a service - to minimize the call stack - the actual calls to init a winserv
        // is handled in another class altogether.
        private void InitializeService(string service)
        {
            if (!EvdeFen.SQLBroker.ServiceOperations.IsInstalled(EvdeFen.SQLBroker.ServiceOperations.GetWindowsServiceName(service)))
            {
                // A null start type is passed when no settings or matching endpoint are found.
                string startType = null;
                if (setting != null)
                {
                    dmv<ServerEntry> endpoints = setting.Servers.x();
                    try
                    {
                        while (endpoints.MoveNext())
                        {
                            ServerEntry endpoint = endpoints.Current;
                            // The configured endpoint whose name matches the service supplies the
                            // start type.
                            if (ib.dk(service, endpoint.Name))
                            {
                                startType = EvdeFen.SQLBroker.ServiceOperations.GetStartTypeName(endpoint.Mode);
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (endpoints != null)
                        {
                            ((IDisposable)endpoints).Dispose();
                        }
                    }
                }
                EvdeFen.SQLBroker.ServiceOperations.InstallService(service, startType);
            }
        }

        // cache statuses
        private List<string> cacheStatuses;

        // setting
        private BrokerConfiguration setting;

        // the most recently read status of a service.
        private ServiceControllerStatus lastStatus;

        // the status expected after the start/stop call.
        private ServiceControllerStatus status;

        // next we focus on each service from the service list - we gradually dequeue it if the status changed.
        private List<string> serviceList;

        // the method call has timings checks, usually called from the main thread - blocked until either of the conditions arise.
        private AutoResetEvent mre;

        // a timer is created every time start/stop is called to poll the statuses.
        private Timer timer;

        // lock for the start/stop calls.
        private object syncLock = new object();

        // lock for the timer callbacks.
        private object timerLock = new object();

        // when the last timestamp was stored.
        private DateTime stopwatchTime;

        // handled status
        private int handled = 0;

        /// <summary>
        /// Public and not read-only, so any code can reassign it.
        /// </summary>
        public static string ServiceTypeKey = "WINDOWS_SERVICE";
    }
}
