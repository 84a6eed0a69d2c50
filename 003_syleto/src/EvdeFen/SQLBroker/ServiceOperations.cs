using syleto;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Reflection;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;

namespace EvdeFen.SQLBroker
{
    public class ServiceOperations
    {
        //wait 20 seconds for stopping service for timing
        private const int STOP_SERVICE_TIME_OUT = 20;

        public static string CURRENT_SERVICE_NAME;
        public static int CURRENT_SERVICE_START_TYPE;

        /// <summary>
        /// naming convention for the windows service
        /// </summary>
        private static string SERVICE_FORMATE = "EvdeFen SQL Broker ({0})";
        /// <summary>
        /// Matching pattern for the broker windows service 
        /// </summary>
        private static string PATTERN_BROKER_WINDOW_SERVICE = $@"EvdeFen SQL Broker \((.+)\)$";

        private static Regex BROKER_WINDOW_SERVICE_REGEX = new Regex(PATTERN_BROKER_WINDOW_SERVICE);



        /// <summary>
        /// Windows start the windows service
        /// </summary>
        /// <param name="wsName">Windows service name</param>
        public static void StartService(string wsName)
        {
            // Only a stopped service is started; any other state, including StartPending, is left
            // alone, so repeated calls do nothing.
            ServiceController sc = new ServiceController(wsName);
            if (sc.Status == ServiceControllerStatus.Stopped)
                sc.Start();
        }

        /// <summary>
        /// Windows stop the windows service
        /// </summary>
        /// <param name="wsName">Windows service name</param>
        public static void StopService(string wsName)
        {
            ServiceController sc = new ServiceController(wsName);
            // Only a running service is told to stop; a service already in StopPending or in a
            // paused state is not sent another stop.
            if (sc.Status == ServiceControllerStatus.Running)
                sc.Stop();
        }

        /// <summary>
        /// Get the windows service status
        /// </summary>
        /// <param name="wsName">Windows service name</param>
        /// <returns>return the 'Stopped' status if failed to communicate with the windows service and return the true service status.</returns>
        public static ServiceControllerStatus GetServiceStatus(string wsName)
        {
            // A missing service or a failed query is reported as Stopped rather than thrown, so
            // callers polling for Stopped treat an absent service as done.
            try
            {
                ServiceController sc = new ServiceController(wsName);
                return sc.Status;
            }
            catch
            {
                return ServiceControllerStatus.Stopped;
            }
        }

        /// <summary>
        /// Check whether the wsName is of installed windows service 
        /// </summary>
        /// <param name="wsName">Windows service name</param>
        /// <returns>Whether the wsname is of installed windows service</returns>
        public static bool IsInstalled(string wsName)
        {
            // The constructor does not check that the service exists; reading ServiceName is what
            // queries the service manager and throws when it is not installed.
            ServiceController sc = new ServiceController(wsName);
            //sc.ServiceName in try catch block
            try
            {
                string name = sc.ServiceName;
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Get the windows service name by the service name
        /// </summary>
        /// <param name="serviceName">Service name which was defined in the XML</param>
        /// <returns>The windows service name</returns>
        public static string GetWindowsServiceName(string serviceName)
        {
            string windowsServiceName = string.Format(SERVICE_FORMATE, serviceName);
            return windowsServiceName;
        }

        /// <summary>
        /// Get the windows service start type
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <returns>The service start type, or -1 if it could not be read</returns>
        public static int GetWindowsServiceStartType(string serviceName)
        {
            try
            {
                // The broker services are created with the same Name and DisplayName, so a
                // DisplayName lookup finds them. Quotes and backslashes are escaped so the name
                // cannot end the WQL literal early.
                string wmiQuery = "Select StartMode from Win32_Service where DisplayName='" + EscapeWqlString(GetWindowsServiceName(serviceName)) + "'";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQuery);
                ManagementObjectCollection queryCollection = searcher.Get();
                string startmode = null;
                // Only the first match is read; if no service matches, startmode stays null and
                // GetStartType returns -1.
                foreach (ManagementObject m in queryCollection)
                {
                    startmode = m["StartMode"].ToString();
                    break;
                }
                return GetStartType(startmode);
            }
            catch (Exception e)
            {
                iHT.H(ResourceMessages.Format("Getting the Windows service {0} start mode failed. {1}.", serviceName, e.Message));
                return -1;
            }
        }

        /// <summary>
        /// Sets the windows service start type
        /// </summary>
        /// <param name="serviceName">Windows service name</param>
        /// <param name="startType">Windows service start type</param>
        public static void SetWindowServiceStartType(string serviceName, int startType)
        {
            try
            {
                // The service is looked up by its formatted display name, so serviceName here is
                // the short name that GetWindowsServiceName wraps, not the full Windows service
                // name.
                string wmiQuery = "Select * from Win32_Service where DisplayName='" + EscapeWqlString(GetWindowsServiceName(serviceName)) + "'";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQuery);
                ManagementObjectCollection queryCollection = searcher.Get();
                ManagementObject ServiceObject1 = null;
                foreach (ManagementObject m in queryCollection)
                {
                    ServiceObject1 = m;
                    break;
                }
                // If no service matches, nothing is changed and nothing is logged.
                if (ServiceObject1 != null)
                {
                    ManagementBaseObject stateParam = ServiceObject1.GetMethodParameters("ChangeStartMode");
                    // GetStartTypeName maps any value other than 0 or 1 to "Disabled", so passing
                    // -1 (a failed read) disables the service.
                    stateParam["startmode"] = GetStartTypeName(startType);
                    ManagementBaseObject setResult = ServiceObject1.InvokeMethod("ChangeStartMode", stateParam, null);
                }
            }
            catch (Exception e)
            {
                iHT.H(ResourceMessages.Format("Setting the Windows service {0} start mode failed. {1}.", serviceName, e.Message));
            }
        }


