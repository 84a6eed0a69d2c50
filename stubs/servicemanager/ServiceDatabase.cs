// Stand-in for the Windows service manager, compiled into the broker where the OS is not Windows
// (syleto.csproj). The installed services are the lines of the file "services" (name, display name,
// start mode, command line, tab-separated) in the folder that SQLBROKER_SERVICE_MANAGER_DIR names
// (default: ~/.local/share/servicemanager). A service starts as its command line run by mono-service
// with the lock file "<name>.lock" in that folder, and its process id is kept in "<name>.pid"; it is
// Running while that process lives, and a stop sends it SIGTERM (mono-service then calls OnStop).
namespace ServiceManager
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.ServiceProcess;

    internal static class ServiceDatabase
    {
        public const int Name = 0, DisplayName = 1, StartMode = 2, PathName = 3;

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("SQLBROKER_SERVICE_MANAGER_DIR");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "servicemanager");
                }
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static List<string[]> Read()
        {
            List<string[]> services = new List<string[]>();
            string file = Path.Combine(Folder, "services");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    if (line.Length > 0)
                    {
                        services.Add(line.Split('\t'));
                    }
                }
            }
            return services;
        }

        public static void Write(List<string[]> services)
        {
            List<string> lines = new List<string>();
            foreach (string[] service in services)
            {
                lines.Add(string.Join("\t", service));
            }
            File.WriteAllLines(Path.Combine(Folder, "services"), lines);
        }

        // the service of that name or display name (as the service manager, ignoring case), or null
        public static string[] Find(string name)
        {
            foreach (string[] service in Read())
            {
                if (string.Equals(service[Name], name, StringComparison.OrdinalIgnoreCase) || string.Equals(service[DisplayName], name, StringComparison.OrdinalIgnoreCase))
                {
                    return service;
                }
            }
            return null;
        }

        public static ServiceControllerStatus Status(string[] service)
        {
            int process = RunningProcess(service);
            if (process == 0)
            {
                return ServiceControllerStatus.Stopped;
            }
            return File.Exists(PathOf(service, ".stop")) ? ServiceControllerStatus.StopPending : ServiceControllerStatus.Running;
        }

        public static void Start(string[] service)
        {
            if (service[StartMode] == "Disabled")
            {
                throw new InvalidOperationException("Cannot start service " + service[Name] + ": it is disabled.");
            }
            if (RunningProcess(service) != 0)
            {
                throw new InvalidOperationException("An instance of the service " + service[Name] + " is already running.");
            }
            // a lock file left by a process that did not end through OnStop would stop mono-service
            File.Delete(PathOf(service, ".lock"));
            File.Delete(PathOf(service, ".stop"));
            string exe = service[PathName].Substring(1, service[PathName].IndexOf('"', 1) - 1);
            string monoService = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "mono-service.exe");
            // detached from the caller's input and output, as the mono-service script does for a daemon
            string command = "exec mono " + Quote(monoService) + " " + Quote("-l:" + PathOf(service, ".lock")) + " " + Quote("-d:" + Path.GetDirectoryName(exe)) + " " + service[PathName] + " </dev/null >/dev/null 2>&1";
            using (Process process = Process.Start(new ProcessStartInfo("/bin/sh", "-c " + Quote(command)) { UseShellExecute = false }))
            {
                File.WriteAllText(PathOf(service, ".pid"), process.Id.ToString());
            }
        }

        public static void Stop(string[] service)
        {
            int process = RunningProcess(service);
            File.WriteAllText(PathOf(service, ".stop"), "");
            Process.Start(new ProcessStartInfo("kill", "-TERM " + process) { UseShellExecute = false }).WaitForExit();
        }

        // the id of the service's process while it lives, or 0
        private static int RunningProcess(string[] service)
        {
            int id;
            string pidFile = PathOf(service, ".pid");
            if (!File.Exists(pidFile) || !int.TryParse(File.ReadAllText(pidFile), out id))
            {
                return 0;
            }
            try
            {
                using (Process process = Process.GetProcessById(id))
                {
                    return process.HasExited ? 0 : id;
                }
            }
            catch (ArgumentException)
            {
                return 0;
            }
        }

        private static string PathOf(string[] service, string extension)
        {
            return Path.Combine(Folder, service[Name] + extension);
        }

        private static string Quote(string text)
        {
            return "'" + text.Replace("'", "'\\''") + "'";
        }
    }
}