        /// <summary>
        /// Get the start type from the start type name automatic is 0, manual is 1, disabled is 2 
        /// </summary>
        /// <param name="startTypeName">Start type name</param>
        /// <returns>The service start type</returns>
        public static int GetStartType(string startTypeName)
        {
            // WMI reports StartMode as "Auto", while ChangeStartMode takes "Automatic", so both
            // spellings map to 0. Any other text, and null, gives -1.
            if (ib.dk("auto", startTypeName) || ib.dk("automatic", startTypeName))
            {
                return 0;
            }
            if (ib.dk("manual", startTypeName))
            {
                return 1;
            }
            if (ib.dk("disabled", startTypeName))
            {
                return 2;
            }
            return -1;
        }


        /// <summary>
        /// Get the start type name from the startType. Default it is Disabled
        /// </summary>
        /// <param name="startType">the type of the service start</param>
        /// <returns>The string value of the starttype</returns>
        public static string GetStartTypeName(int startType)
        {
            if (startType == 0)
            {
                return "Automatic";
            }
            if (startType == 1)
            {
                return "Manual";
            }
            return "Disabled";
        }

        /// <summary>
        /// Install the broker windows service
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <param name="startTypeName">Service start type</param>
        public static void InstallService(string serviceName, string startTypeName)
        {
            bool install = false;
            try
            {
                using (ManagementClass managementClass = new ManagementClass(new ManagementScope(@"root\cimv2"), new ManagementPath("Win32_Service"), null))
                {
                    ManagementBaseObject inParams = managementClass.GetMethodParameters("Create");
                    inParams["Name"] = GetWindowsServiceName(serviceName);
                    inParams["DisplayName"] = GetWindowsServiceName(serviceName);
                    // The quoted executable path plus the --start-service switch and the short
                    // service name make the command line the service host runs. The name is
                    // escaped so embedded quotes and trailing backslashes survive argument
                    // parsing.
                    inParams["PathName"] = "\"" + Assembly.GetExecutingAssembly().Location + "\" --start-service \"" + EscapeArgument(serviceName) + "\"";
                    inParams["ServiceType"] = 0x10; //SERVICE_WIN32_OWN_PROCESS
                    inParams["StartMode"] = startTypeName;
                    // The return value of Create is not checked, so install becomes true whenever
                    // the call does not throw, even if WMI reported a failure code.
                    ManagementBaseObject result = managementClass.InvokeMethod("Create", inParams, null);


                    install = true;
                }
            }
            catch (Exception e)
            {
                iHT.H(ResourceMessages.Format("Failed to install Windows service {0} failed. {1}.", GetWindowsServiceName(serviceName), e.Message));
            }

            // The description step runs only when Create did not throw. It is started through sc
            // with elevation and is not waited on, so its outcome is not checked here.
            if (install)
            {
                try
                {
                    //Set the service description
                    string desc = $"Runs the {GetWindowsServiceName(serviceName)}.";

                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.FileName = "sc";
                    psi.Arguments = "description \"" + EscapeArgument(GetWindowsServiceName(serviceName)) + "\" \"" + EscapeArgument(desc) + "\"";
                    psi.Verb = "runas";
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    Process.Start(psi);
                }
                catch (Exception e)
                {
                    iHT.H(ResourceMessages.Format("Failed to set Windows service {0} description. {1}.", GetWindowsServiceName(serviceName), e.Message));

                }
            }
        }

        /// <summary>
        /// Stop and delete the windows service if windows service was installed.
        /// </summary>
        /// <param name="wsName">Windows service name</param>
        public static void StopAndDeleteWindowService(string wsName)
        {
            //Stop windows service
            StopService(wsName);
            // Deadline in ticks: the current time plus 20 seconds. For example, a start at
            // 10:00:00 gives up after 10:00:20.
            long time = (DateTime.Now + new TimeSpan(0, 0, STOP_SERVICE_TIME_OUT)).Ticks;
            //Verify windows service stopped
            bool isStopped = false;
            while (true)
            {
                // The status is checked before the deadline, so a service that stops at the last
                // poll is still deleted.
                if (GetServiceStatus(wsName) == ServiceControllerStatus.Stopped)
                {
                    iHT.x($"The '{wsName}' windows service is stopped");
                    isStopped = true;
                    break;
                }
                //Failed due to stopping service is timeout.
                else if (DateTime.Now.Ticks > time)
                {
                    iHT.H($"Stopping the '{wsName}' windows service is timeout.");
                    break;
                }
                //Wait some time to stop service
                Thread.Sleep(200);
                // Stop is sent again on every pass, because a service that was in StartPending
                // when first asked ignores the earlier request and is only stoppable once it
                // reaches Running.
                StopService(wsName);
            }
            //Delete windows service if it is stopped
            if (isStopped)
            {
                // The service is deleted only after it is confirmed stopped. On timeout it is left
                // installed.
                DeleteWindowService(wsName);
            }
        }

        /// <summary>
        /// Get the ManagementObjectCollection by the sql query
        /// </summary>
        /// <returns>ManagementObjectCollection</returns>
        public static ManagementObjectCollection GetWinSsMOCollection(string query)
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            ManagementObjectCollection mos = searcher.Get();
            return mos;
        }

        /// <summary>
        /// Get all broker windows service by the name
        /// </summary>
        /// <returns>Collection of the broker window service</returns>
        public static IList<string> GetBrokerWinServices()
        {
            IList<string> serviceNames = new List<string>();
            ManagementObjectCollection mos = GetWinSsMOCollection("SELECT Name FROM Win32_Service");
            foreach (ManagementObject mo in mos)
            {
                string serviceName = (string)mo.Properties["Name"].Value;
                // The name must end with "EvdeFen SQL Broker (...)"; the pattern has no start
                // anchor, so a longer prefix still matches.
                if (BROKER_WINDOW_SERVICE_REGEX.IsMatch(serviceName))
                {
                    serviceNames.Add(serviceName);
                }
            }
            return serviceNames;
        }


        /// <summary>
        /// Delete the windows service by its name
        /// </summary>
        /// <param name="wsName">windows service' name for being deleted</param>
        private static void DeleteWindowService(string wsName)
        {
            try
            {
                // Here wsName is already the full display name, unlike the short names that
                // SetWindowServiceStartType takes.
                string wmiQuery = "Select * from Win32_Service where DisplayName='" + EscapeWqlString(wsName) + "'";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQuery);
                ManagementObjectCollection queryCollection = searcher.Get();
                ManagementObject ServiceObject1 = null;
                foreach (ManagementObject m in queryCollection)
                {
                    ServiceObject1 = m;
                    break;
                }
                if (ServiceObject1 != null)
                {
                    ServiceObject1.Delete();
                }
                else
                {
                    iHT.H($"The '{wsName}' window serivce is not found.");
                }
            }
            catch (Exception e)
            {
                iHT.H($"Setting windows service start mode is failed. Service '{wsName}': {e.Message}");
            }
        }

        /// <summary>
        /// Escape a value for use inside a quoted WQL string literal
        /// </summary>
        /// <param name="value">Value to escape</param>
        /// <returns>The escaped value</returns>
        internal static string EscapeWqlString(string value)
        {
            if (value == null)
                return value;
            // Backslashes are doubled before quotes are escaped; the other order would double the
            // backslash added for each quote.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Escape a value for use inside a quoted command line argument
        /// </summary>
        /// <param name="value">Value to escape</param>
        /// <returns>The escaped value</returns>
        private static string EscapeArgument(string value)
        {
            if (value == null)
                return value;
            // This follows Windows command-line quoting. Backslashes before a quote are doubled
            // and the quote gets its own backslash: a\" becomes a\\\". Trailing backslashes are
            // doubled so the closing quote added by the caller stays a quote: a\ becomes a\\.
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(escaped, @"(\\+)$", "$1$1");
        }
    }
}
